// Stand-in for the ETS SDK: the add-in contract that ETS loads and the context it hands in.
using System;
using System.Collections.Generic;
using System.Windows;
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

    public interface IDeviceConfigurationAddIn : IDisposable
    {
        string AppId { get; }
        XmlDocument Configuration { get; }
        XmlDocument UserConfiguration { get; }
        void Initialize(IInitializationContext initializationContext);
        FrameworkElement GetAddInUI();
        void Ets4SelectionChanged(IEnumerable<DomObject> selectedObjects);
        void ToolbarItemClick(string itemIdentifier);
        FrameworkElement GetSidebarControl(IEnumerable<object> selectedObjects);
        FrameworkElement GetSidebarProperties(IEnumerable<object> selectedObjects);
        bool ShowConfigurationDialog(XmlDocument configuration, XmlDocument userConfiguration);
        FrameworkElement GetDcaUi(IEnumerable<Device> devices);
        void OnProjectOpened(Project.Project openedProject);
        void OnProjectClosing(Project.Project closingProject, bool changesSinceProjectOpened);
        void OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons reason, IEnumerable<Device> affectedDevices);
    }
}
