/*
 * Holds the display fields of one sensor row and raises a change notification on every property
 * set, so bound views refresh. Two setters fill related properties: setting SensorAddress sets No,
 * and setting SensorStatus sets SensorStatusDescription. SensorTypeDescription, by contrast, has
 * to be set separately.
 */
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// Row view model for one sensor. No holds the one-based display number and is derived from
    /// SensorAddress.
    /// </summary>
    public class DeviceSensorDetailViewModel : ViewModelBase
    {
        private string no;
        /// <summary>
        /// 编号
        /// </summary>
        public string No
        {
            get { return no; }
            set
            {
                no = value;
                OnPropertyChanged("No");
            }
        }
        private string sensorAddress;
        /// <summary>
        /// 传感器地址
        /// </summary>
        public string SensorAddress
        {
            get { return sensorAddress; }
            set
            {
                sensorAddress = value;
                if (string.IsNullOrEmpty(sensorAddress))
                {
                    No = "";
                }
                else
                {
                    // Converts the zero-based address to one-based, so "0" gives No "1" and "7"
                    // gives "8". No is set before SensorAddress raises its own change. Non-numeric
                    // text makes int.Parse throw after the field is assigned.
                    No = (int.Parse(SensorAddress) + 1).ToString();
                }
                OnPropertyChanged("SensorAddress");
            }
        }

        private DeviceTypeEnum sensorType;
        /// <summary>
        /// 传感器类型
        /// </summary>
        public DeviceTypeEnum SensorType
        {
            get { return sensorType; }
            set
            {
                sensorType = value;
                OnPropertyChanged("SensorType");
            }
        }

        private string sensorTypeDescription;
        /// <summary>
        /// 传感器类型描述
        /// </summary>
        public string SensorTypeDescription
        {
            get { return sensorTypeDescription; }
            set
            {
                sensorTypeDescription = value;
                OnPropertyChanged("SensorTypeDescription");
            }
        }

        private SensorStatusEnum sensorStatus;
        /// <summary>
        /// 传感器状态
        /// </summary>
        public SensorStatusEnum SensorStatus
        {
            get { return sensorStatus; }
            set
            {
                sensorStatus = value;
                // The description is recomputed from the enum on every set. Setting SensorType has
                // no such effect on SensorTypeDescription.
                SensorStatusDescription = sensorStatus.ToDescriptionString();
                OnPropertyChanged("SensorStatus");
            }
        }

        private string sensorStatusDescription;
        /// <summary>
        /// 传感器状态描述
        /// </summary>
        public string SensorStatusDescription
        {
            get { return sensorStatusDescription; }
            set
            {
                sensorStatusDescription = value;
                OnPropertyChanged("SensorStatusDescription");
            }
        }

        private string brightness;
        /// <summary>
        /// 亮度
        /// </summary>
        public string Brightness
        {
            get { return brightness; }
            set
            {
                brightness = value;
                OnPropertyChanged("Brightness");
            }
        }
    }
}
