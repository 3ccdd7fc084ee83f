/*
 * Walks a parsed SVG element tree and turns it into drawing on a StateTrackingCanvas, acting both
 * as the visitor that elements Accept and as the path sink that receives their geometry. Begin and
 * End push and pop a Frame holding the node, the bounds that percentages resolve against, an
 * accumulated matrix and the id of a canvas save that End restores. The same element callbacks
 * serve four purposes selected by the mode field: painting, measuring a bounding box, collecting a
 * curve path or building a clip path; MeasureContent, CollectPath and RenderClipPath switch the
 * mode temporarily and restore it. Coordinates reach the canvas through a FlipMapper, and
 * gradients, patterns, clips and masks are resolved through FindDefinition, with patterns and
 * masks rendered into offscreen forms by temporarily swapping the canvas field.
 */
namespace Dalronia.Xml.Layout {
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using DashArray = Dalronia.Drawing.DashPattern;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using LineCap2 = Dalronia.Drawing.LineCap2;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using Element2 = Dalronia.Xml.Svg.XmlElementNode;
	using AttributeNames = Dalronia.Xml.Svg.SvgSchema;
	using Resource = Dalronia.IO.Resource;
	using ColorTriple = Dalronia.Drawing.Colors.GradientPoint;
    using System;
    using System.Collections.Generic;
    using Dalronia.Configuration;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Drawing.Destinations;
    using Dalronia.Drawing.Graphics;
    using Dalronia.Publisher.Configuration;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Publisher.Paging;
    using Dalronia.Text;
    using Dalronia.IO;
    using Dalronia.Xml.Css.Attributes;
    using Dalronia.Xml.Svg.Elements;
    using Collections;
    using Dalronia.Collections;
    using Attributes;

    
    internal class DrawingContext : ViewportBase {
        /// <summary>
        /// Selects what the path callbacks and drawing helpers do: Paint draws, BBox grows
        /// measuredBounds, CollectPath appends to collectedPath and BuildClip appends to clipPath.
        /// ApplyFill, ApplyStroke, RenderClipPath, RenderMask, AddLink, RenderAnimations and
        /// CollectPath do nothing outside Paint.
        /// </summary>
        public enum RenderMode2 {
            Paint,
            BBox,
            CollectPath,
            BuildClip,
        }
        /// <summary>
        /// Maps the name carried by an ICC color paint to the profile URI that GetPaintColor loads;
        /// an unmatched name makes the paint fall back to its first list item.
        /// </summary>
        public Dictionary<string, string> colorSpaceReferences = new Dictionary<string, string>();
        /// <summary>
        /// Cache of ICCBased color spaces keyed by profile URI, so each profile is created once per
        /// context; a failed load leaves no entry and is tried again on the next lookup.
        /// </summary>
        private Dictionary<string, ICCBased> iccProfiles = new Dictionary<string, ICCBased>();
        
        /// <summary>
        /// The context starts with one root Frame that has no node and the given bounds while
        /// frames is empty, so the first Begin pushes this root frame and ComputeBounds recognises
        /// the outermost element by the null node beneath it.
        /// </summary>
        public DrawingContext(StateTrackingCanvas canvas, BoundingBox bounds, Log log, ResourceResolver resourceResolver, Resource documentSource, int imageCounter, AttributeNames attributeNames) {
            this.canvas = canvas;
            this.log = log;
            this.resourceResolver = resourceResolver;
            this.documentSource = documentSource;
            this.imageCounter = imageCounter;
            this.attributeNames = attributeNames;
            // Mapper and transform start as the same FlipMapper; RenderWithMode and
            // RenderAnimations swap Mapper temporarily, while transform keeps the flip for clip,
            // image and link rectangles.
            Mapper = transform = new FlipMapper();
            defaultMapper = Identity.Instance;
            frames = new Stack<Frame>();
            frame = new Frame(null, bounds, AffineMatrix.Identity);
            svgSettings = (SvgInputSettings)canvas.Context.Settings[PageSetting.Header];
            // Size of one pixel in points: at 96 pixels per inch it is 72 / 96 = 0.75, the factor
            // used for unitless and Factor lengths.
            double pixelSize = 72.0 / ((GeneralInputOptions)canvas.Context.Settings[PageSetting.Spacing]).PixelsPerInch;
            // Points per unit for each length kind: 10 mm gives 10 × 72 / 25.4 ≈ 28.35, one inch
            // gives 72 and one pica 12.
            LengthFactors = new Dictionary<AttributeKind, double> {
                {AttributeKind.Millimeter, 72.0 / 25.4},
                {AttributeKind.Centimeter, 720.0 / 25.4},
                {AttributeKind.Scale, 1.0},
                {AttributeKind.None, pixelSize},
                {AttributeKind.Factor, pixelSize},
                {AttributeKind.Inch, 72.0},
                {AttributeKind.Pica, 12.0},
            };
            // Radians per angle unit; the entry for unitless angles is the degree factor, and 100
            // grad gives 100 × π / 200 = π / 2.
            AngleFactors = new Dictionary<AttributeKind, double> {
                {AttributeKind.Degree, System.Math.PI / 180.0},
                {AttributeKind.None, System.Math.PI / 180.0},
                {AttributeKind.Radian, 1.0},
                {AttributeKind.Grad, System.Math.PI / 200.0},
            };
        }
        
        /// <summary>
        /// Per-element state saved by Begin and restored by End; a new frame copies its parent's
        /// bounds and matrix, so changes made inside an element stay local to it.
        /// </summary>
        private class Frame {
            internal Element2 node;
            internal BoundingBox bounds;
            internal AffineMatrix matrix;
            /// <summary>
            /// Set by MeasureContent on the frame being measured; in BBox mode AppendTransform
            /// skips matrices while the frame just below the current one carries this flag.
            /// </summary>
            internal bool isMeasuring;
            /// <summary>
            /// Canvas save id taken lazily by the first operation that changes canvas state for
            /// this frame; -1 means nothing was saved, otherwise End restores to this id so clips,
            /// transforms and masks set inside the element are undone.
            /// </summary>
            internal int clipId = -1;
            public Frame(Element2 node, BoundingBox bounds, AffineMatrix matrix) {
                this.node = node;
                this.bounds = bounds;
                this.matrix = matrix;
            }
        }
        private readonly Stack<Frame> frames;
        private Frame frame;
        /// <summary>
        /// Accumulates points in BBox mode; it is non-null only inside MeasureContent.
        /// </summary>
        private BoundingBox measuredBounds;
        /// <summary>
        /// Target of BuildClip mode, alive only during RenderClipPath.
        /// </summary>
        private ClipPath<double> clipPath;
        /// <summary>
        /// Receives segments in CollectPath mode and is what CollectPath returns.
        /// </summary>
        private CurvePath collectedPath;
        private SvgInputSettings svgSettings;
        /// <summary>
        /// Set when an offscreen form maps content units of type 2 onto the measured content box,
        /// so ApplyStroke can divide out that scaling; pattern and mask rendering clear it after
        /// their children.
        /// </summary>
        private bool contentUnitsScaled;
        /// <summary>
        /// Starts as Paint, the first enum value; each method that switches it keeps the previous
        /// value and puts it back on return.
        /// </summary>
        private RenderMode2 mode;
        
        public int ID {
            get;
            set;
        }
        private StateTrackingCanvas canvas;
        /// <summary>
        /// Flip mapper for canvas-space geometry: clip rectangles, image boxes, link boxes and the
        /// matrices concatenated in Paint mode.
        /// </summary>
        protected FlipMapper transform;
        /// <summary>
        /// Identity mapper that RenderWithMode installs while measuring or building clips.
        /// </summary>
        protected IValueMapper<double, double> defaultMapper;
        private PageSet currentStyle;
        
        public PageSet CurrentStyle {
            get {
                return this.currentStyle;
            }
            set {
                this.currentStyle = value;
            }
        }
        
        public StateTrackingCanvas Page {
            get {
                return this.canvas;
            }
        }
        public readonly AttributeNames attributeNames;
        private Log log;
        private ResourceResolver resourceResolver;
        private Resource documentSource;
        /// <summary>
        /// Running counter for resource ids of non-data images and ICC profiles; both uses
        /// post-increment it.
        /// </summary>
        private int imageCounter;
        
        public Log Log {
            get {
                return this.log;
            }
        }
        
        public ResourceResolver ResourceLoader {
            get {
                return this.resourceResolver;
            }
        }
        
        public Resource DocumentSource {
            get {
                return this.documentSource;
            }
        }
        
        public int ImageCounter {
            get {
                return this.imageCounter;
            }
        }
        
        /// <summary>
        /// Bounds of the current frame, the same box GetCoordinateValue takes reference lengths
        /// from.
        /// </summary>
        public BoundingBox CurrentBounds {
            get {
                return this.frame.bounds;
            }
        }
        
        public RenderMode2 Mode {
            get {
                return this.mode;
            }
        }
        
        public Element2 CurrentNode {
            get {
                return this.frame.node;
            }
        }
        
        /// <summary>
        /// Pushes the current frame and starts one for node that inherits bounds and matrix;
        /// without a current frame the bounds start null and the matrix identity. In Paint mode a
        /// container's Document is set to the node of the frame being left, which is null for the
        /// outermost element.
        /// </summary>
        public void Begin(Element2 node) {
            Frame next = new Frame(node, this.frame != null ? this.frame.bounds : null, this.frame != null ? this.frame.matrix : AffineMatrix.Identity);
            if (node is ContainerElement && this.mode == RenderMode2.Paint) {
                node.Document = this.frame.node;
            }
            this.frames.Push(this.frame);
            this.frame = next;
        }
        
        /// <summary>
        /// Undoes canvas changes made for this frame by restoring to its saved id, then returns to
        /// the parent frame; Begin and End calls must pair up or the stack falls out of step with
        /// the element tree.
        /// </summary>
        public void End(Element2 node) {
            if (this.frame.clipId != -1) {
                this.canvas.RestoreTo(this.frame.clipId);
            }
            this.frame = this.frames.Pop();
        }
        
        /// <summary>
        /// Shorthand for the current node's attribute lookup by schema key; callers cast the result
        /// to the attribute kind they expect.
        /// </summary>
        private ValueAttribute this[AttributeKey key] {
            get {
                return this.frame.node.Attributes[key];
            }
        }
        
        /// <summary>
        /// Reference lengths for percentages, from the current frame bounds. R uses the normalized
        /// diagonal: a 300 × 400 box gives √((90000 + 160000) / 2) ≈ 353.6. Angles use a full turn
        /// of 2π, and any other coordinate type throws.
        /// </summary>
        protected override double GetCoordinateValue(CoordinateType coordinateType) {
            switch (coordinateType) {
                case CoordinateType.X:
                case CoordinateType.Width:
                    return this.frame.bounds.Width;
                case CoordinateType.Y:
                case CoordinateType.Height:
                    return this.frame.bounds.Height;
                case CoordinateType.R:
                    return System.Math.Sqrt((this.frame.bounds.Width * this.frame.bounds.Width + this.frame.bounds.Height * this.frame.bounds.Height) / 2);
                case CoordinateType.Angle:
                    return System.Math.PI*2;
            }
            throw new ArgumentException("Invalid type of coordinates", "coordType");
        }
        
        /// <summary>
        /// Font size for em-based lengths, from the container's text style; NaN when the current
        /// node is not a ContainerElement.
        /// </summary>
        protected override double GetFontSize() {
            ContainerElement container = this.frame.node as ContainerElement;
            return container == null ? double.NaN : container.TextStyle.FontSize;
        }
        
        /// <summary>
        /// Computes the viewport box of the current element. When the frame below has no node, as
        /// for the outermost element, x and y are 0 and the height goes through GetTransformedY;
        /// otherwise x and y come from the attributes. Peek needs at least one earlier Begin, since
        /// it throws on an empty stack.
        /// </summary>
        public BoundingBox ComputeBounds() {
            double x = this.frames.Peek().node == null ? 0 : GetTransformedX(attributeNames.X);
            double y = this.frames.Peek().node == null ? 0 : GetTransformedHeight(attributeNames.Y);
            double width = GetTransformedWidth(attributeNames.Width);
            double height = this.frames.Peek().node == null ? GetTransformedY(attributeNames.Height) : GetTransformedHeight(attributeNames.Height);

            BoundingBox bounds = new BoundingBox(x, y, x + width, y + height);

            // The first box computed becomes the canvas BBox, which ResolveHorizontal,
            // ResolveVertical and UpdateFlipHeight later divide by or read.
            if (this.canvas.BBox == null)
                this.canvas.BBox = bounds;

            return bounds;
        }
        
        /// <summary>
        /// Returns the viewBox as a box from (min-x, min-y) to (min-x + width, min-y + height), or
        /// null when the attribute is absent; the four items are read by position.
        /// </summary>
        public BoundingBox GetViewport() {
            ListAttribute viewBox = (ListAttribute)this[attributeNames.ViewBox];
            if (viewBox == null)
                return null;
            
            double x = this.ResolveHorizontal(viewBox.Items[0]);
            double y = this.ResolveVertical(viewBox.Items[1]);
            double width = this.ResolveHorizontal(viewBox.Items[2]);
            double height = this.ResolveVertical(viewBox.Items[3]);
            return new BoundingBox(x, y, x + width, y + height);
        }
        
        /// <summary>
        /// Resolves a reference attribute through the Definitions of the nearest TextScope,
        /// starting with the current node itself and walking up. Type 1 gives null at once; only
        /// types -2 and -7 are looked up, keyed by the attribute's string form, and a missing scope
        /// or entry also gives null.
        /// </summary>
        public Element2 FindDefinition(ValueAttribute reference) {
            if (reference.Type == 1)
                return null;
            Node scope = this.frame.node;
            while (scope != null && !(scope is TextScope))
                scope = scope.Parent;
            
            Element2 element = null;
            if (scope != null)
                if (reference.Type == -2 || reference.Type == -7)
                    ((TextScope)scope).Definitions.TryGetValue(reference.ToString(), out element);
            
            return element;
        }
        
        /// <summary>
        /// Sets up a viewport for the current element: the viewBox, or a box of the target's size
        /// at the origin when absent, becomes the frame bounds, and the preserveAspectRatio mapping
        /// onto target is appended.
        /// </summary>
        public void ApplyViewBox(BoundingBox target) {
            double x, y, width, height;

            ListAttribute viewBox = (ListAttribute)this[attributeNames.ViewBox];
            if (viewBox == null) {
                x = 0;
                y = 0;
                width = target.Width;
                height = target.Height;
            } else {
                x = this.ResolveHorizontal(viewBox.Items[0]);
                y = this.ResolveVertical(viewBox.Items[1]);
                width = this.ResolveHorizontal(viewBox.Items[2]);
                height = this.ResolveVertical(viewBox.Items[3]);
            }
            AffineMatrix viewBoxMatrix = this.GetViewBoxTransform(target, x, y, width, height);
            this.frame.bounds = new BoundingBox(x, y, x + width, y + height);
            // Nested viewports, with more than one saved frame, are also clipped to target in
            // flipped coordinates, taking at most one canvas save per frame.
            if (this.frames.Count > 1) {
                if (this.frame.clipId == -1)
                    this.frame.clipId = this.canvas.Save();
                
                ClipPath<double> gp = new ClipPath<double>();
                gp.Rect(target.Left, target.Bottom, target.Right, target.Top);
                ClipPath<double> s = new ClipPath<double>();

                gp.Apply<double>(s, this.transform);
                canvas.IntersectClip(s);
            }
            // The flip height is refreshed before the matrix is appended, so the FlipMapper's H
            // matches the canvas BBox when AppendTransform maps the matrix.
            this.UpdateFlipHeight();
            this.AppendTransform(viewBoxMatrix);
        }
        
        /// <summary>
        /// Builds the matrix that maps the box (x, y, width, height) into target by
        /// preserveAspectRatio. When item 1 has type 1 the axes scale independently: target Left 10
        /// and width 200 with x 5 and width 100 give scale 2 and offset 10 − 5 × 2 = 0. Otherwise
        /// one scale is used, the smaller ratio when item 2 has type 11 and the larger otherwise;
        /// an alignment code not listed leaves the matrix null.
        /// </summary>
        private AffineMatrix GetViewBoxTransform(BoundingBox target, double x, double y, double width, double height) {
            AffineMatrix matrix = null;
            ListAttribute ViewBox = (ListAttribute)this[attributeNames.PreserveAspectRatio];
            if (ViewBox.Items[1].Type == 1) {
                matrix = new AffineMatrix(target.Width / width, 0, 0, target.Height / height, target.Left - x * target.Width / width, target.Bottom - y * target.Height / height);
            } else {
                double scale;
                if (ViewBox.Items[2].Type == 11) {
                    scale = System.Math.Min(target.Width / width, target.Height / height);
                } else {
                    scale = System.Math.Max(target.Width / width, target.Height / height);
                }
                
                // The alignment code picks the anchor: 10, 7 and 4 put the box's right edge on
                // target.Right, 9, 6 and 3 centre it, 8, 5 and 2 put its left edge on target.Left;
                // vertically 10, 9 and 8 use target.Top, 7, 6 and 5 the middle, and 4, 3 and 2
                // target.Bottom.
                switch (ViewBox.Items[1].Type) {
                    case 10:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Right - scale * (x + width), target.Top - scale * (y + height));
                        break;
                    case 7:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Right - scale * (x + width), target.Bottom + target.Height / 2 - scale * (y + height / 2));
                        break;
                    case 4:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Right - scale * (x + width), target.Bottom - scale * y);
                        break;
                    case 9:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left + target.Width / 2 - scale * (x + width / 2), target.Top - scale * (y + height));
                        break;
                    case 6:
                        // Example: target 0..200 × 0..100, box 0 0 100 100 and scale 1 give
                        // offsets 100 − 50 = 50 and 50 − 50 = 0, centring the square.
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left + target.Width / 2 - scale * (x + width / 2), target.Bottom + target.Height / 2 - scale * (y + height / 2));
                        break;
                    case 3:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left + target.Width / 2 - scale * (x + width / 2), target.Bottom - scale * y);
                        break;
                    case 8:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left - scale * x, target.Top - scale * (y + height));
                        break;
                    case 5:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left - scale * x, target.Bottom + target.Height / 2 - scale * (y + height / 2));
                        break;
                    case 2:
                        matrix = new AffineMatrix(scale, 0, 0, scale, target.Left - scale * x, target.Bottom - scale * y);
                        break;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Draws an image element. The caller passes a cached PageSet or null; when null the image
        /// is loaded from href and handed back through the ref parameter, so a later call with the
        /// same variable skips loading. Nothing is drawn when href has type 1, or when the image is
        /// locked and the settings do not allow locked content.
        /// </summary>
        public void DrawImage(ref PageSet pageSet) {
            if (this[attributeNames.Href].Type == 1)
                return;

            string href = this[attributeNames.Href].ToString();

            if (pageSet == null) {
                Resource resource;
                try {
                    // data: URIs get an id from the document id plus the node's line and position,
                    // so the same inline image always gets the same id; other hrefs are numbered
                    // with the running imageCounter.
                    resource = href.StartsWith("data:")
                        ? Resource.Create(href, null, this.documentSource, string.Format("{0}#{1},{2}", this.documentSource.Id, frame.node.LineNumber, frame.node.LinePosition), this.resourceResolver)
                        : Resource.Create(href, null, this.documentSource, string.Format("{0}#{1}", this.documentSource.Id, this.imageCounter++), this.resourceResolver);
                } catch {
                    // A failed resource creation is logged and leaves resource null, which
                    // LoadPageSet then receives.
                    resource = null;
                    log.Warning(Publisher.Events.LogLevel.Warning, string.Format("Can not open image file {0}.", href), frame.node);
                }
                
                try {
                    pageSet = canvas.Context.Resources.LoadPageSet(resource, log, null);
                } catch {
                    log.Warning(Publisher.Events.LogLevel.Warning, string.Format("Can not open image file {0} - Invalid or Unsupported image format.", href), frame.node);
                    // On a load failure the set is loaded again with a null resource, so pageSet
                    // is still assigned for the code below.
                    pageSet = canvas.Context.Resources.LoadPageSet(null, log, null);
                }
            }

            if (pageSet.IsLocked && !svgSettings.RenderLockedContent)
                return;
            
            double x = this.ResolveHorizontal(this[attributeNames.X]);
            double y = this.ResolveVertical(this[attributeNames.Y]);
            double width = this.ResolveHorizontal(this[attributeNames.Width]);
            double height = this.ResolveVertical(this[attributeNames.Height]);
            BoundingBox imageBox = pageSet.Pages[0].BBox;
            // A width or height that resolves to NaN falls back to the size of the image's first
            // page.
            if (double.IsNaN(width))
                width = imageBox.Width;
            if (double.IsNaN(height))
                height = imageBox.Height;
            BoundingBox target = new BoundingBox(x, y, x + width, y + height);
            this.ApplyTransform();

            // Measurement reports only the target rectangle, after the element transform, and
            // returns before fill, clip and mask are applied.
            if (this.mode == RenderMode2.BBox) {
                ((IPathSink<double>)this).Rect(x, y, x + width, y + height);
                return;
            }
            
            PaintMode paintMode = PaintMode.StrokeAndFill;
            this.ApplyFill(ref paintMode);

            this.RenderClipPath();
            this.RenderMask();

            // The image's own box is fitted into the target with the element's
            // preserveAspectRatio, by the same rules as a viewBox.
            AffineMatrix imageMatrix = this.GetViewBoxTransform(target, imageBox.Left, imageBox.Bottom, imageBox.Width, imageBox.Height);
            if (this.frame.clipId == -1)
                this.frame.clipId = this.canvas.Save();
            ClipPath<double> clip = new ClipPath<double>();
            // The clip rectangle is taken before the image matrix is appended, so it bounds the
            // target in the element's coordinates rather than the image's.
            target = transform.TransformRect(target);
            clip.Rect(target.Left, target.Bottom, target.Right, target.Top);
            canvas.IntersectClip(clip);
            
            this.AppendTransform(imageMatrix);
            imageBox = transform.TransformRect(imageBox);
            // Opacity times fill-opacity; any value other than 1 makes a form filled with gray of
            // that value over the image box the canvas mask, so opacity 0.5 and fill-opacity 0.8
            // give a 0.4 gray mask.
            double opacity = GetNumber(attributeNames.Opacity, 1.0)*GetNumber(attributeNames.FillOpacity, 1.0);
            if(opacity != 1.0) {
                StateTrackingCanvas maskForm = canvas.Context.Forms.Add(imageBox);
                maskForm.SetFillColor(new ColorValue(SRgbColorSpace.Instance, new double[] {opacity, opacity, opacity}));
                maskForm.Rect(imageBox);
                maskForm.PaintPath(PaintMode.Fill);
                maskForm.FlatnessTolerance = opacity;
                canvas.State.Mask = maskForm;
            }
            // Only the first page of the set is drawn, into the flipped image box.
            canvas.DrawCanvasLayers(pageSet.Pages[0].Dest, imageBox);
        }
        
        /// <summary>
        /// Adds a link over the current element when it lies inside a LinkElement. Only the nearest
        /// LinkElement ancestor counts: the search stops there even when its Anchor is null. The
        /// current element is measured, optionally flipped, and turned into page geometry through
        /// the canvas matrix.
        /// </summary>
        public void AddLink(bool transformBounds) {
            if (this.mode != RenderMode2.Paint)
                return;
            
            for (Element2 ancestor = this.CurrentNode.Parent as Element2; ancestor != null; ancestor = ancestor.Parent as Element2) {
                if (ancestor is LinkElement) {
                    DrawingFactory target;
                    if ((target = ((LinkElement)ancestor).Anchor) != null) {
                        BoundingBox box = this.MeasureContent(false);
                        if (transformBounds)
                            box = this.TransformRect(box);
                        
                        IBoxGeometry area = this.Page.State.Ctm.Transform(box);
                        Link link = new Link(area, null, target, null);
                        this.Page.PathElements.Add(link);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Visits the RenderableDefinition children of each defs child of scope in order; other
        /// elements inside defs are skipped.
        /// </summary>
        public void RenderDefinitions(TextScope scope) {
            foreach (Element2 child in scope.Children) {
                if (child.Name.Equals(attributeNames.DefsElement)) {
                    foreach (Element2 definition in child.Children) {
                        var renderable = definition as RenderableDefinition;
                        if (renderable != null)
                            renderable.Accept(this);
                    }
                }
            }
        }

        /// <summary>
        /// Visits only the ContainerElement children of the current node; other child kinds are
        /// skipped.
        /// </summary>
        public void RenderCurrentChildren() {
            foreach (Element2 child in this.frame.node.Children) {
                var container = child as ContainerElement;
                if (container != null)
                    container.Accept(this);
            }
        }
        
        /// <summary>
        /// Feeds a shape effect's geometry according to the mode. Paint builds a ClipPath with this
        /// context as mapper and draws it in one call with paintMode.
        /// </summary>
        public void RenderWithMode(IEffectHost<LengthAttribute> effect, PaintMode paintMode) {
            IValueMapper<double, double> savedMapper;
            switch (this.mode) {
                case RenderMode2.Paint:
                    ClipPath<double> path = new ClipPath<double>();
                    effect.Apply<double>(path, this);
                    this.canvas.CurrentLayer.DrawPath(path, paintMode);
                    break;
                // The other modes send the effect's segments into this context's own path
                // overrides, with Mapper replaced by UnitMapper or defaultMapper for the call and
                // restored afterwards.
                case RenderMode2.CollectPath:
                    savedMapper = this.Mapper;
                    this.Mapper = UnitMapper.Instance;
                    effect.Apply<double>(this, this);
                    this.Mapper = savedMapper;
                    break;
                default:
                    savedMapper = this.Mapper;
                    this.Mapper = this.defaultMapper;
                    effect.Apply<double>(this, this);
                    this.Mapper = savedMapper;
                    break;
            }
        }
        
        /// <summary>
        /// Draws text only in Paint mode; in any other mode the call does nothing, unlike DrawText,
        /// which also draws while collecting paths and building clips.
        /// </summary>
        public void DrawTextIfPainting(TextRange range, AffineMatrix matrix, Justification justification, PaintMode paintMode) {
            switch (this.mode) {
                case RenderMode2.Paint:
                    this.canvas.DrawText(range, matrix, justification, paintMode);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a unitless number such as an opacity; reference is what a percentage resolves
        /// against, 1.0 for opacities and NaN for the miter limit.
        /// </summary>
        private double GetNumber(AttributeKey key, double reference) {
            return ((LengthAttribute)this[key]).GetLength(AttributeKind.None, null, reference);
        }
        
        /// <summary>
        /// Resolves a horizontal length. Values with a unit other than 0 and percent are rescaled
        /// by current bounds width over canvas BBox width: with bounds 100 wide and a canvas 200
        /// wide, a resolved 10 becomes 5. Unitless and percent values are returned as resolved.
        /// </summary>
        private double ResolveHorizontal(ValueAttribute value) {
            double length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, CoordinateType.Width);
            return value is NumberAttribute && (value as NumberAttribute).Unit != 0 && (value as NumberAttribute).Unit != AttributeKind.Percent ? length * this.CurrentBounds.Width / this.canvas.BBox.Width : length;
        }
        
        /// <summary>
        /// Vertical counterpart of ResolveHorizontal, using heights.
        /// </summary>
        private double ResolveVertical(ValueAttribute value) {
            double length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, CoordinateType.Height);
            return value is NumberAttribute && (value as NumberAttribute).Unit != 0 && (value as NumberAttribute).Unit != AttributeKind.Percent ? length * this.CurrentBounds.Height / this.canvas.BBox.Height : length;
        }
        
        /// <summary>
        /// Returns defaultValue when the key is absent. A percentage resolves against reference, so
        /// gradient and form code can pass the width or height of their own box; any other value
        /// resolves through this viewport with the Width coordinate type, whatever the axis of the
        /// key.
        /// </summary>
        public double GetLength(AttributeKey key, double reference, double defaultValue) {
            ValueAttribute value;
            if ((value = this.frame.node.Attributes.Get(key)) != null) {
                if (value is NumberAttribute && ((NumberAttribute)value).Unit == AttributeKind.Percent)
                    return ((LengthAttribute)value).GetLength(AttributeKind.None, null, reference);
                return ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, CoordinateType.Width);
            } else {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// Same rules for an attribute value already in hand; null gives defaultValue.
        /// </summary>
        public double GetLength(LengthAttribute value, double reference, double defaultValue) {
            if (value != null) {
                if (value is NumberAttribute && ((NumberAttribute)value).Unit == AttributeKind.Percent)
                    return value.GetLength(AttributeKind.None, null, reference);
                return value.GetLength(AttributeKind.Scale, this, CoordinateType.Width);
            } else {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// Resolves an attribute through the base class's MapMoveTo overload; the helpers below do
        /// the same with MapLineTo, MapCurveTo, MapArcTo and MapQuadTo.
        /// </summary>
        public double GetTransformedX(AttributeKey key) {
            return this.MapMoveTo((LengthAttribute)this[key]);
        }
        
        public double GetTransformedY(AttributeKey key) {
            return this.MapLineTo((LengthAttribute)this[key]);
        }
        
        public double GetTransformedWidth(AttributeKey key) {
            return this.MapCurveTo((LengthAttribute)this[key]);
        }
        
        public double GetTransformedHeight(AttributeKey key) {
            return this.MapArcTo((LengthAttribute)this[key]);
        }
        
        public double GetStrokeWidth(AttributeKey key) {
            return this.MapQuadTo((LengthAttribute)this[key]);
        }
        
        /// <summary>
        /// Maps a point through the flip transform only; the frame matrix is not applied.
        /// </summary>
        public Vector TransformPoint(double x, double y) {
            return new Vector(this.transform.MapMoveTo(x), this.transform.MapLineTo(y));
        }
        
        public BoundingBox TransformRect(BoundingBox box) {
            return this.transform.TransformRect(box);
        }
        
        /// <summary>
        /// Sets the canvas stroke from the current element; outside Paint, or when paintMode lacks
        /// the Stroke bit, nothing happens. A missing paint or a zero width clears the Stroke bit,
        /// so the caller draws without a stroke.
        /// </summary>
        public void ApplyStroke(ref PaintMode paintMode) {
            if (this.mode != RenderMode2.Paint)
                return;
            if ((paintMode & PaintMode.Stroke) == 0)
                return;
            
            ColorValue color = this.GetPaintColor(this.attributeNames.Stroke, this.attributeNames.StrokeOpacity);
            if (color == null) {
                paintMode &= ~PaintMode.Stroke;
                return;
            }
            
            this.canvas.SetStrokeColor(color);
            
            double scale = 1.0;
            NumberAttribute strokeWidth;
            // After content units were scaled, an absent stroke-width or one with a unit other
            // than 0 and percent is divided by the device scale: (1, 1) through a matrix scaling
            // both axes by 100 gives (100, 100), √((10000 + 10000) / 2) = 100 and a factor of
            // 0.01.
            if (this.contentUnitsScaled && (this.frame.node.Attributes.Get(attributeNames.StrokeWidth) == null || (strokeWidth = (this.frame.node.Attributes[attributeNames.StrokeWidth] as NumberAttribute)).Unit != 0 && strokeWidth.Unit != AttributeKind.Percent)) {
                double x = 1;
                double y = 1;
                this.canvas.State.DeviceMatrix.TransformDistance(ref x, ref y);
                scale = 1 / System.Math.Sqrt(x * x / 2 + y * y / 2);
            }
            double lineWidth = scale * System.Math.Abs(this.GetStrokeWidth(attributeNames.StrokeWidth));
            if (lineWidth == 0) {
                paintMode &= ~PaintMode.Stroke;
                return;
            }
            this.canvas.SetLineWidth(lineWidth);
            
            // The miter limit is capped at 20.
            this.canvas.SetMiterLimit(System.Math.Min(this.GetNumber(attributeNames.StrokeMiterlimit, double.NaN), 20));
            
            ValueAttribute dashes = this[attributeNames.StrokeDasharray];
            // A dash list becomes a pattern with one extra slot: the mapped dash lengths followed
            // by the dash offset, so three dash values give a four-element array ending in the
            // offset.
            if (dashes.Type != 1) {
                ValueAttribute[] items = (dashes as ListAttribute).Items.ToArray();
                double[] pattern = new double[items.Length + 1];
                int i = 0;
                for(; i < items.Length; i++)
                    pattern[i] = this.MapQuadTo(items[i] as NumberAttribute);
                pattern[i] = this.GetStrokeWidth(this.attributeNames.StrokeDashoffset);
                this.canvas.SetDashArray(new DashArray(pattern));
            } else {
                this.canvas.SetDashArray(new DashArray((double[])null));
            }
            
            // stroke-linecap codes 1, 2 and 3 select Butt, Round and Square through SetLineJoin;
            // any other code leaves the canvas setting as it was.
            switch (this[attributeNames.StrokeLinecap].Type) {
                case 1:
                    this.canvas.SetLineJoin(LineCap2.Butt);
                    break;
                case 2:
                    this.canvas.SetLineJoin(LineCap2.Round);
                    break;
                case 3:
                    this.canvas.SetLineJoin(LineCap2.Square);
                    break;
            }
            
            // stroke-linejoin codes 1, 2 and 3 select Miter, Round and Bevel through SetLineCap;
            // other codes leave the canvas setting as it was.
            switch (this[attributeNames.StrokeLinejoin].Type) {
                case 1:
                    this.canvas.SetLineCap(LineJoin2.Miter);
                    break;
                case 2:
                    this.canvas.SetLineCap(LineJoin2.Round);
                    break;
                case 3:
                    this.canvas.SetLineCap(LineJoin2.Bevel);
                    break;
            }
        }
        
        /// <summary>
        /// Sets the canvas fill color in Paint mode when paintMode includes Fill; a paint that
        /// resolves to null clears the Fill bit instead.
        /// </summary>
        public void ApplyFill(ref PaintMode paintMode) {
            if (this.mode != RenderMode2.Paint)
                return;
            if ((paintMode & PaintMode.Fill) == 0)
                return;
            
            ColorValue color = this.GetPaintColor(this.attributeNames.Fill, this.attributeNames.FillOpacity);
            if (color == null) {
                paintMode &= ~PaintMode.Fill;
                return;
            }
            this.canvas.SetFillColor(color);
        }
        
        /// <summary>
        /// Resolves a paint attribute to a canvas color, or null when the element is not to be
        /// painted with it; a missing value or type 1 gives null.
        /// </summary>
        private ColorValue GetPaintColor(AttributeKey paintKey, AttributeKey opacityKey) {
            ValueAttribute paint = this[paintKey];
            if (paint == null || paint.Type == 1)
                return null;
            
            // Type -5 holds a fallback paint and an ICC color. When the color's name has a profile
            // URI in colorSpaceReferences and the profile loads, its components form the color;
            // otherwise item 0 is used as the paint.
            if( paint.Type == -5) {
                IccColorAttribute iccColor = (paint as ListAttribute).Items[1] as IccColorAttribute;
                if(iccColor != null && colorSpaceReferences.TryGetValue(iccColor.Name.ToString(), out string profileUri)) {
                    ICCBased colorSpace;
                    if(!iccProfiles.TryGetValue(profileUri, out colorSpace)) {
                        try {
                            // Only a WebException is caught; the color space then stays null and
                            // the fallback paint applies.
                            colorSpace = new ICCBased(Resource.Create(profileUri, null, this.documentSource, string.Format("{0}#{1}", this.documentSource.Id, this.imageCounter++), this.resourceResolver), iccColor.Components.Count);
                            iccProfiles[profileUri] = colorSpace;
                        } catch(System.Net.WebException) {
                        }
                    }
                    if(colorSpace != null)
                        return new ColorValue(colorSpace, iccColor.Components.ToArray());
                }
                paint = (paint as ListAttribute).Items[0];
            }
            if (paint == null)
                return null;
            // References go to a definition: token 3048 builds a non-radial gradient, 4263 a
            // radial one and 3980 a pattern; an unresolved reference or any other element gives
            // null.
            if (paint.Type == -2 || paint.Type == -7) {
                Element2 element = this.FindDefinition(paint);
                if (element != null) {
                    switch (element.Name.LocalName.TokenId) {
                        case 3048:
                            return this.CreateGradientColor(element, opacityKey, false);
                        case 4263:
                            return this.CreateGradientColor(element, opacityKey, true);
                        case 3980:
                            return this.CreatePatternColor(element, opacityKey);
                    }
                }
                return null;
            } else {
                // A plain color gets opacity times the specific opacity: 0.5 and 0.5 give 0.25.
                return ((ColorAttribute)paint).Color.WithOpacity(this.GetNumber(attributeNames.Opacity, 1.0) * this.GetNumber(opacityKey, 1.0));
            }
        }
        
        /// <summary>
        /// Renders a pattern into an offscreen form and returns a color that tiles it. Begin makes
        /// the pattern the current frame, so the attribute reads below refer to it; a pattern whose
        /// href is a reference returns the referenced paint and renders none of its own children.
        /// </summary>
        private ColorValue CreatePatternColor(Element2 element, AttributeKey opacityKey) {
            this.Begin(element);
            if (this[attributeNames.Href].Type == -2 || this[attributeNames.Href].Type == -7){
                ColorValue referenced = this.GetPaintColor(attributeNames.Href, opacityKey);
                this.End(element);
                return referenced;
            }
            
            // BeginOffscreenForm replaces this.canvas with a new form; the original is kept here
            // and put back only after the form has been wrapped in the pattern color space.
            StateTrackingCanvas savedCanvas = this.canvas;
            this.BeginOffscreenForm(1, attributeNames.PatternUnits, attributeNames.PatternContentUnits);
            this.RenderCurrentChildren();
            // Cleared so stroke compensation does not carry over to elements painted after the
            // pattern.
            this.contentUnitsScaled = false;
            AffineMatrix patternMatrix;
            patternMatrix = this.GetTransformMatrix(this[attributeNames.PatternTransform]);
            patternMatrix = transform.MapMatrix(patternMatrix);
            // End runs while this.canvas is still the form, so its restore applies to the form;
            // the painted element's frame then gets a save on the original canvas if it has none.
            this.End(element);
                
            if(frame.clipId == -1)
                frame.clipId = savedCanvas.Save();
            
            // The pattern transform, mapped through the flip, is multiplied by the original
            // canvas's current matrix.
            PatternColorSpace pattern = new PatternColorSpace(canvas, canvas.BBox, PatternColorSpace.PatternTiling.Tile, patternMatrix.Multiply(savedCanvas.State.Ctm));
            ColorValue color = new ColorValue(GetNumber(opacityKey, 1.0), pattern, (double[])null);
            this.canvas = savedCanvas;
            return color;
        }
        
        /// <summary>
        /// Builds a gradient color for the painted element. A referenced gradient first gives this
        /// element, permanently, each attribute it lacks except id and, when it has no stop child,
        /// all of the referenced children; a referenced pattern returns the pattern color instead.
        /// </summary>
        private ColorValue CreateGradientColor(Element2 element, AttributeKey opacityKey, bool radial) {
            this.Begin(element);
            if (this[attributeNames.Href].Type == -2 || this[attributeNames.Href].Type == -7){
                Element2 referenced = this.FindDefinition(this[attributeNames.Href]);
                if (referenced != null) {
                    switch(referenced.Name.LocalName.TokenId) {
                        case 3048:
                        case 4263:
                            foreach (var attribute in referenced.Attributes) {
                                if((object)attribute.Key != (object)attributeNames.Id && element.Attributes.Get(attribute.Key) == null)
                                    element.Attributes[attribute.Key] = attribute.Value;
                            }
                            if (element.FindChild(attributeNames.StopElement) == null) {
                                foreach (var child in referenced.Children)
                                    element.Children.Add(child);
                            }
                            break;
                        case 3980:
                            ColorValue patternColor = this.GetPaintColor(attributeNames.Href, opacityKey);
                            this.End(element);
                            return patternColor;
                    }
                }
            }

            // spreadMethod code 3 repeats, 2 reflects, anything else pads.
            ColorValue2.ShadingKind spread = ColorValue2.ShadingKind.Pad;
            switch (this[attributeNames.SpreadMethod].Type) {
                case 3:
                    spread = ColorValue2.ShadingKind.Repeat;
                    break;
                case 2:
                    spread = ColorValue2.ShadingKind.Reflect;
                    break;
            }
            ColorTriple start;
            ColorTriple end;
            BoundingBox box;
            AffineMatrix matrix = radial ? this.GetRadialGeometry(out start, out end, out box) : this.GetLinearGeometry(out start, out end, out box);
            // A zero scale in the geometry matrix closes the frame and returns null, so the caller
            // clears its paint bit.
            if (matrix.ScaleX == 0 || matrix.ScaleY == 0) {
                End(element);
                return null;
            }
            StitchingFunction function = new StitchingFunction(start, end, spread, (IEnumerable<ColorStop>)null, canvas.State.Ctm.Multiply(matrix));
            double minOffset = double.PositiveInfinity;
            ColorValue minColor =null;
            double maxOffset = double.NegativeInfinity;
            ColorValue maxColor = null;
            TagMap<double, List<ColorValue>> stops = new TagMap<double, List<ColorValue>>();
            // Each child is read as a stop. The first stop with the smallest offset and the last
            // with the largest are kept, by strict versus non-strict comparison, and colors at
            // equal offsets are grouped in order.
            foreach(GradientStopElement stop in element.Children) {
                double offset = stop.GetOffset();
                ColorValue stopColor = stop.GetColor();

                if(minOffset > offset) {
                    minOffset = offset;
                    minColor = stopColor;
                }
                if(maxOffset <= offset) {
                    maxOffset = offset;
                    maxColor = stopColor;
                }
                List<ColorValue> colors;
                if(!stops.TryGetValue(offset, out colors))
                    stops.Add(offset, colors = new List<ColorValue>());
                colors.Add(stopColor);
            }
            // Stops that do not reach the ends are extended: stops at 0.2 red and 0.8 blue add
            // uniform stops of red at 0 and blue at 1.
            if(minOffset > 0)
                function.AddUniformStop(0.0, minColor);
            if(maxOffset < 1.0)
                function.AddUniformStop(1.0, maxColor);
            // Each offset passes its first and last color, so stops at 0.5, red then blue, make a
            // hard edge there; any stops between them at that offset are not used.
            foreach(var entry in stops)
                function.AddStop(entry.Key, entry.Value[0], entry.Value[entry.Value.Count - 1]);
            
            this.End(element);
            ColorValue2 gradient = new ColorValue2(function, this.GetNumber(opacityKey, 1.0));
            
            // After End the frame is the painted element's again; its bounds, flipped and taken
            // through the canvas matrix, give the area the gradient color is created for.
            return gradient.CreateColor(this.canvas.State.Ctm.Transform(this.transform.TransformRect(this.frame.bounds)) , IdentityColor);
        }
        
        private static ColorValue IdentityColor(ColorValue color) {
            return color;
        }
        
        /// <summary>
        /// Linear gradient geometry. With gradientUnits type 2 the box is a square of the reference
        /// length and matrix maps it onto the content measured from the frame below the gradient;
        /// otherwise the box is the inherited frame bounds. By default x runs from 0 to the full
        /// box width at y 0.
        /// </summary>
        protected AffineMatrix GetLinearGeometry(out ColorTriple a, out ColorTriple end, out BoundingBox box) {
            AffineMatrix matrix = AffineMatrix.Identity;
            
            if (this[attributeNames.GradientUnits].Type == 2) {
                double size = this.GetReferenceLength(AttributeKind.None, AttributeKind.Scale, CoordinateType.Width);
                box = new BoundingBox(0, 0, size, size);
                matrix = AffineMatrix.FromRects(box, this.MeasureContent(true));
            } else {
                box = this.frame.bounds;
            }
            
            matrix = matrix.Multiply(GetTransformMatrix(this[attributeNames.GradientTransform]));
            double x1 = this.GetLength(attributeNames.X1, box.Width, 0);
            double x2 = this.GetLength(attributeNames.X2, box.Width, box.Width);
            double y1 = this.GetLength(attributeNames.Y1, box.Height, 0);
            double y2 = this.GetLength(attributeNames.Y2, box.Height, 0);
            // Points are mirrored as y' = 1 − y with x unchanged, so y1 = 0 becomes 1.
            AffineMatrix flip = new AffineMatrix(1, 0, 0, -1, 0, 1);
            a = new ColorTriple(flip.Transform(x1, y1));
            end = new ColorTriple(flip.Transform(x2, y2));
            return this.transform.MapMatrixScaled(matrix, 1);
        }
        
        /// <summary>
        /// Radial gradient geometry with the same box and matrix rules as the linear case. The
        /// centre defaults to the box middle, the focus to the centre, and r to half the normalized
        /// diagonal, which a percentage r also resolves against.
        /// </summary>
        protected AffineMatrix GetRadialGeometry(out ColorTriple a, out ColorTriple end, out BoundingBox box) {
            AffineMatrix matrix = AffineMatrix.Identity;
            if (this[attributeNames.GradientUnits].Type == 2) {
                double size = this.GetReferenceLength(AttributeKind.None, AttributeKind.Scale, CoordinateType.Width);
                box = new BoundingBox(0, 0, size, size);
                matrix = AffineMatrix.FromRects(box, this.MeasureContent(true));
            } else {
                box = this.frame.bounds;
            }
            matrix = matrix.Multiply(GetTransformMatrix(this[attributeNames.GradientTransform]));
            double cx = this.GetLength(attributeNames.Cx, box.Width, box.Width/2);
            double fx = this.GetLength(attributeNames.Fx, box.Width, cx);
            double cy = this.GetLength(attributeNames.Cy, box.Height, box.Height/2);
            double fy = this.GetLength(attributeNames.Fy, box.Height, cy);
            double radius = this.GetLength(attributeNames.R, System.Math.Sqrt((box.Width * box.Width + box.Height * box.Height) / 2), System.Math.Sqrt((box.Width * box.Width + box.Height * box.Height) / 2) / 2);
            double distance = System.Math.Sqrt((fx - cx) * (fx - cx) + (fy - cy) * (fy - cy));
            // A focus outside the circle is pulled to 98% of the radius along its direction:
            // centre (50, 50), r 10 and focus (70, 50) give distance 20 and fx = 50 + 20 × 0.98 ×
            // 10 / 20 = 59.8.
            if (distance > radius) {
                fx = cx + (fx - cx) * 0.98 * radius / distance;
                fy = cy + (fy - cy) * 0.98 * radius / distance;
            }
            AffineMatrix flip = new AffineMatrix(1, 0, 0, -1, 0, 1);
            flip.Transform(ref cx, ref cy);
            flip.Transform(ref fx, ref fy);
            // The start circle is the focus with radius 0, the end circle the centre with radius
            // r.
            a = new ColorTriple(fx, fy, 0);
            end = new ColorTriple(cx, cy, radius);
            return this.transform.MapMatrixScaled(matrix, 1);
        }
        
        /// <summary>
        /// Clips to box mapped through the flip, saving the canvas once per frame so End removes
        /// the clip.
        /// </summary>
        public void IntersectClip(BoundingBox box) {
            if (this.frame.clipId == -1)
                frame.clipId = this.canvas.Save();
            ClipPath<double> g = new ClipPath<double>();
            box = transform.TransformRect(box);
            g.Rect(box.Left, box.Bottom, box.Right, box.Top);
            canvas.IntersectClip(g);
        }
        
        /// <summary>
        /// Applies the current element's clip-path in Paint mode. While the clip element's children
        /// are visited the mode is BuildClip, so their path calls land in clipPath, fill and stroke
        /// setup is skipped, and AppendTransform grows the frame matrix instead of changing the
        /// canvas.
        /// </summary>
        public void RenderClipPath() {
            if (this.mode != RenderMode2.Paint)
                return;
            
            this.clipPath = new ClipPath<double>();
            RenderMode2 savedMode = this.mode;
            this.mode = RenderMode2.BuildClip;
            
            Element2 clipElement = this.FindDefinition(this[attributeNames.ClipPath]);
            // Only a definition with token id 874 is used; anything else leaves clipPath empty.
            if (clipElement != null && clipElement.Name.LocalName.TokenId == 874) {
                this.Begin(clipElement);
                this.ApplyContentUnits(attributeNames.ClipPathUnits);
                this.ApplyTransform();
                this.RenderCurrentChildren();
                // When clip-rule or fill-rule of the clip element has type 2, EndPath is called
                // once more after all children.
                if (this[attributeNames.ClipRule].Type == 2 || this[attributeNames.FillRule].Type == 2)
                    this.clipPath.EndPath();
                End(clipElement);
            }
            
            this.mode = savedMode;
            // An empty path applies no clip at all; otherwise the finished path is flipped and
            // intersected, with one save per frame.
            if (!this.clipPath.IsEmpty) {
                this.clipPath.Finish();
                if(this.frame.clipId == -1)
                    this.frame.clipId = this.canvas.Save();
                ClipPath<double> s = new ClipPath<double>();
                this.clipPath.Apply<double>(s, this.transform);
                this.canvas.IntersectClip(s);
            }
            this.clipPath = null;
        }
        
        /// <summary>
        /// Renders the current element's mask into an offscreen form and sets it as the canvas
        /// mask, passing 1.2 as the default region scale; the form is this.canvas while the
        /// children render and the original is restored afterwards.
        /// </summary>
        public void RenderMask() {
            if (this.mode != RenderMode2.Paint)
                return;
            Element2 maskElement = this.FindDefinition(this[attributeNames.Mask]);
            if (maskElement == null)
                return;
            StateTrackingCanvas savedCanvas = this.canvas;
            this.Begin(maskElement);
            this.BeginOffscreenForm(1.2, attributeNames.MaskUnits, attributeNames.MaskContentUnits);
            this.RenderCurrentChildren();
            this.contentUnitsScaled = false;
            this.End(maskElement);
            // The mask is set only after the painted element's frame has a save on the original
            // canvas that End restores to.
            if(frame.clipId == -1)
                frame.clipId = savedCanvas.Save();
            savedCanvas.State.Mask = canvas;
            this.canvas = savedCanvas;
        }
        
        /// <summary>
        /// Creates an offscreen form for a pattern or mask, makes it this.canvas and sets the frame
        /// bounds to the content viewport. With units of type 1 lengths resolve against the frame
        /// bounds; otherwise they are fractions of the measured content box, so content 100 × 50 at
        /// (10, 20), scale 1.2 and no attributes give x 10, y 20, width 120 and height 60.
        /// </summary>
        private void BeginOffscreenForm(double scale, CssAttributeParser unitsKey, CssAttributeParser contentUnitsKey) {
            double x;
            double y;
            double width;
            double height;
            
            if (this[unitsKey].Type == 1) {
                x = this.GetLength(attributeNames.X, this.frame.bounds.Width, 0);
                width = this.GetLength(attributeNames.Width, this.frame.bounds.Width, scale * this.frame.bounds.Width);
                y = this.GetLength(attributeNames.Y, this.frame.bounds.Height, 0);
                height = this.GetLength(attributeNames.Height, this.frame.bounds.Height, scale * this.frame.bounds.Height);
            } else {
                BoundingBox content = this.MeasureContent(true);
                x = this.GetLength(attributeNames.X, 1, 0) * content.Width + content.Left;
                width = this.GetLength(attributeNames.Width, 1, scale) * content.Width;
                y = this.GetLength(attributeNames.Y, 1, 0) * content.Height + content.Bottom;
                height = this.GetLength(attributeNames.Height, 1, scale) * content.Height;
            }
            
            // The form's box is the region mapped through Mapper.
            this.canvas = this.canvas.Context.Forms.Add(new BoundingBox(this.Mapper.MapMoveTo(x), this.Mapper.MapLineTo(y), this.Mapper.MapMoveTo(x + width), this.Mapper.MapLineTo(y + height)));
            BoundingBox viewport = this.GetViewport();
            
            if (viewport == null) {
                // Without a viewBox, content units of type 2 map a reference square onto the
                // content and set contentUnitsScaled; otherwise scale 1, as CreatePatternColor
                // passes, shifts the form by (x, −y) with a viewport at the origin, and other
                // scales keep the region as viewport.
                if (this[contentUnitsKey].Type == 2) {
                    double size = this.GetReferenceLength(AttributeKind.None, AttributeKind.Scale, CoordinateType.Width);
                    viewport = new BoundingBox(0, 0, size, size);
                    this.ApplyContentUnits(contentUnitsKey);
                    this.contentUnitsScaled = true;
                } else {
                    if (scale == 1.0) {
                        this.canvas.ConcatTransform(new AffineMatrix(1, 0, 0, 1, x, -y));
                        viewport = new BoundingBox(0, 0, width, height);
                    } else {
                        viewport = new BoundingBox(x, y, x + width, y + height);
                    }
                }
            } else {
                // With a viewBox, the viewBox is mapped onto the region rectangle.
                this.AppendTransform(AffineMatrix.FromRects(viewport, new BoundingBox(x, y, x + width, y + height)));
            }
            this.frame.bounds = viewport;
        }

        /// <summary>
        /// Draws the current path element's markers in Paint mode; the node is cast to PathElement
        /// once any marker is found.
        /// </summary>
        public void RenderAnimations() {
            if (mode != RenderMode2.Paint)
                return;

            MarkerElement startMarker = FindDefinition(this[attributeNames.MarkerStart]) as MarkerElement;
            MarkerElement midMarker = FindDefinition(this[attributeNames.MarkerMid]) as MarkerElement;
            MarkerElement endMarker = FindDefinition(this[attributeNames.MarkerEnd]) as MarkerElement;

            if (startMarker != null || midMarker != null || endMarker != null) {
                IValueMapper<double, double> savedMapper = Mapper;
                // Marker initialisation and vertex extraction run under UnitMapper instead of the
                // flip mapper, which is restored before drawing.
                Mapper = UnitMapper.Instance;
                if(startMarker != null) startMarker.Initialize(this);
                if(midMarker != null) midMarker.Initialize(this);
                if(endMarker != null) endMarker.Initialize(this);

                var vertices = new PathVertex.Sequence((CurrentNode as PathElement).PathData, this);
                Mapper = savedMapper;

                foreach (PathVertex vertex in vertices.Items) {
                    // A vertex with only an outgoing angle gets the start marker, one with both
                    // angles the mid marker, one with only an incoming angle the end marker; a
                    // vertex with neither gets none.
                    if (!vertex.IncomingAngle.HasValue && vertex.OutgoingAngle.HasValue && startMarker != null) {
                        startMarker.Vertex = vertex;
                        startMarker.Draw(this, MarkerElement.Type.Start);
                    }

                    if (vertex.IncomingAngle.HasValue && vertex.OutgoingAngle.HasValue && midMarker != null) {
                        midMarker.Vertex = vertex;
                        midMarker.Draw(this, MarkerElement.Type.Mid);
                    }

                    if (vertex.IncomingAngle.HasValue && !vertex.OutgoingAngle.HasValue && endMarker != null) {
                        endMarker.Vertex = vertex;
                        endMarker.Draw(this, MarkerElement.Type.End);
                    }
                }
            }
        }

        public void ApplyTransform() {
            AffineMatrix matrix = this.GetTransformMatrix(this[attributeNames.Transform]);
            this.AppendTransform(matrix);
        }
        
        /// <summary>
        /// Appends the transform attribute combined with a translation by x and y, which resolve
        /// against the frame bounds; a result that AffineMatrix.IsTrivial accepts is not appended.
        /// </summary>
        public void ApplyOffset() {
            double x = this.GetLength(attributeNames.X, this.frame.bounds.Width, 0);
            double y = this.GetLength(attributeNames.Y, this.frame.bounds.Height, 0);
            AffineMatrix matrix;
            matrix = this.GetTransformMatrix(this[attributeNames.Transform]);
            if (!AffineMatrix.IsTrivial(matrix = matrix.Multiply(1, 0, 0, 1, x, y)))
                this.AppendTransform(matrix);
        }
        
        /// <summary>
        /// For units of type 2, measures the parent's content, makes the frame bounds a square of
        /// the reference length S at the origin and maps it onto the content, so a 100 × 50 box
        /// scales x by 100 / S and y by 50 / S; other types change nothing.
        /// </summary>
        private void ApplyContentUnits(CssAttributeParser unitsKey) {
            if (this[unitsKey].Type == 2) {
                BoundingBox content = this.MeasureContent(true);
                double size = this.GetReferenceLength(AttributeKind.None, AttributeKind.Scale, CoordinateType.Width);
                this.frame.bounds = new BoundingBox(0, 0, size, size);
                this.AppendTransform(AffineMatrix.FromRects(this.frame.bounds, content));
            }
        }
        
        /// <summary>
        /// Adds matrix to the current coordinate system as the mode needs; identity is ignored.
        /// Paint saves the canvas once per frame and concatenates the flipped matrix, so End undoes
        /// it.
        /// </summary>
        public void AppendTransform(AffineMatrix matrix) {
            if (AffineMatrix.IsIdentity(matrix))
                return;
            switch (this.mode) {
                case RenderMode2.Paint:
                    if (this.frame.clipId == -1)
                        this.frame.clipId = this.canvas.Save();
                    this.canvas.ConcatTransform(this.transform.MapMatrix(matrix));
                    break;
                // BBox accumulates into the frame matrix unless the frame just below has
                // isMeasuring set.
                case RenderMode2.BBox:
                    if (this.frames.Count > 0 && !this.frames.Peek().isMeasuring)
                        this.frame.matrix = this.frame.matrix.Multiply(matrix);
                    break;
                // CollectPath and BuildClip accumulate into the frame matrix, which Begin copied
                // and End discards.
                default:
                    this.frame.matrix = this.frame.matrix.Multiply(matrix);
                    break;
            }
        }
        
        /// <summary>
        /// Composes a transform list left to right through Multiply; a non-list value gives
        /// identity, and an entry with an unknown type or unusable argument count is skipped.
        /// Offsets resolve as lengths against width and height, angles in radians.
        /// </summary>
        public AffineMatrix GetTransformMatrix(ValueAttribute value) {
            ListAttribute functions = value as ListAttribute;
            AffineMatrix result = AffineMatrix.Identity;
            
            if (functions == null)
                return result;
            
            for( int i = 0; i < functions.Items.Count; i++) {
                var function = (functions.Items[i] as FunctionList.Function);
                switch(function.FunctionType) {
                    case 1: { // matrix
                            if(function.Arguments.Items.Count != 6)
                                break;
                            result = result.Multiply(function[0].Number, function[1].Number, function[2].Number, function[3].Number, function[4].GetLength(AttributeKind.Scale, this, CoordinateType.Width), function[5].GetLength(AttributeKind.Scale, this, CoordinateType.Height));
                            break;
                        }
                    case 2: { // translate
                            if(function.Arguments.Items.Count < 1)
                                break;
                            // translate with one argument uses 0 for y; scale with one argument
                            // uses it for both axes.
                            result = result.Multiply(1, 0, 0, 1, function[0].GetLength(AttributeKind.Scale, this, CoordinateType.Width), function.Arguments.Items.Count > 1 ? function[1].GetLength(AttributeKind.Scale, this, CoordinateType.Height) : 0);
                            break;
                        }
                    case 3: { // scale
                            if(function.Arguments.Items.Count < 1)
                                break;
                            result = result.Multiply(function[0].Number, 0, 0, function.Arguments.Items.Count > 1 ? function[1].Number : function[0].Number, 0, 0);
                            break;
                        }
                    case 4: { // rotate
                            if(function.Arguments.Items.Count < 1)
                                break;
                            double angle = function[0].GetLength(AttributeKind.Radian, this, CoordinateType.Angle);
                            // With three arguments the rotation turns about (x, y): an angle of
                            // π/2 about (10, 0) gives offsets 10 × (1 − 0) + 0 = 10 and −10 × 1 +
                            // 0 = −10, keeping (10, 0) fixed; other counts rotate about the
                            // origin.
                            if(function.Arguments.Items.Count==3) {
                                double x = function[1].GetLength(AttributeKind.Scale, this, CoordinateType.Width);
                                double y = function[2].GetLength(AttributeKind.Scale, this, CoordinateType.Height);
                                result = result.Multiply(System.Math.Cos(angle), System.Math.Sin(angle), -System.Math.Sin(angle), System.Math.Cos(angle), x * (1-System.Math.Cos(angle)) + y * System.Math.Sin(angle), -x * System.Math.Sin(angle) + y * (1-System.Math.Cos(angle)));
                            } else {
                                result = result.Multiply(System.Math.Cos(angle), System.Math.Sin(angle), -System.Math.Sin(angle), System.Math.Cos(angle), 0, 0);
                            }
                            break;
                        }
                    case 5: { // skewX
                            if(function.Arguments.Items.Count < 1)
                                break;
                            // skewX and skewY use the tangent of the angle as shear factor.
                            result = result.Multiply(1, 0, System.Math.Tan(function[0].GetLength(AttributeKind.Radian, this, CoordinateType.Angle)), 1, 0, 0);
                            break;
                        }
                    case 6: { // skewY
                            if(function.Arguments.Items.Count < 1)
                                break;
                            result = result.Multiply(1, System.Math.Tan(function[0].GetLength(AttributeKind.Radian, this, CoordinateType.Angle)), 0, 1, 0, 0);
                            break;
                        }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Measures a container's content by visiting it in BBox mode. With measureParent the
        /// current frame is set aside and the frame below is measured, which is how gradients,
        /// forms and content units measure the element referring to them; the stack is put back
        /// afterwards. The measured node must be a ContainerElement.
        /// </summary>
        public BoundingBox MeasureContent(bool measureParent) {
            Frame saved = null;
            if (measureParent) {
                saved = this.frame;
                this.frame = this.frames.Pop();
            }
            RenderMode2 savedMode = this.mode;
            this.mode = RenderMode2.BBox;
            this.measuredBounds = BoundingBox.CreateEmpty();
            // The flag tells AppendTransform to leave out transforms appended one frame deeper.
            this.frame.isMeasuring = true;
            ((ContainerElement)this.frame.node).Accept(this);
            this.frame.isMeasuring = false;
            BoundingBox result = this.measuredBounds;
            this.measuredBounds = null;
            this.mode = savedMode;
            if (measureParent) {
                this.frames.Push(this.frame);
                this.frame = saved;
            }
            return result;
        }
        
        /// <summary>
        /// Sets the FlipMapper's H to the canvas BBox bottom plus top; nothing happens while Mapper
        /// is another mapper.
        /// </summary>
        private void UpdateFlipHeight() {
            if (this.Mapper is FlipMapper)
                ((FlipMapper)this.Mapper).H = this.canvas.BBox.Bottom + this.canvas.BBox.Top;
        }
        
        /// <summary>
        /// Returns the outline of shape as a CurvePath by visiting it in CollectPath mode, in
        /// frame-matrix coordinates; outside Paint mode it returns null.
        /// </summary>
        public CurvePath CollectPath(ShapeElement shape) {
            if (this.mode != RenderMode2.Paint)
                return null;
            
            this.collectedPath = new CurvePath();
            RenderMode2 savedMode = this.mode;
            this.mode = RenderMode2.CollectPath;
            shape.Accept(this);
            this.mode = savedMode;
            return this.collectedPath;
        }
        
        /// <summary>
        /// Outside BBox mode draws the text on the canvas, also while collecting paths or building
        /// clips. In BBox mode it adds the run's extent to measuredBounds without drawing.
        /// </summary>
        public void DrawText(TextRange range, AffineMatrix matrix, Justification justification, PaintMode paintMode) {
            if (this.mode != RenderMode2.BBox) {
                this.canvas.DrawText(range, matrix, justification, paintMode);
                return;
            }
            TextEnumerator enumerator = new TextEnumerator(range.StartCursor);
            TextCursor end = range.EndCursor;
            LayoutContext context = LayoutContext.Create(0, justification);
            double width = 0;
            double bottom = double.PositiveInfinity;
            double top = double.NegativeInfinity;
            while (enumerator.MoveNext(end, 0xFFFF)) {
                TextLine.TextRun run = enumerator.Current;
                if (run.IsHidden || run.IsControl || run.Glyph == null)
                    continue;
                if (run.CharCode == 32)
                    width += enumerator.WordSpacing * enumerator.HorizontalScale;
                // Advance per glyph is (character spacing + (glyph width + kerning) × font size) ×
                // horizontal scale, with word spacing added for spaces: widths 0.5, no kerning,
                // size 10 and spacing 1 give 6 each, 12 for two glyphs.
                width += (enumerator.CharSpacing + (run.Glyph.Width(context) + enumerator.Kerning)*enumerator.FontSize) * enumerator.HorizontalScale;
                bottom = System.Math.Min(bottom, run.Glyph.Descent(context) * enumerator.FontSize);
                top = System.Math.Max(top, run.Glyph.Ascent(context) * enumerator.FontSize);
            }
            // With no measurable glyph, top stays at negative infinity and nothing is added.
            if(double.IsNegativeInfinity(bottom) || double.IsNegativeInfinity(top))
                return;
            IBoxGeometry box = NodeBase.CreateBox(context, top, bottom, 0, width).Place(default(Vector), context);
            box = matrix.Transform(box);
            // All four corners of the inner and outer box are included after the frame matrix.
            this.measuredBounds.Include(this.frame.matrix.Transform(box.InnerLeft, box.InnerTop));
            this.measuredBounds.Include(this.frame.matrix.Transform(box.InnerRight, box.InnerBottom));
            this.measuredBounds.Include(this.frame.matrix.Transform(box.OuterLeft, box.OuterTop));
            this.measuredBounds.Include(this.frame.matrix.Transform(box.OuterRight, box.OuterBottom));
        }
        
        /// <summary>
        /// In BBox mode the position becomes a translation and goes through the matrix overload.
        /// </summary>
        public void DrawText(TextRange range, double x, double y, Justification justification) {
            if (this.mode != RenderMode2.BBox) {
                this.canvas.DrawText(range, x, y, justification);
                return;
            }
            this.DrawText(range, new AffineMatrix(1, 0, 0, 1, x, y), justification, PaintMode.StrokeAndFill);
        }
        
        /// <summary>
        /// Path callbacks reject NaN with FormatException, map the point, record it for the active
        /// mode and pass it to the base. In BuildClip mode the point is transformed in place, so
        /// the base receives transformed coordinates; MoveTo adds nothing while collecting, where
        /// the next segment starts from the base's current point.
        /// </summary>
        public override void MoveTo(double x, double y) {
            if (double.IsNaN(x))
                throw new FormatException("X is Nan");
            if (double.IsNaN(y))
                throw new FormatException("Y is Nan");
            MapPoint(ref x, ref y);
            switch (this.mode) {
                case RenderMode2.BBox:
                    this.measuredBounds.Include(this.frame.matrix.Transform(x, y));
                    break;
                case RenderMode2.BuildClip:
                    this.frame.matrix.Transform(ref x, ref y);
                    this.clipPath.MoveTo(x, y);
                    break;
            }
            base.MoveTo(x, y);
        }
        
        /// <summary>
        /// In BBox mode only the end point is included; the start point came from the previous
        /// call.
        /// </summary>
        public override void LineTo(double x,  double y) {
            if (double.IsNaN(x))
                throw new FormatException("X is Nan");
            if (double.IsNaN(y))
                throw new FormatException("Y is Nan");
            MapPoint(ref x, ref y);
            switch (this.mode) {
                case RenderMode2.BBox:
                    this.measuredBounds.Include(this.frame.matrix.Transform(x, y));
                    break;
                case RenderMode2.BuildClip:
                    this.frame.matrix.Transform(ref x, ref y);
                    this.clipPath.LineTo(x, y);
                    break;
                case RenderMode2.CollectPath:
                    // Collected segments start at the current point taken through the frame
                    // matrix, so each piece joins the previous one; the base keeps it untransformed.
                    Vector end = this.frame.matrix.Transform(x, y);
                    Vector current = this.frame.matrix.Transform(this.currentX, this.currentY);
                    this.collectedPath.AddLine(current.X, current.Y, end.X, end.Y);
                    break;
            }
            base.LineTo(x, y);
        }
        
        /// <summary>
        /// BBox mode includes the control points too, so the measured box can be larger than the
        /// curve.
        /// </summary>
        public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3) {
            if (double.IsNaN(x1))
                throw new FormatException("p1X is Nan");
            if (double.IsNaN(y1))
                throw new FormatException("p1Y is Nan");
            if (double.IsNaN(x2))
                throw new FormatException("p2X is Nan");
            if (double.IsNaN(y2))
                throw new FormatException("p2Y is Nan");
            if (double.IsNaN(x3))
                throw new FormatException("p3X is Nan");
            if (double.IsNaN(y3))
                throw new FormatException("p3Y is Nan");
            MapPoint(ref x1, ref y1);
            MapPoint(ref x2, ref y2);
            MapPoint(ref x3, ref y3);
            switch (this.mode) {
                case RenderMode2.BBox:
                    this.measuredBounds.Include(this.frame.matrix.Transform(x1, y1));
                    this.measuredBounds.Include(this.frame.matrix.Transform(x2, y2));
                    this.measuredBounds.Include(this.frame.matrix.Transform(x3, y3));
                    break;
                case RenderMode2.BuildClip:
                    this.frame.matrix.Transform(ref x1, ref y1);
                    this.frame.matrix.Transform(ref x2, ref y2);
                    this.frame.matrix.Transform(ref x3, ref y3);
                    this.clipPath.CurveTo(x1, y1, x2, y2, x3, y3);
                    break;
                case RenderMode2.CollectPath:
                    Vector c1 = this.frame.matrix.Transform(x1, y1);
                    Vector c2 = this.frame.matrix.Transform(x2, y2);
                    Vector end = this.frame.matrix.Transform(x3, y3);
                    Vector current = this.frame.matrix.Transform(this.currentX, this.currentY);
                    this.collectedPath.AddCurve(current.X, current.Y, c1.X, c1.Y, c2.X, c2.Y, end.X, end.Y);
                    break;
            }
            base.CurveTo(x1, y1, x2, y2, x3, y3);
        }

        /// <summary>
        /// In CollectPath mode closing adds a straight segment from the current point back to the
        /// subpath origin, even when the two coincide.
        /// </summary>
        public override void ClosePath() {
            switch (this.mode) {
                case RenderMode2.BuildClip:
                    this.clipPath.ClosePath();
                    break;
                case RenderMode2.CollectPath:
                    Vector current = this.frame.matrix.Transform(this.currentX, this.currentY);
                    Vector origin = this.frame.matrix.Transform(this.originX, this.originY);
                    this.collectedPath.AddLine(current.X, current.Y, origin.X, origin.Y);
                    break;
            }
            base.ClosePath();
        }
        
        /// <summary>
        /// Ends a clip subpath only while building a clip; the base is not called.
        /// </summary>
        public override void EndClip() {
            if (this.mode == RenderMode2.BuildClip)
                this.clipPath.EndPath();
        }
        
        /// <summary>
        /// Strokes a horizontal line of the given length from x at each y in positions, using the
        /// current fill color as stroke color; each line is painted separately, and the per-frame
        /// save lets End restore width and color.
        /// </summary>
        internal void DrawDashes(double x, List<double> positions, double length, double lineWidth) {
            if (this.frame.clipId == -1)
                this.frame.clipId = this.canvas.Save();
            this.canvas.SetLineWidth(lineWidth);
            this.canvas.SetStrokeColor(this.canvas.State.FillColor);
            
            foreach(var position in positions) {
                double y = position;
                this.canvas.MoveTo(this.Mapper.MapMoveTo(x), this.Mapper.MapLineTo(y));
                this.canvas.LineTo(this.Mapper.MapMoveTo(x + length), this.Mapper.MapLineTo(y));
                this.canvas.PaintPath(PaintMode.Stroke);
            }
        }
    }
}
