/*
 * Lays out one row of glyphs at a time and sends them to a ContentWriter, either as text-drawing
 * operations or, for an AltGraphicsRecorder, as recorded TextShape objects. Create picks one of
 * three layouters based on the word and letter spacing. Callers then call Begin with a flow
 * orientation and start point, feed glyphs through AddItem, and finish with Flush or jump with
 * SetCenter. The two writing layouters buffer consecutive glyphs that share font, scale, rotation
 * and offset into a run, draw the run when a glyph breaks it, and advance Center along the flow by
 * the run's width. The recording layouter collects glyphs into a GlyphRun and tracks the pending
 * advance itself.
 */
using System;
using System.Collections;

using Dalronia.Core;
using Dalronia.Drawing.Document.AltXml;
using Dalronia.Drawing.Document.AltXml.Graphics;
using Dalronia.Drawing.Fonts;



namespace Dalronia.Drawing.Document
{
	/// <summary>
	/// Base type holding the shared output writer; each subclass keeps its own position,
	/// orientation and buffered glyphs.
	/// </summary>
	internal abstract class RowLayouter
	{
		/// <summary>
		/// One buffered glyph: its character code, its index into Font.Metrics, its rotation in
		/// quarter turns, its scale, the padding subtracted from its metric size, and its offset
		/// across the flow.
		/// </summary>
		private struct LayoutItem
		{
			public int CharCode;

			public int GlyphIndex;

			public byte Rotation;

			public IFont Font;

			public double Scale;

			public double Padding;

			public double Offset;

			/// <summary>
			/// Returns the scaled extent along the flow. It uses the metric width when the flow is
			/// horizontal with an even rotation or vertical with an odd one, and the metric height
			/// otherwise. For example, horizontal flow, rotation 0, scale 0.012, width 500 and
			/// padding 0 give 6; with rotation 1 the height is used instead.
			/// </summary>
			public double Width(bool vertical)
			{
				if (!(vertical ^ !(Rotation % 2 == 0)))
				{
					return Scale * (Font.Metrics[GlyphIndex].Width - Padding);
				}
				return Scale * (Font.Metrics[GlyphIndex].Height - Padding);
			}
		}

		/// <summary>
		/// Layouter for plain numeric spacing: the same word and letter spacing is set on the
		/// writer once in Begin and added after every glyph's width.
		/// </summary>
		private class SimpleRowLayouter : RowLayouter
		{
			private double wordSpacing;

			private double letterSpacing;

			private bool normalWordSpacing;

			private Point2D center;

			private Orientation orientation;

			private int count;

			/// <summary>
			/// Copy of the most recently added glyph. Flush reads the run's font, scale, rotation
			/// and offset from it, and a null Font or glyph index 65535 means nothing is buffered.
			/// </summary>
			private LayoutItem last;

			/// <summary>
			/// Glyphs of the current run, valid up to count. The callers of Flush reset count;
			/// Flush itself does not.
			/// </summary>
			private LayoutItem[] items = new LayoutItem[10];

			public SimpleRowLayouter(ContentWriter output, double wordSpacing, double letterSpacing, bool normalWordSpacing)
				: base(output)
			{
				this.letterSpacing = letterSpacing;
				this.wordSpacing = wordSpacing;
				this.normalWordSpacing = normalWordSpacing;
			}

			/// <summary>
			/// Appends a copy of item, growing the buffer to twice its length plus one when full,
			/// so capacity goes 10, 21, 43 and so on.
			/// </summary>
			private void Add(ref LayoutItem item)
			{
				LayoutItem[] grown;
				if (count >= items.Length)
				{
					grown = new LayoutItem[items.Length * 2 + 1];
					items.CopyTo(grown, 0);
					items = grown;
				}
				LayoutItem[] target = items;
				int index;
				count = index = count;
				count = index + 1;
				ref LayoutItem slot = ref target[index];
				slot = item;
			}

			/// <summary>
			/// Decides whether the next glyph continues the current run. The run ends on an empty
			/// last glyph, a different font instance, rotation, scale or offset, or a padded last
			/// glyph. It also ends after a space in a non-bold font when word spacing is not the
			/// normal one, so that space closes its own run.
			/// </summary>
			private bool CanAppend(IFont font, double scale, int rotation, double offset)
			{
				if (last.GlyphIndex == 65535 || (object)last.Font != (object)font || last.Rotation != rotation || last.Scale != scale || last.Padding != 0.0)
				{
					return false;
				}
				if (last.Offset != offset)
				{
					return false;
				}
				if (last.CharCode == 32 && last.Font != null && !last.Font.IsBold && !normalWordSpacing)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Sets the writer's word and character spacing once for the whole row; they stay in
			/// effect for every ShowText issued by Flush.
			/// </summary>
			public override void Begin(Orientation orientation, Point2D start)
			{
				this.orientation = orientation;
				center = start;
				output.SetWordSpacing(wordSpacing);
				output.SetCharacterSpacing(letterSpacing);
			}

			/// <summary>
			/// Starts a new run when CanAppend refuses, drawing the previous run first and clearing
			/// the buffer. The glyph is then stored in last and, as a copy, in the buffer.
			/// </summary>
			public override void AddItem(int charCode, int glyphIndex, byte rotation, IFont font, double scale, double padding, double offset)
			{
				bool canAppend = CanAppend(font, scale, rotation, offset);
				if (!canAppend)
				{
					Flush();
					count = 0;
				}
				last.CharCode = charCode;
				last.GlyphIndex = glyphIndex;
				last.Rotation = rotation;
				last.Font = font;
				last.Scale = scale;
				last.Padding = padding;
				last.Offset = offset;
				Add(ref last);
			}

			/// <summary>
			/// Draws the buffered run and advances center by its total width. It clears neither
			/// count nor last, so two calls without an AddItem or SetCenter between them draw the
			/// run again and move center twice.
			/// </summary>
			public override void Flush()
			{
				// Nothing has been buffered yet, as before the first AddItem.
				if (last.Font == null || last.GlyphIndex == 65535)
				{
					return;
				}
				Orientation rotated = Orientation.Rotate(orientation, last.Rotation * 90);
				// Chooses between placing each glyph at its own computed position and writing the
				// whole run with one ShowText. Proportional fonts go glyph by glyph unless the
				// rotated flow starts Right2; fixed-pitch fonts do so unless it starts Up.
				bool perGlyph = (!last.Font.IsFixedPitch) ?
					(rotated.StartDirection != FlowDirection.Right2) :
					(rotated.StartDirection != FlowDirection.Up);
				// The run origin is the current center shifted back along the rotated end vector
				// by the glyph offset.
				Point2D origin = center - rotated.EndVector * last.Offset;
				Point2D direction = rotated.StartVector;
				double advance = 0.0;
				// A rotated run is drawn under a quarter-turn rotation about center, wrapped in
				// SaveState and RestoreState so later runs are not rotated.
				if (last.Rotation != 0)
				{
					output.SaveState();
					output.ConcatMatrix(AffineMatrix.CreateRotation(last.Rotation * System.Math.PI / 2.0, center.X, center.Y));
				}
				if (perGlyph)
				{
					// One-element lists reused for every glyph; element 0 is overwritten before
					// each draw, so the initial values are only placeholders.
					ArrayList glyphs = new ArrayList();
					ArrayList codes = new ArrayList();
					glyphs.Add(last.GlyphIndex);
					codes.Add(last.CharCode);
					for (int i = 0; i < count; i++)
					{
						LayoutItem item = items[i];
						if (item.Font == null || item.GlyphIndex == 65535)
						{
							continue;
						}
						Point2D position;
						// For Right2 and Up flows a glyph starts at the advance so far; for other
						// directions it is placed at the far end of its own extent plus its scaled
						// padding.
						switch (rotated.StartDirection)
						{
						case FlowDirection.Right2:
						case FlowDirection.Up:
							position = origin + direction * advance;
							break;
						default:
							position = origin + direction * (advance + item.Width(rotated.IsVertical) + item.Padding * item.Scale);
							break;
						}
						// Side bearings shift the position, scaled by the glyph's scale: they are
						// subtracted for vertical proportional flow and added for horizontal
						// fixed-pitch flow.
						if (rotated.IsVertical && !last.Font.IsFixedPitch)
						{
							GlyphBox box = last.Font.Metrics[item.GlyphIndex];
							position.Y -= box.TopSideBearing * item.Scale;
							position.X -= box.LeftSideBearing * item.Scale;
						}
						if (rotated.IsHorizontal && last.Font.IsFixedPitch)
						{
							GlyphBox box2 = last.Font.Metrics[item.GlyphIndex];
							position.Y += box2.TopSideBearing * item.Scale;
							position.X += box2.LeftSideBearing * item.Scale;
						}
						glyphs[0] = item.Font.GetGlyphWidth(item.GlyphIndex);
						codes[0] = item.CharCode;
						// Italic fonts the document does not support draw themselves through
						// WriteGlyphs; otherwise the writer sets font and scale, moves and shows
						// the text.
						if (item.Font.IsItalic && !output.Parent.Document.IsSupported(item.Font))
						{
							item.Font.WriteGlyphs(position.X, position.Y, output, glyphs, codes, last.Scale);
						}
						else
						{
							output.SetFont(last.Font, last.Scale);
							output.MoveTextPosition(position.X, position.Y);
							output.ShowText(glyphs, codes);
						}
						// The advance grows by letter spacing plus glyph width, and a space (code
						// 32) also adds the word spacing.
						if (item.CharCode != 32)
						{
							advance += letterSpacing + item.Width(orientation.IsVertical);
						}
						else
						{
							advance += letterSpacing + wordSpacing + item.Width(orientation.IsVertical);
						}
					}
				}
				else
				{
					// Collects every glyph of the run and draws them from the origin in one call,
					// summing the same advance as the per-glyph path.
					ArrayList runGlyphs = new ArrayList();
					ArrayList runCodes = new ArrayList();
					for (int j = 0; j < count; j++)
					{
						LayoutItem runItem = items[j];
						if (runItem.Font != null && runItem.GlyphIndex != 65535)
						{
							runGlyphs.Add(runItem.Font.GetGlyphWidth(runItem.GlyphIndex));
							runCodes.Add(runItem.CharCode);
							if (runItem.CharCode != 32)
							{
								advance += letterSpacing + runItem.Width(orientation.IsVertical);
							}
							else
							{
								advance += wordSpacing + letterSpacing + runItem.Width(orientation.IsVertical);
							}
						}
					}
					if (last.Font.IsItalic && !output.Parent.Document.IsSupported(last.Font))
					{
						last.Font.WriteGlyphs(origin.X, origin.Y, output, runGlyphs, runCodes, last.Scale);
					}
					else
					{
						output.MoveTextPosition(origin.X, origin.Y);
						output.SetFont(last.Font, last.Scale);
						output.ShowText(runGlyphs, runCodes);
					}
				}
				// Center moves along the unrotated flow direction, so a rotated run still advances
				// the row in the row's own direction.
				center += orientation.StartVector * advance;
				if (last.Rotation != 0)
				{
					output.RestoreState();
				}
			}

			public override Point2D Center
			{
				get
				{
					return center;
				}
			}

			/// <summary>
			/// Draws any pending run before jumping, so no buffered glyph is placed relative to the
			/// new center.
			/// </summary>
			public override void SetCenter(Point2D center)
			{
				Flush();
				count = 0;
				this.center = center;
			}
		}

		/// <summary>
		/// Layouter used when the output is an AltGraphicsRecorder. Instead of writing text
		/// operations, it records each glyph into a GlyphRun through a cursor and adds one
		/// TextShape per run to the recorder's current group.
		/// </summary>
		private class CursorRowLayouter : RowLayouter
		{
			private AltGraphicsRecorder recorder;

			private TextShape.GlyphRun glyphs;

			private Point2D center;

			private Orientation orientation;

			private double wordSpacing;

			private double letterSpacing;

			/// <summary>
			/// Advance of the glyphs added since the last Flush; center moves by it only when Flush
			/// runs.
			/// </summary>
			private double pending;

			private TextShape.GlyphRun.Cursor current;

			/// <summary>
			/// Rotation of the glyphs in the current GlyphRun; a glyph with a different rotation
			/// forces a Flush first.
			/// </summary>
			private byte runRotation;

			public CursorRowLayouter(AltGraphicsRecorder output, double letterSpacing, double wordSpacing)
				: base(output)
			{
				recorder = output;
				glyphs = new TextShape.GlyphRun(1);
				current = new TextShape.GlyphRun.Cursor(glyphs);
				this.letterSpacing = letterSpacing;
				this.wordSpacing = wordSpacing;
			}

			public override Point2D Center
			{
				get
				{
					return center;
				}
			}

			public override void SetCenter(Point2D center)
			{
				Flush();
				this.center = center;
			}

			public override void Begin(Orientation orientation, Point2D start)
			{
				center = start;
				this.orientation = orientation;
			}

			/// <summary>
			/// Only a rotation change breaks the run; glyphs with different fonts, scales or
			/// offsets stay in one GlyphRun.
			/// </summary>
			public override void AddItem(int charCode, int glyphIndex, byte rotation, IFont font, double scale, double padding, double offset)
			{
				if (runRotation != rotation && glyphs.Length > 0)
				{
					Flush();
				}
				// The setters share one flags byte by reference; PushFlags stores it for this
				// glyph before Length is increased to count the glyph.
				byte flags = 0;
				current.SetUnicode(ref flags, charCode);
				current.SetGlyphIndex(ref flags, glyphIndex);
				// The font is stored as the recorder's resource entry for it, not as the font
				// object.
				current.SetFont(ref flags, recorder.resources[font]);
				current.SetSize(ref flags, scale);
				current.SetAdvance(ref flags, offset);
				current.SetOriginX(ref flags, padding);
				current.SetOriginY(ref flags, letterSpacing);
				current.SetSpacing(ref flags, wordSpacing);
				current.PushFlags(flags);
				glyphs.Length++;
				runRotation = rotation;
				// Same width rule as LayoutItem.Width, written inline: metric width for horizontal
				// flow with even rotation or vertical flow with odd rotation, height otherwise. A
				// space also adds the word spacing.
				if (charCode != 32)
				{
					pending += letterSpacing + scale * ((orientation.IsHorizontal ^ (rotation % 2 == 0) ? font.Metrics[glyphIndex].Height : font.Metrics[glyphIndex].Width) - padding);
				}
				else
				{
					pending += letterSpacing + wordSpacing + scale * ((orientation.IsHorizontal ^ (rotation % 2 == 0) ? font.Metrics[glyphIndex].Height : font.Metrics[glyphIndex].Width) - padding);
				}
			}

			/// <summary>
			/// Moves center past the pending glyphs, records the run as a TextShape using the
			/// recorder's current state, and starts a fresh empty GlyphRun. It runs even when no
			/// glyph was added, as when called from SetCenter.
			/// </summary>
			public override void Flush()
			{
				center += orientation.StartVector * pending;
				pending = 0.0;
				output.SetFont(null, 1.0);
				output.MoveTextPosition(center.X, center.Y);
				recorder.currentGroup.items.Add(TextShape.Create(recorder.State, recorder.resources, glyphs, runRotation, orientation));
				glyphs = new TextShape.GlyphRun(1);
				current = new TextShape.GlyphRun.Cursor(glyphs);
			}
		}

		/// <summary>
		/// Layouter for fuzzy word and letter spacing, resolved against the font size. It tracks
		/// runs of consecutive spaces, changes the writer's word spacing as such a run grows, and
		/// resets it when a non-space follows.
		/// </summary>
		private class SpacedRowLayouter : RowLayouter
		{
			private bool normalWordSpacing;

			private FuzzyNumber wordSpacing;

			private FuzzyNumber letterSpacing;

			private Orientation orientation;

			private Point2D center;

			private LayoutItem last;

			private int count;

			/// <summary>
			/// Resolved extra spacing added after every glyph.
			/// </summary>
			private double letterSpace;

			private double wordSpace;

			/// <summary>
			/// Combined fuzzy spacing for the current run of consecutive spaces; each further space
			/// extends it by letter, word and letter spacing.
			/// </summary>
			private FuzzyNumber spaceRun;

			private double initialWordSpace;

			private double spaceWidth;

			private double fontSize;

			/// <summary>
			/// Number of consecutive spaces seen; 1 when not inside a longer run of spaces.
			/// </summary>
			private int spaceCount;

			private LayoutItem[] items = new LayoutItem[10];

			/// <summary>
			/// Precomputes letterSpace from two combined letter spacings, and initialWordSpace from
			/// letter, letter, word, letter and letter spacing combined, minus twice letterSpace.
			/// Word spacing counts as normal only when the resolved word spacing exactly equals
			/// spaceWidth.
			/// </summary>
			public SpacedRowLayouter(ContentWriter output, FuzzyNumber wordSpacing, FuzzyNumber letterSpacing, double fontSize, double spaceWidth)
				: base(output)
			{
				this.wordSpacing = wordSpacing;
				this.letterSpacing = letterSpacing;
				this.fontSize = fontSize;
				this.spaceWidth = spaceWidth;
				letterSpace = FuzzyNumber.Combine(letterSpacing, letterSpacing, false).ToDouble(this.fontSize);
				SpacedRowLayouter layouter = this;
				bool exact = false;
				FuzzyNumber[] parts = new FuzzyNumber[5];
				parts[0] = letterSpacing;
				parts[1] = letterSpacing;
				parts[2] = wordSpacing;
				parts[3] = letterSpacing;
				parts[4] = letterSpacing;
				layouter.initialWordSpace = FuzzyNumber.Combine(exact, parts).ToDouble(fontSize) - 2.0 * letterSpace;
				normalWordSpacing = wordSpacing.ToDouble(this.fontSize) == spaceWidth;
			}

			private void Add(ref LayoutItem item)
			{
				LayoutItem[] grown;
				if (count >= items.Length)
				{
					grown = new LayoutItem[items.Length * 2 + 1];
					items.CopyTo(grown, 0);
					items = grown;
				}
				LayoutItem[] target = items;
				int index;
				count = index = count;
				count = index + 1;
				ref LayoutItem slot = ref target[index];
				slot = item;
			}

			/// <summary>
			/// Resets to a single space: character spacing becomes letterSpace, the writer's word
			/// spacing becomes initialWordSpace minus spaceWidth, and wordSpace is recomputed from
			/// the same combination.
			/// </summary>
			public override void Begin(Orientation orientation, Point2D start)
			{
				this.orientation = orientation;
				center = start;
				output.SetCharacterSpacing(letterSpace);
				output.SetWordSpacing(initialWordSpace - spaceWidth);
				spaceCount = 1;
				SpacedRowLayouter layouter = this;
				bool exact = false;
				FuzzyNumber[] parts = new FuzzyNumber[5];
				parts[0] = letterSpacing;
				parts[1] = letterSpacing;
				parts[2] = wordSpacing;
				parts[3] = letterSpacing;
				parts[4] = letterSpacing;
				layouter.spaceRun = FuzzyNumber.Combine(exact, parts);
				wordSpace = spaceRun.ToDouble(fontSize) - 2.0 * letterSpace - spaceWidth;
			}

			/// <summary>
			/// Same rules as in SimpleRowLayouter. In addition, a space never joins the next glyph
			/// when that glyph is also a space or when more than one space has been seen in a row.
			/// </summary>
			private bool CanAppend(IFont font, byte rotation, double scale, double offset, int charCode)
			{
				if (last.GlyphIndex == 65535 || (object)last.Font != (object)font || last.Rotation != rotation || last.Scale != scale || last.Padding != 0.0)
				{
					return false;
				}
				if (offset != last.Offset)
				{
					return false;
				}
				if (last.CharCode == 32)
				{
					if (charCode == 32 || spaceCount != 1)
					{
						return false;
					}
					if (last.Font != null && !last.Font.IsBold && !normalWordSpacing)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// On a break, each further consecutive space extends spaceRun and sets the writer's
			/// word spacing to the increase in its resolved value, less spaceWidth and letterSpace.
			/// A non-space after several spaces restores the initial spacing.
			/// </summary>
			public override void AddItem(int charCode, int glyphIndex, byte rotation, IFont font, double scale, double padding, double offset)
			{
				if (!CanAppend(font, rotation, scale, offset, charCode))
				{
					Flush();
					if (charCode == 32)
					{
						if (last.CharCode == 32)
						{
							spaceCount++;
							// Temporarily holds the old resolved spaceRun value; the subtraction
							// below turns wordSpace into the increment.
							wordSpace = spaceRun.ToDouble(fontSize);
							SpacedRowLayouter layouter = this;
							bool exact = false;
							FuzzyNumber[] parts = new FuzzyNumber[4];
							parts[0] = spaceRun;
							parts[1] = letterSpacing;
							parts[2] = wordSpacing;
							parts[3] = letterSpacing;
							layouter.spaceRun = FuzzyNumber.Combine(exact, parts);
							wordSpace = spaceRun.ToDouble(fontSize) - wordSpace - spaceWidth - letterSpace;
							output.SetWordSpacing(wordSpace);
						}
					}
					else if (last.CharCode == 32)
					{
						// The word spacing was changed only after two or more spaces, so only then
						// is it restored.
						if (spaceCount != 1)
						{
							output.SetWordSpacing(initialWordSpace - spaceWidth);
							SpacedRowLayouter resetLayouter = this;
							bool resetExact = false;
							FuzzyNumber[] resetParts = new FuzzyNumber[5];
							resetParts[0] = letterSpacing;
							resetParts[1] = letterSpacing;
							resetParts[2] = wordSpacing;
							resetParts[3] = letterSpacing;
							resetParts[4] = letterSpacing;
							resetLayouter.spaceRun = FuzzyNumber.Combine(resetExact, resetParts);
							wordSpace = spaceRun.ToDouble(fontSize) - 2.0 * letterSpace - spaceWidth;
						}
						spaceCount = 1;
					}
					// The new glyph starts an empty buffer, since Flush has drawn the previous
					// run.
					count = 0;
				}
				last.CharCode = charCode;
				last.GlyphIndex = glyphIndex;
				last.Rotation = rotation;
				last.Font = font;
				last.Scale = scale;
				last.Padding = padding;
				last.Offset = offset;
				Add(ref last);
			}

			public override void Flush()
			{
				// A null font means nothing has been added since construction.
				if (last.Font == null || last.CharCode == 65535)
				{
					return;
				}
				IFont font = last.Font;
				Orientation rotated = Orientation.Rotate(orientation, last.Rotation * 90);
				// For fixed-pitch fonts this tests the rotated end direction; for proportional
				// fonts it tests the start direction.
				bool perGlyph = (!font.IsFixedPitch) ?
					(rotated.StartDirection != FlowDirection.Right2) :
					(rotated.EndDirection != FlowDirection.Up);
				Point2D origin = center - rotated.EndVector * last.Offset;
				Point2D direction = rotated.StartVector;
				double advance = 0.0;
				if (last.Rotation != 0)
				{
					output.SaveState();
					output.ConcatMatrix(AffineMatrix.CreateRotation(last.Rotation * System.Math.PI / 2.0, center.X, center.Y));
				}
				if (perGlyph)
				{
					ArrayList glyphs = new ArrayList();
					ArrayList codes = new ArrayList();
					// Placeholder entries; both lists are overwritten at element 0 before each
					// glyph is drawn.
					glyphs.Add(last);
					codes.Add(last.CharCode);
					for (int i = 0; i < count; i++)
					{
						LayoutItem item = items[i];
						if (item.Font == null || item.GlyphIndex == 65535)
						{
							continue;
						}
						Point2D position;
						switch (rotated.StartDirection)
						{
						case FlowDirection.Right2:
						case FlowDirection.Up:
							position = origin + direction * advance;
							break;
						default:
							position = origin + direction * (advance + item.Width(rotated.IsVertical) + item.Padding * item.Scale);
							break;
						}
						if (rotated.IsVertical && !font.IsFixedPitch)
						{
							GlyphBox box = font.Metrics[item.GlyphIndex];
							position.Y -= box.TopSideBearing * item.Scale;
							position.X -= box.LeftSideBearing * item.Scale;
						}
						if (rotated.IsHorizontal && font.IsFixedPitch)
						{
							GlyphBox box2 = font.Metrics[item.GlyphIndex];
							position.Y += box2.TopSideBearing * item.Scale;
							position.X += box2.LeftSideBearing * item.Scale;
						}
						glyphs[0] = item.Font.GetGlyphWidth(item.GlyphIndex);
						codes[0] = item.CharCode;
						if (font.IsItalic && !output.Parent.Document.IsSupported(item.Font))
						{
							font.WriteGlyphs(position.X, position.Y, output, glyphs, codes, last.Scale);
						}
						else
						{
							output.SetFont(font, last.Scale);
							output.MoveTextPosition(position.X, position.Y);
							output.ShowText(glyphs, codes);
						}
						if (item.CharCode != 32)
						{
							// Advances use the resolved letterSpace and wordSpace and measure
							// width in the rotated orientation.
							advance += letterSpace + item.Width(rotated.IsVertical);
						}
						else
						{
							advance += wordSpace + letterSpace + item.Width(rotated.IsVertical);
						}
					}
				}
				else
				{
					ArrayList runGlyphs = new ArrayList();
					ArrayList runCodes = new ArrayList();
					for (int j = 0; j < count; j++)
					{
						LayoutItem runItem = items[j];
						if (runItem.Font != null && runItem.GlyphIndex != 65535)
						{
							runGlyphs.Add(runItem.Font.GetGlyphWidth(runItem.GlyphIndex));
							runCodes.Add(runItem.CharCode);
							if (runItem.CharCode != 32)
							{
								advance += letterSpace + runItem.Width(rotated.IsVertical);
							}
							else
							{
								advance += wordSpace + letterSpace + runItem.Width(rotated.IsVertical);
							}
						}
					}
					if (font.IsItalic && !output.Parent.Document.IsSupported(font))
					{
						font.WriteGlyphs(origin.X, origin.Y, output, runGlyphs, runCodes, last.Scale);
					}
					else
					{
						output.SetFont(font, last.Scale);
						output.MoveTextPosition(origin.X, origin.Y);
						output.ShowText(runGlyphs, runCodes);
					}
				}
				// Center moves along the unrotated flow direction by the summed advance.
				center += orientation.StartVector * advance;
				if (last.Rotation != 0)
				{
					output.RestoreState();
				}
			}

			public override Point2D Center
			{
				get
				{
					return center;
				}
			}

			/// <summary>
			/// Draws the pending run and empties the buffer before moving; the space count and the
			/// writer's word spacing are left as they are.
			/// </summary>
			public override void SetCenter(Point2D center)
			{
				Flush();
				count = 0;
				this.center = center;
			}
		}

		/// <summary>
		/// Writer that every layouter draws to; set once by the constructor.
		/// </summary>
		private ContentWriter output;

		/// <summary>
		/// Chooses a layouter. Spacing is resolved to plain numbers now when word spacing is null,
		/// unbounded or none, and letter spacing is unbounded, none, or zero in its minimum, peak
		/// and maximum. Any other combination goes to SpacedRowLayouter.
		/// </summary>
		public static RowLayouter Create(ContentWriter output, FuzzyNumber wordSpacing, FuzzyNumber letterSpacing, double spaceWidth, double fontSize)
		{
			if (wordSpacing == null || wordSpacing.IsUnbounded || FuzzyNumber.IsNone(wordSpacing))
			{
				if (letterSpacing.IsUnbounded || FuzzyNumber.IsNone(letterSpacing) || letterSpacing.Maximum == 0.0 && letterSpacing.Peak == 0.0 && letterSpacing.Minimum == 0.0)
				{
					// Extra word space is the resolved word spacing minus the space glyph's width,
					// using 0 for null: a null word spacing with spaceWidth 2.5 gives -2.5.
					double extraWordSpace = ((wordSpacing == null) ? 0.0 : wordSpacing.ToDouble(fontSize)) - spaceWidth;
					double extraLetterSpace = letterSpacing.ToDouble(fontSize);
					if (output is AltGraphicsRecorder)
					{
						return new CursorRowLayouter(output as AltGraphicsRecorder, extraLetterSpace, extraWordSpace);
					}
					// SimpleRowLayouter receives twice the letter spacing, and treats word spacing
					// as normal only when the extra word space is exactly 0.
					return new SimpleRowLayouter(output, extraWordSpace, extraLetterSpace * 2.0, extraWordSpace == 0.0);
				}
			}
			// A null word spacing is passed on as FuzzyNumber.None.
			return new SpacedRowLayouter(output, (wordSpacing == null) ? FuzzyNumber.None : wordSpacing, letterSpacing, fontSize, spaceWidth);
		}

		public RowLayouter(ContentWriter output)
		{
			this.output = output;
		}

		/// <summary>
		/// Current pen position on the row; Flush and SetCenter move it.
		/// </summary>
		public abstract Point2D Center
		{
			get;
		}
        public abstract void SetCenter(Point2D center);
        /// <summary>
        /// Must come before any AddItem, since it sets the flow orientation and start point; the
        /// writing layouters also set spacing on the writer here.
        /// </summary>
        public abstract void Begin(Orientation orientation, Point2D start);

        /// <summary>
        /// Adds one glyph; a layouter may first draw the buffered glyphs when the new one cannot
        /// join them.
        /// </summary>
        public abstract void AddItem(int charCode, int glyphIndex, byte rotation, IFont font, double scale, double padding, double offset);

        /// <summary>
        /// Draws or records any glyphs still buffered and advances Center past them.
        /// </summary>
        public abstract void Flush();
	}
}
