/*
 * Status bar control that merges the shared language resources into its own dictionary when they
 * are loaded. When the log element is double-clicked, it opens the device log through
 * SendVerifyManage.
 */
using System.Windows.Controls;
using System.Windows.Input;
using DaliGatewayConfiguration.Business.VerifyManage;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// BottomStatusControl.xaml 的交互逻辑
    /// </summary>
    public partial class BottomStatusControl : UserControl
    {
        private readonly ISendVerifyManage sendVerifyManage;
        public BottomStatusControl()
        {
            InitializeComponent();
            // Without loaded language resources the control keeps only its own XAML resources.
            if (GlobalDataViewModel.Instance.LanguageResources != null)
            {
                Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            }
            sendVerifyManage = new SendVerifyManage();
        }

        private void DeviceLog_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sendVerifyManage.DeviceLog();
        }
    }
}
