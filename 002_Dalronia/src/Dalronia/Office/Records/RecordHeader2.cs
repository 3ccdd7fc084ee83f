/*
 * Reads an 18-byte record header after the base class has consumed its part: a flags byte, a kind
 * byte, three Int32 values, a two-byte bit field and a UInt16 checksum, which add up to 18 bytes.
 */
namespace Dalronia.Office.Records
{
    public class RecordHeader2 : RecordBase
    {
        public const int HeaderSize = 18;

        public int Format;

        public bool HasData;

        public byte Kind;

        public int Length;

        public int Position;

        public int DataOffset;

        public bool HasBreak;

        public int Level;

        public bool IsLast;

        public ushort Checksum;

        public RecordHeader2(Dalronia.Office.Compound.Io.ReadCursor cursor) : 
                base(cursor, 18)
        {
            byte flags = cursor.ReadByte();
            // Format comes from the bits under mask 3 of the flags byte, and HasData from the bit
            // under mask 4.
            this.Format = Toolkit.Core.Files.BitTests.ExtractBits(flags, (byte)3);
            this.HasData = Toolkit.Core.Files.BitTests.IsBitSet(flags, 4);
            this.Kind = cursor.ReadByte();
            this.Length = cursor.ReadInt32();
            this.Position = cursor.ReadInt32();
            this.DataOffset = cursor.ReadInt32();
            ushort bits = cursor.ReadUInt16();
            this.HasBreak = Toolkit.Core.Files.BitTests.IsBitSet(bits, 1);
            // The 16-bit field packs HasBreak in mask 1, Level in mask 16382 (bits 1 to 13) and
            // IsLast in mask 32768, the top bit.
            this.Level = Toolkit.Core.Files.BitTests.ExtractBits(bits, 16382);
            this.IsLast = Toolkit.Core.Files.BitTests.IsBitSet(bits, 32768);
            this.Checksum = cursor.ReadUInt16();
        }
    }
}
