using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views.Selector;
using System.Windows;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views.DeviceDetail
{
    /// <summary>
    /// The detail page of colour-temperature (CW) gear: the brightness page with the colour
    /// temperature selector below it.
    /// </summary>
    public class DeviceTemperatureDetail : DeviceBrightnessDetail
    {
        public DeviceTemperatureDetail(DeviceInfoViewModel deviceInfo) : base(deviceInfo)
        {
            var model = new ShowDialogModel()
            {
                IsVisibility = Visibility.Visible,
                Chl = deviceInfo.Channel,
                Adr = deviceInfo.DeviceAddress,
                DeviceType = (UniqueTypeEnum)int.Parse(viewModel.DeviceColourType),
                LastTimeColorTemperatureVal = deviceInfo.CurrentColourTemperature
            };
            if (int.TryParse(deviceInfo.MinColourTemperature, out int min) && int.TryParse(deviceInfo.MaxColourTemperature, out int max) && min < max)
            {
                model.MinColorTemperatureVal = min;
                model.MaxColorTemperatureVal = max;
            }
            AddSelector(new ColourTemperature(model));
        }
    }

    /// <summary>
    /// The detail page of CIE xy colour gear: the brightness page with the xy colour picker below
    /// it.
    /// </summary>
    public class DeviceXyDetail : DeviceBrightnessDetail
    {
        public DeviceXyDetail(DeviceInfoViewModel deviceInfo) : base(deviceInfo)
        {
            AddSelector(new ColorPickerXY(new ShowDialogModel()
            {
                IsVisibility = Visibility.Visible,
                Chl = deviceInfo.Channel,
                Adr = deviceInfo.DeviceAddress,
                DeviceType = (UniqueTypeEnum)int.Parse(viewModel.DeviceColourType),
                LastTimeColourVal = Common.CommonMethod.ColourRGBW(Common.AttributeExtensions.ColourViewFormat(deviceInfo.CurrentColour))
            }));
        }
    }

    public partial class DeviceBrightnessDetail
    {
        /// <summary>
        /// Places a selector page in a new last row of this page.
        /// </summary>
        protected void AddSelector(Page selector)
        {
            var grid = (Grid)Content;
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            var frame = new Frame() { Content = selector, NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
            Grid.SetRow(frame, grid.RowDefinitions.Count - 1);
            grid.Children.Add(frame);
        }
    }
}
