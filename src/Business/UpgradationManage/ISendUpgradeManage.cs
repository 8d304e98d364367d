namespace DaliGatewayConfiguration.Business.UpgradationManage
{
    /// <summary>
    /// 固件升级接口
    /// </summary>
    public interface ISendUpgradeManage
    {
        /// <summary>
        /// 查询主机类型
        /// </summary>
        /// <param name="id">id</param>
        void QueryHostType(string id);
        /// <summary>
        /// 查询主机信息
        /// </summary>
        /// <param name="id">id</param>
        void QueryHostInfo(string id);
        /// <summary>
        /// 固件长度发送
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="len">len</param>
        void UpdateFirmwareLen(string id, long len);
        /// <summary>
        /// 固件数据
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="num">num</param>
        /// <param name="flag">flag</param>
        /// <param name="len">len</param>
        /// <param name="data">data</param>
        void UpdateFirmwareData(string id, int num, int flag, int len, string data);
        /// <summary>
        /// 固件结束
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="len">len</param>
        void UpdateFinish(string id, long len);
        /// <summary>
        /// 升级开始
        /// </summary>
        /// <param name="id">id</param>
        void UpdateFirmwareStart(string id);
        /// <summary>
        /// 检测是否在升级
        /// </summary>
        /// <param name="id">id</param>
        void CheckUpdate(string id);
    }
}
