/*
 * Reads a record of type 0xf009 as four 32-bit integers, left, top, right and bottom, clamps each
 * to at least zero and keeps them as a Rectangle built from the top-left corner and a size.
 */
namespace Imaging.Records {	
	[RecordType(new ushort[] { 0xf009 })]
	public class RectangleRecord : BinaryRecord
	{
		
		public System.Drawing.Rectangle Bounds;
		
	    public RectangleRecord(System.IO.BinaryReader reader, uint recordType, uint length, uint version, uint instance)
			: base(reader, recordType, length, version, instance)
		{			
			// Example: -5, 2, 20, 10 gives X 0, Y 2, width 20 and height 8.
			int left = System.Math.Max(0, Reader.ReadInt32());
			int top = System.Math.Max(0, Reader.ReadInt32());
			int right = System.Math.Max(0, Reader.ReadInt32());
			int bottom = System.Math.Max(0, Reader.ReadInt32());
			Bounds = new System.Drawing.Rectangle(new System.Drawing.Point(left, top), 
				new System.Drawing.Size(right - left, bottom - top));			
		}
	}	 
}
