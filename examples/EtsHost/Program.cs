using System;
using System.Windows;
using System.Xml;
using DaliGatewayConfiguration;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.Project;

namespace EtsHost
{
    /// <summary>
    /// Does ETS's part: loads the plug-in for one gateway device of a stand-in project and shows its UI.
    /// </summary>
    public static class Program
    {
        private class InitializationContext : IInitializationContext
        {
            public XmlDocument Configuration { get; set; }
            public XmlDocument UserConfiguration { get; set; }
            public Project Project { get; set; }
        }

        [STAThread]
        public static void Main()
        {
            var project = new Project { Id = "P-0001", Name = "Demo project" };
            var device = new Device { Id = "P-0001-0_DI-1", Name = "KNX-DALI gateway", IndividualAddressString = "1.1.1", ParentProject = project };
            device.ModuleInstances.Add(Module("100"));
            device.ModuleInstances.Add(Module("2000"));

            var addIn = new DcaAppMain();
            addIn.Initialize(new InitializationContext { Configuration = addIn.Configuration, UserConfiguration = addIn.UserConfiguration, Project = project });
            var application = new Application();
            var window = new Window { Title = "ETS", Width = 1200, Height = 800 };
            window.Content = addIn.GetDcaUi(new[] { device });
            application.Run(window);
            addIn.Dispose();
        }

        /// <summary>
        /// A gear module instance; its object number base puts it on channel 0 (27 to 1902) or 1.
        /// </summary>
        private static ModuleInstance Module(string objectNumberBase)
        {
            var module = new ModuleInstance { ModuleDef = { Name = "ECG" } };
            module.ModuleArguments.Add(new ModuleArgument { Name = "ParamOffsBase", Value = "0" });
            module.ModuleArguments.Add(new ModuleArgument { Name = "ObjNumberBase", Value = objectNumberBase });
            module.ModuleArguments.Add(new ModuleArgument { Name = "ECG_NO", Value = "1" });
            return module;
        }
    }
}
