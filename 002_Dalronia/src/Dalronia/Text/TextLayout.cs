/*
 * Collects characters and per-character formats through AppendText, then Layout runs them through
 * a fixed pipeline into the shared TextBuffer. The pipeline hides or rewrites whitespace and
 * separators, applies the Unicode classification, level and reorder steps, shifts letter case,
 * resolves a font glyph for each element, then builds the per-element size and kerning runs.
 * glyphs, propertyList and cursors are parallel lists kept aligned by index. Each run list in the
 * buffer gains an entry only where its value changes, and a GrowFlags bit on the element marks
 * where that entry starts.
 */
using System;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Fonts;
using Dalronia.Fonts.Callbacks;

namespace Dalronia.Text {
	using SideNames = Dalronia.Formatting.Layout.Direction;

	public class TextLayout {
		private const char HighSurrogateStart = '\uD800';
		/// <summary>
		/// AppendText rejects any high surrogate from this value up to HighSurrogateEnd.
		/// </summary>
		private const char PrivateHighSurrogateStart = '\uDB80';
		private const char HighSurrogateEnd = '\uDBFF';
		private const char LowSurrogateStart = '\uDC00';
		private const char LowSurrogateEnd = '\uDFFF';

		/// <summary>
		/// Folds both surrogate bases and the 0x10000 plane offset into one constant, so a code
		/// point is (high &lt;&lt; 10) + low - SurrogateOffset; for example high 0xD83D and low
		/// 0xDE00 give 0x10000 + 0x3D * 0x400 + 0x200 = 0x1F600.
		/// </summary>
		private const int SurrogateOffset = (HighSurrogateStart << 10) + LowSurrogateStart - 0x10000;

		/// <summary>
		/// Cursor with index -2, used by the Cursor getter and GetCursor when no element slot
		/// applies.
		/// </summary>
		private TextCursor cursor;
		public TextBuffer Buffer;

		private ChainedDictionary<int, Unicode.FallbackEntry> fallbackFonts;

		protected GrowableList<TextBuffer.TextElement> glyphs = new GrowableList<TextBuffer.TextElement>();
		protected List<TextFormat> propertyList = new List<TextFormat>();
		/// <summary>
		/// One slot per stored element, null until a cursor is requested for it; Layout repositions
		/// only the non-null slots.
		/// </summary>
		private readonly List<TextCursor> cursors = new List<TextCursor>();

		private TextFormat lastFormat;

		public TextLayout() {
			glyphs = new GrowableList<TextBuffer.TextElement>();
			Buffer = new TextBuffer(glyphs);
		}

		/// <summary>
		/// With no elements this returns the standalone cursor, creating it if needed; otherwise it
		/// lazily creates the cursor for the last element's slot.
		/// </summary>
		public TextCursor Cursor {
			get {
				if (cursors.Count == 0) {
					return cursor ?? (cursor = new TextCursor(-2, null));
				}
				return cursors[cursors.Count - 1] ?? (cursors[cursors.Count - 1] = new TextCursor(cursors.Count - 1, null));
			}
		}

		/// <summary>
		/// Index -2 maps to the standalone cursor and any other index must be a valid slot; a clone
		/// of the source is stored only when the slot is empty, so an existing cursor is returned
		/// unchanged.
		/// </summary>
		public TextCursor GetCursor(FilteredCursor source) {
			if (source.Index == -2) {
				if (cursor == null) {
					cursor = source.Clone();
				}
				return cursor;
			}
			if (cursors[source.Index] == null) {
				cursors[source.Index] = source.Clone();
			}
			return cursors[source.Index];
		}

		/// <summary>
		/// U+00AD is never stored: it only flags the preceding element as a soft-hyphen point and
		/// is dropped when nothing precedes it. Every other character is appended to all three
		/// parallel lists so their indexes stay aligned.
		/// </summary>
		private void AddCharacter(int character, TextFormat format) {
			var element = new TextBuffer.TextElement(character);
			switch (character) {
				case 0xad:
					if (glyphs.Count > 0) {
						glyphs.Items[glyphs.LastIndex()].Flags |= TextFlags.SoftHyphen;
					}
					return;
				default:
					glyphs.Add(element);
					propertyList.Add(format);
					cursors.Add(null);
					return;
			}
		}

		/// <summary>
		/// Two passes over the visible elements: the forward pass turns tabs into spaces under
		/// Preserve, hides all whitespace under Ignore, and hides whitespace that follows a
		/// separator; the backward pass hides whitespace that precedes a separator.
		/// </summary>
		private void CollapseLineBreaks() {
			LineBreakKind kind;
			bool afterSeparator = false;
			{
				int index;
				for (index = 0; index < glyphs.Count; ++index) {
					if (glyphs.Items[index].IsHidden) {
						continue;
					}
					int character = glyphs.Items[index].Character;
					kind = propertyList[index].Decoration;
					switch (kind) {
						case LineBreakKind.Preserve:
							if (character == 0x9) {
								glyphs.Items[index].Character = 0x20;
							}
							break;
						case LineBreakKind.Ignore:
							if (CharacterData.IsWhiteSpace(character)) {
								glyphs.Items[index].IsHidden = true;
							}
							break;
						case LineBreakKind.IgnoreAfterSeparator:
						case LineBreakKind.IgnoreAroundSeparator:
							if (afterSeparator && CharacterData.IsWhiteSpace(character)) {
								glyphs.Items[index].IsHidden = true;
							}
							break;
					}
					// Only visible characters update the flag, so a run of hidden whitespace does
					// not break the link between a separator and what follows it.
					if (!glyphs.Items[index].IsHidden) {
						afterSeparator = CharacterData.IsSeparator(character);
					}
				}
			}
			// Reset so the backward pass starts without a separator to its right.
			afterSeparator = false;
			{
				for (int index = glyphs.Count - 1; index >= 0; --index) {
					if (glyphs.Items[index].IsHidden) {
						continue;
					}
					kind = propertyList[index].Decoration;
					switch (kind) {
						case LineBreakKind.IgnoreBeforeSeparator:
						case LineBreakKind.IgnoreAroundSeparator:
							if (afterSeparator && CharacterData.IsWhiteSpace(glyphs.Items[index].Character)) {
								glyphs.Items[index].IsHidden = true;
							}
							break;
					}
					if (!glyphs.Items[index].IsHidden) {
						afterSeparator = CharacterData.IsSeparator(glyphs.Items[index].Character);
					}
				}
			}
		}

		/// <summary>
		/// For each visible separator the format's Script value decides: hide it, mark it skipped
		/// so later steps that test Skipped pass over it, or rewrite it as a space or U+200B; any
		/// other value leaves it as is.
		/// </summary>
		private void ProcessSeparators() {
			for (int index = 0; index < glyphs.Count; index++) {
				if (!glyphs.Items[index].IsHidden && CharacterData.IsSeparator(glyphs.Items[index].Character)) {
					HyphenKind kind = propertyList[index].Script;
					switch (kind) {
						case HyphenKind.Ignore:
							glyphs.Items[index].IsHidden = true;
							break;
						case HyphenKind.Preserve:
							glyphs.Items[index].IsSkipped = true;
							break;
						case HyphenKind.TreatAsSpace:
							glyphs.Items[index].Character = 0x20;
							break;
						case HyphenKind.TreatAsZeroWidthSpace:
							glyphs.Items[index].Character = 0x200B;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Hides a whitespace character that follows visible whitespace when its format enables
		/// collapsing; the flag is set even for a space hidden here, so a run of three spaces keeps
		/// only the first.
		/// </summary>
		private void CollapseWhiteSpace() {
			int index = 0;
			bool afterSpace = false;
			for (; index < glyphs.Count; index++) {
				bool collapse = propertyList[index].IsScriptActive;
				if (glyphs.Items[index].IsHidden) {
					continue;
				}
				if (CharacterData.IsWhiteSpace(glyphs.Items[index].Character)) {
					if (afterSpace && collapse) {
						glyphs.Items[index].IsHidden = true;
					}
					afterSpace = true;
				} else {
					afterSpace = false;
				}
			}
		}

		/// <summary>
		/// For visible characters in a Condensed font whose category has a lower offset but no
		/// upper offset, shifts the character by the lower offset and flags it Condensed, which
		/// ComputeAdvances later reads to shrink the size.
		/// </summary>
		private void ApplyCondensedCase() {
			for (int index = 0; index < glyphs.Count; index++) {
				if ((glyphs.Items[index].Flags & (TextFlags.Skipped | TextFlags.Hidden)) != 0 || propertyList[index].Font.Stretch != FontWidth.Condensed) {
					continue;
				}
				CharacterData data = glyphs.Items[index].Category;
				if (data.UpperOffset == 0 && data.LowerOffset != 0) {
					glyphs.Items[index].Character += data.LowerOffset;
					glyphs.Items[index].Flags |= TextFlags.Condensed;
				}
			}
		}

		/// <summary>
		/// Each Init method starts one run list with a single default entry and sets its own
		/// GrowFlags bit on the first element; spacing starts at 1, the others at 0 or Default.
		/// </summary>
		private void InitDescents() {
			Buffer.Descents = new GrowableList<double>();
			Buffer.Descents.Add(0d);
			Buffer.Elements.Items[Buffer.Elements.FirstIndex()].GrowFlags |= 0x10;
		}

		private void InitLeadings() {
			Buffer.Leadings = new GrowableList<double>();
			Buffer.Leadings.Add(0d);
			Buffer.Elements.Items[Buffer.Elements.FirstIndex()].GrowFlags |= 0x20;
		}

		private void InitSpacings() {
			Buffer.Spacings = new GrowableList<double>();
			Buffer.Spacings.Add(1d);
			Buffer.Elements.Items[Buffer.Elements.FirstIndex()].GrowFlags |= 0x80;
		}

		private void InitBaselines() {
			Buffer.Baselines = new GrowableList<double>();
			Buffer.Baselines.Add(0d);
			Buffer.Elements.Items[Buffer.Elements.FirstIndex()].GrowFlags |= 0x8;
		}

		private void InitStyles() {
			Buffer.Styles = new GrowableList<SideNames>();
			Buffer.Styles.Add(SideNames.Default);
			Buffer.Elements.Items[Buffer.Elements.FirstIndex()].GrowFlags |= 0x40;
		}

		/// <summary>
		/// Hidden and skipped elements keep the size carried from the previous element (10 before
		/// any), so they never start a new run; an entry with bit 0x2 is added only when the size
		/// changes.
		/// </summary>
		private void ComputeAdvances() {
			GrowableList<double> advances = Buffer.Advances = new GrowableList<double>();
			double size = 10d;
			int index;
			Font font;
			for (index = 0; index < glyphs.Count; index++) {
				if ((glyphs.Items[index].Flags & (TextFlags.Skipped | TextFlags.Hidden)) == 0) {
					size = propertyList[index].Size;
					font = glyphs.Items[index].Style.Font;
					if ((glyphs.Items[index].Flags & TextFlags.Condensed) != 0) {
						// Shrinks the size but keeps it at least 6 and never above the original:
						// 12 gives 10, 7 gives 6, and 5 stays 5.
						size = System.Math.Min(System.Math.Max(AdjustFontSize(size), 6), size);
					}
					if (propertyList[index].Spacing > 0) {
						// A positive Spacing rescales the size by Spacing * UnitsPerEm / XHeight
						// of the glyph's font.
						size *= (double) (propertyList[index].Spacing * font.UnitsPerEm / font.XHeight);
					}
					switch (propertyList[index].Font.Kind) {
						case FontQuality.Superscript:
							size *= (double) font.CharMap.SuperscriptSize / font.UnitsPerEm;
							break;
						case FontQuality.Subscript:
							size *= (double) font.CharMap.SubscriptSize / font.UnitsPerEm;
							break;
					}
				}
				if (advances.Count != 0 && advances[advances.LastIndex()] == size) {
					continue;
				}
				advances.Add(size);
				glyphs.Items[index].GrowFlags |= 0x2;
			}
		}

		/// <summary>
		/// Default shrink for condensed glyphs; ComputeAdvances still clamps the result.
		/// </summary>
		protected virtual double AdjustFontSize(double size) {
			return size - 2;
		}

		/// <summary>
		/// Builds the Heights runs from pair kerning, each value being the font's pair code divided
		/// by UnitsPerEm. previousIndex of -2 means no visible element has been seen yet.
		/// </summary>
		private void ApplyKerning() {
			GrowableList<double> heights = Buffer.Heights = new GrowableList<double>();
			heights.Add(0d);
			glyphs.Items[glyphs.FirstIndex()].GrowFlags |= 0x4;
			int index = -2;
			int previousIndex = -2;
			double kerning;
			var currentKerning = 0d;
			TextBuffer.TextElement element;
			TextBuffer.TextElement previous = default(TextBuffer.TextElement);
			Font font;
			while ((index = glyphs.NextIndex(index)) != -1) {
				element = glyphs.Items[index];
				if ((element.Flags & (TextFlags.Skipped | TextFlags.Hidden)) != 0) {
					continue;
				}
				if (previousIndex != -2) {
					// Kerning is applied only between visible neighbours of the same font with
					// a resolved font. Otherwise an open non-zero run is closed by a 0 entry.
					if (element.Style.Font == previous.Style.Font && element.Style.Font != null && propertyList[previousIndex].IsAutoLeading) {
						font = previous.Style.Font;
						kerning = (double) font.GlyphNames.LookupCode(previous.Style.GlyphIndex, element.Style.GlyphIndex) / (double) font.UnitsPerEm;
						if (currentKerning != kerning) {
							// A change at the first element overwrites the initial entry instead
							// of adding a second one there; otherwise the new run is marked on the
							// left glyph of the pair.
							if (previousIndex == glyphs.FirstIndex()) {
								heights.Items[heights.LastIndex()] = kerning;
							} else {
								heights.Add(kerning);
								glyphs.Items[previousIndex].GrowFlags |= 0x4;
							}
							currentKerning = kerning;
						}
					} else if (currentKerning != 0) {
						heights.Add(0d);
						glyphs.Items[previousIndex].GrowFlags |= 0x4;
						currentKerning = 0;
					}
				}
				previousIndex = index;
				previous = element;
			}
		}

		/// <summary>
		/// Order matters: separators rewritten as spaces are then subject to collapsing, and both
		/// steps skip what the line-break pass already hid.
		/// </summary>
		internal void NormalizeCharacters() {
			CollapseLineBreaks();
			ProcessSeparators();
			CollapseWhiteSpace();
		}

		public virtual void ApplyUnicodeRules() {
			Unicode.ApplyRules(glyphs, fallbackFonts);
		}

		internal ChainedDictionary<int, Unicode.FallbackEntry> FallbackFonts{
			set{
				fallbackFonts = value;
			}
			get{
				return fallbackFonts;
			}
		}

		/// <summary>
		/// Classification must precede the rule pass, and levels are resolved from the given base
		/// level before reordering uses the mirror option.
		/// </summary>
		internal void ApplyOptions(int level, bool mirror) {
			Unicode.Classify(glyphs);
			ApplyUnicodeRules();
			Unicode.ResolveLevels(Buffer, level);
			Unicode.Reorder(Buffer, mirror);
		}

		/// <summary>
		/// Adds the category's case offset chosen by the format's Capitalization value; Capitalize
		/// uses the title offset at word starts and the upper offset elsewhere.
		/// </summary>
		internal void ApplyCategoryShifts() {
			for (int index = 0; index < glyphs.Count; index++) {
				if ((glyphs.Items[index].Flags & (TextFlags.Skipped | TextFlags.Hidden)) != 0) {
					continue;
				}
				switch (propertyList[index].Capitalization) {
					case JustifyKind.Uppercase:
						glyphs.Items[index].Character += glyphs.Items[index].Category.UpperOffset;
						break;
					case JustifyKind.Lowercase:
						glyphs.Items[index].Character += glyphs.Items[index].Category.LowerOffset;
						break;
					case JustifyKind.Capitalize:
						if ((glyphs.Items[index].Flags & TextFlags.WordStart) != 0) {
							glyphs.Items[index].Character += glyphs.Items[index].Category.TitleOffset;
						} else {
							glyphs.Items[index].Character += glyphs.Items[index].Category.UpperOffset;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Runs the condensed case shift first, so font lookup sees the final character, then fills
		/// each visible element's Style with a glyph cell.
		/// </summary>
		internal void ResolveFonts(FontResolver resolver) {
			ApplyCondensedCase();
			{
				Font font;
				for (int index = 0; index < glyphs.Count; index++) {
					if ((glyphs.Items[index].Flags & (TextFlags.Skipped | TextFlags.Hidden)) != 0) {
						continue;
					}
					FontSpec spec = propertyList[index].Font;
					int character = glyphs.Items[index].Character;
					// A URI-based family (its own font) always wins. Otherwise the lookup goes through the
					// per-character cache, then the cached candidates for the character set, then
					// the resolver, and each success is stored for reuse.
					if (spec.Families[0].IsUriBased) {
						font = ((UriFontFamily) spec.Families[0]).Font;
					}else if (!spec.fontList.TryGetValue(character, out font)) {
						SortedList<double, Font> candidates;
						if (spec.sizeCache.TryGetValue((int) glyphs.Items[index].Category.CharSet, out candidates)) {
							foreach (Font candidate in candidates.Values) {
								if (candidate.HasGlyph(character)) {
									font = candidate;
									spec.fontList.Set(character, font);
									break;
								}
							}
						}
						if (font == null) {
							double size;
							font = resolver.ChooseFont(spec, character, out size);
							if (font != null) {
								spec.fontList.Set(character, font);
								spec.CacheFont(glyphs.Items[index].Category.CharSet, font, size);
							}
						}
					}
					double defaultSize;
					// With no font found, the element takes glyph cell 0 of the configured default
					// font.
					if (font == null) {
						glyphs.Items[index].Style =
							resolver.ChooseFont(new FontSpec(resolver.Config.DefaultFont), 0, out defaultSize).GetGlyphCell(0);
					} else {
						glyphs.Items[index].Style = font.GetGlyphCell(font.Encoding.GetCodeByUnicode(character));
					}
				}
			}
			// Advances and kerning read Style.Font, so they must run after the loop.
			ComputeAdvances();
			ApplyKerning();
		}

		/// <summary>
		/// Decodes UTF-16 into code points and throws on a high surrogate at the end of the text,
		/// one in the rejected range, or one not followed by a low surrogate; a lone low surrogate
		/// is added as its own value.
		/// </summary>
		public void AppendText(string text, TextFormat format) {
			// Remembered so Layout can lay out empty text with the last format.
			lastFormat = format;
			for (int index = 0; index < text.Length;) {
				int character = text[index];
				if (character >= HighSurrogateStart && character <= HighSurrogateEnd) {
					if (character >= PrivateHighSurrogateStart || text.Length == index + 1) {
						throw new Exception("Invalid surrogate");
					}
					index++;
					char low = text[index];
					if (low >= LowSurrogateStart && low <= LowSurrogateEnd) {
						AddCharacter((character << 10) + low - SurrogateOffset, format);
					} else {
						throw new Exception("Invalid surrogate");
					}
				} else {
					AddCharacter(character, format);
				}
				++index;
			}
		}

		/// <summary>
		/// With no elements, Layout returns null when nothing was ever appended, or else inserts
		/// one space in the last format so the buffer is never empty.
		/// </summary>
		public TextBuffer Layout(int level, bool mirror, FontResolver resolver) {
			if (glyphs.Count == 0) {
				if (lastFormat == null) {
					return null;
				}
				AddCharacter(0x20, lastFormat);
			}
			NormalizeCharacters();
			ApplyOptions(level, mirror);
			// Case shifts run after the Unicode steps and before font resolution, since the glyph
			// lookup uses the final character.
			ApplyCategoryShifts();
			ResolveFonts(resolver);
			InitDescents();
			InitLeadings();
			InitSpacings();
			InitBaselines();
			InitStyles();
			var filtered = new FilteredCursor(Buffer.CreateStartCursor());
			cursor.Set(filtered);
			// Walks the laid-out buffer and moves each requested cursor to its element's new
			// position.
			while (filtered.MoveNext(null, 65535)) {
				if (cursors[filtered.Index] != null) {
					cursors[filtered.Index].Set(filtered);
				}
			}
			return Buffer;
		}

		/// <summary>
		/// Empties only the three parallel lists; Buffer, lastFormat, the standalone cursor and the
		/// fallback fonts are kept.
		/// </summary>
		public void Clear() {
			glyphs.Clear();
			propertyList.Clear();
			cursors.Clear();
		}

	}
}
