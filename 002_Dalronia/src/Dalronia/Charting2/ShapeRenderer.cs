/*
 * Renders a tree of chart elements onto a StateTrackingCanvas in one of several modes held in
 * mode. Paint draws, BBox grows the canvas bounds through n1CFE, and Path collects transformed
 * segments into PathBuilder objects. Begin and End push and pop an ElementState holding the
 * element's box, matrix, transform, saved canvas id and paint flags, so every Begin needs a
 * matching End. Path attributes are replayed against this object through n3EE2, so their geometry
 * arrives in the MoveTo, LineTo and CurveTo overrides, and each of those branches on mode.
 * Attribute lengths are converted by ResolveAttributeValue using the n44E1 and n44E3 tables filled
 * in the constructor.
 */
namespace Dalronia.Charting2 {
    class ShapeRenderer : Drawing.ViewportBase {
        /// <summary>
        /// The current node cast to ChartElement. It is null when the node is of another type, and
        /// it is set by Begin and restored by End.
        /// </summary>
        private ChartElement element;
        /// <summary>
        /// Holds the states of the enclosing elements and never the current one. A count of 1 means
        /// the current element's parent is the root state.
        /// </summary>
        readonly System.Collections.Generic.Stack<ElementState> stateStack;
        private ElementState current;
        /// <summary>
        /// currentPath and paths are only used while CollectPaths runs in Path mode.
        /// </summary>
        private PathBuilder currentPath;
        System.Collections.Generic.List<PathBuilder> paths;
        public System.Collections.Generic.Dictionary<string, Xml.IXmlNode> NamedObjects;
        private Dalronia.Publisher.Paging.PageContext page;
        /// <summary>
        /// Starts as Paint, the enum's zero value. DrawPath, CollectPaths and ApplyShading switch
        /// it for a while and then restore it.
        /// </summary>
        private RenderMode2 mode;
        private Publisher.Rendering.StateTrackingCanvas canvas;
        public Text.TextStyle.StyleBuilder textStyle;
        private Log log;
        private Dalronia.IO.ResourceResolver resolver;
        private Dalronia.IO.Resource baseUri;
        public readonly RenderOptions Options;
        public readonly Xml.Css.AttributeNameTable FrameAttributes;
        /// <summary>
        /// The constructor stores the same instance in n44E2, so changes made through n44E2 (H in
        /// SetBounds, n44DE in ScaleToBox) are seen through transformStack too.
        /// </summary>
        protected Dalronia.Drawing.n44D6 transformStack;
        /// <summary>
        /// Swapped into n44E2 by DrawPath in modes other than Paint, Skip and Path, so replayed
        /// path lengths skip the transform stack.
        /// </summary>
        protected Drawing.IValueMapper<double, double> identityTransform;
        /// <summary>
        /// Width given to n1CFE for on-path points in BBox mode. DrawPath sets it to zero when the
        /// item's fill mode and the current flags share no bit 1.
        /// </summary>
        double strokeWidth;

        /// <summary>
        /// n44E1 is not created here, only filled. Add throws on a key that is already present,
        /// while the indexer at the None entry overwrites any existing value.
        /// </summary>
        public ShapeRenderer(Xml.XmlTree tree, BoundingBox bounds, RenderOptions options, Dalronia.IO.ResourceResolver resolver, Dalronia.Configuration.ConfigurationItems configuration, Log log) {
            n44E1.Add(Xml.Attributes.AttributeKind.Original, 7.874015748031496e-05);
            n44E1.Add(Xml.Attributes.AttributeKind.F, 0.7443 * System.Math.Pow(2d, -16d));
            n44E1[Xml.Attributes.AttributeKind.None] = 0.7443;
            // Factors relative to n40A5, used by ResolveAttributeValue when the axis is n44E5.
            n44E3 = new System.Collections.Generic.Dictionary<Xml.Attributes.AttributeKind, double>();
            n44E3.Add(Xml.Attributes.AttributeKind.n40A5, 1d);
            n44E3.Add(Xml.Attributes.AttributeKind.None, 1d);
            n44E3.Add(Xml.Attributes.AttributeKind.n40A7, 57.29577951308232d);
            n44E3.Add(Xml.Attributes.AttributeKind.n40A6, 0.9d);
            n44E3.Add(Xml.Attributes.AttributeKind.n40A8, System.Math.Pow(2d, -16d));
            NamedObjects = tree.NodesByName;
            n44E2 = transformStack = new Dalronia.Drawing.n44D6();
            identityTransform = Drawing.Identity.Instance;
            stateStack = new System.Collections.Generic.Stack<ShapeRenderer.ElementState>();
            // Root state: no element, the given bounds, an identity matrix and a null transform.
            current = new ElementState(null, bounds, Drawing.AffineMatrix.Identity);
            // Throws InvalidCastException if the tree's attached data under n3367 is some other
            // type.
            FrameAttributes = (Xml.Css.AttributeNameTable)tree.AttachedData[Xml.NodeKind.n3367];
            this.Options = options;
            this.log = log;
            baseUri = tree.Source;
            this.resolver = resolver;
            // Each set is seeded with a default entry before the builders that use it are created.
            Dalronia.Collections.Set<Geometry.BoxFrame> frames = new Dalronia.Collections.Set<Geometry.BoxFrame>();
            frames.Add(Geometry.Empty);
            Dalronia.Collections.Set<Geometry.Data> boxData = new Dalronia.Collections.Set<Geometry.Data>();
            boxData.Add(Geometry.DefaultBoxData);
            Dalronia.Collections.Set<Dalronia.Fonts.FontFamilyList> families = new Dalronia.Collections.Set<Dalronia.Fonts.FontFamilyList>();
            Dalronia.Collections.Set<Dalronia.Fonts.FontDescriptor> fonts = new Dalronia.Collections.Set<Dalronia.Fonts.FontDescriptor>();
            Dalronia.Collections.Set<Dalronia.Text.TextStyle> styles = new Dalronia.Collections.Set<Dalronia.Text.TextStyle>();
            Dalronia.Fonts.FontDescriptor.FontDescriptorBuilder fontBuilder = new Dalronia.Fonts.FontDescriptor.FontDescriptorBuilder(fonts, new Dalronia.Fonts.FontFamilyList.FontFamilyBuilder(families));
            // The default Data passed to the builder holds NaN and int.MaxValue.
            Geometry.Data.BoxDataBuilder dataBuilder = new Geometry.Data.BoxDataBuilder(boxData, new Geometry.Data(double.NaN, int.MaxValue));
            Geometry.BoxFrame.BoxFrameBuilder frameBuilder = new Geometry.BoxFrame.BoxFrameBuilder(dataBuilder, frames, new Geometry.BoxFrame(dataBuilder.n1CCC, false));
            // The configuration entry under Margins is cast to PublisherFontSettings, so any other
            // type there throws.
            textStyle = new Text.TextStyle.StyleBuilder(styles, null, frameBuilder, fontBuilder, (Publisher.Configuration.PublisherFontSettings)(configuration[Configuration.PageSetting.Margins]), 0.7443d);
            textStyle.FontDescriptor.Families.Add("Arial");
            textStyle.FontSize = 10d;
            textStyle.ExplicitLength = double.NaN;
            textStyle.FontDescriptor.Size = 100d;
            textStyle.FontDescriptor.Style = Dalronia.Fonts.FontStyle.Normal;
            textStyle.FontDescriptor.Smoothing = Dalronia.Fonts.FontSmoothing.Normal;
            textStyle.FontDescriptor.Weight = 400;
            textStyle.Width = Text.TextDirection.n0B46;
            textStyle.Decoration = Text.TextDecoration.None;
            textStyle.HasOutline = true;
            textStyle.IsFlagged = true;
            textStyle.Variant = Text.TextAlignment2.n4EBC;
            // Builds the base style from the defaults above. The builder then keeps it as
            // BaseStyle and is reset so later edits start from that base.
            Dalronia.Text.TextStyle baseStyle = textStyle.Create();
            textStyle.BaseStyle = baseStyle;
            textStyle.Reset();
        }

        /// <summary>
        /// Must be called before SetBounds takes its flip branch, before ApplyRotationAndFlip in
        /// Paint at depth one, and before DrawTextBox, since each of these uses page.
        /// </summary>
        public void SetDocument(Dalronia.Publisher.Paging.PageContext context) {
            page = context;
        }

        /// <summary>
        /// Must be set before any drawing, bounds or scale call, because those use canvas directly.
        /// </summary>
        public Publisher.Rendering.StateTrackingCanvas Context {
            get {
                return canvas;
            }
            set {
                canvas = value;
            }
        }

        public Log Log {
            get {
                return log;
            }
        }

        public Dalronia.IO.ResourceResolver Resolver {
            get {
                return resolver;
            }
        }

        public Dalronia.IO.Resource BaseUri {
            get {
                return baseUri;
            }
        }

        public BoundingBox CurrentBox {
            get {
                return current.box;
            }
        }

        public RenderMode2 Mode {
            get {
                return mode;
            }
        }

        /// <summary>
        /// Reads and writes the current state's flags. Each new state starts at StrokeAndFill
        /// rather than copying its parent's flags.
        /// </summary>
        public Drawing.PaintMode RenderFlags {
            get {
                return current.flags;
            }
            set {
                current.flags = value;
            }
        }

        /// <summary>
        /// The new state copies box, matrix and transform from the current one, while savedClipId
        /// and flags start fresh. The previous state is pushed so End can restore it.
        /// </summary>
        public void Begin(ElementBase node) {
            ElementState state;
            state = new ElementState(node, current != null ? current.box : null, current != null ? current.matrix : Drawing.AffineMatrix.Identity);
            state.transform = current == null ? null : current.transform;
            stateStack.Push(current);
            current = state;
            element = node as ChartElement;
        }

        /// <summary>
        /// If this element saved the canvas, the canvas is restored to that point first. The popped
        /// state's transform, null for the root, is handed back to transformStack through n44D7.
        /// </summary>
        public void End(ElementBase node) {
            if (current.savedClipId != -1) {
                canvas.RestoreTo(current.savedClipId);
            }
            current = stateStack.Pop();
            transformStack.n44D7(current.transform);
            element = current.element as ChartElement;
        }

        public ChartElement Element {
            get {
                return element;
            }
        }

        /// <summary>
        /// Divides by the n44B1 of 1 from the canvas state's n4DB3. For example, if that returns 2,
        /// a value of 10 becomes 5.
        /// </summary>
        public double Scale(double value) {
            return value / canvas.State.n4DB3.n44B1(1d);
        }

        /// <summary>
        /// Nothing happens when n3550 is true for the matrix. In Paint the canvas is saved once per
        /// element so End can undo the change, and the matrix goes through transformStack.n44DB
        /// first. In other modes it is folded into current.matrix, which Path mode applies to each
        /// point.
        /// </summary>
        public void ConcatTransform(Dalronia.Drawing.AffineMatrix matrix) {
            if (Drawing.AffineMatrix.n3550(matrix)) return;
            RenderMode2 currentMode = mode;
            if (currentMode == RenderMode2.Paint) {
                if (current.savedClipId == -1) {
                    current.savedClipId = canvas.Save();
                }
                canvas.ConcatTransform(transformStack.n44DB(matrix));
            }
            else current.matrix = current.matrix.Multiply(matrix);
        }

        /// <summary>
        /// When n44DF().n3529 is positive, the transform maps y to 2y + height − y. For y = 10 and
        /// height = 20, 10 maps to 30 and 30 maps to 10, so the box is flipped vertically within
        /// itself. The same box then becomes the page clip bounds.
        /// </summary>
        public void SetBounds(double x, double y, double width, double height) {
            if (mode == RenderMode2.Skip) return;
            current.box = new BoundingBox(x, y, x + width, y + height);
            if (transformStack.n44DF().n3529 > 0) {
                if (n44E2 is Drawing.n44D6) {
                    ((Drawing.n44D6)n44E2).H = (2d * y + height);
                }
                current.transform = new Drawing.AffineMatrix(1, 0, 0, -1, 0, 2d * y + height);
                page.ClipBounds = current.box;
            }
        }

        /// <summary>
        /// Left and top are each the sum of two frame attributes. Width and height fall back to 55
        /// when their attribute is absent or NaN.
        /// </summary>
        public void UpdateBoundsFromFrame() {
            if (mode == RenderMode2.Skip) return;
            double left = GetLength(FrameAttributes.n05BD, 0d) + GetLength(FrameAttributes.n50BE, 0d);
            double top = GetLength(FrameAttributes.n05BE, 0d) + GetLength(FrameAttributes.n5124, 0d);
            double width = GetLength(FrameAttributes.n0549, 55d);
            double height = GetLength(FrameAttributes.n054D, 55d);
            SetBounds(left, top, width, height);
        }

        /// <summary>
        /// Acts only in Paint or Skip. When Labels.Set returns false, the flags keep at most the
        /// Stroke bit.
        /// </summary>
        public void ApplyStrokeStyle() {
            if (mode != RenderMode2.Paint && mode != RenderMode2.Skip) return;
            if (!element.Labels.Set(this, canvas)) {
                current.flags &= Drawing.PaintMode.Stroke;
            }
        }

        /// <summary>
        /// Acts only in Paint or Skip. When Axis.Set returns false, the flags keep at most the Fill
        /// bit.
        /// </summary>
        public void ApplyFillStyle() {
            if (mode != RenderMode2.Paint && mode != RenderMode2.Skip) return;
            if (!element.Axis.Set(this, canvas)) {
                current.flags &= Drawing.PaintMode.Fill;
            }
        }

        /// <summary>
        /// The source is string attribute 5071, falling back to 285215287. Since pageSet is passed
        /// by ref, a caller can reuse the page set loaded on the first call. An IOException while
        /// resolving leaves a null resource, which is still passed to n4311.
        /// </summary>
        public void DrawEmbeddedPage(ref Dalronia.Publisher.Paging.PageSet pageSet, BoundingBox target) {
            Xml.Attributes.StringAttribute source = current.element.Attributes.Get(5071) as Xml.Attributes.StringAttribute
                ?? current.element.Attributes.Get(285215287) as Xml.Attributes.StringAttribute;
            if (source == null) return;
            string uri = source.ToString();
            if (pageSet == null) {
                IO.Resource resource;
                try { resource = current.element.Tree.ResolveStream(uri, string.Empty, resolver, current.element); }
                catch (System.IO.IOException) { resource = null; }
                pageSet = canvas.Context.Resources.n4311(resource, log, null);
            }
            // Only the first page is used, so the loaded set must contain at least one page.
            BoundingBox pageBox = pageSet.Pages[0].BBox;
            // With no target, the box is built from the frame attributes just as
            // UpdateBoundsFromFrame does.
            if (target == null) {
                double targetLeft = GetLength(FrameAttributes.n05BD, 0d) + GetLength(FrameAttributes.n50BE, 0d);
                double targetTop = GetLength(FrameAttributes.n05BE, 0d) + GetLength(FrameAttributes.n5124, 0d);
                target = new BoundingBox(targetLeft, targetTop, targetLeft + GetLength(FrameAttributes.n0549, 55d), targetTop + GetLength(FrameAttributes.n054D, 55d));
            }
            // The four crop attributes are fractions of the page size and default to 0 when
            // absent.
            Xml.Attributes.LengthAttribute cropLeftAttribute = current.element.Attributes.Get(1162) as Xml.Attributes.LengthAttribute;
            double cropLeft = cropLeftAttribute == null ? 0d : cropLeftAttribute.GetLength(Xml.Attributes.AttributeKind.None, null, 1d);
            Xml.Attributes.LengthAttribute cropTopAttribute = current.element.Attributes.Get(1165) as Xml.Attributes.LengthAttribute;
            double cropTop = cropTopAttribute == null ? 0d : cropTopAttribute.GetLength(Xml.Attributes.AttributeKind.None, null, 1d);
            Xml.Attributes.LengthAttribute cropRightAttribute = current.element.Attributes.Get(1164) as Xml.Attributes.LengthAttribute;
            double cropRight = cropRightAttribute == null ? 0d : cropRightAttribute.GetLength(Xml.Attributes.AttributeKind.None, null, 1d);
            Xml.Attributes.LengthAttribute cropBottomAttribute = current.element.Attributes.Get(1161) as Xml.Attributes.LengthAttribute;
            double cropBottom = cropBottomAttribute == null ? 0d : cropBottomAttribute.GetLength(Xml.Attributes.AttributeKind.None, null, 1d);
            // Example: a page spanning 0 to 100 horizontally with cropLeft 0.1 and cropRight 0.2
            // gives Left 10 and Right 80. Top moves down by cropTop times the height, and Bottom
            // moves up by cropBottom times the height.
            pageBox = new BoundingBox(pageBox.Left + pageBox.Width * cropLeft, pageBox.Top - pageBox.Height * cropTop, pageBox.Right - pageBox.Width * cropRight, pageBox.Bottom + pageBox.Height * cropBottom);
            target = transformStack.n44B6(target);
            // Fit matrix from the cropped page box to the target after the target has gone through
            // transformStack.
            Dalronia.Drawing.AffineMatrix fit = Drawing.AffineMatrix.n3EE7(pageBox, target);
            // Saved at most once per element, so End's restore also removes the clip and transform
            // added below.
            if (current.savedClipId == -1) {
                current.savedClipId = canvas.Save();
            }
            Drawing.Graphics.ClipPath<double> clip = new Drawing.Graphics.ClipPath<double>();
            clip.Rect(target.Left, target.Bottom, target.Right, target.Top);
            // Registers the four target corners with zero width, the same call BBox mode uses, so
            // the canvas bounds cover the placed page.
            canvas.n1CFE(target.Left, target.Top, 0d);
            canvas.n1CFE(target.Right, target.Bottom, 0d);
            canvas.n1CFE(target.Left, target.Bottom, 0d);
            canvas.n1CFE(target.Right, target.Top, 0d);
            canvas.IntersectClip(clip);
            canvas.ConcatTransform(fit);
            canvas.DrawCanvasLayers(pageSet.Pages[0].Dest, pageSet.Pages[0].BBox);
        }

        /// <summary>
        /// A NaN length counts as missing and yields defaultValue, just like an absent attribute.
        /// </summary>
        public double GetLength(Xml.AttributeName name, double defaultValue) {
            Xml.Attributes.LengthAttribute attribute = current.element.Attributes.Get(name) as Xml.Attributes.LengthAttribute;
            if (attribute != null) {
                double length = attribute.GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.R);
                if (!double.IsNaN(length)) {
                    return length;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// On the first call the element adopts the current box as its Bounds. Later calls map
        /// Bounds onto the current box. Example: Bounds from (0,0) with width 100 and height 50,
        /// and a current box at (10,20) with width 200 and height 50, give scaleX 2, scaleY 1 and
        /// offsets 10 and 20. Checking equality first yields 1 when both sizes are zero, instead of
        /// 0/0 = NaN.
        /// </summary>
        public void ScaleToBox() {
            if (mode == RenderMode2.Skip) return;
            if (element.Bounds == null) {
                element.Bounds = current.box;
            }
            else {
                double scaleX, scaleY;
                if (CurrentBox.Width == element.Bounds.Width) scaleX = 1d;
                else scaleX = CurrentBox.Width / element.Bounds.Width;
                if (CurrentBox.Height == element.Bounds.Height) scaleY = 1d;
                else scaleY = CurrentBox.Height / element.Bounds.Height;
                Drawing.AffineMatrix scale = new Drawing.AffineMatrix(scaleX, 0d, 0d, scaleY, CurrentBox.Left - element.Bounds.Left * scaleX, CurrentBox.Top - element.Bounds.Top * scaleY);
                ((Drawing.n44D6)n44E2).n44DE(scale);
                current.transform = ((Drawing.n44D6)n44E2).n44DF();
                current.box = element.Bounds;
            }
        }

        /// <summary>
        /// Rotation comes from attribute 4474 or the frame's n519D and is read as an n40A7 length
        /// on the n44E5 axis. Its sign is reversed for a MirroredElement.
        /// </summary>
        public void ApplyRotationAndFlip() {
            if (mode == RenderMode2.Skip) return;
            Xml.Attributes.LengthAttribute rotation = current.element.Attributes.Get(4474) as Xml.Attributes.LengthAttribute
                ?? current.element.Attributes.Get((Xml.AttributeName)FrameAttributes.n519D) as Xml.Attributes.LengthAttribute;
            if (rotation != null) {
                double angle = rotation.GetLength(Xml.Attributes.AttributeKind.n40A7, this, Drawing.ViewportBase.n44E4.n44E5);
                if (Element is MirroredElement) {
                    angle = -angle;
                }
                double x = (CurrentBox.Left + CurrentBox.Right) / 2d;
                double y = (CurrentBox.Top + CurrentBox.Bottom) / 2d;
                // Rotates about the box centre: substituting (x, y) gives x·cos − y·sin + x(1 −
                // cos) + y·sin = x, so the centre maps to itself.
                Drawing.AffineMatrix rotate = new Drawing.AffineMatrix(System.Math.Cos(angle), System.Math.Sin(angle), -System.Math.Sin(angle), System.Math.Cos(angle),
                    x * (1d - System.Math.Cos(angle)) + y * System.Math.Sin(angle), -x * System.Math.Sin(angle) + y * (1d - System.Math.Cos(angle)));
                ConcatTransform(rotate);
                // Only at depth one in Paint is the page clip replaced by the bounding box of the
                // rotated clip.
                if (mode == RenderMode2.Paint && stateStack.Count == 1) {
                    page.ClipBounds = rotate.Transform(page.ClipBounds).BBox;
                }
            }
            // Flip type 1 mirrors x about the box centre (x' = Left + Right − x), type 3 mirrors
            // y, and type 2 mirrors both. Any other type does nothing.
            Xml.IAttribute flip = current.element.Attributes.Get(2117)
                ?? current.element.Attributes.Get((Xml.AttributeName)FrameAttributes.n3193);
            if (flip == null) return;
            switch (flip.Type) {
            default: return;
            case 1: ConcatTransform(new Drawing.AffineMatrix(-1d, 0d, 0d, 1d, CurrentBox.Left + CurrentBox.Right, 0d)); return;
            case 3: ConcatTransform(new Drawing.AffineMatrix(1d, 0d, 0d, -1d, 0d, CurrentBox.Top + CurrentBox.Bottom)); return;
            case 2: ConcatTransform(new Drawing.AffineMatrix(-1d, 0d, 0d, -1d, CurrentBox.Left + CurrentBox.Right, CurrentBox.Top + CurrentBox.Bottom)); return;
            }
        }

        /// <summary>
        /// Calls Prepare on each ChartElement child and skips children of other node types.
        /// </summary>
        public void ProcessChildren() {
            ChartElement child;
            foreach (Xml.IXmlNode node in current.element.Children) {
                child = node as ChartElement;
                if (child != null) {
                    child.Prepare(this);
                }
            }
        }

        /// <summary>
        /// Does nothing without style items. In Paint and Skip, each item's path is built into an
        /// outline, replayed in BBox mode to grow the canvas bounds, and then drawn unless the
        /// element's renderer has n9382 set. Path mode replays into this object so LineTo and
        /// CurveTo collect segments. Other modes replay with the identity mapper in place of n44E2.
        /// </summary>
        public void DrawPath() {
            if (element.Style == null || element.Style.Items.Count == 0) return;
            Drawing.IValueMapper<double, double> previousMapper;
            Drawing.Graphics.ClipPath<double> outline;
            RenderMode2 previousMode;
            n7B2E.n80A2 line;
            System.Collections.Generic.Dictionary<Xml.Attributes.NumberAttribute, double> offsets;
            double angle;
            Drawing.Graphics.ClipPath<Xml.Attributes.LengthAttribute> offsetPath;
            foreach (Dalronia.Charting.Attributes.VmlPathAttribute item in element.Style.Items) {
                strokeWidth = ((int)item.FillMode & (int)current.flags & 1) == 0 ? 0d : canvas.State.n0F0B;
                switch (mode) {
                    case RenderMode2.Paint:
                    case RenderMode2.Skip:
                        outline = new Drawing.Graphics.ClipPath<double>();
                        // An ArgumentException ends the whole method, so any remaining style items
                        // are not drawn.
                        try { item.Path.n3EE2(outline, this); }
                        catch (System.ArgumentException) { return; }
                        previousMode = mode;
                        // The mode is set to BBox only while the outline is replayed, so MoveTo,
                        // LineTo and CurveTo register points instead of drawing.
                        mode = RenderMode2.BBox;
                        outline.n3EE2(this);
                        mode = previousMode;
                        if (element.Renderer == null || !element.Renderer.n9382) {
                            if (element is n7B2E.n80A2) {
                                line = element as n7B2E.n80A2;
                                offsets = new System.Collections.Generic.Dictionary<Xml.Attributes.NumberAttribute, double>();
                                // Each entry maps a perpendicular offset to a line width. For case
                                // 3 with width w = 8, the lines are at −3 with width 2 and at +2
                                // with width 4, so their outer edges land at −4 and +4, or ±w/2.
                                // The default case draws one line at offset 0 with the full width.
                                switch (element.Axis.n934B) {
                                    case 3:
                                        offsets.Add(CreateLength(-0.375 * Context.State.n0F0B), Context.State.n0F0B / 4d);
                                        offsets.Add(CreateLength(Context.State.n0F0B / 4d), Context.State.n0F0B / 2d);
                                        break;
                                    case 2:
                                        offsets.Add(CreateLength(0.375 * Context.State.n0F0B), Context.State.n0F0B / 4d);
                                        offsets.Add(CreateLength(-Context.State.n0F0B / 4d), Context.State.n0F0B / 2d);
                                        break;
                                    case 4:
                                        offsets.Add(CreateLength(-Context.State.n0F0B / 3d), Context.State.n0F0B / 3d);
                                        offsets.Add(CreateLength(Context.State.n0F0B / 3d), Context.State.n0F0B / 3d);
                                        break;
                                    case 1:
                                        offsets.Add(CreateLength(-5d / 12d * Context.State.n0F0B), Context.State.n0F0B / 6d);
                                        offsets.Add(CreateLength(0d), Context.State.n0F0B / 3d);
                                        offsets.Add(CreateLength(5d / 12d * Context.State.n0F0B), Context.State.n0F0B / 6d);
                                        break;
                                    default:
                                        offsets.Add(CreateLength(0d), Context.State.n0F0B);
                                        break;
                                }
                                foreach (var offset in offsets) {
                                    // Angle of the line's direction against (1,0). Each copy
                                    // shifts both endpoints by sin(angle) and cos(angle) times the
                                    // offset.
                                    angle = Xml.UnitMath.SignedAngleBetween(line.n933D - line.n933B, line.n933E - line.n933C, 1d, 0d);
                                    offsetPath = new Drawing.Graphics.ClipPath<Xml.Attributes.LengthAttribute>();
                                    offsetPath.MoveTo(CreateLength(line.n933B) + System.Math.Sin(angle) * offset.Key, CreateLength(line.n933C) + System.Math.Cos(angle) * offset.Key);
                                    offsetPath.LineTo(CreateLength(line.n933D) + System.Math.Sin(angle) * offset.Key, CreateLength(line.n933E) + System.Math.Cos(angle) * offset.Key);
                                    outline = new Drawing.Graphics.ClipPath<double>();
                                    offsetPath.n3EE2(outline, this);
                                    // Each copy gets its own width, so the canvas line width
                                    // afterwards is that of the last offset drawn.
                                    canvas.SetLineWidth(offset.Value);
                                    canvas.CurrentLayer.DrawPath(outline, item.FillMode & current.flags);
                                }
                                // Leaves the switch, so the single outline drawn below is skipped
                                // for these elements.
                                break;
                            }
                            canvas.CurrentLayer.DrawPath(outline, item.FillMode & current.flags);
                        }
                        break;
                    case RenderMode2.Path:
                        item.Path.n3EE2(this, this);
                        break;
                    default:
                        previousMapper = n44E2;
                        n44E2 = identityTransform;
                        item.Path.n3EE2(this, this);
                        n44E2 = previousMapper;
                        break;
                }
            }
        }

        /// <summary>
        /// Scale kind, so ResolveAttributeValue converts it to Scale with a factor of 1.
        /// </summary>
        private Xml.Attributes.NumberAttribute CreateLength(double value) {
            return new Xml.Attributes.NumberAttribute(value, Xml.Attributes.AttributeKind.Scale);
        }

        /// <summary>
        /// Returns null unless in Paint. Each MoveTo flushes a non-empty path, and the last path is
        /// added here only if it has length, so empty subpaths are dropped.
        /// </summary>
        public System.Collections.Generic.List<PathBuilder> CollectPaths() {
            if (mode != RenderMode2.Paint) return null;
            paths = new System.Collections.Generic.List<PathBuilder>();
            currentPath = new PathBuilder();
            RenderMode2 previousMode = mode;
            mode = RenderMode2.Path;
            DrawPath();
            if (currentPath.Length > 0d) paths.Add(currentPath);
            mode = previousMode;
            return paths;
        }

        /// <summary>
        /// Runs Grid.Set in Skip mode when either the axis or the labels have n9344 set, then sets
        /// the mode back to Paint.
        /// </summary>
        public void ApplyShading() {
            if (mode == RenderMode2.Paint) {
                if (element.Axis.n9344 || element.Labels.n9344) {
                    mode = RenderMode2.Skip;
                    element.Grid.Set(this, canvas, element);
                    mode = RenderMode2.Paint;
                }
            }
        }

        /// <summary>
        /// Begin gives the image child a copy of the parent's box, and End undoes the clip and
        /// transform that DrawEmbeddedPage adds. A fresh null pageSet means the source is resolved
        /// again on every call.
        /// </summary>
        public void DrawImageNode() {
            if (mode == RenderMode2.Skip) return;
            ElementBase image = element.FindChildByKey(117443164);
            if (image == null) return;
            Dalronia.Publisher.Paging.PageSet pageSet = null;
            Begin(image);
            DrawEmbeddedPage(ref pageSet, current.box);
            End(image);
        }

        public void DrawTextBox() {
            if (mode == RenderMode2.Skip) return;
            BoundingBox box;
            // Border entries 0 and 2 are read on the X axis and entries 1 and 3 on the Y axis.
            // They are mapped through transformStack and then through the canvas state's n4D6B,
            // keeping the bounding box.
            if (Element.Border != null) {
                box = new BoundingBox(Element.Border[0].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.X), Element.Border[1].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.Y),
                    Element.Border[2].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.X), Element.Border[3].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.Y));
            }
            else {
                box = CurrentBox;
            }
            box = transformStack.n44B6(box);
            box = canvas.State.n4D6B.Transform(box).BBox;
            ElementBase textBox = Element.FindChildByKey(117445980);
            if (textBox != null) {
                // The inset comes from attribute 2746 or the n92F5 default. Left and Right move
                // inward, Top is reduced and Bottom is raised.
                Xml.Attributes.ListAttribute inset = textBox.Attributes[2746] as Xml.Attributes.ListAttribute ?? Dalronia.Charting.Attributes.n80B9.n92F5;
                page.Blocks.Add(new Dalronia.Publisher.Paging.TextBox(new BoundingBox(
                    box.Left + inset[0].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.X),
                    box.Top - inset[1].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.Y),
                    box.Right - inset[2].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.X),
                    box.Bottom + inset[3].GetLength(Xml.Attributes.AttributeKind.Scale, this, Drawing.ViewportBase.n44E4.Y)), textBox.FindChildByKey(486544947)));
                // While the canvas bounds are still infinite, the new text block's box becomes
                // both the canvas and the page bounds.
                if (double.IsInfinity(canvas.BBox.Left) || double.IsInfinity(canvas.BBox.Top)) {
                    canvas.BBox = page.Blocks[page.Blocks.Count - 1].BBox;
                    page.BBox = canvas.BBox;
                }
            }
        }

        /// <summary>
        /// Delegates to the element's renderer only when n9382 is set, the same flag that makes
        /// DrawPath skip drawing.
        /// </summary>
        public void DrawClipNode() {
            if (mode == RenderMode2.Skip) return;
            if (Element.Renderer != null && Element.Renderer.n9382) {
                Element.Renderer.n3EE2(this, Element, LayoutContext.Default);
            }
        }

        /// <summary>
        /// Returns the factor converting a source kind to a target kind. Unlike pairs are handled
        /// as ratios through a common base: n40A5 on the n44E5 axis and Scale otherwise. Example on
        /// n44E5: n40A6 to n40A8 gives 0.9 / 2^−16 = 58982.4. Any kind missing from the tables
        /// yields NaN, and the NaN carries through the ratio.
        /// </summary>
        public override double ResolveAttributeValue(Xml.Attributes.AttributeKind source, Xml.Attributes.AttributeKind target, object context) {
            double result = 1d;
            Drawing.ViewportBase.n44E4 axis = (Drawing.ViewportBase.n44E4)context;
            if (axis == Drawing.ViewportBase.n44E4.n44E5) {
                if (target == Xml.Attributes.AttributeKind.n40A5) {
                    if (source == target || n44E3.TryGetValue(source, out result)) return result;
                    return double.NaN;
                }
                return ResolveAttributeValue(source, Xml.Attributes.AttributeKind.n40A5, context) / ResolveAttributeValue(target, Xml.Attributes.AttributeKind.n40A5, context);
            }
            else if (target == Xml.Attributes.AttributeKind.Scale) {
                if (source == target) return result;
                // n40F4 resolves to one hundredth of n44EB for the given axis.
                if (source == Xml.Attributes.AttributeKind.n40F4) return n44EB((Drawing.ViewportBase.n44E4)context) / 100d;
                if (n44E1.TryGetValue(source, out result)) return result;
                return double.NaN;
            }
            return ResolveAttributeValue(source, Xml.Attributes.AttributeKind.Scale, context) / ResolveAttributeValue(target, Xml.Attributes.AttributeKind.Scale, context);
        }

        /// <summary>
        /// A NaN coordinate drops the call, so the base's current point stays unchanged. In Path
        /// mode a non-empty path is flushed and a new one started.
        /// </summary>
        public override void MoveTo(double x, double y) {
            if (double.IsNaN(x)) return;
            if (double.IsNaN(y)) return;
            switch (mode) {
                case RenderMode2.BBox:
                    canvas.n1CFE(x, y, strokeWidth);
                    break;
                case RenderMode2.Path:
                    if (currentPath.Length > 0d) {
                        paths.Add(currentPath);
                        currentPath = new PathBuilder();
                    }
                    break;
            }
            base.MoveTo(x, y);
        }

        public override void LineTo(double x, double y) {
            if (double.IsNaN(x)) return;
            if (double.IsNaN(y)) return;
            switch (mode) {
                case RenderMode2.BBox:
                    // Only the end point is registered, because the start was registered by the
                    // previous call.
                    canvas.n1CFE(x, y, strokeWidth);
                    break;
                case RenderMode2.Path:
                    // The start point is transformed from currentX and currentY, which hold the
                    // previous, untransformed point.
                    Point2 start = current.matrix.Transform(currentX, currentY);
                    Point2 end = current.matrix.Transform(x, y);
                    // Each segment is mapped through the current element's matrix, which
                    // ConcatTransform updates outside Paint.
                    currentPath.AddLine(start.X, start.Y, end.X, end.Y);
                    break;
            }
            base.LineTo(x, y);
        }

        public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3) {
            if (double.IsNaN(x1)) return;
            if (double.IsNaN(y1)) return;
            if (double.IsNaN(x2)) return;
            if (double.IsNaN(y2)) return;
            if (double.IsNaN(x3)) return;
            if (double.IsNaN(y3)) return;
            switch (mode) {
                case RenderMode2.BBox:
                    // The end point gets the stroke width, while the control points get zero width
                    // so the bounds also enclose them.
                    canvas.n1CFE(x3, y3, strokeWidth);
                    canvas.n1CFE(x1, y1, 0d);
                    canvas.n1CFE(x2, y2, 0d);
                    break;
                case RenderMode2.Path:
                    // The points are transformed into copies, so the base stores untransformed
                    // coordinates as the current point. LineTo works the same way.
                    Point2 c1 = current.matrix.Transform(x1, y1);
                    Point2 c2 = current.matrix.Transform(x2, y2);
                    Point2 end = current.matrix.Transform(x3, y3);
                    Point2 start = current.matrix.Transform(currentX, currentY);
                    currentPath.n1D20(start.X, start.Y, c1.X, c1.Y, c2.X, c2.Y, end.X, end.Y);
                    break;
            }
            base.CurveTo(x1, y1, x2, y2, x3, y3);
        }

        /// <summary>
        /// Only Path mode acts, adding a closing line from the current point to the subpath origin,
        /// with both points transformed. The base method is not called here.
        /// </summary>
        public override void ClosePath() {
			switch (mode) {
				case RenderMode2.Path:
					Point2 start = current.matrix.Transform(currentX, currentY);
					Point2 origin = current.matrix.Transform(originX, originY);
                    currentPath.AddLine(start.X, start.Y, origin.X, origin.Y);
					break;
			}
        }

        /// <summary>
        /// Nothing needs doing at the end of a path in any mode.
        /// </summary>
        public override void EndPath() {
        }

        public BoundingBox TransformBox(BoundingBox box) {
            return transformStack.n44B6(box);
        }

        /// <summary>
        /// Each coordinate is mapped separately: x through MapMoveTo and y through MapLineTo.
        /// </summary>
        public Point2 TransformPoint(double x, double y) {
            return new Point2(transformStack.MapMoveTo(x), transformStack.MapLineTo(y));
        }

        public override double ConvertLength(Xml.Attributes.LengthAttribute length) {
            // n44E2 is transformStack, except during DrawPath's identity replay.
            double result = n44E2.MapClose(length.GetLength(Xml.Attributes.AttributeKind.n40A7, this, Drawing.ViewportBase.n44E4.n44E5));
            return result;
        }

        /// <summary>
        /// Per-element state saved on stateStack between Begin and End.
        /// </summary>
        class ElementState {
            internal Xml.IXmlNode element;
            internal BoundingBox box;
            internal Dalronia.Drawing.AffineMatrix matrix;
            internal Dalronia.Drawing.AffineMatrix transform;
            /// <summary>
            /// −1 means this element has not saved the canvas. ConcatTransform and DrawEmbeddedPage
            /// set it, and End restores to it.
            /// </summary>
            internal int savedClipId = -1;
            internal Drawing.PaintMode flags = Drawing.PaintMode.StrokeAndFill;

            public ElementState(Xml.IXmlNode element, BoundingBox box, Dalronia.Drawing.AffineMatrix matrix) {
                this.element = element;
                this.box = box;
                this.matrix = matrix;
            }
        }

        /// <summary>
        /// Paint is the zero value and therefore the starting mode.
        /// </summary>
        public enum RenderMode2 {
            Paint, BBox, Path, Clip, Skip
        }
    }

}
