/*
 * Defines the SVG element classes for markers, basic shapes, nested svg roots, symbols, text, text
 * on a path, text references and use references. Each element class has a static Create factory
 * that wraps its constructor. Shape classes fill their Path from attributes in BuildPath.
 * Renderable classes put their work between context.Begin and context.End, and most then call
 * FinishRender. Text is handled in two passes: CollectText records start and end cursors into a
 * TextBuilder, then Layout walks the child text elements, threading x and y by reference and
 * sharing one GlyphPositions map. Id references are resolved through an ElementsById dictionary
 * that nested svg elements share with their enclosing svg.
 */
using System;
using System.Collections.Generic;
using Dalronia.Binary;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Publisher.Configuration;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Svg.Attributes;

namespace Dalronia.Xml.Svg.Elements
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using ElementContext = Dalronia.Xml.QualifiedName;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using ParseContext = Dalronia.Xml.XmlTree;
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Marker that Initialize sizes and maps into marker space, and that Render then places at a
    /// path vertex. Initialize must run before Render, because Render reads the transform, refX,
    /// refY and orient fields that Initialize fills. The caller sets Vertex before Render.
    /// </summary>
    internal class MarkerElement : SvgElement
    {
        /// <summary>
        /// Maps viewBox coordinates into the marker rectangle. It is built from the
        /// preserveAspectRatio list in Initialize.
        /// </summary>
        private Matrix2 transform;
        private double refX;
        private double refY;
        /// <summary>
        /// Fixed orientation in radians, or NaN when the orient attribute is not a length, which
        /// tells Render to derive the angle from the vertex.
        /// </summary>
        private double orient;
        private Rectangle2 bounds;
        public MarkerVertex Vertex;

        internal MarkerElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new MarkerElement(context, parent, parseContext);
        }

        /// <summary>
        /// Computes the marker's bounds, its viewBox-to-bounds transform, the reference point in
        /// marker space and the orientation. When markerUnits has type code 1, width and height are
        /// multiplied by the host element's stroke width in points, divided by the unit factor, so
        /// a stroke twice as wide gives a marker twice as large.
        /// </summary>
        public void Initialize(RenderContext context)
        {
            double scale = 1d;
            if (Attributes[context.Names.MarkerUnits].Type == 1)
            {
                scale = ((LengthAttribute)context.HostElement.Attributes[context.Names.StrokeWidth]).GetLength(LengthUnit.Point, context, Measure.Axis.R)
                    / context.GetUnitFactor(LengthUnit.None, LengthUnit.Point, Measure.Axis.R);
            }

            double markerWidth = ((LengthAttribute)Attributes[context.Names.MarkerWidth]).GetLength(LengthUnit.Point, context, Measure.Axis.Width);
            double markerHeight = ((LengthAttribute)Attributes[context.Names.MarkerHeight]).GetLength(LengthUnit.Point, context, Measure.Axis.Height);
            bounds = new Rectangle2(0d, 0d, markerWidth * scale, markerHeight * scale);

            // Without a viewBox, the view rectangle equals the bounds, so the scale factors below
            // become 1 and the offsets become 0.
            double viewX, viewY, viewWidth, viewHeight;
            ListAttribute viewBox = (ListAttribute)Attributes[context.Names.ViewBox];
            if (viewBox == null)
            {
                viewX = viewY = 0d;
                viewWidth = bounds.Width;
                viewHeight = bounds.Height;
            }
            else
            {
                viewX = ((LengthValue)viewBox.Items[0]).GetLength(LengthUnit.Point, context, Measure.Axis.X);
                viewY = ((LengthValue)viewBox.Items[1]).GetLength(LengthUnit.Point, context, Measure.Axis.Y);
                viewWidth = ((LengthValue)viewBox.Items[2]).GetLength(LengthUnit.Point, context, Measure.Axis.Width);
                viewHeight = ((LengthValue)viewBox.Items[3]).GetLength(LengthUnit.Point, context, Measure.Axis.Height);
            }

            ListAttribute aspectRatio = (ListAttribute)Attributes[context.Names.PreserveAspectRatio];
            // Type code 1 in the alignment slot selects a non-uniform fit: each axis is scaled on
            // its own. For example, bounds of 10 by 20 with a 5 by 5 viewBox at the origin give
            // scale factors 2 and 4. None of the switch cases below match code 1, so this matrix
            // is kept.
            if (aspectRatio.Items[1].Type == 1)
            {
                transform = new Matrix2(bounds.Width / viewWidth, 0d, 0d, bounds.Height / viewHeight,
                    bounds.Left - viewX * bounds.Width / viewWidth, bounds.Bottom - viewY * bounds.Height / viewHeight);
            }

            // Type code 11 in the third list item picks the smaller ratio, so the whole viewBox
            // fits inside the bounds. Any other code picks the larger ratio, so the view fills the
            // bounds and may overflow. With ratios 2 and 4, this gives 2 or 4.
            double uniformScale;
            if (aspectRatio.Items[2].Type == 11)
            {
                uniformScale = Math.Min(bounds.Width / viewWidth, bounds.Height / viewHeight);
            }
            else
            {
                uniformScale = Math.Max(bounds.Width / viewWidth, bounds.Height / viewHeight);
            }

            // Candidate translations that align the left, center or right of the scaled view on
            // the x axis, and the bottom, middle or top on the y axis. For example, bounds 10 wide
            // with a view 5 wide at x 0 and uniform scale 2 give center = 0 + 5 - 2 * 2.5 = 0.
            double left = bounds.Left - uniformScale * viewX;
            double center = bounds.Left + bounds.Width / 2d - uniformScale * (viewX + viewWidth / 2d);
            double right = bounds.Right - uniformScale * (viewX + viewWidth);
            double bottom = bounds.Bottom - uniformScale * viewY;
            double middle = bounds.Bottom + bounds.Height / 2d - uniformScale * (viewY + viewHeight / 2d);
            double top = bounds.Top - uniformScale * (viewY + viewHeight);

            // Codes 2 to 10 pair one x alignment with one y alignment: three x choices within each
            // y row, and the rows go bottom, middle, top.
            switch (aspectRatio.Items[1].Type)
            {
                case 2:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, left, bottom);
                    break;
                case 3:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, center, bottom);
                    break;
                case 4:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, right, bottom);
                    break;
                case 5:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, left, middle);
                    break;
                case 6:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, center, middle);
                    break;
                case 7:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, right, middle);
                    break;
                case 8:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, left, top);
                    break;
                case 9:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, center, top);
                    break;
                case 10:
                    transform = new Matrix2(uniformScale, 0d, 0d, uniformScale, right, top);
                    break;
            }

            // The reference point is read in viewBox units and pushed through the transform, so
            // Render can subtract it directly in marker-space coordinates.
            refX = ((LengthAttribute)Attributes[context.Names.RefX]).GetLength(LengthUnit.Point, context, Measure.Axis.X);
            refY = ((LengthAttribute)Attributes[context.Names.RefY]).GetLength(LengthUnit.Point, context, Measure.Axis.Y);
            transform.Transform(ref refX, ref refY);

            LengthAttribute orientAttribute = Attributes[context.Names.Orient] as LengthAttribute;
            if (orientAttribute != null)
            {
                orient = orientAttribute.GetLength(LengthUnit.Radian, context, Measure.Axis.Angle);
                return;
            }
            orient = double.NaN;
        }

        /// <summary>
        /// Places the marker at Vertex. It applies the combined transform and the state between
        /// Begin and End.
        /// </summary>
        public void Render(RenderContext context, Type position)
        {
            context.Begin(this);
            // The stored orientation is negated here. A NaN orient stays NaN after negation, which
            // selects the automatic angle below.
            double angle = -orient;
            if (double.IsNaN(angle))
            {
                switch (position)
                {
                    case Type.Start:
                        angle = Vertex.OutAngle.Value;
                        break;
                    // A middle marker uses the mean of the incoming and outgoing angles, plus pi
                    // when the outgoing angle exceeds pi/2. For example, in 0 and out pi give pi/2
                    // + pi = 3pi/2.
                    case Type.Middle:
                        angle = (Vertex.OutAngle.Value + Vertex.InAngle.Value) / 2d;
                        if (Vertex.OutAngle.Value > Math.PI / 2d)
                        {
                            angle += Math.PI;
                        }
                        break;
                    case Type.End:
                        angle = Vertex.InAngle.Value;
                        break;
                }
            }

            // Rotates about the vertex position and translates so that the transformed reference
            // point lands on the vertex. The result is then combined with the viewBox transform.
            Matrix2 placement = Matrix2.CreateRotation(angle, Vertex.Position.X, Vertex.Position.Y)
                .Multiply(new Matrix2(1d, 0d, 0d, 1d, Vertex.Position.X - refX, Vertex.Position.Y - refY));
            context.ApplyTransform(placement.Multiply(transform));
            context.ApplyState();
            context.End(this);
        }

        /// <summary>
        /// Which vertex of the path the marker is drawn at. Render uses it to choose the automatic
        /// angle.
        /// </summary>
        public enum Type
        {
            Start,
            Middle,
            End
        }
    }

    internal class PathElement : ShapeElement
    {
        private PathElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new PathElement(context, parent, parseContext);
        }

        /// <summary>
        /// Copies the parsed path from the path data attribute. When the attribute is absent, Path
        /// is left as it was.
        /// </summary>
        public override void BuildPath()
        {
            PathDataAttribute data = (PathDataAttribute)Attributes[Names.PathData];
            if (data == null)
            {
                return;
            }
            Path = data.Path;
        }
    }

    internal class PolygonElement : ShapeElement
    {
        private PolygonElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new PolygonElement(context, parent, parseContext);
        }

        /// <summary>
        /// Builds a closed outline from a flat list of alternating x and y lengths. Six items give
        /// three points: a MoveTo, two LineTo calls and a ClosePath.
        /// </summary>
        public override void BuildPath()
        {
            ListAttribute points = (ListAttribute)Attributes[Names.Points];
            if (points == null)
            {
                return;
            }
            int count = points.Items.Count / 2;
            // An odd item count or an empty list adds nothing to the path, so a list with a
            // trailing unpaired coordinate produces no shape at all.
            if (count * 2 != points.Items.Count || count < 1)
            {
                return;
            }
            Path.MoveTo((LengthAttribute)points.Items[0], (LengthAttribute)points.Items[1]);
            for (int i = 1; i < count; i++)
            {
                Path.LineTo((LengthAttribute)points.Items[2 * i], (LengthAttribute)points.Items[2 * i + 1]);
            }
            Path.ClosePath();
        }
    }

    internal class PolylineElement : ShapeElement
    {
        private PolylineElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new PolylineElement(context, parent, parseContext);
        }

        /// <summary>
        /// Builds an open line from alternating x and y lengths, with the same even-count and
        /// non-empty checks as the polygon. No ClosePath is added.
        /// </summary>
        public override void BuildPath()
        {
            ListAttribute points = (ListAttribute)Attributes[Names.Points];
            if (points == null)
            {
                return;
            }
            int count = points.Items.Count / 2;
            if (count * 2 != points.Items.Count || count < 1)
            {
                return;
            }
            Path.MoveTo((LengthAttribute)points.Items[0], (LengthAttribute)points.Items[1]);
            for (int i = 1; i < count; i++)
            {
                Path.LineTo((LengthAttribute)points.Items[2 * i], (LengthAttribute)points.Items[2 * i + 1]);
            }
            // Resets PaintCanvas to Canvas.Empty after the points are added.
            PaintCanvas = Canvas.Empty;
        }
    }

    internal class RectElement : ShapeElement
    {
        private RectElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new RectElement(context, parent, parseContext);
        }

        /// <summary>
        /// Maps one of two attribute ids to the value of the other id on the same node. Any other
        /// id throws an ArgumentException.
        /// </summary>
        public static AttributeValue GetOppositeRadius(XmlNode node, AttributeKey tagA)
        {
            switch (tagA.LocalName.Id)
            {
                case 4554:
                    return node.Attributes.Get(4555);
                case 4555:
                    return node.Attributes.Get(4554);
                default:
                    throw new ArgumentException("Unknown tag", "tagA");
            }
        }

        /// <summary>
        /// Adds a rectangle from (x, y) to (x + width, y + height), with corner radii rx and ry,
        /// using the lengths that Get resolves for each attribute.
        /// </summary>
        public override void BuildPath()
        {
            Path.AddRoundRectangle(Get(Names.X), Get(Names.Y), Get(Names.X) + Get(Names.Width), Get(Names.Y) + Get(Names.Height), Get(Names.Rx), Get(Names.Ry));
        }
    }

    /// <summary>
    /// An svg element that owns or shares the id table and the text style builder for everything
    /// nested in it.
    /// </summary>
    internal class SvgSvgElement : RenderableElement
    {
        /// <summary>
        /// Depth is not read or written by any code in this file.
        /// </summary>
        internal int Depth;
        /// <summary>
        /// Maps id strings to elements. Nested svg elements share one instance with their enclosing
        /// svg, so a lookup from any level sees the same table.
        /// </summary>
        public Dictionary<string, SvgElement> ElementsById;
        private TextLayout.Builder textCategoryBuilder;

        private SvgSvgElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
            // When the parent has the same tag, the table is borrowed from the nearest svg found
            // by walking up from the parent. Otherwise this element starts a fresh table.
            if (parent != null && Utils.Equals<Tag>(parent.Name.Tag, context.Tag))
            {
                ElementsById = FindSvg(parent).ElementsById;
                return;
            }
            ElementsById = new Dictionary<string, SvgElement>();
        }

        /// <summary>
        /// Walks up the Parent chain, starting at node itself, and returns the first SvgSvgElement
        /// found, or null when the chain ends without one.
        /// </summary>
        public static SvgSvgElement FindSvg(XmlNode node)
        {
            XmlNode current = node;
            while (current != null && !(current is SvgSvgElement))
            {
                current = current.Parent;
            }
            return current as SvgSvgElement;
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new SvgSvgElement(context, parent, parseContext);
        }

        /// <summary>
        /// Builds the root text layout builder with its own sets of spacing styles, spacing data,
        /// font families, fonts and layouts. The first two sets are seeded with defaults. It must
        /// be called on the outermost svg before TextCategoryBuilder is read anywhere below it.
        /// </summary>
        public void CreateTextCategoryBuilder(ConfigurationSet configuration)
        {
            Set<Spacing.Style> spacingStyles = new Set<Spacing.Style>();
            spacingStyles.Add(Spacing.Empty);
            Set<Spacing.Data> spacingData = new Set<Spacing.Data>();
            spacingData.Add(Spacing.DefaultData);
            Set<FontFamilyList> families = new Set<FontFamilyList>();
            Set<FontDescriptor> fonts = new Set<FontDescriptor>();
            Set<TextLayout> layouts = new Set<TextLayout>();

            FontDescriptor.Builder fontBuilder = new FontDescriptor.Builder(fonts, new FontFamilyList.Builder(families));
            Spacing.Data.Builder dataBuilder = new Spacing.Data.Builder(spacingData, new Spacing.Data(double.NaN, int.MaxValue));
            Spacing.Style.Builder styleBuilder = new Spacing.Style.Builder(dataBuilder, spacingStyles, new Spacing.Style(dataBuilder.Current, false));

            // The last argument converts device pixels to points. At a resolution of 96 it is 72 /
            // 96 = 0.75.
            textCategoryBuilder = new TextLayout.Builder(layouts, null, styleBuilder, fontBuilder,
                (PublisherConfig)configuration[ConfigurationKey.Publisher],
                72d / ((OutputConfig)configuration[ConfigurationKey.Output]).Resolution);
            // Base text defaults: Arial at size 10, scale 100, normal style and variant, weight
            // 400, start alignment, no decoration, spaces kept, kerning on, no wrapping. The line
            // height is left as NaN.
            textCategoryBuilder.FontDescriptor.Families.Add("Arial");
            textCategoryBuilder.FontSize = 10d;
            textCategoryBuilder.LineHeight = double.NaN;
            textCategoryBuilder.FontDescriptor.Scale = 100d;
            textCategoryBuilder.FontDescriptor.Style = FontStyle.Normal;
            textCategoryBuilder.FontDescriptor.Variant = FontVariant.Normal;
            textCategoryBuilder.FontDescriptor.Weight = 400;
            textCategoryBuilder.Alignment = TextAlignment.Start;
            textCategoryBuilder.Decoration = TextDecoration.None;
            textCategoryBuilder.PreserveSpaces = true;
            textCategoryBuilder.UseKerning = true;
            textCategoryBuilder.Wrap = WrapMode.NoWrap;
        }

        /// <summary>
        /// Lazily borrows the builder from the nearest enclosing svg, so all nested svg elements
        /// end up with one shared instance. It throws when no ancestor svg exists and this element
        /// never called CreateTextCategoryBuilder.
        /// </summary>
        public TextLayout.Builder TextCategoryBuilder
        {
            get
            {
                if (textCategoryBuilder == null)
                {
                    SvgSvgElement enclosing = FindSvg(Parent);
                    if (enclosing != null)
                    {
                        textCategoryBuilder = enclosing.TextCategoryBuilder;
                    }
                    else
                    {
                        throw new InvalidOperationException("Call method CreateTextCategoryBuilder on root SVG firstly.");
                    }
                }
                return textCategoryBuilder;
            }
        }

        /// <summary>
        /// Applies kerning, sets the viewport and the root, and applies the state between Begin and
        /// End, then calls FinishRender.
        /// </summary>
        public override void Render(RenderContext context)
        {
            // Kerning type code 2 turns kerning off on the shared builder. Because the builder is
            // shared, the change also applies to enclosing and sibling svg elements that use it.
            if (Attributes[context.Names.Kerning].Type == 2)
            {
                TextCategoryBuilder.UseKerning = false;
            }
            // Only the outermost svg creates a layout from the builder, makes it Current and
            // resets the builder. Nested svg elements keep using that layout.
            if (FindSvg(Parent) == null)
            {
                TextLayout layout = TextCategoryBuilder.Create();
                TextCategoryBuilder.Current = layout;
                TextCategoryBuilder.Reset();
            }
            context.Begin(this);
            context.SetViewport(context.ComputeViewport());
            context.SetRoot(this);
            context.ApplyState();
            context.End(this);
            FinishRender(context);
        }
    }

    internal class SymbolElement : RenderableElement
    {
        private SymbolElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new SymbolElement(context, parent, parseContext);
        }

        /// <summary>
        /// A symbol draws only when a use element is the host. Otherwise it returns without calling
        /// Begin or FinishRender.
        /// </summary>
        public override void Render(RenderContext context)
        {
            UseElement use = context.HostElement as UseElement;
            if (use == null)
            {
                return;
            }
            LengthAttribute width = use.Attributes.Get(context.Names.Width) as LengthAttribute;
            LengthAttribute height = use.Attributes.Get(context.Names.Height) as LengthAttribute;
            // The symbol viewport starts at the origin. It takes the use element's width and
            // height when they are lengths, and falls back to the current viewport's size on each
            // axis separately.
            Rectangle2 viewport = new Rectangle2(0d, 0d,
                width != null ? width.GetLength(LengthUnit.Point, context, Measure.Axis.Width) : context.Viewport.Width,
                height != null ? height.GetLength(LengthUnit.Point, context, Measure.Axis.Height) : context.Viewport.Height);
            context.Begin(this);
            context.SetViewport(viewport);
            context.ApplyState();
            context.End(this);
            FinishRender(context);
        }
    }

    /// <summary>
    /// Text container that lays out its text-content children in order, all sharing one running x,
    /// y and one GlyphPositions map.
    /// </summary>
    internal class TextElement : TextContentElement
    {
        /// <summary>
        /// Set once Render has opened its own Begin. Layout then skips a second Begin and End,
        /// because Render closes the bracket itself.
        /// </summary>
        private bool isRendering;

        protected TextElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new TextElement(context, parent, parseContext);
        }

        /// <summary>
        /// Applies text style, stroke and fill, then lays out each text-content child. The ref x
        /// and ref y carry the pen position from one child to the next.
        /// </summary>
        public override void Layout(RenderContext context, NodeKind kind, ref double x, ref double y, GlyphPositions positions)
        {
            // In render mode 0 or bounding-box mode, a display value with type code 17 skips this
            // element and all its children.
            if (context.Mode == 0 || context.Mode == RenderContext.RenderMode.BBox)
            {
                AttributeValue display = Attributes[context.Names.Display];
                if (display != null && display.Type == 17)
                {
                    return;
                }
            }
            if (!isRendering)
            {
                context.Begin(this);
            }
            context.ApplyTextStyle();
            context.ApplyStroke();
            context.ApplyFill();
            foreach (SvgElement child in Children)
            {
                TextContentElement content = child as TextContentElement;
                if (content != null)
                {
                    content.Layout(context, kind, ref x, ref y, positions);
                }
            }
            if (!isRendering)
            {
                context.End(this);
            }
        }

        /// <summary>
        /// Records the builder cursor before and after the children's text. Later passes then
        /// enumerate exactly this element's span between StartCursor and EndCursor.
        /// </summary>
        public override void CollectText(TextBuilder builder)
        {
            StartCursor = builder.Cursor;
            if (Children != null)
            {
                foreach (SvgElement child in Children)
                {
                    TextContentElement content = child as TextContentElement;
                    if (content != null)
                    {
                        content.CollectText(builder);
                    }
                }
            }
            EndCursor = builder.Cursor;
        }

        /// <summary>
        /// Collects text on first use, prepares the layout, marks the first visible glyph as the
        /// start of a chunk, picks the flow direction and lays everything out.
        /// </summary>
        public override void Render(RenderContext context)
        {
            if (StartCursor == null)
            {
                TextBuilder builder = new TextBuilder();
                CollectText(builder);
                // When the builder cannot build the collected text with the document's fonts,
                // nothing is drawn and Begin is never called.
                if (builder.Build(0, false, context.Document.Environment.Resources.Fonts) == null)
                {
                    return;
                }
            }

            PrepareLayout(1d, 1d, context);
            GlyphPositions positions = new GlyphPositions();
            TextEnumerator enumerator = new TextEnumerator(StartCursor);
            // Advances to the first glyph that exists and is not skipped, so StartsChunk lands on
            // a glyph that takes up space rather than on skipped characters. 65535 is passed to
            // MoveNext as its second argument.
            while (enumerator.MoveNext(EndCursor, 65535))
            {
                if (enumerator.Current.Glyph != null && !enumerator.Current.IsSkipped)
                {
                    break;
                }
            }
            positions[enumerator.Index].StartsChunk = true;

            context.Begin(this);
            isRendering = true;
            // Fills per-glyph positions from attributes before layout reads them.
            AssignPositions(positions, context);
            double x = 0d;
            double y = 0d;
            NodeKind kind = NodeKind.LeftToRight;
            // Direction type code 2 selects right-to-left. Writing mode codes 3 or 6 then override
            // it with top-to-bottom, because that check runs second.
            AttributeValue direction = context.Names.Direction.GetInherited(this);
            if (direction != null && direction.Type == 2)
            {
                kind = NodeKind.RightToLeft;
            }
            AttributeValue writingMode = context.Names.WritingMode.GetInherited(this);
            if (writingMode != null && (writingMode.Type == 3 || writingMode.Type == 6))
            {
                kind = NodeKind.TopToBottom;
            }
            Layout(context, kind, ref x, ref y, positions);
            FinishRender(context);
            context.End(this);
        }
    }

    internal class GlyphPositions
    {
        /// <summary>
        /// Sparse store keyed by glyph index. Only the glyphs that are read or written get an
        /// entry.
        /// </summary>
        private Dictionary<int, GlyphPosition> positions = new Dictionary<int, GlyphPosition>();

        /// <summary>
        /// Reading an index that has no entry creates and stores a fresh all-NaN position, so a
        /// read can also add an entry. Callers can therefore write to the result directly.
        /// </summary>
        public GlyphPosition this[int index]
        {
            get
            {
                GlyphPosition position;
                if (!positions.TryGetValue(index, out position))
                {
                    position = new GlyphPosition();
                    positions.Add(index, position);
                }
                return position;
            }
        }

        /// <summary>
        /// Per-glyph overrides. NaN in any field means not set.
        /// </summary>
        public class GlyphPosition
        {
            public double X;
            public double Y;
            public double Dx;
            public double Dy;
            private double rotate;
            public bool StartsChunk;

            public GlyphPosition()
            {
                X = Y = Dx = Dy = rotate = double.NaN;
            }

            /// <summary>
            /// True only when no coordinate, offset or rotation has been set and the glyph does not
            /// start a chunk.
            /// </summary>
            public bool IsNaN()
            {
                return double.IsNaN(X) && double.IsNaN(Y) && double.IsNaN(Dx) && double.IsNaN(Dy) && double.IsNaN(rotate) && !StartsChunk;
            }

            /// <summary>
            /// Reads as 0 when unset, so callers can subtract angles from it without first checking
            /// for NaN. IsNaN still sees the raw NaN.
            /// </summary>
            public double Rotate
            {
                get { return double.IsNaN(rotate) ? 0d : rotate; }
                set { rotate = value; }
            }
        }
    }

    /// <summary>
    /// Text laid out along the outline of a path that is referenced by id.
    /// </summary>
    internal class TextPathElement : TextContentElement
    {
        private PathElement referencedPath;

        public TextPathElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new TextPathElement(context, parent, parseContext);
        }

        /// <summary>
        /// Resolves Href through the nearest svg's id table, treating it as a plain string. Only a
        /// PathElement hit is cached. A miss, or an element of another kind, returns null and is
        /// looked up again on the next read.
        /// </summary>
        public PathElement ReferencedPath
        {
            get
            {
                if (referencedPath != null)
                {
                    return referencedPath;
                }
                SvgSvgElement svg = SvgSvgElement.FindSvg(Parent);
                if (svg == null)
                {
                    return null;
                }
                SvgElement element;
                svg.ElementsById.TryGetValue(Attributes[Names.Href].ToString(), out element);
                referencedPath = element as PathElement;
                return referencedPath;
            }
        }

        /// <summary>
        /// Same cursor bracketing as TextElement.CollectText, so this element's glyph span is known
        /// before Layout runs.
        /// </summary>
        public override void CollectText(TextBuilder builder)
        {
            StartCursor = builder.Cursor;
            if (Children != null)
            {
                foreach (SvgElement child in Children)
                {
                    TextContentElement content = child as TextContentElement;
                    if (content != null)
                    {
                        content.CollectText(builder);
                    }
                }
            }
            EndCursor = builder.Cursor;
        }

        /// <summary>
        /// Places each glyph along the referenced path by writing into the shared GlyphPositions.
        /// It then lays out the children, which read those positions.
        /// </summary>
        public override void Layout(RenderContext context, NodeKind kind, ref double x, ref double y, GlyphPositions positions)
        {
            if (context.Mode == 0 || context.Mode == RenderContext.RenderMode.BBox)
            {
                AttributeValue display = Attributes[context.Names.Display];
                if (display != null && display.Type == 17)
                {
                    return;
                }
            }
            context.Begin(this);
            // Without collected text, the Begin is closed at once and nothing is placed.
            if (StartCursor == null || EndCursor == null)
            {
                context.End(this);
                return;
            }

            TextEnumerator enumerator = new TextEnumerator(StartCursor);
            PathSegment path = context.GetPathSegment(ReferencedPath);
            // startOffset is resolved against the path length, so a relative value scales with the
            // path. Distance is the running arc-length position of the next glyph.
            double startOffset = context.GetLength(context.Names.StartOffset, path.Length, 0d);
            double distance = startOffset;
            // Accumulated perpendicular shift from dy values. Once a dy is seen, it carries
            // forward to every following glyph.
            double offset = 0d;
            TextRangeSource range = TextRangeSource.Default;
            while (enumerator.MoveNext(EndCursor, 65535))
            {
                if (enumerator.Current.Glyph == null || enumerator.Current.IsSkipped)
                {
                    continue;
                }

                double advance;
                // Character code 32 gets word spacing and no kerning. Other glyphs add kerning
                // before the font-size scaling. For example, a width of 0.5, font size 10,
                // character spacing 1 and horizontal scaling 1 give an advance of (0.5 * 10 + 1) *
                // 1 = 6.
                if (enumerator.Current.CharCode == 32)
                {
                    advance = (enumerator.Current.Glyph.Width(range) * enumerator.FontSize + enumerator.WordSpacing + enumerator.CharSpacing) * enumerator.HorizontalScaling;
                }
                else
                {
                    advance = ((enumerator.Current.Glyph.Width(range) + enumerator.Kerning) * enumerator.FontSize + enumerator.CharSpacing) * enumerator.HorizontalScaling;
                }
                // Layout stops at the first glyph whose midpoint would fall past the end of the
                // path. That glyph and all later ones get no on-path position here.
                if (distance + advance / 2d > path.Length)
                {
                    break;
                }

                GlyphPositions.GlyphPosition position = positions[enumerator.Index];
                // An absolute x restarts the distance from startOffset plus that value.
                if (!double.IsNaN(position.X))
                {
                    distance = startOffset + position.X;
                }
                // At the start of a chunk, anchor type code 2 shifts back by half the chunk width
                // and code 3 by the full width. The flag is cleared so the shift is applied once.
                if (position.StartsChunk)
                {
                    switch (Attributes[context.Names.TextAnchor].Type)
                    {
                        case 2:
                            distance -= TextChunk.MeasureWidth(enumerator, positions, range) / 2d;
                            break;
                        case 3:
                            distance -= TextChunk.MeasureWidth(enumerator, positions, range);
                            break;
                    }
                    position.StartsChunk = false;
                }
                // A dx is added to the distance once and then cleared, which frees the field to
                // hold the perpendicular offset below.
                if (!double.IsNaN(position.Dx))
                {
                    distance += position.Dx;
                    position.Dx = double.NaN;
                }

                // A glyph before the start of the path is not placed on the path. Only its
                // distance is stored in X, and the advance is still added so the following glyphs
                // keep their spacing.
                if (distance < 0d)
                {
                    position.X = distance;
                    distance += advance;
                    continue;
                }

                double angle;
                // Samples the path at the glyph's midpoint, then steps back half an advance along
                // the tangent to get the glyph's origin. This centers each glyph on the curve.
                Vector point = path.PointAt(distance + advance / 2d, out angle);
                position.X = point.X - Math.Cos(angle) * advance / 2d;
                position.Y = point.Y + Math.Sin(angle) * advance / 2d;
                bool hasDy = !double.IsNaN(position.Dy);
                if (hasDy)
                {
                    offset += position.Dy;
                }
                // The perpendicular shift is split by the tangent angle into Dy = offset * cos and
                // Dx = offset * sin.
                if (offset != 0d || hasDy)
                {
                    position.Dy = offset * Math.Cos(angle);
                    position.Dx = offset * Math.Sin(angle);
                }
                // The tangent angle is subtracted from any rotation already set, so glyphs turn
                // with the curve.
                position.Rotate -= angle;
                distance += advance;
            }

            context.ApplyTextStyle();
            context.ApplyFill();
            foreach (SvgElement child in Children)
            {
                TextContentElement content = child as TextContentElement;
                if (content != null)
                {
                    content.Layout(context, kind, ref x, ref y, positions);
                }
            }
            context.End(this);
        }
    }

    /// <summary>
    /// Text element whose content comes from another text element, found by id. Its own children
    /// are not laid out.
    /// </summary>
    internal class TRefElement : TextElement
    {
        private TextContentElement referencedText;

        private TRefElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static new SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new TRefElement(context, parent, parseContext);
        }

        /// <summary>
        /// Resolves Href like TextPathElement and caches only a text-content hit. On the first hit,
        /// each child of the referenced text gets this element as its ReferencingElement, and each
        /// child is cast to RenderableElement.
        /// </summary>
        public TextContentElement ReferencedText
        {
            get
            {
                if (referencedText != null)
                {
                    return referencedText;
                }
                SvgSvgElement svg = SvgSvgElement.FindSvg(Parent);
                if (svg == null)
                {
                    return null;
                }
                SvgElement element;
                svg.ElementsById.TryGetValue(Attributes[Names.Href].ToString(), out element);
                referencedText = element as TextContentElement;
                if (referencedText != null)
                {
                    foreach (RenderableElement child in referencedText.Children)
                    {
                        child.ReferencingElement = this;
                    }
                }
                return referencedText;
            }
        }

        /// <summary>
        /// Collects the referenced text and adopts its cursors, so this element spans the same
        /// glyph range as the referenced text. When the reference does not resolve, the cursors
        /// stay as they were.
        /// </summary>
        public override void CollectText(TextBuilder builder)
        {
            if (ReferencedText != null)
            {
                ReferencedText.CollectText(builder);
                StartCursor = referencedText.StartCursor;
                EndCursor = referencedText.EndCursor;
            }
        }

        /// <summary>
        /// Lays out the referenced element's children, not this element's own, using this element's
        /// text style and fill. It returns without Begin when the cursors are missing.
        /// </summary>
        public override void Layout(RenderContext context, NodeKind kind, ref double x, ref double y, GlyphPositions positions)
        {
            if (context.Mode == 0 || context.Mode == RenderContext.RenderMode.BBox)
            {
                AttributeValue display = Attributes[context.Names.Display];
                if (display != null && display.Type == 17)
                {
                    return;
                }
            }
            if (StartCursor == null || EndCursor == null)
            {
                return;
            }
            context.Begin(this);
            context.ApplyTextStyle();
            context.ApplyFill();
            foreach (SvgElement child in ReferencedText.Children)
            {
                TextContentElement content = child as TextContentElement;
                if (content != null)
                {
                    content.Layout(context, kind, ref x, ref y, positions);
                }
            }
            context.End(this);
        }
    }

    internal class UseElement : RenderableElement
    {
        public UseElement(ElementContext context, XmlNode parent, ParseContext parseContext)
            : base(context, parent, parseContext)
        {
        }

        internal static SvgElement Create(ElementContext context, XmlNode parent, ParseContext parseContext)
        {
            return new UseElement(context, parent, parseContext);
        }

        /// <summary>
        /// Renders the referenced element under this element's offset, clip, fill and stroke.
        /// PushState and PopState keep these settings from reaching the elements drawn after it.
        /// </summary>
        public override void Render(RenderContext context)
        {
            context.Begin(this);
            context.PushState();
            // The canvas starts empty and is passed by ref, so ApplyOffset and then ApplyClip can
            // each add to it.
            Canvas canvas = Canvas.Empty;
            context.ApplyOffset(ref canvas);
            context.ApplyClip(ref canvas);
            context.ApplyFill();
            context.ApplyStroke();
            // A reference that does not resolve to a RenderableElement draws nothing, but the
            // state is still popped and FinishRender still runs.
            RenderableElement referenced = context.ResolveReference(Attributes[context.Names.Href]) as RenderableElement;
            if (referenced != null)
            {
                referenced.Render(context);
            }
            context.PopState(true);
            context.End(this);
            FinishRender(context);
        }
    }
}
