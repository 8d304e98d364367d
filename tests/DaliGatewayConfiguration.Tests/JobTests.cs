/*
 * Tests the add-in entry class DcaAppMain and several reply handlers. The app tests check that the
 * configuration documents use the app id as root. They check that Initialize gives a project
 * without notes an empty ProjectNotes entry and leaves an existing one untouched. They also check
 * that comments are cleared and the current device recorded on a download, but not when the device
 * editor is entered. The reply tests feed raw gateway frames and capture what the static delegates
 * pass on. Static state such as the current device, GlobalDataModel fields and delegates is set
 * first, because it persists across tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DaliGatewayConfiguration.Business.SceneManage;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Business.UpgradationManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.Project;
using Xunit;

namespace DaliGatewayConfiguration.Tests
{
    public class JobTests
    {
        /// <summary>
        /// A minimal initialization context, so Initialize can be called with a chosen project and
        /// documents.
        /// </summary>
        private class Context : IInitializationContext
        {
            public XmlDocument Configuration { get; set; }
            public XmlDocument UserConfiguration { get; set; }
            public Project Project { get; set; }
        }

        [Fact]
        public void LoadingTheAppGivesDocumentsWithTheAppIdRootAndOneProjectNotesEntry()
        {
            var app = new DcaAppMain();
            Assert.Equal("M0085-A0218", app.Configuration.DocumentElement.Name);
            Assert.Equal("Dali Gateway App", app.UserConfiguration.SelectSingleNode("//M0085-A0218/AppTitle").InnerText);

            var empty = new Project();
            app.Initialize(new Context { Configuration = app.Configuration, UserConfiguration = app.UserConfiguration, Project = empty });
            // The indexer of the stub collection throws when the id is absent, so this also proves
            // the entry was created.
            Assert.Equal(new byte[0], empty.AddinData["ProjectNotes"].Data);

            var withNotes = new Project();
            withNotes.AddinData.Add("ProjectNotes", new byte[] { 65 });
            app.Initialize(new Context { Configuration = app.Configuration, UserConfiguration = app.UserConfiguration, Project = withNotes });
            // Single proves no second entry was added, and the data byte 65 is kept.
            Assert.Equal(new byte[] { 65 }, withNotes.AddinData.Single().Data);
        }

        [Fact]
        public void DeviceAffectingOperationClearsCommentsAndRecordsTheCurrentDevice()
        {
            var current = new Device { IndividualAddressString = "1.1.1" };
            var other = new Device { IndividualAddressString = "1.1.2", Comment = "other" };
            var same = new Device { IndividualAddressString = "1.1.1", Comment = "same" };
            // The current device and affectedDevice are static, so both are set before the app is
            // built.
            DcaAppMain.SetNowDevice(current);
            GlobalDataModel.affectedDevice = null;
            var app = new DcaAppMain();

            // Entering the device editor changes neither comments nor affectedDevice.
            app.OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons.EnteringDeviceEditorForOneallyChangedDevice, new[] { other, same });
            Assert.Equal("other", other.Comment);
            Assert.Null(GlobalDataModel.affectedDevice);

            // A download clears the comment of each affected device, whether or not its address
            // matches the current one. It records the current device, not an affected one, as
            // affectedDevice.
            app.OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons.Download, new[] { other, same });
            Assert.Equal("", other.Comment);
            Assert.Equal("", same.Comment);
            Assert.Same(current, GlobalDataModel.affectedDevice);
        }

        [Fact]
        public void ProjectOpenCloseAndDownloadBeforeAnyDeviceUiClearCommentsAndRecordNoDevice()
        {
            // With no current device, a download still clears comments, and affectedDevice stays
            // null.
            DcaAppMain.SetNowDevice(null);
            GlobalDataModel.affectedDevice = null;
            var app = new DcaAppMain();
            var device = new Device { IndividualAddressString = "1.1.1", Comment = "note" };

            app.OnProjectOpened(new Project());
            app.OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons.Download, new[] { device });
            app.OnProjectClosing(new Project(), false);

            Assert.Equal("", device.Comment);
            Assert.Null(GlobalDataModel.affectedDevice);
        }

        [Fact]
        public void SceneReadShowsXyAsCoordinatesFromBothFirmwares()
        {
            var shown = new List<string>();
            ReceiveSceneManage.delegateGlobalScene = (scsno, ksno, chal, nub, type, enb, bt, ct, colour, ft, kb, kct, kc, pst) => shown.Add(CommonMethod.ColourParameterView(colour));
            GlobalDataModel.GlobalSceneAttributes[0].KnxsceneNo = "1";
            // newer firmware: a 10-byte record, x 3127 and y 3290 big-endian, type XY
            var record = Convert.ToBase64String(new byte[] { 0, 1, 1, 0, 0x0C, 0x37, 0x0C, 0xDA, 0, (byte)UniqueTypeEnum.XY });

            new ReceiveSceneManage().ReceiveSceneManageMessage("15", $"#1;cmd=5;fun=15;pst=2;chal=0,val={record};00*");
            new ReceiveSceneManage().ReceiveSceneManageMessage("5", "#1;cmd=5;fun=5;pst=2;scsno=0,chal=0,nub=0,enb=1,xy=|3127|3290;00*");

            // Bytes 0x0C37 are 3127 and 0x0CDA are 3290. Divided by 10000 they give 0.3127 and
            // 0.329, with the trailing zero dropped. The base64 record of fun 15 and the
            // xy=|3127|3290 text of fun 5 must give the same text.
            Assert.Equal(new[] { "X:0.3127;Y:0.329", "X:0.3127;Y:0.329" }, shown);
            // a stored entry's colour, as the tree is rebuilt from it, stays as it is shown
            Assert.Equal("R:1;G:2;B:3", CommonMethod.ColourParameterView("R:1;G:2;B:3"));
        }

        [Fact]
        public void VoltageReplyIsHandedToThePageInMilliampsAndVolts()
        {
            string shown = null;
            ReceiveSystemManage.delegateCurrentVoltage = value => shown = value;

            new ReceiveSystemManage().ReceiveSystemManageMessage("2", "#7;cmd=3;fun=2;pst=2;chal=0,ma=120,vt=2305;5A*");

            // ma=120 passes through as milliamps; vt=2305 is divided by 10 to give 230.5 volts.
            Assert.Equal("120mA/230.5V", shown);
        }

        /// <summary>
        /// A slaveack of 241 means success. A missing slaveack, or one that is not a number, means
        /// failure.
        /// </summary>
        [Theory]
        [InlineData("#3;cmd=6;fun=4;pst=2;deviceid=1,slaveack=241;1C*", UpgradeAckEnum.SUCCESS)]
        [InlineData("#3;cmd=6;fun=4;pst=2;deviceid=1;1C*", UpgradeAckEnum.FAILT)]
        [InlineData("#3;cmd=6;fun=4;pst=2;deviceid=1,slaveack=x;1C*", UpgradeAckEnum.FAILT)]
        public void FirmwareStepReplyIsReadFromTheSlaveAck(string reply, UpgradeAckEnum expected)
        {
            Assert.Equal(expected, ReceiveUpgradeManage.ReceiveUpdateFirmwareAck(reply));
        }
    }
}
