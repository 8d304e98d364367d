using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Business.SceneManage
{
    /// <summary>
    /// 场景管理消息服务
    /// </summary>
    public interface ISendSceneManage
    {
        /// <summary>
        /// 场景调用
        /// </summary>
        /// <param name="model">场景信息</param>
        void SceneControl(SceneManageModel model);

        /// <summary>
        /// 设备场景配置
        /// </summary>
        /// <param name="model">The model.</param>
        void DeviceSceneConfig(DeviceInfoViewModel model);

        /// <summary>
        /// 场景配置
        /// </summary>
        /// <param name="model">场景信息</param>
        void SceneConfig(SceneManageModel model);
        /// <summary>
        /// 询问场景参数
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="scsno">场景号</param>
        void AskSceneConfig(string channel, string scsno);

        /// <summary>
        /// 设备的场景配置
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cft">发送总线还是面板 Dali bus and panel</param>
        /// <param name="scsno">场景号 scene number</param>
        void DeviceSceneConfig(int sid, string chal, string adr, string cft, string type, string colourType, string scsno);

        /// <summary>
        /// 获取KNX配置的调光场景配置信息
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="scsno">场景号 scene number</param>
        void AskGlobalSceneKnxConfig(string chal, string scsno);

        /// <summary>
        /// 接收KNX配置的调光场景配置
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="scsno">场景号 scene number</param>
        /// <param name="ecg">DALI总线地址数组 DALI Bus addressing array</param>
        /// <param name="grps">组地址数组 Group address array</param>
        void GlobalSceneKnxConfig(string chal, string scsno, string ecg, string grps);

        /// <summary>
        /// 获取KNX场景配置的调光场景执行顺序
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="scsno">场景号 scene number</param>
        void AskGlobalSceneKnxSeq(string chal, string scsno);

        /// <summary>
        /// 发送KNX配置的调光场景执行顺序
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="scsno">场景号 scene number</param>
        /// <param name="devno">执行顺序数组</param>
        void GlobalSceneKnxSeq(string chal, string scsno, string devno);

        /// <summary>
        /// 发送KNX场景编号数组
        /// </summary>
        /// <param name="chal">通道 channel</param>
        /// <param name="nos">数组nos knxScsNo array</param>
        void SendKnxSceneNos(string chal, string nos);

        /// <summary>
        /// 获取KNX场景编号数组
        /// </summary>
        /// <param name="chal">通道号 channel</param>
        void AskKnxSceneNos(string chal);

        /// <summary>
        /// 发送场景颜色过控时间
        /// </summary>
        /// <param name="chal">通道 channel</param>
        /// <param name="ts">颜色变化时间 colour change time</param>
        void SendSceneFadeTime(string chal, string ts);

        /// <summary>
        /// 询问场景格式类型
        /// </summary>
        /// <param name="chal">通道 channel</param>
        void AskSceneFadeTime(string chal);

        /// <summary>
        /// 发送场景配置数据
        /// </summary>
        /// <param name="base64Str">加密后的字符串数据</param>
        void SendSceneConfigValue(string base64Str);

        /// <summary>
        /// 询问场景配置数据
        /// </summary>
        /// <param name="chal">通道 channel</param>
        /// <param name="sno">场景号 scene number</param>
        void AskSceneConfigValue(string chal, string sno);

        /// <summary>
        /// 发送场景配置数据
        /// </summary>
        /// <param name="chal">通道 channel</param>
        /// <param name="sno">场景号 scene number</param>
        /// <param name="base64Str">加密后的字符串数据 encrypted String</param>
        void SendSceneConfigValueOrder(string chal, string sno, string base64Str);

        /// <summary>
        /// 询问场景配置数据
        /// </summary>
        /// <param name="chal">通道 channel</param>
        /// <param name="sno">场景号 scene number</param>
        void AskSceneConfigValueOrder(string chal, string sno);
    }
}
