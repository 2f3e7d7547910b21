/*
 * Holds the shared state of a wireless M-Bus module driver: a frame start byte constant, a serial
 * port handle, a public stop flag and a reader thread, plus a large set of callback slots, one per
 * module command. The public events keep no handlers of their own. Each add or remove accessor
 * combines or removes the handler on a private delegate field with a matching name, so subscribing
 * through the event and invoking that field reach the same handler list. The command callback
 * slots are static, while the events are instance members.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace Project_WMBus
{
    public partial class wMBusModule
    {
        /// <summary>
        /// SFD Byte (Start of Field Definition) vždy prítomný na začiatku rámca 
        /// </summary>
        public const byte SFD = 0xA5;


        /// <summary>
        /// Nastroje pre UART port pouzity serialovy port microcontroler 
        /// </summary>
        private SerialPort serialport;

        /// <summary>
        /// Flag k ukonceniu vlákna
        /// </summary>
        public bool BreakThread = false;

        /// <summary>
        /// Vlákno pre čítanie buffra
        /// </summary>
        private Thread ReadBufferThread;

        #region Jednotlive prikazy s priradenou funkciou a ktory prote vysledok vypise
        /// <summary>
        /// Because every callback slot in this region is static, a delegate stored in any of them
        /// is shared by all wMBusModule instances rather than kept per module. Each slot stays null
        /// until something assigns it.
        /// </summary>
        private static GetAnswer DefaultGetAnswer;

        private static GetAnswer attentionAnswer;

        private static GetAnswer claim_BusAnswer;

        private static GetAnswer claim_NeverAnswer;

        private static GetAnswer claim_AfterNextAnswer;

        private static GetAnswer release_BusAnswer;

        private static GetAnswer triggerTheIRQ_PIN_Answer;

        private static GetAnswer releaseAndOrTriggerTheIRQ_PIN_Answer;

        private static GetAnswer releaseAndDontTriggerTheIRQ_PIN_Answer;

        private static GetAnswer triggerTheIRQ_PIN_OnlyOnce_Answer;

        private static GetAnswer releaseTheIRQ_PIN_OnlyOnce_Answer;

        private static GetAnswer enableTheIRQ_Answer;

        private static GetAnswer disableTheIRQ_Answer;

        private static GetAnswer quitTheSetConfigurationState_Answer;

        private static GetAnswer switchToTheReceptionMode_Answer;

        private static GetAnswer checkTheTransparentMode_Answer;

        private static GetAnswer enableTheTransparentMode_Answer;

        private static GetAnswer checkTheTransparentMode_AfterNextAnswer;

        private static GetAnswer enable_PowerManagement_Answer;

        private static GetAnswer disable_PowerManagement_Answer;

        /// <summary>
        /// The reservedAnswer slots are numbered 1 to 17 and sit between the named commands. They
        /// are typed GetAnswer like their neighbours, so a handler written for any GetAnswer slot
        /// fits them too.
        /// </summary>
        private static GetAnswer reservedAnswer1;

        private static GetAnswer reservedAnswer2;

        private static GetAnswer reservedAnswer3;

        private static GetAnswer reservedAnswer4;

        private static GetAnswer reservedAnswer5;

        /// <summary>
        /// From here on, the configuration read commands use the GetConfigurationAnswer delegate
        /// type instead of GetAnswer, so handlers stored here need that delegate's signature.
        /// </summary>
        private static GetConfigurationAnswer getTheCurrentFw_Version_Answer;

        private static GetConfigurationAnswer getTheUniqueDevice_SerialNumber_Answer;

        private static GetConfigurationAnswer getTheManufacturingData_Answer;

        private static GetConfigurationAnswer get_MBusMode_Answer;

        private static GetConfigurationAnswer get_MBUS_DEVICE_Mode_Answer;

        private static GetConfigurationAnswer get_RF_Power_Answer;

        private static GetConfigurationAnswer get_PrimaryAddress_Answer;

        private static GetConfigurationAnswer get_PeriodicalInterval_Answer;

        private static GetConfigurationAnswer read_Device_EncryptionKey_Answer;

        private static GetConfigurationAnswer read_SystemTime_Answer;

        private static GetConfigurationAnswer throw_CommandsAndMessages_Answer;

        private static GetConfigurationAnswer reinitTheTransceiver_Answer;

        private static GetConfigurationAnswer interruptConfiguration_Answer;

        private static GetConfigurationAnswer feature_Configuration_Answer;

        private static GetConfigurationAnswer setTheNext_PowerUpMode_Answer;

        private static GetConfigurationAnswer power_DownWithWakeUpViaRadioOrRTC_Timer_Answer;

        private static GetConfigurationAnswer reset_Answer;

        /// <summary>
        /// This slot is typed GetConfigurationVersionAnswer rather than GetConfigurationAnswer, so
        /// its handler signature differs from the configuration reads around it.
        /// </summary>
        private static GetConfigurationVersionAnswer getConfigurationVersion_Answer;

        private static GetConfigurationAnswer getReceivedNumber_Answer;

        /// <summary>
        /// getReceivedNumber_Answer just above is a GetConfigurationAnswer, but this slot is a
        /// GetConfigurationVersionAnswer. A handler written for one of the pair cannot be assigned
        /// to the other unless the two delegate types share a signature.
        /// </summary>
        private static GetConfigurationVersionAnswer getTransmittedNumber_Answer;

        private static GetAnswer goInAndOutFromPowerDownState_Answer;

        private static GetAnswer goToThePowerDown_Answer;

        /// <summary>
        /// This is the only slot of type GetStatusAnswer in this region.
        /// </summary>
        private static GetStatusAnswer checkTheStatusBits_Answer;

        private static GetAnswer checkTheAddressed_Data_Avaiability_Answer;

        private static GetAnswer secureDataTransfer_Answer;

        private static GetAnswer startToScan_Meter_Answer;

        private static GetAnswer stopToScan_Meter_Answer;

        private static GetAnswer isAnyTelegram_Available_Answer;

        private static GetAnswer reservedAnswer6;

        /// <summary>
        /// read_NextTelegram_Answer and read_NewMeter_Answer each use their own delegate type,
        /// GetEvent_TelegramAvailableAnswer and GetEvent_NewMeter, unlike the GetAnswer slots
        /// around them.
        /// </summary>
        private static GetEvent_TelegramAvailableAnswer read_NextTelegram_Answer;

        private static GetEvent_NewMeter read_NewMeter_Answer;

        private static GetAnswer clearTheReceiveChannel_Answer;

        private static GetAnswer clearTheTransmitChannel_Answer;

        private static GetAnswer append_ME_DATA_ToTxChannel_Answer;

        private static GetAnswer checkThe_ME_DATA_TXChannel_Answer;

        private static GetAnswer acknowledge_ME_DATA_TXChannel_Answer;

        private static GetAnswer acknowledgeAndInvalidateNextAddress_Answer;

        private static GetAnswer acknowledgeAndPreserveNextAddress_Answer;

        private static GetAnswer tx_discard_ME_DATA_ToTheTxChannel_Answer;

        private static GetAnswer readFromRxChannel_Next_ME_Telegram_Answer;

        private static GetAnswer enableTheEncryptionEngine_ToRead_a_Meter_Answer;

        private static GetAnswer disableTheEncryptionEngine_ToRead_a_Meter_Answer;

        private static GetAnswer checkTheConfiguration_Protection_Answer;

        private static GetAnswer lockTheConfiguration_Answer;

        private static GetAnswer reservedAnswer7;

        private static GetAnswer reservedAnswer8;

        private static GetAnswer reservedAnswer9;

        private static GetAnswer reservedAnswer10;

        private static GetAnswer reservedAnswer11;

        private static GetAnswer reservedAnswer12;

        private static GetAnswer reservedAnswer13;

        private static GetAnswer reservedAnswer14;

        /// <summary>
        /// This is the only slot typed GetAddressOfMeterDeviceAnswer, set between GetAnswer slots
        /// on both sides.
        /// </summary>
        private static GetAddressOfMeterDeviceAnswer get_AddressOfMeterDevice_Answer;

        private static GetAnswer read_Device_EncryptionStatus_Answer;

        private static GetAnswer set_EncryptionStatus_Answer;

        private static GetAnswer set_Burst_Answer;

        private static GetAnswer read_TimeFrom_CC_demodulator_Answer;

        private static GetAnswer read_RssiFrom_CC_demodulator_Answer;

        private static GetAnswer simulate_RxTelegram_Answer;

        private static GetAnswer generateTestData_Answer;

        private static GetAnswer reservedAnswer15;

        private static GetAnswer reservedAnswer16;

        private static GetAnswer reservedAnswer17;

        /// <summary>
        /// ReceiveBytesAnswer is typed GetReceiveAWholeTelegram and, unlike the other slots,
        /// carries no command name of its own.
        /// </summary>
        private static GetReceiveAWholeTelegram ReceiveBytesAnswer;
        #endregion

        /// <summary>
        /// Event na spätné volanie funkcie pre Chybnú správu
        /// </summary>
        public event GetAnswer onErrorCRC
        {
            // Delegate += builds a new combined delegate and stores it back in errorCRC. Adding
            // the same handler twice puts it in the list twice, so it runs twice each time the
            // field is invoked.
            add { errorCRC += value; }
            // Delegate -= takes off the last matching occurrence only. Removing a handler that was
            // never added leaves errorCRC unchanged, and removing the only one sets the field to
            // null, so code that invokes it must check for null first.
            remove { errorCRC -= value; }
        }

        /// <summary>
        /// Event na spätné volanie funkcie pre neznámu správu
        /// </summary>
        public event GetAnswer onUnknownAnswer
        {
            // Works the same way as onErrorCRC but feeds unknownAnswer. Both use the GetAnswer
            // signature, so one method can be subscribed to both events.
            add { unknownAnswer += value; }
            remove { unknownAnswer -= value; }
        }

        #region Potvrdenie spesrávnej odpovede funkcie

        /// <summary>
        /// Every event in this region follows one rule: its accessors touch exactly one private
        /// field, named after the event without the "on" prefix. Adding a command event therefore
        /// takes a new field plus a matching add/remove pair.
        /// </summary>
        public event GetAnswer onCmd_Confirmation
        {
            add { cmd_Confirmation += value; }
            remove { cmd_Confirmation -= value; }
        }

        /// <summary>
        /// Forwards handlers to cmd_RF_DATA. Subscribing here reaches only code that invokes that
        /// field, not cmd_Confirmation.
        /// </summary>
        public event GetAnswer onCmd_RF_DATA
        {
            add { cmd_RF_DATA += value; }
            remove { cmd_RF_DATA -= value; }
        }

        /// <summary>
        /// Forwards to cmd_LOCAL_DATA. Its handler list is separate from onCmd_RF_DATA's even
        /// though both share the GetAnswer signature.
        /// </summary>
        public event GetAnswer onCmd_LOCAL_DATA
        {
            add { cmd_LOCAL_DATA += value; }
            remove { cmd_LOCAL_DATA -= value; }
        }

        /// <summary>
        /// onCmd_SetConfiguration forwards to cmd_SetConfiguration, a field separate from the
        /// cmd_SetConfig_* fields below. A handler here is not called through those fields unless
        /// it is subscribed to them as well.
        /// </summary>
        public event GetAnswer onCmd_SetConfiguration
        {
            add { cmd_SetConfiguration += value; }
            remove { cmd_SetConfiguration -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_Unknown, which is kept apart from the named cmd_SetConfig_*
        /// fields that follow.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_Unknown
        {
            add { cmd_SetConfig_Unknown += value; }
            remove { cmd_SetConfig_Unknown -= value; }
        }

        /// <summary>
        /// Each onCmd_SetConfig_* event from here down forwards to its own same-named field, so a
        /// handler covering several settings must be added to each event separately.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_MBusMode
        {
            add { cmd_SetConfig_MBusMode += value; }
            remove { cmd_SetConfig_MBusMode -= value; }
        }

        public event GetAnswer onCmd_SetConfig_MBusDevice
        {
            add { cmd_SetConfig_MBusDevice += value; }
            remove { cmd_SetConfig_MBusDevice -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_RFPower. A null handler passed to add leaves the field as it
        /// was, because combining with null yields the other delegate.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_RFPower
        {
            add { cmd_SetConfig_RFPower += value; }
            remove { cmd_SetConfig_RFPower -= value; }
        }

        public event GetAnswer onCmd_SetConfig_PrimaryAddress
        {
            add { cmd_SetConfig_PrimaryAddress += value; }
            remove { cmd_SetConfig_PrimaryAddress -= value; }
        }

        public event GetAnswer onCmd_SetConfig_PeriodicalInterval
        {
            add { cmd_SetConfig_PeriodicalInterval += value; }
            remove { cmd_SetConfig_PeriodicalInterval -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_EncryptionKey, with the same add and remove behaviour as the
        /// events above.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_EncryptionKey
        {
            add { cmd_SetConfig_EncryptionKey += value; }
            remove { cmd_SetConfig_EncryptionKey -= value; }
        }

        public event GetAnswer onCmd_SetConfig_SystemTime
        {
            add { cmd_SetConfig_SystemTime += value; }
            remove { cmd_SetConfig_SystemTime -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_SetsTheDeviceToInstallationMode. The field name must match the
        /// one in the accessors exactly, or the handlers land in a different list.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_SetsTheDeviceToInstallationMode
        {
            add { cmd_SetConfig_SetsTheDeviceToInstallationMode += value; }
            remove { cmd_SetConfig_SetsTheDeviceToInstallationMode -= value; }
        }

        public event GetAnswer onCmd_SetConfig_SetsTheFlagThatTheMeterIsConnected
        {
            add { cmd_SetConfig_SetsTheFlagThatTheMeterIsConnected += value; }
            remove { cmd_SetConfig_SetsTheFlagThatTheMeterIsConnected -= value; }
        }

        public event GetAnswer onCmd_SetConfig_SetsTheAddressOfTheConnectedData
        {
            add { cmd_SetConfig_SetsTheAddressOfTheConnectedData += value; }
            remove { cmd_SetConfig_SetsTheAddressOfTheConnectedData -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_SetsTheChannel, following the same single-field pattern.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_SetsTheChannel
        {
            add { cmd_SetConfig_SetsTheChannel += value; }
            remove { cmd_SetConfig_SetsTheChannel -= value; }
        }

        public event GetAnswer onCmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset
        {
            add { cmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset += value; }
            remove { cmd_SetConfig_ConfigureTheTransceiverCarrierFrequencyOffset -= value; }
        }

        /// <summary>
        /// Forwards to cmd_SetConfig_EnterTheHardwareTestMode. Its handler list is separate from
        /// that of onCmd_SetConfig_SetGetTheCurrentTestMode below.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_EnterTheHardwareTestMode
        {
            add { cmd_SetConfig_EnterTheHardwareTestMode += value; }
            remove { cmd_SetConfig_EnterTheHardwareTestMode -= value; }
        }

        /// <summary>
        /// This is the last event in the region and forwards to
        /// cmd_SetConfig_SetGetTheCurrentTestMode. Removing its only handler sets that field back
        /// to null.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_SetGetTheCurrentTestMode
        {
            add { cmd_SetConfig_SetGetTheCurrentTestMode += value; }
            remove { cmd_SetConfig_SetGetTheCurrentTestMode -= value; }
        }
        #endregion
    }

}
