/*
 * Holds the editable settings of one device for a detail view and turns user commands into
 * requests sent through the device, group and scene managers, always addressed by Channel and
 * DeviceAddress. Every setter stores its value and raises a property change, and several also
 * normalise or derive values: colour temperatures are rounded to a multiple of 100, DeviceAddress
 * fills ViewAddress, DeviceUniqueType fills DeviceUniqueTypeName and MinPhysicalBrightness gains a
 * percent suffix. The configuration, group and scene write commands first look up the cached
 * device for the same channel and address and stop if there is none. When there is one, they pass
 * this view model to CommonMethod.ViewModelUpdateCacheModel and only then send. Each command
 * object is created on first access and reused afterwards.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class DeviceDetailViewModel : ViewModelBase
    {
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendGroupManage sendGroupManage;
        private readonly ISendSceneManage sendSceneManage;

        /// <summary>
        /// Each instance creates its own three manager objects here, and because the fields are
        /// readonly this is the only place they can be assigned.
        /// </summary>
        public DeviceDetailViewModel()
        {
            sendDeviceManage = new SendDeviceManage();
            sendGroupManage = new SendGroupManage();
            sendSceneManage = new SendSceneManage();
        }

        private string switchControl;
        public string SwitchControl
        {
            get { return switchControl; }
            set
            {
                switchControl = value;
                OnPropertyChanged("SwitchControl");
            }
        }

        /// <summary>
        /// Has no initial value and stays null until assigned. The ColourModel properties below, by
        /// contrast, start as new instances and are non-null until explicitly set to null.
        /// </summary>
        private Dictionary<int, string> brightnessControl;
        public Dictionary<int, string> BrightnessControl
        {
            get { return brightnessControl; }
            set
            {
                brightnessControl = value;
                OnPropertyChanged("BrightnessControl");
            }
        }

        /// <summary>
        /// Starts as a new, empty ColourModel, so bindings to its members have an object to read
        /// before any device data has been loaded.
        /// </summary>
        private ColourModel colourControlModel = new ColourModel();
        public ColourModel ColourControlModel
        {
            get { return colourControlModel; }
            set
            {
                colourControlModel = value;
                OnPropertyChanged("ColourControlModel");
            }
        }

        private string colourControl;
        public string ColourControl
        {
            get { return colourControl; }
            set
            {
                colourControl = value;
                OnPropertyChanged("ColourControl");
            }
        }

        private string colourTemperatureControl;
        public string ColourTemperatureControl
        {
            get { return colourTemperatureControl; }
            set
            {
                colourTemperatureControl = value;
                int tempValue = 0;
                // The raw text is stored first and replaced only if it parses as an int. The value
                // is divided by 100, rounded with halves away from zero, then multiplied back:
                // "2750" gives 27.5, which rounds to 28 and is stored as "2800"; "2749" gives
                // "2700"; "-150" gives "-200". Null, empty or non-numeric text is kept exactly as
                // given.
                if (int.TryParse(value, out tempValue))
                {
                    int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                    colourTemperatureControl = roundedValue.ToString();
                }

                OnPropertyChanged("ColourTemperatureControl");
            }
        }

        private string colourTemperatureControlBackground;
        public string ColourTemperatureControlBackground
        {
            get { return colourTemperatureControlBackground; }
            set
            {
                colourTemperatureControlBackground = value;
                OnPropertyChanged("ColourTemperatureControlBackground");
            }
        }

        private string powerOnBrightness;
        public string PowerOnBrightness
        {
            get { return powerOnBrightness; }
            set
            {
                powerOnBrightness = value;
                OnPropertyChanged("PowerOnBrightness");
            }
        }

        private string powerOffBrightness;
        public string PowerOffBrightness
        {
            get { return powerOffBrightness; }
            set
            {
                powerOffBrightness = value;
                OnPropertyChanged("PowerOffBrightness");
            }
        }

        private string fadeTime;
        public string FadeTime
        {
            get { return fadeTime; }
            set
            {
                fadeTime = value;
                OnPropertyChanged("FadeTime");
            }
        }

        private string minPhysicalBrightness;
        public string MinPhysicalBrightness
        {
            get { return minPhysicalBrightness; }
            set
            {
                // The field always holds the given value followed by " %", so "10" is stored and
                // returned as "10 %", and null becomes " %". Values must be set without the
                // suffix, because a value read back from here already carries it and would end up
                // with two.
                minPhysicalBrightness = value + " %";
                OnPropertyChanged("MinPhysicalBrightness");
            }
        }

        private string maxBrightness;
        public string MaxBrightness
        {
            get { return maxBrightness; }
            set
            {
                maxBrightness = value;
                OnPropertyChanged("MaxBrightness");
            }
        }

        private string minBrightness;
        public string MinBrightness
        {
            get { return minBrightness; }
            set
            {
                minBrightness = value;
                OnPropertyChanged("MinBrightness");
            }
        }

        private ColourModel openColourModel = new ColourModel();
        public ColourModel OpenColourModel
        {
            get { return openColourModel; }
            set
            {
                openColourModel = value;
                OnPropertyChanged("OpenColourModel");
            }
        }

        private string openColour;
        public string OpenColour
        {
            get { return openColour; }
            set
            {
                openColour = value;
                OnPropertyChanged("OpenColour");
            }
        }

        private ColourModel offColourModel = new ColourModel();
        public ColourModel OffColourModel
        {
            get { return offColourModel; }
            set
            {
                offColourModel = value;
                OnPropertyChanged("OffColourModel");
            }
        }

        private string offlineColour;
        public string OfflineColour
        {
            get { return offlineColour; }
            set
            {
                offlineColour = value;
                OnPropertyChanged("OfflineColour");
            }
        }

        private string openColourTemperature;
        public string OpenColourTemperature
        {
            get { return openColourTemperature; }
            set
            {
                // Only the exact text "15" triggers this branch. It stores the text of
                // DcaConfiguration.OpenColourTemperature as it is, without the rounding that every
                // other value receives.
                if (value == "15")
                {
                    openColourTemperature = DcaConfiguration.OpenColourTemperature;
                }
                else
                {
                    // Any value other than "15" follows the same store-then-round steps as
                    // ColourTemperatureControl, for example "6449" becomes "6400".
                    openColourTemperature = value;
                    int tempValue = 0;
                    if (int.TryParse(value, out tempValue))
                    {
                        int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                        openColourTemperature = roundedValue.ToString();
                    }
                }
                OnPropertyChanged("OpenColourTemperature");
            }
        }

        private string openColourTemperatureBackground;
        public string OpenColourTemperatureBackground
        {
            get { return openColourTemperatureBackground; }
            set
            {
                openColourTemperatureBackground = value;
                OnPropertyChanged("OpenColourTemperatureBackground");
            }
        }

        private string maxColourTemperature;
        public string MaxColourTemperature
        {
            get { return maxColourTemperature; }
            set
            {
                // Rounded to a multiple of 100 as in ColourTemperatureControl; unparsable text is
                // kept unchanged.
                maxColourTemperature = value;
                int tempValue = 0;
                if (int.TryParse(value, out tempValue))
                {
                    int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                    maxColourTemperature = roundedValue.ToString();
                }
                OnPropertyChanged("MaxColourTemperature");
            }
        }

        private string maxColourTemperatureBackground;
        public string MaxColourTemperatureBackground
        {
            get { return maxColourTemperatureBackground; }
            set
            {
                maxColourTemperatureBackground = value;
                OnPropertyChanged("MaxColourTemperatureBackground");
            }
        }

        private string minColourTemperature;
        public string MinColourTemperature
        {
            get { return minColourTemperature; }
            set
            {
                // Same rounding as the other colour temperatures, so "2751" is stored as "2800".
                minColourTemperature = value;
                int tempValue = 0;
                if (int.TryParse(value, out tempValue))
                {
                    int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                    minColourTemperature = roundedValue.ToString();
                }
                OnPropertyChanged("MinColourTemperature");
            }
        }

        private string minColourTemperatureBackground;
        public string MinColourTemperatureBackground
        {
            get { return minColourTemperatureBackground; }
            set
            {
                minColourTemperatureBackground = value;
                OnPropertyChanged("MinColourTemperatureBackground");
            }
        }

        private string maxPhyColourTemperature;
        public string MaxPhyColourTemperature
        {
            get { return maxPhyColourTemperature; }
            set
            {
                // Physical maximum, rounded to a multiple of 100 the same way as the other colour
                // temperatures.
                maxPhyColourTemperature = value;
                int tempValue = 0;
                if (int.TryParse(value, out tempValue))
                {
                    int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                    maxPhyColourTemperature = roundedValue.ToString();
                }
                OnPropertyChanged("MaxPhyColourTemperature");
            }
        }

        private string maxPhyColourTemperatureBackground;
        public string MaxPhyColourTemperatureBackground
        {
            get { return maxPhyColourTemperatureBackground; }
            set
            {
                maxPhyColourTemperatureBackground = value;
                OnPropertyChanged("MaxPhyColourTemperatureBackground");
            }
        }

        private string minPhyColourTemperature;
        public string MinPhyColourTemperature
        {
            get { return minPhyColourTemperature; }
            set
            {
                // Physical minimum, rounded to a multiple of 100 the same way; null or empty text
                // is stored as given.
                minPhyColourTemperature = value;
                int tempValue = 0;
                if (int.TryParse(value, out tempValue))
                {
                    int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                    minPhyColourTemperature = roundedValue.ToString();
                }

                OnPropertyChanged("MinPhyColourTemperature");
            }
        }

        private string minPhyColourTemperatureBackground;
        public string MinPhyColourTemperatureBackground
        {
            get { return minPhyColourTemperatureBackground; }
            set
            {
                minPhyColourTemperatureBackground = value;
                OnPropertyChanged("MinPhyColourTemperatureBackground");
            }
        }

        private string openColourModelTempeHex;
        public string OpenColourModelTempeHex
        {
            get { return openColourModelTempeHex; }
            set
            {
                openColourModelTempeHex = value;
                OnPropertyChanged("OpenColourModelTempeHex");
            }
        }

        private string offlineColourTemperature;
        public string OfflineColourTemperature
        {
            get { return offlineColourTemperature; }
            set
            {
                // As in OpenColourTemperature, the exact text "15" is replaced by the configured
                // DcaConfiguration.OfflineColourTemperature without rounding, and every other
                // value is rounded to a multiple of 100.
                if (value == "15")
                {
                    offlineColourTemperature = DcaConfiguration.OfflineColourTemperature;
                }
                else
                {
                    offlineColourTemperature = value;
                    int tempValue = 0;
                    if (int.TryParse(value, out tempValue))
                    {
                        int roundedValue = (int)(System.Math.Round(((1.0 * tempValue) / 100), System.MidpointRounding.AwayFromZero)) * 100;
                        offlineColourTemperature = roundedValue.ToString();
                    }
                }

                OnPropertyChanged("OfflineColourTemperature");
            }
        }

        private string offlineColourTemperatureBackground;
        public string OfflineColourTemperatureBackground
        {
            get { return offlineColourTemperatureBackground; }
            set
            {
                offlineColourTemperatureBackground = value;
                OnPropertyChanged("OfflineColourTemperatureBackground");
            }
        }

        private string ecgName;
        public string EcgName
        {
            get { return ecgName; }
            set
            {
                ecgName = value;
                OnPropertyChanged("EcgName");
            }
        }

        private string ecgDescription;
        public string EcgDescription
        {
            get { return ecgDescription; }
            set
            {
                ecgDescription = value;
                OnPropertyChanged("EcgDescription");
            }
        }

        private string deviceAddress;
        public string DeviceAddress
        {
            get { return deviceAddress; }
            set
            {
                deviceAddress = value;
                // Derives the one-based display address from the stored address, so "0" shows as
                // "1" and "63" as "64". The value must be integer text. Null or non-numeric text
                // makes int.Parse throw after the field has already been assigned and before any
                // change notification is raised.
                ViewAddress = (int.Parse(deviceAddress) + 1).ToString();
                OnPropertyChanged("DeviceAddress");
            }
        }

        private string viewAddress;
        public string ViewAddress
        {
            get { return viewAddress; }
            set
            {
                viewAddress = value;
                OnPropertyChanged("ViewAddress");
            }
        }
        /// <summary>
        /// Auto-property that raises no change notification and is null until assigned.
        /// SetDeviceGroup calls ToList on it, so it must be set before that command runs.
        /// </summary>
        public ObservableCollection<string> Groups { get; set; }

        private string channel;
        public string Channel
        {
            get { return channel; }
            set
            {
                channel = value;
                OnPropertyChanged("Channel");
            }
        }

        private string deviceType;
        public string DeviceType
        {
            get { return deviceType; }
            set
            {
                deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        private string deviceColourType;
        public string DeviceColourType
        {
            get { return deviceColourType; }
            set
            {
                deviceColourType = value;
                OnPropertyChanged("DeviceColourType");
            }
        }

        private string deviceUniqueType;
        public string DeviceUniqueType
        {
            get { return deviceUniqueType; }
            set
            {
                deviceUniqueType = value;
                // Converts the text to UniqueTypeEnum with StringToEnum and stores that value's
                // description text, which raises a change for DeviceUniqueTypeName before the
                // change for DeviceUniqueType.
                DeviceUniqueTypeName = deviceUniqueType.StringToEnum<UniqueTypeEnum>().ToDescriptionString();
                OnPropertyChanged("DeviceUniqueType");
            }
        }

        private string deviceUniqueTypeName;
        public string DeviceUniqueTypeName
        {
            get { return deviceUniqueTypeName; }
            set
            {
                deviceUniqueTypeName = value;
                OnPropertyChanged("DeviceUniqueTypeName");
            }
        }

        /// <summary>
        /// Raises no change notification. SetDeviceScene attaches this list to the cached device
        /// model before sending it.
        /// </summary>
        public List<DeviceSceneModel> Scenes { get; set; }

        private string closeBrightness;
        public string CloseBrightness
        {
            get { return closeBrightness; }
            set
            {
                closeBrightness = value;
                OnPropertyChanged("CloseBrightness");
            }
        }
        /// <summary>
        /// 调光曲线
        /// </summary>
        private int dimmingCurve;
        /// <summary>
        /// Numeric curve selection that SetDimmingCurve sends as decimal text, for example 1 is
        /// sent as "1".
        /// </summary>
        public int DimmingCurve
        {
            get { return dimmingCurve; }
            set
            {
                dimmingCurve = value;
                OnPropertyChanged("DimmingCurve");
            }
        }


        /// <summary>
        /// Makes a shallow copy. Reference members such as Groups, Scenes, BrightnessControl, the
        /// three ColourModel objects, the managers and the cached command objects are shared
        /// between the copy and the original, while strings and ints are copied.
        /// </summary>
        public DeviceDetailViewModel Clone()
        {
            return (DeviceDetailViewModel)this.MemberwiseClone();
        }

        #region 获取单灯配置命令


        private RelayCommand askDeviceConfigCommand;
        /// <summary>
        /// 获取单灯配置命令
        /// </summary>
        public ICommand AskDeviceConfigCommand
        {
            get
            {
                // The RelayCommand is built on the first read and the same instance is returned on
                // every later read; the other commands below follow the same lazy pattern.
                if (askDeviceConfigCommand == null)
                {
                    askDeviceConfigCommand = new RelayCommand(AskDeviceConfig);
                }
                return askDeviceConfigCommand;
            }
        }

        /// <summary>
        /// 获取单灯配置操作方法
        /// </summary>
        /// <param name="obj"></param>
        private void AskDeviceConfig(object obj)
        {
            // The session id is read fresh on each invocation rather than stored, so every request
            // carries the id that is current at the moment it is sent.
            int sessionId = GlobalDataModel.GetSessionId;
            // Channel, DeviceAddress, DeviceType and DeviceColourType are passed as the current
            // property text, with no validation in this method.
            sendDeviceManage.AskDeviceConfig(sessionId, Channel, DeviceAddress, "1", DeviceType, DeviceColourType);
        }
        #endregion

        #region 设置单灯配置


        private RelayCommand setDeviceConfigCommand;
        /// <summary>
        /// 设置单灯配置
        /// </summary>
        public ICommand SetDeviceConfigCommand
        {
            get
            {
                if (setDeviceConfigCommand == null)
                {
                    setDeviceConfigCommand = new RelayCommand(SetDeviceConfig);
                }
                return setDeviceConfigCommand;
            }
        }

        /// <summary>
        /// 设置单灯配置方法
        /// </summary>
        /// <param name="obj"></param>
        private void SetDeviceConfig(object obj)
        {
            // The cached device is found by the same channel and address pair this view model
            // shows. If no device is cached for it, the command does nothing at all.
            DeviceInfoViewModel deviceInfoView = CommonCacheMethod.DeviceInfo(Channel, DeviceAddress);
            if (deviceInfoView == null)
            {
                return;
            }

            // The cache update runs before the send, so any changes it makes to the cached model
            // are included in what SetOneDeviceConfig sends.
            CommonMethod.ViewModelUpdateCacheModel(this);
            sendDeviceManage.SetOneDeviceConfig(deviceInfoView, false);
        }

        #endregion

        #region 设备状态


        private RelayCommand deviceStatusCommand;
        /// <summary>
        /// 设备状态
        /// </summary>
        public ICommand DeviceStatusCommand
        {
            get
            {
                if (deviceStatusCommand == null)
                {
                    deviceStatusCommand = new RelayCommand(DeviceStatus);
                }
                return deviceStatusCommand;
            }
        }

        /// <summary>
        /// 设备状态方法
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceStatus(object obj)
        {
            // Unlike the other read requests, this call takes no session id, only the channel, the
            // address, DeviceStaticType.Control and the fixed count 3.
            sendDeviceManage.DeviceStatus(Channel, DeviceAddress, DeviceStaticType.Control, 3);
        }
        #endregion

        #region 获取单灯分组


        private RelayCommand deviceGroupCommand;
        /// <summary>
        /// 获取单灯分组
        /// </summary>
        public ICommand DeviceGroupCommand
        {
            get
            {
                if (deviceGroupCommand == null)
                {
                    deviceGroupCommand = new RelayCommand(DeviceGroup);
                }
                return deviceGroupCommand;
            }
        }

        /// <summary>
        /// 获取单灯分组方法
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceGroup(object obj)
        {
            int sessionId = GlobalDataModel.GetSessionId;
            // Requests the group configuration of this device using DeviceStaticType.ReadDaliBus,
            // with a freshly read session id.
            sendGroupManage.AskDeviceGroupConfig(sessionId, Channel, DeviceAddress, DeviceStaticType.ReadDaliBus);
        }
        #endregion

        #region 设置单灯分组


        private RelayCommand setDeviceGroupCommand;
        /// <summary>
        /// 设置单灯分组
        /// </summary>
        public ICommand SetDeviceGroupCommand
        {
            get
            {
                if (setDeviceGroupCommand == null)
                {
                    setDeviceGroupCommand = new RelayCommand(SetDeviceGroup);
                }
                return setDeviceGroupCommand;
            }
        }

        /// <summary>
        /// 设置单灯分组方法
        /// </summary>
        /// <param name="obj"></param>
        private void SetDeviceGroup(object obj)
        {
            // As in SetDeviceConfig, nothing is copied or sent when the cache has no device for
            // this channel and address.
            DeviceInfoViewModel viewModel = CommonCacheMethod.DeviceInfo(Channel, DeviceAddress);
            if (viewModel == null)
            {
                return;
            }
            CommonMethod.ViewModelUpdateCacheModel(this);
            // Groups.ToList() passes a snapshot copy of the current group entries, so later edits
            // to the collection do not affect the request. The ECG address comes from the cached
            // model, not from this view model.
            sendGroupManage.DeviceGroupConfig(Channel, DeviceAddress, viewModel.EcgAddress, Groups.ToList());
        }
        #endregion

        #region 获取单灯场景


        private RelayCommand deviceSceneCommand;
        /// <summary>
        /// 获取单灯场景
        /// </summary>
        public ICommand DeviceSceneCommand
        {
            get
            {
                if (deviceSceneCommand == null)
                {
                    deviceSceneCommand = new RelayCommand(DeviceScene);
                }
                return deviceSceneCommand;
            }
        }

        /// <summary>
        /// 获取单灯场景方法
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceScene(object obj)
        {
            // Sends one request per scene index from 0 to SceneNumber - 1; for example, a
            // SceneNumber of 16 produces 16 calls with indices "0" through "15". A SceneNumber of
            // zero or less sends nothing.
            for (var i = 0; i < DcaConfiguration.SceneNumber; i++)
            {
                sendSceneManage.DeviceSceneConfig(GlobalDataModel.GetSessionId, Channel, DeviceAddress, "1", DeviceType, DeviceColourType, i.ToString());
            }
        }
        #endregion

        #region 设置单灯场景


        private RelayCommand setDeviceSceneCommand;
        /// <summary>
        /// 设置单灯场景
        /// </summary>
        public ICommand SetDeviceSceneCommand
        {
            get
            {
                if (setDeviceSceneCommand == null)
                {
                    setDeviceSceneCommand = new RelayCommand(SetDeviceScene);
                }
                return setDeviceSceneCommand;
            }
        }

        /// <summary>
        /// 设置单灯场景方法
        /// </summary>
        /// <param name="obj"></param>
        private void SetDeviceScene(object obj)
        {
            // As in SetDeviceConfig, nothing is sent when the cache has no device for this
            // channel and address. Scenes must be attached to the cached device before it is sent.
            DeviceInfoViewModel deviceInfoView = CommonCacheMethod.DeviceInfo(Channel, DeviceAddress);
            if (deviceInfoView == null)
            {
                return;
            }
            deviceInfoView.Scenes = Scenes;

            CommonMethod.ViewModelUpdateCacheModel(this);
            // The scene manager receives the cached device model, with Scenes attached, rather
            // than this view model.
            sendSceneManage.DeviceSceneConfig(deviceInfoView);
        }
        #endregion

        #region 设置调光曲线
        private RelayCommand setDimmingCurveCommand;
        /// <summary>
        /// 设置调光曲线
        /// </summary>
        public ICommand SetDimmingCurveCommand
        {
            get
            {
                if (setDimmingCurveCommand == null)
                {
                    setDimmingCurveCommand = new RelayCommand(SetDimmingCurve);
                }
                return setDimmingCurveCommand;
            }
        }

        /// <summary>
        /// 设置调光曲线方法
        /// </summary>
        /// <param name="obj"></param>
        private void SetDimmingCurve(object obj)
        {
            var type = this.DimmingCurve;
            // Sends the curve number as decimal text through string.Format, for example 2 becomes
            // "2". No cache lookup happens here, unlike the other write commands.
            sendDeviceManage.SetDimmingCurve(Channel, DeviceAddress, DeviceType, string.Format("{0}", type));
        }
        #endregion

        #region 获取调光曲线
        private RelayCommand askDimmingCurveCommand;
        /// <summary>
        /// 获取调光曲线
        /// </summary>
        public ICommand AskDimmingCurveCommand
        {
            get
            {
                if (askDimmingCurveCommand == null)
                {
                    askDimmingCurveCommand = new RelayCommand(AskDimmingCurve);
                }
                return askDimmingCurveCommand;
            }
        }

        /// <summary>
        /// 获取调光曲线方法
        /// </summary>
        /// <param name="obj"></param>
        private void AskDimmingCurve(object obj)
        {
            // Requests the current curve for this channel, address and device type; no session id
            // is passed.
            sendDeviceManage.AskDimmingCurve(Channel, DeviceAddress, DeviceType);
        }
        #endregion
    }
}
