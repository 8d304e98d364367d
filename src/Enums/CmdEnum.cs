namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 发送消息cmd类型
    /// </summary>
    public enum CmdEnum
    {
        /// <summary>
        /// 测试
        /// </summary>
        Test = 1,

        /// <summary>
        /// 设备管理
        /// </summary>
        DeviceManage = 2,

        /// <summary>
        /// 系统管理
        /// </summary>
        System = 3,

        /// <summary>
        /// 分组管理
        /// </summary>
        GroupManage = 4,

        /// <summary>
        /// 场景管理
        /// </summary>
        SceneManage = 5,

        /// <summary>
        /// 升级
        /// </summary>
        Update = 6
    }
}
