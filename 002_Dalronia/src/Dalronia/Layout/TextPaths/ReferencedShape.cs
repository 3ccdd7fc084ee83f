namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Shapes.Attributes;
    using Dalronia.Publisher.Layouts;
    using Dalronia.Xml;

    /// <summary>
    /// A shape that inherits missing geometry, styles and bounds from another element named by an
    /// id attribute.
    /// </summary>
    internal class ReferencedShape : ElementFrame
    {
        private ElementFrame reference;
        
        public ReferencedShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) { }
        
        public static TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext)
        {
            return new ReferencedShape(context, node, parseContext);
        }
        
        internal static ReferencedShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool nested)
        {
            return new ReferencedShape(context, node, parseContext);
        }
        
        public override void Load(RenderContext context)
        {
            if (loaded)
            {
                return;
            }
            base.Load(context);
            string id = this.Attributes[0x163f] == null ? null : this.Attributes[0x163f].ToString();
            XmlNode target = null;
            if (id != null)
            {
                // The first character of the reference is dropped before lookup, so a prefixed id
                // maps to the bare element id.
                context.ElementsById.TryGetValue(id.Remove(0, 1), out target);
            }
            // An unresolved reference leaves the shape with only its own attributes.
            if ((this.reference = target as ElementFrame) == null)
            {
                return;
            }
            // The reference is loaded first so its values are complete before being merged.
            this.reference.Load(context);
            this.MergeFrom(context);
        }
        
        private void MergeFrom(RenderContext context)
        {
            Rectangle2 bounds;
            // Own bounds win, then the reference's, else a default 1000 by 1000 box.
            this.Bounds = (bounds = this.Bounds ?? this.reference.Bounds) ?? new Rectangle2(0, 0, 1000, 1000);
            this.PathData = this.PathData ?? this.reference.PathData;
            this.Anchor = this.Anchor ?? this.reference.Anchor;
            this.Marks = this.Marks ?? this.reference.Marks;
            // An empty geometry list counts as unset and is replaced by the reference's.
            this.Geometry = this.Geometry == null || this.Geometry.Items.Count == 0 ? this.reference.Geometry : this.Geometry;
            for (int i = 0; i < this.Values.Length; i++)
            {
                // Assumes the reference has at least as many Values entries as this shape.
                this.Values[i] = this.Values[i] ?? this.reference.Values[i];
            }
            this.Outline.MergeFrom(context, reference.Outline);
            this.Fill.MergeFrom(context, reference.Fill);
            this.Clip.MergeFrom(context, reference.Clip);
            if ((this.Arrow != null) && (this.reference.Arrow != null))
            {
                this.Arrow.MergeFrom(context, this.reference.Arrow);
            }
            if ((this.Arrow == null) && (this.reference.Arrow != null))
            {
                // With no own arrow, the reference's arrow object is shared rather than copied.
                this.Arrow = this.reference.Arrow;
            }
        }
        
        public override void Draw(RenderContext context)
        {
            context.Begin(this);
            context.ComputeBounds();
            this.Load(context);
            context.ApplyClip();
            context.ApplyTransform();
            // The shadow is drawn before fill and stroke so the shape paints over it.
            context.DrawShadow();
            context.ApplyFill();
            context.ApplyStroke();
            context.DrawPath();
            context.DrawArrows();
            context.DrawText();
            context.RestoreState();
            context.End(this);
            this.ReportScale(context);
        }
        
        public override Rectangle2 GetBounds(RenderContext context)
        {
            context.Begin(this);
            this.Load(context);
            context.ComputeBounds();
            Rectangle2 bounds = context.CurrentBounds;
            context.End(this);
            return bounds;
        }
    }
}
