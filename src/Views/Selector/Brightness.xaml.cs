/*
 * Lets the user choose a brightness for one device, addressed by channel and address, through a
 * slider, minus and plus buttons and a digits-only text box capped at 100. Each input path writes
 * the value, rounded to a whole number, into the bound view model and reports it as text through
 * brightnessChanged. The constructor seeds the value from the last one used and shows or hides the
 * send button. The send button stores the value in the device cache and sends it as a control
 * command.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaliGatewayConfiguration.Views.Selector
{
    /// <summary>
    /// Brightness.xaml 的交互逻辑
    /// </summary>
    public partial class Brightness : Page
    {
        /// <summary>
        /// Callers subscribe by assigning brightnessChanged, and each input handler passes it the
        /// whole-number value as a string.
        /// </summary>
        public delegate void BrightnessChanged(string value);
        public BrightnessChanged brightnessChanged;

        private string chl;
        private string adr;
        private UniqueTypeEnum deviceType;
        private readonly SendDeviceManage sendDeviceManage;
        public BrightnessViewModel viewModel = new BrightnessViewModel();

        public Brightness(ShowDialogModel model)
        {
            sendDeviceManage = new SendDeviceManage();
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            this.DataContext = viewModel;
            // An empty last value leaves the view model's default in place, while a non-numeric
            // one makes double.Parse throw.
            if (!string.IsNullOrEmpty(model.LastTimeBrightnessVal))
            {
                viewModel.BrightnessVal = double.Parse(model.LastTimeBrightnessVal);
            }
            chl = model.Chl;
            adr = model.Adr;
            deviceType = model.DeviceType;
            SendBtn.Visibility = model.IsVisibility;
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            // The cached brightness is written first, then the same value goes out under the "bt"
            // key, with the device type enum sent as its number in text.
            CommonCacheMethod.DeviceInfo(chl, adr).CurrentBrightness = viewModel.BrightnessVal.ToString();
            sendDeviceManage.DeviceControl(chl, adr, ((int)deviceType).ToString(), "bt", string.Format("{0}", viewModel.BrightnessVal), DeviceStaticType.Control);
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double val = e.NewValue;

            viewModel.BrightnessVal = Math.Round(val, 0);

            brightnessChanged?.Invoke(viewModel.BrightnessVal.ToString());
        }

        private void LessenBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stepping moves the slider itself, and the event reports the slider's value rounded:
            // 42.6 becomes 41.6 and is reported as 42.
            BrightnessSlider.Value -= 1;

            brightnessChanged?.Invoke(Math.Round(BrightnessSlider.Value, 0).ToString());
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            BrightnessSlider.Value += 1;

            brightnessChanged?.Invoke(Math.Round(BrightnessSlider.Value, 0).ToString());
        }

        private void BrightnessVal_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that contains any non-digit is rejected, so signs, dots and spaces never
            // reach the box this way.
            var regex = new Regex(@"[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void BrightnessVal_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;

            int val = 0;
            // Text that does not parse as an int, including digit runs too long for int, clears
            // the box instead.
            if (!string.IsNullOrEmpty(txt.Text) && int.TryParse(txt.Text, out val))
            {
                // Values above 100 keep only their first two digits, so 150 becomes 15 and 999
                // becomes 99, and leading zeros drop, so 007 becomes 7. Assigning Text here raises
                // TextChanged again with the shortened value.
                txt.Text = int.Parse(txt.Text) > 100 ? txt.Text.Substring(0, 2) : val.ToString();

                viewModel.BrightnessVal = Math.Round(double.Parse(txt.Text), 0);

                // Keeps the slider in step with the typed number.
                BrightnessSlider.Value = viewModel.BrightnessVal;

                brightnessChanged?.Invoke(viewModel.BrightnessVal.ToString());
            }
            else
            {
                txt.Text = "";
            }
        }
    }
}
