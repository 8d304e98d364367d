/*
 * Loads an .ota firmware file, shows its version and pushes it to the gateway over KNX. All state
 * lives in the static upgradeModel; DeviceVersion, IsAmpleSpace and FirmwareInfoAck are read here
 * but not set by this page. The expected order is to query the gateway version, pick a file, which
 * announces its length when the device has reported enough space, then start the upgrade. Starting
 * runs the transfer on a worker thread, shows a progress box and, when the sent count matches the
 * expected total, sends the finish command.
 */
using DaliGatewayConfiguration.Business.UpgradationManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// Upgrade.xaml 的交互逻辑
    /// </summary>
    public partial class Upgrade : Page
    {
        private readonly ISendUpgradeManage sendUpgradeManage;

        /// <summary>
        /// Static, so the chosen file, version and progress counters outlive any single page
        /// instance; device id "0" is used for every request from this page.
        /// </summary>
        public static UpgradeViewModel upgradeModel = new UpgradeViewModel() { DeviceId = "0" };
        public Upgrade()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            sendUpgradeManage = new SendUpgradeManage();
            this.DataContext = upgradeModel;
        }

        /// <summary>
        /// 浏览文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                //设置对话框标题
                fileDialog.Title = "";
                //设置文件过滤
                fileDialog.Filter = "Update File(*.ota)|*.ota";
                //设置为不允许选择多个文件
                fileDialog.Multiselect = false;
                // Stays empty when the dialog is cancelled, which ends the method before anything
                // in the model changes.
                string strFileName = "";

                //获取所选文件
                if ((bool)fileDialog.ShowDialog())
                {
                    //获取文件路径
                    strFileName = fileDialog.FileName;
                    FilePath.Text = strFileName;
                }

                if (string.IsNullOrEmpty(strFileName))
                    return;

                FileInfo f = new FileInfo(strFileName);
                // The file name needs at least five '_'-separated parts, and the fifth must hold a
                // dot. For example, "a_b_c_d_1.2.ota" gives "1.2". Shorter names throw, and the
                // catch below logs the error and drops the file, so no earlier file is flashed.
                upgradeModel.FirmwareVersion = f.Name.Split('_')[4].Split('.')[0] + "." + f.Name.Split('_')[4].Split('.')[1];
                // The whole file is read into memory at once; ReadBytes takes an int count, so the
                // length is cast down.
                using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        //读取二进制文件的长度
                        long iFileLen = fs.Length;
                        //转换成二进制流
                        upgradeModel.FirmwareData = br.ReadBytes((int)iFileLen);

                        //文件总长度
                        upgradeModel.FirmwareLen = iFileLen;
                        // Set to the file length here, then doubled when the upgrade starts.
                        upgradeModel.SendAllDataLen = iFileLen;
                    }
                }

                //升级文件
                if (upgradeModel.IsAmpleSpace == UpgradeSpaceEnum.YES)
                {
                    // The length is announced only when the device has already reported enough
                    // space; otherwise this step is skipped.
                    sendUpgradeManage.UpdateFirmwareLen(upgradeModel.DeviceId, upgradeModel.FirmwareLen);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(string.Format("【文件打开异常】{0}", ex));
                // Clearing the version makes UpgradeBtn_Click refuse to start until a file with a
                // valid name is chosen.
                upgradeModel.FirmwareVersion = "";
                FilePath.Text = "";
            }
        }

        /// <summary>
        /// 网关版本查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryVersionBtn_Click(object sender, RoutedEventArgs e)
        {
            sendUpgradeManage.QueryHostInfo("0");
        }

        /// <summary>
        /// 升级按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Progress counters are reset on every click, before any of the checks below.
            upgradeModel.SendCurrentDataLen = 0;
            upgradeModel.SendCurrentFirmwareDataLen = 0;
            // Completion is judged against twice the firmware length, so a 1000-byte file must
            // bring SendCurrentDataLen to 2000 before UpdateFinish is sent.
            upgradeModel.SendAllDataLen = upgradeModel.FirmwareLen * 2;


            //升级次数初始化
            upgradeModel.UpgradeRepeatCount = 0;

            // The checks run in order: a file must be loaded, its version must differ from the
            // device's, the device must have enough space, and the firmware info must have been
            // acknowledged.
            if (string.IsNullOrEmpty(upgradeModel.FirmwareVersion))
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024070801"));
                return;
            }
            if (upgradeModel.DeviceVersion == upgradeModel.FirmwareVersion)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024070802"));
                return;
            }

            if (upgradeModel.IsAmpleSpace == UpgradeSpaceEnum.NOT)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024070506"));
                return;
            }

            if (upgradeModel.FirmwareInfoAck != UpgradeAckEnum.SUCCESS)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024070507"));
                return;
            }

            // The transfer runs off the UI thread so the progress box below can be shown while it
            // proceeds.
            Task.Run(() =>
            {
                GlobalDataModel.StopUpgrade = false;
                // IsUpgrade keeps a second click from starting a parallel transfer. StopUpgrade is
                // cleared first so an earlier stop request does not abort this one.
                if (GlobalDataModel.IsUpgrade)
                {
                    return;
                }

                GlobalDataModel.IsUpgrade = true;

                // When this returns, the sent-byte counter decides below whether the device is
                // told to finish.
                SendMessage.KnxUpgrade(upgradeModel.DeviceId, upgradeModel.FirmwareData, upgradeModel.FirmwareLen);

                GlobalDataModel.IsUpgrade = false;
                if (upgradeModel.SendCurrentDataLen == upgradeModel.SendAllDataLen)
                {
                    sendUpgradeManage.UpdateFinish(upgradeModel.DeviceId, upgradeModel.FirmwareLen);
                }
                else
                {
                    // A short count sets the message shown to the user instead of sending the
                    // finish command.
                    upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070808");
                }
            });

            // Opened on the UI thread right after the task is started.
            ProgressBarHelper.UpgradeProgressBox();
        }
    }
}
