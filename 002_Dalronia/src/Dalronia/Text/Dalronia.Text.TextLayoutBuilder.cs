/*
 * Collects appended text as code points with one style per character, then Build turns it into a
 * TextLine through a fixed pipeline: whitespace and separator normalization, case changes, font
 * and glyph selection with Arabic presentation forms, break marking, then run-length lists of font
 * sizes and kerning plus single-entry defaults for the other metrics. Infos, Styles and cursors
 * are parallel lists indexed by character position, kept the same length by AddCharacter. Cursors
 * handed out before Build are repositioned onto the finished line at its end. TextRange.Segments
 * walks a line through its shared cursor adapter.
 */
using System;
using System.Text;
using Dalronia.Collections;
using Dalronia.Arabic;
using Dalronia.Fonts;
using Dalronia.Fonts.Cache;

namespace Dalronia.Text
{
	internal class TextLayoutBuilder
	{
		private const char HighSurrogateStart = (char)0xD800; // The first surrogate
        private const char LowSurrogateStart = (char)0xDC00; // The second surrogate
        private const char LowSurrogateEnd = (char)0xDFFF; // The end surrogate
        /// <summary>
        /// Lets a surrogate pair be combined in one expression as (high &lt;&lt; 10) + low -
        /// SurrogateOffset; for example high 0xD83D and low 0xDE00 give ((0x3D &lt;&lt; 10) +
        /// 0x200) + 0x10000 = 0x1F600.
        /// </summary>
        private const int SurrogateOffset = (HighSurrogateStart << 10) + LowSurrogateStart - 0x10000;

		/// <summary>
		/// Bits for a run's ChangeMask; each is set on the run where the matching list in Glyphs
		/// gains a new entry.
		/// </summary>
		private const int FontSizeChanged = 2;
		private const int KerningChanged = 4;
		private const int CharSpacingChanged = 8;
		private const int BaselineShiftChanged = 16;
		private const int WordSpacingChanged = 32;
		private const int JustifyModeChanged = 64;
		private const int HorizontalScaleChanged = 128;
		
		/// <summary>
		/// Cursor used before any character exists; it carries index -2, which GetCursor
		/// recognises.
		/// </summary>
		private TextCursor rootCursor;
		/// <summary>
		/// One slot per entry in Infos, left null until Cursor or GetCursor creates a cursor for
		/// that position.
		/// </summary>
		private readonly System.Collections.Generic.List<TextCursor> cursors = new System.Collections.Generic.List<TextCursor>();

		public TextLine Glyphs;
		
		private TagMap<int, Unicode.BreakOverride> glyphMapping;

		/// <summary>
		/// Style of the latest AppendText call, kept so Build can emit a single space when no
		/// characters were added.
		/// </summary>
		private TextStyle lastStyle;


		/// <summary>
		/// Infos and Styles line up by index: Styles[i] is the style of Infos.Items[i].
		/// </summary>
		protected ItemList<TextLine.TextRun> Infos = new ItemList<TextLine.TextRun>();
		protected System.Collections.Generic.List<TextStyle> Styles = new System.Collections.Generic.List<TextStyle>();

		public TextLayoutBuilder()
		{
			Infos = new ItemList<TextLine.TextRun>();
			// Glyphs is created over the Infos instance assigned just above.
			Glyphs = new TextLine(Infos);
		}

		public TextCursor Cursor
		{
			get
			{
				// With no characters yet the root cursor stands in; otherwise the cursor belongs
				// to the last added character, so taking it right after AppendText marks the end
				// of that text.
				if (cursors.Count == 0)
				{
					if (rootCursor == null) rootCursor = new TextCursor(-2, null);
					return rootCursor;
				}
				if (cursors[cursors.Count - 1] == null)
                    cursors[cursors.Count - 1] = new TextCursor(cursors.Count - 1, null);
				return cursors[cursors.Count - 1];
			}
		}


		public TextCursor GetCursor(TextEnumerator cursor)
		{
			// Index -2 selects the root cursor; any other index must lie within cursors. The
			// enumerator is cloned only the first time a slot is filled, and later calls return
			// the stored cursor.
			if (cursor.Index == -2)
			{
				if (rootCursor == null) rootCursor = cursor.Clone();
				return rootCursor;
			}
			if (cursors[cursor.Index] == null) cursors[cursor.Index] = cursor.Clone();
			return cursors[cursor.Index];
		}

		private void AddCharacter(int codePoint, TextStyle style)
		{
			TextLine.TextRun item =  new TextLine.TextRun(codePoint);

			// A soft hyphen is not stored; it only flags the preceding character, and is dropped
			// when nothing precedes it. Every other code point adds one entry to each parallel
			// list.
			switch (codePoint)
			{
				case '\u00AD':
					if (Infos.Count > 0)
					{
						Infos.Items[Infos.LastIndex()].Flags |= TextOptions.SoftHyphen;
					}
					break;

				default:
					Infos.Add(item);
					Styles.Add(style);
					cursors.Add(null);
					break;
			}
		}

		private void CollapseWhiteSpace()
		{
			TextAlignment2 variant;


			bool wasWhiteSpace = false;
			int i, j, k;


			// Forward pass by the style's Variant: Start2 turns tabs into spaces, Remove drops
			// every whitespace, and End2 and Both drop whitespace that follows a kept separator.
			for (i = 0; i < Infos.Count; i++)
			{
				if (Infos.Items[i].IsRemoved) continue;

				j = Infos.Items[i].CodePoint;
				variant = Styles[i].Variant;
				
				switch (variant)
				{
					case TextAlignment2.Start2:
						if (j == (int)'\t')
						{
							Infos.Items[i].CodePoint = ' ';
						}
						break;
					
					case TextAlignment2.Remove:
						if (CharacterInfo.IsWhiteSpace(j))
						{
							Infos.Items[i].IsRemoved = true;
						}
						break;
					
					case TextAlignment2.End2:
					case TextAlignment2.Both:
						if (wasWhiteSpace && CharacterInfo.IsWhiteSpace(j))
						{
							Infos.Items[i].IsRemoved = true;
						}
						break;
				}
				// Only kept characters update the flag, so removed ones are transparent, and it
				// tracks separators rather than whitespace.
				if (!Infos.Items[i].IsRemoved) wasWhiteSpace = CharacterInfo.IsSeparator(j);
			}

			wasWhiteSpace = false;
			// Backward pass: for Center2 and Both, wasWhiteSpace describes the next kept
			// character, so whitespace just before a kept separator is dropped.
			for (k = Infos.Count - 1; k >= 0; k--)
			{
				if (Infos.Items[k].IsRemoved) continue;
				variant = Styles[k].Variant;
				switch (variant)
				{
					case TextAlignment2.Center2:
					case TextAlignment2.Both:
						if (wasWhiteSpace && CharacterInfo.IsWhiteSpace(Infos.Items[k].CodePoint))
						{
							Infos.Items[k].IsRemoved = true;
						}
						break;
				}
				if (!Infos.Items[k].IsRemoved) wasWhiteSpace = CharacterInfo.IsSeparator(Infos.Items[k].CodePoint);
			}

		}

		private void ProcessSeparators()
		{
			TextDirection width;

			for (int i = 0; i < Infos.Count; i++)
			{
				// Only kept separators are handled; Width chooses between removing them, marking a
				// break, or replacing them with a space or U+200B, and any other value leaves them
				// unchanged.
				if (Infos.Items[i].IsRemoved || !CharacterInfo.IsSeparator(Infos.Items[i].CodePoint)) continue;

				width = Styles[i].Width;
				switch (width)
				{
					case TextDirection.Remove:
						Infos.Items[i].IsRemoved = true;
						break;
					case TextDirection.Break:
						Infos.Items[i].IsBreak = true;
						break;
					case TextDirection.Space:
						Infos.Items[i].CodePoint = ' ';
						break;
					case TextDirection.ZeroWidthSpace:
						Infos.Items[i].CodePoint = 0x200B;
						break;
				}
			}
		}

		private void CollapseRepeatedSpaces()
		{
			int i = 0;
			bool wasWhiteSpace = false;
			for(; i < Infos.Count; i++)
			{
                // The style is read before the removal check, but it only matters for kept
                // whitespace.
                bool cond = Styles[i].IsFlagged;
				if (Infos.Items[i].IsRemoved) continue;
				if (CharacterInfo.IsWhiteSpace(Infos.Items[i].CodePoint))
				{
					// The flag stays true after a removal, so in a run of three whitespace
					// characters with IsFlagged styles only the first survives.
					if (wasWhiteSpace && cond)
					{
						Infos.Items[i].IsRemoved = true;
					}
					wasWhiteSpace = true;
				}
				else
				{
					wasWhiteSpace = false;
				}
            }
		}

		private void ApplySmallCaps()
		{
			for (int i = 0; i < Infos.Count; i++)
			{
				// Break and hidden entries are skipped here and in the later passes that test the
				// same flags.
				if ((Infos.Items[i].Flags & (TextOptions.Break | TextOptions.Hidden)) == 0)
				{
					if (Styles[i].FontDescriptor.Smoothing == FontSmoothing.SmallCaps)
					{
                        CharacterInfo info = Infos.Items[i].Category;
                        // Only characters whose category has a lowerDelta but no upperDelta are
                        // shifted and flagged; ComputeFontSizes later shrinks the flagged ones.
                        if (info.upperDelta == 0 && info.lowerDelta != 0)
                        {
                            Infos.Items[i].CodePoint += info.lowerDelta;
                            Infos.Items[i].Flags |= TextOptions.SmallCaps;
                        }
                    }
				}
			}
		}

		private void InitBaselineShifts()
		{
			// Each Init method creates a list holding a single default and flags the first run, so
			// the whole line shares that value, for example a horizontal scale of 1. Build
			// guarantees Infos is not empty before these run.
			Glyphs.BaselineShifts = new ItemList<double>();
			Glyphs.BaselineShifts.Add(0);
			Glyphs.Runs.Items[Glyphs.Runs.FirstIndex()].ChangeMask |= BaselineShiftChanged;
		}
		
		private void InitWordSpacings()
		{
			Glyphs.WordSpacings = new ItemList<double>();
			Glyphs.WordSpacings.Add(0);
			Glyphs.Runs.Items[Glyphs.Runs.FirstIndex()].ChangeMask |= WordSpacingChanged;
		}

		private void InitHorizontalScales()
		{
			Glyphs.HorizontalScales = new ItemList<double>();
			Glyphs.HorizontalScales.Add(1);
			Glyphs.Runs.Items[Glyphs.Runs.FirstIndex()].ChangeMask |= HorizontalScaleChanged;
		}
		
		private void InitCharSpacings()
		{
			Glyphs.CharSpacings = new ItemList<double>();
			Glyphs.CharSpacings.Add(0);
			Glyphs.Runs.Items[Glyphs.Runs.FirstIndex()].ChangeMask |= CharSpacingChanged;
		}
		
		private void InitJustifyModes()
		{
			Glyphs.JustifyModes = new ItemList<JustifyMode>();
			Glyphs.JustifyModes.Add(JustifyMode.Default);
			Glyphs.Runs.Items[Glyphs.Runs.FirstIndex()].ChangeMask |= JustifyModeChanged;
		}
		
		
		private void ComputeFontSizes()
		{
			// Run-length list: a size is added, and its character flagged, only when it differs
			// from the previous entry.
			Glyphs.FontSizes = new ItemList<double>();

            // Break and hidden characters keep the size computed for the last visible one; when
            // one of them comes first, the 10 here becomes the first entry.
            double size = 10;
			for (int i = 0; i < Infos.Count; i++)
			{
				if ((Infos.Items[i].Flags & (TextOptions.Break | TextOptions.Hidden)) == 0)
				{
					size = Styles[i].FontSize;
					var font = Infos.Items[i].Glyph.Font;

					if ((Infos.Items[i].Flags & TextOptions.SmallCaps) != 0)
					{
						// Small caps shrink by ComputeAdjustedSize, never below 6 and never above
						// the original size: 12 gives 10, 7 gives max(5, 6) = 6, and 5 stays 5.
						size = System.Math.Min(System.Math.Max(ComputeAdjustedSize(size), 6), size);
					}

					if (Styles[i].ExplicitLength > 0)
					{
						// Scales the size by ExplicitLength times UnitsPerEm over XHeight; this
						// reads Glyph.Font, so ApplyFallbackFonts must already have assigned the
						// glyphs.
						size *= (double)Styles[i].ExplicitLength * (double)font.UnitsPerEm / (double)font.XHeight;
					}

					switch (Styles[i].FontDescriptor.Hinting)
					{
						case FontFamilyKind.Subscript: 
							size *= (double)font.ScriptMetrics.SubscriptSize / font.UnitsPerEm; 
							break;
						
						case FontFamilyKind.Superscript: 
							size *= (double)font.ScriptMetrics.SuperscriptSize / font.UnitsPerEm; 
							break;
					}
				}
				if (Glyphs.FontSizes.Count == 0 || Glyphs.FontSizes[Glyphs.FontSizes.LastIndex()] != size)
				{
					Glyphs.FontSizes.Add(size);
					Infos.Items[i].ChangeMask |= FontSizeChanged;
				}
			}
		}
		
		/// <summary>
		/// Overridable small-caps reduction; the caller clamps its result.
		/// </summary>
		protected virtual double ComputeAdjustedSize(double size)
		{
			return size - 2D;
		}

		private void ApplyAdjustments()
		{

		}

		private void ComputeKerning()
		{
			// Run-length list of kerning in em units, seeded with 0 on the first run; a later
			// value is added, and the left character of its pair flagged, only when it changes.
			ItemList<double> kernings = Glyphs.Kernings = new ItemList<double>();
			kernings.Add(0);
			Infos.Items[Infos.FirstIndex()].ChangeMask |= KerningChanged;
			// Advance is called starting from -2 and yields indices until it returns -1; j holds
			// the index of the last visible character and stays -2 until one is seen.
			int i = -2, j = -2;
			double ls = 0;
			TextLine.TextRun cur, prev = default(TextLine.TextRun);
			Font font;
			double c;

			while ((i = Infos.Advance(i)) != -1)
			{
				cur = Infos.Items[i];
				if ((cur.Flags & (TextOptions.Break | TextOptions.Hidden)) == 0)
				{
					if (j != -2)
					{
						// Kerning applies only between glyphs of the same non-null font object
						// when the left character's style IsSynthetic; for example a lookup of -50
						// with 1000 units per em gives -0.05.
						if ((object)cur.Glyph.Font == (object)prev.Glyph.Font && cur.Glyph.Font != null && Styles[j].IsSynthetic)
						{
							font = prev.Glyph.Font;
							c = (double)font.GlyphNames.LookupCode(prev.Glyph.GlyphIndex, cur.Glyph.GlyphIndex) / (double)font.UnitsPerEm;
							if (ls != c)
							{
								// A value for the pair that starts at the first character
								// overwrites the seeded 0 instead of adding a second entry for the
								// same run.
								if (j == Infos.FirstIndex())
								{
									kernings.Items[kernings.LastIndex()] = c;
								}
								else
								{
									kernings.Add(c);
									Infos.Items[j].ChangeMask |= KerningChanged;
								}
								ls = c;
							}
						}
						else if (ls != 0)
						{
							kernings.Add(0);
							Infos.Items[j].ChangeMask |= KerningChanged;
							ls = 0;
						}
					}
					j = i;
					prev = cur;
				}
			}
		}

		internal void NormalizeCharacters()
		{
			// Separators are processed after collapsing, and repeated spaces are collapsed last,
			// so spaces produced from separators are also merged.
			CollapseWhiteSpace();
			ProcessSeparators();
			CollapseRepeatedSpaces();
		}

		/// <summary>
		/// Overridable so subclasses can change how GlyphMapping is applied to the runs.
		/// </summary>
		public virtual void ApplyUnicodeMapping()
		{
			Unicode.ApplyBreakOverrides(Infos, glyphMapping);
		}

		public TagMap<int, Unicode.BreakOverride> GlyphMapping
		{
			get { return glyphMapping; }
			set { glyphMapping = value; }
		}
		
		internal void ApplyBidiLayout(int baseLevel, bool markTrailing)
		{
			// Break opportunities are marked first, then GlyphMapping's overrides are applied,
			// then hyphenation and trailing-break marking run on the whole line.
			Unicode.MarkBreakOpportunities(Infos);

			ApplyUnicodeMapping();
			
			Unicode.HyphenateWord(Glyphs, baseLevel);
			Unicode.MarkTrailingBreaks(Glyphs, markTrailing);
		}

		internal void ApplyCategoryOffsets()
		{
			// Breaks are marked first so the WordBoundary flag is set before Capitalize reads it.
			Unicode.MarkBreakOpportunities(Infos);
			for(int i = 0; i < Infos.Count; i++)
			{
				if ((Infos.Items[i].Flags & (TextOptions.Break | TextOptions.Hidden)) == 0)
				{
					switch (Styles[i].Decoration)
					{
						case TextDecoration.None:
							break;
						case TextDecoration.Uppercase:
							// Case changes add the category's delta to the code point; a delta of
							// zero leaves the character as it is.
							Infos.Items[i].CodePoint += Infos.Items[i].Category.upperDelta;
							break;
						case TextDecoration.Lowercase:
							Infos.Items[i].CodePoint += Infos.Items[i].Category.lowerDelta;
							break;
						case TextDecoration.Capitalize:
							// Under Capitalize a word-boundary character takes its title-case
							// delta and every other character its upper-case delta.
							if ((Infos.Items[i].Flags & TextOptions.WordBoundary) != 0)
							{
								Infos.Items[i].CodePoint += Infos.Items[i].Category.titleDelta;
							}
							else
							{
								Infos.Items[i].CodePoint += Infos.Items[i].Category.upperDelta;
							}
							break;
					}
				}
			}
		}

		internal void ApplyFallbackFonts(FontResolver options)
		{
			// Small caps are applied first so that font lookup and glyph choice use the shifted
			// code point.
			ApplySmallCaps();
			Font font;
			FontDescriptor descriptor;
			int value;
			System.Collections.Generic.SortedList<double, Font> fallbacks;
			for (int i = 0; i < Infos.Count; i++)
			{
				if ((Infos.Items[i].Flags &
					(TextOptions.Break | TextOptions.Hidden)) == 0
				)
				{
					descriptor = Styles[i].FontDescriptor;
					value = Infos.Items[i].CodePoint;

					// When the first family is URI-based, a font is derived from that family for
					// every character and nothing is cached.
					if (descriptor.Families[0].IsUriBased)
					{
						font = ((UriFontFamily)(descriptor.Families[0])).Font.Derive(
							new FontSpec(descriptor.Families, descriptor.Weight, descriptor.Style,
							descriptor.Size, FontWidth.Normal, FontQuality.Normal, false),
							new Dalronia.Publisher.Configuration.FontSettings()
						);
					}
					else
					{
						// Otherwise the order is: the descriptor's per-code-point cache, then the
						// fallbacks stored for the character's charset in ascending key order,
						// then the resolver, whose result is cached both per code point and per
						// charset.
						if (!descriptor.cachedFonts.TryGetValue(value, out font))
						{
							if (descriptor.sizedFonts.TryGetValue((int)Infos.Items[i].Category.CharSet, out fallbacks))
							{
								foreach (var fallback in fallbacks.Values)
								{
									if (fallback.HasGlyph(value))
									{
										font = fallback;
										descriptor.cachedFonts.Set(value, font);
										break;
									}
								}
							}
							if (font == null)
							{
								double afterpx;
								font = options.FindFont(descriptor, value, out afterpx);
								if (font != null)
								{
									descriptor.cachedFonts.Set(value, font);
									descriptor.CacheFont(Infos.Items[i].Category.CharSet, font, afterpx);
								}
							}
						}
					}

					// With no font found, the glyph becomes cell 0 of the configured default font.
					if (font == null)
					{
						double metricresolution;
						Infos.Items[i].Glyph = options.FindFont(
							new FontDescriptor(options.settings.DefaultFont),
							0,
							out metricresolution
						).GetGlyphCell(0);
					}
					else
					{
						// joining starts at 3 (both sides join); a missing or non-joining
						// predecessor subtracts 1 and a missing successor subtracts 2, so an
						// isolated character gives 0. Neighbours are taken by raw index, so
						// removed entries still count, and the successor's joining type is not
						// tested.
						int joining = 3;
						if (i == 0 || Infos.Items[i - 1].CodePoint == ' ' || Infos.Items[i - 1].CodePoint == '·' || ArabicShaping.GetJoiningType(Infos.Items[i - 1].CodePoint) < 1) joining--;
						if (i == Infos.Count - 1 || Infos.Items[i + 1].CodePoint == ' ' || Infos.Items[i + 1].CodePoint == '·') joining -= 2;
						int icpGlyph = ArabicShaping.GetPresentationForm(value, joining);
						// The original code point is kept when no presentation form exists, or
						// when both this character and its predecessor are non-joining.
						if (icpGlyph == 0 || i > 0 && ArabicShaping.GetJoiningType(Infos.Items[i].CodePoint) < 1 && ArabicShaping.GetJoiningType(Infos.Items[i - 1].CodePoint) < 1) icpGlyph = value;
						Infos.Items[i].Glyph = font.GetGlyphCell(font.Encoding.GetCodeByUnicode(icpGlyph));
						if (font.Encoding.HasSymbolTable())
						{
							Infos.Items[i].Flags |= TextOptions.SymbolEncoding;
						}
					}
				}
			}
		}

		/// <summary>
		/// Build with the engine's resolver (Factory.Resources.Resolver, DECISION 3): the same steps, fonts chosen by
		/// ChooseFont(FontSpec, ...) as TextLayout.ResolveFonts does.
		/// </summary>
		public TextLine Build(int baseLevel, bool markTrailing, Dalronia.Fonts.Callbacks.FontResolver resolver)
		{
			// With nothing appended ever, there is no line; after an AppendText of empty text, the
			// line is a single space in that style, which gives the Init methods a first run to
			// flag.
			if (Infos.Count == 0)
			{
				if (lastStyle == null) return null;
				AddCharacter(' ', lastStyle);
			}
			
			// Order matters: case changes need normalized text, font choice needs the final code
			// points, and font sizes and kerning read the glyphs assigned by ApplyFallbackFonts.
			NormalizeCharacters();
			ApplyCategoryOffsets();
			ApplyFallbackFonts(resolver);
			ApplyBidiLayout(baseLevel, markTrailing);

			ComputeFontSizes();
			ApplyAdjustments();
			ComputeKerning();
			InitBaselineShifts();
			InitWordSpacings();
			InitHorizontalScales();
			InitCharSpacings();
			InitJustifyModes();
			
            // The root cursor takes the line start, and each cursor handed out earlier is moved to
            // the enumerator position with its index as the walk reaches it.
            var cursor = new TextEnumerator(Glyphs.GetStart());
			rootCursor.Set(cursor);
			while (cursor.MoveNext(null, 0xFFFF))
			{
				if (cursors[cursor.Index] != null)
					cursors[cursor.Index].Set(cursor);
			}

			return Glyphs;
		}

		/// <summary>
		/// Same steps as the FontResolver overload, except that fonts come from ChooseFont with a
		/// FontSpec built from the descriptor, and the default font comes from Config.DefaultFont.
		/// </summary>
		internal void ApplyFallbackFonts(Dalronia.Fonts.Callbacks.FontResolver options)
		{
			ApplySmallCaps();
			Font font;
			FontDescriptor descriptor;
			int value;
			System.Collections.Generic.SortedList<double, Font> fallbacks;
			for (int i = 0; i < Infos.Count; i++)
			{
				if ((Infos.Items[i].Flags &
					(TextOptions.Break | TextOptions.Hidden)) == 0
				)
				{
					descriptor = Styles[i].FontDescriptor;
					value = Infos.Items[i].CodePoint;

					if (descriptor.Families[0].IsUriBased)
					{
						font = ((UriFontFamily)(descriptor.Families[0])).Font.Derive(
							new FontSpec(descriptor.Families, descriptor.Weight, descriptor.Style,
							descriptor.Size, FontWidth.Normal, FontQuality.Normal, false),
							new Dalronia.Publisher.Configuration.FontSettings()
						);
					}
					else
					{
						if (!descriptor.cachedFonts.TryGetValue(value, out font))
						{
							if (descriptor.sizedFonts.TryGetValue((int)Infos.Items[i].Category.CharSet, out fallbacks))
							{
								foreach (var fallback in fallbacks.Values)
								{
									if (fallback.HasGlyph(value))
									{
										font = fallback;
										descriptor.cachedFonts.Set(value, font);
										break;
									}
								}
							}
							if (font == null)
							{
								double afterpx;
								font = options.ChooseFont(new FontSpec(descriptor.Families, descriptor.Weight, descriptor.Style, descriptor.Size, FontWidth.Normal, FontQuality.Normal, false), value, out afterpx);
								if (font != null)
								{
									descriptor.cachedFonts.Set(value, font);
									descriptor.CacheFont(Infos.Items[i].Category.CharSet, font, afterpx);
								}
							}
						}
					}

					if (font == null)
					{
						double metricresolution;
						Infos.Items[i].Glyph = options.ChooseFont(
							new FontSpec(options.Config.DefaultFont),
							0,
							out metricresolution
						).GetGlyphCell(0);
					}
					else
					{
						int joining = 3;
						if (i == 0 || Infos.Items[i - 1].CodePoint == ' ' || Infos.Items[i - 1].CodePoint == '·' || ArabicShaping.GetJoiningType(Infos.Items[i - 1].CodePoint) < 1) joining--;
						if (i == Infos.Count - 1 || Infos.Items[i + 1].CodePoint == ' ' || Infos.Items[i + 1].CodePoint == '·') joining -= 2;
						int icpGlyph = ArabicShaping.GetPresentationForm(value, joining);
						if (icpGlyph == 0 || i > 0 && ArabicShaping.GetJoiningType(Infos.Items[i].CodePoint) < 1 && ArabicShaping.GetJoiningType(Infos.Items[i - 1].CodePoint) < 1) icpGlyph = value;
						Infos.Items[i].Glyph = font.GetGlyphCell(font.Encoding.GetCodeByUnicode(icpGlyph));
						if (font.Encoding.HasSymbolTable())
						{
							Infos.Items[i].Flags |= TextOptions.SymbolEncoding;
						}
					}
				}
			}
		}

		public void AppendText(string text, TextStyle descriptor)
		{
			// lastStyle is set even when text is empty, so a later Build still produces a line.
			lastStyle = descriptor;
			for (int i = 0; i < text.Length; i++)
			{
				int ch = text[i];
                if (ch >= HighSurrogateStart && ch <= LowSurrogateEnd)
                {
                    // A lone low surrogate, or a high surrogate at the end of the string, throws;
                    // characters added before the bad one stay in the lists.
                    if (ch >= LowSurrogateStart || text.Length == i + 1)
                    {
                        throw new Exception("Invalid surrogate");
                    }
                    i++;
                    char lowSurrogate = text[i];
                    if (lowSurrogate >= LowSurrogateStart && lowSurrogate <= LowSurrogateEnd)
                    {
                        AddCharacter((ch << 10) + lowSurrogate - SurrogateOffset, descriptor);
                    }
                    else
                    {
                        throw new Exception("Invalid surrogate");
                    }
                }
                else
                {
                    AddCharacter(ch, descriptor);
                }
			}
		}



		/// <summary>
		/// Same pipeline as the other Build; only the resolver type, and with it the
		/// ApplyFallbackFonts overload, differs.
		/// </summary>
		public TextLine Build(int baseLevel, bool markTrailing, FontResolver resolver)
		{
			if (Infos.Count == 0)
			{
				if (lastStyle == null) return null;
				AddCharacter(' ', lastStyle);
			}
			
			NormalizeCharacters();
			ApplyCategoryOffsets();
			ApplyFallbackFonts(resolver);
			ApplyBidiLayout(baseLevel, markTrailing);

			ComputeFontSizes();
			ApplyAdjustments();
			ComputeKerning();
			InitBaselineShifts();
			InitWordSpacings();
			InitHorizontalScales();
			InitCharSpacings();
			InitJustifyModes();
			
            var cursor = new TextEnumerator(Glyphs.GetStart());
			rootCursor.Set(cursor);
			while (cursor.MoveNext(null, 0xFFFF))
			{
				if (cursors[cursor.Index] != null)
					cursors[cursor.Index].Set(cursor);
			}

			return Glyphs;
		}

		public void Clear()
		{
			// Only the parallel lists are emptied; lastStyle, rootCursor and GlyphMapping are
			// kept, so a Build with no new text yields a space in the previous style.
			Infos.Clear();
			Styles.Clear();
			cursors.Clear();
		}
	}

	internal partial struct TextRange
	{
		public System.Collections.Generic.IEnumerable<TextCursorAdapter> Segments
		{
			get
			{
				// Segments reposition the line's single shared adapter, so starting a second
				// enumeration moves the first one as well.
				startCursor.Line.Adapter.SetCursor(startCursor);
				return new EnumeratorWrapper<TextCursorAdapter>(new RangeEnumerator(startCursor.Line.Adapter));
			}
		}


		/// <summary>
		/// Current is always the adapter object itself, advanced in place by MoveNext, so each
		/// segment must be read before the next step.
		/// </summary>
		public struct RangeEnumerator : System.Collections.Generic.IEnumerator<TextCursorAdapter>
		{
			private readonly TextCursorAdapter adapter;

			internal RangeEnumerator(TextCursorAdapter adapter)
			{
				this.adapter = adapter;
			}

			#region IEnumerator<TextCursorAdapter> Members

			public TextCursorAdapter Current
			{
				get { return adapter; }
			}

			#endregion

			#region IDisposable Members

			void System.IDisposable.Dispose()
			{
			}

			#endregion

			#region IEnumerator Members

			public bool MoveNext()
			{
				return adapter.MoveNext();
			}

			/// <summary>
			/// Reset moves the adapter back to the start cursor of its source range.
			/// </summary>
			public void Reset()
			{
				adapter.SetCursor(adapter.source.startCursor);
			}

			object System.Collections.IEnumerator.Current
			{
				get { return adapter; }
			}

			#endregion
		}
	}
}
