/*
 * Parses an edge-mode attribute that accepts only "edge" (0) or "factor" (1). Parse reports every
 * other value as invalid.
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
	public class EdgeModeAttribute: EnumAttributeBase
	{
		public const int
			Edge = 0,
			Factor = 1
			;

		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "edge", (object)1, "factor"});

		internal EdgeModeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Keyword lookup is the only path: a failed read leads straight to ReportInvalidValue,
			// with the line info passed on for the report.
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
