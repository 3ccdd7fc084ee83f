/*
 * Handles an integer attribute. The trimmed value goes to TrySetInherit first, then TryReadInt
 * reads from offset 0. On success an IntegerLength holding the number is stored under the current
 * tag; otherwise ElementInfo.ValidateAttribute receives the attribute.
 */
namespace Dalronia.XML.Css
{
	/// <summary>
	/// Format: <number> | inherit
	///		<number> = integer
	/// 
	/// Example: 4
	/// </summary>
	internal class IntegerParser : object{

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node){
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			int start = 0, number;
			if(text.TryReadInt(ref start, out number)) {
				node.Attributes.Add(source.CurrentAttributeTag, new IntegerLength(number));
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);
	}
}
