/*
 * Shows a short colored notice window in the middle of the screen that closes itself after two
 * seconds. ShowMsg marshals onto the UI dispatcher, closes a toast that is already open, starts a
 * fresh timer and then opens the new window. The static timer and the CloseWindow lookup are
 * shared by all calls, so each new toast replaces the previous one. Window_Loaded fills in the
 * text and picks the background from the message state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Views
{
    /// <summary>
    /// ToastMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ToastMessage : Window
    {
        private MsgState _msgState;

        string _msg = "";
        /// <summary>
        /// Static so CloseWindow can stop whichever timer the latest ShowMsg started; a new timer
        /// is created on each call rather than reused.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer _timer;

        public ToastMessage()
        {
            InitializeComponent();
        }

        public ToastMessage(string msg, MsgState msgState)
        {
            InitializeComponent();
            _msg = msg;
            _msgState = msgState;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = _msg;

            // Info gets green, Warn amber and Error red, each with white text; any other value
            // keeps the colors set in XAML.
            switch (_msgState)
            {
                case MsgState.Info:
                    BorderToast.Background = new SolidColorBrush(Color.FromRgb(23, 152, 17));
                    txtMsg.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case MsgState.Warn:
                    BorderToast.Background = new SolidColorBrush(Color.FromRgb(240, 166, 9));
                    txtMsg.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case MsgState.Error:
                    BorderToast.Background = new SolidColorBrush(Color.FromRgb(182, 34, 34));
                    txtMsg.Foreground = new SolidColorBrush(Colors.White);
                    break;
            }
        }

        public enum MsgState
        {
            Info = 0, Warn = 1, Error = 2
        }

        public static void ShowMsg(string msg, MsgState msgState = MsgState.Info)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Closing first also stops the previous timer, so an earlier toast's tick cannot
                // close the new window early.
                CloseWindow();
                _timer = new System.Windows.Threading.DispatcherTimer();
                _timer.Interval = TimeSpan.FromSeconds(2);
                _timer.Tick += _timer_Tick;
                _timer.Start();
                ToastMessage view = new ToastMessage(msg, msgState);
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                view.Show();
            }));
        }

        private static void _timer_Tick(object sender, EventArgs e)
        {
            // Because CloseWindow stops the timer, the tick fires only once per toast.
            CloseWindow();
        }
        /// <summary>
        ///关闭窗口
        /// </summary>
        public static void CloseWindow()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            // Only the first open ToastMessage found is closed.
            var toastMessageView = Application.Current.Windows.OfType<ToastMessage>().FirstOrDefault();
            toastMessageView?.Close();
        }
    }
}
