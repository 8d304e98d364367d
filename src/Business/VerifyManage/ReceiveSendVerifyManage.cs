using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Business.VerifyManage
{
    /// <summary>
    /// 验证管理接收类
    /// Cmd=1
    /// </summary>
    public class ReceiveSendVerifyManage : IReceiveSendVerifyManage
    {
        public void ReceiveSendVerifyManageMessage(string fun, string recStr)
        {
            if (fun == VerifyManageFunEnum.DeviceOnline.IntToString())
            {
                LogUtil.Info("【宿主机在线】" + recStr);
            }
            else if (fun == VerifyManageFunEnum.DeviceLog.IntToString())
            {
                LogUtil.Info("【宿主机日志】" + recStr);
            }
        }
    }
}
