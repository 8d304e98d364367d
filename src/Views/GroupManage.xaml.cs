/*
 * Shows the devices that have an address on the current channel in a grid. Each row holds
 * checkboxes for group numbers and lets the user read or write that device's group membership.
 * Reads go out through the ISendGroupManage instance. Replies arrive through a static delegate on
 * ReceiveGroupManage, which the constructor points at SetDeviceGroupManage, and that method
 * re-ticks the matching row from the device's Groups list. Writes turn checked boxes into
 * group-number strings by position, store them on the view model and send them. A side panel shows
 * each group's ETS module type and description.
 */
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.Model.EtsData;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// GroupManage.xaml 的交互逻辑
    /// </summary>
    public partial class GroupManage : Page
    {
        /// <summary>
        /// Sends both the group read requests and the group configuration writes used by every
        /// button handler below.
        /// </summary>
        readonly ISendGroupManage sendGroupManage;
        public GroupManage()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            this.sendGroupManage = new SendGroupManage();
            // The delegate is a static field, so this assignment replaces any handler set by an
            // earlier page instance; replies reach only the most recently constructed page.
            ReceiveGroupManage.delegateDeviceGroupManage = SetDeviceGroupManage;
        }

        private void GroupManage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible reloads the grid; hiding the page does nothing.
            if (!(bool)e.NewValue) return;
            DeviceGroup();
        }

        private RoutedEventHandler checkGroupsOnLoaded;

        public void DeviceGroup()
        {
            // Where is deferred, so the query runs again each time it is enumerated: by the grid
            // and again inside the idle callback below.
            var deviceInfoViewModels = CommonCacheMethod.DeviceInfos(GlobalDataViewModel.Instance.ChannelValue).Where(w => !string.IsNullOrEmpty(w.DeviceAddress));

            GroupManageDataGrid.ItemsSource = deviceInfoViewModels;
            // The handler of the previous call is replaced, so one is subscribed for the latest
            // device list. It queues the work at ApplicationIdle priority so that the grid has
            // generated its row containers before checkboxes are looked up.
            this.Loaded -= checkGroupsOnLoaded;
            checkGroupsOnLoaded = (ss, ee) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Every device is compared against every generated row, so the work grows with
                    // devices times rows.
                    foreach (DeviceInfoViewModel item in deviceInfoViewModels)
                    {
                        foreach (var row in GroupManageDataGrid.Items)
                        {
                            // Row virtualization is off, so every row has a generated
                            // container; ContainerFromItem returns null only before the rows
                            // are generated.
                            if (GroupManageDataGrid.ItemContainerGenerator.ContainerFromItem(row) is DataGridRow dataGridRow)
                            {
                                DeviceInfoViewModel deviceInfo = dataGridRow.Item as DeviceInfoViewModel;
                                if (deviceInfo != null && item.DeviceAddress == deviceInfo.DeviceAddress)
                                {
                                    List<CheckBox> checkBoxes = this.FindVisualChild<CheckBox>(dataGridRow);
                                    // num is the zero-based position of the checkbox in the row;
                                    // it is ticked when Groups contains num as a string, e.g.
                                    // Groups ["0","3"] ticks the first and fourth boxes.
                                    int num = 0;
                                    foreach (CheckBox ctl in checkBoxes)
                                    {
                                        ctl.IsChecked = false;
                                        foreach (var group in deviceInfo.Groups)
                                        {
                                            if (num.ToString() == group)
                                            {
                                                ctl.IsChecked = true;
                                                break;
                                            }
                                        }
                                        num++;
                                    }
                                }
                            }
                        }

                    }
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };
            // The handler runs on the page's next Loaded event, not immediately.
            this.Loaded += checkGroupsOnLoaded;

            // Refreshes the group side panel together with the grid.
            GroupInfoView();
        }

        /// <summary>
        /// Element names are one-based while the ETS lookup key is zero-based, e.g. i = 0 fills
        /// G1Type and G1Describe from key "0". Both texts are cleared first so a group with no
        /// module shows nothing from an earlier call; if either text element is missing, that group
        /// is skipped.
        /// </summary>
        private void GroupInfoView()
        {
            for (int i = 0; i < DcaConfiguration.GroupNumber; i++)
            {
                var G1Type = this.FindName($"G{i + 1}Type") as TextBlock;
                if (G1Type is null) continue;
                G1Type.Text = "";
                var G1Describe = this.FindName($"G{i + 1}Describe") as TextBlock;
                if (G1Describe is null) continue;
                G1Describe.Text = "";

                EtsModule etsModule = CommonCacheMethod.EtsDataGroupInfo($"{i}");
                ToolTip G1ToolTip = this.FindName($"G{i + 1}ToolTip") as ToolTip;
                // Tooltip and fill polygon are made visible by default and collapsed again below
                // when the group has no ETS module.
                G1ToolTip.Visibility = Visibility.Visible;
                Polygon polygon = this.FindName($"G{i + 1}Fill") as Polygon;
                polygon.Visibility = Visibility.Visible;
                if (etsModule == null)
                {
                    G1ToolTip.Visibility = Visibility.Collapsed;
                    polygon.Visibility = Visibility.Collapsed;
                }
                else
                {
                    G1Type.Text = $"{LangHelper.Lang("lang2025032401")} : {etsModule.ModuleInstance.UniqueType.ToString()}";
                    G1Describe.Text = $"{LangHelper.Lang("lang2024010901")} : {etsModule.ModuleInstance.Description}";
                }
            }
        }

        /// <summary>
        /// Runs on the receive path, so it marshals onto the UI thread with a synchronous Invoke
        /// that blocks the caller until done. Only the row whose DeviceAddress equals adr is
        /// touched, its boxes ticked from deviceInfo.Groups with the same position-to-group rule;
        /// rows without a generated container are skipped, and exceptions are logged, not rethrown.
        /// </summary>
        public void SetDeviceGroupManage(string groups, string adr)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var row in GroupManageDataGrid.Items)
                    {
                        if (GroupManageDataGrid.ItemContainerGenerator.ContainerFromItem(row) is DataGridRow dataGridRow)
                        {
                            DeviceInfoViewModel deviceInfo = dataGridRow.Item as DeviceInfoViewModel;
                            if (deviceInfo != null && adr == deviceInfo.DeviceAddress)
                            {
                                List<CheckBox> checkBoxes = this.FindVisualChild<CheckBox>(dataGridRow);
                                int num = 0;
                                foreach (CheckBox ctl in checkBoxes)
                                {
                                    ctl.IsChecked = false;
                                    foreach (var group in deviceInfo.Groups)
                                    {
                                        if (num.ToString() == group)
                                        {
                                            ctl.IsChecked = true;
                                            break;
                                        }
                                    }
                                    num++;
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }

        /// <summary>
        /// When no device has an address the message is shown, the loop runs over nothing and the
        /// grid is rebound to an empty list. Otherwise one read request is sent per device, and
        /// DT1NONSWITCH devices are disabled first.
        /// </summary>
        private void ReadAllGroup_Click(object sender, RoutedEventArgs e)
        {
            var deviceInfoViewModels = CommonCacheMethod.DeviceInfos(GlobalDataViewModel.Instance.ChannelValue).Where(w => !string.IsNullOrEmpty(w.DeviceAddress));

            if (!deviceInfoViewModels.Any())
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2025012007"));
            }
            foreach (DeviceInfoViewModel deviceInfo in deviceInfoViewModels)
            {
                if (deviceInfo.DeviceUniqueType == UniqueTypeEnum.DT1NONSWITCH)
                {
                    deviceInfo.IsEnabled = false;
                }
                sendGroupManage.AskDeviceGroupConfig(GlobalDataModel.GetSessionId, GlobalDataViewModel.Instance.ChannelValue,
                    deviceInfo.DeviceAddress, DeviceStaticType.ReadDaliBus);
            }
            GroupManageDataGrid.ItemsSource = deviceInfoViewModels;
        }

        /// <summary>
        /// For each row with a generated container, the checked positions become the group list,
        /// e.g. first and third boxes checked gives ["0","2"]. Groups is overwritten and one write
        /// is sent per row, including an empty list when nothing is checked. An exception stops the
        /// remaining rows; writes already sent stay sent.
        /// </summary>
        private void ConfigAllGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var row in GroupManageDataGrid.Items)
                {
                    if (GroupManageDataGrid.ItemContainerGenerator.ContainerFromItem(row) is DataGridRow dataGridRow)
                    {
                        DeviceInfoViewModel deviceInfo = dataGridRow.Item as DeviceInfoViewModel;
                        if (deviceInfo != null)
                        {
                            List<CheckBox> checkBoxes = this.FindVisualChild<CheckBox>(dataGridRow);
                            List<string> groups = new List<string>();
                            int num = 0;
                            foreach (CheckBox ctl in checkBoxes)
                            {
                                if (ctl.IsChecked.GetValueOrDefault())
                                {
                                    groups.Add(num.ToString());
                                }
                                num++;
                            }
                            deviceInfo.Groups = groups;
                            sendGroupManage.DeviceGroupConfig(GlobalDataViewModel.Instance.ChannelValue, deviceInfo.DeviceAddress, deviceInfo.EcgAddress, groups);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // Finds the grid row that hosts the clicked button and takes its bound device.
            var deviceInfo = DataGridRow.GetRowContainingElement(sender as Button).Item as DeviceInfoViewModel;

            if (deviceInfo == null)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2025012007"));
                return;
            }
            sendGroupManage.AskDeviceGroupConfig(GlobalDataModel.GetSessionId, GlobalDataViewModel.Instance.ChannelValue,
                deviceInfo.DeviceAddress, DeviceStaticType.ReadDaliBus);
        }

        /// <summary>
        /// Same position-to-group conversion as ConfigAllGroup, but for the single row containing
        /// the clicked button.
        /// </summary>
        private void ConfigButton_Click(object sender, RoutedEventArgs e)
        {
            var dataGridRow = DataGridRow.GetRowContainingElement(sender as Button);
            DeviceInfoViewModel deviceInfo = dataGridRow.Item as DeviceInfoViewModel;

            if (deviceInfo == null)
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2025012007"));
                return;
            }
            List<CheckBox> checkBoxes = this.FindVisualChild<CheckBox>(dataGridRow);
            List<string> groups = new List<string>();
            int num = 0;
            foreach (CheckBox ctl in checkBoxes)
            {
                if (ctl.IsChecked.GetValueOrDefault())
                {
                    groups.Add(num.ToString());
                }
                num++;
            }
            deviceInfo.Groups = groups;
            sendGroupManage.DeviceGroupConfig(GlobalDataViewModel.Instance.ChannelValue,
                deviceInfo.DeviceAddress, deviceInfo.EcgAddress, groups);
        }


        /// <summary>
        /// Searches depth-first, adding a parent before its descendants and children in index
        /// order; this order fixes which checkbox counts as which group. It returns an empty list
        /// rather than null when nothing matches.
        /// </summary>
        public List<T> FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            List<T> childList = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T) childList.Add((T)child);
                List<T> childOfchildList = FindVisualChild<T>(child);
                if (childOfchildList != null) childList.AddRange(childOfchildList);
            }
            return childList;
        }

        /// <summary>
        /// Re-raises the wheel event on the enclosing scroll viewer so the outer page scrolls
        /// instead of the grid. The event is marked handled even when no scroll viewer is found, so
        /// the grid never scrolls on its own.
        /// </summary>
        public void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = CommonMethod.FindParentScrollViewer(sender as UIElement);
            if (scrollViewer != null)
            {
                var wheel = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent
                };
                scrollViewer.RaiseEvent(wheel);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Opens the dialog modally; this handler blocks until it closes.
        /// </summary>
        private void BroadcastMulticastControl_Click(object sender, RoutedEventArgs e)
        {
            BroadcastMulticastControl window = new BroadcastMulticastControl(true)
            {
                Width = 600,
                Height = 350,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.ShowDialog();

        }

        /// <summary>
        /// The checkbox Tag holds a one-based group number and must parse as an integer; one is
        /// subtracted for the ETS key, e.g. Tag "5" looks up key "4". The box turns red when that
        /// group's module type differs from the device type, turns transparent when they match, and
        /// is left unchanged when the group has no module.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            DeviceInfoViewModel deviceInfo = checkBox.DataContext as DeviceInfoViewModel;
            if (checkBox == null)
            {
                return;
            }
            if (deviceInfo == null)
            {
                return;
            }
            EtsModule etsModule = CommonCacheMethod.EtsDataGroupInfo((int.Parse(checkBox.Tag.ToString()) - 1).ToString());
            if (etsModule == null)
            {
                return;
            }
            if (etsModule.ModuleInstance.UniqueType != deviceInfo.DeviceUniqueType)
            {
                checkBox.Background = Brushes.Red;
            }
            else
            {
                checkBox.Background = Brushes.Transparent;

            }
        }

        /// <summary>
        /// Unchecking always clears any type-mismatch highlight set by CheckBox_Checked.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            checkBox.Background = Brushes.Transparent;
        }
    }
}
