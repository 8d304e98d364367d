/*
 * A page for choosing a colour temperature with a text box and a horizontal scroll bar, kept in
 * step through colorTempView. Each edit, lost focus or scroll works out a colour with
 * CommonMethod.CalculateColorFromTemperature and passes the value text and that colour to
 * colorTemperatureChanged. The scroll bar's background is the part of a fixed warm-to-cool
 * gradient that matches the page's minimum and maximum. The send button posts the text as a "ct"
 * command by broadcast, to a group or to one device, depending on sendType.
 */
using DaliGatewayConfiguration.Business.DeviceManage;
using DaliGatewayConfiguration.Business.GroupManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using DaliGatewayConfiguration.Models.ViewModel;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace DaliGatewayConfiguration.Views.Selector
{
	/// <summary>
	/// ColourTemperature.xaml 的交互逻辑
	/// </summary>
	public partial class ColourTemperature : Page
	{
		/// <summary>
		/// 以value参数，color为颜色对象(修改输入框中的值，拉动滚动条、修改容器中的颜色）
		/// </summary>
		/// <param name="value"></param>
		/// <param name="color"></param>
		public delegate void ColourTemperatureChanged(string value, Color color);
        /// <summary>
        /// 颜色temperature事件1
        /// </summary>
        public ColourTemperatureChanged colorTemperatureChanged;

		/// <summary>
		/// Data context of the page; MinValue, MaxValue, ColourTemperatureValue and
		/// TemperatureBackground are bound to the scroll bar in the constructor.
		/// </summary>
		public ColourTemperatureViewModel colorTempView = new ColourTemperatureViewModel();
		/// <summary>
		/// chl and adr are used only for single-device sending; broadcast and group sends use the
		/// global channel instead.
		/// </summary>
		string chl, adr;
		/// <summary>
		/// 1 means broadcast, 2 means group, and any other value means a single device.
		/// </summary>
		int sendType;
		int groupNo;
		int currentVal;
		UniqueTypeEnum deviceType;
		/// <summary>
		/// 设备管理
		/// </summary>
		private readonly ISendDeviceManage sendDeviceManage;
		/// <summary>
		/// 群组管理
		/// </summary>
		private readonly ISendGroupManage sendGroupManage;
		/// <summary>
		/// MinValue is set before the saved value is applied, so the value is checked against this
		/// page's minimum.
		/// </summary>
		public ColourTemperature(ShowDialogModel model)
		{
			//消息绑定
			sendDeviceManage = new SendDeviceManage();
			sendGroupManage = new SendGroupManage();

			InitializeComponent();
            colorTempView.IsVisibility = model.IsVisibility;

            chl = model.Chl;
			sendType = model.SendType;
			groupNo = model.No;
			adr = model.Adr;
			deviceType = model.DeviceType;

            //设置最大值和最小值
            colorTempView.MinValue = model.MinColorTemperatureVal;
			colorTempView.MaxValue = model.MaxColorTemperatureVal;

			//最后一次保存的级数
			if (!string.IsNullOrEmpty(model.LastTimeColorTemperatureVal))
			{
				// int.Parse throws on a saved value that is not a whole number. A saved value
				// below the minimum is raised to it: "2000" with a minimum of 2700 starts at 2700.
				if (int.Parse(model.LastTimeColorTemperatureVal) < colorTempView.MinValue)
				{
					colorTempView.ColourTemperatureValue = colorTempView.MinValue;
				}
				else
				{
					colorTempView.ColourTemperatureValue = int.Parse(model.LastTimeColorTemperatureVal);
				}
			}
			else
			{
				// With nothing saved, the page starts at the minimum.
				colorTempView.ColourTemperatureValue = colorTempView.MinValue;
            }
            //资源文件
            Resources.MergedDictionaries.Add(GlobalDataViewModel.Instance.LanguageResources);

            // Set before the bindings below so their paths resolve against colorTempView.
            DataContext = colorTempView;
            Dispatcher.Invoke(() =>
			{
				this.TemperatureScrollBar.Orientation = Orientation.Horizontal;
				this.TemperatureScrollBar.HorizontalAlignment = HorizontalAlignment.Center;
				this.TemperatureScrollBar.VerticalAlignment = VerticalAlignment.Center;
				this.TemperatureScrollBar.Width = 300; // 设置总宽度为 300
				this.TemperatureScrollBar.Height = 30; // 设置长度为 30
				// Arrow clicks and track clicks both move the value by 100.
				this.TemperatureScrollBar.SmallChange = 100; // 设置小幅变动量
				this.TemperatureScrollBar.LargeChange = 100; // 设置大幅变动量

				var mindata = new Binding("MinValue");
				this.TemperatureScrollBar.SetBinding(RangeBase.MinimumProperty, mindata);
				var maxdata = new Binding("MaxValue");
				this.TemperatureScrollBar.SetBinding(RangeBase.MaximumProperty, maxdata);
				var valuedata= new Binding("ColourTemperatureValue");
				this.TemperatureScrollBar.SetBinding(RangeBase.ValueProperty, valuedata);
                var backgrounddata = new Binding("TemperatureBackground");
                this.TemperatureScrollBar.SetBinding(Control.BackgroundProperty, backgrounddata);
                // The full gradient spans 0 to DcaConfiguration.MaxColourTemperatureValue, so each
                // end of the range becomes a fraction of that constant. For instance, with a
                // constant of 10000, a range of 2700 to 6500 gives offsets 0.27 and 0.65.
                LinearGradientBrush originalBrush = SetRandomScrollBarRange();
                double startOffset = colorTempView.MinValue / (double)DcaConfiguration.MaxColourTemperatureValue;
                double endOffset = colorTempView.MaxValue / (double)DcaConfiguration.MaxColourTemperatureValue;
                LinearGradientBrush selectedBrush = ExtractGradientSegment(originalBrush, startOffset, endOffset);
                // Scroll is raised by user interaction, not by code setting Value, so the text
                // handlers that set Value do not trigger this handler.
                TemperatureScrollBar.Scroll += TemperatureScrollBar_Scroll;
                //变量改变事件
                colorTempView.TemperatureBackground = selectedBrush;
			}, System.Windows.Threading.DispatcherPriority.Render);

        }

        /// <summary>
        /// Thirteen stops run from red to pale blue in offset order. Those at 1.1 and 1.2 lie past
        /// the brush's end and only come into play when GetColorAtPosition is asked for a position
        /// above 1.0.
        /// </summary>
        private LinearGradientBrush SetRandomScrollBarRange()
        {
		 return new LinearGradientBrush
			{
				StartPoint = new Point(0, 0),
				EndPoint = new Point(1, 0),
				GradientStops = new GradientStopCollection
				{
					new GradientStop(Color.FromRgb(223, 13, 12), 0.0),
					new GradientStop(Color.FromRgb(253, 58, 0), 0.1),
					new GradientStop(Color.FromRgb(255, 136, 13), 0.2),
					new GradientStop(Color.FromRgb(253, 179, 104), 0.3),
					new GradientStop(Color.FromRgb(255, 207, 159), 0.4),
					new GradientStop(Color.FromRgb(253, 229, 203), 0.5),
					new GradientStop(Color.FromRgb(254, 243, 241), 0.6),
					new GradientStop(Color.FromRgb(244, 242, 255), 0.7),
					new GradientStop(Color.FromRgb(223, 230, 255), 0.8),
					new GradientStop(Color.FromRgb(209, 222, 254), 0.9),
					new GradientStop(Color.FromRgb(195,218,252), 1.0),
					new GradientStop(Color.FromRgb(190,211,254), 1.1),
					new GradientStop(Color.FromRgb(186,206,255), 1.2)
				}
			};
		}

        /// <summary>
        /// Builds a brush that stretches the startOffset to endOffset part of originalBrush over 0
        /// to 1. It uses an interpolated colour at each end and rescales the original stops in
        /// between. For the range 0.25 to 0.65, the stops at 0.3, 0.4, 0.5 and 0.6 move to 0.125,
        /// 0.375, 0.625 and 0.875.
        /// </summary>
        private LinearGradientBrush ExtractGradientSegment(LinearGradientBrush originalBrush, double startOffset, double endOffset)
        {
            LinearGradientBrush brush = new LinearGradientBrush
            {
                StartPoint = originalBrush.StartPoint,
                EndPoint = originalBrush.EndPoint
            };

            //// Adjust the gradient direction to horizontal (left to right)
            brush.StartPoint = new Point(0, 0);
            brush.EndPoint = new Point(1, 0);

            // Get the color at the startOffset
            Color startColor = GetColorAtPosition(startOffset, originalBrush);
            brush.GradientStops.Add(new GradientStop(startColor, 0.0));

            // Add intermediate stops within the specified range
            foreach (GradientStop stop in originalBrush.GradientStops)
            {
                if (stop.Offset >= startOffset && stop.Offset <= endOffset)
                {
                    double newOffset = (stop.Offset - startOffset) / (endOffset - startOffset);
                    brush.GradientStops.Add(new GradientStop(stop.Color, newOffset));
                }
            }

            // Get the color at the endOffset
            Color endColor = GetColorAtPosition(endOffset, originalBrush);
            brush.GradientStops.Add(new GradientStop(endColor, 1.0));

            return brush;
        }
        /// <summary>
        /// 根据offset偏移金额计算颜色
        /// </summary>
        /// <param name="position"></param>
        /// <param name="brush"></param>
        /// <returns></returns>
        private Color GetColorAtPosition(double position, LinearGradientBrush brush)
        {
            // The search needs the stops in ascending offset order. lowerStop ends as the last
            // stop at or below position, and upperStop as the first stop above it.
            GradientStop lowerStop = null;
            GradientStop upperStop = null;

            foreach (GradientStop stop in brush.GradientStops)
            {
                if (stop.Offset <= position)
                {
                    lowerStop = stop;
                }
                if (stop.Offset > position)
                {
                    upperStop = stop;
                    break;
                }
            }

            // A position outside the stops returns the colour of the nearest end stop, and
            // Transparent if there are no stops.
            if (lowerStop == null || upperStop == null)
            {
                return lowerStop?.Color ?? upperStop?.Color ?? Colors.Transparent;
            }

            // At 0.25, between 0.2 (255,136,13) and 0.3 (253,179,104), the fraction is about 0.5.
            // The byte casts truncate, which gives (254,157,58).
            double offset = (position - lowerStop.Offset) / (upperStop.Offset - lowerStop.Offset);

            byte r = (byte)(lowerStop.Color.R + offset * (upperStop.Color.R - lowerStop.Color.R));
            byte g = (byte)(lowerStop.Color.G + offset * (upperStop.Color.G - lowerStop.Color.G));
            byte b = (byte)(lowerStop.Color.B + offset * (upperStop.Color.B - lowerStop.Color.B));

            // Calculate the alpha value (A)
            byte a = (byte)(lowerStop.Color.A + offset * (upperStop.Color.A - lowerStop.Color.A));
            return Color.FromArgb(a, r, g, b);
        }
        /// <summary>
        /// 发送按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendBtn_Click(object sender, RoutedEventArgs e)
		{
			// The text sent has already been reduced to digits by ColourTemp_TextChanged.
			if (sendType == 1)//如果是广播
			{
				sendDeviceManage.BroadcastDeviceControl(GlobalDataViewModel.Instance.ChannelValue, "ct", ColourTemp.Text);
			}
			else if (sendType == 2) //如果是群组
			{
				sendGroupManage.GroupDeviceControl(GlobalDataViewModel.Instance.ChannelValue, groupNo.ToString(), "ct", ColourTemp.Text);
			}
			else//单控
			{
				// The device's cached info takes the same text that is sent.
				CommonCacheMethod.DeviceInfo(chl, adr).CurrentColourTemperature = ColourTemp.Text;

				sendDeviceManage.DeviceControl(chl, adr, ((int)deviceType).ToString(), "ct", ColourTemp.Text, DeviceStaticType.Control);
			}
		}
		/// <summary>
		/// 输入框丢失焦点事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// An empty box is refilled with the global DcaConfiguration minimum, not this page's
			// MinValue. That assignment raises TextChanged again.
			if (string.IsNullOrEmpty(ColourTemp.Text))
			{
				ColourTemp.Text = DcaConfiguration.MinColourTemperatureValue.ToString();
			}

			var va = double.Parse(ColourTemp.Text);

			// A value below the page minimum is raised to it for the scroll bar and listeners. The
			// text box keeps what was typed.
			if (double.Parse(ColourTemp.Text) < colorTempView.MinValue)
			{
				va = colorTempView.MinValue;
			}

            TemperatureScrollBar.Value = va;
            Color selectcolor = CommonMethod.CalculateColorFromTemperature(va,Convert.ToDouble(colorTempView.MinValue), Convert.ToDouble(colorTempView.MaxValue));
			colorTemperatureChanged?.Invoke(va.ToString(), selectcolor);
		}
		/// <summary>
		/// 监控颜色温度的TEXT变化事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ColourTemp_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox textBox = sender as TextBox;

			if (textBox != null)
			{
				// Keeps digits only, since dots are dropped after the filter: "45.6a" becomes
				// "456". Setting Text here raises TextChanged again, and that second pass finds
				// nothing left to strip.
				textBox.Text = Regex.Replace(textBox.Text, "[^0-9.]", "").Replace(".", "");
			}

			// A cleared box notifies no one here; TextBox_LostFocus refills it later.
			if (string.IsNullOrEmpty(textBox?.Text))
			{
				return;
			}

			var va = double.Parse(textBox.Text);

			// A value above the maximum is capped in the text too, so the capped value is what
			// listeners get and what is sent.
			if (va > colorTempView.MaxValue)
			{
                va = colorTempView.MaxValue;
				textBox.Text = va.ToString();
			}

			if (currentVal != 0)
			{
				va = currentVal;
				textBox.Text = currentVal.ToString();
				currentVal = 0;
			}
			// Guards against the handler running before the scroll bar field has been set.
			if (TemperatureScrollBar != null)
			{
                TemperatureScrollBar.Value = va;
            }
			//变量值的变化
            Color selectcolor = CommonMethod.CalculateColorFromTemperature(va,Convert.ToDouble(colorTempView.MinValue), Convert.ToDouble(colorTempView.MaxValue));
			// After capping, the text equals the value used for the colour.
			colorTemperatureChanged?.Invoke(textBox.Text, selectcolor);
		}

        private void TemperatureScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Rounds down to a multiple of 100, so 4567 becomes 4500.
            colorTempView.ColourTemperatureValue = (int)(e.NewValue / 100.0) * 100;//将数字转换为100的倍数 100 200 300 400 500

            // The exact ends are kept so that a minimum or maximum that is not a multiple of 100
            // can still be reached, and a value rounded down below the minimum is raised to it.
            if (e.NewValue == colorTempView.MinValue || e.NewValue == colorTempView.MaxValue)
            {
                colorTempView.ColourTemperatureValue = (int)e.NewValue;
            }
            if (colorTempView.ColourTemperatureValue < colorTempView.MinValue)
            {
                colorTempView.ColourTemperatureValue = colorTempView.MinValue;
            }
			Color selectcolor = CommonMethod.CalculateColorFromTemperature(Convert.ToDouble(colorTempView.ColourTemperatureValue), Convert.ToDouble(colorTempView.MinValue), Convert.ToDouble(colorTempView.MaxValue));

			// Listeners get the rounded, clamped value rather than the raw thumb position.
			colorTemperatureChanged?.Invoke(colorTempView.ColourTemperatureValue.ToString(), selectcolor);
        }
    }
}
