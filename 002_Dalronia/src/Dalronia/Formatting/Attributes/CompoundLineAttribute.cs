/*
 * Reads a compound line attribute as one of five keywords (dbl, sng, thickThin, thinThick or tri),
 * mapped to codes 0 to 4. Any other value is reported as invalid.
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
	public class CompoundLineAttribute: EnumAttributeBase
	{
		public const int
			Dbl = 0,
			Sng = 1,
			ThickThin = 2,
			ThinThick = 3,
			Tri = 4
			;

		/// <summary>
		/// Each code precedes its keyword and matches the constant of the same name, so "thinThick"
		/// yields ThinThick (3).
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "dbl", (object)1, "sng", (object)2, "thickThin", (object)3, "thinThick", (object)4, "tri"});

		internal CompoundLineAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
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
