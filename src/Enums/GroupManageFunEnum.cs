namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Function codes sent to the gateway for group management; values must stay in step with the
    /// device.
    /// </summary>
    public enum GroupManageFunEnum:int
    {
        /// <summary>
        /// 查询组信息
        /// </summary>
        AskGroupConfig = 1,
        /// <summary>
        /// 组配置
        /// </summary>
        GroupConfig = 2,
        /// <summary>
        /// 设备组配置
        /// </summary>
        DeviceGroupConfig = 3,
        /// <summary>
        /// 查询设备组配置
        /// </summary>
        AskDeviceGroupConfig = 4,
        /// <summary>
        /// 组控制
        /// </summary>
        GroupControl = 5
    }
}
