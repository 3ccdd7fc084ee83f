/*
 * Maps the keywords cell, prompt and value to the codes 0, 1 and 2 exposed below as constants.
 * Parse tries the keyword map first and, if TryReadKeyword fails, passes the same four arguments
 * to ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	public class CellValueKind : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "cell",
			1, "prompt",
		  2, "value");

		/// <summary>
		/// These must match the numbers paired in the keyword map; for example prompt is 1 in both.
		/// </summary>
		public const int Cell = 0;
		public const int Prompt = 1;
		public const int Value = 2;

		internal CellValueKind(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node,
															 System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

}
