using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace Project_WMBus.Tests
{
    public class DecodingTests
    {
        // 15.03.2029 13:45:30, week 11. Year 29 = 0b0011_101: low bits 101 in the day byte,
        // high bits 0011 in the month byte. Bit 6 of the second, bit 7 of the minute and the
        // day of week (4) in bits 5-7 of the hour must be masked off.
        private static readonly byte[] TypeI = { 0x5E, 0xAD, 0x8D, 0xAF, 0x33, 0x0B };

        // 31.12.2018 23:59:59, week 1. Year 18 = 0b0010_010.
        private static readonly byte[] TypeIArchive = { 0x3B, 0x3B, 0x17, 0x5F, 0x2C, 0x01 };

        /// <summary>
        /// Lowest byte first, and only size bytes are kept: LittleEndian(900, 4) gives 84 03 00 00,
        /// and any bits above the size are dropped.
        /// </summary>
        private static byte[] LittleEndian(ulong value, int size)
        {
            return Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * i))).ToArray();
        }

        [Fact]
        public void TypeIDateTimeIsDecoded()
        {
            // The display string and the DateTime must agree on the same six bytes. The week byte
            // 0x0B appears in neither result.
            Assert.Equal("15.03.2029 13:45:30", Utils.ConvertDateTimeFormatToString(TypeI));
            Assert.Equal(new DateTime(2029, 3, 15, 13, 45, 30), wMBusModule.TypeIToDateTime(TypeI));
        }

        [Theory]
        [InlineData(0x00, 12345UL, "12.345 Вт·ч")]      // 10^-3 Wh
        [InlineData(0x07, 5UL, "50000 Вт·ч")]           // 10^4 Wh
        [InlineData(0x10, 12345UL, "0.012345 м³")]      // 10^-6 m3
        [InlineData(0x16, 0x0100000000UL, "4294967296 м³")] // m3, value above 32 bits
        public void ValueIsScaledByTheVifAndGivenItsUnit(int vif, ulong raw, string expected)
        {
            // The expected strings use '.' as the decimal point, so the thread culture is set to
            // invariant for the call. The finally block restores it even when the assertion fails,
            // so later tests on this thread keep their own culture.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                wMBusModule.VIFStruct v = new wMBusModule.VIFStruct { _UnitAndMultiplier = (wMBusModule.PrimaryVIFCode)vif };
                // The raw value always goes in as 8 bytes. For 0x16 the raw 0x0100000000 is 2^32,
                // so keeping only the low 4 bytes would print 0 instead of 4294967296.
                Assert.Equal(expected, v.getValueAndMeasure(LittleEndian(raw, 8)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        private static wMBusModule.VDBStruct Block(byte[] data)
        {
            return new wMBusModule.VDBStruct { _Data = data };
        }

        [Fact]
        public void TenBlocksGiveCurrentAndArchiveRecords()
        {
            // The current record is a date-time, an 8-byte volume or heat, two 4-byte working
            // times and a 2-byte status. The archive record follows with the same five blocks.
            wMBusModule.VDBStruct[] blocks =
            {
                Block(TypeI), Block(LittleEndian(0x0102030405060708UL, 8)), Block(LittleEndian(1000, 4)),
                Block(LittleEndian(900, 4)), Block(new byte[] { 0x03, 0x01 }),
                Block(TypeIArchive), Block(LittleEndian(77, 8)), Block(LittleEndian(500, 4)),
                Block(LittleEndian(400, 4)), Block(new byte[] { 0x00, 0x10 })
            };

            VzljotwMBusDevices.DataStruct d = VzljotwMBusDevices.FillDataStruct(blocks);

            Assert.Equal(new DateTime(2029, 3, 15, 13, 45, 30), d._DateTime);
            Assert.Equal(0x0102030405060708UL, d._Volume_Heat);
            Assert.Equal(1000u, d._TimeWork);
            Assert.Equal(900u, d._TimeWorkWoError);
            // The status bytes 03 01 have three bits set and map to three flags. The archive's 00
            // 10 has one bit set and maps to one flag.
            Assert.Equal(VzljotwMBusDevices.NS.ERROR_TDC | VzljotwMBusDevices.NS.SVS_ALARM | VzljotwMBusDevices.NS.PT1_OBR, d._NS);
            Assert.Equal(new DateTime(2018, 12, 31, 23, 59, 59), d._ArchDateTime);
            Assert.Equal(77UL, d._ArchVolume_Heat);
            Assert.Equal(500u, d._ArchTimeWork);
            Assert.Equal(400u, d._ArchTimeWorkWoError);
            Assert.Equal(VzljotwMBusDevices.NS.T1_MINUS_T2_LESS_dT, d._ArchNS);
        }

        [Fact]
        public void FourBlocksGiveTheCurrentRecordWithoutTime()
        {
            // Four blocks are the current record without its date-time block, so _DateTime is
            // expected to stay default.
            wMBusModule.VDBStruct[] blocks =
            {
                Block(LittleEndian(123456789012UL, 8)), Block(LittleEndian(1000, 4)),
                Block(LittleEndian(900, 4)), Block(new byte[] { 0x08, 0x00 })
            };

            VzljotwMBusDevices.DataStruct d = VzljotwMBusDevices.FillDataStruct(blocks);

            Assert.Equal(default(DateTime), d._DateTime);
            Assert.Equal(123456789012UL, d._Volume_Heat);
            Assert.Equal(1000u, d._TimeWork);
            Assert.Equal(900u, d._TimeWorkWoError);
            Assert.Equal(VzljotwMBusDevices.NS.OVF_QT, d._NS);
        }

        [Fact]
        public void OtherBlockCountGivesTheDefaultRecord()
        {
            wMBusModule.VDBStruct[] blocks = Enumerable.Range(0, 5).Select(i => Block(new byte[8])).ToArray();

            // Five blocks fit neither layout, so every field, archive fields included, must keep
            // its default value.
            Assert.Equal(default(VzljotwMBusDevices.DataStruct), VzljotwMBusDevices.FillDataStruct(blocks));
        }

        [Theory]
        [InlineData(new byte[] { 0x07, 0x21 }, "2.1.7")]
        [InlineData(new byte[] { 0xFF, 0xF0 }, "15.0.255")]
        public void VersionIsHighNibbleLowNibbleAndFirstByte(byte[] data, string expected)
        {
            // The second byte is split into its high and low nibble, then the first byte follows
            // in decimal. So 07 21 gives 2.1.7, and FF F0 gives 15.0.255.
            Assert.Equal(expected, wMBusModule.GetVersionStr(data));
        }
    }
}
