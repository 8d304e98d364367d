namespace DaliGatewayConfiguration.Common
{
    /// <summary>
    /// The checksum that every frame carries between its body and '*'.
    /// </summary>
    public static class Crc8Helper
    {
        /// <summary>
        /// CRC-8 with polynomial 0x07, initial value 0, no reflection and no final XOR, as two
        /// upper-case hex digits.
        /// </summary>
        public static string ComputeChecksum(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }
            return crc.ToString("X2");
        }
    }
}
