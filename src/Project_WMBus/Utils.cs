using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;


namespace Project_WMBus
{
    public static class Utils
    {
        public static byte[] AddCrc(byte[] buff)
        {
            Byte[] buff_;       //только без id и длины

            // The CRC covers the bytes from index 3 on, so a 10-byte buffer gets a CRC over its
            // last 7; buffers of 3 bytes or fewer are covered whole.
            if (buff.Length > 3)
            {
                buff_ = new Byte[buff.Length - 3];
                Array.Copy(buff, 3, buff_, 0, buff.Length - 3);
            }
            else
            {
                buff_ = new Byte[buff.Length];
                buff.CopyTo(buff_, 0);
            }

            // Array.Resize puts a new array two bytes longer in the local variable, so the
            // caller's array is left as it was and the CRC goes only into the returned copy.
            Array.Resize(ref buff, buff.Length + 2);
            Crc16DNP crc16 = new Crc16DNP();
            Byte[] crc = crc16.Calculate_CRC16(buff_);
            crc.CopyTo(buff, buff.Length - 2);
            return buff;
        }
        public static byte[] ConvertHexStringToByteArray(string hexString)
        {
            Regex regex = new Regex("-");
            // Dashes are stripped so that BitConverter.ToString output is accepted: "0A-FF"
            // becomes "0AFF" and then {0x0A, 0xFF}. Non-hex characters make byte.Parse throw.
            hexString = regex.Replace(hexString, "");
            if (hexString.Length % 2 != 0)//Нечетное кол-во разрядов - недопустимо
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            byte[] HexAsBytes = new byte[hexString.Length / 2];
            for (ushort index = 0; index < HexAsBytes.Length; index++)
            {
                string byteValue = hexString.Substring(index * 2, 2);
                HexAsBytes[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return HexAsBytes;
        }
        public static string ConvertByteArrayToHexString(byte[] ByteArray)
        {
            string HexString = BitConverter.ToString(ByteArray);
            Regex regex = new Regex("-");
            HexString = regex.Replace(HexString, "");
            return HexString;
        }
        public static UInt16 BytesToUInt16(byte[] buff, int Index)
        {
            byte[] buff_ = new byte[2];
            Array.Copy(buff, Index, buff_, 0, 2);
            // The two bytes are read as big-endian: after the reversal, BitConverter on a
            // little-endian host turns {0x12, 0x34} into 0x1234.
            Array.Reverse(buff_);
            return BitConverter.ToUInt16(buff_, 0);
        }
        public static UInt32 BytesToUInt32(byte[] buff, int Index)
        {
            byte[] buff_ = new byte[4];
            Array.Copy(buff, Index, buff_, 0, 4);
            Array.Reverse(buff_);
            return BitConverter.ToUInt32(buff_, 0);
        }
        /// <summary>
        /// A 6-byte date and time of type I (EN 13757-3) as "dd.MM.yyyy HH:mm:ss": second, minute,
        /// hour, day and year (low 3 bits), month and year (high 4 bits), week.
        /// </summary>
        public static string ConvertDateTimeFormatToString(byte[] data)
        {
            // Year bits 3-6 come from the top nibble of data[4] and bits 0-2 from the top three
            // bits of data[3]. For example, data[4]=0x1A and data[3]=0x31 give 8|1=9, so the year
            // is 2009, the day 17 and the month 10.
            int year = 2000 + (((data[4] & 0xF0) >> 1) | ((data[3] & 0xE0) >> 5));
            return String.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00}", data[3] & 0x1F, data[4] & 0x0F, year, data[2] & 0x1F, data[1] & 0x3F, data[0] & 0x3F);
        }
    }
}
