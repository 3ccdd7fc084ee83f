/*
 * Turns a Dalronia font into a CidFontType0 backed by a set of sfnt tables. Convert chooses a path
 * by font kind. Type1 and MultipleMaster fonts get a new SfntFile filled with ten tables built
 * from the font's glyphs, metrics, encoding and names. OpenType fonts use the program read from
 * their source, and CFF fonts keep their loaded program but have several tables removed and glyf,
 * loca, maxp and post rebuilt. Each Create method builds one table object, and AddTables runs them
 * in an order that lets later tables use counters filled by earlier ones.
 */
using System;
using System.Text;
using Dalronia.Fonts.Conversion;

namespace Dalronia.Fonts
{
    internal static class FontConverter
    {
        private static string TrademarkNotice = "Please refer to the Copyright section for the font trademark attribution notices.";

        /// <summary>
        /// Converts each glyph in index order. ToTrueType raises maxContours and maxPoints through
        /// the refs, so the totals are complete only after this loop; CreateMaximumProfile depends
        /// on them.
        /// </summary>
        private static GlyphTable CreateGlyphTable(Dalronia.Fonts.Font font, ref int maxContours, ref int maxPoints)
        {
            GlyphTable table = new GlyphTable();
            for (int i = 0; i < font.GlyphCount; i++)
            {
                table.AddGlyph(font.GetGlyph(i).ToTrueType(ref maxContours, ref maxPoints));
            }
            return table;
        }

        private static LocaTable CreateLocaTable()
        {
            return new LocaTable();
        }

        /// <summary>
        /// Only the glyph count and the contour and point maxima come from the font; every other
        /// field is fixed.
        /// </summary>
        private static MaximumProfileTable CreateMaximumProfile(int glyphCount, int maxContours, int maxPoints)
        {
            MaximumProfileTable table = new MaximumProfileTable();
            table.Version = 1.0;

            table.GlyphCount = glyphCount;
            table.MaxCompositePoints = 0;
            table.MaxCompositeContours = 0;
            table.MaxTwilightPoints = 0;
            table.MaxFunctionDefs = 0;
            table.MaxInstructionDefs = 0;
            table.MaxStackElements = 0;
            table.MaxSizeOfInstructions = 0;
            table.MaxComponentElements = 0;
            table.MaxComponentDepth = 0;
            table.MaxZones = 2;
            table.MaxStorage = 512;
            table.MaxPoints = maxPoints;
            table.MaxContours = maxContours;

            return table;
        }

        private static PostTable CreatePostTable(Dalronia.Fonts.Font font)
        {
            PostTable table = new PostTable();
            table.Version = 2.0;
            table.ItalicAngle = font.ItalicAngle;
            table.MaxMemType1 = 0;
            table.MaxMemType42 = 0;
            table.MinMemType1 = 0;
            table.MinMemType42 = 0;
            table.IsFixedPitch = 0;
            table.UnderlinePosition = font.UnderlinePosition;
            table.UnderlineThickness = font.UnderlineThickness;

            // One glyph name per glyph index, in index order, taken from the font's encoding.
            for (int i = 0; i < font.GlyphCount; i++)
            {
                table.Names.Add(font.Encoding.GetName(i));
            }

            return table;
        }

        private static HeadTable CreateHeadTable(Dalronia.Fonts.Font font)
        {
            HeadTable table = new HeadTable();

            table.Version = 1.0;
            table.FontRevision = 1.0;
            table.MagicNumber = 0x5f0f3cf5;
            table.Flags = new HeadTable.HeadFlags(4099);
            table.UnitsPerEm = font.UnitsPerEm;
            table.Created = DateTime.Now;
            // The creation time comes from the underlying font program when the font is an
            // IFontHolder, otherwise from the current time; Modified always uses the current time.
            if (font is IFontHolder)
            {
                table.Created = (font as IFontHolder).Program.Created;
            }
            table.Modified = DateTime.Now;
            // YMin takes the box's Top and YMax its Bottom, so in this box Bottom is the upper
            // extent.
            table.XMin = font.FontBBox.Left;
            table.YMin = font.FontBBox.Top;
            table.XMax = font.FontBBox.Right;
            table.YMax = font.FontBBox.Bottom;

            // Weight 700 or more adds 1 and italic or oblique adds 2, so a bold italic font gives
            // 3.
            int macStyle = 0;
            if (font.Weight >= 700)
            {
                macStyle++;
            }
            if (font.Style == Dalronia.Fonts.FontStyle.Italic ||
                font.Style == Dalronia.Fonts.FontStyle.Oblique)
            {
                macStyle += 2;
            }

            table.MacStyle = macStyle;
            table.LowestRecPpem = 9;
            table.FontDirectionHint = 2;
            table.IndexToLocFormat = 0;
            table.GlyphDataFormat = 0;

            return table;
        }

        /// <summary>
        /// Fills one width and one left side bearing per glyph and returns the aggregate values
        /// through the refs for the hhea table. For example, width 500 with bbox 20..480 gives a
        /// left bearing of 20 and a right bearing of 500 - 480 = 20.
        /// </summary>
        private static HorizontalMetrics CreateHorizontalMetrics(Dalronia.Fonts.Font font, ref int advanceWidthMax, ref int minLeftSideBearing, ref int minRightSideBearing, ref int xMaxExtent)
        {
            HorizontalMetrics table = new HorizontalMetrics(font.GlyphCount);
            advanceWidthMax = 0;
            minLeftSideBearing = int.MaxValue;
            minRightSideBearing = int.MaxValue;
            xMaxExtent = 0;
            for (int i = 0; i < font.GlyphCount; i++)
            {
                int width = font.Width(i);
                int leftSideBearing, rightSideBearing;
                var bbox = font.BBox(i);
                leftSideBearing = bbox.Left;
                rightSideBearing = width - font.BBox(i).Right;
                advanceWidthMax = Math.Max(advanceWidthMax, width);
                minLeftSideBearing = Math.Min(minLeftSideBearing, leftSideBearing);
                minRightSideBearing = Math.Min(minRightSideBearing, rightSideBearing);
                xMaxExtent = Math.Max(xMaxExtent, font.BBox(i).Right);
                table.Widths.Add(width);
                table.LeftSideBearings.Add(leftSideBearing);
            }
            // With no glyphs the minima would stay at int.MaxValue, so they fall back to 0.
            if (minLeftSideBearing == int.MaxValue)
            {
                minLeftSideBearing = 0;
            }
            if (minRightSideBearing == int.MaxValue)
            {
                minRightSideBearing = 0;
            }
            return table;
        }

        /// <summary>
        /// The aggregate values must come from CreateHorizontalMetrics first; called earlier, they
        /// are still 0.
        /// </summary>
        private static HorizontalMetricsHeader CreateHorizontalHeader(Dalronia.Fonts.Font font, int advanceWidthMax, int minLeftSideBearing, int minRightSideBearing, int xMaxExtent)
        {
            return new HorizontalMetricsHeader
            {
                Version = 1.0,
                Ascent = font.Ascent,
                Descent = font.Descent,
                LineGap = font.LineGap,
                AdvanceWidthMax = advanceWidthMax,
                MinLeftSideBearing = minLeftSideBearing,
                MinRightSideBearing = minRightSideBearing,
                XMaxExtent = xMaxExtent,
                CaretSlopeRise = (byte)1,
                CaretSlopeRun = (byte)0,
                CaretOffset = 0,
                MetricDataFormat = 0
            };
        }

        private static OS2Table CreateOS2Table(Dalronia.Fonts.Font font)
        {
            OS2Table table = new OS2Table();
            table.Version = 2.0;
            int avgCharWidth;

            string[] names = new string[]{
				"a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "space",
			};
            // The 27 weights add up to exactly 1000 and pair with names by position, so dividing
            // the weighted sum by 1000 gives a weighted average width.
            int[] frequencies = new int[] {
				64, 14, 27, 35, 100, 20, 14, 42, 63, 3, 6, 35, 20,
				56, 56, 17, 4, 49, 56, 71, 31, 10, 18, 3, 18, 2, 166
			};
            int found = 0;
            int widthSum = 0;
            int weightedSum = 0;
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                int index = font.Encoding.GetGlyphIndex(name);
                // The loop stops at the first missing name, so found counts only the leading run:
                // if "c" is missing, only "a" and "b" count.
                if (index == -1)
                {
                    break;
                }

                found++;
                widthSum += font.Width(index);
                weightedSum += frequencies[i] * font.Width(index);
            }
            if (found == names.Length)
            {
                avgCharWidth = weightedSum / 1000;
            }
            else if (found > 0)
            {
                // When only some names are found, the plain mean of their widths is used instead
                // of the weighted one.
                avgCharWidth = widthSum / found;
            }
            else
            {
                avgCharWidth = 0;
            }

            table.AvgCharWidth = avgCharWidth;
            table.WeightClass = font.Weight;
            table.WidthClass = FontStretch.GetStretchIndex(font.Stretch);
            table.Embedding = font.Embedding;
            table.Metrics = font.Metrics;
            table.FamilyClass = 0;
            table.PanoseNumber = new Panose(font);
            table.UnicodeRanges = Encoding.GetUnicodeRanges(font.Encoding);
            table.Vendor = new OS2Table.VendorId(Utils.ToTag("XMPL"));
            // The value is 32 for weight 700 or more, plus 1 for a negative italic angle. It
            // becomes 64 alone only when neither bit is set, the style is Regular and the weight
            // is exactly 400.
            int selection = 0;
            if (font.Weight >= 700)
            {
                selection |= 32;
            }
            if (font.ItalicAngle < 0)
            {
                selection |= 1;
            }
            if (selection == 0 && font.Style == Dalronia.Fonts.FontStyle.Regular &&
                font.Weight == 400)
            {
                selection = 64;
            }

            table.TypoAscender = selection;
            // firstChar is the smallest non-zero Unicode value and lastChar the largest; an
            // encoding with only zero values gives 0 for both.
            int firstChar = int.MaxValue;
            int lastChar = 0;
            foreach (int unicode in font.Encoding.Unicodes)
            {
                if (unicode != 0)
                {
                    firstChar = Math.Min(firstChar, unicode);
                }
                lastChar = Math.Max(lastChar, unicode);
            }
            if (firstChar == int.MaxValue)
            {
                firstChar = 0;
            }
            table.TypoDescender = firstChar;
            table.TypoLineGap = lastChar;
            int ascent;
            var bbox = font.FontBBox;
            // Scales the upper box edge to one em. For example, a box from -200 to 800 at 1000
            // units per em gives 800 * 1000 / 1000 = 800 and a WinDescent of 800 - 1000 = -200.
            // Integer division throws if Top equals Bottom.
            ascent = bbox.Bottom * font.UnitsPerEm / (font.FontBBox.Bottom - font.FontBBox.Top);
            table.WinAscent = ascent;
            table.WinDescent = ascent - font.UnitsPerEm;
            // Truncated to int: 1000 units per em gives 75.
            table.CodePageLow = (int)(0.075 * font.UnitsPerEm);
            table.CodePageHigh = font.Ascent;
            table.LastCharIndex = Math.Abs(font.Descent);
            table.CodePageRanges = new uint[] {
				0x00000060,
				0x0000003F,
				0x00000001,
				0x000000FF,
				0x000000FF,
				0x000000FF,
				0x00000000,
				0x00000000
			};
            table.XHeight = font.XHeight;
            table.CapHeight = font.CapHeight;
            table.DefaultChar = 32;
            table.BreakChar = 32;
            table.MaxContext = 0;

            return table;
        }

        /// <summary>
        /// Each name is stored three times, with the leading id triples (0,3,0), (1,0,0) and
        /// (3,1,1033).
        /// </summary>
        private static void AddName(NameTable2 table, NameTable2.NameId nameId, string value)
        {
            table.Records.Add(new NameTable2.NameRecord(0, 3, 0, nameId, value)); table.Records.Add(new NameTable2.NameRecord(1, 0, 0, nameId, value));
            table.Records.Add(new NameTable2.NameRecord(3, 1, 1033, nameId, value));
        }

        private static NameTable2 CreateNameTable(Dalronia.Fonts.Font font)
        {
            NameTable2 table = new NameTable2();
            table.Version = 0;

            AddName(table, NameTable2.NameId.Copyright, font.Copyright);
            string family = font.FontFamily;
            // The family name is cut to its first 31 characters.
            if (family.Length > 31)
            {
                family = family.Substring(0, 31);
            }
            AddName(table, NameTable2.NameId.FontFamily, family);
            // Weight 300 or less gives Light, 800 or more Black, and 600 to 799 Bold. Weights from
            // 301 to 599 add no weight word.
            string subfamily = null;
            if (font.Weight <= 300)
            {
                subfamily = "Light";
            }
            else if (font.Weight >= 800)
            {
                subfamily = "Black";
            }
            else if (font.Weight >= 600)
            {
                subfamily = "Bold";
            }
            // A negative italic angle adds Italic, so weight 700 with angle -12 gives "Bold
            // Italic". With no word at all the result is Regular.
            if (font.ItalicAngle < 0)
            {
                if (subfamily != null)
                {
                    subfamily += " Italic";
                }
                else
                {
                    subfamily = "Italic";
                }
            }
            if (subfamily == null)
            {
                subfamily = "Regular";
            }
            AddName(table, NameTable2.NameId.Subfamily, subfamily); AddName(table, NameTable2.NameId.UniqueId, "1.01 : " + font.FontName);
            AddName(table, NameTable2.NameId.FullName, font.FontName);
            AddName(table, NameTable2.NameId.Version, font.Version);
            AddName(table, NameTable2.NameId.PostScriptName, font.PostScriptName);
            AddName(table, NameTable2.NameId.Trademark, TrademarkNotice);
            return table;
        }

        private static CmapTable CreateCmapTable(Dalronia.Fonts.Font font)
        {
            CmapTable table = new CmapTable();
            table.Version = 0;

            // Maps glyph i to Unicodes[i], so the encoding's Unicodes list needs at least
            // GlyphCount entries.
            CmapFormat4 unicodeMap = new CmapFormat4(3, 1);
            for (int i = 0; i < font.GlyphCount; i++)
            {
                unicodeMap.Add(i, font.Encoding.Unicodes[i]);
            }
            table.AddSubtable(CmapTable.MakeKey(3, 1), unicodeMap);
            CmapFormat0 macMap = new CmapFormat0(1, 0);
            // Covers the 256 single-byte codes, mapping each code to the glyph index the encoding
            // reports for it.
            for (int code = 0; code < 256; code++)
            {
                macMap.Add(font.Encoding.GetGlyphIndex(code), code);
            }
            table.AddSubtable(CmapTable.MakeKey(1, 0), macMap);

            return table;
        }

        private static void RemoveTables(SfntFile program, params TableTag[] tags)
        {
            foreach (TableTag tag in tags)
            {
                program.RemoveTable(tag);
            }
        }

        /// <summary>
        /// Builds and adds the requested tables. The params array is reordered in place first, so a
        /// caller's array comes back changed.
        /// </summary>
        private static void AddTables(SfntFile program, Dalronia.Fonts.Font font, params TableTag[] tags)
        {
            int maxContours = 0;
            int maxPoints = 0;
            int advanceWidthMax = 0;
            int minLeftSideBearing = 0;
            int minRightSideBearing = 0;
            int xMaxExtent = 0;
            int front = 0;

            // Swaps Glyf and Hmtx to the front, because Maxp needs the maxima from Glyf and Hhea
            // needs the aggregates from Hmtx. For example, [Cmap, Head, Hhea, Hmtx, Maxp, Name,
            // OS2, Post, Glyf, Loca] becomes [Hmtx, Glyf, Hhea, Cmap, Maxp, Name, OS2, Post, Head,
            // Loca].
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i] == TableTag.Glyf)
                {
                    tags[i] = tags[front];
                    tags[front] = TableTag.Glyf;
                    front++;
                }
                else if (tags[i] == TableTag.Hmtx)
                {
                    tags[i] = tags[front];
                    tags[front] = TableTag.Hmtx;
                    front++;
                }
            }
            foreach (TableTag tag in tags)
            {
                IFontWriter writer = null;
                switch (tag)
                {
                    case TableTag.Glyf:
                        writer = CreateGlyphTable(font, ref maxContours, ref maxPoints);
                        break;
                    case TableTag.Loca:
                        writer = CreateLocaTable();
                        break;
                    case TableTag.Maxp:
                        writer = CreateMaximumProfile(font.GlyphCount, maxContours, maxPoints);
                        break;
                    case TableTag.Post:
                        writer = CreatePostTable(font);
                        break;
                    case TableTag.Head:
                        writer = CreateHeadTable(font);
                        break;
                    case TableTag.Hmtx:
                        writer = CreateHorizontalMetrics(font, ref advanceWidthMax, ref minLeftSideBearing, ref minRightSideBearing, ref xMaxExtent);
                        break;
                    case TableTag.Hhea:
                        writer = CreateHorizontalHeader(font, advanceWidthMax, minLeftSideBearing, minRightSideBearing, xMaxExtent);
                        break;
                    case TableTag.OS2:
                        writer = CreateOS2Table(font);
                        break;
                    case TableTag.Name:
                        writer = CreateNameTable(font);
                        break;
                    case TableTag.Cmap:
                        writer = CreateCmapTable(font);
                        break;
                }
                // Tags without a case here are skipped silently.
                if (writer != null)
                {
                    program.AddTable(tag, writer);
                }
            }
        }

		/// <summary>
		/// Returns null only when no program was produced. CIDFontType0 fonts are returned as they
		/// are, and unsupported kinds throw.
		/// </summary>
		public static CidFontType0 Convert(Dalronia.Fonts.Font font) 
        {
			SfntFile program = null;

			switch (font.Kind) 
            {
				case FontKind.Type1:
				case FontKind.MultipleMaster:
					program = new SfntFile();
					AddTables(program, font, new TableTag[] {
						TableTag.Cmap,
						TableTag.Head,
						TableTag.Hhea,
						TableTag.Hmtx,
						TableTag.Maxp,
						TableTag.Name,
						TableTag.OS2,
						TableTag.Post,
						TableTag.Glyf,
						TableTag.Loca
					});
					break;
				case FontKind.CIDFontType2:
					throw new Exception("Can not convert CIDFontType2 Fonts");
				case FontKind.Type3:
					throw new Exception("Can not convert Type3 Fonts");
				case FontKind.OpenType:
					{
						// Opens a new stream on the font's source; the program comes from the
						// reader.
						OpenTypeFontReader reader = new OpenTypeFontReader(font.Source.OpenRead(), font.Source);
						program = reader.Program;
						break;
					}
				case FontKind.Cff:
					{
						CffFontWithDescriptor cffFont = new CffFontWithDescriptor(font.Source.OpenRead(), font.Source);
						program = cffFont.Program;
						// The loaded CFF program loses these six tables before glyf, loca, maxp
						// and post are rebuilt from the font. Glyf is already first, so Maxp sees
						// the maxima from the glyph table.
						RemoveTables(program, 
							TableTag.Maxp, TableTag.Post, 
							TableTag.Cff, TableTag.Vorg, TableTag.Gpos, TableTag.Gsub);
						AddTables(program, font, 
							TableTag.Glyf, TableTag.Loca, TableTag.Maxp, TableTag.Post);
						// The font data is closed only after AddTables has used it.
						cffFont.FontData.Close();
						break;
					}
				case FontKind.CIDFontType0:
					// The as cast yields null if a font of this kind is not a CidFontType0.
					return font as CidFontType0;
				case FontKind.Pseudo:
					throw new Exception("Can not convert Pseudo Fonts");
				default:
					throw new Exception("Unknown font type");
			}
			CidFontType0 result = null;
			if (program != null)
            {
				// The new font shares the original font's source and descriptor.
				result = new CidFontType0(program, font.Source);
                result.Descriptor = font.Descriptor;
			}
			return result;
		}
	}
}
