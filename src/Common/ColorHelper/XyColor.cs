using System;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Common.ColorHelper
{
    /// <summary>
    /// A colour by its CIE 1931 chromaticity (x, y) and the sRGB colour of full brightness that
    /// shows it (R, G, B 0-255).
    /// </summary>
    public class XyColor
    {
        public double X { get; }
        public double Y { get; }
        public double R { get; }
        public double G { get; }
        public double B { get; }

        public XyColor(double x, double y)
        {
            X = x;
            Y = y;
            if (y <= 0)
            {
                return;
            }
            double cx = x / y, cz = (1 - x - y) / y;
            double r = Gamma(3.2406 * cx - 1.5372 - 0.4986 * cz);
            double g = Gamma(-0.9689 * cx + 1.8758 + 0.0415 * cz);
            double b = Gamma(0.0557 * cx - 0.2040 + 1.0570 * cz);
            double max = Math.Max(r, Math.Max(g, b));
            if (max > 0)
            {
                R = r / max * 255;
                G = g / max * 255;
                B = b / max * 255;
            }
        }

        public XyColor(Color color)
        {
            R = color.R;
            G = color.G;
            B = color.B;
            double r = Linear(color.R / 255.0), g = Linear(color.G / 255.0), b = Linear(color.B / 255.0);
            double cx = 0.4124 * r + 0.3576 * g + 0.1805 * b;
            double cy = 0.2126 * r + 0.7152 * g + 0.0722 * b;
            double cz = 0.0193 * r + 0.1192 * g + 0.9505 * b;
            double sum = cx + cy + cz;
            X = sum > 0 ? cx / sum : 0;
            Y = sum > 0 ? cy / sum : 0;
        }

        private static double Gamma(double v)
        {
            v = Math.Max(0, v);
            return v <= 0.0031308 ? 12.92 * v : 1.055 * Math.Pow(v, 1 / 2.4) - 0.055;
        }

        private static double Linear(double v)
        {
            return v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        }
    }
}
