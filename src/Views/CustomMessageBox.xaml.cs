/*
 * A modal yes/no dialog that uses the shared language resources. Both static Show methods create
 * it, centre it on the screen and show it modally. One takes the button texts from the caller and
 * returns the nullable dialog result; the other uses localized default texts and turns a null
 * result into false. The buttons set DialogResult to true or false and close the window.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.ViewModel;
using System.Windows;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// CustomMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        public CustomMessageBox(string message, string yesButtonText, string noButtonText)
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);

            MessageTextBlock.Text = message;
            YesButton.Content = yesButtonText;
            NoButton.Content = noButtonText;
        }

        public static bool? Show(string message, string yesButtonText, string noButtonText)
        {
            CustomMessageBox customMessageBox = new CustomMessageBox(message, yesButtonText, noButtonText);
            customMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return customMessageBox.ShowDialog();
        }

        public static bool Show(string message)
        {
            string yesButtonText = LangHelper.Lang("lang2024051501");
            string noButtonText = LangHelper.Lang("lang2024051502");
            CustomMessageBox customMessageBox = new CustomMessageBox(message, yesButtonText, noButtonText);
            customMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ?? false turns a null result into false, so callers get a plain bool.
            return customMessageBox.ShowDialog()??false;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works on a window shown with ShowDialog, which is how both
            // Show methods open it.
            this.DialogResult = true;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
