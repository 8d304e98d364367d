/*
 * Holds one scene entry of a device: its number, brightness, and colour as separate R, G, B, W, X,
 * Y and colour temperature strings, with IsEnabled as an int and ColourA as a field defaulting to
 * 255.
 */
namespace DaliGatewayConfiguration.Models.Model
{
    public class DeviceSceneModel
    {
        public string No { get; set; }

        public string Brightness { get; set; }

        public string ColourR { get; set; }

        public string ColourG { get; set; }

        public string ColourB { get; set; }

        public string ColourW { get; set; }

        public string ColourTemperature { get; set; }

        public string ColourX { get; set; }

        public string ColourY { get; set; }

        public int IsEnabled { get; set; }

        public int ColourA = 255;

    }
}
