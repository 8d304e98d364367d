/*
 * Pins two helper rules. The first is which detail page type TypeToUnique picks for a device type
 * and colour type. The second is the bit numbering of ByteHelper, where setting counts positions
 * from 1 and reading counts from 0.
 */
using DaliGatewayConfiguration.Common;
using DaliGatewayConfiguration.Enums;
using Xunit;

namespace DaliGatewayConfiguration.Tests
{
    public class ProtocolRulesTests
    {
        /// <summary>
        /// For DT8 the colour type decides the result. DT6 with RGB still gives LED, DT7 gives
        /// RELAY and DT gives Unknown. The undefined value 99 falls back to LED.
        /// </summary>
        [Theory]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.CTEM, UniqueTypeEnum.CW)]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.RGB, UniqueTypeEnum.RGB)]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.RGBW, UniqueTypeEnum.RGBW)]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.XY, UniqueTypeEnum.XY)]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.LAM, UniqueTypeEnum.LED)]
        [InlineData(DeviceTypeEnum.DT8, ColourTypeEnum.Unknown, UniqueTypeEnum.Unknown)]
        [InlineData(DeviceTypeEnum.DT6, ColourTypeEnum.RGB, UniqueTypeEnum.LED)]
        [InlineData(DeviceTypeEnum.DT7, ColourTypeEnum.LAM, UniqueTypeEnum.RELAY)]
        [InlineData(DeviceTypeEnum.DT, ColourTypeEnum.LAM, UniqueTypeEnum.Unknown)]
        [InlineData(DeviceTypeEnum.DT1, ColourTypeEnum.LAM, UniqueTypeEnum.DT1NONSWITCH)]
        [InlineData((DeviceTypeEnum)99, ColourTypeEnum.LAM, UniqueTypeEnum.LED)]
        public void TypeToUniqueChoosesTheDetailPageOfTheGear(DeviceTypeEnum type, ColourTypeEnum colour, UniqueTypeEnum expected)
        {
            Assert.Equal(expected, EnumTypeToUniqueType.TypeToUnique(type, colour));
        }

        [Fact]
        public void FrameHeaderBitsCountFromOneWhenSetAndFromZeroWhenRead()
        {
            // Positions count from 1 at the low bit: position 1 gives 0x01 and position 8 gives
            // 0x80.
            Assert.Equal(0x01, ByteHelper.SetBitValueByStartLow(0, 1, true));
            // the heartbeat flag byte of ConnectionManagement.Connect: bit 2 only
            Assert.Equal(0x02, ByteHelper.SetBitValueByStartLow(0, 2, true));
            Assert.Equal(0x80, ByteHelper.SetBitValueByStartLow(0, 8, true));
            // Clearing position 2 in 0xFF removes bit 0x02 and gives 0xFD.
            Assert.Equal(0xFD, ByteHelper.SetBitValueByStartLow(0xFF, 2, false));
            // Positions 0 and 9 lie outside 1 to 8 and leave the byte unchanged.
            Assert.Equal(0x05, ByteHelper.SetBitValueByStartLow(0x05, 0, true));
            Assert.Equal(0x05, ByteHelper.SetBitValueByStartLow(0x05, 9, true));
            // Counting from the high bit, position 1 is 0x80 and clearing position 8 in 0xFF gives
            // 0xFE.
            Assert.Equal(0x80, ByteHelper.SetBitValueByStartHigh(0, 1, true));
            Assert.Equal(0xFE, ByteHelper.SetBitValueByStartHigh(0xFF, 8, false));

            // Reading counts from 0: 0x05 has bits 0 and 2 set. 0x06 has bits 1 and 2 set, and
            // both Current and Tail read true from it.
            Assert.True(ByteHelper.GetBitValue(0x05, 0));
            Assert.False(ByteHelper.GetBitValue(0x05, 1));
            Assert.True(ByteHelper.GetBitValue(0x06, (byte)CmdSendResultStateBitEnum.Current));
            Assert.True(ByteHelper.GetBitValue(0x06, (byte)CmdSendResultStateBitEnum.Tail));
        }
    }
}
