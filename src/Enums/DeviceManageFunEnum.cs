namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 发送设备管理功能枚举
    /// </summary>
    public enum DeviceManageFunEnum
    {
        /// <summary>
        /// 设备地址分配
        /// </summary>
        AddressAllot = 1,

        /// <summary>
        /// 设备列表
        /// </summary>
        AskDeviceList = 2,

        /// <summary>
        /// 查询设备配置
        /// </summary>
        AskDeviceConfig = 3,

        /// <summary>
        /// 设备配置
        /// </summary>
        DeviceConfig = 4,

        /// <summary>
        /// 设备控制
        /// </summary>
        DeviceControl = 5,

        /// <summary>
        /// 设备详情返回
        /// </summary>
        DeviceBack = 6,

        /// <summary>
        /// 询问设备动态地址
        /// </summary>
        InitAddress = 7,

        /// <summary>
        /// ETS数据库状态
        /// </summary>
        EtsStatus = 8,

        /// <summary>
        /// 询问设备类型
        /// </summary>
        EtsEcgType = 9,

        /// <summary>
        /// 询问组类型
        /// </summary>
        EtsGroupType = 10,

        /// <summary>
        /// 设置设备地址列表
        /// </summary>
        DeviceAddressListConfig = 11,

        /// <summary>
        /// 询问设备地址是否占用
        /// </summary>
        DeviceAddress = 12,

        /// <summary>
        /// The numeric values are sent as the fun field on the wire, so existing numbers must not
        /// change.
        /// </summary>
        DeviceType = 13,

        /// <summary>
        /// 16进制DA地址设备与DALI总线地址映射表
        /// </summary>
        EcgAdrMap = 14,
        /// <summary>
        /// 询问16进制DA地址设备与DALI总线地址映射表
        /// </summary>
        AskEcgAdrMap = 15,

        /// <summary>
        /// 广播配置
        /// </summary>
        BroadcastControl = 16,
        /// <summary>
        /// 删除制定设备地址
        /// </summary>
        DeleteAddress = 17,

        /// <summary>
        /// 是否开启DCA配置
        /// </summary>
        AskEcgIsOpenConfig = 18,

        /// <summary>
        /// Values 19 to 21 are not defined here; the numbers jump from 18 to 22.
        /// </summary>
        AskDeviceColourTypes = 22,
        AskDeviceTypes = 23,
        SetDimmingCurve = 24,
        AskDimmingCurve = 25,
        SynDevBase = 26
    }
}
