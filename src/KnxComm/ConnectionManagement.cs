/*
 * Keeps one shared connection to a KNX bus device and reports its progress to the UI. Connect
 * takes the current device from the DcaAppMain app instance and drops any earlier link. It then
 * builds a device management object from the active project, opens it and caps the APDU length.
 * Finally it sends a heartbeat read, and IsConnected turns true only if the reply echoes the
 * session byte. Disconnect releases only that management object, while Dispose also disposes the
 * app instance; status text, the loading overlay and heartbeat time go to the global view model
 * and GlobalDataModel.
 */
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Threading;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Business.UpgradationManage;

namespace DaliGatewayConfiguration.KnxComm
{
    public class ConnectionManagement : IDisposable
    {
        public bool IsConnected { get; set; }

        /// <summary>
        /// Private and never reassigned here, so every CreateDeviceManagement call passes false.
        /// </summary>
        private bool isConnectionLess = false;

        /// <summary>
        /// Null while disconnected; each Connect replaces it and Disconnect sets it back to null.
        /// </summary>
        Knx.Ets.Sdk.Network.DeviceManagement Management;

        private static volatile ConnectionManagement instance;

        private static readonly object _lock=new object();
        public Knx.Ets.Sdk.Network.DeviceManagement DeviceManagement
        {
            get
            {
                return Management;
            }
        }

        private readonly ISendSystemManage sendSystemManage;

        private ISendUpgradeManage sendUpgradeManage;
        public ConnectionManagement()
        {
            sendSystemManage = new SendSystemManage();
            sendUpgradeManage = new SendUpgradeManage();
        }

        public static ConnectionManagement Instance
        {
            get
            {
                // Double-checked locking: the field is volatile so a thread outside the lock sees
                // a fully built instance, and the second null check inside the lock stops two
                // threads that both saw null from each creating one.
                if(instance == null)
                {
                    lock(_lock)
                    {
                        if(instance == null)
                        {
                            instance = new ConnectionManagement();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 连接KNX总线并验证MCU是否连接成功
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            try
            {
                LogUtil.Info("【Connect】开始连接");

                GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071501");

                // Cleared first so every early return, failure branch or exception leaves the flag
                // false; only a matching heartbeat reply sets it.
                IsConnected = false;

                // If no app instance exists yet, a new DcaAppMain supplies the device and becomes
                // DcaAppMain.Instance, which is read again below.
                var device = DcaAppMain.Instance == null ? new DcaAppMain().NowDevice : DcaAppMain.Instance.NowDevice;
                if(device == null)
                {
                    MessageBoxHelper.Error(LangHelper.Lang("lang2025090201"));
                    return false;
                }
                LogUtil.Info("【Connect】DCA设备不为空");

                // An old connection is torn down first; the app instance used below stays.
                if(Management != null)
                {
                    Disconnect();
                }
                LogUtil.Info("【Connect】完成连接吊销");

                Management = DcaAppMain.Instance.ActiveProject.Root.CreateDeviceManagement(device, isConnectionLess);

                if(Management == null)
                {
                    MessageBoxHelper.Error(LangHelper.Lang("lang2025082801"));
                    return false;
                }

                LogUtil.Info("【Connect】设备管理实例不为空");

                Management.Connect();

                LogUtil.Info("【Connect】KNX总线连接成功");

                // The smaller of the device's and the SDK's limits is used, so 254 and 55 give 55;
                // a zero from either side gives 0, and then MaxUsedApduLength is left as the SDK
                // set it.
                var maxApduLength = (ushort)Math.Min(device.ReadMaxApduLength, Management.MaxApduLength);
                if(maxApduLength > 0)
                {
                    Management.MaxUsedApduLength = maxApduLength;
                }

                LogUtil.Info($"【SDK支持最大长度】max:{Management?.MaxApduLength};use:{Management.MaxUsedApduLength}");

                // The heartbeat payload is two bytes: a fresh number from GetSessionId, which
                // stays below 250 and so fits in a byte, then a flag byte built bit by bit.
                byte[] sess = new byte[2];
                sess[0] = (byte)GlobalDataModel.GetSessionId;
                byte type = 0;
                type = type.SetBitValueByStartLow(1, false);
                type = type.SetBitValueByStartLow(2, true);
                type = type.SetBitValueByStartLow(3, false);
                type = type.SetBitValueByStartLow(4, false);
                sess[1] = type;

                LogUtil.Info("【发送心跳】" + System.Text.Encoding.ASCII.GetString(sess));

                byte[] response = new byte[] { };
                int? responseSess = Management?.ReadFunctionProperty(0x0b, 0xD0, sess, ref response);
                // The MCU counts as reachable only when the reply carries back the same session
                // number; a null result or any other value takes the failure branch.
                if(responseSess == sess[0])
                {
                    LogUtil.Info("【Connect】MCU连接成功");

                    GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071502");

                    GlobalDataModel.KnxHeartbeatTime = DateTime.Now;

                    IsConnected = true;

                    // These follow-up requests run only once IsConnected is already true.
                    sendUpgradeManage.QueryHostInfo("0");
                    sendSystemManage.AskMcuBaseInfo();

                    return true;
                }
                else
                {
                    LogUtil.Info("【Connect】MCU连接不成功");
                    GlobalDataViewModel.Instance.LoadingView = System.Windows.Visibility.Visible;
                    return false;
                }
            }
            catch(Exception ex)
            {
                LogUtil.Error($"【Knx Connect Fail】{ex}");
                MessageBoxHelper.ErrorPrint(ex.Message);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns and the catch, so each Connect
                // call blocks the calling thread for at least five seconds.
                Thread.Sleep(5000);
                GlobalDataViewModel.Instance.LoadingText = "Loading...";
                // This runs after the failure branch, so the overlay shown there is hidden again
                // here.
                GlobalDataViewModel.Instance.LoadingView = System.Windows.Visibility.Collapsed;
            }
        }
        public bool Disconnect()
        {
            try
            {
                // Only the bus link is released: a later Connect still takes its device and
                // project from the app instance, which is disposed in Dispose.
                if(Management != null)
                {
                    Management.Disconnect();
                    Management.Dispose();
                    Management = null;
                }

                // Status and IsConnected are reset even when no link existed, so a second call
                // just resets them again.
                GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071501");

                IsConnected = false;

                LogUtil.Info("【Disconnect】断开连接");

                return true;
            }
            catch(Exception e)
            {
                LogUtil.Error($"【Knx Disconnect Fail】{e}");
                return false;
            }
        }

        public void Dispose()
        {
            // The management object is released before the app instance whose active project
            // created it.
            Disconnect();
            DcaAppMain.Instance?.Dispose();
        }

    }
}
