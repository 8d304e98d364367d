/*
 * Sets up the device-scene user control and merges the shared language resource dictionary so its
 * resource lookups return the current language's text.
 */
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views.CustomComponent
{
    /// <summary>
    /// CustomDeviceScene.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDeviceScene : UserControl
    {
        public CustomDeviceScene()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
        }
    }
}
