using DaliGatewayConfiguration.Models;
using DaliGatewayConfiguration.Models.Model.SendModel.PropertyValueRead;
using DaliGatewayConfiguration.Models.Model.SendModel.PropertyValueWrite;

namespace DaliGatewayConfiguration.Business.SceneManage
{
    /// <summary>
    /// 收到的场景相关方法
    /// </summary>
    public class ReceiveSceneManage
    {
        /// <summary>
        /// 场景结果回调
        /// </summary>
        public delegate void DelegateReceiveGlobalScene(string scsno, string ksno, string chal, string nub, string type, string enb,
            string bt, string ct, string colour, string ft, string kb, string kct, string kc, string pst);

        /// <summary>
        /// 场景设备序号回调
        /// </summary>
        public delegate void DelegateGlobalSceneKnxSeq(string chal, string scsno, string devno);

        /// <summary>
        /// 向GUI写入实际的场景结果
        /// </summary>
        public static DelegateReceiveGlobalScene delegateGlobalScene;

        /// <summary>
        /// 向GUI写入实际的场景结果
        /// </summary>
        public static DelegateGlobalSceneKnxSeq globalSceneKnxSeq;

    }
}
