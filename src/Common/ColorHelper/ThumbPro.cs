using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DaliGatewayConfiguration.Common.ColorHelper
{
    /// <summary>
    /// The draggable marker of a colour field: it covers the whole field, draws a ring at
    /// (Left, Top) and reports where it was dragged to as fractions of the field's size.
    /// </summary>
    public class ThumbPro : UserControl
    {
        public delegate void ValueChangedHandler(double xpercent, double ypercent);

        public event ValueChangedHandler ValueChanged;

        public event DragCompletedEventHandler DragCompleted;

        private readonly Ellipse marker = new Ellipse { Width = 12, Height = 12, Stroke = Brushes.White, StrokeThickness = 2 };

        public ThumbPro()
        {
            Background = Brushes.Transparent;
            var canvas = new Canvas();
            canvas.Children.Add(marker);
            Content = canvas;
            MouseLeftButtonDown += (s, e) => { CaptureMouse(); MoveTo(e.GetPosition(this)); };
            MouseMove += (s, e) => { if (IsMouseCaptured) MoveTo(e.GetPosition(this)); };
            MouseLeftButtonUp += (s, e) =>
            {
                ReleaseMouseCapture();
                DragCompleted?.Invoke(this, new DragCompletedEventArgs(0, 0, false));
            };
        }

        public double Xoffset => marker.Width / 2;

        public double Yoffset => marker.Height / 2;

        public double Top
        {
            get { return Canvas.GetTop(marker); }
            set { Canvas.SetTop(marker, value); }
        }

        public double Left
        {
            get { return Canvas.GetLeft(marker); }
            set { Canvas.SetLeft(marker, value); }
        }

        private void MoveTo(Point point)
        {
            double x = ActualWidth > 0 ? System.Math.Max(0, System.Math.Min(1, point.X / ActualWidth)) : 0;
            double y = ActualHeight > 0 ? System.Math.Max(0, System.Math.Min(1, point.Y / ActualHeight)) : 0;
            Left = x * ActualWidth - Xoffset;
            Top = y * ActualHeight - Yoffset;
            ValueChanged?.Invoke(x, y);
        }
    }
}
