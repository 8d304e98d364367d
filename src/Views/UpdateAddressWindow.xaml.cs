using DaliGatewayConfiguration.EventCommand;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// Moves a device to another short address, or swaps it with the device there.
    /// </summary>
    public partial class UpdateAddressWindow : Window
    {
        public UpdateAddressWindow(string deviceAddress)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
            DataContext = new UpdateAddressCommand() { CurrentAddress = deviceAddress };
        }
    }
}
