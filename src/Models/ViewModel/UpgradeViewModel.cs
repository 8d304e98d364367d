/*
 * Holds the state of one device firmware upgrade. This covers identity and versions, the firmware
 * image and its length, the acknowledgement reported for each stage, the current data block and
 * progress counters, and the texts shown to the user. It contains no upgrade logic, so callers set
 * these properties in whatever order their exchange needs. Every setter raises PropertyChanged
 * unconditionally, even for an equal value, so bound progress views refresh on each write.
 */
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 在线升级
    /// </summary>
    public class UpgradeViewModel :ViewModelBase
    {
        /// <summary>
        /// A plain string with no format check.
        /// </summary>
        private string deviceId;
        /// <summary>
        /// 设备物理ID
        /// </summary>
        public string DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                deviceId = value;
                OnPropertyChanged("DeviceId");
            }
        }

        private string deviceVersion;
        /// <summary>
        /// 设备版本
        /// </summary>
        public string DeviceVersion
        {
            get
            {
                return deviceVersion;
            }
            set
            {
                deviceVersion = value;
                OnPropertyChanged("DeviceVersion");
            }
        }

        private string firmwareVersion;
        /// <summary>
        /// 新固件版本
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                firmwareVersion = value;
                OnPropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Typed as UpgradeSpaceEnum rather than bool. Until assigned, it holds that enum's default
        /// value.
        /// </summary>
        private UpgradeSpaceEnum isAmpleSpace;
        /// <summary>
        /// 是否有足够空间
        /// </summary>
        public UpgradeSpaceEnum IsAmpleSpace
        {
            get
            {
                return isAmpleSpace;
            }
            set
            {
                isAmpleSpace = value;
                OnPropertyChanged("IsAmpleSpace");
            }
        }

        /// <summary>
        /// The setter keeps the caller's array reference without copying it. Later writes into the
        /// array are therefore visible here but raise no notification; only assigning a new array
        /// does.
        /// </summary>
        private byte[] firmwareData;
        /// <summary>
        /// 固件数据
        /// </summary>
        public byte[] FirmwareData
        {
            get
            {
                return firmwareData;
            }
            set
            {
                firmwareData = value;
                OnPropertyChanged("FirmwareData");
            }
        }

        /// <summary>
        /// Kept separately from FirmwareData rather than derived from its Length, so the caller
        /// must keep the two consistent when loading an image.
        /// </summary>
        private long firmwareLen;
        /// <summary>
        /// 固件长度
        /// </summary>
        public long FirmwareLen
        {
            get
            {
                return firmwareLen;
            }
            set
            {
                firmwareLen = value;
                OnPropertyChanged("FirmwareLen");
            }
        }

        /// <summary>
        /// Each acknowledgement property starts at the default value of UpgradeAckEnum and changes
        /// only when a caller assigns it. Resetting them between attempts is up to the caller.
        /// </summary>
        private UpgradeAckEnum firmwareInfoAck;
        /// <summary>
        /// 固件信息Ack
        /// </summary>
        public UpgradeAckEnum FirmwareInfoAck
        {
            get
            {
                return firmwareInfoAck;
            }
            set
            {
                firmwareInfoAck = value;
                OnPropertyChanged("FirmwareInfoAck");
            }
        }

        private UpgradeAckEnum firmwareDataAck;
        /// <summary>
        /// 固件数据Ack
        /// </summary>
        public UpgradeAckEnum FirmwareDataAck
        {
            get
            {
                return firmwareDataAck;
            }
            set
            {
                firmwareDataAck = value;
                OnPropertyChanged("FirmwareDataAck");
            }
        }

        private UpgradeAckEnum firmwareFinishAck;
        /// <summary>
        /// 结束升级
        /// </summary>
        public UpgradeAckEnum FirmwareFinishAck
        {
            get
            {
                return firmwareFinishAck;
            }
            set
            {
                firmwareFinishAck = value;
                OnPropertyChanged("FirmwareFinishAck");
            }
        }

        private UpgradeAckEnum firmwareStartAck;
        /// <summary>
        /// 启动MCU升级
        /// </summary>
        public UpgradeAckEnum FirmwareStartAck
        {
            get
            {
                return firmwareStartAck;
            }
            set
            {
                firmwareStartAck = value;
                OnPropertyChanged("FirmwareStartAck");
            }
        }

        private UpgradeAckEnum upgradeResultAck;
        /// <summary>
        /// 升级结果应答
        /// </summary>
        public UpgradeAckEnum UpgradeResultAck
        {
            get
            {
                return upgradeResultAck;
            }
            set
            {
                upgradeResultAck = value;
                OnPropertyChanged("UpgradeResultAck");
            }
        }

        /// <summary>
        /// Block number, flag and length are single values, so each assignment replaces the
        /// previous block's details and no history is kept.
        /// </summary>
        private int firmwareDataBlockNumber;
        /// <summary>
        /// 数据块编号
        /// </summary>
        public int FirmwareDataBlockNumber
        {
            get
            {
                return firmwareDataBlockNumber;
            }
            set
            {
                firmwareDataBlockNumber = value;
                OnPropertyChanged("FirmwareDataBlockNumber");
            }
        }

        private DataBlockFlag firmwareDataBlockFlag;
        /// <summary>
        /// 数据块标志
        /// </summary>
        public DataBlockFlag FirmwareDataBlockFlag
        {
            get
            {
                return firmwareDataBlockFlag;
            }
            set
            {
                firmwareDataBlockFlag = value;
                OnPropertyChanged("FirmwareDataBlockFlag");
            }
        }

        /// <summary>
        /// Typed int, unlike FirmwareLen, which is long. Values stored here are not checked against
        /// FirmwareLen.
        /// </summary>
        private int firmwareDataBlockLen;
        /// <summary>
        /// 数据块长度
        /// </summary>
        public int FirmwareDataBlockLen
        {
            get
            {
                return firmwareDataBlockLen;
            }
            set
            {
                firmwareDataBlockLen = value;
                OnPropertyChanged("FirmwareDataBlockLen");
            }
        }

        /// <summary>
        /// The total is a long, while the two running counters below are ints. Comparing a counter
        /// with the total widens it implicitly, but assigning the total into a counter needs an
        /// explicit cast.
        /// </summary>
        private long sendAllDataLen;
        /// <summary>
        /// 总发送数据长度
        /// </summary>
        public long SendAllDataLen
        {
            get
            {
                return sendAllDataLen;
            }
            set
            {
                sendAllDataLen = value;
                OnPropertyChanged("SendAllDataLen");
            }
        }

        /// <summary>
        /// No relation between SendCurrentDataLen, SendCurrentFirmwareDataLen and SendAllDataLen is
        /// enforced here. Progress must be computed by the caller; for example, 2048 of 8192 bytes
        /// sent is 25 percent.
        /// </summary>
        private int sendCurrentDataLen;
        /// <summary>
        /// 当前发送数据长度
        /// </summary>
        public int SendCurrentDataLen
        {
            get
            {
                return sendCurrentDataLen;
            }
            set
            {
                sendCurrentDataLen = value;
                OnPropertyChanged("SendCurrentDataLen");
            }
        }

        private int sendCurrentFirmwareDataLen;
        /// <summary>
        /// 固件数据已发送长度
        /// </summary>
        public int SendCurrentFirmwareDataLen
        {
            get
            {
                return sendCurrentFirmwareDataLen;
            }
            set
            {
                sendCurrentFirmwareDataLen = value;
                OnPropertyChanged("SendCurrentFirmwareDataLen");
            }
        }

        /// <summary>
        /// The message text is stored as given; no language lookup happens in this class.
        /// </summary>
        private string upgradeMessage;
        /// <summary>
        /// 升级提示消息
        /// </summary>
        public string UpgradeMessage
        {
            get
            {
                return upgradeMessage;
            }
            set
            {
                upgradeMessage = value;
                OnPropertyChanged("UpgradeMessage");
            }
        }

        private string upgradeButtonMessage;
        /// <summary>
        /// 升级按钮文本
        /// </summary>
        public string UpgradeButtonMessage
        {
            get
            {
                return upgradeButtonMessage;
            }
            set
            {
                upgradeButtonMessage = value;
                OnPropertyChanged("UpgradeButtonMessage");
            }
        }
        /// <summary>
        /// Starts at 0 and is never incremented here. Callers that retry must raise it themselves
        /// and reset it for a new upgrade.
        /// </summary>
        private int upgradeRepeatCount;
        /// <summary>
        /// 升级重复次数
        /// </summary>
        public int UpgradeRepeatCount
        {
            get
            {
                return upgradeRepeatCount;
            }
            set
            {
                upgradeRepeatCount = value;
                OnPropertyChanged("UpgradeRepeatCount");
            }
        }
    }
}
