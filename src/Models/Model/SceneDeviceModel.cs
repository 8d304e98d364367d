/*
 * Describes one device in scene lists by channel, type description, card number, address and
 * unique type.
 */
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Models.Model
{
    public class SceneDeviceModel
    {
        public string Channel { get; set; }
        public string DeviceTypeDescription { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public int CardNo { get; set; }
        public string DeviceAddress { get; set; }
        public UniqueTypeEnum DeviceUniqueType { get; set; }
    }
}
