/*
 * Turns a ShapeBase into a writable fixed-size record. The constructor stores a context, sets the
 * name, and gives default links, flags and colour; Write then serialises every field through the
 * context's ShapeWriter. DefaultShapeRecord is an unnamed record with primary colour and the Alpha
 * type.
 */
using System;
using App.Drawing.Shapes;

namespace Dalronia.Office.Compound.Allocation
{
    /// <summary>
    /// Property.
    /// </summary>
    public abstract class ShapeRecord : ShapeBase
    {
        ShapeContext context;
        internal ShapeContext Context { get { return context; } }

        internal ShapeRecord(string name, ShapeContext context)
        {
            this.context = context;
            this.Name = name;
            InitializeEntry();
        }

        private void InitializeEntry()
        {
            //store IDs
            this.SiblingId = uint.MaxValue;
            this.ParentId = uint.MaxValue;
            this.ChildId = uint.MaxValue;

            this.ClassId = System.Guid.Empty;

            // Type is not set here, so it keeps its default unless a subclass assigns it.
            Color = FillMode.Secondary;
            ExtraFlags = 0;
            ClassId = System.Guid.Empty;
            Flags = 0;
            Timestamp = 0;
        }

        internal void Write()
        {
            ShapeWriter prop = context.Writer;
            char[] chars = rawName.ToCharArray();

            int i = 0;
            foreach (ushort wc in chars)
            {
                prop.WriteUInt16(wc);
                ++i;
            }
            // Pads the name to 32 UTF-16 units, which is 64 bytes. Names set through Name have at
            // most 31 characters, so at least one zero unit follows the name.
            for (; i < 32; ++i)
            {
                prop.WriteUInt16(0);
            }
            // The remaining fields take 2 + 1 + 1 + 12 + 16 + 4 + 16 + 4 + 8 = 64 bytes, giving
            // 128 bytes per record together with the name block.
            prop.WriteUInt16(NameByteSize);
            prop.WriteByte((byte)Type);
            prop.WriteByte((byte)Color);
            prop.WriteUInt32(ParentId);
            prop.WriteUInt32(ChildId);
            prop.WriteUInt32(SiblingId);
            prop.Write(ClassId.ToByteArray());
            prop.WriteUInt32(Flags);
            prop.Write(new byte[16]);
            prop.WriteUInt32(ExtraFlags);
            prop.WriteUInt64(Timestamp);
        }

        internal virtual void OnBeforeWrite()
        {
            
        }
    }

    internal class DefaultShapeRecord : ShapeRecord
    {
        /// <summary>
        /// The empty name makes NameByteSize 0 for this record.
        /// </summary>
        internal DefaultShapeRecord(ShapeContext context)
            : base("", context)
        {
            this.Color = FillMode.Primary;
            Type = SegmentKind.Alpha;
        }
    }
}
