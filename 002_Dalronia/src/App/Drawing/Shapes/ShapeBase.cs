/*
 * Holds the header fields of a named entry that links to others through parent, child and sibling
 * ids, along with a raw name and its byte size, a type code, a colour code, a class GUID, two flag
 * words and a timestamp. The setters are protected, so subclasses fill in the values. The Name,
 * Type and Color setters range-check their input and throw ShapeException when it is out of range.
 * Path joins the parent path to the decoded name, while NameByteSize works from the raw, undecoded
 * name.
 */
using System;
using System.IO;

namespace App.Drawing.Shapes
{
    public abstract class ShapeBase
    {


        uint id;
        public uint Id
        {
            get { return id; }
            protected set { id = value; }
        }

        protected String parentPath;

        public String Path
        {
            // No separator is inserted, so parentPath must already end with any divider the caller
            // needs; a null parentPath acts as empty in string concatenation.
            get { return parentPath + Name; }
        }

        protected String rawName;
        public String Name
        {
            get { return NameEncoder.Decode(rawName); }
            protected set
            {
                rawName = value;
                // Names of up to 31 characters are accepted; 32 or more throws ShapeException.
                if (rawName.Length >= 32)
                {
                    throw new ShapeException("_ab");
                }
            }
        }

        ushort nameByteSize;
        public ushort NameByteSize
        {
            get
            {
                // An empty name reports size 0 rather than 2, so no terminator is counted for it.
                if (rawName.Length == 0)
                {
                    nameByteSize = 0x0000;
                    return 0x0000;
                }
                // Counts UTF-16 bytes including a terminating null: a 5-character name gives (5 +
                // 1) * 2 = 12. The getter also stores the result in nameByteSize.
                nameByteSize = (ushort)((rawName.Length + 1) * 2);
                return nameByteSize;
            }

        }

        SegmentKind type;
        public SegmentKind Type
        {
            get { return type; }
            protected set
            {
                // Casting to int catches enum values outside 0 to 5, which the enum type itself
                // would not reject.
                if ((int)value < 0 || (int)value > 5)
                {
                    throw new ShapeException("_mse");
                }
                type = value;
            }
        }

        FillMode color;
        public FillMode Color
        {
            get { return color; }
            protected set
            {
                // Only the underlying values 0 and 1 are accepted.
                if ((int)value < 0 || (int)value > 1)
                {
                    throw new ShapeException("_bflags");
                }
                color = value;
            }
        }

        uint parentId;
        public uint ParentId
        {
            get { return parentId; }
            protected set { parentId = value; }
        }

        uint childId;
        public uint ChildId
        {
            get { return childId; }
            protected set { childId = value; }
        }

        uint siblingId;
        public uint SiblingId
        {
            get { return siblingId; }
            protected set { siblingId = value; }
        }

        System.Guid classId;
        public System.Guid ClassId
        {
            get { return classId; }
            protected set { classId = value; }
        }

        uint flags;
        public uint Flags
        {
            get { return flags; }
            protected set { flags = value; }
        }

        uint extraFlags;
        public uint ExtraFlags
        {
            get { return extraFlags; }
            protected set { extraFlags = value; }
        }

        ulong timestamp;
        public ulong Timestamp
        {
            get { return timestamp; }
            protected set { timestamp = value; }
        }


        /// <summary>
        /// The parameterless constructor starts the entry with id 0.
        /// </summary>
        internal ShapeBase() : this(0) { }

        internal ShapeBase(uint id)
        {
            this.id = id;
        }
    }
}
