/*
 * Implements a WPF page for picking a colour as an x/y coordinate pair, and sends that pair as an
 * "xy" command to a broadcast, a group or a single device. Two sliders with matching text boxes
 * hold x and y. A hue bar thumb and a saturation/brightness block thumb also drive the same
 * values. Each input path converts between xy, RGB and HSB and writes the others back, sharing the
 * fields H, S and B. Any x+y above 1 is refused. Text edits notify colorValueChanged.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaliGatewayConfiguration.Common.ColorHelper;

namespace DaliGatewayConfiguration.Views.Selector
{
    /// <summary>
    /// ColorPickerXY.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerXY : Page, INotifyPropertyChanged
    {

        /// <summary>
        /// Optional callback, raised only from TextBox_TextChanged, with a ColourModel built from
        /// the current x/y and its RGB conversion.
        /// </summary>
        public ColorValueChanged colorValueChanged;

        public delegate void ColorValueChanged(ColourModel value);

        #region 私有变量
        /// <summary>
        /// Saturation and brightness from the block thumb. They start at 1 and are combined with H
        /// whenever either thumb moves.
        /// </summary>
        private double S = 1;
        private double B = 1;
        //发送界面
        int sendType = 0;
        // 1 广播界面
        // 2 组界面
        // 3 设备单控界面

        //组编号
        int groupNo = 0;
        //通道，地址
        string chl;
        string adr;
        /// <summary>
        /// Cast to int and sent as a string, only on the single-device send path.
        /// </summary>
        UniqueTypeEnum deviceType = 0;
        //接口
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendGroupManage sendGroupManage;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the send target from the model and shows or hides the send button. It then
        /// restores the last colour in a deferred call.
        /// </summary>
        public ColorPickerXY(ShowDialogModel model)
        {
            InitializeComponent();
            //获取组控类
            this.sendGroupManage = new SendGroupManage();
            this.sendDeviceManage = new SendDeviceManage();

            SendBtn.Visibility = model.IsVisibility;
            //显示参数
            this.sendType = model.SendType;
            this.groupNo = model.No;
            this.chl = model.Chl;
            this.adr = model.Adr;
            this.deviceType = model.DeviceType;

            //加载语言文件
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            //加载颜色值
            this.Dispatcher.InvokeAsync(() =>
            {
                // Runs at Render priority so that thumbBar.ActualHeight, which MoveControlPoint
                // uses, has a layout size. The text boxes are written after the sliders, so they
                // end up holding the model's values.
                SliderY.Value = model.LastTimeColourVal.ColorY;
                SliderX.Value = model.LastTimeColourVal.ColorX;
                SliderXValue.Text = model.LastTimeColourVal.ColorX.ToString();
                SliderYValue.Text = model.LastTimeColourVal.ColorY.ToString();

                XyColor xyVal = new XyColor(model.LastTimeColourVal.ColorX, model.LastTimeColourVal.ColorY);
                // RGB components are truncated to int, with alpha fixed at 255.
                var ss = new RgbaColor((int)xyVal.R, (int)xyVal.G, (int)xyVal.B, 255);

                // MoveControlPoint below overwrites TextHex again with the HSB hex string.
                TextHex.Text = ss.ColourHexString(UniqueTypeEnum.RGB);

                //画圈
                MoveControlPoint(ss);
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        #region 事件方法

        /// <summary>
        /// The block's horizontal fraction becomes saturation. The vertical fraction counts from
        /// the top, so brightness is inverted.
        /// </summary>
        private void thumbBlock_ValueChanged(double xpercent, double ypercent)
        {
            S = xpercent;
            // For example, ypercent 0.25 gives B = 0.75.
            B = 1.0 - ypercent;
            HsbaColor hsb = new HsbaColor(H, S, B, 1);
            XyColor xyVal = new XyColor(hsb.Color);
            double s = xyVal.X;
            double b = xyVal.Y;
            // Four decimals, matching the six-character limit in TextBox_PreviewTextInput, for
            // example "0.3127".
            SliderXValue.Text = s.ToString("F4");
            SliderX.Value = s;
            SliderYValue.Text = b.ToString("F4");
            SliderY.Value = b;
            CurrentColour.Background = hsb.SolidColorBrush;


            TextHex.Text = hsb.ColourHexString;
        }

        /// <summary>
        /// Hue in degrees (0 to 360), set by the hue bar and recomputed from xy by the slider, text
        /// and restore paths.
        /// </summary>
        double H = 0;
        private void thumbBar_ValueChanged(double xpercent, double ypercent)
        {
            // A fraction of the bar height maps linearly to hue, so 0.5 gives 180 degrees.
            H = 360 * ypercent;
            // Full saturation and brightness, so the block background shows the pure hue.
            HsbaColor hsb = new HsbaColor(H, 1, 1, 1);

            viewSelectColor.Fill = hsb.SolidColorBrush;

            // The new hue is combined with the S and B kept from the last block drag.
            hsb = new HsbaColor(H, S, B, 1);
            XyColor xyVal = new XyColor(hsb.Color);
            double s = xyVal.X;
            double b = xyVal.Y;
            SliderXValue.Text = s.ToString("F4");
            SliderX.Value = s;
            SliderYValue.Text = b.ToString("F4");
            SliderY.Value = b;
            CurrentColour.Background = hsb.SolidColorBrush;

            TextHex.Text = hsb.ColourHexString;
        }

        /// <summary>
        /// 组件触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sender is Slider s)
            {
                // Guards against the handler firing while InitializeComponent is still creating
                // the other slider.
                if (SliderX?.Value != null && SliderY?.Value != null)
                {
                    double x = s.Value;
                    double y = SliderY.Value;
                    // An out-of-range pair is refused by reverting the slider to the number in its
                    // text box. For example, y at 0.4 and x dragged to 0.7 gives 1.1, which is
                    // reverted. Unparsable text reverts to 0.
                    if (x + y > 1)
                    {
                        double val = 0;
                        double.TryParse(SliderXValue.Text, out val);
                        s.Value = val;
                        return;
                    }

                    SliderXValue.Text = x.ToString("F4");


                    XyColor xyVal = new XyColor(x, y);
                    var ss = new RgbaColor((int)xyVal.R, (int)xyVal.G, (int)xyVal.B, 255);
                    HsbaColor hsb = new HsbaColor(ss.HsbaColor.H, 1, 1, 1);

                    viewSelectColor.Fill = hsb.SolidColorBrush;
                    H = ss.HsbaColor.H;
                    // Hue is turned back into a thumb position. With H 90 and a bar height of 200,
                    // top is 50 minus thumbBar.Yoffset.
                    double top = H / 360 * thumbBar.ActualHeight - thumbBar.Yoffset;

                    thumbBar.Top = top;

                    CurrentColour.Background = ss.SolidColorBrush;
                }
            }
        }

        private void SliderY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sender is Slider s)
            {
                if (SliderX?.Value != null && SliderY?.Value != null)
                {
                    // Unlike the X handler, values are narrowed to float here, so y is formatted
                    // from a float.
                    float x = (float)SliderX.Value;
                    float y = (float)s.Value;
                    // Same rejection rule as SliderX_ValueChanged, reverting to the Y text box
                    // value.
                    if (x + y > 1)
                    {
                        double val = 0;
                        double.TryParse(SliderYValue.Text, out val);
                        s.Value = val;
                        return;
                    }
                    SliderYValue.Text = y.ToString("F4");

                    XyColor xyVal = new XyColor(x, y);
                    var ss = new RgbaColor((int)xyVal.R, (int)xyVal.G, (int)xyVal.B, 255);
                    HsbaColor hsb = new HsbaColor(ss.HsbaColor.H, 1, 1, 1);

                    viewSelectColor.Fill = hsb.SolidColorBrush;
                    H = ss.HsbaColor.H;
                    double top = H / 360 * thumbBar.ActualHeight - thumbBar.Yoffset;

                    thumbBar.Top = top;

                    CurrentColour.Background = ss.SolidColorBrush;
                }
            }
        }

        private void HexTextLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called only from the constructor. Unlike the live handlers, it also paints
        /// LastTimeColour, keeping the restored colour for comparison.
        /// </summary>
        private void MoveControlPoint(RgbaColor rgbColor)
        {
            HsbaColor hsb = new HsbaColor(rgbColor.HsbaColor.H, 1, 1, 1);

            viewSelectColor.Fill = hsb.SolidColorBrush;
            H = rgbColor.HsbaColor.H;
            double top = H / 360 * thumbBar.ActualHeight - thumbBar.Yoffset;

            thumbBar.Top = top;
            CurrentColour.Background = rgbColor.SolidColorBrush;
            LastTimeColour.Background = rgbColor.SolidColorBrush;
            TextHex.Text = rgbColor.HsbaColor.ColourHexString;
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both text boxes must hold a number; otherwise nothing is sent. Values are scaled
            // by XyConvertValue and sent as "|x|y".
            if (!double.TryParse(SliderXValue.Text, out double xText) || !double.TryParse(SliderYValue.Text, out double yText))
            {
                // Shows a localized message and sends nothing.
                MessageBoxHelper.Info(LangHelper.Lang("lang2024111202"));
                return;
            }
            double xVal = xText * DcaConfiguration.XyConvertValue;
            double yVal = yText * DcaConfiguration.XyConvertValue;

            // 1 broadcasts on the globally selected channel and 2 targets groupNo. Every other
            // value, including 0, goes to the single device at chl/adr.
            if (sendType == 1)
            {
                sendDeviceManage.BroadcastDeviceControl(GlobalDataViewModel.Instance.ChannelValue,
                                    "xy",
                                    string.Format("|{0}|{1}", xVal, yVal));
            }
            else if (sendType == 2)
            {
                sendGroupManage.GroupDeviceControl(GlobalDataViewModel.Instance.ChannelValue,
                                   this.groupNo.ToString(),
                                   "xy",
                                   string.Format("|{0}|{1}", xVal, yVal));
            }
            else
            {
                // The device type goes as its numeric enum value, with DeviceStaticType.Control as
                // the last argument.
                sendDeviceManage.DeviceControl(
                    chl,
                    adr,
                    ((int)this.deviceType).ToString(),
                    "xy",
                    string.Format("|{0}|{1}", xVal, yVal),
                    DeviceStaticType.Control);
            }
        }

        /// <summary>
        /// Filters keystrokes so the x/y boxes accept only short decimal numbers.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox t)
            {
                // Ignores input before the box has loaded.
                if (t == null || t.IsLoaded == false)
                    return;
                // Backspace is passed through unfiltered.
                if (e.Text.Equals("\b"))
                {
                    return;
                }
                // Anything other than a digit or a dot is swallowed.
                if (!Char.IsDigit(e.Text, 0) && !e.Text.Equals("."))
                {
                    //绕开判断.
                    e.Handled = true;
                    return;
                }

                // Allows only one decimal point.
                if ((e.Text.Equals(".") && t.Text.Contains(".")))
                {
                    e.Handled = true;
                    return;
                }

                // The lengths are those of the existing text, whatever the caret or selection.
                // Without a dot, five characters is the limit.
                if (t.Text.Length >= 5 && !t.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }

                // With a dot, typing stops at six characters, so "0.312" can still become
                // "0.3127".
                if (t.Text.Length >= 6 && t.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }

            }

        }

        /// <summary>
        /// Recomputes the preview from both text boxes and notifies the callback.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (tb == null || tb.IsLoaded == false)
                    return;
                double x = 0;
                // Unparsable or empty text counts as 0.
                double.TryParse(SliderXValue?.Text, out x);
                double y = 0;
                double.TryParse(SliderYValue?.Text, out y);
                // Out-of-range pairs are ignored without reverting, leaving the text as typed.
                if (x + y > 1)
                {
                    return;
                }
                XyColor xyVal = new XyColor(x, y);
                var ss = new RgbaColor((int)xyVal.R, (int)xyVal.G, (int)xyVal.B, 255);
                HsbaColor hsb = new HsbaColor(ss.HsbaColor.H, 1, 1, 1);

                viewSelectColor.Fill = hsb.SolidColorBrush;
                H = ss.HsbaColor.H;
                double top = H / 360 * thumbBar.ActualHeight - thumbBar.Yoffset;

                thumbBar.Top = top;
                CurrentColour.Background = ss.SolidColorBrush;
                TextHex.Text = ss.HsbaColor.ColourHexString;

                if (colorValueChanged != null)
                {
                    ColourModel colorData = new ColourModel();
                    // Rounds to four decimals through a string round trip, so 0.31274 becomes
                    // 0.3127.
                    colorData.ColorX = double.Parse(x.ToString("F4"));
                    colorData.ColorY = double.Parse(y.ToString("F4"));
                    colorData.ColorA = ss.A;
                    colorData.ColorR = ss.R;
                    colorData.ColorG = ss.G;
                    colorData.ColorB = ss.B;
                    colorData.ColorHex = ss.HexString;
                    colorValueChanged(colorData);
                }
            }
        }


        #endregion

        private void thumbBar_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }
    }
}
