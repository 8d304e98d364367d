/*
 * Holds application-wide display state in a single shared instance. It covers loading indicators,
 * the send queue count, the active language resources, connection and status texts, progress bar
 * limits and version strings. Each setter raises PropertyChanged only when the new value differs:
 * strings, ints and enums are compared by value, the resource dictionary by reference.
 * MessageBoxText is the one setter with a side effect: before storing the text, it picks
 * MessageBoxTextColor from GlobalDataModel.HeartbeatFailNumber. Field initialisers give the
 * starting values, and one of them is read through LangHelper when the instance is built.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using System.Windows;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class GlobalDataViewModel : ViewModelBase
    {
        /// <summary>
        /// The static initialiser runs once, when the type is first used. Instance is still null at
        /// that point, so it always builds a new object. Together with the private constructor and
        /// private setter, this means every caller shares that one object.
        /// </summary>
        public static GlobalDataViewModel Instance { get; private set; } = Instance == null ? new GlobalDataViewModel() : Instance;
        private GlobalDataViewModel() { }

        /// <summary>
        /// Reads Visibility.Visible, the enum's zero value, until a value is assigned.
        /// </summary>
        private Visibility loadingView;
        public Visibility LoadingView
        {
            get
            {
                return loadingView;
            }
            set
            {
                if (loadingView != value)
                {
                    loadingView = value;
                    OnPropertyChanged("LoadingView");
                }
            }
        }

        private bool synLoadingView;
        public bool SynLoadingView
        {
            get
            {
                return synLoadingView;
            }
            set
            {
                if (synLoadingView != value)
                {
                    synLoadingView = value;
                    OnPropertyChanged("SynLoadingView");
                }
            }
        }

        /// <summary>
        /// An int count set by callers. This class does not add to or remove from any queue itself.
        /// </summary>
        private int sendQueueCount;
        public int SendQueueCount
        {
            get
            {
                return sendQueueCount;
            }
            set
            {
                if (sendQueueCount != value)
                {
                    sendQueueCount = value;
                    OnPropertyChanged("SendQueueCount");
                }
            }
        }

        private ResourceDictionary languageResources;
        public ResourceDictionary LanguageResources
        {
            get
            {
                return languageResources;
            }
            set
            {
                // Compared by reference. Assigning a different dictionary with identical content
                // still notifies, while reassigning the same dictionary does not.
                if (!ReferenceEquals(languageResources, value))
                {
                    languageResources = value;
                    OnPropertyChanged("LanguageResources");
                }
            }
        }

        private string currentVoltage;
        public string CurrentVoltage
        {
            get
            {
                return currentVoltage;
            }
            set
            {
                if (currentVoltage != value)
                {
                    currentVoltage = value;
                    OnPropertyChanged("CurrentVoltage");
                }
            }
        }

        /// <summary>
        /// Starts as the text "0" rather than null, so bindings have a value before the first
        /// assignment.
        /// </summary>
        private string channelValue = "0";
        public string ChannelValue
        {
            get
            {
                return channelValue;
            }
            set
            {
                if (channelValue != value)
                {
                    channelValue = value;
                    OnPropertyChanged("ChannelValue");
                }
            }
        }

        private ReceiveAckEnum etsStatus;
        public ReceiveAckEnum EtsStatus
        {
            get
            {
                return etsStatus;
            }
            set
            {
                if (etsStatus != value)
                {
                    etsStatus = value;
                    OnPropertyChanged("EtsStatus");
                }
            }

        }

        /// <summary>
        /// Starts at 100, while ProgressBarValue starts at 0. Neither setter clamps its value into
        /// the other's range.
        /// </summary>
        private int progressBarMaximum = 100;
        public int ProgressBarMaximum
        {
            get
            {
                return progressBarMaximum;
            }
            set
            {
                if (progressBarMaximum != value)
                {
                    progressBarMaximum = value;
                    OnPropertyChanged("ProgressBarMaximum");
                }
            }
        }

        private int progressBarValue;
        public int ProgressBarValue
        {
            get
            {
                return progressBarValue;
            }
            set
            {
                if (progressBarValue != value)
                {
                    progressBarValue = value;
                    OnPropertyChanged("ProgressBarValue");
                }
            }
        }

        private string messageBoxText = "";
        public string MessageBoxText
        {
            get
            {
                return messageBoxText;
            }
            set
            {
                // The colour is chosen before the equality check. Assigning the same text again
                // therefore still updates MessageBoxTextColor if the heartbeat failure count has
                // changed since. A zero count picks the first colour string and any other count
                // picks the second.
                if (Models.Model.GlobalDataModel.HeartbeatFailNumber == 0)
                {
                    MessageBoxTextColor = "#179811";
                }
                else
                {
                    MessageBoxTextColor = "#B62222";
                }
                if (messageBoxText != value)
                {
                    messageBoxText = value;
                    OnPropertyChanged("MessageBoxText");
                }
            }
        }
        /// <summary>
        /// Starts with the same colour string that the zero-failure case selects.
        /// </summary>
        private string messageBoxTextColor = "#179811";
        public string MessageBoxTextColor
        {
            get
            {
                return messageBoxTextColor;
            }
            set
            {
                if (messageBoxTextColor != value)
                {
                    messageBoxTextColor = value;
                    OnPropertyChanged("MessageBoxTextColor");
                }
            }
        }
        /// <summary>
        /// Read through LangHelper once, when the shared instance is created. Switching language
        /// later does not change this stored text until ConnectStatus is assigned again.
        /// </summary>
        private string connectStatus = LangHelper.Lang("lang2024071501");
        public string ConnectStatus
        {
            get
            {
                return connectStatus;
            }
            set
            {
                if (connectStatus != value)
                {
                    connectStatus = value;
                    OnPropertyChanged("ConnectStatus");
                }
            }
        }

        /// <summary>
        /// Starts as fixed English text rather than text read through LangHelper.
        /// </summary>
        private string loadingText = "Loading...";
        public string LoadingText
        {
            get
            {
                return loadingText;
            }
            set
            {
                if (loadingText != value)
                {
                    loadingText = value;
                    OnPropertyChanged("LoadingText");
                }
            }
        }

        private string dcaVersion = "2.1.3.6";
        public string DcaVersion
        {
            get
            {
                return dcaVersion;
            }
            set
            {
                if (dcaVersion != value)
                {
                    dcaVersion = value;
                    OnPropertyChanged("DcaVersion");
                }
            }
        }

        private string publicDate = "2026-08-11";
        public string PublicDate
        {
            get
            {
                return publicDate;
            }
            set
            {
                if (publicDate != value)
                {
                    publicDate = value;
                    OnPropertyChanged("PublicDate");
                }
            }
        }

        /// <summary>
        /// Empty until a value is assigned.
        /// </summary>
        private string mcuVersion = "";
        public string McuVersion
        {
            get
            {
                return mcuVersion;
            }
            set
            {
                if (mcuVersion != value)
                {
                    mcuVersion = value;
                    OnPropertyChanged("McuVersion");
                }
            }
        }
    }
}
