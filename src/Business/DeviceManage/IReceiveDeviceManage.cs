namespace DaliGatewayConfiguration.Business.DeviceManage
{
    /// <summary>
    /// Receive side of device management; fun selects the handler, and each method takes the raw
    /// reply text for one DeviceManageFunEnum function.
    /// </summary>
    interface IReceiveDeviceManage
    {
        /// <summary>
        /// 接收到设备管理消息
        /// </summary>
        /// <param name="recStr">The message.</param>
        void ReceiveDeviceManageMessage(string fun, string recStr);

        /// <summary>
        /// 接收到询问设备列表的消息
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveAskDeviceList(string receive);

        /// <summary>
        /// 接收到设备详情消息
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveDeviceDetail(string receive);

        /// <summary>
        /// 接收到设备的状态的消息
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveDeviceStatus(string receive);

        /// <summary>
        /// 收到询问返回etsDatabase状态
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveAskEtsDataBaseStatus(string receive);

        /// <summary>
        /// 收到询问设备类型返回
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveEtsDatabaseEcgType(string receive);


        /// <summary>
        /// 收到询问组类型返回
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveEtsDatabaseGroupType(string receive);

        /// <summary>
        /// 收到询问设备地址是否占用返回
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveAskDeviceAddress(string receive);
        /// <summary>
        /// 接收到总线设备的设备类型
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveAskDeviceType(string receive);

        /// <summary>
        /// 接收到16进制DA地址设备与DALI总线地址映射表
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveEcgAddressMap(string receive);

        /// <summary>
        /// 接收到十六进制DA地址设备与DALI总线地址映射表
        /// </summary>
        /// <param name="receive">The receive.</param>
        void ReceiveAskEcgAddressMap(string receive);

    }

}
