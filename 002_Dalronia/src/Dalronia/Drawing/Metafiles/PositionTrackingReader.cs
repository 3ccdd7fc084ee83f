/*
 * Wraps BinaryReader so that each overridden read also advances a byte counter, which is exposed
 * as Position. The counter starts at zero when the reader is built, whatever the stream's own
 * position is. Each typed read adds its fixed size before calling the base read: 1 for byte, sbyte
 * and boolean, 2, 4 and 8 for the integer widths, and 16 for decimal.
 */
using System.IO;
using System.Text;
using Dalronia.Fonts;
using Dalronia.Fonts.Conversion;

namespace Dalronia.Drawing.Metafiles
{
    internal class PositionTrackingReader : BinaryReader
    {
        /// <summary>
        /// Running total of bytes requested through the overridden members since construction.
        /// </summary>
        private int position;

        public int Position
        {
            get
            {
                return position;
            }
        }

        public PositionTrackingReader(Stream input)
            : base(input)
        {
        }

        /// <summary>
        /// Position grows by the requested count; the number the base read returns is passed back
        /// unchanged.
        /// </summary>
        public override int Read(byte[] buffer, int index, int count)
        {
            position += count;
            return base.Read(buffer, index, count);
        }

        public override int Read(char[] buffer, int index, int count)
        {
            // The chars actually read are counted by their size in the reader's UTF-8 encoding.
            int read = base.Read(buffer, index, count);
            position += Encoding.UTF8.GetByteCount(buffer, index, read);
            return read;
        }

        public override bool ReadBoolean()
        {
            // The counter is increased before the base call, so a read that throws at end of
            // stream has already advanced Position.
            position += 1;
            return base.ReadBoolean();
        }

        public override byte ReadByte()
        {
            position += 1;
            return base.ReadByte();
        }

        public override byte[] ReadBytes(int count)
        {
            position += count;
            return base.ReadBytes(count);
        }

        public override decimal ReadDecimal()
        {
            position += 16;
            return base.ReadDecimal();
        }

        public override short ReadInt16()
        {
            position += 2;
            return base.ReadInt16();
        }

        public override int ReadInt32()
        {
            position += 4;
            return base.ReadInt32();
        }

        public override long ReadInt64()
        {
            position += 8;
            return base.ReadInt64();
        }

        public override sbyte ReadSByte()
        {
            position += 1;
            return base.ReadSByte();
        }

        public override ushort ReadUInt16()
        {
            position += 2;
            return base.ReadUInt16();
        }

        public override uint ReadUInt32()
        {
            position += 4;
            return base.ReadUInt32();
        }

        public override ulong ReadUInt64()
        {
            position += 8;
            return base.ReadUInt64();
        }
    }
}
