/*
 * Serializes a Document2 into a PDF byte stream. Initialize sets up signing, the conformance
 * profile, font-embedding flags, the file ID, encryption and the ObjectWriter, and writes the
 * header. WritePage then emits one content stream per page, walking element groups recursively,
 * and keeps that page's ResourceDictionary. Finish writes the page tree, optional content,
 * destinations, outlines, embedded files, output intents, the catalog, info, encryption and the
 * cross-reference table. Path segments reach the writer through the PathBuilder overrides, and a
 * stack of GraphicsState records what was last emitted so that repeated operators are skipped.
 * Initialize must run before any WritePage, and every page must be written before Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.n23CE;
using Dalronia.Drawing.n23CE.n23CF;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
using Dalronia.PDF.Model;
using Dalronia.PDF.Model.CosLevel;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Documents.Graphics;
using Dalronia.Publisher.n0378;
using Dalronia.Publisher.Number;
using Dalronia.Text;
using AffineTransform = Dalronia.Drawing.Matrix2;
using ExportOptions = Dalronia.BoundingBox;

namespace Dalronia.PDF
{
    /// <summary>
    /// Writer for a whole document. As a PathBuilder it receives path segments through Accept; as
    /// IFontWriter it supplies subset tags and the creation date; as Page2.ILinkSink it collects
    /// link annotations while a page's /Annots array is open. In this file AffineTransform is an
    /// alias for Matrix2 and ExportOptions is an alias for BoundingBox.
    /// </summary>
    internal class PdfDocumentWriter : PathBuilder, DocumentContext, IFontWriter, Page2.ILinkSink
    {
        /// <summary>
        /// Static, so the value is process-wide and each Initialize call overwrites it. It is read
        /// by the static PrepareGlyphs and passed to the TextRunDrawer.
        /// </summary>
        internal static bool FontEmbeddingEnabled;
        /// <summary>
        /// Set by Initialize: forced to true for every PDF/X and PDF/A level, otherwise taken from
        /// the EmbedFonts setting.
        /// </summary>
        internal static bool EmbedAllFonts;
        /// <summary>
        /// When true, WritePage calls page.Layout before the page's content is written.
        /// </summary>
        public bool FlattenPages;
        /// <summary>
        /// When true, WritePage calls page.Render before the page's content is written.
        /// </summary>
        public bool FlattenAnnotations;
        private readonly Document2 document;
        private ObjectWriter writer;
        /// <summary>
        /// MD5 digest of the creation date string. It is written twice as the trailer /ID and is
        /// passed to PdfEncryptionInfo.
        /// </summary>
        private byte[] ID;
        /// <summary>
        /// Set by UseEvenOddRule while a path's segments are visited. Write(PathGeometry) clears it
        /// before the visit and returns it afterwards.
        /// </summary>
        private bool evenOddRule;
        private PdfSigner signer;
        private int logTask;
        /// <summary>
        /// True while a BT text object is open in the current content stream. SaveContainer opens
        /// and closes the object around runs of consecutive text items.
        /// </summary>
        private bool _ExecuteText;
        private Log log;
        private TextRunDrawer textDrawer;
        /// <summary>
        /// Dictionary that receives the names of fonts, colour spaces, XObjects and graphics states
        /// used by the content being written. The content-writing methods swap it temporarily and
        /// restore it.
        /// </summary>
        private ResourceDictionary resources;
        private ConformanceLevelNames settings;
        private PdfPositionStream baseStream;
        private double progressWeight;
        internal PdfEncryptionInfo encryption;
        private DateTime creationDate;
        /// <summary>
        /// Font whose name seeds GetSubsetPrefix; with no font set, only the creation date seeds
        /// it.
        /// </summary>
        internal Font currentFont;
        public bool IccProfilesEnabled = true;
        public bool SigningEnabled = true;
        /// <summary>
        /// Maps filter names to filter instances. Initialize registers /FlateDecode,
        /// AddStreamFilters looks names up here, and the map is cleared once the file is finished.
        /// </summary>
        internal Dictionary<string, StreamFilter> filters = new Dictionary<string, StreamFilter>();
        /// <summary>
        /// Keys are catalog entry names and serve as flags. A key is added only when that section
        /// was written, and SaveCatalog tests the keys. The Hashtable instance is also the object
        /// identity for the catalog, so the trailer's /Root reference resolves to it.
        /// </summary>
        private readonly Hashtable catalog = new Hashtable();
        /// <summary>
        /// Mirrors q/Q nesting. The top entry holds the last fill and stroke colours, line style,
        /// alphas, soft mask and text state that were emitted, so an operator is written only when
        /// a value changes. Initialize pushes the root state, and SaveContainer pushes a clone on
        /// entry and pops it on exit.
        /// </summary>
        private readonly Stack<GraphicsState> pageItemState = new Stack<GraphicsState>();
        /// <summary>
        /// Last text matrix emitted inside the open BT block. It is replaced by a fresh identity
        /// whenever the text object ends, so the next run compares against identity and does not
        /// inherit a position.
        /// </summary>
        private AffineTransform _previousMatrix = new AffineTransform();
        internal IConformance conformance = new StandardConformance();
        /// <summary>
        /// Any alpha below this value counts as invisible, and the element is skipped. An alpha of
        /// 0.04 is skipped; 0.05 is drawn.
        /// </summary>
        private double transparencyThreshold = 0.05;
        /// <summary>
        /// Filled by WritePage with each page's resources. WritePageDictionary reads it during
        /// Finish, when the page objects are written.
        /// </summary>
        private Dictionary<Page2, ResourceDictionary> pageResources = new Dictionary<Page2, ResourceDictionary>();
        /// <summary>
        /// Links recorded by AddLink for the page dictionary being written. The list is cleared per
        /// page and consumed by WriteLinks.
        /// </summary>
        private readonly List<KeyValuePair<Link, AffineTransform>> pageLinks = new List<KeyValuePair<Link, AffineTransform>>();

        /// <summary>
        /// Only reads the settings here; the output stream, ObjectWriter and conformance are set up
        /// later in Initialize.
        /// </summary>
        public PdfDocumentWriter(Document2 document)
        {
            this.document = document;
            settings = (ConformanceLevelNames)document.settings[SettingsKey.ConformanceLevelNames];
        }

        /// <summary>
        /// Registered as the TextRunDrawer's FontFilter predicate in Initialize.
        /// </summary>
        private static bool IsNotBuiltIn(Font font)
        {
            return !Font.IsBuiltIn(font);
        }

        /// <summary>
        /// Write-only alias for FlattenAnnotations.
        /// </summary>
        public bool AnnotationFlattening
        {
            set
            {
                FlattenAnnotations = value;
            }
        }

        /// <summary>
        /// Emits the line operator, then lets the base class advance its current point.
        /// </summary>
        public override void LineTo(double x, double y)
        {
            writer.Graphics.LineTo(x, y);
            base.LineTo(x, y);
        }

        /// <summary>
        /// Emits the move operator, then lets the base class record the new start and current
        /// point.
        /// </summary>
        public override void MoveTo(double x, double y)
        {
            writer.Graphics.MoveTo(x, y);
            base.MoveTo(x, y);
        }

        /// <summary>
        /// Normalizes any two opposite corners to origin plus size. For example, (10,20)-(4,5)
        /// becomes x=4, y=5, w=6, h=15.
        /// </summary>
        public override void Rect(double x1, double y1, double x2, double y2)
        {
            writer.Graphics.Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x1 - x2), Math.Abs(y1 - y2));
            // The rectangle operator is self-contained, so the builder's start and current point
            // are set to NaN rather than to a corner.
            StartX = CurrentX = StartY = CurrentY = double.NaN;
        }

        public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            // Only the end point becomes the current point; the control points are passed through
            // and not kept.
            writer.Graphics.CurveTo(x1, y1, x2, y2, CurrentX = x3, CurrentY = y3);
        }

        public override void ClosePath()
        {
            writer.Graphics.ClosePath();
            // Closing the path returns the current point to the start of the subpath, as the
            // operator does.
            CurrentX = StartX;
            CurrentY = StartY;
        }

        public override void UseEvenOddRule()
        {
            // Only records the request; Write(PathGeometry) reads the flag after every segment has
            // been visited.
            evenOddRule = true;
        }

        /// <summary>
        /// Groups items into a balanced tree whose nodes hold at most ten entries, and recurses
        /// while more than ten groups remain. SavePages calls it only for more than ten pages.
        /// </summary>
        private static object[] SplitIntoTree(object[] items)
        {
            // Number of groups is ceil(n/10). For 25 items: 25/10+1 = 3. For 30 items: 3+1 = 4,
            // which the next check reduces to 3.
            int groupCount = items.Length / 10 + 1;
            if (items.Length % 10 == 0)
                groupCount--;
            // The first `remainder` groups each take one extra item. For 25 items in 3 groups,
            // remainder is 1, giving sizes 9, 8 and 8.
            int remainder = items.Length % groupCount;
            object[][] groups = new object[groupCount][];
            int index = 0;
            for (int g = 0; g < groupCount; g++)
            {
                // Base size is n / groupCount. For example, 25/3 = 8 and 30/3 = 10.
                int size = items.Length / groupCount;
                if (g < remainder)
                    size++;
                groups[g] = new object[size];
                for (int k = 0; k < size; k++, index++)
                    groups[g][k] = items[index];
            }
            // More than ten groups need another level. For 150 items this produces 15 groups of
            // 10, which are then split into groups of 8 and 7.
            if (groupCount > 10)
                return SplitIntoTree(groups);
            return groups;
        }

        /// <summary>
        /// Decides whether a colour would be invisible. A shading counts as invisible only when
        /// every non-null stop colour, In and Out, is below the threshold. Any other colour is
        /// tested by its own alpha.
        /// </summary>
        private bool Transparent(ColorValue color)
        {
            if (color.ColorSpace is ShadingColorSpace)
            {
                ShadingColorSpace cs = color.ColorSpace as ShadingColorSpace;
                bool invisible = true;
                foreach (ColorStop stop in cs.Stops)
                {
                    // A single stop at or above the threshold makes the whole shading visible;
                    // null stop colours are ignored.
                    if (stop.In != null && stop.In.Alpha >= transparencyThreshold)
                        invisible = false;
                    if (stop.Out != null && stop.Out.Alpha >= transparencyThreshold)
                        invisible = false;
                }
                return invisible;
            }
            if (color.Alpha < transparencyThreshold)
                return true;
            return false;
        }

        /// <summary>
        /// Emits the fill colour for a path or text. An invisible fill writes nothing. The
        /// transparency state from SetGState is emitted before the colour comparison, so alpha and
        /// mask changes are written even when the colour itself is unchanged.
        /// </summary>
        private void Write(FillStyle fill)
        {
            if (fill == null || Transparent(fill.color))
                return;

            ColorValue color = fill.Color;
            // Returns null when the alpha and mask state needs no change or transparency is not
            // allowed.
            TransparencyState graphstate = SetGState(fill);
            if (graphstate != null)
                writer.Graphics.SetState(resources.GetName(graphstate));

            // The comparison uses the colour before the conformance transform, and the cache below
            // stores that same untransformed colour.
            if (fill.Color.Equals(pageItemState.Peek().color.FillColor))
                return;

            pageItemState.Peek().color.FillColor = fill.color;

            // The profile may convert the colour into another space before operators are chosen,
            // so the switch below operates on the converted colour space.
            color = conformance.TransformColor(color);

            switch (color.ColorSpace.Type)
            {
                // Names the space as a resource and sets a single component of 1.
                case ColorSpaceType.All:
                    writer.Graphics.SetFillColorSpace(resources.GetName(color.ColorSpace));
                    writer.Graphics.SetNonStrokingColor(new double[] { 1 });
                    break;

                case ColorSpaceType.CalGray:
                case ColorSpaceType.CalRGB:
                case ColorSpaceType.Lab:
                case ColorSpaceType.DeviceN:
                    writer.Graphics.SetFillColorSpace(resources.GetName(color.ColorSpace));
                    writer.Graphics.SetNonStrokingColor(color.Operands);
                    break;

                // Default-space colours are written in the writer's DefaultColorSpace, which is
                // registered as a named resource.
                case ColorSpaceType.Default:
                    writer.Graphics.SetFillColorSpace(resources.GetName(writer.DefaultColorSpace));
                    writer.Graphics.SetNonStrokingColor(color.Operands);
                    break;

                // Shadings and patterns use the /Pattern space, with the pattern's resource name
                // as the colour operand.
                case ColorSpaceType.Shading:
                case ColorSpaceType.Pattern:
                    writer.Graphics.SetFillColorSpace("/Pattern");
                    writer.Graphics.SetNonStrokingColor(resources.GetName(color.ColorSpace));
                    break;

                case ColorSpaceType.DeviceRGB:
                case ColorSpaceType.DeviceRGBA:
                    writer.Graphics.SetNonStrokingColorRGB(color.Operands);
                    break;

                case ColorSpaceType.DeviceCMYK:
                    writer.Graphics.SetNonStrokingColorCMYK(color.Operands);
                    break;

                case ColorSpaceType.DeviceGray:
                    writer.Graphics.SetNonStrokingColorGray(color.Operands);
                    break;
            }
        }

        /// <summary>
        /// Emits stroke colour and line attributes, writing each operator only when the cached
        /// value differs. An invisible stroke writes nothing.
        /// </summary>
        private void Write(StrokeStyle stroke)
        {
            if (stroke == null || Transparent(stroke.color))
                return;

            SetStrokeColor(stroke.Color);
            if (pageItemState.Peek().color.StrokeWidth != stroke.LineWidth)
            {
                pageItemState.Peek().color.StrokeWidth = stroke.LineWidth;
                writer.Graphics.SetLineWidth(stroke.Width);
            }

            if (pageItemState.Peek().color.StrokeCap != stroke.Cap)
            {
                pageItemState.Peek().color.StrokeCap = stroke.Cap;
                // Caps map to 2 for Square, 1 for Round and 0 for everything else.
                switch (stroke.Cap)
                {
                    case LineCap.Square:
                        writer.Graphics.SetLineCap(2);
                        break;

                    case LineCap.Round:
                        writer.Graphics.SetLineCap(1);
                        break;

                    default:
                        writer.Graphics.SetLineCap(0);
                        break;
                }
            }

            if (pageItemState.Peek().color.Join != stroke.Join)
            {
                // The cached join is updated for every value, but only Bevel (2), Round (1) and
                // Miter (0) emit an operator.
                pageItemState.Peek().color.Join = stroke.JoinStyle;

                switch (stroke.Join)
                {
                    case LineJoin.Bevel:
                        writer.Graphics.SetLineJoin(2);
                        break;

                    case LineJoin.Round:
                        writer.Graphics.SetLineJoin(1);
                        break;

                    case LineJoin.Miter:
                        writer.Graphics.SetLineJoin(0);
                        break;
                }
            }

            if (pageItemState.Peek().color.MiterLimit != stroke.MiterLimit)
            {
                pageItemState.Peek().color.MiterLimit = stroke.MiterLimit;

                writer.Graphics.SetMiterLimit(stroke.MiterLimit);
            }

            // The dash cache is updated even when DashStyle is null, but the dash operator is
            // written only when a style is present.
            if (!object.Equals(pageItemState.Peek().color.LineDash, stroke.Dash))
            {
                pageItemState.Peek().color.LineDash = stroke.Dash;

                if (stroke.DashStyle != null)
                    writer.Graphics.SetDash(stroke.Dash);
            }
        }

        /// <summary>
        /// Sets the stroking colour, mapping colour spaces the same way as the fill path. Unlike
        /// the fill path, it caches the transformed colour. When the colour changes and
        /// transparency is allowed, it also emits a graphics state carrying the new stroke alpha
        /// with the current fill alpha and mask.
        /// </summary>
        private void SetStrokeColor(ColorValue color)
        {
            color = conformance.TransformColor(color);

            if (!color.Equals(pageItemState.Peek().color.StrokeColor))
            {
                pageItemState.Peek().color.StrokeColor = color;
                switch (color.ColorSpace.Type)
                {
                    case ColorSpaceType.Shading:
                    case ColorSpaceType.Pattern:
                        writer.Graphics.SetStrokingColorSpace("/Pattern");
                        writer.Graphics.SetStrokingColor(resources.GetName(color.ColorSpace));
                        break;

                    case ColorSpaceType.All:
                        writer.Graphics.SetStrokingColorSpace(resources.GetName(color.ColorSpace));
                        writer.Graphics.SetStrokingColor(new double[] { 1 });
                        break;

                    case ColorSpaceType.CalGray:
                    case ColorSpaceType.CalRGB:
                    case ColorSpaceType.Lab:
                    case ColorSpaceType.DeviceN:
                        writer.Graphics.SetStrokingColorSpace(resources.GetName(color.ColorSpace));
                        writer.Graphics.SetStrokingColor(color.Operands);
                        break;

                    case ColorSpaceType.Default:
                        writer.Graphics.SetStrokingColorSpace(resources.GetName(writer.DefaultColorSpace));
                        writer.Graphics.SetStrokingColor(color.Operands);
                        break;

                    case ColorSpaceType.DeviceRGB:
                    case ColorSpaceType.DeviceRGBA:
                        writer.Graphics.SetStrokingColorRGB(color.Operands);
                        break;

                    case ColorSpaceType.DeviceCMYK:
                        writer.Graphics.SetStrokingColorCMYK(color.Operands);
                        break;

                    case ColorSpaceType.DeviceGray:
                        writer.Graphics.SetStrokingColorGray(color.Operands);
                        break;
                }

                // Stroke alpha is checked only inside the colour-change branch, so an alpha
                // difference alone on an unchanged colour emits nothing.
                if (color.Alpha != pageItemState.Peek().graphstate.StrokeAlpha && conformance.AllowsTransparency)
                {
                    TransparencyState graphstate = new TransparencyState(pageItemState.Peek().graphstate.FillAlpha, color.Alpha, pageItemState.Peek().graphstate.Mask);
                    writer.Graphics.SetState(resources.GetName(graphstate));
                    pageItemState.Peek().graphstate.StrokeAlpha = color.Alpha;
                }
            }
        }

        /// <summary>
        /// Replays a geometry's segments into this writer's PathBuilder overrides and reports
        /// whether any segment asked for the even-odd rule. A null path emits nothing and reports
        /// false.
        /// </summary>
        private bool Write(PathGeometry<double> path)
        {
            if (path == null)
                return false;
            // Reset per path, so an even-odd request does not carry over into the next path or
            // clip.
            evenOddRule = false;
            foreach (PathSegment<double> item in path.Segments)
                item.Accept(this);
            return evenOddRule;
        }

        /// <summary>
        /// RunFlushed handler for one run of glyphs with shared settings. It sets derived-font
        /// outlining, the text matrix, scaling, spacing, rise, word spacing and font from the first
        /// entries of the run's arrays, then writes the glyphs as a single Tj or as a TJ array with
        /// kerning.
        /// </summary>
        private void DrawText(AffineTransform m, TextRunDrawer.RunState g)
        {
            DerivedFont font = g.RunFont as DerivedFont;
            if (font != null)
            {
                // A derived font adds its own transform to the text matrix.
                m = AffineTransform.Multiply(m, font.GetTransform());
                // Outlined derived fonts draw with fill plus stroke, so the stroke colour is set
                // to the current fill colour. The rendering mode is switched back at the end
                // without touching the cache.
                if (font.OutlineWidth > 0)
                {
                    if (pageItemState.Peek().color.StrokeWidth != font.OutlineWidth)
                    {
                        writer.Graphics.SetLineWidth(font.OutlineWidth);
                        pageItemState.Peek().color.StrokeWidth = font.OutlineWidth;
                    }
                    writer.Graphics.SetTextRenderingMode(TextRenderingMode.FillStroke);
                }
                SetStrokeColor(pageItemState.Peek().color.FillColor);
            }

            // Passing the same matrix object skips all matrix output.
            if (!ReferenceEquals(m, _previousMatrix))
            {
                // When the scale or rotation part differs, the full text matrix must be set.
                if (m.A != _previousMatrix.A || m.B != _previousMatrix.B ||
                    m.C != _previousMatrix.C || m.D != _previousMatrix.D)
                {
                    writer.Graphics.SetTextMatrix(m);
                }
                else
                {
                    // With equal linear parts only the offset changed, so a relative line move is
                    // enough. For example, moving from a translation of (100,700) to (100,686)
                    // with an identity linear part gives a move of (0,-14).
                    AffineTransform absoluteMatrix = _previousMatrix.Invert().Multiply(m);
                    writer.Graphics.StartNextLine(absoluteMatrix.E, absoluteMatrix.F);
                }

                _previousMatrix = m;
            }

            // The horizontal scaling operator takes a percentage, so a tracking factor of 1.0 is
            // written as 100. The cache keeps the factor.
            if (pageItemState.Peek().text.HorizontalScaling != g.Trackings[0])
            {
                writer.Graphics.SetHorizontalScaling(g.Trackings[0] * 100);
                pageItemState.Peek().text.HorizontalScaling = g.Trackings[0];
            }

            if (pageItemState.Peek().text.CharacterSpacing != g.Spacings[0])
            {
                writer.Graphics.SetCharacterSpacing(g.Spacings[0]);
                pageItemState.Peek().text.CharacterSpacing = g.Spacings[0];
            }

            if (pageItemState.Peek().text.Rise != g.OffsetYs[0])
            {
                writer.Graphics.SetTextRise(g.OffsetYs[0]);
                pageItemState.Peek().text.Rise = g.OffsetYs[0];
            }

            if (pageItemState.Peek().text.WordSpacing != g.OffsetXs[0])
            {
                writer.Graphics.SetWordSpacing(g.OffsetXs[0]);
                pageItemState.Peek().text.WordSpacing = g.OffsetXs[0];
            }

            // The font and size are reset together whenever either one changes, and the cache
            // stores the font's resource name.
            if (pageItemState.Peek().text.Font != resources.GetName((IFontObject)g.RunFont) || pageItemState.Peek().text.FontSize != g.FontSizes[0])
            {
                writer.Graphics.SetFont(resources.GetName((IFontObject)g.RunFont), g.FontSizes[0]);
                pageItemState.Peek().text.FontSize = g.FontSizes[0];
                pageItemState.Peek().text.Font = resources.GetName((IFontObject)g.RunFont);
            }

            _previousMatrix = m;

            // Splits the text into chunks, each ending just after a glyph with a non-zero advance
            // adjustment. With text "AB C" and advances [0, 0.2, 0, 0], the output is [(AB)-200(
            // C)] TJ. When the first chunk covers the whole text, the output is (AB C) Tj.
            for (int i = 0, j; i < g.Text.Length; i = j)
            {
                j = i;
                for (; j < g.Text.Length; j++)
                {
                    // An advance of zero means no kerning after that glyph, so the chunk
                    // continues.
                    if (j < g.Advances.Count)
                    {
                        if (g.Advances[j] != 0d)
                        {
                            j++;
                            break;
                        }
                    }
                    else
                    {
                        // Past the end of the advances, jumping to the last index lets the loop
                        // increment finish the chunk at the text's end, so the remaining text
                        // becomes one chunk.
                        j = g.Text.Length - 1;
                    }
                }

                // The first chunk decides the form: a single Tj when it spans everything,
                // otherwise it opens the TJ array.
                if (i == 0)
                {
                    if (j == g.Text.Length)
                    {
                        DrawText(g, i, j);
                        writer.Text.Append(" Tj\r");
                        break;
                    }
                    else
                    {
                        writer.Text.Append('[');
                    }
                }
                else
                {
                    // The final chunk of a TJ array closes the array without a trailing number.
                    if (j == g.Text.Length)
                    {
                        DrawText(g, i, j);

                        writer.Text.Append("] TJ\n");
                        break;
                    }
                }
                DrawText(g, i, j);

                // TJ numbers are in thousandths of text space and subtract from the position,
                // hence the negation. An advance of 0.2 is written as -200, truncated toward zero.
                writer.Text.Append((int)(-g.Advances[j - 1] * 1000));
            }

            // Restores the cached rendering mode after the fill-plus-stroke mode that was set for
            // the outline.
            if (font != null && font.OutlineWidth > 0)
                writer.Graphics.SetTextRenderingMode(pageItemState.Peek().text.RenderingMode);
        }

        /// <summary>
        /// Writes glyphs i to j-1 as one string operand. An empty range writes nothing.
        /// </summary>
        private void DrawText(TextRunDrawer.RunState g, int i, int j)
        {
            // A derived font is encoded the way its parent font is.
            FontKind fontKind = g.Glyphs[0].Font.Kind;
            if (fontKind == FontKind.Derived)
            {
                fontKind = ((DerivedFont)g.Glyphs[0].Font).Parent.Kind;
            }
            if (j > i)
            {
                // Standard, Type1 and Type3 fonts use literal strings of the text characters.
                // Every other kind uses a hex string of glyph ids.
                switch (fontKind)
                {
                    case FontKind.Standard:
                    case FontKind.Type1:
                    case FontKind.Type3:
                        writer.Text.Append('(');
                        for (int k = i; k < j; k++)
                        {
                            char ch;
                            // Backslash and both parentheses must be escaped inside a literal
                            // string. For example, a(b is written as (a\(b).
                            switch (ch = g.Text.Buffer[k])
                            {
                                case '\\':
                                case '(':
                                case ')':
                                    writer.Text.Append('\\');
                                    break;
                            }
                            writer.Text.Append(ch);
                        }
                        writer.Text.Append(')');
                        break;
                    default:
                        writer.Text.Append('<');
                        for (int k = i; k < j; k++)
                        {
                            FontGlyphRun glyph = g.Glyphs[k];
                            // Uses the subset index that PrepareGlyphs assigned. -1 means no
                            // subset index was assigned, so the glyph's own index is written.
                            int a = glyph.SubsetIndex;
                            if (a == -1)
                                a = glyph.GlyphIndex;
                            writer.Text.AppendHex(a);
                        }
                        writer.Text.Append('>');
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one text drawing. The whole text is skipped if either its fill or its stroke is
        /// invisible. Otherwise the fill, stroke and rendering mode are set before the glyphs are
        /// handed to the TextRunDrawer, which calls back into DrawText for each run.
        /// </summary>
        private void Write(TextDrawing text)
        {
            if (text.Fill != null && Transparent(text.Fill.color) || text.Stroke != null && Transparent(text.Stroke.color))
                return;

            Write(text.Fill);
            Write(text.Stroke);

            // Rendering mode is emitted only when it differs from the cached value.
            if (text.RenderingMode != pageItemState.Peek().text.RenderingMode)
            {
                writer.Graphics.SetTextRenderingMode(text.RenderingMode);
                pageItemState.Peek().text.RenderingMode = text.RenderingMode;
            }

            CharCursor chars = new CharCursor(text.Text.Chars);
            int k = ushort.MaxValue;

            // Stops when the cursor finds no character before the text's end, so empty text emits
            // only the state operators above.
            if (!chars.MoveNext(text.Text.End, k))
                return;

            k = 234;
            // The drawer groups glyphs into runs and raises RunFlushed, which is handled by
            // DrawText(AffineTransform, RunState).
            textDrawer.DrawText(text, k);
        }

        /// <summary>
        /// Works out the graphics state a fill needs and records it in the top state, returning
        /// null when nothing changes. A shading whose stops differ in alpha gets a soft mask.
        /// Otherwise a new fill alpha is returned when the alpha differs or a mask must be cleared.
        /// </summary>
        private TransparencyState SetGState(FillStyle fill)
        {
            // When the profile forbids transparency, no alpha or mask state is ever produced.
            if (!conformance.AllowsTransparency)
                return null;
            if (fill == null)
                return null;

            // Only shading fills can need a mask; plain colours go straight to the alpha
            // comparison below.
            ShadingColorSpace cs = fill.color.ColorSpace as ShadingColorSpace;
            if (cs != null)
            {
                // Takes the first stop's alpha as reference. Any stop that differs sets the marker
                // -1, and later stops then compare against -1.
                double alpha = (cs.Stops[0].In ?? cs.Stops[0].Out).Alpha;
                foreach (ColorStop ch in cs.Stops)
                {
                    if (ch.In != null && ch.In.Alpha != alpha)
                        alpha = -1;
                    if (ch.Out != null && ch.Out.Alpha != alpha)
                        alpha = -1;
                }
                // Varying alpha cannot be expressed as a constant, so a luminosity-style mask form
                // is built instead.
                if (alpha == -1)
                {
                    TransparencyState graphstate = new TransparencyState(pageItemState.Peek().graphstate.FillAlpha, pageItemState.Peek().graphstate.StrokeAlpha, null);
                    List<ColorStop> sep = new List<ColorStop>();
                    for (int i = 0; i < cs.Stops.Count; i++)
                        sep.Add(new ColorStop(cs.Stops[i].Position, cs.Stops[i].In, cs.Stops[i].Out));
                    ShadingColorSpace v = new ShadingColorSpace(cs.A, cs.B, cs.Extend, sep, cs.Transform);
                    ShadingColor col = new ShadingColor(v, fill.color.Alpha);
                    FillStyle maskFill = new FillStyle(col);
                    // Each stop of the mask shading is rewritten as a DeviceGray colour whose
                    // level is that stop's alpha. For example, stops with alpha 1 and 0 become
                    // white and black, fading from opaque to clear.
                    foreach (ColorStop s in ((ShadingColorSpace)maskFill.color.ColorSpace).Stops)
                    {
                        if (s.Out != null)
                            s.Out = new ColorValue(DeviceGray.Instance, new double[] { s.Out.Alpha });
                        if (s.In != null)
                            s.In = new ColorValue(DeviceGray.Instance, new double[] { s.In.Alpha });
                    }
                    // The mask form spans the first page's box and is filled with the gray
                    // shading. It is also stored as the current mask so that repeated fills do not
                    // rebuild it.
                    graphstate.Mask = new Form2(document, document.Pages[0].BBox, new DefaultStyle(maskFill, (StrokeStyle)null));
                    graphstate.Mask.SetFillColor(maskFill.color);
                    graphstate.Mask.Rect(document.Pages[0].BBox);
                    graphstate.Mask.FillPath();
                    pageItemState.Peek().graphstate.Mask = graphstate.Mask;

                    return graphstate;
                }
            }

            // A cached mask forces a new state even at equal alpha, because the new state carries
            // no mask and clears it.
            if (fill.color.Alpha != pageItemState.Peek().graphstate.FillAlpha ||
                pageItemState.Peek().graphstate.Mask != null)
            {
                if (conformance.AllowsTransparency)
                {
                    pageItemState.Peek().graphstate.FillAlpha = fill.color.Alpha;
                    pageItemState.Peek().graphstate.Mask = null;

                    return new TransparencyState(fill.color.Alpha, pageItemState.Peek().graphstate.StrokeAlpha, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Writes a path drawing in a fixed order: fill colour, stroke style, the path construction
        /// operators, an optional comment, then one painting operator chosen by which of fill and
        /// stroke are visible.
        /// </summary>
        private void Write(PathDrawing path)
        {
            Write(path.Fill);
            Write(path.Stroke);
            // The geometry must be written after the colour operators and before the paint
            // operator, and it reports which fill rule to use.
            bool evenOdd = Write(path.Path);

            var ret = path.Path as TaggedPath<double>;
            if (ret != null && !string.IsNullOrEmpty(ret.Comment))
            {
                writer.Graphics.Comment(ret.Comment);
            }

            // The same visibility test used inside Write(FillStyle) and Write(StrokeStyle) decides
            // the operator, so an invisible fill or stroke also emits no colour.
            bool fillPath = false;
            if (path.Fill != null && !Transparent(path.Fill.color))
                fillPath = true;

            bool strokePath = false;
            if (path.Stroke != null && !Transparent(path.Stroke.color))
                strokePath = true;

            // With neither fill nor stroke visible, the path is ended without painting.
            if (!fillPath && !strokePath)
                writer.Graphics.EndPath();

            if (!fillPath && strokePath)
            {
                writer.Graphics.StrokePath();
            }
            if (fillPath && !strokePath)
            {
                if (evenOdd)
                    writer.Graphics.FillPathEvenOddRule();
                else
                    writer.Graphics.FillPath();
            }
            // Both visible: fill and stroke in one operator, using the even-odd variant when
            // requested.
            if (fillPath && strokePath)
            {
                if (evenOdd)
                {
                    writer.Graphics.FillPathStrokeEvenOddRule();
                    return;
                }

                writer.Graphics.B();
            }
        }

        private void SaveFormItem(ContentElement item)
        {
            // Maps the form's parent bounding box onto the item's position, then paints the form
            // XObject. The caller wraps this in save/restore.
            writer.Graphics.ConcatCTM(AffineTransform.GetImageMatrix(item.Form.Parent.BBox, item.Position));
            writer.Graphics.NameDoXObject(resources.GetName(item));
        }

        private void SaveBmpItem(BitmapElement item)
        {
            // Image XObjects occupy the unit square, so the matrix maps (0,0,1,1) onto the item's
            // position.
            writer.Graphics.ConcatCTM(AffineTransform.GetImageMatrix(new ExportOptions(0, 0, 1, 1), item.Position));
            writer.Graphics.NameDoXObject(resources.GetName(item));
        }

        /// <summary>
        /// Writes one group. A cloned graphics state is pushed so that everything cached inside is
        /// discarded on exit. Separate saves are opened for a non-identity CTM, for a clip under an
        /// identity CTM and for a mask, and the restores at the end test the same conditions. Items
        /// are then drawn in order, with text runs wrapped in BT/ET.
        /// </summary>
        private void SaveContainer(ElementGroup group)
        {
            pageItemState.Push(pageItemState.Peek().Clone());

            // A save is needed only if the transform actually changes, and the matching restore
            // tests the same condition.
            if (!AffineTransform.IsIdentity(group.CTM))
            {
                writer.Graphics.SaveState();
                writer.Graphics.ConcatCTM(group.CTM);
            }

            if (group.ClipPath != null)
            {
                // Under a non-identity CTM the clip shares the save opened above; otherwise it
                // needs its own.
                if (AffineTransform.IsIdentity(group.CTM))
                    writer.Graphics.SaveState();

                // Each clip path intersects the current clip, using the even-odd variant when that
                // path requested it.
                foreach (TaggedPath<double> path in group.ClipPath.Items)
                {
                    var ret = Write(path);
                    if (ret)
                    {
                        writer.Graphics.ClipEvenOdd();
                    }
                    else
                    {
                        writer.Graphics.W();
                    }
                }
            }

            bool maskStateSaved = false;
            // A mask is applied only when it differs from the one already in effect and
            // transparency is allowed. Alphas start from 1 inside the masked group.
            if (group.Mask != null && !object.ReferenceEquals(pageItemState.Peek().graphstate.Mask, group.Mask) && conformance.AllowsTransparency)
            {
                maskStateSaved = true;
                pageItemState.Peek().graphstate.FillAlpha = 1;
                pageItemState.Peek().graphstate.StrokeAlpha = 1;
                // -1 marks a mask without a constant alpha. A constant is applied as a fill alpha;
                // anything else is applied as a soft mask.
                if (group.Mask.ConstantAlpha != -1)
                    pageItemState.Peek().graphstate.FillAlpha = group.Mask.ConstantAlpha;
                else
                    pageItemState.Peek().graphstate.Mask = group.Mask;
                TransparencyState graphstate = new TransparencyState(pageItemState.Peek().graphstate.FillAlpha, pageItemState.Peek().graphstate.StrokeAlpha, pageItemState.Peek().graphstate.Mask);
                writer.Graphics.SaveState();
                writer.Graphics.SetState(resources.GetName(graphstate));
            }
            // Optional content is bracketed in marked-content operators only when the profile
            // allows it.
            if (group.OptionalContent != null && conformance.AllowsOptionalContent)
                writer.Graphics.BeginMarkedContent(resources.GetName(group.OptionalContent));

            // A group with optional content under a profile that forbids it is skipped entirely,
            // while a group without optional content is always drawn.
            if (group.OptionalContent != null && conformance.AllowsOptionalContent || group.OptionalContent == null)
            {
                // This group type is painted as a single XObject instead of item by item.
                if (group is PDFGrCustomObj)
                {
                    writer.Graphics.NameDoXObject(resources.GetName(group as PDFGrCustomObj));
                }
                else
                {
                    foreach (IDocumentElement pageItem in group.Items)
                    {
                        // Opens a text object at the first text item of a run, so consecutive text
                        // items share one BT block.
                        if (pageItem is TextDrawing && !_ExecuteText)
                        {
                            _ExecuteText = true;
                            writer.Graphics.BeginText();
                        }
                        // Ending the text object invalidates the text matrix and font caches, so
                        // they are reset and the next text run sets them again.
                        if (!(pageItem is TextDrawing) && _ExecuteText)
                        {
                            _ExecuteText = false;
                            _previousMatrix = new AffineTransform();
                            pageItemState.Peek().text.Font = "";
                            pageItemState.Peek().text.FontSize = 0;
                            writer.Graphics.EndText();
                        }

                        switch (pageItem.ElementKind)
                        {
                            // A nested group gets an extra save/restore around its own handling.
                            case ElementKind.Group:
                                {
                                    writer.Graphics.SaveState();
                                    SaveContainer(pageItem as ElementGroup);
                                    writer.Graphics.RestoreState();
                                    break;
                                }
                            case ElementKind.Path:
                                {
                                    Write(pageItem as PathDrawing);
                                    break;
                                }
                            case ElementKind.Text:
                                {
                                    Write(pageItem as TextDrawing);
                                    break;
                                }
                            // Forms and bitmaps run inside a save and a pushed state, because
                            // their matrix change must not leak into later items.
                            case ElementKind.Form:
                                {
                                    writer.Graphics.SaveState();
                                    pageItemState.Push(pageItemState.Peek().Clone());
                                    SaveFormItem(pageItem as ContentElement);
                                    pageItemState.Pop();
                                    writer.Graphics.RestoreState();
                                }
                                break;
                            case ElementKind.Bitmap:
                                {
                                    writer.Graphics.SaveState();
                                    pageItemState.Push(pageItemState.Peek().Clone());
                                    SaveBmpItem(pageItem as BitmapElement);
                                    pageItemState.Pop();
                                    writer.Graphics.RestoreState();
                                }
                                break;

                            // Any element kind without a case throws.
                            default:
                                throw new NotImplementedException();
                        }
                    }
                }
            }
            // Closes the marked content opened above under the same condition.
            if (group.OptionalContent != null && conformance.AllowsOptionalContent)
                writer.Graphics.EndMarkedContent();

            // A text object still open at the end of the group is closed before the restores.
            if (_ExecuteText)
                writer.Graphics.EndText();
            if (group.ClipPath != null && AffineTransform.IsIdentity(group.CTM))
                writer.Graphics.RestoreState();
            if (maskStateSaved)
                writer.Graphics.RestoreState();
            if (!AffineTransform.IsIdentity(group.CTM))
                writer.Graphics.RestoreState();

            // The text flags are reset because the group's restores ended its state; the pop
            // discards the state pushed on entry.
            _ExecuteText = false;
            _previousMatrix = new AffineTransform();
            pageItemState.Pop();
        }

        private void Draw(FormEntry layer)
        {
            // Marks the layer's z-index as a comment in the content stream, before the layer's
            // group is drawn.
            writer.Graphics.Comment("z-index = " + layer.ZIndex);

            SaveContainer(layer.Group);

            if (_ExecuteText)
            {
                _ExecuteText = false;
                writer.Graphics.EndText();
                _previousMatrix = new AffineTransform();
            }
            // Releases the top state's text buffer once the layer is complete.
            pageItemState.Peek().text.FreeBuf();
        }

        /// <summary>
        /// Writes the optional content properties object and its default configuration, and
        /// registers each group as a resource. Nothing is written when the profile forbids optional
        /// content or there are no groups.
        /// </summary>
        private void SaveOptionalContent()
        {
            if (!conformance.AllowsOptionalContent)
                return;
            if (document.OptionalContent.Groups.Count == 0)
                return;

            // The key with a null value only flags the entry; SaveCatalog references the object by
            // the same string.
            catalog.Add("/OCGs", null);
            writer.NextObject("/OCGs");
            writer.StartSubBlock();
            // The string key is the object's identity, so the catalog's /OCProperties reference
            // resolves to this object.
            writer.Dictionary.StartArray("/OCGs");

            foreach (OptionalContentGroup item in document.OptionalContent.Groups)
            {
                writer.Array.AddReference(item);
                // Adds the group to whichever dictionary `resources` holds at this point in
                // Finish, which is the one set by the last WritePageDictionary call.
                resources.AddOptionalContentGroup(item);
            }

            writer.Array.Close();
            writer.Dictionary.AddReference("/D", document.OptionalContent.Default);
            writer.Dictionary.Close();
            writer.EndObject();
            // The default configuration is written as its own object, matching the /D reference
            // above.
            writer.NextObject(document.OptionalContent.Default);
            writer.StartSubBlock();
            SaveOCD(document.OptionalContent.Default);
            writer.Dictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Fills a configuration dictionary. A null BaseState writes /Unchanged. false writes /OFF
        /// plus an /ON list of the groups marked true. true writes no BaseState and an /OFF list of
        /// the groups marked false.
        /// </summary>
        private void SaveOCD(OptionalContentConfig ocd)
        {
            if (!string.IsNullOrEmpty(ocd.Name))
                writer.Dictionary.AddString("/Name", ocd.Name);

            if (!string.IsNullOrEmpty(ocd.Creator))
                writer.Dictionary.AddString("/Creator", ocd.Creator);

            if (ocd.BaseState.HasValue)
            {
                if (!ocd.BaseState.Value)
                    writer.Dictionary.AddName("/BaseState", "/OFF");
            }
            else
                writer.Dictionary.AddName("/BaseState", "/Unchanged");

            // States are listed only against an explicit base state; with a null base state they
            // are not written.
            if (ocd.BaseState == false && ocd.States != null)
            {
                writer.Dictionary.StartArray("/ON");
                foreach (KeyValuePair<OptionalContentGroup, bool> kv in ocd.States)
                {
                    if (kv.Value)
                        writer.Array.AddReference(kv.Key);
                }
                writer.Array.Close();
            }
            if (ocd.BaseState == true && ocd.States != null)
            {
                writer.Dictionary.StartArray("/OFF");
                foreach (KeyValuePair<OptionalContentGroup, bool> kv in ocd.States)
                {
                    if (!kv.Value)
                        writer.Array.AddReference(kv.Key);
                }
                writer.Array.Close();
            }
            // Locked groups and radio-button groups are written only when present and non-empty.
            if (ocd.Locked != null && ocd.Locked.Count != 0)
            {
                writer.Dictionary.StartArray("/Locked");
                foreach (OptionalContentGroup o in ocd.Locked)
                {
                    writer.Array.AddReference(o);
                }
                writer.Array.Close();
            }

            if (ocd.RadioButtonGroups != null && ocd.RadioButtonGroups.Count != 0)
            {
                writer.Dictionary.StartArray("/RBGroups");
                foreach (RadioButtonGroup g in ocd.RadioButtonGroups)
                {
                    writer.Array.StartArray();
                    foreach (OptionalContentGroup o in g.Items)
                    {
                        writer.Array.AddReference(o);
                    }
                    writer.Array.Close();
                }
                writer.Array.Close();
            }

            // Each usage application becomes a dictionary with its event, its groups and a
            // category list.
            if (ocd.Applications != null && ocd.Applications.Count != 0)
            {
                writer.Dictionary.StartArray("/AS");
                foreach (UsageApplication n in ocd.Applications)
                {
                    writer.Array.StartDictionary();
                    writer.Dictionary.AddName("/Event", "/" + n.Event);
                    writer.Dictionary.StartArray("/OCGs");
                    foreach (OptionalContentGroup o in n.Groups)
                    {
                        writer.Array.AddReference(o);
                    }
                    writer.Array.Close();
                    writer.Dictionary.StartArray("/Category");
                    // A category name is written when its flag is absent from Filter. For example,
                    // a Filter of Print alone lists Export, Language, User, View and Zoom.
                    if ((n.Filter & OptionalContentCategory.Export) == 0)
                        writer.Array.AddName("/Export");
                    if ((n.Filter & OptionalContentCategory.Language) == 0)
                        writer.Array.AddName("/Language");
                    if ((n.Filter & OptionalContentCategory.Print) == 0)
                        writer.Array.AddName("/Print");
                    if ((n.Filter & OptionalContentCategory.User) == 0)
                        writer.Array.AddName("/User");
                    if ((n.Filter & OptionalContentCategory.View) == 0)
                        writer.Array.AddName("/View");
                    if ((n.Filter & OptionalContentCategory.Zoom) == 0)
                        writer.Array.AddName("/Zoom");
                    writer.Array.Close();
                    writer.Dictionary.Close();
                }

                writer.Array.Close();
            }

            // The order tree is written only when it has an item list.
            if (ocd.Order != null && ocd.Order.Items != null)
                SaveOrderNodes(ocd.Order);
        }

        /// <summary>
        /// Writes one node of the order tree. A group adds a reference to the open array, and a
        /// label or children open a nested array holding the label followed by the children's
        /// output.
        /// </summary>
        private void SaveOrderNodes(OrderNode orderNode)
        {
            if (orderNode.Group != null)
                writer.Array.AddReference(orderNode.Group);
            if (!string.IsNullOrEmpty(orderNode.Label) || (orderNode.Items != null && orderNode.Items.Count != 0))
            {
                // When writer.Array is null, the node starts the dictionary's /Order entry instead
                // of a nested array.
                if (writer.Array != null)
                    writer.Array.StartArray();
                else
                    writer.Dictionary.StartArray("/Order");

                if (!string.IsNullOrEmpty(orderNode.Label))
                    writer.Array.AddString(orderNode.Label);
                foreach (OrderNode child in orderNode.Items)
                {
                    SaveOrderNodes(child);
                }
                writer.Array.Close();
            }
        }

        internal long WriteContentItem(FormEntry layer, ResourceDictionary itemResources)
        {
            // Swaps in the item's resources while its content is written and restores the previous
            // dictionary before returning.
            ResourceDictionary saveState = resources;
            resources = itemResources;

            writer.StartStream();
            // Length is measured as the growth of baseStream.Position plus the writer's unflushed
            // text, so bytes count whether or not they have been flushed yet.
            long begin = baseStream.Position + writer.Text.Length;

            writer.StartStreamData(false);
            Draw(layer);
            writer.EndStreamData();

            // Taken before the trailing carriage return, so the separator is not counted in the
            // returned stream length.
            int savedlength = (int)(baseStream.Position + writer.Text.Length - begin);
            writer.Text.Append('\r');
            writer.EndStream();

            resources = saveState;
            return savedlength;
        }

        internal long WriteContentCollection(FormEntryCollection layers, ResourceDictionary itemResources)
        {
            // Writes a collection of layers under the given resources and returns the stream data
            // length, restoring the previous resources afterwards.
            ResourceDictionary saveState = resources;
            resources = itemResources;
            long savedlength = WriteContent(layers);
            resources = saveState;
            return savedlength;
        }

        private long WriteContent(IEnumerable<FormEntry> layers)
        {
            writer.StartStream();
            // Same length measurement as WriteContentItem, over all layers in sequence.
            long begin = baseStream.Position + writer.Text.Length;

            writer.StartStreamData(false);
            foreach (FormEntry layer in layers)
            {
                Draw(layer);
            }
            writer.EndStreamData();

            int savedlength = (int)(baseStream.Position + writer.Text.Length - begin);
            writer.Text.Append('\r');
            writer.EndStream();

            return savedlength;
        }

        private void WritePageContents(IEnumerable<FormEntry> layers)
        {
            // The layers object is the stream's identity, matching the page dictionary's /Contents
            // reference to page.Entries.
            writer.NextObject(layers);
            writer.StartSubBlock();

            // Filters are attached only when compression is enabled in the settings.
            if (settings.Compress)
                AddStreamFilters(StreamContentKind.Content);
            writer.WriteFilters();

            // The length is not known until the data is written, so /Length points at an indirect
            // object keyed by this fresh object. That object is filled in after the stream.
            object length = new object();
            writer.Dictionary.AddReference("/Length", length);
            writer.Dictionary.Close();

            long savedlength = WriteContent(layers);

            writer.EndObject();
            writer.NextObject(length);

            writer.WriteNumber(savedlength);
            writer.Text.Append('\r');
            writer.EndObject();

            // Empty dictionaries are not released; WritePageDictionary also omits /Resources for
            // them.
            if (!resources.IsEmpty())
                resources.Release();
        }

        private void WritePageDictionary(Page2 page, object parent)
        {
            // Writes one page object. /MediaBox and /ArtBox both use the page box, the resources
            // are those saved by WritePage, and the page's link annotations are emitted after the
            // page object closes.
            writer.NextObject(page);
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Type", "/Page");
            writer.Dictionary.AddReference("/Parent", parent);
            writer.Dictionary.AddRectangle("/MediaBox", page.BBox);
            writer.Dictionary.AddRectangle("/ArtBox", page.BBox);
            // Looked up by page. A page never passed to WritePage has no entry, and the Dictionary
            // indexer throws.
            resources = pageResources[page];
            if (!resources.IsEmpty())
                writer.Dictionary.AddReference("/Resources", resources);
            // When transparency is allowed, every page gets a transparency group in the default
            // colour space, whose object is written through a handler that runs when that entry is
            // written.
            if (conformance.AllowsTransparency)
            {
                writer.Dictionary.StartDictionary("/Group");
                writer.Dictionary.AddName("/S", "/Transparency");
                writer.Dictionary.AddReference("/CS", writer.DefaultColorSpace);
                writer.GetEntry(writer.DefaultColorSpace).Written += new ObjectWrittenHandler(ResourceDictionary.WriteColorSpace);
                writer.Dictionary.Close();
            }
            writer.Dictionary.AddReference("/Contents", page.Entries);
            if (conformance.AllowsAnnotations())
            {
                writer.Dictionary.StartArray("/Annots");
                // A signature widget is attached only to the first page and only while a signer is
                // active.
                if (signer != null && signer.IsActive && page.Index == 0)
                {
                    signer.Page = page;
                    writer.Array.AddReference(signer.GetAnnotation(writer));
                }
                // EnumerateLinks calls back into AddLink, which appends references into the
                // /Annots array that is still open here.
                pageLinks.Clear();
                page.EnumerateLinks(this);
                writer.Array.Close();
            }
            writer.Dictionary.Close();
            writer.EndObject();
            // The link objects can only be written after the page object is closed, because the
            // writer handles one object at a time.
            WriteLinks(page);
        }

        /// <summary>
        /// Called during EnumerateLinks. It must run while the page's /Annots array is open,
        /// because it writes the reference straight into that array.
        /// </summary>
        public void AddLink(Link link, AffineTransform transform)
        {
            pageLinks.Add(new KeyValuePair<Link, AffineTransform>(link, transform));
            writer.Array.AddReference(link);
        }

        /// <summary>
        /// Writes the /EmbeddedFiles name tree as a flat /Names array of name and reference pairs,
        /// then a file-spec object and a stream object for each file. Entries without a stream are
        /// skipped in both passes, so every reference has an object.
        /// </summary>
        private void SaveEmbeddedFiles()
        {
            if (document.Metadata == null || document.Metadata.Items.Count == 0)
                return;
            // Both this method and SaveNamedDestinations may need /Names, so the key is added only
            // once.
            if (!catalog.ContainsKey("/Names"))
                catalog.Add("/Names", null);

            writer.NextObject("/EmbeddedFiles");
            writer.StartSubBlock();
            writer.Dictionary.StartArray("/Names");
            foreach (ResourceEntry entry in document.Metadata.Items)
            {
                Stream stream = entry.Stream;
                if (stream != null)
                {
                    writer.Array.AddString(entry.EmbeddedFiles);
                    writer.Array.AddReference(entry);
                }
            }
            writer.Array.Close();
            writer.Dictionary.Close();
            writer.EndObject();

            foreach (ResourceEntry entry in document.Metadata.Items)
            {
                Stream stream = entry.Stream;
                if (stream != null)
                {
                    writer.NextObject(entry);
                    writer.StartSubBlock();
                    writer.Dictionary.AddName("/Type", "/Filespec");
                    writer.Dictionary.AddString("/F", entry.EmbeddedFiles);
                    writer.Dictionary.AddString("/Desc", entry.Description);
                    writer.Dictionary.StartDictionary("/EF");
                    writer.Dictionary.AddReference("/F", entry.Stream);
                    writer.Dictionary.Close();
                    writer.Dictionary.Close();
                    writer.EndObject();

                    writer.NextObject(entry.Stream);
                    writer.StartSubBlock();
                    // /Size is written only for seekable streams, since Length is read only when
                    // CanSeek is true.
                    writer.Dictionary.StartDictionary("/Params");
                    if (stream.CanSeek)
                        writer.Dictionary.AddNumber("/Size", stream.Length);
                    writer.Dictionary.Close();
                    object length = new object();
                    writer.Dictionary.AddReference("/Length", length);
                    writer.Dictionary.Close();
                    // The returned byte count fills the indirect /Length object written just after
                    // the stream.
                    long savedlength = writer.WriteStream(stream, false, true);
                    writer.EndObject();
                    writer.NextObject(length);
                    writer.WriteNumber(savedlength);
                    writer.EndObject();
                }
            }
        }

        /// <summary>
        /// Writes the /Dests name tree as a flat array of name and destination pairs. Imported
        /// destinations save their own stored value, and destinations without positions are left
        /// out.
        /// </summary>
        private void SaveNamedDestinations()
        {
            if (document.Annotations.Destinations.Count == 0)
                return;
            if (!catalog.ContainsKey("/Names"))
                catalog.Add("/Names", null);

            writer.NextObject("/Dests");
            writer.StartSubBlock();
            writer.Dictionary.StartArray("/Names");
            foreach (NamedDestination destination in document.Annotations.Destinations)
            {
                if (destination is PDFProcessor.ImportedDestination)
                {
                    writer.Array.AddString(destination.Anchor.Name);
                    ((PDFProcessor.ImportedDestination)destination).Value.Save(writer);
                }
                else if (destination.Positions.Count > 0)
                {
                    // An /XYZ destination with left and zoom set to null, so only the vertical
                    // position is fixed: the top of the first located rectangle.
                    writer.Array.AddString(destination.Anchor.Name);
                    writer.Array.StartArray();
                    Page2 page;
                    ExportOptions rect;
                    destination.GetLocation(out page, out rect);
                    writer.Array.AddReference(page);
                    writer.Array.AddName("/XYZ");
                    writer.Array.AddName("null");
                    writer.Array.AddNumber(rect.Top);
                    writer.Array.AddName("null");
                    writer.Array.Close();
                }
            }
            writer.Array.Close();
            writer.Dictionary.Close();
            writer.EndObject();
        }

        private void WriteLinks(Form2 page)
        {
            if (!conformance.AllowsAnnotations())
                return;

            // Each link becomes an annotation object, matching the reference that AddLink placed
            // in the page's /Annots array.
            foreach (KeyValuePair<Link, AffineTransform> entry in pageLinks)
            {
                Link link = entry.Key;
                writer.NextObject(link);
                writer.StartSubBlock();
                writer.Dictionary.AddName("/Type", "/Annot");
                writer.Dictionary.AddName("/Subtype", "/Link");
                Quadrilateral position = link.Position;
                // The link's quadrilateral is moved into page space by the transform captured when
                // AddLink was called; the identity transform is skipped.
                if (!AffineTransform.IsIdentity(entry.Value))
                    position = entry.Value.Transform(position);
                writer.Dictionary.AddRectangle("/Rect", position.BBox);
                // Annotation flag 4 is the standard Print flag.
                writer.Dictionary.AddNumber("/F", 4);
                // QuadPoints lists the four corners in the quadrilateral's order: X1,Y1 through
                // X4,Y4.
                writer.Dictionary.AddNumberArray("/QuadPoints", new double[] { position.X1, position.Y1, position.X2, position.Y2, position.X3, position.Y3, position.X4, position.Y4 });
                if (link.Target != null)
                {
                    // Image-resource targets become destinations; all other targets are cast to
                    // FontResource and written as URI actions.
                    if (link.Target is ImageResource)
                    {
                        ImageResource target = (ImageResource)link.Target;
                        if (target.Destination is NamedDestination)
                        {
                            writer.Dictionary.AddString("/Dest", ((NamedDestination)target.Destination).Anchor.Name);
                        }
                        else
                        {
                            ExplicitDestination destination = target.Destination as ExplicitDestination;
                            writer.Dictionary.StartArray("/Dest");
                            if (destination == null)
                                throw new InvalidOperationException("Invaild explicit destination");
                            writer.Array.AddReference(destination.Page);
                            // Each fit mode writes its name followed by the coordinates it needs.
                            // For example, FitR writes left, bottom, right, top, and XYZ writes
                            // left, top, zoom.
                            switch (destination.PageMode)
                            {
                                case ExplicitDestination.FitMode.Fit:
                                    writer.Array.AddName("/Fit");
                                    break;
                                case ExplicitDestination.FitMode.FitB:
                                    writer.Array.AddName("/FitB");
                                    break;
                                case ExplicitDestination.FitMode.FitBH:
                                    writer.Array.AddName("/FitBH");
                                    writer.Array.AddNumber(destination.Top);
                                    break;
                                case ExplicitDestination.FitMode.FitBV:
                                    writer.Array.AddName("/FitBV");
                                    writer.Array.AddNumber(destination.Left);
                                    break;
                                case ExplicitDestination.FitMode.FitH:
                                    writer.Array.AddName("/FitH");
                                    writer.Array.AddNumber(destination.Top);
                                    break;
                                case ExplicitDestination.FitMode.FitR:
                                    writer.Array.AddName("/FitR");
                                    writer.Array.AddNumber(destination.Left);
                                    writer.Array.AddNumber(destination.Bottom);
                                    writer.Array.AddNumber(destination.Right);
                                    writer.Array.AddNumber(destination.Top);
                                    break;
                                case ExplicitDestination.FitMode.FitV:
                                    writer.Array.AddName("/FitV");
                                    writer.Array.AddNumber(destination.Left);
                                    break;
                                case ExplicitDestination.FitMode.XYZ:
                                    writer.Array.AddName("/XYZ");
                                    writer.Array.AddNumber(destination.Left);
                                    writer.Array.AddNumber(destination.Top);
                                    writer.Array.AddNumber(destination.Zoom);
                                    break;
                            }
                            writer.Array.Close();
                        }
                    }
                    else
                    {
                        writer.Dictionary.StartDictionary("/A");
                        writer.Dictionary.AddName("/S", "/URI");
                        writer.Dictionary.AddString("/URI", ((FontResource)link.Target).Uri);
                        writer.Dictionary.Close();
                    }
                }
                // Links in optional content carry an /OC reference, and the group is added to the
                // current resources.
                if (link.OptionalContent != null)
                {
                    writer.Dictionary.AddReference("/OC", link.OptionalContent);
                    resources.AddOptionalContentGroup(link.OptionalContent);
                }
                // A border array of three zeros gives no visible border.
                writer.Dictionary.AddNumberArray("/Border", new double[3]);
                writer.Dictionary.Close();
                writer.EndObject();
            }
        }

        private void SaveOutlines()
        {
            // Writes the outline root only when there are top-level items, and flags /Outlines so
            // SaveCatalog adds the entry and /PageMode.
            if (document.Styles.Items.Count == 0)
                return;

            writer.NextObject("/Outlines");
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Type", "/Outlines");
            writer.Dictionary.AddReference("/First", document.Styles.Items[0]);
            writer.Dictionary.AddReference("/Last", document.Styles.Items[document.Styles.Items.Count - 1]);
            writer.Dictionary.Close();
            writer.EndObject();
            catalog.Add("/Outlines", "/Outlines");
            // Items are written after the root, with the root's string key as their parent.
            SaveOutlineItems(document.Styles, "/Outlines");
        }

        private void SaveOutlineItems(StyleCollection items, object parent)
        {
            if (items.Items.Count == 0)
                return;

            // Writes every sibling at this level with /Prev and /Next links, then recurses into
            // each item's children with that item as their parent.
            for (int i = 0; i < items.Items.Count; i++)
            {
                OutlineItem item = items.Items[i];
                // Imported outlines keep their own dictionary. Entries under the numeric keys
                // shown are set to indirect references to the parent, the previous sibling and the
                // next sibling, and the dictionary then saves itself.
                if (item is PDFProcessor.ImportedOutline)
                {
                    PDFProcessor.ImportedOutline imported = item as PDFProcessor.ImportedOutline;
                    PDFDict reference = new PDFDict(imported.Dictionary.Owner);
                    reference.Target = parent;
                    imported.Dictionary[205] = imported.Dictionary.Owner.AddIndirect(reference);
                    if (i != 0)
                    {
                        reference = new PDFDict(imported.Dictionary.Owner);
                        reference.Target = items.Items[i - 1];
                        imported.Dictionary[211] = imported.Dictionary.Owner.AddIndirect(reference);
                    }
                    if (i != items.Items.Count - 1)
                    {
                        reference = new PDFDict(imported.Dictionary.Owner);
                        reference.Target = items.Items[i + 1];
                        imported.Dictionary[175] = imported.Dictionary.Owner.AddIndirect(reference);
                    }
                    writer.NextObject(imported);
                    imported.Dictionary.Save(writer);
                    writer.EndObject();
                }
                else
                {
                    writer.NextObject(item);
                    writer.StartSubBlock();
                    writer.Dictionary.AddString("/Title", item.Title);
                    // Native items point at a named destination or a URI action. An image-resource
                    // target is assumed to hold a NamedDestination.
                    if (item.Target is ImageResource)
                    {
                        writer.Dictionary.AddString("/Dest", ((NamedDestination)((ImageResource)item.Target).Destination).Anchor.Name);
                    }
                    else
                    {
                        writer.Dictionary.StartDictionary("/A");
                        writer.Dictionary.AddName("/S", "/URI");
                        writer.Dictionary.AddString("/URI", ((FontResource)item.Target).Uri);
                        writer.Dictionary.Close();
                    }
                    writer.Dictionary.AddReference("/Parent", parent);
                    if (i != 0)
                        writer.Dictionary.AddReference("/Prev", items.Items[i - 1]);
                    if (i != items.Items.Count - 1)
                        writer.Dictionary.AddReference("/Next", items.Items[i + 1]);
                    // Children are linked through /First and /Last, and their count is written as
                    // a positive /Count.
                    if (item.Items.Items.Count != 0)
                    {
                        writer.Dictionary.AddReference("/First", items.Items[i].Items.Items[0]);
                        writer.Dictionary.AddReference("/Last", items.Items[i].Items.Items[items.Items[i].Items.Items.Count - 1]);
                        writer.Dictionary.AddNumber("/Count", items.Items[i].Items.Items.Count);
                    }
                    if (item.Color != null)
                    {
                        writer.Dictionary.StartArray("/C");
                        writer.Array.AddNumbers(items.Items[i].Color.Operands);
                        writer.Array.Close();
                    }
                    // Italic writes flag 1, Bold 2 and BoldItalic 3; any other style writes no /F.
                    switch (item.Style)
                    {
                        case OutlineStyle.Italic:
                            writer.Dictionary.AddNumber("/F", 1);
                            break;
                        case OutlineStyle.Bold:
                            writer.Dictionary.AddNumber("/F", 2);
                            break;
                        case OutlineStyle.BoldItalic:
                            writer.Dictionary.AddNumber("/F", 3);
                            break;
                    }
                    writer.Dictionary.Close();
                    writer.EndObject();
                }
            }
            for (int i = 0; i < items.Items.Count; i++)
            {
                SaveOutlineItems(items.Items[i].Items, items.Items[i]);
            }
        }

        private int SavePageTree(object[] kids, object parent)
        {
            // Writes children before their parent node and returns the number of leaf pages. For
            // 25 pages split 9, 8 and 8, the root's /Count is 25.
            int count = 0;
            for (int i = 0; i < kids.Length; i++)
            {
                // Leaves are pages; any other entry is a nested array produced by SplitIntoTree.
                if (kids[i] is Page2)
                {
                    count++;
                    WritePageDictionary(kids[i] as Page2, kids);
                }
                else
                {
                    // The kids array is passed as the parent, because the array object itself is
                    // the node's identity.
                    count += SavePageTree(kids[i] as object[], kids);
                }
            }
            writer.NextObject(kids);
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Type", "/Pages");
            // Only the root, which has a null parent, has no /Parent entry.
            if (parent != null)
                writer.Dictionary.AddReference("/Parent", parent);
            writer.Dictionary.StartArray("/Kids");
            for (int i = 0; i < kids.Length; i++)
            {
                writer.Array.AddReference(kids[i]);
            }
            writer.Array.Close();
            writer.Dictionary.AddNumber("/Count", count);
            writer.Dictionary.Close();
            writer.EndObject();
            return count;
        }

        private void SavePages()
        {
            // Copies the pages into an object array so SplitIntoTree can nest it.
            object[] pages = new object[document.Pages.Count];
            for (int i = 0; i < document.Pages.Count; i++)
            {
                pages[i] = document.Pages[i];
            }
            // Up to ten pages fit in a single /Pages node.
            if (pages.Length > 10)
                pages = SplitIntoTree(pages);
            // The root node is stored under /Pages so SaveCatalog can reference it.
            catalog.Add("/Pages", pages);
            SavePageTree(pages, null);
        }

        private void SaveCatalog()
        {
            // Writes the catalog. The entries it adds depend on keys set by the earlier Save
            // steps, so SaveResourcesetc runs it after them.
            writer.NextObject(catalog);
            // The signer is prepared before the catalog dictionary is opened.
            if (signer != null)
                signer.Prepare(writer, catalog);
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Type", "/Catalog");
            writer.Dictionary.AddReference("/Pages", catalog["/Pages"]);
            // /MarkInfo with /Marked true is written when the profile requires it.
            if (conformance.MarkInfo)
            {
                writer.Dictionary.StartDictionary("/MarkInfo");
                writer.Dictionary.AddBoolean("/Marked", true);
                writer.Dictionary.Close();
            }
            // Catalog keys act as flags here; the referenced objects are keyed by the same
            // strings.
            if (catalog.ContainsKey("/Outlines"))
            {
                writer.Dictionary.AddReference("/Outlines", catalog["/Outlines"]);
                writer.Dictionary.AddName("/PageMode", "/UseOutlines");
            }
            if (catalog.ContainsKey("/OutputIntents"))
            {
                writer.Dictionary.StartArray("/OutputIntents");
                writer.Array.AddReference("/OutputIntents");
                writer.Array.Close();
            }
            if (catalog.ContainsKey("/AcroForm"))
            {
                writer.Dictionary.AddReference("/AcroForm", "/AcroForm");
            }
            // The /Names dictionary lists only the name trees that are non-empty.
            if (catalog.ContainsKey("/Names"))
            {
                writer.Dictionary.StartDictionary("/Names");
                if (document.Annotations != null && document.Annotations.Destinations.Count != 0)
                    writer.Dictionary.AddReference("/Dests", "/Dests");
                if (document.Metadata != null && document.Metadata.Items.Count != 0)
                    writer.Dictionary.AddReference("/EmbeddedFiles", "/EmbeddedFiles");
                writer.Dictionary.Close();
            }
            if (catalog.ContainsKey("/OCGs"))
            {
                writer.Dictionary.AddReference("/OCProperties", "/OCGs");
            }
            // Page labels are written directly inside the catalog dictionary, not as a separate
            // object.
            SavePageLabels();
            // The signature form and, for DocMDP permission, the permissions entry are added to
            // the catalog.
            if (signer != null && signer.IsActive)
            {
                signer.WriteAcroForm(writer);
                if (signer.Settings.Permission == PdfSigner.PermissionKind.DocMDP)
                    signer.WritePermissions(writer);
            }
            // /Metadata and /StructTreeRoot are referenced here, and the objects themselves are
            // written after the catalog closes.
            if (conformance.RequiresMetadata())
            {
                writer.Dictionary.AddReference("/Metadata", "/Metadata");
            }
            if (conformance.Level == ConformanceLevel.PDFA_1A || conformance.Level == ConformanceLevel.PDFA_1B)
            {
                writer.Dictionary.AddReference("/StructTreeRoot", "/StructTreeRoot");
            }
            writer.Dictionary.Close();
            writer.EndObject();
            // The metadata object is written only when the profile requires it; SaveStructTreeRoot
            // itself checks the level.
            if (conformance.RequiresMetadata())
                SaveMetadata();
            SaveStructTreeRoot();
        }

        private void SaveMetadata()
        {
            MemoryStream metadata = null;
            // Looks for embedded resources whose names end in PDFA_metadata or PDFX_metadata. The
            // last match for the active level is used.
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                // The PDF/A template is used only for level A-1a or A-1b.
                if (name.EndsWith("PDFA_metadata"))
                {
                    if (conformance.Level == ConformanceLevel.PDFA_1A || conformance.Level == ConformanceLevel.PDFA_1B)
                    {
                        using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                        {
                            // The resource is read in one call and decoded with Encoding.Default.
                            byte[] bytes = new byte[resource.Length];
                            resource.Read(bytes, 0, bytes.Length);
                            string template = Encoding.Default.GetString(bytes);
                            // The template's placeholders receive the current time three times,
                            // then the part and the level. For A-1b these are "1" and "B".
                            if (conformance.Level == ConformanceLevel.PDFA_1A)
                                template = string.Format(template, ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), "1", "A");
                            else if (conformance.Level == ConformanceLevel.PDFA_1B)
                                template = string.Format(template, ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), "1", "B");
                            else
                                throw new ArgumentException("Conformance level is invalid.");
                            metadata = new MemoryStream(Encoding.Default.GetBytes(template));
                        }
                    }
                }
                // PDF/X-4 uses its own template, filled with the time three times and a single
                // name string.
                if (name.EndsWith("PDFX_metadata") && conformance.Level == ConformanceLevel.PDFX_4)
                {
                    using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                    {
                        byte[] bytes = new byte[resource.Length];
                        resource.Read(bytes, 0, bytes.Length);
                        string template = Encoding.Default.GetString(bytes);
                        if (conformance.Level == ConformanceLevel.PDFX_4)
                            template = string.Format(template, ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), ObjectWriter.FormatXmpDate(DateTime.Now), "name");
                        metadata = new MemoryStream(Encoding.Default.GetBytes(template));
                    }
                }
            }

            // With no matching resource, no /Metadata object is written.
            if (metadata != null)
            {
                writer.NextObject("/Metadata");
                writer.StartSubBlock();
                writer.Dictionary.AddName("/Type", "/Metadata");
                writer.Dictionary.AddName("/Subtype", "/XML");
                // The stream length is written as an indirect object after the stream, as for
                // content streams.
                object length = new object();
                writer.Dictionary.AddReference("/Length", length);
                writer.Dictionary.Close();
                long savedlength = writer.WriteStream(metadata, false, true);
                writer.EndObject();
                writer.NextObject(length);
                writer.WriteNumber(savedlength);
                writer.EndObject();
            }
        }

        private void SaveStructTreeRoot()
        {
            // For PDF/A levels, writes a structure tree root containing only its /Type.
            if (conformance.Level != ConformanceLevel.PDFA_1A && conformance.Level != ConformanceLevel.PDFA_1B)
                return;

            writer.NextObject("/StructTreeRoot");
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Type", "/StructTreeRoot");
            writer.Dictionary.Close();
            writer.EndObject();
        }

        private void SaveOutputIntents()
        {
            // Default conformance writes no output intent and does not set the /OutputIntents
            // flag.
            if (conformance.Level == ConformanceLevel.Default)
                return;

            catalog.Add("/OutputIntents", null);
            // The conformance profile writes its own output intent object.
            conformance.Save(writer);
        }

        private void SavePageLabels()
        {
            // Writes the /PageLabels number tree as pairs of a page index and a label dictionary.
            writer.Dictionary.StartDictionary("/PageLabels");
            writer.Dictionary.StartArray("/Nums");
            PageNumbering previous = null;
            bool previousRestart = false;
            foreach (Page2 page in document.Pages)
            {
                // A new label range starts for a standard or restarting numbering only when it
                // differs from the previous one or its restart flag changed.
                bool restart = page.Numbering.IsRestart(page.Index);
                if (page.Numbering.IsStandard || restart)
                {
                    if (previous == null || !previous.Equals(page.Numbering, 0) || restart != previousRestart)
                    {
                        writer.Array.AddNumber(page.Index);
                        writer.Array.StartDictionary();
                        // Decimal is /D, Roman is /R or /r, and letters are /A or /a, depending on
                        // case.
                        if (page.Numbering is DecimalNumbering)
                            writer.Dictionary.AddName("/S", "/D");
                        if (page.Numbering is RomanNumbering)
                        {
                            if (((RomanNumbering)page.Numbering).UpperCase)
                                writer.Dictionary.AddName("/S", "/R");
                            else
                                writer.Dictionary.AddName("/S", "/r");
                        }
                        if (page.Numbering is LetterNumbering)
                        {
                            if (((LetterNumbering)page.Numbering).UpperCase)
                                writer.Dictionary.AddName("/S", "/A");
                            else
                                writer.Dictionary.AddName("/S", "/a");
                        }
                        if (page.Numbering.Prefix != null)
                            writer.Dictionary.AddString("/P", page.Numbering.Prefix);
                        // Start value is Offset plus Index and is omitted when it equals 1. Offset
                        // 0 at index 0 writes nothing; offset 0 at index 4 writes /St 4.
                        if (page.Numbering.Offset + page.Index != 1)
                            writer.Dictionary.AddNumber("/St", page.Numbering.Offset + page.Index);
                        writer.Dictionary.Close();
                        previous = page.Numbering;
                        previousRestart = restart;
                    }
                }
                else
                {
                    // A non-standard numbering gets a range for every page, with the whole
                    // formatted label as its prefix.
                    previousRestart = false;
                    writer.Array.AddNumber(page.Index);
                    writer.Array.StartDictionary();
                    writer.Dictionary.AddString("/P", page.Numbering.GetString(page.Index));
                    writer.Dictionary.Close();
                    previous = page.Numbering;
                }
            }
            writer.Array.Close();
            writer.Dictionary.Close();
        }

        private void WriteTrailer(ObjectWriter objectWriter)
        {
            // /Size is the object count plus one, for object 0, the free head of the
            // cross-reference table.
            objectWriter.Dictionary.AddNumber("/Size", objectWriter.Objects.Count + 1);
            objectWriter.Dictionary.AddReference("/Root", catalog);
            if (encryption != null)
                objectWriter.Dictionary.AddReference("/Encrypt", encryption);
            // /Info is referenced for the same levels for which SaveResourcesetc writes it; any
            // other level throws.
            switch (conformance.Level)
            {
                case ConformanceLevel.Default:
                case ConformanceLevel.PDFX_1a_2001:
                case ConformanceLevel.PDFX_1a_2003:
                case ConformanceLevel.PDFX_3_2002:
                case ConformanceLevel.PDFX_3_2003:
                case ConformanceLevel.PDFX_2:
                    objectWriter.Dictionary.AddReference("/Info", "/Info");
                    break;
                case ConformanceLevel.PDFX_4:
                case ConformanceLevel.PDFA_1A:
                case ConformanceLevel.PDFA_1B:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The same ID is written for both entries of the /ID pair.
            objectWriter.Dictionary.StartArray("/ID");
            objectWriter.Array.AddHexString(ID);
            objectWriter.Array.AddHexString(ID);
            objectWriter.Array.Close();
        }

        private void SaveEncryption(PdfEncryptionInfo encryptionInfo)
        {
            // Writes the standard security handler dictionary (V 2, R 3, 128-bit key) with the
            // owner and user keys and the permission flags. Nothing is written without encryption
            // info.
            if (encryptionInfo == null)
                return;

            writer.NextObject(encryptionInfo);
            writer.StartSubBlock();
            writer.Dictionary.AddName("/Filter", "/Standard");
            writer.Dictionary.AddNumber("/V", 2);
            writer.Dictionary.AddNumber("/Length", 128);
            writer.Dictionary.AddNumber("/R", 3);
            writer.Dictionary.AddHexString("/O", encryptionInfo.OwnerKey, false);
            writer.Dictionary.AddHexString("/U", encryptionInfo.UserKey, false);
            // The uint flags are cast to a signed 32-bit value. For example, 0xFFFFF0C4 is written
            // as -3900.
            writer.Dictionary.AddNumber("/P", (int)encryptionInfo.Flags);
            writer.Dictionary.Close();
            writer.EndObject();
        }

        /// <summary>
        /// Writes the /Info dictionary with fixed producer, creator and title strings and with the
        /// creation date used for both dates.
        /// </summary>
        private void SaveInfo()
        {
            writer.NextObject("/Info");
            writer.StartSubBlock();
            writer.Dictionary.AddString("/Producer", "Producer");
            writer.Dictionary.AddString("/Creator", "Creator");
            writer.Dictionary.AddString("/Title", "Title");
            writer.Dictionary.AddDate("/ModDate", creationDate);
            writer.Dictionary.AddDate("/CreationDate", creationDate);
            // Only the other levels, which among callers are the PDF/X ones, get /GTS_PDFXVersion
            // from the profile.
            switch (conformance.Level)
            {
                case ConformanceLevel.Default:
                    break;
                case ConformanceLevel.PDFA_1A:
                    break;
                case ConformanceLevel.PDFA_1B:
                    break;
                default:
                    writer.Dictionary.AddString("/GTS_PDFXVersion", conformance.Version);
                    break;
            }
            // Every file is marked as not trapped.
            writer.Dictionary.AddName("/Trapped", "/False");
            writer.Dictionary.Close();
            writer.EndObject();
        }

        private void SaveResourcesetc()
        {
            // Pages come first, so the page objects exist before anything refers to them. The
            // outline, name, optional content and output intent steps add catalog keys, so the
            // catalog must follow them.
            SavePages();
            SaveOptionalContent();
            SaveNamedDestinations();
            SaveOutlines();
            SaveEmbeddedFiles();
            SaveOutputIntents();
            SaveCatalog();

            // Only the levels listed here get an /Info object, matching WriteTrailer; any other
            // level throws.
            switch (conformance.Level)
            {
                case ConformanceLevel.Default:
                case ConformanceLevel.PDFX_1a_2001:
                case ConformanceLevel.PDFX_1a_2003:
                case ConformanceLevel.PDFX_3_2002:
                case ConformanceLevel.PDFX_3_2003:
                case ConformanceLevel.PDFX_2:
                    SaveInfo();
                    break;
                case ConformanceLevel.PDFX_4:
                case ConformanceLevel.PDFA_1A:
                case ConformanceLevel.PDFA_1B:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            SaveEncryption(encryption);
            // The trailer is produced by a callback while the cross-reference table is written.
            writer.SetTrailerWriter(new ObjectWriter.TrailerWriter(WriteTrailer));
            writer.WriteCrossReference();
            // Filters are cleared once the file is complete.
            filters.Clear();
        }

        /// <summary>
        /// Chooses filter names by content kind: Flate for files, content and every other kind, and
        /// none for images.
        /// </summary>
        internal static List<string> GetStreamFilters(StreamContentKind writeTo, System.Drawing.Bitmap bitmap)
        {
            List<string> langs = new List<string>();
            switch (writeTo)
            {
                case StreamContentKind.File:
                    langs.Add("/FlateDecode");
                    break;

                case StreamContentKind.Content:
                    langs.Add("/FlateDecode");
                    break;

                // Image streams get no filter from this list.
                case StreamContentKind.Image:
                    break;

                default:
                    langs.Add("/FlateDecode");
                    break;
            }
            return langs;
        }

        /// <summary>
        /// Adds the filters for a content kind to the writer. It does nothing when no filters are
        /// registered.
        /// </summary>
        internal void AddStreamFilters(StreamContentKind writeTo)
        {
            if (filters.Count == 0) return;
            var langs = GetStreamFilters(writeTo, null);
            foreach (string lang in langs)
            {
                // A name missing from the map falls back to the filter stored under "default".
                if (filters.ContainsKey(lang))
                    writer.StreamFilters.Add(filters[lang]);
                else
                    writer.StreamFilters.Add(filters["default"]);
            }
        }

        /// <summary>
        /// Picks the conformance profile from the settings. A registry profile or a custom ICC file
        /// is loaded, and that profile and the conformance level decide the class. Load errors are
        /// logged, not thrown, and conformance then stays as it was.
        /// </summary>
        private void ConformanceSpecified()
        {
            IccProfileReader profileStorage = null;
            ColorProfile prev = null;

            // With ICC profiles disabled, conformance stays StandardConformance.
            if (!IccProfilesEnabled)
                return;

            try
            {
                // "custom" means a profile file is used instead of a registry entry.
                if (settings.RegistryName != "custom")
                {
                    prev = (ColorProfile)ColorProfileDocument.Registry.Profiles[settings.RegistryName];
                }
                else if (settings.ProfilePath != "")
                {
                    profileStorage = new IccProfileReader(new FileStream(settings.ProfilePath, FileMode.Open));
                }
            }
            catch (Exception)
            {
                log.Error(new InvalidOperationException("Invalid ICC Profile"), logTask);
            }

            // With neither a registry name nor a path, no profile is loaded and only a warning is
            // logged.
            if (settings.RegistryName == "custom" && settings.ProfilePath == "" && settings.Conformance != ConformanceLevel.Default)
                log.Warning(LogSender.PdfWriter, "Both registriy name and profile are empty. Conformance hasn't been applied.", settings);

            // With both a registry name and a path defined, both are discarded and conformance
            // stays unchanged.
            if (settings.RegistryName != "custom" && settings.ProfilePath != "")
            {
                log.Warning(LogSender.PdfWriter, "Both registriy name and profile are defined. Conformance hasn't been applied.", settings);
                prev = null;
                profileStorage = null;
            }

            // A registry profile selects the class for the level. Default always maps to
            // StandardConformance.
            if (prev != null)
            {
                switch (settings.Conformance)
                {
                    case ConformanceLevel.Default:
                        conformance = new StandardConformance();
                        break;

                    case ConformanceLevel.PDFX_1a_2003:
                        conformance = new PdfX1a2003Conformance(prev);
                        break;

                    case ConformanceLevel.PDFX_3_2002:
                        conformance = new PdfX32002Conformance(prev);
                        break;

                    case ConformanceLevel.PDFX_3_2003:
                        conformance = new PdfX32003Conformance(prev);
                        break;

                    case ConformanceLevel.PDFX_2:
                        conformance = new PdfX2Conformance(prev);
                        break;

                    case ConformanceLevel.PDFX_4:
                        conformance = new PdfX4Conformance(prev);
                        break;

                    case ConformanceLevel.PDFA_1A:
                        conformance = new PdfA1aConformance(prev);
                        break;

                    case ConformanceLevel.PDFA_1B:
                        conformance = new PdfA1bConformance(prev);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("settings.Conformance");
                }
            }
            // A custom file profile maps levels the same way; if both were set, the block above
            // has already cleared both.
            if (profileStorage != null)
            {
                switch (settings.Conformance)
                {
                    case ConformanceLevel.Default:
                        conformance = new StandardConformance();
                        break;

                    case ConformanceLevel.PDFX_1a_2003:
                        conformance = new PdfX1a2003Conformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFX_3_2002:
                        conformance = new PdfX32002Conformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFX_3_2003:
                        conformance = new PdfX32003Conformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFX_2:
                        conformance = new PdfX2Conformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFX_4:
                        conformance = new PdfX4Conformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFA_1A:
                        conformance = new PdfA1aConformance(profileStorage);
                        break;

                    case ConformanceLevel.PDFA_1B:
                        conformance = new PdfA1bConformance(profileStorage);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("settings.Conformance");
                }
            }
        }

        public void Finish()
        {
            // Writes everything after the pages, then closes the output.
            SaveResourcesetc();
            // The position stream wraps the caller's stream and receives the signer.
            baseStream.Close();
        }

        public void Save(Stream stream, Log log, double weight)
        {
            // Progress is reported as the task's weight split evenly across pages.
            logTask = log.BeginTask("Saving", weight);
            try
            {
                Initialize(stream, log, weight);
                // Each page reports 1/N of the task; zero pages produce no progress steps.
                double step = 1d / document.Pages.Count;
                foreach (Page2 page in document.Pages)
                {
                    WritePage(page);
                    log.Progress(step);
                }
                Finish();
            }
            catch (Exception ex)
            {
                // Failures are logged against the task and rethrown, so EndTask runs only on
                // success.
                log.Error(ex, logTask);
                throw;
            }
            log.EndTask(logTask);
        }

        public void WritePage(Page2 page)
        {
            // Writes one page's content stream. Layout and rendering happen first when flattening
            // is on, and glyph subset indices are assigned before any text is encoded.
            if (FlattenPages)
                page.Layout();
            if (FlattenAnnotations)
                page.Render();
            // Must precede the content writing, because DrawText encodes glyphs by the subset
            // index assigned here.
            PrepareGlyphs(page);
            // Each page gets a fresh resource dictionary, which is kept for WritePageDictionary.
            resources = new ResourceDictionary(writer);
            WritePageContents(page.Entries);
            pageResources.Add(page, resources);
        }

        private static void PrepareGlyphs(Page2 page)
        {
            // Visits every layer's root element.
            foreach (FormEntry layer in page.Entries)
            {
                PrepareGlyphs((GraphicsElement)layer.Element);
            }
        }

        private static void PrepareGlyphs(GraphicsElement element)
        {
            // Walks groups and forms recursively and gives text glyphs subset indices. Other
            // element kinds need nothing.
            switch (element.ElementKind)
            {
                case ElementKind.Group:
                    foreach (GraphicsElement child in ((ElementGroup)element).Items)
                    {
                        PrepareGlyphs(child);
                    }
                    break;

                // A form's own element tree is walked, so its text is prepared too.
                case ElementKind.Form:
                    PrepareGlyphs((GraphicsElement)((ContentElement)element).Form.Element);
                    break;

                case ElementKind.Text:
                    TextDrawing text = (TextDrawing)element;
                    TextLine line = text.Text.Start.Line;
                    int start = text.Text.Start.Position;
                    int end = text.Text.End.Position;
                    int index = start;
                    // Each step moves to the next run index and then inspects that run, stopping
                    // when the index reaches the text's end position.
                    while (index != end)
                    {
                        index = line.Runs.NextIndex(index);
                        TextLine.Run run = line.Runs.Items[index];
                        // Only glyphs of embedded fonts, with embedding enabled and no index
                        // assigned yet, get a subset index from their base font.
                        if (FontEmbeddingEnabled && run.Glyph != null && run.Glyph.SubsetIndex == -1 && run.Glyph.Font.IsEmbedded)
                        {
                            run.Glyph.SubsetIndex = run.Glyph.BaseFont.GetSubsetIndex(run.Glyph.GlyphId);
                        }
                    }
                    break;
            }
        }

        public bool IsLinearized
        {
            get
            {
                // This writer never produces linearized output.
                return false;
            }
        }

        public void Initialize(Stream stream, Log log, double weight)
        {
            SignatureParameters parameters = new SignatureParameters();
            // Signing is set up only when it is enabled, both the certificate path and the
            // password are set, and the certificate loads.
            if (SigningEnabled && !string.IsNullOrEmpty(settings.Security.CertificatePath) && !string.IsNullOrEmpty(settings.Security.CertificatePassword) && parameters.LoadCertificate(settings.Security.CertificatePath, settings.Security.CertificatePassword))
            {
                parameters.Reason = settings.Security.Reason;
                parameters.Location = settings.Security.Location;
                parameters.ContactInfo = settings.Security.ContactInfo;
                parameters.SignerName = settings.Security.SignerName;
                signer = new PdfSigner { Settings = parameters };
            }
            // The signer, possibly null, is passed to the output stream.
            baseStream = new PdfPositionStream(stream, 1024L, signer);
            this.log = log;
            progressWeight = weight;
            // Conformance must be chosen before the embedding flags, signing and encryption checks
            // that depend on it.
            ConformanceSpecified();
            if (conformance != null)
            {
                // Every PDF/X and PDF/A level forces font embedding; other levels follow the
                // EmbedFonts setting.
                switch (conformance.Level)
                {
                    case ConformanceLevel.PDFX_1a_2001:
                    case ConformanceLevel.PDFX_1a_2003:
                    case ConformanceLevel.PDFX_3_2002:
                    case ConformanceLevel.PDFX_3_2003:
                    case ConformanceLevel.PDFX_2:
                    case ConformanceLevel.PDFX_4:
                    case ConformanceLevel.PDFA_1A:
                    case ConformanceLevel.PDFA_1B:
                        EmbedAllFonts = true;
                        break;
                    default:
                        EmbedAllFonts = settings.EmbedFonts;
                        break;
                }
                FontEmbeddingEnabled = EmbedAllFonts;
            }
            // Signing is accepted only with StandardConformance.
            if (!(conformance is StandardConformance) && signer != null)
                throw new InvalidOperationException("Signature is not allowed in " + conformance.Level);

            // The drawer is created after the embedding flag is settled, and its events route runs
            // to DrawText and built-in font checks to IsNotBuiltIn.
            textDrawer = new TextRunDrawer(FontEmbeddingEnabled);
            textDrawer.RunFlushed += new TextRunDrawer.RunFlushHandler(DrawText);
            textDrawer.FontFilter += new TextRunDrawer.FontPredicate(IsNotBuiltIn);
            // The root graphics state that every content stream's caching starts from.
            pageItemState.Push(new GraphicsState());
            // Registers the Flate filter, so the filter map is non-empty and AddStreamFilters
            // works.
            filters.Add("/FlateDecode", FlateFilter.Instance);

            StringBuilder idSource = new StringBuilder();
            idSource.Append("");
            string date = ((DocumentInfoSettings)document.settings[SettingsKey.DocumentInfoSettings]).CreationDate;
            // A settings date that parses is used; otherwise the current time becomes the creation
            // date.
            if (string.IsNullOrEmpty(date) || !DateTime.TryParse(date, out creationDate))
                creationDate = DateTime.Now;
            idSource.Append(creationDate.ToString());
            // The file ID is the MD5 of the ASCII bytes of the creation date string, so two saves
            // with the same date string get the same ID.
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                ID = md5.ComputeHash(Encoding.ASCII.GetBytes(idSource.ToString()));
            }

            string ownerPassword, userPassword;
            uint permissions;
            bool encrypt;
            settings.Security.GetEncryption(out ownerPassword, out userPassword, out permissions, out encrypt);
            // Encryption is accepted only with StandardConformance and is keyed with the ID.
            if (encrypt)
            {
                if (conformance is StandardConformance)
                    encryption = new PdfEncryptionInfo(ownerPassword, userPassword, permissions, ID);
                else
                    throw new InvalidOperationException("Encryption is not allowed in " + conformance.Level);
            }
            // The object writer is created last, over the prepared stream, and the header becomes
            // the first bytes written.
            writer = new ObjectWriter(this, baseStream, settings);
            writer.WriteHeader();
        }

        public double CalculateAngle(double ux, double uy, double vx, double vy)
        {
            // Signed angle between two vectors: the sign of the cross product times the arccosine
            // of the normalized dot product. For example, u=(1,0), v=(0,1) gives +π/2, and
            // v=(0,-1) gives -π/2. Collinear vectors have a sign of 0, so the result is 0.
            return Math.Sign(ux * vy - uy * vx) * Math.Acos((ux * vx + uy * vy) / (Math.Sqrt(ux * ux + uy * uy) * Math.Sqrt(vx * vx + vy * vy)));
        }

        public void ComputeIntersection(double x1, double y1, double x2, double y2, out double x, out double y)
        {
            x = (x1 * x1 * y2 - x2 * x2 * y1) / (x1 * y1 - x2 * y1);
            y = y1 - (x - x1) * x1 / y1;
        }

        string IFontWriter.GetSubsetPrefix()
        {
            // Seed is the creation ticks plus the character codes of the current font's name, so
            // the same date and font always give the same tag.
            long seed = creationDate.Ticks;
            if (currentFont != null)
            {
                string fontName = currentFont.FontName;
                for (int i = 0; i < fontName.Length; i++)
                {
                    char ch = fontName[i];
                    seed += ch;
                }
            }
            // The long seed is truncated to int.
            Random random = new Random((int)seed);
            string prefix = "";
            // Six letters drawn from A to Z.
            for (int i = 0; i < 6; i++)
            {
                prefix = prefix + (char)(65 + random.Next(26));
            }
            // The six letters followed by '+' form the standard subset tag placed before a font
            // name.
            prefix = prefix + '+';
            return prefix;
        }

        DateTime IFontWriter.CreationDate
        {
            get
            {
                // Same creation date as is written to /Info and hashed into the file ID.
                return creationDate;
            }
        }
    }
}
