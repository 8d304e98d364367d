/*
 * Describes one sensor card in a grid: its position (No, Row, Column), its device and ECG
 * addresses and types, its status, and the colours and images it displays. Several setters derive
 * other properties: No sets CardNo, DeviceAddress refreshes DeviceName, EcgAddress rewrites
 * EcgName and DeviceStatus sets its description. ViewCardStatus reads EcgType, DeviceType,
 * DeviceStatus and DeviceAddress to choose the background, both text colours and both images. It
 * must therefore be called after those four are set, and again whenever they change.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using System.Windows;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class DeviceSensorInfoViewModel : ViewModelBase
    {
        private int no;
        /// <summary>
        /// 编号
        /// </summary>
        public int No
        {
            get { return no; }
            set
            {
                no = value;
                // CardNo is always No + 1, so card 0 shows as 1.
                CardNo = No + 1;
                OnPropertyChanged("No");
            }
        }
        private int cardNo;
        /// <summary>
        /// 卡片序号
        /// </summary>
        public int CardNo
        {
            get { return cardNo; }
            set
            {
                cardNo = value;
                OnPropertyChanged("CardNo");
            }
        }
        private int column;
        /// <summary>
        /// 列数
        /// </summary>
        public int Column
        {
            get { return column; }
            set
            {
                column = value;
                OnPropertyChanged("Column");
            }
        }
        private int row;
        /// <summary>
        /// 行数
        /// </summary>
        public int Row
        {
            get { return row; }
            set
            {
                row = value;
                OnPropertyChanged("Row");
            }
        }

        private string toolTipInfo;
        /// <summary>
        /// 鼠标移动上提示信息
        /// </summary>
        public string ToolTipInfo
        {
            get { return toolTipInfo; }
            set
            {
                toolTipInfo = value;
                OnPropertyChanged("ToolTipInfo");
            }
        }

        private string deviceAddress { get; set; }
        /// <summary>
        /// 设备地址
        /// </summary>
        public string DeviceAddress
        {
            get { return deviceAddress; }
            set
            {
                deviceAddress = value;
                // The value given to DeviceName is ignored; that setter only raises a change, so
                // the bound name is re-read from the getter, which builds it from DeviceAddress.
                DeviceName = value;
                OnPropertyChanged("DeviceAddress");
            }
        }

        private string deviceAddressColor = Black;
        /// <summary>
        /// 设备地址颜色
        /// </summary>
        public string DeviceAddressColor
        {
            get { return deviceAddressColor; }
            set
            {
                deviceAddressColor = value;
                OnPropertyChanged("DeviceAddressColor");
            }
        }
        /// <summary>
        /// 设备显示的名称
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Null or empty addresses show as "A--", and otherwise "A" is prefixed, for
                // example "12" gives "A12".
                if (string.IsNullOrEmpty(DeviceAddress))
                {
                    return "A--";
                }
                return "A" + DeviceAddress;
            }
            set
            {
                OnPropertyChanged("DeviceName");
            }
        }

        private SensorStatusEnum deviceStatus;
        /// <summary>
        /// 状态
        /// </summary>
        public SensorStatusEnum DeviceStatus
        {
            get { return deviceStatus; }
            set
            {
                deviceStatus = value;
                DeviceStatusDescription = deviceStatus.ToDescriptionString();
                OnPropertyChanged("DeviceStatus");
            }
        }

        private string deviceStatusDescription;
        /// <summary>
        /// 状态描述
        /// </summary>
        public string DeviceStatusDescription
        {
            get { return deviceStatusDescription; }
            set
            {
                deviceStatusDescription = value;
                OnPropertyChanged("DeviceStatusDescription");
            }
        }

        private string channel;
        /// <summary>
        /// 通道号
        /// </summary>
        public string Channel
        {
            get { return channel; }
            set
            {
                channel = value;
                OnPropertyChanged("Channel");
            }
        }

        /// <summary>
        /// 卡片是否启用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 卡片类型
        /// </summary>
        public SensorTypeEnum DeviceType { get; set; }
        private string ecgAddress;
        /// <summary>
        /// 设备地址
        /// </summary>
        public string EcgAddress
        {
            get { return ecgAddress; }
            set
            {
                ecgAddress = value;
                // EcgName is reset to the default first, so an empty address shows "Sensor --". A
                // numeric address is shown one-based, so "0" gives "Sensor 1". No change is raised
                // for EcgAddress itself, and non-numeric text makes int.Parse throw after the
                // reset.
                EcgName = defaultEcgName;
                if (!string.IsNullOrEmpty(ecgAddress))
                {
                    EcgName = "Sensor " + (int.Parse(ecgAddress) + 1).ToString();
                }
            }
        }

        /// <summary>
        /// 地址类型
        /// </summary>
        public SensorTypeEnum EcgType { get; set; }

        private string ecgDescription;
        /// <summary>
        /// 设备描述
        /// </summary>
        public string EcgDescription
        {
            get { return ecgDescription; }
            set
            {
                ecgDescription = value;
                OnPropertyChanged("EcgDescription");
            }
        }
        /// <summary>
        /// Public instance field used both by the EcgAddress setter and as the EcgName fallback;
        /// changing it affects only this card.
        /// </summary>
        public string defaultEcgName = "Sensor --";
        private string ecgName;
        /// <summary>
        /// 设备名称
        /// </summary>
        public string EcgName
        {
            get
            {
                // A null or empty name is replaced by the default and written back to the field,
                // so the getter never returns null or empty unless defaultEcgName itself is empty.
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

        private string ecgAddressColor = Black;
        /// <summary>
        /// 设备广播地址颜色
        /// </summary>
        public string EcgAddressColor
        {
            get { return ecgAddressColor; }
            set
            {
                ecgAddressColor = value;
                OnPropertyChanged("EcgAddressColor");
            }
        }

        /// <summary>
        /// Colours are "#RRGGBB" hex strings, returned fresh by static getters and shared by all
        /// cards.
        /// </summary>
        public static string Gray { get { return "#BEBEBE"; } }
        public static string White { get { return "#FFFFFF"; } }
        public static string Red { get { return "#FF0000"; } }
        public static string Black { get { return "#000000"; } }

        private string background = Gray;
        /// <summary>
        /// 广播地址背景
        /// </summary>
        public string Background
        {
            get { return background; }
            set
            {
                background = value;
                OnPropertyChanged("Background");
            }
        }
        /// <summary>
        /// Resource path in WPF's "assembly;component/path" form, built from
        /// DcaConfiguration.DLLPath on each read.
        /// </summary>
        public static string defaultImage { get { return DcaConfiguration.DLLPath + ";component/Images/NoSensor.png"; } }

        /// <summary>
        /// Both images start as the no-sensor image until ViewCardStatus assigns images based on
        /// type and status.
        /// </summary>
        private string deviceImage = defaultImage;
        /// <summary>
        /// 设备图片
        /// </summary>
        public string DeviceImage
        {
            get { return deviceImage; }
            set
            {
                deviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }

        private string ecgImage = defaultImage;
        /// <summary>
        /// 广播地址图片
        /// </summary>
        public string EcgImage
        {
            get { return ecgImage; }
            set
            {
                ecgImage = value;
                OnPropertyChanged("EcgImage");
            }
        }

        public Visibility IsSensorDetail
        {
            get
            {
                // Computed on each read: hidden when DeviceAddress is null or empty and shown
                // otherwise. The setter ignores its value and only raises a change so bindings
                // re-read it; DeviceAddress does not raise this change on its own.
                if (string.IsNullOrEmpty(DeviceAddress))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
            set
            {
                OnPropertyChanged("IsSensorDetail");
            }
        }
        private string currentBrightness;
        /// <summary>
        /// 亮度
        /// </summary>
        public string CurrentBrightness
        {
            get
            {
                return currentBrightness;
            }
            set
            {
                currentBrightness = value;
                OnPropertyChanged("CurrentBrightness");
            }
        }

        /// <summary>
        /// 设备故障状态
        /// </summary>
        public string DeviceFaultStatus { get; set; }

        public DeviceSensorInfoViewModel Clone()
        {
            // Shallow copy: all fields, including strings and enums, are copied by value or
            // reference as they stand, and no change notifications are raised.
            return (DeviceSensorInfoViewModel)this.MemberwiseClone();
        }
        public void ViewCardStatus()
        {
            // Empty slot: no ECG type, unknown status and no device address give a gray card with
            // white text. This case tests DeviceStatus, while the next case tests DeviceType.
            if (this.EcgType == SensorTypeEnum.Unknown && this.DeviceStatus == SensorStatusEnum.Unknown && string.IsNullOrEmpty(this.DeviceAddress))
            {
                this.Background = Gray;
                this.DeviceAddressColor = White;
                this.EcgAddressColor = White;
            }
            else if (this.EcgType != SensorTypeEnum.Unknown && this.DeviceType == SensorTypeEnum.Unknown && !string.IsNullOrEmpty(this.DeviceAddress))
            {
                // A known ECG type with an address but an unknown device type gives a red card
                // with white text.
                this.Background = Red;
                this.DeviceAddressColor = White;
                this.EcgAddressColor = White;
            }
            else
            {
                // Any other combination gives a white card with black text, then marks individual
                // parts red. For example, EcgType Unknown with status Online and address "3"
                // reaches this branch, and only the ECG text turns red.
                this.Background = White;
                this.DeviceAddressColor = Black;
                this.EcgAddressColor = Black;
                if (this.EcgType == SensorTypeEnum.Unknown)
                {
                    this.EcgAddressColor = Red;
                }
                // The device text is red only when the status is unknown and there is no address;
                // the case where the ECG type is also unknown was already handled by the first
                // branch.
                if (this.DeviceStatus == SensorStatusEnum.Unknown && string.IsNullOrEmpty(this.DeviceAddress))
                {
                    this.DeviceAddressColor = Red;
                }
            }
            this.DeviceImage = CommonMethod.SensorImageByTypeStatus(this.DeviceType, this.DeviceStatus);
            // The ECG image is chosen by type alone, because the status passed is always Unknown,
            // whereas the device image also depends on DeviceStatus.
            this.EcgImage = CommonMethod.SensorImageByType(this.EcgType, SensorStatusEnum.Unknown);
        }

    }
}
