/*
 * Holds one device's settings as strings: channel and address, enable and read type, brightness
 * levels and limits, and colour and colour temperature values. FadeTime is the only int, and the
 * device also carries a list of group numbers and a list of scene entries.
 */
using System.Collections.Generic;

namespace DaliGatewayConfiguration.Models.Model
{
    public class DeviceDetailModel
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them directly.
        /// </summary>
        public DeviceDetailModel()
        {
            Groups = new List<int>();
            Scenes = new List<DeviceSceneModel>();
        }
        public string Channel { get; set; }

        public string Address { get; set; }

        public string Enable { get; set; }

        public string ReadType { get; set; }

        public string DeviceType { get; set; }

        public string PowerOnBrightness { get; set; }

        public string PowerOffBrightness { get; set; }

        public int FadeTime { get; set; }

        public string MaxBrightness { get; set; }

        public string MinBrightness { get; set; }

        public string MinPhysicalBrightness { get; set; }

        public string OpenColour { get; set; }

        public string OfflineColour { get; set; }

        public string OpenColourTemperature { get; set; }

        public string OfflineColourTemperature { get; set; }

        public List<int> Groups { get; set; }

        public List<DeviceSceneModel> Scenes { get; set; }

    }
}
