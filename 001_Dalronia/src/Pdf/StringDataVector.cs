/*
 * Holds a slice of a PDF string's characters as numbers and writes each change back into the
 * string.
 */
namespace Dalronia.Pdf {
	using Dalronia.Core;
	using System.Text;

internal class StringDataVector : DoubleVector {
	private PdfString stringObject;
	private int length;
	internal int Position;
	internal StringDataVector(PdfString obj, int position, int length, byte[] items, int startAt) : base(length) { 
		Position = position; this.length = length; stringObject = obj; for(int i = 0; i < length; i++) Items[i] = items[i + startAt]; }
	/// <summary>
	/// A set replaces the single character at Position * length + index with the ASCII character
	/// for the byte value. ASCII decoding turns bytes above 127 into '?', so such values are not
	/// written back as given.
	/// </summary>
	public override double this[int index] { set { base[index] = value; string text = stringObject.Value; 
		byte[] by = new byte[]{(byte)value}; text = text.Substring(0, Position * length + index) + Encoding.ASCII.GetChars(by)[0] + text.Substring(Position * length + index + 1); stringObject.Value = text; }
		get { return base[index]; } } }
}
