/*
 * Lays a string of text along one or two curve paths and draws it glyph by glyph. Load reads
 * nullable flags and the text from attributes, and CopyFrom fills any still-null field from
 * another element; RenderOnPath reads the fields they set. RenderOnPath can scale the text to the
 * path length or to the band between two paths, then places each glyph at its distance along the
 * path, widens the canvas bounds and draws it. MeasureText supplies the width those fitting scales
 * divide by.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.Layout {
    using SegmentPath = Dalronia.CurvePath;
    using LayoutElement = Dalronia.Components.ElementNode;
    using SideNames = Dalronia.Formatting.Layout.Direction;
	internal class TextPathElement : LayoutElement {
		/// <summary>
		/// Null means the attribute was absent. IsEnabled reads null as true, the fit flags read it
		/// as false, and CopyFrom fills only null fields.
		/// </summary>
		private System.Nullable<bool> parentEnabled;
		private System.Nullable<bool> enabled;
		private System.Nullable<bool> fitToPath;
		private System.Nullable<bool> fitBetweenPaths;
		private string text;

		internal TextPathElement( Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree tree)
		: base( qualifiedName, parentNode, tree )
		{
		}

		public static LayoutElement Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree tree)
		{
			return new TextPathElement(qualifiedName, parentNode, tree);
		}
		

		/// <summary>
		/// Both flags default to true, so only an explicit false disables the element. For example,
		/// enabled null with parentEnabled false gives false.
		/// </summary>
		public bool IsEnabled {
			get {
				return enabled.GetValueOrDefault(true) && parentEnabled.GetValueOrDefault(true);
			}
		}

		public void Load(SvgRenderer renderer) {
			enabled= ShapeStyle.ReadBoolAttribute(this, renderer.AttributeNames.TextPathOn);
			// This flag is read from the parent element's FitShape attribute, not from this
			// element.
			parentEnabled= ShapeStyle.ReadBoolAttribute(Parent as LayoutElement, renderer.AttributeNames.FitShape);
			fitToPath= ShapeStyle.ReadBoolAttribute(this, renderer.AttributeNames.FitPath);
			fitBetweenPaths= ShapeStyle.ReadBoolAttribute(this, renderer.AttributeNames.Trim);
			Dalronia.Xml.Attributes.StringAttribute stringAttribute = this.Attributes.Get(renderer.AttributeNames.TextPathString) as Dalronia.Xml.Attributes.StringAttribute;
			text= stringAttribute == null ? null : stringAttribute.ToString();
		}

		public void CopyFrom(SvgRenderer renderer, TextPathElement source) {
			// Values this element already holds win over the source, so a later CopyFrom cannot
			// replace what an earlier one filled in.
			parentEnabled = (parentEnabled != null ? new bool?(parentEnabled.Value) : source.parentEnabled);
			enabled = (enabled != null ? new bool?(enabled.Value) : source.enabled);
			fitToPath = (fitToPath != null ? new bool?(fitToPath.Value) : source.fitToPath);
			fitBetweenPaths = (fitBetweenPaths != null ? new bool?(fitBetweenPaths.Value) : source.fitBetweenPaths);
			text = text ?? source.text;
		}

		public void RenderOnPath(SvgRenderer renderer, LayoutBox box, SideNames direction) {
			renderer.TextBuilder.ApplyFormat(this);
			renderer.TextBuilder.ApplyAttributes(box);
			renderer.TextBuilder.ApplyAttributes(this);
			Dalronia.Text.TextFormat format = renderer.TextBuilder.Create();
			Dalronia.Text.TextLayout layout = new Dalronia.Text.TextLayout();
			// The start and end cursors bracket the appended text. The glyph loop stops at end,
			// and MovePrevious stops at start.
			Dalronia.Text.TextCursor start = layout.Cursor;
			layout.AppendText(text, format);
			Dalronia.Text.TextCursor end = layout.Cursor;
			layout.Layout(0, false, renderer.Canvas.Host.Resources.Resolver);
			PathCommandKind kind = PathCommandKind.Horizontal;
			Dalronia.Drawing.PenStyle paintFlags = renderer.PaintFlags;
			Dalronia.Text.FilteredCursor cursor = new Dalronia.Text.FilteredCursor(start);
			Dalronia.Text.FilteredCursor runStart = new Dalronia.Text.FilteredCursor(start);
			System.Collections.Generic.List<SegmentPath> paths = renderer.CollectPaths();
			// Indexing paths[0] requires CollectPaths to return at least one path.
			SegmentPath path = paths[0];
			double offset = 0.0;
			double textWidth, angle;
			Matrix2 transform = Matrix2.Identity;
			Vector firstStart, firstEnd, secondStart;
			double scaleX, scaleY, scale;
			PointD point;
			double tangent, advance, x, y;
			if(fitBetweenPaths.GetValueOrDefault() && fitBetweenPaths!=null && paths.Count >=2) {
				textWidth = MeasureText(cursor, direction);
				firstStart= path.GetPointAtDistance(0, out angle);
				firstEnd = path.GetPointAtDistance(path.Length, out angle);
				secondStart= paths[1].GetPointAtDistance(0, out angle);
				paths[1].GetPointAtDistance(paths[1].Length, out angle);
				// scaleY multiplies the distance between the two path starts by sin(angle), then
				// divides by the font size that runStart reads one step past cursor. For scaleX, a
				// path length of 200 over a text width of 100 gives 2. The glyphs are then placed
				// along the second path.
				angle= -Utils.GetAngle(firstEnd.X - firstStart.X, firstEnd.Y - firstStart.Y, secondStart.X - firstStart.X, secondStart.Y - firstStart.Y);
				runStart.SetTo(cursor);
				runStart.MoveNext(end, 65535);
				scaleX = path.Length / textWidth;
				scaleY = (secondStart - firstStart).Length() * System.Math.Sin(angle) / runStart.FontSize;
				transform = new Matrix2(scaleX, 0, 0, scaleY, 0, 0);
				path= paths[1];
			}
			// When both flags are set, this replaces the band transform and uses whichever path is
			// current. For example, a length of 300 over a width of 150 gives a scale of 2 on both
			// axes.
			if(fitToPath.GetValueOrDefault() && fitToPath!=null) {
				textWidth= MeasureText(cursor, direction);
				scale= path.Length / textWidth;
				transform = new Matrix2(scale, 0, 0, scale, 0, 0);
			}
			while(cursor.MoveNext(end, 65535)) {
				if(cursor.Element.Style != null && !cursor.Element.IsHidden) {
					// Character 32 is a space, which adds word spacing and no kerning. This
					// advance matches MeasureText, so the fit scales agree with placement.
					if(cursor.Element.Character == 32) {
						advance = (cursor.Element.Style.Width(direction) * cursor.FontSize + cursor.WordSpacing + cursor.LetterSpacing) * cursor.HorizontalScale;
					} else {
						advance = ((cursor.Element.Style.Width(direction) + cursor.Kerning) * cursor.FontSize + cursor.LetterSpacing) * cursor.HorizontalScale;
					}
					// A glyph whose scaled midpoint passes the end of the path ends rendering and
					// drops the rest. For example, offset 95 plus half of a scaled advance of 12
					// gives 101, which exceeds a length of 100, so the method returns.
					if(offset + transform.M11 * advance / 2 > path.Length) {
						return;
					}
					if(offset <0) {
						offset += transform.M11 * advance;
					} else {
						if(offset == 0.0) {
							offset += 0.05;
						}
						// The path is sampled at the glyph's midpoint. x and y then step back half
						// the scaled advance along the tangent to reach the glyph's starting
						// corner.
						point= path.GetPointAtDistance(offset + transform.M11 * advance / 2, out tangent);
						x = point.X - (System.Math.Cos(tangent) * transform.M11 * advance / 2);
						y = point.Y + (System.Math.Sin(tangent) * transform.M22 * advance / 2);
						tangent = -tangent;
						// The glyph is shifted across the path, converted from font units by
						// FontSize / UnitsPerEm. In band mode the shift is half the bounding-box
						// height less the magnitude of the box's top; otherwise it is half the
						// x-height.
						if(fitBetweenPaths.GetValueOrDefault() && fitBetweenPaths!=null) {
							x += System.Math.Sin(tangent) * transform.M11 * (-cursor.Element.Style.Font.BoundingBoxHeight / 2 + System.Math.Abs(cursor.Element.Style.Font.BoundingBox.Top)) * cursor.FontSize / cursor.Element.Style.Font.UnitsPerEm;
							y += System.Math.Cos(tangent) * transform.M22 * (-cursor.Element.Style.Font.BoundingBoxHeight / 2 + System.Math.Abs(cursor.Element.Style.Font.BoundingBox.Top)) * cursor.FontSize / cursor.Element.Style.Font.UnitsPerEm;
						} else {
							x += System.Math.Sin(tangent) * transform.M11 * cursor.Element.Style.Font.XHeight * cursor.FontSize / cursor.Element.Style.Font.UnitsPerEm / 2;
							y += -System.Math.Cos(tangent) * transform.M22 * cursor.Element.Style.Font.XHeight * cursor.FontSize / cursor.Element.Style.Font.UnitsPerEm / 2;
						}
						// The four corners of the glyph box are built from the start and end
						// values across the path and the advance along it. They are rotated,
						// scaled and added to the canvas bounds before drawing.
						renderer.Canvas.Bounds.Include(transform.Transform(System.Math.Sin(tangent) * cursor.FontSize * cursor.Element.Style.GetStartValue(direction), -System.Math.Cos(tangent) * cursor.FontSize * cursor.Element.Style.GetStartValue(direction)) + new Vector(x, y));
						renderer.Canvas.Bounds.Include(transform.Transform(System.Math.Cos(tangent) * advance - cursor.FontSize * System.Math.Sin(tangent) * cursor.Element.Style.GetEndValue(direction), System.Math.Sin(tangent) * advance + cursor.FontSize * System.Math.Cos(tangent) * cursor.Element.Style.GetEndValue(direction)) + new Vector(x, y));
						renderer.Canvas.Bounds.Include(transform.Transform(System.Math.Sin(-tangent) * cursor.FontSize * cursor.Element.Style.GetEndValue(direction), System.Math.Cos(tangent) * cursor.FontSize * cursor.Element.Style.GetEndValue(direction)) + new Vector(x, y));
						renderer.Canvas.Bounds.Include(transform.Transform(System.Math.Cos(tangent) * advance + cursor.FontSize * System.Math.Sin(tangent) * cursor.Element.Style.GetStartValue(direction), System.Math.Sin(tangent) * advance - cursor.FontSize * System.Math.Cos(tangent) * cursor.Element.Style.GetStartValue(direction)) + new Vector(x, y));
						// Stepping runStart back one element from cursor gives a range holding the
						// current glyph. That range is drawn rotated by the tangent at (x, y) and
						// combined with the fit transform.
						runStart.SetTo(cursor);
						runStart.MovePrevious(start, 65535);
						renderer.Canvas.DrawText(new Dalronia.Text.TextRange(runStart.Clone(), cursor.Clone()), new Matrix2(System.Math.Cos(tangent), System.Math.Sin(tangent), -System.Math.Sin(tangent), System.Math.Cos(tangent), x, y).Multiply(transform), kind, paintFlags);
						offset += transform.M11 * advance;
					}
				}
			}
		}
		
		/// <summary>
		/// Sums advances over a copy of cursor with no end limit, so the caller's cursor does not
		/// move, and hidden or skipped elements add nothing. For example, two glyphs of width 0.5
		/// at size 10 with letter spacing 1 give 6 each, 12 in total.
		/// </summary>
		public static double MeasureText(Dalronia.Text.FilteredCursor cursor, SideNames direction) {
			double width = 0;
			Dalronia.Text.FilteredCursor measureCursor = new Dalronia.Text.FilteredCursor(cursor.Clone());
			while(measureCursor.MoveNext(null, 65535)) {
				Dalronia.Text.TextBuffer.TextElement element = measureCursor.Element;
				if(!element.IsHidden && !element.IsSkipped) {
					if(element.Character == 32) {
						width += (element.Style.Width(direction) * measureCursor.FontSize + measureCursor.WordSpacing + measureCursor.LetterSpacing) * measureCursor.HorizontalScale;
					} else {
						width += ((element.Style.Width(direction) + measureCursor.Kerning) * measureCursor.FontSize + measureCursor.LetterSpacing) * measureCursor.HorizontalScale;
					}
				}
			}
			return width;
		}

	}
}
