using DaliGatewayConfiguration.Views;

namespace DaliGatewayConfiguration.Common
{
    public static class ProgressBarHelper
    {
        /// <summary>
        /// Shows the progress of the running firmware upgrade until the user closes it.
        /// </summary>
        public static void UpgradeProgressBox()
        {
            new MyUpgradeShowBox().ShowDialog();
        }
    }
}
