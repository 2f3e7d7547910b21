/*
 * Builds the expected wire frame of a module command independently and compares it with the
 * private GetHeader, GetFooter and GetFrame of wMBusModule, reached by reflection. ReferenceCrc
 * computes the CRC bit by bit and shares no code with Crc16DNP. Its own result is first pinned to
 * the check value, so a mismatch in a frame points at the product code.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Project_WMBus.Tests
{
    /// <summary>
    /// Independent CRC after the module's rule: polynomial 0x3D65, start 0, MSB first,
    /// final XOR 0xFFFF, high byte first.
    /// </summary>
    internal static class ReferenceCrc
    {
        public static byte[] Of(params byte[] data)
        {
            int crc = 0;
            foreach (byte b in data)
            {
                // Each byte enters the top 8 bits of the 16-bit register and is processed MSB
                // first.
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                {
                    // Shift out the top bit and XOR the polynomial when that bit was 1; the mask
                    // keeps the int to 16 bits. For empty input the loop never runs, and 0 ^
                    // 0xFFFF gives FF FF.
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x3D65) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            crc ^= 0xFFFF;
            return new[] { (byte)(crc >> 8), (byte)crc };
        }

        /// <summary>
        /// A5, big-endian length of payload, payload, CRC of payload.
        /// </summary>
        public static byte[] Frame(params byte[] payload)
        {
            return new byte[] { 0xA5, (byte)(payload.Length >> 8), (byte)payload.Length }
                .Concat(payload).Concat(Of(payload)).ToArray();
        }
    }

    public class FrameTests
    {
        private static object CallPrivate(string name, params object[] args)
        {
            // Only static non-public methods are searched. A misspelt name gives null here, and
            // the test fails with a null reference at Invoke.
            MethodInfo m = typeof(wMBusModule).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            return m.Invoke(null, args);
        }

        [Fact]
        public void ReferenceCrcMatchesCheckValue()
        {
            Assert.Equal(new byte[] { 0xC2, 0xB7 }, ReferenceCrc.Of(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }

        [Theory]
        [InlineData(0x0A, 0)]    // Ping: no parameters
        [InlineData(0x06, 1)]    // GetConfiguration(EncryptionKey): 06 17
        [InlineData(0xFB, 299)]  // 300 payload bytes: length 01 2C
        public void CommandFrameIsStartLengthCommandParametersCrc(int command, int paramCount)
        {
            // The command byte is followed by paramCount bytes counting up from 0x17, and the cast
            // wraps past 0xFF. For 0xFB, 299 parameters make 300 bytes, so the length bytes must
            // be 01 2C.
            byte[] data = new[] { (byte)command }
                .Concat(Enumerable.Range(0, paramCount).Select(i => (byte)(0x17 + i))).ToArray();

            byte[] header = (byte[])CallPrivate("GetHeader", (wMBusModule.Command)command, data);
            byte[] footer = (byte[])CallPrivate("GetFooter", data);
            byte[] frame = (byte[])CallPrivate("GetFrame", header, data, footer);

            // Expected: start byte A5, the length of command plus parameters high byte first,
            // those bytes, then their CRC.
            byte[] expected = new byte[] { 0xA5, (byte)(data.Length >> 8), (byte)(data.Length & 0xFF) }
                .Concat(data).Concat(ReferenceCrc.Of(data)).ToArray();
            Assert.Equal(expected, frame);
        }
    }
}
