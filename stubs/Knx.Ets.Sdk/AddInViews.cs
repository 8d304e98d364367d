// Stand-in for the ETS SDK: the add-in contract that ETS loads and the context it hands in.
using System;
using System.Collections.Generic;
using System.Xml;
using Knx.Ets.Sdk.Project;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    public enum DcaLifeCycleEventReasons
    {
        EnteringDeviceEditorForOneallyChangedDevice,
        Download,
        Other
    }

    public interface IInitializationContext
    {
        XmlDocument Configuration { get; }
        XmlDocument UserConfiguration { get; }
        Project.Project Project { get; }
    }

    /// <summary>
    /// Only the members that need no WPF type: the UI members (GetAddInUI, GetSidebarControl,
    /// GetSidebarProperties, GetDcaUi) are called by ETS on the add-in's class and nothing here
    /// calls them through this interface, so the class still loads where WPF is missing.
    /// </summary>
    public interface IDeviceConfigurationAddIn : IDisposable
    {
        string AppId { get; }
        XmlDocument Configuration { get; }
        XmlDocument UserConfiguration { get; }
        void Initialize(IInitializationContext initializationContext);
        void Ets4SelectionChanged(IEnumerable<DomObject> selectedObjects);
        void ToolbarItemClick(string itemIdentifier);
        bool ShowConfigurationDialog(XmlDocument configuration, XmlDocument userConfiguration);
        void OnProjectOpened(Project.Project openedProject);
        void OnProjectClosing(Project.Project closingProject, bool changesSinceProjectOpened);
        void OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons reason, IEnumerable<Device> affectedDevices);
    }
}
