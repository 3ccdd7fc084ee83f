/*
 * Marks a text node with one extra boolean flag that callers can read or change. The text, context
 * and size handling all come from TextElement.
 */
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements {
	internal class FlaggedTextElement : TextElement {
		private bool isFlagged;
		/// <summary>
		/// This overload leaves the flag false; the float size widens to the base's double
		/// parameter.
		/// </summary>
		public FlaggedTextElement(IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo, string value, float size) : base(parent, context, lineInfo, value, size) {
		}
		public FlaggedTextElement(IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo, string value, bool flagged, float size) : base(parent, context, lineInfo, value, size) {
			isFlagged = flagged;
		}
		public bool IsFlagged {
			get {
				return isFlagged;
			}
			set {
				isFlagged = value;
			}
		}
	}
}
