/*
 * Computes a 16-bit CRC bit by bit, most significant bit first, with polynomial 0x3D65, start
 * value 0 and a final inversion, and returns the two CRC bytes high byte first.
 */
using System;

namespace Project_WMBus
{
    public class Crc16DNP
    {
        public const UInt16 POLYNOM = 0x3D65;

        private UInt16 crc16(UInt16 crcValue, byte newByte)
        {
            unchecked
            {
                for (UInt16 i = 0; i < 8; i++)
                {
                    // Bit 15 of the CRC is moved to bit 7 and XORed with bit 7 of the input byte;
                    // when the two differ, the shifted CRC is also XORed with the polynomial.
                    if ((((crcValue & 0x8000) >> 8) ^ (newByte & 0x80)) > 0)
                    {
                        crcValue = (UInt16)((crcValue << 1) ^ POLYNOM);
                    }
                    else
                    {
                        crcValue = (UInt16)(crcValue << 1);
                    }
                    newByte = (byte)(newByte << 1);
                }
                return crcValue;
            }
        }

        public byte[] Calculate_CRC16(byte[] bytes)
        {
            UInt16 crc = 0;
            UInt16 length;

            for (length = 0; length < bytes.Length; length++)
            {
                crc = crc16(crc, bytes[length]);
            }

            byte[] crcByte = BitConverter.GetBytes((ushort)(crc ^ 0xFFFF));// Инвертируем, меняем порядок байт местами

            // BitConverter gives low byte first on little-endian hosts, so this swap turns 0x1234
            // into {0x12, 0x34}.
            byte tmp = crcByte[0];
            crcByte[0] = crcByte[1];
            crcByte[1] = tmp;

            return crcByte;
        }
    }
}
