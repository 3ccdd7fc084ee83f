/*
 * Builds a fixed path from the width and height of the shape's extent, and replaces the shape's
 * path data each time it renders.
 */
namespace Dalronia.XML.Shapes {
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using Coordinate = Dalronia.XML.NumberLength;
	internal class PathBuilder2 : GeometryShape {
		public PathBuilder2(AttributeKey name, NodeContext context, NodeSource source) : base(name, context, source) { }
		/// <summary>
		/// Each coordinate is derived from the extent, so the path scales with it; for an extent of
		/// 100 by 40 the values run 0, 50, 20, 100, 40, 50, 20, 0, 0, 50.
		/// </summary>
		public override void OnRendering() {
			System.Collections.ArrayList ar = new System.Collections.ArrayList();
			double y = Extent.GetYLength();
			double x = Extent.GetXLength();
			ar.Add(new PathSegment2(new Coordinate(0), PathCommand.MoveTo));
			ar.Add(new PathSegment2(new Coordinate(x / 2), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(y / 2), PathCommand.QuadraticY));
			ar.Add(new PathSegment2(new Coordinate(x), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(y), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(x / 2), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(y / 2), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(0), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(0), PathCommand.None));
			ar.Add(new PathSegment2(new Coordinate(x / 2), PathCommand.None));
			// A null coordinate marked End terminates the segment list before it is wrapped into
			// PathData2.
			ar.Add(new PathSegment2(null, PathCommand.End));
			this.Path.PathData = new PathData2(ar);
		}
	}
}
