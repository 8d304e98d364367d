namespace DaliGatewayConfiguration.Business.UpgradationManage
{
    /// <summary>
    /// Receive side of firmware upgrade; fun carries the function code and recStr the raw reply
    /// text.
    /// </summary>
    public interface IReceiveUpgradeManage
    {
        /// <summary>
        /// 接收到升级管理消息
        /// </summary>
        /// <param name="recStr">The message.</param>
        void ReceiveUpgradeManageMessage(string fun, string recStr);
    }
}
