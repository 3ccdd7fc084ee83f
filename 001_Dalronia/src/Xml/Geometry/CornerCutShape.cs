/*
 * Builds an eight-sided outline inside the host's box, with each corner cut off by a distance
 * taken from a ValueOf fraction. Init reads ValueOf from the attributes, and BuildPath then uses
 * it.
 */
using System;
using System.Collections;

namespace Dalronia.XML.Geometry
{
	internal class CornerCutShape : PathShape 
	{
			internal override void Init()
			{
				base.Init ();
				if (Attributes.Contains(PropertyIds.ValueOf))
				{
					ValueOf = ((LengthValue)(Attributes[PropertyIds.ValueOf])).Number;
				}
			}
			/// <summary>
			/// This is the fraction of half the shorter side to cut. It is 0.2 unless the attribute
			/// is present.
			/// </summary>
			private double ValueOf = 0.2;
			public CornerCutShape(AttributeName name, ParseContext nameSpace, PropertyParser node) : base(name, nameSpace, node)
			{
				
			}
			public override void BuildPath()
			{
				// Dimensions is reset from the host box on every build, so the outline always
				// follows the host's current size.
				Dimensions = new PointPair(new PathCoordinate(ShapeHost.Box.Width),new PathCoordinate(ShapeHost.Box.Height));
				Path.Init(this);
				double width = Dimensions.GetX();
				double height = Dimensions.GetY();
				
				// Values above 1 are read as fixed-point with 32768 as one, so 16384 becomes 0.5.
				// The division writes back to the field.
				if (ValueOf > 1)
				{
					ValueOf /= 32768;
				}
				// Example: width 100, height 60 and ValueOf 0.2 give min(30, 50) * 0.2 = 6.
				double add = (Math.Min(height / 2, width / 2)) * ValueOf;
				ArrayList list = new ArrayList();
				// Read as alternating x and y values, the points run (0,add), (0,h-add), (add,h),
				// (w-add,h), (w,h-add), (w,add), (w-add,0), (add,0) and back to (0,add).
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.Element ));  
				list.Add( new PathSegment2( new PathCoordinate(add), XmlToken.None ));  
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.Attribute ));  
				list.Add( new PathSegment2( new PathCoordinate(height - add), XmlToken.None ));  
				list.Add( new PathSegment2( new PathCoordinate(add), XmlToken.Value));
				list.Add( new PathSegment2( new PathCoordinate(height), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(width - add), XmlToken.Attribute));
				list.Add( new PathSegment2( new PathCoordinate(height), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(width), XmlToken.Name));
				list.Add( new PathSegment2( new PathCoordinate(height - add), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(width), XmlToken.Attribute));
				list.Add( new PathSegment2( new PathCoordinate(add), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(width - add), XmlToken.Value));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(add), XmlToken.Attribute));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.Name));
				list.Add( new PathSegment2( new PathCoordinate(add), XmlToken.None));
				list.Add( new PathSegment2(null, XmlToken.End));
				Path.PathDescription = new ShapePath( list );
			}
	}
}
