/*
 * Builds the outline path for a bevel shape sized to its parent group. Init reads an optional
 * arc-size attribute, which replaces the 0.2 default. OnRendering then takes its extent from the
 * parent bounds, initialises the path, and fills it with a closed run of straight edges and corner
 * curves, each corner inset by a distance derived from that arc size.
 */
using System;

using System.Collections;

namespace Dalronia.XML.Shapes
{
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using DoubleValue = Dalronia.XML.UnitLength;
    using Coordinate = Dalronia.XML.NumberLength;
    internal class BevelShape : GeometryShape 
    {
        internal override void Init()
        {
            base.Init();
            if (Attributes.Contains(VmlSchema.ArcSize))
                arcSize = ((DoubleValue)Attributes[VmlSchema.ArcSize]).Value;
        }

        private double arcSize = 0.2;

		public BevelShape(AttributeKey name, NodeContext context,
			NodeSource source) : base(name, context, source)
		{

		}

		public override void OnRendering()
		{
            // Width and height below come from the parent group's bounds, not from any size of the
            // shape's own.
            Extent = new CoordinatePair(new Coordinate(ParentGroup.Bounds.Width), new Coordinate(ParentGroup.Bounds.Height));
            Path.Init(this);
            
            double width = Extent.GetXLength();
            double height = Extent.GetYLength();

            // An arc size above 1 is divided by 2^15, so 6554 becomes about 0.2; values up to 1
            // are used directly as a fraction.
            if (arcSize > 1) arcSize /= Math.Pow(2, 15);
            // The inset is a fraction of half the shorter side: for width 100, height 60 and
            // arcSize 0.2, min(50, 30) × 0.2 = 6.
            double adjustedValue = Math.Min(width / 2, height / 2) * arcSize;

            ArrayList parameters = new ArrayList();

            // Entries come in pairs: an X value carrying the command, then a Y value marked None.
            // With inset 6 on 100×60, the outline visits (0,6), (0,54), (6,60), (94,60), (100,54),
            // (100,6), (94,0), (6,0) and returns to (0,6).
            parameters.Add(new PathSegment2(new Coordinate(0), PathCommand.MoveTo));
            parameters.Add(new PathSegment2(new Coordinate(adjustedValue), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(0), PathCommand.LineTo));
            parameters.Add(new PathSegment2(new Coordinate(height - adjustedValue), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(adjustedValue) , PathCommand.QuadraticY));
            parameters.Add(new PathSegment2(new Coordinate(height), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(width - adjustedValue), PathCommand.LineTo));
            parameters.Add(new PathSegment2(new Coordinate(height), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(width), PathCommand.QuadraticX));
            parameters.Add(new PathSegment2(new Coordinate(height - adjustedValue), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(width), PathCommand.LineTo));
            parameters.Add(new PathSegment2(new Coordinate(adjustedValue), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(width - adjustedValue), PathCommand.QuadraticY));
            parameters.Add(new PathSegment2(new Coordinate(0), PathCommand.None));

            parameters.Add(new PathSegment2(new Coordinate(adjustedValue), PathCommand.LineTo));
            parameters.Add(new PathSegment2(new Coordinate(0), PathCommand.None));
            parameters.Add(new PathSegment2(new Coordinate(0), PathCommand.QuadraticX));
            parameters.Add(new PathSegment2(new Coordinate(adjustedValue), PathCommand.None));

            // A null value with End terminates the list before it is wrapped in PathData2.
            parameters.Add(new PathSegment2(null, PathCommand.End));

            Path.PathData = new PathData2(parameters);

		}
	}
}
