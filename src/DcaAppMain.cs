/*
 * Acts as the ETS device-configuration add-in entry point: the host constructs it, calls
 * Initialize with the project and configuration documents, then asks GetDcaUi for the device
 * editor and notifies it of project and device lifecycle events. Project, current device and
 * instance are held in static fields, so every instance shares them and the last constructed
 * instance becomes Instance. The title is read from the user configuration's AppTitle element
 * during Initialize. It is handed to the view model as a delegate, so the UI gets whatever Title
 * holds at the moment it asks.
 */
using System;
using System.AddIn;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.Project;
using DaliGatewayConfiguration.Models.ViewModel;
using DaliGatewayConfiguration.Views;
using Knx.Ets.Sdk;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Models.Model;

namespace DaliGatewayConfiguration
{
    [AddIn("Dali Gateway App", Publisher = "JALRATIX", Version = "2.1.3.6")]
    public class DcaAppMain : IDeviceConfigurationAddIn
    {
        private XmlDocument _configuration;
        private XmlDocument _userConfiguration;
        /// <summary>
        /// Set only in Initialize; GetDcaUi reads its Id, so calling GetDcaUi before Initialize
        /// throws inside the try and yields a null UI.
        /// </summary>
        private static Project _project;
        /// <summary>
        /// Null until SetNowDevice is called; EnforceWriteAccess and the project log lines check
        /// for that.
        /// </summary>
        private static Device _nowDevice;
        private static DcaAppMain _mInstance;

        public DcaAppMain()
        {
            _mInstance = this;
            Title = DcaConfiguration.Title;
        }

        public static void SetNowDevice(Device pDevice)
        {
            _nowDevice = pDevice;
        }

        public void Dispose()
        {
            LogUtil.Info("【吊销DCA APP】");
        }

        #region Properties
        public static string Id => DcaConfiguration.AppId;

        public static string ProjectNotesId => DcaConfiguration.ProjectNotesId;

        #region IDeviceConfigurationAddIn Members

        public string AppId => Id;

        /// <summary>
        /// Lazily builds an empty document whose only element is named after AppId when the host
        /// has supplied none.
        /// </summary>
        public XmlDocument Configuration => _configuration ?? (_configuration = CreateDoc());

        public XmlDocument UserConfiguration
        {
            get
            {
                if (_userConfiguration == null)
                {
                    _userConfiguration = CreateDoc();
                    // On a fresh document from CreateDoc this finds the root element, so AppTitle
                    // becomes its child holding the constructor's title.
                    var parentPath = _userConfiguration.SelectSingleNode($"//{AppId}");
                    if (parentPath != null)
                    {
                        var newNode = _userConfiguration.CreateElement(string.Empty, "AppTitle", string.Empty);
                        newNode.InnerText = Title;
                        parentPath.AppendChild(newNode);
                    }

                }
                return _userConfiguration;
            }
        }

        private XmlDocument CreateDoc()
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration xmldecl;

            xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

            // A new document has no root yet, so this is null and InsertBefore appends the
            // declaration; the root added next therefore follows it.
            XmlElement root = doc.DocumentElement;

            doc.InsertBefore(xmldecl, root);

            XmlElement higherPathNode = doc.CreateElement(string.Empty, AppId, string.Empty);

            doc.AppendChild(higherPathNode);

            return doc;
        }
        private string Title { get; set; }

        private void SetTitle()
        {
            // If the host's user configuration lacks AppTitle, Title keeps the value set in the
            // constructor.
            var itemValue = UserConfiguration.SelectSingleNode($"//{AppId}/AppTitle");
            if (itemValue != null)
            {
                Title = itemValue.InnerText;
            }

        }
        public FrameworkElement GetAddInUI()
        {
            return null;
        }

        //当选择对象时
        public void Ets4SelectionChanged(IEnumerable<DomObject> selectedObjects)
        {
            LogUtil.Info("当选择对象时");
        }

        public void ToolbarItemClick(string itemIdentifier)
        {
        }

        private IInitializationContext iInitializationContext;
        public IInitializationContext IInitializationContext => iInitializationContext;

        public void Initialize(IInitializationContext initializationContext)
        {
            _configuration = initializationContext.Configuration;
            _userConfiguration = initializationContext.UserConfiguration;
            _project = initializationContext.Project;
            iInitializationContext = initializationContext;
            // Runs after the host documents are stored so it reads the host's AppTitle rather than
            // a generated document.
            SetTitle();
            //创建ProjectNotesId
            if (!initializationContext.Project.AddinData.Any())
            {
                initializationContext.Project.AddinData.Add(ProjectNotesId, new byte[0]);
            }
        }

        public FrameworkElement GetSidebarControl(IEnumerable<object> selectedObjects)
        {
            return null;
        }

        public FrameworkElement GetSidebarProperties(IEnumerable<object> selectedObjects)
        {
            return null;
        }

        public bool ShowConfigurationDialog(XmlDocument configuration, XmlDocument userConfiguration)
        {
            // Adopts the host's documents for later Configuration and UserConfiguration reads
            // without showing any dialog.
            _configuration = configuration;
            _userConfiguration = userConfiguration;
            return false;
        }

        /// <summary>
        /// Every device in the list has its comment cleared. The one whose individual address
        /// matches the current device is also recorded as the affected device; before any device's
        /// UI has been opened there is no current device and none is recorded.
        /// </summary>
        private static void EnforceWriteAccess(IEnumerable<Device> devices)
        {
            foreach (var device in devices)
            {
                if (_nowDevice != null && device.IndividualAddressString == _nowDevice.IndividualAddressString)
                {
                    GlobalDataModel.affectedDevice = _nowDevice;
                    LogUtil.Info("受影响的设备" + _nowDevice.IndividualAddressString);
                }
                device.Comment = string.Empty;
            }
        }

        public FrameworkElement GetDcaUi(IEnumerable<Device> devices)
        {
            try
            {
                // Stored globally before the control is built, so the device list is set even if
                // construction then fails.
                GlobalDataModel.devices = devices;
                return new DcaAppMainControl()
                {
                    DataContext = new DaliDcaModel(devices, () => Title, _project),
                    projectId = _project.Id
                };
            }
            catch (Exception e)
            {
                // Any failure, including a missing project, is logged and a null UI is returned to
                // the host.
                LogUtil.Error($"【DCA异常】{e}");
                return null;
            }
        }

        public void OnProjectOpened(Project openedProject)
        {
            // ETS can open a project before any device's UI has set _nowDevice.
            LogUtil.Info("打开项目" + _nowDevice?.IndividualAddressString);
        }

        public void OnProjectClosing(Project closingProject, bool changesSinceProjectOpened)
        {
            LogUtil.Info("关闭项目" + _nowDevice?.IndividualAddressString);
        }

        public void OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons reason, IEnumerable<Device> affectedDevices)
        {
            // Every other reason clears the comments of all affected devices.
            if (reason != DcaLifeCycleEventReasons.EnteringDeviceEditorForOneallyChangedDevice)
            {
                EnforceWriteAccess(affectedDevices);
            }
        }

        #endregion
        #endregion

        public static DcaAppMain Instance => _mInstance;
        public Project ActiveProject => _project;
        public Device NowDevice => _nowDevice;
    }
}
