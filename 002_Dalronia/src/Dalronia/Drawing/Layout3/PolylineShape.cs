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
    /// <summary>
    /// Open polyline through the listed points, with no closing segment.
    /// </summary>
    internal class PolylineShape: LayoutBase
    {
      private Dalronia.Xml.Attributes.ListAttribute points;

      public PolylineShape(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
        : base (qualifiedName, parentNode, lineInfo)
      {
      }

      public static LayoutResult Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
      {
        return new PolylineShape(qualifiedName, parentNode, lineInfo);
      }

      # region Methods

      protected override void Configure(LayoutContext context)
      {
        Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute> path = new Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute>();
        // The cast gives null when the attribute is absent or not a list, so both cases get the
        // default line from (0,0) to (10,10).
        points = this.Attributes.Get(context.AttributeNames.Points) as Dalronia.Xml.Attributes.ListAttribute;
        if (points == null)
        {
          points = new Dalronia.Xml.Attributes.ListAttribute();
          points.Items.Add(new Dalronia.Layout.Attributes.LengthPair(0, 0));
          points.Items.Add(new Dalronia.Layout.Attributes.LengthPair(10, 10));
        }
        // Every item must be a LengthPair or the cast throws; the first item starts the path.
        path.MoveTo(((Dalronia.Layout.Attributes.LengthPair)points.Items[0]).X, ((Dalronia.Layout.Attributes.LengthPair)points.Items[0]).Y);
        for (int i = 1; i < points.Items.Count; i++)
        {
          path.LineTo(((Dalronia.Layout.Attributes.LengthPair)points.Items[i]).X, ((Dalronia.Layout.Attributes.LengthPair)points.Items[i]).Y);
        }

        GeometryAttributes = new Dalronia.Xml.Attributes.ListAttribute(new Dalronia.Xml.ValueAttribute[] { new Dalronia.Layout.Attributes.PathDataAttribute(path, Dalronia.Drawing.PenStyle.Default2) });
      }

      /// <summary>
      /// Reads the points set in Configure, so Configure must run first.
      /// </summary>
      protected override void ApplyBounds(LayoutContext context)
      {
        // Starts empty and grows to cover each point.
        Rectangle2 bounds = Rectangle2.Empty();
        foreach (Dalronia.Layout.Attributes.LengthPair point in points.Items)
        {
          // Uses the context-resolved lengths rather than the raw pair values.
          bounds.Include(new Point2(point.GetXLength(context), point.GetYLength(context)));
        }

        context.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
      }

      # endregion
    }
}
