using System;
using System.IO.Ports;
using System.Threading;

namespace Project_WMBus
{
    public partial class wMBusModule : IDisposable
    {
        #region Backing fields of the custom events
        /// <summary>
        /// Backing delegates of type GetAnswer, each taking one Confirmation_LocalDataStruct as the
        /// raisers below show. A field stays null while its event has no subscribers, which is why
        /// every raiser tests for null before calling it. A field with several subscribers is a
        /// multicast delegate that calls them in the order they were added.
        /// </summary>
        private GetAnswer errorCRC, unknownAnswer,
            cmd_Confirmation,
            cmd_RF_DATA,
            cmd_LOCAL_DATA,
            cmd_SetConfiguration,
            cmd_SetConfig_Unknown,
            cmd_SetConfig_MBusMode,
            cmd_SetConfig_MBusDevice,
            cmd_SetConfig_RFPower,
            cmd_SetConfig_PrimaryAddress,
            cmd_SetConfig_PeriodicalInterval,
            cmd_SetConfig_EncryptionKey,
            cmd_SetConfig_SystemTime,
            cmd_SetConfig_SetsTheDeviceToInstallationMode,
            cmd_SetConfig_SetsTheFlagThatTheMeterIsConnected,
            cmd_SetConfig_SetsTheAddressOfTheConnectedData,
            cmd_SetConfig_SetsTheChannel,
            cmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset,
            cmd_SetConfig_EnterTheHardwareTestMode,
            cmd_SetConfig_SetGetTheCurrentTestMode;
        #endregion

        /// <summary>
        /// Sets up and opens the serial port of the module (the first of the given names) and
        /// starts the thread that reads it; a port that cannot be opened throws here.
        /// </summary>
        public wMBusModule(string[] portNames)
        {
            // Only the first name is used, and any further entries are ignored. An empty array
            // throws IndexOutOfRangeException here, and a null array throws
            // NullReferenceException, before any port or thread exists. The 9600/None/8/One
            // settings must match the module's UART, or the reading thread will only see garbled
            // bytes and CRC errors.
            serialport = new SerialPort(portNames[0], 9600, Parity.None, 8, StopBits.One);
            // The reading thread must see BreakThread even when no byte comes.
            serialport.ReadTimeout = 100;
            // A write that cannot finish within one second throws TimeoutException to whoever is
            // sending. Without this limit, a stalled line would block that sender indefinitely.
            serialport.WriteTimeout = 1000;
            // The port is opened before the thread starts. If Open throws (for example, a busy or
            // absent port), the constructor fails and no reading thread is left running without a
            // port.
            OpenPort();

            // AlwaysReadCOMBuffer runs for the whole life of the object. It reads the shared
            // serialport field and stops once BreakThread becomes true, which the 100 ms read
            // timeout lets it notice.
            ReadBufferThread = new Thread(AlwaysReadCOMBuffer);
            // As a background thread it does not keep the process alive. An application that exits
            // without calling Dispose will not hang on this reader.
            ReadBufferThread.IsBackground = true;
            // From here on, answers can arrive and raise events on this thread at any time.
            // Subscribers should therefore be attached before commands are sent, or early answers
            // are dropped by the null checks in the raisers.
            ReadBufferThread.Start();
        }

        /// <summary>
        /// Stops the reading thread and releases the port. The thread may be waiting inside a
        /// handler's Control.Invoke on the thread that calls this, so the wait is bounded.
        /// </summary>
        public void Dispose()
        {
            // The flag is set before anything else so the reading loop leaves at its next timeout.
            // It also makes any concurrent or later OpenPort call skip reopening the port it is
            // about to lose.
            BreakThread = true;
            // Dispose may be called from inside an event handler, which runs on the reading
            // thread. Joining the current thread would never return, so the wait is skipped in
            // that case.
            if (ReadBufferThread != Thread.CurrentThread)
            {
                // Waits at most one second and ignores the result. If the thread is still busy,
                // for example inside a handler, disposal goes on anyway, and the thread is
                // expected to exit once it next sees BreakThread.
                ReadBufferThread.Join(1000);
            }
            // The same lock as OpenPort. The port cannot be disposed in the middle of an Open, and
            // an OpenPort that enters after this point sees BreakThread already set.
            lock (serialport)
            {
                // Disposing the SerialPort also closes it. Any later read or write on serialport
                // then fails, which is why BreakThread had to be raised first.
                serialport.Dispose();
            }
        }

        /// <summary>
        /// Opens the port once: the reading thread and Connect both come here, and after Dispose
        /// the port stays closed.
        /// </summary>
        private void OpenPort()
        {
            // Locks on the port object itself, shared with Dispose, so the IsOpen test and Open
            // run as one step. Without the lock, two callers could both see a closed port and both
            // call Open, and the second call would throw.
            lock (serialport)
            {
                // Calling this again while the port is already open does nothing. After Dispose it
                // does nothing at all, so the port is never revived. Exceptions from Open (port
                // missing or in use) propagate to the caller.
                if (!BreakThread && !serialport.IsOpen) serialport.Open();
            }
        }

        /// <summary>
        /// Decodes a 6-byte date and time of type I (EN 13757-3).
        /// </summary>
        public static DateTime TypeIToDateTime(byte[] data)
        {
            // Utils.ConvertDateTimeFormatToString must produce text in exactly the form
            // day.month.year hours:minutes:seconds with two-digit fields and a four-digit year,
            // for example "05.03.2021 14:07:09". Any other shape, or an impossible date such as
            // day 31 in a 30-day month, throws FormatException. InvariantCulture keeps the parse
            // independent of the machine's regional settings. The result has
            // DateTimeKind.Unspecified.
            return DateTime.ParseExact(Utils.ConvertDateTimeFormatToString(data), "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        #region Raising the answer events
        /// <summary>
        /// Each raiser calls its delegate on the caller's thread and returns only after every
        /// subscriber has finished. An exception thrown by a subscriber comes back out of the
        /// raiser to the caller, and later subscribers in the same delegate are not called.
        /// </summary>
        private void OnConfirmationReceived(Confirmation_LocalDataStruct Data) { if (cmd_Confirmation != null) cmd_Confirmation(Data); }
        private void OnRF_DATA_Received(Confirmation_LocalDataStruct Data) { if (cmd_RF_DATA != null) cmd_RF_DATA(Data); }
        private void OnLOCAL_DATA_Received(Confirmation_LocalDataStruct Data) { if (cmd_LOCAL_DATA != null) cmd_LOCAL_DATA(Data); }
        private void OnSetConfigurationReceived(Confirmation_LocalDataStruct Data) { if (cmd_SetConfiguration != null) cmd_SetConfiguration(Data); }
        /// <summary>
        /// From here down to SetGetTheCurrentTestMode, each raiser covers one configuration
        /// parameter of a set-configuration answer. This lets a subscriber listen for just that
        /// parameter instead of the general cmd_SetConfiguration event.
        /// </summary>
        private void OnSetConfigurationReceived_M_Bus_Mode(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_MBusMode != null) cmd_SetConfig_MBusMode(Data); }
        private void OnSetConfigurationReceived_M_Bus_Device(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_MBusDevice != null) cmd_SetConfig_MBusDevice(Data); }
        private void OnSetConfigurationReceived_RF_Power(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_RFPower != null) cmd_SetConfig_RFPower(Data); }
        private void OnSetConfigurationReceived_PrimaryAddress(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_PrimaryAddress != null) cmd_SetConfig_PrimaryAddress(Data); }
        private void OnSetConfigurationReceived_PeriodicalInterval(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_PeriodicalInterval != null) cmd_SetConfig_PeriodicalInterval(Data); }
        private void OnSetConfigurationReceived_EncryptionKey(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_EncryptionKey != null) cmd_SetConfig_EncryptionKey(Data); }
        private void OnSetConfigurationReceived_SystemTime(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SystemTime != null) cmd_SetConfig_SystemTime(Data); }
        private void OnSetConfigurationReceived_SetsTheDeviceToInstallationMode(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SetsTheDeviceToInstallationMode != null) cmd_SetConfig_SetsTheDeviceToInstallationMode(Data); }
        private void OnSetConfigurationReceived_SetsTheFlagThatTheMeterIsConnected(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SetsTheFlagThatTheMeterIsConnected != null) cmd_SetConfig_SetsTheFlagThatTheMeterIsConnected(Data); }
        private void OnSetConfigurationReceived_SetsTheAddressOfTheConnectedData(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SetsTheAddressOfTheConnectedData != null) cmd_SetConfig_SetsTheAddressOfTheConnectedData(Data); }
        private void OnSetConfigurationReceived_SetsTheChannel(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SetsTheChannel != null) cmd_SetConfig_SetsTheChannel(Data); }
        private void OnSetConfigurationReceived_ConfigureTheTransceiverCarrierFrequencyOffset(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset != null) cmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset(Data); }
        private void OnSetConfigurationReceived_EnterTheHardwareTestMode(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_EnterTheHardwareTestMode != null) cmd_SetConfig_EnterTheHardwareTestMode(Data); }
        private void OnSetConfigurationReceived_SetGetTheCurrentTestMode(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_SetGetTheCurrentTestMode != null) cmd_SetConfig_SetGetTheCurrentTestMode(Data); }
        /// <summary>
        /// These three set-configuration raisers use onCmd_-named fields rather than the
        /// cmd_SetConfig_ fields in the backing region above. Renaming either group must keep each
        /// raiser paired with its own field.
        /// </summary>
        private void OnSetConfigurationReceived_SetsTheTimerCounterRegister(Confirmation_LocalDataStruct Data) { if (onCmd_SetConfig_SetsTheTimerCounterRegister != null) onCmd_SetConfig_SetsTheTimerCounterRegister(Data); }
        private void OnSetConfigurationReceived_AddsOffsetToTheTimerCounter(Confirmation_LocalDataStruct Data) { if (onCmd_SetConfig_AddsOffsetToTheTimerCounter != null) onCmd_SetConfig_AddsOffsetToTheTimerCounter(Data); }
        private void OnSetConfigurationReceived_FlashErase(Confirmation_LocalDataStruct Data) { if (onCmd_SetConfig_FlashErase != null) onCmd_SetConfig_FlashErase(Data); }
        /// <summary>
        /// Raises cmd_SetConfig_Unknown, the set-configuration event with no parameter-specific
        /// name. It fires only when this raiser is called.
        /// </summary>
        private void OnSetConfigurationReceived_OTHER(Confirmation_LocalDataStruct Data) { if (cmd_SetConfig_Unknown != null) cmd_SetConfig_Unknown(Data); }
        /// <summary>
        /// The general get-configuration event takes only the answer data. The per-parameter
        /// raisers that follow also pass the decoded ConfigurationStruct, so subscribers to them do
        /// not have to decode the payload themselves.
        /// </summary>
        private void OnGetConfigurationReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetConfiguration != null) onCmd_GetConfiguration(Data); }
        /// <summary>
        /// Get-configuration raisers from here on have two parameters: the raw answer and the
        /// decoded configuration. They are passed to the subscriber unchanged and in that order.
        /// </summary>
        private void OnGetConfigurationReceived_M_Bus_Mode(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_MBusMode != null) onCmd_GetConfig_MBusMode(Data, ConfigData); }
        private void OnGetConfigurationReceived_M_Bus_Device(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_MBusDevice != null) onCmd_GetConfig_MBusDevice(Data, ConfigData); }
        private void OnGetConfigurationReceived_RF_Power(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_RFPower != null) onCmd_GetConfig_RFPower(Data, ConfigData); }
        private void OnGetConfigurationReceived_PrimaryAddress(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_PrimaryAddress != null) onCmd_GetConfig_PrimaryAddress(Data, ConfigData); }
        private void OnGetConfigurationReceived_PeriodicalInterval(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_PeriodicalInterval != null) onCmd_GetConfig_PeriodicalInterval(Data, ConfigData); }
        private void OnGetConfigurationReceived_EncryptionKey(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_EncryptionKey != null) onCmd_GetConfig_EncryptionKey(Data, ConfigData); }
        private void OnGetConfigurationReceived_SystemTime(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SystemTime != null) onCmd_GetConfig_SystemTime(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetsTheDeviceToInstallationMode(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetsTheDeviceToInstallationMode != null) onCmd_GetConfig_SetsTheDeviceToInstallationMode(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetsTheFlagThatTheMeterIsConnected(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetsTheFlagThatTheMeterIsConnected != null) onCmd_GetConfig_SetsTheFlagThatTheMeterIsConnected(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetsTheAddressOfTheConnectedData(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetsTheAddressOfTheConnectedData != null) onCmd_GetConfig_SetsTheAddressOfTheConnectedData(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetsTheChannel(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetsTheChannel != null) onCmd_GetConfig_SetsTheChannel(Data, ConfigData); }
        private void OnGetConfigurationReceived_ConfigureTheTransceiverCarrierFrequencyOffset(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_ConfigureTheTransceiverCarrierFrequencyOffset != null) onCmd_GetConfig_ConfigureTheTransceiverCarrierFrequencyOffset(Data, ConfigData); }
        private void OnGetConfigurationReceived_EnterTheHardwareTestMode(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_EnterTheHardwareTestMode != null) onCmd_GetConfig_EnterTheHardwareTestMode(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetGetTheCurrentTestMode(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetGetTheCurrentTestMode != null) onCmd_GetConfig_SetGetTheCurrentTestMode(Data, ConfigData); }
        private void OnGetConfigurationReceived_SetsTheTimerCounterRegister(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_SetsTheTimerCounterRegister != null) onCmd_GetConfig_SetsTheTimerCounterRegister(Data, ConfigData); }
        private void OnGetConfigurationReceived_AddsOffsetToTheTimerCounter(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_AddsOffsetToTheTimerCounter != null) onCmd_GetConfig_AddsOffsetToTheTimerCounter(Data, ConfigData); }
        /// <summary>
        /// The two version raisers, this one and ProductVersion, differ from the other
        /// get-configuration raisers. They pass no Confirmation_LocalDataStruct; instead they pass
        /// the ConfigurationStruct, a System.Version and a string form of the version.
        /// </summary>
        private void OnGetConfigurationReceived_ProtocolStackVersion(ConfigurationStruct ConfigData, Version Version, string VersionStr) { if (onCmd_GetConfig_ProtocolStackVersion != null) onCmd_GetConfig_ProtocolStackVersion(ConfigData, Version, VersionStr); }
        private void OnGetConfigurationReceived_FlashErase(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_FlashErase != null) onCmd_GetConfig_FlashErase(Data, ConfigData); }
        private void OnGetConfigurationReceived_ProductVersion(ConfigurationStruct ConfigData, Version Version, string VersionStr) { if (onCmd_GetConfig_ProductVersion != null) onCmd_GetConfig_ProductVersion(ConfigData, Version, VersionStr); }
        /// <summary>
        /// Raises onCmd_GetConfig_Unknown with the raw answer and the ConfigurationStruct. It is
        /// the get-configuration counterpart of OnSetConfigurationReceived_OTHER.
        /// </summary>
        private void OnGetConfigurationReceived_OTHER(Confirmation_LocalDataStruct Data, ConfigurationStruct ConfigData) { if (onCmd_GetConfig_Unknown != null) onCmd_GetConfig_Unknown(Data, ConfigData); }
        private void OnPingReceived(Confirmation_LocalDataStruct Data) { if (onCmd_Ping != null) onCmd_Ping(Data); }
        private void OnPowerDownOnIdleReceived(Confirmation_LocalDataStruct Data) { if (onCmd_PowerDownOnIdle != null) onCmd_PowerDownOnIdle(Data); }
        /// <summary>
        /// The status answer is passed both raw and as a decoded Status value, so a subscriber can
        /// use either one.
        /// </summary>
        private void OnGetStatusReceived(Confirmation_LocalDataStruct Data, Status Status) { if (onCmd_GetStatus != null) onCmd_GetStatus(Data, Status); }
        private void OnMemorySynchronizationReceived(Confirmation_LocalDataStruct Data) { if (onCmd_MemorySynchronization != null) onCmd_MemorySynchronization(Data); }
        private void OnCleanUpLostTelegramsReceived(Confirmation_LocalDataStruct Data) { if (onCmd_CleanUpLostTelegrams != null) onCmd_CleanUpLostTelegrams(Data); }
        private void OnManufacturerSpecificProtocolReceived(Confirmation_LocalDataStruct Data) { if (onCmd_ManufacturerSpecificProtocol != null) onCmd_ManufacturerSpecificProtocol(Data); }
        private void OnInternalModuleEventReceived(Confirmation_LocalDataStruct Data) { if (onCmd_InternalModuleEvents != null) onCmd_InternalModuleEvents(Data); }
        private void OnSetErrorReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetError != null) onCmd_SetError(Data); }
        private void OnSetAlarmReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetAlarm != null) onCmd_SetAlarm(Data); }
        /// <summary>
        /// The raw answer and the decoded TelegramStruct both reach the subscriber, the second as
        /// the second argument.
        /// </summary>
        private void OnEvent_TelegramAvailable(Confirmation_LocalDataStruct Data, TelegramStruct TelegramStruct) { if (onCmd_Event_TelegramAvailable != null) onCmd_Event_TelegramAvailable(Data, TelegramStruct); }
        /// <summary>
        /// Passes the new meter's identification as an IdentificatorStruct together with a single
        /// Quality byte. The byte goes to the subscriber exactly as the caller supplies it.
        /// </summary>
        private void OnEvent_NewMeter(Confirmation_LocalDataStruct Data, IdentificatorStruct Address, byte Quality) { if (onCmd_Event_NewMeter != null) onCmd_Event_NewMeter(Data, Address, Quality); }
        private void OnEvent_ACC_DMD_received(Confirmation_LocalDataStruct Data) { if (onCmd_Event_ACC_DMD_received != null) onCmd_Event_ACC_DMD_received(Data); }
        private void OnEvent_UserDataRequested(Confirmation_LocalDataStruct Data) { if (onCmd_Event_UserDataRequested != null) onCmd_Event_UserDataRequested(Data); }
        /// <summary>
        /// The event name and field name differ in form here. OnEvent_SetUserData raises
        /// onCmd_SetUserData, not an onCmd_Event_ field.
        /// </summary>
        private void OnEvent_SetUserData(Confirmation_LocalDataStruct Data) { if (onCmd_SetUserData != null) onCmd_SetUserData(Data); }
        private void OnEvent_PacketSent(Confirmation_LocalDataStruct Data) { if (onCmd_Event_PacketSent != null) onCmd_Event_PacketSent(Data); }
        private void OnEvent_AlarmTelegramTransmitted(Confirmation_LocalDataStruct Data) { if (onCmd_Event_AlarmTelegramTransmitted != null) onCmd_Event_AlarmTelegramTransmitted(Data); }
        private void OnEvent_ACC_DMD_telegramReceived(Confirmation_LocalDataStruct Data) { if (onCmd_Event_ACC_DMD_telegramReceived != null) onCmd_Event_ACC_DMD_telegramReceived(Data); }
        private void OnDestroyTelegramReceived(Confirmation_LocalDataStruct Data) { if (onCmd_DestroyTelegram != null) onCmd_DestroyTelegram(Data); }
        private void OnSendInstallationRequestReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SendInstallationRequest != null) onCmd_SendInstallationRequest(Data); }
        private void OnSetAccessibilityOfTheMeterDeviceReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetAccessibilityOfTheMeterDevice != null) onCmd_SetAccessibilityOfTheMeterDevice(Data); }
        private void OnGetAccessibilityOfTheMeterDeviceReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetAccessibilityOfTheMeterDevice != null) onCmd_GetAccessibilityOfTheMeterDevice(Data); }
        private void OnSendCommandClockSynchronizationReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SendCommandClockSynchronization != null) onCmd_SendCommandClockSynchronization(Data); }
        private void OnSendErrorRequestReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SendErrorRequest != null) onCmd_SendErrorRequest(Data); }
        private void OnSendUserDataRequestReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SendUserDataRequest != null) onCmd_SendUserDataRequest(Data); }
        private void OnReadApplicationErrorReceived(Confirmation_LocalDataStruct Data) { if (onCmd_ReadApplicationError != null) onCmd_ReadApplicationError(Data); }
        private void OnSetErrorFlagsReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetErrorFlags != null) onCmd_SetErrorFlags(Data); }
        private void OnClearErrorFlagsReceived(Confirmation_LocalDataStruct Data) { if (onCmd_ClearErrorFlags != null) onCmd_ClearErrorFlags(Data); }
        private void OnOpenBidirectionalCommunicationReceived(Confirmation_LocalDataStruct Data) { if (onCmd_OpenBidirectionalCommunication != null) onCmd_OpenBidirectionalCommunication(Data); }
        private void OnCloseBidirectionalCommunicationReceived(Confirmation_LocalDataStruct Data) { if (onCmd_CloseBidirectionalCommunication != null) onCmd_CloseBidirectionalCommunication(Data); }
        private void OnAddMeterDeviceReceived(Confirmation_LocalDataStruct Data) { if (onCmd_AddMeterDevice != null) onCmd_AddMeterDevice(Data); }
        private void OnRemoveMeterDeviceReceived(Confirmation_LocalDataStruct Data) { if (onCmd_RemoveMeterDevice != null) onCmd_RemoveMeterDevice(Data); }
        private void OnGetNumberOfConnectedDevicesReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetNumberOfConnectedDevices != null) onCmd_GetNumberOfConnectedDevices(Data); }
        /// <summary>
        /// Besides the raw answer, passes the meter identification as an IdentificatorStruct. The
        /// raw answer is always the first argument.
        /// </summary>
        private void OnGetAddressOfMeterDeviceReceived(Confirmation_LocalDataStruct Data, IdentificatorStruct IdentStruct) { if (onCmd_GetAddressOfMeterDevice != null) onCmd_GetAddressOfMeterDevice(Data, IdentStruct); }
        private void OnCreateASpontaneousTelegramReceived(Confirmation_LocalDataStruct Data) { if (onCmd_CreateASpontaneousTelegram != null) onCmd_CreateASpontaneousTelegram(Data); }
        private void OnSendASpontaneousTelegramReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SendASpontaneousTelegram != null) onCmd_SendASpontaneousTelegram(Data); }
        private void OnReadDataReceived(Confirmation_LocalDataStruct Data) { if (onCmd_ReadData != null) onCmd_ReadData(Data); }
        private void OnGetRfAdapterAddressOfAMeterReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetRfAdapterAddressOfAMeter != null) onCmd_GetRfAdapterAddressOfAMeter(Data); }
        private void OnSetRfAdapterAddressOfAMeterReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetRfAdapterAddressOfAMeter != null) onCmd_SetRfAdapterAddressOfAMeter(Data); }
        private void OnGetMeterSpecificEncryptionKeyReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetMeterSpecificEncryptionKey != null) onCmd_GetMeterSpecificEncryptionKey(Data); }
        private void OnSetMeterSpecificEncryptionKeyReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetMeterSpecificEncryptionKey != null) onCmd_SetMeterSpecificEncryptionKey(Data); }
        private void OnGetListIndexOfMeterDeviceReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetListIndexOfMeterDevice != null) onCmd_GetListIndexOfMeterDevice(Data); }
        private void OnSetLongHeaderAplAddressReceived(Confirmation_LocalDataStruct Data) { if (onCmd_SetLongHeaderAplAddress != null) onCmd_SetLongHeaderAplAddress(Data); }
        private void OnGetLongHeaderAplAddressReceived(Confirmation_LocalDataStruct Data) { if (onCmd_GetLongHeaderAplAddress != null) onCmd_GetLongHeaderAplAddress(Data); }
        /// <summary>
        /// A whole telegram arrives with its data blocks as an array of VDBStruct. The subscriber
        /// receives the array exactly as the caller supplies it.
        /// </summary>
        private void OnReceiveAWholeTelegramReceived(Confirmation_LocalDataStruct Data, VDBStruct[] VDBs) { if (onCmd_ReceiveAWholeTelegram != null) onCmd_ReceiveAWholeTelegram(Data, VDBs); }
        /// <summary>
        /// Broadcast answers are raised on unknownAnswer. The raiser's name and the field it calls
        /// differ, so subscribers wanting broadcasts must attach to unknownAnswer.
        /// </summary>
        private void OnBroadCastReceived(Confirmation_LocalDataStruct Data) { if (unknownAnswer != null) unknownAnswer(Data); }
        /// <summary>
        /// Raises errorCRC with the received answer data. Subscribers get the answer itself, not a
        /// reason code.
        /// </summary>
        private void OnERROR_CRC(Confirmation_LocalDataStruct Data) { if (errorCRC != null) errorCRC(Data); }
        #endregion
    }
}
