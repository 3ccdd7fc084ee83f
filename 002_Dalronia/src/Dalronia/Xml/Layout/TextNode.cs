/*
 * Lays out and draws one run of SVG character data. AppendText writes the text, optionally
 * trimmed, into a TextLayoutBuilder and records start and end cursors. MeasureText, ApplyScale and
 * RenderText all walk the glyph runs between those cursors, so AppendText must run first.
 * RenderText draws positioned or rotated glyphs one at a time, then draws the rest in one call,
 * with anchor, baseline and decoration adjustments. It saves its inputs so that a later
 * bounding-box pass through Accept can replay them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Drawing;
using Dalronia.Fonts;
using Dalronia.Formatting.Descriptors;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Layout {
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using StyleAttribute = Dalronia.Xml.IAttribute;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class TextNode : LayoutElement, FlaggedElement {
		/// <summary>
		/// Holds the raw character data. Trimming is applied only to the copy handed to the layout
		/// builder.
		/// </summary>
		public readonly string Text;
		/// <summary>
		/// These four fields are written by each RenderText call and read back by Accept in BBox
		/// mode.
		/// </summary>
		double initialPenX;
		double initialPenY;
		Justification textJustification;
		StyleCache styleCache;
		public TextNode(ElementDefinition definition, IXmlNode parent, XmlTree tree, string text)
			: base(definition, parent, tree) {
			this.Text = text;
		}
		public override void WriteTo(XmlWriter target, IDictionary<string, string> nsLocals) {
			target.WriteString(Text);
		}

		/// <summary>
		/// In BBox mode the saved pen fields are passed by reference, so the pen advances made
		/// during the replay are written back into them.
		/// </summary>
		public override void Accept(DrawingContext processor) {
			if (processor.Mode == DrawingContext.RenderMode2.BBox) {
				RenderText(processor, textJustification, ref initialPenX, ref initialPenY, styleCache);
			} else {
				base.Accept(processor);
			}
			ProcessCategorized(processor);
		}

		public override void RenderText(DrawingContext processor, Justification justification, ref double penX, ref double penY, StyleCache borderInfo) {
			StyleAttribute displayAttribute;
			// When display has type 17 in All or BBox mode, the method returns before Begin, so
			// neither Begin nor End is called for this node.
			if (processor.Mode == DrawingContext.RenderMode2.All || processor.Mode == DrawingContext.RenderMode2.BBox) {
				displayAttribute = this.Attributes[(AttributeName)processor.attributeNames.Display];
				if (displayAttribute != null && displayAttribute.Type == 17) {
					return;
				}
			}
			processor.Begin(this);
			this.textJustification = justification;
			this.initialPenX = penX;
			this.initialPenY = penY;
			this.styleCache = borderInfo;
			// When direction has type 3 and unicode-bidi has type 2, the text is laid out
			// centered, and that choice is also saved for replay.
			StyleAttribute rule = processor.attributeNames.Direction.GetComputedAttribute(Document);
			if (rule != null && rule.Type == 3) {
				rule = processor.attributeNames.UnicodeBidi.GetComputedAttribute(Document);
				if (rule != null && rule.Type == 2) {
					justification = Justification.Centered;
					this.textJustification = Justification.Centered;
				}
			}
			TextEnumerator textFragment = new TextEnumerator(startCursor);
			StyleAttribute textAnchor = this.Attributes[(AttributeName)processor.attributeNames.TextAnchor];
			LayoutContext layoutContext = LayoutContext.Default;
			// Starts as StrokeAndFill. ApplyStroke and ApplyFill can narrow it through the
			// reference parameter.
			PaintMode paintMode = PaintMode.StrokeAndFill;
			processor.ApplyStroke(ref paintMode);
			processor.ApplyFill(ref paintMode);
			processor.AddLink(false);
			textFragment.MoveTo(startCursor);
			TextEnumerator segmentStart = new TextEnumerator(startCursor);
			double rotAngle = 0d;
			double textX = initialPenX;
			double textY = initialPenY;
			// NaN means no decoration width has been measured yet. Once a width is known, dashes
			// are drawn, and the end-of-method decoration pass checks for NaN.
			double computedWidth = double.NaN;
			double lineThickness = double.NaN;
			double allLength = 0d;
			double shift = 0d;
			double alignment = 0d;
			bool decorated = false;
			// Collects the y positions of decoration lines, which DrawDashes draws with one shared
			// width and thickness.
			List<double> allY = new List<double>();

			StyleAttribute orientation = processor.attributeNames.GlyphOrientation.GetComputedAttribute(Document);
			StyleAttribute baselineShift = processor.attributeNames.BaselineShift.GetComputedAttribute(Document);
			StyleAttribute alignmentBaseline = processor.attributeNames.AlignmentBaseline.GetComputedAttribute(Document);

			if (alignmentBaseline != null) {
				alignment = GetAlignmentOffset(alignmentBaseline, textFragment);
			}
			if (baselineShift != null) {
				shift = GetBaselineShift(processor, baselineShift, textFragment);
			}

			// For centered text, the length of the first segment becomes the x offset, and the
			// enumerator steps back so the main loop starts again at the first run. Empty text
			// leaves the offset at 0.
			if (justification == Justification.Centered && textFragment.MoveNext(endCursor, 0xFFFF)) {
				allLength = GetSegmentLength(textFragment, borderInfo, layoutContext);
				textFragment.MovePrevious(startCursor, 0xFFFF);
			}
			rule = processor.attributeNames.WritingMode.GetComputedAttribute(Document);
			// Writing-mode types 3 and 6 switch to vertical Trailing layout and move the pen down
			// by the font ascent. For example, ascent 800, 1000 units per em and size 12 give 9.6.
			if (rule != null && (rule.Type == 3 || rule.Type == 6)) {
				justification = Justification.Trailing;
				this.textJustification = Justification.Trailing;
				if (textFragment.MoveNext(endCursor, 0xFFFF)) {
					penY = penY + textFragment.Current.Glyph.Font.Metrics.Ascent * textFragment.FontSize / textFragment.Current.Glyph.Font.UnitsPerEm;
					textFragment.MovePrevious(startCursor, 0xFFFF);
				}
			}

			// Draws glyphs one by one while they carry explicit positions, rotation or word
			// spacing. It breaks out to the bulk drawing below as soon as the remaining text can
			// be drawn in one call.
			while (textFragment.MoveNext(endCursor, 0xFFFF)) {
				TextLine.TextRun run = textFragment.Current;
				if (run.IsMarker) {
					continue;
				}
				// A run with no position entry and zero word spacing ends per-glyph drawing, and
				// the rotation is reset so the bulk call is drawn upright.
				if (borderInfo[textFragment.Index].IsEmpty() && textFragment.WordSpacing == 0d) {
					rotAngle = 0d;
					break;
				}
				if (run.Glyph != null) {
					StyleCache.NumericValues position = borderInfo[textFragment.Index];
					rotAngle = -position.Rotate;
					// Left and Top replace the pen coordinates, while Right and Bottom are added
					// to them as relative offsets.
					if (!double.IsNaN(position.Left)) {
						penX = textX = position.Left;
					}
					if (!double.IsNaN(position.Top)) {
						penY = position.Top;
						if (justification == Justification.Trailing && orientation.Type < 0) {
							penY = penY + run.Glyph.Font.Metrics.Ascent * textFragment.FontSize / run.Glyph.Font.UnitsPerEm;
						}
						textY = penY;
					}
					if (!double.IsNaN(position.Right)) {
						penX = penX + position.Right;
					}
					if (!double.IsNaN(position.Bottom)) {
						penY = penY + position.Bottom;
					}
					// A locked position starts an anchored chunk measured by GetLength. Anchor
					// type 2 moves the pen back by half the chunk and type 3 by all of it. For
					// example, a chunk of 40 with type 2 moves the pen 20 to the left, and that
					// width is kept for decorations.
					if (position.Locked) {
						switch (textAnchor.Type) {
						case 2:
							penX = penX - (computedWidth = GetLength(textFragment, borderInfo, layoutContext)) / 2d;
							break;
						case 3:
							penX = penX - (computedWidth = GetLength(textFragment, borderInfo, layoutContext));
							break;
						}
						textX = penX;
						textY = penY + shift;
						CollectDecorations(processor, borderInfo, textFragment, layoutContext, textY, ref computedWidth, ref lineThickness, allY);
					}
					// If the next start entry has no position and there is no spacing or rotation,
					// the loop stops before drawing this run. The bulk path then steps back and
					// draws from here.
					if (borderInfo[FindPositionIndex(textFragment)].IsEmpty() && textFragment.WordSpacing == 0d && rotAngle == 0d) {
						break;
					}
					// The range runs from one step back to the current position, so each run is
					// drawn on its own with its own rotation and origin.
					segmentStart.MoveTo(textFragment);
					segmentStart.MovePrevious(startCursor, 0xFFFF);
					// In vertical Trailing layout, the origin moves right by half the glyph
					// advance.
					if (justification == Justification.Trailing) {
						processor.DrawText(new TextRange(segmentStart.Clone(), textFragment.Clone()),
							new AffineMatrix(Math.Cos(rotAngle), Math.Sin(rotAngle), -Math.Sin(rotAngle), Math.Cos(rotAngle),
								processor.TransformPoint(penX + allLength + run.Glyph.Width(layoutContext) * textFragment.FontSize / 2d, penY + shift)),
							justification, paintMode);
					} else {
						processor.DrawText(new TextRange(segmentStart.Clone(), textFragment.Clone()),
							new AffineMatrix(Math.Cos(rotAngle), Math.Sin(rotAngle), -Math.Sin(rotAngle), Math.Cos(rotAngle),
								processor.TransformPoint(penX + allLength, penY + shift)),
							justification, paintMode);
					}
					// Setting decorated stops the end-of-method pass from drawing the same lines
					// again.
					if (!double.IsNaN(computedWidth)) {
						decorated = true;
						processor.DrawDashes(textX, allY, computedWidth, lineThickness);
					}
					// Advances the pen. Horizontally, a non-space with width 0.5, kerning 0, size
					// 20, scaleFactor 2 and letter spacing 1 moves 0.5*20/2+1 = 6. Spaces are not
					// divided by scaleFactor.
					if (justification == Justification.Trailing && orientation.Type < 0) {
						if (run.CharCode == 32) {
							penY = penY + (textFragment.FontSize + textFragment.WordSpacing + textFragment.LetterSpacing);
						} else {
							penY = penY + ((1d + textFragment.Kerning) * textFragment.FontSize / scaleFactor + textFragment.LetterSpacing);
						}
					} else if (run.CharCode == 32) {
						penX = penX + (run.Glyph.Width(layoutContext) * textFragment.FontSize + textFragment.WordSpacing + textFragment.LetterSpacing);
					} else {
						penX = penX + ((run.Glyph.Width(layoutContext) + textFragment.Kerning) * textFragment.FontSize / scaleFactor + textFragment.LetterSpacing);
					}
				}
				// When every run up to the end cursor has been drawn singly, the method ends here
				// and skips the bulk and decoration code below.
				if (textFragment.Index == endCursor.Index) {
					processor.End(this);
					return;
				}
			}

			// If no anchored chunk produced decorations, they are measured from the current pen.
			if (!decorated) {
				if (double.IsNaN(computedWidth)) {
					textX = penX;
					textY = penY + shift;
					CollectDecorations(processor, borderInfo, textFragment, layoutContext, textY, ref computedWidth, ref lineThickness, allY);
				}
				if (!double.IsNaN(computedWidth)) {
					processor.DrawDashes(textX, allY, computedWidth, lineThickness);
				}
			}

			// Vertical layout with positive orientation draws the remaining text in one call and
			// then only advances penY. Otherwise each glyph is drawn centered on its own, and the
			// do-while draws the run the loop stopped on first.
			if (justification == Justification.Trailing || justification == Justification.Scaled) {
				if (orientation.Type > 0) {
					textFragment.MovePrevious(startCursor, 0xFFFF);
					processor.DrawText(new TextRange(textFragment.Clone(), endCursor),
						new AffineMatrix(Math.Cos(rotAngle), Math.Sin(rotAngle), -Math.Sin(rotAngle), Math.Cos(rotAngle),
							processor.TransformPoint(penX + allLength, penY + shift)),
						justification, paintMode);
					while (textFragment.MoveNext(endCursor, 0xFFFF)) {
						if (!textFragment.Current.IsMarker && textFragment.Current.Glyph != null) {
							if (textFragment.Current.CharCode == 32) {
								penY = penY + (textFragment.FontSize + textFragment.WordSpacing + textFragment.LetterSpacing);
							} else {
								penY = penY + ((1d + textFragment.Kerning) * textFragment.FontSize / scaleFactor + textFragment.LetterSpacing);
							}
						}
					}
				} else {
					do {
						segmentStart.MoveTo(textFragment);
						segmentStart.MovePrevious(startCursor, 0xFFFF);
						processor.DrawText(new TextRange(segmentStart.Clone(), textFragment.Clone()),
							new AffineMatrix(Math.Cos(rotAngle), Math.Sin(rotAngle), -Math.Sin(rotAngle), Math.Cos(rotAngle),
								processor.TransformPoint(penX + allLength + textFragment.Current.Glyph.Width(layoutContext) * textFragment.FontSize / 2d, penY + shift)),
							Justification.Centered, paintMode);
						if (textFragment.Current.CharCode == 32) {
							penY = penY + (textFragment.FontSize + textFragment.WordSpacing + textFragment.LetterSpacing);
						} else {
							penY = penY + ((1d + textFragment.Kerning) * textFragment.FontSize / scaleFactor + textFragment.LetterSpacing);
						}
					} while (textFragment.MoveNext(endCursor, 0xFFFF));
				}
			} else {
				// The step back brings the run the loop stopped on into the range. Alignment is
				// added only in this horizontal bulk path. Advancing penX afterwards leaves the
				// reference pen at the end of the text.
				textFragment.MovePrevious(startCursor, 0xFFFF);
				processor.DrawText(new TextRange(textFragment.Clone(), endCursor),
					new AffineMatrix(Math.Cos(rotAngle), Math.Sin(rotAngle), -Math.Sin(rotAngle), Math.Cos(rotAngle),
						processor.TransformPoint(penX + allLength, penY + shift + alignment)),
					justification, paintMode);
				while (textFragment.MoveNext(endCursor, 0xFFFF)) {
					TextLine.TextRun run = textFragment.Current;
					if (!run.IsMarker && run.Glyph != null) {
						if (run.CharCode == 32) {
							penX = penX + (run.Glyph.Width(layoutContext) * textFragment.FontSize + textFragment.WordSpacing + textFragment.LetterSpacing);
						} else {
							penX = penX + ((run.Glyph.Width(layoutContext) + textFragment.Kerning) * textFragment.FontSize / scaleFactor + textFragment.LetterSpacing);
						}
					}
				}
			}
			processor.End(this);
		}

		/// <summary>
		/// Returns early when the enumerator is unpositioned. Types 6, 4 and 2 add a line at half
		/// the x-height, the cap height or the underline position above baseY. For example, cap
		/// height 700 at 1000 units and size 10 gives baseY − 7. Any other type, including type 1,
		/// sets width back to NaN, so a later listed type measures it again. A width already set by
		/// an anchor is kept.
		/// </summary>
		private void CollectDecorations(DrawingContext processor, StyleCache borderInfo, TextEnumerator textFragment, LayoutContext layoutContext, double baseY, ref double width, ref double thickness, List<double> offsets) {
			if (textFragment.Index < 0) {
				return;
			}
			ListAttribute decorations = this.Attributes[(AttributeName)processor.attributeNames.TextDecoration] as ListAttribute;
			foreach (StyleAttribute item in decorations.Items) {
				if (textFragment.Current.Glyph != null) {
					if (item.Type != 1) {
						thickness = textFragment.Current.Glyph.Font.LineThickness * textFragment.FontSize / textFragment.Current.Glyph.Font.UnitsPerEm;
					}
					switch (item.Type) {
					case 6:
						offsets.Add(baseY - textFragment.Current.Glyph.Font.Metrics.XHeight * textFragment.FontSize / 2d / textFragment.Current.Glyph.Font.UnitsPerEm);
						break;
					case 4:
						offsets.Add(baseY - textFragment.Current.Glyph.Font.CapHeight * textFragment.FontSize / textFragment.Current.Glyph.Font.UnitsPerEm);
						break;
					case 2:
						offsets.Add(baseY - textFragment.Current.Glyph.Font.UnderlinePosition * textFragment.FontSize / textFragment.Current.Glyph.Font.UnitsPerEm);
						break;
					default:
						width = double.NaN;
						continue;
					}
					if (double.IsNaN(width)) {
						width = GetSegmentLength(textFragment, borderInfo, layoutContext);
					}
				}
			}
		}

		/// <summary>
		/// Searches the parent's whole cursor range when Document.Document is a LayoutElement,
		/// otherwise this node's own range. It returns null when no non-marker run exists.
		/// </summary>
		private TextEnumerator FindFirstRun(TextEnumerator textFragment) {
			TextEnumerator result;
			LayoutElement parentElement = Document.Document as LayoutElement;
			if (parentElement != null) {
				result = new TextEnumerator(parentElement.startCursor);
				result = SkipMarkers(result, parentElement.endCursor);
			} else {
				result = new TextEnumerator(textFragment);
				result = SkipMarkers(result, endCursor);
			}
			return result;
		}

		/// <summary>
		/// Always advances at least once and returns the same enumerator, now moved, or null if the
		/// end is reached first.
		/// </summary>
		private TextEnumerator SkipMarkers(TextEnumerator textFragment, TextCursor end) {
			do {
				if (!textFragment.MoveNext(end, 0xFFFF)) {
					return null;
				}
			} while (textFragment.Current.IsMarker);
			return textFragment;
		}

		/// <summary>
		/// Type 1 gives 0, type 2 gives the positive subscript offset, and type 3 gives the negated
		/// superscript offset. For example, a superscript offset of 350 at 1000 units and size 12
		/// gives -4.2. A length is resolved against the first run's font size and negated.
		/// </summary>
		private double GetBaselineShift(DrawingContext processor, StyleAttribute baselineShift, TextEnumerator textFragment) {
			TextEnumerator first = FindFirstRun(textFragment);
			if (first == null) {
				return 0d;
			}
			switch (baselineShift.Type) {
			case 1:
				return 0d;
			case 2:
				return first.Current.Glyph.Font.ScriptMetrics.SubscriptYOffset * first.FontSize / first.Current.Glyph.Font.UnitsPerEm;
			case 3:
				return -first.Current.Glyph.Font.ScriptMetrics.SuperscriptYOffset * first.FontSize / first.Current.Glyph.Font.UnitsPerEm;
			default:
				LengthAttribute length = baselineShift as LengthAttribute;
				if (length != null) {
					return -processor.GetLength(length, first.FontSize, 0d);
				}
				return 0d;
			}
		}

		/// <summary>
		/// The result is the font metric picked by type times the first run's font size. For
		/// example, 0.35 × 20 gives 7. Unlisted types give 0.
		/// </summary>
		private double GetAlignmentOffset(StyleAttribute alignmentBaseline, TextEnumerator textFragment) {
			double offset;
			TextEnumerator first = FindFirstRun(textFragment);
			if (first == null) {
				return 0d;
			}
			switch (alignmentBaseline.Type) {
			case 6:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Central, true];
				break;
			case 12:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Mathematical, true];
				break;
			case 11:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Hanging, true];
				break;
			case 9:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Ideographic, true];
				break;
			case 7:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.AfterEdge, true];
				break;
			case 5:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Middle, true];
				break;
			case 8:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.TextAfterEdge, true];
				break;
			case 10:
				offset = first.Current.Glyph.Font.Metrics[MetricKind.Alphabetic, true];
				break;
			default:
				offset = 0d;
				break;
			}
			return offset * first.FontSize;
		}

		/// <summary>
		/// Scans forward for the next glyph entry marked IsStart and returns -1 when there is none.
		/// </summary>
		private static int FindPositionIndex(TextEnumerator textFragment) {
			int index = textFragment.Index;
			while ((index = textFragment.Glyphs.Infos.NextIndex(index)) != -1) {
				if (textFragment.Glyphs.Infos[index].IsStart) {
					return index;
				}
			}
			return index;
		}

		/// <summary>
		/// Sums scaled advances from the current run until a later run has its own Left position,
		/// which starts a new chunk. Markers and collapsed runs are skipped. With a null end it may
		/// walk past this node's end cursor. For example, two non-space glyphs of width 0.5, size
		/// 10, letter spacing 1 and scale 1 give 12.
		/// </summary>
		public static double GetLength(TextEnumerator textFragment, StyleCache borderInfo, LayoutContext layoutContext) {
			double length = 0d;
			TextEnumerator walker = new TextEnumerator(textFragment.Clone());
			bool first = true;
			do {
				StyleCache.NumericValues position = borderInfo[walker.Index];
				if (!first && !double.IsNaN(position.Left)) {
					break;
				}
				first = false;
				TextLine.TextRun run = walker.Current;
				if (!run.IsMarker && !run.IsCollapsed) {
					if (run.CharCode == 32) {
						length += (run.Glyph.Width(layoutContext) * walker.FontSize + walker.WordSpacing + walker.LetterSpacing) * walker.Scale;
					} else {
						length += ((run.Glyph.Width(layoutContext) + walker.Kerning) * walker.FontSize + walker.LetterSpacing) * walker.Scale;
					}
				}
			} while (walker.MoveNext(null, 0xFFFF));
			return length;
		}

		/// <summary>
		/// Works like GetLength but stops at this node's end cursor.
		/// </summary>
		public double GetSegmentLength(TextEnumerator textFragment, StyleCache borderInfo, LayoutContext layoutContext) {
			double length = 0d;
			TextEnumerator walker = new TextEnumerator(textFragment.Clone());
			bool first = true;
			do {
				StyleCache.NumericValues position = borderInfo[walker.Index];
				if (!first && !double.IsNaN(position.Left)) {
					break;
				}
				first = false;
				TextLine.TextRun run = walker.Current;
				if (!run.IsMarker && !run.IsCollapsed) {
					if (run.CharCode == 32) {
						length += (run.Glyph.Width(layoutContext) * walker.FontSize + walker.WordSpacing + walker.LetterSpacing) * walker.Scale;
					} else {
						length += ((run.Glyph.Width(layoutContext) + walker.Kerning) * walker.FontSize + walker.LetterSpacing) * walker.Scale;
					}
				}
			} while (walker.MoveNext(endCursor, 0xFFFF));
			return length;
		}

		/// <summary>
		/// With trimming on, an only child is fully trimmed, a first child loses leading spaces,
		/// tabs and newlines, a last child loses trailing ones, and middle children are kept. For
		/// example, " a " as the first of two children becomes "a ". The cursors recorded around
		/// the append define this node's range.
		/// </summary>
		public override void AppendText(TextLayoutBuilder builder) {
			startCursor = builder.Cursor;
			if (TextScope.FindTextScope(Parent).CategoryBuilder.TrimWhitespace) {
				string text = Text;
				if (this == Parent.Children[0]) {
					if (Parent.Children.Count == 1) {
						text = Text.Trim();
					} else {
						text = Text.TrimStart(new char[] { ' ', '\t', '\n' });
					}
				} else if (this == Parent.Children[Parent.Children.Count - 1]) {
					text = Text.TrimEnd(new char[] { ' ', '\t', '\n' });
				}
				builder.AppendText(text, textStyle);
			} else {
				builder.AppendText(Text, textStyle);
			}
			endCursor = builder.Cursor;
		}

		/// <summary>
		/// Adds to the caller's running totals and never touches height. Glyph advances go to width
		/// and spacing amounts to spacing. Word spacing is fetched only if the text contains a
		/// space.
		/// </summary>
		protected override void MeasureText(ref double width, ref double spacing, ref double height, DrawingContext processor) {
			double wordSpacing = double.NaN;
			double letterSpacing = GetLetterSpacing(processor);
			LayoutContext layoutContext = LayoutContext.Default;
			TextEnumerator textFragment = new TextEnumerator(startCursor);
			while (textFragment.MoveNext(endCursor, 0xFFFF)) {
				TextLine.TextRun run = textFragment.Current;
				if (!run.IsMarker && run.Glyph != null) {
					if (run.CharCode == 32) {
						if (double.IsNaN(wordSpacing)) {
							wordSpacing = GetWordSpacing(processor);
						}
						spacing = spacing + (wordSpacing + letterSpacing);
						width = width + textFragment.FontSize * run.Glyph.Width(layoutContext);
					} else {
						width = width + textFragment.FontSize * (run.Glyph.Width(layoutContext) + textFragment.Kerning);
						spacing = spacing + letterSpacing;
					}
				}
			}
		}

		/// <summary>
		/// Stores scaleFactor, which RenderText divides advances by, and converts spacing into
		/// per-font-size units. For example, letter spacing 2, scale 10 and font size 20 give 1,
		/// with scale set to 0.1.
		/// </summary>
		protected override void ApplyScale(double scale, double fontSize, DrawingContext processor) {
			scaleFactor = scale;
			baseFontSize = fontSize;
			TextCursor.SetLetterSpacing(GetLetterSpacing(processor) * scaleFactor / baseFontSize, startCursor, endCursor);
			TextCursor.SetScale(1d / scaleFactor, startCursor, endCursor);
			TextCursor.SetWordSpacing(GetWordSpacing(processor) * scaleFactor / baseFontSize, startCursor, endCursor);
		}

		/// <summary>
		/// Returns the untrimmed text, even when trimming was applied during layout.
		/// </summary>
		public string TextContent {
			get { return Text; }
		}

		public bool IsFlagged {
			get { return false; }
		}

	}

}
