/*
 * Handles upgrade-command replies and drives the firmware update forward from them.
 * ReceiveUpgradeManageMessage drops plain acknowledgements, then dispatches by fun code to
 * handlers. Most handlers read a slaveack result through ReceiveUpdateFirmwareAck and store it,
 * with status text, on the shared upgradeModel taken from the Upgrade view. A successful data
 * reply sends UpdateFinish, and a successful finish reply sends UpdateFirmwareStart. A successful
 * start reply launches a background poll that sends CheckUpdate once a second until
 * ReceiveCheckUpdate records success or sixty rounds pass. Any failure stops the chain at that
 * step and only sets an error message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;
using static DaliGatewayConfiguration.Views.Upgrade;

namespace DaliGatewayConfiguration.Business.UpgradationManage
{
    /// <summary>
    /// 升级管理接收类
    /// Cmd=6
    /// </summary>
    public class ReceiveUpgradeManage : IReceiveUpgradeManage
    {
        /// <summary>
        /// Sends the next upgrade step from inside the reply handlers; the constructor creates its
        /// own instance.
        /// </summary>
        private readonly ISendUpgradeManage sendUpgradeManage;

        public ReceiveUpgradeManage()
        {
            sendUpgradeManage = new SendUpgradeManage();
        }

        /// <summary>
        /// 接收升级管理回包
        /// </summary>
        /// <param name="fun"></param>
        /// <param name="recStr"></param>
        public void ReceiveUpgradeManageMessage(string fun, string recStr)
        {
            // Frames that CommonMethod.IsReceiveAck accepts are not dispatched at all, so the
            // handlers see only the other frames.
            if (CommonMethod.IsReceiveAck(recStr))
            {
                return;
            }

            switch (fun)
            {
                // Fun "1" replies are accepted here but not handled.
                case "1":
                    break;

                case "2":
                    ReceiveQueryHostInfo(recStr);
                    break;

                case "3":
                    ReceiveUpdateFirmwareInfo(recStr);
                    break;

                case "4":
                    ReceiveUpdateFirmwareData(recStr);
                    break;

                case "5":
                    ReceiveUpdateFinish(recStr);
                    break;

                case "6":
                    ReceiveUpdateFirmwareStart(recStr);
                    break;

                case "7":
                    ReceiveCheckUpdate(recStr);
                    break;
            }
        }

        /// <summary>
        /// 接收获取主机版本信息信息回复
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveQueryHostInfo(string receive)
        {
            var dataFrame = SplitHelper.DataFrameSplit(receive);

            // mainVersion and mainMinor are appended to, so a repeated key concatenates its
            // values; ampleSpace stays "0" when spaceenb is absent.
            string mainVersion = "";
            string mainMinor = "";
            string ampleSpace = "0";
            foreach (var item in dataFrame)
            {
                if (SplitHelper.ParameterContains(item))
                {
                    var parameterArr = SplitHelper.ParameterSplit(item);
                    foreach (var itemParameterArr in parameterArr)
                    {
                        var splitKeyValue = SplitHelper.KeyValueSplit(itemParameterArr);
                        switch (splitKeyValue[0])
                        {
                            case "mainver":
                                mainVersion += splitKeyValue[1];
                                break;

                            case "minorver":
                                mainMinor += splitKeyValue[1];
                                break;

                            case "spaceenb":
                                ampleSpace = splitKeyValue[1];
                                break;
                        }
                    }
                }
            }

            // For mainver=2 and minorver=5 this stores "2.5" globally and "V2.5" on the upgrade
            // model; if both keys are missing, the stored text is ".".
            GlobalDataViewModel.Instance.McuVersion = $"{mainVersion}.{mainMinor}";
            upgradeModel.DeviceVersion = $"V{mainVersion}.{mainMinor}";
            // Only the exact text "0" maps to 0; any other spaceenb value, such as "2", maps to 1.
            upgradeModel.IsAmpleSpace = (UpgradeSpaceEnum)(ampleSpace == "0" ? 0 : 1);
        }

        /// <summary>
        /// 接收升级固件信息
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveUpdateFirmwareInfo(string receive)
        {
            var result = ReceiveUpdateFirmwareAck(receive);
            // Only records the result; unlike the data and finish steps, nothing further is sent
            // from here.
            upgradeModel.FirmwareInfoAck = result;
        }

        /// <summary>
        /// 接收升级固件数据
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveUpdateFirmwareData(string receive)
        {
            var result = ReceiveUpdateFirmwareAck(receive);
            upgradeModel.FirmwareDataAck = result;

            // On failure the chain stops here and no finish frame is sent.
            if (upgradeModel.FirmwareDataAck != UpgradeAckEnum.SUCCESS)
            {
                upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070508");
                return;
            }

            // The finish frame repeats the device id and firmware length kept on upgradeModel.
            sendUpgradeManage.UpdateFinish(upgradeModel.DeviceId, upgradeModel.FirmwareLen);
        }

        /// <summary>
        /// 接收升级完成
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveUpdateFinish(string receive)
        {
            var result = ReceiveUpdateFirmwareAck(receive);
            upgradeModel.FirmwareFinishAck = result;

            if (upgradeModel.FirmwareFinishAck != UpgradeAckEnum.SUCCESS)
            {
                upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070509");
                return;
            }

            upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070805");
            // A successful finish reply moves on to the start step.
            sendUpgradeManage.UpdateFirmwareStart(upgradeModel.DeviceId);
        }

        /// <summary>
        /// 接收升级操作回复
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveUpdateFirmwareStart(string receive)
        {
            var result = ReceiveUpdateFirmwareAck(receive);
            upgradeModel.FirmwareStartAck = result;

            if (upgradeModel.FirmwareStartAck != UpgradeAckEnum.SUCCESS)
            {
                upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070510");
                return;
            }

            upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070806");
            // The poll runs as a thread-pool task, so the receive path returns at once. It reads
            // UpgradeResultAck, which ReceiveCheckUpdate sets when a fun "7" reply comes in.
            Task.Run(() =>
            {
                try
                {
                    //检查升级是否结束
                    for (int i = 0; i < 60; i++)
                    {
                        // Each round waits one second before checking, so the first CheckUpdate
                        // goes out after about a second and at most sixty are sent. Once a reply
                        // has set success, the next round exits without sending another.
                        Thread.Sleep(1000);
                        LogUtil.Info($"【监测查询升级状态】{upgradeModel.UpgradeResultAck}  {upgradeModel.UpgradeMessage}");
                        if (upgradeModel.UpgradeResultAck == UpgradeAckEnum.SUCCESS)
                        {
                            break;
                        }

                        sendUpgradeManage.CheckUpdate(upgradeModel.DeviceId);
                        upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024071601");
                    }

                    // Reached either on success or after all sixty rounds; the final message
                    // depends only on the UpgradeResultAck stored last.
                    upgradeModel.UpgradeButtonMessage = LangHelper.Lang("lang2024051501");

                    if (upgradeModel.UpgradeResultAck == UpgradeAckEnum.SUCCESS)
                    {
                        upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070807");
                    }
                    else
                    {
                        upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070808");
                    }
                }
                catch (Exception)
                {
                    // Any exception in the poll is logged with the current state and ends the poll
                    // without updating the messages.
                    LogUtil.Error($"【查询否升级异常】{upgradeModel.UpgradeResultAck}  {upgradeModel.UpgradeMessage}");
                }
            });
        }

        /// <summary>
        /// 接收检查是否升级
        /// </summary>
        /// <param name="receive"></param>
        private void ReceiveCheckUpdate(string receive)
        {
            var result = ReceiveUpdateFirmwareAck(receive);
            // Sets the value the background poll watches and also writes the final status itself,
            // so the outcome shows as soon as the reply arrives.
            upgradeModel.UpgradeResultAck = result;
            upgradeModel.UpgradeButtonMessage = LangHelper.Lang("lang2024051501");

            if (upgradeModel.UpgradeResultAck != UpgradeAckEnum.SUCCESS)
            {
                upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070808");
                return;
            }

            upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070807");
        }

        /// <summary>
        /// 固件升级数据解析
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public static UpgradeAckEnum ReceiveUpdateFirmwareAck(string receive)
        {
            var dataFrame = SplitHelper.DataFrameSplit(receive);
            // FAILT is returned when no slaveack key is present.
            UpgradeAckEnum upgradeAck = UpgradeAckEnum.FAILT;

            try
            {
                foreach (var item in dataFrame)
                {
                    // The substring test is only a prefilter; the key must equal "slaveack"
                    // exactly.
                    if (item.Contains("slaveack"))
                    {
                        var parameterArr = SplitHelper.ParameterSplit(item);
                        foreach (var itemParameterArr in parameterArr)
                        {
                            var splitKeyValue = SplitHelper.KeyValueSplit(itemParameterArr);
                            if (splitKeyValue[0] == "slaveack")
                            {
                                // When several slaveack keys appear, the last one wins. A value
                                // that is not a number in 0–255 makes byte.Parse throw, and the
                                // catch returns whatever was set before. The cast does not check
                                // that the number is a defined UpgradeAckEnum member.
                                upgradeAck = (UpgradeAckEnum)byte.Parse(splitKeyValue[1]);
                            }
                        }
                    }
                }

                return upgradeAck;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【升级固件过程指令MCU回复】{receive}{ex}");
                return upgradeAck;
            }
        }

        /// <summary>
        /// 获取MCU回复参数ack
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public static ReceiveAckEnum GetReceiveAck(string receive)
        {
            var dataFrame = SplitHelper.DataFrameSplit(receive);
            // Every "ack" value is appended, so only a single ack=1 yields Success: ack=1 twice
            // gives "11" and returns Fail, as does a reply with no ack key.
            string slaveack = "";
            foreach (var item in dataFrame)
            {
                // Items containing "slaveack" pass this substring test, but the exact key
                // comparison below skips them.
                if (item.Contains("ack"))
                {
                    var parameterArr = SplitHelper.ParameterSplit(item);
                    foreach (var itemParameterArr in parameterArr)
                    {
                        var splitKeyValue = SplitHelper.KeyValueSplit(itemParameterArr);
                        if (splitKeyValue[0] == "ack")
                        {
                            slaveack += splitKeyValue[1];
                        }
                    }
                }
            }

            return slaveack == "1" ? ReceiveAckEnum.Success : ReceiveAckEnum.Fail;
        }
    }
}
