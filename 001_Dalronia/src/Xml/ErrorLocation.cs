/*
 * Builds a readable location for an element error and adds the line and position when the reader
 * supplies them.
 */
namespace Dalronia.Xml {
	using Dalronia.XML;
	using System.Xml;

	internal class ErrorLocation {
		
		protected string Location;
		protected ErrorLocation (string source) {
			this.Location = source;
		}

		public override string ToString () {
			return Location;
		}
		public static ErrorLocation Create (IXmlElement element, IXmlLineInfo lineInfo) {
			if (lineInfo != null && lineInfo.HasLineInfo()) {
				return new ErrorLocation ("in <" + element.Name.Name + "..> at line " + lineInfo.LineNumber + " position " + lineInfo.LinePosition);
			} else {
				return new ErrorLocation ("in <" + element.Name.Name + "..>");
			}
		}
	}
}
