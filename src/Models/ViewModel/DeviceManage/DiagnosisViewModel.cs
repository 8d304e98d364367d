/*
 * Holds one row of diagnosis results for a device: when it was refreshed, its channel and names, a
 * result text and the colour to show it in, a work time and two fault texts. Every setter stores
 * the value and raises PropertyChanged unconditionally, so writing the same value again still
 * refreshes bound views. No property is derived from another. ResultColour in particular is not
 * computed from Result, so the caller has to set it alongside Result.
 */
namespace DaliGatewayConfiguration.Models.ViewModel.DeviceManage
{
    public class DiagnosisViewModel : ViewModelBase
    {
        private string refreshTime;
        public string RefreshTime
        {
            get
            {
                return refreshTime;
            }
            set
            {
                refreshTime = value;
                OnPropertyChanged("RefreshTime");
            }
        }

        private string channel;
        public string Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
                OnPropertyChanged("Channel");
            }
        }

        private string channelName;
        public string ChannelName
        {
            get
            {
                return channelName;
            }
            set
            {
                channelName = value;
                OnPropertyChanged("ChannelName");
            }
        }

        /// <summary>
        /// The field name differs from the property name, so bindings must use the notification
        /// string "DeviceName".
        /// </summary>
        string devName;
        public string DeviceName
        {
            get
            {
                return devName;
            }
            set
            {
                devName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        string result;
        public string Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                OnPropertyChanged("Result");
            }
        }

        /// <summary>
        /// Kept as a string rather than a colour type, so whatever text the caller assigns is
        /// passed to the view unchanged.
        /// </summary>
        string resultColour;
        /// <summary>
        /// 诊断结果颜色
        /// </summary>
        public string ResultColour
        {
            get
            {
                return resultColour;
            }
            set
            {
                resultColour = value;
                OnPropertyChanged("ResultColour");
            }
        }
        /// <summary>
        /// The only numeric value in this row. It reads 0 until a value is assigned.
        /// </summary>
        int workTime;
        /// <summary>
        /// 工作时间
        /// </summary>
        public int WorkTime
        {
            get
            {
                return workTime;
            }
            set
            {
                workTime = value;
                OnPropertyChanged("WorkTime");
            }
        }


        /// <summary>
        /// The fault state is held as text rather than as a flag, so the view shows whatever string
        /// the caller assigns; the amperite fault below works the same way.
        /// </summary>
        string lampFault;
        /// <summary>
        /// 光源故障
        /// </summary>
        public string LampFault
        {
            get
            {
                return lampFault;
            }
            set
            {
                lampFault = value;
                OnPropertyChanged("LampFault");
            }
        }

        string amperiteFault;
        /// <summary>
        /// 镇流器故障
        /// </summary>
        public string AmperiteFault
        {
            get
            {
                return amperiteFault;
            }
            set
            {
                amperiteFault = value;
                OnPropertyChanged("AmperiteFault");
            }
        }
    }
}
