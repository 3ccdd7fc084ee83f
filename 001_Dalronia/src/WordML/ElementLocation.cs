/*
 * Records where a WordML problem was found: a line number, an element name and an optional
 * message. These are taken from a WordMlReader's current position or given directly, and ToString
 * turns them into text for warnings.
 */
namespace Dalronia.WordML
{
	internal class ElementLocation
	{
		private int		lineNumber = 0;
		private string	elementName;
		private string	message;
		public static ElementLocation Create( WordMlReader reader)
		{
			ElementLocation location;
			location = new ElementLocation();
			location.lineNumber = reader.LineNumber;
			location.elementName = reader.Name;

			return location;
		}

		public static ElementLocation Create(WordMlReader reader, string message)
		{
			ElementLocation location;
			location = new ElementLocation();
			location.lineNumber = reader.LineNumber;
			location.elementName = reader.Name;
			location.message = message;
			return location;
		}

		public static ElementLocation Create( int lineNumber, string name, string message)
		{
			ElementLocation location;
			location = new ElementLocation();
			location.lineNumber = lineNumber;
			location.elementName = name;
			location.message = message;
			return location;
		}

		public override string ToString()
		{
			if (message==null)
				return "<" + elementName + "...> at line " + lineNumber;
			return message + "in <"+ elementName + "...> at line "+ lineNumber;
		}
	}
}
