/*
 * Holds a bounding box as four signed 16-bit edges, set once by the constructor in left, bottom,
 * right, top order.
 */
using Dalronia.Drawing.Fonts;
namespace Dalronia.Drawing.Documents.PDF
{
	partial class FontTables
	{
		public class BoundingBox
		{
			public short Left;
			public short Bottom;
			public short Right;
			public short Top;

			public BoundingBox(short left, short bottom, short right, short top)
			{
				Left = left;
				Bottom = bottom;
				Right = right;
				Top = top;
			}
		}
	}
}
