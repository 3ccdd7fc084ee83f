/*
 * Holds two binary record decoders. Pbi parses a fixed 6-byte struct: a 16-bit flag word followed
 * by a 32-bit row height. Any other length throws StructLengthException. PageEntry reads through
 * RecordBase from a ReadCursor. It reads an id, four 32-bit coordinates, a 16-bit flag word split
 * into booleans and bit fields, and a trailing 32-bit reference.
 */
using System;

using Toolkit.Core.Files;

namespace Dalronia.Office.Records
{
    public class Pbi
    {
        public bool hasAbove;

        public bool hasBelow;

        public bool hasFixedHeight;

        public bool isAuto;

        public bool hasFont;

        public int rowHeight;

        /// <summary>
        /// Initializes a new instance of the Pbi class. 
        /// </summary>
        /// <param name="pbiBytes">The PBI struct in byte array.</param>
        public Pbi(byte[] pbiBytes)
        {
            if (pbiBytes.Length == 6)
            {
                short flags = BitConverter.ToInt16(pbiBytes, 0);
                // Flag bits 0x1, 0x2, 0x4, 0x8 and 0x1000 map to the five booleans; all other bits
                // are ignored.
                this.hasAbove = BitTests.IsSet(flags, 1);
                this.hasBelow = BitTests.IsSet(flags, 2);
                this.hasFixedHeight = BitTests.IsSet(flags, 4);
                this.isAuto = BitTests.IsSet(flags, 8);
                this.hasFont = BitTests.IsSet(flags, 4096);

                // The row height occupies bytes 2-5, right after the flag word.
                this.rowHeight = BitConverter.ToInt32(pbiBytes, 2);
            }
            else
            {
                throw new StructLengthException("Cannot parse the struct PBI, the length of the struct doesn't match");
            }
        }
    }
    public class PageEntry : RecordBase
    {
        public int id;
        public int left;
        public int top;
        public int right;
        public int bottom;


        public bool isAnchored;

        public AnchorKind horizontalAnchor;

        public AnchorKind verticalAnchor;

        public ushort wrapType;

        public ushort wrapSide;

        public bool isBelowText;

        public bool isLocked;

        public bool isInline;

        public int reference;

        public PageEntry(Dalronia.Office.Compound.Io.ReadCursor reader, int length) : base(reader, length)
        {
            // The reads follow the stored layout, so their order must not change.
            this.id = Reader.ReadInt32();
            this.left = Reader.ReadInt32();
            this.top = Reader.ReadInt32();
            this.right = Reader.ReadInt32();
            this.bottom = Reader.ReadInt32();

            UInt16 flags = Reader.ReadUInt16();
            this.isAnchored = BitTests.IsSet(flags, 1);
            // GetValue takes a mask. Mask 6 selects bits 1-2 for the horizontal anchor, 24 bits
            // 3-4 for the vertical anchor, 480 bits 5-8 for wrap type and 7680 bits 9-12 for wrap
            // side.
            this.horizontalAnchor = (AnchorKind)BitTests.GetValue(flags, 6);
            this.verticalAnchor = (AnchorKind)BitTests.GetValue(flags, 24);
            this.wrapType = (ushort)BitTests.GetValue(flags, 480);
            this.wrapSide = (ushort)BitTests.GetValue(flags, 7680);
            // The top three bits, 0x2000, 0x4000 and 0x8000, are single flags.
            this.isBelowText = BitTests.IsSet(flags, 8192);
            this.isLocked = BitTests.IsSet(flags, 16384);
            this.isInline = BitTests.IsSet(flags, 32768);
            // The reference is read after the flag word, ending the record.
            this.reference = Reader.ReadInt32();
        }

        public enum AnchorKind
        {
            Margin = 0,
            Page = 1,
            Text = 2,
        }
    }
}
