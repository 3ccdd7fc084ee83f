/*
 * Builds the outline of a rectangle element as path geometry and sets the viewport to its extent.
 * Configure reads position and size from the context's view box into four fields, turns them into
 * two corner points and stores a single path made with AddRoundedRectangle, with two zero lengths
 * as its last arguments, in GeometryAttributes. ApplyBounds only reads those fields, so it must
 * run after Configure or it sees zeros.
 */
using System.Xml;

using Dalronia.VectorGraphics;
using Dalronia.Xml;
using Dalronia.Xml.CompoundPath;
using Dalronia.Xml.DataValues;
using Dalronia.Xml.Intf;
using Dalronia.Xml.Names;
using Dalronia.Xml.Attributes;
using Dalronia.Numbers;
using Dalronia.Pdf;
using Dalronia.Drawing.Internal;
using Dalronia.Drawing.Text;
using Dalronia.Drawing.Color;

namespace Dalronia.Diagram.Shapes.Rectangles
{
    internal class RectangleShape :
      ShapeBase
    {
      private double x;
      private double y;
      private double width;
      private double height;

      public RectangleShape(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
        : base (qualifiedName, parentNode, lineInfo)
      {
      }

      /// <summary>
      /// Returns a fresh instance whose four fields stay zero until Configure runs.
      /// </summary>
      public static Shape Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
      {
        return new RectangleShape(qualifiedName, parentNode, lineInfo);
      }

      # region Methods

      protected override void Configure(RenderContext context)
      {
        Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute> path = new Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute>();

        // Position is the view box coordinate plus its offset, each looked up with 0 as the second
        // argument; for example X 10 and OffsetX 5 give x = 15.
        x = context.GetLength(context.ViewBox.X, 0) + context.GetLength(context.ViewBox.OffsetX, 0);
        y = context.GetLength(context.ViewBox.Y, 0) + context.GetLength(context.ViewBox.OffsetY, 0);
        width = context.GetLength(context.ViewBox.Width, 55);
        // A width of exactly zero from the first lookup is replaced by the AlternateWidth lookup;
        // any nonzero width keeps its value.
        if (width == 0) 
        {
          width = context.GetLength(context.ViewBox.AlternateWidth, 55);
        }
        height = context.GetLength(context.ViewBox.Height, 55);

        Dalronia.Layout.Attributes.LengthPair topLeft = new Dalronia.Layout.Attributes.LengthPair(new Dalronia.Xml.Attributes.LengthValue(x, Dalronia.Xml.Attributes.AttributeKind.Absolute2), new Dalronia.Xml.Attributes.LengthValue(y, Dalronia.Xml.Attributes.AttributeKind.Absolute2));
        // The opposite corner is origin plus size, so x 15 with width 40 gives 55.
        Dalronia.Layout.Attributes.LengthPair bottomRight = new Dalronia.Layout.Attributes.LengthPair(new Dalronia.Xml.Attributes.LengthValue(x + width, Dalronia.Xml.Attributes.AttributeKind.Absolute2), new Dalronia.Xml.Attributes.LengthValue(y + height, Dalronia.Xml.Attributes.AttributeKind.Absolute2));

        path.AddRoundedRectangle(topLeft.X, topLeft.Y ,bottomRight.X, bottomRight.Y, new Dalronia.Xml.Attributes.LengthValue(0), new Dalronia.Xml.Attributes.LengthValue(0));

        GeometryAttributes = new Dalronia.Xml.Attributes.ListAttribute(new Dalronia.Xml.ValueAttribute[] { new Dalronia.Layout.Attributes.PathDataAttribute(path, Dalronia.Drawing.PenStyle.Default2) });
      }

      protected override void ApplyBounds(RenderContext context)
      {
        // Rebuilt from the fields on every call, so it reflects the most recent Configure.
        BoundingBox bounds = new BoundingBox(x, y, x + width, y + height);
        context.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
      }

      # endregion
    }
}
