/*
 * Builds group-management frames for the gateway: writing a device's groups, asking for them and
 * controlling a group. Each method formats "sid;cmd;fun;pst=0;fields;", appends a CRC8 of that
 * text's ASCII bytes, wraps the result in '#' and '*' and queues it under the sid with the
 * GroupManage command and function codes.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.KnxComm;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DaliGatewayConfiguration.Business.GroupManage
{
    public class SendGroupManage : ISendGroupManage
    {
        public void DeviceGroupConfig(string chal, string adr, string ecgadr, List<string> gs)
        {
            int sid = GlobalDataModel.GetSessionId;
            // Duplicates are removed before joining: ["1","3","1"] gives "grps=|1|3", the form
            // ReceiveDeviceGroup reads back; an empty list sends "grps=|".
            gs = gs.Distinct().ToList();
            string gs1 = string.Join("|", gs); ;
            string devstr = "chal=" + chal + ",adr=" + adr + ",no=" + ecgadr + ",grps=|" + gs1;
            string value = string.Format("{0};cmd={1};fun={2};pst=0;{3};", sid, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.DeviceGroupConfig, devstr);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.DeviceGroupConfig, 0);
        }

        /// <summary>
        /// The caller supplies sid, which is written into the frame and also used as the queue key.
        /// </summary>
        public void AskDeviceGroupConfig(int sid, string chal, string adr, string cft)
        {
            string value = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},adr={4},cft={5};", sid, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.AskDeviceGroupConfig, chal, adr, cft);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.AskDeviceGroupConfig, 0);
        }

        public void GroupDeviceControl(string chal, string gno, string cmdtype, string val)
        {
            // For "xy", val must split into at least three parts, read at indexes 1 and 2. The x ≤
            // 1 test alone decides whether both values are scaled by XyConvertValue; both are then
            // truncated to integers and sent as "xy=|X|Y". Other cmdtypes go out unchanged as
            // cmdtype=val.
            if (cmdtype == "xy")
            {
                var strings = SplitHelper.ArraySplit(val);
                double x = double.Parse(strings[1]);
                double y = double.Parse(strings[2]);
                if (x <= 1f)
                {
                    x = x * DcaConfiguration.XyConvertValue;
                    y = y * DcaConfiguration.XyConvertValue;
                }
                val = string.Format("|{0}|{1}", (int)x, (int)y);
            }
            int sid = GlobalDataModel.GetSessionId;
            string value = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},gno={4},{5}={6};", sid, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.GroupControl, chal, gno, cmdtype, val);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.GroupManage, (int)GroupManageFunEnum.GroupControl, 0);
        }
    }
}
