using Dalronia.Layout;

namespace Dalronia.Drawing.Layout3
{
    /// <summary>
    /// Open polyline through the listed points, with no closing segment.
    /// </summary>
    internal class PolylineShape: ShapeBase
    {
      private Dalronia.Xml.Attributes.ListAttribute points;

      public PolylineShape(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
        : base (qualifiedName, parentNode, lineInfo)
      {
      }

      public static Dalronia.Components.ElementNode Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
      {
        return new PolylineShape(qualifiedName, parentNode, lineInfo);
      }

      # region Methods

      protected override void LoadView(SvgRenderer context)
      {
        Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute> path = new Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute>();
        // The cast gives null when the attribute is absent or not a list; that case, and a list
        // with no whole point, get the default line from (0,0) to (10,10). The attribute is a list
        // of numbers (x1, y1, x2, y2, ...): each two make a point.
        Dalronia.Xml.Attributes.ListAttribute numbers = this.Attributes.Get(context.AttributeNames.Points) as Dalronia.Xml.Attributes.ListAttribute;
        points = numbers == null ? null : new Dalronia.Xml.Attributes.ListAttribute();
        for (int i = 1; numbers != null && i < numbers.Items.Count; i += 2)
        {
          points.Items.Add(new Dalronia.Layout.Attributes.LengthPair(numbers[i - 1], numbers[i]));
        }
        if (points == null || points.Items.Count == 0)
        {
          points = new Dalronia.Xml.Attributes.ListAttribute();
          points.Items.Add(new Dalronia.Layout.Attributes.LengthPair(0, 0));
          points.Items.Add(new Dalronia.Layout.Attributes.LengthPair(10, 10));
        }
        // Every item must be a LengthPair or the cast throws; the first item starts the path.
        path.SetOrigin(((Dalronia.Layout.Attributes.LengthPair)points.Items[0]).X, ((Dalronia.Layout.Attributes.LengthPair)points.Items[0]).Y);
        for (int i = 1; i < points.Items.Count; i++)
        {
          path.LineTo(((Dalronia.Layout.Attributes.LengthPair)points.Items[i]).X, ((Dalronia.Layout.Attributes.LengthPair)points.Items[i]).Y);
        }

        overflow = new Dalronia.Xml.Attributes.ListAttribute(new Dalronia.Layout.Attributes.PathDataAttribute(path, Dalronia.Drawing.PenStyle.Default2));
      }

      /// <summary>
      /// Reads the points set in LoadView, so LoadView must run first.
      /// </summary>
      protected override void DefineGeometry(SvgRenderer context)
      {
        // Starts empty and grows to cover each point.
        Dalronia.BoundingBox bounds = Dalronia.BoundingBox.Empty();
        foreach (Dalronia.Layout.Attributes.LengthPair point in points.Items)
        {
          // Uses the context-resolved lengths rather than the raw pair values.
          bounds.Include(new Dalronia.Vector(point.GetXLength(context), point.GetYLength(context)));
        }

        context.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
      }

      # endregion
    }
}
