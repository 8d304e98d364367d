namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 通道序数
    /// </summary>
    public enum ChannelNumberEnum
    {
        /// <summary>
        /// 通道1
        /// </summary>
        Chan1 = 0,

        /// <summary>
        /// 通道2
        /// </summary>
        Chan2 = 1
    }
}
