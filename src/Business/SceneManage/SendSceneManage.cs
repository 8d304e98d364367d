/*
 * Builds and queues the gateway frames for scene management: controlling and configuring global
 * scenes, per-device scene settings, the scene KNX mapping and sequences, fade times and config
 * values, plus the matching queries. Each method formats a body
 * "sid;cmd=...;fun=...;pst=0;fields;", computes a CRC8 over that body's ASCII bytes and passes "#"
 * + body + crc + "*" to SendMessage.EnqueueSendQueue with the sid and the SceneManage command and
 * function codes. The sid is read from GlobalDataModel once per frame, except in the
 * DeviceSceneConfig overload that takes it as an argument. DeviceSceneConfig(DeviceInfoViewModel)
 * queues one frame per scene, and the two KnxSeq methods queue two frames each, numbered by nub.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.KnxComm;
using System.Collections.Generic;
using System.Text;

namespace DaliGatewayConfiguration.Business.SceneManage
{
    public class SendSceneManage : ISendSceneManage
    {
        /// <summary>
        /// 场景控制
        /// </summary>
        /// <param name="model"></param>
        public void SceneControl(SceneManageModel model)
        {
            int sid = GlobalDataModel.GetSessionId;
            // "||" leaves both xy slots empty when no chromaticity is given, so the frame carries
            // "xy=||". Once ColourX is set, ColourY is parsed as well and must hold a number.
            var colourXy = "||";
            if (!string.IsNullOrEmpty(model.ColourX))
            {
                double x = double.Parse(model.ColourX);
                double y = double.Parse(model.ColourY);
                // Values up to 1 are treated as normalised chromaticity and scaled by
                // XyConvertValue; larger values are taken as already scaled. Both are sent as
                // integers, as DeviceSceneConfig does.
                if (x <= 1f)
                {
                    x = x * DcaConfiguration.XyConvertValue;
                    y = y * DcaConfiguration.XyConvertValue;
                }
                // The cast truncates toward zero, so any fraction left after scaling is dropped.
                colourXy = string.Format("|{0}|{1}", (int)x, (int)y);
            }
            string RgbWValue;
            // ColourW decides which colour field is filled, and the other goes out with empty
            // slots so both keys are always present. With R=255, G=0, B=0 and no W this gives
            // "rgb=|255|0|0,rgbw=||||".
            if (string.IsNullOrEmpty(model.ColourW))
            {
                RgbWValue = "rgb=|" + model.ColourR + "|" + model.ColourG + "|" + model.ColourB + ",rgbw=||||";
            }
            else
                RgbWValue = "rgb=|||,rgbw=|" + model.ColourR + "|" + model.ColourG + "|" + model.ColourB + "|" + model.ColourW;
            // Fields run scsno, ksno, ft, chal, nub, enb, type, bt, ct, rgb, rgbw, xy, kb, kct,
            // kc. cmd=5 and fun=1 are literals here while the queue call gets CmdEnum.SceneManage
            // and SceneManageFunEnum.GlobalSceneControl separately, so the literal and the enum
            // must stay in step when either changes.
            string value = string.Format("{0};cmd=5;fun=1;pst=0;scsno={1},ksno={2},ft={3},chal={4},nub={5}", sid, model.Scsno, model.Ksno, model.GradientTime, model.Channel, model.Number) +
                    string.Format(",enb={0},type={1},bt={2},ct={3},{4},xy={5}", model.IsEnable, model.Type, model.Brightness, model.ColourTemperature, RgbWValue, colourXy)
                  + string.Format("" + ",kb={0},kct={1},kc={2};", model.KeepBrightness, model.KeepColourTemperature, model.KeepColour);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.GlobalSceneControl, 0);
        }
        /// <summary>
        /// Config方式时候的设备配置
        /// </summary>
        /// <param name="model"></param>
        public void DeviceSceneConfig(DeviceInfoViewModel model)
        {
            // One frame is queued per scene, each with its own sid; an empty Scenes list sends
            // nothing.
            foreach (var sceneModel in model.Scenes)
            {
                // Channel, ECG address, device address, type and colour type come from the device;
                // scsno, enb and bt come from the scene. One colour field is then appended
                // according to DeviceUniqueType, and types not listed add none.
                string deviceInfo = string.Format("scsno={0},chal={1},nub={2},adr={3},type={4},cty={5},enb={6},bt={7}", sceneModel.No, model.Channel, model.EcgAddress,
                    model.DeviceAddress, model.DeviceType.IntToString(), model.DeviceColourType.IntToString(), sceneModel.IsEnabled, sceneModel.Brightness);
                switch (model.DeviceUniqueType)
                {
                    case UniqueTypeEnum.CW:
                        deviceInfo += ",ct=" + sceneModel.ColourTemperature;
                        break;
                    case UniqueTypeEnum.RGB:
                        deviceInfo += ",rgb=|" + sceneModel.ColourR + "|" + sceneModel.ColourG + "|" + sceneModel.ColourB;
                        break;
                    case UniqueTypeEnum.RGBW:
                    // RGBWA and RGBWAF send the same four-value rgbw field as RGBW.
                    case UniqueTypeEnum.RGBWA:
                    case UniqueTypeEnum.RGBWAF:
                        deviceInfo += ",rgbw=|" + sceneModel.ColourR + "|" + sceneModel.ColourG + "|" + sceneModel.ColourB + "|" + sceneModel.ColourW;
                        break;
                    case UniqueTypeEnum.XY:
                        // The two tests are complements, so exactly one xy form is appended.
                        if (string.IsNullOrEmpty(sceneModel.ColourX) || string.IsNullOrEmpty(sceneModel.ColourY))
                        {
                            deviceInfo += ",xy=||";
                        }
                        if (!string.IsNullOrEmpty(sceneModel.ColourX) && !string.IsNullOrEmpty(sceneModel.ColourY))
                        {
                            // Unlike SceneControl there is no ≤ 1 test here: both values are
                            // always multiplied by XyConvertValue before truncation, so values
                            // above 1 are scaled too.
                            deviceInfo += string.Format(",xy=|{0}|{1}", (int)(double.Parse(sceneModel.ColourX) * DcaConfiguration.XyConvertValue), (int)(double.Parse(sceneModel.ColourY) * DcaConfiguration.XyConvertValue));
                        }
                        break;
                }
                int sid = GlobalDataModel.GetSessionId;
                string value = string.Format("{0};cmd=5;fun=2;pst=0;{1};", sid, deviceInfo);
                var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
                SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.DeviceSceneConfig, 0);
            }

        }
        /// <summary>
        /// 场景配置，如果已存在scsno，会覆盖，没有的话，会创建一个新的
        /// </summary>
        /// <param name="model"></param>
        public void SceneConfig(SceneManageModel model)
        {
            // Colour handling matches SceneControl: an empty ColourX gives "xy=||", x ≤ 1 triggers
            // scaling of both values, and ColourW chooses rgbw over rgb, with the other left as
            // empty slots.
            int sid = GlobalDataModel.GetSessionId;
            var colourXy = "||";
            if (!string.IsNullOrEmpty(model.ColourX))
            {
                double x = double.Parse(model.ColourX);
                double y = double.Parse(model.ColourY);
                if (x <= 1f)
                {
                    x = x * DcaConfiguration.XyConvertValue;
                    y = y * DcaConfiguration.XyConvertValue;
                }
                colourXy = string.Format("|{0}|{1}", (int)x, (int)y);
            }
            string RgbWValue;
            if (string.IsNullOrEmpty(model.ColourW))
            {
                RgbWValue = "rgb=|" + model.ColourR + "|" + model.ColourG + "|" + model.ColourB + ",rgbw=||||";
            }
            else
                RgbWValue = "rgb=|||,rgbw=|" + model.ColourR + "|" + model.ColourG + "|" + model.ColourB + "|" + model.ColourW;
            // Same field list and order as SceneControl, built as fun=4 and queued under
            // GlobalSceneConfig.
            string value = string.Format("{0};cmd=5;fun=4;pst=0;scsno={1},ksno={2},ft={3},chal={4},nub={5}", sid, model.Scsno, model.Ksno, model.GradientTime, model.Channel, model.Number) +
                  string.Format(",enb={0},type={1},bt={2},ct={3},{4},xy={5},kb={6},kct={7},kc={8};", model.IsEnable, model.Type, model.Brightness, model.ColourTemperature, RgbWValue,
                  colourXy, model.KeepBrightness, model.KeepColourTemperature, model.KeepColour);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.GlobalSceneConfig, 0);
        }
        /// <summary>
        /// 查询场景配置信息
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="scsno"></param>
        public void AskSceneConfig(string channel, string scsno)
        {
            int sid = GlobalDataModel.GetSessionId;
            string value = string.Format("{0};cmd=5;fun=5;pst=0;chal={1},scsno={2};", sid, channel, scsno);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            // This query passes 60 as the last queue argument, where the other single-frame
            // queries pass 0.
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskGlobalSceneConfig, 60);
        }
        /// <summary>
        /// Overload that queries one device's scene settings (fun=3). The sid comes from the caller
        /// and is both written into the frame and used as the queue key.
        /// </summary>
        public void DeviceSceneConfig(int sid, string chal, string adr, string cft, string type, string colourType, string scsno)
        {
            string value = string.Format("{0};cmd=5;fun=3;pst=0;chal={1},adr={2},cft={3},type={4},cty={5},scsno={6};", sid, chal, adr, cft, type, colourType, scsno);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskDeviceSceneConfig, 0);
        }

        /// <summary>
        /// 查询全局场景的knx配置
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="scsno"></param>
        public void AskGlobalSceneKnxConfig(string chal, string scsno)
        {
            int sid = GlobalDataModel.GetSessionId;
            // Query counterpart of GlobalSceneKnxConfig: chal and scsno select the scene whose KNX
            // mapping is asked for.
            string value = string.Format("{0};cmd=5;fun=6;pst=0;chal={1},scsno={2};", sid, chal, scsno);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskGlobalSceneKnxConfig, 0);
        }

        /// <summary>
        /// 全局场景的knx配置
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="scsno"></param>
        /// <param name="grps"></param>
        public void GlobalSceneKnxConfig(string chal, string scsno, string ecg, string grps)
        {
            int sid = GlobalDataModel.GetSessionId;
            // ecg and grps are inserted exactly as given, so the caller must supply their format,
            // such as the '|'-prefixed list form used for grps by DeviceGroupConfig.
            string value = string.Format("{0};cmd=5;fun=7;pst=0;chal={1},scsno={2},ecg={3},grps={4};", sid, chal, scsno, ecg, grps);
            var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.GlobalSceneKnxConfig, 0);
        }
        /// <summary>
        /// 查询全局场景配置序列
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="scsno"></param>
        public void AskGlobalSceneKnxSeq(string chal, string scsno)
        {
            // Two queries go out, nub=0 and then nub=1, matching the two halves that
            // GlobalSceneKnxSeq writes.
            for (int i = 0; i < 2; i++)
            {
                int sid = GlobalDataModel.GetSessionId;
                string value = string.Format("{0};cmd=5;fun=8;pst=0;chal={1},nub={2},scsno={3};", sid, chal, i, scsno);
                var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
                SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskGlobalSceneKnxSeq, 0);
            }
        }
        /// <summary>
        /// 设置全局场景的配置
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="scsno"></param>
        /// <param name="devno"></param>
        public void GlobalSceneKnxSeq(string chal, string scsno, string devno)
        {
            var str = new List<string>();
            string ecg1 = "";
            string ecg2 = "";
            // Elements at split indexes 0 to 40 go to the first frame and those from 41 on go to
            // the second. The index counts empty elements too, which are skipped but still move
            // the split point.
            var splitCount = 41;
            //判断设备分组数量
            if (!string.IsNullOrEmpty(devno))
            {
                for (int i = 0; i < SplitHelper.ArraySplit(devno).Length; i++)
                {
                    var gp = SplitHelper.ArraySplit(devno)[i];
                    if (!string.IsNullOrEmpty(gp))
                    {
                        if (i < splitCount)//小于41，存入list1
                        {
                            // Each kept value gets a leading '|', so values "5" and "7" give
                            // "|5|7".
                            ecg1 = ecg1 + "|" + gp;
                        }
                        else
                        {
                            ecg2 = ecg2 + "|" + gp;//大于41，存入list2
                        }
                    }
                }
                str.Add(ecg1);
                str.Add(ecg2);
            }
            else
            {
                // An empty devno still produces two entries, so frames nub=0 and nub=1 always go
                // out, each with an empty devno.
                str.Add("");
                str.Add("");
            }
            //循环发送数据
            for (int i = 0; i < str.Count; i++)
            {
                var gs = str[i];
                int sid = GlobalDataModel.GetSessionId;
                string value = string.Format("{0};cmd=5;fun=9;pst=0;chal={1},nub={2},scsno={3},devno={4};", sid, chal, i, scsno, gs);
                var sendString = "#" + value + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(value)) + "*";
                // The frames are queued in list order, nub=0 first, each with its own sid and a
                // last queue argument of 20.
                SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.GlobalSceneKnxSeq, 20);
            }


        }

        /// <summary>
        /// 发送场景组别信息
        /// </summary>
        /// <param name="chal"></param>
        /// <param name="nos"></param>
        public void SendKnxSceneNos(string chal, string nos)
        {


            int sid = GlobalDataModel.GetSessionId;


            // From here on, cmd and fun come from the enums, so the frame text and the queue entry
            // carry the same codes. nos is inserted as given.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},nos={4};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.KnxNo, chal, nos);

            // The CRC is taken over the body before '#' and '*' are added, so the markers are not
            // covered by it.
            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.KnxNo, 0);
        }

        /// <summary>
        /// 查询场景分组信息
        /// </summary>
        /// <param name="chal"></param>
        public void AskKnxSceneNos(string chal)
        {


            int sid = GlobalDataModel.GetSessionId;


            // Query counterpart of SendKnxSceneNos; only chal is sent.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskKnxNo, chal);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskKnxNo, 0);
        }
        public void SendSceneFadeTime(string chal, string ts)
        {


            int sid = GlobalDataModel.GetSessionId;


            // ts is inserted as given, keyed by chal.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},ts={4};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.FadeTime, chal, ts);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.FadeTime, 0);
        }
        public void AskSceneFadeTime(string chal)
        {


            int sid = GlobalDataModel.GetSessionId;


            // Query counterpart of SendSceneFadeTime; only chal is sent.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskFadeTime, chal);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskFadeTime, 0);
        }


        public void SendSceneConfigValue(string base64Str)
        {

            int sid = GlobalDataModel.GetSessionId;


            // No chal is sent, only val. base64Str must contain no ';' or ',', since those
            // separate the body's parts and fields.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;val={3};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.ConfigValue, base64Str);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.ConfigValue, 0);

        }

        public void AskSceneConfigValue(string chal, string sno)
        {

            int sid = GlobalDataModel.GetSessionId;


            // Asks for the config value of scene sno on channel chal.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},sno={4};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskConfigValue, chal, sno);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskConfigValue, 0);
        }

        public void SendSceneConfigValueOrder(string chal, string sno, string base64Str)
        {

            int sid = GlobalDataModel.GetSessionId;


            // The text passed as base64Str goes out under key dno, keyed by chal and sno. Like
            // val, it must contain no ';' or ','.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},sno={4},dno={5};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.ConfigValueOrder, chal, sno, base64Str);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.ConfigValueOrder, 0);
        }

        public void AskSceneConfigValueOrder(string chal, string sno)
        {

            int sid = GlobalDataModel.GetSessionId;


            // Query counterpart of SendSceneConfigValueOrder, keyed by the same chal and sno.
            string values = string.Format("{0};cmd={1};fun={2};pst=0;chal={3},sno={4};", sid, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskConfigValueOrder, chal, sno);

            string crc = Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(values));

            string sendString = "#" + values + crc + "*";
            SendMessage.EnqueueSendQueue(sid, sendString, (int)CmdEnum.SceneManage, (int)SceneManageFunEnum.AskConfigValueOrder, 0);
        }
    }
}
