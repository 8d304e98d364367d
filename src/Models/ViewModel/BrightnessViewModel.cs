/*
 * Holds one brightness value for binding. The setter stores it and then calls OnPropertyChanged
 * with the property name, so the view re-reads it.
 */
namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 亮度功能viewmodel
    /// </summary>
    public class BrightnessViewModel : ViewModelBase
    {
        private double brightnessVal;
        /// <summary>
        /// 亮度值
        /// </summary>
        public double BrightnessVal
        {
            get
            {
                return brightnessVal;
            }
            set
            {
                brightnessVal = value;
                OnPropertyChanged("BrightnessVal");
            }
        }
    }
}
