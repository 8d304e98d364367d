/*
 * Builds upgrade-command request frames for one target device and queues them for sending. Each
 * method reads a session id and writes "sessionId;cmd=…;fun=…;pst=0;", then a segment holding
 * deviceid and any further comma-separated fields. It appends a CRC-8 checksum over the ASCII
 * bytes of that text, wraps the result as "#…checksum*", and passes it to
 * SendMessage.EnqueueSendQueue with the command and fun codes. UpdateFinish, UpdateFirmwareStart
 * and CheckUpdate are also called by ReceiveUpgradeManage, so a successful reply to one step
 * triggers the next send.
 */
using System.Text;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;

namespace DaliGatewayConfiguration.Business.UpgradationManage
{
    /// <summary>
    /// 升级管理发送类
    /// Cmd=6
    /// </summary>
    public class SendUpgradeManage : ISendUpgradeManage
    {
        /// <summary>
        /// 查询主机类型
        /// </summary>
        /// <param name="id"></param>
        public void QueryHostType(string id)
        {
            // The same session id goes into the frame text and into the queue call.
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.HostType};pst=0;deviceid={id};";
            // Encoding.ASCII turns any non-ASCII character in id into '?', and the checksum is
            // computed over those converted bytes.
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.HostType);
        }

        /// <summary>
        /// 查询主机版本信息
        /// </summary>
        /// <param name="id"></param>
        public void QueryHostInfo(string id)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.HostInfo};pst=0;deviceid={id};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.HostInfo);
        }

        /// <summary>
        /// 修改固件长度
        /// </summary>
        /// <param name="id"></param>
        /// <param name="len"></param>
        public void UpdateFirmwareLen(string id, long len)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // The length shares the deviceid segment and is separated from it by a comma, the same
            // comma-within-segment shape that reply parsing in ReceiveUpgradeManage reads.
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareLen};pst=0;deviceid={id},firewarelen={len};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.FirmwareLen);
        }

        /// <summary>
        /// 修改升级固件数据
        /// </summary>
        /// <param name="id"></param>
        public void UpdateFirmwareData(string id, int num, int flag, int len, string data)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // The arguments num, flag, len and data fill framenum, fireflag, firefirewaredata and
            // firedatalen in that order. data is inserted exactly as given, so any ';' or ','
            // inside it becomes part of the frame's separators.
            string dataInfo = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareData};pst=0;deviceid={id},framenum={num},fireflag={flag},firefirewaredata={len},firedatalen={data};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(dataInfo));
            string msgBuilder = "#" + dataInfo + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.FirmwareData);
        }

        /// <summary>
        /// 固件升级完成
        /// </summary>
        /// <param name="id"></param>
        /// <param name="len"></param>
        public void UpdateFinish(string id, long len)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // ReceiveUpgradeManage calls this after a successful data reply, passing the length
            // stored on the upgrade model.
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareFinish};pst=0;deviceid={id},firewarelen={len};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.FirmwareFinish);
        }

        /// <summary>
        /// 修改固件升级操作
        /// </summary>
        /// <param name="id"></param>
        public void UpdateFirmwareStart(string id)
        {
            // ReceiveUpgradeManage calls this after a successful finish reply.
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareStart};pst=0;deviceid={id};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            // This call passes an extra argument, 20, to EnqueueSendQueue; most of the other
            // methods leave it out.
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.FirmwareStart, 20);
        }

        /// <summary>
        /// 检查是否升级
        /// </summary>
        /// <param name="id"></param>
        public void CheckUpdate(string id)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.Check};pst=0;deviceid={id};";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            // The background poll in ReceiveUpgradeManage calls this once a second, up to sixty
            // times; each call passes 60 as the extra EnqueueSendQueue argument.
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Update, (int)UpgradationManageFunEnum.Check, 60);
        }
    }
}
