using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 设备状态
    /// </summary>
    public enum DeviceStatusEnum
    {
        /// <summary>
        /// 可用
        /// </summary>
        [Description("Normal")]
        NORMAL = 0,

        /// <summary>
        /// 有故障
        /// </summary>
        [Description("Fault")]
        Fault = 1,

        /// <summary>
        /// 地址冲突
        /// </summary>
        [Description("Clash")]
        Clash = 2,
    }
}
