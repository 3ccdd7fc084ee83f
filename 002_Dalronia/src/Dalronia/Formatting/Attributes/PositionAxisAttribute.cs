/*
 * Parses a position-axis attribute whose value must be "x" (0) or "y" (1); Parse reports anything
 * else as invalid.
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
	public class PositionAxisAttribute: EnumAttributeBase
	{
		public const int X = 0,
						 Y = 1;

		/// <summary>
		/// Two code/keyword pairs whose codes equal the X and Y constants, so a matched "y" yields
		/// 1.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "x", (object)1, "y"});

		internal PositionAxisAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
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
