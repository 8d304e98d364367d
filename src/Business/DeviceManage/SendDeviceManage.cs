/*
 * Builds and queues the gateway's device-management text commands. Each method formats a
 * "sid;cmd=…;fun=…;pst=0;params;" string, computes a CRC-8 checksum of its ASCII bytes, and wraps
 * the result as "#" + message + checksum + "*". Most commands go through
 * SendMessage.EnqueueSendQueue and return at once. Address allocation, address deletion and
 * address initialisation instead use SendMessage.SendInfo and turn its result into a bool with
 * CommKnxReadFunction. Control and address changes also update the cached DeviceInfoViewModel
 * cards. AskDeviceConfigInfo and SetDeviceConfig call into the group and scene senders, so one
 * call covers a device's configuration, groups, scenes and dimming curve.
 */
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Business.DeviceManage
{
    // 逻辑控制层面，处理发送消息
    public class SendDeviceManage : ISendDeviceManage
    {
        /// <summary>
        /// Group sender used by AskDeviceConfigInfo to request the device's group membership
        /// alongside its configuration.
        /// </summary>
        private readonly ISendGroupManage sendGroupManage;
        /// <summary>
        /// Scene sender used for the per-scene reads in AskDeviceConfigInfo and for the scene write
        /// at the end of SetDeviceConfig.
        /// </summary>
        private readonly ISendSceneManage sendSceneManage;

        // 构造函数，初始化ISendGroupManage和ISendSceneManage实例
        public SendDeviceManage()
        {
            // Both collaborators are built here with new rather than passed in, so each
            // SendDeviceManage owns its own group and scene senders.
            sendGroupManage = new SendGroupManage();
            sendSceneManage = new SendSceneManage();
        }

        #region 总线设备状态查询
        /// <summary>
        /// 发送询问设备的信息（chl，adr，type）
        /// </summary>
        /// <param name="chl">通道名称</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">设备类型</param>
        /// <param name="colourType">设备色彩类型</param>
        public void AskDeviceConfigInfo(string chl, string adr, string type, string colourType)
        {
            #region DeviceConfig

            // A fresh session id is taken before each message in this sequence, so every request
            // queued below carries its own id.
            int sid = GlobalDataModel.GetSessionId;
            // The configuration read is queued first with cft set to ReadDaliBus, which marks it
            // as a read of the DALI bus device rather than the panel.
            AskDeviceConfig(sid, chl, adr, DeviceStaticType.ReadDaliBus, type, colourType);

            sid = GlobalDataModel.GetSessionId;
            // Group membership for the same channel and address is requested next, also as a DALI
            // bus read.
            sendGroupManage.AskDeviceGroupConfig(
                sid,
                chl,
                adr,
                DeviceStaticType.ReadDaliBus
            );

            // One scene request is queued per scene index, from 0 up to
            // DcaConfiguration.SceneNumber - 1. With a SceneNumber of 16, this loop queues 16
            // messages, scene numbers "0" through "15", each under its own session id.
            for (int i = 0; i < DcaConfiguration.SceneNumber; i++)
            {
                sid = GlobalDataModel.GetSessionId;
                // The scene request also carries type and colourType, so the reply can be read
                // with the device's colour model.
                sendSceneManage.DeviceSceneConfig(
                    sid,
                    chl,
                    adr,
                    DeviceStaticType.ReadDaliBus,
                    type,
                    colourType,
                    i.ToString()
                );
            }

            sid = GlobalDataModel.GetSessionId;
            // The dimming curve request goes last; AskDimmingCurve takes its own session id
            // internally.
            AskDimmingCurve(chl, adr, type);
            #endregion
        }

        /// <summary>
        /// Ask ets dataBase status.
        /// </summary>
        public void AskEtsDataBaseStatus()
        {
            // Queries the ETS database state. The request has only the pst=0 header and no channel
            // or address fields.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.EtsStatus.IntToString()};pst=0;";
            // The checksum covers exactly the ASCII bytes of messageData. The "#" and "*"
            // delimiters are added around it afterwards and are not part of the checksum.
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Queued with no trailing number, unlike AskDeviceList (300) and AskDeviceAddress
            // (60), which pass one in the slot DeviceStatus fills with its timeOut.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.EtsStatus);
        }

        /// <summary>
        /// Ask device list.
        /// </summary>
        /// <param name="chal">The chal.</param>
        /// <param name="type">Type.</param>
        /// <param name="cate">Cate.</param>
        public void AskDeviceList(string chal, string type, string cate)
        {
            // Asks for the device list of one channel, filtered by the type and cate strings
            // exactly as the caller passes them.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskDeviceList.IntToString()};pst=0;" +
                $"chal={chal},type={type},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Passes 300 in the final argument, the largest value in this class, which
            // InitAskDeviceAddress also uses.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskDeviceList, 300);
        }

        /// <summary>
        /// 发送询问网关通道地址是否被占用
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public void AskDeviceAddress(string chal, string cate)
        {
            // Asks which addresses on the channel are occupied; the reply is handled on the
            // receive side, not here.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceAddress.IntToString()};pst=0;chal={chal},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Queued with 60 in the slot DeviceStatus fills with its timeOut, the same value
            // SynDeviceBaseInfo uses.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.DeviceAddress, 60);
        }

        /// <summary>
        /// 询问网关通道地址的设备类型
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        public void AskDeviceType(string chal, string adr, string cate)
        {
            // Asks for the device type stored at one channel address; the interface groups this
            // with the other bus queries.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceType.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.DeviceType);
        }

        /// <summary>
        /// 发送询问设备配置
        /// </summary>
        /// <param name="chal">通道通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cft">发送总线还是面板</param>
        public void AskDeviceConfig(int sid, string chal, string adr, string cft, string type, string colourType)
        {
            // The session id comes from the caller rather than GetSessionId, so
            // AskDeviceConfigInfo can take the id just before queuing. The parameters are joined
            // with commas, in the form chal,adr,cft,type,cty.
            string messageData =
                $"{sid};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskDeviceConfig.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},cft={cft},type={type},cty={colourType};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Passes 20 in the final argument, the same slot DeviceStatus fills with its timeOut.
            SendMessage.EnqueueSendQueue(sid, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.AskDeviceConfig, 20);
        }
        #endregion

        #region 总线设备状态控制
        /// <summary>
        /// 发送地址分配的命令
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="nadr">新的设备地址</param>
        /// <param name="oadr">旧的设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        public bool DeviceAddressAllot(string chal, string nadr, string oadr, string cate, bool isShow = true)
        {
            // Reassigns a bus device from oadr to nadr and waits for the outcome instead of
            // queuing.
            int sId = GlobalDataModel.GetSessionId;
            var messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AddressAllot.IntToString()};pst=0;chal={chal},nadr={nadr},oadr={oadr},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // SendInfo returns the gateway's result for this session. CommKnxReadFunction turns it
            // into a bool, and isShow is passed on so callers such as bulk operations can turn off
            // its display.
            var result = SendMessage.SendInfo(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.AddressAllot);
            // The returned bool is the only success signal. AddressCardChange relies on it and
            // changes no card when it is false.
            return SendMessage.CommKnxReadFunction(result,isShow);
        }

        /// <summary>
        /// 设备卡片地址分配变更
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="nadr">新的设备地址</param>
        /// <param name="oadr">旧的设备地址</param>
        public string AddressCardChange(string chal, string nadr, string oadr)
        {
            // 详情卡片设备地址改变才触发以下逻辑
            if (oadr != nadr)
            {
                // Refuses the change if the cache already holds a device at nadr on this channel,
                // so two cards never share an address. A warning is shown and "" is returned
                // without sending anything.
                if (CommonCacheMethod.DeviceInfoByDeviceAddress(chal, nadr) != null)
                {
                    // The warning text is a language resource key resolved by LangHelper.
                    MessageBoxHelper.Warn(LangHelper.Lang("lang2024070201"));
                    return "";
                }
                // 发送分配总线设备地址命令
                if (!DeviceAddressAllot(chal, nadr, oadr, DeviceStaticType.Control))
                {
                    // An empty string means the allocation failed. Callers can tell this apart
                    // from success, which returns nadr, and from no change, which returns oadr.
                    return "";
                }

                // 发送成功后（将卡片设备地址显示变更）
                // 获取卡片列表中当前所在卡片实例(触发卡片删除逻辑)
                var model = CommonCacheMethod.DeviceInfo(chal, oadr);

                // 设备卡片地址清空
                model.DeviceAddress = "";
                // The card that held oadr is cleared so it no longer shows the moved device:
                // address and colour are emptied, status is set to NORMAL and the switch to OFF.
                model.DeviceAddressColor = "";
                model.DeviceStatus = DeviceStatusEnum.NORMAL;
                model.SwitchStatus = DeviceSwitchEnum.OFF;
                // ViewCardStatus is called after all fields are set, so the card is redrawn once
                // with the cleared state.
                model.ViewCardStatus(); // 刷新卡片状态
                return nadr;
            }
            // When oadr equals nadr, nothing is sent and the address is returned unchanged.
            return oadr;
        }

        /// <summary>
        /// 设备控制
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">设备类型</param>
        /// <param name="cmdtype">swh：开关，bt：亮度, ct：色温，rgbw：颜色， xy: xy色域值</param>
        /// <param name="val">相应的值</param>
        /// <param name="cate">发送总线还是面板</param>
        public void DeviceControl(string chal, string adr, string type, string cmdtype, string val, string cate)
        {
            // Looks up the card for this channel and address so the UI can show the new state
            // before the gateway answers. When there is no cached card, the command is still sent.
            var model = CommonCacheMethod.DeviceInfo(chal, adr);

            // The card updates below depend on cmdtype. An unrecognised cmdtype changes no field,
            // but the card is still refreshed and the command is still sent.
            if (model != null)
            {
                if (cmdtype == "swh")
                {
                    // For "swh", the value "0" sets OFF and any other value sets ON; for example,
                    // "1" and "2" both set ON.
                    model.SwitchStatus = (DeviceSwitchEnum)(val == "0" ? 0 : 1);
                }
                if (cmdtype == "bt")
                {
                    // For "bt", brightness zero also switches the card off and any non-zero
                    // brightness switches it on, so switch state and brightness stay consistent.
                    // The brightness string is then stored as is.
                    if (val == "0")
                    {
                        model.SwitchStatus = DeviceSwitchEnum.OFF;
                    }
                    else
                    {
                        model.SwitchStatus = DeviceSwitchEnum.ON;
                    }

                    model.CurrentBrightness = val;
                }

                if (cmdtype == "ct")
                {
                    // For "ct", the colour temperature string is stored unparsed.
                    model.CurrentColourTemperature = val;
                }
                if (cmdtype == "rgb" || cmdtype == "rgbw")
                {
                    // "rgb" and "rgbw" share one field, CurrentColour, which keeps the caller's
                    // raw string.
                    model.CurrentColour = val;
                }
                if (cmdtype == "xy")
                {
                    // "xy" also writes CurrentColour with the raw, unscaled value, before the
                    // scaling below replaces val for sending.
                    model.CurrentColour = val;
                }
                model.ViewCardStatus(); // 刷新卡片状态
            }
            // The xy value is scaled whether or not the device has a cached card, as in
            // BroadcastDeviceControl.
            if (cmdtype == "xy")
            {
                // Elements 1 and 2 of the split are read as x and y. double.Parse throws on
                // non-numeric text, and a split with fewer than three elements throws on indexing.
                string[] xy = SplitHelper.ArraySplit(val);
                double x = double.Parse(xy[1]);
                double y = double.Parse(xy[2]);
                // Only x decides whether scaling applies: if x is at most 1, both x and y are
                // multiplied by DcaConfiguration.XyConvertValue, even if y alone is larger. With x
                // = 20000.7 and y = 21000.2, neither is scaled and val becomes "|20000|21000".
                if (x <= 1)
                {
                    x *= DcaConfiguration.XyConvertValue;
                    y *= DcaConfiguration.XyConvertValue;
                }
                // The wire format is rebuilt with a leading "|" and whole numbers, as in "|x|y",
                // even though the card keeps the original val.
                val = $"|{(int)x}|{(int)y}";
            }
            // The session id is taken only after the card update and the xy conversion. For "xy",
            // the message field becomes "xy=|x|y".
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                    $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                    $"fun={DeviceManageFunEnum.DeviceControl.IntToString()};pst=0;" +
                    $"chal={chal},adr={adr},type={type},{cmdtype}={val},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Control commands are queued and not awaited, so the card may already show a state
            // the gateway has not confirmed.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.DeviceControl);
        }

        /// <summary>
        /// 广播设备控制（是针对通道里面的设备）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cmdtype">swh：开关，bt：亮度, ct：色温，rgbw：颜色， xy: xy色域值</param>
        /// <param name="val">相应的值</param>
        public void BroadcastDeviceControl(string chal, string cmdtype, string val)
        {
            // The xy handling matches DeviceControl: elements 1 and 2 are parsed, both are scaled
            // when x is at most 1, and the values are truncated to whole numbers in the "|x|y"
            // form.
            if (cmdtype == "xy")
            {
                string[] xy = SplitHelper.ArraySplit(val);
                double x = double.Parse(xy[1]);
                double y = double.Parse(xy[2]);
                if (x <= 1)
                {
                    x *= DcaConfiguration.XyConvertValue;
                    y *= DcaConfiguration.XyConvertValue;
                }
                val = $"|{(int)x}|{(int)y}";
            }
            // A broadcast names only the channel and the command, with no address, type or cate.
            // No cached cards are updated, unlike DeviceControl.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                    $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                    $"fun={DeviceManageFunEnum.BroadcastControl.IntToString()};pst=0;" +
                    $"chal={chal},{cmdtype}={val};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Queued with no trailing value, like DeviceControl.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.BroadcastControl);
        }
        #endregion

        #region 发送修改配置信息
        /// <summary>
        /// 发送设备的配置
        /// </summary>
        /// <param name="model">The model.</param>
        public void SetDeviceConfig(DeviceInfoViewModel model, bool isAll = false)
        {
            // The device config is sent before the dimming curve; a device skipped for having no
            // address gets neither.
            bool isSetDeviceConfig = SetOneDeviceConfig(model, isAll);
            // A false result means SetOneDeviceConfig found no address and queued nothing, so no
            // curve or scene writes follow for that device.
            if (!isSetDeviceConfig)
            {
                return;
            }
            // The curve is sent as the DimmingCurve enum's name text via ToString, while the
            // device type is sent through IntToString.
            SetDimmingCurve(model.Channel, model.DeviceAddress, model.DeviceType.IntToString(), model.DimmingCurve.ToString());
            // Scene configuration for the device goes last, through the scene sender's model
            // overload.
            sendSceneManage.DeviceSceneConfig(model);
        }

        /// <summary>
        /// 发送设备配置
        /// </summary>
        /// <param name="model">The model.</param>
        public bool SetOneDeviceConfig(DeviceInfoViewModel model, bool isAll = false)
        {
            // Devices with a null or empty address are skipped and false is returned, so nothing
            // is queued and IsEcgOpenDcaConfig is left unchanged.
            if (string.IsNullOrEmpty(model.DeviceAddress))
            {
                //不存在设备地址的设备过滤掉
                return false;
            }

            int sId = GlobalDataModel.GetSessionId;
            // Power-on and power-off colours are converted by CommonMethod.ColourParameter into
            // the component strings sent as opc and ofc.
            string opc = CommonMethod.ColourParameter(model.OpenColour);      //开启色域分量
            string ofc = CommonMethod.ColourParameter(model.OfflineColour);  //关机色域分量
            // If the power-on colour temperature equals the DcaConfiguration default, the string
            // "15" is sent in its place; otherwise the model's own value goes out. The next line
            // applies the same rule to the power-off temperature.
            string open = model.OpenColourTemperature == DcaConfiguration.OpenColourTemperature ? "15" : model.OpenColourTemperature;
            string offline = model.OfflineColourTemperature == DcaConfiguration.OfflineColourTemperature ? "15" : model.OfflineColourTemperature;
            // The full configuration body sets enb=1. The type-only write in
            // SetOneDeviceTypeConfig sends enb=0 with just the first six fields.
            string detailUrl =
                $"chal={model.Channel}" +
                $",adr={model.DeviceAddress}" +
                $",no={model.EcgAddress}" +
                $",enb=1" +
                $",type={model.DeviceType.IntToString()}" +
                $",cty={model.DeviceColourType.IntToString()}" +
                $",bt={model.PowerOnBrightness}" +
                $",gt={model.FadeTime}" +
                $",maxbt={model.MaxBrightness}" +
                $",minbt={model.MinBrightness}" +
                $",ofbt={model.PowerOffBrightness}" +
                $",mpbt={model.MinPhysicalBrightness}" +
                $",opc={opc}" +
                $",ofc={ofc}" +
                $",opct={open}" +
                $",ofct={offline}" +
                $",maxct={model.MaxColourTemperature}" +
                $",minct={model.MinColourTemperature}" +
                $",maxpct={model.MaxPhyColourTemperature}" +
                $",minpct={model.MinPhyColourTemperature}";

            // The body is wrapped in the usual header under fun=DeviceConfig, the same fun code
            // SetOneDeviceTypeConfig uses.
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceConfig.IntToString()};pst=0;" +
                $"{detailUrl};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";

            // Looks up the ETS data for the device's EcgAddress. If the entry or its
            // ModuleInstance is missing, the flag becomes false instead of throwing.
            var isOpenDcaConfig = CommonCacheMethod.EtsDataEcgInfo(model.EcgAddress)?.ModuleInstance?.IsActionDcaConfig ?? false;
            // The flag is stored on the model before the message is queued, so it reflects the ETS
            // cache at the time of sending.
            model.IsEcgOpenDcaConfig = isOpenDcaConfig;

            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.DeviceConfig);
            // true here means the message was queued, not that the gateway accepted it.
            return true;
        }

        /// <summary>
        /// 发送设备类型
        /// </summary>
        /// <param name="model">The model.</param>
        public bool SetOneDeviceTypeConfig(DeviceInfoViewModel model)
        {
            // As in SetOneDeviceConfig, a device without an address is skipped and false is
            // returned.
            if (string.IsNullOrEmpty(model.DeviceAddress))
            {
                //不存在设备地址的设备过滤掉
                return false;
            }

            int sId = GlobalDataModel.GetSessionId;

            // Only identity and type fields are sent, with enb=0, so type and colour type can be
            // written without the brightness and colour-temperature settings.
            string detailUrl =
                $"chal={model.Channel}" +
                $",adr={model.DeviceAddress}" +
                $",no={model.EcgAddress}" +
                $",enb=0" +
                $",type={model.DeviceType.IntToString()}" +
                $",cty={model.DeviceColourType.IntToString()}"
                ;

            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceConfig.IntToString()};pst=0;" +
                $"{detailUrl};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.DeviceConfig);
            // As with the full config, true only means the message was queued.
            return true;
        }

        /// <summary>
        /// 初始化询问设备动态地址
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public bool InitAskDeviceAddress(string chal, string type, string cate)
        {
            // Unlike the other ask methods, this one waits on SendInfo for the result before
            // returning.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.InitAddress.IntToString()};pst=0;" +
                $"chal={chal},type={type},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Passes 300 in SendInfo's final argument, the same value AskDeviceList uses.
            var result = SendMessage.SendInfo(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.InitAddress, 300);
            // isShow is fixed at false, so the result is only returned as a bool and not displayed
            // here.
            return SendMessage.CommKnxReadFunction(result,false);
        }

        /// <summary>
        /// 发送请求设备状态(主要询问设备是否在线。如果不在线，将无法获取设备配置信息)
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        /// <param name="timeOut">livetime</param>
        public void DeviceStatus(string chal, string adr, string cate, int timeOut = 3)
        {
            // Used to check whether a device answers before its configuration is read.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceBack.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // The caller's timeOut is passed straight through as the final argument, with 3 by
            // default.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                (int)DeviceManageFunEnum.DeviceBack, timeOut);
        }

        /// <summary>
        /// 询问制定设备类型
        /// </summary>
        /// <param name="cate">Cate.</param>
        public void EtsDatabaseEcgType(string cate)
        {
            // The channel comes from GlobalDataViewModel.Instance.ChannelValue, not from a
            // parameter, so the currently selected channel is always the one queried.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.EtsEcgType.IntToString()};pst=0;" +
                $"chal={GlobalDataViewModel.Instance.ChannelValue},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                (int)DeviceManageFunEnum.EtsEcgType);
        }

        /// <summary>
        /// 询问第index组地址的数据
        /// </summary>
        public void EtsDatabaseGroupType()
        {
            // Like EtsDatabaseEcgType, this request uses the globally selected channel and takes
            // no index or cate.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.EtsGroupType.IntToString()};pst=0;" +
                $"chal={GlobalDataViewModel.Instance.ChannelValue};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData,
                (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.EtsGroupType);
        }

        /// <summary>
        /// 设置设备地址列表报头
        /// </summary>
        /// <param name="chal">使用的通道</param>
        /// <param name="adrs">地址列表报头原数据(10,10,10,10,..)(16进制地址)</param>
        /// <param name="cate">发送总线还是面板</param>
        public void DeviceAddressListConfig(string chal, string adrs, string cate)
        {
            // adrs is inserted verbatim. The caller must build the comma-separated hex address
            // list, since no check is made here.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeviceAddressListConfig.IntToString()};pst=0;" +
                $"chal={chal},adrs={adrs},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                (int)DeviceManageFunEnum.DeviceAddressListConfig);
        }

        /// <summary>
        /// 发送设置16进制DA地址设备与DALI总线地址映射表（最多64个）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="nos">设备地址映射报头原数据(10,0,10,1,10,2,10,3...)(DALI总线地址)</param>
        /// <param name="cate">发送总线还是面板</param>
        public void EcgAddressMap(string chal, string nos, string cate)
        {
            // nos is inserted verbatim as the address-pair list. No length or format check is made
            // before queuing.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.EcgAdrMap.IntToString()};pst=0;" +
                $"chal={chal},nos={nos},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.EcgAdrMap);
        }

        /// <summary>
        /// 询问DA地址设备与DALI总线地址映射表（最多64个）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public void AskEcgAddressMap(string chal, string cate)
        {
            // Requests the map that EcgAddressMap writes, for the given channel and cate.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskEcgAdrMap.IntToString()};pst=0;" +
                $"chal={chal},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskEcgAdrMap);
        }

        /// <summary>
        /// 询问是否开启Dca配置
        /// </summary>
        /// <param name="chal">通道</param>
        public void AskEcgOpenDcaConfig(string chal)
        {
            // Only the channel is sent. The reply is what the receive side uses to learn whether
            // DCA configuration is enabled.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskEcgIsOpenConfig.IntToString()};pst=0;" +
                $"chal={chal};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskEcgIsOpenConfig);
        }

        /// <summary>
        /// 删除制定设备地址
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        /// <returns></returns>
        public bool AskDeleteAddress(string chal, string adr, string cate, bool isShow = true)
        {
            // Deletes an address and, like DeviceAddressAllot, waits for the gateway's result
            // instead of queuing.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.DeleteAddress.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            var result = SendMessage.SendInfo(sId, checkData, (int)CmdEnum.DeviceManage, (int)DeviceManageFunEnum.DeleteAddress);
            // isShow is passed to CommKnxReadFunction, as in DeviceAddressAllot, so callers can
            // turn off the display for bulk deletes.
            return SendMessage.CommKnxReadFunction(result,isShow);
        }

        /// <summary>
        /// 询问ota支持的设备类型
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public void AskDeviceTypes(string chal, string cate)
        {
            // Asks for the device types supported for OTA on the channel; nothing is cached here.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskDeviceTypes.IntToString()};pst=0;" +
                $"chal={chal},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskDeviceTypes);
        }

        /// <summary>
        /// 询问色彩类型
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public void AskDeviceColourTypes(string chal, string cate)
        {
            // Asks for the colour types of the channel; nothing is cached here.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskDeviceColourTypes.IntToString()};pst=0;" +
                $"chal={chal},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskDeviceColourTypes);
        }

        /// <summary>
        /// 询问调光曲线
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">驱动类型</param>
        public void AskDimmingCurve(string chal, string adr, string type)
        {
            // type is sent with the address because the curve request is tied to the driver type.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.AskDimmingCurve.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},type={type};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.AskDimmingCurve);
        }

        /// <summary>
        /// 设置调光曲线
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">驱动类型</param>
        /// <param name="cur">曲线枚举值</param>
        public void SetDimmingCurve(string chal, string adr, string type, string cur)
        {
            // cur is sent as given. SetDeviceConfig fills it with the DimmingCurve enum's name
            // text.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.SetDimmingCurve.IntToString()};pst=0;" +
                $"chal={chal},adr={adr},type={type},cur={cur};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.SetDimmingCurve);
        }

        /// <summary>
        /// 一键同步基本信息
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        public void SynDeviceBaseInfo(string chal, string cate)
        {
            // One request asks the gateway to sync base information for a whole channel.
            int sId = GlobalDataModel.GetSessionId;
            string messageData =
                $"{sId};cmd={CmdEnum.DeviceManage.IntToString()};" +
                $"fun={DeviceManageFunEnum.SynDevBase.IntToString()};pst=0;" +
                $"chal={chal},cate={cate};";
            byte[] bArray = System.Text.Encoding.ASCII.GetBytes(messageData);
            string checkData = "#" + messageData + Crc8Helper.ComputeChecksum(bArray) + "*";
            // Passes 60 in the final argument, the same value AskDeviceAddress uses.
            SendMessage.EnqueueSendQueue(sId, checkData, (int)CmdEnum.DeviceManage,
                    (int)DeviceManageFunEnum.SynDevBase, 60);
        }
        #endregion
    }
}
