/*
 * Shows fault diagnosis for every cached device that has an address, plus combined counts and
 * percentages. Page load (only while the grid is empty) and the refresh button both call DataInit
 * to clear rows and counters, then send one status request per device. Replies arrive through the
 * static ReceiveDeviceManage delegate, which the constructor points at RefreshData. RefreshData
 * adds or updates a grid row and recalculates the viewModel totals that the page binds to as its
 * DataContext. The grid can be written out as CSV, and wheel scrolling over it is passed on to the
 * enclosing ScrollViewer.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Models.ViewModel.DeviceManage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// Diagnosis.xaml 的交互逻辑
    /// </summary>
    public partial class Diagnosis : Page
    {
        private readonly ISendDeviceManage sendDeviceManage=null;
        /// <summary>
        /// Grid source; RefreshData adds each new row here and to DiagnosisAllList together, and
        /// DataInit clears both.
        /// </summary>
        public ObservableCollection<DiagnosisViewModel> DiagnosisList = new ObservableCollection<DiagnosisViewModel>();
        public ObservableCollection<DiagnosisViewModel> DiagnosisAllList = new ObservableCollection<DiagnosisViewModel>();
        /// <summary>
        /// Combined counters across all replies, bound as DataContext; the constructor replaces
        /// this initializer's instance before binding.
        /// </summary>
        public DiagnosisStatisticsViewModel viewModel = new DiagnosisStatisticsViewModel();
        /// <summary>
        /// One entry per channel: the first reply on a channel adds a clone of viewModel, and later
        /// replies on that channel copy the current combined counters into the entry.
        /// </summary>
        public List<DiagnosisStatisticsViewModel> viewModels = new List<DiagnosisStatisticsViewModel>();
        public Diagnosis()
        {
            InitializeComponent();
            sendDeviceManage = new SendDeviceManage();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            // Plain assignment, so the most recently built Diagnosis page is the only one
            // receiving replies.
            ReceiveDeviceManage.delegateDeviceDiagnosis = new ReceiveDeviceManage.DelegateDeviceDiagnosis(RefreshData);
            DiagnosisListDataGrid.ItemsSource = DiagnosisList;
            viewModel = new DiagnosisStatisticsViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// Queries only on first show: if rows already exist, returning to the page keeps them
        /// instead of clearing and asking again.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (DiagnosisList.Count > 0)
            {
                return;
            }
            DataInit();
            var deviceList = CommonCacheMethod.DeviceInfos();
            foreach (DeviceInfoViewModel item in deviceList)
            {
                if (string.IsNullOrEmpty(item.DeviceAddress))
                {
                    continue;
                }
                // Results come back asynchronously through RefreshData, one row per replying
                // device.
                sendDeviceManage.DeviceStatus(item.Channel, item.DeviceAddress, DeviceStaticType.Control, 3);
            }
        }
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            DataInit();
            var deviceList = CommonCacheMethod.DeviceInfos();
            // With an empty cache the message is shown and the loop below sends nothing.
            if (deviceList.Count() == 0)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024092511"));
            }
            foreach (DeviceInfoViewModel item in deviceList)
            {
                if (string.IsNullOrEmpty(item.DeviceAddress))
                {
                    continue;
                }
                sendDeviceManage.DeviceStatus(item.Channel, item.DeviceAddress, DeviceStaticType.Control, 3);
            }
        }
        /// <summary>
        /// Dispatcher.Invoke waits for the clear to finish, so the lists and counters are empty
        /// before the caller goes on to send status requests.
        /// </summary>
        public void DataInit()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                #region 数据初始化
                DiagnosisList.Clear();
                DiagnosisAllList.Clear();
                viewModels.Clear();
                viewModel.Total = 0;
                viewModel.FaultCount = 0;
                viewModel.TotalPercent = 0;
                viewModel.LampTotal = 0;
                viewModel.LampFaultCount = 0;
                viewModel.LampPercent = 0;
                viewModel.AmperiteTotal = 0;
                viewModel.AmperiteFaultCount = 0;
                viewModel.AmperiteFaultPercent = 0;
                #endregion
            });

        }
        /// <summary>
        /// Fail codes: "0" gives Normal in green, "1" a lamp fault, "2" an Amperite fault, and "3"
        /// both, counting two faults. Any other value leaves the row marked Fault in red with no
        /// fault counted.
        /// </summary>
        private void RefreshData(string fail, string workTime, string chal, string adr)
        {
            // Rows and counters change only on the UI thread, where DataInit clears them.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() => RefreshData(fail, workTime, chal, adr));
                return;
            }
            // Matches an existing row by channel and "A"-prefixed address. A repeated reply
            // takes back the row's earlier counts and updates the row in place.
            var model = DiagnosisList.FirstOrDefault(f => f.Channel == chal && f.DeviceName == "A" + adr);
            if (model == null)
            {
                model = new DiagnosisViewModel();
            }
            else
            {
                viewModel.LampTotal -= 1;
                viewModel.AmperiteTotal -= 1;
                // Example: a row first reported as "3" added 2 to FaultCount; a later "0" reply
                // for it subtracts those 2 along with its lamp and Amperite totals, then adds the
                // totals back, leaving the counts as if only the new reply had arrived.
                if (!string.IsNullOrEmpty(model.LampFault))
                {
                    viewModel.FaultCount--;
                    viewModel.LampFaultCount--;
                }
                if (!string.IsNullOrEmpty(model.AmperiteFault))
                {
                    viewModel.FaultCount--;
                    viewModel.AmperiteFaultCount--;
                }
                model.LampFault = "";
                model.AmperiteFault = "";
            }

            #region 数据赋值
            model.RefreshTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var cachedDevice = CommonCacheMethod.DeviceInfo(chal, adr);
            model.Description = (cachedDevice?.DeviceUniqueType).ToDescriptionString();
            model.DeviceName = "A" + adr;
            model.Channel = chal;
            // Channel "0" gets one label and every other channel value gets the other.
            model.ChannelName = chal == "0" ? LangHelper.Lang("lang2024010201") : LangHelper.Lang("lang2024010202");
            // workTime must be an integer string, or int.Parse throws.
            model.WorkTime = int.Parse(workTime);
            // Fault and red are the default, replaced only when fail is "0".
            model.Result = "Fault";
            model.ResultColour = "red";
            if (fail == "0")
            {
                model.Result = "Normal";
                model.ResultColour = "green";
                model.LampFault = "";
            }
            else if (fail == "3")
            {
                viewModel.FaultCount += 2;
                viewModel.LampFaultCount++;
                viewModel.AmperiteFaultCount++;
                model.LampFault = DeviceFaultStatusEnum.LampFault.ToDescriptionString();
                model.AmperiteFault = DeviceFaultStatusEnum.AmperiteFault.ToDescriptionString();
            }
            else if (fail == "1")
             {
                viewModel.FaultCount++;
                viewModel.LampFaultCount++;
                model.LampFault = DeviceFaultStatusEnum.LampFault.ToDescriptionString();
            }
            else if (fail == "2")
            {
                viewModel.FaultCount++;
                viewModel.AmperiteFaultCount++;
                model.AmperiteFault = DeviceFaultStatusEnum.AmperiteFault.ToDescriptionString();
            }
            // Every listed device counts one lamp and one ballast, so Total is twice the device
            // count. Example: 4 devices with one fault of type 3 give FaultCount 2, Total 8,
            // TotalPercent 25.
            viewModel.LampTotal += 1;
            viewModel.LampPercent = Percent(viewModel.LampFaultCount, viewModel.LampTotal);
            viewModel.AmperiteTotal += 1;
            viewModel.AmperiteFaultPercent = Percent(viewModel.AmperiteFaultCount, viewModel.AmperiteTotal);
            viewModel.Total = viewModel.LampTotal + viewModel.AmperiteTotal;
            viewModel.TotalPercent = Percent(viewModel.FaultCount, viewModel.Total);
            // Records the channel of the latest reply, which decides which viewModels entry is
            // updated below.
            viewModel.Channel = chal;
            #endregion

            Application.Current.Dispatcher.Invoke(() =>
            {
                // A row found by the lookup above is already in the list and was changed in place,
                // so only new rows are added.
                if (!DiagnosisList.Contains(model))
                {
                    DiagnosisList.Add(model);
                    DiagnosisAllList.Add(model);
                }
                var existingViewModel = viewModels.FirstOrDefault(f => f.Channel == chal);
                if (existingViewModel != null)
                {
                    existingViewModel.Total = viewModel.Total;
                    existingViewModel.FaultCount = viewModel.FaultCount;
                    existingViewModel.TotalPercent = viewModel.TotalPercent;
                    existingViewModel.LampTotal = viewModel.LampTotal;
                    existingViewModel.LampFaultCount = viewModel.LampFaultCount;
                    existingViewModel.LampPercent = viewModel.LampPercent;
                    existingViewModel.AmperiteTotal = viewModel.AmperiteTotal;
                    existingViewModel.AmperiteFaultCount = viewModel.AmperiteFaultCount;
                    existingViewModel.AmperiteFaultPercent = viewModel.AmperiteFaultPercent;
                }
                else
                {

                    viewModels.Add(viewModel.Clone());
                }
            });
        }

        /// <summary>
        /// 计算百分数
        /// </summary>
        /// <returns></returns>
        public float Percent(float sub, float den)
        {
            if (den == 0)
            {
                return 0;
            }
            return (float)Math.Round(float.Parse(((sub / den).ToString("F4"))) * 100, 2);
        }

        /// <summary>
        /// Saves the rows currently in DiagnosisList as CSV: a fixed header, then one comma-joined
        /// line per row in grid order. Field values are written as they are, without quoting.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // 创建 SaveFileDialog 对象
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                // 设置文件过滤器
                Filter = "CSV Files (*.csv)|*.csv",
                // 设置默认的文件扩展名
                FileName = "Diagnosis.csv",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            };
            if (dialog.ShowDialog() == true)
            {
                var saveName = dialog.FileName;
                var list = new List<string>
                {
                    "时间,所属通道,设备,设备描述,结果,工作时长(H),灯具故障,镇流器故障"
                };
                foreach (DiagnosisViewModel item in DiagnosisList)
                {
                    var content = $"{item.RefreshTime},{item.ChannelName},{item.DeviceName},{item.Description},{item.Result},{item.WorkTime},{item.LampFault},{item.AmperiteFault}";
                    list.Add(content);
                }

                try
                {
                    // WriteAllLines replaces an existing file of that name; any write error is
                    // shown as a message instead of being raised.
                    System.IO.File.WriteAllLines(saveName, list.ToArray());
                    MessageBox.Show("CSV文件已保存");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Without this, the grid would take wheel events and the outer page would not scroll while
        /// the pointer is over it. The event is marked handled even when no parent ScrollViewer is
        /// found, so the grid never scrolls by wheel.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // 查找父级 ScrollViewer
            var scrollViewer = CommonMethod.FindParentScrollViewer(sender as UIElement);
            if (scrollViewer != null)
            {
                // 转发滚轮事件
                var newEventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent
                };
                scrollViewer.RaiseEvent(newEventArg);
            }

            // 标记事件已处理，防止 DataGrid 自身滚动
            e.Handled = true;
        }

    }
}
