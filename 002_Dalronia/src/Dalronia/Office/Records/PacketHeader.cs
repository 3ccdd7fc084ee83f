/*
 * Holds a Type and a Count unpacked from the first byte of a 2-byte array. The default constructor
 * sets both to zero.
 */
using System;

namespace Dalronia.Office.Records
{
    public class PacketHeader
    {
        public byte Type;
        public byte Count;


        public PacketHeader()
        {
            Reset();
        }

        /// <summary>
        /// The array must be exactly 2 bytes long, or StructLengthException is thrown. The second
        /// byte is never read.
        /// </summary>
        public PacketHeader(byte[] data)
        {
            if (data.Length == 0x02)
            {
                byte value = data[0];                
                // Example: 0x2B gives Type 3 (low three bits) and Count 5 (upper five bits,
                // shifted down).
                Type = Convert.ToByte(value & 0x07);
                Count = Convert.ToByte((value & 0xF8) >> 3);                
            }
            else
            {
                throw new StructLengthException("Cannot parse the struct DCS, the length of the struct doesn't match");
            }
        }

        private void Reset()
        {
            Count = 0x00;
            Type = 0x00;
        }
    }
}
