using System;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Common.ColorHelper
{
    /// <summary>
    /// A colour by its hue (degrees), saturation, brightness and alpha (0-1).
    /// </summary>
    public class HsbaColor
    {
        public double H { get; }
        public double S { get; }
        public double B { get; }
        public double A { get; }

        public HsbaColor(double h, double s, double b, double a)
        {
            H = h;
            S = s;
            B = b;
            A = a;
        }

        public RgbaColor RgbaColor
        {
            get
            {
                double c = B * S;
                double h = (H % 360 + 360) % 360 / 60;
                double x = c * (1 - Math.Abs(h % 2 - 1));
                double r = 0, g = 0, b = 0;
                switch ((int)h)
                {
                    case 0: r = c; g = x; break;
                    case 1: r = x; g = c; break;
                    case 2: g = c; b = x; break;
                    case 3: g = x; b = c; break;
                    case 4: r = x; b = c; break;
                    default: r = c; b = x; break;
                }
                double m = B - c;
                return new RgbaColor((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255), (int)Math.Round(A * 255));
            }
        }

        public string ColourHexString => RgbaColor.HexString;

        public Color Color => RgbaColor.Color;

        public SolidColorBrush SolidColorBrush => RgbaColor.SolidColorBrush;
    }
}
