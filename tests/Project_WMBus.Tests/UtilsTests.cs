/*
 * Tests for the Utils helpers and the enum text extensions: CRC appending, hex conversion both
 * ways, big-endian reads at an index, and the fallback order of the ToStringX family of texts.
 */
using System;
using System.Linq;
using Xunit;

namespace Project_WMBus.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void AddCrcAppendsCrcOfBytesAfterTheFirstThreeAndLeavesInputAlone()
        {
            // The CRC covers only the bytes from index 3 on, leaving out A5 00 03. The result is a
            // new array, and the input must stay unchanged.
            byte[] buff = { 0xA5, 0x00, 0x03, 0x0A, 0x80, 0xFF };

            byte[] result = Utils.AddCrc(buff);

            Assert.Equal(buff.Concat(ReferenceCrc.Of(0x0A, 0x80, 0xFF)).ToArray(), result);
            Assert.Equal(new byte[] { 0xA5, 0x00, 0x03, 0x0A, 0x80, 0xFF }, buff);
        }

        [Fact]
        public void HexStringRoundTrip()
        {
            // Dashes are skipped and the case of hex digits does not matter; the output is
            // uppercase with no separators.
            byte[] bytes = Utils.ConvertHexStringToByteArray("0A-ff-10");

            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, bytes);
            Assert.Equal("0AFF10", Utils.ConvertByteArrayToHexString(bytes));
        }

        [Fact]
        public void OddNumberOfHexDigitsIsRefused()
        {
            // Without the dash, three hex digits remain, which cannot form whole bytes.
            Assert.Throws<ArgumentException>(() => Utils.ConvertHexStringToByteArray("0A-F"));
        }

        [Fact]
        public void BytesAreReadBigEndianAtTheIndex()
        {
            byte[] buff = { 0xEE, 0x12, 0x34, 0x56, 0x78 };

            // Index 1 skips 0xEE, and the bytes are read high byte first: 12 34 gives 0x1234.
            Assert.Equal(0x1234, Utils.BytesToUInt16(buff, 1));
            Assert.Equal(0x12345678u, Utils.BytesToUInt32(buff, 1));
        }

        [Theory]
        // Description and DescTranslate, no unit attributes
        [InlineData(wMBusModule.ConfirmationCode.OK, "OK", "Выполнено", "OK", "OK")]
        // All four attributes
        [InlineData(wMBusModule.PrimaryVIFCode.Volume0, "Volume 10^-6 m3", "Объем 10^-6 м³", "m3", "м³")]
        // Description only: the translation falls back to it
        [InlineData(wMBusModule.AlarmCode.LowBattery, "Low Battery", "Low Battery", "LowBattery", "LowBattery")]
        // No attribute
        [InlineData(wMBusModule.ChannelCode.S, "S", "S", "S", "S")]
        // Undefined value
        [InlineData((wMBusModule.ConfirmationCode)9, "9", "9", "9", "9")]
        // Flags combination
        [InlineData(wMBusModule.AlarmCode.LowBattery | wMBusModule.AlarmCode.DeviceMalfunctioning,
            "LowBattery, DeviceMalfunctioning", "LowBattery, DeviceMalfunctioning",
            "LowBattery, DeviceMalfunctioning", "LowBattery, DeviceMalfunctioning")]
        public void EnumTextsFallBack(Enum value, string x, string translate, string measure, string measureTranslate)
        {
            // Each text falls back step by step: a translation falls back to Description, and
            // Description falls back to the enum name. Undefined values print as their number, and
            // flag combinations print as comma-joined names.
            Assert.Equal(x, value.ToStringX());
            Assert.Equal(translate, value.ToStringXTranslate());
            Assert.Equal(measure, value.ToStringXMeasure());
            Assert.Equal(measureTranslate, value.ToStringXMeasureTranslate());
        }
    }
}
