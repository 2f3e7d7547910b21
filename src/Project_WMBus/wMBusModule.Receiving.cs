/*
 * Reads the module's serial byte stream in an endless loop, rebuilds frames that start with the
 * SFD byte, checks their checksum and raises one event per frame type. A frame is laid out as SFD
 * at index 0, a two-byte length L at indices 1 and 2, L payload bytes starting with the command
 * byte at index 3, and two checksum bytes at the end, so a whole frame holds L + 5 bytes. Each
 * finished frame is split by FillConfirmation_LocalDataStruct. The loop then picks a handler by
 * the request type that split yields and, for some types, decodes the payload further with the
 * static Fill* and Get* helpers. The loop shares the serialport field with Connect and Disconnect
 * and ends only when BreakThread becomes true; the static helpers read nothing but their
 * arguments.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports; //данная библиотека необходима для работы с SerialPort
using System.Threading;
using System.Xml.Serialization;

namespace Project_WMBus
{
    public partial class wMBusModule
    {
        /// <summary>
        /// Runs until BreakThread is true, taking at most one byte per pass and moving through four
        /// exclusive states: start (length bytes), header, data and footer. When every flag is
        /// false the loop is idle and waits for SFD. A frame is checked and dispatched in the
        /// footer state, on the pass after its last byte arrives.
        /// </summary>
        private void AlwaysReadCOMBuffer()
        {
            // Holds the last value from ReadByte; it keeps the previous byte on passes where no
            // read happens.
            int ReadedByteFromComPort = 0;

            // Time of the last successful read, or of the last timeout reset; the 20-second check
            // below compares against it.
            DateTime MyDateTime = DateTime.Now;

            // Grows one byte at a time through Array.Resize. It keeps the finished frame until the
            // next SFD shrinks it back to one byte.
            Byte[] ReceivedData = new Byte[1];

            // At most one of these four flags is true at a time; each branch below clears its own
            // flag when it sets the next one.
            bool ByteStartReceive = false;
            bool StartReceivedHead = false;
            bool StartReceiveData = false;
            bool StartReceiveFooter = false;

            while (true)
            {
                // Gives up the rest of the time slice on each pass, so the loop does not hold the
                // CPU when ReadByte returns or fails at once.
                Thread.Sleep(0);

                // BreakThread is checked only here, once per pass. A pass that is blocked in
                // ReadByte ends before the loop sees the flag.
                if (BreakThread == true) { return; }

                // Twenty seconds without a successful read drops any partial frame and returns to
                // the idle state. It also throws away unread input or, if the port is closed,
                // tries once to reopen it, ignoring any failure.
                if (((DateTime.Now.Subtract(MyDateTime)).TotalSeconds)>20)
                {
                        MyDateTime = DateTime.Now;
                        ByteStartReceive = false;
                        StartReceivedHead = false;
                        StartReceiveData = false;
                        StartReceiveFooter = false;
                        ReceivedData = null;
                        if (serialport.IsOpen) { serialport.DiscardInBuffer(); }
                        else { try { OpenPort(); } catch(Exception ex) { } }
                }

                // Reads only while the port is open. A closed port sends the pass to the reopen
                // branch, and no byte is handled in that pass.
                if (serialport.IsOpen)
                {
                    // No byte is read in the footer state, so that state's pass works on the
                    // finished frame. Read failures are swallowed and retried on the next pass
                    // without refreshing MyDateTime, which lets the 20-second reset fire. Negative
                    // results are skipped.
                    try { if(StartReceiveFooter == false) { ReadedByteFromComPort = serialport.ReadByte(); MyDateTime = DateTime.Now; if (ReadedByteFromComPort < 0) { continue; } } }
                    catch(Exception ex) { continue; }
                } else {
                    // Tries to reopen a closed port on every pass and skips the rest of the pass
                    // whether it works or not. If this loop is running, a port closed by
                    // Disconnect is opened again here.
                    try{  OpenPort(); continue; }  catch(Exception ex) { continue; }
                }

                // A frame can begin only in the idle state, and any other byte seen there is
                // dropped. Resizing to one element also gives a new array when the timeout has set
                // ReceivedData to null; the SFD byte then goes into index 0.
                if (((byte)ReadedByteFromComPort == SFD) && (ByteStartReceive == false) && (StartReceivedHead == false) && (StartReceiveData == false) && (StartReceiveFooter == false))
                {
                    Array.Resize<Byte>(ref ReceivedData, 1);
                    ReceivedData[0] = (byte)ReadedByteFromComPort;
                    ByteStartReceive = true;
                }
                else if (ByteStartReceive == true)
                {
                    // The length check runs before the byte is appended. The bytes added at
                    // lengths 1 and 2 are the length field. The byte added at length 3 is the
                    // command byte, after which the header state starts with 4 bytes held.
                    if (ReceivedData.Length > (2)) { ByteStartReceive = false; StartReceivedHead = true; }
                    Array.Resize<Byte>(ref ReceivedData, ReceivedData.Length + 1);
                    ReceivedData[ReceivedData.Length - 1] = (byte)ReadedByteFromComPort;
                } else if (StartReceivedHead == true){
                    // L is read from indices 1 and 2, and the check runs before appending. With L
                    // = 3 the test first passes when 6 bytes are held, so the 7th byte is appended
                    // here as the state moves to data.
                    if (ReceivedData.Length > (Utils.BytesToUInt16(ReceivedData, 1) + 2))
                    {
                        StartReceiveData = true; StartReceivedHead = false;
                    }
                    Array.Resize<Byte>(ref ReceivedData, ReceivedData.Length + 1);
                    ReceivedData[ReceivedData.Length - 1] = (byte)ReadedByteFromComPort;
                } else if (StartReceiveData == true){
                    Array.Resize<Byte>(ref ReceivedData, ReceivedData.Length + 1);
                    ReceivedData[ReceivedData.Length - 1] = (byte)ReadedByteFromComPort;
                    // Checked after appending: the state ends once the frame holds L + 5 bytes,
                    // which are SFD, two length bytes, L payload bytes and two checksum bytes.
                    // With L = 3 that is the 8th byte.
                    if (ReceivedData.Length > (Utils.BytesToUInt16(ReceivedData, 1) + 4))
                    {
                        StartReceiveFooter = true; StartReceiveData = false;
                    }

                } else if (StartReceiveFooter == true)
                {
                    // Clearing the flag first returns the loop to idle, so the next frame needs a
                    // fresh SFD whatever the dispatch below does.
                    StartReceiveFooter = false;
                    // The payload is the L bytes from the command byte at index 3 up to, but not
                    // including, the two checksum bytes.
                    Byte[] TDataBYTES = new Byte[Utils.BytesToUInt16(ReceivedData, 1)];
                    Array.Copy(ReceivedData, 3, TDataBYTES, 0, TDataBYTES.Length);
                    // The checksum is computed from the payload alone, without SFD and the length
                    // field. The first two bytes that GetFooter returns are read as the expected
                    // value.
                    UInt16 TDataBYTESCRC = Utils.BytesToUInt16(GetFooter(TDataBYTES), 0);

                    // The received checksum is the last two frame bytes, read with the same Utils
                    // conversion as the computed one, so both values use the same byte order.
                    UInt16 ReceivedDataBYTESCRC = Utils.BytesToUInt16(ReceivedData, ReceivedData.Length - 2);

                    if (TDataBYTESCRC == ReceivedDataBYTESCRC)
                    {
                        // The whole frame is parsed, including SFD, the length bytes and the
                        // checksum.
                        Confirmation_LocalDataStruct GetConfirmation_LocalDataStruct = FillConfirmation_LocalDataStruct(ReceivedData); 
                        // Dispatch uses _ReqType, not the command byte. For a Confirmation frame
                        // this is the byte after the confirmation code, so the confirmation
                        // reaches the handler of the request it answers. For LOCAL_DATA it is the
                        // byte after the command. For RF_DATA and unlisted commands it is the
                        // command byte itself.
                        switch ((wMBusModule.Command)GetConfirmation_LocalDataStruct._ReqType)
                        {
                            case Command.Confirmation: OnConfirmationReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.RF_DATA: OnRF_DATA_Received(GetConfirmation_LocalDataStruct); break;
                            case Command.LOCAL_DATA: OnLOCAL_DATA_Received(GetConfirmation_LocalDataStruct); break;
                            case Command.SetConfiguration:
                                OnSetConfigurationReceived(GetConfirmation_LocalDataStruct);
                                // The per-setting event is raised only when the data is exactly
                                // one byte, read as the ConfigurationCode. Other lengths raise
                                // only the general event above, and unknown codes go to the _OTHER
                                // handler.
                                if ((GetConfirmation_LocalDataStruct._Data != null) && (GetConfirmation_LocalDataStruct._Data.Length == 1))
                                {
                                    ConfigurationCode ConfCode = (ConfigurationCode)GetConfirmation_LocalDataStruct._Data[0];
                                    switch (ConfCode)
                                    {
                                        case ConfigurationCode.MBusMode:
                                            OnSetConfigurationReceived_M_Bus_Mode(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.MBusDevice:
                                            OnSetConfigurationReceived_M_Bus_Device(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.RFPower:
                                            OnSetConfigurationReceived_RF_Power(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.PrimaryAddress:
                                            OnSetConfigurationReceived_PrimaryAddress(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.PeriodicalInterval:
                                            OnSetConfigurationReceived_PeriodicalInterval(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.EncryptionKey:
                                            OnSetConfigurationReceived_EncryptionKey(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SystemTime:
                                            OnSetConfigurationReceived_SystemTime(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetsTheDeviceToInstallationMode:
                                            OnSetConfigurationReceived_SetsTheDeviceToInstallationMode(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetsTheFlagThatTheMeterIsConnected:
                                            OnSetConfigurationReceived_SetsTheFlagThatTheMeterIsConnected(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetsTheAddressOfTheConnectedData:
                                            OnSetConfigurationReceived_SetsTheAddressOfTheConnectedData(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetsTheChannel:
                                            OnSetConfigurationReceived_SetsTheChannel(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.ConfigureTheTransceiverCarrierFrequencyOffset:
                                            OnSetConfigurationReceived_ConfigureTheTransceiverCarrierFrequencyOffset(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.EnterTheHardwareTestMode:
                                            OnSetConfigurationReceived_EnterTheHardwareTestMode(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetGetTheCurrentTestMode:
                                            OnSetConfigurationReceived_SetGetTheCurrentTestMode(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.SetsTheTimerCounterRegister:
                                            OnSetConfigurationReceived_SetsTheTimerCounterRegister(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.AddsOffsetToTheTimerCounter:
                                            OnSetConfigurationReceived_AddsOffsetToTheTimerCounter(GetConfirmation_LocalDataStruct);
                                            break;
                                        case ConfigurationCode.FlashErase:
                                            OnSetConfigurationReceived_FlashErase(GetConfirmation_LocalDataStruct);
                                            break;
                                        default:
                                            OnSetConfigurationReceived_OTHER(GetConfirmation_LocalDataStruct);
                                            break;
                                    }

                                }


                                break;

                            case Command.GetConfiguration:
                                OnGetConfigurationReceived(GetConfirmation_LocalDataStruct);
                                // With no data bytes only the general event is raised and the
                                // per-setting decoding is skipped.
                                if (GetConfirmation_LocalDataStruct._Data == null) { break; }

                                // The first data byte is taken as the configuration code and the
                                // rest as its value.
                                ConfigurationStruct ConfigData = GetConfigurationStruct(GetConfirmation_LocalDataStruct._Data);

                                switch (ConfigData._ConfCode)
                                {
                                    case ConfigurationCode.MBusMode:
                                        OnGetConfigurationReceived_M_Bus_Mode(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.MBusDevice:
                                        OnGetConfigurationReceived_M_Bus_Device(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.RFPower:
                                        OnGetConfigurationReceived_RF_Power(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.PrimaryAddress:
                                        OnGetConfigurationReceived_PrimaryAddress(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.PeriodicalInterval:
                                        OnGetConfigurationReceived_PeriodicalInterval(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.EncryptionKey:
                                        OnGetConfigurationReceived_EncryptionKey(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SystemTime:
                                        OnGetConfigurationReceived_SystemTime(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetsTheDeviceToInstallationMode:
                                        OnGetConfigurationReceived_SetsTheDeviceToInstallationMode(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetsTheFlagThatTheMeterIsConnected:
                                        OnGetConfigurationReceived_SetsTheFlagThatTheMeterIsConnected(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetsTheAddressOfTheConnectedData:
                                        OnGetConfigurationReceived_SetsTheAddressOfTheConnectedData(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetsTheChannel:
                                        OnGetConfigurationReceived_SetsTheChannel(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.ConfigureTheTransceiverCarrierFrequencyOffset:
                                        OnGetConfigurationReceived_ConfigureTheTransceiverCarrierFrequencyOffset(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.EnterTheHardwareTestMode:
                                        OnGetConfigurationReceived_EnterTheHardwareTestMode(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetGetTheCurrentTestMode:
                                        OnGetConfigurationReceived_SetGetTheCurrentTestMode(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.SetsTheTimerCounterRegister:
                                        OnGetConfigurationReceived_SetsTheTimerCounterRegister(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.AddsOffsetToTheTimerCounter:
                                        OnGetConfigurationReceived_AddsOffsetToTheTimerCounter(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.ProtocolStackVersion:
                                        // The two version codes pass ConfData already decoded by
                                        // GetVersion and GetVersionStr, and they get the
                                        // ConfigurationStruct instead of the frame struct.
                                        OnGetConfigurationReceived_ProtocolStackVersion(ConfigData, GetVersion(ConfigData._ConfData), GetVersionStr(ConfigData._ConfData));
                                        break;
                                    case ConfigurationCode.FlashErase:
                                        OnGetConfigurationReceived_FlashErase(GetConfirmation_LocalDataStruct, ConfigData);
                                        break;
                                    case ConfigurationCode.ProductVersion:
                                        OnGetConfigurationReceived_ProductVersion(ConfigData, GetVersion(ConfigData._ConfData), GetVersionStr(ConfigData._ConfData));
                                        break;
                                    default:
                                        OnGetConfigurationReceived_OTHER(GetConfirmation_LocalDataStruct, ConfigData); break;
                                }

                                break;
                            case Command.Ping: OnPingReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.PowerDownOnIdle: OnPowerDownOnIdleReceived(GetConfirmation_LocalDataStruct); break;
                            // The status is the first data byte. A frame with no data yields a
                            // default Status instead of a decoded one.
                            case Command.GetStatus: OnGetStatusReceived(GetConfirmation_LocalDataStruct, (GetConfirmation_LocalDataStruct._Data != null) ? FillStatusStruct(GetConfirmation_LocalDataStruct._Data[0]) : new Status()); break;
                            case Command.MemorySynchronization: OnMemorySynchronizationReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.CleanUpLostTelegrams: OnCleanUpLostTelegramsReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.ManufacturerSpecificProtocol: OnManufacturerSpecificProtocolReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.InternalModuleEvent: OnInternalModuleEventReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetError: OnSetErrorReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetAlarm: OnSetAlarmReceived(GetConfirmation_LocalDataStruct); break;
                            // FillTelegramStruct returns an empty struct when the data is null or
                            // shorter than 2 bytes, so the handler always receives a struct.
                            case Command.Event_TelegramAvailable: OnEvent_TelegramAvailable(GetConfirmation_LocalDataStruct, FillTelegramStruct(GetConfirmation_LocalDataStruct._Data)); break;
                            case Command.Event_NewMeter:
                                Byte[] Ident = new Byte[8];
                                Byte Quality = 0xFF;

                                // Only a 9-byte payload is split into an 8-byte identifier and a
                                // trailing quality byte. Any other length reports an all-zero
                                // 8-byte identifier with quality 0xFF.
                                if (GetConfirmation_LocalDataStruct._Data.Length == 9)
                                {
                                    Array.Copy(GetConfirmation_LocalDataStruct._Data, Ident, 8);
                                    Quality = GetConfirmation_LocalDataStruct._Data[8];
                                }

                                OnEvent_NewMeter(GetConfirmation_LocalDataStruct, FillIdentificatorStruct(Ident), Quality);
                                break;
                            case Command.Event_ACC_DMD_received: OnEvent_ACC_DMD_received(GetConfirmation_LocalDataStruct); break;
                            case Command.Event_UserDataRequested: OnEvent_UserDataRequested(GetConfirmation_LocalDataStruct); break;
                            case Command.SetUserData: OnEvent_SetUserData(GetConfirmation_LocalDataStruct); break;
                            case Command.Event_PacketSent: OnEvent_PacketSent(GetConfirmation_LocalDataStruct); break;
                            case Command.Event_AlarmTelegramTransmitted: OnEvent_AlarmTelegramTransmitted(GetConfirmation_LocalDataStruct); break;
                            case Command.Event_ACC_DMD_telegramReceived: OnEvent_ACC_DMD_telegramReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.DestroyTelegram: OnDestroyTelegramReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SendInstallationRequest: OnSendInstallationRequestReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetAccessibilityOfTheMeterDevice: OnSetAccessibilityOfTheMeterDeviceReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetAccessibilityOfTheMeterDevice: OnGetAccessibilityOfTheMeterDeviceReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SendCommandClockSynchronization: OnSendCommandClockSynchronizationReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SendErrorRequest: OnSendErrorRequestReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SendUserDataRequest: OnSendUserDataRequestReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.ReadApplicationError: OnReadApplicationErrorReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetErrorFlags: OnSetErrorFlagsReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.ClearErrorFlags: OnClearErrorFlagsReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.OpenBidirectionalCommunication: OnOpenBidirectionalCommunicationReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.CloseBidirectionalCommunication: OnCloseBidirectionalCommunicationReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.AddMeterDevice: OnAddMeterDeviceReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.RemoveMeterDevice: OnRemoveMeterDeviceReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetNumberOfConnectedDevices: OnGetNumberOfConnectedDevicesReceived(GetConfirmation_LocalDataStruct); break;
                            // FillIdentificatorStruct fills fields only for exactly 8 bytes; other
                            // lengths give the handler a default struct.
                            case Command.GetAddressOfMeterDevice: OnGetAddressOfMeterDeviceReceived(GetConfirmation_LocalDataStruct, FillIdentificatorStruct(GetConfirmation_LocalDataStruct._Data)); break;
                            case Command.CreateASpontaneousTelegram: OnCreateASpontaneousTelegramReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SendASpontaneousTelegram: OnSendASpontaneousTelegramReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.ReadData: OnReadDataReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetRfAdapterAddressOfAMeter: OnGetRfAdapterAddressOfAMeterReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetRfAdapterAddressOfAMeter: OnSetRfAdapterAddressOfAMeterReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetMeterSpecificEncryptionKey: OnGetMeterSpecificEncryptionKeyReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetMeterSpecificEncryptionKey: OnSetMeterSpecificEncryptionKeyReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetListIndexOfMeterDevice: OnGetListIndexOfMeterDeviceReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.SetLongHeaderAplAddress: OnSetLongHeaderAplAddressReceived(GetConfirmation_LocalDataStruct); break;
                            case Command.GetLongHeaderAplAddress: OnGetLongHeaderAplAddressReceived(GetConfirmation_LocalDataStruct); break;
                            // The records are parsed from the reversed copy of the payload, not
                            // from _Data in frame order.
                            case Command.ReceiveAWholeTelegram: OnReceiveAWholeTelegramReceived(GetConfirmation_LocalDataStruct, FillVDBStructs(GetConfirmation_LocalDataStruct._DataReverse)); break;


                            // Any request type not listed above goes to the broadcast handler with
                            // the parsed frame.
                            default: OnBroadCastReceived(GetConfirmation_LocalDataStruct); break;
                        }
                    }
                    else
                    {
                        // When the checksums differ the frame is still parsed and passed to
                        // OnERROR_CRC, but no type-specific handler runs.
                        OnERROR_CRC(FillConfirmation_LocalDataStruct(ReceivedData));
                    }
                }


            }

        }

        /// <summary>
        /// Opens the port only when the port object exists and is closed, so a second call does
        /// nothing. Any exception from OpenPort reaches the caller here, unlike in the reading
        /// loop.
        /// </summary>
        public void Connect()
        {
            if ((serialport != null) && (!serialport.IsOpen))
            {
                OpenPort();
            }

        }
        /// <summary>
        /// Both buffers are emptied before closing, so unread input and unsent output are lost. If
        /// the reading loop is still running, it reopens the port on its next pass.
        /// </summary>
        public void Disconnect()
        {
            if ((serialport != null) && (serialport.IsOpen))
            {
                serialport.DiscardInBuffer();
                serialport.DiscardOutBuffer();
                serialport.Close();
            }

        }

        /// <summary>
        /// Splits configuration data into a code and a value: {c, v1, v2} gives _ConfCode c, a
        /// translated name, and _ConfData {v1, v2}. A single byte gives an empty _ConfData. An
        /// empty array returns the default struct unchanged, and null throws ArgumentException.
        /// </summary>
        public static ConfigurationStruct GetConfigurationStruct(Byte[] data)
        {
                ConfigurationStruct GetTempConfigurationStruct = new ConfigurationStruct();
                if (data != null)
                {
                    if (data.Length > 0){
                        GetTempConfigurationStruct._ConfCode = (ConfigurationCode)data[0];
                        GetTempConfigurationStruct._ConfCodeStr = GetTempConfigurationStruct._ConfCode.ToStringXTranslate();
                        GetTempConfigurationStruct._ConfData = new Byte[data.Length - 1];
                        Array.Copy(data, 1, GetTempConfigurationStruct._ConfData, 0, data.Length - 1);
                    }
                    return GetTempConfigurationStruct;
                }
                else
                {
                    throw new System.ArgumentException("Параметр не может быть null", "data");
                }
        }
        /// <summary>
        /// Returns the command byte at index 3, which follows SFD and the two length bytes. Arrays
        /// of 3 bytes or fewer yield (Command)0, and null throws ArgumentException.
        /// </summary>
        public static Command ParseResponse(Byte[] data)
        {
                Byte cmdResponse = 0;
                if (data != null) {
					if (data.Length > 3) {
                    cmdResponse = data[3];
					}
                }
                else {
                    throw new System.ArgumentException("Параметр не может быть null", "data");
                }
                return (Command)cmdResponse;

        }
        /// <summary>
        /// Decodes single bits of the status byte; bits 3 to 6 go only into _StatusRAW. Example:
        /// 0x85 sets bits 0, 2 and 7, so INACTIVE, CONNECTED and BUSY are true and INSTALL is
        /// false.
        /// </summary>
        public static Status FillStatusStruct(Byte data)
        {
            wMBusModule.Status NewStatusStruct = new Status();
            NewStatusStruct._StatusRAW = data;
            NewStatusStruct._APL_STATUS_INACTIVE = (((data >> 0) & 0x01) == 0x01);
            NewStatusStruct._APL_STATUS_INSTALL = (((data >> 1) & 0x01) == 0x01);
            NewStatusStruct._APL_STATUS_CONNECTED = (((data >> 2) & 0x01) == 0x01);
            NewStatusStruct._APL_STATUS_BUSY = (((data >> 7) & 0x01) == 0x01);

            return NewStatusStruct;
        }

        /// <summary>
        /// Decodes the 16-bit flags by bit position. Example: 0x0026 gives FlowControl false (bit
        /// 0), AccessDemand true (bit 1), signature value 1 from bits 2 and 3, and hop counter 1
        /// from bits 5 and 6.
        /// </summary>
        public static TelegramFlagsStruct FillTelegramFlagsStruct(UInt16 data)
        {
            TelegramFlagsStruct TempTelegramFlagsStruct = new TelegramFlagsStruct();
            TempTelegramFlagsStruct._FlagsRAW = data;
            TempTelegramFlagsStruct._FlowControl = (((data >> 0) & 0x01) == 0x01);
            TempTelegramFlagsStruct._AccessDemand = (((data >> 1) & 0x01) == 0x01);
            // The two-bit field is cast to SignatureCode before it is translated to text, so
            // values 0 to 3 are possible.
            TempTelegramFlagsStruct._Signature = (SignatureCode)(byte)(((data >> 2) & 0x03));
            TempTelegramFlagsStruct._SignatureStr = TempTelegramFlagsStruct._Signature.ToStringXTranslate();
            TempTelegramFlagsStruct._Bidirectional = (((data >> 4) & 0x01) == 0x01);
            TempTelegramFlagsStruct._AlwaysOn = (((data >> 4) & 0x01) == 0x01);
            TempTelegramFlagsStruct._HopeCounter = (byte)(((data >> 5) & 0x03));
            return TempTelegramFlagsStruct;
        }
        /// <summary>
        /// Null input or fewer than 2 bytes return a default struct. Two to eleven bytes fill only
        /// the status and request fields. Twelve or more bytes also fill the meter fields and set
        /// _ExistMoreInfo.
        /// </summary>
        public static TelegramStruct FillTelegramStruct(Byte[] data)
        {
            TelegramStruct TempTelegramStruct = new TelegramStruct();
            if (data != null)
            {
                if (data.Length > 1)
                {
                    TempTelegramStruct._StatusTelegram = (StatusReceivedTelegramCode)data[0];
                    TempTelegramStruct._StatusTelegramStr = TempTelegramStruct._StatusTelegram.ToStringXTranslate();
                    TempTelegramStruct._Req_Tlg = data[1];
                    // 0xFF in byte 1 marks a telegram that answers no request. Any other value is
                    // shown as a request ID in hex and decimal, for example 0x1A shown as 1A and
                    // 26.
                    if (TempTelegramStruct._Req_Tlg == 0xFF)
                    {
                        TempTelegramStruct._Req_TlgStr = "Данная телеграмма не является ответом";
                    }
                    else
                    {
                        TempTelegramStruct._Req_TlgStr = " Данная телеграмма является ответом на запрос ID hex[ " + TempTelegramStruct._Req_Tlg.ToString("X") + " ] dec[ " + TempTelegramStruct._Req_Tlg + " ]";
                    }
                    // Byte 11 is the last one read, so at least 12 bytes are needed. Shorter data
                    // leaves these fields at their defaults.
                    if (data.Length > 11)
                    {
                        TempTelegramStruct._ExistMoreInfo = true;
                        TempTelegramStruct._TlgID = data[2];
                        // Bytes 3 and 4 are kept twice: as a UInt16 through Utils and as a raw
                        // two-byte copy in frame order.
                        TempTelegramStruct._Meter_ID = Utils.BytesToUInt16(data, 3);
                        TempTelegramStruct._Meter_ID_HEX = new byte[2];
                        Array.Copy(data, 3, TempTelegramStruct._Meter_ID_HEX, 0, 2);
                        TempTelegramStruct._ControlInfo = data[5];
                        TempTelegramStruct._Length = data[6];
                        TempTelegramStruct._AccessNumber = data[7];
                        // Bytes 8 and 9 form the flags word, byte 10 is the meter status, and byte
                        // 11 is the quality.
                        TempTelegramStruct._Flags = FillTelegramFlagsStruct(Utils.BytesToUInt16(data,8));
                        TempTelegramStruct._StatusMeter = FillStatusStruct(data[10]);
                        TempTelegramStruct._Quality = data[11];
                    }
                    else
                    {
                        TempTelegramStruct._ExistMoreInfo = false;

                    }
                }
            }

            return TempTelegramStruct;
        }

        /// <summary>
        /// Splits a whole frame, from SFD to checksum, into fields. _DataRAW always receives a full
        /// copy when data is not null. The other fields are set only for frames longer than 3
        /// bytes, and how they are set depends on the command byte.
        /// </summary>
        public static Confirmation_LocalDataStruct FillConfirmation_LocalDataStruct(Byte[] data)
        {
            Confirmation_LocalDataStruct TempConfirmation_LocalDataStruct = new Confirmation_LocalDataStruct();
            if (data != null)
            {
                TempConfirmation_LocalDataStruct._DataRAW = new Byte[data.Length];
                data.CopyTo(TempConfirmation_LocalDataStruct._DataRAW, 0);
                // Shorter frames have no command byte, so the struct keeps only the raw copy.
                if (data.Length > 3)
                {
                    TempConfirmation_LocalDataStruct._Length = new Byte[2];
                    TempConfirmation_LocalDataStruct._Length[0] = data[1];
                    TempConfirmation_LocalDataStruct._Length[1] = data[2];
                    TempConfirmation_LocalDataStruct._AskType = (Command)data[3];
                    // ParseResponse reads the same index-3 byte as _AskType; it cannot throw here
                    // because data is not null.
                    switch (ParseResponse(data))
                    {
                        case Command.Confirmation:
                            TempConfirmation_LocalDataStruct._ConfirmCode = data[4];
                            TempConfirmation_LocalDataStruct._ConfirmCodeStr = ((ConfirmationCode)TempConfirmation_LocalDataStruct._ConfirmCode).ToStringXTranslate();
                            TempConfirmation_LocalDataStruct._ReqType = data[5];
                            // Confirmation layout: code at 4, request type at 5, data from 6 up to
                            // the checksum, which makes n - 8 bytes. A 10-byte frame gives 2 data
                            // bytes taken from indices 6 and 7.
                            if ((data.Length - 8) > 0)
                            {
                                TempConfirmation_LocalDataStruct._Data = new Byte[data.Length - 8];
                                Array.Copy(data, 6, TempConfirmation_LocalDataStruct._Data, 0, data.Length - 8);
                            }
                            break;
                        case Command.LOCAL_DATA:
                            TempConfirmation_LocalDataStruct._ReqType = data[4];
                            // LOCAL_DATA layout: request type at 4 and data from 5 up to the
                            // checksum, which makes n - 7 bytes. With no data bytes, _Data stays
                            // null.
                            if ((data.Length - 7) > 0)
                            {
                                TempConfirmation_LocalDataStruct._Data = new Byte[data.Length - 7];
                                Array.Copy(data, 5, TempConfirmation_LocalDataStruct._Data, 0, data.Length - 7);
                            }
                            break;
                        case Command.GetStatus:
                            // GetStatus carries a single status byte at index 4, which is taken
                            // only when the frame is longer than 5 bytes.
                            if (data.Length > 5)
                            {
                                TempConfirmation_LocalDataStruct._Data = new Byte[1];
                                Array.Copy(data, 4, TempConfirmation_LocalDataStruct._Data, 0, 1);
                            }
                            break;
                        case Command.RF_DATA:
                        default:
                            // For RF_DATA and every unlisted command the request type is the
                            // command byte. The data is everything between the command byte and
                            // the checksum, n - 6 bytes, so a 9-byte frame gives indices 4 to 6.
                            TempConfirmation_LocalDataStruct._ReqType = (byte)TempConfirmation_LocalDataStruct._AskType;
                            TempConfirmation_LocalDataStruct._Data = new Byte[data.Length - 6];
                            Array.Copy(data, 4, TempConfirmation_LocalDataStruct._Data, 0, data.Length - 6);
                            break;
                    }
                    // _DataReverse is a separate reversed copy; _Data keeps frame order. Both stay
                    // null when there is no data.
                    if (TempConfirmation_LocalDataStruct._Data != null)
                    {
                        TempConfirmation_LocalDataStruct._DataReverse = new Byte[TempConfirmation_LocalDataStruct._Data.Length];
                        TempConfirmation_LocalDataStruct._Data.CopyTo(TempConfirmation_LocalDataStruct._DataReverse, 0);
                        Array.Reverse(TempConfirmation_LocalDataStruct._DataReverse);
                    }
                }
            }

            return TempConfirmation_LocalDataStruct;
        }

        /// <summary>
        /// Gives the number of value bytes for a fixed-length coding, pairing each integer width
        /// with the BCD coding of the same size.
        /// </summary>
        public static Byte ConvertDataLengthAndCodingCodeToByteCount(DataLengthAndCodingCode Code)
        {
            switch (Code)
            {
                case DataLengthAndCodingCode.NoData:
                case DataLengthAndCodingCode.SelectionForReadout:
                    return 0;
                case DataLengthAndCodingCode.i8bit:
                case DataLengthAndCodingCode.bcd2digit:
                    return 1;
                case DataLengthAndCodingCode.i16bit:
                case DataLengthAndCodingCode.bcd4digit:
                    return 2;
                case DataLengthAndCodingCode.i24bit:
                case DataLengthAndCodingCode.bcd6digit:
                    return 3;
                case DataLengthAndCodingCode.i32bit:
                case DataLengthAndCodingCode.bcd8digit:
                    return 4;
                case DataLengthAndCodingCode.r32bit:
                    return 4;
                // Variable length yields 0 here; FillVDBStructs reads the real count from the
                // length byte after the VIF and VIFE bytes.
                case DataLengthAndCodingCode.VariableLength:
                    return 0;
                case DataLengthAndCodingCode.i48bit:
                case DataLengthAndCodingCode.bcd12digit:
                    return 6;
                case DataLengthAndCodingCode.i64bit:
                case DataLengthAndCodingCode.SpecialFunctions:
                    return 8;
                // Codes not listed count as zero value bytes, so the record's value is empty.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Parses consecutive data records, each a DIF byte, any DIFE bytes, a VIF byte, any VIFE
        /// bytes, an optional length byte and the value bytes. Position always points at the DIF of
        /// the next record.
        /// </summary>
        public static VDBStruct[] FillVDBStructs(Byte[] Data)
        {
            VDBStruct[] TempVDBStructs = new VDBStruct[0];
            // Null input or input of 1 byte or less returns null. Otherwise an array is returned.
            // A record cut off in its DIFE, VIF, VIFE or length bytes ends parsing, and only the
            // complete records before it are returned.
            if (Data != null)
            {
                if (Data.Length > 1)
                {
                    int Position = 0;
                    while (Position < Data.Length)
                    {
                        VDBStruct TempVDBStruct = new VDBStruct();
                        // DIF bits: the low nibble is the length and coding code, bits 4 and 5 the
                        // function type, bit 6 the storage-number LSB, and bit 7 says a DIFE
                        // follows.
                        TempVDBStruct._DIF._Length = (DataLengthAndCodingCode)(byte)(Data[Position] & 0x0F);
                        TempVDBStruct._DIF._LengthRealData = ConvertDataLengthAndCodingCodeToByteCount(TempVDBStruct._DIF._Length);
                        TempVDBStruct._DIF._FunctionType = (FunctionTypeCode)(byte)((Data[Position] >> 4) & 0x03);
                        TempVDBStruct._DIF._LSBOfStorageNumber = ((Data[Position] >> 6) & 0x01) == 0x01;
                        TempVDBStruct._DIF._Extension = ((Data[Position] >> 7) & 0x01) == 0x01;

                        TempVDBStruct._DIFEs = new DIFEStruct[0];
                        bool ExtensionExist = TempVDBStruct._DIF._Extension;
                        // Each set extension bit adds one DIFE; the n-th DIFE is read from
                        // Position + n, right after the DIF or the previous DIFE.
                        while (ExtensionExist)
                        {
                            // The check runs before reading, so a DIFE past the end of the data
                            // ends the whole parse.
                            if (Position + TempVDBStruct._DIFEs.Length + 1 >= Data.Length) { return TempVDBStructs; }
                            Array.Resize<DIFEStruct>(ref TempVDBStruct._DIFEs, TempVDBStruct._DIFEs.Length + 1);
                            Byte DIFEByte = Data[Position + TempVDBStruct._DIFEs.Length];
                            TempVDBStruct._DIFEs[TempVDBStruct._DIFEs.Length - 1]._StorageNumber = (byte)(DIFEByte & 0x0F);
                            TempVDBStruct._DIFEs[TempVDBStruct._DIFEs.Length - 1]._Tariff = (byte)((DIFEByte >> 4) & 0x03);
                            TempVDBStruct._DIFEs[TempVDBStruct._DIFEs.Length - 1]._Unit = ((DIFEByte >> 6) & 0x01) == 0x01;
                            TempVDBStruct._DIFEs[TempVDBStruct._DIFEs.Length - 1]._Extension = ((DIFEByte >> 7) & 0x01) == 0x01;
                            ExtensionExist = TempVDBStruct._DIFEs[TempVDBStruct._DIFEs.Length - 1]._Extension;
                        }

                        // With D DIFE bytes the VIF sits at Position + D + 1.
                        if (Position + TempVDBStruct._DIFEs.Length + 1 >= Data.Length) { return TempVDBStructs; }
                        Byte VIFByte = Data[Position + TempVDBStruct._DIFEs.Length + 1];
                        // The three extension codes are kept as the full byte, including bit 7.
                        // Every other VIF is masked to its low seven bits so the extension bit
                        // does not change the unit code.
                        switch ((PrimaryVIFCode)VIFByte)
                        {
                            case PrimaryVIFCode.FirstExtensionOfVIFCodes:
                            case PrimaryVIFCode.SecondExtensionOfVIFCodes:
                            case PrimaryVIFCode.ReserverForThirdExtension:
                                TempVDBStruct._VIF._UnitAndMultiplier = (PrimaryVIFCode)VIFByte;
                                break;
                            default:
                                TempVDBStruct._VIF._UnitAndMultiplier = (PrimaryVIFCode)(byte)(VIFByte & 0x7F);
                                break;
                        }

                        // Only Date and DateTime get an additional data type, and it is chosen
                        // from the DIF length code; every other unit gets NoAdditionalType.
                        switch (TempVDBStruct._VIF._UnitAndMultiplier)
                        {
                            case PrimaryVIFCode.Date:
                                if (TempVDBStruct._DIF._Length == DataLengthAndCodingCode.i16bit)
                                {
                                    TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.TypeG;
                                }
                                else
                                {
                                    TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                                }
                                break;
                            case PrimaryVIFCode.DateTime:
                                switch (TempVDBStruct._DIF._Length)
                                {
                                    case DataLengthAndCodingCode.i32bit:
                                        TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.TypeF;
                                        break;
                                    case DataLengthAndCodingCode.i24bit:
                                        TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.TypeJ;
                                        break;
                                    case DataLengthAndCodingCode.i48bit:
                                        TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.TypeI;
                                        break;
                                    default:
                                        TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                                        break;
                                }
                                break;
                            default:
                                TempVDBStruct._VIF._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                                break;
                        }
                        // The extension bit comes from the raw VIF byte, so it is set for the kept
                        // extension codes too.
                        TempVDBStruct._VIF._Extension = ((VIFByte >> 7) & 0x01) == 0x01;

                        TempVDBStruct._VIFEs = new VIFEStruct[0];
                        ExtensionExist = TempVDBStruct._VIF._Extension;
                        while (ExtensionExist)
                        {
                            // With D DIFE bytes and k VIFE bytes already read, the next VIFE is at
                            // Position + D + k + 2. A VIFE past the end of the data ends the whole
                            // parse.
                            if (Position + TempVDBStruct._DIFEs.Length + TempVDBStruct._VIFEs.Length + 2 >= Data.Length) { return TempVDBStructs; }
                            Array.Resize<VIFEStruct>(ref TempVDBStruct._VIFEs, TempVDBStruct._VIFEs.Length + 1);
                            int LastVIFE = TempVDBStruct._VIFEs.Length - 1;
                            // The k-th VIFE, counting from 1, is read from Position + D + 1 + k,
                            // right after the VIF.
                            Byte VIFEByte = Data[Position + TempVDBStruct._DIFEs.Length + 1 + TempVDBStruct._VIFEs.Length];
                            TempVDBStruct._VIFEs[LastVIFE]._UnitAndMultiplier = (byte)(VIFEByte & 0x7F);
                            TempVDBStruct._VIFEs[LastVIFE]._Extension = ((VIFEByte >> 7) & 0x01) == 0x01;

                            // VIFE codes are mapped to an additional data type only under the
                            // second-extension VIF; under any other VIF every VIFE gets
                            // NoAdditionalType.
                            if (TempVDBStruct._VIF._UnitAndMultiplier == PrimaryVIFCode.SecondExtensionOfVIFCodes)
                            {
                                switch ((SecondExtensionVIFECode)TempVDBStruct._VIFEs[LastVIFE]._UnitAndMultiplier)
                                {
                                    case SecondExtensionVIFECode.StartDTOfTariff:
                                        switch (TempVDBStruct._DIF._Length)
                                        {
                                            case DataLengthAndCodingCode.i16bit:
                                                TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeG;
                                                break;
                                            case DataLengthAndCodingCode.i24bit:
                                                TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeJ;
                                                break;
                                            case DataLengthAndCodingCode.i32bit:
                                                TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeF;
                                                break;
                                            default:
                                                TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                                                break;
                                        }
                                        break;
                                    case SecondExtensionVIFECode.DayOfWeek:
                                        TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeA;
                                        break;
                                    case SecondExtensionVIFECode.DayLightSaving:
                                        TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeK;
                                        break;
                                    case SecondExtensionVIFECode.ListeningWindowManagement:
                                        TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.TypeL;
                                        break;
                                    default:
                                        TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                                        break;
                                }
                            }
                            else
                            {
                                TempVDBStruct._VIFEs[LastVIFE]._AdditionalDataType = AdditionalDataTypeCode.NoAdditionalType;
                            }
                            ExtensionExist = TempVDBStruct._VIFEs[LastVIFE]._Extension;
                        }

                        // Start of the value bytes. For example, with Position 0, one DIFE and one
                        // VIFE, the value starts at index 4 for a fixed length. For variable
                        // length, the length byte is at index 4 and the value starts at index 5.
                        int DataStart = 0;
                        if (TempVDBStruct._DIF._Length == DataLengthAndCodingCode.VariableLength)
                        {
                            // A variable-length record whose length byte lies past the end of the
                            // data ends the whole parse.
                            if (Position + TempVDBStruct._DIFEs.Length + 1 + TempVDBStruct._VIFEs.Length + 1 >= Data.Length) { return TempVDBStructs; }
                            TempVDBStruct._DIF._LengthRealData = Data[Position + TempVDBStruct._DIFEs.Length + 1 + TempVDBStruct._VIFEs.Length + 1];
                            DataStart = Position + TempVDBStruct._DIFEs.Length + 1 + TempVDBStruct._VIFEs.Length + 2;
                        }
                        else
                        {
                            DataStart = Position + TempVDBStruct._DIFEs.Length + 1 + TempVDBStruct._VIFEs.Length + 1;
                        }

                        // The value array gets the record's byte count whether or not enough input
                        // is left to fill it.
                        Array.Resize<Byte>(ref TempVDBStruct._Data, TempVDBStruct._DIF._LengthRealData);
                        // The bytes are copied only when the whole value fits in the input.
                        // Otherwise they are not filled, and Position moves past the end, which
                        // ends the loop after this record is kept.
                        if (Data.Length >= DataStart + TempVDBStruct._DIF._LengthRealData)
                        {
                            Array.Copy(Data, DataStart, TempVDBStruct._Data, 0, TempVDBStruct._DIF._LengthRealData);
                        }

                        Array.Resize<VDBStruct>(ref TempVDBStructs, TempVDBStructs.Length + 1);
                        TempVDBStructs[TempVDBStructs.Length - 1] = TempVDBStruct;
                        // The next record begins right after this record's value bytes.
                        Position = DataStart + TempVDBStruct._DIF._LengthRealData;
                    }
                    return TempVDBStructs;
                }
                // Reached only when the input has 1 byte or less; such input gives null rather
                // than an empty array.
                return null;
            }
            return null;
        }

        /// <summary>
        /// Splits an 8-byte identifier: bytes 0 and 1 are the manufacturer ID, bytes 2 to 5 the
        /// ident number, byte 6 the version and byte 7 the device type. The full 8 bytes are also
        /// kept in _Identificator.
        /// </summary>
        public static IdentificatorStruct FillIdentificatorStruct(Byte[] Data)
        {
            IdentificatorStruct TempIdentificatorStruct = new IdentificatorStruct();
            // Null input or any length other than exactly 8 returns the default struct with no
            // fields set.
            if ((Data != null) && (Data.Length == 8))
            {
                TempIdentificatorStruct._Identificator = new Byte[8];
                Array.Copy(Data, TempIdentificatorStruct._Identificator, 8);
                TempIdentificatorStruct._ManufacturerID = new Byte[2];
                Array.Copy(Data, 0, TempIdentificatorStruct._ManufacturerID, 0, 2);
                TempIdentificatorStruct._IdentNumber = new Byte[4];
                Array.Copy(Data, 2, TempIdentificatorStruct._IdentNumber, 0, 4);
                TempIdentificatorStruct._Version = Data[6];
                TempIdentificatorStruct._Type = (DeviceTypeCode)Data[7];
            }
            return TempIdentificatorStruct;
        }
    }
}
