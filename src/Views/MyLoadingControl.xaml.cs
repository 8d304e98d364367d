/*
 * User control that only loads its XAML layout; it has no logic of its own.
 */
using System.Windows.Controls;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// MyLoadingControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyLoadingControl : UserControl
    {
        public MyLoadingControl()
        {
            InitializeComponent();
        }
    }
}
