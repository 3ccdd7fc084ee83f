/*
 * Holds a rectangle's position and size as four coordinate attributes (x, y, width and height),
 * each exposed through a read-only property.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class RectangleAttributes
	{
		#region member vars
		internal CoordinateAttribute x;
		internal CoordinateAttribute y;
		internal CoordinateAttribute width;
		internal CoordinateAttribute height;
		#endregion
		#region propertys
		public CoordinateAttribute X
		{
			get{return this.x;}
		}
		public CoordinateAttribute Y
		{
			get{return this.y;}
		}
		public CoordinateAttribute Width
		{
			get{return this.width;}
		}
		public CoordinateAttribute Height
		{
			get{return this.height;}
		}
		#endregion
	}
}
