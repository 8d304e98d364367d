using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Business.DeviceManage
{
    /// <summary>
    /// Send side of device management. Each method builds one framed, checksummed message; the bool
    /// methods block and report success, while the void ones only queue.
    /// </summary>
    internal interface ISendDeviceManage
    {
        #region 总线设备状态查询

        /// <summary>
        /// 发送询问设备的信息（chl，adr，type）
        /// </summary>
        /// <param name="chl">通道名称</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">设备类型</param>
        /// <param name="colourType">设备色彩类型</param>
        void AskDeviceConfigInfo(string chl, string adr, string type, string colourType);

        /// <summary>
        /// Ask device list.
        /// </summary>
        /// <param name="chal">The chal.</param>
        /// <param name="type">Type.</param>
        /// <param name="cate">Cate.</param>
        void AskDeviceList(string chal, string type, string cate);

        /// <summary>
        /// 发送询问网关通道地址是否被占用
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="cate">发送总线还是面板</param>
        void AskDeviceAddress(string chal, string cate);
        /// <summary>
        /// 询问网关通道地址的设备类型
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        void AskDeviceType(string chal, string adr, string cate);
        /// <summary>
        /// 发送询问设备配置
        /// </summary>
        /// <param name="chal">通道通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cft">发送总线还是面板</param>
        void AskDeviceConfig(int sid, string chal, string adr, string cft, string type, string colourType);
        #endregion

        #region 总线设备状态控制

        /// <summary>
        /// 发送地址分配的命令
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="nadr">新的设备地址</param>
        /// <param name="oadr">旧的设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        bool DeviceAddressAllot(string chal, string nadr, string oadr, string cate, bool isShow = true);

        /// <summary>
        /// 设备卡片地址分配变更
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="nadr">新的设备地址</param>
        /// <param name="oadr">旧的设备地址</param>
        string AddressCardChange(string chal, string nadr, string oadr);
        /// <summary>
        /// 设备控制
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">设备类型</param>
        /// <param name="cmdtype">swh：开关，bt：亮度, ct：色温，rgbw：颜色， xy: xy色域值</param>
        /// <param name="val">相应的值</param>
        /// <param name="cate">发送总线还是面板</param>
        void DeviceControl(string chal, string adr, string type, string cmdtype, string val, string cate);
        /// <summary>
        /// 广播设备控制（是针对通道里面的设备）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cmdtype">swh：开关，bt：亮度, ct：色温，rgbw：颜色， xy: xy色域值</param>
        /// <param name="val">相应的值</param>
        void BroadcastDeviceControl(string chal, string cmdtype, string val);
        #endregion

        #region 发送修改配置信息

        /// <summary>
        /// 发送设备的配置
        /// </summary>
        /// <param name="model">The model.</param>
        void SetDeviceConfig(DeviceInfoViewModel model, bool isAll = false);

        /// <summary>
        /// 发送设备配置
        /// </summary>
        /// <param name="model">The model.</param>
        bool SetOneDeviceConfig(DeviceInfoViewModel model, bool isAll = false);

        /// <summary>
        /// 发送设备类型
        /// </summary>
        /// <param name="model">The model.</param>
        bool SetOneDeviceTypeConfig(DeviceInfoViewModel model);

        /// <summary>
        /// 初始化询问设备动态地址
        /// </summary>
        /// <param name="chal">哪个通道</param>
        /// <param name="cate">发送总线还是面板</param>
        bool InitAskDeviceAddress(string chal, string type, string cate);

        /// <summary>
        /// 发送请求设备状态(主要询问设备是否在线。如果不在线，将无法获取设备配置信息)
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        /// <param name="timeOut">livetime</param>
        void DeviceStatus(string chal, string adr, string cate, int timeOut = 3);

        /// <summary>
        /// 询问制定设备类型
        /// </summary>
        /// <param name="cate">Cate.</param>
        void EtsDatabaseEcgType(string cate);

        /// <summary>
        /// 询问第index组地址的数据
        /// </summary>
        void EtsDatabaseGroupType();


        /// <summary>
        /// 设置设备地址列表报头
        /// </summary>
        /// <param name="chal">使用的通道</param>
        /// <param name="adrs">地址列表报头原数据(10,10,10,10,..)(16进制地址)</param>
        /// <param name="cate">发送总线还是面板</param>
        void DeviceAddressListConfig(string chal, string adrs, string cate);

        /// <summary>
        /// 发送设置16进制DA地址设备与DALI总线地址映射表（最多64个）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="nos">设备地址映射报头原数据(10,0,10,1,10,2,10,3...)(DALI总线地址)</param>
        /// <param name="cate">发送总线还是面板</param>
        void EcgAddressMap(string chal, string nos, string cate);

        /// <summary>
        /// 询问DA地址设备与DALI总线地址映射表（最多64个）
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        void AskEcgAddressMap(string chal, string cate);

        /// <summary>
        /// 询问是否开启Dca配置
        /// </summary>
        /// <param name="chal">通道</param>
        void AskEcgOpenDcaConfig(string chal);

        /// <summary>
        /// 删除制定设备地址
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cate">发送总线还是面板</param>
        /// <returns></returns>
        bool AskDeleteAddress(string chal, string adr, string cate, bool isShow = true);

        /// <summary>
        /// 询问ota支持的设备类型
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        void AskDeviceTypes(string chal, string cate);

        /// <summary>
        /// 询问色彩类型
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        void AskDeviceColourTypes(string chal, string cate);
        /// <summary>
        /// 询问调光曲线
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">驱动类型</param>
        void AskDimmingCurve(string chal, string adr, string type);
        /// <summary>
        /// 设置调光曲线
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="type">驱动类型</param>
        /// <param name="cur">曲线枚举值</param>
        void SetDimmingCurve(string chal, string adr, string type, string cur);
        /// <summary>
        /// 一键同步基本信息
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="cate">发送总线还是面板</param>
        void SynDeviceBaseInfo(string chal, string cate);
        #endregion
    }
}
