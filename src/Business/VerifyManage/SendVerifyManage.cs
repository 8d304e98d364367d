using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using System.Text;

namespace DaliGatewayConfiguration.Business.VerifyManage
{
    /// <summary>
    /// 验证管理发送类
    /// Cmd=1
    /// </summary>
    public class SendVerifyManage : ISendVerifyManage
    {
        /// <summary>
        /// 设备日志
        /// </summary>
        public void DeviceLog()
        {
            int sessionId = GlobalDataModel.GetSessionId;
            string data = $"{sessionId};cmd={(byte)CmdEnum.Test};fun={(int)VerifyManageFunEnum.DeviceLog};pst=0;";
            string receiveSumCheck = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(data));
            string msgBuilder = "#" + data + receiveSumCheck + "*";
            SendMessage.EnqueueSendQueue(sessionId, msgBuilder, (int)CmdEnum.Test, (int)VerifyManageFunEnum.DeviceLog);
        }
    }
}
