/*
 * Bundles the scene entries, ETS group modules and scene devices in one object; no list is created
 * here, so each stays null until assigned.
 */
using DaliGatewayConfiguration.Models.Model.EtsData;
using System.Collections.Generic;

namespace DaliGatewayConfiguration.Models.Model
{
    
    public class SceneInfoModel
    {
        public List<ReceiveSceneModel> SceneAllList { get; set; }

        public List<EtsModule> EtsGroupList { get; set; }

        public List<SceneDeviceModel> SceneDeviceList { get; set; }
   
    }
}
