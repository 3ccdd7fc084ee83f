/*
 * Parses a freeze-mode attribute into one of three codes: frozen (0), frozenSplit (1) or split
 * (2). A keyword lookup decides the result, and an unmatched value is reported through the tree as
 * invalid.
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
	public class FreezeModeAttribute: EnumAttributeBase
	{
		public const int Frozen = 0,
						 FrozenSplit = 1,
						 Split = 2;

		/// <summary>
		/// The codes here mirror Frozen, FrozenSplit and Split, so the two lists must change
		/// together.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "frozen", (object)1, "frozenSplit", (object)2, "split"});

		internal FreezeModeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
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
