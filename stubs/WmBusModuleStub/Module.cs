// Stand-in for the wM-Bus receiver module: its state (configuration with the module key, list of
// registered meters, telegrams received and not yet read), its answers to the program's commands
// and its radio.
// Project_WMBus is used in the module's role: its receive loop parses the program's command
// frames (a command's parameters end up in _Data) and its Cmd_ methods build the answers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Project_WMBus;
using Command = Project_WMBus.wMBusModule.Command;
using ConfirmationCode = Project_WMBus.wMBusModule.ConfirmationCode;
using ConfigurationCode = Project_WMBus.wMBusModule.ConfigurationCode;
using Frame = Project_WMBus.wMBusModule.Confirmation_LocalDataStruct;

namespace WmBusModuleStub
{
    internal class Module
    {
        /// <summary>
        /// A meter in the module's list, reached by its 2-byte ID.
        /// </summary>
        private class Registered
        {
            public ushort Id;
            public byte[] Identifier;
            public byte[] Key;
            public byte AccessNumber;
        }

        private class Telegram
        {
            public byte Id;
            public byte[] Blocks;
        }

        private const ushort AllMeters = 0xFFFF;
        private const byte ShortHeaderCI = 0x7A;
        private const byte StatusConnected = 0x04;

        private readonly object sync = new object();
        private readonly wMBusModule port;
        private readonly List<HeardMeter> heard;
        private readonly int listSize;
        private readonly int overflow;
        private readonly List<Registered> meters = new List<Registered>();
        private readonly List<Telegram> unread = new List<Telegram>();
        // The configuration by code: the module key (zero at start) and what SetConfiguration
        // stored; the two versions are the stand-in's own and read-only.
        private readonly Dictionary<ConfigurationCode, byte[]> configuration = new Dictionary<ConfigurationCode, byte[]>
        {
            { ConfigurationCode.EncryptionKey, new byte[16] },
            { ConfigurationCode.ProtocolStackVersion, new byte[] { 0x01, 0x32 } },
            { ConfigurationCode.ProductVersion, new byte[] { 0x02, 0x14 } }
        };
        private byte lastTelegramId;

        public Module(string portName, List<HeardMeter> heard, int listSize, int overflow)
        {
            this.heard = heard;
            this.listSize = listSize;
            this.overflow = overflow;
            port = new wMBusModule(new[] { portName });

            // Every command arrives through one of the library's events; all the plain ones go to
            // Answer. The onCmd_SetConfig_ events repeat onCmd_SetConfiguration, so they are left
            // out, and so are frames with a bad CRC, which a module ignores.
            GetAnswer answer = Answer;
            foreach (EventInfo info in typeof(wMBusModule).GetEvents())
            {
                if (info.EventHandlerType == typeof(GetAnswer) && info.Name != "onErrorCRC" && !info.Name.StartsWith("onCmd_SetConfig_"))
                {
                    info.AddEventHandler(port, answer);
                }
            }
            port.onCmd_GetAddressOfMeterDevice += (frame, ident) => Answer(frame);
            port.onCmd_ReceiveAWholeTelegram += (frame, blocks) => Answer(frame);
            port.Connect();
        }

        /// <summary>
        /// One command of the program: it takes effect and is answered, under the lock the radio
        /// takes too, so answers and events never mix on the line.
        /// </summary>
        private void Answer(Frame frame)
        {
            // The command is the frame's command byte (_AskType); answers are not commands.
            Command command = frame._AskType;
            if (command == Command.Confirmation || command == Command.LOCAL_DATA)
            {
                return;
            }
            byte[] data = frame._Data ?? new byte[0];
            lock (sync)
            {
                string answer;
                switch (command)
                {
                    case Command.Ping:
                        answer = Confirm(command, ConfirmationCode.OK);
                        break;
                    case Command.GetStatus:
                        // APL_STATUS_CONNECTED while a meter is in the list.
                        answer = Reply(command, new[] { meters.Count > 0 ? StatusConnected : (byte)0 });
                        break;
                    case Command.Reset:
                        // The list and the keys are kept, as in the module's flash; what was
                        // received and not read is lost.
                        unread.Clear();
                        lastTelegramId = 0;
                        answer = Confirm(command, ConfirmationCode.OK);
                        break;
                    case Command.CleanUpLostTelegrams:
                        unread.Clear();
                        answer = Confirm(command, ConfirmationCode.OK);
                        break;
                    case Command.GetConfiguration:
                    case Command.SetConfiguration:
                        answer = Configuration(command, data);
                        break;
                    case Command.AddMeterDevice:
                        answer = AddMeter(data);
                        break;
                    case Command.RemoveMeterDevice:
                        answer = RemoveMeter(data);
                        break;
                    case Command.GetNumberOfConnectedDevices:
                        answer = Reply(command, new[] { (byte)Math.Min(meters.Count, 0xFF) });
                        break;
                    case Command.GetAddressOfMeterDevice:
                    case Command.GetMeterSpecificEncryptionKey:
                    case Command.SetMeterSpecificEncryptionKey:
                        answer = MeterById(command, data);
                        break;
                    case Command.ReceiveAWholeTelegram:
                        answer = ReadTelegram(data);
                        break;
                    default:
                        answer = Confirm(command, ConfirmationCode.UnknownCommand);
                        break;
                }
                Console.WriteLine("{0:HH:mm:ss} {1} [{2}] -> {3}", DateTime.Now, command, BitConverter.ToString(data), answer);
            }
            // In the module's role the library goes on to dispatch the command as if it were an
            // answer, and for a version code it would decode the empty value with GetVersion and
            // throw on its reader thread. With the code cleared its dispatch ends in the OTHER case.
            if (command == Command.GetConfiguration && data.Length > 0 && ReadOnly((ConfigurationCode)data[0]))
            {
                data[0] = 0;
            }
        }

        private static bool ReadOnly(ConfigurationCode code)
        {
            return code == ConfigurationCode.ProtocolStackVersion || code == ConfigurationCode.ProductVersion;
        }

        private string Configuration(Command command, byte[] data)
        {
            // The answer always echoes the configuration code: the program's library reads it
            // from the answer to choose the event.
            byte[] code = { data.Length > 0 ? data[0] : (byte)0 };
            ConfigurationCode name = (ConfigurationCode)code[0];
            byte[] value;
            if (command == Command.GetConfiguration)
            {
                if (!configuration.TryGetValue(name, out value))
                {
                    return Confirm(command, ConfirmationCode.WrongParameter, code);
                }
                byte[] answer = new byte[1 + value.Length];
                answer[0] = code[0];
                value.CopyTo(answer, 1);
                return Reply(command, answer);
            }
            if (data.Length == 0 || ReadOnly(name) || (name == ConfigurationCode.EncryptionKey && data.Length != 1 + 16))
            {
                return Confirm(command, ConfirmationCode.WrongParameter, code);
            }
            configuration[name] = Slice(data, 1, data.Length - 1);
            return Confirm(command, ConfirmationCode.OK, code);
        }

        /// <summary>
        /// Parameters: identifier (8), then optionally its key (16) and an RF adapter address
        /// (8, ignored). A meter already in the list keeps its ID and takes the new key, if any.
        /// </summary>
        private string AddMeter(byte[] data)
        {
            if (data.Length != 8 && data.Length != 8 + 16 && data.Length != 8 + 16 + 8)
            {
                return Confirm(Command.AddMeterDevice, ConfirmationCode.WrongParameter);
            }
            byte[] identifier = Slice(data, 0, 8);
            Registered meter = meters.Find(m => Same(m.Identifier, identifier));
            if (meter == null)
            {
                if (meters.Count >= listSize)
                {
                    return Confirm(Command.AddMeterDevice, ConfirmationCode.MeterListFull);
                }
                meter = new Registered { Id = 1, Identifier = identifier, Key = new byte[16] };
                while (meters.Exists(m => m.Id == meter.Id))
                {
                    meter.Id++;
                }
                meters.Add(meter);
            }
            if (data.Length > 8)
            {
                meter.Key = Slice(data, 8, 16);
            }
            return Confirm(Command.AddMeterDevice, ConfirmationCode.OK) + ", ID " + meter.Id.ToString("X4");
        }

        private string RemoveMeter(byte[] data)
        {
            if (data.Length != 2)
            {
                return Confirm(Command.RemoveMeterDevice, ConfirmationCode.WrongParameter);
            }
            ushort id = Utils.BytesToUInt16(data, 0);
            if (id == AllMeters)
            {
                meters.Clear();
            }
            else if (meters.RemoveAll(m => m.Id == id) == 0)
            {
                return Confirm(Command.RemoveMeterDevice, ConfirmationCode.UnknownMeterID);
            }
            return Confirm(Command.RemoveMeterDevice, ConfirmationCode.OK);
        }

        private string MeterById(Command command, byte[] data)
        {
            int length = command == Command.SetMeterSpecificEncryptionKey ? 2 + 16 : 2;
            if (data.Length != length)
            {
                return Confirm(command, ConfirmationCode.WrongParameter);
            }
            ushort id = Utils.BytesToUInt16(data, 0);
            Registered meter = meters.Find(m => m.Id == id);
            if (meter == null)
            {
                return Confirm(command, ConfirmationCode.UnknownMeterID);
            }
            if (command == Command.GetAddressOfMeterDevice)
            {
                return Reply(command, meter.Identifier);
            }
            if (command == Command.GetMeterSpecificEncryptionKey)
            {
                return Reply(command, meter.Key);
            }
            meter.Key = Slice(data, 2, 16);
            return Confirm(command, ConfirmationCode.OK);
        }

        /// <summary>
        /// The blocks go out byte-reversed as a whole: the library decodes them from _DataReverse.
        /// The telegram is destroyed once read.
        /// </summary>
        private string ReadTelegram(byte[] data)
        {
            Telegram telegram = data.Length == 1 ? unread.Find(t => t.Id == data[0]) : null;
            if (telegram == null)
            {
                return Confirm(Command.ReceiveAWholeTelegram, ConfirmationCode.WrongParameter);
            }
            unread.Remove(telegram);
            byte[] reversed = (byte[])telegram.Blocks.Clone();
            Array.Reverse(reversed);
            return Reply(Command.ReceiveAWholeTelegram, reversed);
        }

        /// <summary>
        /// One round of the radio: every meter heard sends once. A meter not in the list is
        /// announced; a registered one leaves a telegram to read, unless the unread ones already
        /// fill the buffer, in which case it is lost and the overflow is reported.
        /// </summary>
        public void Transmit()
        {
            lock (sync)
            {
                foreach (HeardMeter sender in heard)
                {
                    Registered meter = meters.Find(m => Same(m.Identifier, sender.Identifier));
                    wMBusModule.TelegramStruct available = new wMBusModule.TelegramStruct();
                    available._Req_Tlg = 0xFF;
                    if (meter == null)
                    {
                        port.Cmd_Event_NewMeter(sender.Identifier, sender.Quality);
                        Console.WriteLine("{0:HH:mm:ss} radio: new meter {1}, quality {2}", DateTime.Now, BitConverter.ToString(sender.Identifier), sender.Quality);
                    }
                    else if (unread.Count >= overflow)
                    {
                        available._StatusTelegram = wMBusModule.StatusReceivedTelegramCode.BufferOverflow;
                        port.Cmd_Event_TelegramAvailable(available);
                        Console.WriteLine("{0:HH:mm:ss} radio: buffer overflow, telegram of ID {1:X4} lost", DateTime.Now, meter.Id);
                    }
                    else
                    {
                        Telegram telegram = new Telegram { Id = NewTelegramId(), Blocks = sender.Blocks };
                        unread.Add(telegram);
                        available._StatusTelegram = wMBusModule.StatusReceivedTelegramCode.SuccessfullyReceived;
                        available._ExistMoreInfo = true;
                        available._TlgID = telegram.Id;
                        available._Meter_ID = meter.Id;
                        available._ControlInfo = ShortHeaderCI;
                        // L-field of the radio frame: C, M (2), A (6), CI, short header (4), data.
                        available._Length = (byte)Math.Min(14 + sender.Blocks.Length, 0xFF);
                        available._AccessNumber = meter.AccessNumber++;
                        available._StatusMeter._StatusRAW = StatusConnected;
                        available._Quality = sender.Quality;
                        port.Cmd_Event_TelegramAvailable(available);
                        Console.WriteLine("{0:HH:mm:ss} radio: telegram {1} of ID {2:X4} available, {3} unread", DateTime.Now, telegram.Id, meter.Id, unread.Count);
                    }
                }
            }
        }

        /// <summary>
        /// The next telegram ID after the last one, skipping 0xFF and the IDs still unread.
        /// </summary>
        private byte NewTelegramId()
        {
            do
            {
                lastTelegramId = (byte)(lastTelegramId == 0xFE ? 0 : lastTelegramId + 1);
            }
            while (unread.Exists(t => t.Id == lastTelegramId));
            return lastTelegramId;
        }

        private string Confirm(Command command, ConfirmationCode code, byte[] reqdata = null)
        {
            port.Cmd_Confirmation(code, command, reqdata);
            return "Confirmation " + code;
        }

        private string Reply(Command command, byte[] data)
        {
            port.Cmd_LOCAL_DATA(command, data);
            return "LOCAL_DATA [" + BitConverter.ToString(data) + "]";
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }

        private static bool Same(byte[] a, byte[] b)
        {
            return BitConverter.ToString(a) == BitConverter.ToString(b);
        }
    }
}
