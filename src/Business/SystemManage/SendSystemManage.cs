/*
 * Builds system-management request frames. Each method reads one session id and writes
 * "sessionId;cmd=…;fun=…;pst=0;" plus any parameters. It then appends a CRC-8 checksum computed
 * over the ASCII bytes of that text and wraps the result as "#…checksum*". Most methods hand the
 * frame to SendMessage.EnqueueSendQueue. CurrentVoltage instead returns it inside a
 * KnxMessageModel, so the caller decides when to send it.
 */
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Text;
using DaliGatewayConfiguration.Common;
using System.Collections.Concurrent;

namespace DaliGatewayConfiguration.Business.SystemManage
{
    /// <summary>
    /// 系统管理发送类
    /// Cmd=3
    /// </summary>
    public class SendSystemManage : ISendSystemManage
    {
        /// <summary>
        /// 停止操作
        /// </summary>
        public void StopOperate()
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // The channel comes from the shared GlobalDataViewModel, not from a parameter.
            string data = $"{sessionId};cmd={(byte)CmdEnum.System};fun={(int)SystemManageFunEnum.StopOperate};pst=0;chal={GlobalDataViewModel.Instance.ChannelValue};";
            // The checksum covers only the text between '#' and the checksum, not the '#' and '*'
            // markers.
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            GlobalDataModel.StopCode = false;
            // Replacing the queue with an empty one drops every frame still waiting, so the stop
            // frame is the only one pending. StopCode becomes true only after that frame is
            // queued, and ReceiveStop clears it when the device answers.
            GlobalDataModel.SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();

            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.System, (int)SystemManageFunEnum.StopOperate);
            GlobalDataModel.StopCode = true;
        }

        /// <summary>
        /// 获取回路电流电压
        /// </summary>
        public KnxMessageModel<string> CurrentVoltage(string chal)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.System};fun={(int)SystemManageFunEnum.CurrentVoltage};pst=0;chal={chal};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";

            // UniqueId is an arithmetic sum, not a concatenation: sessionId 100 with enum values
            // of 3 and 2 would give 105.
            return new KnxMessageModel<string>()
            {
                Data = msgBuilder,
                SessionId = sessionId,
                UniqueId = sessionId + CmdEnum.System.ToInt() + SystemManageFunEnum.CurrentVoltage.ToInt(),
                Cmd = CmdEnum.System.IntToString(),
                Fun = SystemManageFunEnum.CurrentVoltage.IntToString(),
            };
        }

        /// <summary>
        /// 获取回路类型
        /// </summary>
        public void ChannelType()
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // Unlike CurrentVoltage and StopOperate, this frame carries no chal parameter.
            string data = $"{sessionId};cmd={(byte)CmdEnum.System};fun={(int)SystemManageFunEnum.ChannelType};pst=0;";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.System, (int)SystemManageFunEnum.ChannelType);
        }

        /// <summary>
        /// 请求主机基本信息
        /// </summary>
        public void AskMcuBaseInfo()
        {
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.System};fun={(int)SystemManageFunEnum.McuInfo};pst=0;";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.System, (int)SystemManageFunEnum.McuInfo);
        }
    }
}
