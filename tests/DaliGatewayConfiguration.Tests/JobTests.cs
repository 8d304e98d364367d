using System.Linq;
using System.Xml;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Business.UpgradationManage;
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Knx.Ets.Sdk.Project;
using Xunit;

namespace DaliGatewayConfiguration.Tests
{
    public class JobTests
    {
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
            Assert.Equal(new byte[0], empty.AddinData["ProjectNotes"].Data);

            var withNotes = new Project();
            withNotes.AddinData.Add("ProjectNotes", new byte[] { 65 });
            app.Initialize(new Context { Configuration = app.Configuration, UserConfiguration = app.UserConfiguration, Project = withNotes });
            Assert.Equal(new byte[] { 65 }, withNotes.AddinData.Single().Data);
        }

        [Fact]
        public void DeviceAffectingOperationClearsCommentsAndRecordsTheCurrentDevice()
        {
            var current = new Device { IndividualAddressString = "1.1.1" };
            var other = new Device { IndividualAddressString = "1.1.2", Comment = "other" };
            var same = new Device { IndividualAddressString = "1.1.1", Comment = "same" };
            DcaAppMain.SetNowDevice(current);
            GlobalDataModel.affectedDevice = null;
            var app = new DcaAppMain();

            app.OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons.EnteringDeviceEditorForOneallyChangedDevice, new[] { other, same });
            Assert.Equal("other", other.Comment);
            Assert.Null(GlobalDataModel.affectedDevice);

            app.OnDeviceAffectingOperationIsStarting(DcaLifeCycleEventReasons.Download, new[] { other, same });
            Assert.Equal("", other.Comment);
            Assert.Equal("", same.Comment);
            Assert.Same(current, GlobalDataModel.affectedDevice);
        }

        [Fact]
        public void VoltageReplyIsHandedToThePageInMilliampsAndVolts()
        {
            string shown = null;
            ReceiveSystemManage.delegateCurrentVoltag = value => shown = value;

            new ReceiveSystemManage().ReceiveSystemManageMessage("2", "#7;cmd=3;fun=2;pst=2;chal=0,ma=120,vt=2305;5A*");

            Assert.Equal("120mA/230.5V", shown);
        }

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
