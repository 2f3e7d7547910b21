/*
 * Declares the public events of the partial wMBusModule class, one per module command or
 * configuration reply, so callers can subscribe a handler for each reply kind. The events are
 * grouped by delegate type: GetAnswer for plain command replies, GetConfigurationAnswer for
 * configuration reads, GetConfigurationVersionAnswer for the two version reads, and
 * GetStatusAnswer for status.
 */
using System.Windows.Forms;
using System.IO.Ports;

namespace Project_WMBus
{   
   public partial class wMBusModule
   {
        #region Events
        /// <summary>
        /// The timer counter, offset and flash erase commands each have a GetAnswer event here and
        /// a separate GetConfigurationAnswer event further down, so a handler attached to one is
        /// not called through the other.
        /// </summary>
        public event GetAnswer onCmd_SetConfig_SetsTheTimerCounterRegister;
        public event GetAnswer onCmd_SetConfig_AddsOffsetToTheTimerCounter;
        public event GetAnswer onCmd_SetConfig_FlashErase;
        public event GetAnswer onCmd_GetConfiguration;
        /// <summary>
        /// Each field-like event is null until a handler subscribes, so any code raising it must
        /// check for null first.
        /// </summary>
        public event GetConfigurationAnswer onCmd_GetConfig_Unknown;
        public event GetConfigurationAnswer onCmd_GetConfig_MBusMode;
        public event GetConfigurationAnswer onCmd_GetConfig_MBusDevice;
        public event GetConfigurationAnswer onCmd_GetConfig_RFPower;
        public event GetConfigurationAnswer onCmd_GetConfig_PrimaryAddress;
        public event GetConfigurationAnswer onCmd_GetConfig_PeriodicalInterval;
        public event GetConfigurationAnswer onCmd_GetConfig_EncryptionKey;
        public event GetConfigurationAnswer onCmd_GetConfig_SystemTime;
        public event GetConfigurationAnswer onCmd_GetConfig_SetsTheDeviceToInstallationMode;
        public event GetConfigurationAnswer onCmd_GetConfig_SetsTheFlagThatTheMeterIsConnected;
        public event GetConfigurationAnswer onCmd_GetConfig_SetsTheAddressOfTheConnectedData;
        public event GetConfigurationAnswer onCmd_GetConfig_SetsTheChannel;
        public event GetConfigurationAnswer onCmd_GetConfig_ConfigureTheTransceiverCarrierFrequencyOffset;
        public event GetConfigurationAnswer onCmd_GetConfig_EnterTheHardwareTestMode;
        public event GetConfigurationAnswer onCmd_GetConfig_SetGetTheCurrentTestMode;
        public event GetConfigurationAnswer onCmd_GetConfig_SetsTheTimerCounterRegister;
        public event GetConfigurationAnswer onCmd_GetConfig_AddsOffsetToTheTimerCounter;
        /// <summary>
        /// Only the two version events use GetConfigurationVersionAnswer, so changing that
        /// delegate's signature changes what their subscribers' handlers must accept.
        /// </summary>
        public event GetConfigurationVersionAnswer onCmd_GetConfig_ProtocolStackVersion;
        public event GetConfigurationAnswer onCmd_GetConfig_FlashErase;
        public event GetConfigurationVersionAnswer onCmd_GetConfig_ProductVersion;
        public event GetAnswer onCmd_Ping;
        public event GetAnswer onCmd_PowerDownOnIdle;
        /// <summary>
        /// GetStatus is the only event of type GetStatusAnswer.
        /// </summary>
        public event GetStatusAnswer onCmd_GetStatus;
        public event GetAnswer onCmd_MemorySynchronization;
        public event GetAnswer onCmd_CleanUpLostTelegrams;
        #endregion
    }

}
