// Stand-in for the ETS SDK: the bus link to the gateway device. It plays a plain gateway that
// answers each complete request with "cmd=C;fun=F;pst=2;ack=1*", refuses frames longer than
// MaxUsedApduLength, and does nothing more.
using System;
using System.Text;
using System.Text.RegularExpressions;
using Knx.Ets.Common.Types;

namespace Knx.Ets.Sdk.Network
{
    public class DeviceManagement : IDisposable
    {
        private readonly StringBuilder request = new StringBuilder();

        public int MaxApduLength { get; set; } = 248;
        public int MaxUsedApduLength { get; set; }
        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public byte ReadFunctionProperty(ObjectType objectType, int propertyId, byte[] data, ref byte[] result)
        {
            return ReadFunctionProperty((int)objectType, propertyId, data, ref result);
        }

        /// <summary>
        /// data[0] is the session byte, data[1] the status bits (bit 0x02 marks the last chunk),
        /// the rest a chunk of the request text. Returns the session byte.
        /// </summary>
        public byte ReadFunctionProperty(int objectIndex, int propertyId, byte[] data, ref byte[] result)
        {
            // A frame longer than the APDU length in use is refused, as the device refuses it.
            if (MaxUsedApduLength > 0 && data.Length > MaxUsedApduLength)
            {
                throw new InvalidOperationException($"A frame of {data.Length} bytes exceeds the APDU length {MaxUsedApduLength}.");
            }
            if (data.Length > 2)
            {
                request.Append(Encoding.ASCII.GetString(data, 2, data.Length - 2));
                if ((data[1] & 0x02) != 0)
                {
                    var match = Regex.Match(request.ToString(), @"cmd=(\w+);fun=(\w+)");
                    request.Clear();
                    var reply = Encoding.ASCII.GetBytes($"cmd={match.Groups[1].Value};fun={match.Groups[2].Value};pst=2;ack=1*");
                    result = new byte[reply.Length + 1];
                    result[0] = 0x06;
                    Array.Copy(reply, 0, result, 1, reply.Length);
                }
            }
            return data[0];
        }
    }
}
