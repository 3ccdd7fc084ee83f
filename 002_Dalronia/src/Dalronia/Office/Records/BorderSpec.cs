/*
 * Decodes a border descriptor from raw bytes into public fields. It accepts an 8-byte layout with
 * a 32-bit color or a 4-byte layout with a color index, and it marks an input of all 0xFF bytes as
 * nil. Convert hands the record to a visitor, which must implement IRecordVisitor<BorderSpec>.
 * BorderType lists line styles by numeric value, starting at 0.
 */
using System;

using Toolkit.Core.Files;
using App.Packaging;

namespace Dalronia.Office.Records
{
    public class BorderSpec : Serialization.Writers.RecordBase
    {
        public int color;

        public byte lineWidth;

        public byte borderType;

        public CellFormatting.BorderKind colorIndex;

        public int space;

        public bool shadow;

        public bool frame;

        public bool isNil;


        /// <summary>
        /// Initializes a new instance of the Brc class. 
        /// </summary>
        public BorderSpec()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Brc class. 
        /// </summary>
        /// <param name="brcBytes">The BRC struct in byte array.</param>
        public BorderSpec(byte[] brcBytes)
        {
            // The input counts as nil when BitTests.Sum equals length times 255; for a byte sum
            // this means every byte is 0xFF. A nil border leaves all other fields at their
            // defaults.
            if (BitTests.Sum(brcBytes) == brcBytes.Length * (int)byte.MaxValue)
            {
                this.isNil = true;
            }
            else
            {
                if (brcBytes.Length == 8)
                {
                    // In the 8-byte layout, bytes 0-3 are read as an Int32 color, colorIndex is
                    // set to Custom, byte 4 is the width and byte 5 the type.
                    this.color = BitConverter.ToInt32(brcBytes, 0);
                    this.colorIndex = CellFormatting.BorderKind.Custom;
                    this.lineWidth = brcBytes[4];
                    this.borderType = brcBytes[5];

                    short flags = BitConverter.ToInt16(brcBytes, 6);
                    // Bytes 6-7 form a flag word: the low 5 bits give space (0-31), bit 0x20 is
                    // shadow and bit 0x40 is frame. For example, flags 0x0045 give space 5, no
                    // shadow and frame set.
                    this.space = flags & (int)31;
                    this.shadow = BitTests.IsSet(flags, (int)32);
                    this.frame = BitTests.IsSet(flags, (int)64);
                }
                else
                {
                    if (brcBytes.Length == 4)
                    {
                        // In the 4-byte layout, the first word's low byte is the width and its
                        // high byte the border type. For example, word 0x0302 gives width 2 and
                        // type 3.
                        UInt16 word = BitConverter.ToUInt16(brcBytes, 0);
                        this.lineWidth = (byte)((UInt16)(word & 0x00FF));
                        this.borderType = (byte)((UInt16)(word & 0xFF00) >> 8);

                        word = BitConverter.ToUInt16(brcBytes, 2);
                        // The second word's low byte is cast to the color index and bits 8-12 give
                        // the space. Shadow and frame stay false in this layout.
                        this.colorIndex = (CellFormatting.BorderKind)((byte)(word & 0x00FF));
                        this.space = (word & 0x1F00) >> 8;

                    }
                    else
                    {
                        // Any length other than 8 or 4 that is not all 0xFF ends here.
                        throw new StructLengthException("Cannot parse the struct BRC, the length of the struct doesn't match");
                    }
                }
            }
        }


        /// <summary>
        /// The visitor is cast through object, so a T that does not implement
        /// IRecordVisitor&lt;BorderSpec&gt; throws InvalidCastException at run time.
        /// </summary>
        public void Convert<T>(T visitor)
        {
            ((Serialization.Writers.IRecordVisitor<BorderSpec>)(object)visitor).Process(this);
        }

        /// <summary>
        /// Members run from None = 0 up to Emboss3D = 25, one apart, so a borderType byte above 25
        /// matches no named member.
        /// </summary>
        public enum BorderType
        {
            None = 0,
            Single,
            Thick,
            Double,
            Reserved,
            Hairline,
            Dot,
            DashLargeGap,
            DotDash,
            DotDotDash,
            Triple,
            ThinThickSmallGap,
            ThickThinSmallGap,
            ThinThickThinSmallGap,
            ThinThickMediumGap,
            ThickThinMediumGap,
            ThinThickThinMediumGap,
            ThinThickLargeGap,
            ThickThinLargeGap,
            ThinThickThinLargeGap,
            Wave,
            DoubleWave,
            DashSmallGap,
            DashDotStroked,
            Emboss3D,
            Engrave3D,
        }
    }
}
