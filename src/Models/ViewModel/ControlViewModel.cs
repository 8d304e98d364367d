/*
 * Groups the bindable values of a light control panel: switch state, colour temperature, colour,
 * and which sections are visible. Every setter stores the value and then calls OnPropertyChanged
 * with the property's own name. The switch, colour temperature and colour values are plain
 * strings, so anything that parses or formats them is outside this class.
 */
using DaliGatewayConfiguration.Models.Model;
using System.Windows;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 控制功能viewmodel
    /// </summary>
    public class ControlViewModel : ViewModelBase
    {
        /// <summary>
        /// This starts as null, and so do the other string properties below, until they are first
        /// assigned.
        /// </summary>
        private string switchStatus;
        /// <summary>
        /// 开关控制
        /// </summary>
        public string SwitchStatus
        {
            get
            {
                return switchStatus;
            }
            set
            {
                switchStatus = value;
                OnPropertyChanged("SwitchStatus");
            }
        }

        private string colourTemperatureControl;
        /// <summary>
        /// 色温控制值
        /// </summary>
        public string ColourTemperatureControl
        {
            get
            {
                return colourTemperatureControl;
            }
            set
            {
                colourTemperatureControl = value;
                OnPropertyChanged("ColourTemperatureControl");
            }
        }

        private string colourTemperatureControlBackground;
        /// <summary>
        /// 色温状态背景
        /// </summary>
        public string ColourTemperatureControlBackground
        {
            get
            {
                return colourTemperatureControlBackground;
            }
            set
            {
                colourTemperatureControlBackground = value;
                OnPropertyChanged("ColourTemperatureControlBackground");
            }
        }

        /// <summary>
        /// The model is created up front, so bindings to ColourControlModel's members have a source
        /// before anything replaces it. Assigning a new ColourModel notifies only for
        /// ColourControlModel itself.
        /// </summary>
        private ColourModel colourControlModel = new ColourModel();
        /// <summary>
        /// 彩色温控制背景
        /// </summary>
        public ColourModel ColourControlModel
        {
            get
            {
                return colourControlModel;
            }
            set
            {
                colourControlModel = value;
                OnPropertyChanged("ColourControlModel");
            }
        }

        private string colourControl;
        /// <summary>
        /// 彩色温控制
        /// </summary>
        public string ColourControl
        {
            get
            {
                return colourControl;
            }
            set
            {
                colourControl = value;
                OnPropertyChanged("ColourControl");
            }
        }

        /// <summary>
        /// IsColourTemperature and IsColour both start at Visibility's default member, Visible.
        /// Both sections therefore show until one of them is set to Collapsed.
        /// </summary>
        private Visibility isColourTemperature;
        /// <summary>
        /// 是否显示色温
        /// </summary>
        public Visibility IsColourTemperature
        {
            get { return isColourTemperature; }
            set { isColourTemperature = value; OnPropertyChanged("IsColourTemperature"); }
        }

        private Visibility isColour;
        /// <summary>
        /// 是否显示色
        /// </summary>
        public Visibility IsColour
        {
            get { return isColour; }
            set { isColour = value; OnPropertyChanged("IsColour"); }
        }
    }
}
