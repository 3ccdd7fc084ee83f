/*
 * Reads and writes the fixed 54-byte font header, keeping each field as a typed property. The
 * constructor reads the whole block at once and picks out fields by byte offset. It turns the
 * created and modified second counts into DateTime values counted from an epoch built in the code.
 * Save writes the same fields back in the same order, with three exceptions. The created time
 * comes from the raw seconds read, the modified time from the collector or the clock, and the
 * magic number slot from fixed bytes. As a result, setting Created, Modified or MagicNumber does
 * not change the output.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class HeadTable : IFontWriter
        {
            private double version;
            /// <summary>
            /// Kept as a long so the full unsigned 32-bit value read from the stream fits without a
            /// sign change.
            /// </summary>
            private long checkSumAdjustment;
            private long magicNumber;
            private int unitsPerEm;
            private DateTime createdUtc;
            private DateTime modifiedUtc;
            /// <summary>
            /// Raw second counts as read. Save writes createdSeconds back unchanged, so a header
            /// built with the parameterless constructor writes zero there.
            /// </summary>
            private long createdSeconds;
            private long modifiedSeconds;
            private int xMin;    // fontExtentXMin
            private int xMax;     // fontExtentXMax
            private int yMin;    // fontExtentYMin
            private int yMax;     // fontExtentYMax
            private HeadFlags flags;
            private double fontRevision;

            /// <summary>
            /// Wraps the 16-bit flags word. Description turns each set bit from 0 to 12 into a text
            /// entry.
            /// </summary>
            public struct HeadFlags
            {
                public int Value;

                public HeadFlags(int flags)
                {
                    this.Value = flags;
                }

                /// <summary>
                /// Returns one entry per set bit in rising bit order. It returns an empty list for
                /// 0 and ignores bits above 12; a value of 3 gives two entries.
                /// </summary>
                public List<string> Description()
                {
                    List<string> res = new List<string>();
                    // bit 0 -- Baseline for font at y=0.
                    if ((Value & (1 << 0)) != 0) res.Add("<baseline for font at y=0>");
                    // bit 1 -- Left sidebearing at x=0.
                    if ((Value & (1 << 1)) != 0) res.Add("<left sidebearing at x=0>");
                    // bit 2 -- Instructions may depend on point size.
                    if ((Value & (1 << 2)) != 0) res.Add("<instructions may depend on point size>");
                    // bit 3 -- Force ppem to integer values for all internal scaler math. ...
                    if ((Value & (1 << 3)) != 0) res.Add("<force ppem to integer values for all internal scaler math>");
                    // bit 4 -- Instructions may alter advance width (the advance widths ...
                    if ((Value & (1 << 4)) != 0) res.Add("<instructions may alter advance width>");
                    // bit 5 -- Baseline for font at y=0.
                    if ((Value & (1 << 5)) != 0) res.Add("<baseline for font at y=0>");
                    // bit 6 -- Baseline for font at y=0.
                    if ((Value & (1 << 6)) != 0) res.Add("<baseline for font at y=0>");
                    if ((Value & (1 << 7)) != 0) res.Add("<font requires layout for correct linguistic rendering>");
                    if ((Value & (1 << 8)) != 0) res.Add("<GX font which has one or more metamorphosis effects designated as happening by default>");
                    if ((Value & (1 << 9)) != 0) res.Add("<font contains any strong right-to-left glyphs>");
                    if ((Value & (1 << 10)) != 0) res.Add("<font contains Indic-style rearrangement effects>");
                    // bit 11 -- Font data is 'lossless,' as a result of having been compressed and decompressed with the Agfa MicroType® Express engine.
                    if ((Value & (1 << 11)) != 0) res.Add("<font data is 'lossless'>");
                    if ((Value & (1 << 12)) != 0) res.Add("<font converted>");
                    return res;
                }
            }

            private int macStyle;
            private int lowestRecPpem;
            private int fontDirectionHint;
            private int indexToLocFormat;
            private int glyphDataFormat;

            public HeadTable(Stream stream)
            {
                // All 54 bytes are read up front, so the offsets below index this buffer rather
                // than the stream.
                byte[] bytes = new byte[54];
                stream.Read(bytes, 0, 54);

                version = BigEndianReader.ReadFixed(bytes);
                if (version != 1) throw new Exception("Unknown HEAD table format");

                fontRevision = BigEndianReader.ReadFixed(bytes, 4);
                checkSumAdjustment = BigEndianReader.ReadUInt32(bytes, 8);
                magicNumber = BigEndianReader.ReadUInt32(bytes, 12);
                flags = new HeadFlags((int)BigEndianReader.ReadUInt16(bytes, 16));
                unitsPerEm = (int)BigEndianReader.ReadUInt16(bytes, 18);
                // Offsets 20 and 28 each hold a signed 64-bit count of seconds.
                createdSeconds = BigEndianReader.ReadInt64(bytes, 20);
                modifiedSeconds = BigEndianReader.ReadInt64(bytes, 28);
                createdUtc = DateTime.MinValue;
                TimeSpan ts;
                // A negative count leaves the matching DateTime at its minimum value.
                if (createdSeconds >= 0)
                {
                    // A second is 10,000,000 ticks, so 90 seconds becomes a TimeSpan of
                    // 900,000,000 ticks.
                    ts = new TimeSpan(10000000 * createdSeconds);
                    // Only spans of more than zero and fewer than 100000 whole days are accepted.
                    // Any other count leaves Created at its minimum.
                    if (ts.Days > 0 && ts.Days < 100000)
                        createdUtc = new DateTime(1904, 1, 1, 11, 0, 0) + ts;
                }
                else modifiedUtc = DateTime.MinValue;

                if (modifiedSeconds >= 0)
                {
                    ts = new TimeSpan(10000000 * modifiedSeconds);
                    // Unlike the created time, a span shorter than one day is accepted here; only
                    // the upper limit of 100000 days applies.
                    if (ts.Days < 100000)
                        modifiedUtc = new DateTime(1904, 1, 1, 11, 0, 0) + ts;
                }

                // The extents are stored as minimum x, minimum y, maximum x, maximum y, which
                // differs from the order in which the fields are declared.
                xMin = BigEndianReader.ReadInt16(bytes, 36);
                yMin = BigEndianReader.ReadInt16(bytes, 38);
                xMax = BigEndianReader.ReadInt16(bytes, 40);
                yMax = BigEndianReader.ReadInt16(bytes, 42);
                macStyle = (int)BigEndianReader.ReadUInt16(bytes, 44);
                lowestRecPpem = (int)BigEndianReader.ReadUInt16(bytes, 46);
                fontDirectionHint = BigEndianReader.ReadInt16(bytes, 48);
                indexToLocFormat = BigEndianReader.ReadInt16(bytes, 50);
                glyphDataFormat = BigEndianReader.ReadInt16(bytes, 52);
            }

            /// <summary>
            /// Leaves every field at its default, so Save on such an instance writes zeros
            /// everywhere except the fixed bytes and the modified time.
            /// </summary>
            public HeadTable()
            {
            }

            /// <summary>
            /// Width and height come from the extents, so xMin -100 and xMax 900 give a width of
            /// 1000.
            /// </summary>
            public Rectangle Bounds
            {
                get { return new Rectangle(xMin, yMin, xMax - xMin, yMax - yMin); }
            }

            [SinceVersion]
            public double Version
            {
                get { return version; }
                set { version = value; }
            }

            [SinceVersion]
            public double FontRevision
            {
                get { return fontRevision; }
                set { fontRevision = value; }
            }

            [SinceVersion]
            public long CheckSumAdjustment
            {
                get { return checkSumAdjustment; }
                set { checkSumAdjustment = value; }
            }

            [SinceVersion]
            public long MagicNumber
            {
                get { return magicNumber; }
                set { magicNumber = value; }
            }

            [SinceVersion]
            public HeadFlags Flags
            {
                get { return flags; }
                set { flags = value; }
            }

            [SinceVersion]
            public int UnitsPerEm
            {
                get { return unitsPerEm; }
                set { unitsPerEm = value; }
            }

            [SinceVersion]
            public DateTime Created
            {
                get { return createdUtc; }
                set { createdUtc = value; }
            }

            [SinceVersion]
            public DateTime Modified
            {
                get { return modifiedUtc; }
                set { modifiedUtc = value; }
            }

            [SinceVersion]
            public int XMin
            {
                get { return xMin; }
                set { xMin = value; }
            }

            [SinceVersion]
            public int YMin
            {
                get { return yMin; }
                set { yMin = value; }
            }

            [SinceVersion]
            public int XMax
            {
                get { return xMax; }
                set { xMax = value; }
            }

            [SinceVersion]
            public int YMax
            {
                get { return yMax; }
                set { yMax = value; }
            }

            [SinceVersion]
            public int MacStyle
            {
                get { return macStyle; }
                set { macStyle = value; }
            }

            [SinceVersion]
            public int LowestRecPpem
            {
                get { return lowestRecPpem; }
                set { lowestRecPpem = value; }
            }

            [SinceVersion]
            public int FontDirectionHint
            {
                get { return fontDirectionHint; }
                set { fontDirectionHint = value; }
            }

            [SinceVersion]
            public int IndexToLocFormat
            {
                get { return indexToLocFormat; }
                set { indexToLocFormat = value; }
            }

            [SinceVersion]
            public int GlyphDataFormat
            {
                get { return glyphDataFormat; }
                set { glyphDataFormat = value; }
            }

            public void Save(Stream stream, IFontInfo collector)
            {
                BigEndianWriter.WriteFixed(stream, version);
                BigEndianWriter.WriteFixed(stream, fontRevision);
                // The cast writes the low 32 bits of the stored adjustment.
                BigEndianWriter.WriteUInt32(stream, (uint)checkSumAdjustment);
                // These four bytes always fill the magic number slot. Neither the value read from
                // the stream nor MagicNumber is used.
                byte[] tmp = new byte[] { 95, 15, 60, 245 };
                stream.Write(tmp, 0, 4);
                BigEndianWriter.WriteUInt16(stream, (uint)flags.Value);
                BigEndianWriter.WriteUInt16(stream, (uint)unitsPerEm);

                // The epoch as a tick count. Subtracting it and dividing by 10,000,000 turns a
                // time into whole seconds: a time 90 seconds past the epoch gives 90.
                long ms2006 = new DateTime(1904, 1, 1, 11, 0, 0, 0).Ticks;
                // With no collector the current local time is used, so repeated saves of the same
                // header can differ in this field.
                long seconds2006 = (collector != null ? collector.Created.Ticks : DateTime.Now.Ticks) - ms2006;
                seconds2006 /= 10000000;

                // The created slot gets the raw count read in the constructor, not the Created
                // property.
                BigEndianWriter.WriteInt64(stream, createdSeconds);
                BigEndianWriter.WriteInt64(stream, seconds2006);

                // Extents are written as signed 16-bit values in the same x, y, x, y order in
                // which they were read.
                BigEndianWriter.WriteInt16(stream, xMin);
                BigEndianWriter.WriteInt16(stream, yMin);
                BigEndianWriter.WriteInt16(stream, xMax);
                BigEndianWriter.WriteInt16(stream, yMax);

                BigEndianWriter.WriteUInt16(stream, (uint)macStyle);
                BigEndianWriter.WriteUInt16(stream, (uint)lowestRecPpem);

                // The last three fields are signed 16-bit values, bringing the total to 54 bytes,
                // the same size the constructor reads.
                BigEndianWriter.WriteInt16(stream, fontDirectionHint);
                BigEndianWriter.WriteInt16(stream, indexToLocFormat);
                BigEndianWriter.WriteInt16(stream, glyphDataFormat);
            }
        }

    }
