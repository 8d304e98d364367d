/*
 * Sends text commands to a device over a KNX connection and collects the replies, using one
 * background loop that StartSend starts. Callers queue commands with EnqueueSendQueue or send one
 * at once with CommKnxReadFunction. Each command goes through KnxCmdFunc to the locked
 * KnxReadFunction, which sends it as frames of a session byte, a flag byte and data, then polls
 * until a matching reply arrives, and puts each reply segment on GlobalDataModel.RecQueue. When
 * both queues are empty, the loop reports the finished batch and sends a periodic voltage query as
 * a heartbeat, and it disconnects after too many failures or too long a silence. Firmware upgrade
 * runs separately through KnxUpgrade, which sends 512-byte blocks as hex frames and shares a
 * repeat counter on upgradeModel.
 */
using Knx.Ets.Common.Types;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using static DaliGatewayConfiguration.Views.Upgrade;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


namespace DaliGatewayConfiguration.KnxComm
{
    /// <summary>
    /// All state lives in static fields, so every instance shares the same loop, connection and
    /// counters. Only the private send methods need the single instance that StartSend creates.
    /// </summary>
    public class SendMessage
    {
        /// <summary>
        /// Each construction replaces the static sendSystemManage, which the idle loop uses to
        /// build voltage queries.
        /// </summary>
        public SendMessage()
        {
            sendSystemManage = new Business.SystemManage.SendSystemManage();
        }
        /// <summary>
        /// Default number of payload bytes per KNX frame. KnxReadFunction lowers it per message
        /// when the device's APDU length is smaller; upgrade frames always use this value.
        /// </summary>
        private static int knxConnectLen = 30;
        /// <summary>
        /// Retry limit shared by KnxCmdFunc and the firmware upgrade path.
        /// </summary>
        readonly static int sendRepeat = 3;
        /// <summary>
        /// 单次消息任务
        /// </summary>
        static Task taskInfo;
        /// <summary>
        /// Single instance created by StartSend. The loop and CommKnxReadFunction call the private
        /// send methods through it.
        /// </summary>
        static SendMessage sendMessage;
        static ConnectionManagement connectionManagement;
        /// <summary>
        /// Time of the last voltage query. It starts at DateTime.MinValue, so the first idle pass
        /// sends a query at once.
        /// </summary>
        static DateTime SendVoltageTime;
        static Business.SystemManage.ISendSystemManage sendSystemManage;
        /// <summary>
        /// LockKnxReadFunction holds this lock, so exchanges from the loop, the heartbeat and
        /// CommKnxReadFunction run one after another.
        /// </summary>
        private static object lockObject = new object(); // 静态锁对象
        private static int voltageSpanTime = 2;
        /// <summary>
        /// False while a user batch is pending. The idle loop shows the batch summary once when it
        /// finds false, then sets it back to true.
        /// </summary>
        private static bool isKnxHeartbeat = true;
        /// <summary>
        /// While true, the idle loop holds back the batch summary and leaves isKnxHeartbeat false
        /// until this flag is cleared.
        /// </summary>
        public static bool IsFlashing = false;
        /// <summary>
        /// Sets connectionManagement and clears the failure count on every call, even when the loop
        /// is already running.
        /// </summary>
        public static void StartSend()
        {

            connectionManagement = ConnectionManagement.Instance;
            GlobalDataModel.HeartbeatFailNumber = 0;
            LogUtil.Info("【DCA版本】2.1.3.6");
            // 检查是否已启动
            if (taskInfo != null)
            {
                // A repeated call does not start a second loop. If the link is up, it throws away
                // any pending commands and sets the status text; otherwise it changes nothing
                // else.
                LogUtil.Info($"【发送线程已存在TaskID】{taskInfo?.Id}");
                if (connectionManagement?.IsConnected ?? false)
                {
                    LogUtil.Info($"【连接已存在修改连接状态】");
                    GlobalDataModel.SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();
                    GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071502");
                }


                return;
            }
            // 创建线程任务实例

            sendMessage ??= new SendMessage();
            // 开启任务
            taskInfo = Task.Run(async () =>
            {
                // The loop never ends, and it catches each pass's exception, so one failing
                // command does not stop later sends. Only the idle branch waits 100 ms; the other
                // two branches go straight to the next pass.
                while (true)
                {
                    try
                    {
                        // 循环获取并移除队列中的元素
                        if (GlobalDataModel.SendQueue.Count > 0)
                        {
                            MessageBoxHelper.Info("");
                            KnxMessageModel<string> msg = new KnxMessageModel<string>();
                            // Commands run one at a time in queue order. Each one blocks this loop
                            // until KnxReadFunction returns, including its whole polling wait.
                            GlobalDataModel.SendQueue.TryDequeue(out msg);
                            var b = sendMessage?.KnxCmdFunc(msg);
                            // A failed command counts toward the heartbeat failure total only
                            // while connected, and is kept for the failure summary. That total
                            // decides which summary box is shown when the queue empties.
                            if (b == false && connectionManagement.IsConnected)
                            {
                                GlobalDataModel.HeartbeatFailNumber= GlobalDataModel.HeartbeatFailNumber+1;
                                ErrorMessage.Add(msg);
                            }
                            // The count is read after the dequeue, so the last command shows 0.
                            GlobalDataViewModel.Instance.SendQueueCount = GlobalDataModel.SendQueue.Count;
                        }
                        // 接收消息则更新最新时间
                        else if (GlobalDataModel.RecQueue.Count > 0)
                        {
                            // While the receive queue holds items, no command or voltage query is
                            // sent. Refreshing the heartbeat time here keeps the 20-second silence
                            // check from firing.
                            GlobalDataModel.KnxHeartbeatTime =DateTime.Now;
                        }
                        // 发送和接收队列数为0时
                        else if (GlobalDataModel.RecQueue.Count == 0)
                        {
                            // Runs once after a user batch drains: EnqueueSendQueue clears
                            // isKnxHeartbeat and this sets it again. It shows failures if any, or
                            // a success message, and then resets the counters.
                            if (!isKnxHeartbeat && !IsFlashing)
                            {
                                isKnxHeartbeat = true;
                           
                                // A non-zero count means failures were counted since the last
                                // reset. ErrorMessage holds the queued commands among them.
                                if (GlobalDataModel.HeartbeatFailNumber != 0)
                                {
                                
                                    MessageBoxHelper.DetailErrorInfo(ErrorMessage);
                                }
                                else
                                   if (!GlobalDataModel.IsUpgrade && connectionManagement != null && connectionManagement.IsConnected)
                                {
                                   
                                        MessageBoxHelper.Info(LangHelper.Lang("lang2024011903"));
                                }
                                ErrorMessage = new List<KnxMessageModel<string>>();
                                GlobalDataModel.HeartbeatFailNumber = 0;
                                GlobalDataModel.KnxHeartbeatTime = DateTime.Now;
                            }

                            // 断开连接或者初始化
                            if (GlobalDataViewModel.Instance.LoadingText != "Connect..." && GlobalDataViewModel.Instance.LoadingView == Visibility.Visible && GlobalDataViewModel.Instance.SynLoadingView == false)
                            {
                                // The loading view is hidden once the loop is idle, except while
                                // connecting or while CommKnxReadFunction holds SynLoadingView
                                // true for its own send.
                                GlobalDataViewModel.Instance.LoadingView = Visibility.Collapsed;
                            }
                            GlobalDataViewModel.Instance.SendQueueCount = 0;
                            // 停止发送条码查询
                            if (GlobalDataModel.StopCode)
                            {
                                // StopCode ends a pending poll in KnxReadFunction and makes
                                // EnqueueSendQueue drop new commands. It is cleared here, once the
                                // queue is empty.
                                GlobalDataModel.StopCode = false;
                            }
                            // 主界面时开启查询数据，升级界面除外
                            if (!GlobalDataModel.IsUpgrade && connectionManagement != null && connectionManagement.IsConnected)
                            {
                                DateTime now = DateTime.Now;
                                // While idle and connected, the voltage query is sent at most
                                // every voltageSpanTime (2) seconds. It acts as the keep-alive.
                                if (SendVoltageTime.AddSeconds(voltageSpanTime) < now)
                                {
                                    // The time is set before sending, so a slow or failing query
                                    // still waits the full interval before the next one.
                                    SendVoltageTime = now;
                                    // The channel value is passed to CurrentVoltage; a null value
                                    // is passed as "0".
                                    string spanText = GlobalDataViewModel.Instance.ChannelValue?.ToString() ?? "0";
                                    var message = sendSystemManage?.CurrentVoltage(spanText);
                                    sendMessage?.KnxHeartbeat(message);

                                }
                            }
                            await Task.Delay(100);
                        }
                    }
                    catch (Exception e)
                    {
                        LogUtil.Error($"【指令发送错误】{e}");
                    }
                }
            });
            LogUtil.Info($"【发送线程启动-TaskID】{taskInfo?.Id}");
        }
        /// <summary>
        /// Seconds of silence, measured from GlobalDataModel.KnxHeartbeatTime, after which
        /// KnxHeartbeat disconnects.
        /// </summary>
        readonly static int knxHeartbeatTimeSpace = 20;
        /// <summary>
        /// 发送线程
        /// </summary>
        /// <param name="msg"></param>
        bool KnxCmdFunc(KnxMessageModel<string> msg)
        {
            // Returns true only when KnxReadFunction found a matching reply with no ack=0 segment.
            // Both early exits below also drop every pending command, so a batch stops at its
            // first empty or disconnected entry.
            try
            {
                LogUtil.Info($"【指令>>>发送】{msg.Data}");

                // Empty data clears the queue, shows an error and is not sent.
                if (string.IsNullOrEmpty(msg.Data))
                {
                    MessageBoxHelper.Error(LangHelper.Lang("lang2024042002"));
                    GlobalDataModel.SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();
                    return false;
                }
                // Comparing with false skips this branch when connectionManagement is null, so the
                // send is still attempted.
                if (connectionManagement?.IsConnected == false)
                {
                    LogUtil.Info($"【连接状态】connect={connectionManagement?.IsConnected}");
                    MessageBoxHelper.Error(LangHelper.Lang("lang2024042003"));
                    GlobalDataModel.SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();
                    // With the count at zero and the link down, the idle loop shows neither
                    // summary box for this batch.
                    GlobalDataModel.HeartbeatFailNumber = 0;
                    return false;
                }

                return LockKnxReadFunction(msg);
            }
            catch (Exception e)
            {
                // Up to sendRepeat retries, waiting 1, 2 and then 3 seconds; the caller gets the
                // result of the retry.
                LogUtil.Error($"【协议发送错误】{e}");
                if (msg.RepeatCount < sendRepeat)
                {
                    msg.RepeatCount++;
                    Thread.Sleep(1000 * msg.RepeatCount);// 按顺序暂停发送
                    LogUtil.Error($"【第{msg.RepeatCount}重发送数据】{msg.Data}");
                    return KnxCmdFunc(msg);// 重发送
                }
                return false;
            }
            finally
            {
                // Each retry runs its own finally, so a retried command logs this end line once
                // per attempt.
                LogUtil.Info($"---------------------业务{msg.SessionId}结束---------------------");
            }

        }
        /// <summary>
        /// Sends the idle voltage query and keeps the failure count: a success resets it to 0, and
        /// a failure or exception adds one. Silence is measured before sending, from the last frame
        /// or reply that updated KnxHeartbeatTime.
        /// </summary>
        bool KnxHeartbeat(KnxMessageModel<string> msg)
        {
            // For example, if the last exchange was 25 s ago, total0 is 25, and the finally block
            // disconnects even if this send succeeds.
            var tsHeartbeat = DateTime.Now - GlobalDataModel.KnxHeartbeatTime;
            var total0 = tsHeartbeat.TotalSeconds;
            try
            {
                // An empty query returns without counting a failure, but the finally check below
                // still runs.
                if (string.IsNullOrEmpty(msg.Data))
                {
                    return false;
                }
                if (connectionManagement?.IsConnected == false)
                {
                    GlobalDataModel.SendQueue = new ConcurrentQueue<KnxMessageModel<string>>();
                    return false;
                }
                isKnxHeartbeat = true;
                // This takes the same lock as queued commands, so a heartbeat waits for any
                // CommKnxReadFunction call in progress.
                var b = LockKnxReadFunction(msg);
                if (b == false)
                {
                    LogUtil.Error($"【心跳调用发送返回异常】{b}");
                    GlobalDataModel.HeartbeatFailNumber = GlobalDataModel.HeartbeatFailNumber + 1;
                    return b;
                }
                // A successful heartbeat also clears failures counted from queued commands,
                // because both use the same counter.
                GlobalDataModel.HeartbeatFailNumber = 0;
                return b;
            }
            catch (Exception e)
            {
                GlobalDataModel.HeartbeatFailNumber = GlobalDataModel.HeartbeatFailNumber + 1;
                LogUtil.Error($"【心跳发送错误】{e}");
                LogUtil.Error($"【心跳发送错误次数和超时时间】：{GlobalDataModel.HeartbeatFailNumber}-{total0}");
                return false;
            }
            finally
            {
                // 失败超过10次或者超过20秒未通讯则断开连接
                if (GlobalDataModel.HeartbeatFailNumber > 10 || total0 > knxHeartbeatTimeSpace)
                {
                    // The disconnect happens at the 11th failure with no success in between, or on
                    // silence, whichever comes first.
                    connectionManagement?.Disconnect();
                    LogUtil.Error($"【心跳断开连接】：{GlobalDataModel.HeartbeatFailNumber}-{total0}-{GlobalDataModel.KnxHeartbeatTime}");
                }
            }

        }
        /// <summary>
        /// 加锁通讯发送（卡顿问题）
        /// </summary>
        /// <returns></returns>
        bool LockKnxReadFunction(KnxMessageModel<string> msg)
        {
            // A caller blocks here while another exchange is in progress, including that
            // exchange's full polling wait.
            lock (lockObject)
            {
                return KnxReadFunction(msg);
            }
        }
        /// <summary>
        /// 公共指令发送
        /// </summary>
        /// <param name="msg"></param>
        public static bool CommKnxReadFunction(KnxMessageModel<string> msg, bool isMsgBox = true)
        {
            // Sends one command at once on the caller's thread. It bypasses the queue but shares
            // its lock, and it shows a result box unless isMsgBox is false. It relies on the
            // instance that StartSend creates; before that, the call throws inside the try and
            // returns false.
            var isSuccess = false;
            // Set before sending so the idle loop does not hide the loading view during the call.
            // The finally block clears it on every path.
            GlobalDataViewModel.Instance.SynLoadingView = true;
            try
            {
                GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                MessageBoxHelper.Info("");
                isSuccess = sendMessage.KnxCmdFunc(msg);
                if (isMsgBox)
                {
                    // A null connectionManagement counts as connected here, so the error box still
                    // shows. Empty data shows neither box, because KnxCmdFunc has already shown
                    // its own error.
                    if ((isSuccess == false && (connectionManagement?.IsConnected ?? true)) && !string.IsNullOrEmpty(msg.Data))
                    {
                        MessageBoxHelper.Error(LangHelper.Lang("lang2024011902"));
                    }
                    else
                      if (isSuccess && (connectionManagement?.IsConnected ?? true) && !string.IsNullOrEmpty(msg.Data))
                    {
                        MessageBoxHelper.Info(LangHelper.Lang("lang2024011903"));
                    }
                }
                return isSuccess;
            }
            catch (Exception e)
            {

                LogUtil.Error($"【公共指令发送错误】：{e}{msg.Data}");
                return isSuccess;
            }
            finally
            {
                GlobalDataViewModel.Instance.LoadingView = Visibility.Collapsed;
                GlobalDataViewModel.Instance.SynLoadingView = false;
            }
        }
        /// <summary>
        /// Failed queued commands of the current batch. They are shown, and the list is replaced
        /// with a new one, when the queue empties.
        /// </summary>
        static List<KnxMessageModel<string>> ErrorMessage = new List<KnxMessageModel<string>>();
        /// <summary>
        /// KNX读取方法
        /// </summary>
        /// <param name="msg"></param>
        bool KnxReadFunction(KnxMessageModel<string> msg)
        {
            // Runs one request and response exchange. It sends the ASCII text in frames and keeps
            // each reply without its first byte. It then polls with two-byte frames until the
            // collected text holds a segment with this command's cmd, fun and pst=2, or until the
            // timeout passes. Every non-empty segment goes to RecQueue. The result is false on
            // timeout, on an exception, or when any segment has ack=0.
            try
            {
                // Encoding.ASCII sends any non-ASCII character in msg.Data as '?'.
                var dataBytes = Encoding.ASCII.GetBytes(msg.Data);


                // Chunk size is 30 bytes, lowered to the APDU length that Connect set from the
                // device (MaxUsedApduLength) less the 2 header bytes when that is smaller and the
                // length is not zero.
                int knxDataLen = knxConnectLen;
                if (connectionManagement.DeviceManagement.MaxUsedApduLength - 2 < knxConnectLen && connectionManagement.DeviceManagement.MaxUsedApduLength != 0)
                {
                    knxDataLen = connectionManagement.DeviceManagement.MaxUsedApduLength - 2;
                }

                var loopbyte = new byte[knxDataLen];

                // Blocks round up. With MaxUsedApduLength 15, knxDataLen is 13, and 40 data bytes
                // give 40 / 13 = 3 remainder 1, so there are 4 blocks of 13, 13, 13 and 1 bytes.
                int blockCount = 0;
                if (dataBytes.Length % knxDataLen == 0)
                {
                    blockCount = dataBytes.Length / knxDataLen;
                }
                else
                {
                    blockCount = dataBytes.Length / knxDataLen + 1;
                }
                msg.SendCount = blockCount;
                bool hasFlag = false;
                bool isFlag = false;
                List<byte> ress = new List<byte>();
                for (int i = 0; i < blockCount; i++)
                {
                    msg.SendTimeStamp = DateTime.Now.Ticks;
                    msg.Schedule += 1;
                    int num = i * knxDataLen;
                    // Each frame is 2 header bytes plus this block's data. For the last block
                    // above, num is 39 and the length is min(52, 40) - 39 + 2 = 3.
                    var copybyte = new byte[Math.Min(num + knxDataLen, dataBytes.Length) - num + 2];
                    Array.Copy(dataBytes, num, copybyte, 2, copybyte.Length - 2);
                    loopbyte = new byte[knxDataLen];
                    copybyte[0] = (byte)msg.SessionId;
                    byte by = 0;
                    // In the flag byte, Current marks the first block and Tail the last;
                    // Subcontract and Query are set on every data block. A single-block message
                    // has both Current and Tail.
                    bool isCur = i == 0;
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Current, isCur);
                    bool isTail = i + 1 == blockCount;
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Tail, isTail);
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Subcontract, true);
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Query, true);
                    copybyte[1] = by;
                    // The buffer is knxDataLen long and is replaced before each call. Its first
                    // byte is the reply's flag byte, and the rest is reply text.
                    var res = connectionManagement.DeviceManagement.ReadFunctionProperty(
          ObjectType.None, 208, copybyte, ref loopbyte);
                    // Each reply refreshes the heartbeat time, so a long exchange does not trigger
                    // the 20-second disconnect.
                    GlobalDataModel.KnxHeartbeatTime = DateTime.Now;
                    var sRes = loopbyte[0];// 帧头标识
                    isFlag = ByteHelper.GetBitValue(sRes, (int)CmdSendResultStateBitEnum.Current);
                    var resBytes = new byte[loopbyte.Length - 1];
                    Array.Copy(loopbyte, 1, resBytes, 0, resBytes.Length);
                    ress.AddRange(resBytes);
                    // The text is checked only when the returned value equals this frame's session
                    // byte and the reply's Current bit is set. A match found while sending skips
                    // the poll phase.
                    if ((res == copybyte[0] && isFlag))
                    {
                        // NUL padding is removed, then the text is split on '*'. For example, a
                        // segment "1;cmd=2;fun=5;pst=2;" matches Cmd "2" and Fun "5".
                        var resArrs = Encoding.ASCII.GetString(ress.ToArray()).Replace("\0", "").Split('*');
                        foreach (var resItem in resArrs)
                        {
                            var cmdCondition = resItem.Contains("cmd=" + msg.Cmd + ";fun=" + msg.Fun);
                            var pstCondition = resItem.Contains("pst=2");
                            if (cmdCondition && pstCondition)
                            {
                                hasFlag = true;
                            }
                        }
                    }
                    Thread.Sleep(50);
                }
                // Each pass sends a two-byte frame with only the Tail bit set and adds the reply
                // to the collected text. After a StopCode break, the text is still parsed, and the
                // result then depends only on ack=0.
                while (!hasFlag)
                {
                    if (GlobalDataModel.StopCode)
                    {
                        LogUtil.Info($"【中途终止】{msg.Cmd}-{msg.Fun}");
                        break;                      
                    }
                    var copybyte = new byte[2];
                    copybyte[0] = (byte)msg.SessionId;
                    byte by = 0;
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Current, false);
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Tail, true);
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Subcontract, false);
                    by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Query, false);
                    copybyte[1] = by;
                    loopbyte = new byte[knxDataLen];
                    var res = connectionManagement.DeviceManagement.ReadFunctionProperty(
         ObjectType.None, 208, copybyte, ref loopbyte);
                    GlobalDataModel.KnxHeartbeatTime = DateTime.Now;
                    var sRes = loopbyte[0];// 帧头标识

                    // Only a reply with its Tail bit set restarts the timeout clock and updates
                    // isFlag; other replies keep the previous isFlag.
                    if (ByteHelper.GetBitValue(sRes, (int)CmdSendResultStateBitEnum.Tail))
                    {
                        msg.SendTimeStamp = DateTime.Now.Ticks;
                        isFlag = ByteHelper.GetBitValue(sRes, (int)CmdSendResultStateBitEnum.Current);
                    }
                    var resBytes = new byte[loopbyte.Length - 1];
                    Array.Copy(loopbyte, 1, resBytes, 0, resBytes.Length);
                    ress.AddRange(resBytes);
                    if ((res == copybyte[0] && isFlag))
                    {
                        var resArrs = Encoding.ASCII.GetString(ress.ToArray()).Replace("\0", "").Split('*');
                        foreach (var resItem in resArrs)
                        {
                            var cmdCondition = resItem.Contains("cmd=" + msg.Cmd + ";fun=" + msg.Fun);
                            var pstCondition = resItem.Contains("pst=2");
                            if (cmdCondition && pstCondition)
                            {
                                hasFlag = true;
                            }
                        }
                    }
                    // SendTimeStamp was last set by a frame send or a Tail reply, so the timeout
                    // counts from the last sign of progress. For example, with TimeOut 5, the call
                    // fails after more than 5 s without either.
                    var span = DateTime.Now.Ticks - msg.SendTimeStamp;
                    // 是否超时
                    if (TimeSpan.FromTicks(span).TotalSeconds > msg.TimeOut)
                    {
                        LogUtil.Info($"【接收<=>超时】{msg.SessionId}超时时间: {msg.TimeOut}秒");
                        // 特殊逻辑
                        if (msg.Data.Contains("cmd=3;fun=1"))
                        {
                            GlobalDataModel.StopCode = false;
                        }
                        return false;
                    }
                    Thread.Sleep(50);

                }
                // All collected text is parsed, including replies from before the match, so
                // earlier segments also reach RecQueue.
                var rss = Encoding.ASCII.GetString(ress.ToArray()).Replace("\0", "").Split('*');
                bool b = true;
                foreach (var rsitem in rss)
                {
                    if (!string.IsNullOrEmpty(rsitem))
                    {

                        // The '*' removed by Split is added back, so each queued segment keeps its
                        // end marker.
                        var rsitemStr = rsitem + "*";
                        // Heartbeat voltage replies are still queued but are not logged.
                        if (!rsitemStr.Contains("cmd=" + CmdEnum.System.IntToString() + ";fun=" + SystemManageFunEnum.CurrentVoltage.IntToString()))
                        {
                            LogUtil.Info($"【数据<<<接收】{msg.SessionId}{rsitemStr}");
                        }
                        // Any segment with ack=0 makes the whole call return false, though every
                        // segment is still queued.
                        if (rsitem.Contains("ack=0"))
                        {
                            b=false;
                        }
                        KnxMessageModel<byte[]> knxModel = new KnxMessageModel<byte[]>()
                        {
                            SessionId = msg.SessionId,
                            Cmd = msg.Cmd,
                            Fun = msg.Fun,
                            UniqueId = msg.UniqueId,
                            Status = KnxSendStatusEnum.Complete,
                            Data = Encoding.ASCII.GetBytes(rsitemStr),
                            Type = KnxCommTypeEnum.Receive
                        };
                        GlobalDataModel.RecQueue.Enqueue(knxModel);// 加入接收队列
                    }
                }
                return b;
            }
            catch (Exception e)
            {
                LogUtil.Error($"【ReadFunction错误】{e}");
                return false;
            }
        }


        /// <summary>
        /// Numbers upgrade frames in the log. KnxUpgrade resets it to 0 at the start of each
        /// upgrade.
        /// </summary>
        static int upgradeCount = 0;
        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="firBytes"></param>
        /// <param name="totalLen"></param>
        public static void KnxUpgrade(
            string deviceId, byte[] firBytes, long totalLen)
        {
            // Sends firmware in 512-byte blocks, each as hex text frames through
            // SendUpgradeSegmentKnx, and moves to the next block only after a SUCCESS slaveack. It
            // stops early on StopUpgrade, a missing or failed ack, the shared repeat limit, or an
            // exception, which is only logged.
            try
            {
                upgradeCount = 0;
                // A null connectionManagement passes this check; the null-conditional send calls
                // later do nothing.
                if (connectionManagement?.IsConnected == false)
                {
                    LogUtil.Info($"【连接状态】connect={connectionManagement?.IsConnected}");
                    return;
                }

                int knxBlockLen = 512;// 升级数据块固定512长
                // For example, totalLen 1300 gives 1300 % 512 = 276, so there are 3 blocks, and
                // the last holds 1300 - 2 * 512 = 276 bytes.
                long blockNum = totalLen % knxBlockLen == 0 ? totalLen / knxBlockLen : totalLen / knxBlockLen + 1;
                LogUtil.Info($"【升级分包】totalLen={totalLen}  blockNum={blockNum} ");
                for (int i = 0; i < blockNum; i++)
                {
                    long copyLen = knxBlockLen;
                    byte[] chunkBytes;
                    if (i == blockNum - 1)
                    {
                        copyLen = totalLen - (blockNum - 1) * knxBlockLen;
                        chunkBytes = new byte[copyLen];
                        Array.Copy(firBytes, i * knxBlockLen, chunkBytes, 0, copyLen);
                    }
                    else
                    {
                        chunkBytes = new byte[copyLen];
                        Array.Copy(firBytes, i * knxBlockLen, chunkBytes, 0, copyLen);
                    }

                    // 组包拼接
                    // 组装帧
                    int dataLen = 250;
                    int sid = GlobalDataModel.GetSessionId;
                    // Header text with empty fl and fd, used only to measure the overhead per
                    // frame. The frames actually sent are built in SendUpgradeSegmentKnx.
                    var cd = $"{sid};cmd={(int)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareData};pst=0;deviceid={deviceId},fn={blockNum},fg=0,fl=,fd=;"; // 分包指令的数据段长度
                    var cdBytes = Encoding.ASCII.GetBytes(cd);
                    // Hex characters per frame are 250 minus the header minus 3. For example, an
                    // 80-byte header gives 167, which the check below lowers to 166. An even count
                    // keeps each slice on whole hex byte pairs.
                    var len = dataLen - cdBytes.Length - 2 - 1;
                    if (len % 2 != 0)// 0x0A为奇数则EDCD结果错误
                    {
                        len--;
                    }
                    // Checked before each block, so a stop request takes effect only between
                    // blocks.
                    if (GlobalDataModel.StopUpgrade)
                    {
                        break;
                    }
                    var ress = SendUpgradeSegmentKnx(len, sid, i, deviceId, chunkBytes);
                    bool hasFlag = false;
                    // Replies are joined and then split on '*', because one segment can arrive
                    // spread over several polled replies.
                    var replies = "";
                    foreach (var resItem in ress)
                    {
                        replies += resItem;
                    }
                    var resArr = replies.Split('*');
                    foreach (var resItem in resArr)
                    {
                        LogUtil.Info($"【升级<<<接收】{resItem}");
                        // A block counts as delivered only if some reply segment contains
                        // "slaveack" with SUCCESS. A non-SUCCESS ack ends the upgrade below.
                        if (resItem.Contains("slaveack"))
                        {
                            hasFlag = true;
                            var res = Business.UpgradationManage.ReceiveUpgradeManage.ReceiveUpdateFirmwareAck(
                                resItem);
                            // 固件传输结束
                            if (res != UpgradeAckEnum.SUCCESS)
                            {
                                hasFlag = false;
                                break;
                            }
                            LogUtil.Info($"【升级<<<接收】{resItem}");
                        }
                    }
                    if (!hasFlag)
                    {
                        LogUtil.Error($"【升级异常】没有接收到成功的slaveack应答，跳出传输固件循环");
                        break;
                    }
                    // The repeat counter is shared with SendUpgradeKnx. Once it reaches
                    // sendRepeat, no more blocks are sent.
                    if (upgradeModel.UpgradeRepeatCount >= sendRepeat)
                    {
                        LogUtil.Error($"【升级异常】跳出传输固件循环");
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error($"【升级异常】{e}");
            }
        }
        /// <summary>
        /// 字节数组转换为16进制表示的字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteArrayToHex(byte[] bytes)
        {
            // Two uppercase hex digits per byte: for example, {0x0A, 0xFF} gives "0AFF". An empty
            // array gives an empty string.
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 升级分片发送，先发送16进制，再转换成10进制发送
        /// </summary>
        /// <param name="dataLen">帧结构长度</param>
        /// <param name="sid"></param>
        /// <param name="blockIndex"></param>
        /// <param name="deviceId"></param>
        /// <param name="chunkBytes">待分配的数据</param>
        static List<string> SendUpgradeSegmentKnx(int dataLen, int sid, int blockIndex, string deviceId, byte[] chunkBytes)
        {
            // Cuts one block's hex text into slices of dataLen characters and sends each as a
            // '#'-started, '*'-ended frame through SendUpgradeSegmentKnx's helper SendUpgradeKnx.
            // It then polls with two-byte frames to collect the device's reply text. It returns
            // every reply, including empty poll results, and KnxUpgrade searches them for
            // slaveack.
            string chunk = ByteArrayToHex(chunkBytes);// 待分配数据
            int chunkLen = chunk.Length;
            List<string> resList = new List<string>();
            if (chunkLen == 0)
            {
                return resList;
            }

            // A 512-byte block is 1024 hex characters. With dataLen 166 that is 1024 / 166 = 6
            // remainder 28, so there are 7 slices, and the last holds 28 characters.
            int gid = chunkLen % dataLen == 0 ? chunkLen / dataLen : chunkLen / dataLen + 1;// 分片数
            for (int i = 0; i < gid; i++)
            {

                var flag = DataBlockFlag.Send;
                if (i == 0)
                {
                    flag = DataBlockFlag.Start;
                }

                // The first slice gets Start, the last End, and the others Send. A single slice
                // gets End, because this check runs after the Start check.
                if (i == gid - 1 || gid == 1)
                {
                    flag = DataBlockFlag.End;
                }

                string dc;
                var cLen = dataLen;
                if (i == gid - 1)
                {
                    cLen = chunkLen - (gid - 1) * dataLen;
                    dc = chunk.Substring(i * dataLen, cLen);
                }
                else
                {
                    dc = chunk.Substring(i * dataLen, cLen);
                }

                var content =
                      $"{sid};cmd={(int)CmdEnum.Update};fun={(int)UpgradationManageFunEnum.FirmwareData};pst=0;deviceid={deviceId},fn={blockIndex},fg={(int)flag},fl={cLen},fd={dc};";
                // The checksum covers only content, without the '#' start and '*' end characters.
                var frame = "#" + content + Crc8Helper.ComputeChecksum(Encoding.ASCII.GetBytes(content)) + "*"; //开始符+EDC+结束符
                var res = SendUpgradeKnx(Encoding.ASCII.GetBytes(frame), sid);// 发送类型转换
                // Once the shared repeat limit is reached, the remaining slices are skipped; the
                // polling below still runs.
                if (upgradeModel.UpgradeRepeatCount >= sendRepeat)
                {
                    LogUtil.Error($"【升级异常】跳出数据块循环");
                    break;
                }
                resList.Add(res);
                // Progress counts hex characters sent, and half of that is firmware bytes: for
                // example, 166 characters are 83 bytes.
                upgradeModel.SendCurrentDataLen += cLen;
                upgradeModel.SendCurrentFirmwareDataLen = upgradeModel.SendCurrentDataLen / 2;
            }

            var resString = "data";
            int queryCount = 0;

            // The loop runs while the latest reply is non-empty or fewer than 60 empty replies
            // have been counted. Setting queryCount to 100 after a slaveack ends it at the next
            // empty reply.
            while (!string.IsNullOrEmpty(resString) || queryCount < 60) // 轮询接受转格式,升级固件5分钟
            {

                var queryFrame = new byte[2];
                queryFrame[0] = (byte)sid;
                byte by = 0;
                by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Current, false);
                by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Tail, true);
                by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Subcontract, false);
                by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Query, false);
                queryFrame[1] = by;
                LogUtil.Info("【升级>>>询问】" + Encoding.ASCII.GetString(queryFrame));
                // Poll replies use a fixed 30-byte buffer, whatever the device's APDU length.
                var loopbyte = new byte[knxConnectLen];// 缓存读取
                connectionManagement?.DeviceManagement?.
                    ReadFunctionProperty(ObjectType.None, 208, queryFrame, ref loopbyte);
                Thread.Sleep(50);
                // Reply byte 0 is the flag byte and is dropped. The rest, without NUL padding, is
                // the reply text.
                var resBytes = new byte[loopbyte.Length - 1];
                Array.Copy(loopbyte, 1, resBytes, 0, resBytes.Length);
                resString = Encoding.ASCII.GetString(resBytes).Replace("\0", "");
                LogUtil.Info($"【询问>>>应答】{queryCount}-{resString} ");

                if (string.IsNullOrEmpty(resString))
                {
                    queryCount++;
                }

                if (string.Join("", resList).Contains("slaveack"))
                {
                    queryCount = 100;// 结束
                }
                resList.Add(resString);


            }



            return resList;
        }
        /// <summary>
        /// 特殊处理升级，最大只支持20+2
        /// </summary>
        /// <param name="sendBytes"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static string SendUpgradeKnx(byte[] sendBytes, int sid)
        {

            // Splits one upgrade frame into parts of knxConnectLen - 2 = 28 bytes, sends each with
            // SendMcuData, and joins the replies. For example, a 250-byte frame gives 250 / 28 = 8
            // remainder 26, so there are 9 parts. A part whose send keeps throwing is left out of
            // the result.
            int dLen = knxConnectLen - 2;
            int num = sendBytes.Length % dLen == 0 ? sendBytes.Length / dLen : sendBytes.Length / dLen + 1;
            List<byte> res = new List<byte>();
            for (int i = 0; i < num; i++)
            {
                byte[] resp = null;
                // A frame is retried until it gets a reply or the shared repeat count reaches
                // sendRepeat. The wait grows by one second per attempt.
                while (resp == null)
                {
                    if (upgradeModel.UpgradeRepeatCount >= sendRepeat)
                    {
                        break;
                    }

                    // The first attempt waits 0 s. A successful SendMcuData resets the counter to
                    // 0 before the increment below, so it leaves this loop as 1 and is cleared
                    // again after it.
                    Thread.Sleep(1000 * upgradeModel.UpgradeRepeatCount);// 按顺序暂停发送
                    resp = SendMcuData(dLen, i, num, sendBytes, sid);

                    upgradeModel.UpgradeRepeatCount++;


                }

                if (resp != null)
                {
                    upgradeModel.UpgradeRepeatCount = 0;
                    res.AddRange(resp);
                }
            }
            return Encoding.ASCII.GetString(res.ToArray()).Replace("\0", "");
        }

        /// <summary>
        /// Sends part b of num as one frame: session byte, flag byte, then the part's bytes.
        /// Current marks the first part, Tail the last, Query every part except the last, and
        /// Subcontract all parts. Returns the reply without its flag byte, or null if the call
        /// throws.
        /// </summary>
        private static byte[] SendMcuData(int knxDataLen, int b, int num, byte[] sendBytes, int sid)
        {

            byte[] copybyte;// 重置一包长度
            int copyLen = knxDataLen;
            if (b == num - 1)
            {
                // The last part takes whatever is left: for example, 250 - 8 * 28 = 26 bytes.
                copyLen = sendBytes.Length - (num - 1) * copyLen;
                copybyte = new byte[copyLen + 2];
                Array.Copy(sendBytes, b * knxDataLen, copybyte, 2, copyLen);
            }
            else
            {
                copybyte = new byte[copyLen + 2];
                Array.Copy(sendBytes, b * knxDataLen, copybyte, 2, copyLen);
            }
            // 获取对应值
            copybyte[0] = (byte)sid;
            byte by = 0;
            by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Current, b == 0);

            by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Tail, b == num - 1);

            by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Subcontract, true);

            by = ByteHelper.SetBitValueByStartLow(by, (int)CmdSendResultStateBitEnum.Query,
                !(b == num - 1));

            copybyte[1] = by;


            var loopbyte = new byte[knxConnectLen];// 缓存读取
            LogUtil.Info($"【发送>>>升级{upgradeCount++}】{Encoding.ASCII.GetString(copybyte)}");
            GlobalDataModel.KnxHeartbeatTime = DateTime.Now;
            try
            {
                connectionManagement?.DeviceManagement?.
ReadFunctionProperty(ObjectType.None, 208, copybyte, ref loopbyte);
            }
            catch (Exception e)
            {
                LogUtil.Error($"【升级异常】{e}");
                return null;
            }

            // A send that does not throw clears the shared repeat counter.
            upgradeModel.UpgradeRepeatCount = 0;

            Thread.Sleep(50);
            var resBytes = new byte[loopbyte.Length - 1];
            Array.Copy(loopbyte, 1, resBytes, 0, resBytes.Length);
            return resBytes;
        }

        /// <summary>
        /// Queues one command for the loop and marks a user batch as pending, so the idle loop
        /// shows a summary after the queue drains. While StopCode is set, the command is dropped,
        /// but the batch flag and the loading view are still set.
        /// </summary>
        public static void EnqueueSendQueue(int sid, string msg, int cmd, int fun, int timeOut = 0)
        {
            isKnxHeartbeat = false;
            GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
            if (GlobalDataModel.StopCode)
            {
                return;
            }
            // UniqueId is the arithmetic sum of sid, cmd and fun: for example, 5 + 3 + 1 = 9.
            // Different triples can therefore share an id.
            KnxMessageModel<string> knxModel = new KnxMessageModel<string>()
            {
                Data = msg,
                SessionId = sid,
                UniqueId = sid + cmd + fun,
                Cmd = cmd.ToString(),
                Fun = fun.ToString()
            };
            // A timeOut of 0 keeps the model's default TimeOut.
            if (timeOut != 0)
            {
                knxModel.TimeOut = timeOut;
            }
            GlobalDataModel.SendQueue.Enqueue(knxModel);
            GlobalDataViewModel.Instance.SendQueueCount = GlobalDataModel.SendQueue.Count;
        }
        /// <summary>
        /// Builds the same model as EnqueueSendQueue, but does not queue it or change any shared
        /// state. The result can be passed to CommKnxReadFunction.
        /// </summary>
        public static KnxMessageModel<string> SendInfo(int sid, string msg, int cmd, int fun, int timeOut = 0)
        {
            KnxMessageModel<string> knxModel = new KnxMessageModel<string>()
            {
                Data = msg,
                SessionId = sid,
                UniqueId = sid + cmd + fun,
                Cmd = cmd.ToString(),
                Fun = fun.ToString()
            };
            if (timeOut != 0)
            {
                knxModel.TimeOut = timeOut;
            }
            return knxModel;
        }

    }
}
