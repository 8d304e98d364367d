using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Business.DeviceManage
{
    /// <summary>
    /// 设备配置委托
    /// </summary>
    /// <param name="message">设备信息</param>
    public delegate void DelegateDeviceConfig(DeviceInfoViewModel message);
}
