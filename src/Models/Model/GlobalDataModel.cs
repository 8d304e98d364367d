using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.Project;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Models.Model.EtsData;
using System.Collections.ObjectModel;

namespace DaliGatewayConfiguration.Models.Model
{
    public class GlobalDataModel
    {
        private static int sessionId = 0;
        private static readonly object sessionIdLock = new object();
        /// <summary>
        /// Hands out session numbers 0 to 249 and then wraps, so each value fits in one byte; after
        /// 249 the next read returns 0. The lock keeps two threads from getting the same number.
        /// </summary>
        public static int GetSessionId
        {
            get
            {
                lock (sessionIdLock)
                {
                    if (sessionId == 250)
                    {
                        sessionId = 0;
                    }
                    return sessionId++;
                }
            }
        }

        #region  定义数据

        /// <summary>
        /// 设备列表
        /// </summary>
        public static IEnumerable<Device> devices { get; set; }

        /// <summary>
        /// 上传下载文件中包含的DCA设备
        /// </summary>
        public static Device affectedDevice { get; set; }


        /// <summary>
        /// 心跳时间
        /// </summary>
        public static DateTime KnxHeartbeatTime;

        /// <summary>
        /// 消息队列
        /// </summary>
        public static ConcurrentQueue<KnxMessageModel<byte[]>> RecQueue = new ConcurrentQueue<KnxMessageModel<byte[]>>();

        /// <summary>
        /// 数据发送消息队列
        /// </summary>
        public static ConcurrentQueue<KnxMessageModel<string>> SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();

        /// <summary>
        /// 控制器设备列表
        /// </summary>
        public static ConcurrentBag<DeviceInfoViewModel> DeviceControllers = new ConcurrentBag<DeviceInfoViewModel>();

        /// <summary>
        /// 传感器设备列表
        /// </summary>
        public static ConcurrentBag<DeviceSensorInfoViewModel> DeviceSensorInfos = new ConcurrentBag<DeviceSensorInfoViewModel>();

        /// <summary>
        /// 当前DCA的所有场景列表
        /// </summary>
        public static List<SceneManageViewModel> AllSceneList = new List<SceneManageViewModel>();

        /// <summary>
        /// KNX工程中场景
        /// </summary>
        public static SceneManageCache AllSceneCache = new SceneManageCache();
        #endregion

        #region 缓存数据

        /// <summary>
        /// 保存对应16个全局场景对应的属性信息
        /// </summary>
        public static List<GlobalSceneAttributeModel> GlobalSceneAttributes = Enumerable.Range(0, 16).Select(i => new GlobalSceneAttributeModel { SceneNo = i }).ToList();

        /// <summary>
        /// 相同的短地址列表
        /// </summary>
        public static ObservableCollection<EtsEcgModel> DeviceClashAddress = new ObservableCollection<EtsEcgModel>();

        /// <summary>
        /// ETS组态数据
        /// </summary>
        public static List<EtsModule> EtsDataInfos = new List<EtsModule>();

        #endregion

        #region 请求数据

        /// <summary>
        /// 升级数据
        /// </summary>
        public static int Version { get; set; }

        /// <summary>
        /// 清除缓存数据
        /// </summary>
        public static void ClearData()
        {
            // Each collection is replaced with a new instance rather than cleared, so code still
            // holding the old reference keeps seeing the old contents.
            LogUtil.Info("【清空缓存信息】");
            DeviceControllers = new ConcurrentBag<DeviceInfoViewModel>();
            DeviceSensorInfos = new ConcurrentBag<DeviceSensorInfoViewModel>();
            DeviceClashAddress = new ObservableCollection<EtsEcgModel>();
            EtsDataInfos = new List<EtsModule>();
            AllSceneList = new List<SceneManageViewModel>();
            // The upgrade state is reset to device id "0", which is the same id Connect uses for
            // its host query.
            Views.Upgrade.upgradeModel = new UpgradeViewModel { DeviceId = "0" };
            Version = 0;
        }
        #endregion

        #region 停止操作的变量

        /// <summary>
        /// 是否手动操作发送 停止发送
        /// </summary>
        public static bool StopCode = false;

        public static bool StopUpgrade = false;

        public static bool IsUpgrade = false;

        #endregion

        /// <summary>
        /// Nothing in this file changes this counter.
        /// </summary>
        public static int HeartbeatFailNumber = 0;
    }
}
