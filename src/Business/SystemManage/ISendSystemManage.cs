using DaliGatewayConfiguration.Models.Model;

namespace DaliGatewayConfiguration.Business.SystemManage
{
    /// <summary>
    /// Send side of system management; CurrentVoltage is the only member that returns a result
    /// rather than just sending.
    /// </summary>
    public interface ISendSystemManage
    {
        /// <summary>
        /// 停止多行反馈操作
        /// </summary>
        void StopOperate();

        /// <summary>
        /// 当前电压值
        /// </summary>
        /// <param name="chal">通道名称</param>
        /// <returns>电压值</returns>
        KnxMessageModel<string> CurrentVoltage(string chal);

        /// <summary>
        /// ets通道类型
        /// </summary>
        void ChannelType();

        /// <summary>
        /// 询问mcu基本信息
        /// </summary>
        void AskMcuBaseInfo();
    }
}
