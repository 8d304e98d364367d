/*
 * Shows the switch state of one relay and toggles it through the gateway. The constructor copies
 * the incoming device info into its own view model and keeps the channel and address for sending.
 * It also registers SetDeviceStatus as the status callback of ReceiveDeviceManage, so replies from
 * the gateway update the button label. That label text is the only record of the on/off state: a
 * click reads it back to choose what to send.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views.DeviceDetail
{
    /// <summary>
    /// The detail page of a relay (DT7): it only switches.
    /// </summary>
    public partial class RelayDetail : Page
    {
        private readonly string chl;
        private readonly string adr;
        private readonly DeviceDetailViewModel viewModel;
        private readonly ISendDeviceManage sendDeviceManage;

        public RelayDetail(DeviceInfoViewModel deviceInfo)
        {
            sendDeviceManage = new SendDeviceManage();
            InitializeComponent();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Serializing and then deserializing builds a new DeviceDetailViewModel from the
            // properties of deviceInfo that share its names, so changes to the page's model leave
            // the caller's object alone.
            viewModel = serializer.Deserialize<DeviceDetailViewModel>(serializer.Serialize(deviceInfo));
            chl = deviceInfo.Channel;
            adr = deviceInfo.DeviceAddress;
            DataContext = viewModel;
            viewModel.EcgDescription = deviceInfo.EcgDescription;
            // Plain assignment replaces any handler set earlier, so only the most recently built
            // detail page receives status replies.
            ReceiveDeviceManage.delegateDeviceStatus = SetDeviceStatus;
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            viewModel.SwitchControl = LangHelper.Lang("lang2024010401");
            SetDeviceStatus(deviceInfo);
        }

        public void SetDeviceStatus(DeviceInfoViewModel deviceInfoView)
        {
            // WPF controls may only be changed on the UI thread, and this method is also reached
            // through the receive-side delegate.
            Application.Current.Dispatcher.Invoke(() =>
            {
                OpenControlBtn.Content = LangHelper.Lang(deviceInfoView.SwitchStatus == DeviceSwitchEnum.ON ? "lang2023113023" : "lang2023113022");
            });
        }

        private void SwitchControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button label holds the switch state: this label means the relay is on.
            bool isOn = OpenControlBtn.Content.ToString() == LangHelper.Lang("lang2023113023");
            // Sends the opposite state: "0" when the label shows on, "1" otherwise. The label then
            // flips at once, without waiting for a reply.
            sendDeviceManage.DeviceControl(chl, adr, viewModel.DeviceColourType, "swh", isOn ? "0" : "1", DeviceStaticType.Control);
            OpenControlBtn.Content = LangHelper.Lang(isOn ? "lang2023113022" : "lang2023113023");
        }

        private void CloseDeviceDetail_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the page; the static status callback still points at it.
            this.Visibility = Visibility.Hidden;
        }
    }
}
