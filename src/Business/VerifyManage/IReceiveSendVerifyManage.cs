namespace DaliGatewayConfiguration.Business.VerifyManage
{
    /// <summary>
    /// Receive message.
    /// </summary>
    public interface IReceiveSendVerifyManage
    {
        /// <summary>
        /// Receives the system manage message.
        /// </summary>
        /// <param name="fun">The fun.</param>
        /// <param name="recStr">The receive string.</param>
        void ReceiveSendVerifyManageMessage(string fun, string recStr);
    }
}
