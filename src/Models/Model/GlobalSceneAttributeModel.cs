/*
 * Attributes of one global scene; GlobalDataModel.GlobalSceneAttributes creates sixteen of them
 * with SceneNo 0 to 15.
 */
namespace DaliGatewayConfiguration.Models.Model
{
    public class GlobalSceneAttributeModel
    {
        public int SceneNo { get; set; }

        public string Channel { get; set; }

        public string GradualChangeTime { get; set; }

        public string KnxsceneNo { get; set; }

        public string Order { get; set; }

    }
}
