/*
 * A WPF page for picking an RGB or RGBW colour. The user can drag a hue bar, drag a saturation and
 * brightness block, or type values into text boxes. The hue, saturation and brightness are kept in
 * the H, S and B fields, and the resulting channels are written into colourView, which is the
 * page's DataContext. When the user types values or the page loads, the text boxes are read into a
 * fresh ColourModel and handed to the optional colorValueChanged callback. The send button builds
 * a pipe-separated channel string from the text boxes and sends it as a broadcast, group or
 * single-device command, chosen by the dialog model's SendType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Common.ColorHelper;
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Views.Selector
{
    /// <summary>
    /// ColorPickerRgb.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerRgb : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Callback type for colour results; the page always passes a newly built ColourModel,
        /// never colourView itself.
        /// </summary>
        public delegate void ColorValueChanged(ColourModel value);
        /// <summary>
        /// Null means nobody listens; every invocation below checks for null first.
        /// </summary>
        public ColorValueChanged colorValueChanged;
        public ColourModel colourView = new ColourModel();
        /// <summary>
        /// Saturation and brightness as fractions from 0 to 1, kept so a hue change reuses the
        /// block thumb's current position.
        /// </summary>
        private double S = 1;
        private double B = 1;
        /// <summary>
        /// W holds the white channel; it starts at 255 and is written back into TextW whenever the
        /// hex box is applied.
        /// </summary>
        private Int32 R = 255;
        private Int32 W = 255;
        /// <summary>
        /// Selects the route in SendBtn_Click: 1 broadcasts, 2 targets groupNo, and any other value
        /// addresses the single device at chl and adr.
        /// </summary>
        private int sendType;
        private int groupNo;
        private string chl;
        private string adr;
        private UniqueTypeEnum deviceType;
        private readonly ISendDeviceManage sendDeviceManage;
        private readonly ISendGroupManage sendGroupManage;

        public ColorPickerRgb(ShowDialogModel model)
        {
            this.model = model;
            sendDeviceManage = new SendDeviceManage();
            sendGroupManage = new SendGroupManage();
            Loaded += ColorPickerRgb_Loaded;
            InitializeComponent();
            sendType = model.SendType;
            groupNo = model.No;
            chl = model.Chl;
            adr = model.Adr;
            deviceType = model.DeviceType;
            // The dialog model decides whether this page may send commands itself.
            SendBtn.Visibility = model.IsVisibility;
            // The white-channel input is only shown for RGBW devices, but TextW is still parsed
            // for every device type.
            if (deviceType == UniqueTypeEnum.RGBW)
            {
                WStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                WStackPanel.Visibility = Visibility.Collapsed;
            }
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            DataContext = colourView;
        }

        /// <summary>
        /// Hue in degrees, 0 to 360, derived from the hue bar's vertical fraction.
        /// </summary>
        private double H = 0;
        private Int32 G = 0;
        private Int32 Blue = 0;

        private void ColorPickerRgb_Loaded(object sender, RoutedEventArgs e)
        {
            // The work is queued at Render priority instead of running inline; the thumb positions
            // computed below depend on the controls' ActualHeight and ActualWidth.
            Dispatcher.InvokeAsync(() =>
            {
                // Without a stored colour the thumbs keep their default positions, but the text
                // boxes are still reported below.
                if (model.LastTimeColourVal != null)
                {
                    Color color = new Color();
                    color.A = 255;
                    color.R = (byte)model.LastTimeColourVal?.ColorR;
                    color.G = (byte)model.LastTimeColourVal?.ColorG;
                    color.B = (byte)model.LastTimeColourVal?.ColorB;
                    LastTimeColour.Background = new SolidColorBrush(color);
                    colourView.ColorR = model.LastTimeColourVal.ColorR;
                    colourView.ColorG = model.LastTimeColourVal.ColorG;
                    colourView.ColorB = model.LastTimeColourVal.ColorB;
                    colourView.ColorW = model.LastTimeColourVal.ColorW;
                    colourView.ColorA = model.LastTimeColourVal.ColorA;
                    // The thumbs, preview and swatch start from the stored colour.
                    var rg = new RgbaColor(colourView.ColorR, colourView.ColorG, colourView.ColorB, 255);
                    H= rg.HsbaColor.H;
                    // Hue maps linearly down the bar, for example hue 180 on a 200-pixel bar gives
                    // 100 minus the thumb's Yoffset.
                    var top = H / 360.0 * thumbBar.ActualHeight - thumbBar.Yoffset;
                    thumbBar.Top = top;
                    // The block behind the saturation thumb shows the pure hue at full saturation
                    // and brightness.
                    var test = new HsbaColor(rg.HsbaColor.H, 1, 1, 1);
                    viewSelectColor.Fill = test.SolidColorBrush;

                    CurrentColour.Background = rg.SolidColorBrush;

                    // Kept in the fields, so a later hue change uses the block's shown position.
                    S = rg.HsbaColor.S;
                    B = rg.HsbaColor.B;
                    // Brightness 1 sits at the top of the block, so B of 0.25 on a 200-pixel block
                    // gives 150 minus Yoffset, and saturation grows from left to right.
                    top = (1 - rg.HsbaColor.B) * thumbBlock.ActualHeight - thumbBlock.Yoffset;
                    double left = S * thumbBlock.ActualWidth - thumbBlock.Xoffset;
                    thumbBlock.Top = top;
                    thumbBlock.Left = left;
                }
                // Runs whether or not a colour was restored, so the text boxes must already hold
                // numbers when the page loads.
                DelegateValueChanged();
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// 控色相
        /// </summary>
        /// <param name="xpercent"></param>
        /// <param name="ypercent"></param>
        private void thumbBar_ValueChanged(double xpercent, double ypercent)
        {
            // ypercent is the thumb's vertical fraction; 0.5 gives hue 180.
            H = (360.0 * ypercent);

            HsbaColor test = new HsbaColor(H, 1, 1, 1);
            viewSelectColor.Fill = test.SolidColorBrush;
            // Recomputes the channels with the new hue and the S and B from the block thumb.
            test = new HsbaColor(H, S, B, 1);
            colourView.ColorR = test.RgbaColor.R;
            colourView.ColorG = test.RgbaColor.G;
            colourView.ColorB = test.RgbaColor.B;
            colourView.ColorHex = test.RgbaColor.ColourHexString(deviceType);
            // For RGBW the last two hex digits are replaced by the white value as two uppercase
            // hex digits, for example W 128 becomes "80".
            if (deviceType == UniqueTypeEnum.RGBW)
            {
                colourView.ColorHex = colourView.ColorHex.Substring(0, colourView.ColorHex.Length - 2) + $"{colourView.ColorW:X2}"; ;
            }
        }

        /// <summary>
        /// 控饱和度
        /// </summary>
        /// <param name="xpercent"></param>
        /// <param name="ypercent"></param>
        private void thumbBlock_ValueChanged(double xpercent, double ypercent)
        {
            // Horizontal position is saturation; vertical is inverted, so ypercent 0.2 gives
            // brightness 0.8.
            S = xpercent;
            B = (1 - ypercent);
            HsbaColor test = new HsbaColor(H, S, B, 1);
            colourView.ColorR = test.RgbaColor.R;
            colourView.ColorG = test.RgbaColor.G;
            colourView.ColorB = test.RgbaColor.B;
            colourView.ColorHex = test.RgbaColor.ColourHexString(deviceType);
            if (deviceType == UniqueTypeEnum.RGBW)
            {
                colourView.ColorHex = colourView.ColorHex.Substring(0, colourView.ColorHex.Length - 2) + $"{colourView.ColorW:X2}"; ;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All four boxes must parse as integers from 0 to 255; on any failure the handler returns
        /// and no field, preview or callback changes.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TextR == null || TextG == null || TextB == null || TextW==null)
            {
                return;
            }

            if (!int.TryParse(TextR.Text, out int result))
            {
                return;
            }

            if (result > 255 || result < 0)
            {
                return;
            }

            if (!int.TryParse(TextG.Text, out int result2))
            {
                return;
            }

            if (result2 > 255 || result2 < 0)
            {
                return;
            }

            if (!int.TryParse(TextB.Text, out int result3))
            {
                return;
            }

            if (result3 > 255 || result3 < 0)
            {
                return;
            }

            if (!int.TryParse(TextW.Text, out int result4))
            {
                return;
            }

            if (result4 > 255 || result4 < 0)
            {
                return;
            }

            // Each chained assignment stores the value in both the field and the bound view model.
            R = colourView.ColorR = int.Parse(TextR.Text);
            G = colourView.ColorG = int.Parse(TextG.Text);
            Blue = colourView.ColorB = int.Parse(TextB.Text);
            W = colourView.ColorW = int.Parse(TextW.Text);

            RgbaColor rgbColor = new RgbaColor(R, G, Blue, W);
            TextHex.Text = rgbColor.ColourHexString(deviceType);
            /////颜色赋值
            H = rgbColor.HsbaColor.H;
            var    top = H / 360.0 * thumbBar.ActualHeight - thumbBar.Yoffset;
            thumbBar.Top = top;
            var test = new HsbaColor(rgbColor.HsbaColor.H, 1, 1, 1);
            viewSelectColor.Fill = test.SolidColorBrush;

            CurrentColour.Background = rgbColor.SolidColorBrush;
            DelegateValueChanged();
        }
        

        /// <summary>
        /// Same checks as on focus loss, but this runs on every edit and keeps the current H
        /// instead of recomputing it, so the hue thumb does not move while typing.
        /// </summary>
        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (TextR == null || TextG == null || TextB == null || TextW == null)
            {
                return;
            }

            if (!int.TryParse(TextR.Text, out int result))
            {
                return;
            }

            if (result > 255 || result < 0)
            {
                return;
            }

            if (!int.TryParse(TextG.Text, out int result2))
            {
                return;
            }

            if (result2 > 255 || result2 < 0)
            {
                return;
            }

            if (!int.TryParse(TextB.Text, out int result3))
            {
                return;
            }

            if (result3 > 255 || result3 < 0)
            {
                return;
            }

            if (!int.TryParse(TextW.Text, out int result4))
            {
                return;
            }

            if (result4 > 255 || result4 < 0)
            {
                return;
            }

            R = colourView.ColorR = int.Parse(TextR.Text);
            G = colourView.ColorG = int.Parse(TextG.Text);
            Blue = colourView.ColorB = int.Parse(TextB.Text);
            W = colourView.ColorW = int.Parse(TextW.Text);
            RgbaColor rgbColor = new RgbaColor(R, G, Blue, W);
            TextHex.Text = rgbColor.ColourHexString(deviceType);

            var test = new HsbaColor(H, 1, 1, 1);
            viewSelectColor.Fill = test.SolidColorBrush;

            CurrentColour.Background = rgbColor.SolidColorBrush;
            DelegateValueChanged();
        }
        private ShowDialogModel model;

        private void DelegateValueChanged()
        {
            // Int32.Parse throws if any box is not numeric; alpha is fixed at 255 regardless of
            // the stored colour.
            RgbaColor rgbColor = new RgbaColor(Int32.Parse(TextR.Text), Int32.Parse(TextG.Text), Int32.Parse(TextB.Text), 255);
            ColourModel colorModel = new ColourModel();
            colorModel.ColorR = rgbColor.R;
            colorModel.ColorG = rgbColor.G;
            colorModel.ColorB = rgbColor.B;
            colorModel.ColorA = rgbColor.A;
            colorModel.ColorW = int.Parse(TextW.Text);
            // The white channel is set on the colour before the hex string is taken from it.
            rgbColor.W = colorModel.ColorW;
            colorModel.ColorHex = rgbColor.HexString;
            CurrentColour.Background = new SolidColorBrush(rgbColor.Color);
            if (!(colorValueChanged is null))
            {
                colorValueChanged(colorModel);
            }
        }

        /// <summary>
        /// Fewer than seven characters are ignored; the first character is skipped and the next six
        /// are read as RRGGBB, so "#FF8000" gives 255, 128 and 0.
        /// </summary>
        private void HexTextLostFocus(object sender, RoutedEventArgs e)
        {
            if (TextHex.Text == null || TextHex.Text.Length < 7)
            {
                return;
            }
            RgbaColor rgbColor = new RgbaColor(TextHex.Text.Substring(1, 6));
            TextR.Text = rgbColor.R.ToString();
            TextG.Text = rgbColor.G.ToString();
            TextB.Text = rgbColor.B.ToString();
            // The hex box carries no white channel, so TextW is refilled from the W field.
            TextW.Text = W.ToString();
        }

        /// <summary>
        /// Pushes a colour into all text boxes, uses the current W for the white channel and
        /// reports the result through the callback.
        /// </summary>
        private void ColorChange(RgbaColor rgbColor)
        {
            TextR.Text = rgbColor.R.ToString();
            TextG.Text = rgbColor.G.ToString();
            TextB.Text = rgbColor.B.ToString();
            TextW.Text = W.ToString();
            rgbColor.W= W;
            TextHex.Text = rgbColor.ColourHexString(deviceType);
            ColourModel colorModel = new ColourModel();
            colorModel.ColorR = rgbColor.R;
            colorModel.ColorG = rgbColor.G;
            colorModel.ColorB = rgbColor.B;
            colorModel.ColorA = rgbColor.A;
            colorModel.ColorW = W;
            colorModel.ColorHex = rgbColor.HexString;
            CurrentColour.Background = new SolidColorBrush(rgbColor.Color);
            if (!(colorValueChanged is null))
            {
                colorValueChanged(colorModel);
            }
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the cached device by channel and address; the lookup can return null.
            var deviceInfo = CommonCacheMethod.DeviceInfo(chl, adr);

            string type = "rgb";
            string colourVal = "";
            // Any type other than RGB gets the four-part "rgbw" form, for example "|255|128|0|64",
            // while RGB sends "|255|128|0".
            if (deviceType == UniqueTypeEnum.RGB)
            {
                colourVal = "|" + TextR.Text + "|" + TextG.Text + "|" + TextB.Text;
            }
            else
            {
                colourVal = "|" + TextR.Text + "|" + TextG.Text + "|" + TextB.Text + "|" + TextW.Text;
                type = "rgbw";
            }
            if (deviceInfo != null)
            {
                // The cached device's current colour is updated before sending, whichever route is
                // taken.
                deviceInfo.CurrentColour = colourVal;
            }
            if (sendType == 1)
            {
                // Broadcast and group commands use the globally selected channel, not the chl
                // passed in the dialog model.
                sendDeviceManage.BroadcastDeviceControl(GlobalDataViewModel.Instance.ChannelValue, type, colourVal);
            }
            else if (sendType == 2)
            {
                sendGroupManage.GroupDeviceControl(GlobalDataViewModel.Instance.ChannelValue, groupNo.ToString(), type, colourVal);
            }
            else
            {
                // A single device is addressed by chl and adr, with the device type sent as its
                // numeric enum value.
                sendDeviceManage.DeviceControl(chl, adr, ((int)deviceType).ToString(), type, colourVal, DeviceStaticType.Control);
            }
        }
    }
}
