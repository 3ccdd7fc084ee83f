/*
 * Turns drawing calls into XPS markup for one page or symbol. Geometry calls append path commands,
 * in flipped page coordinates, to a shared buffer. PaintPath then turns that buffer into a Path
 * element or a clipping Canvas, while text becomes Glyphs and images become image-filled Path
 * elements. Nested Canvas elements opened for transforms and clips are counted on the current pen
 * state, so RestoreState, Finish and Save close exactly those. Brushes, fonts and images come from
 * a resource dictionary shared with the page, and Save finishes the XML once and copies the
 * buffered stream into a zip entry.
 */
using ResourceDictionary = Dalronia.Drawing.Document.XPS.ChildWriter;
using BufferStream = Dalronia.Drawing.Document.XPS.XpsStream;
using NestingLevel = Dalronia.Drawing.Document.OutlineLevel;
using BrushResource = Dalronia.Drawing.Document.XPS.FormBrushResource;
using System;

namespace Dalronia.Drawing.Document.XPS
{
	internal class XpsWriter : ContentWriter
	{
		/// <summary>
		/// ShowText subtracts this from (high &lt;&lt; 10) + low to turn a UTF-16 surrogate pair
		/// into its code point. For example, 55357 and 56832 give 56742400 − 56613888 = 128512.
		/// </summary>
		private const int SurrogateOffset = -56613888;
		
		/// <summary>
		/// Adding code &gt;&gt; 10 to this gives the high surrogate when a code point above 65535
		/// is written back out; for 128512 that is 55232 + 125 = 55357.
		/// </summary>
		private const int HighSurrogateBase = 55232;
		
		
		/// <summary>
		/// Taken from the page in either constructor, so brushes, fonts and images asked for here
		/// are registered in the page's dictionary.
		/// </summary>
		internal ResourceDictionary resources;
		
		/// <summary>
		/// Set by the first Save, so that closing elements and switching the stream to reading
		/// happen only once.
		/// </summary>
		private bool saved;
		
		
		internal System.Xml.XmlTextWriter Xml;
		
		private BufferStream content;
		
		/// <summary>
		/// Maps drawing coordinates, with y growing upward, to XPS coordinates, with y growing
		/// downward; every path point, glyph origin and image viewport goes through it.
		/// </summary>
		internal AffineMatrix viewTransform;
		
		/// <summary>
		/// Collects path commands between paint calls. PaintPath consumes and replaces it, and
		/// DrawImage and DrawSymbol swap it out for a moment.
		/// </summary>
		private System.Text.StringBuilder pathData = new System.Text.StringBuilder();
		
		
		public XpsWriter(PositionedPage page, NestingLevel level)
			: base(page, level)
		{
			// Flips y around the page: y' = Top + Bottom − y, so with Top 0 and Bottom 792 a point
			// at y 100 lands at 692, while x is kept.
			viewTransform = new AffineMatrix(1.0d, 0.0d, 0.0d, -1.0d, 0.0d, page.Bounds.Top + page.Bounds.Bottom);
			content = new BufferStream();
			Xml = new System.Xml.XmlTextWriter(content, null);
			Xml.Formatting = System.Xml.Formatting.Indented;
			Xml.Indentation = 3;
			Xml.IndentChar = ' ';
			resources = page.writer;
		}
		
		public XpsWriter(FixedPageWriter page, NestingLevel level)
			: base(page, level)
		{
			// Shifts x by −Left and flips y against Top, so the point (Left, Top) becomes the XPS
			// origin (0, 0).
			viewTransform = new AffineMatrix(1.0d, 0.0d, 0.0d, -1.0d, -page.Bounds.Left, page.Bounds.Top);
			content = new BufferStream();
			Xml = new System.Xml.XmlTextWriter(content, null);
			Xml.Formatting = System.Xml.Formatting.Indented;
			Xml.Indentation = 3;
			Xml.IndentChar = ' ';
			resources = page.resources;
			// This Canvas is left open for Save's final WriteEndElement. Its 4/3 scale is the same
			// 96/72 ratio that DrawImage uses for its Viewbox.
			Xml.WriteStartElement("Canvas");
			Xml.WriteAttributeString("RenderTransform", NumberWriter.ToString(new double[] { 1.3333333333333333d, 0.0d, 0.0d, 1.3333333333333333d, 0.0d, 0.0d }, Parent.Document.Precision, ","));
		}
		
		/// <summary>
		/// Doubles are formatted at the document precision and ints through NumberWriter, while
		/// chars and strings are appended as they are. A part of any other type is dropped without
		/// output.
		/// </summary>
		private void AppendPath(params object[] parts)
		{
			foreach (object part in parts)
			{
				if (part is double)
				{
					NumberWriter.Write((double)part, pathData, Parent.Document.Precision);
				}
				else if (part is char)
				{
					pathData.Append((char)part);
				}
				else if (part is int)
				{
					NumberWriter.Write((int)part, pathData);
				}
				else if (part is string)
				{
					pathData.Append((string)part);
				}
			}
		}
		
		/// <summary>
		/// The Canvas count lives on the current state, so every Canvas opened under this state is
		/// closed before the base class brings back the earlier one.
		/// </summary>
		public override ContentWriter RestoreState()
		{
			while (((XpsPenStyle)State).StyleIndex > 0)
			{
				((XpsPenStyle)State).StyleIndex--;
				Xml.WriteEndElement();
			}
			return base.RestoreState();
		}
		
		public override ContentWriter ConcatMatrix(AffineMatrix matrix)
		{
			// Conjugates the matrix by the view flip, so a transform given in drawing space
			// becomes its XPS equivalent; a translation by (0, 10) comes out as (0, −10).
			AffineMatrix transform = new AffineMatrix(AffineMatrix.Multiply(AffineMatrix.Multiply(viewTransform.Elements, matrix.Elements), viewTransform.Invert().Elements));
			// An identity result opens no Canvas and leaves the count unchanged.
			if (transform.IsIdentity == false)
			{
				Xml.WriteStartElement("Canvas");
				Xml.WriteAttributeString("RenderTransform", NumberWriter.ToString(transform.Elements, Parent.Document.Precision, ","));
				((XpsPenStyle)State).StyleIndex++;
			}
			return base.ConcatMatrix(matrix);
		}
		
		public override ContentWriter SetImage(Dalronia.Drawing.Images.ImagePlacement placement)
		{
			return base.SetImage(placement);
		}
		
		public override ContentWriter MoveTo(double x, double y)
		{
			// The point is flipped before formatting, and the trailing space separates it from the
			// next command; PaintPath trims the last one.
			viewTransform.Transform(ref x, ref y);
			AppendPath('M', ' ', x, ',', y, ' ');
			return this;
		}
		
		public override ContentWriter LineTo(double x, double y)
		{
			viewTransform.Transform(ref x, ref y);
			AppendPath('L', ' ', x, ',', y, ' ');
			return this;
		}
		
		public override ContentWriter AddRectangle(double x, double y, double width, double height)
		{
			// Only the corner is mapped, and width and height are applied afterwards in flipped
			// space. On a page flipped around 100, a corner at y 20 with height 5 gives a
			// rectangle running from y 80 up to 75.
			viewTransform.Transform(ref x, ref y);
			AppendPath('M', ' ', x, ',', y, ' ');
			AppendPath('H', ' ', x + width, ' ');
			AppendPath('V', ' ', y - height, ' ');
			AppendPath('H', ' ', x, ' ');
			AppendPath('Z', ' ');
			return this;
		}
		
		public override ContentWriter CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			viewTransform.Transform(ref x1, ref y1);
			viewTransform.Transform(ref x2, ref y2);
			viewTransform.Transform(ref x3, ref y3);
			AppendPath('C', ' ', x1, ',', y1, ' ', x2, ',', y2, ' ', x3, ',', y3, ' ');
			return this;
		}
		
		public override ContentWriter AddEllipse(double x, double y, double width, double height)
		{
			viewTransform.Transform(ref x, ref y);
			// The point is the lower-left corner of the bounding box in drawing space. The path
			// starts at the left end of the horizontal diameter and draws two half arcs (large-arc
			// 1, sweep 0): one to the right end and one back, since a single arc with equal start
			// and end points draws nothing.
			AppendPath('M', ' ', x, ',', y - (height / 2.0d), ' ', 'A', ' ', width / 2.0d, ',', height / 2.0d, ' ', '0', ' ', '1', ' ', '0', ' ', x + width, ',', y - (height / 2.0d), ' ');
			AppendPath('A', ' ', width / 2.0d, ',', height / 2.0d, ' ', '0', ' ', '1', ' ', '0', ' ', x, ',', y - (height / 2.0d), ' ', 'Z', ' ');
			return this;
		}
		
		public override ContentWriter AddCircle(double x, double y, double radius)
		{
			viewTransform.Transform(ref x, ref y);
			// Here the point is the centre: the path starts one radius to the left, arcs to one
			// radius to the right, and arcs back before closing.
			AppendPath('M', ' ', x - radius, ',', y, ' ', 'A', ' ', radius, ',', radius, ' ', '0', ' ', '1', ' ', '0', ' ', x + radius, ',', y, ' ');
			AppendPath('A', ' ', radius, ',', radius, ' ', '0', ' ', '1', ' ', '0', ' ', x - radius, ',', y, ' ', 'Z', ' ');
			return this;
		}
		
		public override ContentWriter ClosePath()
		{
			pathData.Append("Z ");
			return this;
		}
		
		private string GetFillBrush()
		{
			// The dictionary receives the colour with both transforms and the precision, and
			// returns the text for the attribute value.
			return resources[State.Fill, viewTransform, Parent.Document.Precision, State.Transform];
		}
		
		private string GetStrokeBrush()
		{
			return resources[State.Stroke, viewTransform, Parent.Document.Precision, State.Transform];
		}
		
		public void Finish()
		{
			// Each RestoreState closes the Canvas elements of the state it leaves. The loop after
			// it closes those opened on the bottom state, leaving the outermost element to Save.
			while (StateStack.Count > 0)
			{
				RestoreState();
			}
			while (((XpsPenStyle)State).StyleIndex > 0)
			{
				((XpsPenStyle)State).StyleIndex--;
				Xml.WriteEndElement();
			}
		}
		
		public override ContentWriter PaintPath(PageFlags flags)
		{
			// An empty buffer writes nothing, not even a clip.
			if (pathData.Length > 0)
			{
				pathData.Remove(pathData.Length - 1, 1);
				// The All bits decide whether a visible Path is written; the Framed bit below
				// decides on its own whether the same geometry also opens a clip.
				if ((flags & PageFlags.All) != 0)
				{
					Xml.WriteStartElement("Path");
					// F1 selects the nonzero fill rule in the path markup; without it the even-odd
					// default applies.
					if ((flags & PageFlags.Right) != 0)
					{
						Xml.WriteAttributeString("Data", "F1 " + pathData.ToString());
					}
					else
					{
						Xml.WriteAttributeString("Data", pathData.ToString());
					}
					// A fully transparent stroke colour writes no stroke attributes at all.
					if ((flags & PageFlags.Left) != 0 && State.Stroke.Alpha > 0)
					{
						Xml.WriteAttributeString("Stroke", GetStrokeBrush());
						// A one-entry array or a zero width gives a solid line; the width check
						// also keeps the divisions below away from zero.
						if (State.DashArray != null && State.DashArray.Length != 1 && State.Width > 0.0d)
						{
							switch (State.LineCap)
							{
								case System.Drawing.Drawing2D.LineCap.Round:
								case System.Drawing.Drawing2D.LineCap.RoundAnchor:
									Xml.WriteAttributeString("StrokeDashCap", "Round");
									break;
								case System.Drawing.Drawing2D.LineCap.Square:
								case System.Drawing.Drawing2D.LineCap.SquareAnchor:
									Xml.WriteAttributeString("StrokeDashCap", "Square");
									break;
								case System.Drawing.Drawing2D.LineCap.Triangle:
									Xml.WriteAttributeString("StrokeDashCap", "Triangle");
									break;
							}
							// Dash lengths are divided by the width because XPS measures them in
							// stroke thicknesses, and the last entry is the offset. With width 2,
							// [6, 4, 3] becomes dashes 3 2 and offset 1.5.
							double width = State.Width;
							switch (State.DashArray.Length)
							{
									case 2:
										// With two entries, the first sets both the dash and the
										// gap length, and the second is the offset.
										Xml.WriteAttributeString("StrokeDashArray", NumberWriter.ToString(new double[] { State.DashArray[0] / width, State.DashArray[0] / width }, Parent.Document.Precision, " "));
										Xml.WriteAttributeString("StrokeDashOffset", NumberWriter.ToString(State.DashArray[1] / width, Parent.Document.Precision));
										break;
									case 3:
										Xml.WriteAttributeString("StrokeDashArray", NumberWriter.ToString(new double[] { State.DashArray[0] / width, State.DashArray[1] / width }, Parent.Document.Precision, " "));
										Xml.WriteAttributeString("StrokeDashOffset", NumberWriter.ToString(State.DashArray[2] / width, Parent.Document.Precision));
										break;
									default:
										// Longer arrays keep an even count of leading entries:
										// with 6 entries, (6 − 1) / 2 * 2 = 4 dashes, and entry 5
										// is the offset.
										double[] dashes = new double[((State.DashArray.Length - 1)	/ 2) * 2];
										for (int i = 0; i < dashes.Length; i++)
										{
											dashes[i] = State.DashArray[i] / width;
										}
										Xml.WriteAttributeString("StrokeDashArray", NumberWriter.ToString(dashes, Parent.Document.Precision, " "));
										Xml.WriteAttributeString("StrokeDashOffset", NumberWriter.ToString(State.DashArray[State.DashArray.Length - 1] / width, Parent.Document.Precision));
										break;
							}
						}
						switch (State.LineCap)
						{
							case System.Drawing.Drawing2D.LineCap.Round:
							case System.Drawing.Drawing2D.LineCap.RoundAnchor:
								Xml.WriteAttributeString("StrokeStartLineCap", "Round");
								Xml.WriteAttributeString("StrokeEndLineCap", "Round");
								break;
							case System.Drawing.Drawing2D.LineCap.Square:
							case System.Drawing.Drawing2D.LineCap.SquareAnchor:
								Xml.WriteAttributeString("StrokeStartLineCap", "Square");
								Xml.WriteAttributeString("StrokeEndLineCap", "Square");
								break;
							case System.Drawing.Drawing2D.LineCap.Triangle:
								Xml.WriteAttributeString("StrokeStartLineCap", "Triangle");
								Xml.WriteAttributeString("StrokeEndLineCap", "Triangle");
								break;
						}
						switch (State.LineJoin)
						{
							case System.Drawing.Drawing2D.LineJoin.Bevel:
								Xml.WriteAttributeString("StrokeLineJoin", "Bevel");
								break;
							case System.Drawing.Drawing2D.LineJoin.Round:
								Xml.WriteAttributeString("StrokeLineJoin", "Round");
								break;
						}
						// A miter limit of 10 and a width of 1 are the XPS defaults, so each is
						// written only when it differs.
						if (State.MiterLimit != 10.0d)
						{
							Xml.WriteAttributeString("StrokeMiterLimit", NumberWriter.ToString(State.MiterLimit, Parent.Document.Precision));
						}
						if (State.Width != 1.0d)
						{
							Xml.WriteAttributeString("StrokeThickness", NumberWriter.ToString(State.Width, Parent.Document.Precision));
						}
					}
					if ((flags & PageFlags.Horizontal) != 0 && State.Fill.Alpha > 0)
					{
						Xml.WriteAttributeString("Fill", GetFillBrush());
					}
					Xml.WriteEndElement();
				}
				// The clip Canvas is left open and counted on the current state, so it bounds
				// everything drawn until that state is restored.
				if ((flags & PageFlags.Framed) != 0)
				{
					((XpsPenStyle)State).StyleIndex++;
					Xml.WriteStartElement("Canvas");
					Xml.WriteStartAttribute("Clip", null);
					if ((flags & PageFlags.Bordered) != 0)
					{
						Xml.WriteString("F1 ");
					}
					Xml.WriteString(pathData.ToString());
					Xml.WriteEndAttribute();
				}
				pathData = new System.Text.StringBuilder();
			}
			return this;
		}
		
		public override ContentWriter ShowText(string text)
		{
			System.Collections.ArrayList glyphs = new System.Collections.ArrayList();
			System.Collections.ArrayList codes = new System.Collections.ArrayList();
			// Builds one code and one glyph entry per character, merging a high surrogate with the
			// low one after it.
			for (int i = 0; i < text.Length; i++)
			{
				int code = text[i];
				// Codes from 55296 up to 56320 are high surrogates; the low half is taken by
				// advancing i.
				if (code >= 55296 && code < 56320)
				{
					++i;
					code = (code << 10) + text[i] + SurrogateOffset;
				}
				codes.Add(code);
				// Without a font, or when the font lacks the code, a 0 is stored so both lists
				// keep the same length.
				if (State.Text.Font != null && State.Text.Font.HasGlyph(code, true))
				{
					glyphs.Add(State.Text.Font.GetGlyphWidth((int)State.Text.Font.Glyphs[code]));
				}
				else
				{
					glyphs.Add(0);
				}
			}
			return ShowText(glyphs, codes);
		}
		
		public override ContentWriter ShowText(System.Collections.ArrayList glyphs, System.Collections.ArrayList codes)
		{
			// Nothing is written unless a font is set and the render mode has the Horizontal bit.
			if (State.Text.Font != null && (State.Text.RenderMode & PageFlags.Horizontal) != 0)
			{
				Dalronia.Drawing.Fonts.IFont font = State.Text.Font;
				Dalronia.Drawing.Fonts.DecoratedFont decorated = font as Dalronia.Drawing.Fonts.DecoratedFont;
				if (decorated != null)
				{
					font = decorated.Parent;
					// Falls back to the font's own glyph output when the styles differ in any way
					// other than italic over normal or normal over bold italic.
					if ((((Dalronia.Drawing.Fonts.IFont)decorated).Style != font.Style) && ((((Dalronia.Drawing.Fonts.IFont)decorated).Style != Dalronia.Drawing.Fonts.FontStyle.Italic || font.Style != Dalronia.Drawing.Fonts.FontStyle.Normal)) && ((((Dalronia.Drawing.Fonts.IFont)decorated).Style != Dalronia.Drawing.Fonts.FontStyle.Normal || font.Style != Dalronia.Drawing.Fonts.FontStyle.BoldItalic)))
					{
						decorated.WriteGlyphs(State.Text.Matrix.OffsetX, State.Text.Matrix.OffsetY, this, glyphs, codes, State.Text.FontSize);
						return this;
					}
					// A units-per-em value that differs from the base font is kept only when the
					// difference is exactly 300; any other difference also uses the fallback.
					if (decorated.UnitsPerEm != font.UnitsPerEm && decorated.UnitsPerEm - font.UnitsPerEm != 300)
					{
						decorated.WriteGlyphs(State.Text.Matrix.OffsetX, State.Text.Matrix.OffsetY, this, glyphs, codes, State.Text.FontSize);
						return this;
					}
				}
				Xml.WriteStartElement("Glyphs");
				Xml.WriteAttributeString("Fill", GetFillBrush());
				Xml.WriteAttributeString("FontUri", resources[font].Path);
				Xml.WriteAttributeString("FontRenderingEmSize", NumberWriter.ToString(State.Text.FontSize, Parent.Document.Precision));
				// The text matrix is scaled by 1 / font size because FontRenderingEmSize already
				// carries the size.
				AffineMatrix matrix = State.Text.GetScaledMatrix(1.0d / State.Text.FontSize);
				// Fixed-pitch fonts are written sideways, with a quarter turn prepended to the
				// matrix.
				if (State.Text.Font.IsFixedPitch)
				{
					Xml.WriteAttributeString("IsSideways", "true");
					matrix.Rotate(Math.PI / 2.0d, AffineMatrix.MatrixOrder2.Prepend);
				}
				AffineMatrix transform = new AffineMatrix(AffineMatrix.Multiply(AffineMatrix.Multiply(viewTransform.Elements, matrix.Elements), viewTransform.Elements));
				double originX, originY;
				// With no scale, rotation or skew left, a plain origin is enough. Otherwise the
				// origin is the view offset and the whole transform goes into RenderTransform.
				if (transform.M11 == 1 && transform.M12 == 0.0d && transform.M21 == 0.0d && transform.M22 == 1.0d)
				{
					originX = matrix.OffsetX;
					originY = matrix.OffsetY;
					viewTransform.Transform(ref originX, ref originY);
					Xml.WriteAttributeString("OriginX", NumberWriter.ToString(originX, Parent.Document.Precision));
					Xml.WriteAttributeString("OriginY", NumberWriter.ToString(originY, Parent.Document.Precision));
				}
				else
				{
					Xml.WriteAttributeString("OriginX", NumberWriter.ToString(viewTransform.OffsetX, Parent.Document.Precision));
					Xml.WriteAttributeString("OriginY", NumberWriter.ToString(viewTransform.OffsetY, Parent.Document.Precision));
					Xml.WriteAttributeString("RenderTransform", NumberWriter.ToString(transform.Elements, Parent.Document.Precision, ","));
				}
				if (decorated != null)
				{
					// The simulation depends on what differs: style and units per em give
					// BoldItalicSimulation, style alone gives ItalicSimulation, and units alone
					// give BoldSimulation.
					if (((Dalronia.Drawing.Fonts.IFont)decorated).Style != font.Style)
					{
						if (decorated.UnitsPerEm != font.UnitsPerEm)
						{
							Xml.WriteAttributeString("StyleSimulations", "BoldItalicSimulation");
						}
						else
						{
							Xml.WriteAttributeString("StyleSimulations", "ItalicSimulation");
						}
					}
					else if (decorated.UnitsPerEm != font.UnitsPerEm)
					{
						Xml.WriteAttributeString("StyleSimulations", "BoldSimulation");
					}
				}
				System.Text.StringBuilder indices = new System.Text.StringBuilder();
				System.Text.StringBuilder unicode = new System.Text.StringBuilder();
				double wordSpacing = State.Text.WordSpacing;
				double charSpacing = State.Text.CharSpacing;
				// Each glyph is written one step late, when the next real glyph arrives, so
				// following 65535 glyphs count as characters sharing it. Glyphs 12, 65535, 40 with
				// no spacing give (2:1)12;40.
				int clusterCount = 1;
				int lastGlyph = 65535;
				int code = 0;
				for (int i = 0; i < glyphs.Count; ++i)
				{
					int glyph = (int)glyphs[i];
					code = (int)codes[i];
					// Entries whose code is 65535 add neither text nor an index.
					if (code != 65535)
					{
						if (code > 65535)
						{
							unicode.Append((char)(HighSurrogateBase + (code >> 10)));
							unicode.Append((char)(56320 + (code & 0x03ff)));
						}
						else
						{
							switch (code)
							{
								// XPS reads a UnicodeString that begins with { as escaped, so a
								// leading brace is preceded by {}.
								case '{':
									if (unicode.Length == 0)
									{
										unicode.Append("{}");
									}
									unicode.Append('{');
									break;
								default:
									unicode.Append((char)code);
									break;
							}
						}
						if (glyph == 65535)
						{
							++clusterCount;
						}
						else
						{
							if (lastGlyph != 65535)
							{
								if (clusterCount > 1)
								{
									indices.AppendFormat("({0}:1)", clusterCount);
									clusterCount = 1;
								}
								indices.Append(lastGlyph);
								// The advance is the character spacing, plus the word spacing when
								// the current code is a space, in hundredths and truncated. A
								// spacing of 0.5 gives ,50, and only positive values are written.
								int advance = (int)((charSpacing + (code == ' ' ? wordSpacing : 0.0d)) * 100.0d);
								if (advance > 0)
								{
									indices.Append(',');
									NumberWriter.Write(advance, indices);
								}
								indices.Append(';');
							}
							lastGlyph = glyph;
						}
					}
				}
				// Flushes the last pending glyph with any cluster it still holds.
				if (lastGlyph != 65535)
				{
					if (clusterCount > 1)
					{
						indices.AppendFormat("({0}:1)", clusterCount);
					}
					indices.Append(lastGlyph);
					int lastAdvance = (int)((charSpacing + (code == ' ' ? wordSpacing : 0.0d)) * 100.0d);
					if (lastAdvance > 0)
					{
						indices.Append(',');
						NumberWriter.Write(lastAdvance, indices);
					}
					indices.Append(';');
				}
				if (indices.Length > 0)
				{
					indices.Remove(indices.Length - 1, 1);
				}
				Xml.WriteAttributeString("UnicodeString", unicode.ToString());
				Xml.WriteAttributeString("Indices", indices.ToString());
				Xml.WriteEndElement();
			}
			return this;
		}
		
		public override ContentWriter DrawImage(System.Drawing.Image image, Dalronia.Core.Rectangle2 rect)
		{
			// With no resource for this image and size, nothing is written, though the base class
			// is still called.
			ImageResource resource = resources[image, rect.Width, rect.Height];
			if (resource != null)
			{
				Xml.WriteStartElement("Path");
				// The pending path is set aside and put back so the image frame does not mix into
				// it.
				System.Text.StringBuilder previous = pathData;
				pathData = new System.Text.StringBuilder();
				AddRectangle(rect);
				Xml.WriteAttributeString("Data", pathData.ToString());
				pathData = previous;
				Xml.WriteStartElement("Path.Fill");
				Xml.WriteStartElement("ImageBrush");
				Xml.WriteAttributeString("ImageSource", resource.Path);
				Xml.WriteAttributeString("TileMode", "None");
				// The Viewbox is the rectangle in 96-per-72 units; 72 by 36 gives 0,0,96,48.
				Xml.WriteAttributeString("Viewbox", NumberWriter.ToString(new double[] { 0.0d, 0.0d, rect.Width * 96.0d / 72.0d, rect.Height * 96.0d / 72.0d }, Parent.Document.Precision, ","));
				// Overwriting rect means the base class below receives the flipped rectangle.
				rect = viewTransform.Transform(rect);
				Xml.WriteAttributeString("Viewport", NumberWriter.ToString(new double[] { rect.Left, rect.Bottom, rect.Width, rect.Height }, Parent.Document.Precision, ","));
				Xml.WriteAttributeString("ViewportUnits", "Absolute");
				Xml.WriteAttributeString("ViewboxUnits", "Absolute");
				Xml.WriteEndElement();
				Xml.WriteEndElement();
				Xml.WriteEndElement();
			}
			return base.DrawImage(image, rect);
		}
		
		public BufferStream Stream
		{
			get
			{
				return content;
			}
		}
		
		internal void DrawSymbol(XpsWriter symbol, Dalronia.Core.Rectangle2 position)
		{
			// Without a brush for the symbol, nothing is drawn and no resources are marked.
			BrushResource brush = resources[symbol];
			if (brush != null)
			{
				Xml.WriteStartElement("Path");
				System.Text.StringBuilder previous = pathData;
				pathData = new System.Text.StringBuilder();
				// The symbol's bounds are taken back to drawing space, so AddRectangle's flip
				// yields them again in XPS coordinates.
				AddRectangle(viewTransform.Invert().Transform(symbol.Parent.Bounds));
				Xml.WriteAttributeString("Data", pathData.ToString());
				pathData = previous;
				Xml.WriteAttributeString("Fill", "{StaticResource " + brush.Path + "}");
				// Combines this page's view, the mapping from the symbol's bounds to the target
				// position, and the inverse of the symbol's own view.
				AffineMatrix transform = viewTransform.Clone();
				transform.Multiply(AffineMatrix.FromRectangles(symbol.Parent.Bounds, position));
				transform.Multiply(symbol.viewTransform.Invert());
				Xml.WriteAttributeString("RenderTransform", NumberWriter.ToString(transform.Elements, Parent.Document.Precision, ","));
				Xml.WriteEndElement();
				// Each resource the symbol used is also marked used in this page's dictionary.
				foreach (IXpsResource resource in symbol.resources.usedResources.Keys)
				{
					resources.usedResources[resource] = true;
				}
			}
		}

		internal void Save(Dalronia.Filters.Zip.ZipOutputStream output, string entryName)
		{
			byte[] buffer = new byte[2048];
			int result;

			// The first call closes the counted Canvas elements and the outermost element,
			// flushes, and switches the stream to reading. Later calls only copy again.
			if (saved == false)
			{
				saved = true;

				while (((XpsPenStyle)State).StyleIndex > 0)
				{
					((XpsPenStyle)State).StyleIndex--;
					Xml.WriteEndElement();
				}
				Xml.WriteEndElement();
				Xml.Flush();
				content.Mode = AccessMode.Read;
			}
			// Rewinding on each call lets the same content be copied more than once, in 2048-byte
			// chunks.
			content.Position = 0;

			while ((result = content.Read(buffer, 0, buffer.Length)) != 0)
			{
				output.Write(buffer, 0, result);
			}
		}
	}
}
