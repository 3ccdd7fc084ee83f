/*
 * Parses a binary shape record tagged 0xF00A. It reads an int32 id, then a 32-bit flag word split
 * into twelve booleans, then builds a shape description from the record's instance value. ToString
 * prints the id and the first three flags, indented one level deeper than the base output.
 * ClientDataRecord, tagged 0xF003, adds no parsing of its own beyond its base constructor.
 */
using System.IO;

namespace Imaging.Records
{
    [BlockTagAttribute(new ushort[] { 0xF00A })]
    public class ShapeDataRecord : BinaryRecord
    {
        // Fields
        public int Id;

        public bool IsGroup;

        public bool IsChild;

        public bool IsPatriarch;

        public bool IsDeleted;

        public bool IsLocked;

        public bool HasTextbox;

        public bool HasBorder;

        public bool IsFilled;

        public bool IsStroked;

        public bool HasShadow;

        public bool IsHorizontal;

        public bool IsBackground;

        public App.Drawing.Vml.ShapeBase shapeInfo;

        // Methods
        public ShapeDataRecord(BinaryReader reader, uint size, uint typeCode, uint version, uint instance)
            : base(reader, size, typeCode, version, instance)
        {
            this.Id = this.Reader.ReadInt32();
            // Each flag is a single bit, from 0x1 for IsGroup up to 0x800 for IsBackground; bits
            // above 0x800 are ignored. For example, 0x85 sets IsGroup, IsPatriarch and IsFilled.
            uint num = this.Reader.ReadUInt32();
            this.IsGroup = Toolkit.Core.Files.BitTests.IsSet(num, 0x1);
            this.IsChild = Toolkit.Core.Files.BitTests.IsSet(num, 0x2);
            this.IsPatriarch = Toolkit.Core.Files.BitTests.IsSet(num, 0x4);
            this.IsDeleted = Toolkit.Core.Files.BitTests.IsSet(num, 0x8);
            this.IsLocked = Toolkit.Core.Files.BitTests.IsSet(num, 0x10);
            this.HasTextbox = Toolkit.Core.Files.BitTests.IsSet(num, 0x20);
            this.HasBorder = Toolkit.Core.Files.BitTests.IsSet(num, 0x40);
            this.IsFilled = Toolkit.Core.Files.BitTests.IsSet(num, 0x80);
            this.IsStroked = Toolkit.Core.Files.BitTests.IsSet(num, 0x100);
            this.HasShadow = Toolkit.Core.Files.BitTests.IsSet(num, 0x200);
            this.IsHorizontal = Toolkit.Core.Files.BitTests.IsSet(num, 0x400);
            this.IsBackground = Toolkit.Core.Files.BitTests.IsSet(num, 0x800);
            // The shape description depends only on Instance from the record header, not on the id
            // or flag bytes read above.
            this.shapeInfo = App.Drawing.Vml.ShapeBase.Create(base.Instance);
        }

        public override string ToString(uint depth)
        {
            return string.Format("{0}\n{1}Id = {2}, isGroup = {3}, isChild = {4}, isPatriarch = {5}", new object[] { base.ToString(depth), BinaryRecord.GetIndent(depth + 1), this.Id, this.IsGroup, this.IsChild, this.IsPatriarch });
        }
    }

    [BlockTagAttribute(new ushort[] { 0xF003 })]
    public class ClientDataRecord : ArchiveBlock
    {
        // Methods
        public ClientDataRecord(BinaryReader reader, uint size, uint typeCode, uint version, uint instance)
            : base(reader, size, typeCode, version, instance)
        {
        }
    }
}
