namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Function codes for scene management. Most settings come in pairs, a set code followed by its
    /// query code, though the order within each pair varies from one pair to the next. Keep the
    /// numbers fixed because the gateway matches them exactly.
    /// </summary>
    public enum SceneManageFunEnum:int
    {
        /// <summary>
        /// 全局场景控制
        /// </summary>
        GlobalSceneControl =1,
        /// <summary>
        /// 设备场景设置
        /// </summary>
        DeviceSceneConfig=2, 
        /// <summary>
        /// 查询设备场景
        /// </summary>
        AskDeviceSceneConfig=3, 
        /// <summary>
        /// 全局场景设置
        /// </summary>
        GlobalSceneConfig=4, 
        /// <summary>
        /// 查询全局场景
        /// </summary>
        AskGlobalSceneConfig=5, 
        /// <summary>
        /// 查询全局knx场景
        /// </summary>
        AskGlobalSceneKnxConfig=6,
        /// <summary>
        /// 全局knx场景
        /// </summary>
        GlobalSceneKnxConfig=7, 
        /// <summary>
        /// 查询全局knx场景序号
        /// </summary>
        AskGlobalSceneKnxSeq=8, 
        /// <summary>
        /// 全局knx场景序号
        /// </summary>
        GlobalSceneKnxSeq=9, 
        /// <summary>
        /// knx地址
        /// </summary>
        KnxNo=10, 
        /// <summary>
        /// 查询knx地址
        /// </summary>
        AskKnxNo=11, 
        /// <summary>
        /// 渐变时间
        /// </summary>
        FadeTime=12, 
        /// <summary>
        /// 查询渐变时间
        /// </summary>
        AskFadeTime=13, 
        /// <summary>
        /// 颜色值配置
        /// </summary>
        ConfigValue=14, 
        /// <summary>
        /// 询问颜色值配置
        /// </summary>
        AskConfigValue=15, 
        /// <summary>
        /// 颜色值配置顺序
        /// </summary>
        ConfigValueOrder=16, 
        /// <summary>
        /// 询问颜色值配置顺序
        /// </summary>
        AskConfigValueOrder=17
    }
}
