using System;

namespace DaliGatewayConfiguration.Common
{
    public static class ByteHelper
    {

        /// <summary>
        /// 设置指定第几位改变
        /// </summary>
        /// <param name="data">指令</param>
        /// <param name="index">开始位</param>
        /// <param name="value">改变的值</param>
        public static byte SetBitValueByStartLow(this byte data, int index, bool value)
        {
            if (index > 8 || index < 1)
            {
                return data;
            }
            // Index counts from 1 at the lowest bit: 1 gives mask 1, 2 gives 2, 3 gives 4, 8 gives
            // 128.
            var start = index < 2 ? index : 2 << (index - 2);
            return value ? (byte)(data | start) : (byte)(data & ~start);
        }

        /// <summary>
        /// 设置指定第几位改变
        /// </summary>
        /// <param name="data">指令</param>
        /// <param name="index">开始位</param>
        /// <param name="value">改变的值</param>
        public static byte SetBitValueByStartHigh(byte data, int index, bool value)
        {
            if (index > 8 || index < 1)
            {
                return data;
            }
            // Index counts from 1 at the highest bit: 1 gives mask 128, 2 gives 64, 8 gives 1.
            return value ? (byte)(data | (1 << (8 - index))) : (byte)(data & ~(1 << (8 - index)));
        }

        /// <summary>
        /// 获取byte的第几位数值
        /// </summary>
        /// <param name="value">指令</param>
        /// <param name="bit">位数</param>
        public static bool GetBitValue(byte value, byte bit)
        {
            // Bit counts from 0 at the lowest bit: bit 0 of 0x05 is true, bit 1 is false.
            return ((value >> bit) & 1) == 1;
        }

        /// <summary>
        /// byte[]到base64string
        /// </summary>
        public static string GetByteToBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }
    }

}
