/*
 * Checks how bus requests are built and sent. A voltage query must be framed as "#", the body, its
 * checksum and "*". The same query must then go through a stub link whose APDU limit is 20 bytes;
 * that stub throws on any longer frame, so the request has to be split. The link is put into the
 * ConnectionManagement singleton and into SendMessage by reflection on their private fields.
 * Because that state is shared, the connection flag is reset and GlobalDataModel.RecQueue is
 * drained afterwards. A last test checks the channel list that is built from a device's module
 * instances.
 */
using System.Collections.Generic;
using System.Reflection;
using DaliGatewayConfiguration.Business.SystemManage;
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.KnxComm;
using DaliGatewayConfiguration.Models.Model;
using Knx.Ets.Sdk.Project;
using Xunit;

namespace DaliGatewayConfiguration.Tests
{
    public class BusRequestTests
    {
        [Fact]
        public void VoltageQueryIsAFrameWithItsChecksum()
        {
            var message = new SendSystemManage().CurrentVoltage("1");

            string body = $"{message.SessionId};cmd=3;fun=2;pst=0;chal=1;";
            // The body ends in ";" and its CRC-8, written as text, follows it directly before the
            // closing "*".
            Assert.Equal("#" + body + Crc8Helper.ComputeChecksum(System.Text.Encoding.ASCII.GetBytes(body)) + "*", message.Data);
            Assert.Equal("3", message.Cmd);
            Assert.Equal("2", message.Fun);
            // CRC-8, polynomial 0x07, init 0: the check value of "123456789"
            Assert.Equal("F4", Crc8Helper.ComputeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void RequestIsCutIntoFramesWithinTheGatewaysApduLength()
        {
            // the link that ConnectionManagement.Connect would have made, to a gateway with a short APDU
            var link = new Knx.Ets.Sdk.Network.DeviceManagement { MaxUsedApduLength = 20 };
            var connection = ConnectionManagement.Instance;
            typeof(ConnectionManagement).GetField("Management", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connection, link);
            connection.IsConnected = true;
            typeof(SendMessage).GetField("connectionManagement", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, connection);
            var send = typeof(SendMessage).GetMethod("KnxCmdFunc", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // KnxCmdFunc is private and is called by reflection. A frame over 20 bytes would
                // make the stub throw, so a true result means every piece fitted.
                var delivered = send.Invoke(new SendMessage(), new object[] { new SendSystemManage().CurrentVoltage("1") });

                Assert.Equal(true, delivered);
            }
            finally
            {
                connection.IsConnected = false;
                // Replies queued during the send are removed so they do not reach later tests.
                while (GlobalDataModel.RecQueue.TryDequeue(out _))
                {
                }
            }
        }

        [Fact]
        public void ChannelListHoldsTheChannelsOfTheModuleInstances()
        {
            var device = new Device { Name = "Gateway", Id = "P-01-0" };
            // Three module instances with object number bases 100, 2000 and 20, each with ECG_NO
            // 1. The assertion expects exactly "0" and "1" from them.
            foreach (var objectNumberBase in new[] { "100", "2000", "20" })
            {
                var module = new ModuleInstance { ModuleDef = new ModuleDef { Name = "ECG" } };
                module.ModuleArguments.Add(new ModuleArgument { Name = "ParamOffsBase", Value = "0" });
                module.ModuleArguments.Add(new ModuleArgument { Name = "ObjNumberBase", Value = objectNumberBase });
                module.ModuleArguments.Add(new ModuleArgument { Name = "ECG_NO", Value = "1" });
                device.ModuleInstances.Add(module);
            }
            List<string> channels = null;
            // The delegate captures the list handed to the view, so the test can read it after the
            // query.
            EtsCommonMethod.delegateChannelCombView = list => channels = list;

            EtsCommonMethod.QueryEtsDataInfos(new[] { device }, false, false, false);

            Assert.Equal(new[] { "0", "1" }, channels);
        }
    }
}
