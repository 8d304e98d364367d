/*
 * Carries the values a dialog shows for one device: Chl and Adr, its unique type, a visibility, a
 * send type and a number, and current and previous values for colour, colour temperature and
 * brightness.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using System.Windows;

namespace DaliGatewayConfiguration.Models.Model
{
    public class ShowDialogModel
    {
        /// <summary>
        /// The colour temperature limits are read from DcaConfiguration when each instance is
        /// created.
        /// </summary>
        public int MinColorTemperatureVal = DcaConfiguration.MinColourTemperatureValue;
        public int MaxColorTemperatureVal = DcaConfiguration.MaxColourTemperatureValue;


        public string Chl { get; set; }
        public string Adr { get; set; }

        public Visibility IsVisibility { get; set; }

        public ColourModel CurrentColourVal { get; set; }

        public ColourModel LastTimeColourVal { get; set; }

        /// <summary>
        /// Colour temperature values are strings here, while the limits above are ints.
        /// </summary>
        public string CurrentColorTemperatureVal { get; set; }

        public string LastTimeColorTemperatureVal { get; set; }

        public string CurrentBrightnessVal { get; set; }

        public string LastTimeBrightnessVal { get; set; }

        public UniqueTypeEnum DeviceType { get; set; }

        public int SendType { get; set; }

        public int No { get; set; }
    }
}
