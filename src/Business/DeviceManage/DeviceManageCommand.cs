namespace DaliGatewayConfiguration.Business.DeviceManage
{
    /// <summary>
    /// 设备管理界面命令
    /// </summary>
    public class DeviceManageCommand
    {
        /// <summary>
        /// 控件打开执行命令
        /// </summary>
        /// <param name="obj">The object.</param>
        public static void OpenControlExecuteCommand(object obj)
        {
        }

        /// <summary>
        /// 控件关闭执行命令
        /// </summary>
        /// <param name="obj">The object.</param>
        public static void CloseControlExecuteCommand(object obj)
        {

        }
    }
}
