/*
 * Turns a laid-out publication into a PDF file. Save calls Initialize to set up the output stream,
 * signer, conformance intent, encryption and writer. It then serializes each page's graphics
 * recorders into a content stream and keeps that page's resource dictionary. Finish writes the
 * page tree, optional content, destinations, outlines, attachments, output intents, catalog, info,
 * encryption dictionary, cross-reference table and trailer. The class is also the visitor that
 * path segments call back, and a stack of cached graphics states mirrors the PDF save/restore
 * nesting so unchanged colour, line and text operators are skipped. Initialize must run before any
 * WritePage, and every page must be written before Finish, because WritePageObject looks up the
 * resources that WritePage stored.
 */
using Rectangle2 = Dalronia.BoundingBox;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using IStreamEncoder = Dalronia.PDF.IPdfEncoder;
using StreamKind = Dalronia.PDF.ObjectKind;
using ResourceDictionary = Dalronia.Pdf.PdfResources;
using Encoding = System.Text.Encoding;
using GrayscaleColorSpace = Dalronia.Drawing.Colors.DeviceGray;
using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
using ViewPrintFlags = Dalronia.Drawing.OptionalContent.ContentUsage;
using PathBuilder = Dalronia.Drawing.PathBuilder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

using Dalronia;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Rendering;
using Dalronia.Drawing.Text;
using Dalronia.Drawing.Layout;
using Dalronia.Fonts;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Graphics;
using Dalronia.Text;

namespace Dalronia.Pdf
{

    /// <summary>
    /// Deriving from PathBuilder lets Write(IPathVisitable) apply each segment to this instance, so
    /// the overrides below emit content operators directly. Implementing IFontInfo gives font code
    /// a subset tag and the document creation date.
    /// </summary>
    public class PdfDocumentWriter : PathBuilder, IDocumentWriter, IFontInfo
    {
        /// <summary>
        /// Only stores the context and reads the output options; the cast throws if the
        /// configuration entry holds another type. Nothing is written until Initialize creates the
        /// writer.
        /// </summary>
        public PdfDocumentWriter(PublishingContext context)
        {
            this.context = context;
            // These options are read again in Initialize for security settings and signing, in
            // ApplyOutputIntent for the profile choice, and in WritePageContent for UseEncoding.
            options = (PdfOutputOptions)context.configuration[PageSetting.PdfOutputOptions];
        }

        /// <summary>
        /// Registered in Initialize as the text renderer's FontFilter. It returns false only for
        /// fonts whose Kind2 is Named, and true for every other kind.
        /// </summary>
        private static bool FilterFont(Dalronia.Fonts.Font font)
        {
            return !(font.Kind2 == FontTableTag.Named);
        }

        /// <summary>
        /// The segment callbacks map onto content operators as follows: SetOrigin writes a move-to,
        /// MoveTo writes a line-to, the four-argument LineTo writes a rectangle, SetLastPoint
        /// writes a curve and ResetToOrigin writes a close-path. The operator is emitted before the
        /// base class records the point.
        /// </summary>
        public override void SetOrigin(double x, double y)
        {
            writer.Content.MoveTo(x, y);

            base.SetOrigin(x, y);
        }

        /// <summary>
        /// Emits a straight segment from the current point to (x, y), then lets the base class
        /// record the new point.
        /// </summary>
        public override void MoveTo(double x, double y)
        {
            writer.Content.LineTo(x, y);

            base.MoveTo(x, y);
        }

        /// <summary>
        /// The rectangle operator needs a lower-left corner and a positive size, so the two corners
        /// are normalized. For example, (10,40) and (30,20) give x=10, y=20, width=20 and
        /// height=20.
        /// </summary>
        public override void LineTo(double x1, double y1, double x2, double y2)
        {
            writer.Content.Rectangle(
                Math.Min(x1, x2), Math.Min(y1, y2),
                Math.Abs(x1 - x2), Math.Abs(y1 - y2));

            // A rectangle is a complete closed subpath of its own, so the tracked origin and last
            // point are set to NaN rather than left pointing at either corner.
            originX = lastX = originY = lastY = double.NaN;
        }

        /// <summary>
        /// Writes a cubic curve with two control points and an end point. The end point is assigned
        /// to lastX and lastY inside the argument list, so later segments continue from it.
        /// </summary>
        public override void SetLastPoint(
            double x1, double y1, double x2,
            double y2, double x3, double y3)
        {
            writer.Content.CurveTo(x1, y1, x2, y2,
                lastX = x3, lastY = y3);
        }

        /// <summary>
        /// Closing a subpath returns the current point to the subpath's start, so the last point is
        /// reset to the stored origin to match.
        /// </summary>
        public override void ResetToOrigin()
        {
            writer.Content.ClosePath();

            lastX = originX;
            lastY = originY;
        }

        /// <summary>
        /// Only raises the flag. Write(IPathVisitable) clears it before visiting and returns it,
        /// and callers use it to choose the closed or open fill and clip operators.
        /// </summary>
        public override void ClosePath()
        {
            pathClosed = true;
        }

        /// <summary>
        /// Splits a flat array into nested groups of at most ten so the page tree stays shallow.
        /// With 25 items, groupCount is 25/10+1=3 and the remainder is 1, so the groups hold 9, 8
        /// and 8 items. With 30 items, the exact multiple drops groupCount to 3, giving 10, 10 and
        /// 10. The array must not be empty: zero items make groupCount zero, and the modulo would
        /// throw.
        /// </summary>
        private static object[] SplitPages(object[] items)
        {
            int groupCount = items.Length/10 + 1;
            if (items.Length%10 == 0)
                --groupCount;
            // The first `remainder` groups take one extra item, so group sizes never differ by
            // more than one.
            int remainder = items.Length%groupCount;

            object[][] groups = new object[groupCount][];
            int index = 0;
            for (int group = 0; group < groupCount; ++group)
            {
                int size = items.Length/groupCount;
                if (group < remainder)
                    ++size;
                groups[group] = new object[size];

                for (int item = 0; item < size; ++item, ++index)
                    groups[group][item] = items[index];
            }

            // More than ten groups are grouped again one level up. For example, 250 items make 25
            // groups, which the recursive call folds into 3 groups of 9, 8 and 8 groups.
            if (groupCount > 10)
                return SplitPages(groups);

            return groups;
        }

        /// <summary>
        /// A plain colour is invisible when its alpha is below alphaThreshold: 0.04 is skipped and
        /// 0.05 is drawn. A gradient is invisible only when every non-null start and end colour of
        /// every stop is below the threshold, so a gradient with no stops also counts as invisible.
        /// </summary>
        private bool IsInvisible(ColorValue color)
        {
            if (color.ColorSpace is GradientBrush)
            {
                var brush = color.ColorSpace as GradientBrush;
                var invisible = true;
                foreach (var stop in brush.Stops)
                {
                    if (stop.StartColor != null && stop.StartColor.Alpha >= alphaThreshold)
                        invisible = false;
                    if (stop.EndColor != null && stop.EndColor.Alpha >= alphaThreshold)
                        invisible = false;
                }
                return invisible;
            }

            return color.Alpha < alphaThreshold;
        }

        /// <summary>
        /// Emits any needed transparency graphics state first, and only then compares the colour
        /// with the cache. This way an alpha change is written even when the colour itself is
        /// unchanged. A null or invisible fill writes nothing.
        /// </summary>
        private void Write(FillOptions fill)
        {
            ColorValue color;
            if (fill == null || IsInvisible(fill.FillColor))
                return;

            // CreateTransparencyState returns null when neither alpha nor soft mask changes.
            // Otherwise GetName registers the state in the current page's resources and returns
            // the name used by the set-graphics-state operator.
            var transparency = CreateTransparencyState(fill);
            if (transparency != null)
                writer.Content.SetGraphicsState(resources.GetName(transparency));

            if (fill.Color.Equals(states.Peek().Stroke.FillColor))
                return;

            // The cache stores the colour as given, before ConvertForConformance, while the
            // operators below write the converted colour.
            states.Peek().Stroke.FillColor = fill.FillColor;
            color = conformance.ConvertForConformance(fill.Color);
            
            // Spaces that need a resource entry (ICC, indexed, separation, DeviceN) are selected
            // by resource name before their components are set. Calibrated RGB uses the writer's
            // single shared CalibratedRgb resource. Device RGB, CMYK and gray use the shorthand
            // operators, which set the space and the colour in one step. Any type not listed here
            // emits no operator.
            switch (color.ColorSpace.Type)
            {
                case NamedColor.IccBased:
                case NamedColor.Indexed:
                case NamedColor.Separation:
                case NamedColor.DeviceN:
                    writer.Content.SetFillColorSpace(resources.GetName(color.ColorSpace));
                    writer.Content.SetFillColor(color.Components);
                    break;

                case NamedColor.CalibratedRgb:
                    writer.Content.SetFillColorSpace(resources.GetName(writer.CalibratedRgb));
                    writer.Content.SetFillColor(color.Components);
                    break;

                // Pattern-like fills select the Pattern colour space and pass the pattern's
                // resource name as the colour value instead of numeric components.
                case NamedColor.Pattern:
                case NamedColor.Shading:
                case NamedColor.Tiling:
                case NamedColor.Gradient:
                    writer.Content.SetFillColorSpace("/Pattern");
                    writer.Content.SetFillColor(resources.GetName(color.ColorSpace));
                    break;

                case NamedColor.Rgb:
                case NamedColor.Srgb:
                    writer.Content.SetFillRgb(color.Components);
                    break;

                case NamedColor.Cmyk:
                    writer.Content.SetFillCmyk(color.Components);
                    break;

                case NamedColor.Gray:
                    writer.Content.SetFillGray(color.Components);
                    break;
            }
        }

        /// <summary>
        /// Emits only the stroke properties that differ from the cached stroke state on top of the
        /// stack, and updates the cache as it goes. When the stroke is null or its colour is
        /// invisible, the method returns at once, so width, cap, join, miter and dash are not
        /// updated either. Unlike the fill path, the colour is converted before the comparison, so
        /// the cache holds the converted value.
        /// </summary>
        private void Write(StrokeOptions stroke)
        {
            if (stroke == null || IsInvisible(stroke.color))
                return;

            var color = stroke.Color;
            color = conformance.ConvertForConformance(color);

            if (!color.Equals(states.Peek().Stroke.StrokeColor))
            {
                states.Peek().Stroke.StrokeColor = color;

                // The colour-space selection mirrors Write(FillOptions), using the stroking
                // variants of each operator.
                switch (color.ColorSpace.Type)
                {
                    case NamedColor.Pattern:
                    case NamedColor.Shading:
                    case NamedColor.Tiling:
                    case NamedColor.Gradient:
                        writer.Content.SetStrokeColorSpace("/Pattern");
                        writer.Content.SetStrokeColor(resources.GetName(color.ColorSpace));
                        break;

                    case NamedColor.IccBased:
                    case NamedColor.Indexed:
                    case NamedColor.Separation:
                    case NamedColor.DeviceN:
                        writer.Content.SetStrokeColorSpace(resources.GetName(color.ColorSpace));
                        writer.Content.SetStrokeColor(color.Components);
                        break;

                    case NamedColor.CalibratedRgb:
                        writer.Content.SetStrokeColorSpace(resources.GetName(writer.CalibratedRgb));
                        writer.Content.SetStrokeColor(color.Components);
                        break;

                    case NamedColor.Rgb:
                    case NamedColor.Srgb:
                        writer.Content.SetStrokeRgb(color.Components);
                        break;

                    case NamedColor.Cmyk:
                        writer.Content.SetStrokeCmyk(color.Components);
                        break;

                    case NamedColor.Gray:
                        writer.Content.SetStrokeGray(color.Components);
                        break;
                }

                // Stroke alpha is tracked apart from the colour. A new TransparencyState keeps the
                // cached fill alpha and soft mask and replaces only the stroke alpha. It is
                // written only when the conformance intent allows transparency, and only when the
                // colour itself changed.
                if (color.Alpha != states.Peek().PatternInfo.StrokeAlpha && conformance.SupportsTransparency)
                {
                    var transparency = new TransparencyState(states.Peek().PatternInfo.FillAlpha, color.Alpha, states.Peek().PatternInfo.SoftMask);

                    writer.Content.SetGraphicsState(resources.GetName(transparency));
                    states.Peek().PatternInfo.StrokeAlpha = color.Alpha;
                }
            }

            // Line width is written only when it differs from the cached width.
            if (states.Peek().Stroke.LineWidth != stroke.width)
            {
                states.Peek().Stroke.LineWidth = stroke.width;
                writer.Content.SetLineWidth(stroke.Width);
            }

            if (states.Peek().Stroke.LineCap != stroke.Cap)
            {
                states.Peek().Stroke.LineCap = stroke.Cap;
                // PDF line cap codes: 2 is projecting square, 1 is round, and 0 is butt. Any other
                // LineCap2 value is written as butt.
                switch (stroke.Cap)
                {
                    case LineCap2.Square:
                        writer.Content.SetLineCap(2);
                        break;

                    case LineCap2.Round:
                        writer.Content.SetLineCap(1);
                        break;

                    default:
                        writer.Content.SetLineCap(0);
                        break;
                }
            }

            if (states.Peek().Stroke.LineJoin != stroke.Join2)
            {
                states.Peek().Stroke.LineJoin = stroke.Join;
                // PDF line join codes: 2 is bevel, 1 is round, and 0 is miter. A LineJoin2 value
                // not listed here still updates the cache but emits no operator.
                switch (stroke.Join2)
                {
                    case LineJoin2.Bevel:
                        writer.Content.SetLineJoin(2);
                        break;

                    case LineJoin2.Round:
                        writer.Content.SetLineJoin(1);
                        break;

                    case LineJoin2.Miter:
                        writer.Content.SetLineJoin(0);
                        break;
                }
            }

            // Miter limit is written only when it differs from the cached value.
            if (states.Peek().Stroke.MiterLimit != stroke.miterLimit)
            {
                states.Peek().Stroke.MiterLimit = stroke.miterLimit;
                writer.Content.SetMiterLimit(stroke.miterLimit);
            }

            // A null dash style is recorded in the cache but writes no dash operator.
            if (!states.Peek().Stroke.DashPattern.Equals(stroke.dashStyle))
            {
                states.Peek().Stroke.DashPattern = stroke.dashStyle;
                if (stroke.DashStyle != null)
                    writer.Content.SetDash(stroke.dashStyle);
            }
        }

        /// <summary>
        /// Applies every segment to this writer, so the overrides above emit the path-construction
        /// operators. Returns whether any segment called ClosePath. A null path writes nothing and
        /// returns false.
        /// </summary>
        private bool Write(IPathVisitable<double> path)
        {
            if (path == null)
                return false;

            pathClosed = false;
            foreach (var segment in path.Segments)
                segment.Apply(this);

            return pathClosed;
        }

        /// <summary>
        /// Handler for the text renderer's RunDrawn event; it emits state changes and then the
        /// glyphs of one run. When only the translation of the text matrix changes, a relative move
        /// is written instead of a full matrix. For identity scaling, moving from a translation of
        /// (100,700) to (100,686) writes a move of (0,-14).
        /// </summary>
        private void DrawText(
            Matrix2 matrix,
            TextRunRenderer.RunState run)
        {
            if (matrix != textMatrix)
            {
                if (matrix.M11 != textMatrix.M11 ||
                    matrix.M12 != textMatrix.M12 ||
                    matrix.M21 != textMatrix.M21 ||
                    matrix.M22 != textMatrix.M22)
                {
                    // A change in scale, rotation or skew cannot be expressed as a relative move,
                    // so the whole matrix is written.
                    writer.Content.SetTextMatrix(matrix);
                }
                else
                {
                    var offset = textMatrix.Invert().Multiply(matrix);
                    writer.Content.MoveText(offset.OffsetX, offset.OffsetY);
                }

                textMatrix = matrix;
            }

            // Only the first entry of each per-glyph array is used for the whole run. Horizontal
            // scaling is a percentage in PDF, so a scale of 0.9 is written as 90.
            if (states.Peek().Text.HorizontalScale != run.Scales[0])
            {
                writer.Content.SetHorizontalScaling((run.Scales[0] * 100));
                states.Peek().Text.HorizontalScale = run.Scales[0];
            }
            if (states.Peek().Text.CharacterSpacing != run.LetterSpacings[0])
            {
                writer.Content.SetCharacterSpacing(run.LetterSpacings[0]);
                states.Peek().Text.CharacterSpacing = run.LetterSpacings[0];
            }
            if (states.Peek().Text.WordSpacing != run.WordSpacings[0])
            {
                writer.Content.SetWordSpacing(run.WordSpacings[0]);
                states.Peek().Text.WordSpacing = run.WordSpacings[0];
            }
            // The run's font size is cached in Text.TextRise. The font operator sets name and size
            // together, so a change to either one re-emits both.
            if (states.Peek().Text.FontName != resources.GetName(run.CurrentFont) ||
                states.Peek().Text.TextRise != run.Sizes[0])
            {
                writer.Content.SetFont(resources.GetName(run.CurrentFont), run.Sizes[0]);
                states.Peek().Text.TextRise = run.Sizes[0];
                states.Peek().Text.FontName = resources.GetName(run.CurrentFont);
            }

            textMatrix = matrix;
            // Splits the run into chunks that each end at a glyph with a nonzero advance
            // adjustment. If the first chunk already reaches the end of the text, the run is
            // written as one string shown with Tj. Otherwise an array is opened, each chunk is
            // followed by its adjustment in thousandths, and the last chunk closes the array with
            // TJ.
            for (int i = 0; i < run.Text.Length; )
            {
                int j = i;
                // Scans forward to the first glyph whose advance is not zero and includes that
                // glyph in the chunk. For a 4-glyph run with advances [0, 0.002, 0, 0], the first
                // chunk is glyphs 0 and 1, followed by -2, and the second chunk is glyphs 2 and 3,
                // giving [(ab)-2(cd)] TJ.
                for (; j < run.Text.Length; j++)
                    if (j < run.Advances.Count)
                    {
                        if (run.Advances[j] != 0)
                        {
                            j++;
                            break;
                        }
                    }
                    else
                    {
                        // When Advances is shorter than the text, j is set to the last index, and
                        // the loop increment then makes it equal to the length. For example, 5
                        // glyphs with 2 advances make everything from the scan position to the end
                        // a single chunk.
                        j = run.Text.Length - 1;
                    }

                if (i == 0)
                {
                    if (j == run.Text.Length)
                    {
                        WriteGlyphs(run, i, j);
                        writer.Buffer.Append(" Tj\r");
                        break;
                    }
                    writer.Buffer.Append('[');
                }
                else
                {
                    // When the final chunk ends the run, the adjustment of its last glyph is not
                    // written, because nothing follows it.
                    if (j == run.Text.Length)
                    {
                        WriteGlyphs(run, i, j);
                        writer.Buffer.Append("] TJ\n");
                        break;
                    }
                }

                WriteGlyphs(run, i, j);
                // The adjustment is negated and scaled to thousandths of text space. An advance of
                // 0.002 becomes -2, and an advance of -0.01 becomes 10.
                writer.Buffer.Append((int)(-run.Advances[j - 1] * 1000));

                i = j;
            }
        }

        /// <summary>WinAnsiEncoding, the encoding of the simple TrueType fonts (FontEmbedder).</summary>
        private static readonly StandardFontEncoding winAnsi = new StandardFontEncoding(FontNameId.Helvetica);

        /// <summary>
        /// The string form is chosen by the font kind of the run's first glyph, so all glyphs in
        /// the range must share that font. An empty range (end not greater than start) writes
        /// nothing.
        /// </summary>
        private void WriteGlyphs(TextRunRenderer.RunState run, int start, int end)
        {
            if (end > start)
            {
                switch (run.Glyphs[0].Font.Kind2)
                {
                    case FontTableTag.Type1:
                    case FontTableTag.TrueType:
                    case FontTableTag.Named:

                        writer.Buffer.Append('(');
                        for (int i = start; i < end; i++)
                        {
                            // A standard font's glyph holds the character's code in the font's encoding, a TrueType font's
                            // character is written in its WinAnsi code; each is written as one byte.
                            char c = (char)(byte)(run.Glyphs[0].Font.Kind2 == FontTableTag.Named ? run.Glyphs[i].GlyphIndex
                                : run.Glyphs[0].Font.Kind2 == FontTableTag.TrueType ? winAnsi.GetCodeByUnicode(run.Text.Buffer[i]) : run.Text.Buffer[i]);
                            // Parentheses and backslash delimit and escape literal strings, so
                            // each one is written with a preceding backslash. The byte cast keeps
                            // only the low byte: 0x141 becomes 0x41.
                            switch (c)
                            {
                                case '(':
                                case ')':
                                case '\\':
                                    writer.Buffer.Append('\\');
                                    break;
                            }
                            writer.Buffer.Append(c);
                        }
                        writer.Buffer.Append(')');

                        break;
                    // Composite fonts are written as a hex string of glyph codes. Each glyph uses
                    // its Selection, or its GlyphIndex when Selection is -1.
                    default:

                        writer.Buffer.Append('<');
                        for (int i = start; i < end; i++)
                        {
                            var glyph = run.Glyphs[i];

                            int code;
                            code = glyph.Selection;
                            if (code == -1)
                                code = glyph.GlyphIndex;

                            writer.Buffer.AppendHex(code);
                        }
                        writer.Buffer.Append('>');

                        break;
                }
            }
        }

        /// <summary>
        /// The whole graphic is skipped when a present fill or stroke is invisible. Otherwise fill,
        /// stroke and render mode are emitted before the text renderer calls DrawText back once for
        /// each run.
        /// </summary>
        private void WriteText(TextGraphic graphic)
        {
            if (graphic.Fill != null && IsInvisible(graphic.Fill.FillColor) ||
                graphic.Stroke != null && IsInvisible(graphic.Stroke.color))
            {
                return;
            }

            Write(graphic.Fill);
            Write(graphic.Stroke);

            // Render mode is cached like the stroke properties and written only when it changes.
            if (graphic.Surface != states.Peek().Text.RenderMode)
            {
                writer.Content.SetTextRenderingMode(graphic.Surface);
                states.Peek().Text.RenderMode = graphic.Surface;
            }

            // When the cursor finds nothing to draw, the method returns here. The fill, stroke and
            // render-mode operators have already been written by then.
            var cursor = new FilteredCursor(graphic.Text.Cursor);
            if (cursor.MoveNext(graphic.Text.End, 65535) == false)
                return;

            textRenderer.DrawText(graphic, 234);
        }

        /// <summary>
        /// Returns the graphics state to write before a fill, or null when the cached state already
        /// matches. A gradient whose stops share one alpha is handled like a plain colour. A
        /// gradient with mixed alphas gets a grayscale soft mask whose gray values are the stop
        /// alphas. For example, stops with alpha 1.0 and 0.2 produce a mask that runs from gray 1.0
        /// to gray 0.2.
        /// </summary>
        private TransparencyState CreateTransparencyState(FillOptions fill)
        {
            if (fill == null)
                return null;

            GradientBrush brush;
            if ((brush = fill.FillColor.ColorSpace as GradientBrush) != null)
            {
                // The first stop must exist and have a non-null start or end colour; otherwise
                // indexing or the Alpha read throws. Its alpha is the reference that every other
                // stop is compared with.
                double alpha = (brush.Stops[0].StartColor ?? brush.Stops[0].EndColor).Alpha;
                foreach (var stop in brush.Stops)
                {
                    if (stop.StartColor != null && stop.StartColor.Alpha != alpha ||
                        stop.EndColor != null && stop.EndColor.Alpha != alpha)
                    {
                        // -1 marks mixed alphas, and the loop stops at the first stop that
                        // differs.
                        alpha = -1;
                        break;
                    }
                }

                if (alpha == -1)
                {
                    // The mask state keeps the cached fill and stroke alphas; the soft mask alone
                    // carries the varying opacity.
                    var transparency = new TransparencyState(states.Peek().PatternInfo.FillAlpha, states.Peek().PatternInfo.StrokeAlpha, null);

                    // The mask is built from new ColorStop objects, so replacing their colours
                    // with gray below leaves the stops of the fill's own brush unchanged.
                    var stops = new List<ColorStop>();
                    for (int i = 0; i < brush.Stops.Count; i++)
                        stops.Add(
                            new ColorStop(
                                brush.Stops[i].Offset,
                                brush.Stops[i].StartColor,
                                brush.Stops[i].EndColor));

                    var maskBrush = new GradientBrush(brush.StartPoint, brush.EndPoint, brush.Spread, stops,
                        brush.Transform);

                    var gradient =
                        new ColorGradient(maskBrush, fill.FillColor.Alpha);

                    var maskFill = new FillOptions(gradient);
                    // Each colour becomes a one-component DeviceGray value equal to its alpha, so
                    // the mask's luminosity follows the original opacity.
                    foreach (var stop in ((GradientBrush)maskFill.FillColor.ColorSpace).Stops)
                    {
                        if (stop.EndColor != null)
                            stop.EndColor = new ColorValue(GrayscaleColorSpace.Instance, new double[] {
                                stop.EndColor.Alpha});

                        if (stop.StartColor != null)
                            stop.StartColor = new ColorValue(GrayscaleColorSpace.Instance, new double[] {
                                stop.StartColor.Alpha});
                    }

                    // The mask is painted as a rectangle over the first page's bounds, whatever
                    // page is being written, so at least one page must exist.
                    transparency.SoftMask =
                        new GraphicsContext(context, context.Pages[0].Bounds,
                            new Dalronia.Publisher.Graphics.GraphicsState(maskFill, null));
                    transparency.SoftMask.SetFillColor(maskFill.FillColor);
                    transparency.SoftMask.AddRectangle(context.Pages[0].Bounds);
                    transparency.SoftMask.FillPath();

                    // Recording the mask on the cached state lets the next plain fill detect an
                    // active mask and write a state that clears it.
                    states.Peek().PatternInfo.SoftMask = transparency.SoftMask;

                    return transparency;
                }
            }

            // The plain case writes a state when the fill alpha differs from the cache or a soft
            // mask must be cleared. For example, a cached alpha of 1.0 and a fill alpha of 0.5
            // return (0.5, current stroke alpha, no mask). When transparency is not supported, the
            // result is null and the cache is left unchanged.
            if (fill.FillColor.Alpha != states.Peek().PatternInfo.FillAlpha ||
                states.Peek().PatternInfo.SoftMask != null)
            {
                if (conformance.SupportsTransparency)
                {
                    states.Peek().PatternInfo.FillAlpha = fill.FillColor.Alpha;
                    states.Peek().PatternInfo.SoftMask = null;

                    return new TransparencyState(fill.FillColor.Alpha, states.Peek().PatternInfo.StrokeAlpha, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Sets colours, builds the path, and then picks the painting operator from the visibility
        /// of fill and stroke and from whether the path was closed. A path with neither a visible
        /// fill nor a visible stroke is ended without painting, so it still completes any pending
        /// clip.
        /// </summary>
        private void WritePath(PathItem item)
        {
            Write(item.Fill);
            Write(item.Stroke);

            var closed = Write(item.Path);

            // A clip path's label is written as a content-stream comment after the path operators.
            var clipPath = item.Path as ClipPath<double>;
            if (clipPath != null && !string.IsNullOrEmpty(clipPath.Label))
                writer.Content.Comment(clipPath.Label);

            var hasFill = item.Fill != null && !IsInvisible(item.Fill.FillColor);
            var hasStroke = item.Stroke != null && !IsInvisible(item.Stroke.color);

            if (!hasFill && !hasStroke)
            {
                writer.Content.EndPath();
            }
            else if (!hasFill && hasStroke)
            {
                writer.Content.Stroke();
            }
            else if (hasFill && !hasStroke)
            {
                if (closed)
                    writer.Content.FillClosed();
                else
                    writer.Content.Fill();
            }
            else
            {
                if (closed)
                    writer.Content.CloseFillStroke();
                else
                    writer.Content.B();
            }
        }

        /// <summary>
        /// Maps the form's parent bounds onto its target position with a transformation, then
        /// paints the form XObject by its resource name. Callers bracket this with save and
        /// restore, so the transformation does not reach later items.
        /// </summary>
        private void WriteForm(FormGraphic form)
        {
            writer.Content.Transform(Matrix2.FromRectangles(
                form.Form.parent.Bounds,
                form.Position));

            writer.Content.PaintXObject(resources.GetName(form));
        }

        /// <summary>
        /// Image XObjects are painted into the unit square, so the transformation maps the
        /// rectangle (0,0,1,1) onto the bitmap's position.
        /// </summary>
        private void WriteBitmap(BitmapDrawOp bitmap)
        {
            writer.Content.Transform(Matrix2.FromRectangles(
                new Rectangle2(0, 0, 1, 1),
                bitmap.Position));

            writer.Content.PaintXObject(resources.GetName(bitmap));
        }

        /// <summary>
        /// Draws a group inside its own cached state, which is pushed here and popped at the end so
        /// that changes made inside do not reach the caller's cache. A save is written for a
        /// non-identity transform, or for a clip region when the transform is identity. Another
        /// save is written when a new soft mask is applied. At the end a single restore is written
        /// when there was a region with identity transform, a context with transparency support, or
        /// a non-identity transform.
        /// </summary>
        private void WriteGroup(GraphicsGroup group)
        {
            states.Push(states.Peek().Clone());

            if (!Matrix2.IsIdentity(group.Transform))
            {
                writer.Content.SaveState();
                writer.Content.Transform(group.Transform);
            }

            if (group.Region != null)
            {
                if (Matrix2.IsIdentity(group.Transform))
                    writer.Content.SaveState();

                // Each region item builds a path followed by a clip operator, using the even-odd
                // or nonzero form according to whether it was closed. Successive clips intersect,
                // so the visible area is the overlap of all region items.
                foreach (var clip in group.Region.Items)
                {
                    var closed = Write(clip);
                    if (closed)
                    {
                        writer.Content.ClipClosed();
                    }
                    else
                    {
                        writer.Content.Clip();
                    }
                }
            }

            {
                // The group's Context acts as a soft mask. It is written only when it is a
                // different object from the cached mask and transparency is supported. Caching it
                // lets nested groups with the same context skip writing it again.
                var transparency = new TransparencyState(states.Peek().PatternInfo.FillAlpha, states.Peek().PatternInfo.StrokeAlpha, group.Context);
                if (!ReferenceEquals(states.Peek().PatternInfo.SoftMask, group.Context) && conformance.SupportsTransparency)
                {
                    writer.Content.SaveState();
                    writer.Content.SetGraphicsState(resources.GetName(transparency));

                    states.Peek().PatternInfo.SoftMask = group.Context;
                }

                // With layer support, the group's items are wrapped in a marked-content section
                // named after the Clip resource. Without layer support, a group that has a Clip is
                // not drawn at all, as the next condition shows.
                if (group.Clip != null && conformance.SupportsLayers)
                {
                    writer.Content.BeginMarkedContent(resources.GetName(group.Clip));
                }

                if (group.Clip != null && conformance.SupportsLayers || group.Clip == null)
                    foreach (var item in group.Items)
                    {
                        // A text object is opened when the first text item arrives and stays open
                        // across consecutive text items.
                        if (item is TextGraphic && !inTextObject)
                        {
                            inTextObject = true;
                            writer.Content.BeginText();
                        }

                        // A non-text item closes the text object, because save, restore and path
                        // operators cannot appear inside one. The text matrix is reset to
                        // identity, as it is at every new text object, and the cached font is
                        // cleared so the next run selects it again.
                        if (!(item is TextGraphic) && inTextObject)
                        {
                            inTextObject = false;

                            textMatrix = new Matrix2();

                            states.Peek().Text.FontName = "";
                            states.Peek().Text.TextRise = 0;

                            writer.Content.EndText();
                        }

                        // A nested group is wrapped in its own save and restore, in addition to
                        // any saves WriteGroup writes for itself.
                        if (item is GraphicsGroup)
                        {
                            writer.Content.SaveState();

                            WriteGroup(item as GraphicsGroup);

                            writer.Content.RestoreState();
                        }
                        else if (item is PathItem)
                        {
                            WritePath(item as PathItem);
                        }
                        else if (item is TextGraphic)
                        {
                            WriteText(item as TextGraphic);
                        }
                        else if (item is FormGraphic)
                        {
                            // Forms and bitmaps change the transformation matrix, so both the PDF
                            // state and the cached state are saved and restored around them to
                            // stay in step.
                            writer.Content.SaveState();
                            states.Push(states.Peek().Clone());

                            WriteForm(item as FormGraphic);

                            states.Pop();
                            writer.Content.RestoreState();
                        }
                        else if (item is BitmapDrawOp)
                        {
                            writer.Content.SaveState();
                            states.Push(states.Peek().Clone());

                            WriteBitmap(item as BitmapDrawOp);

                            states.Pop();
                            writer.Content.RestoreState();
                        }
                    }

                if (group.Clip != null && conformance.SupportsLayers)
                {
                    writer.Content.EndMarkedContent();
                }

                // Any open text object is ended before the closing restore, because a restore is
                // not allowed inside a text object.
                if (inTextObject)
                    writer.Content.EndText();

                if (group.Region != null && Matrix2.IsIdentity(group.Transform) ||
                    group.Context != null && conformance.SupportsTransparency ||
                    !Matrix2.IsIdentity(group.Transform))
                {
                    writer.Content.RestoreState();
                }

                // Clearing the flag and matrix makes the next text in the enclosing group open a
                // new text object and write a full matrix.
                inTextObject = false;
                textMatrix = new Matrix2();

                states.Pop();
            }
        }

        /// <summary>
        /// Draws one recorder. The comment labels its Resources value as a z-index, then the
        /// recorder's CurrentPage group is drawn. Resetting the text state afterwards makes the
        /// first run of the next recorder write spacing, scale and font again.
        /// </summary>
        private void WriteRecorder(GraphicsRecorder recorder)
        {
            writer.Content.Comment("z-index = " + recorder.Resources);

            WriteGroup(recorder.CurrentPage);

            if (inTextObject)
            {
                inTextObject = false;

                writer.Content.EndText();

                textMatrix = new Matrix2();
            }

            states.Peek().Text.ResetTextState();
        }

        /// <summary>
        /// Writes the optional-content properties object, keyed by the string "/OCGs", and then the
        /// default configuration object. Adding "/OCGs" to the catalog table is what makes
        /// WriteCatalog reference it, so this must run before WriteCatalog. Nothing is written
        /// without layer support or without groups.
        /// </summary>
        private void WriteOptionalContent()
        {
            if (!conformance.SupportsLayers)
                return;

            if (context.Selections.Groups.Count == 0)
                return;

            catalog.Add("/OCGs", null);
            writer.BeginObject("/OCGs");
            writer.BeginDictionary();

            writer.CurrentDictionary.BeginArray("/OCGs");
            foreach (var layer in context.Selections.Groups)
                writer.CurrentArray.AddReference(layer);
            writer.CurrentArray.Close();
            writer.CurrentDictionary.AddReference("/D", context.Selections.Default);

            writer.CurrentDictionary.Close();
            writer.EndObject();

            writer.BeginObject(context.Selections.Default);
            writer.BeginDictionary();

            var config = context.Selections.Default;
            if (!string.IsNullOrEmpty(config.Name))
                writer.CurrentDictionary.AddString("/Name", config.Name);
            if (!string.IsNullOrEmpty(config.Creator))
                writer.CurrentDictionary.AddString("/Creator", config.Creator);

            // BaseState null writes /Unchanged and false writes /OFF. True writes nothing, which
            // leaves the PDF default of ON.
            if (config.BaseState != null)
            {
                if (!(bool) config.BaseState)
                    writer.CurrentDictionary.AddName("/BaseState", "/OFF");
            }
            else
            {
                writer.CurrentDictionary.AddName("/BaseState", "/Unchanged");
            }

            // Only the exceptions to the base state are listed: the groups turned on under a base
            // of OFF, or the groups turned off under a base of ON. A null base state writes
            // neither list.
            if (config.BaseState == false && config.States != null)
            {
                writer.CurrentDictionary.BeginArray("/ON");
                foreach (var state in config.States)
                    if (state.Value)
                        writer.CurrentArray.AddReference(state.Key);
                writer.CurrentArray.Close();
            }
            if (config.BaseState == true && config.States != null)
            {
                writer.CurrentDictionary.BeginArray("/OFF");
                foreach (var state in config.States)
                    if (!state.Value)
                        writer.CurrentArray.AddReference(state.Key);
                writer.CurrentArray.Close();
            }

            if (config.Locked != null && config.Locked.Count != 0)
            {
                writer.CurrentDictionary.BeginArray("/Locked");
                foreach (var layer in config.Locked)
                    writer.CurrentArray.AddReference(layer);
                writer.CurrentArray.Close();
            }

            if (config.RadioGroups != null && config.RadioGroups.Count != 0)
            {
                writer.CurrentDictionary.BeginArray("/RBGroups");
                foreach (var radioGroup in config.RadioGroups)
                {
                    writer.CurrentArray.BeginArray();
                    foreach (var layer in radioGroup.Items)
                        writer.CurrentArray.AddReference(layer);
                    writer.CurrentArray.Close();
                }
                writer.CurrentArray.Close();
            }

            // Each auto-state entry names an event, the groups it affects, and a category list.
            // The list holds the usages whose bit is not set in Filter. For example, a Filter with
            // only View set lists Export, Language, Print, User and Zoom.
            if (config.AutoStates != null && config.AutoStates.Count != 0)
            {
                writer.CurrentDictionary.BeginArray("/AS");
                foreach (var constraint in config.AutoStates)
                {
                    writer.CurrentArray.BeginDictionary();

                    writer.CurrentDictionary.AddName("/Event", "/" + constraint.Event);
                    writer.CurrentDictionary.BeginArray("/OCGs");
                    foreach (var layer in constraint.Groups)
                        writer.CurrentArray.AddReference(layer);
                    writer.CurrentArray.Close();

                    writer.CurrentDictionary.BeginArray("/Category");
                    if ((constraint.Filter & ViewPrintFlags.Export) == 0)
                        writer.CurrentArray.AddName("/Export");
                    if ((constraint.Filter & ViewPrintFlags.Language) == 0)
                        writer.CurrentArray.AddName("/Language");
                    if ((constraint.Filter & ViewPrintFlags.Print) == 0)
                        writer.CurrentArray.AddName("/Print");
                    if ((constraint.Filter & ViewPrintFlags.User) == 0)
                        writer.CurrentArray.AddName("/User");
                    if ((constraint.Filter & ViewPrintFlags.View) == 0)
                        writer.CurrentArray.AddName("/View");
                    if ((constraint.Filter & ViewPrintFlags.Zoom) == 0)
                        writer.CurrentArray.AddName("/Zoom");
                    writer.CurrentArray.Close();

                    writer.CurrentDictionary.Close();
                }
                writer.CurrentArray.Close();
            }

            // The order tree is written inside the configuration dictionary, with WriteOrder
            // opening the /Order entry itself.
            if (config.Order != null && config.Order.Items != null)
                WriteOrder(config.Order);

            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Recursively writes an order node. A node with a Source adds a reference to the current
        /// array. A node with a label or children opens a nested array, or the /Order entry when no
        /// array is current, writes the label first and then each child. Items must not be null
        /// when LocalName is set, because the child loop does not check it.
        /// </summary>
        private void WriteOrder(TreeNode2 node)
        {
            if (node.Source != null)
                writer.CurrentArray.AddReference(node.Source);

            if (!string.IsNullOrEmpty(node.LocalName) || node.Items != null && node.Items.Count != 0)
            {
                if (writer.CurrentArray != null)
                    writer.CurrentArray.BeginArray();
                else
                    writer.CurrentDictionary.BeginArray("/Order");

                if (!string.IsNullOrEmpty(node.LocalName))
                    writer.CurrentArray.AddString(node.LocalName);

                foreach (var child in node.Items)
                    WriteOrder(child);

                writer.CurrentArray.Close();
            }
        }

        /// <summary>
        /// Writes one recorder as a standalone content stream. Resources are swapped to
        /// itemResources while drawing, so every name created during drawing is registered there,
        /// and the previous dictionary is restored afterwards. The returned length is the span
        /// measured from just before BeginStream to just after EndStream, counting both flushed and
        /// buffered bytes.
        /// </summary>
        internal long WriteStreamItem(GraphicsRecorder recorder,
            ResourceDictionary itemResources)
        {
            var previous = resources;
            resources = itemResources;

            writer.BeginContent();

            var start = output.Position + writer.Buffer.Length;
            writer.BeginStream(false);
            WriteRecorder(recorder);
            writer.EndStream();
            // The length is the output position plus buffered bytes, so the measurement is correct
            // whether or not the writer flushed in between.
            var length = (int) (output.Position + writer.Buffer.Length - start);

            writer.Buffer.Append('\r');

            writer.EndContent();

            resources = previous;

            return length;
        }

        /// <summary>
        /// The same swap as WriteStreamItem, but the stream holds every recorder of the collection
        /// in order.
        /// </summary>
        internal long WriteStreamCollection(ZIndexCollection recorders,
            ResourceDictionary itemResources)
        {
            var previous = resources;
            resources = itemResources;

            var length = WriteContentStream(recorders);

            resources = previous;

            return length;
        }

        /// <summary>
        /// Draws each recorder into one stream and measures its length the same way as
        /// WriteStreamItem, using whatever `resources` currently points to.
        /// </summary>
        private long WriteContentStream(IEnumerable<GraphicsRecorder> recorders)
        {
            writer.BeginContent();

            var start = output.Position + writer.Buffer.Length;
            writer.BeginStream(false);
            foreach (var recorder in recorders)
                WriteRecorder(recorder);
            writer.EndStream();
            var length = (int) (output.Position + writer.Buffer.Length - start);

            writer.Buffer.Append('\r');

            writer.EndContent();

            return length;
        }

        /// <summary>
        /// Writes the page content object, keyed by the recorders collection, which is the
        /// page.Elements that WritePageObject references as /Contents. The length is unknown until
        /// the stream is written, so /Length points to a separate object, keyed by a fresh
        /// placeholder, which is written right after the content object. The page's resource
        /// dictionary is written afterwards if drawing registered anything.
        /// </summary>
        private void WritePageContent(IEnumerable<GraphicsRecorder> recorders)
        {
            writer.BeginObject(recorders);
            writer.BeginDictionary();

            // Filters are attached only when UseEncoding is set. WriteFilterEntries is called
            // either way, so any filters already on the writer are still declared.
            if (options.UseEncoding)
                ApplyFilters(StreamKind.Content);
            writer.WriteFilterEntries();

            {
                var lengthObject = new object();
                writer.CurrentDictionary.AddReference("/Length", lengthObject);
                writer.CurrentDictionary.Close();

                long length;
                length = WriteContentStream(recorders);

                writer.EndObject();

                writer.BeginObject(lengthObject);
                writer.WriteNumber(length);

                writer.Buffer.Append('\r');

                writer.EndObject();
            }

            if (!resources.IsEmpty())
                resources.WriteResourceDictionary();
        }

        /// <summary>
        /// Writes one page dictionary. It looks up the resources that WritePage stored for this
        /// page, so the page must have been written first or the lookup throws. That lookup also
        /// sets the `resources` field that WriteAnnotations uses right after. MediaBox and ArtBox
        /// are both the page bounds.
        /// </summary>
        private void WritePageObject(Dalronia.Publisher.Rendering.Page page,
            object parent)
        {
            writer.BeginObject(page);
            writer.BeginDictionary();

            writer.CurrentDictionary.AddName("/Type", "/Page");

            writer.CurrentDictionary.AddReference("/Parent", parent);

            writer.CurrentDictionary.AddRectangle("/MediaBox", page.Bounds);
            writer.CurrentDictionary.AddRectangle("/ArtBox", page.Bounds);

            resources = pageResources[page];
            if (!resources.IsEmpty())
                writer.CurrentDictionary.AddReference("/Resources", resources);

            // When transparency is allowed, each page gets a transparency group whose blending
            // space is the shared calibrated RGB object. The object's content is supplied by a
            // deferred write hook.
            if (conformance.SupportsTransparency)
            {
                writer.CurrentDictionary.BeginDictionary("/Group");
                writer.CurrentDictionary.AddName("/S", "/Transparency");
                writer.CurrentDictionary.AddReference("/CS", writer.CalibratedRgb);
                writer.GetDeferred(writer.CalibratedRgb).OnWrite += ResourceDictionary.WriteDefaultRgbColorSpace;
                writer.CurrentDictionary.Close();
            }

            writer.CurrentDictionary.AddReference("/Contents", page.Elements);

            // The annotation list is written only when the page has pending elements. The
            // signature field is added only on the page whose Number is 0, and only when the
            // signer is ready.
            if (page.PendingOps != null && page.PendingOps.Count != 0)
            {
                writer.CurrentDictionary.BeginArray("/Annots");
                if ((signer != null) && (signer.IsSignerReady) && (page.Number == 0))
                {
                    signer.Permissions = page;
                    writer.CurrentArray.AddReference(signer.WriteSignatureField(writer));
                }

                foreach (var element in page.PendingOps)
                    writer.CurrentArray.AddReference(element);
                writer.CurrentArray.Close();
            }

            writer.CurrentDictionary.Close();
            writer.EndObject();

            WriteAnnotations(page);
        }

        /// <summary>
        /// Writes the document attachments taken from context.Images. The name tree lists a file
        /// name and a file specification reference for each item with data. Then each item gets a
        /// file specification object and an embedded stream object. Items with null data are
        /// skipped in both passes, so the two passes stay consistent.
        /// </summary>
        private void WriteEmbeddedFiles()
        {
            if (context.Images == null || context.Images.Items.Count == 0)
                return;

            // Destinations and attachments both need the /Names catalog entry, and Hashtable.Add
            // throws on a duplicate key, so the key is added only once.
            if (!catalog.ContainsKey("/Names"))
                catalog.Add("/Names", null);

            writer.BeginObject("/EmbeddedFiles");
            writer.BeginDictionary();

            writer.CurrentDictionary.BeginArray("/Names");
            foreach (var attachment in context.Images.Items)
            {
                var data = attachment.Data;
                if (data != null)
                {
                    writer.CurrentArray.AddString(attachment.FileName);

                    writer.CurrentArray.AddReference(attachment);
                }
            }
            writer.CurrentArray.Close();

            writer.CurrentDictionary.Close();
            writer.EndObject();

            foreach (var attachment in context.Images.Items)
            {
                var data = attachment.Data;
                if (data != null)
                {
                    writer.BeginObject(attachment);
                    writer.BeginDictionary();

                    writer.CurrentDictionary.AddName("/Type", "/Filespec");
                    writer.CurrentDictionary.AddString("/F", attachment.FileName);
                    writer.CurrentDictionary.AddString("/Desc", attachment.Description);

                    writer.CurrentDictionary.BeginDictionary("/EF");
                    writer.CurrentDictionary.AddReference("/F", attachment.Data);
                    writer.CurrentDictionary.Close();

                    writer.CurrentDictionary.Close();
                    writer.EndObject();

                    writer.BeginObject(attachment.Data);
                    writer.BeginDictionary();

                    writer.CurrentDictionary.BeginDictionary("/Params");
                    // /Size is written only for seekable data, because Length is only available on
                    // seekable streams.
                    if (data.CanSeek)
                        writer.CurrentDictionary.AddNumber("/Size", data.Length);
                    writer.CurrentDictionary.Close();

                    {
                        // As with content streams, the length is written to a separate object once
                        // the stream has been copied.
                        object lengthObject = new object();

                        writer.CurrentDictionary.AddReference("/Length", lengthObject);
                        writer.CurrentDictionary.Close();

                        long length;
                        length = writer.WriteStream(data, false);

                        writer.EndObject();
                        writer.BeginObject(lengthObject);
                        writer.WriteNumber(length);
                        writer.EndObject();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the named-destination tree. Each locator with at least one position maps its name
        /// to an XYZ destination on its page at the box's top, with the left and zoom slots written
        /// as null so a viewer keeps its current values there.
        /// </summary>
        private void WriteDestinations()
        {
            if (context.Styles.Locators.Count == 0)
                return;

            if (!catalog.ContainsKey("/Names"))
                catalog.Add("/Names", null);

            writer.BeginObject("/Dests");
            writer.BeginDictionary();

            writer.CurrentDictionary.BeginArray("/Names");
            foreach (var locator in context.Styles.Locators)
            {
                if (locator.Positions.Count > 0)
                {
                    writer.CurrentArray.AddString(locator.Destination.Name);
                    writer.CurrentArray.BeginArray();

                    Dalronia.Publisher.Rendering.Page page;
                    Rectangle2 bounds;
                    locator.GetLocation(out page, out bounds);
                    
                    writer.CurrentArray.AddReference(page);

                    writer.CurrentArray.AddName("/XYZ");
                    writer.CurrentArray.AddName("null");
                    writer.CurrentArray.AddNumber(bounds.Top);
                    writer.CurrentArray.AddName("null");

                    writer.CurrentArray.Close();
                }
            }
            writer.CurrentArray.Close();

            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Writes every pending element of the page as a link annotation. An ImageResource anchor
        /// holding a PageLocator becomes a named destination. One holding an ExplicitDestination
        /// becomes an explicit destination array. Any other fragment throws after the array is
        /// opened. Any other anchor is cast to FontResource and its Name becomes a URI action, so
        /// other anchor types throw an invalid cast.
        /// </summary>
        private void WriteAnnotations(GraphicsContext page)
        {
            foreach (PlacedElement element in page.PendingOps)
            {
                writer.BeginObject(element);
                writer.BeginDictionary();

                writer.CurrentDictionary.AddName("/Type", "/Annot");
                writer.CurrentDictionary.AddName("/Subtype", "/Link");
                writer.CurrentDictionary.AddRectangle("/Rect", element.Position.Bounds);

                if (element.Anchor != null)
                {
                    if (element.Anchor is Dalronia.Drawing.Markup.Fragments.ImageResource)
                    {
                        if (((Dalronia.Drawing.Markup.Fragments.ImageResource) element.Anchor)
                                .Fragment is PageLocator)
                        {
                            writer.CurrentDictionary.AddString("/Dest",
                                ((PageLocator) ((Dalronia.Drawing.Markup.Fragments.ImageResource) element.Anchor)
                                    .Fragment).Destination.Name);
                        }
                        else
                        {
                            var destination =
                                ((Dalronia.Drawing.Markup.Fragments.ImageResource) element.Anchor).Fragment as
                                    Dalronia.Drawing.Layout.ExplicitDestination;

                            writer.CurrentDictionary.BeginArray("/Dest");
                            if (destination != null)
                            {
                                writer.CurrentArray.AddReference(destination.Page);

                                // The operands follow the PDF destination forms: FitR takes left,
                                // bottom, right and top in that order, and XYZ takes left, top and
                                // zoom.
                                switch (destination.Fit)
                                {
                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.Fit:
                                        writer.CurrentArray.AddName("/Fit");
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitB:
                                        writer.CurrentArray.AddName("/FitB");
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitBH:
                                        writer.CurrentArray.AddName("/FitBH");
                                        writer.CurrentArray.AddNumber(destination.Top);
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitBV:
                                        writer.CurrentArray.AddName("/FitBV");
                                        writer.CurrentArray.AddNumber(destination.Left);
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitH:
                                        writer.CurrentArray.AddName("/FitH");
                                        writer.CurrentArray.AddNumber(destination.Top);
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitR:
                                        writer.CurrentArray.AddName("/FitR");
                                        writer.CurrentArray.AddNumber(destination.Left);
                                        writer.CurrentArray.AddNumber(destination.Bottom);
                                        writer.CurrentArray.AddNumber(destination.Right);
                                        writer.CurrentArray.AddNumber(destination.Top);
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.FitV:
                                        writer.CurrentArray.AddName("/FitV");
                                        writer.CurrentArray.AddNumber(destination.Left);
                                        break;

                                    case Dalronia.Drawing.Layout.ExplicitDestination.FitType.Xyz:
                                        writer.CurrentArray.AddName("/XYZ");
                                        writer.CurrentArray.AddNumber(destination.Left);
                                        writer.CurrentArray.AddNumber(destination.Top);
                                        writer.CurrentArray.AddNumber(destination.Zoom);
                                        break;
                                }
                            }
                            else
                                throw new InvalidOperationException("Invaild explicit destination");

                            writer.CurrentArray.Close();
                        }
                    }
                    else
                    {
                        writer.CurrentDictionary.BeginDictionary("/A");
                        writer.CurrentDictionary.AddName("/S", "/URI");
                        writer.CurrentDictionary.AddString("/URI", ((Dalronia.Drawing.Markup.Fragments.FontResource) element.Anchor).Name);
                        writer.CurrentDictionary.Close();
                    }
                }

                // An element with a visibility group is tied to that optional content and
                // registered in the current page's resources.
                if (element.Visibility != null)
                {
                    writer.CurrentDictionary.AddReference("/OC", element.Visibility);

                    resources.AddOptionalContent(element.Visibility);
                }

                // An all-zero border array makes the link annotation draw no border.
                writer.CurrentDictionary.AddNumbers("/Border", new double[3]);

                writer.CurrentDictionary.Close();
                writer.EndObject();
            }
        }

        /// <summary>
        /// Writes the outline root, keyed by "/Outlines", with its first and last top-level items.
        /// It also adds the catalog key that WriteCatalog checks. Nothing is written when there are
        /// no sections.
        /// </summary>
        private void WriteOutlines()
        {
            if (context.Sections.Items.Count == 0)
                return;

            writer.BeginObject("/Outlines");
            writer.BeginDictionary();

            writer.CurrentDictionary.AddName("/Type", "/Outlines");
            writer.CurrentDictionary.AddReference("/First", context.Sections.Items[0]);
            writer.CurrentDictionary.AddReference("/Last", context.Sections.Items[context.Sections.Items.Count - 1]);

            writer.CurrentDictionary.Close();
            writer.EndObject();

            catalog.Add("/Outlines", "/Outlines");

            WriteOutlineItems(context.Sections);
        }

        /// <summary>
        /// Writes each sibling in the collection with its title and action, /Prev and /Next links,
        /// first and last children, colour and style flags. All siblings are written before the
        /// loop at the end descends into their children, so objects come out level by level. Each
        /// item's /Parent points at the collection object passed in.
        /// </summary>
        private void WriteOutlineItems(ShapeCollection items)
        {
            if (items.Items.Count == 0)
                return;

            for (int i = 0; i < items.Items.Count; ++i)
            {
                var bookmark = items.Items[i];

                writer.BeginObject(bookmark);
                writer.BeginDictionary();

                writer.CurrentDictionary.AddString("/Title", bookmark.Title);
                // A Group that is an ImageResource must hold a PageLocator, because the cast is
                // unchecked. Any other Group is cast to FontResource and used as a URI.
                if (bookmark.Group is Dalronia.Drawing.Markup.Fragments.ImageResource)
                {
                    writer.CurrentDictionary.AddString("/Dest",
                        ((PageLocator) ((Dalronia.Drawing.Markup.Fragments.ImageResource) bookmark.Group).
                            Fragment).Destination.Name);
                }
                else
                {
                    writer.CurrentDictionary.BeginDictionary("/A");
                    writer.CurrentDictionary.AddName("/S", "/URI");
                    writer.CurrentDictionary.AddString("/URI", ((Dalronia.Drawing.Markup.Fragments.FontResource) bookmark.Group).Name);
                    writer.CurrentDictionary.Close();
                }

                writer.CurrentDictionary.AddReference("/Parent", items);

                if (i != 0)
                    writer.CurrentDictionary.AddReference("/Prev", items.Items[i - 1]);
                if (i != items.Items.Count - 1)
                    writer.CurrentDictionary.AddReference("/Next", items.Items[i + 1]);
                if (bookmark.Items.Items.Count != 0)
                {
                    writer.CurrentDictionary.AddReference("/First", items.Items[i].Items.Items[0]);
                    writer.CurrentDictionary.AddReference("/Last",
                        items.Items[i].Items.Items[items.Items[i].Items.Items.Count - 1]);
                }

                if (bookmark.Color != null)
                {
                    writer.CurrentDictionary.BeginArray("/C");
                    writer.CurrentArray.AddNumbers(items.Items[i].Color.Components);
                    writer.CurrentArray.Close();
                }

                // The outline flags are bits: 1 is italic, 2 is bold, and 3 is both. A regular
                // style writes no /F entry.
                switch (bookmark.Style)
                {
                    case Dalronia.Drawing.Destinations.FontStyle2.Italic:
                        writer.CurrentDictionary.AddNumber("/F", 1);
                        break;

                    case Dalronia.Drawing.Destinations.FontStyle2.Bold:
                        writer.CurrentDictionary.AddNumber("/F", 2);
                        break;

                    case Dalronia.Drawing.Destinations.FontStyle2.BoldItalic:
                        writer.CurrentDictionary.AddNumber("/F", 3);
                        break;
                }

                writer.CurrentDictionary.Close();
                writer.EndObject();
            }

            for (int i = 0; i < items.Items.Count; ++i)
                WriteOutlineItems(items.Items[i].Items);
        }

        /// <summary>
        /// Writes pages and subtrees depth first, then this node's Pages dictionary. Each node
        /// array is its own object key, and every child's parent is this array. /Count is the
        /// number of leaf pages below, not the number of kids. With 25 pages split into 9, 8 and 8,
        /// the root lists 3 kids and a count of 25.
        /// </summary>
        private int WritePageTree(object[] kids, object parent)
        {
            int count = 0;
            for (int i = 0; i < kids.Length; i++)
            {
                if (kids[i] is Dalronia.Publisher.Rendering.Page)
                {
                    ++count;

                    WritePageObject(kids[i] as Dalronia.Publisher.Rendering.Page, kids);
                }
                else
                {
                    count += WritePageTree(kids[i] as object[], kids);
                }
            }

            writer.BeginObject(kids);
            writer.BeginDictionary();

            writer.CurrentDictionary.AddName("/Type", "/Pages");

            if (parent != null)
                writer.CurrentDictionary.AddReference("/Parent", parent);

            writer.CurrentDictionary.BeginArray("/Kids");

            for (int i = 0; i < kids.Length; i++)
                writer.CurrentArray.AddReference(kids[i]);

            writer.CurrentArray.Close();

            writer.CurrentDictionary.AddNumber("/Count", count);

            writer.CurrentDictionary.Close();
            writer.EndObject();

            return count;
        }

        private void WritePages()
        {
            // Pages are copied into a plain object array because tree nodes are identified by
            // array identity, and SplitPages nests arrays of the same type.
            var pages = new object[context.Pages.Count];
            for (int i = 0; i < context.Pages.Count; i++)
            {
                pages[i] = context.Pages[i];
            }

            if (pages.Length > 10)
            {
                pages = SplitPages(pages);
            }

            // The root array stored under "/Pages" is the object that WriteCatalog references, so
            // WritePages must run before WriteCatalog.
            catalog.Add("/Pages", pages);

            WritePageTree(pages, null);
        }

        /// <summary>
        /// Writes the catalog dictionary from the keys that earlier steps put into the catalog
        /// table, so all those steps must come first. The signer hooks in before the dictionary
        /// starts. Page labels are written inline while the dictionary is open. Metadata and the
        /// structure tree root are written only after the catalog object ends, because this class
        /// writes objects one after another rather than nesting them.
        /// </summary>
        private void WriteCatalog()
        {
            writer.BeginObject(catalog);

            if (signer != null)
                signer.SetSignedData(writer, catalog);

            writer.BeginDictionary();

            writer.CurrentDictionary.AddName("/Type", "/Catalog");

            writer.CurrentDictionary.AddReference("/Pages", catalog["/Pages"]);

            // /MarkInfo with /Marked true is written whenever the conformance intent requires an
            // ICC profile.
            if (conformance.RequiresIccProfile)
            {
                writer.CurrentDictionary.BeginDictionary("/MarkInfo");
                writer.CurrentDictionary.AddBoolean("/Marked", true);
                writer.CurrentDictionary.Close();
            }

            if (catalog.ContainsKey("/Outlines"))
                writer.CurrentDictionary.AddReference("/Outlines", catalog["/Outlines"]);

            if (catalog.ContainsKey("/OutputIntents"))
            {
                writer.CurrentDictionary.BeginArray("/OutputIntents");
                writer.CurrentArray.AddReference("/OutputIntents");
                writer.CurrentArray.Close();
            }

            // The sub-entries are decided from the context, not from the catalog table. "/Names"
            // only shows that at least one of them exists.
            if (catalog.ContainsKey("/Names"))
            {
                writer.CurrentDictionary.BeginDictionary("/Names");
                if (context.Styles != null && context.Styles.Locators.Count != 0)
                    writer.CurrentDictionary.AddReference("/Dests", "/Dests");
                if (context.Images != null && context.Images.Items.Count != 0)
                    writer.CurrentDictionary.AddReference("/EmbeddedFiles", "/EmbeddedFiles");
                writer.CurrentDictionary.Close();
            }

            if (catalog.ContainsKey("/OCGs"))
                writer.CurrentDictionary.AddReference("/OCProperties", "/OCGs");

            WritePageLabels();

            if ((signer != null) && (signer.IsSignerReady))
            {
                signer.WriteAcroForm(writer);
                if (signer.Signer.Mode == PdfSigner.ReferenceMode.Reference)
                    signer.WritePerms(writer);
            }

            if (conformance.RequiresEmbeddedProfile())
                writer.CurrentDictionary.AddReference("/Metadata", "/Metadata");

            if (conformance.Conformance == ConfigurationPreset.PdfA1a || conformance.Conformance == ConfigurationPreset.PdfA1b)
                writer.CurrentDictionary.AddReference("/StructTreeRoot", "/StructTreeRoot");

            writer.CurrentDictionary.Close();
            writer.EndObject();

            if (conformance.RequiresEmbeddedProfile())
                WriteMetadata();

            WriteStructTreeRoot();
        }

        /// <summary>
        /// Builds the XMP metadata from the first manifest resource whose name ends with
        /// "PDFA_metadata". Three timestamps from the current time, the part "1" and the level "A"
        /// or "B" are placed into the template's format slots. Any other conformance level throws.
        /// When no such resource exists, no metadata object is written.
        /// </summary>
        private void WriteMetadata()
        {
            MemoryStream metadata = null;

            foreach (var resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                if (resourceName.EndsWith("PDFA_metadata"))
                    using (var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        var bytes = new byte[resource.Length];
                        resource.Read(bytes, 0, bytes.Length);

                        string template = Encoding.Default.GetString(bytes);

                        if (conformance.Conformance == ConfigurationPreset.PdfA1a)
                            template = string.Format(template, PdfWriter.FormatDate(DateTime.Now), PdfWriter.FormatDate(DateTime.Now),
                                PdfWriter.FormatDate(DateTime.Now), "1", "A");
                        else if (conformance.Conformance == ConfigurationPreset.PdfA1b)
                            template = string.Format(template, PdfWriter.FormatDate(DateTime.Now), PdfWriter.FormatDate(DateTime.Now),
                                PdfWriter.FormatDate(DateTime.Now), "1", "B");
                        else throw new ArgumentException("Conformance level is invalid.");

                        metadata = new MemoryStream(Encoding.Default.GetBytes(template));
                    }

            if (metadata != null)
            {
                writer.BeginObject("/Metadata");
                writer.BeginDictionary();

                writer.CurrentDictionary.AddName("/Type", "/Metadata");
                writer.CurrentDictionary.AddName("/Subtype", "/XML");

                // The stream length is written to its own object after the stream, like the other
                // streams in this class.
                object lengthObject = new object();

                writer.CurrentDictionary.AddReference("/Length", lengthObject);
                writer.CurrentDictionary.Close();

                long length;
                length = writer.WriteStream(metadata, false);

                writer.EndObject();
                writer.BeginObject(lengthObject);
                writer.WriteNumber(length);
                writer.EndObject();
            }
        }

        /// <summary>
        /// Writes an empty structure tree root, and only for the two PDF/A-1 levels, the same
        /// condition under which WriteCatalog references it.
        /// </summary>
        private void WriteStructTreeRoot()
        {
            if (conformance.Conformance != ConfigurationPreset.PdfA1a && conformance.Conformance != ConfigurationPreset.PdfA1b)
                return;

            writer.BeginObject("/StructTreeRoot");
            writer.BeginDictionary();

            writer.CurrentDictionary.AddName("/Type", "/StructTreeRoot");

            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Default conformance writes no output intent. Otherwise the catalog key is added so
        /// WriteCatalog references "/OutputIntents", and the conformance intent writes its own
        /// objects.
        /// </summary>
        private void WriteOutputIntents()
        {
            if (conformance.Conformance == ConfigurationPreset.Default)
                return;

            catalog.Add("/OutputIntents", null);

            conformance.Save(writer);
        }

        /// <summary>
        /// Writes the /PageLabels number tree inline in the open catalog dictionary. A new range
        /// starts at a page when its style differs from the previous range, when validity changes,
        /// or when no range exists yet. Each range carries the style code, prefix and start value.
        /// For example, a decimal style with Offset 1 starting at page Number 0 writes {/S /D}
        /// without /St, and the following pages of the same style add no entries.
        /// </summary>
        private void WritePageLabels()
        {
            writer.CurrentDictionary.BeginDictionary("/PageLabels");
            writer.CurrentDictionary.BeginArray("/Nums");

            PageNumber.NumberStyle previousStyle = null;
            var previousValid = false;
            foreach (var page in context.Pages)
            {
                // Pages whose number the style cannot render are labelled by their formatted text,
                // see the else branch.
                var valid = page.Index.IsValid(page.Number);

                if (page.Index.IsPlain || valid)
                {
                    if (previousStyle == null || !previousStyle.Equals(page.Index, 0) || valid != previousValid)
                    {
                        writer.CurrentArray.AddNumber(page.Number);
                        writer.CurrentArray.BeginDictionary();

                        if (page.Index is PageNumber.DecimalStyle)
                            writer.CurrentDictionary.AddName("/S", "/D");
                        if (page.Index is PageNumber.RomanStyle)
                        {
                            if (((PageNumber.RomanStyle) page.Index).IsUpper)
                                writer.CurrentDictionary.AddName("/S", "/R");
                            else
                                writer.CurrentDictionary.AddName("/S", "/r");
                        }
                        if (page.Index is PageNumber.SingleLetterStyle)
                        {
                            if (((PageNumber.SingleLetterStyle) page.Index).IsUpper)
                                writer.CurrentDictionary.AddName("/S", "/A");
                            else
                                writer.CurrentDictionary.AddName("/S", "/a");
                        }

                        if (page.Index.Prefix != null)
                            writer.CurrentDictionary.AddString("/P", page.Index.Prefix);

                        // /St is the first label value. It is omitted when it equals 1, the PDF
                        // default.
                        if (page.Index.Offset + page.Number != 1)
                            writer.CurrentDictionary.AddNumber("/St", page.Index.Offset + page.Number);

                        writer.CurrentDictionary.Close();

                        previousStyle = page.Index;
                        previousValid = valid;
                    }
                }
                else
                {
                    // A page whose number its style cannot render gets its own range, with no /S
                    // and the full formatted text as prefix. Clearing previousValid makes the next
                    // valid page start a new range.
                    previousValid = false;

                    writer.CurrentArray.AddNumber(page.Number);
                    writer.CurrentArray.BeginDictionary();

                    writer.CurrentDictionary.AddString("/P", page.Index.GetString(page.Number));

                    writer.CurrentDictionary.Close();

                    previousStyle = page.Index;
                }
            }

            writer.CurrentArray.Close();
            writer.CurrentDictionary.Close();
        }

        /// <summary>
        /// /Size counts the entries in the cross-reference table, including the free entry 0. Info
        /// is referenced for the default, standard and PDF/X presets but not for PDF/A, and any
        /// other preset throws. Both /ID entries are the same MD5 hash computed in Initialize.
        /// </summary>
        private void WriteTrailer(int size)
        {
            writer.Buffer.Append("trailer");
            writer.Buffer.Append('\r');

            writer.BeginDictionary();
            writer.CurrentDictionary.AddNumber("/Size", size);
            writer.CurrentDictionary.AddReference("/Root", catalog);
            if (encryption != null)
                writer.CurrentDictionary.AddReference("/Encrypt",
                    encryption);

            switch (conformance.Conformance)
            {
                case ConfigurationPreset.Default:
                case ConfigurationPreset.Standard:
                case ConfigurationPreset.PdfX1a2001:
                case ConfigurationPreset.PdfX1a2003:
                case ConfigurationPreset.PdfX32002:
                case ConfigurationPreset.PdfX32003:

                    writer.CurrentDictionary.AddReference("/Info", "/Info");
                    break;

                case ConfigurationPreset.PdfA1a:
                case ConfigurationPreset.PdfA1b:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            writer.CurrentDictionary.BeginArray("/ID");
                    
            writer.CurrentArray.AddHexString(documentId);
            writer.CurrentArray.AddHexString(documentId);

            writer.CurrentArray.Close();
            writer.CurrentDictionary.Close();
        }

        /// <summary>
        /// Writes the cross-reference table and trailer. The writer is flushed first so that the
        /// output position, plus anything still buffered, gives exact byte offsets. Each entry is
        /// exactly 20 bytes: a 10-digit offset, a 5-digit generation, a type letter and CRLF, for
        /// example "0000001234 00000 n\r\n". Entry 0 is the free head with generation 65535.
        /// </summary>
        private void WriteCrossReference()
        {
            writer.Flush();

            // When a signature writer exists, its suppression is lifted and a second flush runs
            // before offsets are read.
            if (writer.SignatureWrite != null)
            {
                writer.SignatureWrite.Suppressed = false;
                writer.Flush();
            }

            var start = output.Position + writer.Buffer.Length;

            var offsets = writer.Offsets;
            var size = offsets.Count + 1;

            writer.Buffer.Append("xref");
            writer.Buffer.Append('\r');
            writer.Buffer.Append("0 ");
            writer.Buffer.Append(size);
            writer.Buffer.Append('\r');

            writer.Write(string.Format("{0:D10} {1:D5} f\r\n", 0, 65535));
            // Entries follow the order of writer.Offsets and are declared as objects 1 to N after
            // the free entry.
            foreach (var entry in offsets)
            {
                writer.Write(string.Format("{0:D10} {1:D5} n\r\n", entry.Offset, 0));
            }

            WriteTrailer(size);

            writer.Buffer.Append('\r');
            writer.Buffer.Append("startxref");
            writer.Buffer.Append('\r');
            // startxref records the byte position where the "xref" keyword begins, captured before
            // the table was written.
            writer.WriteNumber(start);
            writer.Buffer.Append('\r');
        }

        /// <summary>
        /// Writes the standard security handler dictionary for 128-bit RC4 (V 2, R 3). The owner
        /// and user entries come from the cipher. The permission flags are cast to a signed int, so
        /// a value with high bits set, such as 0xFFFFF0C4, is written as -3900.
        /// </summary>
        private void WriteEncryption(Rc4Cipher cipher)
        {
            if (cipher == null)
                return;

            writer.BeginObject(cipher);
            writer.BeginDictionary();
            writer.CurrentDictionary.AddName("/Filter","/Standard");
            writer.CurrentDictionary.AddNumber("/V", 2);
            writer.CurrentDictionary.AddNumber("/Length", 128);
            writer.CurrentDictionary.AddNumber("/R", 3);
            writer.CurrentDictionary.AddHexString("/O",cipher.OwnerEntry, false);
            writer.CurrentDictionary.AddHexString("/U",cipher.UserEntry, false);
            writer.CurrentDictionary.AddNumber("/P",(int) cipher.Flags);
            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Writes the document information dictionary. Modification and creation dates are both the
        /// creation date from Initialize. The PDF/X version entry is added for every preset except
        /// Default and the two PDF/A levels, so Standard also gets it.
        /// </summary>
        private void WriteInfo()
        {
            writer.BeginObject("/Info");
            writer.BeginDictionary();

            writer.CurrentDictionary.AddString("/Producer", "Producer");
            writer.CurrentDictionary.AddString("/Creator", "Creator");
            writer.CurrentDictionary.AddString("/Title", "Title");

            writer.CurrentDictionary.AddDate("/ModDate", creationDate);
            writer.CurrentDictionary.AddDate("/CreationDate", creationDate);

            switch (conformance.Conformance)
            {
                case ConfigurationPreset.Default:
                    break;

                case ConfigurationPreset.PdfA1a:
                    break;

                case ConfigurationPreset.PdfA1b:
                    break;

                default:
                    writer.CurrentDictionary.AddString("/GTS_PDFXVersion", conformance.Version);
                    break;
            }

            writer.CurrentDictionary.AddName("/Trapped", "/False");

            writer.CurrentDictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Runs the closing steps in a fixed order. Pages, optional content, destinations,
        /// outlines, attachments and output intents each fill the catalog table before WriteCatalog
        /// reads it. The info and encryption objects come after the catalog. The cross-reference
        /// table comes last, because it needs the offsets of every object written before it.
        /// </summary>
        private void WriteDocument()
        {
            WritePages();
            WriteOptionalContent();
            WriteDestinations();
            WriteOutlines();
            WriteEmbeddedFiles();
            WriteOutputIntents();
            WriteCatalog();

            switch (conformance.Conformance)
            {
                case ConfigurationPreset.Default:
                case ConfigurationPreset.Standard:
                case ConfigurationPreset.PdfX1a2001:
                case ConfigurationPreset.PdfX1a2003:
                case ConfigurationPreset.PdfX32002:
                case ConfigurationPreset.PdfX32003:

                    WriteInfo();
                    break;

                case ConfigurationPreset.PdfA1a:
                case ConfigurationPreset.PdfA1b:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            WriteEncryption(encryption);
            WriteCrossReference();
            writer.Write("%%EOF");
            writer.FlushOutput();

            // Clearing the filters makes any later ApplyFilters call a no-op.
            filters.Clear();
        }

        /// <summary>
        /// Every stream kind gets Flate compression except images, which get no filter from this
        /// list.
        /// </summary>
        internal static List<string> GetFilterNames(StreamKind kind, System.Drawing.Bitmap bitmap)
        {
            var names = new List<string>();

            switch (kind)
            {
                case StreamKind.File:
                    names.Add("/FlateDecode");
                    break;

                case StreamKind.Content:
                    names.Add("/FlateDecode");
                    break;

                case StreamKind.Image:
                    break;

                default:
                    names.Add("/FlateDecode");
                    break;
            }

            return names;
        }

        /// <summary>
        /// Adds an encoder for each filter name of the kind, taking the registered encoder for that
        /// name or the one registered under "default". Before Initialize registers anything, or
        /// after WriteDocument clears the table, nothing is added.
        /// </summary>
        internal void ApplyFilters(StreamKind kind)
        {
            if (filters.Count == 0)
            {
                return;
            }

            var names = GetFilterNames(kind, null);

            foreach (var name in names)
            {
                if (filters.ContainsKey(name))
                {
                    writer.Filters.Add(filters[name]);
                }
                else
                {
                    writer.Filters.Add(filters["default"]);
                }
            }
        }

        /// <summary>
        /// Chooses a profile and builds the conformance intent. A RegistryName other than "custom"
        /// looks the profile up in the ICC store. "custom" with a non-empty path loads the profile
        /// from a file. Failures are reported to the log but not rethrown, which leaves both
        /// profiles null. When no profile results, the conformance stays as it was, DefaultIntent
        /// unless it was changed elsewhere.
        /// </summary>
        private void ApplyOutputIntent()
        {
            IccProfile customProfile = null;
            IccStore.IccProfile registryProfile = null;

            if (!ApplyConformance)
                return;

            try
            {
                if (options.RegistryName != "custom")
                    registryProfile = (IccStore.IccProfile) IccStore.Default.ProfilesByName[options.RegistryName];
                else if (options.IccProfile != "")
                    customProfile = new IccProfile(new FileStream(options.IccProfile, FileMode.Open));
            }
            catch (Exception)
            {
                log.FailTask(new InvalidOperationException("Invalid ICC Profile"), taskId);
            }

            // This warning is logged only while the intent is still DefaultIntent.
            if (options.RegistryName == "custom" && options.IccProfile == "" && conformance is DefaultIntent)
            {
                log.Warning(ElementEventKind.InvalidSetting,
                    "Both registriy name and profile are empty. Conformance hasn't been applied.", options);
            }

            // Defining both a registry name and a file path is ambiguous, so both profiles are
            // dropped and the intent is left unchanged.
            if (options.RegistryName != "custom" && options.IccProfile != "")
            {
                log.Warning(ElementEventKind.InvalidSetting,
                    "Both registriy name and profile are defined. Conformance hasn't been applied.", options);
                registryProfile = null;
                customProfile = null;
            }

            // A registry profile and a custom profile build the same intent type for each level;
            // they differ only in where the profile comes from.
            if (registryProfile != null)
            {
                switch (options.ConformanceLevel)
                {
                    case ConfigurationPreset.Default:
                        conformance = new DefaultIntent();
                        break;

                    case ConfigurationPreset.PdfX1a2001:
                        conformance = new PdfX1a2001Intent(registryProfile);
                        break;

                    case ConfigurationPreset.PdfX1a2003:
                        conformance = new PdfX1a2003Intent(registryProfile);
                        break;

                    case ConfigurationPreset.PdfX32002:
                        conformance = new PdfX32002Intent(registryProfile);
                        break;

                    case ConfigurationPreset.PdfX32003:
                        conformance = new PdfX32003Intent(registryProfile);
                        break;

                    case ConfigurationPreset.PdfA1a:
                        conformance = new PdfA1aIntent(registryProfile);
                        break;

                    case ConfigurationPreset.PdfA1b:
                        conformance = new PdfA1bIntent(registryProfile);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("settings.Conformance");
                }
            }

            if (customProfile != null)
            {
                switch (options.ConformanceLevel)
                {
                    case ConfigurationPreset.Default:
                        conformance = new DefaultIntent();
                        break;

                    case ConfigurationPreset.PdfX1a2001:
                        conformance = new PdfX1a2001Intent(customProfile);
                        break;

                    case ConfigurationPreset.PdfX1a2003:
                        conformance = new PdfX1a2003Intent(customProfile);
                        break;

                    case ConfigurationPreset.PdfX32002:
                        conformance = new PdfX32002Intent(customProfile);
                        break;

                    case ConfigurationPreset.PdfX32003:
                        conformance = new PdfX32003Intent(customProfile);
                        break;

                    case ConfigurationPreset.PdfA1a:
                        conformance = new PdfA1aIntent(customProfile);
                        break;

                    case ConfigurationPreset.PdfA1b:
                        conformance = new PdfA1bIntent(customProfile);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("settings.Conformance");
                }
            }
        }

        /// <summary>
        /// Writes every closing structure and then closes the output stream, so the writer cannot
        /// be used after this call.
        /// </summary>
        public void Finish()
        {
            WriteDocument();
            output.Close();
        }

        /// <summary>
        /// Runs the whole export under one logged task. Each page adds 1/pageCount of progress, for
        /// example 0.25 per page with 4 pages. Any exception marks the task failed and is rethrown,
        /// so EndTask runs only on success.
        /// </summary>
        public void Save(Stream target, Log logger, double weight)
        {
            taskId = logger.BeginTask("Saving", weight);
            try
            {
                Initialize(target, logger, weight);

                double step = 1d / context.Pages.Count;
                foreach (var page in context.Pages)
                {
                    WritePage(page);
                    logger.AdvanceProgress(step);
                }

                Finish();
            }
            catch (Exception ex)
            {
                logger.FailTask(ex, taskId);
                throw;
            }

            logger.EndTask(taskId);
        }

        /// <summary>
        /// Writes one page's content stream with a fresh resource dictionary and keeps that
        /// dictionary for WritePageObject. Initialize must have run, since the writer is created
        /// there. Layout runs first only when SubsetFonts is set.
        /// </summary>
        public void WritePage(Dalronia.Publisher.Rendering.Page page)
        {
            if (SubsetFonts)
                page.Layout();
            PrepareFonts(page);

            resources = new ResourceDictionary(writer);

            WritePageContent(page.Elements);

            pageResources.Add(page, resources);
        }

        /// <summary>
        /// Visits the current element of every recorder on the page.
        /// </summary>
        private static void PrepareFonts(Dalronia.Publisher.Rendering.Page page)
        {
            foreach (var recorder in page.Elements)
            {
                PrepareFonts(recorder.current);
            }
        }

        /// <summary>
        /// Walks the element tree through groups and forms. For text, it steps through buffer
        /// elements from the start index to the end index and sets a subset index on styles whose
        /// Selection is still -1 and whose font is bold. Because the index advances before each
        /// read, the element at the start index is not inspected, while the one at the end index
        /// is. The end index must be reachable through NextIndex.
        /// </summary>
        private static void PrepareFonts(GraphicsElement element)
        {
            switch (element.Kind)
            {
                case GraphicsItemKind.Group:
                    foreach (GraphicsElement child in ((GraphicsGroup) element).Items)
                        PrepareFonts(child);
                    break;

                case GraphicsItemKind.Form:
                    PrepareFonts(((FormGraphic) element).Form.current);
                    break;

                case GraphicsItemKind.Text:
                    {
                        var graphic = (TextGraphic) element;
                        var buffer = graphic.Text.Start.Buffer;
                        int index = graphic.Text.Start.Index;
                        int end = graphic.Text.End.Index;

                        while (index != end)
                        {
                            index = buffer.Elements.NextIndex(index);
                            var textElement = buffer.Elements.Items[index];
                            if (textElement.Style != null && textElement.Style.Selection == -1 && textElement.Style.Font.IsBold)
                                textElement.Style.Selection = textElement.Style.font.GetSubsetIndex(textElement.Style.glyphIndex);
                        }
                    }
                    break;

                case GraphicsItemKind.Path:
                    break;

                case GraphicsItemKind.Bitmap:
                    break;
            }
        }

        /// <summary>
        /// Always false; the writer does all its work synchronously inside its calls.
        /// </summary>
        public bool IsBusy { get{return false;} }

        /// <summary>
        /// Sets up the signer, output stream, conformance, text renderer, state stack, filters,
        /// document ID, encryption and writer, in that order. The ID must exist before the cipher
        /// is built, and the writer must exist before the header is written.
        /// </summary>
        public void Initialize(Stream target, Log logger, double weight)
        {
            var settings = new PdfSigner.SignerSettings();

            // A signer is created only when signing is enabled, both the certificate path and
            // password are set, and the certificate loads.
            if (SignDocument && !string.IsNullOrEmpty(options.Security.CertificatePath) &&
                !string.IsNullOrEmpty(options.Security.CertificatePassword) && settings.LoadCertificate(options.Security.CertificatePath, options.Security.CertificatePassword))
            {
                settings.ContactInfo = options.Security.SignerContactInfo;
                settings.Location = options.Security.SignerLocation;
                settings.SignerName = options.Security.SignerName;
                settings.Reason = options.Security.SigningReason;

                signer =
                    new PdfSigner
                    {
                        Signer = settings
                    };
            }

            output = new PdfOutputStream(target, 1024, signer);
            log = logger;
            progressScale = weight;

            ApplyOutputIntent();

            // These flags are static, so setting them here affects every instance in the process.
            if (conformance != null)
            {
                ConformanceEnabled = true;
                ConformanceChecked = true;
            }

            // Signing is refused for any intent other than DefaultIntent, and this check runs
            // before anything is written.
            if (!(conformance is DefaultIntent) && signer != null)
            {
                throw new InvalidOperationException("Signature is not allowed in " + conformance.Conformance);
            }

            textRenderer = new TextRunRenderer(ConformanceEnabled);
            // The renderer calls DrawText back for each run and asks FilterFont about each font,
            // so both must be hooked up before any page is written.
            textRenderer.RunDrawn += DrawText;
            textRenderer.FontFilter += FilterFont;

            // This base state is the bottom of the stack that every Peek in the class reads, so it
            // must be pushed before any drawing.
            states.Push(new GraphicsState());

            filters.Add("/FlateDecode", FlateEncoder.Instance);

            {
                var idSource = new StringBuilder();
                idSource.Append("");

                // The creation time comes from the render settings when it parses, and otherwise
                // from the clock. Because ToString uses the current culture, the ID text depends
                // on the culture as well.
                var created = ((FormattingContext) context.configuration[PageSetting.RenderSettingKey]).CreationTime;
                if (string.IsNullOrEmpty(created) || !DateTime.TryParse(created, out creationDate))
                    creationDate = DateTime.Now;
                idSource.Append(creationDate.ToString());

                // The ID is the MD5 hash of the creation time text alone, so two documents with
                // the same creation time get the same ID.
                using (var md5 = new MD5CryptoServiceProvider())
                    documentId = md5.ComputeHash(Encoding.ASCII.GetBytes(idSource.ToString()));

                #region NEW PDF
                string userPassword;
                string ownerPassword;
                uint permissions;
                bool encrypt;
                options.Security.ResolveEncryption(out userPassword, out ownerPassword, out permissions, out encrypt);
                // Encryption uses the document ID as input, which is why the ID is computed first.
                // Encryption is refused for any intent other than DefaultIntent.
                if (encrypt)
                {
                    if (conformance is DefaultIntent)
                        encryption = new Rc4Cipher(userPassword, ownerPassword, permissions, documentId);
                    else
                        throw new InvalidOperationException("Encryption is not allowed in " + conformance.Conformance);
                }

                writer = new PdfWriter(this, output, options);

                // The header must be the first bytes of the file, so it is written as soon as the
                // writer exists, before any page or object.
                writer.Write(@"%PDF-1.3" + '\r' + @"%âãÏÓ" + '\r' + '\n');
                #endregion

            }
        }

        /// <summary>
        /// Returns the signed angle from u to v in radians: the sign of the cross product times the
        /// arccosine of the normalized dot product. For u=(1,0) and v=(0,1) it returns +π/2; for
        /// v=(0,-1) it returns -π/2. Collinear vectors have a zero cross product, so both equal and
        /// opposite directions give 0. A zero-length vector gives NaN.
        /// </summary>
        public double AngleBetween(double ux, double uy, double vx, double vy)
        {
            return Math.Sign(ux*vy - uy*vx)*
                Math.Acos((ux*vx + uy*vy)/
                    (Math.Sqrt(ux*ux + uy*uy)*Math.Sqrt(vx*vx + vy*vy)));
        }

        /// <summary>
        /// Evaluates the closed formula as written. For (1,1) and (2,2), x is (2-4)/(1-2)=2 and y
        /// is 1-(2-1)*1/1=0. A y1 of zero, or an x1 equal to x2, divides by zero.
        /// </summary>
        public void SolveBezierPoint(double x1, double y1, double x2, double y2, out double x, out double y)
        {
            x = (x1*x1*y2 - x2*x2*y1)/(x1*y1 - x2*y1);
            y = y1 - (x - x1)*x1/y1;
        }

        #region Properties
        /// <summary>
        /// Builds a subset tag of six uppercase letters followed by a plus sign. The seed is the
        /// creation ticks plus the character codes of the current font's full name, truncated to
        /// int by the cast. The same font and creation time therefore always give the same tag
        /// within one runtime.
        /// </summary>
        string IFontInfo.GetLabel()
        {
            var seed = creationDate.Ticks;
            if (currentFont != null)
            {
                var name = currentFont.FullName;
                for (int i = 0; i < name.Length; i++)
                {
                    var c = name[i];
                    seed += c;
                }
            }

            var random = new Random((int) seed);
            string tag = "";

            for (int i = 0; i < 6; i++)
                tag += (char) (65 + random.Next(26));

            tag += (char) 43;
            return tag;
        }

        DateTime IFontInfo.Created
        {
            get { return creationDate; }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Static, so these flags are shared by all writer instances in the process.
        /// </summary>
        internal static bool ConformanceEnabled = false;
        internal static bool ConformanceChecked = false;

        /// <summary>
        /// When set, WritePage lays out each page again before preparing fonts.
        /// </summary>
        public bool SubsetFonts = false;

        /// <summary>
        /// When false, ApplyOutputIntent returns at once and the intent stays as it was.
        /// </summary>
        public bool ApplyConformance = true;
        /// <summary>
        /// Signing also needs a certificate path and password in the security options; see
        /// Initialize.
        /// </summary>
        public bool SignDocument = true;

        private readonly PublishingContext context;

        #region VARIABLES FOR PDF

        /// <summary>
        /// Maps a filter name to its encoder. Initialize registers Flate, ApplyFilters reads the
        /// table, and WriteDocument clears it.
        /// </summary>
        internal Dictionary<string, IStreamEncoder> filters =
            new Dictionary<string, IStreamEncoder>();

        private PdfWriter writer;

        /// <summary>
        /// Each key shows that an optional part was written and must be referenced from the
        /// catalog, and its value is the object to reference. The table itself is also the object
        /// key of the catalog.
        /// </summary>
        private readonly Hashtable catalog = new Hashtable();

        /// <summary>
        /// An MD5 hash of the creation time. It is written twice as the trailer /ID and also feeds
        /// the RC4 cipher.
        /// </summary>
        private byte[] documentId;

        /// <summary>
        /// Set by ClosePath while a path is visited, and read by Write(IPathVisitable).
        /// </summary>
        private bool pathClosed;

        /// <summary>
        /// Null unless Initialize loaded a certificate, and every signing step checks for null
        /// first.
        /// </summary>
        private PdfSigner signer;

        private int taskId;

        #endregion

        /// <summary>
        /// The top of the stack mirrors the current PDF graphics state, so operators are written
        /// only for values that change. It must be pushed and popped in step with every save and
        /// restore.
        /// </summary>
        private readonly Stack<GraphicsState> states = new Stack<GraphicsState>();

        // Current transformation (used to draw text).
        private Matrix2 textMatrix = new Matrix2();

        /// <summary>
        /// Decides colour conversion, transparency and layer support, and the extra objects and
        /// entries for PDF/X and PDF/A. ApplyOutputIntent may replace it.
        /// </summary>
        internal OutputIntentBase conformance = new DefaultIntent();
        #endregion

        /// <summary>
        /// Colours with alpha below this value are treated as invisible and not painted: 0.04 is
        /// skipped and 0.05 is drawn.
        /// </summary>
        private double alphaThreshold = 0.05d;
        #region Other

        /// <summary>
        /// True between an opened text object and its end. WriteGroup and WriteRecorder use it to
        /// pair the begin-text and end-text operators.
        /// </summary>
        private bool inTextObject;

        private Log log;

        private TextRunRenderer textRenderer;

        #region FIELDS

        /// <summary>
        /// The current page's resource dictionary. Drawing registers every named resource here.
        /// WriteStreamItem and WriteStreamCollection swap it temporarily, and WritePageObject sets
        /// it from pageResources.
        /// </summary>
        private ResourceDictionary resources;

        private PdfOutputOptions options;

        private PdfOutputStream output;

        private double progressScale;

        /// <summary>
        /// Used for the document ID, the info dates, the subset-tag seed and IFontInfo.Created.
        /// </summary>
        private DateTime creationDate;

        /// <summary>
        /// Non-null only when the security options request encryption. It adds the /Encrypt trailer
        /// entry and the encryption dictionary.
        /// </summary>
        internal Rc4Cipher encryption;
        /// <summary>
        /// Its full name seeds the subset tag returned by GetLabel.
        /// </summary>
        internal Dalronia.Fonts.Font currentFont;
        #endregion
        #endregion

        #region Dictionaries

        /// <summary>
        /// Filled by WritePage and read by WritePageObject, which links each page to the resources
        /// its content used.
        /// </summary>
        private readonly Dictionary<Dalronia.Publisher.Rendering.Page, ResourceDictionary> pageResources =
            new Dictionary<Dalronia.Publisher.Rendering.Page, ResourceDictionary>();

        #endregion

        /// <summary>
        /// A cached copy of the PDF graphics state that the writer compares against before writing
        /// operators. Text and Stroke are created on first access.
        /// </summary>
        private class GraphicsState : ICloneable<GraphicsState>, ICloneable
        {
            #region Fields
            /// <summary>
            /// Starts fully opaque with no soft mask, which matches the PDF initial state.
            /// </summary>
            private TransparencyState patternInfo =
                new TransparencyState(1d, 1d, null);

            private StrokeState stroke;

            private TextState text;
            #endregion

            #region Properties
            public TransparencyState PatternInfo
            {
                get { return patternInfo; }
                set { patternInfo = value; }
            }

            public TextState Text
            {
                get
                {
                    if (text == null)
                        text = new TextState();
                    return text;
                }
                set { text = value; }
            }

            public StrokeState Stroke
            {
                get
                {
                    if (stroke == null)
                        stroke = new StrokeState();
                    return stroke;
                }
                set { stroke = value; }
            }
            #endregion

            #region Methods

            /// <summary>
            /// The nested initializers assign into the new instance's own Text, Stroke and
            /// PatternInfo objects, which its getters and field initializer create. So a clone
            /// never shares these three holder objects with its source, and changes to the clone's
            /// cache leave the parent's cache untouched.
            /// </summary>
            public GraphicsState Clone()
            {
                return new GraphicsState
                {
                    Text =
                    {
                        Leading = Text.Leading,
                        RenderMode = Text.RenderMode,
                        HorizontalScale = Text.HorizontalScale,
                        TextRise = Text.TextRise,
                        FontName = Text.FontName,
                        TextMatrix = Text.TextMatrix,
                        WordSpacing = Text.WordSpacing,
                        CharacterSpacing = Text.CharacterSpacing
                    },
                    Stroke =
                    {
                        FillColor = Stroke.FillColor,
                        StrokeColor = Stroke.StrokeColor,
                        MiterLimit = Stroke.MiterLimit,
                        LineWidth = Stroke.LineWidth,
                        LineJoin = Stroke.LineJoin,
                        DashPattern = Stroke.DashPattern,
                        LineCap = Stroke.LineCap
                    },
                    PatternInfo =
                    {
                        FillAlpha = PatternInfo.FillAlpha,
                        StrokeAlpha = PatternInfo.StrokeAlpha,
                        SoftMask = PatternInfo.SoftMask
                    }
                };
            }

            object ICloneable.Clone()
            {
                return Clone();
            }
            #endregion

            #region Class TextState
            /// <summary>
            /// Cached text-state values. TextRise holds the font size set by DrawText together with
            /// FontName.
            /// </summary>
            public class TextState
            {
                #region Fields
                public double CharacterSpacing;

                public double WordSpacing;

                public Matrix2 TextMatrix;

                public string FontName;

                public double TextRise;

                public double HorizontalScale;

                public double Leading;

                public PenStyle RenderMode;
                #endregion

                #region Constructors
                public TextState()
                {
                    ResetTextState();
                }
                #endregion

                #region Methods
                /// <summary>
                /// Sets the PDF initial text state: no extra spacing, 100% horizontal scale written
                /// as 1, no rise, no leading, and fill rendering. TextMatrix is left as it is.
                /// </summary>
                public void ResetTextState()
                {
                    CharacterSpacing = 0;
                    HorizontalScale = 1;
                    FontName = "";
                    TextRise = 0;
                    Leading = 0;
                    WordSpacing = 0;
                    RenderMode = PenStyle.Fill;
                }
                #endregion
            }
            #endregion

            #region Class StrokeState
            /// <summary>
            /// Cached stroke and fill values compared by Write(FillOptions) and
            /// Write(StrokeOptions). Colours start null, so the first colour compares as a change.
            /// </summary>
            public class StrokeState
            {
                #region Fields
                public ColorValue FillColor;

                public ColorValue StrokeColor;

                public double LineWidth;

                public LineCap2 LineCap;

                public LineJoin2 LineJoin;

                public double MiterLimit;

                public DashPattern DashPattern;
                #endregion

                #region Constructors
                public StrokeState()
                {
                    ResetStrokeState();
                }
                #endregion

                #region Methods
                /// <summary>
                /// Line width 1 and miter limit 10 match the PDF initial graphics state. Line cap
                /// and join keep their enum defaults.
                /// </summary>
                public void ResetStrokeState()
                {
                    DashPattern = new DashPattern();
                    MiterLimit = 10;
                    LineWidth = 1;
                }
                #endregion
            }
            #endregion
        }
    }
}
