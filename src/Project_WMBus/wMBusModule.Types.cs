/*
 * Declares the callback signatures and data shapes through which the wM-Bus module reports what it
 * receives. Every frame is first held raw in Confirmation_LocalDataStruct, and each delegate pairs
 * that frame with whatever was decoded from it: configuration, version, status, telegram events,
 * meter identifiers or data records. The DIF, DIFE and VIF types mirror the M-Bus data-record
 * header, and the enums give each code byte a name. Enum members carry Description and
 * DescTranslate attributes with English and translated text, and DescMeasure attributes with
 * units, for display.
 */
using System;
using System.ComponentModel;

namespace Project_WMBus
{
    #region Delegates
    /// <summary>
    /// Answer delegates of the wM-Bus Module: one for each shape of answer that the receive loop
    /// hands on.
    /// </summary>
    public delegate void GetAnswer(wMBusModule.Confirmation_LocalDataStruct Data);
    /// <summary>
    /// Handlers get the raw frame next to the decoded configuration, so its confirmation fields
    /// stay at hand beside the parsed values.
    /// </summary>
    public delegate void GetConfigurationAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.ConfigurationStruct ConfigData);
    /// <summary>
    /// Unlike the other answers, no frame is passed; the version comes both as a Version value and
    /// as ready text.
    /// </summary>
    public delegate void GetConfigurationVersionAnswer(wMBusModule.ConfigurationStruct ConfigData, wMBusModule.Version Version, string VersionStr);
    public delegate void GetStatusAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.Status Status);
    public delegate void GetEvent_TelegramAvailableAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.TelegramStruct TelegramStruct);
    /// <summary>
    /// The new meter is reported by its identifier plus a separate quality byte, carried apart from
    /// the identifier.
    /// </summary>
    public delegate void GetEvent_NewMeter(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.IdentificatorStruct Address, byte Quality);
    public delegate void GetAddressOfMeterDeviceAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.IdentificatorStruct IdentStruct);
    /// <summary>
    /// A whole telegram arrives as an array of VDBStruct values rather than a single struct.
    /// </summary>
    public delegate void GetReceiveAWholeTelegram(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.VDBStruct[] VDBs);
    #endregion

    public partial class wMBusModule
    {
        #region Types
        /// <summary>
        /// One received frame: a confirmation (_AskType Confirmation, with its code and the
        /// confirmed command in _ReqType) or a data frame (_ReqType is the requested command).
        /// </summary>
        public struct Confirmation_LocalDataStruct
        {
            /// <summary>
            /// _DataRAW keeps the frame bytes, so fields below can be checked against what actually
            /// arrived.
            /// </summary>
            public byte[] _DataRAW;
            /// <summary>
            /// The length is kept as a byte array, not a number, so a reader must combine its bytes
            /// itself.
            /// </summary>
            public byte[] _Length;
            public Command _AskType;
            /// <summary>
            /// Held as a plain byte, not ConfirmationCode, so a code outside 0x00 to 0x04 is still
            /// kept; _ConfirmCodeStr holds its text.
            /// </summary>
            public byte _ConfirmCode;
            public string _ConfirmCodeStr;
            /// <summary>
            /// A byte rather than a Command, so any request value can be stored.
            /// </summary>
            public byte _ReqType;
            public byte[] _Data;
            public byte[] _DataReverse;
        }

        /// <summary>
        /// Confirmation codes
        /// </summary>
        public enum ConfirmationCode : byte
        {
            /// <summary>
            /// Casting a byte outside 0x00 to 0x04 gives an unnamed member whose ToString is the
            /// number, with no Description to read.
            /// </summary>
            [Description("OK")]
            [DescTranslate("Выполнено")]
            OK = 0x00,
            [Description("Unknown command")]
            [DescTranslate("Неизвестная команда")]
            UnknownCommand = 0x01,
            [Description("Wrong parameter")]
            [DescTranslate("Неверный параметр")]
            WrongParameter = 0x02,
            [Description("Unknown meter ID")]
            [DescTranslate("Неизвестный ID измерителя")]
            UnknownMeterID = 0x03,
            [Description("Meter list is full")]
            [DescTranslate("Список измерителей заполнен")]
            MeterListFull = 0x04
        }

        /// <summary>
        /// Meter identifier: manufacturer (2 bytes), ident number (4 bytes), version, device type
        /// </summary>
        public struct IdentificatorStruct
        {
            /// <summary>
            /// With a 2-byte manufacturer, 4-byte ident number and one byte each for version and
            /// type, a full identifier is 8 bytes.
            /// </summary>
            public byte[] _Identificator;
            public byte[] _ManufacturerID;
            public byte[] _IdentNumber;
            public byte _Version;
            /// <summary>
            /// Only 0x00, 0x04 and 0x07 have names; any other device type byte is held as an
            /// unnamed DeviceTypeCode.
            /// </summary>
            public DeviceTypeCode _Type;
        }

        /// <summary>
        /// wM-Bus device types
        /// </summary>
        public enum DeviceTypeCode : byte
        {
            [Description("Other")]
            [DescTranslate("Другой")]
            Other = 0x00,
            [Description("Heat meter")]
            [DescTranslate("Теплосчетчик")]
            Heat = 0x04,
            [Description("Water meter")]
            [DescTranslate("Счетчик воды")]
            Water = 0x07
        }

        /// <summary>
        /// Holds one DIF byte as M-Bus lays it out: bit 7 extension, bit 6 storage-number LSB, bits
        /// 5 and 4 function, bits 3 to 0 length. For example, 0x04 is an instantaneous 32-bit
        /// integer with no DIFE, and 0x8C is 8-digit BCD with a DIFE following.
        /// </summary>
        public struct DIFStruct
        {
            public DataLengthAndCodingCode _Length;
            public byte _LengthRealData;
            public FunctionTypeCode _FunctionType;
            public bool _LSBOfStorageNumber;
            public bool _Extension;
        }

        /// <summary>
        /// Holds one DIFE byte as M-Bus lays it out: bit 7 extension, bit 6 unit, bits 5 and 4
        /// tariff, bits 3 to 0 storage number.
        /// </summary>
        public struct DIFEStruct
        {
            /// <summary>
            /// Under M-Bus these four bits sit above the LSB kept in DIFStruct._LSBOfStorageNumber.
            /// A DIFE nibble of 1 with that LSB set gives storage number (1 &lt;&lt; 1) | 1 = 3.
            /// </summary>
            public byte _StorageNumber;
            public byte _Tariff;
            public bool _Unit;
            public bool _Extension;
        }

        /// <summary>
        /// Data length and coding, the low nibble of the DIF
        /// </summary>
        public enum DataLengthAndCodingCode : byte
        {
            /// <summary>
            /// Sizes in bytes: 0x01 to 0x04 take 1 to 4, 0x06 takes 6, 0x07 takes 8 and r32bit
            /// takes 4. BCD codes take half their digit count, so bcd8digit is 4 bytes and
            /// bcd12digit is 6.
            /// </summary>
            NoData = 0x00,
            i8bit = 0x01,
            i16bit = 0x02,
            i24bit = 0x03,
            i32bit = 0x04,
            r32bit = 0x05,
            i48bit = 0x06,
            i64bit = 0x07,
            SelectionForReadout = 0x08,
            bcd2digit = 0x09,
            bcd4digit = 0x0A,
            bcd6digit = 0x0B,
            bcd8digit = 0x0C,
            /// <summary>
            /// In M-Bus a variable-length field carries its own length in the first data byte.
            /// </summary>
            VariableLength = 0x0D,
            bcd12digit = 0x0E,
            SpecialFunctions = 0x0F
        }

        /// <summary>
        /// Function field, bits 4 and 5 of the DIF
        /// </summary>
        public enum FunctionTypeCode : byte
        {
            /// <summary>
            /// Values fit the two function bits, so they come from (DIF &gt;&gt; 4) &amp; 0x03; DIF
            /// 0x14 gives 1, MaximumValue.
            /// </summary>
            InstantaneousValue = 0x00,
            MaximumValue = 0x01,
            MinimumValue = 0x02,
            ValueDuringErrorState = 0x03
        }

        /// <summary>
        /// Primary VIF codes: unit and multiplier (energy 10^(n-3) Wh, volume 10^(n-6) m3), dates
        /// and the extension codes
        /// </summary>
        public enum PrimaryVIFCode : byte
        {
            /// <summary>
            /// The low three bits n choose the multiplier. VIF 0x06 has n = 6, so 10^(6-3) Wh is
            /// kWh. VIF 0x13 has n = 3, so 10^(3-6) m3 is a litre. Bytes between the named ranges
            /// cast to unnamed values.
            /// </summary>
            [Description("Energy 10^-3 Wh")] [DescTranslate("Энергия 10^-3 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy0 = 0x00,
            [Description("Energy 10^-2 Wh")] [DescTranslate("Энергия 10^-2 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy1 = 0x01,
            [Description("Energy 10^-1 Wh")] [DescTranslate("Энергия 10^-1 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy2 = 0x02,
            [Description("Energy Wh")] [DescTranslate("Энергия Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy3 = 0x03,
            [Description("Energy 10^1 Wh")] [DescTranslate("Энергия 10^1 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy4 = 0x04,
            [Description("Energy 10^2 Wh")] [DescTranslate("Энергия 10^2 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy5 = 0x05,
            [Description("Energy 10^3 Wh")] [DescTranslate("Энергия 10^3 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy6 = 0x06,
            [Description("Energy 10^4 Wh")] [DescTranslate("Энергия 10^4 Вт·ч")] [DescMeasure("Wh")] [DescMeasureTranslate("Вт·ч")]
            Energy7 = 0x07,
            [Description("Volume 10^-6 m3")] [DescTranslate("Объем 10^-6 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume0 = 0x10,
            [Description("Volume 10^-5 m3")] [DescTranslate("Объем 10^-5 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume1 = 0x11,
            [Description("Volume 10^-4 m3")] [DescTranslate("Объем 10^-4 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume2 = 0x12,
            [Description("Volume 10^-3 m3")] [DescTranslate("Объем 10^-3 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume3 = 0x13,
            [Description("Volume 10^-2 m3")] [DescTranslate("Объем 10^-2 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume4 = 0x14,
            [Description("Volume 10^-1 m3")] [DescTranslate("Объем 10^-1 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume5 = 0x15,
            [Description("Volume m3")] [DescTranslate("Объем м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume6 = 0x16,
            [Description("Volume 10^1 m3")] [DescTranslate("Объем 10^1 м³")] [DescMeasure("m3")] [DescMeasureTranslate("м³")]
            Volume7 = 0x17,
            /// <summary>
            /// Date and DateTime carry no DescMeasure attribute, so any unit lookup on them finds
            /// none.
            /// </summary>
            [Description("Date")] [DescTranslate("Дата")]
            Date = 0x6C,
            [Description("Date and time")] [DescTranslate("Дата и время")]
            DateTime = 0x6D,
            /// <summary>
            /// After 0xFB or 0xFD the real meaning is in the following VIFE byte;
            /// SecondExtensionVIFECode names some of those for 0xFD.
            /// </summary>
            [Description("First extension of VIF codes")] [DescTranslate("Первое расширение кодов VIF")]
            FirstExtensionOfVIFCodes = 0xFB,
            [Description("Second extension of VIF codes")] [DescTranslate("Второе расширение кодов VIF")]
            SecondExtensionOfVIFCodes = 0xFD,
            [Description("Reserved for third extension")] [DescTranslate("Резерв для третьего расширения")]
            ReserverForThirdExtension = 0xFF
        }

        /// <summary>
        /// VIFE codes after the second extension (0xFD) that carry an additional data type
        /// </summary>
        public enum SecondExtensionVIFECode : byte
        {
            /// <summary>
            /// Only these four VIFE bytes have names; any other byte after 0xFD casts to an unnamed
            /// value.
            /// </summary>
            StartDTOfTariff = 0x30,
            DayOfWeek = 0x63,
            DayLightSaving = 0x72,
            ListeningWindowManagement = 0x73
        }

        /// <summary>
        /// Status byte of the module or of a meter
        /// </summary>
        public struct Status
        {
            /// <summary>
            /// The raw byte is kept beside the four flags, so bits with no named field are not
            /// lost.
            /// </summary>
            public byte _StatusRAW;
            public bool _APL_STATUS_INACTIVE;
            public bool _APL_STATUS_INSTALL;
            public bool _APL_STATUS_CONNECTED;
            public bool _APL_STATUS_BUSY;
        }

        /// <summary>
        /// Telegram available event: status and request, then (with _ExistMoreInfo) the details
        /// </summary>
        public struct TelegramStruct
        {
            /// <summary>
            /// Like the other enum fields here, the code comes paired with a text field holding its
            /// readable form.
            /// </summary>
            public StatusReceivedTelegramCode _StatusTelegram;
            public string _StatusTelegramStr;
            public byte _Req_Tlg;
            public string _Req_TlgStr;
            public bool _ExistMoreInfo;
            public byte _TlgID;
            /// <summary>
            /// The meter ID is held both as a UInt16 and as a byte array.
            /// </summary>
            public UInt16 _Meter_ID;
            public byte[] _Meter_ID_HEX;
            public byte _ControlInfo;
            /// <summary>
            /// A single byte, so the largest length it can hold is 255.
            /// </summary>
            public byte _Length;
            public byte _AccessNumber;
            public TelegramFlagsStruct _Flags;
            public Status _StatusMeter;
            public byte _Quality;
        }

        public struct TelegramFlagsStruct
        {
            /// <summary>
            /// The raw 16-bit flags word is kept beside the decoded flags, and _Signature is paired
            /// with its text.
            /// </summary>
            public UInt16 _FlagsRAW;
            public bool _FlowControl;
            public bool _AccessDemand;
            public SignatureCode _Signature;
            public string _SignatureStr;
            public bool _Bidirectional;
            public bool _AlwaysOn;
            public byte _HopeCounter;
        }

        public enum SignatureCode : byte
        {
            [Description("No signature")]
            [DescTranslate("Без подписи")]
            NoSignature = 0x00,
            [Description("Signed")]
            [DescTranslate("Подписана")]
            Signed = 0x01
        }

        /// <summary>
        /// Status of a received telegram
        /// </summary>
        public enum StatusReceivedTelegramCode : byte
        {
            [Description("Successfully received")]
            [DescTranslate("Успешно принята")]
            SuccessfullyReceived = 0x00,
            [Description("Buffer overflow")]
            [DescTranslate("Переполнение буфера")]
            BufferOverflow = 0x01
        }

        /// <summary>
        /// TTI mode of an RF_DATA frame
        /// </summary>
        public enum TTI_Mode : byte
        {
            /// <summary>
            /// The four modes fit in two bits; only 0x00 to 0x03 have names.
            /// </summary>
            S = 0x00,
            T = 0x01,
            C = 0x02,
            N = 0x03
        }

        /// <summary>
        /// TTI frame type of an RF_DATA frame
        /// </summary>
        public enum TTI_FrameType : byte
        {
            FrameA = 0x00,
            FrameB = 0x01
        }

        /// <summary>
        /// Two-state settings use byte enums with 0x00 for off and 0x01 for on; any other byte
        /// gives an unnamed value.
        /// </summary>
        public enum PowerDownOnIdleCode : byte
        {
            Disabled = 0x00,
            Enabled = 0x01
        }

        public enum InternalEventsCode : byte
        {
            Disabled = 0x00,
            Enabled = 0x01
        }

        /// <summary>
        /// NoError is zero, so under Flags it is the empty set: HasFlag(NoError) is true for every
        /// value, and testing == NoError is how to check for no error.
        /// </summary>
        [Flags]
        public enum ErrorCode : byte
        {
            NoError = 0x00,
            GeneralError = 0x01
        }
        #endregion
    }
}
