/*
 * Shows the device cards of the selected gateway channel as an 8×8 grid bound to ItemsControlCard
 * and drives the gateway from them. The card list lives in the shared
 * GlobalDataModel.DeviceControllers bag: CreateCardTemplate, the JSON import and the sync handlers
 * rebuild or reset it, and the other handlers edit cards looked up through CommonCacheMethod.
 * Context-menu handlers open modal windows or send commands through sendDeviceManage. The mouse
 * handlers share the drag fields. A press starts a drag that a release ends by swapping ECG data
 * between two cells, and a second press within 300 ms opens a detail page instead. InitializeData
 * also routes voltage and address-clash callbacks from the receive side to this page.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views.DeviceDetail;
using DaliGatewayConfiguration.Views.Selector;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// DeviceGroupList.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceGroupList : Page
    {
        public static DeviceGroupList deviceGroupList;
        /// <summary>
        /// Every handler that talks to the gateway uses this sender. The constructor creates it
        /// before any card or handler exists.
        /// </summary>
        private readonly ISendDeviceManage sendDeviceManage;
        /// <summary>
        /// InitializeData must run after InitializeComponent, because CreateCardTemplate assigns
        /// ItemsControlCard.ItemsSource and that control only exists once the XAML is loaded.
        /// </summary>
        public DeviceGroupList()
        {
            sendDeviceManage = new SendDeviceManage();
            InitializeComponent();
            InitializeData();
            //加载本地语言差异文件
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
        }

        /// <summary>
        /// Rebuilds GlobalDataModel.DeviceControllers from scratch. For each of the two channels
        /// that is not the selected one, the existing cards are kept and copied in by descending
        /// No. Blank placeholder cards with ECG data are then built for all 64 slots. A placeholder
        /// is added for the selected channel, or for the other channel only when that channel had
        /// no existing cards. Both channel lists are read before the bag is replaced on the next
        /// step.
        /// </summary>
        private void CreateCardTemplate()
        {
            var viewData1 = CommonCacheMethod.DeviceInfos(ChannelNumberEnum.Chan1.IntToString());
            var viewData2 = CommonCacheMethod.DeviceInfos(ChannelNumberEnum.Chan2.IntToString());


            GlobalDataModel.DeviceControllers = new ConcurrentBag<DeviceInfoViewModel>();
            if (ChannelNumberEnum.Chan1.IntToString() != GlobalDataViewModel.Instance.ChannelValue)
            {
                viewData1 = viewData1.OrderByDescending(o => o.No);
                foreach (var data in viewData1)
                {
                    GlobalDataModel.DeviceControllers.Add(data);
                }
            }
            if (ChannelNumberEnum.Chan2.IntToString() != GlobalDataViewModel.Instance.ChannelValue)
            {
                viewData2 = viewData2.OrderByDescending(o => o.No);
                foreach (var data in viewData2)
                {
                    GlobalDataModel.DeviceControllers.Add(data);
                }
            }
            // No runs from 63 down to 0 while row i and column j both count down from 7, so No =
            // row*8 + column. For example, (7,7) gives 63, (7,0) gives 56, (6,7) gives 55 and
            // (2,3) gives 19.
            var no = 63;
            for (int i = 7; i >= 0; i--)
            {
                for (int j = 7; j >= 0; j--)
                {
                    // If the lookup has no ModuleInstance, the card gets type DT, colour and
                    // unique type Unknown, and EcgAddress set to the slot number as text.
                    var etsData = CommonCacheMethod.EtsDataEcgInfo(ChannelNumberEnum.Chan1.IntToString(), no.ToString());

                    var temp = new DeviceInfoViewModel
                    {
                        No = no,
                        Column = j,
                        Row = i,
                        DeviceType = DeviceTypeEnum.DT,
                        DeviceColourType = ColourTypeEnum.Unknown,
                        DeviceUniqueType = UniqueTypeEnum.Unknown,
                        EcgUniqueType = etsData?.ModuleInstance == null ? UniqueTypeEnum.Unknown : etsData.ModuleInstance.UniqueType,
                        EcgType = etsData?.ModuleInstance == null ? DeviceTypeEnum.DT : etsData.ModuleInstance.Type,
                        EcgcColourType = etsData?.ModuleInstance == null ? ColourTypeEnum.Unknown : etsData.ModuleInstance.ColourType,
                        EcgAddress = etsData?.ModuleInstance == null ? no.ToString() : etsData.ModuleInstance.No,
                    };
                    // The channel is set on the clone, and ViewCardStatus is called only after
                    // every field is in place.
                    temp = temp.Clone();
                    temp.Channel = ChannelNumberEnum.Chan1.IntToString();
                    temp.ViewCardStatus();
                    // The selected channel always receives the placeholder. Channel 1 only
                    // receives it when it is not selected and none of its own cards were found.
                    if (ChannelNumberEnum.Chan1.IntToString() == GlobalDataViewModel.Instance.ChannelValue || !viewData1.Any())
                    {
                        GlobalDataModel.DeviceControllers.Add(temp);

                    }

                    // Same construction as above, but the ETS lookup and the resulting card belong
                    // to channel 2.
                    etsData = CommonCacheMethod.EtsDataEcgInfo(ChannelNumberEnum.Chan2.IntToString(), no.ToString());


                    var temp1 = new DeviceInfoViewModel
                    {
                        No = no,
                        Column = j,
                        Row = i,
                        DeviceType = DeviceTypeEnum.DT,
                        DeviceColourType = ColourTypeEnum.Unknown,
                        DeviceUniqueType = UniqueTypeEnum.Unknown,
                        EcgUniqueType = etsData?.ModuleInstance == null ? UniqueTypeEnum.Unknown : etsData.ModuleInstance.UniqueType,
                        EcgType = etsData?.ModuleInstance == null ? DeviceTypeEnum.DT : etsData.ModuleInstance.Type,
                        EcgcColourType = etsData?.ModuleInstance == null ? ColourTypeEnum.Unknown : etsData.ModuleInstance.ColourType,
                        EcgAddress = etsData?.ModuleInstance == null ? no.ToString() : etsData.ModuleInstance.No,

                    };

                    temp1 = temp1.Clone();
                    temp1.Channel = ChannelNumberEnum.Chan2.IntToString();
                    temp1.ViewCardStatus();
                    // Same rule for channel 2: placeholders are added only when it is selected or
                    // has no existing cards.
                    if (ChannelNumberEnum.Chan2.IntToString() == GlobalDataViewModel.Instance.ChannelValue || !viewData2.Any())
                    {
                        GlobalDataModel.DeviceControllers.Add(temp1);
                    }
                    no -= 1;
                }
            }

            // The grid is bound to DeviceInfos() with no channel argument, after the bag has been
            // filled.
            this.ItemsControlCard.ItemsSource = CommonCacheMethod.DeviceInfos();
        }

        /// <summary>
        /// Walks the visual tree under root depth-first and calls action on every descendant of
        /// type T. It keeps descending below matches too. root itself is not tested.
        /// </summary>
        private static void FindVisualChildren<T>(DependencyObject root, Action<T> action) where T : FrameworkElement
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                if (child is T result)
                {
                    action(result);
                }
                FindVisualChildren(child, action);
            }
        }

        /// <summary>
        /// Toggles the switch state: ON becomes OFF and any other value becomes ON. The cached card
        /// is updated before the "swh" command is sent with the card's channel, address and colour
        /// type. The menu item Tag must resolve to a cached card.
        /// </summary>
        private void MenuItem_Switch_Click(object sender, RoutedEventArgs e)
        {
            var device = CommonCacheMethod.DeviceInfo((sender as MenuItem).Tag.ToString());
            //控制远程控制开关
            var switchValue = device.SwitchStatus == DeviceSwitchEnum.ON ? DeviceSwitchEnum.OFF : DeviceSwitchEnum.ON;
            device.SwitchStatus = switchValue;
            sendDeviceManage.DeviceControl(device.Channel, device.DeviceAddress, device.DeviceColourType.IntToString(), "swh", switchValue.IntToString(), DeviceStaticType.Control);
        }




        /// <summary>
        /// Opens a modal colour picker for the card named by the menu Tag. It returns quietly when
        /// no cached card matches. The dialog model carries the selected channel, the device
        /// address, the unique type and the last colour decoded from CurrentColour.
        /// </summary>
        private void MenuItem_Colour_Click(object sender, RoutedEventArgs e)
        {
            var tag = (sender as MenuItem).Tag;
            var device = CommonCacheMethod.DeviceInfo(tag?.ToString());
            if (device == null)
            {
                return;
            }
            var ColourData = new ColourModel()
            {
            };

            // This replaces the empty model created just above with the colour decoded from the
            // card's stored value.
            ColourData = CommonMethod.Colour(device.CurrentColour);



            var colourData = new ShowDialogModel()
            {
                IsVisibility = Visibility.Visible,
                Chl = GlobalDataViewModel.Instance.ChannelValue.ToString(),
                Adr = device.DeviceAddress?.ToString(),
                DeviceType = device.DeviceUniqueType,
                LastTimeColourVal = ColourData
            };
            // The window Tag is "channel,tag", the same format the colour-temperature dialog uses.
            var window = new Window()
            {
                Width = 350,
                Height = 300,
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Tag = $"{GlobalDataViewModel.Instance.ChannelValue},{tag}"
            };

            // RGB and RGBW share the RGB picker, XY devices get the XY picker, and the remaining
            // types get neither.
            if (device.DeviceUniqueType == UniqueTypeEnum.RGBW || device.DeviceUniqueType == UniqueTypeEnum.RGB)
            {
                var ColorPickerRgb = new ColorPickerRgb(colourData);
                window.Content = ColorPickerRgb;
                ColorPickerRgb.colorValueChanged += (ColourModel color) =>
                {
                };
            }
            else if (device.DeviceUniqueType == UniqueTypeEnum.XY)
            {
                // LastTimeColourVal is the same object as ColourData, since its members are set
                // through the property. Dividing by DcaConfiguration.XyConvertValue therefore
                // rescales the stored X and Y in place before the picker sees them.
                colourData.LastTimeColourVal.ColorX = ColourData.ColorX / DcaConfiguration.XyConvertValue;
                colourData.LastTimeColourVal.ColorY = ColourData.ColorY / DcaConfiguration.XyConvertValue;
                var ColorPickerXY = new ColorPickerXY(colourData);
                window.Content = ColorPickerXY;
                ColorPickerXY.colorValueChanged += (ColourModel color) =>
                {
                };
            }
            window.ShowDialog();
        }

        /// <summary>
        /// 颜色温度计
        /// </summary>
        private void MenuItem_ColourTemperature_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal colour-temperature dialog. The device lookup is null-tolerant, but Adr
            // and the Tag text need a non-null menu Tag.
            var tag = (sender as MenuItem).Tag;
            var device = CommonCacheMethod.DeviceInfo(tag.ToString());
            var ColourTemperatureData = new ShowDialogModel()
            {
                IsVisibility = Visibility.Visible,
                Chl = GlobalDataViewModel.Instance.ChannelValue.ToString(),
                Adr = tag.ToString(),
                LastTimeColorTemperatureVal = device?.CurrentColourTemperature,
                // A card missing from the cache, or a limit that is not a number, takes the default.
                MinColorTemperatureVal = int.TryParse(device?.MinPhyColourTemperature, out int minPhy) ? minPhy : DcaConfiguration.MinColourTemperatureValue,
                MaxColorTemperatureVal = int.TryParse(device?.MaxPhyColourTemperature, out int maxPhy) ? maxPhy : DcaConfiguration.MaxColourTemperatureValue
            };
            var ColourTemperature = new ColourTemperature(ColourTemperatureData);
            var window = new Window();
            window.Content = ColourTemperature;
            window.Width = 350;
            window.Height = 200;
            window.WindowStyle = WindowStyle.SingleBorderWindow;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Title = "";
            window.Tag = $"{GlobalDataViewModel.Instance.ChannelValue},{tag}";
            ColourTemperature.colorTemperatureChanged += (string v, Color color) =>
            {
            };
            window.ShowDialog();
        }

        /// <summary>
        /// 亮度控制计
        /// </summary>
        private void MenuItem_Brightness_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var tag = menuItem.Tag;
            var device = CommonCacheMethod.DeviceInfo(tag.ToString());
            var BrightnessData = new ShowDialogModel()
            {
                IsVisibility = Visibility.Visible,
                Chl = GlobalDataViewModel.Instance.ChannelValue.ToString(),
                Adr = tag.ToString(),
                LastTimeBrightnessVal = device.CurrentBrightness
            };
            var Brightness = new Brightness(BrightnessData);
            var window = new Window()
            {
                Content = Brightness,
                Width = 350,
                Height = 250,
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = ""
            };

            window.ShowDialog();
        }

        /// <summary>
        /// Opens the address-change window with the card's current DeviceAddress, or null when no
        /// cached card matches the Tag.
        /// </summary>
        private void MenuItem_Modify_Click(object sender, RoutedEventArgs e)
        {
            var window = new UpdateAddressWindow(CommonCacheMethod.DeviceInfo((sender as MenuItem).Tag.ToString())?.DeviceAddress)
            {
                Width = 350,
                Height = 280,
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.ShowDialog();
        }

        #region  鼠标拖动交换位置
        /// <summary>
        /// 正在拖动的元素
        /// </summary>
        UIElement draggedElement;

        /// <summary>
        /// Opacity of every other card while a drag is in progress.
        /// </summary>
        double moveOpacity = 0.3; //移动单位
                                  //弹出框对象
        Popup tmpPopup;

        //鼠标拖动标志位
        bool isDown;
        /// <summary>
        /// Pointer offset inside the pressed card. It is subtracted from the screen position, so
        /// the popup keeps the point where the card was grabbed.
        /// </summary>
        Point downPosition = new Point(0, 0);
        /// <summary>
        /// Width and height of the pressed card at press time. They bound how far the popup may
        /// move.
        /// </summary>
        double downY;
        double downX;
        /// <summary>
        /// The target cell under the pointer. MousePoint updates it on every move, and the release
        /// handler swaps with the card found there.
        /// </summary>
        int upRow;
        int upColumn;
        /// <summary>
        /// The cell where the drag started. A release whose target equals this cell does not swap
        /// anything.
        /// </summary>
        int dowRow;
        int dowColumn;
        /// <summary>
        /// Returns the fixed grey 192,192,192 on every call.
        /// </summary>
        public Color GetRandomColor()
        {
            return Color.FromRgb(192, 192, 192);
        }

        //设置所有辅助控件的透明度
        private void SetOpacity(double opacity)
        {
            // Dims every card except the dragged one, which is matched by No. Nothing happens when
            // no Grid is being dragged. Calling it with 1 restores all cards.
            Grid draggedGrid = draggedElement as Grid;
            if ((draggedElement == null) || (draggedGrid == null))
            {
                return;
            }
            DeviceInfoViewModel _deviceEntity = draggedGrid.DataContext as DeviceInfoViewModel;
            var container = ItemsControlCard.ItemContainerGenerator;
            foreach (DeviceInfoViewModel _item in ItemsControlCard.Items)
            {
                UIElement _element = container.ContainerFromItem(_item) as UIElement;

                if (_item.No != _deviceEntity?.No)
                {
                    _element.Opacity = opacity;
                }



            }
        }

        /// <summary>
        /// Keeps the card numbered oldNo and the card at (row, column) fully opaque and dims every
        /// other card. For example, dragging card 19 over cell (4,5) leaves 19 and the card in row
        /// 4, column 5 visible.
        /// </summary>
        private void SetOpacity(double opacity, int oldNo, int row, int column)
        {

            var container = ItemsControlCard.ItemContainerGenerator;
            foreach (DeviceInfoViewModel _item in ItemsControlCard.Items)
            {
                UIElement _element = container.ContainerFromItem(_item) as UIElement;

                if (_item.No == oldNo || (_item.Row == row && _item.Column == column))
                {
                    _element.Opacity = 1;
                }
                else
                {
                    _element.Opacity = opacity;
                }
            }
        }
        /// <summary>
        /// Set on every press and cleared 300 ms later on a pool thread. A press that finds it
        /// still true is treated as a double click.
        /// </summary>
        bool isMouseDoubleDown = false;
        /// <summary>
        /// Right presses are ignored. A second left press within 300 ms ends any drag and opens the
        /// detail page for the card. A card with no device type or no address gets no page. The
        /// page shown depends on the unique type.
        /// </summary>
        private void Element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
            if (isMouseDoubleDown)
            {

                var temp = (sender as Border).DataContext as DeviceInfoViewModel;
                var No = temp.No;
                // The cached card is looked up by the card number, not by the menu Tag that other
                // handlers use.
                var widgetData = CommonCacheMethod.DeviceInfo(No.ToString());

                //鼠标拖动结束
                if (tmpPopup != null)
                {
                    tmpPopup.IsOpen = false;
                    tmpPopup.Child = null;
                }
                tmpPopup = null;
                // Ends the drag before anything else, which closes the popup, restores opacity and
                // releases the capture.
                Element_MouseLeftButtonUp(sender, e);
                if (temp.DeviceUniqueType.IsNothing())
                {
                    return;
                }
                if (String.IsNullOrEmpty(temp.DeviceAddress))
                {
                    return;
                }
                var uniqueType = temp.EcgUniqueType;
                if (!temp.DeviceUniqueType.IsNothing())
                {
                    uniqueType = temp.DeviceUniqueType;
                }
                // With no cached card, a minimal view model is built from the clicked card.
                // Otherwise the live brightness, temperature and colour of the clicked card are
                // copied into the cached one.
                if (widgetData == null)
                {
                    widgetData = new DeviceInfoViewModel
                    {
                        Channel = GlobalDataViewModel.Instance.ChannelValue,
                        DeviceAddress = temp.DeviceAddress,
                        DeviceType = temp.DeviceType,
                        DeviceColourType = temp.DeviceColourType,
                    };
                }
                else
                {
                    widgetData.CurrentBrightness = temp.CurrentBrightness;
                    widgetData.CurrentColourTemperature = temp.CurrentColourTemperature;
                    widgetData.CurrentColour = temp.CurrentColour;
                }

                // A new frame replaces whatever the detail area held, so only one detail page is
                // shown at a time.
                var frame = new Frame()
                {
                    Name = "MainFrame",
                    NavigationUIVisibility = NavigationUIVisibility.Hidden
                };
                if (DeviceDetailFrame.Children.Count > 0)
                {
                    DeviceDetailFrame.Children.Clear();
                }
                DeviceDetailFrame.Children.Add(frame);
                // RGB and RGBW share one page. XY, CW, LED and RELAY each have their own page. Any
                // other type leaves the new frame empty.
                switch (uniqueType)
                {

                    case UniqueTypeEnum.RGB:
                    case UniqueTypeEnum.RGBW:
                        var deviceRgbDetail = new DeviceRgbDetail(widgetData);
                        frame.NavigationService.Navigate(deviceRgbDetail);
                        break;

                    case UniqueTypeEnum.XY:
                        var deviceXyDetail = new DeviceXyDetail(widgetData);
                        frame.NavigationService.Navigate(deviceXyDetail);
                        break;

                    case UniqueTypeEnum.CW:
                        var deviceTemperatureDetail = new DeviceTemperatureDetail(widgetData);
                        frame.NavigationService.Navigate(deviceTemperatureDetail);
                        break;

                    case UniqueTypeEnum.LED:
                        var deviceBrightnessDetail = new DeviceBrightnessDetail(widgetData);
                        frame.NavigationService.Navigate(deviceBrightnessDetail);
                        break;

                    case UniqueTypeEnum.RELAY:
                        var relayDetail = new RelayDetail(widgetData);
                        frame.NavigationService.Navigate(relayDetail);
                        break;

                    default:
                        break;
                }
            }


            // Every press, single or double, restarts the window. The flag is cleared 300 ms after
            // this press.
            isMouseDoubleDown = true;
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(300);
                isMouseDoubleDown = false;
            });
        }

        /// <summary>
        /// 鼠标左击
        /// </summary>
        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            // A press that comes while a drag is active and the double-click window is open only
            // clears isDown. The double-click path then handles the card and no new drag starts.
            if (isDown && isMouseDoubleDown)
            {
                isDown = false;
                return;
            }

            Border currentCard = sender as Border;
            Grid currentGrid = currentCard.Child as Grid;
            draggedElement = e.Source as UIElement;
            // The capture keeps mouse events flowing to the pressed element while the pointer is
            // over other cards.
            draggedElement.CaptureMouse();
            //数据
            DeviceInfoViewModel _entity = currentGrid.DataContext as DeviceInfoViewModel;
            SetOpacity(moveOpacity); //设置辅助元素透明度

            //创建拖放对象显示轮廓
            CreatePopup(draggedElement, e);
            // The target cell starts equal to the origin cell, so a release without any movement
            // is a no-op.
            isDown = true;
            downPosition = e.GetPosition(currentCard);
            downY = currentCard.ActualHeight;
            downX = currentCard.ActualWidth;
            dowRow = _entity.Row;
            dowColumn = _entity.Column;
            upRow = _entity.Row;
            upColumn = _entity.Column;
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>                             
        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves only matter while a drag is active and its popup still exists.
            if (!isDown)
            {
                return;
            }
            if (tmpPopup == null)
            {
                return;
            }
            //主窗口对象（窗口起点）
            Point PositionMainWin = ItemsControlCard.PointToScreen(new Point(0.0, 0.0));
            //获取窗体当前位置
            var PositionCurrentPoint = e.GetPosition(this);
            // 将元素的坐标转换为屏幕的坐标
            Point screenPoint = this.PointToScreen(PositionCurrentPoint);
            Border currentBorder = sender as Border;

            //拖动范围内边界处理begin
            double dropW = ItemsControlCard.ActualWidth;
            double dropH = ItemsControlCard.ActualHeight;
            // The popup's top edge (pointer less the grab offset) is clamped between the top of
            // the grid and the grid height minus one card height, so the image never leaves the
            // card area.
            double moveY = screenPoint.Y - downPosition.Y;
            // For example, with the grid top at screen y 100, a grid height of 800 and a card
            // height of 100, the allowed top edge is 100 to 800. A moveY of 850 is held at 800,
            // and 40 is held at 100. A value exactly on a bound changes nothing.
            double winY = PositionMainWin.Y;
            double winMaxY = PositionMainWin.Y + dropH - downY;
            if (winY < moveY && moveY < winMaxY)
            {
                tmpPopup.VerticalOffset = moveY;
            }
            else if (moveY > winMaxY)
            {
                tmpPopup.VerticalOffset = winMaxY;
            }
            else if (moveY < winY)
            {
                tmpPopup.VerticalOffset = winY;
            }

            //计算当前位置时要注意，拖放元素的实际X坐标是鼠标指针位置X轴坐标-鼠标与拖放元素的位置downX
            double moveX = screenPoint.X - downPosition.X;
            // The horizontal clamp works the same way, with the grid's left edge, width and the
            // card width.
            double winX = PositionMainWin.X;
            double winMaxX = PositionMainWin.X + dropW - downX;
            if (winX < moveX && moveX < winMaxX)
            {
                tmpPopup.HorizontalOffset = moveX;
            }
            else if (moveX > winMaxX)
            {
                tmpPopup.HorizontalOffset = winMaxX;
            }
            else if (moveX < winX)
            {
                tmpPopup.HorizontalOffset = winX;
            }
            //拖动范围内边界处理end
            MousePoint(PositionCurrentPoint);
            var data = currentBorder.DataContext as DeviceInfoViewModel;
            SetOpacity(moveOpacity, data.No, upRow, upColumn);

        }

        /// <summary>
        /// Converts a page-relative pointer position into the grid cell under it. The height of row
        /// 0 of the card grid's parent is subtracted first, so that parent must be a Grid. Both
        /// coordinates are clamped to the grid and then divided into eight equal bands.
        /// </summary>
        private void MousePoint(Point mousePoint)
        {
            var rowDefinition = (VisualTreeHelper.GetParent(ItemsControlCard) as Grid).RowDefinitions[0];
            var x = mousePoint.X;
            var y = mousePoint.Y - rowDefinition.ActualHeight;
            var dropW = ItemsControlCard.ActualWidth;
            var dropH = ItemsControlCard.ActualHeight;
            if (x < 0)
            {
                x = 0;
            }
            if (x > dropW)
            {
                x = dropW;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y > dropH)
            {
                y = dropH;
            }
            var widthSpacing = dropW / (8);
            var heightSpacing = dropH / (8);
            Console.WriteLine($"鼠标:{x}  {y}");
            var column = x / widthSpacing;
            var row = y / heightSpacing;
            Console.WriteLine($"行列:{column}  {row}");
            // Truncation picks the band. A pointer exactly on the right or bottom edge gives 8,
            // which is capped to 7. For example, with a width of 800 each band is 100 wide: x 350
            // gives column 3 and x 800 gives column 7.
            upColumn = (int)column > 7 ? 7 : (int)column;
            upRow = (int)row > 7 ? 7 : (int)row;
        }
        /// <summary>
        /// 鼠标离开
        /// </summary>
        private void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a card during a drag ends the drag as if the button were released, with the
            // card that was left as the sender.
            if (!isDown)
            {
                return;
            }
            Element_MouseLeftButtonUp(sender, null);
        }

        /// <summary>
        /// 鼠标左键释放
        /// </summary>
        private void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //当拖拽结束后移除已经拖拽的轮廓  
            if (draggedElement == null)
            {
                // With no dragged element there is no drag to end. This also makes a second
                // release after a finished drag a no-op.
                return;
            }
            if (!isDown)
            {
                // A release with no active drag is ignored during the double-click window.
                if (isMouseDoubleDown)
                {
                    return;
                }
            }
            //处理鼠标左键拖动部分begin
            isDown = false; //鼠标抬起，标志位为false
            // The popup is closed and detached before the opacity and the capture are restored.
            if (tmpPopup != null)
            {
                tmpPopup.IsOpen = false;
                tmpPopup.Child = null;
                tmpPopup = null;
            }

            SetOpacity(1);
            draggedElement.ReleaseMouseCapture(); //释放鼠标
            // The drag has ended: a later release without a press on a card does nothing.
            draggedElement = null;
            //处理鼠标左键拖动部分end


            Border droppedBorder = sender as Border;
            // The clone is taken before currentData is overwritten, and the values that dropData
            // receives are read from it.
            var currentData = droppedBorder.DataContext as DeviceInfoViewModel;
            var currentOriginalData = currentData.Clone();



            #region 交换代码

            if (upRow == dowRow && upColumn == dowColumn)
            {
                return;
            }
            // The target is the card of the selected channel at the target cell.
            var dropData = GlobalDataModel.DeviceControllers.FirstOrDefault(f => f.Channel == GlobalDataViewModel.Instance.ChannelValue && f.Row == upRow && f.Column == upColumn);

            // Cards with the same EcgName are not swapped.
            if (dropData.EcgName == currentData.EcgName)
            {
                return;
            }
            // Only the ECG fields move between the two cells. The unique type is recomputed from
            // type and colour rather than copied, and the Device* fields stay with their cells.
            currentData.EcgName = dropData.EcgName;
            currentData.EcgType = dropData.EcgType;
            currentData.EcgcColourType = dropData.EcgcColourType;
            currentData.EcgAddress = dropData.EcgAddress;
            currentData.EcgUniqueType = EnumTypeToUniqueType.TypeToUnique(currentData.EcgType, currentData.EcgcColourType);
            currentData.EcgImage = dropData.EcgImage;
            currentData.EcgDescription = dropData.EcgDescription;
            currentData.ViewCardStatus();

            dropData.EcgName = currentOriginalData.EcgName;
            dropData.EcgType = currentOriginalData.EcgType;
            dropData.EcgcColourType = currentOriginalData.EcgcColourType;
            dropData.EcgAddress = currentOriginalData.EcgAddress;
            dropData.EcgUniqueType = EnumTypeToUniqueType.TypeToUnique(dropData.EcgType, dropData.EcgcColourType);
            dropData.EcgImage = currentOriginalData.EcgImage;
            dropData.EcgDescription = currentOriginalData.EcgDescription;
            dropData.ViewCardStatus();



            #endregion
        }

        /// <summary>
        /// 拖放时显示跟随鼠标的图像
        /// </summary>
        /// <param name="dragElement"></param>
        /// <param name="e"></param>
        private void CreatePopup(Visual dragElement, MouseButtonEventArgs e)
        {
            // Builds the drag image: a rectangle sized to the element and painted with a
            // VisualBrush of it, wrapped in a border with a soft black shadow. The 8-unit right
            // and bottom margin leaves room for the shadow, and AllowsTransparency lets that
            // margin show through. The popup opens at the element's screen position.
            tmpPopup = new Popup();
            Border border = new Border()
            {
                Margin = new Thickness(0.0, 0.0, 8.0, 8.0)
            };
            DropShadowEffect dropShadowEffect = new DropShadowEffect()
            {
                Opacity = 1,
                Color = Color.FromArgb(100, 0, 0, 0)
            };
            border.Effect = dropShadowEffect;



            Rectangle rectangle = new Rectangle();
            rectangle.Width = ((FrameworkElement)dragElement).ActualWidth;
            rectangle.Height = ((FrameworkElement)dragElement).ActualHeight;
            VisualBrush visualBrush = new VisualBrush(dragElement);
            rectangle.Fill = visualBrush;
            border.Child = rectangle;
            tmpPopup.Child = border;


            var sources = dragElement.PointToScreen(new Point(0, 0));

            tmpPopup.AllowsTransparency = true;
            // 设置开始时弹出框的位置为拖动元素的屏幕位置
            double originalX = sources.X;
            tmpPopup.HorizontalOffset = originalX;
            double originalY = sources.Y;
            tmpPopup.VerticalOffset = originalY;
            tmpPopup.IsOpen = true;
        }
        #endregion  鼠标拖动交换位置


        /// <summary>
        /// Points two static receive-side delegates at this instance, so later voltage and
        /// address-clash notifications reach the most recently created page. EtsStatus is set to
        /// Success before the cards are built.
        /// </summary>
        private void InitializeData()
        {
            ReceiveSystemManage.delegateCurrentVoltage = new ReceiveSystemManage.DelegateCurrentVoltage(SetCurrentVoltage);
            ReceiveDeviceManage.delegateDeviceClashAddress = new ReceiveDeviceManage.DelegateDeviceClashAddress(DeviceClashAddress);
            GlobalDataViewModel.Instance.EtsStatus = ReceiveAckEnum.Success;
            CreateCardTemplate();
        }


        /// <summary>
        /// After confirmation, clears the ETS data, rebuilds the cards and resets the clash list.
        /// It then requests, in order, the ECG type database, the group types, the device list
        /// starting at "0" and the ECG address map for the selected channel. Any exception is
        /// logged and not shown to the user.
        /// </summary>
        private void SynchronismGateway_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(CustomMessageBox.Show(LangHelper.Lang("lang2025051501"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502") ) ?? false))
                {
                    return;
                }
                GlobalDataModel.EtsDataInfos.Clear();
                this.CreateCardTemplate();
                GlobalDataModel.DeviceClashAddress = new ObservableCollection<EtsEcgModel>();

                sendDeviceManage.EtsDatabaseEcgType(DeviceStaticType.Control);
                sendDeviceManage.EtsDatabaseGroupType();

                sendDeviceManage.AskDeviceList(GlobalDataViewModel.Instance.ChannelValue, "0", DeviceStaticType.Control);

                sendDeviceManage.AskEcgAddressMap(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.Control);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }
        private void SynchronismDaliBus_Click(object sender, RoutedEventArgs e)
        {
            if (!(CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")) ?? false))
            {
                return;
            }
            SynchronismDaliBusEvent();
        }
        /// <summary>
        /// Resets every card's device fields (address, name, status, types) and keeps its ECG data
        /// and position. It then asks the gateway to resend the channel's base device info.
        /// Exceptions are logged.
        /// </summary>
        private void SynchronismDaliBusEvent()
        {

            try
            {
                GlobalDataModel.DeviceClashAddress = new ObservableCollection<EtsEcgModel>();


                foreach (var item in CommonCacheMethod.DeviceInfos())
                {
                    item.DeviceAddress = null;
                    item.DeviceName = null;
                    item.DeviceStatus = DeviceStatusEnum.NORMAL;
                    item.DeviceType = DeviceTypeEnum.DT;
                    item.DeviceColourType = ColourTypeEnum.Unknown;
                    item.DeviceUniqueType = UniqueTypeEnum.Unknown;
                    item.ViewCardStatus();
                }
                sendDeviceManage.SynDeviceBaseInfo(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.Control);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }
        /// <summary>
        /// Runs the bus initialisation request on a pool thread. Only when the request returns true
        /// does it show loading, wait two seconds and reset and resync the cards, then clear
        /// SynLoadingView.
        /// </summary>
        private void InitBus_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")) ?? false)
            {
                Task.Run(() =>
                {
                    var res = sendDeviceManage.InitAskDeviceAddress(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.DeviceInitBus, DeviceStaticType.Control);

                    if (res)
                    {
                        GlobalDataViewModel.Instance.SynLoadingView = true;
                        GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                        System.Threading.Thread.Sleep(1000 * 2);
                        SynchronismDaliBusEvent();
                        GlobalDataViewModel.Instance.SynLoadingView = false;
                    }
                });
            }
        }

        /// <summary>
        /// Same as InitBus_Click except for the DeviceInitNoAddress request type.
        /// </summary>
        private void InitNoAddress_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502")) ?? false)
            {
                Task.Run(() =>
                {
                    var res = sendDeviceManage.InitAskDeviceAddress(GlobalDataViewModel.Instance.ChannelValue, DeviceStaticType.DeviceInitNoAddress, DeviceStaticType.Control);

                    if (res)
                    {
                        GlobalDataViewModel.Instance.SynLoadingView = true;
                        GlobalDataViewModel.Instance.LoadingView = Visibility.Visible;
                        System.Threading.Thread.Sleep(1000 * 2);
                        SynchronismDaliBusEvent();
                        GlobalDataViewModel.Instance.SynLoadingView = false;


                    }
                });
            }
        }

        /// <summary>
        /// Reads a comma-separated list of addresses and "a-b" inclusive ranges, removes duplicates
        /// and asks the gateway for each one's device type. For example, "1,3-5,3" requests 1, 3, 4
        /// and 5. Any unparsable part shows a message and nothing is sent. A reversed range such as
        /// "5-3" adds nothing, and only the first two numbers of "1-2-3" are used.
        /// </summary>
        private void ReadDeviceInfo_Click(object sender, RoutedEventArgs e)

        {
            if (String.IsNullOrEmpty(this.DaliAddress.Text))
            {
                return;
            }

            var daliAddress = this.DaliAddress.Text;
            List<string> address = new List<string>();
            foreach (var item in daliAddress.Split(','))
            {
                int number = 0;
                if (item.Contains("-"))
                {
                    var v = item.Split('-');
                    if (!int.TryParse(v[0], out number) || !int.TryParse(v[1], out number))
                    {
                        MessageBoxHelper.Info(LangHelper.Lang("lang2024111202"));
                        return;
                    }
                    for (int i = int.Parse(v[0]); i <= int.Parse(v[1]); i++)
                    {
                        address.Add(i.ToString());
                    }
                }
                else
                {
                    if (!int.TryParse(item, out number))
                    {
                        MessageBoxHelper.Info(LangHelper.Lang("lang2024111202"));
                        return;
                    }
                    address.Add(number.ToString());
                }
            }
            // Parsed numbers are re-rendered with ToString, so "03" and "3" count as one address.
            address = address.Distinct().ToList();
            for (int i = 0; i < address.Count; i++)
            {
                sendDeviceManage.AskDeviceType(GlobalDataViewModel.Instance.ChannelValue, address[i], DeviceStaticType.Control);
            }
        }

        /// <summary>
        /// 设置电压值
        /// </summary>
        /// <param name="value"></param>
        public void SetCurrentVoltage(string value)
        {
            // May be called from a receive thread. Invoke runs the update on the UI thread and
            // blocks the caller until it finishes.
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
               {
                   GlobalDataViewModel.Instance.CurrentVoltage = value;
               });
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }

        /// <summary>
        /// 显示设备冲突
        /// </summary>
        /// <param name="value"></param>
        private void DeviceClashAddress(ObservableCollection<EtsEcgModel> value, bool isFlashing)
        {
            try
            {
                // The dialog is modal, so Invoke keeps the calling receive thread blocked until
                // the clash box is closed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var device = new ClashAddressBox(value, isFlashing);
                    device.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    device.ShowDialog(); ;
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error($"【异常信息】{ex}");
            }
        }

        /// <summary>
        /// 备案导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceInfoImport_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the entire card list, for both channels, with a JSON file whose full path
            // contains "DeviceConfiguration.json". Other files get a warning.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = $"{LangHelper.Lang("lang2024042601")}(*.json)|*.json";
            if (!(dialog.ShowDialog() ?? false))
            {
                return;
            }
            var chooseFileName = dialog.FileName;

            if (!chooseFileName.Contains("DeviceConfiguration.json"))
            {
                MessageBoxHelper.Warn(LangHelper.Lang("lang2024112001"));
                return;
            }
            try
            {
                var text = System.IO.File.ReadAllText(chooseFileName);
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Deserialization runs before the assignment, so a parse failure leaves the
                // existing cards untouched and only shows the error message.
                GlobalDataModel.DeviceControllers = new ConcurrentBag<DeviceInfoViewModel>(new ConcurrentBag<DeviceInfoViewModel>(serializer.Deserialize<List<DeviceInfoViewModel>>(text)));

                foreach (var item in GlobalDataModel.DeviceControllers)
                {
                    item.ViewCardStatus();
                }

                // Every card's view state is refreshed before the grid is rebound and success is
                // reported.
                ItemsControlCard.ItemsSource = CommonCacheMethod.DeviceInfos();
                MessageBoxHelper.Info(LangHelper.Lang("lang2024050501"));
            }
            catch (Exception ex)
            {
                MessageBoxHelper.Error(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 配置一键下发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendConfig_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation, sends each card's type configuration. It then sends one ECG
            // address map and one device address list for the selected channel.
            var res = CustomMessageBox.Show(LangHelper.Lang("lang2024071602"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502"));
            if (!(res ?? false))
            {
                return;
            }

            var deviceAddressList = "";
            var ecgAddressList = "";
            foreach (var item in CommonCacheMethod.DeviceInfos())
            {
                sendDeviceManage.SetOneDeviceTypeConfig(item);

                if (!String.IsNullOrEmpty(item.DeviceAddress))
                {
                    // Each list is built as "|"-prefixed items. For example, addresses 5 and 7
                    // give "|5|7", and cards without an address are skipped.
                    deviceAddressList += $"|{item.DeviceAddress}";
                }

                // A card without an EcgAddress contributes its slot number instead.
                var ecgAddress = string.IsNullOrEmpty(item.EcgAddress) ? item.No.ToString() : item.EcgAddress;
                ecgAddressList += $"|{ecgAddress}";

            }
            //检查是否有相同的MAP,有的话下发全选
            var obj = ecgAddressList.Split('|').GroupBy(x => x);
            // The leading empty item from Split appears only once, so only real entries can
            // repeat. If any ECG address occurs twice, the map becomes every index from 0 to
            // EcgNumber-1, for example "|0|1|2...".
            var exists = obj.Any(g => g.Count() > 1);
            if (exists)
            {
                ecgAddressList = "";
                for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
                {
                    ecgAddressList += $"|{i.ToString()}";
                }
            }



            // The address map is sent before the device address list.
            sendDeviceManage.EcgAddressMap(GlobalDataViewModel.Instance.ChannelValue, ecgAddressList, DeviceStaticType.Control);
            sendDeviceManage.DeviceAddressListConfig(GlobalDataViewModel.Instance.ChannelValue, deviceAddressList, DeviceStaticType.Control);
        }

        /// <summary>
        /// 广播组播控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BroadcastMulticastControl_Click(object sender, RoutedEventArgs e)
        {

            // Opens the broadcast and multicast control window modally, passing false to its
            // constructor.
            var broadcastMulticastControl = new BroadcastMulticastControl(false)
            {
                Width = 600,
                Height = 350,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            broadcastMulticastControl.ShowDialog();
        }

        /// <summary>
        /// After confirmation, asks the gateway to delete the address given by the menu Tag. Only a
        /// true result clears the cached card's address and device type, switches it off, hides the
        /// brightness control and refreshes its view. A failed request or a missing card leaves the
        /// cache unchanged.
        /// </summary>
        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            var res = CustomMessageBox.Show(LangHelper.Lang("lang2024111305"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502"));
            if (!(res ?? false))
            {
                return;
            }


            var tag = (sender as MenuItem).Tag.ToString();
            var result = sendDeviceManage.AskDeleteAddress(GlobalDataViewModel.Instance.ChannelValue, tag, DeviceStaticType.Control, true);
            if (!result)
            {
                return;
            }

            var deviceData = CommonCacheMethod.DeviceInfo(tag);
            if (deviceData == null)
            {
                return;
            }
            deviceData.DeviceAddress = null;
            deviceData.DeviceStatus = DeviceStatusEnum.NORMAL;
            deviceData.SwitchStatus = DeviceSwitchEnum.OFF;
            deviceData.DeviceColourType = ColourTypeEnum.Unknown;
            deviceData.DeviceType = DeviceTypeEnum.DT;
            deviceData.DeviceUniqueType = UniqueTypeEnum.Unknown;
            deviceData.IsBrightnessType = Visibility.Collapsed;
            deviceData.ViewCardStatus();
        }

        private void SynchronismEtsData_Click(object sender, RoutedEventArgs e)
        {
            // Starts an ETS data query over GlobalDataModel.devices with the three flags passed as
            // shown.
            EtsCommonMethod.QueryEtsDataInfos(GlobalDataModel.devices, true, false, true);
        }
    }
}
