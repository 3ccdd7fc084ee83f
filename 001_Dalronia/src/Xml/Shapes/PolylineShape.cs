/*
 * Turns a polyline's point list into path data. Init takes the points from the Points attribute or
 * falls back to two default points, and Arrange fits a rectangle around them. OnRendering maps
 * each point through the inverse of the parent group's transform combined with the shape bounds,
 * then emits move-to, line-to and continuation segments. It writes the mapped points back into the
 * list, so later reads see the converted values.
 */
using Dalronia.XML.Shapes;
using Dalronia.XML;
using Dalronia.Drawing;
using Dalronia.Core;
using System;
using System.Collections;
using System.IO;


namespace Dalronia.XML.Shapes
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class PolylineShape : GeometryShape
	{
        internal override void Init()
        {
            base.Init();
            // Without a Points attribute the shape gets a diagonal from (0,0) to (10,10), which
            // gives rendering the two points it indexes.
            points = new ValueList();
            if (Attributes.Contains(VmlSchema.Points))
            {
                points = (ValueList)Attributes[VmlSchema.Points];
            }
            else
            {
                points.AddValue(new CoordinatePair(new NumberLength(0), new NumberLength(0)));
                points.AddValue(new CoordinatePair(new NumberLength(10), new NumberLength(10)));
            }
        }

        private ValueList points = new ValueList();


        public PolylineShape(QualifiedName name, IXmlNode parent, ElementInfo info)
              : base(name, parent, info) { }
        public override void OnRendering()
        {
            System.Collections.ArrayList list = new ArrayList();

            double X, Y;
            // The parent group's transform is cloned before it is combined with the bounds, and
            // the inverse of the result is applied to every point below.
            AffineMatrix matrix = ParentGroup.Transform.Clone().Multiply(ComputeBounds());

            for (int i = 0; i < points.Items.Count; i++)
            {
                X = ((CoordinatePair)points.Items[i]).X.GetLength(LengthUnit.Pica, this);
                Y = ((CoordinatePair)points.Items[i]).Y.GetLength(LengthUnit.Pica, this);

                matrix.Invert().Transform(ref X, ref Y);

                X /= ConvertUnit(LengthUnit.Pica, LengthUnit.None);
                Y /= ConvertUnit(LengthUnit.Pica, LengthUnit.None);

                points.Items[i] = (new CoordinatePair
                                                   (new UnitLength(X, LengthUnit.Pica),
                                                    new UnitLength(Y, LengthUnit.Pica)));
            }

            // Points 0 and 1 are read unconditionally, so the list needs at least two entries; X
            // and Y become separate segments, and the Y segment carries no command.
            list.Add(new PathSegment2(((CoordinatePair)points.Items[0]).X, PathCommand.MoveTo));
            list.Add(new PathSegment2(((CoordinatePair)points.Items[0]).Y, PathCommand.None));
            list.Add(new PathSegment2(((CoordinatePair)points.Items[1]).X, PathCommand.LineTo));
            list.Add(new PathSegment2(((CoordinatePair)points.Items[1]).Y, PathCommand.None));


            // Later points carry no command and follow the preceding line-to.
            for (int i = 2; i < points.Items.Count; i++)
            {
                list.Add(new PathSegment2(((CoordinatePair)points.Items[i]).X, PathCommand.None));
                list.Add(new PathSegment2(((CoordinatePair)points.Items[i]).Y, PathCommand.None));
            }
            list.Add(new PathSegment2(null, PathCommand.End));

            Path.PathData = new PathData2(list);
        }

        public override void Arrange(Rectangle2 boundRect)
        {
            double minX = Double.PositiveInfinity;
            double maxX = Double.NegativeInfinity;
            double minY = Double.PositiveInfinity;
            double maxY = Double.NegativeInfinity;

            double X, Y;

            for (int i = 0; i < points.Items.Count; i++)
            {
                X = ((CoordinatePair)points.Items[i]).X.GetLength(LengthUnit.Pica, this);
                Y = ((CoordinatePair)points.Items[i]).Y.GetLength(LengthUnit.Pica, this);

                maxX = Math.Max(maxX, X);
                minX = Math.Min(minX, X);
                maxY = Math.Max(maxY, Y);
                minY = Math.Min(minY, Y);
            }

            // Bottom takes the smallest Y and Top the largest: pica points (2,5) and (8,1) give
            // Left 2, Bottom 1, Right 8, Top 5; an empty list leaves the infinities.
            boundRect.Left = minX;
            boundRect.Bottom = minY;
            boundRect.Right = maxX;
            boundRect.Top = maxY;
        }
	}
}
