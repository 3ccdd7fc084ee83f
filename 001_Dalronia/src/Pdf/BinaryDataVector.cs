/*
 * Holds a slice of a PDF stream's bytes as doubles and writes each change back into the stream.
 */
namespace Dalronia.Pdf {
	using Dalronia.Core;

internal class BinaryDataVector : DoubleVector {
	private PdfStream stream;
	private int length;
	internal int Position;
	internal BinaryDataVector(PdfStream obj, int position, int length, byte[] items, int startAt) : base(length) { 
		Position = position; this.length = length; stream = obj; for(int i = 0; i < length; i++) Items[i] = items[startAt + i]; }
	/// <summary>
	/// Each set rereads the whole stream and rewrites one byte at Position * length + index; for
	/// example, Position 2, length 3 and index 1 give byte 7. The value is cast to byte, dropping
	/// any fraction.
	/// </summary>
	public override double this[int index] { set { base[index] = value; System.IO.Stream data = stream.GetStream(); byte[] by = new byte[data.Length];
		data.Read(by, 0, by.Length); data.Close(); by[Position * length + index] = (byte)value; stream.SetStream(new System.IO.MemoryStream(by, false)); }
		get { return base[index]; } } }
}
