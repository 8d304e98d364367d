using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 开关状态
    /// true 开启 false 关闭
    /// </summary>
    public enum DeviceSwitchEnum
    {
        /// <summary>
        /// 关闭
        /// </summary>
        [Description("OFF")]
        OFF = 0,

        /// <summary>
        /// 开启
        /// </summary>
        [Description("ON")]
        ON = 1,
    }
}
