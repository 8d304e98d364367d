namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Start, Send and End take the implicit values 0, 1 and 2, so reordering the members changes
    /// their numeric values.
    /// </summary>
    public enum DataBlockFlag
    {
        /// <summary>
        /// 开始
        /// </summary>
        Start,

        /// <summary>
        /// 发送
        /// </summary>
        Send,

        /// <summary>
        /// 结束
        /// </summary>
        End
    }
}
