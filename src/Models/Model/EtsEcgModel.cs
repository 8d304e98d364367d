/*
 * Holds one ECG entry as strings; GlobalDataModel.DeviceClashAddress collects entries of this
 * type.
 */
namespace DaliGatewayConfiguration.Models.Model
{
    public class EtsEcgModel
    {
        public string Channel { get; set; }

        public string Ecg { get; set; }

        public string Type { get; set; }
        public string ColourType { get; set; }
        public string Cate { get; set; }
    }
}
