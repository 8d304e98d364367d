/*
 * Lets the user pick one of a set of clashing device addresses, flash the matching device so it
 * can be found, and delete that address from the device. The combo box lists the collection passed
 * in, but every handler looks up the selected address in GlobalDataModel.DeviceClashAddress to get
 * its channel, type and category. Flashing runs on a background task that reads the isOn and
 * flashRun fields. The static SendMessage.IsFlashing flag is raised for a run and lowered on stop,
 * close and selection change. The flash button's text doubles as the state, telling the stop and
 * close paths whether flashing is active.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// ClashAddressBox.xaml 的交互逻辑
    /// </summary>
    public partial class ClashAddressBox : Window
    {
        private readonly SendDeviceManage sendDeviceManage = null;
        /// <summary>
        /// Only feeds the combo box; lookups go to the global clash list instead.
        /// </summary>
        private ObservableCollection<EtsEcgModel> etsEcgModels = null;
        /// <summary>
        /// Set before a flashing run starts and cleared by stop, close and selection change; the
        /// loop exits at its next check once it is false.
        /// </summary>
        private bool isOn = false;
        /// <summary>
        /// Bumped on each start; a loop keeps running only while its captured value still matches.
        /// </summary>
        private int flashRun;
        /// <summary>
        /// Passing false hides the flash button, leaving only the selection, delete and close
        /// actions.
        /// </summary>
        public ClashAddressBox(ObservableCollection<EtsEcgModel> adrs,bool isFlashing=true)
        {
            InitializeComponent();
            this.etsEcgModels = adrs;
            this.sendDeviceManage = new SendDeviceManage();
            this.AddressComb.ItemsSource = etsEcgModels;
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            if (!isFlashing)
            {
                FlashingLightsControlBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes the window, but first, if the button shows the flashing text, sends an off switch
        /// command to the selected device, with type "0" when no global entry matches.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            isOn = false;
            //退出页面时应该关闭闪灯开关
            SendMessage.IsFlashing = false;
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                var adr = AddressComb.SelectedValue?.ToString();
                var etsEcg = GlobalDataModel.DeviceClashAddress.FirstOrDefault(f => f.Ecg == adr);
                var type = etsEcg?.Type ?? "0";
                sendDeviceManage.DeviceControl(etsEcg?.Channel, etsEcg?.Ecg, type, "swh", "0", etsEcg?.Cate);
            }
            this.Close();
        }

        /// <summary>
        /// Toggles flashing: with no selection it only shows a message, while flashing it stops and
        /// sends off, and otherwise it starts the loop below.
        /// </summary>
        private void FlashingLightsControlBtn_Click(object sender, RoutedEventArgs e)
        {
            var adr = AddressComb.SelectedValue?.ToString();
            if (string.IsNullOrEmpty(adr))
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024111401"));
                return;
            }
            SendMessage.IsFlashing = true;
            var etsEcg = GlobalDataModel.DeviceClashAddress.FirstOrDefault(f => f.Ecg == adr);
            var type = etsEcg?.Type ?? "0";
            if (FlashingLightsControlBtn.Content.ToString() == LangHelper.Lang("lang2024102104"))
            {
                SendMessage.IsFlashing = false;
                isOn = false;
                //闪灯结束时，应该发送关灯指令
                sendDeviceManage.DeviceControl(etsEcg?.Channel, etsEcg?.Ecg, type, "swh", "0", etsEcg?.Cate);
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
                return;
            }
            isOn = true;
            // Each start has its own run number, so a loop still sleeping from an earlier start
            // ends instead of running beside this one.
            int run = ++flashRun;
            FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102104");
            // Each cycle sends on, waits 5 s, sends off and waits 5 s, so it repeats every 10 s.
            // The check before each command means a stop during a sleep sends nothing more, though
            // the task itself lives until its current sleep ends, up to 5 s later.
            Task.Run(() =>
            {
                while (isOn && run == flashRun)
                {
                    if (isOn && run == flashRun)
                    {
                        sendDeviceManage.DeviceControl(etsEcg?.Channel, etsEcg?.Ecg, type, "swh", "1", etsEcg?.Cate);
                    }
                    Thread.Sleep(5000);
                    if (isOn && run == flashRun)
                    {
                        sendDeviceManage.DeviceControl(etsEcg?.Channel, etsEcg?.Ecg, type, "swh", "0", etsEcg?.Cate);
                    }
                    Thread.Sleep(5000);
                }
            });
        }

        /// <summary>
        /// Asks for confirmation, then sends a delete request for the selected address. A declined
        /// dialog, a missing selection or a missing global entry ends the handler without sending,
        /// and the cache entry is removed only when the request reports success.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var result = CustomMessageBox.Show(LangHelper.Lang("lang2024111305"), LangHelper.Lang("lang2024051501"), LangHelper.Lang("lang2024051502"));
            if (result != true)
            {
                return;
            }
            var adr = AddressComb.SelectedValue?.ToString();
            if (string.IsNullOrEmpty(adr))
            {
                MessageBoxHelper.Info(LangHelper.Lang("lang2024111401"));
                return;
            }
            var etsEcg = GlobalDataModel.DeviceClashAddress.FirstOrDefault(f => f.Ecg == adr);
            if (etsEcg == null)
            {
                return;
            }
            var flag = sendDeviceManage.AskDeleteAddress(etsEcg.Channel, etsEcg.Ecg,etsEcg.Cate, true);
            if (!flag)
            {
                return;
            }
            // Control category entries leave the device cache; every other category leaves the
            // sensor cache.
            if (etsEcg.Cate == DeviceStaticType.Control)
            {
                CommonCacheMethod.RemoveDeviceInfo(etsEcg.Ecg);
            }
            else
            {
                CommonCacheMethod.RemoveSensorInfo(etsEcg.Ecg);
            }
        }

        /// <summary>
        /// Changing the selection stops any flashing, so the button offers flashing again, and
        /// turns the selected device off; with no
        /// match, the command is sent with null channel and address.
        /// </summary>
        private void AddressComb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Any exception from the lookup or the send is logged rather than raised out of the
            // event handler.
            try
            {
                isOn = false;
                SendMessage.IsFlashing = false;
                FlashingLightsControlBtn.Content = LangHelper.Lang("lang2024102103");
                var adr = AddressComb.SelectedValue?.ToString();
                var etsEcg = GlobalDataModel.DeviceClashAddress.FirstOrDefault(f => f.Ecg == adr);
                var type = etsEcg?.Type ?? "0";
                sendDeviceManage.DeviceControl(etsEcg?.Channel, etsEcg?.Ecg, type, "swh", "0", etsEcg?.Cate);
            }
            catch (System.Exception ex)
            {
                LogUtil.Error($"【操作错误】{ex}");
            }
        }
    }
}
