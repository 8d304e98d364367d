/*
 * Holds one scene setting as text: Scsno, Ksno and a gradient time, then channel, number, type and
 * the brightness, colour temperature and colour values, each beside an int Keep flag.
 */
namespace DaliGatewayConfiguration.Models.Model
{

    /// <summary>
    /// 场景管理
    /// </summary>
    public class SceneManageModel
    {
        public string Scsno { get; set; }

        public string Ksno { get; set; }

        public string GradientTime { get; set; }

        /// <summary>
        /// BUS添加下列属性
        /// </summary>
        public string Channel { get; set; }
        public string Number { get; set; }
        public string Type { get; set; }
        public int IsEnable { get; set; }
        public string Brightness { get; set; }
        public int KeepBrightness { get; set; }
        public string ColourTemperature { get; set; }
        public int KeepColourTemperature { get; set; }
        public string Colour { get; set; }
        public int KeepColour { get; set; }

        /// <summary>
        /// Colour appears both as one Colour string and as separate R, G, B, W, A, X and Y strings;
        /// ColourA is a string here but an int field in DeviceSceneModel.
        /// </summary>
        public string ColourR { get; set; }

        public string ColourG { get; set; }

        public string ColourB { get; set; }

        public string ColourW { get; set; }

        public string ColourA { get; set; }
        public string ColourX { get; set; }
        public string ColourY { get; set; }
    }
}
