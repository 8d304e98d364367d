namespace DaliGatewayConfiguration.Business.SystemManage
{
    /// <summary>
    /// Receive side of system management; ReceiveSystemManageMessage takes a function code, the
    /// other methods take the raw reply text of specific replies.
    /// </summary>
    public interface IReceiveSystemManage
    {
        /// <summary>
        /// 接收到系统管理消息
        /// </summary>
        /// <param name="recStr">The message.</param>
        void ReceiveSystemManageMessage(string fun, string recStr);

        /// <summary>
        /// 接收到停止命令
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveStop(string receive);

        /// <summary>
        /// 接收到当前电压命令
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveCurrentVoltage(string receive);

        /// <summary>
        /// 接收到ets通道类型
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveChannelType(string receive);
    }
}
