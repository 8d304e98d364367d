/*
 * Holds one scene entry: scene and KNX scene numbers, channel, number, type, enable flag,
 * brightness, colour temperature, colour and fateTime, all as strings.
 */
namespace DaliGatewayConfiguration.Models.Model
{
    public class ReceiveSceneModel
    {
        public string SceneNo { get; set; }

        public string KnxSceneNo { get; set; }

        public string Channel { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }

        public string Enable { get; set; }

        public string Brightness { get; set; }
        public string ColourTemperature { get; set; }

        public string Colour { get; set; }

        public string fateTime { get; set; }
    }
}
