/*
 * Unit tests for wMBusModule's static parsers, fed hand-built byte arrays with no port involved.
 * Frames from ReferenceCrc.Frame go through FillConfirmation_LocalDataStruct, raw telegram bytes
 * through FillTelegramStruct, addresses through FillIdentificatorStruct and data-block sequences
 * through FillVDBStructs. Each expectation pins the offset and width that a parser reads, so any
 * reordering of fields inside a parser fails here.
 */
using Xunit;

namespace Project_WMBus.Tests
{
    public class ParsingTests
    {
        [Fact]
        public void ConfirmationFrameGivesCodeTextRequestAndData()
        {
            // Confirmation 02 (wrong parameter) of GetConfiguration (06) with data 17 01.
            byte[] frame = ReferenceCrc.Frame(0x00, 0x02, 0x06, 0x17, 0x01);

            // Payload 00 02 06 17 01 is read as answer type Confirmation (00), code 02, request
            // 06, then the remaining bytes as data.
            wMBusModule.Confirmation_LocalDataStruct s = wMBusModule.FillConfirmation_LocalDataStruct(frame);

            Assert.Equal(wMBusModule.Command.Confirmation, s._AskType);
            Assert.Equal(0x02, s._ConfirmCode);
            Assert.Equal("Неверный параметр", s._ConfirmCodeStr);
            Assert.Equal(0x06, s._ReqType);
            Assert.Equal(new byte[] { 0x17, 0x01 }, s._Data);
        }

        [Fact]
        public void LocalDataFrameGivesRequestDataAndReversedData()
        {
            // A leading 02 selects LOCAL_DATA, which has no confirmation code, so 20 is the
            // request and everything after it is data.
            byte[] frame = ReferenceCrc.Frame(0x02, 0x20, 0x01, 0x02, 0x03);

            wMBusModule.Confirmation_LocalDataStruct s = wMBusModule.FillConfirmation_LocalDataStruct(frame);

            Assert.Equal(wMBusModule.Command.LOCAL_DATA, s._AskType);
            Assert.Equal(0x20, s._ReqType);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03 }, s._Data);
            // _DataReverse holds the same bytes as _Data in reverse order.
            Assert.Equal(new byte[] { 0x03, 0x02, 0x01 }, s._DataReverse);
        }

        [Fact]
        public void ShortTelegramHasStatusAndNoAnswerText()
        {
            // Two bytes are enough only for status 01 (BufferOverflow) and request FF, whose text
            // says the telegram is not an answer; with nothing else present, _ExistMoreInfo is
            // false.
            wMBusModule.TelegramStruct t = wMBusModule.FillTelegramStruct(new byte[] { 0x01, 0xFF });

            Assert.Equal(wMBusModule.StatusReceivedTelegramCode.BufferOverflow, t._StatusTelegram);
            Assert.Equal("Переполнение буфера", t._StatusTelegramStr);
            Assert.Equal(0xFF, t._Req_Tlg);
            Assert.Equal("Данная телеграмма не является ответом", t._Req_TlgStr);
            Assert.False(t._ExistMoreInfo);
        }

        [Fact]
        public void LongTelegramFieldsAreReadInOrder()
        {
            // Twelve bytes in order: status, request, telegram id, two-byte meter id, control
            // info, length, access number, two-byte flags, meter status and quality. Both two-byte
            // fields are read big-endian, so 12 34 gives 0x1234.
            byte[] data = { 0x00, 0x05, 0x07, 0x12, 0x34, 0x7A, 0x2C, 0x55, 0x01, 0x02, 0x84, 0xC8 };

            wMBusModule.TelegramStruct t = wMBusModule.FillTelegramStruct(data);

            Assert.Equal(wMBusModule.StatusReceivedTelegramCode.SuccessfullyReceived, t._StatusTelegram);
            Assert.Equal(0x05, t._Req_Tlg);
            Assert.True(t._ExistMoreInfo);
            Assert.Equal(0x07, t._TlgID);
            Assert.Equal(0x1234, t._Meter_ID);
            Assert.Equal(new byte[] { 0x12, 0x34 }, t._Meter_ID_HEX);
            Assert.Equal(0x7A, t._ControlInfo);
            Assert.Equal(0x2C, t._Length);
            Assert.Equal(0x55, t._AccessNumber);
            Assert.Equal(0x0102, t._Flags._FlagsRAW);
            Assert.Equal(0x84, t._StatusMeter._StatusRAW);
            Assert.Equal(0xC8, t._Quality);
        }

        [Fact]
        public void FlagsWordIsSplitIntoItsFields()
        {
            // Bits 0 and 1 set, signature (bits 2-3) 00, bidirectional (bit 4) clear, hop counter (bits 5-6) 10.
            wMBusModule.TelegramFlagsStruct f = wMBusModule.FillTelegramFlagsStruct(0x0043);

            Assert.True(f._FlowControl);
            Assert.True(f._AccessDemand);
            Assert.Equal(wMBusModule.SignatureCode.NoSignature, f._Signature);
            Assert.False(f._Bidirectional);
            Assert.Equal(2, f._HopeCounter);
        }

        [Fact]
        public void IdentificatorIsSplitIntoItsFields()
        {
            // Manufacturer (2 bytes), ident number (4 bytes, kept in received order), version,
            // then type 07, which maps to Water.
            byte[] address = { 0x5B, 0x4C, 0x78, 0x56, 0x34, 0x12, 0x23, 0x07 };

            wMBusModule.IdentificatorStruct id = wMBusModule.FillIdentificatorStruct(address);

            Assert.Equal(address, id._Identificator);
            Assert.Equal(new byte[] { 0x5B, 0x4C }, id._ManufacturerID);
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, id._IdentNumber);
            Assert.Equal(0x23, id._Version);
            Assert.Equal(wMBusModule.DeviceTypeCode.Water, id._Type);
        }

        [Fact]
        public void IdentificatorOfWrongLengthIsEmpty()
        {
            // A seven-byte address gives the default struct instead of throwing.
            Assert.Equal(default(wMBusModule.IdentificatorStruct), wMBusModule.FillIdentificatorStruct(new byte[7]));
        }

        // Block 1: DIF 84 (32-bit, DIFE follows), DIFE 12 (storage 2, tariff 1), VIF 13, 4 data bytes.
        // Block 2: DIF 0D (variable length), VIF FD, VIFE 11, LVAR 03, "ABC".
        // Block 3: DIF 01 (8-bit), VIF 13, 7F.
        private static readonly byte[] Blocks =
        {
            0x84, 0x12, 0x13, 0x01, 0x02, 0x03, 0x04,
            0x0D, 0xFD, 0x11, 0x03, 0x41, 0x42, 0x43,
            0x01, 0x13, 0x7F
        };

        [Fact]
        public void DataBlocksWithDifeVifeAndVariableLengthAreDecoded()
        {
            // The blocks take 7, 7 and 3 bytes, which uses up all 17 bytes of Blocks exactly.
            wMBusModule.VDBStruct[] v = wMBusModule.FillVDBStructs(Blocks);

            Assert.Equal(3, v.Length);

            Assert.Equal(wMBusModule.DataLengthAndCodingCode.i32bit, v[0]._DIF._Length);
            Assert.Single(v[0]._DIFEs);
            Assert.Equal(2, v[0]._DIFEs[0]._StorageNumber);
            Assert.Equal(1, v[0]._DIFEs[0]._Tariff);
            Assert.Equal(wMBusModule.PrimaryVIFCode.Volume3, v[0]._VIF._UnitAndMultiplier);
            Assert.Empty(v[0]._VIFEs);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04 }, v[0]._Data);

            Assert.Equal(wMBusModule.DataLengthAndCodingCode.VariableLength, v[1]._DIF._Length);
            Assert.Empty(v[1]._DIFEs);
            Assert.Equal(wMBusModule.PrimaryVIFCode.SecondExtensionOfVIFCodes, v[1]._VIF._UnitAndMultiplier);
            Assert.Single(v[1]._VIFEs);
            Assert.Equal(0x11, v[1]._VIFEs[0]._UnitAndMultiplier);
            // For a variable-length block, the data length is taken from the LVAR byte, here 3.
            Assert.Equal(3, v[1]._DIF._LengthRealData);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, v[1]._Data);

            Assert.Equal(wMBusModule.PrimaryVIFCode.Volume3, v[2]._VIF._UnitAndMultiplier);
            Assert.Equal(new byte[] { 0x7F }, v[2]._Data);
        }

        [Theory]
        [InlineData(2, 0)]   // DIF and DIFE, VIF missing
        [InlineData(8, 1)]   // second block: DIF only
        [InlineData(9, 1)]   // VIF announces a VIFE that is missing
        [InlineData(10, 1)]  // variable length byte missing
        public void TruncatedDataGivesTheCompleteBlocks(int length, int blocks)
        {
            // Copies a prefix of Blocks. Only blocks whose bytes are all present are returned, and
            // a partial trailing block is dropped without an exception. For example, length 8 is
            // block 1 plus the DIF of block 2, which gives one block.
            byte[] data = new byte[length];
            System.Array.Copy(Blocks, data, length);

            Assert.Equal(blocks, wMBusModule.FillVDBStructs(data).Length);
        }
    }
}
