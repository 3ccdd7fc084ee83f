/*
 * Lays out and draws a plain rectangle path. Configure computes origin and size from the context's
 * view box into fields and stores a rectangle path built from the two corners in
 * GeometryAttributes. Draw brackets its work with Begin and End and runs a fixed sequence: load,
 * set the viewport from the fields, fill Bounds if it is unset, scale, apply transforms, stroke
 * and fill, draw the path, then draw an image over the same rectangle. ApplyBounds and Draw both
 * read the fields that Configure sets.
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

namespace Dalronia.Drawing.Layout3
{
    internal class RectanglePath: LayoutBase
    {
      private double x;
      private double y;
      private double width;
      private double height;
      /// <summary>
      /// Passed by reference to DrawImage, so whatever that call assigns stays in this field for
      /// the next Draw.
      /// </summary>
      private Dalronia.Publisher.Layout.PageBuilder pageBuilder;

      public RectanglePath(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
        : base (qualifiedName, parentNode, lineInfo)
      {
      }

      public static LayoutResult Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
      {
        return new RectanglePath(qualifiedName, parentNode, lineInfo);
      }

      # region Methods

      protected override void Configure(LayoutContext context)
      {
        x = context.GetLength(context.ViewBox.X, 0) + context.GetLength(context.ViewBox.OffsetX, 0);
        y = context.GetLength(context.ViewBox.Y, 0) + context.GetLength(context.ViewBox.OffsetY, 0);
        // There is no fallback here: a zero width stays zero.
        width = context.GetLength(context.ViewBox.Width, 55);
        height = context.GetLength(context.ViewBox.Height, 55);

        Dalronia.Layout.Attributes.LengthPair topLeft = new Dalronia.Layout.Attributes.LengthPair(new Dalronia.Xml.Attributes.LengthValue(x, Dalronia.Xml.Attributes.AttributeKind.Absolute2), new Dalronia.Xml.Attributes.LengthValue(y, Dalronia.Xml.Attributes.AttributeKind.Absolute2));
        // The second corner is origin plus size; x 15 with width 40 gives an x of 55.
        Dalronia.Layout.Attributes.LengthPair bottomRight = new Dalronia.Layout.Attributes.LengthPair(new Dalronia.Xml.Attributes.LengthValue(x + width, Dalronia.Xml.Attributes.AttributeKind.Absolute2), new Dalronia.Xml.Attributes.LengthValue(y + height, Dalronia.Xml.Attributes.AttributeKind.Absolute2));
        
        Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute> path = new Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute>();

        path.AddRectangle(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

        GeometryAttributes = new Dalronia.Xml.Attributes.ListAttribute(new Dalronia.Xml.ValueAttribute[] { new Dalronia.Layout.Attributes.PathDataAttribute(path, Dalronia.Drawing.PenStyle.Default2) });
      }

      public override void Draw(LayoutContext context)
      {
        context.Begin(this);

        this.Load(context);

        ApplyBounds(context);

        // An existing Bounds is kept; only a null one is set to the rectangle, so a value assigned
        // earlier wins.
        Bounds = Bounds == null ? new Rectangle2(x, y, x + width, y + height) : Bounds;

        // These context calls keep a fixed order: viewport first, then scaling, transforms, stroke
        // and fill settings, and only then the path and image draws.
        context.ScaleToViewport();

        context.ApplyTransformAttributes();

        context.ApplyStroke();

        context.ApplyFill();

        context.DrawPath();

        context.DrawImage(ref pageBuilder, new Rectangle2(x, y, x + width, y + height));
        context.End(this);
      }

      protected override void ApplyBounds(LayoutContext context)
      {
        Rectangle2 bounds = new Rectangle2(x, y, x + width, y + height);
        context.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
      }

      # endregion
    }
}
