/*
 * Carries a single colour temperature value as a double, with no change notification.
 */
namespace DaliGatewayConfiguration.Models.Model
{
    public class ColourTemperatureModel
    {
        public double ColourTemperatureValue { get; set; }
    }
}
