namespace DaliGatewayConfiguration.Business.VerifyManage
{
    /// <summary>
    /// Interface system manage.
    /// </summary>
    public interface ISendVerifyManage
    {
        /// <summary>
        /// 设备日志.
        /// </summary>
        void DeviceLog();
    }
}
