namespace DaliGatewayConfiguration.Business.SceneManage
{
    /// <summary>
    /// Receive side of scene management; fun carries the function code and recStr the raw reply
    /// text.
    /// </summary>
    interface IReceiveSceneManage
    {
        /// <summary>
        /// 接收到场景管理消息
        /// </summary>
        /// <param name="recStr">The message.</param>
        void ReceiveSceneManageMessage(string fun, string recStr);
    }
}
