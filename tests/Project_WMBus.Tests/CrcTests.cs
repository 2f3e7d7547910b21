using Project_WMBus;
using Xunit;

namespace Project_WMBus.Tests
{
    public class CrcTests
    {
        [Fact]
        public void CheckValueOf123456789IsC2B7()
        {
            Assert.Equal(new byte[] { 0xC2, 0xB7 }, new Crc16DNP().Calculate_CRC16(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
