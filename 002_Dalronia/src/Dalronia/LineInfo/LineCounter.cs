/*
 * Answers IXmlLineInfo with counters that change on every read: LineNumber advances the line and
 * resets the position, LinePosition advances the position, and HasLineInfo returns false.
 */
namespace Dalronia.LineInfo
{
	internal class LineCounter : System.Xml.IXmlLineInfo
	{
		private int line = 0;
		private int position = 0;

		public bool HasLineInfo()
		{
			return false;
		}

		public int LineNumber
		{
			get
			{
				line++;
				position = 0;
				return line;
			}
		}

		public int LinePosition
		{
			get
			{
				position++;
				return position;
			}
		}
	}
}
