/*
 * Holds the state of one card, which pairs a device address with a bound ECG component. From that
 * state it derives names, visibilities, colours, images and a tooltip. ViewCardStatus recomputes
 * the colours, images and tooltip by comparing the device's types with the ECG's types. Several
 * setters cascade into other properties: No sets CardNo, DeviceAddress refreshes DeviceName,
 * EcgAddress sets EcgName, and SwitchStatus can zero CurrentBrightness. IsUpdateAddress,
 * IsBrightnessType, IsColourTempType, IsColourType and DeviceName compute their value in the
 * getter, so assigning to them mainly calls OnPropertyChanged. Many plain auto-properties never
 * notify. ViewCardStatus reads them, so they need their values before it runs.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using System.Collections.Generic;
using System.Windows;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 设备信息viewmodel
    /// </summary>
    public class DeviceInfoViewModel : ViewModelBase
    {
        private int no;

        /// <summary>
        /// 设备号 用于排序
        /// </summary>
        public int No
        {
            get { return no; }
            // CardNo is always one more than No. For example, No = 0 shows card 1.
            set { no = value; CardNo = no + 1; OnPropertyChanged("No"); }
        }

        private int cardNo;

        /// <summary>
        /// 界面显示的设备号
        /// </summary>
        public int CardNo
        {
            get { return cardNo; }
            set { cardNo = value; OnPropertyChanged("CardNo"); }
        }

        private int column;

        /// <summary>
        /// 设备的列
        /// </summary>
        public int Column
        {
            get { return column; }
            set { column = value; OnPropertyChanged("Column"); }
        }

        private int row;

        /// <summary>
        /// 设备的行
        /// </summary>
        public int Row
        {
            get { return row; }
            set { row = value; OnPropertyChanged("Row"); }
        }

        private string channel;
        /// <summary>
        /// 通道
        /// </summary> 
        public string Channel { get => channel; set { channel = value; OnPropertyChanged("Channel"); } }

        private DeviceStatusEnum deviceStatus;

        /// <summary>
        /// 设备线路状态
        /// </summary>
        public DeviceStatusEnum DeviceStatus
        {
            get { return deviceStatus; }
            set { deviceStatus = value; OnPropertyChanged("DeviceStatus"); }
        }

        private DeviceSwitchEnum switchStatus;

        /// <summary>
        /// 设备开关状态
        /// </summary>
        public DeviceSwitchEnum SwitchStatus
        {
            get { return switchStatus; }
            set
            {
                switchStatus = value;

                // Only while the line status is Fault, the image field is recomputed from the
                // device type, colour type, new switch state and line status. This goes to the
                // field directly rather than through DeviceImage.
                if (deviceStatus== DeviceStatusEnum.Fault)
                {
                    deviceImage = CommonMethod.ImageByTypeStatus(DeviceType, DeviceColourType, SwitchStatus, DeviceStatus);
                }

                // Switching off forces the brightness to "0", so later tooltips built from
                // CurrentBrightness show 0%.
                if (SwitchStatus == DeviceSwitchEnum.OFF)//关灯
                {
                    CurrentBrightness = "0";//亮度设置为0
                }
                OnPropertyChanged("SwitchStatus");
            }
        }

        /// <summary>
        /// The initial tooltip shows "--%" until ViewCardStatus builds a real one.
        /// </summary>
        private string toolTipInfo = LangHelper.Lang("lang2023120502") + ":--%";
        public string ToolTipInfo { get { return toolTipInfo; } set { toolTipInfo = value; OnPropertyChanged("ToolTipInfo"); } }

        /// <summary>
        /// 白色
        /// </summary>
        public static string White { get { return "#FFFFFF"; } }
        /// <summary>
        /// 灰色
        /// </summary>
        public static string Gray { get { return "#BEBEBE"; } }
        /// <summary>
        /// 红色
        /// </summary>
        public static string Red { get { return "#FF0000"; } }
        /// <summary>
        /// 灰色
        /// </summary>
        public static string GrayText { get { return "#F0F0F0"; } }
        /// <summary>
        /// 黑色
        /// </summary>
        public static string Black { get { return "#000000"; } }

        /// <summary>
        /// A new card starts gray, the same background ViewCardStatus uses when neither side has a
        /// type.
        /// </summary>
        private string background = Gray;
        /// <summary>
        /// 背景颜色
        /// </summary>
        public string Background { get { return background; } set { background = value; OnPropertyChanged("Background"); } }

        private bool isEnabled = true;
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; OnPropertyChanged("IsEnabled"); } }

        private Visibility isUpdateAddress = Visibility.Collapsed;
        /// <summary>
        /// 是否显示修改地址
        /// </summary>
        public Visibility IsUpdateAddress
        {
            get
            {
                // Visible exactly when DeviceAddress is non-empty. The setter ignores its value
                // and only calls OnPropertyChanged, so the getter's result is what bindings see.
                if (string.IsNullOrEmpty(DeviceAddress))
                {
                    isUpdateAddress = Visibility.Collapsed;
                }
                else
                {
                    isUpdateAddress = Visibility.Visible;
                }
                return isUpdateAddress;
            }
            set { OnPropertyChanged("IsUpdateAddress"); }
        }

        private Visibility isBrightnessType = Visibility.Collapsed;
        /// <summary>
        /// 是否显示亮度
        /// </summary>
        public Visibility IsBrightnessType
        {
            get
            {
                // Hidden for DT1NONSWITCH and Unknown unique types and shown for every other type.
                // As above, the setter only notifies.
                if (DeviceUniqueType == UniqueTypeEnum.DT1NONSWITCH || DeviceUniqueType == UniqueTypeEnum.Unknown)
                {
                    isBrightnessType = Visibility.Collapsed;
                }
                else
                {
                    isBrightnessType = Visibility.Visible;
                }
                return isBrightnessType;
            }
            set { OnPropertyChanged("IsBrightnessType"); }
        }

        private Visibility isColourTempType = Visibility.Collapsed;
        /// <summary>
        /// 是否显示色温
        ///  CW
        /// </summary>
        public Visibility IsColourTempType
        {
            get
            {
                // Shown only for the CW unique type.
                if (DeviceUniqueType == UniqueTypeEnum.CW)
                {
                    isColourTempType = Visibility.Visible;
                }
                else
                {
                    isColourTempType = Visibility.Collapsed;
                }
                return isColourTempType;
            }
            set { OnPropertyChanged("IsColourTempType"); }
        }

        private Visibility isColourType = Visibility.Collapsed;
        /// <summary>
        /// 是否显示彩色温
        ///  RGB RGBW XY 
        /// </summary>
        public Visibility IsColourType
        {
            get
            {
                // Shown for the RGB, RGBW and XY unique types. The setter stores its value, but
                // the next read overwrites it from DeviceUniqueType.
                if (DeviceUniqueType == UniqueTypeEnum.RGB || DeviceUniqueType == UniqueTypeEnum.RGBW || DeviceUniqueType == UniqueTypeEnum.XY)
                {
                    isColourType = Visibility.Visible;
                }
                else
                {
                    isColourType = Visibility.Collapsed;
                }
                return isColourType;
            }
            set { isColourType = value; OnPropertyChanged("IsColourType"); }
        }

        /// <summary>
        /// 使用状态
        /// </summary>
        public string Enable { get; set; }

        /// <summary>
        /// 读取类型
        /// </summary>
        public string ReadType { get; set; }

        public bool IsEcgOpenDcaConfig { get; set; }

        /// <summary>
        /// A resource path into the assembly named by DcaConfiguration.DLLPath. Both images start
        /// with it until ViewCardStatus sets type-specific ones.
        /// </summary>
        public static string defaultImage { get { return DcaConfiguration.DLLPath + ";component/Images/Nothing.png"; } }

        private string deviceImage = defaultImage;
        public string DeviceImage { get => deviceImage; set { deviceImage = value; OnPropertyChanged("DeviceImage"); } }

        /// <summary>
        /// 设备的地址
        /// </summary>
        private string deviceAddress { get; set; }
        public string DeviceAddress
        {
            get
            {
                return deviceAddress;
            }
            set
            {
                // DeviceName is computed from the field, so the value assigned to it here is
                // ignored. The assignment exists to call OnPropertyChanged for DeviceName.
                deviceAddress = value;
                DeviceName = value;
                OnPropertyChanged("DeviceAddress");
            }
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get
            {
                // For example, an address of "12" gives "A12", and an empty or null address gives
                // "A--".
                if (string.IsNullOrEmpty(deviceAddress))
                {
                    return "A--";
                }

                return "A" + deviceAddress;
            }
            set { OnPropertyChanged("DeviceName"); }
        }

        private string deviceAddressColor = GrayText;
        /// <summary>
        /// 设备地址颜色
        /// </summary>
        public string DeviceAddressColor
        {
            get { return deviceAddressColor; }
            set { deviceAddressColor = value; OnPropertyChanged("DeviceAddressColor"); }
        }

        /// <summary>
        /// 设备的类型
        /// </summary>
        public DeviceTypeEnum DeviceType { get; set; }

        /// <summary>
        /// 设备亮色
        /// </summary>
        public ColourTypeEnum DeviceColourType { get; set; }


        /// <summary>
        /// 设备唯一类型
        /// </summary>
        public UniqueTypeEnum DeviceUniqueType { get; set; }

        private string ecgImage = defaultImage;

        /// <summary>
        /// 设备的图片
        /// </summary>
        public string EcgImage { get => ecgImage; set { ecgImage = value; OnPropertyChanged("EcgImage"); } }

        private string ecgAddress;
        /// <summary>
        /// 绑定组件的地址
        /// </summary>
        public string EcgAddress
        {
            get
            {
                return ecgAddress;
            }
            set
            {
                ecgAddress = value;
                // For example, "0" gives "ECG1" and "5" gives "ECG6", so the name is one-based
                // while the address is zero-based. int.Parse throws on text that is not a number.
                // EcgAddress itself calls no OnPropertyChanged; only EcgName does.
                if (string.IsNullOrEmpty(ecgAddress))
                {
                    EcgName = defaultEcgName;
                }
                else
                {
                    EcgName = "ECG" + (int.Parse(ecgAddress) + 1).ToString();
                }
            }
        }

        /// <summary>
        /// The shared fallback name for an ECG with no address. EcgName also uses it when its own
        /// value is empty.
        /// </summary>
        public string defaultEcgName = "ECG--";

        private string ecgAddressColor = GrayText;
        /// <summary>
        /// ecg地址颜色
        /// </summary>
        public string EcgAddressColor
        {
            get { return ecgAddressColor; }
            set { ecgAddressColor = value; OnPropertyChanged("EcgAddressColor"); }
        }

        /// <summary>
        /// ecg的类型
        /// </summary>
        public DeviceTypeEnum EcgType { get; set; }
       
        /// <summary>
        /// Used only to pick the ECG's image in ViewCardStatus.
        /// </summary>
        public ColourTypeEnum EcgcColourType { get; set; }

        private UniqueTypeEnum ecgUniqueType;
        /// <summary>
        /// 设备的唯一类型
        /// </summary>
        public UniqueTypeEnum EcgUniqueType
        {
            get { return ecgUniqueType; }
            // Unlike most setters here, this one does not notify. ViewCardStatus reads the field
            // directly in its last check.
            set { ecgUniqueType = value; }
        }

        private string ecgName;
        /// <summary>
        /// 绑定组件的名称
        /// </summary>
        public string EcgName
        {
            get
            {
                // An empty name is replaced by the default and cached, so a null or empty
                // assignment still reads back as "ECG--".
                if (string.IsNullOrEmpty(ecgName))
                {
                    ecgName = defaultEcgName;
                }
                return ecgName;
            }
            set
            {
                ecgName = value;
                OnPropertyChanged("EcgName");
            }
        }

        /// <summary>
        /// 设备描述
        /// </summary>
        private string ecgDescription;

        public string EcgDescription
        {
            get { return ecgDescription; }
            set { ecgDescription = value; OnPropertyChanged("EcgDescription"); }
        }

        /// <summary>
        /// power on level
        /// </summary>
        public string PowerOnBrightness { get; set; }

        /// <summary>
        /// power off level
        /// </summary>
        public string PowerOffBrightness { get; set; }

        /// <summary>
        ///fade time
        /// </summary>
        public string FadeTime { get; set; }

        /// <summary>
        /// min_physical_level
        /// </summary>
        private string minPhysicalBrightness = "";
        public string MinPhysicalBrightness
        {
            get
            {
                return minPhysicalBrightness;
            }
            set
            {
                // The incoming value is in thousandths and is stored after integer division. For
                // example, "2500" becomes "2" and "999" becomes "0". An empty value stores "0",
                // and non-numeric text makes int.Parse throw. No notification is raised.
                if (!string.IsNullOrEmpty(value))
                {
                    var thousandths = int.Parse(value);
                    minPhysicalBrightness = (thousandths / 1000).ToString();
                }
                else
                {
                    minPhysicalBrightness = "0";
                }
            }
        }

        /// <summary>
        /// max_level
        /// </summary>
        public string MaxBrightness { get; set; }

        /// <summary>
        /// min_level
        /// </summary>
        public string MinBrightness { get; set; }

        /// <summary>
        /// 上线颜色
        /// </summary>
        public string OpenColour { get; set; }

        /// <summary>
        /// 断线颜色
        /// </summary>
        public string OfflineColour { get; set; }

        /// <summary>
        /// 上线色温
        /// CTEM 
        /// </summary>
        public string OpenColourTemperature { get; set; }

        /// <summary>
        /// 断线色温
        /// CTEM
        /// </summary>
        public string OfflineColourTemperature { get; set; }

        /// <summary>
        /// 色温最大值
        /// </summary>
        public string MaxColourTemperature { get; set; }

        /// <summary>
        /// 色温最小值
        /// </summary>
        public string MinColourTemperature { get; set; }

        /// <summary>
        /// 色温物理最大值
        /// </summary>
        public string MaxPhyColourTemperature { get; set; }

        /// <summary>
        /// 色温物理最小值
        /// </summary>
        public string MinPhyColourTemperature { get; set; }

        /// <summary>
        /// 调光曲线
        /// </summary>
        private int dimmingCurve;
        public int DimmingCurve
        {
            get
            {
                return dimmingCurve;
            }
            set
            {
                // Stored without calling OnPropertyChanged.
                dimmingCurve = value;
            }
        }

        /// <summary>
        /// 当前亮度
        /// </summary>
        private string currentBrightness = "0";
        public string CurrentBrightness
        {
            get
            {
                return currentBrightness;
            }
            set
            {
                currentBrightness = value;
                int brightness = 0;
                // Numbers above 100 are stored as "--". For example, "150" becomes "--" while "80"
                // stays "80". Text that does not parse, and negative numbers, are kept as given.
                if (int.TryParse(currentBrightness, out brightness))
                {
                    if (brightness > 100)
                    {
                        currentBrightness = "--";
                    }
                }
            }
        }

        /// <summary>
        /// 当前色温
        /// </summary>
        public string CurrentColourTemperature { get; set; }

        /// <summary>
        /// 当前颜色
        /// </summary>
        public string CurrentColour { get; set; }


        /// <summary>
        /// 所属分组列表
        /// </summary>
        public List<string> Groups { get; set; }

        /// <summary>
        /// 所属情景列表
        /// </summary>
        public List<DeviceSceneModel> Scenes { get; set; }


        public DeviceInfoViewModel()
        {
            Groups = new List<string>();
            Scenes = new List<DeviceSceneModel>();
        }


        /// <summary>
        /// 复制当前类
        /// </summary>
        public DeviceInfoViewModel Clone()
        {
            // MemberwiseClone is shallow. The copy shares the Groups and Scenes lists with the
            // original, so changing a list through one is seen by the other.
            return (DeviceInfoViewModel)MemberwiseClone();
        }


        /// <summary>
        /// 查看当前卡片状态
        /// </summary>
        public void ViewCardStatus()
        {
            var _this = this;
            // These visibility assignments call OnPropertyChanged so bindings re-read the getters.
            // What the getters return still comes from DeviceUniqueType and DeviceAddress, not
            // from the values assigned here.
            _this.IsBrightnessType = Visibility.Collapsed;
            _this.IsColourTempType = Visibility.Collapsed;
            _this.IsColourType = Visibility.Collapsed;

            _this.IsUpdateAddress = Visibility.Collapsed;
            // A card without an address starts as white with a red address. The type comparison
            // below can still overwrite both colours.
            if (string.IsNullOrEmpty(_this.DeviceAddress))
            {
                _this.Background = White;
                _this.DeviceAddressColor = Red;
            }
            else
            {
                _this.IsBrightnessType = Visibility.Visible;

                _this.IsUpdateAddress = Visibility.Visible;

                //类型处理
                if (_this.DeviceColourType == ColourTypeEnum.CTEM)
                {
                    _this.IsColourTempType = Visibility.Visible;
                }
                else if ((_this.DeviceColourType == ColourTypeEnum.RGB) || (_this.DeviceColourType == ColourTypeEnum.RGBW) || (_this.DeviceColourType == ColourTypeEnum.RGBWA) || (_this.DeviceColourType == ColourTypeEnum.RGBWAF) || (_this.DeviceColourType == ColourTypeEnum.XY))
                {
                    _this.IsColourTempType = Visibility.Visible;
                }
            }

            // When both unique types are Unknown, the card is drawn gray with white text and the
            // method returns early. The tooltip is then left as it was.
            if (_this.EcgUniqueType == UniqueTypeEnum.Unknown && _this.EcgUniqueType == _this.DeviceUniqueType)//都没设置
            {
                _this.Background = Gray;
                _this.EcgAddressColor = White;
                _this.DeviceAddressColor = White;
                _this.DeviceImage = CommonMethod.ImageByTypeStatus(_this.DeviceType, _this.DeviceColourType, _this.SwitchStatus, _this.DeviceStatus);
                // The ECG image is always drawn with the OFF switch state and NORMAL status,
                // whatever the device's own state is.
                _this.EcgImage = CommonMethod.ImageByTypeStatus(_this.EcgType, _this.EcgcColourType, DeviceSwitchEnum.OFF, DeviceStatusEnum.NORMAL);
                return;
            }
            else
            {
                _this.DeviceImage = CommonMethod.ImageByTypeStatus(_this.DeviceType, _this.DeviceColourType, _this.SwitchStatus, _this.DeviceStatus);
                _this.EcgImage = CommonMethod.ImageByTypeStatus(_this.EcgType, _this.EcgcColourType, DeviceSwitchEnum.OFF, DeviceStatusEnum.NORMAL);
            }

            // A difference in either unique type or device type marks the card red. If only one
            // side is Unknown, it is drawn white instead, with the Unknown side's address in red.
            if ((_this.EcgUniqueType != _this.DeviceUniqueType || _this.EcgType != _this.DeviceType))
            {
                _this.Background = Red;
                _this.EcgAddressColor = White;
                _this.DeviceAddressColor = White;

                if (_this.EcgUniqueType == UniqueTypeEnum.Unknown)//设备有 组件未知
                {
                    _this.Background = White;
                    _this.EcgAddressColor = Red;
                    _this.DeviceAddressColor = Black;
                }
                else if (_this.DeviceUniqueType == UniqueTypeEnum.Unknown)//组件有 设备未知
                {
                    _this.Background = White;
                    _this.EcgAddressColor = Black;
                    _this.DeviceAddressColor = Red;
                }
            }
            else
            {
                // Both types match, so the card is drawn white with black addresses.
                _this.Background = White;
                _this.EcgAddressColor = Black;
                _this.DeviceAddressColor = Black;
            }

            //如果都有值
            if (_this.EcgUniqueType != _this.DeviceUniqueType && _this.EcgUniqueType != UniqueTypeEnum.Unknown && _this.DeviceUniqueType != UniqueTypeEnum.Unknown)
            {
                _this.ToolTipInfo = string.Format(LangHelper.Lang("lang2024062701")??"", _this.EcgUniqueType.ToDescriptionString(), _this.DeviceUniqueType.ToDescriptionString());
            }
            else
            {
                // Otherwise the tooltip depends on the device type. For example, DT1 with CTEM,
                // brightness "50" and temperature "3000" gives the brightness label, ":50%", a
                // line break, the temperature label and ":3000K". DT8 has no Unknown colour case,
                // and any device type not listed keeps the previous tooltip.
                switch (_this.DeviceType)
                {
                    case DeviceTypeEnum.DT1://亮度
                        switch (_this.DeviceColourType)
                        {
                            case ColourTypeEnum.LAM:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%";
                                break;
                            case ColourTypeEnum.CTEM:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%" + "\r\n" + LangHelper.Lang("lang2023120503") + ":" + _this.CurrentColourTemperature + "K";
                                break;
                            case ColourTypeEnum.RGB:
                            case ColourTypeEnum.RGBW:
                            case ColourTypeEnum.XY:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%" + "\r\n" + LangHelper.Lang("lang2023120504") + ":" + AttributeExtensions.ColourViewFormat(_this.CurrentColour);
                                break;
                            case ColourTypeEnum.Unknown:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%";
                                break;
                        }
                        break;
                    case DeviceTypeEnum.DT6://亮度  DT6
                        _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%";
                        break;
                    case DeviceTypeEnum.DT7://亮度 DT7
                        _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%";
                        break;
                    case DeviceTypeEnum.DT8://亮度 DT8(RGB)
                        switch (_this.DeviceColourType)
                        {
                            case ColourTypeEnum.LAM:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%";
                                break;
                            case ColourTypeEnum.CTEM:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%" + "\r\n" + LangHelper.Lang("lang2023120503") + ":" + _this.CurrentColourTemperature + "K";
                                break;
                            case ColourTypeEnum.RGB:
                            case ColourTypeEnum.RGBW:
                            case ColourTypeEnum.XY:
                                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%" + "\r\n" + LangHelper.Lang("lang2023120504") + ":" + AttributeExtensions.ColourViewFormat(_this.CurrentColour);
                                break;
                        }
                        break;
                }
            }

            //组件类型是RGB 卡片类型是rgbw 
            if (_this.ecgUniqueType == UniqueTypeEnum.RGB && _this.DeviceColourType == ColourTypeEnum.RGBW)
            {
                _this.Background = White;
                _this.EcgAddressColor = Black;
                _this.DeviceAddressColor = Black;
                _this.ToolTipInfo = LangHelper.Lang("lang2023120502") + ":" + _this.CurrentBrightness + "%" + "\r\n" + LangHelper.Lang("lang2023120504") + ":" + AttributeExtensions.ColourViewFormat(_this.CurrentColour);
            }
        }
    }
}
