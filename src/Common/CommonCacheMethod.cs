/*
 * Static lookups and resets over the shared in-memory collections
 * GlobalDataModel.DeviceControllers, DeviceSensorInfos and EtsDataInfos, which all callers read
 * and change through these methods. Overloads without a channel argument filter on
 * GlobalDataViewModel.Instance.ChannelValue, so their result follows whichever channel is
 * selected. Single lookups return the first match or null, and Where-based lookups return deferred
 * queries that are filtered again each time they are enumerated. The Remove methods never take
 * entries out of a collection: they reset matched entries in place to an unknown, unaddressed
 * state and then call ViewCardStatus so each entry can refresh its derived status.
 */
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.Model.EtsData;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace DaliGatewayConfiguration.Common
{
    /// <summary>
    /// Holds no state of its own; every member is static and works on GlobalDataModel, so changes
    /// made here are seen by every other reader of those collections.
    /// </summary>
    public class CommonCacheMethod
    {
        /// <summary>
        /// 设备信息,通过设备地址获取设备信息
        /// </summary>
        public static DeviceInfoViewModel DeviceInfoByDeviceAddress(string chal, string adr)
        {
            // Matches on the string form of DeviceAddress with ordinal equality, so "05" does not
            // find address 5. A null DeviceAddress gives null, so a null adr matches the first
            // unaddressed device in the channel. An entry reset by the Remove methods has
            // DeviceAddress "", so adr "" finds it.
            return GlobalDataModel.DeviceControllers.
             FirstOrDefault(f => f.Channel == chal && f.DeviceAddress?.ToString() == adr);
        }
        /// <summary>
        /// 设备信息
        /// </summary>
        public static DeviceInfoViewModel DeviceInfo(string chal, string adr)
        {
            // Matches on the slot number No, not on the bus address. For example, No 5 matches adr
            // "5", not "05".
            return GlobalDataModel.DeviceControllers.
             FirstOrDefault(f => f.Channel == chal && f.No.ToString() == adr);
        }
        /// <summary>
        /// Same slot lookup as above, but the channel is read from the current selection at the
        /// moment of the call.
        /// </summary>
        public static DeviceInfoViewModel DeviceInfo(string adr)
        {
            return GlobalDataModel.DeviceControllers.
             FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.No.ToString() == adr);
        }
        public static IEnumerable<DeviceInfoViewModel> DeviceInfos(string chal)
        {
            // The result is deferred, so entries added or moved to the channel after this call but
            // before enumeration are still included.
            return GlobalDataModel.DeviceControllers.Where(f => f.Channel == chal);

        }
        public static IEnumerable<DeviceInfoViewModel> DeviceInfos()
        {
            // The selected channel is read during enumeration, not when this method returns. A
            // query held across a channel switch therefore yields the new channel's devices.
            return GlobalDataModel.DeviceControllers.
             Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue);

        }
        public static void RemoveDeviceInfo(string adr)
        {
            // adr must name a slot No in the selected channel. If it does not, _base is null and
            // the member reads below throw.
            var _base = DeviceInfo(adr);
            // Builds a blank model that keeps only the slot position, channel and EcgAddress.
            // Types are set to Unknown, and every other property keeps its constructor default.
            var device = new DeviceInfoViewModel()
            {
                No = _base.No,
                Column = _base.Column,
                Row = _base.Row,
                Channel = _base.Channel,
                DeviceUniqueType = UniqueTypeEnum.Unknown,
                EcgUniqueType = UniqueTypeEnum.Unknown,
                EcgAddress = _base.EcgAddress
            };

            // Copies every property onto the existing instance instead of replacing it in
            // DeviceControllers, so any code holding a reference to _base sees the reset.
            _base.DeviceUniqueType = device.DeviceUniqueType;
            _base.EcgUniqueType = device.EcgUniqueType;
            _base.defaultEcgName = device.defaultEcgName;
            _base.No = device.No;
            _base.ToolTipInfo = device.ToolTipInfo;
            _base.CardNo = device.CardNo;
            _base.Column = device.Column;
            _base.Row = device.Row;
            _base.Channel = device.Channel;
            _base.DeviceAddress = device.DeviceAddress;
            // EcgAddress keeps its old value because it was carried into device.
            // RemoveDeviceInfos, by contrast, clears it to "".
            _base.EcgAddress = device.EcgAddress;
            _base.Enable = device.Enable;
            _base.ReadType = device.ReadType;
            _base.DeviceStatus = device.DeviceStatus;
            _base.SwitchStatus = device.SwitchStatus;
            _base.DeviceType = device.DeviceType;
            _base.DeviceColourType = device.DeviceColourType;
            _base.EcgType = device.EcgType;
            _base.EcgcColourType = device.EcgcColourType;
            _base.PowerOnBrightness = device.PowerOnBrightness;
            _base.PowerOffBrightness = device.PowerOffBrightness;
            _base.FadeTime = device.FadeTime;
            _base.MinPhysicalBrightness = device.MinPhysicalBrightness;
            _base.MaxBrightness = device.MaxBrightness;
            _base.MinBrightness = device.MinBrightness;
            _base.OpenColour = device.OpenColour;
            _base.OfflineColour = device.OfflineColour;
            _base.OpenColourTemperature = device.OpenColourTemperature;
            _base.OfflineColourTemperature = device.OfflineColourTemperature;
            _base.MaxColourTemperature = device.MaxColourTemperature;
            _base.MinColourTemperature = device.MinColourTemperature;
            _base.MaxPhyColourTemperature = device.MaxPhyColourTemperature;
            _base.MinPhyColourTemperature = device.MinPhyColourTemperature;
            _base.DimmingCurve = device.DimmingCurve;
            _base.CurrentBrightness = device.CurrentBrightness;
            _base.CurrentColourTemperature = device.CurrentColourTemperature;
            _base.CurrentColour = device.CurrentColour;
            _base.DeviceImage = device.DeviceImage;
            _base.EcgImage = device.EcgImage;
            _base.Background = device.Background;
            _base.EcgAddressColor = device.EcgAddressColor;
            _base.DeviceAddressColor = device.DeviceAddressColor;
            _base.IsUpdateAddress = device.IsUpdateAddress;

            _base.IsBrightnessType = device.IsBrightnessType;
            _base.IsColourTempType = device.IsColourTempType;
            _base.IsColourType = device.IsColourType;

            // Scenes and Groups are replaced by the blank model's collections, not cleared. Any
            // reference to the old collections keeps its old contents.
            _base.Scenes = device.Scenes;


            _base.Groups = device.Groups;

            // Runs last, so the status is computed from the fully reset values.
            _base.ViewCardStatus();
        }
        public static void RemoveDeviceInfos()
        {
            // Walks the ECG addresses "0" to the string form of EcgNumber-1 and resets the first
            // entry holding each one. For example, if EcgNumber were 3, entries at "0", "1" and
            // "2" are reset. Entries at higher or non-numeric addresses, or with duplicate
            // addresses, are left alone.
            for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
            {
                var device = GlobalDataModel.DeviceControllers.
             FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.EcgAddress == i.ToString());
                if (device != null)
                {
                    device.DeviceUniqueType = UniqueTypeEnum.Unknown;
                    device.EcgUniqueType = UniqueTypeEnum.Unknown;
                    // Once EcgAddress becomes "", this entry no longer matches any i, so it is
                    // reset only once.
                    device.DeviceAddress = "";
                    device.EcgAddress = "";
                    device.ViewCardStatus();
                }
            }
        }

        /// <summary>
        /// Matches slots by No instead of EcgAddress, so slots 0 to EcgNumber-1 of the given
        /// channel are cleared whether or not they had an address.
        /// </summary>
        public static void RemoveDeviceInfos(string chal)
        {
            for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
            {
                var device = GlobalDataModel.DeviceControllers.
             FirstOrDefault(f => f.Channel == chal && f.No == i);
                if (device != null)
                {
                    device.DeviceUniqueType = UniqueTypeEnum.Unknown;
                    device.EcgUniqueType = UniqueTypeEnum.Unknown;
                    device.DeviceAddress = "";
                    device.EcgAddress = "";
                    device.ViewCardStatus();
                }
            }
        }


        public static IEnumerable<DeviceSensorInfoViewModel> SensorInfos(string chal)
        {
            return GlobalDataModel.DeviceSensorInfos.Where(f => f.Channel == chal);
        }
        public static IEnumerable<DeviceSensorInfoViewModel> SensorInfos()
        {
            return GlobalDataModel.DeviceSensorInfos.
       Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue);
        }
        public static DeviceSensorInfoViewModel SensorInfo(string chal, string adr)
        {
            return GlobalDataModel.DeviceSensorInfos.
   FirstOrDefault(f => f.Channel == chal && f.No.ToString() == adr);
        }
        public static DeviceSensorInfoViewModel SensorInfo(string adr)
        {
            return GlobalDataModel.DeviceSensorInfos.
             FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.No.ToString() == adr);
        }
        /// <summary>
        /// Finds the sensor by EcgAddress, not by No as RemoveDeviceInfo does. An unmatched adr is
        /// ignored without error.
        /// </summary>
        public static void RemoveSensorInfo(string adr)
        {
            var device = GlobalDataModel.DeviceSensorInfos.
             FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.EcgAddress == adr);
            if (device == null)
                return;
            device.DeviceType = SensorTypeEnum.Unknown;
            device.EcgType = SensorTypeEnum.Unknown;
            device.DeviceAddress = "";
            device.EcgAddress = "";
            device.ViewCardStatus();
        }
        public static void RemoveSensorInfos()
        {
            // Same address walk as RemoveDeviceInfos, applied to sensors of the selected channel.
            for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
            {
                var device = GlobalDataModel.DeviceSensorInfos.
             FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.EcgAddress == i.ToString());
                if (device != null)
                {
                    device.DeviceType = SensorTypeEnum.Unknown;
                    device.EcgType = SensorTypeEnum.Unknown;
                    device.DeviceAddress = "";
                    device.EcgAddress = "";
                    device.ViewCardStatus();
                }
            }

        }
        public static void RemoveSensorInfos(string chal)
        {
            // Matches sensor slots by No in the given channel, like the device overload taking a
            // channel.
            for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
            {
                var device = GlobalDataModel.DeviceSensorInfos.
             FirstOrDefault(f => f.Channel == chal && f.No == i);
                if (device != null)
                {
                    device.DeviceType = SensorTypeEnum.Unknown;
                    device.EcgType = SensorTypeEnum.Unknown;
                    device.DeviceAddress = "";
                    device.EcgAddress = "";
                    // Only this sensor reset restores EcgName from defaultEcgName. The other two
                    // sensor resets leave the name unchanged.
                    device.EcgName = device.defaultEcgName;
                    device.ViewCardStatus();
                }
            }
        }

        public static IEnumerable<string> EtsChannel()
        {
            // Yields each distinct channel once, in the order it first appears. ToList makes the
            // result a snapshot, so later changes to EtsDataInfos do not show in it.
            return GlobalDataModel.EtsDataInfos
    .GroupBy(p => p.Channel)
    .Select(g =>
    {
        return g.First().Channel;
    })
    .ToList();

        }


        public static IEnumerable<EtsModule> EtsDataInfos()
        {
            return GlobalDataModel.EtsDataInfos
                 .Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue);

        }
        public static IEnumerable<EtsModule> EtsDataInfos(string channel)
        {
            return GlobalDataModel.EtsDataInfos
                 .Where(f => f.Channel == channel);

        }
        public static EtsModule EtsDataInfo()
        {
            // Returns the first module of the selected channel in collection order, or null if the
            // channel has none.
            return GlobalDataModel.EtsDataInfos
                .Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue).
                 FirstOrDefault();
        }
        public static EtsModule EtsDataInfo(string channel)
        {
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == channel).
            FirstOrDefault();
        }

        public static IEnumerable<EtsModule> EtsDataGroupInfos()
        {
            // The null-conditional makes modules without a ModuleInstance compare as null, so they
            // are excluded, not thrown on.
            return GlobalDataModel.EtsDataInfos.
                 Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.ModuleInstance?.Name == "GRP_NO");

        }
        public static EtsModule EtsDataGroupInfo(string no)
        {
            // Both the group name and the number no must match. no is compared with
            // ModuleInstance.No using ==, so its form must match exactly.
            return GlobalDataModel.EtsDataInfos
                .Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.ModuleInstance?.Name == "GRP_NO" && f.ModuleInstance?.No == no).
                 FirstOrDefault();
        } 
        public static EtsModule EtsDataGroupInfo(string channel,string no)
        {
            return GlobalDataModel.EtsDataInfos
                .Where(f => f.Channel == channel && f.ModuleInstance?.Name == "GRP_NO" && f.ModuleInstance?.No == no).
                 FirstOrDefault();
        }

        public static IEnumerable<EtsModule> EtsDataEcgInfos()
        {
            // Same filter as the group lookup, but for modules named "ECG_NO".
            return GlobalDataModel.EtsDataInfos.
           Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.ModuleInstance?.Name == "ECG_NO");

        }
        public static EtsModule EtsDataEcgInfo(string no)
        {
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.ModuleInstance?.Name == "ECG_NO" && f.ModuleInstance?.No == no).
            FirstOrDefault();
        }
        public static EtsModule EtsDataEcgInfo(string channel, string no)
        {
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == channel && f.ModuleInstance?.Name == "ECG_NO" && f.ModuleInstance?.No == no).
            FirstOrDefault();
        }
        public static EtsModule EtsDataSensorInfo(string no)
        {
            // Sensor modules are found by the name "Sensor_NO" and their number within the
            // selected channel, or null if none matches.
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.ModuleInstance?.Name == "Sensor_NO" && f.ModuleInstance?.No == no).
            FirstOrDefault();
        }
        public static EtsModule EtsDataSensorInfo(string channel ,string no)
        {
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == channel && f.ModuleInstance?.Name == "Sensor_NO" && f.ModuleInstance?.No == no).
            FirstOrDefault();
        }
         /// <summary>
         /// Returns every "Sensor_NO" module in the given channel as a deferred query.
         /// </summary>
         public static IEnumerable<EtsModule> EtsDataSensorInfos(string channel ,string no)
        {
            return GlobalDataModel.EtsDataInfos
           .Where(f => f.Channel == channel && f.ModuleInstance?.Name == "Sensor_NO" );
        }
    }
}
