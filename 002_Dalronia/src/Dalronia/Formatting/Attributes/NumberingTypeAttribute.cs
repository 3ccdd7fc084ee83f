/*
 * Parses a numbering-type attribute as hybridMultilevel (0), multilevel (1) or singleLevel (2);
 * any other value goes to ReportInvalidValue.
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
	public class NumberingTypeAttribute: EnumAttributeBase
	{
		public const int
			HybridMultilevel = 0,
			Multilevel = 1,
			SingleLevel = 2
			;

		/// <summary>
		/// Alternating code/keyword pairs whose codes equal HybridMultilevel, Multilevel and
		/// SingleLevel. A new type needs both an entry here and a constant.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "hybridMultilevel", (object)1, "multilevel", (object)2, "singleLevel"});

		internal NumberingTypeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Only the keyword path exists; there is no numeric fallback.
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
