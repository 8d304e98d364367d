namespace DaliGatewayConfiguration.Business.GroupManage
{
    /// <summary>
    /// Receive side of group management; fun carries the function code and recStr the raw reply
    /// text.
    /// </summary>
    public interface IReceiveGroupManage
    {
        /// <summary>
        /// 接收到分组管理消息
        /// </summary>
        /// <param name="recStr">The message.</param>
        void ReceiveGroupManageMessage(string fun, string recStr);
    }
}
