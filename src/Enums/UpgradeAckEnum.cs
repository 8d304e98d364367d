namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 升级应答码
    /// </summary>
    public enum UpgradeAckEnum:int
    {

        /// <summary>
        /// 数据类型失败
        /// </summary>
        DATATYPEFAILT=0x01,
        /// <summary>
        /// 数据长度失败
        /// </summary>
        DATALENFAILT=0x02,
        /// <summary>
        /// 校验码失败
        /// </summary>
        CHECKCODEFAILT=0x03,
        /// <summary>
        /// 结束码失败
        /// </summary>
        FINISHCODEFAILT=0x04,
        /// <summary>
        /// 序列号失败
        /// </summary>
        SENGMENTNUMBFAILT=0X05,
        /// <summary>
        /// 查询码失败
        /// </summary>
        QUERYCODEFAILT=0X08,
        /// <summary>
        /// 最大长度失败
        /// </summary>
        MAXLENFAILT=0X09,
        /// <summary>
        /// 写入flash失败
        /// </summary>
        FLASHFAILT=0X0A,
        /// <summary>
        /// 帧序列号失败
        /// </summary>
        frameNumbFAILT=0x51,
        /// <summary>
        /// Shares the frame sequence failure group 0x51 to 0x54 with no description of its own.
        /// </summary>
        frameNumbFAILT01=0x52,
        /// <summary>
        /// 与发送的帧序列号文件不符
        /// </summary>
        frameNumbcontradictionFAILT=0X53,
        /// <summary>
        /// 序列号最大值失败
        /// </summary>
        frameMaxNumbFAILT=0x54,

        /// <summary>
        /// 宿主机未准备成功
        /// </summary>
        MCUACKFAILT=192,
        /// <summary>
        /// Mcu未收到升级完成包
        /// </summary>
        MCUNOTFINISHFAILT=193,

        /// <summary>
        /// SUCCESS 0xf1 and FAILT 0xf8 are general outcomes, separate from the specific error codes
        /// below 0xf0. Codes 0x01 to 0x0A cover packet checks, 0x51 to 0x54 frame numbering, and
        /// 192 to 193 host readiness and completion.
        /// </summary>
        SUCCESS=0xf1,
        FAILT=0xf8,

    }
}
