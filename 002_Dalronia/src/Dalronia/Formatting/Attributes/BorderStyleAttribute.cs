/*
 * Parses a border-style attribute value against a fixed set of fourteen keywords, from dashDot to
 * thin. The public int constants name the codes, and the keywords map pairs each code with its
 * keyword. Parse tries that map and reports an invalid value when no keyword matches.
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
	public class BorderStyleAttribute: EnumAttributeBase
	{
		public const int
			DashDot = 0,
			DashDotDot = 1,
			Dashed = 2,
			Dotted = 3,
			Double = 4,
			Hair = 5,
			Medium = 6,
			MediumDashDot = 7,
			MediumDashDotDot = 8,
			MediumDashed = 9,
			None = 10,
			SlantDashDot = 11,
			Thick = 12,
			Thin = 13
			;

		/// <summary>
		/// Built from an array that alternates a boxed code and its keyword. Each code must equal
		/// the constant of the same name (for example 13 for thin), so adding a style means adding
		/// both.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[]
			{
				(object)0, "dashDot", 	(object)1, "dashDotDot", 	(object)2, "dashed", 	(object)3, "dotted", 	(object)4, "double", 	(object)5, "hair", 	
				(object)6, "medium", 	(object)7, "mediumDashDot", 	(object)8, "mediumDashDotDot", 	(object)9, "mediumDashed", 	(object)10, "none", 	(object)11, "slantDashDot", 
				(object)12, "thick", 	(object)13, "thin"});

		internal BorderStyleAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
