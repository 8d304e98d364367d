/*
 * Hosts the main gateway configuration view: it builds the device, group, sensor, scene, diagnosis
 * and upgrade pages and then reacts to language, channel and tab changes by refreshing those pages
 * from the shared GlobalDataModel and GlobalDataViewModel state. On construction it first saves
 * and clears any data left by a previously affected device, then reloads saved JSON snapshots for
 * the first known device, so snapshots survive when the control is rebuilt. Export writes three
 * JSON files and zips them, and import reads the same three files back into the global
 * collections. Leaving the tab tagged 1 compares the group grid's checkboxes with each device's
 * stored groups and asks before discarding edits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System.IO.Compression;
using System.IO;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// DcaAppMainControl.xaml 的交互逻辑
    /// </summary>
    public partial class DcaAppMainControl : UserControl
    {
        public string projectId = "";
        private readonly ISendSystemManage sendSystemManage;
        private readonly ISendDeviceManage sendDeviceManage;
        private DeviceGroupList deviceGroupList;
        private GroupManage groupManage;
        private Diagnosis diagnosis;
        private Scene scene;
        private DeviceSensorList deviceSensorList;
        /// <summary>
        /// Base folder for per-device snapshots; the constructor appends the project Id and the
        /// device's individual address to reach one device's folder.
        /// </summary>
        private string _folderPath = @"C:\User\Appdata\Dca\";
        public DcaAppMainControl()
        {
            try
            {
                LogUtil.Info("【DCA 重新创建】");

                // A previous device's data is still in the global model, so it is written to that
                // device's folder and cleared before this instance loads its own data.
                if (GlobalDataModel.affectedDevice != null)
                {

                    var saveDir = _folderPath + GlobalDataModel.affectedDevice?.ParentProject?.Id + "\\" + GlobalDataModel.affectedDevice?.IndividualAddressString;
                    if (!Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }
                    // saveDir has no trailing separator, which is fine here because ExportData
                    // adds "/" before each file name itself.
                    ExportData(saveDir, false);
                    // Must follow the export; clearing first would write empty collections to the
                    // snapshot.
                    GlobalDataModel.ClearData();
                }
                InitializeComponent();
                ViewLanguage();
                ChannelCombView(new List<string>());
                GlobalDataViewModel.Instance.LoadingView = Visibility.Collapsed;

                GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071501");

                // Starts the shared send and receive loops before the pages are created.
                SendMessage.StartSend();
                ReceiveMessage.StartReceive();

                sendSystemManage = new SendSystemManage();
                sendDeviceManage = new SendDeviceManage();

                //页面
                deviceGroupList = new DeviceGroupList();
                deviceListFrame.Navigate(deviceGroupList);

                groupManage = new GroupManage();
                groupManageFrame.Navigate(groupManage);

                deviceSensorList = new DeviceSensorList();
                deviceSensorFrame.Navigate(deviceSensorList);

                scene = new Scene();
                sceneFrame.Navigate(scene);

                diagnosis = new Diagnosis();
                diagnosisFrame.Navigate(diagnosis);

                var upgrade = new Upgrade();
                upgradeFrame.Navigate(upgrade);

                // Lets code outside this control rebuild the channel combo, for example when the
                // gateway reports its channel list.
                EtsCommonMethod.delegateChannelCombView = ChannelCombView;

                // Removing before adding keeps a single Unloaded subscription.
                Unloaded -= DcaAppMainControlUnloaded;
                Unloaded += DcaAppMainControlUnloaded;

                // Import runs after the pages exist because ImportData writes into
                // deviceGroupList, deviceSensorList and scene. The path ends in a separator
                // because ImportData appends file names directly.
                var device = GlobalDataModel.devices?.FirstOrDefault();
                var filePath = _folderPath + device?.ParentProject?.Id + "\\" + device?.IndividualAddressString + "\\";
                LogUtil.Info("【导入数据路径】" + filePath);

                if (Directory.Exists(filePath))
                {
                    ImportData(filePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure above is logged and not rethrown, so the control can be left with
                // only the steps before the failure done.
                LogUtil.Error($"【全局异常】{ex}");
            }
        }

        /// <summary>
        /// USERCO触发卸载处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DcaAppMainControlUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LogUtil.Info("【DcaAppMainControl控件被卸载时触发】");
                // Closes and disposes the shared connection singleton whenever this control leaves
                // the visual tree.
                ConnectionManagement.Instance.Disconnect();
                ConnectionManagement.Instance.Dispose();
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【卸载时触发】{ex}");
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both branches only log the new visibility value.
            if ((bool)e.NewValue)
            {
                LogUtil.Info($"【IsVisibleChanged dca】{e.NewValue}");
            }
            else
            {
                LogUtil.Info($"【IsVisibleChanged dca】{e.NewValue}");
            }
        }

        /// <summary>
        /// 连接事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Connection_Click(object sender, RoutedEventArgs e)
        {
            var ins = ConnectionManagement.Instance;
            LogUtil.Info($"【当前连接状态】{ins?.IsConnected}");
            // Acts as a toggle: a click while connected only disconnects.
            if (ins != null && ins.IsConnected)
            {
                ins.Disconnect();
                return;
            }
            // Connect runs off the UI thread so the window stays responsive; only the work after a
            // successful connect is marshalled back through Dispatcher.Invoke.
            Task.Run(() =>
            {
                GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                GlobalDataViewModel.Instance.LoadingText = "Connect...";
                // The ETS data is read and the devices asked on the UI thread, once Connect has
                // succeeded.
                if (ins.Connect())
                {
                    Dispatcher.Invoke(() =>
                    {
                        GlobalDataViewModel.Instance.EtsStatus = ReceiveAckEnum.Success;
                        EtsCommonMethod.QueryEtsDataInfos(GlobalDataModel.devices, true, true, true);
                    });
                }
            });
        }

        public void ViewLanguage()
        {
            // Index 0 of the merged dictionaries is treated as the language dictionary and is
            // swapped for the one built from LanguagePath and the current Language.
            if (Resources.Count > 0)
                Resources.MergedDictionaries.Remove(Resources.MergedDictionaries[0]);
            string lanStr1 = string.Format(DcaConfiguration.LanguagePath, DcaConfiguration.Language);
            ResourceDictionary resourceDic = new ResourceDictionary();
            resourceDic.Source = new Uri(lanStr1, UriKind.RelativeOrAbsolute);
            Resources.MergedDictionaries.Add(resourceDic);
            GlobalDataViewModel.Instance.LanguageResources = Resources;
            // Only zh_CN and en_US move the selector; any other language value leaves its
            // selection as it is.
            if (DcaConfiguration.Language == "zh_CN")
            {
                ChangeLanguage.SelectedIndex = 0;
            }
            else if (DcaConfiguration.Language == "en_US")
            {
                ChangeLanguage.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// 改变通道语言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection, made by ViewLanguage at start-up, has no removed item, so it
            // returns here and does not reload the dictionary a second time.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            // Tag "1" selects Chinese and "2" English; any other tag keeps the current Language
            // but still reloads the dictionary.
            var tag = ((ComboBoxItem)e.AddedItems[0])?.Tag.ToString();
            if (tag == "1")
            {
                DcaConfiguration.Language = "zh_CN";//中文
            }
            else if (tag == "2")
            {
                DcaConfiguration.Language = "en_US";//英文
            }
            #region 语言业务修改

            Resources.MergedDictionaries.Remove(Resources.MergedDictionaries[0]);
            string lanStr = string.Format(DcaConfiguration.LanguagePath, DcaConfiguration.Language);
            ResourceDictionary resourceDic = new ResourceDictionary();
            resourceDic.Source = new Uri(lanStr, UriKind.RelativeOrAbsolute);
            Resources.MergedDictionaries.Add(resourceDic);
            GlobalDataViewModel.Instance.LanguageResources = Resources;

            // The status text is read again so that it appears in the newly loaded language.
            if (ConnectionManagement.Instance.IsConnected)
            {
                GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071502");
            }
            else
            {
                GlobalDataViewModel.Instance.ConnectStatus = LangHelper.Lang("lang2024071501");
            }

            var chalCount = ChannelComb.Items.Count;
            // The selected channel number is kept so the rebuilt list can select the same channel;
            // with no selection it falls back to 0.
            var selectedVal = ChannelComb.SelectedValue ?? 0;

            // Builds the channel numbers as a string: two items give "|0|1", which splits into "",
            // "0" and "1" (length 3), so both channels are added; any other count gives "", "0"
            // and only channel 0.
            var data = "|0";
            if (chalCount == 2)
            {
                data = "|0|1";
            }
            var chals = data.Split('|');
            Dictionary<string, int> dicChal;
            if (chals.Length > 2)
            {
                dicChal = new Dictionary<string, int>()
                {
           { LangHelper.Lang("lang2024010201"),int.Parse(chals[1]) },
           { LangHelper.Lang("lang2024010202"),int.Parse(chals[2]) }
                };
            }
            else
            {
                dicChal = new Dictionary<string, int>()
                {
           { LangHelper.Lang("lang2024010201"),int.Parse(chals[1]) }
                };
            }

            // The keys are the channel names in the new language and the values are the channel
            // numbers, so SelectedValue can be restored by number.
            ChannelComb.ItemsSource = dicChal.ToList();
            ChannelComb.SelectedValue = selectedVal;
            GlobalDataViewModel.Instance.ChannelValue = ChannelComb.SelectedValue?.ToString();

            #endregion
        }

        /// <summary>
        /// 终止操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopOperate_Click(object sender, RoutedEventArgs e)
        {
            sendSystemManage.StopOperate();

        }

        public void ChannelCombView(List<string> chals)
        {
            // Runs on the UI thread because it can also be reached through
            // EtsCommonMethod.delegateChannelCombView from other code.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Dictionary<string, int> dic = new Dictionary<string, int>();
                    LogUtil.Info($"【通道数量】{chals?.Count}");
                    // Two or more entries use the first two parsed as numbers, e.g. ["0","1"] maps
                    // the first name to 0 and the second to 1; extra entries are ignored.
                    if (chals.Count > 1)
                    {
                        dic = new Dictionary<string, int>()
                        {
                            { LangHelper.Lang("lang2024010201"),int.Parse(chals[0]) },
                            { LangHelper.Lang("lang2024010202"),int.Parse(chals[1]) }
                        };
                    }
                    else if (chals.Count == 0)
                    {
                        // An empty list, as passed by the constructor, shows both default channels
                        // 0 and 1.
                        dic = new Dictionary<string, int>()
                        {
                            { LangHelper.Lang("lang2024010201"),0 },
                            { LangHelper.Lang("lang2024010202"),1 }
                        };
                    }
                    else
                    {
                        // Exactly one entry always shows channel 0, whatever the entry holds.
                        dic = new Dictionary<string, int>()
                        {
                            { LangHelper.Lang("lang2024010201"),0 }
                        };
                    }
                    //清理绑定
                    BindingOperations.ClearBinding(ChannelComb, ItemsControl.ItemsSourceProperty);

                    // Removes the binding and clears the old items and selection before the new
                    // list is set, so stale items are not kept.
                    ChannelComb.ItemsSource = null;
                    ChannelComb.SelectedItem = null;
                    ChannelComb.ItemsSource = dic.ToList();
                    LogUtil.Info($"【通道绑定数据源数量】{ChannelComb.Items.Count}");

                    // Restores the stored channel, defaulting to 0; the default is written back so
                    // ChannelValue is filled from then on.
                    ChannelComb.SelectedValue = string.IsNullOrEmpty(GlobalDataViewModel.Instance.ChannelValue) ? 0 : int.Parse(GlobalDataViewModel.Instance.ChannelValue);
                    if (string.IsNullOrEmpty(GlobalDataViewModel.Instance.ChannelValue))
                        GlobalDataViewModel.Instance.ChannelValue = ChannelComb.SelectedValue?.ToString(); ;

                }
                catch(Exception ex) 
                {
                    LogUtil.Error($"【通道数量】{ex}");
                }
            });
            
        }

        /// <summary>
        /// 通道选择的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChannelComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = sender as ComboBox;
                // SelectedValue is null while ChannelCombView swaps the ItemsSource, and that
                // transient change is ignored.
                if (comboBox.SelectedValue == null)
                {
                    return;
                }
                // Every page below filters by this shared ChannelValue, so it must be set before
                // they refresh.
                GlobalDataViewModel.Instance.ChannelValue = comboBox.SelectedValue?.ToString();
                //信息体
                deviceSensorList.ItemsControlCard.ItemsSource =CommonCacheMethod.SensorInfos();
                //诊断的数据刷新
                diagnosis.DiagnosisList.Clear();
                // Cached per-channel statistics are copied into the existing view model field by
                // field, so the Diagnosis page's DataContext keeps the same object.
                var viewModel = diagnosis.viewModels.FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue);
                if (viewModel != null)
                {
                    diagnosis.viewModel.Total = viewModel.Total;
                    diagnosis.viewModel.FaultCount = viewModel.FaultCount;
                    diagnosis.viewModel.TotalPercent = viewModel.TotalPercent;
                    diagnosis.viewModel.LampTotal = viewModel.LampTotal;
                    diagnosis.viewModel.LampFaultCount = viewModel.LampFaultCount;
                    diagnosis.viewModel.LampPercent = viewModel.LampPercent;
                    diagnosis.viewModel.AmperiteTotal = viewModel.AmperiteTotal;
                    diagnosis.viewModel.AmperiteFaultCount = viewModel.AmperiteFaultCount;
                    diagnosis.viewModel.AmperiteFaultPercent = viewModel.AmperiteFaultPercent;
                }
                else
                {
                    // No statistics for this channel: a fresh empty model is used and rebound,
                    // because the old DataContext object is replaced.
                    diagnosis.viewModel = new DiagnosisStatisticsViewModel();
                    diagnosis.DataContext = diagnosis.viewModel;
                }

                    // Refills the visible diagnosis list with just the entries of the selected
                    // channel from the full list.
                    foreach (var item in diagnosis.DiagnosisAllList.Where(w => w.Channel == GlobalDataViewModel.Instance.ChannelValue).ToList())
                    {
                        diagnosis.DiagnosisList.Add(item);
                    }
                
                scene.SelectionChanged();
                groupManage.DeviceGroup();
                //任意控制器
                deviceGroupList.ItemsControlCard.ItemsSource = CommonCacheMethod.DeviceInfos();
            }
            catch(Exception ex) 
            {
                LogUtil.Error($"【通道变化事件错误】{ex}");
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceInfoExport_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = LangHelper.Lang("lang2025031003");

                // Only an OK result exports; cancelling writes nothing.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string selectedPath = fbd.SelectedPath;

                    ExportData(selectedPath, true);
                }
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="folderPath"></param>
        public void ExportData(string folderPath,bool isShow)
        {
            try
            {
                //设备组配置
                var serializer = new JavaScriptSerializer();
                // ExportData writes three JSON files into folderPath, adding "/" before each name;
                // folderPath must already exist.
                File.WriteAllText(folderPath + "/DeviceConfiguration.json", serializer.Serialize(GlobalDataModel.DeviceControllers));

                //传感器组配置
                File.WriteAllText(folderPath + "/SensorConfiguration.json", serializer.Serialize(GlobalDataModel.DeviceSensorInfos));

                //场景组配置
                GlobalDataModel.AllSceneCache.AllSceneList = GlobalDataModel.AllSceneList;
                // The scene cache is filled with the current scene list and ETS info before
                // serialising, so the file holds both.
                GlobalDataModel.AllSceneCache.EtsDataInfos = GlobalDataModel.EtsDataInfos;//场景及版本信息
                // CompressFiles then zips the three files; the JSON files stay in the folder next
                // to the zip.
                File.WriteAllText(folderPath + "/SceneConfiguration.json", serializer.Serialize(GlobalDataModel.AllSceneCache));

                //压缩
                CompressFiles(folderPath,isShow);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【导出异常】{ex}");
            }

        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="folderPath"></param>
        public void ImportData(string folderPath)
        {
            try
            {
                //控制器数据
                var filePath = folderPath + "DeviceConfiguration.json";
                // folderPath must end in a separator, since file names are appended directly. If a
                // file is missing, setting Attributes throws, the catch logs it and later steps
                // (sensors, scenes) are skipped.
                FileInfo fileInfo1 = new FileInfo(filePath);
                // Clears the read-only flag on the file.
                fileInfo1.Attributes &= ~FileAttributes.ReadOnly;
                var infos = File.ReadAllText(filePath);
                var serializer = new JavaScriptSerializer();
                // The deserialised list replaces the global controller collection, and the device
                // cards are rebound to it.
                GlobalDataModel.DeviceControllers = new ConcurrentBag<DeviceInfoViewModel>(new ConcurrentBag<DeviceInfoViewModel>(serializer.Deserialize<List<DeviceInfoViewModel>>(infos)));
                deviceGroupList.ItemsControlCard.ItemsSource = CommonCacheMethod.DeviceInfos();
                //设置卡片状态;
                foreach (var item in GlobalDataModel.DeviceControllers)
                {
                    // Recomputes each controller's card status from the imported values.
                    item.ViewCardStatus();
                }

                //传感器数据
                filePath = folderPath + "SensorConfiguration.json";
                FileInfo fileInfo = new FileInfo(filePath);
                fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                infos = File.ReadAllText(filePath);
                GlobalDataModel.DeviceSensorInfos = new ConcurrentBag<DeviceSensorInfoViewModel>(new ConcurrentBag<DeviceSensorInfoViewModel>(serializer.Deserialize<List<DeviceSensorInfoViewModel>>(infos)));
                deviceSensorList.ItemsControlCard.ItemsSource = CommonCacheMethod.SensorInfos();
                //设置卡片状态;
                foreach (var item in CommonCacheMethod.SensorInfos())
                {
                    // Card status is set only for sensors returned by SensorInfos, the same set
                    // shown in the sensor cards.
                    item.ViewCardStatus();
                }

                //场景数据
                filePath = folderPath + "SceneConfiguration.json";
                // Only the read-only flag is cleared here; the scene page reads and applies the
                // file itself.
                FileInfo fileInfo2 = new FileInfo(filePath);
                fileInfo2.Attributes &= ~FileAttributes.ReadOnly;

                scene.SceneConfigImportView(filePath);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【导入异常】{ex}");
            }

        }

        /// <summary>
        /// 压缩操作
        /// </summary>
        /// <param name="folderPath"></param>
        private void CompressFiles(string folderPath,bool isShow)
        {
            // The zip name embeds the current local time to the second, so exports made in
            // different seconds get separate archives.
            var zipPath = folderPath + "/Configuring" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
            string[] filePaths = new string[]
            {
                folderPath + "/DeviceConfiguration.json",
                folderPath + "/SensorConfiguration.json",
                folderPath + "/SceneConfiguration.json"
            };
            try
            {
                // Each of the three JSON files is copied into an entry named after its file name
                // alone, so the archive has no folders.
                using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (string filePath in filePaths)
                    {
                        string entryName = Path.GetFileName(filePath);
                        ZipArchiveEntry entry = archive.CreateEntry(entryName);

                        using (FileStream fs = File.OpenRead(filePath))
                        using (Stream es = entry.Open())
                        {
                            fs.CopyTo(es);
                        }
                    }
                }
                
                // isShow is true for user-started exports, which get a message box; the automatic
                // export in the constructor only logs.
                if (isShow)
                {
                    MessageBox.Show($"{LangHelper.Lang("lang2025031001")}");
                }
                else
                {
                    LogUtil.Info($"{LangHelper.Lang("lang2025031001")}");
                }
            }
            catch (Exception ex)
            {
                // A failure while zipping, such as a missing JSON file, is reported the same way,
                // by message box or log.
                if (isShow)
                {
                    MessageBox.Show($"{LangHelper.Lang("lang2025031002")}");
                }
                else
                {
                    LogUtil.Error("文件压缩失败：" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Tag of the tab last recorded as the current one; tab 1 is the one checked for unsaved
        /// group edits when left.
        /// </summary>
        int lastTabItemTag = 0;
        /// <summary>
        /// TabItem离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TabItem item = sender as TabItem;
            // The tab is disabled while the check runs and re-enabled in finally, whichever way
            // the handler exits.
            item.IsEnabled = false;
            try
            {
                int currNum = 0;
                // A missing or non-numeric Tag leaves currNum at 0.
                int.TryParse(item.Tag?.ToString(), out currNum);
                // Clicking the tab already recorded as current does nothing.
                if (currNum == lastTabItemTag)
                {
                    return;
                }
                // Leaving any tab other than 1 only records the new tab, with no check.
                if (lastTabItemTag != 1)
                {
                    lastTabItemTag = currNum;
                    return;
                }
                lastTabItemTag = currNum;

                // Only devices of the current channel that have an address are compared with the
                // group grid.
                var viewModels = CommonCacheMethod.DeviceInfos(GlobalDataViewModel.Instance.ChannelValue).Where(w => !string.IsNullOrEmpty(w.DeviceAddress));
                if (!viewModels.Any())
                {
                    return;
                }
                foreach (var item2 in viewModels)
                {
                    foreach (var dr in groupManage.GroupManageDataGrid.Items)
                    {
                        // Rows without a generated container, for example scrolled out of view,
                        // return null and are skipped.
                        DataGridRow row = this.groupManage.GroupManageDataGrid.ItemContainerGenerator.ContainerFromItem(dr) as DataGridRow;
                        if (row is null)
                        {
                            continue;
                        }
                        DeviceInfoViewModel deviceInfoViewModel = row.Item as DeviceInfoViewModel;
                        if (deviceInfoViewModel is null)
                        {
                            continue;
                        }
                        if (item2.DeviceAddress != deviceInfoViewModel.DeviceAddress)
                        {
                            continue;
                        }
                        // Checkbox position in the row is taken as the group number, compared as a
                        // string with the device's Groups.
                        var lis = groupManage.FindVisualChild<CheckBox>(row);
                        int checkBoxIndex = 0;
                        foreach (CheckBox checkBox in lis)
                        {
                            // isError ends true when the checkbox agrees with Groups: checked with
                            // its index listed, or unchecked with it not listed. E.g. box 3
                            // checked and Groups holding "3" gives true, and the loop moves on.
                            bool isError = false;
                            if (checkBox.IsChecked.GetValueOrDefault())
                            {
                                foreach (var item3 in deviceInfoViewModel.Groups)
                                {
                                    if (checkBoxIndex.ToString() == item3)
                                    {
                                        isError = true;
                                        break;
                                    }
                                }
                            }
                            if (checkBox.IsChecked == false)
                            {
                                isError = true;
                                foreach (var item3 in deviceInfoViewModel.Groups)
                                {
                                    if (checkBoxIndex.ToString() == item3)
                                    {
                                        isError = false;
                                        break;
                                    }
                                }
                            }


                            // A checkbox that disagrees with the stored groups leads to a
                            // confirmation; only the first such box is asked about before
                            // returning.
                            if (!isError)
                            {
                                // Declining keeps the user on tab 1; confirming switches to the
                                // clicked tab and records it.
                                if (CustomMessageBox.Show(LangHelper.Lang("lang2024111201"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")) != true)
                                {
                                    lastTabItemTag = 1;
                                    DcaTabControl.SelectedIndex = 1;
                                    return;
                                }
                                else
                                {
                                    DcaTabControl.SelectedIndex = currNum;
                                    lastTabItemTag = currNum;
                                    return;
                                }
                            }
                            checkBoxIndex++;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Any exception in the check is ignored without a message, and the tab is enabled
                // again here.
                item.IsEnabled = true;
            }
        }
    }
}
