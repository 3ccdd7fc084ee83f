/*
 * A mutable holder for one pixel: alpha, three components and padding.
 */
namespace Dalronia.Drawing.Pixels
{
	internal class Pixel
	{
		public uint Alpha;

		public uint Component1;

		public uint Component2;

		public uint Component3;

		public uint Padding;
	}
}
