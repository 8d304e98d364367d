/*
 * Shows the sensor cards of both channels as an 8x8 grid per channel and lets the user drag one
 * card onto another cell to swap their ECG name, type and address. It also drives the gateway
 * commands for syncing, initialising, importing and sending the sensor layout. CreateCardTemplate
 * rebuilds the shared GlobalDataModel.DeviceSensorInfos bag, which the other handlers read or
 * replace. A drag runs in a fixed order: left button down captures the mouse and opens a snapshot
 * popup, then preview moves clamp that popup and track the target cell in upRow and upColumn, and
 * finally button up or mouse leave closes the popup and performs the swap.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views.SensorDetail;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// DeviceSensorList.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSensorList : Page
    {
        /// <summary>
        /// 应用下发
        /// </summary>
        private readonly ISendDeviceManage sendDeviceManage;

        private readonly ISendSystemManage sendSystemManage;
        private UIElement draggedElement;//始终保持选中的控件
        /// <summary>
        /// Floating snapshot of the dragged card; it exists only between button down and button up,
        /// and is null at any other time.
        /// </summary>
        private Popup tmpPopup;

        /// <summary>
        /// 鼠标是否按下
        /// </summary>
        bool isDown = false;

        /// <summary>
        /// 鼠标按下的位置
        /// </summary>
        Point downPosition = new Point(0, 0);

        /// <summary>
        /// 鼠标按下位置的控件的宽高
        /// </summary>
        double downY = 0;

        /// <summary>
        /// Width of the grabbed card; together with downY it shrinks the area the popup may move in
        /// so the whole card stays over the grid.
        /// </summary>
        double downX = 0;

        /// <summary>
        /// 鼠标按下的控件的行列值
        /// </summary>
        int upRow = 0;

        /// <summary>
        /// upRow and upColumn hold the cell currently under the cursor during a drag and become the
        /// drop cell on release.
        /// </summary>
        int upColumn = 0;

        /// <summary>
        /// 规定被拖动控件移动的时候透明度降低为0.3，目的是使用户知道被拖动的控件再移动
        /// </summary>
        double moveOpacity = 0.3;

        /// <summary>
        /// 鼠标点击时的行列值
        /// </summary>
        int dowRow = 0;

        int dowColumn = 0;

        public DeviceSensorList()
        {
            sendDeviceManage = new SendDeviceManage();
            sendSystemManage = new SendSystemManage();
            // The handler is stored in a static field by plain assignment, so each newly
            // constructed page replaces the handler of any earlier one.
            ReceiveDeviceManage.delegateDeviceClashAddress = DeviceClashAddress;
            // Must run before CreateCardTemplate, which sets the ItemsSource of ItemsControlCard,
            // an element that only exists after the XAML is loaded.
            InitializeComponent();
            CreateCardTemplate();
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
        }

        /// <summary>
        /// 动态创建卡片
        /// </summary>
        private void CreateCardTemplate()
        {
            // Cached cards of both channels are read first so the channel that is not being shown
            // can keep its existing cards while the bag is rebuilt.
            var allSensorInfos = CommonCacheMethod.SensorInfos(ChannelNumberEnum.Chan1.IntToString());
            var allSensorInfos2 = CommonCacheMethod.SensorInfos(ChannelNumberEnum.Chan2.IntToString());
            // Replacing the bag drops every card held before; only what is re-added below
            // survives.
            GlobalDataModel.DeviceSensorInfos = new ConcurrentBag<DeviceSensorInfoViewModel>();
            // For the channel that is not currently selected, its cached cards are carried over
            // unchanged, sorted by No from high to low.
            if (ChannelNumberEnum.Chan1.IntToString() != GlobalDataViewModel.Instance.ChannelValue)
            {
                allSensorInfos = allSensorInfos.OrderByDescending(o => o.No);
                foreach (var sensor in allSensorInfos)
                {
                    GlobalDataModel.DeviceSensorInfos.Add(sensor);
                }
            }
            if (ChannelNumberEnum.Chan2.IntToString() != GlobalDataViewModel.Instance.ChannelValue)
            {
                allSensorInfos2 = allSensorInfos2.OrderByDescending(o => o.No);
                foreach (var sensor in allSensorInfos2)
                {
                    GlobalDataModel.DeviceSensorInfos.Add(sensor);
                }
            }
            // Cards are numbered from 63 down to 0 while row and column run from 7 down to 0, so
            // No always equals row * 8 + column; for example row 2, column 3 gets No 19.
            int no = 63;
            for (int i = 7; i >= 0; i--)
            {
                for (int j = 7; j >= 0; j--)
                {
                    var module1 = CommonCacheMethod.EtsDataSensorInfo(ChannelNumberEnum.Chan1.IntToString(), no.ToString());
                    // When the ETS data has a module for this number, its sensor type and address
                    // are used; otherwise the type is Unknown and the ECG address defaults to the
                    // card number as text.
                    var sensor1 = new DeviceSensorInfoViewModel()
                    {
                        No = no,
                        Column = j,
                        Row = i,
                        DeviceType = SensorTypeEnum.Unknown,
                        DeviceStatus = SensorStatusEnum.Unknown,
                        EcgType = module1 == null || module1.ModuleInstance == null ? SensorTypeEnum.Unknown : module1.ModuleInstance.SensorType,
                        EcgAddress = module1 == null || module1.ModuleInstance == null ? no.ToString() : module1.ModuleInstance.No,

                    }.Clone();
                    sensor1.Channel = 0.ToString();
                    sensor1.ViewCardStatus();
                    // The selected channel always gets new blank cards, replacing what it held;
                    // the other channel gets them only when its cache was empty.
                    if (ChannelNumberEnum.Chan1.IntToString() == GlobalDataViewModel.Instance.ChannelValue || !allSensorInfos.Any())
                    {
                        GlobalDataModel.DeviceSensorInfos.Add(sensor1);
                    }
                    var module2 = CommonCacheMethod.EtsDataSensorInfo(ChannelNumberEnum.Chan2.IntToString(), no.ToString());
                    var sensor2 = new DeviceSensorInfoViewModel()
                    {
                        No = no,
                        Column = j,
                        Row = i,
                        DeviceType = SensorTypeEnum.Unknown,
                        DeviceStatus = SensorStatusEnum.Unknown,
                        EcgType = module2 == null || module2.ModuleInstance == null ? SensorTypeEnum.Unknown : module2.ModuleInstance.SensorType,
                         EcgAddress = module2 == null || module2.ModuleInstance == null ? no.ToString() : module2.ModuleInstance.No,

                    }.Clone();
                    sensor2.Channel = 1.ToString();
                    sensor2.ViewCardStatus();
                    // Same rule as for the first channel, applied to the second channel's cache.
                    if (ChannelNumberEnum.Chan2.IntToString() == GlobalDataViewModel.Instance.ChannelValue || !allSensorInfos2.Any())
                    {
                        GlobalDataModel.DeviceSensorInfos.Add(sensor2);
                    }
                    no--;
                }
            }
            // The grid binds to the list returned by the cache helper after the bag has been
            // filled.
            ItemsControlCard.ItemsSource = CommonCacheMethod.SensorInfos();
        }

        /// <summary>
        /// 所有控件的透明度设置
        /// </summary>
        /// <param name="opacity"></param>
        private void SetOpacity(double opacity)
        {
            // draggedElement holds the card element grabbed on mouse down; before any drag it is null and
            // nothing is dimmed.
            Grid temp = draggedElement as Grid;
            // The grabbed element must be the card's Grid; if the press landed on something else,
            // no card is dimmed.
            if (draggedElement == null || temp == null) return;
            DeviceSensorInfoViewModel tempData = temp.DataContext as DeviceSensorInfoViewModel;
            var groups = ItemsControlCard.ItemContainerGenerator;
            foreach (var item in ItemsControlCard.Items)
            {
                UIElement u = groups.ContainerFromItem(item) as UIElement;
                // Cards are matched by No, so every card whose number differs from the grabbed one
                // gets the given opacity, and the grabbed card keeps its own.
                if ((item as DeviceSensorInfoViewModel).No != tempData?.No) u.Opacity = opacity;
            }
        }

        /// <summary>
        /// 鼠标控件经过的位置的其他控件的透明度修改
        /// </summary>
        private void SetOpacity(double opacity, int oldNo, int row, int column)
        {
            var groups = ItemsControlCard.ItemContainerGenerator;
            foreach (var item in ItemsControlCard.Items)
            {
                UIElement u = groups.ContainerFromItem(item) as UIElement;
                var deviceSensor = (item as DeviceSensorInfoViewModel);
                // Keeps the grabbed card and the card in the target cell fully opaque and dims the
                // rest, which marks where a release would drop.
                if (deviceSensor.No == oldNo || (deviceSensor.Row == row && deviceSensor.Column == column))
                    u.Opacity = 1;
                else u.Opacity = opacity;
            }
        }

        //点击控件按下事件
        private void Element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
        }

        //双击控件按下事件
        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event comes from the card's Border; its child Grid carries the card's view model
            // as DataContext.
            Border temp = sender as Border;
            var childTemp = (temp.Child as Grid);
            // Capturing the mouse keeps move and button-up events coming to this element while the
            // cursor is outside the card.
            draggedElement = (UIElement)e.Source;
            //UI控件捕获鼠标对象
            draggedElement.CaptureMouse();
            //构建popup
            DeviceSensorInfoViewModel info = childTemp.DataContext as DeviceSensorInfoViewModel;
            //如果有设置透明度的话就改变
            SetOpacity(moveOpacity);
            // The popup is opened at the card's own screen position, so the snapshot first appears
            // exactly over the card.
            CreatePopup(draggedElement, e);
            isDown = true;
            // Cursor offset inside the card, subtracted from the screen position on each move.
            downPosition = e.GetPosition(temp);
            // The card's size sets how far the popup may travel before its far edge would pass the
            // grid's edge.
            downY = temp.ActualHeight;
            downX = temp.ActualWidth;
            // Start cell and target cell both begin as the pressed card's cell, so a release
            // without movement matches them and swaps nothing.
            dowRow = info.Row;
            //row
            dowColumn = info.Column;
            //column
            upRow = info.Row;
            //row
            upColumn = info.Column;
        }

        //双击控件移动事件
        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a pressed card, or after the drag has ended and the popup was
            // discarded, are ignored.
            if (!isDown) return;
            if (tmpPopup == null) return;
            var screenPosition = ItemsControlCard.PointToScreen(new Point(0, 0));
            //编辑区的屏幕坐标
            var mousePoint = e.GetPosition(this);
            //当前鼠标的位置基于editorCanvas
            var mouseAbsolutelyPoint = PointToScreen(mousePoint);
            //当前鼠标的绝对位置

            var temp = (sender as Border);
            double parentWidth = ItemsControlCard.ActualWidth;
            //编辑区的宽
            double parentHeight = ItemsControlCard.ActualHeight;
            // Vertical clamp example: grid top at screen Y 100, grid height 640 and card height 80
            // give a range of 100 to 660. A cursor at Y 700 grabbed 30 pixels down gives 670, so
            // the popup stops at 660. A value exactly on a bound matches none of the branches and
            // leaves the offset unchanged.
            double mouseRealY = mouseAbsolutelyPoint.Y - downPosition.Y;
            double parentRealY = screenPosition.Y;
            double parentRealY1 = screenPosition.Y + parentHeight - downY;
            //将移动的控件限制在编辑区
            if (parentRealY < mouseRealY && mouseRealY < parentRealY1)
            {
                // The grab offset is subtracted above so the card stays under the cursor at the
                // point where it was picked up, not with its corner jumping to the cursor.
                tmpPopup.VerticalOffset = mouseRealY;
            }
            else if (mouseRealY > parentRealY1)
            {
                tmpPopup.VerticalOffset = parentRealY1;
            }
            else if (mouseRealY < parentRealY)
            {
                tmpPopup.VerticalOffset = parentRealY;
            }
            // The same clamp is applied horizontally, using the card width and the grid's left
            // edge.
            double mouseRealX = mouseAbsolutelyPoint.X - downPosition.X;
            double parentRealX = screenPosition.X;
            double parentRealX1 = screenPosition.X + parentWidth - downX;
            if (parentRealX < mouseRealX && mouseRealX < parentRealX1)
            {
                tmpPopup.HorizontalOffset = mouseRealX;
            }
            else if (mouseRealX > parentRealX1)
            {
                tmpPopup.HorizontalOffset = parentRealX1;
            }
            else if (mouseRealX < parentRealX)
            {
                tmpPopup.HorizontalOffset = parentRealX;
            }
            // The drop cell is taken from the cursor position, not the popup's corner, so the cell
            // under the pointer is the one that will receive the card.
            MousePoint(mousePoint);
            DeviceSensorInfoViewModel curSensorInfo = temp.DataContext as DeviceSensorInfoViewModel;
            // Redrawn on every move so the highlighted target follows the cursor.
            SetOpacity(moveOpacity, curSensorInfo.No, upRow, upColumn);
        }

        /// <summary>
        /// 根据鼠标位置计算放置的行列值
        /// </summary>
        /// <param name="mousePoint"></param>
        private void MousePoint(Point mousePoint)
        {
            // The height of the first row of the Grid that holds ItemsControlCard is subtracted
            // from Y, so Y is measured from below that row; X is used as given.
            RowDefinition rd = (VisualTreeHelper.GetParent(ItemsControlCard) as Grid).RowDefinitions[0];
            //根据鼠标的位置和UI控件的显示界面矩形的实际大小来进行调整位置
            double mouseX = mousePoint.X;
            //鼠标位置X
            double mouseY = mousePoint.Y - rd.ActualHeight;
            //鼠标的真实位置
            double canvasW = ItemsControlCard.ActualWidth;
            //移动界面的宽度
            double canvasH = ItemsControlCard.ActualHeight;
            //移动界面的高度
            if (mouseX < 0) mouseX = 0;
            // Clamping to the grid keeps the computed cell between 0 and 7 even when the cursor
            // leaves the cards.
            if (mouseX > canvasW) mouseX = canvasW;
            if (mouseY < 0) mouseY = 0;
            if (mouseY > canvasH) mouseY = canvasH;
            // The grid is split into 8 equal columns and 8 equal rows, matching the 8x8 layout
            // built by CreateCardTemplate.
            double unitW = canvasW / 8;
            double unitH = canvasH / 8;
            Console.WriteLine($"鼠标:{mouseX}  {mouseY}");
            //为符合显示要求的业务逻辑
            double tempX = mouseX / unitW;
            double tempY = mouseY / unitH;
            Console.WriteLine($"行列:{tempX}  {tempY}");
            // Example: a width of 800 and a height of 640 give cells of 100 by 80, so a point at
            // 350, 170 becomes column 3, row 2. A point on the far edge gives 8, which is capped
            // to 7.
            upColumn = (int)tempX > 7 ? 7 : (int)tempX;
            upRow = (int)tempY > 7 ? 7 : (int)tempY;
        }

        /// <summary>
        /// 鼠标离开控件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isDown) return;//当不属于双击事件范围的时候不触发双击事件抬起代码。
            // Leaving the card while the button is held ends the drag as a drop at the last
            // tracked cell; the release logic does not use the event arguments, so null is passed.
            Element_MouseLeftButtonUp(sender, null);
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        private void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Returning when no drag is active lets both button up and mouse leave call this
            // handler without running the drop twice.
            if (draggedElement == null) return;
            isDown = false;
            // The popup is closed and detached from its content before anything else, so it
            // disappears even when the drop lands on the start cell.
            if (tmpPopup != null)
            {
                tmpPopup.IsOpen = false;
                tmpPopup.Child = null;
                tmpPopup = null;
            }
            // Restores full opacity on every card but the grabbed one, which was never dimmed.
            SetOpacity(1);
            //去除鼠标捕获到的对象
            draggedElement.ReleaseMouseCapture();
            // The drag has ended: a later release without a press on a card does nothing.
            draggedElement = null;
            var tempBorder = (sender as Border);
            //当前放置的对象
            DeviceSensorInfoViewModel curSensorInfo = tempBorder.DataContext as DeviceSensorInfoViewModel;
            // A copy of the dragged card's values is taken before they are overwritten, so the
            // drop card can receive the originals.
            DeviceSensorInfoViewModel tempSensorInfo = curSensorInfo.Clone();
            // The cleanup above has already run, so returning here leaves no drag state behind.
            if (upRow == dowRow && upColumn == dowColumn)
            {
                //位置未变化
                return;
            }
            //与拖拽后的对象进行交换
            DeviceSensorInfoViewModel dropSensor = GlobalDataModel.DeviceSensorInfos.FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.Row == upRow && f.Column == upColumn);
            // The target is looked up in the shared bag by the selected channel and the tracked
            // cell. Only the ECG name, type and address are swapped; the device fields stay with
            // their cells.
            curSensorInfo.EcgName = dropSensor.EcgName;
            curSensorInfo.EcgType = dropSensor.EcgType;
            curSensorInfo.EcgAddress = dropSensor.EcgAddress;
            curSensorInfo.ViewCardStatus();
            // The drop card receives the dragged card's original values from the copy, not the
            // ones just overwritten.
            dropSensor.EcgName = tempSensorInfo.EcgName;
            dropSensor.EcgType = tempSensorInfo.EcgType;
            dropSensor.EcgAddress = tempSensorInfo.EcgAddress;
            dropSensor.ViewCardStatus();
        }

        /// <summary>
        /// 构建popup控件
        /// </summary>
        /// <param name="dragElement"></param>
        /// <param name="e"></param>
        private void CreatePopup(Visual dragElement, MouseButtonEventArgs e)
        {
            // Each drag gets a new popup; the previous one was discarded on release.
            tmpPopup = new Popup();
            Border border = new Border();
            border.Margin = new Thickness(0, 0, 8, 8);
            //右边栏占据8的位置
            DropShadowEffect mDropShadowEffect = new DropShadowEffect();
            mDropShadowEffect.Opacity = 1;
            mDropShadowEffect.Color = Color.FromArgb(100, 0, 0, 0);
            border.Effect = mDropShadowEffect;
            Rectangle rectangle = new Rectangle();
            // The rectangle takes the card's rendered size so the snapshot matches it one to one.
            rectangle.Width = ((FrameworkElement)dragElement).ActualWidth;
            rectangle.Height = ((FrameworkElement)dragElement).ActualHeight;
            // A VisualBrush paints the live card, so the popup mirrors the card's current look
            // rather than a fixed image.
            VisualBrush brush = new VisualBrush(dragElement);
            rectangle.Fill = brush;
            border.Child = rectangle;
            tmpPopup.Child = border;
            //设置popup显示在鼠标按下绝对位置
            Point screenPosition = dragElement.PointToScreen(new Point(0, 0));
            // Transparency is allowed so the area around the card, including the semi-transparent
            // shadow, is not drawn as an opaque block.
            tmpPopup.AllowsTransparency = true;
            // Offsets are the screen coordinates from PointToScreen, the same kind of values the
            // move handler writes.
            tmpPopup.HorizontalOffset = screenPosition.X;
            tmpPopup.VerticalOffset = screenPosition.Y;
            tmpPopup.IsOpen = true;
        }

        /// <summary>
        /// Called from the receive layer when address clashes are reported; the window is created
        /// inside Dispatcher.Invoke because WPF windows must be made on the UI thread.
        /// </summary>
        private void DeviceClashAddress(ObservableCollection<EtsEcgModel> value, bool isFlashing)
        {
            try
            {
                // Invoke is synchronous and ShowDialog is modal, so the calling thread waits until
                // the user closes the clash window.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClashAddressBox clashAddressBox = new ClashAddressBox(value, isFlashing);
                    clashAddressBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    clashAddressBox.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error($@"【异常信息】{ex}");
            }
        }

        /// <summary>
        /// 同步网关
        /// </summary>
        private void SynchronismGateway_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is cleared or sent unless the user confirms.
                if (!CustomMessageBox.Show(LangHelper.Lang("lang2025051501"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault()) return;
                // Cached ETS data is cleared and the cards are rebuilt, which resets the selected
                // channel to blank cards before the gateway is asked again.
                GlobalDataModel.EtsDataInfos.Clear();
                CreateCardTemplate();
                GlobalDataModel.DeviceClashAddress = new ObservableCollection<EtsEcgModel>();
                // Requests go out in this order: ECG sensor types, group types, the device list
                // with argument "0", then the ECG address map. This method does not wait for any
                // reply.
                sendDeviceManage.EtsDatabaseEcgType(DeviceStaticType.Sensor);
                sendDeviceManage.EtsDatabaseGroupType();
                //设备列表
                sendDeviceManage.AskDeviceList(GlobalDataViewModel.Instance.ChannelValue, "0", DeviceStaticType.Sensor);

                //发起地址映射查询
                sendDeviceManage.AskEcgAddressMap(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.Sensor);
            }
            catch (Exception ex)
            {
                LogUtil.Error($@"【异常信息】{ex}");
            }
        }

        /// <summary>
        /// 同步所有设备
        /// </summary>
        private void SynchronismDaliBus_Click(object sender, RoutedEventArgs e)
        {
            if (!CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault()) return;
            // The clash list is replaced before syncing so entries from an earlier run are not
            // kept.
            GlobalDataModel.DeviceClashAddress = new ObservableCollection<EtsEcgModel>();
            SynchronismDaliBusEvent();
        }

        private void SynchronismDaliBusEvent()
        {
            // Only the device address, name, status and type are cleared; the ECG mapping on each
            // card stays, and each card's display is refreshed before the sync request is sent.
            foreach (var r in CommonCacheMethod.SensorInfos())
            {
                r.DeviceAddress = null;
                r.DeviceName = null;
                r.DeviceStatus = SensorStatusEnum.Unknown;
                r.DeviceType = SensorTypeEnum.Unknown;
                r.ViewCardStatus();
            }
            // The request is sent without waiting, so right after this call the cards show cleared
            // device fields.
            sendDeviceManage.SynDeviceBaseInfo(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.Sensor);
        }

        /// <summary>
        /// 初始化总线
        /// </summary>
        private void InitBus_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault())
            {
                // The work runs on a thread-pool task so the blocking request and the two-second
                // pause do not freeze the UI.
                Task.Run(() =>
                {
                    // Only a true result starts the loading view and the follow-up sync; a false
                    // result ends the task with no message.
                    var result = sendDeviceManage.InitAskDeviceAddress(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.DeviceInitBus, DeviceStaticType.Sensor);
                    if (result)
                    {
                        GlobalDataViewModel.Instance.SynLoadingView = true;
                        GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                        // Waits 2 seconds after the init before reading the bus again. Unlike the
                        // sync button, the clash list is not reset here.
                        Thread.Sleep(2000);
                        SynchronismDaliBusEvent();
                        GlobalDataViewModel.Instance.SynLoadingView = false;
                    }
                });
            }
        }

        /// <summary>
        /// 初始化无地址
        /// </summary>
        private void InitNoAddress_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")).GetValueOrDefault())
            {
                Task.Run(() =>
                {
                    // Same flow as InitBus_Click, but asks for DeviceInitNoAddress.
                    var result = sendDeviceManage.InitAskDeviceAddress(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.DeviceInitNoAddress, DeviceStaticType.Sensor);
                    if (result)
                    {
                        GlobalDataViewModel.Instance.SynLoadingView = true;
                        GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                        Thread.Sleep(2000);
                        SynchronismDaliBusEvent();
                        GlobalDataViewModel.Instance.SynLoadingView = false;
                    }
                });
            }
        }

        /// <summary>
        /// 导入配置文件
        /// </summary>
        private void DeviceInfoImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = $"{LangHelper.Lang("lang2024042601")}(*.json)" + "|*.json";
            bool? dialogResult = ofd.ShowDialog();
            if (dialogResult != true) return;
            string file = ofd.FileName;
            // The chosen path must contain "SensorConfiguration.json" anywhere; for example
            // D:\backup\SensorConfiguration.json is accepted, while D:\sensors.json is rejected
            // with a warning.
            if (!file.Contains("SensorConfiguration.json"))
            {
                MessageBoxHelper.Warn(LangHelper.Lang("lang2024112001"));
                return;
            }
            try
            {
                // Read and parse errors go to the catch; because the assignment happens only after
                // deserialization, a failed parse leaves the current cards in place.
                var content = File.ReadAllText(file);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The imported list replaces the whole bag, so the cards of both channels become
                // what the file holds.
                GlobalDataModel.DeviceSensorInfos = new ConcurrentBag<DeviceSensorInfoViewModel>(new ConcurrentBag<DeviceSensorInfoViewModel>(serializer.Deserialize<List<DeviceSensorInfoViewModel>>(content)));
                foreach (var r in CommonCacheMethod.SensorInfos())
                {
                    r.ViewCardStatus();
                }
                // ItemsSource is reassigned so the grid shows the cards from the new bag.
                ItemsControlCard.ItemsSource = CommonCacheMethod.SensorInfos();
                MessageBoxHelper.Info(LangHelper.Lang("lang2024050501"));
            }
            catch (Exception ex)
            {
                MessageBoxHelper.Error(ex.Message);
            }
        }

        /// <summary>
        /// 应用下发
        /// </summary>
        private void SendConfig_Click(object sender, RoutedEventArgs e)
        {
            var res = CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502"));
            if (!res.GetValueOrDefault()) return;
            // Both strings get a leading "|" per entry, for example "|3|17" for two devices.
            string daliAddress = "";
            string ecgAddress = "";
            // Every card adds one ECG entry, falling back to its own No when it has none; only
            // cards with a device address add to the DALI list.
            foreach (var r in CommonCacheMethod.SensorInfos())
            {
                if (!string.IsNullOrEmpty(r.DeviceAddress)) daliAddress += "|" + r.DeviceAddress;
                var temp = string.IsNullOrEmpty(r.EcgAddress) ? r.No.ToString() : r.EcgAddress;
                ecgAddress += "|" + temp;
            }
            // Example: ECG entries 5, 2 and 5 give "|5|2|5", whose split yields "", "5", "2", "5";
            // "5" appears twice, so duplicates are found. The single leading empty element alone
            // never counts as a duplicate.
            bool hasDuplicates = ecgAddress.Split('|').GroupBy(x => x).Any(g => g.Count() > 1);
            if (hasDuplicates)
            {
                ecgAddress = "";
                // With duplicates, the whole map is replaced by 0 up to DcaConfiguration.EcgNumber
                // minus 1 in order, so the user's mapping is dropped rather than partly sent.
                for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
                {
                    ecgAddress += "|" + i;
                }
            }

            // The ECG map is sent before the DALI address list.
            sendDeviceManage.EcgAddressMap(GlobalDataViewModel.Instance.ChannelValue, ecgAddress, DeviceStaticType.Sensor);
            sendDeviceManage.DeviceAddressListConfig(GlobalDataViewModel.Instance.ChannelValue, daliAddress, DeviceStaticType.Sensor);
        }

        /// <summary>
        /// 实时状态
        /// </summary>
        private void MenuItem_Detail_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var temp = menuItem.DataContext as DeviceSensorInfoViewModel;
            // A menu item without a card, or a card with no device address, shows a notice instead
            // of the detail window.
            if (temp == null || string.IsNullOrEmpty(temp.DeviceAddress))
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024090401"));
                return;
            }
            // The detail window gets a new view model with the card's address, type description,
            // status and current brightness at the moment of opening.
            DeviceSensorDetail deviceSensor = new DeviceSensorDetail(new DeviceSensorDetailViewModel() { SensorAddress = temp.DeviceAddress, SensorTypeDescription = temp.DeviceType.ToDescriptionString(), SensorStatus = temp.DeviceStatus, Brightness = temp.CurrentBrightness });
            deviceSensor.Title =LangHelper.Lang("lang2024073101")+" "+ temp.DeviceAddress;
            deviceSensor.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            deviceSensor.ShowDialog();
        }

        /// <summary>
        /// Runs without a confirmation prompt, unlike the sync and init buttons.
        /// </summary>
        private void SynchronismEtsData_Click(object sender, RoutedEventArgs e)
        {
            // Passes the shared device list with three fixed flags; what they select is defined by
            // EtsCommonMethod.
            EtsCommonMethod.QueryEtsDataInfos(GlobalDataModel.devices, true, true, false);
        }
    }
}
