/*
 * Builds an ellipse that fills a box read from this element's attributes, stores it as path data,
 * and later sets the layout context's viewport to the same box. BuildGeometry fills the position
 * and size fields and Arrange reads them, so BuildGeometry has to run first or Arrange
 * dereferences null fields. The box comes from the Offset and Size pairs if they are present, or
 * else from the separate view box X, Y, width and height attributes with defaults.
 */
using Dalronia.Drawing.Graphics;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Drawing.Layout3
{
  internal class BoundingBoxLayout : LayoutBase
  {
    private Dalronia.Layout.Attributes.LengthPair position;
    private Dalronia.Layout.Attributes.LengthPair size;

    public BoundingBoxLayout(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
    {
    }

    public static LayoutResult Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
    {
      return new BoundingBoxLayout(qualifiedName, parentNode, lineInfo);
    }

    protected override void BuildGeometry(LayoutContext context)
    {
      ClipPath<LengthAttribute> path = new ClipPath<LengthAttribute>();

      position = this.Attributes.Get(context.AttributeNames.Offset) as Dalronia.Layout.Attributes.LengthPair;
      if (position == null)
      {
        // With no Offset pair, each coordinate falls back on its own to the X or Y attribute, or
        // to 0 if that is missing.
        position = new Dalronia.Layout.Attributes.LengthPair((this.Attributes.Get(context.ViewBox.X) as LengthAttribute) ?? new Xml.Attributes.LengthValue(0.0), (this.Attributes.Get(context.ViewBox.Y) as LengthAttribute) ?? new Xml.Attributes.LengthValue(0.0));
      }
      size = this.Attributes.Get(context.AttributeNames.Size) as Dalronia.Layout.Attributes.LengthPair;
      if (size == null)
      {
        // Missing width or height defaults to 100 of the Absolute2 kind, so an element with no
        // size attributes gets a 100 by 100 box.
        size = new Dalronia.Layout.Attributes.LengthPair((this.Attributes.Get(context.ViewBox.Width) as LengthAttribute) ?? new Xml.Attributes.LengthValue(100.0, Xml.Attributes.AttributeKind.Absolute2), (this.Attributes.Get(context.ViewBox.Height) as LengthAttribute) ?? new Xml.Attributes.LengthValue(100.0, Xml.Attributes.AttributeKind.Absolute2));
      }

      // Centre is position plus half the size and the radii are half the size, so the ellipse
      // fills the box; position (0,0) with the default size gives centre (50,50) and radii 50.
      path.AddEllipse(position.X + 0.5 * size.X, position.Y + 0.5 * size.Y, 0.5 * size.X, 0.5 * size.Y);
      PathData = new ValueListAttribute(new ValueAttribute[] { new Dalronia.Layout.Attributes.PathDataAttribute(path, PenStyle.Default2) });
    }

    protected override void Arrange(LayoutContext context)
    {
      double X = position.X.GetLength(Xml.Attributes.AttributeKind.Absolute2, context, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius);
      double offsetX = X;
      double Y = position.Y.GetLength(Xml.Attributes.AttributeKind.Absolute2, context, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius);
      double offsetY = Y;
      // The last two arguments are the far corner, which is the resolved position plus the
      // resolved size; position (10,20) with size (100,50) gives (110,70).
      Rectangle2 rect = new Rectangle2(X, Y, offsetX + size.X.GetLength(Xml.Attributes.AttributeKind.Absolute2, context, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius), offsetY + size.Y.GetLength(Xml.Attributes.AttributeKind.Absolute2, context, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius));
      context.SetViewport(rect.Left, rect.Bottom, rect.Width, rect.Height);
    }
  }
}
