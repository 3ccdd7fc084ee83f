using System.IO;

namespace Dalronia.IO
{
	/// <summary>
	/// A read-only window on a stream (a font table, a CFF INDEX item, a glyph), as the font readers
	/// create it: SubStream.Create(stream, offset, length). The window is 001's Dalronia.Core.SubStream.
	/// </summary>
	internal class SubStream : Dalronia.Core.SubStream
	{
		public SubStream(Stream stream, long offset, long length)
			: base(stream, offset, length)
		{
		}

		public static SubStream Create(Stream stream, int offset, int length)
		{
			return new SubStream(stream, offset, length);
		}
	}
}
