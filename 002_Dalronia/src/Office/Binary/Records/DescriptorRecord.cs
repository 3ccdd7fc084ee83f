/*
 * Reads a fixed-layout record from a compound stream: five 32-bit integers, one 16-bit word of
 * packed flags and fields, then a final 32-bit Offset, in that order.
 */
namespace Office.Binary.Records
{
    internal class DescriptorRecord : RecordBase
    {
        public int Left;

        public int Top;

        public int Right;

        public int Bottom;

        public int Margin;

        public bool IsVisible;

        public DescriptorRecord.StyleKind LeftStyle;

        public DescriptorRecord.StyleKind RightStyle;

        public ushort Width;

        public ushort Spacing;

        public bool IsShadowed;

        public bool IsFilled;

        public bool IsRounded;

        public int Offset;
        public DescriptorRecord(Office.Storage.Compound.CompoundReader stream, int offset)
            : base(stream, offset)
        {
            Left = Reader.ReadInt32();
            Top = Reader.ReadInt32();
            Right = Reader.ReadInt32();
            Bottom = Reader.ReadInt32();
            Margin = Reader.ReadInt32();
            // The masks cover separate bits of flag1: 1 is bit 0, 6 bits 1 to 2, 24 bits 3 to 4,
            // 480 bits 5 to 8, 7680 bits 9 to 12, and 8192, 16384 and 32768 bits 13, 14 and 15, so
            // the whole word is used.
            ushort flag1 = Reader.ReadUInt16();
            IsVisible = Utilities.Utils.GetFlag(flag1, 1);
            LeftStyle = (DescriptorRecord.StyleKind)Utilities.Utils.GetMaskedValue(flag1, 6);
            RightStyle = (DescriptorRecord.StyleKind)Utilities.Utils.GetMaskedValue(flag1, 24);
            Width = (ushort)Utilities.Utils.GetMaskedValue(flag1, 480);
            Spacing = (ushort)Utilities.Utils.GetMaskedValue(flag1, 7680);
            IsShadowed = Utilities.Utils.GetFlag(flag1, 8192);
            IsFilled = Utilities.Utils.GetFlag(flag1, 16384);
            IsRounded = Utilities.Utils.GetFlag(flag1, 32768);
            Offset = Reader.ReadInt32();
        }

        public enum StyleKind
        {
            None = 0,
            Primary = 1,
            Secondary = 2,
        }
    }
}
