/*
 * Base for pixel effects whose subclasses implement the buffered Process. The seven-argument
 * overload starts with no buffers, which leaves subclasses to allocate scratch rows through
 * EnsureBuffer.
 */
namespace Dalronia.Drawing.Imaging
{
	public abstract class PixelEffect : IPixelProcessor
	{
		public readonly int InputCount;
		public abstract void Process(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count, Pixel[][] buffers);
		protected PixelEffect(int inputCount)
		{
			this.InputCount = inputCount;
		}
		public void Process(Pixel[] source, int sourceIndex, PixelConverter sourceFormat, Pixel[] target, int targetIndex, PixelConverter targetFormat, int count)
		{
			Pixel[][] buffers = null;
			this.Process(source, sourceIndex, sourceFormat, target, targetIndex, targetFormat, count, buffers);
		}
		protected static void EnsureBuffer(int rows, int length, ref Pixel[][] buffers)
		{
			// Existing buffers are kept only when there are enough rows and the first row is long
			// enough. Otherwise rows by length new Pixel objects are allocated and returned
			// through the ref argument.
			if (buffers != null && buffers.Length >= rows && buffers[0].Length >= length)
			{
				return;
			}
			buffers = new Pixel[rows][];
			for (int i = 0; i < rows; i++)
			{
				buffers[i] = new Pixel[length];
			}
			for (int j = 0; j < rows; j++)
			{
				for (int k = 0; k < length; k++)
				{
					buffers[j][k] = new Pixel();
				}
			}
		}
	}
}
