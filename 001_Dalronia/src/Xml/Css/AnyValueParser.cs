/*
 * Handles an attribute whose value may be any expression. The trimmed value is offered to
 * TrySetInherit first, then parsed as an expression from offset 0. A non-null result is stored
 * under the current attribute tag; otherwise ElementInfo.ValidateAttribute receives the attribute.
 */
using System;

namespace Dalronia.XML.Css
{
	/// <summary>
	/// Parses the attribute value as an expression.
	/// </summary>
	internal class AnyValueParser : object{

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			int start = 0;
			IXmlValue result = Dalronia.XML.CssValueParser.ParseExpression(text, ref start);
			if(result != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);
	}
}
