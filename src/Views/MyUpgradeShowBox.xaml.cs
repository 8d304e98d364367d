/*
 * Upgrade progress window bound to the shared Upgrade.upgradeModel. Opening it zeroes the progress
 * bar and sets the model's message and button texts. Its button raises GlobalDataModel.StopUpgrade
 * and closes the window without waiting for the upgrade to stop.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// MyUpgradeShowBox.xaml 的交互逻辑
    /// </summary>
    public partial class MyUpgradeShowBox : Window
    {
        public MyUpgradeShowBox()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            DataContext = Upgrade.upgradeModel;
            UpgradeProgressBar.Value = 0;
            Upgrade.upgradeModel.UpgradeMessage = LangHelper.Lang("lang2024070803");
            Upgrade.upgradeModel.UpgradeButtonMessage = LangHelper.Lang("lang2024051502");
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GlobalDataModel.StopUpgrade = true;
            Close();
        }
    }
}
