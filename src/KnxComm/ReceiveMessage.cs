/*
 * Runs one background loop that drains GlobalDataModel.RecQueue and routes each received message
 * to a business handler. Each message's bytes are read as ASCII text of semicolon-separated
 * key=value fields. The cmd value picks one of six receive handlers, and the fun value plus the
 * full text are passed on. StartReceive just builds an instance; the static taskInfo lets only the
 * first instance start the loop, and that loop keeps using the first instance's handlers.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Business.UpgradationManage;
using DaliGatewayConfiguration.Business.VerifyManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DaliGatewayConfiguration.KnxComm
{
    public class ReceiveMessage
    {
        private readonly IReceiveSendVerifyManage receiveSendVerifyManage;
        private readonly IReceiveDeviceManage receiveDeviceManage;
        private readonly IReceiveSystemManage receiveSystemManage;
        private readonly IReceiveGroupManage receiveGroupManage;
        private readonly IReceiveSceneManage receiveSceneManage;
        private readonly IReceiveUpgradeManage receiveUpgradationManage;

        public static void StartReceive()
        {
            new ReceiveMessage();
        }

        /// <summary>
        /// Shared by all instances and assigned only when the loop starts, so the loop runs for the
        /// life of the process.
        /// </summary>
        static Task taskInfo;

        public ReceiveMessage()
        {
            try
            {
                receiveSendVerifyManage = new ReceiveSendVerifyManage();
                receiveDeviceManage = new ReceiveDeviceManage();
                receiveSystemManage = new ReceiveSystemManage();
                receiveGroupManage = new ReceiveGroupManage();
                receiveSceneManage = new ReceiveSceneManage();
                receiveUpgradationManage = new ReceiveUpgradeManage();
                // When a loop already exists, the constructor returns here and no second loop
                // starts.
                if(taskInfo != null)
                {
                    LogUtil.Info($"【接收线程已存在-TaskID】{taskInfo?.Id}");
                    return;
                }

                LogUtil.Info($"【接收线程启动】{taskInfo?.Id}");
            }
            catch(Exception e)
            {
                LogUtil.Error($"【错误】{e}");
            }

            // The lambda captures this instance, so its six handlers serve every later message.
            taskInfo = Task.Run(async () =>
            {
                while(true)
                {
                    KnxMessageModel<byte[]> msg = new KnxMessageModel<byte[]>();
                    try
                    {
                        // When the queue is empty the loop waits 500 ms before checking again, so
                        // a new message can sit for up to about half a second.
                        if(GlobalDataModel.RecQueue.Count > 0)
                        {
                            GlobalDataModel.RecQueue.TryDequeue(out msg);
                            ReceiveMessageHandle(msg);
                        }
                        else
                        {
                            await Task.Delay(500);
                        }
                    }
                    catch(Exception e)
                    {
                        try
                        {
                            // A handler exception is logged with the message bytes as ASCII and
                            // the loop goes on with the next message; the inner try keeps a
                            // failure while logging from ending the loop.
                            string data = "";
                            if(msg?.Data != null)
                            {
                                data = System.Text.Encoding.ASCII.GetString(msg.Data.ToArray());
                            }
                            LogUtil.Error($"【接收数据处理异常】{e}\r\n【异常数据】{data}");
                        }
                        catch(Exception exception)
                        {
                            LogUtil.Error($"【接收数据处理异常】{exception}");
                        }
                    }
                    finally
                    {
                        // Dropped here so the handled message is not held until the next pass.
                        msg = null;
                    }
                }
            });
            LogUtil.Info($"【接收线程启动ID】{taskInfo?.Id}");
        }

        private void ReceiveMessageHandle(KnxMessageModel<byte[]> msg)
        {
            // Zero bytes are removed so padding does not end up in field values; text that is
            // empty afterwards is ignored.
            string resultString = System.Text.Encoding.ASCII.GetString(msg.Data.ToArray());
            resultString = resultString.Replace("\0", "");

            if(string.IsNullOrEmpty(resultString))
            {
                return;
            }

            string[] splitRxData = resultString.Split(';');
            string cmd = "";
            string fun = "";

            // Any field that contains cmd or fun as a substring sets that value to the text after
            // its first '=', and a later match overwrites an earlier one; for example
            // cmd=3;fun=7;x=1 gives cmd 3 and fun 7 and goes to the system handler.
            foreach(string field in splitRxData)
            {
                if(field.Contains("cmd"))
                {
                    cmd = field.Split('=')[1];
                }
                if(field.Contains("fun"))
                {
                    fun = field.Split('=')[1];
                }
            }

            switch(cmd)
            {
                case "1":
                    receiveSendVerifyManage.ReceiveSendVerifyManageMessage(fun, resultString);
                    break;
                case "2":
                    receiveDeviceManage.ReceiveDeviceManageMessage(fun, resultString);
                    break;
                case "3":
                    receiveSystemManage.ReceiveSystemManageMessage(fun, resultString);
                    break;
                case "4":
                    receiveGroupManage.ReceiveGroupManageMessage(fun, resultString);
                    break;
                case "5":
                    receiveSceneManage.ReceiveSceneManageMessage(fun, resultString);
                    break;
                case "6":
                    receiveUpgradationManage.ReceiveUpgradeManageMessage(fun, resultString);
                    break;
                // Any other cmd, including none found, drops the message.
                default:
                    break;
            }

        }
    }

}
