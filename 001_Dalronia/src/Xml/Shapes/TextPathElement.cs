/*
 * Lays a text string out as glyphs on a VML shape, scaled to fit either the shape or its path.
 * Init reads the flags and text from the attributes and the font family from the style defaults.
 * It shapes the text once at size 12 and sums the width and ascent/descent of glyphs with a
 * nonzero index. From these it builds a transform mapping the text rectangle toward the shape
 * rectangle, followed by rotation about the shape's centre. Draw, which needs Init first, may add
 * a shear from the first two path points, concatenates the transform and lays out every shaped
 * glyph through a row layouter. A nested recorder turns replayed path drawing into a PathBuilder.
 */
using System;
using System.Collections;

using Dalronia.Unicode;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Fonts;
using Dalronia.Core;

namespace Dalronia.XML.Shapes
{
    using StyleValue = Dalronia.XML.IdentifierValue;
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using Token = Dalronia.XML.Token;
    using DoubleValue = Dalronia.XML.UnitLength;
    using AttributeList = Dalronia.XML.ValueList;
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class TextPathElement : PathShape
    {

        /// <summary>
        /// Set by Init; Draw reads its Path, Style and Transform.
        /// </summary>
        private FormulaShape element;
        private bool enabled;
        private string text;
        private string fontFamily;
        private bool fitPath;
        private bool fitShape;
        private double rotation;
        private double width;
        private double totalHeight;
        private double maxAscent;
        private double maxDescent;
        /// <summary>
        /// Created in Init and reused by Draw for its glyph list, so Init must run before Draw.
        /// </summary>
        private TextShaper shaper;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        /// <summary>
        /// Hold the index and code point of every glyph with a nonzero index; Init replaces both
        /// lists each time it runs.
        /// </summary>
        private ArrayList glyphIndices = new ArrayList();
        private ArrayList codePoints = new ArrayList();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="context"></param>
        /// <param name="source"></param>
        public TextPathElement(AttributeKey name, NodeContext context, NodeSource source) : 
                base(name, context, source)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public TextPathElement()
        {
        }
        internal override void Init(FormulaShape shape)
        {
			element = shape;
			// Attributes are matched by key Id. For the boolean ones, any token type other than
			// BooleanParser.KeywordTrue gives false, and unmatched Ids are ignored.
			foreach (DictionaryEntry entry in Attributes)
			{
				switch (((AttributeKey)entry.Key).Id)
				{
				case 406:
					if (((Token)entry.Value).Type == BooleanParser.KeywordTrue)
					{
						enabled = true;
					}
					else
					{
						enabled = false;
					}
					break;
				case 572:
					text = ((StyleValue)entry.Value).String;
					break;
				case 232:
					if (((Token)entry.Value).Type == BooleanParser.KeywordTrue)
					{
						fitPath = true;
					}
					else
					{
						fitPath = false;
					}
					break;
				case 233:
					if (((Token)entry.Value).Type == BooleanParser.KeywordTrue)
					{
						fitShape = true;
					}
					else
					{
						fitShape = false;
					}
					break;
				}
			}
			if (Style != null)
			{
				// The entry with Id 247 supplies the font family from the first item of its list;
				// if several match, the last wins.
				foreach (DictionaryEntry styleEntry in Style.DefaultValues)
				{
					if (((AttributeKey)styleEntry.Key).Id == 247)
					{
						fontFamily = ((StyleValue)((AttributeList)styleEntry.Value).Items[0]).String;
					}
				}
			}
			// The rotation is converted as a pixel length; without a style value, the earlier
			// value (zero at first) is kept and copied to the shape.
			if (element.Style != null && element.Style.GetValue(VmlSchema.Rotation) != null)
			{
				rotation = ((DoubleValue)element.Style.GetValue(VmlSchema.Rotation)).GetLength(LengthContext.Pixel, element);
			}
			element.Rotation = rotation;
			FlowNodeList nodes = new FlowNodeList();
			TextPathElement.TextRun run = new TextPathElement.TextRun(text);
			nodes.Add(run);
			// Shaping uses a fixed size of 12, and the same value scales the font metrics when the
			// text rectangle is built below.
			int fontSize = 12;
			TextFormat format = new TextFormat(fontSize);
			format.FontMatch = new FontMatchEntry(new FontFamily[] { new FontFamily(fontFamily) }, FontStyle.Normal, 400, 100);
			shaper = new TextShaper(nodes, format, element.ParentGroup.Resources, Orientation.RightUp, null, fontSize);
			width = 0d;
			// Starting at negative infinity lets the first counted glyph set the maxima; if no
			// glyph counts, they stay infinite and the check before the transform skips it.
			maxDescent = double.NegativeInfinity;
			maxAscent = double.NegativeInfinity;
			glyphIndices = new ArrayList();
			codePoints = new ArrayList();
			foreach (TextShaper.Glyph glyph in shaper.GlyphList)
			{
				// A DecoratedFont is replaced by its Parent before its metrics are read.
				if (glyph.Font is DecoratedFont) {
					glyph.Font = (glyph.Font as DecoratedFont).Parent;
				}
				// Glyphs with index 0 add nothing to width or metrics, though Draw still passes
				// them to the layouter.
				if (glyph.GlyphIndex != 0)
				{
					glyphIndices.Add(glyph.GlyphIndex);
					codePoints.Add(glyph.CodePoint);

					maxDescent = Math.Max(maxDescent, glyph.Font.Metrics[glyph.GlyphIndex].Bottom);
					maxAscent = Math.Max(maxAscent, glyph.Font.Metrics[glyph.GlyphIndex].Top);
					width += glyph.Width(false);
				}
			}
			totalHeight = maxAscent + maxDescent;
            
			Rectangle2 textBounds;
			// With maxAscent 0.8 and maxDescent −0.2, fitPath gives Rectangle2(0, 0, width, 12),
			// and otherwise Rectangle2(0, 2.4, width, 9.6).
			if (fitPath)
			{
				textBounds = new Rectangle2(0, 0, width, maxAscent * fontSize - maxDescent * fontSize);
			}
			else
			{
				textBounds = new Rectangle2(0, -maxDescent * fontSize, width, maxAscent * fontSize);
			}
			// Stays an empty rectangle unless fitShape is set, in which case the style width and
			// height give its size as fractions.
			Rectangle2 shapeBounds = new Rectangle2();
			if (fitShape)
			{
				shapeBounds = new Rectangle2(0, 0, ((DoubleValue)element.Style.GetValue(VmlSchema.Width)).GetLength(LengthContext.Fraction, element), ((DoubleValue)element.Style.GetValue(VmlSchema.Height)).GetLength(LengthContext.Fraction, element));
			}
			// The transform is only built when width times totalHeight is nonzero and maxDescent
			// is finite; otherwise Transform keeps its earlier value.
			if (!(width * totalHeight == 0d || double.IsNaN(maxDescent * maxDescent) || double.IsInfinity(maxDescent * maxDescent)))
			{
				Transform = AffineMatrix.FromRectangles(textBounds, shapeBounds);
				rotation = element.Rotation;
				// The rotation is appended after the rectangle mapping and turns about the centre
				// of the shape rectangle.
				Transform.Multiply(AffineMatrix.CreateRotation(rotation, shapeBounds.Width / 2, shapeBounds.Height / 2), AffineMatrix.MatrixOrder2.Append);
			}
		}
        internal override void Draw(ContentWriter writer)
        {
			// Nothing is drawn unless one fit flag is set and the shape has a path.
			if ((!fitShape && !fitPath) || element.Path == null)
			{
				return;
			}
			double spacing = 0;
			if (fitPath && element.Path != null && element.Path.PathData != null)
			{
				PathData2 pathData = element.Path.PathData;
				// The first four path values give a start and an end point, both mapped through
				// the shape's transform.
				Point start = new Point(pathData.GetValue(0, element), pathData.GetValue(1, element));
				Point end = new Point(pathData.GetValue(2, element), pathData.GetValue(3, element));
				start = element.Transform.Transform(start);
				end = element.Transform.Transform(end);
				double shapeHeight = ((DoubleValue)element.Style.GetValue(VmlSchema.Height)).GetLength(LengthContext.Fraction, element);
				double shapeWidth = ((DoubleValue)element.Style.GetValue(VmlSchema.Width)).GetLength(LengthContext.Fraction, element);
				// With height 100, start.Y 10 and end.Y 60, offset is 50, and the appended matrix
				// is (1, 50/width, 0, 0.5, 0, 0).
				double offset = shapeHeight - (end.Y - start.Y);
				Transform.Multiply(new AffineMatrix(1, (shapeHeight - offset) / shapeWidth, 0, offset / shapeHeight, 0, 0), AffineMatrix.MatrixOrder2.Append);
			}

			writer.ConcatMatrix(Transform);
			writer.SetTextRenderMode(element.Owner);
			// Draw all glyphs.
			RowLayouter layouter = RowLayouter.Create(writer, FuzzyNumber.Create(spacing, 1, false), FuzzyNumber.None, spacing, 0);
			// Layout begins at the origin mapped through the transform, with zero spacing.
			layouter.Begin(Orientation.RightUp, Transform.Transform(new Point2D(0, 0)));
			foreach (TextShaper.Glyph glyph in shaper.GlyphList)
			{
				layouter.AddItem(glyph.CodePoint, glyph.GlyphIndex, glyph.BidiLevel, glyph.Font, glyph.FontSize, glyph.Kerning, 0);
			}
			layouter.Flush();
        }

        private PathBuilder BuildPath()
        {
            // Replays the shape's path into a recorder and returns its segments, or null when the
            // path has no data.
            TextPathElement.PathRecorder recorder = new TextPathElement.PathRecorder();
            if (element.Path.PathData == null)
            {
                return null;
            }
            element.Path.Draw(recorder);
            return recorder.Path;
        }
        public void HandleGlyph(TextShaper.Glyph glyph, ContentWriter writer, Point origin, double angle)
        {
        }
        /// <summary>
        /// Wraps one string as a single text unit for the shaper; it reports no parent, contents or
        /// children, zero size and IsEmpty true, and Measure returns the format unchanged.
        /// </summary>
        internal class TextRun : ITextUnit
        {

            /// <summary>
            /// StartIndex and EndIndex are only stored and returned through their properties.
            /// </summary>
            private int startIndex;
            private int endIndex;
            private string text;
            private IFont font;
            private BidiClass direction;

            internal TextRun(string value)
            {
                text = value;
            }
            public ITextUnit Parent
            {
                get { return null; }
            }
            public UnitKind Type
            {
                get { return UnitKind.Text; }
            }
            public IList Contents
            {
                get { return null; }
            }
            public IList Children
            {
                get { return null; }
            }

            public int StartIndex
            {
                get { return startIndex; }
                set { startIndex = value; }
            }
            public int EndIndex
            {
                get { return endIndex; }
                set { endIndex = value; }
            }
            public string Text
            {
                get
                {
                    return text;
                }
            }
            public IFont Font2
            {
                get { return font; }
                set { font = value; }
            }
            /// <summary>
            /// Returns the text format unchanged.
            /// </summary>
            /// <param name="format"></param>
            /// <param name="size"></param>
            /// <returns></returns>
            public TextFormat Measure(TextFormat format, double size)
            {
                return format;
            }
            public int Width { get { return 0; } }
            public int Height { get { return 0; } }
            public int Baseline { get { return 0; } }
            public bool IsEmpty { get { return true; } }
            public Hashtable GetAttributes()
            {
                return null;
            }
            public byte HitTest(Orientation orientation, TextShaper.Glyph glyph)
            {
                return 0;
            }

            public BidiClass Direction
            {
                get { return direction; }
                set { direction = value; }
            }
			public void Reset2()
			{

			}
            public void Layout(TextShaper textShaper)
            {

            }
        }
        /// <summary>
        /// Content writer that records the drawn lines and curves into a path.
        /// </summary>
        private class PathRecorder : ContentWriter
        {

            private PathBuilder path;
            /// <summary>
            /// MoveTo only moves the current point; LineTo and CurveTo add a segment starting at
            /// the current point and then move it to the segment's end.
            /// </summary>
            private double currentX;
            private double currentY;
            public override ContentWriter CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
            {
                path.AddCubicCurve(currentX, currentY, x1, y1, x2, y2, x3, y3);
                currentX = x3;
                currentY = y3;
                return this;
            }
            public override ContentWriter MoveTo(double x, double y)
            {
                currentX = x;
                currentY = y;
                return this;
            }
            public override ContentWriter LineTo(double x, double y)
            {
                path.AddLine(currentX, currentY, x, y);
                currentX = x;
                currentY = y;
                return this;
            }
            public PathRecorder()
            {
                path = new PathBuilder();
            }
            public PathBuilder Path
            {
                get
                {
                    return path;
                }
            }
        }
    }
}
