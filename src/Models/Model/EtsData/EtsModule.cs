/*
 * Five small holders each pair an EtsModuleInstanceModel with its key: a channel and name, a
 * template, a group, or an ECG, while SensorModule carries the instance alone.
 * GlobalDataModel.EtsDataInfos and SceneInfoModel.EtsGroupList hold EtsModule entries.
 */
namespace DaliGatewayConfiguration.Models.Model.EtsData
{
    public class EtsModule
    {
        public string Channel { get; set; }
        public string Name { get; set; }
        public EtsModuleInstanceModel ModuleInstance { get; set; }       
    }

    public class TemplateModule
    {
        public string Template { get; set; }
        public EtsModuleInstanceModel ModuleInstance { get; set; }  
    }

    public class GroupModule
    {
        public string Group { get; set; }
        public EtsModuleInstanceModel ModuleInstance { get; set; }  
    }

    public class ECGModule
    {
        public string ECG { get; set; }
        public EtsModuleInstanceModel ModuleInstance { get; set; }  
    }

    public class SensorModule
    {
        public EtsModuleInstanceModel ModuleInstance {get;set;}
    }
}
