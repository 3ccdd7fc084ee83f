/*
 * Builds the path and bounds for a shape. BuildPath turns the stored Dimensions into a closed list
 * of path segments. ResizeBounds reads width and height from the presentation style, the shape's
 * own style and a gradient keyword, then grows the given bounds to fit. ResizeBounds only ever
 * enlarges the box and never shrinks it.
 */
using System;
using System.Collections;

using Dalronia.n0001;

namespace Dalronia.XML.Geometry
{
	internal class ArrowShape : PathShape 
	{
			public ArrowShape(AttributeName name, ParseContext nameSpace, PropertyParser node) : base(name, nameSpace, node)
			{
				
			}
			/// <summary>
			/// Read as alternating x and y values, the entries give the points (0,0), (0,h), (w,h),
			/// (w,0) and back to (0,0), where w and h come from Dimensions. The End entry, which
			/// has a null coordinate, closes the list.
			/// </summary>
			public override void BuildPath()
			{
				ArrayList list = new ArrayList();
				
				double aWidth = Dimensions.GetX();
				double aHeight = Dimensions.GetY();
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.Element ));  
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None ));  
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.Attribute ));  
				list.Add( new PathSegment2( new PathCoordinate(aHeight), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(aWidth), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(aHeight), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(aWidth), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None));
				list.Add( new PathSegment2( new PathCoordinate(0), XmlToken.None));
				list.Add( new PathSegment2(null, XmlToken.End));
				Path.PathDescription = new ShapePath( list );
			}
			public override void ResizeBounds(Bounds geomSize)
			{	
				// NaN marks a size that no source supplied, and such a size leaves the bounds
				// untouched.
				double awidth = double.NaN;
				double aheight = double.NaN;
				
				if (PresentationAttribute != null)
				{
					if(PresentationAttribute.Style.GetValue(PropertyIds.Width) != null)
					{
						awidth = ((LengthValue)PresentationAttribute.Style.GetValue(PropertyIds.Width)).GetLength(LengthUnit.Vertical, this);
					}
					if(PresentationAttribute.Style.GetValue(PropertyIds.Height) != null)
					{
						aheight = ((LengthValue)PresentationAttribute.Style.GetValue(PropertyIds.Height)).GetLength(LengthUnit.Vertical, this);
					}
				}
				// The shape's own style is read after the presentation attribute, so any width or
				// height it holds overwrites the value read above.
				if (Style != null && !Style.IsEmpty)
				{
					LengthValue l1 = Style.GetValue( PropertyIds.Width ) as LengthValue;
					LengthValue l2 = Style.GetValue( PropertyIds.Height ) as LengthValue;
					if (l1 != null)
					{
						if (l1.Unit != LengthUnit.Unqualified)
						{
							// If the unit is vertical, the number is above 1 and ContainsContent
							// holds for this node, the number is truncated to an int and used as
							// it is rather than converted by GetLength.
							if (l1.Unit == LengthUnit.Vertical && StyleNode.ContainsContent(this) && l1.Number > 1 )
							{
								awidth = (int)l1.Number;
							}
							else					
							{
								awidth = l1.GetLength( LengthUnit.Vertical, null ); 
							}
						}
						else
						{
							// A number with no unit is scaled by a fixed factor instead of being
							// converted.
							awidth = l1.Number * 0.7443;
						}
					}
					if (l2 != null) 
					{
						if (l2.Unit != LengthUnit.Unqualified)
						{
							if (l2.Unit == LengthUnit.Vertical && StyleNode.ContainsContent(this) && l2.Number > 1 )
							{
								aheight = (int)l2.Number;
							}
							else					
							{
								aheight = l2.GetLength( LengthUnit.Vertical, null );
							}
						}
						else
						{
							aheight = l2.Number * 0.7443;
						}
					}
				}
								
				// This width override runs last, so when the keyword type is 2 it wins over both
				// style sources.
				if ((Attributes[PropertyIds.GradientTransform] != null)&& (((KeywordValue)Attributes[PropertyIds.GradientTransform]).Type == 2 ))
				{
					awidth = ((LengthProvider)ShapeHost.Attributes[PropertyIds.Width]).GetLength( LengthUnit.Vertical, null ); 
				}
				// Example: Left 10, Width 50 and awidth 80 give Right 90, while awidth 40 leaves
				// the box as it was.
				if (!double.IsNaN(awidth) && awidth > geomSize.Width)
				{
					geomSize.Right = geomSize.Left + awidth;
				}
				if (!double.IsNaN(aheight) && aheight > geomSize.Height)
				{
					// Height grows upward from Bottom, so Top is the edge that moves.
					geomSize.Top = geomSize.Bottom + aheight;
				}	
			}
	}
}
