/*
 * Drives a wMBusModule end to end against a StubModule reached over a pseudo-terminal. Each test
 * starts a stub, opens and connects the module on the stub's port, subscribes to the module's
 * callbacks, sends commands and then waits for the answers. Callbacks arrive on another thread, so
 * every handler only adds to a BlockingCollection and the test thread pulls from it with Take.
 * Take fails the test after a fixed wait instead of hanging. A handler must be attached before the
 * command that triggers it is sent, or the answer is raised with nobody listening and Take times
 * out. Stubs started with a meters file and an interval send meter traffic on their own.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using Frame = Project_WMBus.wMBusModule.Confirmation_LocalDataStruct;

namespace Project_WMBus.Tests
{
    /// <summary>
    /// The library as the form uses it, against the stand-in for the receiver module over a pty.
    /// </summary>
    [Collection("pty")]
    public class ModuleOverPtyTests
    {
        /// <summary>
        /// Upper bound for every wait in Take, so a missing answer fails the test after ten seconds
        /// instead of blocking forever.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Meter address used both to register the meter and to compare against announcements; it
        /// must equal the first field of WaterMeterLine.
        /// </summary>
        private static readonly byte[] WaterMeter = { 0x5B, 0x4C, 0x12, 0x34, 0x56, 0x78, 0x24, 0x07 };

        // The water meter of stubs/meters.txt (current record, then the archive record), with archive
        // error flags 0x0201.
        private const string WaterMeterLine = "5B4C123456782407 68 " +
            "066D001E0A2F3618 071340E2010000000000 042000D68300 0424C0398300 02FD170000 " +
            "466D000000213616 4713C0D4010000000000 4420800F7000 4424A0636F00 42FD170102";

        /// <summary>
        /// Builds the module over the stub's port alone and connects it before returning, so
        /// callers can send commands at once. The caller owns the module and must dispose it.
        /// </summary>
        private static wMBusModule Open(StubModule stub)
        {
            wMBusModule module = new wMBusModule(new[] { stub.PortName });
            module.Connect();
            return module;
        }

        /// <summary>
        /// On timeout the assertion fails with "no answer in time", so a default value never
        /// reaches the caller's asserts.
        /// </summary>
        private static T Take<T>(BlockingCollection<T> answers)
        {
            T answer;
            Assert.True(answers.TryTake(out answer, Timeout), "no answer in time");
            return answer;
        }

        /// <summary>
        /// Registers the address with a 16-byte key and blocks until the module confirms OK, so
        /// later steps see the meter as registered. The handler stays attached after return.
        /// </summary>
        private static void AddMeter(wMBusModule module, byte[] address)
        {
            BlockingCollection<Frame> added = new BlockingCollection<Frame>();
            module.onCmd_AddMeterDevice += added.Add;
            // True only means the command passed the length checks and was sent; the module's
            // verdict comes back through onCmd_AddMeterDevice.
            Assert.True(module.Cmd_AddMeterDevice(address, new byte[16]));
            Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, Take(added)._ConfirmCode);
        }

        [Fact]
        public void PingIsConfirmed()
        {
            // The inner using ends first, so the module releases the port while the stub is still
            // running.
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<Frame> pings = new BlockingCollection<Frame>();
                module.onCmd_Ping += pings.Add;
                Assert.True(module.Cmd_Ping());
                Frame ping = Take(pings);
                // A ping is answered with a Confirmation frame, not LOCAL_DATA.
                Assert.Equal(wMBusModule.Command.Confirmation, ping._AskType);
                Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, ping._ConfirmCode);
            }
        }

        [Fact]
        public void ModuleKeyIsWrittenAndReadBack()
        {
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<wMBusModule.ConfigurationStruct> keys = new BlockingCollection<wMBusModule.ConfigurationStruct>();
                BlockingCollection<Frame> written = new BlockingCollection<Frame>();
                // The handler gets both the frame and the parsed ConfigurationStruct; only the
                // struct is kept.
                module.onCmd_GetConfig_EncryptionKey += (frame, config) => keys.Add(config);
                module.onCmd_SetConfig_EncryptionKey += written.Add;
                byte[] key = { 0x3D, 0x40, 0x1E, 0x64, 0xEA, 0x84, 0xD0, 0xC7, 0xD7, 0xB2, 0xFE, 0xF3, 0x72, 0x74, 0x2F, 0x03 };

                module.Cmd_GetConfiguration(wMBusModule.ConfigurationCode.EncryptionKey);
                // The first read fixes the starting value, so the final read-back proves that the
                // write changed it.
                Assert.Equal(new byte[16], Take(keys)._ConfData);
                // Get, set, get run strictly in turn because each Take waits for the previous
                // answer, so two answers can never be mixed up.
                module.Cmd_SetConfiguration(wMBusModule.ConfigurationCode.EncryptionKey, key);
                Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, Take(written)._ConfirmCode);
                module.Cmd_GetConfiguration(wMBusModule.ConfigurationCode.EncryptionKey);
                Assert.Equal(key, Take(keys)._ConfData);
            }
        }

        [Fact]
        public void UnregisteredMeterIsAnnounced()
        {
            // One meter line and a half-second interval, with no meter registered.
            using (StubModule stub = StubModule.Start(intervalSeconds: 0.5, metersFile: StubModule.WriteMetersFile(WaterMeterLine)))
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<Tuple<wMBusModule.IdentificatorStruct, byte>> news = new BlockingCollection<Tuple<wMBusModule.IdentificatorStruct, byte>>();
                // The callback hands over the parsed address and the reception quality; 68 is the
                // second field of the meters line.
                module.onCmd_Event_NewMeter += (frame, address, quality) => news.Add(Tuple.Create(address, quality));
                Tuple<wMBusModule.IdentificatorStruct, byte> news1 = Take(news);
                Assert.Equal(WaterMeter, news1.Item1._Identificator);
                Assert.Equal(wMBusModule.DeviceTypeCode.Water, news1.Item1._Type);
                Assert.Equal(68, news1.Item2);
            }
        }

        [Fact]
        public void TelegramOfRegisteredMeterIsReadDecodedAndDestroyed()
        {
            // Same traffic as above, but AddMeter runs before any wait, so the stub reports
            // telegrams for the meter.
            using (StubModule stub = StubModule.Start(intervalSeconds: 0.5, metersFile: StubModule.WriteMetersFile(WaterMeterLine)))
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<wMBusModule.TelegramStruct> available = new BlockingCollection<wMBusModule.TelegramStruct>();
                BlockingCollection<Tuple<Frame, wMBusModule.VDBStruct[]>> read = new BlockingCollection<Tuple<Frame, wMBusModule.VDBStruct[]>>();
                module.onCmd_Event_TelegramAvailable += (frame, tlg) => available.Add(tlg);
                module.onCmd_ReceiveAWholeTelegram += (frame, vdbs) => read.Add(Tuple.Create(frame, vdbs));
                AddMeter(module, WaterMeter);

                wMBusModule.TelegramStruct telegram = Take(available);
                Assert.Equal(wMBusModule.StatusReceivedTelegramCode.SuccessfullyReceived, telegram._StatusTelegram);
                // _ExistMoreInfo marks the long telegram form that carries id, meter id and
                // quality; ParsingTests shows that the short form leaves it false.
                Assert.True(telegram._ExistMoreInfo);
                // The meter id comes as two bytes, high byte first.
                Assert.Equal(new byte[] { 0x00, 0x01 }, telegram._Meter_ID_HEX);
                Assert.Equal(68, telegram._Quality);

                // Reading by _TlgID returns a LOCAL_DATA frame whose data the library splits into
                // value data blocks.
                module.Cmd_ReadTheWholeTelegramAndDestroyItAfterwards(telegram._TlgID);
                Tuple<Frame, wMBusModule.VDBStruct[]> answer = Take(read);
                Assert.Equal(wMBusModule.Command.LOCAL_DATA, answer.Item1._AskType);
                wMBusModule.VDBStruct[] blocks = answer.Item2;
                // Five blocks from each of the two records in the meters line.
                Assert.Equal(10, blocks.Length);
                Assert.Equal("15.06.2025 10:30:00", Utils.ConvertDateTimeFormatToString(blocks[0]._Data));
                Assert.Equal(wMBusModule.PrimaryVIFCode.Volume3, blocks[1]._VIF._UnitAndMultiplier);
                Assert.Equal(123456UL, BitConverter.ToUInt64(blocks[1]._Data, 0));
                Assert.Equal(8640000U, BitConverter.ToUInt32(blocks[2]._Data, 0));
                Assert.Equal(8600000U, BitConverter.ToUInt32(blocks[3]._Data, 0));
                Assert.Equal(23, blocks[4]._VIFEs[0]._UnitAndMultiplier);
                Assert.Equal(new byte[] { 0x00, 0x00 }, blocks[4]._Data);
                // The archive record starts here; the storage-number bit in its DIF sets its
                // values apart from the current ones.
                Assert.True(blocks[5]._DIF._LSBOfStorageNumber);
                Assert.Equal("01.06.2025 00:00:00", Utils.ConvertDateTimeFormatToString(blocks[5]._Data));
                Assert.Equal(120000UL, BitConverter.ToUInt64(blocks[6]._Data, 0));
                // The error flags 0x0201 from the meters line arrive low byte first.
                Assert.Equal(new byte[] { 0x01, 0x02 }, blocks[9]._Data);

                // The first read destroyed the telegram, so reading the same id again brings a
                // Confirmation to the same handler instead of data.
                module.Cmd_ReadTheWholeTelegramAndDestroyItAfterwards(telegram._TlgID);
                Assert.Equal(wMBusModule.Command.Confirmation, Take(read).Item1._AskType);
            }
        }

        [Fact]
        public void UnreadTelegramsOverflowTheBuffer()
        {
            // No telegram is ever read, so unread ones pile up. With the stub's overflow option at
            // 1, the event after the first is expected to report BufferOverflow.
            using (StubModule stub = StubModule.Start(intervalSeconds: 0.3, metersFile: StubModule.WriteMetersFile(WaterMeterLine), overflow: 1))
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<wMBusModule.TelegramStruct> available = new BlockingCollection<wMBusModule.TelegramStruct>();
                module.onCmd_Event_TelegramAvailable += (frame, tlg) => available.Add(tlg);
                AddMeter(module, WaterMeter);

                Assert.True(Take(available)._ExistMoreInfo);
                wMBusModule.TelegramStruct overflow = Take(available);
                Assert.Equal(wMBusModule.StatusReceivedTelegramCode.BufferOverflow, overflow._StatusTelegram);
                // The overflow report uses the short form, without telegram details.
                Assert.False(overflow._ExistMoreInfo);
            }
        }

        [Fact]
        public void StatusVersionAndConfigurationAreAnswered()
        {
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<wMBusModule.Status> statuses = new BlockingCollection<wMBusModule.Status>();
                BlockingCollection<string> versions = new BlockingCollection<string>();
                BlockingCollection<Frame> written = new BlockingCollection<Frame>();
                BlockingCollection<wMBusModule.ConfigurationStruct> modes = new BlockingCollection<wMBusModule.ConfigurationStruct>();
                module.onCmd_GetStatus += (frame, status) => statuses.Add(status);
                // The product version callback also hands over the decoded text; only the text is
                // checked.
                module.onCmd_GetConfig_ProductVersion += (config, version, text) => versions.Add(text);
                module.onCmd_SetConfig_MBusMode += written.Add;
                module.onCmd_GetConfig_MBusMode += (frame, config) => modes.Add(config);

                module.Cmd_GetStatus();
                // The connected flag is false before any meter is registered and true after
                // AddMeter.
                Assert.False(Take(statuses)._APL_STATUS_CONNECTED);
                AddMeter(module, WaterMeter);
                module.Cmd_GetStatus();
                Assert.True(Take(statuses)._APL_STATUS_CONNECTED);

                module.Cmd_GetConfiguration(wMBusModule.ConfigurationCode.ProductVersion);
                Assert.Equal("1.4.2", Take(versions));

                // The M-Bus mode is written as one byte and must come back unchanged.
                module.Cmd_SetConfiguration(wMBusModule.ConfigurationCode.MBusMode, new byte[] { 0x01 });
                Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, Take(written)._ConfirmCode);
                module.Cmd_GetConfiguration(wMBusModule.ConfigurationCode.MBusMode);
                Assert.Equal(new byte[] { 0x01 }, Take(modes)._ConfData);
            }
        }

        [Fact]
        public void RefusalsWithoutDataKeepTheReaderRunning()
        {
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<wMBusModule.Status> statuses = new BlockingCollection<wMBusModule.Status>();
                BlockingCollection<Frame> configs = new BlockingCollection<Frame>();
                BlockingCollection<Frame> pings = new BlockingCollection<Frame>();
                module.onCmd_GetStatus += (frame, status) => statuses.Add(status);
                module.onCmd_GetConfiguration += configs.Add;
                module.onCmd_Ping += pings.Add;

                // Confirmations "wrong parameter" of GetStatus and GetConfiguration with no data,
                // sent from the module's end of the link.
                using (FileStream link = new FileStream(stub.ModulePort, FileMode.Open, FileAccess.Write))
                {
                    // Two confirmation frames with code 02 and no data bytes, for requests 0x20
                    // and 0x06. One write delivers both, so the reader has to split them itself.
                    // They are written at the module's end of the link, so the library receives
                    // them as module answers.
                    byte[] frames = ReferenceCrc.Frame(0x00, 0x02, 0x20).Concat(ReferenceCrc.Frame(0x00, 0x02, 0x06)).ToArray();
                    link.Write(frames, 0, frames.Length);
                }
                // With no status byte in the frame, GetStatus still raises its callback, with
                // _StatusRAW 0.
                Assert.Equal(0, Take(statuses)._StatusRAW);
                Assert.Equal((byte)wMBusModule.ConfirmationCode.WrongParameter, Take(configs)._ConfirmCode);

                // A ping answered afterwards proves that the dataless frames did not stop the
                // reader.
                module.Cmd_Ping();
                Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, Take(pings)._ConfirmCode);
            }
        }

        [Fact]
        public void UnknownMeterIdIsAnError()
        {
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                BlockingCollection<Frame> answers = new BlockingCollection<Frame>();
                module.onCmd_GetAddressOfMeterDevice += (frame, ident) => answers.Add(frame);
                // Id 0x0007 was never registered with this fresh stub.
                module.Cmd_GetAddressOfMeterDevice(new byte[] { 0x00, 0x07 });
                Frame answer = Take(answers);
                Assert.Equal(wMBusModule.Command.Confirmation, answer._AskType);
                Assert.Equal((byte)wMBusModule.ConfirmationCode.UnknownMeterID, answer._ConfirmCode);
            }
        }

        [Fact]
        public void CommandsWithWrongParameterLengthsAreRefusedUnsent()
        {
            using (StubModule stub = StubModule.Start())
            using (wMBusModule module = Open(stub))
            {
                // An address must be 8 bytes, a meter id 2 bytes and a key 16 bytes; other lengths
                // return false and nothing is sent.
                Assert.False(module.Cmd_AddMeterDevice(new byte[7]));
                Assert.False(module.Cmd_RemoveMeterDevice(new byte[3]));
                Assert.False(module.Cmd_SetMeterSpecificEncryptionKey(new byte[2], new byte[15]));
                // The right length returns true even though no meter 0x0000 exists; that refusal
                // would come later as a confirmation.
                Assert.True(module.Cmd_RemoveMeterDevice(new byte[2]));
            }
        }

        [Fact]
        public void DisposeFreesThePort()
        {
            using (StubModule stub = StubModule.Start())
            {
                wMBusModule first = Open(stub);
                // Dispose must return within three seconds and must release the port, which the
                // second module proves by opening the same port and getting a ping answered.
                Stopwatch watch = Stopwatch.StartNew();
                first.Dispose();
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(3), "Dispose took " + watch.Elapsed);

                using (wMBusModule second = Open(stub))
                {
                    BlockingCollection<Frame> pings = new BlockingCollection<Frame>();
                    second.onCmd_Ping += pings.Add;
                    second.Cmd_Ping();
                    Assert.Equal((byte)wMBusModule.ConfirmationCode.OK, Take(pings)._ConfirmCode);
                }
            }
        }
    }
}
