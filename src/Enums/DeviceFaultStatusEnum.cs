using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 故障状态
    /// </summary>
    public enum DeviceFaultStatusEnum
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 灯故障
        /// </summary>
        [Description("Lamp")]
        LampFault = 1,

        /// <summary>
        /// 镇流器故障
        /// </summary>
        [Description("ECG")]
        AmperiteFault = 2,

        /// <summary>
        /// 镇流器故障、灯故障
        /// </summary>
        LampAndAmperiteFault = 3
    }
}
