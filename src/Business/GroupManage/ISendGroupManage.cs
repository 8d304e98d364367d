using System.Collections.Generic;

namespace DaliGatewayConfiguration.Business.GroupManage
{
    /// <summary>
    /// 分组管理消息接口
    /// </summary>
    public interface ISendGroupManage
    {
        /// <summary>
        /// 发送设备分组配置
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="ecgadr">物理地址</param>
        /// <param name="gs">循环队列</param>
        void DeviceGroupConfig(string chal, string adr, string ecgadr, List<string> gs);

        /// <summary>
        /// 发送询问设备分组设备
        /// </summary>
        /// <param name="chal">通道通道</param>
        /// <param name="adr">设备地址</param>
        /// <param name="cft">发送总线还是面板</param>
        void AskDeviceGroupConfig(int sid, string chal, string adr, string cft);

        /// <summary>
        /// 设备分组控制
        /// </summary>
        /// <param name="chal">通道</param>
        /// <param name="gno">分组地址</param>
        /// <param name="cmdtype">swh：开关，bt：亮度, ct：色温，rgbw：颜色， xy: xy色域值</param>
        /// <param name="val">相应的值</param>
        void GroupDeviceControl(string chal, string gno, string cmdtype, string val);
    }
}
