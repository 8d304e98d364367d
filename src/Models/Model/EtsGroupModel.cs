/*
 * Holds one group entry: channel, group number, type and colour type, all as strings.
 */
namespace DaliGatewayConfiguration.Models.Model
{
   public class EtsGroupModel
    {
        public string Channel { get; set; }
        public string GroupNo { get; set; }
        public string Type { get; set; }
        public string ColourType { get; set; }

    }
}
