/*
 * Parses text replies from the DALI gateway, made of frames holding comma-separated key=value
 * parameters, and applies them to cached controller and sensor view models, to shared ETS mapping
 * and clash lists, and to the UI. ReceiveDeviceManageMessage routes each reply by its function
 * code to one handler and logs any exception a handler throws. Handlers look models up through
 * CommonCacheMethod by channel and address, overwrite fields, refresh the card with
 * ViewCardStatus, and report through static delegates that UI code assigns. Some replies trigger
 * further requests through SendDeviceManage. An address reply with an empty clash list asks for
 * types and colour types. A colour-type reply asks for the status of each addressed device. Each
 * heartbeat asks for status per address and, with pst=2, for the ETS address map. State shared
 * across calls is GlobalDataModel.EtsDataInfos, GlobalDataModel.DeviceClashAddress and the static
 * cateType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.Model.EtsData;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Business.DeviceManage
{
    /// <summary>
    /// 接收处理
    /// </summary>
    public class ReceiveDeviceManage : IReceiveDeviceManage
    {
        #region 代理
        public delegate void DelegateDeviceConfig(DeviceInfoViewModel value);

        /// <summary>
        /// Raised by ReceiveDeviceDetail with the model returned by
        /// CommonMethod.DeviceControllersChange. The field is static, so one subscriber list is
        /// shared by every instance, and a null field means the reply is parsed but nobody is told.
        /// </summary>
        public static DelegateDeviceConfig delegateDeviceConfig;

        public delegate void DelegateDeviceDimmingCurve(int value);

        /// <summary>
        /// Raised by ReceiveAskDimmingCurve with the parsed curve value. It is raised even when no
        /// cached model matches, and carries 0 when the "cur" text is not an integer.
        /// </summary>
        public static DelegateDeviceDimmingCurve delegateDeviceDimmingCurve;

        public delegate void DelegateDeviceClashAddress(ObservableCollection<EtsEcgModel> value, bool isFlashing);

        /// <summary>
        /// Raised by ClashAddressHandle with isFlashing true for controllers. It is also raised by
        /// the heartbeat handler on a pst=2 reply, with true for controller clashes and false
        /// otherwise. The collection passed is always GlobalDataModel.DeviceClashAddress itself.
        /// </summary>
        public static DelegateDeviceClashAddress delegateDeviceClashAddress;

        public delegate void DelegateDeviceDiagnosis(string fail, string workTime, string chal, string adr);

        /// <summary>
        /// Raised only in the controller branch of ReceiveDeviceStatus, with the raw "fail" and
        /// "wt" strings plus channel and address. It runs before delegateDeviceStatus for the same
        /// frame.
        /// </summary>
        public static DelegateDeviceDiagnosis delegateDeviceDiagnosis;

        public delegate void DelegateSensorChangeStatus(DeviceSensorInfoViewModel model);

        /// <summary>
        /// Raised by ReceiveDeviceStatus for sensor frames, after the sensor model's status and
        /// brightness are updated and its card refreshed.
        /// </summary>
        public static DelegateSensorChangeStatus delegateSensorChangeStatus;

        public delegate void DelegateDeviceStatus(DeviceInfoViewModel DeviceSensorInfoViewModel);

        /// <summary>
        /// Raised by ReceiveDeviceStatus for controller frames, after the diagnosis delegate, with
        /// the updated cached model.
        /// </summary>
        public static DelegateDeviceStatus delegateDeviceStatus;
        #endregion
        /// <summary>
        /// Used by handlers to send follow-up requests to the gateway, so one reply can cause more
        /// replies that come back through ReceiveDeviceManageMessage.
        /// </summary>
        private readonly ISendDeviceManage sendDeviceManage;

        private readonly GroupManage.ISendGroupManage sendGroupManage;

        private readonly SceneManage.ISendSceneManage sendSceneManage;
        /// <summary>
        /// Category of the last heartbeat that carried a "cate" key. It is static, so it outlives
        /// the message. A pst=2 heartbeat without "cate" therefore reuses the category of an
        /// earlier heartbeat when it asks for the ECG address map.
        /// </summary>
        private static string cateType = "0";

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="fun"></param>
        /// <param name="recStr"></param>
        public void ReceiveDeviceManageMessage(string fun, string recStr)
        {
            // Any exception from a handler is logged here and is not rethrown. Malformed input can
            // therefore leave a reply only partly applied, with no error reaching the caller.
            try
            {
                // fun is the function code as text. A code with no case here, such as "4", falls
                // to default and the reply is ignored.
                switch (fun)
                {
                    case "1":
                        //20、设备配发K/S通道设备短地址
                        ReceiveDeviceAddressAllot(recStr);
                        break;
                    case "2":
                        //22、查询设备列表
                        ReceiveAskDeviceList(recStr);
                        break;
                    case "3":
                        //23、设备配置详情
                        ReceiveDeviceDetail(recStr);
                        break;
                    case "6":
                        //27、设备状态回复
                        ReceiveDeviceStatus(recStr);
                        break;
                    case "8":
                        //28、在线ets应用程序数据库状态
                        ReceiveAskEtsDataBaseStatus(recStr);
                        break;
                    case "9":
                        //29、ECG虚拟地址与控制器类型描述映射
                        ReceiveEtsDatabaseEcgType(recStr);
                        break;
                    case "10":
                        //30、GROUP虚拟组号与类型描述映射
                        ReceiveEtsDatabaseGroupType(recStr);
                        break;
                    case "12":
                        //18、设备虚拟地址查询应答
                        ReceiveAskDeviceAddress(recStr);
                        break;
                    case "13":
                        //33、控制器类型查询应答
                        ReceiveAskDeviceType(recStr);
                        break;
                    case "14":
                        //15、查询虚拟地址与ets数据映射
                        ReceiveEcgAddressMap(recStr);
                        break;
                    case "15":
                        //24、生成虚拟地址与ets数据映射
                        ReceiveAskEcgAddressMap(recStr);
                        break;
                    case "17":
                        //21、删除子设备
                        ReceiveAskDeleteAddress(recStr);
                        break;
                    case "18":
                        //34、ECG是否可以进行上电开灯配置
                        ReceiveAskEcgOpenDcaConfig(recStr);
                        break;
                    case "22":
                        //路灯规约新增报文
                        ReceiveAskDeviceColourTypes(recStr);
                        break;
                    case "23":
                        //路灯规约新增报文
                        ReceiveAskDeviceTypes(recStr);
                        break;
                    case "25":
                        //路灯规约新增报文
                        ReceiveAskDimmingCurve(recStr);
                        break;
                    case "26":
                        //35、网关心跳包
                        ReceiveSynDeviceBaseInfo(recStr);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The whole exception text goes to the error log. Handlers called directly, not
                // through this method, get no such protection.
                LogUtil.Error($"【异常信息】{ex}");
            }
        }
        /// <summary>
        /// Creates its own send managers, so each instance has separate senders. The delegates, in
        /// contrast, are static and shared.
        /// </summary>
        public ReceiveDeviceManage()
        {
            sendDeviceManage = new SendDeviceManage();
            sendGroupManage = new GroupManage.SendGroupManage();
            sendSceneManage = new SceneManage.SendSceneManage();
        }

        /// <summary>
        /// 20、设备配发K/S通道设备短地址
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveDeviceAddressAllot(string receive)
        {
            //设备配发K/S通道设备短地址
            CommonMethod.IsReceiveAck(receive);
        }

        /// <summary>
        /// 22、查询设备列表
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDeviceList(string receive)
        {
            // Uses plain Split on ';', ',' and '=' rather than SplitHelper. A parameter without
            // '=' makes data[1] throw IndexOutOfRangeException.
            string[] receiveSplit = receive.Split(';');
            string cate = "";
            string chal = "";
            string adr = "";
            string type = "";
            string cty = "";
            // The variables sit outside the loop, so if several segments carry the same key, the
            // last one wins. Only one model is updated per reply.
            foreach (string item in receiveSplit)
            {
                // Segments with no comma, such as a bare header, are skipped. A segment with a
                // single parameter and no comma is skipped too.
                if (item.Contains(","))
                {
                    string[] result = item.Split(',');
                    foreach (string info in result)
                    {
                        string[] data = info.Split('=');
                        switch (data[0])
                        {
                            case "chal":
                                chal = data[1];
                                break;
                            case "adr":
                                adr = data[1];
                                break;
                            case "type":
                                type = data[1];
                                break;
                            case "cty":
                                cty = data[1];
                                break;
                            case "cate":
                                cate = data[1];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Any cate other than DeviceStaticType.Control, including an empty one when the key is
            // missing, is handled as a sensor.
            if (cate == DeviceStaticType.Control)
            {
                // The model is looked up in the cache by channel and address. If none exists the
                // reply is dropped, so this handler never creates entries.
                DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, adr);
                if (model != null)
                {
                    model.Channel = chal;
                    model.DeviceAddress = adr;
                    model.DeviceType = type.StringToEnum<DeviceTypeEnum>();
                    model.DeviceColourType = cty.StringToEnum<ColourTypeEnum>();
                    // DeviceUniqueType combines the type and colour type just set, so it must be
                    // recomputed after either of them changes.
                    model.DeviceUniqueType = EnumTypeToUniqueType.TypeToUnique(model.DeviceType, model.DeviceColourType);
                }
            }
            else
            {
                // Sensors get only address and type. "cty" is ignored for them.
                DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, adr);
                if (model != null)
                {
                    model.Channel = chal;
                    model.DeviceAddress = adr;
                    model.DeviceType = type.StringToEnum<SensorTypeEnum>();
                }
            }
        }

        /// <summary>
        /// 23、设备配置详情
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveDeviceDetail(string receive)
        {
            // A fresh model collects the reply. It is not the cached one, and the cache is touched
            // only through CommonMethod.DeviceControllersChange below.
            string[] receiveSplit = receive.Split(';');
            int index = 0;
            DeviceInfoViewModel deviceInfo = new DeviceInfoViewModel();
            foreach (string item in receiveSplit)
            {
                if (item.Contains(","))
                {
                    string[] result = item.Split(',');
                    foreach (string info in result)
                    {
                        string[] data = info.Split('=');
                        switch (data[0])
                        {
                            case "chal":
                                deviceInfo.Channel = data[1];
                                break;
                            case "adr":
                                deviceInfo.DeviceAddress = data[1];
                                break;
                            case "enb":
                                deviceInfo.Enable = data[1];
                                break;
                            case "cft":
                                deviceInfo.ReadType = data[1];
                                break;
                            case "type":
                                deviceInfo.DeviceType = data[1].StringToEnum<DeviceTypeEnum>();
                                break;
                            case "cty":
                                deviceInfo.DeviceColourType = data[1].StringToEnum<ColourTypeEnum>();
                                break;
                            case "bt":
                                deviceInfo.PowerOnBrightness = data[1];
                                break;
                            case "gt":
                                deviceInfo.FadeTime = data[1];
                                break;
                            case "maxbt":
                                deviceInfo.MaxBrightness = data[1];
                                break;
                            case "minbt":
                                deviceInfo.MinBrightness = data[1];
                                break;
                            case "ofbt":
                                deviceInfo.PowerOffBrightness = data[1];
                                break;
                            case "mpbt":
                                deviceInfo.MinPhysicalBrightness = data[1];
                                break;
                            case "opc":
                                // ColourViewFormat reshapes the raw colour text for display. "ofc"
                                // on the next case does the same.
                                deviceInfo.OpenColour = data[1].ColourViewFormat();
                                break;
                            case "ofc":
                                deviceInfo.OfflineColour = data[1].ColourViewFormat();
                                break;
                            case "opct":
                                // The raw text is stored first, so a non-numeric value stays as
                                // received. It is replaced only by the rounded number.
                                deviceInfo.OpenColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    // A value below DcaConfiguration.MinColourTemperatureValue
                                    // skips rounding: continue moves to the next parameter and
                                    // leaves the raw text from the line above.
                                    if (index < DcaConfiguration.MinColourTemperatureValue) continue;
                                    // Rounds to the nearest 100, with halves going up. For
                                    // example, 2750 becomes 27.5, then 28, then 2800, while 2749
                                    // becomes 27.49, then 27, then 2700.
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.OpenColourTemperature = value.ToString();
                                }
                                break;
                            case "ofct":
                                deviceInfo.OfflineColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    // Same minimum rule as "opct". Values under the configured
                                    // minimum keep their raw text.
                                    if (index < DcaConfiguration.MinColourTemperatureValue) continue;
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.OfflineColourTemperature = value.ToString();
                                }
                                break;
                            // The max, min and physical colour temperatures below are rounded to
                            // 100 with no minimum check, unlike "opct" and "ofct".
                            case "maxct":
                                deviceInfo.MaxColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.MaxColourTemperature = value.ToString();
                                }
                                break;
                            case "minct":
                                deviceInfo.MinColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.MinColourTemperature = value.ToString();
                                }
                                break;
                            case "maxpct":
                                deviceInfo.MaxPhyColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.MaxPhyColourTemperature = value.ToString();
                                }
                                break;
                            case "minpct":
                                deviceInfo.MinPhyColourTemperature = data[1];
                                index = 0;
                                if (int.TryParse(data[1], out index))
                                {
                                    int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                                    deviceInfo.MinPhyColourTemperature = value.ToString();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // A reply without an "adr" value is dropped silently, before the cache or the UI is
            // touched.
            if (string.IsNullOrEmpty(deviceInfo.DeviceAddress)) return;
            // The parsed detail is handed to CommonMethod.DeviceControllersChange, and the model
            // it returns, not deviceInfo, is what subscribers receive.
            DeviceInfoViewModel model = CommonMethod.DeviceControllersChange(deviceInfo);
            if (delegateDeviceConfig != null) delegateDeviceConfig(model);
        }

        /// <summary>
        /// 27、设备状态回复
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveDeviceStatus(string receive)
        {
            // SplitHelper splits frames, parameters and key=value pairs here. One reply may hold
            // several frames, each updating one model.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);

            // Declared outside the frame loop, so a key missing from a later frame keeps the
            // previous frame's value rather than resetting. fail starts at "0".
            string chal = "";
            string adr = "";
            string fail = "0";
            string swh = "";
            string bt = "";
            string rgbw = "";
            string ct = "";
            string cate = "";
            string est = "";
            string lbt = "";
            string wt = "";

            string[] arry;
            foreach (string item in receiveSplit)
            {
                arry = SplitHelper.ParameterSplit(item);
                // Frames without parameters are skipped. The split on the line above is computed
                // but not used for them.
                if (SplitHelper.ParameterContains(item) == false) continue;

                foreach (string info in arry)
                {
                    string[] data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "adr":
                            adr = data[1];
                            break;
                        case "fail":
                            fail = data[1];
                            break;
                        case "swh":
                            swh = data[1];
                            break;
                        case "bt":
                            bt = data[1];
                            break;
                        // Whichever colour key comes last in the frame, whether RGBW, RGB or xy,
                        // fills the same field. The text is stored unchanged.
                        case "rgbw":
                        case "rgb":
                        case "xy":
                            rgbw = data[1];
                            break;
                        case "ct":
                            ct = data[1];
                            break;
                        case "cate":
                            cate = data[1];
                            break;
                        case "est":
                            est = data[1];
                            break;
                        case "lbt":
                            lbt = data[1];
                            break;
                        case "wt":
                            wt = data[1];
                            break;
                        default:
                            break;
                    }
                }

                // The branch is chosen per frame from cate, which may be inherited from an earlier
                // frame. A non-sensor cate, including empty, is treated as a controller.
                if (cate == DeviceStaticType.Sensor)
                {
                    DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, adr);
                    // return, not continue: a frame with no cached sensor ends the whole method,
                    // so later frames in the same reply are not applied.
                    if (model == null) return;
                    model.Channel = chal;
                    // The est text is mapped to SensorStatusEnum via ObjectToEnum, and lbt is
                    // stored as the current brightness text.
                    SensorStatusEnum estInt = est.ObjectToEnum<SensorStatusEnum>();
                    model.DeviceStatus = estInt;
                    model.CurrentBrightness = lbt;
                    model.ViewCardStatus();

                    if (delegateSensorChangeStatus != null) delegateSensorChangeStatus(model);
                }
                else
                {
                    DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, adr);
                    // As in the sensor branch, an unknown controller stops processing of all
                    // remaining frames.
                    if (model == null) return;
                    model.Channel = chal;
                    model.SwitchStatus = swh.StringToEnum<DeviceSwitchEnum>();
                    // Clash is sticky. Once a model is Clash, the fail value cannot change it. The
                    // heartbeat handler's pst=2 path is where controller models are set back to
                    // NORMAL.
                    model.DeviceStatus = model.DeviceStatus==DeviceStatusEnum.Clash?DeviceStatusEnum.Clash:fail.StringToEnum<DeviceStatusEnum>();
                    model.CurrentBrightness = bt;
                    model.CurrentColourTemperature = ct;
                    int index = 0;
                    // Same rounding to 100 as in ReceiveDeviceStatus's detail parsing. For
                    // example, 4049 becomes 4000, and non-numeric ct text stays as received.
                    if (int.TryParse(ct, out index))
                    {
                        int value = (int)(Math.Round(index / 100.0, MidpointRounding.AwayFromZero)) * 100;
                        model.CurrentColourTemperature = value.ToString();
                    }
                    model.CurrentColour = rgbw;
                    model.ViewCardStatus();

                    // Diagnosis runs before status, so diagnosis subscribers see the frame's raw
                    // fail and wt values before the status subscriber sees the updated model.
                    if (delegateDeviceDiagnosis != null) delegateDeviceDiagnosis(fail, wt, chal, adr);
                    if (delegateDeviceStatus != null) delegateDeviceStatus(model);
                }
            }
        }

        /// <summary>
        /// 28、在线ets应用程序数据库状态
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskEtsDataBaseStatus(string receive)
        {
            // Each frame containing "ack" sets the global ETS status, so with several frames the
            // last one decides. Every failing frame shows its own error box.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            foreach (string item in receiveSplit)
            {
                if (item.Contains("ack") == false) continue;
                // Regex.Split keeps what follows "ack=". For example, "ack=1" gives an empty
                // string and then "1". A frame holding "ack" but not "ack=" gives a single element
                // and counts as a failure.
                string[] data = Regex.Split(item, "ack=");
                // int.Parse throws if the text after "ack=" is not a whole integer, for instance
                // when more parameters follow. The dispatcher then logs it and the status is not
                // changed.
                if (data.Length > 1 && int.Parse(data[1]) == 1)
                {
                    GlobalDataViewModel.Instance.EtsStatus = ReceiveAckEnum.Success;
                    continue;
                }
                // Any value other than 1 marks the ETS database as failed and shows a localised
                // error message.
                GlobalDataViewModel.Instance.EtsStatus = ReceiveAckEnum.Fail;
                MessageBoxHelper.Error(LangHelper.Lang("lang2024042004"));
            }
        }

        /// <summary>
        /// 29、ECG虚拟地址与控制器类型描述映射
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveEtsDatabaseEcgType(string receive)
        {
            // Each frame with parameters describes one ETS entry and appends one EtsModule to the
            // shared GlobalDataModel.EtsDataInfos.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            foreach (string item in receiveSplit)
            {
                // A new model per frame, so values do not leak between frames here, unlike
                // ReceiveDeviceStatus.
                EtsEcgModel model = new EtsEcgModel();

                string[] arry = SplitHelper.ParameterSplit(item);
                if (SplitHelper.ParameterContains(item))
                {
                    foreach (string info in arry)
                    {
                        string[] data = SplitHelper.KeyValueSplit(info);
                        switch (data[0])
                        {
                            case "chal":
                                model.Channel = data[1];
                                break;
                            case "ecg":
                                model.Ecg = data[1];
                                break;
                            case "type":
                                model.Type = data[1];
                                break;
                            case "cty":
                                model.ColourType = data[1];
                                break;
                            case "cate":
                                model.Cate = data[1];
                                break;
                            default:
                                break;
                        }
                    }
                    // Controller entries keep device and colour type. Sensor entries keep only
                    // SensorType, so "cty" is dropped for sensors.
                    if (model.Cate == DeviceStaticType.Control)
                    {
                        EtsModule dataModel = new EtsModule()
                        {
                            Name = "ECG",
                            Channel = model.Channel,
                            ModuleInstance = new EtsModuleInstanceModel()
                            {
                                Name = "ECG_NO",
                                No = model.Ecg,
                                Type = model.Type.StringToEnum<DeviceTypeEnum>(),
                                ColourType = model.ColourType.StringToEnum<ColourTypeEnum>()
                            }
                        };
                        // Entries are appended without checking for existing ones, so a repeated
                        // reply adds the same mapping again. Lookups such as
                        // CommonCacheMethod.EtsDataEcgInfo then read this list.
                        GlobalDataModel.EtsDataInfos.Add(dataModel);
                    }
                    else
                    {
                        EtsModule dataModel = new EtsModule()
                        {
                            Name = "Sensor",
                            Channel = model.Channel,
                            ModuleInstance = new EtsModuleInstanceModel()
                            {
                                Name = "Sensor_NO",
                                No = model.Ecg,
                                SensorType = model.Type.StringToEnum<SensorTypeEnum>(),
                            }
                        };
                        GlobalDataModel.EtsDataInfos.Add(dataModel);
                    }
            }
        }
    }

        /// <summary>
        /// 30、GROUP虚拟组号与类型描述映射
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveEtsDatabaseGroupType(string receive)
        {
            // One EtsModule named "Group" is appended per frame with parameters.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            foreach (string item in receiveSplit)
            {
                EtsGroupModel model = new EtsGroupModel();

                string[] arry = SplitHelper.ParameterSplit(item);
                if (SplitHelper.ParameterContains(item))
                {
                    foreach (string info in arry)
                    {
                        string[] data = SplitHelper.KeyValueSplit(info);
                        switch (data[0])
                        {
                            case "chal":
                                model.Channel = data[1];
                                break;
                            case "gno":
                                model.GroupNo = data[1];
                                break;
                            case "type":
                                model.Type = data[1];
                                break;
                            case "cty":
                                model.ColourType = data[1];
                                break;
                            default:
                                break;
                        }
                    }
                    // The group's "type" is read as a UniqueTypeEnum and split back into device
                    // type and colour type. The parsed "cty" value is not used for the module.
                    UniqueTypeEnum type = model.Type.StringToEnum<UniqueTypeEnum>();
                    EtsModule dataModel = new EtsModule()
                    {
                        Name = "Group",
                        Channel = model.Channel,
                        ModuleInstance = new EtsModuleInstanceModel()
                        {
                            Name = "GRP_NO",
                            No = model.GroupNo,
                            Type = EnumTypeToUniqueType.TypeToDeviceType(type),
                            ColourType = EnumTypeToUniqueType.TypeToColourType(type)
                        }
                    };
                    // Appended to the same shared list as ECG and sensor entries. They are told
                    // apart by Name.
                    GlobalDataModel.EtsDataInfos.Add(dataModel);
                }
            }
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveDeviceConfigList(string receive)
        {
        }

        /// <summary>
        /// 18、设备虚拟地址查询应答
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDeviceAddress(string receive)
        {
            // Lists which short addresses answered on a channel, plus an optional clash list, and
            // marks matching cached models as present.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            string address = "";
            // eaddresses stays null when the key is absent, and that skips ClashAddressHandle
            // entirely.
            string eaddresses = null;
            string chal = "";
            string cate = "";
            // The clash list is replaced before parsing. Each address reply therefore starts with
            // an empty clash list, while heartbeats only append to it.
            GlobalDataModel.DeviceClashAddress = new ObservableCollection<EtsEcgModel>();
            foreach (string item in receiveSplit)
            {
                if (item.Contains(","))
                {
                    string[] result = item.Split(',');
                    foreach (string info in result)
                    {
                        string[] data = info.Split('=');
                        switch (data[0])
                        {
                            case "chal":
                                chal = data[1];
                                break;
                            case "adrs":
                                address = data[1];
                                break;
                            case "cate":
                                cate = data[1];
                                break;
                            case "eadrs":
                                // An empty "eadrs" is turned into "|". ClashAddressHandle reads
                                // that marker as "no clashes" and sends the type queries.
                                eaddresses = string.IsNullOrEmpty(data[1]) ? "|" : data[1];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Addresses come as one multi-value string. Empty elements are skipped below, and
            // addresses with no cached model are ignored.
            string[] addressSplit = SplitHelper.ArraySplit(address);
            foreach (string item in addressSplit)
            {
                if (string.IsNullOrEmpty(item)) continue;
                if (cate == DeviceStaticType.Control)
                {
                    DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, item);
                    if (model == null) continue;
                    model.DeviceAddress = item;
                    // A controller that answered gets its address confirmed and brightness
                    // controls shown.
                    model.IsBrightnessType = Visibility.Visible;
                }
                else
                {
                    DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, item);
                    if (model == null) continue;
                    // A sensor that answered is enabled in the UI.
                    model.IsEnabled = true;
                    model.DeviceAddress = item;
                }
            }

            // Runs after all addresses are applied, so clash handling sees the updated models.
            if (eaddresses != null) ClashAddressHandle(eaddresses, chal, cate);

        }

        /// <summary>
        /// 冲突地址处理
        /// </summary>
        /// <param name="eaddresses"></param>
        /// <param name="channel"></param>
        /// <param name="cate"></param>
        private void ClashAddressHandle(string eaddresses, string channel, string cate)
        {
            // Builds the clash list from '|'-separated short addresses and then decides between
            // showing the clash dialog and asking for device types.
            if (string.IsNullOrEmpty(eaddresses) == false)
            {
                // Empty pieces are skipped. For example, "3|7" adds entries 3 and 7, while the
                // marker "|" adds nothing.
                foreach (string clashInfoItem in eaddresses.Split('|')?.ToList())
                {
                    if (string.IsNullOrEmpty(clashInfoItem)) continue;
                    EtsEcgModel clashInfo = new EtsEcgModel();
                    clashInfo.Ecg = clashInfoItem;
                    clashInfo.Channel = channel;
                    GlobalDataModel.DeviceClashAddress.Add(clashInfo);
                }
            }

            // Cached models are removed only when a subscriber exists and at least one clash was
            // listed.
            if (delegateDeviceClashAddress != null && GlobalDataModel.DeviceClashAddress.Count > 0)
            {
                if (cate == DeviceStaticType.Control)
                {
                    // The removal uses the channel currently selected in GlobalDataViewModel, not
                    // the channel from the reply, before the clash list is shown with isFlashing
                    // true.
                    CommonCacheMethod.RemoveDeviceInfos(GlobalDataViewModel.Instance.ChannelValue);
                    delegateDeviceClashAddress(GlobalDataModel.DeviceClashAddress, true);
                }
                else
                {
                    // For sensors the cached sensor models are removed, but no delegate is raised.
                    CommonCacheMethod.RemoveSensorInfos(GlobalDataViewModel.Instance.ChannelValue);
                }
            }
            // Only an empty clash list, meaning the marker set by ReceiveAskDeviceAddress, leads
            // to the follow-up queries.
            if ("|" == eaddresses)
            {
                // These replies return as codes "23" and "22". Each recomputes DeviceUniqueType
                // from the current type and colour type, so the later of the two yields the
                // combined value.
                sendDeviceManage.AskDeviceTypes(channel, cate);
                sendDeviceManage.AskDeviceColourTypes(channel, cate);
            }
        }

        /// <summary>
        /// 33、控制器类型查询应答
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDeviceType(string receive)
        {
            //控制器类型查询
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            // Variables sit outside the frame loop, so keys missing from a frame keep earlier
            // frames' values.
            string chal = "";
            string cty = "";
            string type = "";
            string address = "";
            string cate = "";
            foreach (string item in receiveSplit)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    string[] array = SplitHelper.ParameterSplit(item);
                    foreach (string info in array)
                    {
                        string[] data = SplitHelper.KeyValueSplit(info);
                        switch (data[0])
                        {
                            case "chal":
                                chal = data[1];
                                break;
                            case "cty":
                                cty = data[1];
                                break;
                            case "type":
                                type = data[1];
                                break;
                            case "adr":
                                address = data[1];
                                break;
                            case "cate":
                                cate = data[1];
                                break;
                            default:
                                break;
                        }
                    }
                    if (cate == DeviceStaticType.Control)
                    {
                        DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, address);
                        // When both cty and type are "0", the reply is ignored for that controller
                        // and the cached type is left as it was.
                        if (model != null && (cty != "0" || type != "0"))
                        {
                            model.DeviceAddress = address;
                            model.DeviceColourType = cty.StringToEnum<ColourTypeEnum>();
                            model.DeviceType = type.StringToEnum<DeviceTypeEnum>();
                            model.DeviceUniqueType = EnumTypeToUniqueType.TypeToUnique(model.DeviceType, model.DeviceColourType);
                            model.ViewCardStatus();
                        }
                    }
                    else
                    {
                        // Sensors are updated whenever a model exists, even with type "0".
                        DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, address);
                        if (model != null)
                        {
                            model.DeviceAddress = address;
                            model.DeviceType = type.StringToEnum<SensorTypeEnum>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 15、查询虚拟地址与ets数据映射
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveEcgAddressMap(string receive)
        {
        }

        /// <summary>
        /// 24、生成虚拟地址与ets数据映射
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskEcgAddressMap(string receive)
        {
            // Maps each controller or sensor short address to an ETS ECG number using the shared
            // EtsDataInfos list.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            string chal = "";
            string nos = "";
            string cate = "";
            foreach (string item in receiveSplit)
            {
                // Unlike most handlers, there is no ParameterContains check, so every frame's
                // pieces go through KeyValueSplit.
                string[] totalAry = SplitHelper.ParameterSplit(item);
                foreach (string info in totalAry)
                {
                    string[] data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "nos":
                            nos = data[1];
                            break;
                        case "cate":
                            cate = data[1];
                            break;
                        default:
                            break;
                    }
                }
            }
            if (string.IsNullOrEmpty(nos) == false)
            {
                string[] noAry = SplitHelper.ArraySplit(nos);
                // Walks DcaConfiguration.EcgNumber addresses, starting at 0. Element index+1 of
                // the split belongs to address index, and element 0 is not read.
                for (int index = 0; index < DcaConfiguration.EcgNumber; index++)
                {
                    // nos must split into at least EcgNumber+1 elements. Otherwise this throws
                    // part-way, and addresses already handled stay updated.
                    string noValue = noAry[index + 1];
                    if (cate == DeviceStaticType.Control)
                    {
                        DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, index.ToString());
                        // The ECG number is looked up in EtsDataInfos for this channel. A missing
                        // entry gives null.
                        EtsModule ets = CommonCacheMethod.EtsDataEcgInfo(chal, noValue);
                        if (model != null && ets != null)
                        {
                            model.EcgAddress = noValue;
                            model.EcgType = ets.ModuleInstance.Type;
                            model.EcgcColourType = ets.ModuleInstance.ColourType;
                            model.EcgUniqueType = EnumTypeToUniqueType.TypeToUnique(model.EcgType, model.EcgcColourType);
                            // Copies the ETS description so the card shows the entry's text.
                            model.EcgDescription = ets?.ModuleInstance?.Description;
                            model.ViewCardStatus();
                        }
                        // The ETS list is loaded but holds no such ECG number, so the mapping is
                        // kept and the type is reset to DT with an Unknown colour. When the list
                        // is empty, the model is left untouched.
                        if (model != null && ets == null && GlobalDataModel.EtsDataInfos.Count > 0)
                        {
                            model.EcgAddress = noValue;
                            model.EcgType = DeviceTypeEnum.DT;
                            model.EcgcColourType = ColourTypeEnum.Unknown;
                            model.EcgUniqueType = EnumTypeToUniqueType.TypeToUnique(model.EcgType, model.EcgcColourType);
                            model.EcgDescription = "";
                            model.ViewCardStatus();
                        }
                    }
                    else
                    {
                        // Sensor branch. The sensor is looked up by address index, and the ETS
                        // sensor entry by number.
                        DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, index.ToString());
                        EtsModule ets = CommonCacheMethod.EtsDataSensorInfo(chal, noValue);
                        if (model != null && ets != null)
                        {
                            model.EcgAddress = noValue;
                            model.EcgType = ets.ModuleInstance.SensorType;
                            model.ViewCardStatus();
                        }
                        // As for controllers, Unknown is set only when the ETS list has entries.
                        if (model != null && ets == null&& GlobalDataModel.EtsDataInfos.Count > 0)
                        {
                            model.EcgAddress = noValue;
                            model.EcgType = SensorTypeEnum.Unknown;
                            model.ViewCardStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 21、删除子设备
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveAskDeleteAddress(string receive)
        {
            // The delete reply is only checked as an acknowledgement.
            CommonMethod.IsReceiveAck(receive);
        }

        /// <summary>
        /// 34、ECG是否可以进行上电开灯配置
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskEcgOpenDcaConfig(string receive)
        {
            // Reads a per-address flag string saying whether each ECG allows power-on
            // configuration.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            string chal = "";
            string flg = "";
            foreach (string item in receiveSplit)
            {
                string[] data;
                string[] parameterSplit = SplitHelper.ParameterSplit(item);
                foreach (string info in parameterSplit)
                {
                    data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "flg":
                            flg = data[1];
                            break;
                        default:
                            break;
                    }
                }

            }
            string[] result = SplitHelper.ArraySplit(flg);
            // Starts at 1 because element i belongs to short address i-1, which matches the offset
            // used in ReceiveAskEcgAddressMap.
            for (int i = 1; i < result.Length; i++)
            {
                DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal,(i-1).ToString());
                if (model != null)
                {
                    // Only "1" enables the option. Any other value, including empty, disables it.
                    model.IsEcgOpenDcaConfig = result[i] == "1";
                }
            }
        }

        /// <summary>
        /// 路灯配置
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDeviceTypes(string receive)
        {
            // Receives device types for a whole channel in one multi-value field, with element i
            // belonging to address i-1.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            string chal = "";
            string type = "";
            string cate = "";
            foreach (string item in receiveSplit)
            {
                string[] data;
                string[] parameterSplit = SplitHelper.ParameterSplit(item);
                foreach (string info in parameterSplit)
                {
                    data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "type":
                            type = data[1];
                            break;
                        case "cate":
                            cate = data[1];
                            break;
                        default:
                            break;
                    }
                }
            }
            // Only the last "type" and "cate" across frames are used.
            string[] result = SplitHelper.ArraySplit(type);
            if (cate == DeviceStaticType.Control)
            {
                for (int i = 1; i < result.Length; i++)
                {
                    DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, (i - 1).ToString());
                    if (model != null)
                    {
                        // An empty entry defaults a controller to DT rather than keeping its
                        // previous type.
                        if (string.IsNullOrEmpty(result[i]))
                        {
                            model.DeviceType = DeviceTypeEnum.DT;
                        }
                        else
                        {
                            model.DeviceType = result[i].StringToEnum<DeviceTypeEnum>();
                        }
                        // Uses the colour type already on the model. The colour-type reply
                        // recomputes this, so either order of the two replies ends combined.
                        model.DeviceUniqueType = EnumTypeToUniqueType.TypeToUnique(model.DeviceType, model.DeviceColourType);
                        model.ViewCardStatus();
                    }
                }
            }
            else
            {
                // Sensors use the same offset, and an empty entry becomes Unknown.
                for (int i = 1; i < result.Length; i++)
                {
                    DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, (i-1).ToString());
                    if (model != null)
                    {
                        if (string.IsNullOrEmpty(result[i]))
                        {
                            model.DeviceType = SensorTypeEnum.Unknown;
                        }
                        else
                        {
                            model.DeviceType = result[i].StringToEnum<SensorTypeEnum>();
                        }
                        model.ViewCardStatus();
                    }
                }
            }
        }
        /// <summary>
        /// 路灯配置
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDeviceColourTypes(string receive)
        {
            // Updates controller colour types per address, then asks for the status of every
            // addressed device on the channel.
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            string chal = "";
            string cty = "";
            string cate = "";
            foreach (string item in receiveSplit)
            {
                string[] data;
                string[] parameterSplit = SplitHelper.ParameterSplit(item);
                foreach (string info in parameterSplit)
                {
                    data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "cty":
                            cty = data[1];
                            break;
                        case "cate":
                            cate = data[1];
                            break;
                        default:
                            break;
                    }
                }
            }
            string[] result = SplitHelper.ArraySplit(cty);
            // Only controllers take colour types. For sensors this loop is skipped, but status
            // requests below are still sent.
            if (cate == DeviceStaticType.Control)
            {
                for (int i = 1; i < result.Length; i++)
                {
                    DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, (i-1).ToString());
                    if (model != null)
                    {
                        // An empty entry becomes Unknown. For example, with elements empty, "2",
                        // empty, addresses 0 and 2 become Unknown and address 1 takes value 2.
                        if (string.IsNullOrEmpty(result[i]))
                        {
                            model.DeviceColourType = ColourTypeEnum.Unknown;
                        }
                        else
                        {
                            model.DeviceColourType = result[i].StringToEnum<ColourTypeEnum>();
                        }
                        // Recomputed from the current DeviceType, which ReceiveAskDeviceTypes may
                        // already have set.
                        model.DeviceUniqueType = EnumTypeToUniqueType.TypeToUnique(model.DeviceType, model.DeviceColourType);
                        model.ViewCardStatus();
                    }
                }
            }
            // Holds either the controller or the sensor collection, so a non-generic IEnumerable
            // is used.
            IEnumerable list;
            if (cate == DeviceStaticType.Control)
            {
                list = CommonCacheMethod.DeviceInfos(chal);
            }
            else
            {
                list = CommonCacheMethod.SensorInfos(chal);
            }
            // dynamic lets one loop read DeviceAddress from either model type. The property is
            // bound at runtime.
            foreach (dynamic item in list)
            {
                if (!string.IsNullOrEmpty(item.DeviceAddress))
                {
                    // Only models with an address are queried. Their replies come back as code "6"
                    // and are handled by ReceiveDeviceStatus.
                    sendDeviceManage.DeviceStatus(chal, item.DeviceAddress, cate);
                }
            }
        }

        /// <summary>
        /// 25、调光曲线查询
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskDimmingCurve(string receive)
        {
            //调光曲线查询
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            // Reads the dimming curve for one controller. As elsewhere, a key repeated in later
            // frames overwrites earlier ones.
            string chal = "";
            string adr = "";
            string curve = "";
            foreach (string item in receiveSplit)
            {
                string[] data;
                string[] parameterSplit = SplitHelper.ParameterSplit(item);
                foreach (string info in parameterSplit)
                {
                    data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "adr":
                            adr = data[1];
                            break;
                        case "cur":
                            curve = data[1];
                            break;
                        default:
                            break;
                    }
                }
            }
            DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, adr);
            // TryParse leaves 0 when "cur" is missing or not an integer, so 0 is stored and
            // reported in that case.
            _ = int.TryParse(curve,out int curveValue);
            if (model != null)
            {
                model.DimmingCurve = curveValue;
            }
            // Subscribers are told even when no cached model matched.
            if (delegateDeviceDimmingCurve != null)
            {
                delegateDeviceDimmingCurve(curveValue);
            }
        }

        /// <summary>
        /// 35、网关心跳包
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveSynDeviceBaseInfo(string receive)
        {
            //网关信息
            string[] receiveSplit = SplitHelper.DataFrameSplit(receive);
            // The heartbeat lists all addresses on a channel, with parallel lists of type, colour
            // type and clash flag.
            string chal = "";
            string cate = "";
            List<string> addressList = new List<string>();
            List<string> typesList = new List<string>();
            List<string> cTypesList = new List<string>();
            List<string> phyList = new List<string>();
            foreach (string item in receiveSplit)
            {
                string[] data;
                string[] parameterSplit = SplitHelper.ParameterSplit(item);
                foreach (string info in parameterSplit)
                {
                    data = SplitHelper.KeyValueSplit(info);
                    switch (data[0])
                    {
                        case "chal":
                            chal = data[1];
                            break;
                        case "adr":
                            // Empty pieces are dropped in every list. Positions stay aligned only
                            // if no list has empty entries within it.
                            addressList = data[1].Split('|').Where(w => !string.IsNullOrEmpty(w)).ToList();
                            break;
                        case "cate":
                            // Also stored in the static cateType for the pst=2 request below and
                            // for later heartbeats.
                            cate = data[1]; cateType = cate;
                            break;
                        case "type":
                            typesList = data[1].Split('|').Where(w => !string.IsNullOrEmpty(w)).ToList();
                            break;
                        case "cty":
                            cTypesList = data[1].Split('|').Where(w => !string.IsNullOrEmpty(w)).ToList();
                            break;
                        case "acf":
                            phyList = data[1].Split('|').Where(w => !string.IsNullOrEmpty(w)).ToList();
                            break;
                        default:
                            break;
                    }
                }
            }
            if (cate == DeviceStaticType.Control)
            {
                // typesList, cTypesList and phyList are indexed by the address position. Each must
                // be at least as long as addressList, or the loop throws part-way.
                for (int i = 0; i < addressList.Count; i++)
                {
                    DeviceInfoViewModel model = CommonCacheMethod.DeviceInfo(chal, addressList[i]);
                    if (model != null)
                    {
                        model.DeviceAddress = addressList[i];
                        // Type and colour type are overwritten from the heartbeat, and the unique
                        // type is recomputed from both.
                        model.DeviceType = typesList[i].StringToEnum<DeviceTypeEnum>();
                        model.DeviceColourType = cTypesList[i].StringToEnum<ColourTypeEnum>();
                        model.IsBrightnessType = Visibility.Visible;
                        model.DeviceUniqueType = EnumTypeToUniqueType.TypeToUnique(model.DeviceType, model.DeviceColourType);
                        model.ViewCardStatus();
                    }
                    // A clash flag of "1" records the address as a clash with its type, colour
                    // type and category. This happens even when no model is cached.
                    if (phyList[i] == "1")
                    {
                        //冲突
                        EtsEcgModel clashInfo = new EtsEcgModel();
                        clashInfo.Ecg = addressList[i];
                        clashInfo.Channel = chal;
                        clashInfo.Type = typesList[i];
                        clashInfo.ColourType = cTypesList[i];
                        clashInfo.Cate = cate;
                        // Appended to the existing list without a duplicate check, so clashes from
                        // repeated heartbeats accumulate until ReceiveAskDeviceAddress replaces
                        // the list.
                        GlobalDataModel.DeviceClashAddress.Add(clashInfo);
                    }
                    // A status request is sent for every listed address, whether or not a model
                    // was found.
                    sendDeviceManage.DeviceStatus(chal, addressList[i], cate, 3);
                }
            }
            else
            {
                // Sensor heartbeat. Models are enabled and typed, and clashes are recorded the
                // same way.
                for (int i = 0; i < addressList.Count; i++)
                {
                    DeviceSensorInfoViewModel model = CommonCacheMethod.SensorInfo(chal, addressList[i]);
                    if (model != null)
                    {
                        model.IsEnabled = true;
                        // Sensors still read cTypesList[i] when a clash is flagged, so the "cty"
                        // list must cover sensors too.
                        model.DeviceType = typesList[i].StringToEnum<SensorTypeEnum>();
                        model.DeviceAddress = addressList[i];
                        model.ViewCardStatus();
                    }
                    if (phyList[i] == "1")
                    {
                        //冲突
                        EtsEcgModel clashInfo = new EtsEcgModel();
                        clashInfo.Ecg = addressList[i];
                        clashInfo.Channel = chal;
                        clashInfo.Type = typesList[i];
                        clashInfo.ColourType = cTypesList[i];
                        clashInfo.Cate = cate;
                        GlobalDataModel.DeviceClashAddress.Add(clashInfo);
                    }
                    sendDeviceManage.DeviceStatus(chal, addressList[i], cate, 3);
                }
            }

            // A plain substring test on the whole reply. Here the ECG address map is requested for
            // the selected channel, using cateType.
            if (receive.Contains("pst=2"))
            {
                //同步网关数据更新处理
                sendDeviceManage.AskEcgAddressMap(GlobalDataViewModel.Instance.ChannelValue, cateType);
                // Clash statuses change only when a subscriber exists and clashes have been
                // collected.
                if (delegateDeviceClashAddress != null && GlobalDataModel.DeviceClashAddress.Count>0)
                {
                    // The first clash entry's category decides the branch for the whole list.
                    if( GlobalDataModel.DeviceClashAddress[0].Cate==DeviceStaticType.Control)
                    {
                    // All controllers of the first entry's channel are read, so they can be reset
                    // after clash marking.
                    IEnumerable<DeviceInfoViewModel> deviceInfoViewModels = CommonCacheMethod.DeviceInfos(GlobalDataModel.DeviceClashAddress[0].Channel);
                    foreach (EtsEcgModel item in GlobalDataModel.DeviceClashAddress)
                    {
                        // A clash entry with no cached controller model is skipped.
                        DeviceInfoViewModel d = CommonCacheMethod.DeviceInfo(item.Channel, item.Ecg);
                        if (d != null)
                        {
                            d.DeviceStatus = DeviceStatusEnum.Clash;
                        }
                    }
                        // Devices on that channel that are not listed as clashes are set back to
                        // NORMAL. This clears the sticky Clash kept by ReceiveDeviceStatus.
                        foreach (DeviceInfoViewModel item in deviceInfoViewModels)
                        {
                        // Matches on address only, not channel, against the whole clash list.
                        EtsEcgModel clash=GlobalDataModel.DeviceClashAddress.FirstOrDefault(f => f.Ecg == item.DeviceAddress);
                            if (clash == null)
                            {
                             item.DeviceStatus = DeviceStatusEnum.NORMAL;
                            }
                        }
                        // Controllers get the clash list with isFlashing true after their statuses
                        // are updated.
                        delegateDeviceClashAddress(GlobalDataModel.DeviceClashAddress, true);
                    }
                    else
                    { 
                        // Sensor clashes are reported with isFlashing false, and no model status
                        // is changed.
                        delegateDeviceClashAddress(GlobalDataModel.DeviceClashAddress, false); }
                }
            }
        }
    }
}
