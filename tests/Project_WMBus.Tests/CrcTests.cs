/*
 * Checks that Crc16DNP.Calculate_CRC16 gives the standard check value and agrees with the
 * bit-by-bit ReferenceCrc in FrameTests.cs for empty, one-byte and mixed inputs.
 */
using Project_WMBus;
using Xunit;

namespace Project_WMBus.Tests
{
    public class CrcTests
    {
        [Fact]
        public void CheckValueOf123456789IsC2B7()
        {
            // The CRC comes back as two bytes, high byte first, so 0xC2B7 for the ASCII digits 1
            // to 9 reads C2, B7.
            Assert.Equal(new byte[] { 0xC2, 0xB7 }, new Crc16DNP().Calculate_CRC16(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }

        [Theory]
        [InlineData(new byte[0])]                    // start 0, inverted: FF FF
        [InlineData(new byte[] { 0x80 })]            // top data bit feeds back
        [InlineData(new byte[] { 0x00, 0x01, 0xFF, 0x3D, 0x65 })]
        public void CrcFollowsTheRule(byte[] data)
        {
            Assert.Equal(ReferenceCrc.Of(data), new Crc16DNP().Calculate_CRC16(data));
        }
    }
}
