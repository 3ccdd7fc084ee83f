/*
 * Turns a font into a FontProxy backed by an sfnt file. Convert dispatches on the font kind: it
 * returns an existing proxy, reopens embedded or Type42 data, or builds a table set from scratch
 * for Type1 and CFF, and it throws for every other kind. AddTables runs the per-table builders,
 * reordering the requested tags so that the glyf and hmtx builders run first. Their ref outputs,
 * the maximum contours and points and the advance and bearing extremes, are what the maxp and Hhea
 * builders then receive. The remaining builders each read the font on their own.
 */
using AsciiHelper = Dalronia.Utils;
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
	internal static class FontConverter
	{
		/// <summary>
		/// Written as the trademark name entry of every table set built here.
		/// </summary>
		private static string TrademarkNotice = "Please refer to the Copyright section for the font trademark attribution notices.";

		private static GlyphLocationTable BuildGlyphTable(Font font, ref int maxContours, ref int maxPoints)
		{
			GlyphLocationTable table = new GlyphLocationTable();
			// Builds one glyph image for each index below font.Flags and passes the running
			// maxContours and maxPoints by ref into every build, which is how maxp later gets
			// them.
			for (int i = 0; i < font.Flags; i++)
			{
				table.AddGlyph(new PathBuilder(font.GetGlyph(i)).BuildImage(ref maxContours, ref maxPoints));
			}
			return table;
		}

		private static LocaTable BuildLocaTable()
		{
			return new LocaTable();
		}

		private static MaxpTable BuildMaxpTable(int glyphCount, int maxContours, int maxPoints)
		{
			MaxpTable table = new MaxpTable();
			table.Version = 1.0;
			table.GlyphCount = glyphCount;
			// Instruction and composite limits are all zero; only the points and contours come
			// from the glyf pass, so they stay 0 if glyf was not built earlier in the same
			// AddTables call.
			table.MaxCompositePoints = table.MaxCompositeContours = table.MaxTwilightPoints = table.MaxFunctionDefs = table.MaxInstructionDefs = table.MaxStackElements = table.MaxSizeOfInstructions = table.MaxComponentElements = table.MaxComponentDepth = 0;
			table.MaxZones = 2;
			table.MaxStorage = 512;
			table.MaxPoints = maxPoints;
			table.MaxContours = maxContours;
			return table;
		}

		private static PostTable BuildPostTable(Font font)
		{
			PostTable table = new PostTable();
			table.Version = 2.0;
			table.ItalicAngle = font.ItalicAngle;
			table.IsFixedPitch = table.MinMemType1 = table.MaxMemType1 = table.MaxMemType42 = table.MinMemType42 = 0;
			table.UnderlinePosition = font.UnderlinePosition;
			table.UnderlineThickness = font.UnderlineThickness;
			// One glyph name for each glyph index, taken from the encoding.
			for (int i = 0; i < font.Flags; i++)
			{
				table.GlyphNames.Add(font.Encoding.GetName(i));
			}
			return table;
		}

		private static HeadTable BuildHeadTable(Font font)
		{
			HeadTable table = new HeadTable();
			table.Version = 1.0;
			table.FontRevision = 1.0;
			table.MagicNumber = 1594834165L;
			table.Flags = new HeadTable.HeadFlags(4099);
			table.UnitsPerEm = font.UnitsPerEm;
			table.Created = DateTime.Now;
			// The creation time defaults to now, but a font that is an IFontHolder takes its
			// holder's creation time; Modified is always now.
			if (font is IFontHolder)
			{
				table.Created = (font as IFontHolder).Kind.Created;
			}
			table.Modified = DateTime.Now;
			// The box's Top feeds YMin and its Bottom feeds YMax.
			table.XMin = font.BoundingBox.Left;
			table.YMin = font.BoundingBox.Top;
			table.XMax = font.BoundingBox.Right;
			table.YMax = font.BoundingBox.Bottom;
			// Value 1 marks a weight of 700 or more and 2 marks italic or oblique, so a weight 700
			// italic font gets 3.
			int macStyle = 0;
			if (font.Weight >= 700)
			{
				macStyle++;
			}
			if (font.Style == FontStyle.Italic || font.Style == FontStyle.Oblique)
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

		private static HorizontalMetricsTable BuildHmtxTable(Font font, ref int maxAdvance, ref int minLeftBearing, ref int minRightBearing, ref int maxExtent)
		{
			HorizontalMetricsTable table = new HorizontalMetricsTable(font.Flags);
			maxAdvance = 0;
			minLeftBearing = int.MaxValue;
			minRightBearing = int.MaxValue;
			maxExtent = 0;
			// Example: an advance of 600 with bounds Left 50 and Right 550 gives a left bearing of
			// 50, a right bearing of 50 and an extent of 550.
			for (int i = 0; i < font.Flags; i++)
			{
				int advance = font.Width(i);
				int leftBearing;
				int rightBearing;
				maxAdvance = Math.Max(maxAdvance, advance);
				System.Drawing.Rectangle bounds = font.GetBounds(i);
				leftBearing = bounds.Left;
				rightBearing = advance - font.GetBounds(i).Right;
				minLeftBearing = Math.Min(minLeftBearing, leftBearing);
				minRightBearing = Math.Min(minRightBearing, rightBearing);
				maxExtent = Math.Max(maxExtent, font.GetBounds(i).Right);
				table.AdvanceWidths.Add(advance);
				table.LeftSideBearings.Add(leftBearing);
			}
			// With no glyphs the minimums would still hold int.MaxValue, so they fall back to 0;
			// maxAdvance and maxExtent are already 0.
			if (minLeftBearing == int.MaxValue)
			{
				minLeftBearing = 0;
			}
			if (minRightBearing == int.MaxValue)
			{
				minRightBearing = 0;
			}
			return table;
		}

		private static Os2Table BuildHheaTable(Font font, int maxAdvance, int minLeftBearing, int minRightBearing, int maxExtent)
		{
			// Stores the font's Ascent2, Descent2 and CollectionIndex, plus the four extremes from
			// the hmtx pass, into the Os2Table fields as named below; the extremes carry values
			// only if Hmtx was built first.
			Os2Table table = new Os2Table();
			table.Version = 1.0;
			table.AverageWidth = font.Ascent2;
			table.Weight = font.Descent2;
			table.WidthClass = font.CollectionIndex;
			table.FsType = maxAdvance;
			table.SubscriptXSize = minLeftBearing;
			table.SubscriptYSize = minRightBearing;
			table.SubscriptXOffset = maxExtent;
			table.SubscriptYOffset = 1;
			table.SuperscriptXSize = 0;
			table.SuperscriptYSize = 0;
			table.FamilyClass = 0;
			return table;
		}

		private static Os2Table2 BuildOs2Table(Font font)
		{
			Os2Table2 table = new Os2Table2();
			table.Version = 2.0;
			string[] glyphNames = new string[27]
			{
				"a", "b", "c", "d", "e", "f", "g", "h", "i", "j",
				"k", "l", "m", "n", "o", "p", "q", "r", "s", "t",
				"u", "v", "w", "x", "y", "z", "space"
			};
			int[] frequencies = new int[27]
			{
				64, 14, 27, 35, 100, 20, 14, 42, 63, 3,
				6, 35, 20, 56, 56, 17, 4, 49, 56, 71,
				31, 10, 18, 3, 18, 2, 166
			};
			int found = 0;
			int widthSum = 0;
			int weightedSum = 0;
			// Stops at the first of a to z or space that the encoding lacks, so letters after a
			// gap are never counted, even if present.
			for (int i = 0; i < glyphNames.Length; i++)
			{
				string name = glyphNames[i];
				int code = font.Encoding.GetCodeByName(name);
				if (code == -1)
				{
					break;
				}
				found++;
				int width = font.Width(code);
				widthSum += width;
				weightedSum += frequencies[i] * width;
			}
			int averageWidth;
			// The frequencies sum to 1000, so a full set gives a weighted average: if every width
			// is 500, the result is 500000 / 1000 = 500. A partial set falls back to the plain
			// mean, and none found gives 0.
			if (found == glyphNames.Length)
			{
				averageWidth = weightedSum / 1000;
			}
			else if (found > 0)
			{
				averageWidth = widthSum / found;
			}
			else
			{
				averageWidth = 0;
			}
			table.AvgCharWidth = averageWidth;
			table.WeightClass = font.Weight;
			table.WidthClass = FontStretch.GetStretchIndex(font.Size);
			table.EmbeddingType = font.Selection;
			table.Metrics = font.CharMap;
			table.FamilyClass = 0;
			table.Panose = new FontClassification(font);
			table.UnicodeRanges = Encoding.GetUnicodeRangeBits(font.Encoding);
			table.VendorId = new Os2Table2.VendorTag(AsciiHelper.StringToBytes("VNDR"));
			// A weight of 700 or more adds 32 and a negative italic angle adds 1, so a bold italic
			// gets 33; 64 is used only when neither applies and the font is Normal style at weight
			// 400.
			int selection = 0;
			if (font.Weight >= 700)
			{
				selection |= 32;
			}
			if (font.ItalicAngle < 0.0)
			{
				selection |= 1;
			}
			if (selection == 0 && font.Style == FontStyle.Normal && font.Weight == 400)
			{
				selection = 64;
			}
			table.SelectionFlags = selection;
			int firstChar = int.MaxValue;
			int lastChar = 0;
			List<int> unicodeValues = font.Encoding.UnicodeValues;
			// The first index ignores code 0 while the last includes it; with no nonzero code, the
			// first index ends as 0.
			foreach (int unicode in unicodeValues)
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
			table.FirstCharIndex = firstChar;
			table.LastCharIndex = lastChar;
			uint[] codePages = new uint[8]{ 96u, 63u, 1u, 255u, 255u, 255u, 0u, 0u };
			int ascender;
			System.Drawing.Rectangle bounds = font.BoundingBox;
			// Scales the box top to the em: box Top -200 and Bottom 800 at 1000 units gives an
			// ascender of 800 and a descender of -200. The division is integer, so a zero-height
			// box throws DivideByZeroException.
			table.TypoAscender = (ascender = bounds.Bottom * font.UnitsPerEm / (font.BoundingBox.Bottom - font.BoundingBox.Top));
			table.TypoDescender = ascender - font.UnitsPerEm;
			// 7.5% of the em, for example 75 at 1000 units.
			table.TypoLineGap = (int)(0.075 * (double)font.UnitsPerEm);
			table.WinAscent = font.Ascent2;
			table.WinDescent = Math.Abs(font.Descent2);
			table.CodePageRanges = codePages;
			table.XHeight = font.XHeight;
			table.CapHeight = font.CapHeight;
			table.DefaultChar = 32;
			table.BreakChar = 32;
			table.MaxContext = 0;
			return table;
		}

		private static void AddName(NameTable2 table, NameTable2.NameId id, string value)
		{
			// Writes each name three times with the same id and value, once for each leading
			// numeric triple.
			table.Records.Add(new NameTable2.NameRecord(0, 3, 0, id, value));
			table.Records.Add(new NameTable2.NameRecord(1, 0, 0, id, value));
			table.Records.Add(new NameTable2.NameRecord(3, 1, 1033, id, value));
		}

		private static NameTable2 BuildNameTable(Font font)
		{
			NameTable2 table = new NameTable2();
			table.Version = 0.0;
			AddName(table, NameTable2.NameId.Copyright, font.Copyright);
			string family = font.FontFamily;
			// Family names longer than 31 characters are cut to 31.
			if (family.Length > 31)
			{
				family = family.Substring(0, 31);
			}
			AddName(table, NameTable2.NameId.FontFamily, family);
			string value = null;
			// Weight 700 with angle -10 yields Bold Italic, weight 250 yields Light, and an
			// upright weight 400 font gets Regular.
			if (font.Weight <= 300)
			{
				value = "Light";
			}
			else if (font.Weight >= 800)
			{
				value = "Black";
			}
			else if (font.Weight >= 600)
			{
				value = "Bold";
			}
			if (font.ItalicAngle < 0.0)
			{
				if (value != null)
				{
					value += " Italic";
				}
				else
				{
					value = "Italic";
				}
			}
			if (value == null)
			{
				value = "Regular";
			}
			AddName(table, NameTable2.NameId.Subfamily, value);
			AddName(table, NameTable2.NameId.UniqueId, "1.01 : " + font.FullName);
			AddName(table, NameTable2.NameId.FullName, font.FullName);
			AddName(table, NameTable2.NameId.Version, font.Version);
			AddName(table, NameTable2.NameId.PostScriptName, font.PostScriptName);
			AddName(table, NameTable2.NameId.Trademark, TrademarkNotice);
			return table;
		}

		private static CmapTable BuildCmapTable(Font font)
		{
			CmapTable table = new CmapTable();
			table.Version = 0.0;
			UnicodeCmapSubtable unicodeMap = new UnicodeCmapSubtable(3, 1);
			// Maps every glyph index to its Unicode value, so UnicodeValues must have at least
			// font.Flags entries.
			for (int i = 0; i < font.Flags; i++)
			{
				unicodeMap.Add(i, font.Encoding.UnicodeValues[i]);
			}
			table.AddSubtable(CmapTable.MakeKey(3, 1), unicodeMap);
			MacCmapSubtable macMap = new MacCmapSubtable(1, 0);
			// For each code from 0 to 255, records the encoding's code for that Unicode value
			// against the code itself.
			for (int code = 0; code < 256; code++)
			{
				macMap.Add(font.Encoding.GetCodeByUnicode(code), code);
			}
			table.AddSubtable(CmapTable.MakeKey(1, 0), macMap);
			return table;
		}

		private static void RemoveTables(SfntFile file, params GlyphOperator[] tags)
		{
			for (int i = 0; i < tags.Length; i++)
			{
				file.RemoveTable(tags[i]);
			}
		}

		private static void AddTables(SfntFile file, Font font, params GlyphOperator[] tags)
		{
			int maxContours = 0;
			int maxPoints = 0;
			int maxAdvance = 0;
			int minLeftBearing = 0;
			int minRightBearing = 0;
			int maxExtent = 0;
			int front = 0;
			// Moves each Glyf and Hmtx tag to the front. The Type1/Cff list Cmap, Head, Hhea,
			// Hmtx, Maxp, Name, Os2, Post, Glyf, Loca becomes Hmtx, Glyf, Hhea, Cmap, Maxp, Name,
			// Os2, Post, Head, Loca. The params array is reordered in place.
			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == GlyphOperator.Glyf)
				{
					GlyphOperator swapped = tags[front];
					tags[front] = GlyphOperator.Glyf;
					tags[i] = swapped;
					front++;
				}
				else if (tags[i] == GlyphOperator.Hmtx)
				{
					GlyphOperator swapped = tags[front];
					tags[front] = GlyphOperator.Hmtx;
					tags[i] = swapped;
					front++;
				}
			}
			foreach (GlyphOperator tag in tags)
			{
				IFontWriter table = null;
				GlyphOperator current = tag;
				switch (current)
				{
				case GlyphOperator.Maxp:
					table = BuildMaxpTable(font.Flags, maxContours, maxPoints);
					break;
				case GlyphOperator.Post:
					table = BuildPostTable(font);
					break;
				case GlyphOperator.Head:
					table = BuildHeadTable(font);
					break;
				case GlyphOperator.Hhea:
					table = BuildHheaTable(font, maxAdvance, minLeftBearing, minRightBearing, maxExtent);
					break;
				case GlyphOperator.Glyf:
					table = BuildGlyphTable(font, ref maxContours, ref maxPoints);
					break;
				case GlyphOperator.Os2:
					table = BuildOs2Table(font);
					break;
				case GlyphOperator.Name:
					table = BuildNameTable(font);
					break;
				case GlyphOperator.Cmap:
					table = BuildCmapTable(font);
					break;
				case GlyphOperator.Hmtx:
					table = BuildHmtxTable(font, ref maxAdvance, ref minLeftBearing, ref minRightBearing, ref maxExtent);
					break;
				case GlyphOperator.Loca:
					table = BuildLocaTable();
					break;
				}
				// Tags with no builder here leave table null and are skipped.
				if (table != null)
				{
					file.AddTable(tag, table);
				}
			}
		}

		public static FontProxy Convert(Font font)
		{
			SfntFile file = null;
			switch (font.Kind2)
			{
			// A font that is already a proxy is returned as it is.
			case FontTableTag.Proxy:
				return font as FontProxy;
			case FontTableTag.Embedded:
			{
				// Reopens the embedded data, drops its Maxp, Post, NameTable2, Cvt, Fpgm and Prep
				// tables, then rebuilds glyf, loca, maxp and post from the font, with glyf first
				// so that maxp gets its counts.
				EmbeddedFont embedded = new EmbeddedFont(font.Source2.OpenRead(), font.Source2);
				file = embedded.Kind;
				RemoveTables(file, GlyphOperator.Maxp, GlyphOperator.Post, GlyphOperator.NameTable2, GlyphOperator.Cvt, GlyphOperator.Fpgm, GlyphOperator.Prep);
				AddTables(file, font, GlyphOperator.Glyf, GlyphOperator.Loca, GlyphOperator.Maxp, GlyphOperator.Post);
				embedded.Glyphs.Close();
				break;
			}
			case FontTableTag.Type42:
			{
				// Type42 data is used as it is, with no tables removed or rebuilt.
				Type42Font type42 = new Type42Font(font.Source2.OpenRead(), font.Source2);
				file = type42.Kind;
				break;
			}
			case FontTableTag.Derived:
				throw new Exception("Can not convert Pseudo Fonts");
			case FontTableTag.Type1:
			case FontTableTag.Cff:
			{
				// Builds every table from the font into an empty sfnt file.
				file = new SfntFile();
				AddTables(file, font, GlyphOperator.Cmap, GlyphOperator.Head, GlyphOperator.Hhea, GlyphOperator.Hmtx, GlyphOperator.Maxp, GlyphOperator.Name, GlyphOperator.Os2, GlyphOperator.Post, GlyphOperator.Glyf, GlyphOperator.Loca);
				break;
			}
			case FontTableTag.Type3:
				throw new Exception("Can not convert Type3 Fonts");
			case FontTableTag.CidType2:
				throw new Exception("Can not convert CIDFontType2 Fonts");
			default:
				throw new Exception("Unknown font type");
			}
			FontProxy proxy = null;
			if (file != null)
			{
				proxy = new FontProxy(file, font.Source2);
				// Gives the new proxy the source font's pending glyph ids.
				proxy.pendingGlyphIds = font.pendingGlyphIds;
			}
			return proxy;
		}
	}
}
