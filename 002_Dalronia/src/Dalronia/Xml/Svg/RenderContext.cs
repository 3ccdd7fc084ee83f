/*
 * Walks an SVG element tree and carries the state for each element while it is painted to a
 * GraphicsContext, measured for a bounding box, turned into a CurvePath, or collected as a clip
 * path. Begin pushes a RenderState (element, bounds, transform, saved graphics-state id) and End
 * pops it, restoring the target to the id that was saved while the element was current. Every
 * Begin therefore needs a matching End. Paint servers, clip paths, masks and markers are resolved
 * through FindReference and rendered by re-entering Begin/End, often with the mode or the target
 * switched for a while. The path-builder overrides at the end send each incoming point to
 * measureBounds, clipPath or geometry, depending on the current mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.IO;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Layout.SvgAttributes;
using Dalronia.Xml.Markup.Core;
using Dalronia.Xml.PathFlattening;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Svg
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using KeywordFactory = Dalronia.Xml.AttributeFactory;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using TransformAttribute = Dalronia.Xml.Layout.SvgAttributes.TransformAttribute;
	using LineCap2 = Dalronia.Drawing.LineCap2;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using PathBuilder = Dalronia.CurvePath;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
    /// <summary>
    /// The context also serves as the unit resolver and the path builder that shapes are visited
    /// with. Its overrides of GetPercentageBase and GetParentLength supply the bases that lengths
    /// resolve against.
    /// </summary>
    internal class RenderContext : UnitResolverBase
    {
        /// <summary>
        /// Holds the states of the enclosing elements. The current state is kept in state, not on
        /// the stack, so Peek returns the parent of the current element.
        /// </summary>
        private readonly Stack<RenderState> stateStack;
        private RenderState state;
        /// <summary>
        /// Non-null only while GetObjectBoundingBox runs. Measure-mode points and text boxes are
        /// included into it.
        /// </summary>
        private PageBounds measureBounds;
        /// <summary>
        /// Non-null only inside RenderClipPath. Clip-mode points are forwarded to it after being
        /// transformed.
        /// </summary>
        private ClipPath<double> clipPath;
        /// <summary>
        /// Set by CollectGeometry. Geometry-mode segments are appended to it in transformed
        /// coordinates.
        /// </summary>
        private PathBuilder geometry;
        private SvgInputOptions options;
        /// <summary>
        /// Set by BeginForm when content units switch to the object bounding box, and cleared once
        /// the children are rendered. While it is set, ApplyStroke scales the line width back by
        /// the current matrix.
        /// </summary>
        private bool objectBoundingBoxUnits;
        private RenderMode2 mode;
        private GraphicsContext target;
        private Log log;
        private FileProvider resourceResolver;
        private DataSource imageSource;
        /// <summary>
        /// Post-incremented for each image load, so every DataSource created here gets its own id
        /// of the form "{source id}#{counter}".
        /// </summary>
        private int imageCounter;
        public readonly SvgSchema names;
        /// <summary>
        /// The same instance as the inherited converter until a step swaps converter. It maps user
        /// space to target coordinates for clips, matrices and gradient bounds.
        /// </summary>
        protected MatrixMapping viewport;
        /// <summary>
        /// An identity mapping, installed as converter by RenderShape in Measure and Clip modes.
        /// </summary>
        protected IPathConverter<double, double> defaultPainter;

        /// <summary>
        /// The initial state has no element, the given bounds and the identity transform, and is
        /// not on the stack. stateStack.Count is 0 until the first Begin.
        /// </summary>
        public RenderContext(GraphicsContext target, PageBounds bounds, Log log, FileProvider resourceResolver, DataSource imageSource, int imageCounter, SvgSchema names)
        {
            this.target = target;
            this.log = log;
            this.resourceResolver = resourceResolver;
            this.imageSource = imageSource;
            this.imageCounter = imageCounter;
            this.names = names;
            // converter and viewport start as one object, so a PageHeight set through
            // UpdatePageHeight is seen through both.
            converter = viewport = new MatrixMapping();
            defaultPainter = IdentityMapping.Instance;
            stateStack = new Stack<RenderState>();
            state = new RenderState(null, bounds, Matrix2.Identity);
            options = (SvgInputOptions)target.Host.Configuration[PageSetting.SvgInput];
            // One pixel as a multiple of the Absolute2 factor. At 96 pixels per inch this gives 72
            // / 96 = 0.75.
            double pixel = 72d / ((DocumentConfiguration)target.Host.Configuration[PageSetting.Document]).PixelsPerInch;
            // Each length unit kind maps to a multiplier. Absolute2 has factor 1 and is the kind
            // this class asks for when it resolves lengths. None and Absolute3 share the pixel
            // factor, so unitless lengths scale as Absolute3 does.
            unitFactors = new Dictionary<AttributeKind, double>();
            unitFactors.Add(AttributeKind.Millimeter, 2.834645669291339);
            unitFactors.Add(AttributeKind.Relative, 28.346456692913385);
            unitFactors.Add(AttributeKind.Absolute2, 1d);
            unitFactors.Add(AttributeKind.None, pixel);
            unitFactors.Add(AttributeKind.Absolute3, pixel);
            unitFactors.Add(AttributeKind.Inch, 72d);
            unitFactors.Add(AttributeKind.Pica, 12d);
            // Angle factors. Radian has factor 1 and is the kind the rotate and skew steps
            // request. None shares the Degree factor, so a unitless angle is scaled like a degree
            // value.
            customFactors = new Dictionary<AttributeKind, double>();
            customFactors.Add(AttributeKind.Degree, 0.017453292519943295);
            customFactors.Add(AttributeKind.None, 0.017453292519943295);
            customFactors.Add(AttributeKind.Radian, 1d);
            customFactors.Add(AttributeKind.Grad, 0.015707963267948967);
        }

        public int Depth { get; set; }

        public GraphicsContext Target
        {
            get { return target; }
        }

        public Log Log
        {
            get { return log; }
        }

        public FileProvider ResourceResolver
        {
            get { return resourceResolver; }
        }

        public DataSource ImageSource
        {
            get { return imageSource; }
        }

        public int ImageCounter
        {
            get { return imageCounter; }
        }

        /// <summary>
        /// The bounds that percentage lengths of the current element resolve against, through
        /// GetPercentageBase.
        /// </summary>
        public PageBounds CurrentBounds
        {
            get { return state.Bounds; }
        }

        public RenderMode2 Mode
        {
            get { return mode; }
        }

        public XmlElementNode CurrentElement
        {
            get { return state.Element; }
        }

        /// <summary>
        /// The new state copies the parent's bounds and transform, so the child starts in its
        /// parent's coordinate system until ApplyViewport, BeginForm or AppendTransform change its
        /// own copy.
        /// </summary>
        public void Begin(XmlElementNode element)
        {
            var next = new RenderState(element, state != null ? state.Bounds : null, state != null ? state.Transform : Matrix2.Identity);
            // In Paint mode a container element's NextSibling is set to the element that was
            // current before this call.
            if (element is ContainerElement && mode == RenderMode2.Paint)
            {
                element.NextSibling = state.Element;
            }
            // The old state is pushed before it is replaced, which is what lets Peek, IsOpen and
            // GetObjectBoundingBox reach the parent.
            stateStack.Push(state);
            state = next;
        }

        /// <summary>
        /// Any step that clipped or concatenated a matrix on the target first stored a SaveState id
        /// in clipId. Restoring to that depth undoes all of them in one call before the parent
        /// state comes back.
        /// </summary>
        public void End(XmlElementNode element)
        {
            // -1 means nothing was saved for this element. The first saver stores the id and later
            // savers reuse it, so a single restore is enough.
            if (state.clipId != -1)
            {
                target.RestoreDepth(state.clipId);
            }
            state = stateStack.Pop();
        }

        /// <summary>
        /// For the outermost element (its parent state has no element) x and y are 0 and the height
        /// is read through ReadY instead of ReadHeight. The box is in SVG user space (y down, the
        /// flipped readings turned back), as the aspect-ratio transform and the viewport clip take it.
        /// The first bounds computed become the target's bounds if it has none yet.
        /// </summary>
        public PageBounds CalculateBounds()
        {
            double x = stateStack.Peek().Element == null ? 0d : ReadX(names.X);
            double y = stateStack.Peek().Element == null ? 0d : -ReadHeight(names.Y);
            double width = ReadWidth(names.Width);
            double height = stateStack.Peek().Element == null ? -ReadY(names.Height) : -ReadHeight(names.Height);
            var bounds = new PageBounds(x, y, x + width, y + height);
            if (target.Bounds == null)
            {
                target.Bounds = bounds;
            }
            return bounds;
        }

        /// <summary>
        /// Items 0 to 3 are read as x, y, width and height in the Absolute2 kind, and the far
        /// corner is formed by adding. "10 20 100 50" gives (10, 20, 110, 70). Returns null when
        /// the current element has no viewBox.
        /// </summary>
        public PageBounds GetViewBox()
        {
            var viewBox = (ListAttribute)this[names.ViewBox];
            if (viewBox == null)
            {
                return null;
            }
            double x = GetAbsoluteLength(viewBox.Items[0]);
            double y = GetAbsoluteLength(viewBox.Items[1]);
            double width = GetAbsoluteLength(viewBox.Items[2]);
            double height = GetAbsoluteLength(viewBox.Items[3]);
            return new PageBounds(x, y, x + width, y + height);
        }

        /// <summary>
        /// Type 1 gives null at once. For the reference types -2 and -7, the search walks up from
        /// the current element, itself included, to the nearest SvgTextElement and looks the string
        /// up in its ElementsById. Null results when there is no such ancestor, the id is unknown,
        /// or the type is any other value.
        /// </summary>
        public XmlElementNode FindReference(AttributeValue value)
        {
            if (value.Type == 1)
            {
                return null;
            }
            ElementNode node = state.Element;
            while (node != null && !(node is SvgTextElement))
            {
                node = node.Parent;
            }
            XmlElementNode result = null;
            if (node != null)
            {
                if (value.Type == -2 || value.Type == -7)
                {
                    ((SvgTextElement)node).ElementsById.TryGetValue(value.ToString(), out result);
                }
            }
            return result;
        }

        /// <summary>
        /// Without a viewBox, the user space is taken as (0, 0) with the size of bounds. The aspect
        /// transform is computed from the original bounds before state.Bounds is replaced by the
        /// viewBox, so the children's percentages resolve against the viewBox.
        /// </summary>
        public void ApplyViewport(PageBounds bounds)
        {
            double x, y, width, height;
            var viewBox = (ListAttribute)this[names.ViewBox];
            if (viewBox == null)
            {
                x = y = 0d;
                width = bounds.Width;
                height = bounds.Height;
            }
            else
            {
                x = GetAbsoluteLength(viewBox.Items[0]);
                y = GetAbsoluteLength(viewBox.Items[1]);
                width = GetAbsoluteLength(viewBox.Items[2]);
                height = GetAbsoluteLength(viewBox.Items[3]);
            }
            Matrix2 transform = GetAspectRatioTransform(bounds, x, y, width, height);
            state.Bounds = new PageBounds(x, y, x + width, y + height);
            // With one state below, the current element is the outermost one and no clip is added.
            // Nested elements are clipped to their viewport rectangle, which is mapped through
            // viewport into target coordinates.
            if (stateStack.Count > 1)
            {
                if (state.clipId == -1)
                {
                    state.clipId = target.SaveState();
                }
                var clip = new ClipPath<double>();
                clip.LineTo(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
                var mapped = new ClipPath<double>();
                clip.Accept<double>(mapped, viewport);
                target.IntersectClip(mapped);
            }
            // The page height is refreshed before the matrix is appended, because in Paint mode
            // AppendTransform conjugates the matrix through viewport.
            UpdatePageHeight();
            AppendTransform(transform);
        }

        /// <summary>
        /// Items[1] picks the alignment and Items[2] picks whether the smaller or the larger of the
        /// two axis ratios is used. Type 1 stretches each axis on its own and falls through the
        /// switch unchanged. Any code not handled leaves null, which AppendTransform ignores.
        /// </summary>
        private Matrix2 GetAspectRatioTransform(PageBounds bounds, double x, double y, double width, double height)
        {
            Matrix2 result = null;
            var aspect = (ListAttribute)this[names.PreserveAspectRatio];
            // Non-uniform case: x maps with bounds.Width / width and y with bounds.Height /
            // height. A viewBox of 0 0 100 50 into 200x200 bounds scales by 2 and 4.
            if (aspect.Items[1].Type == 1)
            {
                result = new Matrix2(bounds.Width / width, 0d, 0d, bounds.Height / height, bounds.Left - x * bounds.Width / width, bounds.Bottom - y * bounds.Height / height);
            }
            double scale;
            if (aspect.Items[2].Type == 11)
            {
                scale = Math.Min(bounds.Width / width, bounds.Height / height);
            }
            else
            {
                scale = Math.Max(bounds.Width / width, bounds.Height / height);
            }
            // Cases 10, 7 and 4 pin the viewBox's right edge to bounds.Right. Cases 9, 6 and 3
            // centre it horizontally, and cases 8, 5 and 2 pin the left edge. Within each group y
            // is pinned to Top, centred, or pinned to Bottom. Example for case 6: bounds 200x100
            // at (0, 0), viewBox 0 0 100 100, smaller ratio 1, gives e = 100 − 50 = 50 and f = 50
            // − 50 = 0, so the content sits centred.
            switch (aspect.Items[1].Type)
            {
                case 10:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Right - scale * (x + width), bounds.Top - scale * (y + height));
                    break;
                case 7:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Right - scale * (x + width), bounds.Bottom + bounds.Height / 2d - scale * (y + height / 2d));
                    break;
                case 4:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Right - scale * (x + width), bounds.Bottom - scale * y);
                    break;
                case 9:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left + bounds.Width / 2d - scale * (x + width / 2d), bounds.Top - scale * (y + height));
                    break;
                case 6:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left + bounds.Width / 2d - scale * (x + width / 2d), bounds.Bottom + bounds.Height / 2d - scale * (y + height / 2d));
                    break;
                case 3:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left + bounds.Width / 2d - scale * (x + width / 2d), bounds.Bottom - scale * y);
                    break;
                case 8:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left - scale * x, bounds.Top - scale * (y + height));
                    break;
                case 5:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left - scale * x, bounds.Bottom + bounds.Height / 2d - scale * (y + height / 2d));
                    break;
                case 2:
                    result = new Matrix2(scale, 0d, 0d, scale, bounds.Left - scale * x, bounds.Bottom - scale * y);
                    break;
            }
            return result;
        }

        /// <summary>
        /// image is passed by ref so a caller can keep the loaded resource and skip loading on
        /// later calls. Each load failure is logged as a warning and never thrown. If appending the
        /// source fails, GetOrAppend is called again with a null source to get a fallback resource.
        /// </summary>
        public void DrawImage(ref PageBuilder image)
        {
            if (this[names.Href].Type == 1)
            {
                return;
            }
            // A Type 1 href returns before anything is loaded or drawn.
            string path = this[names.Href].ToString();
            if (image == null)
            {
                DataSource source;
                try
                {
                    source = DataSource.Create(path, null, imageSource, string.Format("{0}#{1}", imageSource.Id, imageCounter++), resourceResolver);
                }
                catch
                {
                    source = null;
                    log.Warning(ElementEventKind.ImageNotFound, string.Format("Can not open image file {0}.", path), state.Element);
                }
                try
                {
                    image = target.Host.Resources.GetOrAppend(source, log, null);
                }
                catch
                {
                    log.Warning(ElementEventKind.ImageNotFound, string.Format("Can not open image file {0} - Invalid or Unsupported image format.", path), state.Element);
                    image = target.Host.Resources.GetOrAppend(null, log, null);
                }
            }
            // A compact resource is drawn only when the PrintNotFound option is on.
            if (image.IsCompact && !options.PrintNotFound)
            {
                return;
            }
            double x = GetAbsoluteLength(this[names.X]);
            double y = GetAbsoluteLength(this[names.Y]);
            double width = GetAbsoluteLength(this[names.Width]);
            double height = GetAbsoluteLength(this[names.Height]);
            PageBounds imageBounds = image.Blocks[0].DefaultValue;
            // A missing width or height (NaN) takes the image's own size from its first block, so
            // an unsized image keeps its intrinsic dimensions.
            if (double.IsNaN(width))
            {
                width = imageBounds.Width;
            }
            if (double.IsNaN(height))
            {
                height = imageBounds.Height;
            }
            var frame = new PageBounds(x, y, x + width, y + height);
            // The element transform is applied before the Measure branch, so the measured frame
            // carries it through state.Transform.
            ApplyTransform();
            // In Measure mode the frame is fed through this context's own path-builder interface,
            // as a shape's points would be, and nothing is drawn.
            if (mode == RenderMode2.Measure)
            {
                ((IPathBuilder<double>)this).LineTo(x, y, x + width, y + height);
                return;
            }
            PenStyle style = PenStyle.Default;
            ApplyFill(ref style);
            RenderClipPath();
            RenderMarker();
            // The fit transform places the image's own bounds into the frame, following the
            // element's preserveAspectRatio.
            Matrix2 fit = GetAspectRatioTransform(frame, imageBounds.Left, imageBounds.Bottom, imageBounds.Width, imageBounds.Height);
            if (state.clipId == -1)
            {
                state.clipId = target.SaveState();
            }
            var clip = new ClipPath<double>();
            // The frame is mapped into target coordinates first, because here the ClipPath goes
            // straight to IntersectClip without a viewport pass.
            frame = viewport.TransformPoint(frame);
            clip.LineTo(frame.Left, frame.Bottom, frame.Right, frame.Top);
            target.IntersectClip(clip);
            AppendTransform(fit);
            imageBounds = viewport.TransformPoint(imageBounds);
            target.DrawSubContext(image.Blocks[0].Source, imageBounds);
        }

        /// <summary>
        /// Only children that are ContainerElement are visited, and any other child node is
        /// skipped.
        /// </summary>
        public void RenderChildren()
        {
            foreach (XmlElementNode child in state.Element.Children)
            {
                var container = child as ContainerElement;
                if (container != null)
                {
                    container.Accept(this);
                }
            }
        }

        /// <summary>
        /// Paint flattens the shape into a fresh ClipPath using this context as the resolver and
        /// draws it at once. The other modes visit the shape with this context as the builder, so
        /// its points reach the path-builder overrides. The converter is swapped for the visit and
        /// put back afterwards, because later Paint steps rely on it being viewport.
        /// </summary>
        public void RenderShape(IPathVisitable<LengthAttribute> shape, PenStyle style)
        {
            IPathConverter<double, double> previous;
            switch (mode)
            {
                case RenderMode2.Paint:
                    var path = new ClipPath<double>();
                    shape.Accept<double>(path, this);
                    target.Current.DrawPath(path, style);
                    return;
                case RenderMode2.Geometry:
                    previous = converter;
                    converter = NegatingMapping.Instance;
                    shape.Accept<double>(this, this);
                    converter = previous;
                    return;
                default:
                    previous = converter;
                    converter = defaultPainter;
                    shape.Accept<double>(this, this);
                    converter = previous;
                    return;
            }
        }

        /// <summary>
        /// Outside Paint this does nothing, so text sent here adds nothing to measured bounds.
        /// DrawText, by contrast, measures in Measure mode.
        /// </summary>
        public void RenderText(TextRange text, Matrix2 transform, PathCommandKind kind, PenStyle style)
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            target.DrawText(text, transform, kind, style);
        }

        /// <summary>
        /// Reads the value with unit kind None and no resolver. It is used for opacities and the
        /// miter limit, with defaultValue handed to GetLength.
        /// </summary>
        private double GetNumber(KeywordFactory key, double defaultValue)
        {
            return ((LengthAttribute)this[key]).GetLength(AttributeKind.None, null, defaultValue);
        }

        /// <summary>
        /// Passes LengthProperty.Width for every value it is used on, including y and height
        /// components.
        /// </summary>
        private double GetAbsoluteLength(AttributeValue value)
        {
            return ((LengthAttribute)value).GetLength(AttributeKind.Absolute2, this, LengthProperty.Width);
        }

        /// <summary>
        /// Uses Attributes.Get, so a missing attribute yields defaultValue rather than the
        /// indexer's result. A Relative2 value resolves against reference: BeginForm passes 1 in
        /// bounding-box units and the bounds size in user space. Any other value is resolved in the
        /// Absolute2 kind.
        /// </summary>
        public double GetLength(KeywordFactory key, double reference, double defaultValue)
        {
            AttributeValue value = state.Element.Attributes.Get(key);
            if (value != null)
            {
                if (value is LengthValue && ((LengthValue)value).Unit == AttributeKind.Relative2)
                {
                    return ((LengthAttribute)value).GetLength(AttributeKind.None, null, reference);
                }
                return ((LengthAttribute)value).GetLength(AttributeKind.Absolute2, this, LengthProperty.Width);
            }
            return defaultValue;
        }

        /// <summary>
        /// The Read methods pass the current element's attribute through the inherited Map methods.
        /// CalculateBounds and ApplyStroke depend on them.
        /// </summary>
        public double ReadX(KeywordFactory key)
        {
            return MapX((LengthAttribute)this[key]);
        }

        public double ReadY(KeywordFactory key)
        {
            return MapY((LengthAttribute)this[key]);
        }

        public double ReadWidth(KeywordFactory key)
        {
            return MapDeltaX((LengthAttribute)this[key]);
        }

        public double ReadHeight(KeywordFactory key)
        {
            return MapDeltaY((LengthAttribute)this[key]);
        }

        public double ReadNumber(KeywordFactory key)
        {
            return MapSize((LengthAttribute)this[key]);
        }

        /// <summary>
        /// Always maps through viewport, whatever converter is installed at the time.
        /// </summary>
        public PointD ToDevicePoint(double x, double y)
        {
            return new PointD(viewport.MapX(x), viewport.MapY(y));
        }

        /// <summary>
        /// Reads through the attribute indexer. Callers cast the result to the expected attribute
        /// type without checking.
        /// </summary>
        private AttributeValue this[KeywordFactory key]
        {
            get { return state.Element.Attributes[key]; }
        }

        /// <summary>
        /// X and Width use the bounds width, and Y and Height use the height. Radius uses the
        /// normalized diagonal: bounds of 300x400 give sqrt((90000 + 160000) / 2) ≈ 353.55. Auto
        /// returns a fixed constant, and any other property throws.
        /// </summary>
        protected override double GetPercentageBase(LengthProperty coordType)
        {
            switch (coordType)
            {
                case LengthProperty.X:
                case LengthProperty.Width:
                    return state.Bounds.Width;
                case LengthProperty.Y:
                case LengthProperty.Height:
                    return state.Bounds.Height;
                case LengthProperty.Radius:
                    return Math.Sqrt((state.Bounds.Width * state.Bounds.Width + state.Bounds.Height * state.Bounds.Height) / 2d);
                case LengthProperty.Auto:
                    return 6.283185307179586;
                default:
                    throw new ArgumentException("Invalid type of coordinates", "coordType");
            }
        }

        /// <summary>
        /// Font-relative lengths take the current container's text size. A non-container element
        /// gives NaN.
        /// </summary>
        protected override double GetParentLength()
        {
            var container = state.Element as ContainerElement;
            if (container == null)
            {
                return double.NaN;
            }
            return container.TextStyle.Size;
        }

        /// <summary>
        /// Works only in Paint mode and only when the caller asked for a stroke. With no paint, the
        /// Stroke bit is cleared from style, which tells the caller not to stroke.
        /// </summary>
        public void ApplyStroke(ref PenStyle style)
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            if ((style & PenStyle.Stroke) == 0)
            {
                return;
            }
            ColorValue color = GetPaint(names.Stroke, names.StrokeOpacity);
            if (color == null)
            {
                style = style & ~PenStyle.Stroke;
                return;
            }
            target.SetStrokeColor(color);
            double scale = 1d;
            // In bounding-box content units the current matrix scales the line width too. A unit
            // vector is pushed through that matrix and the width is divided by the root mean
            // square of the result. A scale of 100 on both axes gives dx = dy = 100 and scale
            // 1/100, so a width of 2 stays 2 on the page.
            if (objectBoundingBoxUnits)
            {
                bool compensate = true;
                // Compensation is skipped when stroke-width is given explicitly with unit None or
                // Relative2.
                if (state.Element.Attributes.Get(names.StrokeWidth) != null)
                {
                    var strokeWidth = state.Element.Attributes[names.StrokeWidth] as LengthValue;
                    compensate = strokeWidth.Unit != AttributeKind.None && strokeWidth.Unit != AttributeKind.Relative2;
                }
                if (compensate)
                {
                    double dx = 1d;
                    double dy = 1d;
                    target.State.EndArrow2.TransformDistance(ref dx, ref dy);
                    scale = 1d / Math.Sqrt(dx * dx / 2d + dy * dy / 2d);
                }
            }
            // Math.Abs keeps a negative stroke width from reaching the target.
            target.SetLineWidth(scale * Math.Abs(ReadNumber(names.StrokeWidth)));
            target.SetMiterLimit(GetNumber(names.StrokeMiterlimit, double.NaN));
            AttributeValue dashArray = this[names.StrokeDasharray];
            if (dashArray.Type != 1)
            {
                // The dash array gets one extra slot, and the last entry holds the dash offset. "5
                // 3" with offset 1 becomes [5, 3, 1]. A Type 1 value sets a null pattern instead.
                AttributeValue[] items = ((ListAttribute)dashArray).Items.ToArray();
                var dashes = new double[items.Length + 1];
                int i = 0;
                for (; i < items.Length; i++)
                {
                    dashes[i] = MapSize((LengthValue)items[i]);
                }
                dashes[i] = ReadNumber(names.StrokeDashoffset);
                target.SetDash(new DashPattern(dashes));
            }
            else
            {
                target.SetDash(new DashPattern((double[])null));
            }
            // Codes that are not handled leave the target's current setting in place.
            switch (this[names.StrokeLinecap].Type)
            {
                case 1:
                    target.SetLineJoin(LineCap2.Butt);
                    break;
                case 2:
                    target.SetLineJoin(LineCap2.Round);
                    break;
                case 3:
                    target.SetLineJoin(LineCap2.Square);
                    break;
            }
            switch (this[names.StrokeLinejoin].Type)
            {
                case 1:
                    target.SetLineCap(LineJoin2.Miter);
                    break;
                case 2:
                    target.SetLineCap(LineJoin2.Round);
                    break;
                case 3:
                    target.SetLineCap(LineJoin2.Bevel);
                    break;
            }
        }

        /// <summary>
        /// Same gating as ApplyStroke: Paint mode only, and the Fill bit is cleared when there is
        /// no paint, so the caller does not fill.
        /// </summary>
        public void ApplyFill(ref PenStyle style)
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            if ((style & PenStyle.Fill) == 0)
            {
                return;
            }
            ColorValue color = GetPaint(names.Fill, names.FillOpacity);
            if (color == null)
            {
                style = style & ~PenStyle.Fill;
                return;
            }
            target.SetFillColor(color);
        }

        /// <summary>
        /// Null or Type 1 means no paint. A reference is resolved and sent by the element's name
        /// code to the linear or radial gradient or to the pattern. An unresolved reference, or one
        /// of any other kind, gives null. A plain colour is scaled by opacity × the given opacity:
        /// 0.5 and 0.4 give 0.2.
        /// </summary>
        private ColorValue GetPaint(KeywordFactory paintKey, KeywordFactory opacityKey)
        {
            AttributeValue value = this[paintKey];
            if (value == null || value.Type == 1)
            {
                return null;
            }
            if (value.Type == -2 || value.Type == -7)
            {
                XmlElementNode element = FindReference(value);
                if (element != null)
                {
                    switch (element.Name.LocalName.Code)
                    {
                        case 451:
                            return GetGradientPaint(element, opacityKey, false);
                        case 629:
                            return GetGradientPaint(element, opacityKey, true);
                        case 600:
                            return GetPatternPaint(element, opacityKey);
                    }
                }
                return null;
            }
            return ((ColorAttribute)value).Color.WithScale(GetNumber(names.Opacity, 1d) * GetNumber(opacityKey, 1d));
        }

        /// <summary>
        /// Renders the pattern content into a new form that becomes the tile. If the pattern points
        /// at another pattern through href, that one is used instead, unless it is already being
        /// resolved: then the href is not followed and this pattern's own content is used. target
        /// must be put back after the tile is built, because BeginForm replaced it.
        /// </summary>
        private ColorValue GetPatternPaint(XmlElementNode element, KeywordFactory opacityKey)
        {
            // Begin makes the pattern element current so its attributes are read. Every return
            // path below calls End to balance it.
            Begin(element);
            if ((this[names.Href].Type == -2 || this[names.Href].Type == -7) && !IsOpen(FindReference(this[names.Href])))
            {
                ColorValue referenced = GetPaint(names.Href, opacityKey);
                End(element);
                return referenced;
            }
            GraphicsContext savedTarget = target;
            BeginForm(1d, names.PatternUnits, names.PatternContentUnits);
            RenderChildren();
            // Cleared here so that strokes outside the pattern's content are not compensated.
            objectBoundingBoxUnits = false;
            Matrix2 patternTransform = ParseTransform(this[names.PatternTransform]);
            // Conjugated through viewport so the pattern transform works in target coordinates
            // like the other matrices.
            patternTransform = viewport.Conjugate(patternTransform);
            End(element);
            // After End, state belongs to the element that uses the paint again. The save is taken
            // on the saved target so that element's End restores it.
            if (state.clipId == -1)
            {
                state.clipId = savedTarget.SaveState();
            }
            // target is still the form that BeginForm created, so the tile wraps that form and its
            // bounds. Its matrix combines the pattern transform with the saved target's
            // StartArrow2 matrix.
            var tile = new TileBrushColor(target, target.Bounds, TileBrushColor.TileMode.Tile, patternTransform.Multiply(savedTarget.State.StartArrow2));
            var result = new ColorValue(GetNumber(opacityKey, 1d), tile, null);
            target = savedTarget;
            return result;
        }

        /// <summary>
        /// True when element is the current element or one whose Begin is not yet matched by an
        /// End, as a paint server is while its href is followed.
        /// </summary>
        private bool IsOpen(XmlElementNode element)
        {
            if (element == null)
            {
                return false;
            }
            foreach (RenderState open in stateStack)
            {
                if (open.Element == element)
                {
                    return true;
                }
            }
            return state.Element == element;
        }

        /// <summary>
        /// Begin makes the gradient element current for its attribute reads, and each return path
        /// calls End. Only the first reference in an href chain is merged here.
        /// </summary>
        private ColorValue GetGradientPaint(XmlElementNode element, KeywordFactory opacityKey, bool radial)
        {
            Begin(element);
            if (this[names.Href].Type == -2 || this[names.Href].Type == -7)
            {
                XmlElementNode referenced = FindReference(this[names.Href]);
                if (referenced != null && referenced != element)
                {
                    int kind = referenced.Name.LocalName.Code;
                    // A gradient whose href names a pattern gives that pattern's paint instead.
                    if (kind == 600)
                    {
                        ColorValue pattern = GetPaint(names.Href, opacityKey);
                        End(element);
                        return pattern;
                    }
                    if (kind == 451 || kind == 629)
                    {
                        // Attributes the element lacks, except id, are copied from the referenced
                        // gradient into the element's own attribute set, so the merge stays on the
                        // tree.
                        foreach (KeyValuePair<KeywordFactory, AttributeValue> attribute in referenced.Attributes)
                        {
                            if (!ReferenceEquals(attribute.Key, names.Id) && element.Attributes.Get(attribute.Key) == null)
                            {
                                element.Attributes[attribute.Key] = attribute.Value;
                            }
                        }
                        // Stops are inherited only when the element has none of its own, and then
                        // every child of the referenced gradient is added.
                        if (element.FindChild(names.StopElement) == null)
                        {
                            foreach (ElementNode child in referenced.Children)
                            {
                                element.Children.Add(child);
                            }
                        }
                    }
                }
            }
            // Clamp is the default. Spread codes 3 and 2 select repeat and mirror.
            var spread = ColorGradient.WrapMode2.Clamp;
            switch (this[names.SpreadMethod].Type)
            {
                case 3:
                    spread = ColorGradient.WrapMode2.Repeat;
                    break;
                case 2:
                    spread = ColorGradient.WrapMode2.Mirror;
                    break;
            }
            GradientPoint start, end;
            PageBounds box;
            Matrix2 transform = radial ? GetRadialGradientGeometry(out start, out end, out box) : GetLinearGradientGeometry(out start, out end, out box);
            // A degenerate transform, such as a zero-size bounding box, draws nothing, and so does
            // a gradient without stops, so the paint becomes none.
            if (transform.M11 == 0d || transform.M22 == 0d || element.FindChild(names.StopElement) == null)
            {
                End(element);
                return null;
            }
            // The brush is built in the space given by the target's StartArrow2 matrix multiplied
            // by the gradient geometry transform.
            var brush = new GradientBrush(start, end, spread, (IEnumerable<ColorStop>)null, target.State.StartArrow2.Multiply(transform));
            double minOffset = double.PositiveInfinity;
            ColorValue firstColor = null;
            double maxOffset = double.NegativeInfinity;
            ColorValue lastColor = null;
            var stops = new ChainedDictionary<double, List<ColorValue>>();
            foreach (StopContent stop in element.Children.OfType<StopContent>())
            {
                double offset = stop.GetOffset();
                ColorValue color = stop.GetColor();
                // The strict comparison keeps the first colour met at the smallest offset. The
                // non-strict one below keeps the last colour met at the largest offset.
                if (minOffset > offset)
                {
                    minOffset = offset;
                    firstColor = color;
                }
                if (maxOffset <= offset)
                {
                    maxOffset = offset;
                    lastColor = color;
                }
                // Stops that share an offset are grouped. Each group adds a single stop carrying
                // its first and last colours, so two stops at 0.5 give a hard edge there.
                List<ColorValue> colors;
                if (!stops.TryGetValue(offset, out colors))
                {
                    stops.Add(offset, colors = new List<ColorValue>());
                }
                colors.Add(color);
            }
            // Missing ends are padded. Stops at 0.2 red and 0.8 blue also get 0 red and 1 blue.
            if (minOffset > 0d)
            {
                brush.AddStop(0d, firstColor);
            }
            if (maxOffset < 1d)
            {
                brush.AddStop(1d, lastColor);
            }
            foreach (KeyValuePair<double, List<ColorValue>> stop in stops)
            {
                brush.AddStop(stop.Key, stop.Value[0], stop.Value[stop.Value.Count - 1]);
            }
            End(element);
            var gradient = new ColorGradient(brush, GetNumber(opacityKey, 1d));
            // The gradient is applied to the current bounds, mapped into target coordinates and
            // then through the StartArrow2 matrix. Colours pass through unchanged.
            return gradient.Apply(target.State.StartArrow2.Transform((IRectangleGeometry)viewport.TransformPoint(state.Bounds)), new ColorGradient.ColorMapper(IdentityColor));
        }

        private static ColorValue IdentityColor(ColorValue color)
        {
            return color;
        }

        /// <summary>
        /// With gradientUnits Type 2 the gradient works in a square of side GetLength3 that is
        /// mapped onto the parent's measured bounding box. Otherwise it uses the current user-space
        /// bounds. The gradientTransform is multiplied in after that.
        /// </summary>
        protected Matrix2 GetLinearGradientGeometry(out GradientPoint start, out GradientPoint end, out PageBounds box)
        {
            Matrix2 transform = Matrix2.Identity;
            if (this[names.GradientUnits].Type == 2)
            {
                double size = GetLength3(AttributeKind.None, AttributeKind.Absolute2, LengthProperty.Width);
                box = new PageBounds(0d, 0d, size, size);
                transform = Matrix2.FromRectangles(box, GetObjectBoundingBox(true));
            }
            else
            {
                box = state.Bounds;
            }
            transform = transform.Multiply(ParseTransform(this[names.GradientTransform]));
            // The defaults give a horizontal gradient across the full box width: (0, 0) to (width,
            // 0).
            double x1 = GetLength(names.X1, box.Width, 0d);
            double x2 = GetLength(names.X2, box.Width, box.Width);
            double y1 = GetLength(names.Y1, box.Height, 0d);
            double y2 = GetLength(names.Y2, box.Height, 0d);
            // The flip maps (x, y) to (x, 1 − y), so y = 0.25 becomes 0.75 before the viewport
            // conjugation.
            var flip = new Matrix2(1d, 0d, 0d, -1d, 0d, 1d);
            start = new GradientPoint(flip.Transform(x1, y1));
            end = new GradientPoint(flip.Transform(x2, y2));
            return viewport.ConjugateFlipped(transform, 1d);
        }

        /// <summary>
        /// Same box and units handling as the linear case. cx and cy default to the box centre, fx
        /// and fy default to the centre, and r defaults to half the normalized diagonal.
        /// </summary>
        protected Matrix2 GetRadialGradientGeometry(out GradientPoint start, out GradientPoint end, out PageBounds box)
        {
            Matrix2 transform = Matrix2.Identity;
            if (this[names.GradientUnits].Type == 2)
            {
                double size = GetLength3(AttributeKind.None, AttributeKind.Absolute2, LengthProperty.Width);
                box = new PageBounds(0d, 0d, size, size);
                transform = Matrix2.FromRectangles(box, GetObjectBoundingBox(true));
            }
            else
            {
                box = state.Bounds;
            }
            transform = transform.Multiply(ParseTransform(this[names.GradientTransform]));
            double cx = GetLength(names.Cx, box.Width, box.Width / 2d);
            double fx = GetLength(names.Fx, box.Width, cx);
            double cy = GetLength(names.Cy, box.Height, box.Height / 2d);
            double fy = GetLength(names.Fy, box.Height, cy);
            double diagonal = Math.Sqrt((box.Width * box.Width + box.Height * box.Height) / 2d);
            double radius = GetLength(names.R, diagonal, diagonal / 2d);
            double distance = Math.Sqrt((fx - cx) * (fx - cx) + (fy - cy) * (fy - cy));
            // A focus outside the circle is pulled onto 98% of the radius along the same
            // direction. Centre (50, 50), r = 40 and focus (150, 50) give distance 100 and fx = 50
            // + 100 × 0.98 × 40 / 100 = 89.2.
            if (distance > radius)
            {
                fx = cx + (fx - cx) * 0.98 * radius / distance;
                fy = cy + (fy - cy) * 0.98 * radius / distance;
            }
            var flip = new Matrix2(1d, 0d, 0d, -1d, 0d, 1d);
            flip.Transform(ref cx, ref cy);
            flip.Transform(ref fx, ref fy);
            // The start circle sits at the focus with radius 0, and the end circle is the centre
            // with radius r.
            start = new GradientPoint(fx, fy, 0d);
            end = new GradientPoint(cx, cy, radius);
            return viewport.ConjugateFlipped(transform, 1d);
        }

        /// <summary>
        /// The rectangle is in user space and is mapped through viewport before it becomes a clip.
        /// The graphics state is saved once per element, so End removes the clip.
        /// </summary>
        public void IntersectClip(PageBounds rectangle)
        {
            if (state.clipId == -1)
            {
                state.clipId = target.SaveState();
            }
            var clip = new ClipPath<double>();
            rectangle = viewport.TransformPoint(rectangle);
            clip.LineTo(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Top);
            target.IntersectClip(clip);
        }

        /// <summary>
        /// Paint mode only. The mode becomes Clip, so the children's shape points reach clipPath
        /// through the path-builder overrides. Only a referenced element with name code 163 is
        /// rendered. The mode is restored before the clip is applied. An empty clip path leaves the
        /// target's clip as it was.
        /// </summary>
        public void RenderClipPath()
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            clipPath = new ClipPath<double>();
            RenderMode2 previous = mode;
            mode = RenderMode2.Clip;
            XmlElementNode element = FindReference(this[names.ClipPath]);
            if (element != null && element.Name.LocalName.Code == 163)
            {
                Begin(element);
                ApplyContentUnits(names.ClipPathUnits);
                ApplyTransform();
                RenderChildren();
                // A Type 2 clip-rule or fill-rule closes the collected path before it is used.
                if (this[names.ClipRule].Type == 2 || this[names.FillRule].Type == 2)
                {
                    clipPath.ClosePath();
                }
                End(element);
            }
            mode = previous;
            if (!clipPath.IsEmpty)
            {
                clipPath.EndPath();
                if (state.clipId == -1)
                {
                    state.clipId = target.SaveState();
                }
                var mapped = new ClipPath<double>();
                // Points were collected in user space with each state's transform applied, so the
                // whole path is mapped through viewport once here.
                clipPath.Accept<double>(mapped, viewport);
                target.IntersectClip(mapped);
            }
            clipPath = null;
        }

        /// <summary>
        /// Renders the element that the mask attribute references into a new form, using a default
        /// region size of 1.2. The form is handed to the saved target's State.Pattern. target is
        /// then put back, because BeginForm replaced it.
        /// </summary>
        public void RenderMarker()
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            XmlElementNode mask = FindReference(this[names.Mask]);
            if (mask == null)
            {
                return;
            }
            GraphicsContext savedTarget = target;
            Begin(mask);
            BeginForm(1.2, names.MaskUnits, names.MaskContentUnits);
            RenderChildren();
            objectBoundingBoxUnits = false;
            End(mask);
            if (state.clipId == -1)
            {
                state.clipId = savedTarget.SaveState();
            }
            savedTarget.State.Pattern = target;
            target = savedTarget;
        }

        /// <summary>
        /// Computes the form region in user space or as fractions of the parent's measured box,
        /// replaces target with a new form, and sets the content bounds. Callers must keep the
        /// previous target and restore it. For bounding-box units with box left 10 and width 200, x
        /// 0.1 gives 30 and the default width at 1.2 gives 240.
        /// </summary>
        private void BeginForm(double defaultSize, CssValueParser unitsKey, CssValueParser contentUnitsKey)
        {
            double width, height, x, y;
            if (this[unitsKey].Type == 1)
            {
                x = GetLength(names.X, state.Bounds.Width, 0d);
                width = GetLength(names.Width, state.Bounds.Width, defaultSize * state.Bounds.Width);
                y = GetLength(names.Y, state.Bounds.Height, 0d);
                height = GetLength(names.Height, state.Bounds.Height, defaultSize * state.Bounds.Height);
            }
            else
            {
                PageBounds box = GetObjectBoundingBox(true);
                x = GetLength(names.X, 1d, 0d) * box.Width + box.Left;
                width = GetLength(names.Width, 1d, defaultSize) * box.Width;
                y = GetLength(names.Y, 1d, 0d) * box.Height + box.Bottom;
                height = GetLength(names.Height, 1d, defaultSize) * box.Height;
            }
            // The region's corners go through the current converter, so the form's bounds are in
            // target coordinates.
            target = target.Host.Forms.Add(new PageBounds(converter.MapX(x), converter.MapY(y), converter.MapX(x + width), converter.MapY(y + height)));
            PageBounds viewBox = GetViewBox();
            if (viewBox == null)
            {
                // Type 2 content units give a unit square mapped onto the object box, and set
                // objectBoundingBoxUnits for ApplyStroke.
                if (this[contentUnitsKey].Type == 2)
                {
                    double size = GetLength3(AttributeKind.None, AttributeKind.Absolute2, LengthProperty.Width);
                    viewBox = new PageBounds(0d, 0d, size, size);
                    ApplyContentUnits(contentUnitsKey);
                    objectBoundingBoxUnits = true;
                }
                else if (defaultSize == 1d)
                {
                    target.ConcatMatrix(new Matrix2(1d, 0d, 0d, 1d, x, -y));
                    viewBox = new PageBounds(0d, 0d, width, height);
                }
                else
                {
                    viewBox = new PageBounds(x, y, x + width, y + height);
                }
            }
            else
            {
                // A viewBox is mapped onto the region instead.
                AppendTransform(Matrix2.FromRectangles(viewBox, new PageBounds(x, y, x + width, y + height)));
            }
            state.Bounds = viewBox;
        }

        /// <summary>
        /// Paint mode only. The start, mid and end references are resolved, and only
        /// AnimationElement targets are kept. Initialization and segment building run with
        /// NegatingMapping installed, and the converter is restored before any marker is drawn.
        /// </summary>
        public void RenderUses()
        {
            if (mode != RenderMode2.Paint)
            {
                return;
            }
            var start = FindReference(this[names.MarkerStart]) as AnimationElement;
            var middle = FindReference(this[names.MarkerMid]) as AnimationElement;
            var end = FindReference(this[names.MarkerEnd]) as AnimationElement;
            if (start == null && middle == null && end == null)
            {
                return;
            }
            IPathConverter<double, double> previous = converter;
            converter = NegatingMapping.Instance;
            if (start != null)
            {
                start.Initialize(this);
            }
            if (middle != null)
            {
                middle.Initialize(this);
            }
            if (end != null)
            {
                end.Initialize(this);
            }
            var builder = new PathSegment.SegmentBuilder(((RenderableElement)CurrentElement).styleList, this);
            converter = previous;
            foreach (PathSegment segment in builder.Segments)
            {
                // A segment with no incoming length but an outgoing one takes the start marker.
                // One with both takes the mid marker, and one with only an incoming length takes
                // the end marker. A segment with neither takes no marker.
                if (!segment.InLength.HasValue && segment.OutLength.HasValue && start != null)
                {
                    start.segment = segment;
                    start.Accept(this, AnimationElement.Type.Start);
                }
                if (segment.InLength.HasValue && segment.OutLength.HasValue && middle != null)
                {
                    middle.segment = segment;
                    middle.Accept(this, AnimationElement.Type.Middle);
                }
                if (segment.InLength.HasValue && !segment.OutLength.HasValue && end != null)
                {
                    end.segment = segment;
                    end.Accept(this, AnimationElement.Type.End);
                }
            }
        }

        public void ApplyTransform()
        {
            Matrix2 transform = ParseTransform(this[names.Transform]);
            AppendTransform(transform);
        }

        /// <summary>
        /// The element's transform is combined with a translation by its x and y. The bounds width
        /// and height serve as references, and x and y default to 0.
        /// </summary>
        public void ApplyTranslatedTransform()
        {
            double x = GetLength(names.X, state.Bounds.Width, 0d);
            double y = GetLength(names.Y, state.Bounds.Height, 0d);
            Matrix2 transform = ParseTransform(this[names.Transform]);
            transform = transform.Multiply(1d, 0d, 0d, 1d, x, y);
            if (!Matrix2.IsIdentity(transform))
            {
                AppendTransform(transform);
            }
        }

        /// <summary>
        /// Acts only for Type 2 units. The parent's box is measured, the bounds become a square of
        /// side GetLength3 from the origin, and a matrix maps that square onto the measured box.
        /// </summary>
        private void ApplyContentUnits(CssValueParser unitsKey)
        {
            if (this[unitsKey].Type == 2)
            {
                PageBounds box = GetObjectBoundingBox(true);
                double size = GetLength3(AttributeKind.None, AttributeKind.Absolute2, LengthProperty.Width);
                state.Bounds = new PageBounds(0d, 0d, size, size);
                AppendTransform(Matrix2.FromRectangles(state.Bounds, box));
            }
        }

        /// <summary>
        /// Null or identity matrices are dropped, which is also how the null result of
        /// GetAspectRatioTransform is ignored.
        /// </summary>
        public void AppendTransform(Matrix2 matrix)
        {
            if (Matrix2.IsNullOrIdentity(matrix))
            {
                return;
            }
            switch (mode)
            {
                // In Paint mode the matrix goes to the target, conjugated through viewport. The
                // save taken first lets End undo it.
                case RenderMode2.Paint:
                    if (state.clipId == -1)
                    {
                        state.clipId = target.SaveState();
                    }
                    target.ConcatMatrix(viewport.Conjugate(matrix));
                    return;
                // In Measure mode the matrix is accumulated only when the parent state is not the
                // one being measured. The measured element's own transform is therefore left out,
                // while its descendants' transforms apply.
                case RenderMode2.Measure:
                    if (stateStack.Count > 0 && !stateStack.Peek().IsMeasuring)
                    {
                        state.Transform = state.Transform.Multiply(matrix);
                        return;
                    }
                    break;
                default:
                    // Geometry and Clip modes always accumulate into state.Transform, which the
                    // point overrides apply.
                    state.Transform = state.Transform.Multiply(matrix);
                    break;
            }
        }

        /// <summary>
        /// A non-list value gives identity. Steps are multiplied in list order. A step with an
        /// argument count that its kind does not accept is skipped: kind 1 needs exactly 6
        /// arguments, and the others need at least 1.
        /// </summary>
        public Matrix2 ParseTransform(AttributeValue value)
        {
            var list = value as ListAttribute;
            Matrix2 result = Matrix2.Identity;
            if (list == null)
            {
                return result;
            }
            for (int i = 0; i < list.Items.Count; i++)
            {
                var step = (TransformAttribute.TransformStep)list.Items[i];
                int count = step.Arguments.Items.Count;
                switch (step.Kind)
                {
                    case 1:
                        if (count == 6)
                        {
                            result = result.Multiply(step[0].Value, step[1].Value, step[2].Value, step[3].Value,
                                step[4].GetLength(AttributeKind.Absolute2, this, LengthProperty.Width),
                                step[5].GetLength(AttributeKind.Absolute2, this, LengthProperty.Height));
                        }
                        break;
                    case 2:
                        if (count >= 1)
                        {
                            // A missing second translation argument becomes 0.
                            result = result.Multiply(1d, 0d, 0d, 1d,
                                step[0].GetLength(AttributeKind.Absolute2, this, LengthProperty.Width),
                                count > 1 ? step[1].GetLength(AttributeKind.Absolute2, this, LengthProperty.Height) : 0d);
                        }
                        break;
                    case 3:
                        if (count >= 1)
                        {
                            // A missing second scale argument repeats the first, so "scale(2)"
                            // gives (2, 0, 0, 2).
                            result = result.Multiply(step[0].Value, 0d, 0d, count > 1 ? step[1].Value : step[0].Value, 0d, 0d);
                        }
                        break;
                    case 4:
                        if (count >= 1)
                        {
                            double angle = step[0].GetLength(AttributeKind.Radian, this, LengthProperty.Auto);
                            // With three arguments the rotation keeps (cx, cy) fixed. An angle of
                            // 90 and a centre of (10, 0) give e = 10 and f = −10, and the centre
                            // maps to itself. With two arguments the rotation is about the origin.
                            if (count == 3)
                            {
                                double cx = step[1].GetLength(AttributeKind.Absolute2, this, LengthProperty.Width);
                                double cy = step[2].GetLength(AttributeKind.Absolute2, this, LengthProperty.Height);
                                result = result.Multiply(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle),
                                    cx * (1d - Math.Cos(angle)) + cy * Math.Sin(angle),
                                    -cx * Math.Sin(angle) + cy * (1d - Math.Cos(angle)));
                            }
                            else
                            {
                                result = result.Multiply(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), 0d, 0d);
                            }
                        }
                        break;
                    case 5:
                        if (count >= 1)
                        {
                            result = result.Multiply(1d, 0d, Math.Tan(step[0].GetLength(AttributeKind.Radian, this, LengthProperty.Auto)), 1d, 0d, 0d);
                        }
                        break;
                    case 6:
                        if (count >= 1)
                        {
                            result = result.Multiply(1d, Math.Tan(step[0].GetLength(AttributeKind.Radian, this, LengthProperty.Auto)), 0d, 1d, 0d, 0d);
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// With useParent the current state is popped so the parent is measured, then pushed back.
        /// The element is visited again in Measure mode into an empty measureBounds. Mode, state
        /// and measureBounds are restored before returning.
        /// </summary>
        private PageBounds GetObjectBoundingBox(bool useParent)
        {
            RenderState saved = null;
            if (useParent)
            {
                saved = state;
                state = stateStack.Pop();
            }
            RenderMode2 previous = mode;
            mode = RenderMode2.Measure;
            measureBounds = PageBounds.Empty();
            state.IsMeasuring = true;
            ((ContainerElement)state.Element).Accept(this);
            state.IsMeasuring = false;
            PageBounds result = measureBounds;
            measureBounds = null;
            mode = previous;
            if (useParent)
            {
                stateStack.Push(state);
                state = saved;
            }
            return result;
        }

        /// <summary>
        /// Only while converter is still a MatrixMapping. Target bounds with bottom 0 and top 500
        /// give a page height of 500.
        /// </summary>
        private void UpdatePageHeight()
        {
            var mapping = converter as MatrixMapping;
            if (mapping != null)
            {
                mapping.PageHeight = target.Bounds.Bottom + target.Bounds.Top;
            }
        }

        /// <summary>
        /// Returns null outside Paint. The content is visited in Geometry mode, so its lines and
        /// curves are appended through the path-builder overrides in transformed coordinates.
        /// </summary>
        public PathBuilder CollectGeometry(PathContent content)
        {
            if (mode != RenderMode2.Paint)
            {
                return null;
            }
            geometry = new PathBuilder();
            RenderMode2 previous = mode;
            mode = RenderMode2.Geometry;
            content.Accept(this);
            mode = previous;
            return geometry;
        }

        /// <summary>
        /// Outside Measure mode the text is drawn. In Measure mode an estimated box is built from
        /// the glyph advances and extents, transformed by the given matrix and then the state's
        /// transform, and all four corners are included into measureBounds.
        /// </summary>
        public void DrawText(TextRange text, Matrix2 transform, PathCommandKind kind, PenStyle style)
        {
            if (mode != RenderMode2.Measure)
            {
                target.DrawText(text, transform, kind, style);
                return;
            }
            var cursor = new FilteredCursor(text.Start);
            TextCursor end = text.End;
            SideNames side = SideNames.Create(0, kind);
            double width = 0d;
            double descent = double.PositiveInfinity;
            double ascent = double.NegativeInfinity;
            while (cursor.MoveNext(end, 65535))
            {
                TextBuffer.TextElement element = cursor.Current;
                if (!element.IsSkipped && !element.IsHidden && element.Style != null)
                {
                    // A space (32) also adds word spacing. Each glyph adds (letterSpacing + (width
                    // + kerning) × fontSize) × horizontalScale: 0, 0.5, 0 and 10 at scale 1 give
                    // 5.
                    if (element.Character == 32)
                    {
                        width += cursor.WordSpacing * cursor.HorizontalScale;
                    }
                    width += (cursor.LetterSpacing + (element.Style.Width(side) + cursor.Kerning) * cursor.FontSize) * cursor.HorizontalScale;
                    descent = Math.Min(descent, element.Style.GetEndValue(side) * cursor.FontSize);
                    ascent = Math.Max(ascent, element.Style.GetStartValue(side) * cursor.FontSize);
                }
            }
            if (double.IsNegativeInfinity(descent) || double.IsNegativeInfinity(ascent))
            {
                return;
            }
            IRectangleGeometry rectangle = Dalronia.Formatting.EdgeValues.Create(side, ascent, descent, 0d, width).GetBoundingBox(default(PointD), side);
            rectangle = transform.Transform(rectangle);
            measureBounds.Include(state.Transform.Transform(rectangle.InnerLeft, rectangle.InnerTop));
            measureBounds.Include(state.Transform.Transform(rectangle.InnerRight, rectangle.InnerBottom));
            measureBounds.Include(state.Transform.Transform(rectangle.OuterLeft, rectangle.OuterTop));
            measureBounds.Include(state.Transform.Transform(rectangle.OuterRight, rectangle.OuterBottom));
        }

        public void DrawText(TextRange text, double x, double y, PathCommandKind kind)
        {
            if (mode != RenderMode2.Measure)
            {
                target.DrawText(text, x, y, kind);
                return;
            }
            DrawText(text, new Matrix2(1d, 0d, 0d, 1d, x, y), kind, PenStyle.Default);
        }

        /// <summary>
        /// NaN coordinates throw before anything is recorded. In Clip mode x and y are transformed
        /// in place, so the base call then receives the transformed point. In Paint mode only the
        /// base call runs.
        /// </summary>
        public override void SetOrigin(double x, double y)
        {
            if (double.IsNaN(x))
            {
                throw new FormatException("X is Nan");
            }
            if (double.IsNaN(y))
            {
                throw new FormatException("Y is Nan");
            }
            ClampPair(ref x, ref y);
            switch (mode)
            {
                case RenderMode2.Measure:
                    measureBounds.Include(state.Transform.Transform(x, y));
                    break;
                case RenderMode2.Clip:
                    state.Transform.Transform(ref x, ref y);
                    clipPath.SetOrigin(x, y);
                    break;
            }
            base.SetOrigin(x, y);
        }

        /// <summary>
        /// NaN coordinates throw, and the point is clamped before the mode decides where it goes.
        /// </summary>
        public override void MoveTo(double x, double y)
        {
            if (double.IsNaN(x))
            {
                throw new FormatException("X is Nan");
            }
            if (double.IsNaN(y))
            {
                throw new FormatException("Y is Nan");
            }
            ClampPair(ref x, ref y);
            switch (mode)
            {
                case RenderMode2.Measure:
                    measureBounds.Include(state.Transform.Transform(x, y));
                    break;
                case RenderMode2.Clip:
                    state.Transform.Transform(ref x, ref y);
                    clipPath.MoveTo(x, y);
                    break;
                case RenderMode2.Geometry:
                    // In Geometry mode each segment is recorded from the previous point, lastX and
                    // lastY, which the base call then updates. The base call has to stay last, and
                    // gets x and y untransformed, as SetOrigin passes them.
                    Vector end = state.Transform.Transform(x, y);
                    Vector last = state.Transform.Transform(lastX, lastY);
                    geometry.AddLine(last.X, last.Y, end.X, end.Y);
                    break;
            }
            base.MoveTo(x, y);
        }

        /// <summary>
        /// Each of the six coordinates is checked for NaN separately so the exception names the one
        /// at fault. The first two points are the controls and the third is the end. In Clip mode
        /// all three are transformed in place before the base call.
        /// </summary>
        public override void SetLastPoint(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            if (double.IsNaN(x1))
            {
                throw new FormatException("p1X is Nan");
            }
            if (double.IsNaN(y1))
            {
                throw new FormatException("p1Y is Nan");
            }
            if (double.IsNaN(x2))
            {
                throw new FormatException("p2X is Nan");
            }
            if (double.IsNaN(y2))
            {
                throw new FormatException("p2Y is Nan");
            }
            if (double.IsNaN(x3))
            {
                throw new FormatException("p3X is Nan");
            }
            if (double.IsNaN(y3))
            {
                throw new FormatException("p3Y is Nan");
            }
            ClampPair(ref x1, ref y1);
            ClampPair(ref x2, ref y2);
            ClampPair(ref x3, ref y3);
            switch (mode)
            {
                case RenderMode2.Measure:
                    measureBounds.Include(state.Transform.Transform(x1, y1));
                    measureBounds.Include(state.Transform.Transform(x2, y2));
                    measureBounds.Include(state.Transform.Transform(x3, y3));
                    break;
                case RenderMode2.Clip:
                    state.Transform.Transform(ref x1, ref y1);
                    state.Transform.Transform(ref x2, ref y2);
                    state.Transform.Transform(ref x3, ref y3);
                    clipPath.SetLastPoint(x1, y1, x2, y2, x3, y3);
                    break;
                case RenderMode2.Geometry:
                    Vector c1 = state.Transform.Transform(x1, y1);
                    Vector c2 = state.Transform.Transform(x2, y2);
                    Vector end = state.Transform.Transform(x3, y3);
                    Vector last = state.Transform.Transform(lastX, lastY);
                    // The curve starts at the previous point, which the base call then updates.
                    geometry.AddCurve(last.X, last.Y, c1.X, c1.Y, c2.X, c2.Y, end.X, end.Y);
                    break;
            }
            base.SetLastPoint(x1, y1, x2, y2, x3, y3);
        }

        /// <summary>
        /// In Geometry mode a closing line is added from the last point back to the origin, both
        /// transformed.
        /// </summary>
        public override void ResetToOrigin()
        {
            switch (mode)
            {
                case RenderMode2.Clip:
                    clipPath.ResetToOrigin();
                    break;
                case RenderMode2.Geometry:
                    Vector last = state.Transform.Transform(lastX, lastY);
                    Vector origin = state.Transform.Transform(originX, originY);
                    geometry.AddLine(last.X, last.Y, origin.X, origin.Y);
                    break;
            }
            base.ResetToOrigin();
        }

        /// <summary>
        /// Only Clip mode records anything. There is no base call here, so in the other modes a
        /// close does nothing.
        /// </summary>
        public override void ClosePath()
        {
            if (mode == RenderMode2.Clip)
            {
                clipPath.ClosePath();
            }
        }

        /// <summary>
        /// Per-element state. Bounds and Transform are replaced in place by ApplyViewport,
        /// BeginForm, ApplyContentUnits and AppendTransform, so changes stay local to the element
        /// and vanish when End pops it.
        /// </summary>
        private class RenderState
        {
            internal XmlElementNode Element;
            internal PageBounds Bounds;
            internal Matrix2 Transform;
            /// <summary>
            /// Set on the state being measured during GetObjectBoundingBox, so that AppendTransform
            /// can leave out that element's own transform.
            /// </summary>
            internal bool IsMeasuring;
            internal int clipId = -1;

            public RenderState(XmlElementNode element, PageBounds bounds, Matrix2 transform)
            {
                Element = element;
                Bounds = bounds;
                Transform = transform;
            }
        }

        /// <summary>
        /// Paint is 0, so a new context starts in Paint mode. The other modes are set only for a
        /// while and restored afterwards.
        /// </summary>
        public enum RenderMode2
        {
            Paint = 0,
            Measure = 1,
            Geometry = 2,
            Clip = 3,
        }
    }
}
