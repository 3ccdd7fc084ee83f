/*
 * Lays text out along path segments supplied by the render context, one glyph at a time. Load
 * reads the visibility, scaling and stretch flags and the text from the element's attributes, and
 * InheritFrom then fills any still-unset field from another PathText. Draw builds a glyph buffer
 * from the text and picks a scale matrix, either stretched between the first two segments or
 * uniformly scaled to the path length. It then walks the glyphs, rotating each to the path tangent
 * at its midpoint, extending the context's bounding box and drawing it as its own run.
 * MeasureWidth sums glyph advances with the same width formula that Draw uses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Text;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.TextPaths
{
	internal class PathText : TextElement
	{
		/// <summary>
		/// Each nullable field stays null until Load or InheritFrom sets it, and a null is read as
		/// "not specified".
		/// </summary>
		private Boolean? parentShown;
		private Boolean? shown;
		private Boolean? scaleToPath;
		private Boolean? stretchToSecondPath;
		private String text;

		internal PathText(Dalronia.Xml.ElementContext context, Dalronia.Xml.XmlNode node, Dalronia.Xml.ParseContext parseContext)
			: base(context, node, parseContext)
		{
		}

		public static TextElement Create(Dalronia.Xml.ElementContext context, Dalronia.Xml.XmlNode node, Dalronia.Xml.ParseContext parseContext)
		{
			return new PathText(context, node, parseContext);
		}

		internal static PathText CreateWithFlags(Dalronia.Xml.ElementContext context, Dalronia.Xml.XmlNode node, Dalronia.Xml.ParseContext parseContext, String name, Boolean flag)
		{
			return new PathText(context, node, parseContext);
		}

        /// <summary>
        /// Shown unless either flag is explicitly false, so an element that was never loaded counts
        /// as shown.
        /// </summary>
        public Boolean IsShown
        {
            get { return shown.GetValueOrDefault(true) && parentShown.GetValueOrDefault(true); }
        }


        /// <summary>
        /// Every field is assigned on each call, so values merged in earlier by InheritFrom are
        /// overwritten; call Load before InheritFrom. text is null when the attribute under key
        /// 5167 is missing or is not a KeywordValue.
        /// </summary>
        public void Load(RenderContext context)
        {
            shown = FillBase.n930F(this, 3777);
            parentShown = FillBase.n930F(Parent as TextElement, 5512);
            scaleToPath = FillBase.n930F(this, 2098);
            stretchToSecondPath = FillBase.n930F(this, 2100);
            KeywordValue pattern = Attributes.Get(5167) as KeywordValue;
            text = pattern != null ? pattern.ToString() : null;
        }

        /// <summary>
        /// Only fields that are still null take the source's value, so an explicit false here is
        /// kept rather than replaced.
        /// </summary>
        public void InheritFrom(RenderContext context, PathText source)
        {
            shown = shown ?? source.shown;
            parentShown = parentShown ?? source.parentShown;
            scaleToPath = scaleToPath ?? source.scaleToPath;
            stretchToSecondPath = stretchToSecondPath ?? source.stretchToSecondPath;
            text = text ?? source.text;
        }

        /// <summary>
        /// The layout setup through n765B runs before any early exit, and nothing is drawn when
        /// text is null or n934F gives no segments.
        /// </summary>
        public void Draw(RenderContext context, ElementFrame frame, Measurer measurer)
        {
            context.n765B.n4E5B(this);
            context.n765B.n4E5E(frame);
            context.n765B.n4E5E(this);
            TextLayout layout = context.n765B.Create();
            if (text == null)
                return;

            // textStart and textEnd are the builder cursor before and after the text is appended,
            // and the enumerators below walk between them.
            TextBuilder builder = new TextBuilder();
            TextBuffer textStart = builder.Cursor;
            builder.n1F55(text, layout);
            TextBuffer textEnd = builder.Cursor;
            builder.n1F56(0, false, context.n7E2F.n1F57.Resources.n1F58);
            NodeKind kind = NodeKind.n345E;
            Canvas canvas = context.n9342;
            TextEnumerator glyphs = new TextEnumerator(textStart);
            TextEnumerator runStart = new TextEnumerator(textStart);
            List<PathSegment> segments = context.n934F();
            if (segments == null || segments.Count < 1)
                return;
            PathSegment segment = segments[0];
            Double offset = 0;
            Double textWidth, angle;
            Matrix2 mat = Matrix2.Identity;            
            // Stretch mode needs at least two segments. For example, a first segment 200 long and
            // text 100 wide give scaleX 2. The distance between the two start points times the
            // sine of the angle between the first segment's chord and that line becomes the
            // vertical scale, and glyphs are then placed on the second segment.
            if ((stretchToSecondPath == true) && segments.Count >= 2)
            {
                textWidth = MeasureWidth(glyphs, measurer);
                Vector firstStart = segment.n1CCD(0, out angle);
                Vector firstEnd = segment.n1CCD(segment.Length, out angle);
                Vector secondStart = segments[1].n1CCD(0, out angle);
                segments[1].n1CCD(segments[1].Length, out angle);
                angle = -Utils.n1CD1(firstEnd.X - firstStart.X, firstEnd.Y - firstStart.Y, secondStart.X - firstStart.X, secondStart.Y - firstStart.Y);
                runStart.n1F69(glyphs);
                runStart.MoveNext(textEnd, 0xFFFF);
                Double scaleX = segment.Length / textWidth;
                Vector between = secondStart - firstStart;
                Double scaleY = (between.Length() * Math.Sin(angle)) / runStart.n1F5A;
                mat = new Matrix2(scaleX, 0, 0, scaleY, 0, 0);
                segment = segments[1];
            }
            // Runs after the stretch branch and replaces its matrix when both flags are set,
            // measuring against whichever segment is current. For example, a length of 300 and a
            // width of 150 give a uniform scale of 2.
            if (scaleToPath == true)
            {
                textWidth = MeasureWidth(glyphs, measurer);
                Double scale = segment.Length / textWidth;
                mat = new Matrix2(scale, 0, 0, scale, 0, 0);
            }

            // Glyphs with a null n1415 or with n4EC7 set are skipped and do not advance the
            // offset.
            while (glyphs.MoveNext(textEnd, 0xFFFF))
            {
                if (glyphs.n348D.n1415 != null)
                {
                    if (!glyphs.n348D.n4EC7)
                    {
                        Double glyphWidth;
                        // Code 0x20 adds n33D4 after scaling by n1F5A and leaves out n2192, while
                        // other glyphs add n2192 before scaling. Both results are multiplied by
                        // n33DD.
                        if (glyphs.n348D.n20F1 == 0x20)
                        {
                            glyphWidth = (glyphs.n348D.n1415.Width(measurer) * glyphs.n1F5A + glyphs.n33D4 + glyphs.n33D7) * glyphs.n33DD;
                        }
                        else
                        {
                            glyphWidth = ((glyphs.n348D.n1415.Width(measurer) + glyphs.n2192) * glyphs.n1F5A + glyphs.n33D7) * glyphs.n33DD;
                        }

                        // Drawing ends at the first glyph whose scaled midpoint passes the segment
                        // end, which drops all later glyphs. For example, length 100, offset 95,
                        // scale 1 and width 12 give 95 + 6 = 101 > 100, so it returns.
                        if (offset + (mat.n3513) * glyphWidth / 2 > segment.Length)
                            return;

                        if (offset < 0)
                        {
                            offset += (mat.n3513) * glyphWidth;
                        }
                        else
                        {
                            // A zero offset is moved to 0.05, so the first glyph is never sampled
                            // exactly at the segment start.
                            if (offset == 0) offset += 0.05;
                            // The path is sampled at the glyph's midpoint, and the point is then
                            // moved back half a scaled width along the tangent to get the glyph
                            // origin.
                            Vector pt = segment.n1CCD(offset + (mat.n3513) * glyphWidth / 2, out angle);
                            Double x = pt.X - Math.Cos(angle) * (mat.n3513) * (glyphWidth / 2);
                            Double y = pt.Y + Math.Sin(angle) * mat.n3516 * (glyphWidth / 2);
                            // The negated angle is used for the perpendicular shift, the
                            // bounding-box corners and the draw matrix below.
                            angle = -angle;
                            
                            // Both branches shift the origin perpendicular to the path. Stretch
                            // mode uses half of n20A8 subtracted from the absolute FontBBox top,
                            // while the normal mode uses half the XHeight, each scaled by n1F5A /
                            // n20B0.
                            if (stretchToSecondPath == true)
                            {
                                x += Math.Sin(angle) * (mat.n3513) * ((-glyphs.n348D.n1415.Font.n20A8 / 2 + Math.Abs(glyphs.n348D.n1415.Font.FontBBox.Top)) * glyphs.n1F5A / glyphs.n348D.n1415.Font.n20B0);
                                y += Math.Cos(angle) * mat.n3516 * ((-glyphs.n348D.n1415.Font.n20A8 / 2 + Math.Abs(glyphs.n348D.n1415.Font.FontBBox.Top)) * glyphs.n1F5A / glyphs.n348D.n1415.Font.n20B0);
                            }
                            else
                            {
                                x += Math.Sin(angle) * (mat.n3513) * (glyphs.n348D.n1415.Font.XHeight * glyphs.n1F5A / glyphs.n348D.n1415.Font.n20B0 / 2);
                                y += -Math.Cos(angle) * mat.n3516 * (glyphs.n348D.n1415.Font.XHeight * glyphs.n1F5A / glyphs.n348D.n1415.Font.n20B0 / 2);
                            }

                            // These four points are the glyph box corners from n4906 and n4907,
                            // rotated by the angle, transformed by mat and offset to (x, y), and
                            // each is added to the context's bounding box.
                            context.n7E2F.BBox.n37AC(mat.Transform(Math.Sin(angle) * glyphs.n1F5A * glyphs.n348D.n1415.n4906(measurer), -Math.Cos(angle) * (glyphs.n1F5A * glyphs.n348D.n1415.n4906(measurer))) + new Vector(x, y));
                            context.n7E2F.BBox.n37AC(mat.Transform(Math.Cos(angle) * glyphWidth - glyphs.n1F5A * Math.Sin(angle) * glyphs.n348D.n1415.n4907(measurer), Math.Sin(angle) * glyphWidth + glyphs.n1F5A * Math.Cos(angle) * glyphs.n348D.n1415.n4907(measurer)) + new Vector(x, y));
                            context.n7E2F.BBox.n37AC(mat.Transform(Math.Sin(-angle) * glyphs.n1F5A * glyphs.n348D.n1415.n4907(measurer), Math.Cos(angle) * (glyphs.n1F5A * glyphs.n348D.n1415.n4907(measurer))) + new Vector(x, y));
                            context.n7E2F.BBox.n37AC(mat.Transform(Math.Cos(angle) * glyphWidth + glyphs.n1F5A * Math.Sin(angle) * glyphs.n348D.n1415.n4906(measurer), Math.Sin(angle) * glyphWidth - glyphs.n1F5A * Math.Cos(angle) * glyphs.n348D.n1415.n4906(measurer)) + new Vector(x, y));

                            // runStart is copied from the current position and moved back with
                            // n4E31, so the run handed to DrawText covers this glyph up to glyphs.
                            runStart.n1F69(glyphs);
                            runStart.n4E31(textStart, 0xFFFF);
                            context.n7E2F.DrawText(new TextRun(runStart.Clone(), glyphs.Clone()),
                                new Matrix2(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), x, y).Multiply(mat), kind, canvas);

                            // The offset advances by the horizontal scale times the glyph width,
                            // matching the midpoint test above.
                            offset += (mat.n3513) * glyphWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on a clone, so the caller's enumerator keeps its position, and it reads to the end
        /// of the buffer (null limit). Glyphs with n4EC7 or n4E36 set add nothing to the width.
        /// </summary>
        public static Double MeasureWidth(TextEnumerator source, Measurer measurer)
        {
            Double width = 0;
            TextEnumerator glyphs = new TextEnumerator(source.Clone());
            while (glyphs.MoveNext(null, 0xFFFF))
            {
                TextMeasure.GlyphInfo glyph = glyphs.n348D;
                if (!glyph.n4EC7 && !glyph.n4E36)
                {
                    if (glyph.n20F1 == 0x20)
                    {
                        width += (glyph.n1415.Width(measurer) * glyphs.n1F5A + glyphs.n33D4 + glyphs.n33D7) * glyphs.n33DD;
                    }
                    else
                    {
                        width += ((glyph.n1415.Width(measurer) + glyphs.n2192) * glyphs.n1F5A + glyphs.n33D7) * glyphs.n33DD;
                    }
                }
            }
            return width;
        }
	}
}
