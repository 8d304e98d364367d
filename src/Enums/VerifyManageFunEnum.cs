namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Function codes for online check and log requests sent to the host.
    /// </summary>
    public enum VerifyManageFunEnum:int
    {
        /// <summary>
        /// 宿主机在线确认
        /// </summary>
        DeviceOnline = 1,
        /// <summary>
        /// 宿主机日志
        /// </summary>
        DeviceLog = 2
    }
}
