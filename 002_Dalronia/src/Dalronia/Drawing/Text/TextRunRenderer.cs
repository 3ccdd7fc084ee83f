/*
 * Splits a TextGraphic's visible characters into runs that share a font and text parameters, and
 * hands each finished run, with the current matrix, to the RunDrawn handlers. DrawText walks a
 * FilteredCursor over the text. InitializeState seeds the per-run parameter lists from the flags,
 * the Update methods record parameter changes, and Flush emits the run and resets it. All of these
 * methods share one reused RunState and the matrix field. Each bit in the flags (2 size, 4
 * advance, 8 kerning, 16 word spacing, 32 letter spacing, 64 offset, 128 scale) marks a parameter
 * kept as a single entry, and the same bits in an element's GrowFlags mark which parameter changes
 * there.
 */
using System;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Publisher.Graphics;
using Dalronia.Text;
using Dalronia.Fonts;

using System.Collections.Generic;
using System.Text;

namespace Dalronia.Drawing.Text
{
	using SideNames = Dalronia.Formatting.Layout.Direction;

	/// <summary>
	///     Средство отрисовки строк.
	/// </summary>
	public class TextRunRenderer
	{
		/// <summary>
		///     Проверка допустим-ли шрифт вывода.
		/// </summary>
		/// <param name="font"></param>
		/// <returns></returns>
		public delegate bool FontPredicate(Font font);

		/// <summary>
		/// Set once in the constructor. When true, bold glyphs without a subset selection get one
		/// as they are added to the run.
		/// </summary>
		private readonly bool useFullLatinWidth;
		private Matrix2 matrix;
		private Side alignment; 

		/// <summary>
		/// Set just before a forced Flush and cleared after the element's updates, so the first
		/// change in a new run clears that list instead of appending to the previous run's values.
		/// </summary>
		private bool isNewRun;
		/// <summary>
		/// Each fixed flag is reassigned from the call's flags in InitializeState and makes the
		/// matching Update method overwrite entry 0 instead of growing the list.
		/// </summary>
		private bool fixedSize = true;
		private bool fixedKerning;
		private bool fixedWordSpacing;
		private bool fixedLetterSpacing;
		private bool fixedAdvance;
		private bool fixedScale;
		private bool fixedOffset;
		private FontPredicate fontFilter;
		private RunDrawHandler runDrawn;
		/// <summary>
		/// One instance is reused for every run; Flush clears the text, glyphs and width but leaves
		/// most parameter lists for the Update methods to reset.
		/// </summary>
		private readonly RunState state = new RunState();

		/// <summary>
		///     Создаёт средство отрисовки.
		/// </summary>
		/// <param name="useFullLatinWidth">Флаг: <c>true</c> если необходимо учитывать полную ширину латинских букв.</param>
		public TextRunRenderer(bool useFullLatinWidth)
		{
			this.useFullLatinWidth = useFullLatinWidth;
		}

		/// <summary>
		///     Событие, вызываемое перед выводом пробела. Если метод возвращает
		///     <c>true</c>, пробел выводится как часть строки, в противном случае
		///     строка завершается и пробел выводится вне строки.
		/// </summary>
		public event FontPredicate FontFilter
		{
			add { fontFilter += value; }
			remove { fontFilter -= value; }
		}

		/// <summary>
		///     Событие, возникающее для отрисовки текущей строки.
		/// </summary>
		public event RunDrawHandler RunDrawn
		{
			add { runDrawn += value; }
			remove { runDrawn -= value; }
		}

		/// <summary>
		///     Выводит текст.
		/// </summary>
		/// <param name="graphic">Текст.</param>
		/// <param name="flags">Флаги вывода.</param>
		public void DrawText(TextGraphic graphic, int flags)
		{
			// The alignment is taken before the empty-text return, so it always reflects the last
			// graphic passed in.
			alignment = SideNames.Create(0, graphic.Layout).End;
			if (graphic.Text.IsEmpty)
				return;
			
			var cursor = new FilteredCursor(graphic.Text.Start);
			// Must run before the loop: Flush and the width sum read Sizes and Advances, which
			// InitializeState seeds.
			InitializeState(flags, cursor);
			// Any layout other than horizontal flushes before every element, so each character
			// becomes its own run.
			var hasByteChange = graphic.Layout != PathCommandKind.Horizontal;
			// Advance changes are taken out of the split test below; under a fixed advance they
			// split through flag2 instead.
			flags &= ~4;
			var splitAfterSpace = false;
			matrix = graphic.Transform;
			var flag2 = false;
			// Each step yields one element; hidden or unstyled elements are skipped without
			// touching the run.
			while (cursor.MoveNext(graphic.Text.end, 65535))
			{
				var element = cursor.Element;
				if ((element.Style == null || (element.Flags & TextFlags.Hidden) != 0))
					continue;

				var changes = element.GrowFlags;

				// A space accepted by the font filter in the previous step ends its run here, so
				// the space stays the last character of that run.
				if (splitAfterSpace)
				{
					isNewRun = true;
					Flush();
				}
				splitAfterSpace = false;
				// A change in any parameter marked fixed in the flags starts a new run, since one
				// run can hold only one value of it.
				if (((changes & flags) != 0 || flag2) || hasByteChange)
				{
					isNewRun = true;
					Flush();
				}
				// Under a fixed advance, a change to a nonzero advance makes every following
				// element flush until an advance change back to zero.
				if (fixedAdvance && (changes & 4) != 0)
					flag2 = cursor.Advance != 0;
				if (fontFilter != null && cursor.WordSpacing != 0 && element.Character == 32 && fontFilter(element.Style.font))
					splitAfterSpace = true;
				// Flush comes before the font is replaced, so the emitted run carries the font its
				// glyphs were measured with.
				if (!element.Style.font.Equals(state.CurrentFont))
				{
					Flush();
					state.CurrentFont = element.Style.font;
				}
				if (changes != 0)
				{
					// Each handled bit is cleared with XOR, so the nested checks skip the rest
					// once no change bits remain.
					if ((changes & 4) != 0)
					{
						UpdateAdvances(cursor);
						changes ^= 4;
					}
					if (changes != 0)
					{
						if ((changes & 2) != 0)
						{
							UpdateSizes(cursor);
							changes ^= 2;
						}
						if ((changes & 16) != 0)
						{
							UpdateWordSpacings(cursor);
							changes ^= 16;
						}
						if ((changes & 32) != 0)
						{
							UpdateLetterSpacings(cursor);
							changes ^= 32;
						}
						if (changes != 0)
						{
							if ((changes & 8) != 0)
								UpdateKerning(cursor);
							if((changes & 64) != 0)
								UpdateOffsets(cursor);
							if ((changes & 128) != 0)
								UpdateScales(cursor);
						}
					}
				}
				isNewRun = false;
				var text = state.Text;
				text.Append((char)element.Character);
				if (useFullLatinWidth && element.Style.Selection == -1 && element.Style.Font.IsBold)
					element.Style.Selection = element.Style.font.GetSubsetIndex(element.Style.glyphIndex);
				state.Glyphs.Add(element.Style);
				// Adds (last size × (glyph width + last advance) + letter spacing) × scale. For
				// example, size 12, width 0.5, advance 0, letter spacing 1 and scale 1 add 7.
				state.width += (state.Sizes[state.Sizes.Count - 1] * (element.Style.Width(SideNames.Default) + ((state.Advances.Count > 0) ? state.Advances[state.Advances.Count - 1] : 0)) + cursor.LetterSpacing) * cursor.Scale;
				if (element.Character == 32)
					state.width += cursor.WordSpacing * cursor.Scale;
				// A soft hyphen adds a '-' with the font's glyph for U+002D. Its width uses size
				// and letter spacing but no advance.
				if ((element.Flags & TextFlags.SoftHyphen) != 0)
				{
					text.Append('-');
					var index = element.Style.font.Encoding.GetCodeByUnicode(0x2d);
					var glyph = element.Style.font.GetGlyphCell(index);
					if (useFullLatinWidth && glyph.Selection == -1 && glyph.Font.IsBold)
						glyph.Selection = element.Style.font.GetSubsetIndex(index);
					state.Glyphs.Add(glyph);
					state.width += (state.Sizes[state.Sizes.Count - 1] * glyph.Width(SideNames.Default) + cursor.LetterSpacing) * cursor.Scale;
				}
			}
			// Emits whatever run remains after the last element; Flush does nothing if it is
			// empty.
			Flush();
		}

		private void InitializeState(int flags, TextCursor cursor)
		{
			// A status of -2 seeds every list with neutral values: 0, a scale of 1 and a null
			// offset.
			var empty = cursor.Status == -2;
			if (fixedSize = (flags & 2) != 0)
			{
				state.Sizes.Clear();
				state.Sizes.Add(empty ? 0 : cursor.FontSize);
			}
			// The count check keeps a fixed list at one entry across repeated DrawText calls
			// instead of adding a second one.
			if ((fixedKerning = (flags & 8) != 0) && state.Kerning.Count != 1)
				state.Kerning.Add(empty ? 0 : cursor.Kerning);
			// Word spacing is also kept as a single entry whenever a font filter is attached,
			// matching UpdateWordSpacings.
			if ((fixedWordSpacing = (flags & 16) != 0) || fontFilter != null)
			{
				if (state.WordSpacings.Count != 1)
					state.WordSpacings.Add(empty ? 0 : cursor.WordSpacing);
			}
			if (fixedLetterSpacing = (flags & 32) != 0)
			{
				if (state.LetterSpacings.Count != 1) 
				{
					state.LetterSpacings.Add(empty ? 0 : cursor.LetterSpacing);
				} 
				else 
				{
					state.LetterSpacings[0] = empty ? 0 : cursor.LetterSpacing;
				}
			}
			if (fixedAdvance = (flags & 4) != 0)
			{
				if (state.Advances.Count != 1)
					state.Advances.Add(empty ? 0 : cursor.Advance);
			}
			else
			{
				// Without a fixed advance the list restarts with the cursor's current advance,
				// giving the first character an entry.
				state.Advances.Clear();
				state.Advances.Add(empty ? 0 : cursor.Advance);
			}
			if ((fixedScale = (flags & 0x80) != 0) && state.Scales.Count != 1)
				state.Scales.Add(empty ? 1 : cursor.Scale);
			if ((fixedOffset = (flags & 0x40) != 0) && state.Offsets.Count != 1)
				state.Offsets.Add(empty ? null : cursor.Offset);
		}
		private void Flush() 
		{
			if (state.Text.Length == 0)
				return;
			// A left alignment moves the matrix by the run's width before the handlers draw, and a
			// right alignment moves it after.
			if (alignment == Side.Left)
			{
				var point = SideHelper.ToPoint(alignment, state.width);
				matrix = matrix.Multiply(1, 0, 0, 1, point.X, point.Y);
			}
			if (runDrawn != null)
				runDrawn(matrix, state);
			
			if (alignment == Side.Right)
			{
				var point = SideHelper.ToPoint(alignment, state.width);
				matrix = matrix.Multiply(1, 0, 0, 1, point.X, point.Y);
			}

			// Only text, glyphs and width are reset here. Advances are cleared unless fixed, and
			// other lists are reset by the next change in a new run.
			state.Text.Length = 0;
			state.Glyphs.Clear();
			state.width = 0;
			if (!fixedAdvance)
				state.Advances.Clear();
		}
		private void UpdateOffsets(FilteredCursor cursor)
		{
			var offset = cursor.Offset;
			if (fixedOffset)
				state.Offsets[0] = offset;
			else 
			{
				if (isNewRun)
					state.Offsets.Clear();
				state.Offsets.Add(offset);
			}
		}
		private void UpdateScales(FilteredCursor cursor)
		{
			var scale = cursor.Scale;
			if (fixedScale)
				state.Scales[0] = scale;
			else 
			{
				if (isNewRun)
					state.Scales.Clear();
				state.Scales.Add(scale);
			}
		}
		private void UpdateLetterSpacings(FilteredCursor cursor)
		{
			var letterSpacing = cursor.LetterSpacing;
			if (fixedLetterSpacing)
				state.LetterSpacings[0] = letterSpacing;
			else 
			{
				if (isNewRun)
					state.LetterSpacings.Clear();
				state.LetterSpacings.Add(letterSpacing);
			}
		}
		private void UpdateWordSpacings(FilteredCursor cursor)
		{
			var wordSpacing = cursor.WordSpacing;
			if (fixedWordSpacing || fontFilter != null)
				state.WordSpacings[0] = wordSpacing;
			else 
			{
				if (isNewRun)
					state.WordSpacings.Clear();
				state.WordSpacings.Add(wordSpacing);
			}
		}
		private void UpdateAdvances(FilteredCursor cursor)
		{
			var advance = cursor.Advance;
			if (fixedAdvance)
			{
				state.Advances[0] = advance;
			}
			else
			{
				// Pads Advances with the last value so every character already in the run has an
				// entry. Entry Text.Length then holds the advance for the next character. For
				// example, with 3 characters and [a], the list becomes [a, a, a] and then gets the
				// new value as entry 3.
				if (state.Advances.Count < state.Text.Length)
				{
					double previousValue;
					if (state.Advances.Count == 0)
						previousValue = cursor.Advance;
					else
						previousValue = state.Advances[state.Advances.Count - 1];

					for (var i = state.Advances.Count; i < state.Text.Length; i++)
						state.Advances.Add(previousValue);
				}
				// If the next character's slot is already filled, it is overwritten, so two
				// changes before one character keep only the later value.
				if (state.Advances.Count == state.Text.Length + 1)
					state.Advances[state.Advances.Count - 1] = advance;
				else
					state.Advances.Add(advance);
			}
		}
		private void UpdateSizes(FilteredCursor cursor)
		{
			var num = cursor.FontSize;
			if (fixedSize)
				state.Sizes[0] = num;
			else 
			{
				if (isNewRun)
					state.Sizes.Clear();
				state.Sizes.Add(num);
			}
		}
		private void UpdateKerning(FilteredCursor cursor)
		{
			var kerning = cursor.Kerning;
			if (fixedKerning)
				state.Kerning[0] = kerning;
			else 
			{
				if (isNewRun)
					state.Kerning.Clear();
				state.Kerning.Add(kerning);
			}
		}

		/// <summary>
		///     Представляет состояние строки при выводе на поверхность рисования.
		/// </summary>
		public class RunState
		{
			/// <summary>
			///     Ширина строки в тысячных долях высоты текста.
			/// </summary>
			public double width;
			/// <summary>
			///     Шрифт.
			/// </summary>
			public Font CurrentFont;
			/// <summary>
			///     Кегли с учётом наложенных преобразований.
			/// </summary>
			public List<double> Sizes = new List<double>();
			/// <summary>
			///     Толщины линий с учётом наложенных преобразований.
			/// </summary>
			public List<double> Kerning = new List<double>();
			/// <summary>
			///     Дополнительные смещения формаций с учётом наложенных преобразований.
			/// </summary>
			public List<double> WordSpacings = new List<double>();
			/// <summary>
			///     Дополнительные смещения букв с учётом наложенных преобразований.
			/// </summary>
			public List<double> LetterSpacings = new List<double>();
			/// <summary>
			///     Дополнительные смещения глифов с учётом наложенных преобразований.
			/// </summary>
			public List<double> Advances = new List<double>();
			/// <summary>
			///     Кегли по горизонтальной оси с учётом наложенных преобразований.
			/// </summary>
			public List<double> Scales = new List<double>();
			/// <summary>
			///     Символы.
			/// </summary>
			public List<GlyphLayout> Glyphs = new List<GlyphLayout>();
			/// <summary>
			///     Цвета закраски букв.
			/// </summary>
			public List<SideNames> Offsets = new List<SideNames>();
			/// <summary>
			///     Символы строки.
			/// </summary>
			public readonly FormatBuilder Text = new FormatBuilder();
		}

		/// <summary>
		///     Делегат, вызываемый для отрисовки строки.
		/// </summary>
		public delegate void RunDrawHandler(Matrix2 matrix, RunState state);
	}
}
