/*
 * Holds one colour in several forms at once: integer R, G, B, W and A channels, a pair of double X
 * and Y coordinates, and a hex string. Each setter raises PropertyChanged through ViewModelBase on
 * every assignment, so bound views refresh. The fields are independent, because no setter derives
 * one form from another. A caller that changes ColorR must therefore also update ColorHex, or
 * ColorX and ColorY, itself if the forms are to agree. No setter checks ranges, so any int or
 * double is stored as given.
 */
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Models.Model
{
    public class ColourModel : ViewModelBase
    {
        /// <summary>
        /// Backing value for ColorR. Like every setter in this class, ColorR's setter notifies even
        /// when the new value equals the old one.
        /// </summary>
        private int colorR;
        public int ColorR
        {
            get
            {
                return colorR;
            }
            set
            {
                colorR = value;
                OnPropertyChanged("ColorR");
            }
        }

        private int colorG;
        public int ColorG
        {
            get
            {
                return colorG;
            }
            set
            {
                colorG = value;
                OnPropertyChanged("ColorG");
            }
        }

        private int colorB;
        public int ColorB
        {
            get
            {
                return colorB;
            }
            set
            {
                colorB = value;
                OnPropertyChanged("ColorB");
            }
        }

        private int colorW;
        public int ColorW
        {
            get
            {
                return colorW;
            }
            set
            {
                colorW = value;
                OnPropertyChanged("ColorW");
            }
        }
        private int colorA;
        public int ColorA
        {
            get
            {
                return colorA;
            }
            set
            {
                colorA = value;
                OnPropertyChanged("ColorA");
            }

        }
        /// <summary>
        /// Stored as a double, unlike the integer channels above, so fractional coordinates keep
        /// their precision.
        /// </summary>
        private double colorX;
        public double ColorX
        {
            get
            {
                return colorX;
            }
            set
            {
                colorX = value;
                OnPropertyChanged("ColorX");
            }
        }
        private double colorY;
        public double ColorY
        {
            get
            {
                return colorY;
            }
            set
            {
                colorY = value;
                OnPropertyChanged("ColorY");
            }

        }

        private string colorHex;
        public string ColorHex
        {
            get
            {
                return colorHex;
            }
            set
            {
                colorHex = value;
                OnPropertyChanged("ColorHex");
            }
        }
    }
}
