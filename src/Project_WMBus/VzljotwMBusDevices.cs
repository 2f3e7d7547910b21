/*
 * Holds device-specific definitions for decoded wMBus data: a record of current and archived
 * readings, a bit-flag set of abnormal-situation codes, a table of known devices, and a check on a
 * two-byte manufacturer identifier. FillDataStruct takes data blocks already split into
 * wMBusModule.VDBStruct items. It picks fields purely by their position and chooses the layout
 * from the number of blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Project_WMBus
{
    public static class VzljotwMBusDevices
    {
        /// <summary>
        /// Fields without the Arch prefix hold current readings. The Arch fields hold the same
        /// quantities from the second half of a ten-block input and keep their defaults for a
        /// four-block input.
        /// </summary>
        public struct DataStruct
        {
            public DateTime _DateTime;
            public UInt64 _Volume_Heat;
            public UInt32 _TimeWork;
            public UInt32 _TimeWorkWoError;
            public NS _NS;

            public DateTime _ArchDateTime;
            public UInt64 _ArchVolume_Heat;
            public UInt32 _ArchTimeWork;
            public UInt32 _ArchTimeWorkWoError;
            public NS _ArchNS;
        }

        /// <summary>
        /// Several flags can be set at once. ToStringX returns the Description text for a single
        /// flag. For a combination such as 0x0003, Enum.ToString gives "ERROR_TDC, SVS_ALARM",
        /// GetField finds no field of that name, and the plain name list is returned instead.
        /// </summary>
        [FlagsAttribute]
        public enum NS : UInt32
        {
            [Description("Нештатные ситуации отсутствуют")]
            NoERROR = 0x00000000,
            [Description("Аппаратная неисправность прибора")]
            ERROR_TDC = 0x00000001,
            [Description("Напряжение батареи ниже заданного порога")]
            SVS_ALARM = 0x00000002,
            [Description("Нет УЗС")]
            NO_UZS = 0x00000004, //УЗС - ультра звуко вой сигнал
            [Description("Расход больше максимального")]
            OVF_QT = 0x00000008,
            [Description("Превышение верхнего порога по расходу, заданного для универсального выхода №1")]
            OVF_QLIM_HIGH1 = 0x00000010,
            [Description("Принижение нижнего порога по расходу, заданного для универсального выхода №1")]
            OVF_QLIM_LOW1 = 0x00000020,
            [Description("Превышение верхнего порога по расходу, заданного для универсального выхода №2")]
            OVF_QLIM_HIGH2 = 0x00000040,
            [Description("Принижение нижнего порога по расходу, заданного для универсального выхода №2")]
            OVF_QLIM_LOW2 = 0x00000080,
            [Description("Обрыв датчика ПТ1")]
            PT1_OBR = 0x00000100,
            [Description("Короткое замыкание датчика ПТ1")]
            PT1_KZ = 0x00000200,
            [Description("Обрыв датчика ПТ2")]
            PT2_OBR = 0x00000400,
            [Description("Короткое замыкание датчика ПТ2")]
            PT2_KZ = 0x00000800,
            [Description("Разница температур прямого и обратного трубопроводов меньше дельты (t1 -t2 < dt)")]
            T1_MINUS_T2_LESS_dT = 0x00001000,
            [Description("Резерв")]
            Reserved_0 = 0x00002000,
            [Description("Резерв")]
            Reserved_1 = 0x00004000,
            [Description("Резерв")]
            Reserved_2 = 0x00008000,
        }

        /// <summary>
        /// Each entry holds an integer code, a device type, a version byte and a display name. The
        /// same code and type recur with different versions, for example 23372 with Water at 0x23,
        /// 0x24 and 0x26, so all three values are needed to single out one entry.
        /// </summary>
        public static List<Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>> devices = new List<Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>>
        {                                                                               //             version
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(52890,wMBusModule.DeviceTypeCode.Water,0x23,"УРСВ-011"), 
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(52890,wMBusModule.DeviceTypeCode.Heat,0x23,"ТСР-К"),
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(23372,wMBusModule.DeviceTypeCode.Water,0x23,"УРСВ-311"), 
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(23372,wMBusModule.DeviceTypeCode.Heat,0x23,"ТСР-К"),
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(23372,wMBusModule.DeviceTypeCode.Water,0x24,"УРСВ-011"), 
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(23372,wMBusModule.DeviceTypeCode.Heat,0x25,"ТСР-К"),
            new Tuple<int, wMBusModule.DeviceTypeCode, Byte, string>(23372,wMBusModule.DeviceTypeCode.Water,0x26,"Вертушка")
        };

        public static DataStruct FillDataStruct(wMBusModule.VDBStruct[] VDBs)
        {
            // A null array, or any count other than 10 or 4, returns this default:
            // DateTime.MinValue, zero counters and NoERROR.
            DataStruct result = new DataStruct();
            if (VDBs != null)
            {
                if (VDBs.Length == 10)
                {
                    result._DateTime = wMBusModule.TypeIToDateTime(VDBs[0]._Data);
                    // BitConverter reads in host byte order, unlike Utils.BytesToUInt16, and
                    // throws if a block's _Data is shorter than the 8 or 4 bytes read.
                    result._Volume_Heat = BitConverter.ToUInt64(VDBs[1]._Data, 0);
                    result._TimeWork = BitConverter.ToUInt32(VDBs[2]._Data, 0);
                    result._TimeWorkWoError = BitConverter.ToUInt32(VDBs[3]._Data, 0);
                    // Only two bytes are read, which still covers every defined NS flag because
                    // the highest is 0x8000.
                    result._NS = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[4]._Data, 0);

                    result._ArchDateTime = wMBusModule.TypeIToDateTime(VDBs[5]._Data);
                    result._ArchVolume_Heat = BitConverter.ToUInt64(VDBs[6]._Data, 0);
                    result._ArchTimeWork = BitConverter.ToUInt32(VDBs[7]._Data, 0);
                    result._ArchTimeWorkWoError = BitConverter.ToUInt32(VDBs[8]._Data, 0);
                    result._ArchNS = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[9]._Data, 0);

                    return result;
                }
                else if (VDBs.Length == 4)
                {
                    // Four blocks carry no timestamp, so the values start at index 0 and _DateTime
                    // stays at its default.
                    result._Volume_Heat = BitConverter.ToUInt64(VDBs[0]._Data, 0);
                    result._TimeWork = BitConverter.ToUInt32(VDBs[1]._Data, 0);
                    result._TimeWorkWoError = BitConverter.ToUInt32(VDBs[2]._Data, 0);
                    result._NS = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[3]._Data, 0);

                    return result;
                }
            }
            return result;
        }

        public static bool IsNewManufIdent(Byte[] ident)
        {
            if (ident != null)
            {
                if (ident.Length >= 2)
                {
                    // Returns true only when the first two bytes are 0x5B then 0x4C. Null or
                    // shorter input gives false, and any extra bytes are ignored.
                    if (ident[0] == 0x5B & ident[1] == 0x4C) return true;
                }
            }
            return false;
        }
    }
}
