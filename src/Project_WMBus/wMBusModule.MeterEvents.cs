/*
 * Declares the public events through which subscribers receive the wM-Bus module's command answers
 * and notifications, one event per command or module event. Most share the GetAnswer delegate,
 * while a few use their own delegate types, so handlers must match each event's declared
 * signature.
 */
using Project_WMBus;
using System.Net.Sockets;
using System.Windows.Forms;


namespace Project_WMBus
{
    /// <summary>
    /// Callbacks for all exported functions of the wM-Bus Module.
    /// </summary>
    public partial class wMBusModule
    {
        #region Callback X delegates and events
        /// <summary>
        /// An event field stays null until a handler is attached, so code raising any of these must
        /// null-check it or use ?.Invoke, or it throws NullReferenceException.
        /// </summary>
        public event GetAnswer onCmd_ManufacturerSpecificProtocol;
        public event GetAnswer onCmd_InternalModuleEvents;
        public event GetAnswer onCmd_SetError;
        public event GetAnswer onCmd_SetAlarm;
        /// <summary>
        /// The telegram-available and new-meter notifications take dedicated delegate types instead
        /// of GetAnswer, so a GetAnswer handler cannot be attached to them.
        /// </summary>
        public event GetEvent_TelegramAvailableAnswer onCmd_Event_TelegramAvailable;
        public event GetEvent_NewMeter onCmd_Event_NewMeter;

        public event GetAnswer onCmd_Event_ACC_DMD_received;
        public event GetAnswer onCmd_Event_UserDataRequested;

        public event GetAnswer onCmd_SetUserData;
        public event GetAnswer onCmd_Event_PacketSent;
        public event GetAnswer onCmd_Event_AlarmTelegramTransmitted;
        public event GetAnswer onCmd_Event_ACC_DMD_telegramReceived;

        public event GetAnswer onCmd_DestroyTelegram;

        public event GetAnswer onCmd_SendInstallationRequest;

        public event GetAnswer onCmd_SetAccessibilityOfTheMeterDevice;
        public event GetAnswer onCmd_GetAccessibilityOfTheMeterDevice;

        public event GetAnswer onCmd_SendCommandClockSynchronization;
        public event GetAnswer onCmd_SendErrorRequest;
        public event GetAnswer onCmd_SendUserDataRequest;
        public event GetAnswer onCmd_ReadApplicationError;
        public event GetAnswer onCmd_SetErrorFlags;
        public event GetAnswer onCmd_ClearErrorFlags;
        public event GetAnswer onCmd_OpenBidirectionalCommunication;
        public event GetAnswer onCmd_CloseBidirectionalCommunication;

        /// <summary>
        /// Adding, removing and counting meter devices report through GetAnswer.
        /// </summary>
        public event GetAnswer onCmd_AddMeterDevice;
        public event GetAnswer onCmd_RemoveMeterDevice;
        public event GetAnswer onCmd_GetNumberOfConnectedDevices;

        /// <summary>
        /// Address lookup is the only meter-list event with its own delegate,
        /// GetAddressOfMeterDeviceAnswer.
        /// </summary>
        public event GetAddressOfMeterDeviceAnswer onCmd_GetAddressOfMeterDevice;

        public event GetAnswer onCmd_CreateASpontaneousTelegram;
        public event GetAnswer onCmd_SendASpontaneousTelegram;

        public event GetAnswer onCmd_ReadData;

        public event GetAnswer onCmd_GetRfAdapterAddressOfAMeter;
        public event GetAnswer onCmd_SetRfAdapterAddressOfAMeter;
        public event GetAnswer onCmd_GetMeterSpecificEncryptionKey;
        public event GetAnswer onCmd_SetMeterSpecificEncryptionKey;
        public event GetAnswer onCmd_GetListIndexOfMeterDevice;
        public event GetAnswer onCmd_SetLongHeaderAplAddress;
        public event GetAnswer onCmd_GetLongHeaderAplAddress;

        /// <summary>
        /// Whole-telegram reception uses GetReceiveAWholeTelegram, so attaching a GetAnswer handler
        /// here would not compile.
        /// </summary>
        public event GetReceiveAWholeTelegram onCmd_ReceiveAWholeTelegram;
        #endregion
    }
}
