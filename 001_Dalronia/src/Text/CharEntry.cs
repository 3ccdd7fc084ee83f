/*
 * Holds one character's data: its UTF-16 code unit, an integer mark, an index link to a following
 * entry, and two flags plus three small codes packed into one BitVector32. The Unicode line-break,
 * grapheme, word, mirror and bidi values are not stored; each read looks them up in
 * CharProperties.Table. Because it is a struct, assigning or passing it copies every field.
 */
namespace Dalronia.Text
{
    using System.Collections.Specialized;
    using CharProperties = Dalronia.Text.Unicode.CharProperties;
    using GeneralCategory = Dalronia.Text.Unicode.GeneralCategory;

    internal struct CharEntry
    {
        private char c;
        private const int firstFlagMask = 1;
        private const int secondFlagMask = 2;
        /// <summary>
        /// Packs the bits of flags: bit 0 and bit 1 are the two flags, bits 2–3 the kind (0–3),
        /// bits 4–9 the group and bits 10–14 the subgroup. The masks 1 and 2 used by the flag
        /// properties address the same bits as the first two sections.
        /// </summary>
        private static readonly BitVector32.Section firstFlagSection = BitVector32.CreateSection(1);
        private static readonly BitVector32.Section secondFlagSection = BitVector32.CreateSection(1, firstFlagSection);
        private static readonly BitVector32.Section kindSection = BitVector32.CreateSection(3, secondFlagSection);
        private static readonly BitVector32.Section groupSection = BitVector32.CreateSection(0x3d, kindSection);
        private static readonly BitVector32.Section subgroupSection = BitVector32.CreateSection(0x12, groupSection);
        private int info;
        private int next;
        private BitVector32 flags;
        private float area;
        private object markup;

        public CharEntry(int utf32)
        {
            // The cast keeps only the low 16 bits, so 0x1F600 is stored as 0xF600.
            this.c = (char) utf32;
            this.info = 0;
            this.flags = new BitVector32();
            this.area = 0f;
            this.markup = new object();
            // -1 means there is no following entry.
            this.next = -1;
        }

        public int Next
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }

        public int Classification
        {
            get
            {
                // Line-break values 0, 4 and 0x22 all map to 0x1b. Value 0x21 maps to 3 only for
                // initial-quote or open punctuation, and to 0x1b otherwise. Any other value passes
                // through unchanged.
                switch (CharProperties.Table[this.c].LineBreak)
                {
                    case 0:
                    case 4:
                    case 0x22:
                        return 0x1b;

                    case 0x21:
                        if ((CharProperties.Table[this.c].Category == GeneralCategory.InitialQuotePunctuation) || (CharProperties.Table[this.c].Category == GeneralCategory.OpenPunctuation))
                        {
                            return 3;
                        }
                        return 0x1b;
                }
                return CharProperties.Table[this.c].LineBreak;
            }
        }

        public bool FirstFlag
        {
            get
            {
                return this.flags[firstFlagMask];
            }
            set
            {
                this.flags[firstFlagMask] = value;
            }
        }

        public bool SecondFlag
        {
            get
            {
                return this.flags[secondFlagMask];
            }
            set
            {
                this.flags[secondFlagMask] = value;
            }
        }

        public int CodeKind
        {
            get
            {
                // BitVector32 masks the value to the section's bits on set, so 5 written here
                // reads back as 1.
                return this.flags[kindSection];
            }
            set
            {
                this.flags[kindSection] = value;
            }
        }

        public int CodeGroup
        {
            get
            {
                // The section is six bits wide, so values 0–63 survive a write even though it is
                // declared with a maximum of 61.
                return this.flags[groupSection];
            }
            set
            {
                this.flags[groupSection] = value;
            }
        }

        public int CodeSubgroup
        {
            get
            {
                return this.flags[subgroupSection];
            }
            set
            {
                this.flags[subgroupSection] = value;
            }
        }

        public char Symbol
        {
            get
            {
                return this.c;
            }
            set
            {
                this.c = value;
            }
        }

        public int Mark
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
            }
        }

        public int FirstAttribute
        {
            get
            {
                // This value is read from the table on each access, so changing Symbol changes
                // every attribute and Classification.
                return CharProperties.Table[this.c].GraphemeBreak;
            }
        }

        public int SecondAttribute
        {
            get
            {
                return CharProperties.Table[this.c].WordBreak;
            }
        }

        public int ThirdAttribute
        {
            get
            {
                return CharProperties.Table[this.c].MirrorOffset;
            }
        }

        public int FourthAttribute
        {
            get
            {
                return CharProperties.Table[this.c].BidiClass;
            }
        }
    }
}
