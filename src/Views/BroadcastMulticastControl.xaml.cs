/*
 * Sends on/off, brightness, colour temperature and colour commands on the current channel, to all
 * devices, one group or one device. The mode combo box sets selectBroadMethod and fills the target
 * combo box, and a target change sets selectBroadValue and resets the colour temperature and
 * colour values. Every send goes through BroadMethodControl, which chooses the broadcast, group or
 * device call from selectBroadMethod. Colour temperature and colour are picked in modal windows
 * whose callbacks only update the view model, and a separate button sends the value. Flashing runs
 * a background loop that switches the lights on and off every three seconds until it is stopped or
 * the window closes.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Common.ColorHelper;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views.Selector;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// BroadcastMulticastControl.xaml 的交互逻辑
    /// </summary>
    public partial class BroadcastMulticastControl : Window
    {
        /// <summary>
        /// 颜色类型
        /// </summary>
        ColourTypeEnum colourType;
        /// <summary>
        /// 广播类型
        /// </summary>
        private string broadcastMethod = "1";
        /// <summary>
        /// 组类型
        /// </summary>
        private string groupMethod = "2";
        /// <summary>
        /// 单台类型
        /// </summary>
        private string singleMethod = "3";
        /// <summary>
        /// 选择广播方式
        /// </summary>
        private string selectBroadMethod = "0";
        /// <summary>
        /// 选择的值
        /// </summary>
        private string selectBroadValue = "0";

        /// <summary>
        /// sendDeviceManage carries the broadcast and single-device commands and sendGroupManage
        /// the group commands; both are created once in the constructor and used by
        /// BroadMethodControl.
        /// </summary>
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendGroupManage sendGroupManage;
        /// <summary>
        /// ViewModel
        /// </summary>
        public ControlViewModel viewModel = new ControlViewModel();

        /// <summary>
        /// 初始化BroadcastMulticastControl
        /// </summary>
        public BroadcastMulticastControl(bool isGroup)
        {
            InitializeComponent();
            // Adds the shared language dictionary to this window's resources after
            // InitializeComponent has built the controls.
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);

            sendDeviceManage = new SendDeviceManage();
            sendGroupManage = new SendGroupManage();

            // RGB is the starting colour type; RadioButton_Checked replaces it when another type
            // is chosen.
            colourType = ColourTypeEnum.RGB;
            BrightnessControlComb.ItemsSource = CommonMap.Brightness();
            BrightnessControlComb.SelectedIndex = 0;

            // The keys are the mode fields "1", "2" and "3". With isGroup true only the group mode
            // is offered. No item is selected here, so selectBroadMethod stays "0", which matches
            // no branch in BroadMethodControl: nothing is sent until a mode is picked.
            Dictionary<string, string> broadMethodDictionary = new Dictionary<string, string>();
            if(!isGroup)
            {
                broadMethodDictionary.Add(broadcastMethod, LangHelper.Lang("lang2024080204"));
                broadMethodDictionary.Add(groupMethod, LangHelper.Lang("lang2025030301"));
                broadMethodDictionary.Add(singleMethod, LangHelper.Lang("lang2025030302"));
            }
            else
            {
                broadMethodDictionary.Add(groupMethod, LangHelper.Lang("lang2025030301"));
            }
            SelectBroadMethod.ItemsSource = broadMethodDictionary;

            //颜色温度
            viewModel.ColourTemperatureControl = "3500";
            // The default 3500 is shown with a background colour worked out from where it lies
            // between the configured minimum and maximum colour temperatures.
            Color color = CommonMethod.CalculateColorFromTemperature(3500, DcaConfiguration.MinColourTemperatureValue, DcaConfiguration.MaxColourTemperatureValue);
            viewModel.ColourTemperatureControlBackground = color.ToString();
            // DataContext is set after the defaults, so the bindings start from these values.
            this.DataContext = viewModel;
            //下发状态初始化
            this.Closed += OnClosed;
        }
        /// <summary>
        /// 广播方式选择
        /// </summary>
        private void SelectBroadMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is the dictionary key, "1", "2" or "3", which BroadMethodControl
            // compares against the mode fields.
            var selectValue = (sender as ComboBox).SelectedValue.ToString();
            // Kept for BroadMethodControl, which reads it on every send, including sends from the
            // flashing loop.
            selectBroadMethod = selectValue;

            // A new dictionary on each change replaces the previous target list instead of adding
            // to it.
            Dictionary<string, string> valueDictionary = new Dictionary<string, string>();
            // Shown again first, because the broadcast branch hides it.
            BroadMethod.Visibility = Visibility.Visible;
            // Broadcast needs no target, so the target list is emptied and hidden;
            // selectBroadValue then becomes null through BroadMethod_SelectionChanged.
            if (broadcastMethod == selectValue)
            {
                //广播
                BroadMethod.ItemsSource = valueDictionary;
                BroadMethod.Visibility = Visibility.Hidden;
            }
            else if (groupMethod == selectValue)
            {
                //组播
                for (int i = 0; i < DcaConfiguration.GroupNumber; i++)
                {
                    // Keys are zero-based and labels one-based: i = 0 gives key "0" with label
                    // "Group 1", up to key GroupNumber - 1.
                    valueDictionary.Add(i.ToString(), "Group " + (i + 1));
                }
                BroadMethod.ItemsSource = valueDictionary;
                // Selecting the first item raises BroadMethod_SelectionChanged, which stores that
                // item's key in selectBroadValue.
                BroadMethod.SelectedIndex = 0;
            }
            else if (singleMethod == selectValue)
            {
                //单台
                for (int i = 0; i < DcaConfiguration.EcgNumber; i++)
                {
                    // Key and label use the same zero-based number: i = 0 gives key "0" with label
                    // "A0", up to EcgNumber - 1.
                    valueDictionary.Add(i.ToString(), "A" + i.ToString());
                }
                BroadMethod.ItemsSource = valueDictionary;
                BroadMethod.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// 广播方式值选择
        /// </summary>
        private void BroadMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //颜色温度
            viewModel.ColourTemperatureControl = "3500";
            // Each target change puts the colour temperature back to 3500 with its matching
            // background, so a value picked for the previous target is not carried over.
            Color color = CommonMethod.CalculateColorFromTemperature(3500, DcaConfiguration.MinColourTemperatureValue, DcaConfiguration.MaxColourTemperatureValue);
            viewModel.ColourTemperatureControlBackground = color.ToString();
            //颜色
            viewModel.ColourControlModel = new ColourModel();
            // A fresh ColourModel replaces the chosen colour, and ColourTypeValue rebuilds its
            // text and hex for the current colour type.
            ColourTypeValue(viewModel.ColourControlModel);
            //值
            selectBroadValue = BroadMethod.SelectedValue?.ToString();
        }
        /// <summary>
        /// 广播、组播、单台控制
        /// </summary>
        /// <param name="cmdType">方式</param>
        /// <param name="value">值</param>
        private void BroadMethodControl(string cmdType,string value)
        {
            // Any other value, such as the starting "0", matches no branch and sends nothing.
            var method = selectBroadMethod;
            if (method == broadcastMethod)
            {
                // Broadcast takes no address; selectBroadValue is not used.
                sendDeviceManage.BroadcastDeviceControl(GlobalDataViewModel.Instance.ChannelValue, cmdType, value);
            }
            else if (method == groupMethod)
            {
                // selectBroadValue is the zero-based group key from the target list.
                sendGroupManage.GroupDeviceControl(GlobalDataViewModel.Instance.ChannelValue, selectBroadValue, cmdType, value);
            }
            else if (method == singleMethod)
            {
                // Single-device sends always pass the LAM type string and
                // DeviceStaticType.Control, whatever colourType is set.
                sendDeviceManage.DeviceControl(GlobalDataViewModel.Instance.ChannelValue, selectBroadValue, ColourTypeEnum.LAM.IntToString(), cmdType, value, DeviceStaticType.Control);
            }
        }
        /// <summary>
        /// 开关灯
        /// </summary>
        private void OpenAndOff_Click(object sender, RoutedEventArgs e)
        {
            // The button's label is its state: when it shows the lang2024010401 text, a click
            // sends "1" and the label changes to the lang2024010402 text; otherwise "0" is sent
            // and the label changes back.
            if (OpenAndOff.Content.ToString() == LangHelper.Lang("lang2024010401"))
            {
                viewModel.SwitchStatus = LangHelper.Lang("lang2024010401");
                OpenAndOff.Content = LangHelper.Lang("lang2024010402");
                BroadMethodControl("swh", "1");
            }
            else
            {
                viewModel.SwitchStatus = LangHelper.Lang("lang2024010402");
                OpenAndOff.Content = LangHelper.Lang("lang2024010401");
                BroadMethodControl("swh", "0");
            }
        }
        /// <summary>
        /// 亮度控制
        /// </summary>
        private void BrightnessControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // SelectedValue is null when nothing is selected, and null is then passed on as the
            // value.
            var val = BrightnessControlComb.SelectedValue?.ToString();
            BroadMethodControl("bt", val);
        }
        /// <summary>
        /// 色温调节
        /// </summary>
        private void ColourTemperatureControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The callback only updates the shown value and its background;
            // SendColourTemperature_Click sends it.
            Action<string, Color> func = (v, color) =>
            {
                viewModel.ColourTemperatureControl = v;
                viewModel.ColourTemperatureControlBackground = color.ToString();
            };
            // An empty value becomes "0" so that int.Parse below does not throw on it; text that
            // is not a number would still throw.
            viewModel.ColourTemperatureControl = string.IsNullOrEmpty(viewModel.ColourTemperatureControl) ? "0" : viewModel.ColourTemperatureControl;
            int min = DcaConfiguration.MinColourTemperatureValue;
            int max = DcaConfiguration.MaxColourTemperatureValue;
            GetColourTemperature(func, int.Parse(viewModel.ColourTemperatureControl), min, max);
        }
        /// <summary>
        /// 弹出色温对话框
        /// </summary>
        private void GetColourTemperature(Action<string, Color> func, int currentVal, int min, int max)
        {
            // Without a control mode there is no target, as in BroadMethodControl: no dialog opens.
            if (SelectBroadMethod.SelectedValue == null)
            {
                return;
            }
            // SendType is the mode key parsed to 1, 2 or 3. No is the target's index, which is -1
            // in broadcast mode because that list is empty, and Adr is then null.
            ShowDialogModel model = new ShowDialogModel
            {
                SendType = int.Parse(SelectBroadMethod.SelectedValue?.ToString()),
                No= BroadMethod.SelectedIndex,
                Chl = GlobalDataViewModel.Instance.ChannelValue,
                IsVisibility = Visibility.Visible,
                LastTimeColorTemperatureVal = currentVal.ToString(),
                MinColorTemperatureVal = min,
                MaxColorTemperatureVal = max,
                Adr = BroadMethod.SelectedValue?.ToString(),
            };
            ColourTemperature colourTemperature = new ColourTemperature(model);
            // The dialog reports each change through this callback, which hands the value to func.
            colourTemperature.colorTemperatureChanged = (v, color) => func.Invoke(v, color);
            Window window = new Window
            {
                // Configure the UserControl and its properties
                Content = colourTemperature,
                Width = 350,
                Height = 200,
                Icon = null, // Sets the icon to null
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = ""
            };
            // Show the dialog
            window.ShowDialog();
        }
        /// <summary>
        /// 色温下发
        /// </summary>
        private void SendColourTemperature_Click(object sender, RoutedEventArgs e)
        {
            // Sends whatever the view model holds at the moment, which is 3500 after a target
            // change if nothing else was picked.
            BroadMethodControl("ct", viewModel.ColourTemperatureControl);
        }
        /// <summary>
        /// 颜色选择
        /// </summary>
        private void ColourControlModelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The callback replaces the whole model and then rebuilds its text and hex for the
            // current type.
            Action<ColourModel> func = (colour) =>
            {
                viewModel.ColourControlModel = colour;
                ColourTypeValue(viewModel.ColourControlModel);
            };
            // RGB and RGBW share the RGB picker, and XY has its own; any other colour type opens
            // no dialog.
            if (colourType == ColourTypeEnum.RGB || colourType == ColourTypeEnum.RGBW)
            {
                GetColor(func, viewModel.ColourControlModel);
            }
            else if (colourType == ColourTypeEnum.XY)
            {
                GetColorXy(func, viewModel.ColourControlModel);
            }
        }
        /// <summary>
        /// 弹出颜色对话框
        /// </summary>
        private void GetColorXy(Action<ColourModel> func, ColourModel colour)
        {
            // Same guard as in GetColourTemperature: without a mode there is no target and no
            // dialog.
            if (SelectBroadMethod.SelectedValue == null)
            {
                return;
            }
            ShowDialogModel model = new ShowDialogModel
            {
                SendType = int.Parse(SelectBroadMethod.SelectedValue?.ToString()),
                No = BroadMethod.SelectedIndex,
                Chl = GlobalDataViewModel.Instance.ChannelValue,
                IsVisibility = Visibility.Visible,
                DeviceType = UniqueTypeEnum.XY,
                LastTimeColourVal = colour,
                Adr = BroadMethod.SelectedValue?.ToString(),
            };
            ColorPickerXY colorPicker = new ColorPickerXY(model);
            colorPicker.colorValueChanged += (color) => func.Invoke(color);
            Window window = new Window
            {
                Content = colorPicker,
                Width = 350,
                Height = 300,
                WindowStyle=WindowStyle.SingleBorderWindow,
                ResizeMode=ResizeMode.NoResize, 
                Icon = null, // Sets the icon to null
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.ShowDialog();
        }
        /// <summary>
        /// Works like GetColorXy, but the picker is ColorPickerRgb, and its device type comes from
        /// passing colourType's name through StringToEnum, so a single picker serves both RGB and
        /// RGBW.
        /// </summary>
        private void GetColor(Action<ColourModel> func, ColourModel colour)
        {
            if (SelectBroadMethod.SelectedValue == null)
            {
                return;
            }
            ShowDialogModel model = new ShowDialogModel
            {
                SendType = int.Parse(SelectBroadMethod.SelectedValue?.ToString()),
                No = BroadMethod.SelectedIndex,
                Chl = GlobalDataViewModel.Instance.ChannelValue,
                IsVisibility = Visibility.Visible,
                DeviceType = colourType.ToString().StringToEnum<UniqueTypeEnum>(),
                LastTimeColourVal = colour,
                Adr = BroadMethod.SelectedValue?.ToString(),
            };
            ColorPickerRgb colorPicker = new ColorPickerRgb(model);
            colorPicker.colorValueChanged += (color) => func.Invoke(color);
            Window window = new Window
            {
                Content = colorPicker,
                Width = 350,
                Height = 300,
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.NoResize,
                Icon = null, // Sets the icon to null
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.ShowDialog();
        }
        /// <summary>
        /// 颜色下发
        /// </summary>
        private void ColourControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // "rgb" is the default and covers RGB and any type not listed below.
            var type = "rgb";
            if (colourType == ColourTypeEnum.RGBW)
            {
                type = "rgbw";
            }
            else if (colourType == ColourTypeEnum.XY)
            {
                type = "xy";
            }
            // The text built by ColourTypeValue is turned by ColourParameter into the value that
            // is sent.
            BroadMethodControl(type, CommonMethod.ColourParameter(viewModel.ColourControl));

        }
        /// <summary>
        /// 颜色类型切换
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag holds the colour type name, which StringToEnum turns into the
            // enum.
            string val = (sender as RadioButton).Tag.ToString();
            colourType = val.StringToEnum<ColourTypeEnum>();
            // The same colour is shown again in the format of the new type.
            ColourTypeValue(viewModel.ColourControlModel);
        }
        /// <summary>
        /// Fills ColourControl and ColorHex from the model. RGB and RGBW build ColourControl from
        /// the components, and the hex comes from splitting that text. For XY the text becomes
        /// "X:…;Y:…", and the hex comes from converting X and Y to RGB with alpha 255, replacing
        /// the hex set just before.
        /// </summary>
        private void ColourTypeValue(ColourModel colour)
        {
            if (colourType == ColourTypeEnum.RGB)
            {
                viewModel.ColourControl = CommonMethod.ColourGRB(colour.ColorR, colour.ColorG, colour.ColorB);
            }
            else if (colourType == ColourTypeEnum.RGBW)
            {
                viewModel.ColourControl = CommonMethod.ColourGRBW(colour.ColorR, colour.ColorG, colour.ColorB, colour.ColorW);
            }
            // With ?. a null ColourControl passes null to RgbaColor instead of throwing here.
            RgbaColor rgbaColor = new RgbaColor(viewModel.ColourControl?.DataFrameSplit());
            viewModel.ColourControlModel.ColorHex = rgbaColor.HexString;

            if (colourType == ColourTypeEnum.XY)
            {
                viewModel.ColourControl = $"X:{viewModel.ColourControlModel.ColorX};Y:{viewModel.ColourControlModel.ColorY}";
                XyColor xyColor = new XyColor(viewModel.ColourControlModel.ColorX, viewModel.ColourControlModel.ColorY);
                RgbaColor rgbaColor1 = new RgbaColor((int)xyColor.R, (int)xyColor.G, (int)xyColor.B, 255);
                viewModel.ColourControlModel.ColorHex = rgbaColor1.HexString;
            }
        }
        /// <summary>
        /// 闪烁灯光控制
        /// </summary>
        private void FlashingLightsControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The flag is raised at the start of every click; the stop branch clears it again.
            SendMessage.IsFlashing = true;
            // The label is the state: if it already shows the lang2024102104 text, flashing is
            // running and this click stops it.
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                // Clearing isOn stops the loop without waiting out its sleep, and the off command
                // below is sent at once.
                isOn = false;
                SendMessage.IsFlashing = false;
                BroadMethodControl("swh", "0");
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
                return;
            }
            FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102104"); ;
            isOn = true;
            // Each start has its own run number, so a loop still sleeping from an earlier start
            // ends instead of running beside this one.
            int run = ++flashRun;
            // The loop runs on a pool thread so the UI stays responsive; BroadMethodControl is
            // called from that thread and reads the current mode and target at each send.
            Task.Run(() =>
            {
                // One cycle is on, a three-second wait, off, and another three-second wait, so six
                // seconds in all. The checks before each send mean that stopping during a wait
                // sends no further command.
                while (isOn && run == flashRun)
                {
                    if (isOn && run == flashRun)
                    {
                        BroadMethodControl("swh", "1");
                    }
                    System.Threading.Thread.Sleep(3000);
                    if (isOn && run == flashRun)
                    {
                        BroadMethodControl("swh", "0");
                    }
                    System.Threading.Thread.Sleep(3000);
                }
            });
        }
        /// <summary>
        /// 下发状态
        /// </summary>
        private bool isOn;
        /// <summary>
        /// Counter of flashing starts; each loop keeps the number it began with and stops once the
        /// counter moves on.
        /// </summary>
        private int flashRun;
        /// <summary>
        /// On close the loop is stopped, and the off command is sent only if flashing was running,
        /// as its button label shows.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            isOn = false;
            SendMessage.IsFlashing = false;
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                BroadMethodControl("swh", "0");
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
            }
        }
    }
}
