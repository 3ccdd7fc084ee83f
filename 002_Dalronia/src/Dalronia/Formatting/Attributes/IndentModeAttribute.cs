/*
 * Parses an indent-mode attribute whose only keywords are "indent" (0) and "margin" (1), reporting
 * any other value as invalid.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class IndentModeAttribute: EnumAttributeBase
	{
		public const int
			Indent = 0,
			Margin = 1
			;
		/// <summary>
		/// Code/keyword pairs in the alternating form that CreateAttributeMap takes, with codes
		/// matching Indent and Margin.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "indent", (object)1, "margin"});
		internal IndentModeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}
		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// There is no second reader, so a value without a keyword match is always reported.
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
