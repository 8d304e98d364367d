/*
 * Handles system-management replies: ReceiveSystemManageMessage picks a handler by the fun code,
 * and each handler splits the reply text into ';' segments and then into key=value pairs. Results
 * leave through shared state rather than return values. A stop reply clears
 * GlobalDataModel.StopCode, which SendSystemManage.StopOperate sets once its stop frame is queued.
 * A version reply is stored in GlobalDataModel.Version. A current/voltage reply is formatted as
 * text and handed to the static delegateCurrentVoltage, which a listener has to assign before such
 * a reply arrives.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.Model;

namespace DaliGatewayConfiguration.Business.SystemManage
{
    /// <summary>
    /// 系统管理接收类
    /// Cmd=3
    /// </summary>
    public class ReceiveSystemManage : IReceiveSystemManage
    {
        public delegate void DelegateCurrentVoltage(string value);

        /// <summary>
        /// Static, so one assignment serves every instance; ReceiveCurrentVoltage invokes it with
        /// text such as "120mA/23.5V".
        /// </summary>
        public static DelegateCurrentVoltage delegateCurrentVoltage;

        /// <summary>
        /// 系统管理接收分发
        /// </summary>
        /// <param name="fun"></param>
        /// <param name="recStr"></param>
        public void ReceiveSystemManageMessage(string fun, string recStr)
        {
            // Fun codes other than "1" to "4" fall through with no action.
            switch (fun)
            {
                case "1":
                    ReceiveStop(recStr);
                    break;

                case "2":
                    ReceiveCurrentVoltage(recStr);
                    break;

                case "3":
                    ReceiveChannelType(recStr);
                    break;

                case "4":
                    ReceiveAskMcuBaseInfo(recStr);
                    break;
            }
        }

        /// <summary>
        /// 接收停止操作回复
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveStop(string receive)
        {
            GlobalDataModel.StopCode = false;
        }

        /// <summary>
        /// 接收电流电压数据
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveCurrentVoltage(string receive)
        {
            // Only segments that contain a comma are read, so a key=value pair standing alone in
            // its own segment is skipped.
            var dataFrame = receive.Split(';');

            string ma = "";
            string vt = "";

            foreach (var item in dataFrame)
            {
                if (item.Contains(","))
                {
                    var parameterArr = item.Split(',');
                    foreach (var itemParameterArr in parameterArr)
                    {
                        var splitKeyValue = itemParameterArr.Split('=');
                        switch (splitKeyValue[0])
                        {
                            case "ma":
                                ma += splitKeyValue[1];
                                break;

                            case "vt":
                                vt += splitKeyValue[1];
                                // The raw vt value is divided by ten, so "vt=235" becomes "23.5";
                                // a non-numeric value leaves V at 0, and the text becomes "0".
                                double V = 0;
                                double.TryParse(vt, out V);
                                vt = (V / 10).ToString();
                                break;

                        }
                    }
                }
            }

            // When the reply has neither a ma nor a vt key, the text passed on is just "mA/V".
            delegateCurrentVoltage($"{ma}mA/{vt}V");
        }

        /// <summary>
        /// 接收获取回路类型
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveChannelType(string receive)
        {
            var dataFrame = receive.Split(';');

            foreach (var item in dataFrame)
            {
                if (item.Contains("chal"))
                {
                    var parameterArr = item.Split('=');
                    if (parameterArr[0] == "chal")
                    {
                        var type = parameterArr[1];
                    }
                }
            }
        }

        /// <summary>
        /// 接收请求主机基本信息
        /// </summary>
        /// <param name="receive"></param>
        public void ReceiveAskMcuBaseInfo(string receive)
        {
            // Unlike the other handlers here, this one splits the frame with
            // SplitHelper.DataFrameSplit.
            var dataFrame = SplitHelper.DataFrameSplit(receive);
            foreach (var item in dataFrame)
            {
                if (item.Contains("ver"))
                {
                    var parameterArr = item.Split('=');
                    if (parameterArr[0] == "ver")
                    {
                        // Dots are removed before parsing, so "1.2.3" becomes 123 and "1.20"
                        // becomes 120; a value that is still not an integer makes int.Parse throw.
                        GlobalDataModel.Version = int.Parse(parameterArr[1].Replace(".", ""));
                    }
                }
            }
        }
    }
}
