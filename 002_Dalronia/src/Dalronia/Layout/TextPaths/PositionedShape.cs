/*
 * A frame whose bounds come from position and size attributes, worked out in Load. GetBounds and
 * Draw both wrap their work in context.Begin and context.End on this frame. Load returns at once
 * when the loaded flag is already set.
 */
namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Shapes.Attributes;
    using Dalronia.Publisher.Layouts;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;

    internal class PositionedShape : ElementFrame
    {
        public PositionedShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) { }
        
        /// <summary>
        /// Factory that builds the shape and returns it typed as a TextElement.
        /// </summary>
        public static TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext)
        {
            return new PositionedShape(context, node, parseContext);
        }
        
        internal static PositionedShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool nested)
        {
            return new PositionedShape(context, node, parseContext);
        }
        
        public override void Load(RenderContext context)
        {
            if (loaded)
            {
                return;
            }
            PositionAttribute size = this.Attributes.Get(0x45b) as PositionAttribute;
            PositionAttribute position = this.Attributes.Get(0x459) as PositionAttribute;
            // There are four cases. Position with size gives a box of that width and height at the
            // position. Position alone gives a 1000 by 1000 box, so (10, 20) yields (10, 20, 1010,
            // 1020). Size alone anchors the box at the origin. With neither, Bounds keeps its
            // prior value.
            if (position != null)
            {
                if (size != null)
                {
                    double x = position.GetXLength(context);
                    double y = position.GetYLength(context);
                    this.Bounds = new Rectangle2(x, y, x + size.GetWidthLength(context), y + size.GetHeightLength(context));
                }
                else
                {
                    double left = position.GetXLength(context);
                    double top = position.GetYLength(context);
                    this.Bounds = new Rectangle2(left, top, left + 1000.0, top + 1000.0);
                }
            }
            else
            {
                if (size != null)
                {
                    this.Bounds = new Rectangle2(0.0, 0.0, size.GetWidthLength(context), size.GetHeightLength(context));
                }
            }
        }
        
        public override Rectangle2 GetBounds(RenderContext context)
        {
            // Load runs inside Begin/End, before the context computes the bounds this method
            // returns.
            context.Begin(this);
            this.Load(context);
            context.ComputeBounds();
            Rectangle2 bounds = context.CurrentBounds;
            context.End(this);
            return bounds;
        }
        
        public override void Draw(RenderContext context)
        {
            context.Begin(this);
            context.ComputeBounds();
            this.Load(context);
            // Clip, then transform, are applied before the content is drawn, and ReportScale runs
            // only after End.
            context.ApplyClip();
            context.ApplyTransform();
            context.DrawContent();
            context.End(this);
            this.ReportScale(context);
        }
    }
}
