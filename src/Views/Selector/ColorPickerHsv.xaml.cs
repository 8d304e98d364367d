/*
 * WPF page code-behind that loads its XAML layout, then merges in the language resources held by
 * GlobalDataViewModel.Instance.
 */
using System.Windows.Controls;
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Views.Selector;

public partial class ColorPickerHsv : Page
{
    public ColorPickerHsv()
    {
        InitializeComponent();
        Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);
    }
}
