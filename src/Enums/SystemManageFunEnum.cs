namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Function codes for system commands sent to the host; values must not change.
    /// </summary>
    public enum SystemManageFunEnum:int
    {
        /// <summary>
        /// 宿主机停止操作
        /// </summary>
        StopOperate = 1,
        /// <summary>
        /// 读取当前电压
        /// </summary>
        CurrentVoltage = 2,
        /// <summary>
        /// 获取通道类型
        /// </summary>
        ChannelType = 3,
        /// <summary>
        /// 宿主机版本信息
        /// </summary>
        McuInfo = 4
    }
}
