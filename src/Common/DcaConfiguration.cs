/*
 * Holds app-wide constants and adjustable statics, and lookup tables that map DALI setting codes
 * to display text. It also reads the module instances of ETS devices into EtsModule records.
 * QueryEtsDataInfos walks every module instance of every device and fills a record from positional
 * module arguments and parameter refs. It keeps only the records it can assign to a channel and
 * publishes the distinct channel list through a static delegate. When asked, it stores the records
 * in GlobalDataModel and refreshes the driver and sensor cards through CommonCacheMethod lookups.
 */
using DaliGatewayConfiguration.Models.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.Project;
using DaliGatewayConfiguration.Models.Model.EtsData;
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Common
{
    /// <summary>
    /// Shared settings. The public static fields can be changed at runtime, while the const members
    /// are fixed at compile time.
    /// </summary>
    public class DcaConfiguration
    {
        public const string AppId = "M0085-A0218";

        public const string Title = "Dali Gateway App";
        public const string AssemblyCompany = "JALRATIX SMART CO., LTD.";
        public const string Publisher = "JALRATIX";
        [Obsolete]
        public const string Version = "2.1.3.6";
        [Obsolete]
        public const string PublicDate = "2026-08-11";

        public static string ProjectNotesId = "ProjectNotes";

        public static string Language = "en_US";
        public static string DLLPath = "/JALRATIX KNX DALI2 Gateway Confguration";

        /// <summary>
        /// "{{0}}" becomes a literal "{0}", so the result is a format string, e.g. "en_US" gives
        /// "…/Resources/Language/en_US.xaml". It is computed once during static initialization, so
        /// assigning DLLPath later does not change it.
        /// </summary>
        public static string LanguagePath = $"{DLLPath};component/Resources/Language/{{0}}.xaml";
        public static int SceneNumber = 16;

        public static int GroupNumber = 16;
        public static int EcgNumber = 64;
        /// <summary>
        /// Divisor that turns stored integer xy coordinates into fractions, e.g. 3127 / 10000 =
        /// 0.3127.
        /// </summary>
        public static int XyConvertValue = 10000;

        public static int MinColourTemperatureValue = 1000;
        public static int MaxColourTemperatureValue = 12000;

        public static string OpenColourTemperature = "Value before failure";
        public static string OfflineColourTemperature = "Unchange";
    }
    public class CommonMap
    {
        /// <summary>
        /// Each call builds a new map with 102 entries: 0–100 as percentages plus the code 255
        /// labelled "Unchange".
        /// </summary>
        public static Dictionary<int, string> PowerFailBrightness()
        {
            Dictionary<int, string> keyValues = new Dictionary<int, string>();
            for (int i = 0; i <= 100; i++)
            {
                keyValues.Add(i, i + " %");
            }
            keyValues.Add(255, "Unchange");
            return keyValues;
        }

        /// <summary>
        /// The same 0–100 percentages as PowerFailBrightness, but here 255 is labelled "Value
        /// before failure".
        /// </summary>
        public static Dictionary<int, string> PowerOnBrightness()
        {
            Dictionary<int, string> keyValues = new Dictionary<int, string>();
            for (int i = 0; i <= 100; i++)
            {
                keyValues.Add(i, i + " %");
            }
            keyValues.Add(255, "Value before failure");
            return keyValues;
        }

        /// <summary>
        /// Only the 101 percentage entries 0–100, with no 255 entry.
        /// </summary>
        public static Dictionary<int, string> Brightness()
        {
            Dictionary<int, string> keyValues = new Dictionary<int, string>();
            for (int i = 0; i <= 100; i++)
            {
                keyValues.Add(i, i + " %");
            }
            return keyValues;

        }

        /// <summary>
        /// Rebuilt on every get, so the two labels come from the language resources that are
        /// current at that moment. If a key is missing, LangHelper.Lang returns the key itself.
        /// </summary>
        public static Dictionary<int, string> DimmingCurve
        {
            get
            {
                return new Dictionary<int, string>()
                {
                    {0,LangHelper.Lang("lang2024052901") },
                    {1,LangHelper.Lang("lang2024052902") }
                };
            }
        }

        /// <summary>
        /// A single static instance that every caller shares, so changing it affects all readers.
        /// Fade codes 0–15 map to labels, and 0 means no fade.
        /// </summary>
        public static Dictionary<int, string> FadeTime = new Dictionary<int, string>()
        {
            { 0,"0s" },
            { 1,"0.7s" },
            { 2,"1.0s" },
            { 3,"1.4s" },
            { 4,"2.0s" },
            { 5,"2.8s" },
            { 6,"4.0s" },
            { 7,"5.6s" },
            { 8,"8.0s" },
            { 9,"11.3s" },
            { 10,"16s" },
            { 11,"22.6s" },
            { 12,"32s" },
            { 13,"45.2s" },
            { 14,"64s" },
            { 15,"90.5s" }
        };
    }

    public class EtsCommonMethod
    {
        /// <summary>
        /// Static callback that receives the distinct channel list. Assigning it replaces any
        /// earlier listener, and while it is null the list is dropped.
        /// </summary>
        public delegate void DelegateChannelCombView(List<string> list);
        public static DelegateChannelCombView delegateChannelCombView;

        /// <summary>
        /// When devices is null, it warns and returns without calling the delegate. Any exception
        /// inside is only logged, so the caller gets no error and the cards may be left partly
        /// updated.
        /// </summary>
        public static void QueryEtsDataInfos(IEnumerable<Device> devices, bool isCard, bool isSensor, bool isDrive)
        {
            try
            {
                List<EtsModule> infos = new List<EtsModule>();
                if (devices == null)
                {
                    MessageBoxHelper.Warn(LangHelper.Lang("lang2025012009"));
                    return;
                }
                foreach (Device device in devices)
                {
                    LogUtil.Info(device.Name + "=" + device.Id);
                    // Each module instance yields one candidate record, which is added only if a
                    // Channel was assigned below.
                    for (ushort i = 0; i < device.ModuleInstances.Count; i++)
                    {
                        ModuleInstance channel = device.ModuleInstances[i];
                        EtsModule infoModule = new EtsModule();
                        infoModule.Name = channel.ModuleDef.Name;
                        infoModule.ModuleInstance = new EtsModuleInstanceModel();
                        // Module arguments are read by position. Index 0 is the parameter offset
                        // base and index 1 is the object number base. Index 2 is a 1-based number
                        // stored 0-based ("5" becomes "4"), together with the module name. A null
                        // or non-numeric index-2 value throws, and the outer catch then ends the
                        // whole query.
                        for (int k = 0; k < channel.ModuleArguments.Count; k++)
                        {
                            ModuleArgument argument = channel.ModuleArguments[k];
                            switch (k)
                            {
                                case 0:
                                    infoModule.ModuleInstance.ParamOffsBase = argument.Value?.ToString();
                                    break;
                                case 1:
                                    infoModule.ModuleInstance.ObjNumberBase = argument.Value?.ToString();
                                    break;
                                case 2:
                                    infoModule.ModuleInstance.No = (int.Parse(argument.Value?.ToString()) - 1).ToString();
                                    infoModule.ModuleInstance.Name = argument.Name?.ToString();
                                    break;
                            }

                            // Re-checked after each argument once ObjNumberBase is set. Values
                            // 27–1902 give channel "0" and values above 1902 give "1", so 1902
                            // maps to "0" and 1903 to "1". Values of 26 or less leave Channel
                            // empty and the module is skipped.
                            if (!string.IsNullOrEmpty(infoModule.ModuleInstance.ObjNumberBase))
                            {
                                if (26 < int.Parse(infoModule.ModuleInstance.ObjNumberBase) && int.Parse(infoModule.ModuleInstance.ObjNumberBase) < 1902 + 1)
                                {
                                    infoModule.Channel = "0";
                                }
                                if (1902 < int.Parse(infoModule.ModuleInstance.ObjNumberBase))

                                {
                                    infoModule.Channel = "1";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(infoModule.Channel))
                        {
                            for (ushort j = 0; j < channel.ParameterInstanceRefs.Count; j++)
                            {
                                ParameterInstanceRef parameterRef = channel.ParameterInstanceRefs[j];
                                // Parameter refs are matched by index, depending on the name taken
                                // from argument 2. For GRP_NO, index 0 is the description, 9 the
                                // device type and 10 the colour type. If the name matches none of
                                // the three, the record is still kept with default values.
                                if (infoModule.ModuleInstance.Name == "GRP_NO")
                                {
                                    switch (j)
                                    {
                                        case 0:
                                            // An empty value leaves the existing description
                                            // untouched instead of blanking it.
                                            if (!string.IsNullOrEmpty(parameterRef.Value?.ToString()))
                                            {
                                                infoModule.ModuleInstance.Description = parameterRef.Value?.ToString();
                                            }

                                            break;
                                        case 9:
                                            infoModule.ModuleInstance.Type = TypeToDcaType(parameterRef.Value);
                                            break;
                                        case 10:
                                            infoModule.ModuleInstance.ColourType = parameterRef.Value.ObjectToEnum<ColourTypeEnum>();
                                            break;
                                    }
                                }
                                if (infoModule.ModuleInstance.Name == "ECG_NO")
                                {
                                    switch (j)
                                    {
                                        case 0:
                                            if (!string.IsNullOrEmpty(parameterRef.Value?.ToString()))
                                            {
                                                infoModule.ModuleInstance.Description = parameterRef.Value?.ToString();
                                            }

                                            break;
                                        case 2:
                                            infoModule.ModuleInstance.Type = TypeToDcaType(parameterRef.Value);
                                            break;
                                        case 14:
                                            infoModule.ModuleInstance.ColourType = parameterRef.Value.ObjectToEnum<ColourTypeEnum>();
                                            break;
                                        case 41:
                                            // Only the exact text "1" turns this flag on; anything
                                            // else, including null, gives false.
                                            infoModule.ModuleInstance.IsActionDcaConfig = parameterRef.Value?.ToString() == "1";
                                            break;
                                    }
                                }
                                if (infoModule.ModuleInstance.Name == "Sensor_NO")
                                {
                                    switch (j)
                                    {
                                        case 0:
                                            if (!string.IsNullOrEmpty(parameterRef.Value?.ToString()))
                                            {
                                                infoModule.ModuleInstance.Description = parameterRef.Value?.ToString();
                                            }
                                            // Sensors always get the DT type and an Unknown colour
                                            // type, whatever their other parameters say.
                                            infoModule.ModuleInstance.Type = DeviceTypeEnum.DT;
                                            infoModule.ModuleInstance.ColourType = ColourTypeEnum.Unknown;
                                            break;
                                        case 18:
                                            // "0" means Exist; any other value, including a
                                            // missing one, means ExistBrig.
                                            if (parameterRef.Value?.ToString() == "0")
                                            {
                                                infoModule.ModuleInstance.SensorType = SensorTypeEnum.Exist;
                                            }
                                            else
                                            {
                                                infoModule.ModuleInstance.SensorType = SensorTypeEnum.ExistBrig;
                                            }
                                            break;
                                    }
                                }
                            }
                            infos.Add(infoModule);
                        }
                    }

                }

                // Distinct channel values in the order they first appear, e.g. ["0","1"]. The list
                // may be empty, and the delegate is still invoked with it.
                var channels = infos.GroupBy(p => p.Channel).Select(g => g.First().Channel).ToList();

                delegateChannelCombView?.Invoke(channels);

                if (isCard)
                {
                    UpdateCardView(infos, isSensor, isDrive);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【数据库错误】{ex}");
            }
        }

        /// <summary>
        /// Stores the new record list globally first, ahead of the CommonCacheMethod lookups below,
        /// and then refreshes each driver or sensor card.
        /// </summary>
        private static void UpdateCardView(List<EtsModule> modules, bool isSensor, bool isDrive)
        {
            GlobalDataModel.EtsDataInfos = modules;

            if (isDrive)
            {
                var driveInfos = CommonCacheMethod.DeviceInfos();
                foreach (var deviceInfo in driveInfos)
                {
                    // Each card is reset to defaults before matching, so a card with no matching
                    // ECG loses its old values. EcgAddress is only overwritten when a match is
                    // found.
                    var ecg = CommonCacheMethod.EtsDataEcgInfo(deviceInfo.Channel, deviceInfo.EcgAddress);
                    deviceInfo.EcgUniqueType = UniqueTypeEnum.Unknown;
                    deviceInfo.EcgType = DeviceTypeEnum.DT;
                    deviceInfo.EcgcColourType = ColourTypeEnum.Unknown;
                    deviceInfo.EcgDescription = "";
                    deviceInfo.IsEcgOpenDcaConfig = false;
                    if (ecg != null)
                    {
                        deviceInfo.EcgUniqueType = ecg?.ModuleInstance == null ? UniqueTypeEnum.Unknown : ecg.ModuleInstance.UniqueType;
                        deviceInfo.EcgType = ecg?.ModuleInstance == null ? DeviceTypeEnum.DT : ecg.ModuleInstance.Type;
                        deviceInfo.EcgcColourType = ecg?.ModuleInstance == null ? ColourTypeEnum.Unknown : ecg.ModuleInstance.ColourType;
                        deviceInfo.EcgAddress = ecg.ModuleInstance.No;
                        deviceInfo.EcgDescription = ecg?.ModuleInstance?.Description;
                        deviceInfo.IsEcgOpenDcaConfig = ecg.ModuleInstance.IsActionDcaConfig;
                    }
                    // Runs for every device, whether or not a matching ECG was found.
                    deviceInfo.ViewCardStatus();
                }
            }

            if (isSensor)
            {
                var sensors = CommonCacheMethod.SensorInfos();
                foreach (var sensor in sensors)
                {
                    // Same reset-then-fill pattern for sensors, using the sensor lookup and only
                    // the type and description fields.
                    var ecg = CommonCacheMethod.EtsDataSensorInfo(sensor.Channel, sensor.EcgAddress);
                    sensor.EcgType = SensorTypeEnum.Unknown;
                    sensor.EcgDescription = "";
                    if (ecg != null)
                    {
                        sensor.EcgType = ecg?.ModuleInstance == null ? SensorTypeEnum.Unknown : ecg.ModuleInstance.SensorType;
                        sensor.EcgDescription = ecg?.ModuleInstance?.Description;
                    }
                    sensor.ViewCardStatus();

                }

            }

        }

        /// <summary>
        /// Maps "0" to DT6, "1" to DT8 and "2" to DT7. Any other value, including null, falls back
        /// to DT1.
        /// </summary>
        private static DeviceTypeEnum TypeToDcaType(object type)
        {
            switch (type?.ToString())
            {
                case "0":
                    return DeviceTypeEnum.DT6;
                case "1":
                    return DeviceTypeEnum.DT8;
                case "2":
                    return DeviceTypeEnum.DT7;
                default:
                    return DeviceTypeEnum.DT1;
            }
        }

    }
}
