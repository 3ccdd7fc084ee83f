/*
 * Draws a parsed SVG element tree onto a page output, or only measures it, in one recursive walk.
 * A Paint call sets the output, the viewport and the base coordinate flip. RenderSvg then hands
 * the children to RenderElements, which dispatches each element by its Type to renderers for
 * containers, shapes, text, images, symbols, anchors and use references. The measureOnly flag
 * turns the same walk into a bounds pass that returns rectangles and skips drawing;
 * MeasureElements sets it for a subtree and restores it. Transforms live in matrixStack in step
 * with the document state and opacity triples in opacityStack, while text runs share a cursor
 * (textX, textY) and an index into the current TextShaper. Patterns, masks, markers and symbols
 * are drawn into separate pages by ElementRenderer and then placed or referenced from the current
 * page.
 */
namespace Dalronia.SVG {
	using LengthAttribute = Dalronia.Xml.LengthAttribute;
	using PathPoint = Dalronia.SVG.PathSegmentAttribute;
	using AspectRatio = Dalronia.SVG.PreserveAspectRatioAttribute;
	using PaintValue = Dalronia.SVG.PaintAttribute;
    using System;
    using System.Collections;
    using System.Globalization;
    using Dalronia.Core;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Drawing.Document;
    using Dalronia.Unicode;

    /// <summary>
    /// Render methods that change a flag, the viewport or the current element keep the previous
    /// value in a local and put it back, so nested calls can share the instance fields below.
    /// </summary>
    class SvgRenderer {
        /// <summary>
        /// The SVG element whose paint servers, ids and children are used; RenderSvg(SvgElement)
        /// swaps it for a nested svg and restores it afterwards.
        /// </summary>
        private SvgElement element;
        /// <summary>
        /// True while the walk is inside a use or while a symbol's content is measured. In that
        /// state RenderGraphics, RenderImage and RenderUse return bounds in local coordinates and
        /// skip TransformBounds, and RenderSymbol draws its content.
        /// </summary>
        private bool nested = false;
        private SvgOptions options;
        /// <summary>
        /// Text cursor shared by all runs of one text element. It is reset to 0 at the start of
        /// each text and text path element, set by ApplyTextPosition, and advanced by RenderTextRun
        /// by the layout end point.
        /// </summary>
        private double textX = 0;
        private double textY = 0;
        /// <summary>
        /// Passed with FontSize to every length conversion; RenderContainer sets it to half the
        /// group's font size, so a 12 point group gives 6.
        /// </summary>
        private double xHeight;
        /// <summary>
        /// Supplies fonts to the TextShaper and loads images in RenderImage.
        /// </summary>
        private Dalronia.Drawing.FontProvider fontProvider;
        public SvgElement Document {
            get {
                return this.element;
            }
        }
        /// <summary>
        /// Set by Paint; its CurrentDocument receives all path, state and matrix operations, so no
        /// drawing method can run before a Paint call has set it.
        /// </summary>
        private Dalronia.Drawing.Document.Faces.PageOutput output;
        /// <summary>
        /// Rectangle that percentage lengths resolve against and that ApplyViewBox fits into.
        /// Nested svg elements and clip paths with ClipPathUnits 1 swap it temporarily and put the
        /// saved value back.
        /// </summary>
        private Dalronia.Core.Rectangle2 viewport;
        /// <summary>
        /// True while RenderClipPath runs. PaintPath then does nothing and SetTextRenderMode picks
        /// the clipping mode, so clip content builds up one path that ApplyClipPath paints once
        /// with the clip rule.
        /// </summary>
        private bool clipping = false;
        /// <summary>
        /// Starts true, so MeasureContent and any bounds pass made before Paint only compute
        /// rectangles; both Paint overloads set it false before drawing.
        /// </summary>
        private bool measureOnly = true;
        /// <summary>
        /// Position in shaper of the next glyph. Text runs advance it by the character count of
        /// their text node, which ties one shaper entry to each character. MeasureTextWidth
        /// advances it too, which is why anchor handling saves or resets it.
        /// </summary>
        private int glyphIndex;
        /// <summary>
        /// Current font size in points for relative lengths; 8 until a group sets its own size.
        /// </summary>
        private double FontSize = 8;
        /// <summary>
        /// Built afresh for each text element in RenderText(SvgText). Every run, span, path and
        /// measure method reads it by index until the next text element replaces it.
        /// </summary>
        private TextShaper shaper;
        /// <summary>
        /// Exposes the tracker passed to the constructor; RenderImage hands it to image page
        /// painting.
        /// </summary>
        public Dalronia.Core.ProgressTracker Loader {
            get {
                return this.progress;
            }
        }
        private Dalronia.Core.ProgressTracker progress;
        /// <summary>
        /// Base for resolving relative image and import sources; when null, sources are parsed
        /// without a base.
        /// </summary>
        private Uri baseURI;
        internal System.Uri BaseURI {
            get {
                return this.baseURI;
            }
            set {
                this.baseURI = value;
            }
        }

        /// <summary>
        /// Holds LengthTriple entries. CurrentStrokeOpacity reads the Middle and CurrentFillOpacity
        /// the End of the top entry, so ApplyPaintAttributes needs at least one entry, and callers
        /// pair PushOpacity with PopOpacity around it.
        /// </summary>
        ArrayList opacityStack = new ArrayList();
        /// <summary>
        /// Mirrors each matrix concatenated on the document, so bounds and patterns can be mapped
        /// without reading the document back. A method that pushes an entry removes it with
        /// RemoveAt(Count - 1) where it ends, while the document side is undone by RestoreState.
        /// </summary>
        ArrayList matrixStack = new ArrayList();
        /// <summary>
        /// Id table of the current root, filled by RenderSvg(IEnumerator) and used by
        /// GetNamedElement to resolve use references; mask and marker lookups read element.GetIds()
        /// directly instead.
        /// </summary>
        Hashtable ids = new Hashtable();

        /// <summary>
        /// The fixed decimal separator makes WriteNumber emit "." whatever the thread culture is.
        /// </summary>
        NumberFormatInfo numberFormat = new NumberFormatInfo();

        /// <summary>
        /// Only stores its arguments; output, viewport and options stay unset until Paint or
        /// MeasureContent runs.
        /// </summary>
        public SvgRenderer(SvgElement document, Dalronia.Core.ProgressTracker tracker, Dalronia.Drawing.FontProvider fonts) {
            numberFormat.NumberDecimalSeparator = ".";
            fontProvider = fonts;
            element = document;
            progress = tracker;
        }

        /// <summary>
        /// MeasureContent clears this during its size pass so RenderElements skips text elements
        /// and their glyphs do not enlarge the measured size; it is set back right after.
        /// </summary>
        bool renderText = true;

        /// <summary>
        /// Pushes one style's stroke and fill settings into the current document state. Dash
        /// lengths resolve percentages against the viewport diagonal. Stroke and fill colors come
        /// from CreatePaint with the top opacity entry, so the caller must have pushed one. A none
        /// paint or an unresolved paint leaves the document's previous color in place.
        /// </summary>
        private void ApplyPaintAttributes(FillAndStrokeStyle style, Dalronia.Core.Rectangle2 bounds) {
            // Reference length for percentages that are neither horizontal nor vertical: a 300 by
            // 400 viewport gives 500.
            double diagonal = System.Math.Sqrt(viewport.Width * viewport.Width + viewport.Height * viewport.Height);
            output.CurrentDocument.SetLineJoin(style.StrokeLineJoin.JoinStyle).SetLineCap(style.StrokeLineCap.CapStyle).SetMiterLimit(style.StrokeMiterLimit.Value);
            // One slot more than the dash count. With no dash values the array has length 1 and no
            // pattern is set, so an empty list leaves the document's dash state unchanged.
            double[] dashArray = new double[style.StrokeDashArray.GetCount() + 1];
            if (dashArray.Length > 1) {
                IEnumerator values = style.StrokeDashArray.GetValues();
                int num = 0;
                while (values.MoveNext()) {
                    dashArray[num++] = (values.Current as LengthAttribute).ToDouble(FontSize, xHeight, diagonal);
                }
                // The dash offset goes into the extra last slot: dashes 4 and 2 with offset 1 give
                // {4, 2, 1}.
                dashArray[num] = style.StrokeDashOffset.ToPoints();
                output.CurrentDocument.SetDashPattern(dashArray);
            }
            // Stroke settings are applied only when a paint object exists and stroke is not none;
            // otherwise the earlier stroke state stays.
            IColor paint = CreatePaint(style.Stroke, bounds, CurrentStrokeOpacity());
            if (paint != null && !style.Stroke.IsNone) output.CurrentDocument.SetLineWidth(style.StrokeOpacity.ToDouble(FontSize, xHeight, diagonal)).SetStrokeColor(paint);
            // Fill uses the End of the top opacity triple, independent of the stroke.
            paint = CreatePaint(style.Fill, bounds, CurrentFillOpacity());
            if (paint != null && !style.Fill.IsNone) output.CurrentDocument.SetFillColor(paint);
        }

        /// <summary>
        /// Turns a paint value into a color object, or returns null when nothing is to be painted:
        /// none, a non-reference without a color, or a reference whose id matches no pattern or
        /// gradient among element.PaintServers. Plain colors go through ToColor with the output's
        /// resources and the given opacity. References go to the pattern or gradient builder
        /// together with the painted element's bounds.
        /// </summary>
        private IColor CreatePaint(PaintValue paint, Dalronia.Core.Rectangle2 bounds, double opacity) {
            if (paint.IsNone) return null;
            if (paint.GetColor() == null && !paint.IsReference) return null;
            if (!paint.IsReference && !paint.IsNone)
                return paint.GetColor().ToColor(this.output.Resources, opacity);
            else {
                // Every '#' is removed before lookup, so "#g1" searches for "g1".
                SvgElementBase server = FindPaintServer(paint.GetReference().Value.Replace("#", ""), this.element.PaintServers);
                if (server == null) return null;
                if (server is PatternElement) return CreatePatternPaint(server as PatternElement, bounds, opacity);
                return CreateGradientPaint(server as GradientElement, bounds, opacity);
            }
        }
        /// <summary>
        /// Resolves a pattern's effective attributes through its href chain, turns them into a tile
        /// rectangle and a placement transform, and renders the pattern content into a separate
        /// page that becomes the cell of a PatternColor. Tile geometry depends on patternUnits, the
        /// content scale on the viewBox or patternContentUnits, and the placement on every stacked
        /// matrix plus patternTransform.
        /// </summary>
        private IColor CreatePatternPaint(PatternElement pattern, Dalronia.Core.Rectangle2 bounds, double opacity) {
            double X = 0;
            double Y = 0;
            double Width = 0;
            double Height = 0;

            LengthAttribute x = pattern.X;
            LengthAttribute y = pattern.Y;
            SizeAttribute width = pattern.Width;
            SizeAttribute height = pattern.Height;
            UnitsAttribute patternUnits = pattern.PatternUnits;
            UnitsAttribute contentUnits = pattern.PatternContentUnits;
            GradientTransform patternTransform = pattern.PatternTransform;
            if (pattern.XLinkAttributes.Href.Value.Length != 0) {
                // Names of attributes already fixed, seeded with the ones the pattern sets itself.
                // A linked pattern supplies an attribute only while its name is absent, so the
                // nearest definition in the chain wins: if A sets width and links to B, which sets
                // width and x, A keeps its own width and takes x from B.
                ArrayList parameters = new ArrayList(8);
                ArrayList visited = new ArrayList();
                if (!pattern.XIsDefault) parameters.Add("x");
                if (!pattern.YIsDefault) parameters.Add("y");
                if (!pattern.WidthIsDefault) parameters.Add("width");
                if (!pattern.HeightIsDefault) parameters.Add("height");
                if (!pattern.PatternUnitsIsDefault) parameters.Add("patUnits");
                if (!pattern.PatternContentUnitsIsDefault) parameters.Add("patContUnits");
                if (!pattern.PatternTransformIsDefault) parameters.Add("patTrm");
                if (!pattern.ChildrenIsDefault) parameters.Add("cont");
                string href = pattern.XLinkAttributes.Href.Value.Replace("#", "");
                // Walks the href chain. It ends on an empty href, on an id that matches no pattern
                // (a null basePattern makes href null), or when a pattern comes up a second time.
                while (href != null && href.Length != 0) {
                    PatternElement basePattern = null;
                    foreach (SvgElementBase elm in this.element.PaintServers) {
                        if (elm is PatternElement) {
                            PatternElement candidate = elm as PatternElement;
                            if (candidate.CoreAttributes.Id.Value == href) {
                                basePattern = candidate;
                                break;
                            }
                        }
                    }
                    // visited holds every pattern reached through a link. A cycle from A to B and
                    // back to A stops once B repeats, after one extra pass over A whose attributes
                    // are already fixed.
                    if (visited.Contains(basePattern)) break;
                    visited.Add(basePattern);
                    href = basePattern == null ? null : basePattern.XLinkAttributes.Href.Value.Replace("#", "");
                    if (basePattern != null) {
                        if (!basePattern.XIsDefault && !parameters.Contains("x")) {
                            x = basePattern.X;
                            parameters.Add("x");
                        }
                        if (!basePattern.YIsDefault && !parameters.Contains("y")) {
                            y = basePattern.Y;
                            parameters.Add("y");
                        }
                        if (!basePattern.WidthIsDefault && !parameters.Contains("width")) {
                            width = basePattern.Width;
                            parameters.Add("width");
                        }
                        if (!basePattern.HeightIsDefault && !parameters.Contains("height")) {
                            height = basePattern.Height;
                            parameters.Add("height");
                        }
                        if (!basePattern.PatternUnitsIsDefault && !parameters.Contains("patUnits")) {
                            patternUnits = basePattern.PatternUnits;
                            parameters.Add("patUnits");
                        }
                        if (!basePattern.PatternContentUnitsIsDefault && !parameters.Contains("patContUnits")) {
                            contentUnits = basePattern.PatternContentUnits;
                            parameters.Add("patContUnits");
                        }
                        if (!basePattern.PatternTransformIsDefault && !parameters.Contains("patTrm")) {
                            patternTransform = basePattern.PatternTransform;
                            parameters.Add("patTrm");
                        }
                        if (!basePattern.ChildrenIsDefault && !parameters.Contains("cont")) {
                            // The contents taken stay in the pattern, so they are taken only if it
                            // does not hold them yet from an earlier paint.
                            IEnumerator own = pattern.Contents, linked = basePattern.Contents;
                            bool taken = false;
                            // Only the first item of the linked contents is compared against the
                            // pattern's own items.
                            if (linked.MoveNext()) while (own.MoveNext()) taken = taken || own.Current == linked.Current;
                            if (!taken) pattern.AddItems(basePattern.Contents);
                            parameters.Add("cont");
                        }
                    }
                }
            }
            // Raw attribute numbers; percentages still hold the percent figure here and are
            // divided below.
            X = x.Value;
            Y = y.Value;
            Width = width.Value;
            Height = height.Value;
            // patternUnits value 1 treats the numbers as fractions of the painted bounds: an x of
            // 10% with bounds left 50 and width 200 gives X = 0.1 * 200 + 50 = 70.
            if (patternUnits.Value == 1) {
                if (x.HasPercent) X = X / 100;
                X = X * bounds.Width + bounds.Left;
                if (y.HasPercent) Y = Y / 100;
                Y = Y * bounds.Height + bounds.Bottom;
                if (width.HasPercent) Width = Width / 100;
                Width = Width * bounds.Width + bounds.Left;
                if (height.HasPercent) Height = Height / 100;
                Height = Height * bounds.Height + bounds.Bottom;
            } else {
                if (x.HasPercent) X = X / 100 * viewport.Width;
                if (y.HasPercent) Y = Y / 100 * viewport.Height;
                if (width.HasPercent) Width = Width / 100 * viewport.Width;
                if (height.HasPercent) Height = Height / 100 * viewport.Height;
            }
            // matrix maps pattern content into the tile and goes to ElementRenderer; transform
            // places the tile on the page and goes into the PatternColor.
            Dalronia.Drawing.AffineMatrix matrix = new Dalronia.Drawing.AffineMatrix();
            Dalronia.Drawing.AffineMatrix transform = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 0, 0);
            // Multiplies every stacked matrix, including the base flip at index 0, which
            // TransformBounds skips.
            foreach (Dalronia.Drawing.AffineMatrix m in this.matrixStack)
                transform.Multiply(m);
            // With a viewBox, content is scaled by tile size over viewBox size (a Width of 20 over
            // a viewBox width of 10 scales by 2), and the viewBox origin is moved to zero.
            if (null != pattern.ViewBox) {
                matrix = new Dalronia.Drawing.AffineMatrix(Width / pattern.ViewBox.Width, 0, 0, Height / pattern.ViewBox.Height, 0, 0);
                transform.Multiply(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, -pattern.ViewBox.Left, -pattern.ViewBox.Bottom));
            }
            else {
                // Without a viewBox, a nonzero patternContentUnits scales the content by the
                // bounds size, and the tile is moved to X, Y.
                if (contentUnits.Value != 0)
                    matrix = new Dalronia.Drawing.AffineMatrix(bounds.Width, 0, 0, bounds.Height, 0, 0);
                transform.Multiply(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, X, Y));
            }
            // patternTransform is multiplied in after the placement.
            if (patternTransform != null) transform.Multiply(patternTransform.combined);
            // From here on, bounds is the tile rectangle rather than the painted element's bounds;
            // it sets the size of the rendered cell.
            bounds = new Dalronia.Core.Rectangle2(X, Y, X + Width, Y + Height);
            // The pattern's children are rendered into their own page of the parent document;
            // DocumentPage is that page and becomes the repeating cell.
            ElementRenderer renderer = new ElementRenderer(this.element, pattern, output.CurrentDocument.Parent.Document, bounds, matrix, this.baseURI);
            return (IColor)new PatternColor(new PatternColor.PatternColorSpace(renderer.DocumentPage, transform), opacity);
        }

        /// <summary>
        /// Builds gradient paint by handing the gradient, the painted bounds, the viewport, all
        /// paint servers and the matrix stack to GradientBuilder, which resolves and places it.
        /// </summary>
        private IColor CreateGradientPaint(GradientElement gradient, Dalronia.Core.Rectangle2 bounds, double opacity) {
            return new GradientBuilder(gradient, bounds, viewport, element.PaintServers, matrixStack, 1, 1).Paint;
        }

        /// <summary>
        /// Renders a mask element into a separate page and sets it on the current document as an
        /// image placed over the viewport. Mask x, y, width and height resolve against the painted
        /// bounds; in measure mode nothing happens.
        /// </summary>
        private void ApplyMask(MaskElement mask, Dalronia.Core.Rectangle2 bounds) {
            if (measureOnly) return;

            double X = mask.X.ToDouble(FontSize, xHeight, bounds, LengthAttribute.Axis.X);
            double Y = mask.Y.ToDouble(FontSize, xHeight, bounds, LengthAttribute.Axis.Y);
            double Width = mask.Width.ToDouble(FontSize, xHeight, bounds, LengthAttribute.Axis.Width);
            double Height = mask.Height.ToDouble(FontSize, xHeight, bounds, LengthAttribute.Axis.Height);
            // maskUnits value 1 treats non-percentage numbers as fractions of the bounds: an X of
            // 0.1 with bounds left 20 and width 100 becomes 30.
            if (mask.MaskUnits.Value == 1) {
                if (!mask.X.HasPercent) X = X * bounds.Width + bounds.Left;
                if (!mask.Y.HasPercent) Y = Y * bounds.Height + bounds.Bottom;
                if (!mask.Width.HasPercent) Width = Width * bounds.Width + bounds.Left;
                if (!mask.Height.HasPercent) Height = Height * bounds.Height + bounds.Bottom;
            }
            Dalronia.Drawing.AffineMatrix transform = new Dalronia.Drawing.AffineMatrix();
            // A nonzero maskContentUnits moves the content to X, Y and scales it by the bounds
            // size; otherwise the content is drawn with the identity transform.
            if (mask.MaskContentUnits.Value != 0) {
                transform = new Dalronia.Drawing.AffineMatrix(1,0,0,1,X,Y);
                transform.Multiply(new Dalronia.Drawing.AffineMatrix(bounds.Width, 0, 0, bounds.Height, 0, 0));
            }
            ElementRenderer renderer = new ElementRenderer(this.element, mask, output.CurrentDocument.Parent.Document, bounds, transform, this.baseURI);

            output.CurrentDocument.SetImage(new Dalronia.Drawing.Images.ImagePlacement(renderer.DocumentPage, viewport));
        }

        /// <summary>
        /// Strips every '#' and looks the id up in element.GetIds(). An id that is missing or
        /// belongs to something other than a mask is ignored, and so is any call in measure mode.
        /// </summary>
        private void ApplyMaskReference(string maskId, Dalronia.Core.Rectangle2 bounds) {
            if (measureOnly) return;

            maskId = maskId.Replace("#", "");

            Hashtable symbols = element.GetIds();

            MaskElement symbol = null;
            if (symbols.ContainsKey(maskId))
                symbol = symbols[maskId] as MaskElement;
            if (symbol != null) this.ApplyMask(symbol, bounds);
        }
        /// <summary>
        /// Searches clip path children depth-first for the first nonempty clip rule tag. Groups are
        /// searched recursively and other element kinds contribute nothing. Returns an empty string
        /// when no child carries a rule.
        /// </summary>
        private string FindClipRule(IEnumerator elmColl) {
            string str = "";
            while (elmColl.MoveNext()) {
                if (elmColl.Current is GroupElement) {
                    str = this.FindClipRule((elmColl.Current as GroupElement).Contents);
                } else if (elmColl.Current is SvgGraphicsElement) {
                    str = (elmColl.Current as SvgGraphicsElement).Clip.Tag.Value;
                } else if (elmColl.Current is ImageElement) {
                    str = (elmColl.Current as ImageElement).Clip.Tag.Value;
                } else if (elmColl.Current is AnchorElement) {
                    str = (elmColl.Current as AnchorElement).Clip.Tag.Value;
                } else if (elmColl.Current is SvgText) {
                    str = (elmColl.Current as SvgText).Clip.Tag.Value;
                }
                // Stops at the first element or group subtree that has a rule, so earlier children
                // take precedence.
                if (str.Length != 0) return str;
            }
            return str;
        }

        /// <summary>
        /// Emits clip geometry in two passes over the same enumerator: text elements first, then
        /// shapes and the contents of use elements. The result tells ApplyClipPath whether a shape
        /// was emitted; text alone returns false, so a clip path holding only text is not painted
        /// with a clip rule. The enumerator must support Reset.
        /// </summary>
        private bool RenderClipContents(IEnumerator elmColl) {
            bool flag = false;
            IEnumerator enumerator = elmColl;
            while (enumerator.MoveNext()) {
                int type = (enumerator.Current as SvgElementBase).Type;
                if (type == 5) {
                    this.RenderText(enumerator.Current as SvgText);
                }
            }
            // Rewinds the same enumerator for the second pass.
            enumerator.Reset();
            while (enumerator.MoveNext()) {
                switch ((enumerator.Current as SvgElementBase).Type) {
                    case 14:
                        this.RenderGraphics(enumerator.Current as SvgGraphicsElement);
                        flag = true;
                        break;

                    case 21:
                        flag |= this.RenderClipContents((enumerator.Current as UseElement).Contents.GetEnumerator());
                        break;
                }
            }
            // True if a shape was rendered at this level or inside a use.
            return flag;
        }

        /// <summary>
        /// Sets clipping while the clip content is emitted, so shape and text output adds to the
        /// current path instead of being painted or wrapped in saved states, then clears it.
        /// </summary>
        private bool RenderClipPath(ClipPathElement clipPath) {
            this.clipping = true;

            bool flag = this.RenderClipContents(clipPath.Contents);
            this.clipping = false;
            return flag;
        }

        /// <summary>
        /// Emits the referenced clip path's geometry and paints it once with the clip rule. With
        /// ClipPathUnits 1 and known bounds, the viewport becomes the unit square and the document
        /// is scaled to the bounds, so content from 0 to 1 covers the element: bounds from (10, 20)
        /// to (110, 70) concatenate a scale of 100 by 50 and an offset of 10, 20. When no clip path
        /// is referenced, nothing happens.
        /// </summary>
        private void ApplyClipPath(PairedAttributeHolder clip, Dalronia.Core.Rectangle2 bounds) {
            if (clip.PairedItem == null) return;

            Dalronia.Core.Rectangle2 savedViewport = viewport;
            if (clip.PairedItem.ClipPathUnits.Value == 1 && bounds != (Dalronia.Core.Rectangle2)null) {
                viewport = new Dalronia.Core.Rectangle2(0, 0, 1, 1);
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(bounds.Width, 0, 0, bounds.Height, bounds.Left, bounds.Bottom));
            }
            if (RenderClipPath(clip.PairedItem)) {
                // The rule comes from the clip path itself, then from the referencing element's
                // clip tag, then from the first rule found among the clip path's children.
                string url = clip.PairedItem.Extended.Tag.Value;
                if (url == null || url.Length == 0) {
                    if (clip.Tag.Value.Length == 0) {
                        url = this.FindClipRule(clip.PairedItem.Contents);
                    } else {
                        url = clip.Tag.Value;
                    }
                }
                // Only "evenodd" selects PageFlags.Shaded; any other rule, or an empty one, uses
                // Bordered.
                output.CurrentDocument.PaintPath((url == "evenodd") ? PageFlags.Shaded : PageFlags.Bordered);
            }
            // Concatenates the reciprocal scale and then the negated offset, and restores the
            // viewport, so later drawing in this state uses the earlier coordinates.
            if (clip.PairedItem.ClipPathUnits.Value == 1 && bounds != (Dalronia.Core.Rectangle2)null) {
                viewport = savedViewport;
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1 / bounds.Width, 0, 0, 1 / bounds.Height, 0, 0));
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, -bounds.Left, -bounds.Bottom));
            }
        }
       
        /// <summary>
        /// Runs the render walk over a subtree with measureOnly forced on and returns the union of
        /// the rectangles it produced. The flag is restored afterwards, so this can be called in
        /// the middle of drawing. No rectangles give an empty Rectangle2. For example, (0, 0, 10,
        /// 10) and (5, -2, 20, 8) give (0, -2, 20, 10).
        /// </summary>
        private Dalronia.Core.Rectangle2 MeasureElements(IEnumerator path) {
            bool clipFlag = measureOnly;
            measureOnly = true;
            ArrayList arr = RenderElements(path);
            measureOnly = clipFlag;

            if (arr.Count == 0) {
                return new Dalronia.Core.Rectangle2();
            }
            double right = (arr[0] as Dalronia.Core.Rectangle2).Right;
            double bottom = (arr[0] as Dalronia.Core.Rectangle2).Bottom;
            double left = (arr[0] as Dalronia.Core.Rectangle2).Left;
            double top = (arr[0] as Dalronia.Core.Rectangle2).Top;
            arr.RemoveAt(0);
            // The union keeps the smallest left and bottom and the largest right and top.
            foreach (Dalronia.Core.Rectangle2 rect in arr) {
                if (rect.Right > right) {
                    right = rect.Right;
                }
                if (rect.Left < left) {
                    left = rect.Left;
                }
                if (rect.Bottom < bottom) {
                    bottom = rect.Bottom;
                }
                if (rect.Top > top) {
                    top = rect.Top;
                }
            }
            return new Dalronia.Core.Rectangle2(left, bottom, right, top);
        }

        /// <summary>
        /// Searches groups and defs, recursing into groups, for a color profile element with the
        /// given id and returns its href; the result is an empty string when nothing matches.
        /// </summary>
        private string FindColorProfile(string id, IEnumerator elements) {
            string str = "";
            bool flag = false;
            while (elements.MoveNext() && !flag) {
                if (elements.Current is GroupElement) {
                    str = this.FindColorProfile(id, (elements.Current as GroupElement).Contents);
                    if (str.Length != 0) {
                        return str;
                    }
                }
                if (elements.Current is DefsElement) {
                    IEnumerator enumerator = (elements.Current as DefsElement).Contents;
                    while (enumerator.MoveNext()) {
                        if (enumerator.Current is GroupElement) {
                            str = this.FindColorProfile(id, (enumerator.Current as GroupElement).Contents);
                            if (str.Length != 0) {
                                return str;
                            }
                        }
                        if ((enumerator.Current is ColorProfileElement) && ((enumerator.Current as ColorProfileElement).Identity.Id.Value == id)) {
                            str = (enumerator.Current as ColorProfileElement).GetXLinkAttribute().Href.Value;
                            flag = true;
                            return str;
                        }
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Linear search over the paint servers: gradients compare Identity.Id, patterns compare
        /// CoreAttributes.Id, and the first match in list order wins. Other element kinds are
        /// skipped, and null means no match.
        /// </summary>
        private SvgElementBase FindPaintServer(string id, ArrayList servers) {
            foreach (SvgElementBase server in servers) {
                if (server is GradientElement) {
                    GradientElement gradient = server as GradientElement;
                    if (id == gradient.Identity.Id.Value) {
                        return gradient;
                    }
                }
                if (server is PatternElement) {
                    PatternElement pattern = server as PatternElement;
                    if (id == pattern.CoreAttributes.Id.Value) {
                        return pattern;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps local bounds into the space of the first stack entry by multiplying all entries
        /// after it. With fewer than two entries the bounds come back unchanged. A stack holding
        /// the base flip plus a translation of 10 in x shifts the bounds by 10 in x.
        /// </summary>
        private Dalronia.Core.Rectangle2 TransformBounds(Dalronia.Core.Rectangle2 bounds) {
            if (matrixStack.Count < 2) return bounds;
            Dalronia.Drawing.AffineMatrix matrix = new Dalronia.Drawing.AffineMatrix();
            for (int i = 1; i < matrixStack.Count; i++)
                matrix = matrix.Multiply(matrixStack[i] as Dalronia.Drawing.AffineMatrix);
            return matrix.Transform(bounds);
        }

        /// <summary>
        /// When drawing, the matrix is also concatenated onto the document so stack and document
        /// stay in step; in measure mode only the stack changes. The caller removes the entry
        /// itself.
        /// </summary>
        private void PushTransform(Dalronia.Drawing.AffineMatrix matrix) {
            matrixStack.Add(matrix);
            if (!measureOnly) output.CurrentDocument.ConcatMatrix(matrix);
        }

        /// <summary>
        /// The triple's Middle is read as stroke opacity and its End as fill opacity.
        /// </summary>
        private void PushOpacity(LengthTriple opacity) {
            opacityStack.Add(opacity);
        }
        private void PopOpacity() {
            opacityStack.RemoveAt(opacityStack.Count - 1);
        }
        /// <summary>
        /// Reads only the top entry; indexing an empty ArrayList throws, so callers push before
        /// painting.
        /// </summary>
        private double CurrentStrokeOpacity() {
            return (opacityStack[opacityStack.Count - 1] as LengthTriple).Middle.ToPoints();
        }
        private double CurrentFillOpacity() {
            return (opacityStack[opacityStack.Count - 1] as LengthTriple).End.ToPoints();
        }
        

        /// <summary>
        /// Picks the shape renderer from the element's Depth value, each value matching the cast
        /// its renderer makes; a value with no case returns an empty rectangle. Each renderer draws
        /// only when measureOnly is false but returns bounds in both modes.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderShape(SvgGraphicsElement shape) {
            Dalronia.Core.Rectangle2 bounds = new Dalronia.Core.Rectangle2();
            int i = shape.Depth;
            switch (i) {
                case 2:
                    bounds = this.RenderCircle(shape);
                    break;

                case 1:
                    bounds = this.RenderRect(shape);
                    break;

                case 6:
                    bounds = this.RenderEllipse(shape);
                    break;

                case 3:
                    bounds = this.RenderLine(shape);
                    break;

                case 5:
                    bounds = this.RenderPolygon(shape);
                    break;

                case 4:
                    bounds = this.RenderPolyline(shape);
                    break;

                case 7:
                    bounds = this.RenderPath(shape as PathElement);
                    break;
            }
            return bounds;
        }

        /// <summary>
        /// Renders one shape with its transform, clip, mask, paint and opacity and returns its
        /// bounds. In measure mode the shape's own transform is not applied, and outside a use or
        /// symbol the result goes through TransformBounds.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderGraphics(SvgGraphicsElement shape) {
            // A nonzero Display value, a Visibility value of 16 or an uninitialised shape returns
            // an empty rectangle.
            if (shape.Stroke.Display.Value != 0 || shape.Stroke.Visibility.Value == 16 || !shape.IsInitialized) {
                return new Dalronia.Core.Rectangle2();
            }
            if (measureOnly) {
                if (nested)
                    return this.RenderShape(shape);
                return this.TransformBounds(this.RenderShape(shape));
            }
            // Inside a clip path no state is saved, so the shape's geometry and transform stay in
            // effect for the single clip paint.
            if (!clipping) output.CurrentDocument.SaveState();
            this.PushTransform(shape.Transform.combined);

            // The shape is first measured with drawing off, because clip, mask and pattern
            // placement need its bounds before any geometry is emitted.
            bool clipFlag = measureOnly;
            measureOnly = true;
            Dalronia.Core.Rectangle2 bounds = this.RenderShape(shape);
            measureOnly = clipFlag;

            // The clip is applied inside the shape's saved state, so it limits only this shape.
            this.ApplyClipPath(shape.Clip, bounds);
            if (!shape.Mask.Mask.IsNone)
                this.ApplyMaskReference(shape.Mask.Mask.Value, bounds);
            // Opacity is pushed only around ApplyPaintAttributes, the one place shapes read it.
            this.PushOpacity(shape.Opacity);
            this.ApplyPaintAttributes(shape.Color, bounds);
            this.PopOpacity();
            // The second pass draws; its bounds replace the measured ones.
            bounds = this.RenderShape(shape);
            if (!nested) {
                bounds = this.TransformBounds(bounds);
            }
            // Removes this shape's matrix entry; RestoreState undoes the document side.
            matrixStack.RemoveAt(matrixStack.Count - 1);
            if (!clipping) output.CurrentDocument.RestoreState();
            return bounds;
        }

        /// <summary>
        /// Paints the current path with flags taken from the style. A visible stroke adds Left, and
        /// a visible fill adds Right for fill rule value 0 and Center otherwise, so a visible
        /// stroke and fill with rule 0 give Left | Right. While clipping it does nothing and leaves
        /// the path for ApplyClipPath.
        /// </summary>
        private void PaintPath(FillAndStrokeStyle style) {
            if (clipping) return;
            PageFlags flags = PageFlags.None;
            if (style.HasVisibleStroke()) {
                flags |= PageFlags.Left;
            }
            if (style.HasVisibleFill()) {
                if (style.FillRule.Value == 0) {
                    flags |= PageFlags.Right;
                } else {
                    flags |= PageFlags.Center;
                }
            }
            output.CurrentDocument.PaintPath(flags);
        }

        /// <summary>
        /// Adds a rectangle with elliptical corners to the current path: four straight edges joined
        /// by cubic curves, starting and ending at (x + width, y + ry). A zero rx takes ry and vice
        /// versa, and both are clamped to half the size. rx 5 with ry 0 gives 5 and 5, and rx 5 in
        /// a width of 8 becomes 4.
        /// </summary>
        private void DrawRoundedRect(RectElement rect) {
            double rx;
            double ry;
            if (rect.GetRxAttribute().ToPoints() != 0) {
                rx = ry = rect.GetRxAttribute().ToPoints();
            } else {
                rx = ry = rect.GetRyAttribute().ToPoints();
            }
            if (rect.GetRyAttribute().ToPoints() != 0) {
                ry = rect.GetRyAttribute().ToPoints();
            }
            double x = rect.GetXAttribute().ToPoints();
            double y = rect.GetYAttribute().ToPoints();
            double width = rect.GetWidthAttribute().ToPoints();
            double height = rect.GetHeight().ToPoints();
            if (rx * 2 > width) {
                rx = width / 2;
            }
            if (ry * 2 > height) {
                ry = height / 2;
            }
            // k and l = 1 - k are fractions of the radius; each corner curve puts its control
            // points at these offsets along the edges.
            const double k = 0.552;
            const double l = 1 - k;
            output.CurrentDocument.MoveTo(x + width, y + ry)
                .CurveTo(x + width, y + ry * l, x + width - rx * l, y, x + width - rx, y)
                .LineTo(x + rx, y)
                .CurveTo(x + rx * l, y, x, y + ry * l, x, y + ry)
                .LineTo(x, y + height - ry)
                .CurveTo(x, y + height - ry * l, x + rx * k, y + height, x + rx, y + height)
                .LineTo(x + width - rx, y + height)
                .CurveTo(x + width - rx * l, y + height, x + width, y + height - ry * k, x + width, y + height - ry)
                .LineTo(x + width, y + ry);
        }

        /// <summary>
        /// Adds a plain or rounded rectangle, paints it, and returns ComputeBounds in both modes.
        /// When fill and stroke are both visible and stroke opacity is nonzero, the path is built
        /// twice: it is filled the first time and stroked the second. Otherwise PaintPath paints it
        /// once with the combined flags.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderRect(SvgGraphicsElement shape) {
            RectElement rect = shape as RectElement;
           
            if (!this.measureOnly) {

                // Either nonzero radius selects the rounded path; here the radii resolve against
                // the viewport width and height.
                if (rect.GetRxAttribute().ToDouble(FontSize, xHeight, viewport.Width) != 0 || rect.GetRyAttribute().ToDouble(FontSize, xHeight, viewport.Height) != 0) this.DrawRoundedRect(rect);
                else output.CurrentDocument.AddRectangle(rect.ComputeBounds(FontSize, xHeight, viewport));

                if (shape.Color.HasVisibleFill() && shape.Color.HasVisibleStroke() && shape.Color.StrokeOpacity.Value != 0) {
                    output.CurrentDocument.PaintPath((shape.Color.FillRule.Value == 0) ? PageFlags.Right : PageFlags.Center);

                    if (rect.GetRxAttribute().ToDouble(FontSize, xHeight, viewport.Width) != 0 || rect.GetRyAttribute().ToDouble(FontSize, xHeight, viewport.Height) != 0) this.DrawRoundedRect(rect);
                    else output.CurrentDocument.AddRectangle(rect.ComputeBounds(FontSize, xHeight, viewport));
                    output.CurrentDocument.PaintPath(PageFlags.Left);
                } else {
                    this.PaintPath(shape.Color);
                }
            }
            return rect.ComputeBounds(FontSize, xHeight, viewport);
        }

        /// <summary>
        /// Adds and paints a circle, with the same fill-then-stroke split as RenderRect, and
        /// returns the element's bounding box. The radius reference length is the viewport diagonal
        /// divided by the square root of 2: a 300 by 400 viewport gives about 353.6, so a 10%
        /// radius is about 35.4.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderCircle(SvgGraphicsElement shape) {
            CircleElement circle = shape as CircleElement;
            if (!measureOnly) {
                output.CurrentDocument.AddCircle(circle.GetCxAttribute().ToDouble(FontSize, xHeight, viewport.Width), circle.GetCyAttribute().ToDouble(FontSize, xHeight, viewport.Height), circle.GetRadiusAttribute().ToDouble(FontSize, xHeight, System.Math.Sqrt(viewport.Width * viewport.Width + viewport.Height * viewport.Height) / System.Math.Sqrt(2)));
                if (shape.Color.HasVisibleFill() && shape.Color.HasVisibleStroke() && shape.Color.StrokeOpacity.Value != 0) {
                    output.CurrentDocument.PaintPath((shape.Color.FillRule.Value == 0) ? PageFlags.Right : PageFlags.Center).AddCircle(circle.GetCxAttribute().ToDouble(FontSize, xHeight, viewport.Width), circle.GetCyAttribute().ToDouble(FontSize, xHeight, viewport.Height), circle.GetRadiusAttribute().ToDouble(FontSize, xHeight, System.Math.Sqrt(viewport.Width * viewport.Width + viewport.Height * viewport.Height) / System.Math.Sqrt(2))).PaintPath(PageFlags.Left);
                } else {
                    this.PaintPath(shape.Color);
                }
            }
            return circle.GetBoundingBox(FontSize, xHeight, viewport);
        }

        /// <summary>
        /// Builds the ellipse from four cubic quarter arcs, starting at (X + rx, Y) and passing
        /// through (X, Y + ry), (X - rx, Y) and (X, Y - ry); control points lie 0.552 of the radius
        /// from each of these points. The center x and rx resolve against the viewport width, the
        /// center y and ry against its height.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderEllipse(SvgGraphicsElement shape) {
            EllipseElement ellipse = shape as EllipseElement;
            double X = ellipse.GetCenterX().ToDouble(FontSize, xHeight, viewport.Width);
            double Y = ellipse.GetCenterY().ToDouble(FontSize, xHeight, viewport.Height);
            double Width = ellipse.GetRadiusX().ToDouble(FontSize, xHeight, viewport.Width);
            double Height = ellipse.GetRadiusY().ToDouble(FontSize, xHeight, viewport.Height);
            if (!measureOnly) {
              output.CurrentDocument.MoveTo(X + Width,Y).CurveTo(X + Width, Y + Height * 0.552, X + Width * 0.552, Y + Height, X, Y + Height).CurveTo(X - Width * 0.552, Y + Height, X - Width, Y + Height * 0.552, X - Width, Y).CurveTo(X - Width, Y - Height * 0.552, X - Width * 0.552, Y - Height, X, Y - Height).CurveTo(X + Width * 0.552, Y - Height, X + Width, Y - Height * 0.552, X + Width, Y);
                if (shape.Color.HasVisibleFill() && shape.Color.HasVisibleStroke() && shape.Color.StrokeOpacity.Value != 0) {
                    output.CurrentDocument.PaintPath((shape.Color.FillRule.Value == 0) ? PageFlags.Right : PageFlags.Center).MoveTo(X + Width,Y).CurveTo(X + Width, Y + Height * 0.552, X + Width * 0.552, Y + Height, X, Y + Height).CurveTo(X - Width * 0.552, Y + Height, X - Width, Y + Height * 0.552, X - Width, Y).CurveTo(X - Width, Y - Height * 0.552, X - Width * 0.552, Y - Height, X, Y - Height).CurveTo(X + Width * 0.552, Y - Height, X + Width, Y - Height * 0.552, X + Width, Y).PaintPath(PageFlags.Left);
                }   else    {
                    this.PaintPath(shape.Color);
                }
            }
            return ellipse.GetBounds(FontSize, xHeight, viewport);
        }
        /// <summary>
        /// Draws the segment and any start and end markers. The start marker (type 0) is placed at
        /// the first point and oriented toward the second. The end marker (type 2) gets the first
        /// point as its second argument and the last point as its third, so it is placed at the
        /// last point.
        /// </summary>
        public Dalronia.Core.Rectangle2 RenderLine(SvgGraphicsElement shape) {
            LineElement line = shape as LineElement;
            double X1 = line.GetX1Attribute().ToDouble(FontSize, xHeight, viewport.Width);
            double Y1 = line.GetY1Attribute().ToDouble(FontSize, xHeight, viewport.Height);
            double X2 = line.GetX2Attribute().ToDouble(FontSize, xHeight, viewport.Width);
            double Y2 = line.GetY2Attribute().ToDouble(FontSize, xHeight, viewport.Height);
            if (!measureOnly) {
                output.CurrentDocument.MoveTo(X1, Y1).LineTo(X2, Y2).SetLineWidth(line.Color.StrokeOpacity.ToPoints());
                this.PaintPath(shape.Color);
                if (!line.Shape.MarkerStart.IsNone)
                    DrawMarker(line.Shape.MarkerStart.Value, new Dalronia.Core.Point(X1, Y1), new Dalronia.Core.Point(X2, Y2), null, 0, line.Color.StrokeOpacity.ToPoints());
                if (!line.Shape.MarkerEnd.IsNone)
                    DrawMarker(line.Shape.MarkerEnd.Value, null, new Dalronia.Core.Point(X1, Y1), new Dalronia.Core.Point(X2, Y2), 2, line.Color.StrokeOpacity.ToPoints());
            }
            return line.GetBounds(FontSize, xHeight, viewport);
        }
        /// <summary>
        /// Emits one move and then lines through the points while tracking the extreme coordinates;
        /// with no points the bounds are (0, 0, 0, 0). Points (1, 5), (4, 2) and (3, 7) give left
        /// 1, bottom 2, right 4 and top 7. Point values are used as raw numbers without length
        /// conversion.
        /// </summary>
        public Dalronia.Core.Rectangle2 RenderPolyline(SvgGraphicsElement shape) {
            PolylineElement polyline = shape as PolylineElement;
            IEnumerator isrPos = polyline.GetPoints().EnumeratePoints();
            double left = 0;
            double bottom = 0;
            double right = 0;
            double top = 0;
            // The first point seeds all four extremes, so the comparisons start from real
            // coordinates instead of zero.
            if (isrPos.MoveNext()) {
                if (!this.measureOnly)
                    output.CurrentDocument.MoveTo((isrPos.Current as PathPoint).X.Value, (isrPos.Current as PathPoint).Y.Value);
                left = right = (isrPos.Current as PathPoint).X.Value;
                bottom = top = (isrPos.Current as PathPoint).Y.Value;
            }
            while (isrPos.MoveNext()) {
                PathPoint point = isrPos.Current as PathPoint;
                if (!this.measureOnly)
                    output.CurrentDocument.LineTo(point.X.Value, point.Y.Value);
                if (point.X.Value < left) {
                    left = point.X.Value;
                }
                if (point.Y.Value < bottom) {
                    bottom = point.Y.Value;
                }
                if (point.X.Value > right) {
                    right = point.X.Value;
                }
                if (point.Y.Value > top) {
                    top = point.Y.Value;
                }
            }
            if (!this.measureOnly)
                this.PaintPath(shape.Color);
            return new Dalronia.Core.Rectangle2(left, bottom, right, top);
        }
        /// <summary>
        /// Works like RenderPolyline, then adds a line back to the first point and ClosePath before
        /// painting; the bounds are computed the same way.
        /// </summary>
        public Dalronia.Core.Rectangle2 RenderPolygon(SvgGraphicsElement shape) {
            PolygonElement polygon = shape as PolygonElement;
            double left = 0;
            double bottom = 0;
            double right = 0;
            double top = 0;
            IEnumerator values = polygon.GetPoints().EnumeratePoints();
            if (values.MoveNext()) {
                if (!this.measureOnly)
                    output.CurrentDocument.MoveTo((values.Current as PathPoint).X.Value, (values.Current as PathPoint).Y.Value);
                left = right = (values.Current as PathPoint).X.Value;
                bottom = top = (values.Current as PathPoint).Y.Value;
            }
            while (values.MoveNext()) {
                PathPoint point = values.Current as PathPoint;
                if (!this.measureOnly)
                    output.CurrentDocument.LineTo(point.X.Value, point.Y.Value);
                if (point.X.Value < left) {
                    left = point.X.Value;
                }
                if (point.Y.Value < bottom) {
                    bottom = point.Y.Value;
                }
                if (point.X.Value > right) {
                    right = point.X.Value;
                }
                if (point.Y.Value > top) {
                    top = point.Y.Value;
                }
            }
            // Rewinds to read the first point again; the enumerator must support Reset.
            values.Reset();
            if (!this.measureOnly) {

                if (values.MoveNext()) output.CurrentDocument.LineTo((values.Current as PathPoint).X.Value, (values.Current as PathPoint).Y.Value);

                output.CurrentDocument.ClosePath();
                this.PaintPath(shape.Color);
            }
            return new Dalronia.Core.Rectangle2(left, bottom, right, top);
        }

        /// <summary>
        /// Parses the d attribute, lets the parser emit the path or only measure it, paints it, and
        /// then places markers on the parser's vertex list. An empty d returns a zero rectangle; in
        /// measure mode, or when there are no points, only the bounds are returned.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderPath(PathElement path) {
            string pathData = path.GetDAttribute().Value;
            if (pathData == null || pathData.Length == 0)
                return new Dalronia.Core.Rectangle2(0, 0, 0, 0);

            // The parser receives the output and both flags, so it decides itself whether to emit
            // geometry.
            PathDataParser pathParser = new PathDataParser(path.GetDAttribute().Value, output, clipping, measureOnly);

            if (!this.measureOnly) {
                this.PaintPath(path.Color);
            }
            if (this.measureOnly || pathParser.Points.Count == 0)
                return pathParser.Bounds;
            // The start marker gets the first vertex as both its first and its second point.
            if (!path.Data.MarkerStart.IsNone)
                DrawMarker(path.Data.MarkerStart.Value, pathParser.Points[0] as Dalronia.Core.Point, pathParser.Points[0] as Dalronia.Core.Point, null, 0, path.Color.StrokeOpacity.ToPoints());
            // The end marker uses the last two vertices and is placed at the last one.
            if (!path.Data.MarkerEnd.IsNone)
                DrawMarker(path.Data.MarkerEnd.Value, null, pathParser.Points[pathParser.Points.Count - 2] as Dalronia.Core.Point, pathParser.Points[pathParser.Points.Count - 1] as Dalronia.Core.Point, 2, path.Color.StrokeOpacity.ToPoints());
            // Mid markers slide a three-point window over the vertices. The first two are taken
            // out of the parser's list, and each remaining point then serves as the third. With
            // vertices P0 to P3, markers sit at P1 (from P0, P1, P2) and at P2 (from P1, P2, P3).
            // The removal changes pathParser.Points, so nothing after this reads the full list.
            if (!path.Data.MarkerMid.IsNone && pathParser.Points.Count > 2) {
                Dalronia.Core.Point firstPt = (pathParser.Points[0] as Dalronia.Core.Point);
                Dalronia.Core.Point secondPt = pathParser.Points[1] as Dalronia.Core.Point;
                pathParser.Points.RemoveAt(0);
                pathParser.Points.RemoveAt(0);
                foreach (Dalronia.Core.Point p in pathParser.Points) {
                    this.DrawMarker(path.Data.MarkerMid.Value, firstPt, secondPt, p, 1, path.Color.StrokeOpacity.ToPoints());
                    firstPt = secondPt;
                    secondPt = p;
                }
            }

            return pathParser.Bounds;
        }

        

        /// <summary>
        /// Sets the text cursor from the first x and y entries, then adds the first dx and dy
        /// entries, all resolved against the viewport: x 10 with dx 3 gives textX 13. Empty lists
        /// leave the cursor unchanged; later entries are read per glyph in GetGlyphOffset.
        /// </summary>
        private void ApplyTextPosition(SvgTextBase text) {
            if (text.XPositions.Count > 0)
                this.textX = (text.XPositions[0] as LengthAttribute).ToDouble(FontSize, xHeight, viewport.Width);
            if (text.YPositions.Count > 0)
                this.textY = (text.YPositions[0] as LengthAttribute).ToDouble(FontSize, xHeight, viewport.Height);
            if (text.DxList.Count > 0)
                this.textX += (text.DxList[0] as LengthAttribute).ToDouble(FontSize, xHeight, viewport.Width);
            if (text.DyList.Count > 0)
                this.textY += (text.DyList[0] as LengthAttribute).ToDouble(FontSize, xHeight, viewport.Height);
        }
        /// <summary>
        /// Renders a tspan's children in order. Nested spans and anchors recurse, and each text
        /// node is drawn at the shared cursor under the span's transform, opacity, clip and paint.
        /// The returned list collects the rectangles of nested spans and anchors.
        /// </summary>
        private ArrayList RenderText(TSpanElement span) {
            ArrayList rects = new ArrayList();

            int mainX = 0;
            // Position lists are applied only when the span has children.
            if (span.Children2.Count > 0) {
                ApplyTextPosition(span);
            }
            // Anchoring applies only when the span sets x or y. MeasureTextWidth advances
            // glyphIndex, so the index is saved and put back. Value 1 moves the cursor back by
            // half the measured width and any other nonzero value by the full width: a width of 60
            // at textX 100 gives 70 or 40.
            if (span.DirectionState.TextAnchor.Value != 0) {
                if (span.XPositions.Count > 0 || span.YPositions.Count > 0) {
                    mainX = glyphIndex;
                    if (span.DirectionState.TextAnchor.Value == 1)
                        textX -= this.MeasureTextWidth(span) / 2;
                    else
                        textX -= this.MeasureTextWidth(span);
                    glyphIndex = mainX;
                }
            }
            double shift = 0;
            // The baseline shift uses the font of the glyph at the current index and is subtracted
            // from y for every run of this span.
            if (!span.DirectionState.BaselineShift.IsBaseline) {
                shift = this.GetBaselineShift(span, shaper[glyphIndex].Font.Metrics);
            }
            foreach (object o in span.Children2) {
                if (o is TSpanElement) {
                    rects.AddRange(this.RenderText(o as TSpanElement));
                } else if (o is AnchorElement) {
                    rects.AddRange(this.RenderAnchor(o as AnchorElement));
                } else {
                    TextNode node = o as TextNode;
                    if (node != null) {

                        // The span's transform is pushed for each text node and removed right
                        // after its run.
                        if (span.Transform != null) this.PushTransform(span.Transform.combined);
                        this.PushOpacity(span.Opacity);
                        this.ApplyClipPath(span.Clip, new Dalronia.Core.Rectangle2());
                        this.ApplyPaintAttributes(span.Color, new Dalronia.Core.Rectangle2());
                        this.PopOpacity();
                        // The run starts at the cursor, which RenderTextRun advances, so the next
                        // node continues where this one ended.
                        this.RenderTextRun(node, new Dalronia.Core.Point2D(this.textX, this.textY - shift), span);
                        if (span.Transform != null)
                            matrixStack.RemoveAt(matrixStack.Count - 1);
                    }
                }
            }
            return rects;
        }

        /// <summary>
        /// Lays text along the path named by the link: the link's first character is dropped and
        /// the rest is looked up as an id. The path is parsed without drawing and flattened into
        /// line segments; without a target, d data or segments, nothing is drawn. The cursor
        /// restarts at the start offset, adjusted for anchoring. Text nodes and spans are then
        /// drawn inside one saved state with the element's opacity and paint.
        /// </summary>
        private void RenderTextPath(SvgTextPath textPath) {
            if (textPath.Link.Value == null || textPath.Link.Value.Length == 0) return;
            string id = textPath.Link.Value.Remove(0, 1);
            PathElement path = element.FindById(id) as PathElement;
            if (path == null || path.GetDAttribute().Value == null || path.GetDAttribute().Value.Length == 0) return;

            PathDataParser pathParser = new PathDataParser(path.GetDAttribute().Value, output, false, true);
            ArrayList points = pathParser.FlattenSegments();
            if (points.Count == 0) return;

            textX = 0;
            textY = 0;
            // A percentage offset is taken of the summed segment length, so 25% of a 200 long path
            // gives 50; any other offset is used in points.
            if (textPath.StartOffset.ToPoints() != 0 || textPath.StartOffset.HasPercent) {
                if (textPath.StartOffset.HasPercent) {
                    double length = 0;
                    foreach (LineSegment l in points) {
                        length += l.Length;
                    }
                    textX = length * textPath.StartOffset.Value / 100;
                }
                else {
                    textX = textPath.StartOffset.ToPoints();
                }
            }
            if (textPath.DirectionState.TextAnchor.Value != 0) {
                if (textPath.DirectionState.TextAnchor.Value == 1) {
                    textX -= this.MeasureTextWidth(textPath) / 2;
                } else {
                    textX -= this.MeasureTextWidth(textPath);
                }
                // MeasureTextWidth advanced glyphIndex, so it is set back to 0.
                glyphIndex = 0;
            }
            
            output.CurrentDocument.SaveState();
            this.PushOpacity(textPath.Opacity);
            this.ApplyPaintAttributes(textPath.Color, new Dalronia.Core.Rectangle2());
            
            for (int j = 0; j < textPath.Children2.Count; j++) {
                TextNode node = textPath.Children2[j] as TextNode;
                if (node != null)
                    this.RenderTextOnPath(points, node.CDATA, textPath);
                TSpanElement span = textPath.Children2[j] as TSpanElement;
                if (span != null) {
                    this.RenderTextPathSpan(span, points);
                }
            }
            this.PopOpacity();
            output.CurrentDocument.RestoreState();
        }
        /// <summary>
        /// Applies a span's position and anchoring to the path cursor, then draws its text nodes
        /// along the segments and recurses into nested spans, inside its own saved state and
        /// opacity. It returns true on every path through its body.
        /// </summary>
        private bool RenderTextPathSpan(TSpanElement span, ArrayList segments) {
            this.ApplyTextPosition(span);
            if (span.DirectionState.TextAnchor.Value != 0) {
                int mainX = glyphIndex;
                if (span.DirectionState.TextAnchor.Value == 1)
                    textX -= this.MeasureTextWidth(span) / 2;
                else
                    textX -= this.MeasureTextWidth(span);
                glyphIndex = mainX;
            }
            output.CurrentDocument.SaveState();
            this.PushOpacity(span.Opacity);
            this.ApplyPaintAttributes(span.Color, new Dalronia.Core.Rectangle2());
            for (int j = 0; j < span.Children2.Count; j++) {
                TextNode node = span.Children2[j] as TextNode;
                if (node != null)
                    this.RenderTextOnPath(segments, node.CDATA, span);
                TSpanElement child = span.Children2[j] as TSpanElement;
                if (child != null) {
                    this.RenderTextPathSpan(child, segments);
                }
            }
            this.PopOpacity();
            output.CurrentDocument.RestoreState();
            return true;
        }

        /// <summary>
        /// Places each character of a run on the flattened path. The cursor moves by half the glyph
        /// advance to the glyph's middle, the segment under that point is found, and the glyph is
        /// drawn rotated to that segment before the cursor moves by the other half. Glyphs whose
        /// middle lies before the path start are skipped but still advance the cursor. When the
        /// path runs out it returns false, the remaining glyphs are not drawn, and glyphIndex is
        /// not advanced.
        /// </summary>
        private bool RenderTextOnPath(ArrayList path, string text, SvgTextBase textElement) {
            double width = 0; 
            int k = 0;
            double spaceWidth = 0;

            // The space width comes from the first space in this run and stays 0 if there is none;
            // it feeds the letter spacing below.
            for (int i = glyphIndex; i < glyphIndex + text.Length; i++) {
                if (shaper[i].CodePoint == ' ') {
                    spaceWidth = shaper[i].Width(false);
                    break;
                }
            }

            for (int i = 0; i < text.Length; i++) {
                double charWidth = shaper[i + glyphIndex].Width(false) / 2.0;
                textX += charWidth; // Letter middle
                if (textX < 0) {
                    textX += charWidth;
                    continue;
                }
                // k and width persist across characters, so segments are consumed only forward,
                // and width is the path length through segment k - 1. Segments of 30 and 50 with a
                // glyph middle at 40 end with width 80 and k 2.
                while (textX > width) {
                    if (k > path.Count - 1) return false;

                    width += (path[k] as LineSegment).Length;
                    k++;
                }

                // The glyph lies on the last segment added; PointAtDistance receives width -
                // textX, which is 40 in the example above.
                LineSegment section = path[k - 1] as LineSegment;
                Dalronia.Core.Point pt = section.PointAtDistance(width - textX);

                // The first matrix rotates by the segment direction (the cosine and sine are the
                // segment's unit vector) and moves to the point. The second flips y and shifts
                // back by half the advance to center the glyph, with textY as a vertical offset.
                output.CurrentDocument.SaveState().ConcatMatrix(new Dalronia.Drawing.AffineMatrix((section.End.X - section.Start.X) / section.Length, (section.End.Y - section.Start.Y) / section.Length, -(section.End.Y - section.Start.Y) / section.Length, (section.End.X - section.Start.X) / section.Length, pt.X, pt.Y)).ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, -1, -charWidth, this.textY));
                // Letter spacing is combined with the space width for the layouter.
                FuzzyNumber font = FuzzyNumber.Create(textElement.DirectionState.LetterSpacing.Value + spaceWidth, int.MaxValue, false);
                FuzzyNumber xSpace = FuzzyNumber.Create(textElement.DirectionState.WordSpacing.Value / 2, int.MaxValue, false);
                RowLayouter writer = RowLayouter.Create(output.CurrentDocument, font, xSpace, spaceWidth, 0);
                // One layouter per glyph, each starting at its own origin, because every glyph has
                // its own matrix.
                writer.Begin(Orientation.RightUp, new Dalronia.Core.Point2D(0, 0));
                TextShaper.Glyph info = shaper[i + glyphIndex];
                if (info.HasGlyph()) {
                    writer.AddItem(info.CodePoint, info.GlyphIndex, info.BidiLevel, info.Font, info.FontSize, info.Kerning, 0d);
                }
                writer.Flush();
                output.CurrentDocument.RestoreState();

                // The second half of the advance moves the cursor past the glyph.
                textX += charWidth;
            }
            // Reached only when all characters were placed.
            glyphIndex += text.Length;
            return true;
        }

        /// <summary>
        /// Draws one text node using the shaper's glyphs from glyphIndex on and returns a rectangle
        /// for it. A first pass collects the summed advance, the tallest font bound height, the
        /// deepest glyph descent and the last space width; measure mode stops there. Drawing flips
        /// y at the origin and lays the glyphs out in a RowLayouter with per-glyph position
        /// overrides. It then advances the cursor and glyphIndex past the node.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderTextRun(TextNode node, Dalronia.Core.Point2D origin, SvgTextBase text) {
            double spaceWidth = 0; 
            double width = 0;
            double height = 0;
            double descent = 0;
            int i;
            // Heights and descents scale font units by each glyph's own size, so runs with mixed
            // sizes are compared on one scale.
            for (i = glyphIndex; i < glyphIndex + node.CDATA.Length; i++) {
                if ((double)shaper[i].Font.Metrics.Bounds.Height * shaper[i].FontSize > height)
                    height = (double)shaper[i].Font.Metrics.Bounds.Height * shaper[i].FontSize;
                if (shaper[i].CodePoint == ' ')
                    spaceWidth = shaper[i].Width(false);
                width += shaper[i].Width(false);
                if (shaper[i].Font.Metrics[shaper[i].GlyphIndex].Bottom * shaper[i].FontSize > descent)
                    descent = shaper[i].Font.Metrics[shaper[i].GlyphIndex].Bottom * shaper[i].FontSize;
            }
            // Measure mode returns a rectangle built from the origin, the descent, the summed
            // advance and the height, without drawing.
            if (measureOnly) return new Dalronia.Core.Rectangle2(origin.X, origin.Y + descent, width, origin.Y - height);

            FuzzyNumber font = FuzzyNumber.Create(text.DirectionState.LetterSpacing.Value + spaceWidth, int.MaxValue, false);
            FuzzyNumber xSpace = FuzzyNumber.Create(text.DirectionState.WordSpacing.Value / 2, int.MaxValue, false);
            
            output.CurrentDocument.SaveState();
            // Mirrors y at the run origin, so glyphs laid out by the RowLayouter are not upside
            // down under the base flip set up by RenderSvg.
            output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, -1, origin.X, origin.Y));
            RowLayouter writer = RowLayouter.Create(output.CurrentDocument, font, xSpace, spaceWidth, 0);
            writer.Begin(Orientation.RightUp, new Dalronia.Core.Point2D(0, 0));

            // The render mode follows fill and stroke visibility, or switches to the clip mode
            // while clipping.
            SetTextRenderMode(text.Color);
            
            i = glyphIndex;
            int palete = 0;
            // palete counts the glyphs actually drawn and indexes the x, y, dx and dy lists, so
            // characters without a glyph use up no position entry.
            while (i < (glyphIndex + node.CDATA.Length)) {
                TextShaper.Glyph info = shaper[i];
                if (info.HasGlyph()) {
                    Dalronia.Core.Point2D offset = writer.Center;
                    // GetGlyphOffset ignores index 0 because ApplyTextPosition already used the
                    // first entries.
                    if (GetGlyphOffset(ref offset, palete, text)) {
                        writer.SetCenter(offset);
                    }
                    writer.AddItem(info.CodePoint, info.GlyphIndex, info.BidiLevel, info.Font, info.FontSize, info.Kerning, 0d);
                    palete++;
                }
                i++;
            }
            writer.Flush();
            output.CurrentDocument.RestoreState();
            // The cursor advances by the layouter's end point relative to the origin, so the next
            // run continues after this one.
            textX += writer.Center.X; textY += writer.Center.Y; glyphIndex += node.CDATA.Length;
            return new Dalronia.Core.Rectangle2(origin.X, origin.Y, textX, textY + height);
        }

        /// <summary>
        /// Builds a layout position for the glyph at the given index from the element's x, y, dx
        /// and dy lists, relative to the cursor: with x entries 10 and 40 and textX 10, index 1
        /// gives an offset.X of 30. The return value tells whether any list had an entry at that
        /// index; index 0 returns false.
        /// </summary>
        private bool GetGlyphOffset(ref Dalronia.Core.Point2D offset, int index, SvgTextBase text) {
            if (index == 0) return false;
            bool flag = false;
            if (text.XPositions != null && text.XPositions.Count > index) {
                offset.X = (text.XPositions[index] as LengthAttribute).Value - textX;
                flag = true;
            }
            if (text.DxList != null && text.DxList.Count > index) {
                offset.X = offset.X + ((text.DxList[index] as LengthAttribute).Value - textX);
                flag = true;
            }
            if (text.YPositions != null && text.YPositions.Count > index) {
                offset.Y = (text.YPositions[index] as LengthAttribute).Value - textY;
                flag = true;
            }
            if (text.DyList != null && text.DyList.Count > index) {
                offset.Y = offset.Y + ((text.DyList[index] as LengthAttribute).Value - textY);
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// Sums the glyph advances of the element's text nodes, adding dx entries indexed from the
        /// start of each node, and recurses into spans. It moves glyphIndex past every node it
        /// measures, so callers save or reset that index. A span with exactly one x position ends
        /// the measurement, returning the width found so far.
        /// </summary>
        private double MeasureTextWidth(SvgTextBase text) {
            double num = 0;
            foreach (object o in text.Children2) {
                TextNode node = o as TextNode;
                if (node != null) {
                    for (int i = glyphIndex; i < (glyphIndex + node.CDATA.Length); i++) {
                        num += shaper[i].Width(false);
                        if ((text.DxList != null) && (text.DxList.Count > (i - glyphIndex))) {
                            num += (text.DxList[i - glyphIndex] as LengthAttribute).ToDouble(this.FontSize, xHeight, viewport.Width);
                        }
                    }
                    glyphIndex += node.CDATA.Length;
                } else {
                    TSpanElement span = o as TSpanElement;
                    if (span != null) {
                        if (span.XPositions.Count == 1) {
                            return num;
                        }
                        num += this.MeasureTextWidth(span);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Converts a baseline shift into a distance in points. Sub gives minus half the ascent
        /// times the font size, and super the ascent times the size. A percentage scales the font
        /// bound height: text "50%" with size 10 and bound height 1.2 gives 50 * 10 * 1.2 / 100 =
        /// 6. Any other shift returns its value unchanged.
        /// </summary>
        private double GetBaselineShift(SvgTextBase text, Dalronia.Drawing.Fonts.IFontMetrics metrics) {
            BaselineShiftValue shift = text.DirectionState.BaselineShift;
            if (shift.IsSub) {
                return ((-metrics.GetAscent() / 2.0) * text.Font.Size.ToPoints());
            }
            if (shift.IsSuper) {
                return ((metrics.GetAscent() * text.Font.Size.ToPoints()));
            }
            if (shift.HasPercent) {
                if (text.DirectionState.BaselineShift.HasPercentText) {
                    string s = shift.Text;
                    // The trailing '%' is cut off and the rest is parsed with the invariant
                    // culture, so "50%" reads as 50 in any locale.
                    double num = Convert.ToDouble(s.Substring(0, s.Length - 1), CultureInfo.InvariantCulture) * text.Font.Size.ToPoints();
                    return ((metrics.Bounds.Height * num) / 100.0);
                }
                return ((((metrics.Bounds.Height * text.Font.Size.ToPoints()) * text.DirectionState.BaselineShift.Value) / 100.0));
            }
            return shift.Value;
        }

        /// <summary>
        /// Renders one text element. It resets the cursor, builds a new TextShaper over this
        /// element, applies anchoring and the baseline shift, then walks the children: spans,
        /// anchors and text paths go to their renderers, tref children are skipped, and nonempty
        /// text nodes become runs. The transform is pushed only when drawing and is removed at the
        /// end under the same condition.
        /// </summary>
        private ArrayList RenderText(SvgText text) {
            ArrayList rects = new ArrayList();
            // A nonzero Display value or a Visibility value of 16 returns an empty list without
            // touching the cursor or the shaper.
            if (text.Fill.Display.Value != 0 || text.Fill.Visibility.Value == 16) {
                return rects;
            }
            Dalronia.Core.Rectangle2 empty = new Dalronia.Core.Rectangle2();
            if (!measureOnly) {
                this.PushTransform(text.Transform.combined);
            }
            textX = 0;
            textY = 0;
            // The shaper made next starts at index 0, and every run, span and path below reads its
            // glyphs by index.
            this.ApplyTextPosition(text);
            FlowNodeList nodes = new FlowNodeList();
            nodes.Add(text);
            shaper = new TextShaper(nodes, null, fontProvider, Orientation.RightUp, SvgText.CloneFactory, text.Font.Size.ToDouble(FontSize, xHeight, 0));
            glyphIndex = 0;
            if (text.DirectionState.TextAnchor.Value != 0) {
                if (text.DirectionState.TextAnchor.Value == 1) {
                    textX -= this.MeasureTextWidth(text) / 2;
                } else {
                    textX -= this.MeasureTextWidth(text);
                }
                // MeasureTextWidth moved glyphIndex, so it goes back to 0 before drawing.
                glyphIndex = 0;
            }
            double shift = 0;
            if (!text.DirectionState.BaselineShift.IsBaseline) {
                shift = this.GetBaselineShift(text, shaper[glyphIndex].Font.Metrics);
            }
            foreach (object o in text.Children2) {
                if (o is TSpanElement) {
                    // Each tspan gets its own saved state, so its clip and paint do not reach
                    // later children.
                    output.CurrentDocument.SaveState();
                    rects.AddRange(this.RenderText(o as TSpanElement));
                    output.CurrentDocument.RestoreState();
                } else if (o is AnchorElement) {
                    rects.AddRange(this.RenderAnchor(o as AnchorElement));
                } else if (o is SvgTextPath) {
                    this.RenderTextPath(o as SvgTextPath);
                } else if (!(o is TRefElement)) {
                    TextNode node = o as TextNode;
                    if (node != null && node.CDATA.Length != 0) {
                        if (!measureOnly) {
                            this.PushOpacity(text.Opacity);
                            // Inside a clip path, clip, paint and state saving are skipped so the
                            // glyphs add to the clip.
                            if (!clipping) {
                                this.ApplyClipPath(text.Clip, empty);
                                this.ApplyPaintAttributes(text.Color, empty);
                                output.CurrentDocument.SaveState();
                            }
                            rects.Add(this.RenderTextRun(node, new Dalronia.Core.Point2D(textX, textY - shift), text));
                            this.PopOpacity();
                            if (!clipping) {
                                output.CurrentDocument.RestoreState();
                            }
                        } else {
                            rects.Add(this.RenderTextRun(node, new Dalronia.Core.Point2D(textX, textY - shift), text));
                        }
                    }
                }
            }
            if (!measureOnly) {
                matrixStack.RemoveAt(matrixStack.Count - 1);
            }
            return rects;
        }

        /// <summary>
        /// Chooses how glyphs are painted. Clipping uses Bordered; otherwise stroke only gives
        /// Left, fill only Right, both Left | Right and neither None, matching the flags PaintPath
        /// uses for paths.
        /// </summary>
        private void SetTextRenderMode(FillAndStrokeStyle style) {
            if (clipping) {
                output.CurrentDocument.SetTextRenderMode(PageFlags.Bordered);
                return;
            }
            bool hasStroke = style.HasVisibleStroke();
            bool hasFill = style.HasVisibleFill();
            if (!hasStroke && hasFill) {
                output.CurrentDocument.SetTextRenderMode(PageFlags.Right);
                return;
            }
            if (hasStroke && !hasFill) {
                output.CurrentDocument.SetTextRenderMode(PageFlags.Left);
                return;
            }
            if (hasStroke && hasFill) {
                output.CurrentDocument.SetTextRenderMode(PageFlags.Left | PageFlags.Right);
                return;
            }
            output.CurrentDocument.SetTextRenderMode(PageFlags.None);
        }

        /// <summary>
        /// Registers the element's id as a named position covering the bounds; nothing is
        /// registered in measure mode or without an id.
        /// </summary>
        private void CreateDestination(CoreAttributes core, Dalronia.Core.Rectangle2 bounds) {
            if (this.measureOnly || core.Id == null || core.Id.Value.Length == 0) {
                return;
            }
            output.AddPosition(core.Id.Value, bounds);
        }
        /// <summary>
        /// Renders an anchor's children and turns each rectangle they return into a link area. An
        /// href starting with '#' becomes an id link with the '#' removed, so "#sec2" links to
        /// "sec2"; any other href becomes a URI link. In measure mode only the rectangles are
        /// returned.
        /// </summary>
        private ArrayList RenderAnchor(AnchorElement anchor) {
            if (this.measureOnly) {
                return this.RenderElements(anchor.Contents);
            }
            output.CurrentDocument.SaveState();
            this.PushOpacity(anchor.External);
            ArrayList processElements = this.RenderElements(anchor.Contents);
            output.CurrentDocument.RestoreState();
            this.PopOpacity();
            foreach (Dalronia.Core.Rectangle2 rect in processElements) {
                if (anchor.Href.Value.IndexOf('#') == 0) {
                    output.Layout.Elements.Add(this.output.CreateIdElement(rect, anchor.Href.Value.Remove(0, 1)));
                } else {
                    output.Layout.Elements.Add(this.output.CreateUriElement(rect, anchor.Href.Value));
                }
            }
            return processElements;
        }
        /// <summary>
        /// Draws a marker at one vertex: type 0 uses first, type 1 second, and any other value
        /// third. Missing markers and markers with zero width or height are skipped. The angle is
        /// the marker's fixed orient unless auto orientation computes it from neighbouring points.
        /// The document is then moved to the vertex, rotated, shifted so the reference point lands
        /// on the vertex, and scaled by the stroke width for markerUnits 0. The content is drawn in
        /// its own saved state.
        /// </summary>
        private void DrawMarker(string markerRef, Dalronia.Core.Point first, Dalronia.Core.Point second, Dalronia.Core.Point third, int type, double strokeWidth) {
            if (this.measureOnly) {
                return;
            }
            markerRef = markerRef.Replace("#", "");
            MarkerElement marker;
            Hashtable symbols = element.GetIds();
            if (symbols.ContainsKey(markerRef) && symbols[markerRef] is MarkerElement) {
                marker = symbols[markerRef] as MarkerElement;
            } else {
                return;
            }
            if (marker.MarkerWidth.ToPoints() == 0 || marker.MarkerHeight.ToPoints() == 0) return;
            double angle = marker.Orient.Angle.Value;
            bool autoOrient = marker.Orient.IsAuto;
            double X, Y;
            if (type == 0) {
                X = first.X;
                Y = first.Y;
            } else if (type == 1) {
                X = second.X;
                Y = second.Y;
            } else {
                X = third.X;
                Y = third.Y;
            }
            // Auto start markers use the slope from first to second; a vertical segment adds or
            // subtracts 1.57077 from the orient angle depending on its direction.
            if (autoOrient) {
                if (type == 0) {
                    if (second.X - first.X != 0) {
                        angle = System.Math.Atan((second.Y - first.Y) / (second.X - first.X));
                    } else {
                        if (first.Y > second.Y)
                            angle -= 1.57077;
                        else
                            angle += 1.57077;
                    }
                } else {
                    // Other markers use the direction from second to third, adding 3.14154 to the
                    // arctangent when third is not to the right of second.
                    if (third.X - second.X > 0) {
                        if (second.X != third.X) {
                            angle = System.Math.Atan((second.Y - third.Y) / (second.X - third.X));
                        } else {
                            if (type != 1) {
                                if (second.Y > third.Y)
                                    angle -= 1.57077;
                                else
                                    angle += 1.57077;
                            }
                        }
                    } else {
                        if (second.X != third.X) {
                            angle = 3.14154 + System.Math.Atan((second.Y - third.Y) / (second.X - third.X));
                        } else {
                            if (type != 1) {
                                if (second.Y > third.Y)
                                    angle -= 1.57077;
                                else
                                    angle += 1.57077;
                            }
                        }
                    }
                    // Mid markers then turn by half the angle at second, found with the law of
                    // cosines from the three side lengths. For first (0, 0), second (1, 0) and
                    // third (1, 1), sides √2, 1 and 1 give acos(0), about 1.5708, so about 0.785
                    // is added or subtracted depending on which side first lies on.
                    if (type == 1) {
                        double sideA = this.GetLength(first, third);
                        double sideB = this.GetLength(second, third);
                        double sideC = this.GetLength(first, second);
                        double xx = System.Math.Acos((-sideA * sideA + sideB * sideB + sideC * sideC) / (2 * sideB * sideC));
                        if (first.X > third.X) {
                            angle -= xx / 2;
                        } else {
                            angle += xx / 2;
                        }
                    }
                }
            }
            output.CurrentDocument.SaveState().ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, X, Y));
            if (angle != 0) {
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(System.Math.Cos(angle), System.Math.Sin(angle), -System.Math.Sin(angle), System.Math.Cos(angle), 0, 0));
            }
            // With a viewBox, refX and refY are scaled by marker size over viewBox size before
            // shifting: a width of 10, a viewBox width of 20 and a refX of 4 shift by -2.
            if (marker.ViewBox.Rect.Width != 0 && marker.ViewBox.Rect.Height != 0)
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, -marker.MarkerWidth.ToPoints() / marker.ViewBox.Rect.Width * marker.RefX.ToPoints(), -marker.MarkerHeight.ToPoints() / marker.ViewBox.Rect.Height * marker.RefY.ToPoints()));
            else
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, -marker.RefX.ToPoints(), -marker.RefY.ToPoints()));
            // markerUnits 0 scales the content by the stroke width; with an Overflow value of 1
            // the content is first offset by (1 - strokeWidth) times half the marker size.
            if (marker.MarkerUnits.Value == 0) {
                if (marker.Overflow.Value == 1) {
                    output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, (-strokeWidth + 1) * marker.MarkerWidth.ToPoints() / 2, (-strokeWidth + 1) * marker.MarkerHeight.ToPoints() / 2));
                }
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(strokeWidth, 0, 0, strokeWidth, 0, 0));
            }
            this.RenderMarkerContent(marker);
            output.CurrentDocument.RestoreState();
        }
        /// <summary>
        /// Euclidean distance: (0, 0) to (3, 4) gives 5.
        /// </summary>
        private double GetLength(Dalronia.Core.Point first, Dalronia.Core.Point second) {
            return System.Math.Sqrt(System.Math.Abs(first.X - second.X) * System.Math.Abs(first.X - second.X) + System.Math.Abs(first.Y - second.Y) * System.Math.Abs(first.Y - second.Y));
        }
        /// <summary>
        /// Renders the marker's children into a separate page, scaled by marker size over viewBox
        /// size when a viewBox is set, and places that page at the current level of the parent
        /// document. With an Overflow value of 1 the page box is the marker size; otherwise it is
        /// the measured content bounds.
        /// </summary>
        private void RenderMarkerContent(MarkerElement marker) {
            if (measureOnly) {
                return;
            }
            Dalronia.Drawing.AffineMatrix transform = new Dalronia.Drawing.AffineMatrix();
            if (marker.ViewBox.Rect.Width != 0 && marker.ViewBox.Rect.Height != 0)
                transform = new Dalronia.Drawing.AffineMatrix(marker.MarkerWidth.ToPoints() / marker.ViewBox.Rect.Width, 0, 0, marker.MarkerHeight.ToPoints() / marker.ViewBox.Rect.Height, 0, 0);
            
            Dalronia.Core.Rectangle2 bounds;
            if (marker.Overflow.Value == 1) {
                bounds = new Dalronia.Core.Rectangle2(0, 0, marker.MarkerWidth.ToPoints(), marker.MarkerHeight.ToPoints());
            }   else {
                bounds = MeasureElements(marker.Contents);
            }
            ElementRenderer renderer = new ElementRenderer(this.element, marker, output.CurrentDocument.Parent.Document, bounds, transform, this.baseURI);

            output.CurrentDocument.Parent.AddPosition(renderer.DocumentPage, bounds, output.CurrentDocument.Level);
        }
        /// <summary>
        /// Returns a symbol's box, taken from its viewBox or measured from its content with nested
        /// set. It draws the content into a separate page only when reached while nested, as
        /// happens through RenderUse. For measured content, an Overflow value of 1 moves the box to
        /// the origin and keeps its size, so (5, 5, 25, 15) becomes (0, 0, 20, 10).
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderSymbol(SymbolElement symbol) {
            Dalronia.Core.Rectangle2 bounds = symbol.ViewBox.Rect;
            bool clipFlag = nested;
            nested = true;
            if (symbol.ViewBox.IsEmpty) {
                bounds = MeasureElements(symbol.Contents);
                if (symbol.Overflow.Value == 1) {
                    bounds = new Dalronia.Core.Rectangle2(0, 0, bounds.Width, bounds.Height);
                }   else {
                    bounds = new Dalronia.Core.Rectangle2(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
                }
            }
            nested = clipFlag;

            if (measureOnly || !nested)
                return bounds;
            ElementRenderer renderer = new ElementRenderer(this.element, symbol, output.CurrentDocument.Parent.Document, bounds, new Dalronia.Drawing.AffineMatrix(), this.baseURI);

            output.CurrentDocument.Parent.AddPosition(renderer.DocumentPage, bounds, output.CurrentDocument.Level);
            return bounds;
        }
        /// <summary>
        /// Loads another SVG source, resolved against baseURI, and registers every id it defines in
        /// the current root element, so later references can find the imported symbols. An empty
        /// source does nothing.
        /// </summary>
        private void ImportSymbols(ImportSymbolsElement import) {
            if (import.Source == null || import.Source.Length == 0) return;
            Dalronia.Core.Source input = baseURI == null ? null : Dalronia.Core.Source.Parse(baseURI.ToString(), null, 0, 0);
            input = Dalronia.Core.Source.Parse(import.Source, input, 0, 0);

            input.OpenStream(null);

            SvgElement imported = new SvgElement(input.OpenStream(null), this.options, this.element.Log);

            Hashtable symbols = imported.GetIds();
            if (symbols == null) return;
            foreach (string id in symbols.Keys) {
                this.element.RegisterId(id, symbols[id]);
            }
        }

        /// <summary>
        /// Returns the image's x, y, width and height rectangle, transformed unless nested. In draw
        /// mode it paints the first item of the loaded image into that rectangle. Clip, opacity and
        /// mask are applied first, then y is mirrored so the image page is painted into a
        /// zero-based box of the target size.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderImage(ImageElement image) {
            if (image.Transform != null)
                PushTransform(image.Transform.combined);
            double left = image.GetXAttribute().ToPoints();
            double top = image.GetYAttribute().ToPoints();
            Dalronia.Core.Rectangle2 bounds = new Dalronia.Core.Rectangle2(left, top, left + image.GetWidthAttribute().ToPoints(), top + image.GetHeight().ToPoints());

            if (measureOnly) {
                if (!nested) bounds = this.TransformBounds(bounds);

                if (image.Transform != null)
                    matrixStack.RemoveAt(matrixStack.Count - 1);
                return bounds;
            }
            output.CurrentDocument.SaveState();
            this.ApplyClipPath(image.Clip, bounds);
            PushOpacity(image.Opacity);
            if (!image.PaintAttributes.Mask.IsNone)
                ApplyMaskReference(image.PaintAttributes.Mask.Value, bounds);

            Image img;
            // A relative href resolves against baseURI; the element's line number and position go
            // along with each parsed source.
            Dalronia.Core.Source input = baseURI == null ? null : Dalronia.Core.Source.Parse(baseURI.ToString(), null, image.LineNumber, image.LinePosition);
            input = Dalronia.Core.Source.Parse(image.HrefAttribute.Value, input, image.LineNumber, image.LinePosition);

            if (input != null) {
                input.Owner = image;
                img = fontProvider.GetImage(input, output.CurrentDocument.Parent.Document);
                // Maps the box (0, 0, width, height) onto the bounds with y mirrored: y 0 goes to
                // bottom + height and y = height goes to bottom.
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, -1, bounds.Left, bounds.Bottom + bounds.Height));
                Dalronia.Core.Rectangle2 targetRect = new Dalronia.Core.Rectangle2(0, 0, bounds.Width, bounds.Height);
                // Paint attributes get the target box as their bounds, so paints placed from
                // bounds use the image's own box.
                ApplyPaintAttributes(image.Color, targetRect);
                (img.Items[0] as Dalronia.Drawing.Document.Image.Page).Paint(output.CurrentDocument.Parent, targetRect, output.CurrentDocument, this.Loader);
                PopOpacity();
                if (image.Transform != null)
                    matrixStack.RemoveAt(matrixStack.Count - 1);
                output.CurrentDocument.RestoreState();
            }
            return bounds;
        }

        /// <summary>
        /// Fits a viewBox into the viewport and pushes the resulting matrix; a zero width or height
        /// does nothing. The uniform scale num is the larger of the two ratios for slice and the
        /// smaller otherwise: a 200 by 100 viewport with a 50 by 50 viewBox gives 4 for slice and 2
        /// otherwise. Value 0 scales each axis on its own. Values 1 to 9 offset each axis by none,
        /// half or all of the unused space, with x changing fastest; any other value uses the
        /// identity.
        /// </summary>
        private void ApplyViewBox(AspectRatio aspectRatio, ViewBoxAttribute viewBoxAttribute) {
            Dalronia.Core.Rectangle2 viewBox = viewBoxAttribute.Rect;
            if (viewBox.Width == 0 || viewBox.Height == 0) return;
            double num = 1;
            if (aspectRatio.Slice) {
                if ((viewport.Width / viewBox.Width) >= (viewport.Height / viewBox.Height))
                    num = viewport.Width / viewBox.Width;
                else
                    num = viewport.Height / viewBox.Height;
            } else {
                if ((viewport.Width / viewBox.Width) <= (viewport.Height / viewBox.Height))
                    num = viewport.Width / viewBox.Width;
                else
                    num = viewport.Height / viewBox.Height;
            }
            Dalronia.Drawing.AffineMatrix matrix;
            switch (aspectRatio.Value) {
                case 0:
                    matrix = new Dalronia.Drawing.AffineMatrix(viewport.Width / viewBox.Width, 0, 0, viewport.Height / viewBox.Height, -viewBox.Left, -viewBox.Bottom);
                    break;

                case 1:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num, -viewBox.Bottom * num);
                    break;

                case 2:
                    // Adds half the unused width to the shifted origin: at scale 2, a 200 wide
                    // viewport minus 50 times 2 leaves 100, so 50 is added.
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num + (-viewBox.Width * num + viewport.Width) / 2, -viewBox.Bottom * num);
                    break;

                case 3:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num - viewBox.Width * num + viewport.Width, -viewBox.Bottom * num);
                    break;

                case 4:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num, -viewBox.Bottom * num + (-viewBox.Height * num + viewport.Height) / 2);
                    break;

                case 5:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num + (-viewBox.Width * num + viewport.Width) / 2, -viewBox.Bottom * num + (-viewBox.Height * num + viewport.Height) / 2);
                    break;

                case 6:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num - viewBox.Width * num + viewport.Width, -viewBox.Bottom * num + (-viewBox.Height * num + viewport.Height) / 2);
                    break;

                case 7:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num, -viewBox.Bottom * num - viewBox.Height * num + viewport.Height);
                    break;

                case 8:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num + (-viewBox.Width * num + viewport.Width) / 2, -viewBox.Bottom * num - viewBox.Height * num + viewport.Height);
                    break;

                case 9:
                    matrix = new Dalronia.Drawing.AffineMatrix(num, 0, 0, num, -viewBox.Left * num - viewBox.Width * num + viewport.Width, -viewBox.Bottom * num - viewBox.Height * num + viewport.Height);
                    break;

                default:
                    matrix = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 0, 0);
                    break;
            }
            // The matrix goes onto the stack in both modes but onto the document only when
            // drawing; the caller removes the entry.
            matrixStack.Add(matrix);
            if (!measureOnly) {
                output.CurrentDocument.ConcatMatrix(matrix);
            }
        }
        /// <summary>
        /// Removes every '#' and looks the name up in ids; an unknown name gives null, which
        /// RenderElements skips.
        /// </summary>
        public object GetNamedElement(string name) {
            name = name.Replace("#", "");
            return ids[name];
        }

        /// <summary>
        /// Trim sets used by WriteNumber.
        /// </summary>
        static char[] trailingZeros = new char[] { '0' };
        static char[] trailingDot = new char[] { '.' };

        /// <summary>
        /// Renders the single referenced element inside the use's saved state and transform, with
        /// nested set so inner bounds stay local. When the referenced element's Type is one of the
        /// two codes that RenderElements routes to RenderSvg and RenderSymbol, the content is
        /// shifted by its measured origin and scaled to the use width and height. A hidden use
        /// returns an empty rectangle, and the result is transformed only when this use is not
        /// itself nested.
        /// </summary>
        private Dalronia.Core.Rectangle2 RenderUse(UseElement use) {
            if (use.RenderState.Display.Value == 1 || use.RenderState.Visibility.Value == 16) {
                return new Dalronia.Core.Rectangle2();
            }
            if (!measureOnly) output.CurrentDocument.SaveState();
            if (use.Transform != null)
                PushTransform(use.Transform.combined);
            bool clipFlag = nested;
            nested = true;

            ArrayList path = new ArrayList();

            if (use.Href != null && use.Href.Value.Length != 0) {
                path.Add(GetNamedElement(use.Href.Value));
            }

            // Measuring runs in draw mode too, because the shift and the scale need the bounds.
            Dalronia.Core.Rectangle2 bounds = this.MeasureElements(path.GetEnumerator());

            IEnumerator values = path.GetEnumerator();
            bool flag = false;
            if (values.MoveNext()) {
                SvgElementBase referenced = values.Current as SvgElementBase;
                if (referenced != null) {
                    if ((referenced.Type == 1) || (referenced.Type == 0x16))
                        flag = true;
                }
            }

            if (!measureOnly) {
                if (!use.ElementList.Mask.IsNone) {
                    ApplyMaskReference(use.ElementList.Mask.Value, viewport);
                }
                double num = 0.0;
                double num2 = 0.0;
                if (!((use.X == null) || (use.Y == null))) {
                    num += use.X.ToPoints();
                    num2 += use.Y.ToPoints();
                }
                // Only for those referenced kinds are the measured left and bottom subtracted from
                // the use x and y.
                if (flag) {
                    num -= bounds.Left;
                    num2 -= bounds.Bottom;
                }
                double num3 = 1.0;
                double num4 = 1.0;
                // Scaling needs a positive use width and height and a nonzero measured size;
                // otherwise both factors stay 1.
                if (!((use.Width == null) || (use.Height == null))) {
                    if (((flag && (use.Width.ToPoints() > 0.0)) && (use.Height.ToPoints() > 0.0)) && ((null != bounds) && ((0.0 != bounds.Width) && (0.0 != bounds.Height)))) {
                        num3 = use.Width.ToPoints() / bounds.Width;
                        num4 = use.Height.ToPoints() / bounds.Height;
                    }
                }
                // For example, bounds (5, 5, 25, 15) with x 100, y 50, width 40 and height 20 give
                // a scale of 2 by 2 and an offset of 95, 45.
                output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(num3, 0.0, 0.0, num4, num, num2));
                this.RenderElements(path.GetEnumerator());
                output.CurrentDocument.RestoreState();
            }

            // nested is restored before the check, so only a use that is not itself nested maps
            // its bounds.
            nested = clipFlag;
            if (!nested) {
                bounds = this.TransformBounds(bounds);
            }
            if (use.Transform != null)
                matrixStack.RemoveAt(matrixStack.Count - 1);
            return bounds;
        }

        /// <summary>
        /// Renders the children of a group, switch or other container inside a saved state. Groups
        /// set FontSize and xHeight and push their transform, opacity, mask and clip; switches push
        /// only their transform. A hidden group returns an empty list; otherwise the list holds the
        /// children's rectangles.
        /// </summary>
        private ArrayList RenderContainer(ContainerElement container) {
            GroupElement group = null;
            bool flag = false;
            if (container is GroupElement) {
                group = container as GroupElement;
                if (group.ExternalAttributes.Display.Value != 0 || group.ExternalAttributes.Visibility.Value == 16) return new ArrayList();
                // The group's size is applied before the values are saved below, so it stays in
                // effect after the children finish, while changes made by the children are undone.
                FontSize = group.Font.Size.ToPoints();
                xHeight = FontSize / 2;
            }
            if (!measureOnly) output.CurrentDocument.SaveState();
            if (container is GroupElement) {
                group = (container as GroupElement);
                if (group.Transform != null) {
                    PushTransform(group.Transform.combined);
                   flag = true;
                }
                if (!measureOnly) {
                    // Opacity, mask and clip apply only when drawing; the transform is pushed in
                    // measure mode too, so nested bounds pass through it.
                    this.PushOpacity(group.StyleAttributes);
                    if (!group.PaintAttributes.Mask.IsNone)
                        ApplyMaskReference(group.PaintAttributes.Mask.Value, viewport);
                    // Measuring the children first gives the clip the group's own content bounds.
                    if (group.Clip.PairedItem != null) {
                        Dalronia.Core.Rectangle2 bounds = MeasureElements(container.Contents);
                        this.ApplyClipPath(group.Clip, bounds);
                    }
               }
            } else if ((container is SwitchElement) && ((container as SwitchElement).Transform != null)) {
                PushTransform(((container as SwitchElement)).Transform.combined);
                flag = true;
            }
            double savedXHeight = xHeight;
            double fontSize = FontSize;

            ArrayList arr = RenderElements(container.Contents);

            FontSize = fontSize;
            xHeight = savedXHeight;

            if (!measureOnly) {
                if (container is GroupElement) {
                    this.PopOpacity();
                }
                output.CurrentDocument.RestoreState();
            }
            // flag records whether a matrix was pushed, so an entry is removed only in that case.
            if (flag) matrixStack.RemoveAt(matrixStack.Count - 1);
            return arr;
        }

        /// <summary>
        /// Dispatches each element of a list and collects the rectangles returned. Null entries are
        /// skipped. Containers with children go to RenderContainer, and nested svg elements go to
        /// RenderSvg only when drawing. Other elements go by their Type value to the renderer whose
        /// cast matches, and values without a case are ignored.
        /// </summary>
        private ArrayList RenderElements(IEnumerator elements) {
            ArrayList rects = new ArrayList();
            IEnumerator elmColl = elements;
            while (elmColl.MoveNext()) {
                if (elmColl.Current != null) {
                    if ((elmColl.Current is ContainerElement) && (elmColl.Current as ContainerElement).HasChildren) {
                        rects.AddRange(RenderContainer(elmColl.Current as ContainerElement));
                    } else {
                        if (elmColl.Current is SvgElement) {
                            if (!this.measureOnly) {
                                Dalronia.Core.Rectangle2 savedViewport = viewport;
                                RenderSvg(elmColl.Current as SvgElement);
                                viewport = savedViewport;
                            }
                        } else {
                            switch ((elmColl.Current as SvgElementBase).Type) {
                                case 1:
                                    if (!this.measureOnly)
                                        this.RenderSvg(element.GetChildren());
                                    break;

                                case 5:
                                    if (!clipping && !measureOnly)
                                        output.CurrentDocument.SaveState();
                                    // Text is rendered only while renderText is set; when drawing
                                    // outside a clip it gets its own saved state.
                                    if (renderText)
                                        rects.AddRange(this.RenderText(elmColl.Current as SvgText));
                                    if (!clipping && !measureOnly)
                                        output.CurrentDocument.RestoreState();
                                    break;

                                case 12:
                                    rects.Add(this.RenderImage(elmColl.Current as ImageElement));
                                    break;

                                case 14:
                                    rects.Add(this.RenderGraphics(elmColl.Current as SvgGraphicsElement));
                                    break;

                                case 0x16:
                                    rects.Add(this.RenderSymbol(elmColl.Current as SymbolElement));
                                    break;

                                case 18:
                                    rects.AddRange(this.RenderAnchor(elmColl.Current as AnchorElement));
                                    break;

                                case 0x1a:
                                    this.ImportSymbols(elmColl.Current as ImportSymbolsElement);
                                    break;

                                case 0x15:
                                    rects.Add(this.RenderUse(elmColl.Current as UseElement));
                                    break;
                            }
                        }
                    }
                }
            }
            return rects;
        }

        /// <summary>
        /// Renders a nested svg element in its own saved state and viewport; the element is made
        /// current for the duration and restored with the previous one at the end. Percent x and
        /// width take the parent viewport width, and percent y and height its height: with a parent
        /// 400 wide starting at 0, x 25% and width 50% give left 100 and width 200.
        /// </summary>
        private void RenderSvg(SvgElement nestedSvg) {
            output.CurrentDocument.SaveState();
            Dalronia.Core.Rectangle2 savedViewport = this.viewport;
            SvgElement savedElement = this.element;
            this.element = nestedSvg;
            this.PushOpacity(element.Animations);
            double left = 0;
            double top = 0;
            double width = 0;
            double height = 0;
            if (this.element.GetX().HasPercent) {
                left = savedViewport.Left + savedViewport.Width * this.element.GetX().Value / 100;
            } else {
                left = this.element.GetX().ToPoints();
            }
            if (this.element.GetY().HasPercent) {
                top = savedViewport.Bottom + savedViewport.Height * this.element.GetY().Value / 100;
            } else {
                top = this.element.GetY().ToPoints();
            }
            if (this.element.GetWidth().HasPercent) {
                width = savedViewport.Width * this.element.GetWidth().Value / 100;
            } else {
                width = this.element.GetWidth().ToPoints();
            }
            if (this.element.GetHeight().HasPercent) {
                height = savedViewport.Height * this.element.GetHeight().Value / 100;
            } else {
                height = this.element.GetHeight().ToPoints();
            }
            this.viewport = new Dalronia.Core.Rectangle2(left, top, left + width, top + height);
            // The viewport rectangle is added and painted with the Shaded flag, then the origin
            // moves to the viewport corner so children are drawn relative to it.
            output.CurrentDocument.AddRectangle(this.viewport).PaintPath(Dalronia.Drawing.Document.PageFlags.Shaded).ConcatMatrix(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, viewport.Left, viewport.Bottom));
            if (!this.measureOnly && !(this.element.SizeSettings.Mask.IsNone))
                this.ApplyMaskReference(this.element.SizeSettings.Mask.Value, this.viewport);
            // A viewBox pushes its fit matrix and replaces the viewport, so children resolve
            // percentages against the viewBox.
            if (!this.element.ViewBox.IsEmpty) {
                this.ApplyViewBox(this.element.PreserveAspectRatio, this.element.ViewBox);
                this.viewport = this.element.ViewBox.Rect;
            }
            // Children render with the nested element as element, so paint servers and ids come
            // from it.
            this.RenderElements(this.element.GetChildren());
            this.PopOpacity();
            if (!this.element.ViewBox.IsEmpty) {
                matrixStack.RemoveAt(matrixStack.Count - 1);
            }
            output.CurrentDocument.RestoreState();
            // Restoring the viewport and element after RestoreState returns lookups to the parent
            // document.
            this.viewport = savedViewport;
            this.element = savedElement;
        }
        /// <summary>
        /// Sets up the root coordinate system and renders the given children. It refreshes the id
        /// table, pushes the root opacity and adds the base matrix that mirrors y at the viewport
        /// top, then applies the viewBox and the mask. The base matrix stays as stack entry 0,
        /// which TransformBounds skips and CreatePatternPaint includes.
        /// </summary>
        private void RenderSvg(IEnumerator children) {
            ids = this.element.GetIds();
            PushOpacity(this.element.Animations);
            // Maps y to top - y: with a viewport from 0 to 800 in y, an SVG y of 100 lands at 700.
            Dalronia.Drawing.AffineMatrix item = new Dalronia.Drawing.AffineMatrix(1, 0, 0, -1, viewport.Left, viewport.Top);
            matrixStack.Add(item);
            output.CurrentDocument.ConcatMatrix(item);
            if (!this.element.ViewBox.IsEmpty) {
                this.ApplyViewBox(this.element.PreserveAspectRatio, this.element.ViewBox);
                this.viewport = this.element.ViewBox.Rect;
            }

            if (!this.element.SizeSettings.Mask.IsNone)
                this.ApplyMaskReference(this.element.SizeSettings.Mask.Value, this.viewport);
            this.RenderElements(children);
            this.PopOpacity();
        }
        /// <summary>
        /// Writes a number as ASCII text followed by one space, with up to ten decimals and no
        /// trailing zeros or dot: 2.5 becomes "2.5 " and 3 becomes "3 ".
        /// </summary>
        private void WriteNumber(System.IO.Stream output, double value) {
            string s = value.ToString("F10", numberFormat);
            // Zeros are trimmed only when a dot is present, so whole numbers such as 100 keep
            // their zeros.
            if (s.IndexOf(".") != -1) {
                s = s.TrimEnd(trailingZeros);
            }
            s = s.TrimEnd(trailingDot);
            byte[] buffer = new byte[s.Length];
            for (int i = 0; i < s.Length; i++) {
                buffer[i] = (byte)s[i];
            }
            output.Write(buffer, 0, buffer.Length);
            // Byte 32 is the ASCII space that separates numbers.
            output.WriteByte(32);
        }
        /// <summary>
        /// Draws the whole document into bounds on a new page. It sets the document precision to 8
        /// for the duration, restores it at the end, and wraps everything in one saved state. When
        /// the content size differs from the bounds by 0.0001 or more, the content is scaled to fit
        /// (400 by 200 content in a 200 by 100 box scales by 0.5), and the viewport becomes the
        /// content rectangle.
        /// </summary>
        public void Paint(Dalronia.Drawing.Document.Faces.PageOutput page, Dalronia.Core.Rectangle2 bounds) {
            object state = page.BeginPage(bounds);
            int bits = page.CurrentPage.Document.Precision;
            page.CurrentPage.Document.Precision = 8;
            this.output = page;
            viewport = bounds;
            output.CurrentDocument.SaveState().AddRectangle(viewport).PaintPath(Dalronia.Drawing.Document.PageFlags.Shaded);
            options = this.element.Host;
            Dalronia.Core.Rectangle2 contentBounds;
            // Percentage width and height without explicit values take the viewBox or the measured
            // content as the size; otherwise x, y, width and height give it.
            if (element.GetWidth().HasPercent && element.GetHeight().HasPercent && !element.HasExplicitWidth && !element.HasExplicitHeight) {
                if (element.ViewBox != null)
                    contentBounds = element.ViewBox.Rect;
                else
                    contentBounds = MeasureElements(element.GetChildren());
            } else {
                double left = element.GetX().ToPoints();
                double bottom = element.GetY().ToPoints();
                contentBounds = new Dalronia.Core.Rectangle2(left, bottom, left + element.GetWidth().ToPoints(), bottom + element.GetHeight().ToPoints());
            }
            if (this.Compare(viewport.Height, contentBounds.Height) != 0 || this.Compare(viewport.Width, contentBounds.Width) != 0) {
                if (contentBounds.Width != 0 && contentBounds.Height != 0) {
                    output.CurrentDocument.ConcatMatrix(new Dalronia.Drawing.AffineMatrix(viewport.Width / contentBounds.Width, 0, 0, viewport.Height / contentBounds.Height, viewport.Left, viewport.Bottom));
                    viewport = contentBounds;
                }
            }
            // Any measuring above ran with the flag still true; drawing starts only from here.
            measureOnly = false;
            RenderSvg(element.GetChildren());
            output.CurrentDocument.RestoreState();
            page.CurrentPage.Document.Precision = bits;
            page.EndPage(state);
        }
        /// <summary>
        /// Renders only the contents of a container target onto a new page, with bounds as the
        /// viewport and no base matrix; a target that is not a container gives an empty page.
        /// </summary>
        public void Paint(Dalronia.Drawing.Document.Faces.PageOutput page, SvgElementBase target, Dalronia.Core.Rectangle2 bounds) {
            object state = page.BeginPage(bounds);
            this.measureOnly = false;
            this.output = page;
            options = this.element.Host;
            this.viewport = bounds;
            ContainerElement container = target as ContainerElement;
            if (container != null) {
                this.RenderElements(container.Contents);
            }

            page.EndPage(state);
        }
        /// <summary>
        /// Finds the document's intrinsic size; a null element gives 0 by 0. Explicit absolute
        /// width and height are used directly. Explicit percentages apply to the viewBox size: a
        /// ToPoints value of 50 with ViewBoxWidth 300 gives 150. A viewBox alone gives its own
        /// size. Otherwise the children are measured with text skipped, and the right and top of
        /// the union become the size.
        /// </summary>
        public void MeasureContent(out double width, out double height) {
            // The identity becomes stack entry 0, the one TransformBounds skips, and is removed at
            // the end.
            matrixStack.Add(new Dalronia.Drawing.AffineMatrix());
            width = 0;
            height = 0;
            if (element != null) {
                if (element.HasExplicitWidth && element.HasExplicitHeight) {
                    if (!element.GetWidth().HasPercent && !element.GetHeight().HasPercent) {
                        width = element.GetWidth().ToPoints();
                        height = element.GetHeight().ToPoints();
                    } else if (!element.ViewBox.IsEmpty) {
                        width = (element.GetWidth().ToPoints() / 100) * element.ViewBoxWidth;
                        height = (element.GetHeight().ToPoints() / 100) * element.ViewBoxHeight;
                    } else {
                        options = this.element.Host;
                        viewport = new Dalronia.Core.Rectangle2();
                        renderText = false;
                        Dalronia.Core.Rectangle2 measured = MeasureElements(element.GetChildren());
                        renderText = true;
                        if ((Dalronia.Core.Rectangle2)null != measured) {
                            width = measured.Right;
                            height = measured.Top;
                        }
                    }
                } else if (element.ViewBox.IsEmpty) {
                    options = this.element.Host;
                    viewport = new Dalronia.Core.Rectangle2();
                    renderText = false;
                    Dalronia.Core.Rectangle2 measured = MeasureElements(element.GetChildren());
                    renderText = true;
                    if ((Dalronia.Core.Rectangle2)null != measured) {
                        width = measured.Right;
                        height = measured.Top;
                    }
                } else {
                    width = element.ViewBox.Rect.Width;
                    height = element.ViewBox.Rect.Height;
                }
            }
            matrixStack.RemoveAt(matrixStack.Count - 1);
        }
        /// <summary>
        /// Compares with a tolerance of 0.0001: 100 and 100.00005 compare equal, and 101 against
        /// 100 gives 1.
        /// </summary>
        private int Compare(double first, double second) {
            double difference = System.Math.Abs(first - second);
            if (difference < 0.0001) return 0;
            if (first > second) return 1;
            return -1;
        }

        
    }
}
