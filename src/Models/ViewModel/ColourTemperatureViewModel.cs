/*
 * Holds the state of a colour temperature control for binding: a range, a current value, a thumb
 * offset, a background brush and a visibility. Each setter stores its value and then calls
 * OnPropertyChanged with the property name. No setter clamps ColourTemperatureValue to MinValue
 * and MaxValue, so any bounds must be kept by callers or by the bound control.
 */
using DaliGatewayConfiguration.Common;
using System.Windows;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 色温功能viewmodel
    /// </summary>
    public class ColourTemperatureViewModel : ViewModelBase
    {
        /// <summary>
        /// The range starts from DcaConfiguration's configured limits, and either end can be
        /// replaced later through the setters.
        /// </summary>
        private int minValue = DcaConfiguration.MinColourTemperatureValue;
        /// <summary>
        /// 色温最小值
        /// </summary>
        public int MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        private int maxValue = DcaConfiguration.MaxColourTemperatureValue;
        /// <summary>
        /// 色温最大值
        /// </summary>
        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }

        private int colorTemperatureValue;
        /// <summary>
        /// 色温值
        /// </summary>
        public int ColourTemperatureValue
        {
            get { return colorTemperatureValue; }
            set
            {
                colorTemperatureValue = value;
                OnPropertyChanged("ColourTemperatureValue");
            }
        }

        /// <summary>
        /// ThumbMove is a plain double that is stored as given; nothing here derives it from
        /// ColourTemperatureValue.
        /// </summary>
        private double thumbMove;
        /// <summary>
        /// 轨道移动
        /// </summary>
        public double ThumbMove
        {
            get { return thumbMove; }
            set { thumbMove = value; OnPropertyChanged("ThumbMove"); }
        }

        /// <summary>
        /// Each instance starts with its own empty LinearGradientBrush, so TemperatureBackground is
        /// never null until something assigns null.
        /// </summary>
        private LinearGradientBrush temperatureBackground = new LinearGradientBrush();
        public LinearGradientBrush TemperatureBackground
        {
            get
            {
                return temperatureBackground;
            }
            set
            {
                temperatureBackground = value;
                OnPropertyChanged("TemperatureBackground");
            }
        }

        /// <summary>
        /// Visibility's default member is Visible, so the control shows until this is set to
        /// Collapsed or Hidden.
        /// </summary>
        private Visibility isVisibility;
        public Visibility IsVisibility
        {
            get { return isVisibility; }
            set { isVisibility = value; OnPropertyChanged("IsVisibility"); }
        }
    }
}
