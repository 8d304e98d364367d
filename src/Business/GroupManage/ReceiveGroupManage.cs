/*
 * Reads a device's group list reported by the gateway, writes it into the device record found
 * through CommonCacheMethod.DeviceInfo, then notifies any subscriber. ReceiveGroupManageMessage
 * routes on the fun code, and ReceiveDeviceGroup pulls grps, chal and adr out of the text,
 * replaces the record's Groups and calls the static delegateDeviceGroupManage.
 */
using DaliGatewayConfiguration.Common;
using System.Collections.Generic;
using System.Linq;

namespace DaliGatewayConfiguration.Business.GroupManage
{
    public class ReceiveGroupManage : IReceiveGroupManage
    {
        public delegate void DelegateReceiveDeviceGroupManage(string value, string adr);

        /// <summary>
        /// Static, so one handler slot is shared by all instances; while it is null the record is
        /// still updated but no refresh is raised.
        /// </summary>
        public static DelegateReceiveDeviceGroupManage delegateDeviceGroupManage;

        public void ReceiveGroupManageMessage(string fun, string recStr)
        {
            switch (fun)
            {
                case "1":

                    break;
                case "2":

                    break;
                case "3":

                    break;
                case "4":
                    ReceiveDeviceGroup(recStr);
                    break;
            }
        }

        /// <summary>
        /// 返回的设备组信息
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveDeviceGroup(string receive)
        {
            string value = "";
            string chal = "";
            string adr = "";
            // Only segments holding a ',' are read, so a segment with a single key=value pair is
            // skipped; a key seen twice keeps its last value.
            foreach (var sp in receive.Split(';'))
            {
                if (sp.Contains(","))//每一个元素都是带有键值对的
                {
                    foreach (var sp1 in sp.Split(','))
                    {
                        var objs = sp1.Split('=');
                        switch (objs[0])
                        {
                            case "grps":
                                value = objs[1];
                                break;
                            case "chal":
                                chal = objs[1];
                                break;
                            case "adr":
                                adr = objs[1];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            //更新缓存
            if (string.IsNullOrEmpty(chal))
            {
                return;
            }
            var model = CommonCacheMethod.DeviceInfo(chal, adr);
            if (model == null)
            {
                return;
            }
            List<string> gps = new List<string>();
            // Empty pieces are dropped: grps "|1|3" splits to "", "1", "3" and gives Groups
            // ["1","3"], while an empty grps gives an empty list.
            foreach (var group in value.Split('|').ToList())
            {
                if (!string.IsNullOrEmpty(group))//不为空  
                {
                    gps.Add(group);
                }
            }
            model.Groups = gps;
            //刷新显示
            if (delegateDeviceGroupManage != null)
            {
                // The handler gets the raw grps text, e.g. "|1|3", not the filtered list.
                delegateDeviceGroupManage(value, adr);
            }
        }
    }
}
