/*
 * Reads a two-valued keyword attribute, clean or dirty, into code 0 or 1. Parse matches through
 * TryReadKeyword against the instance's map and calls ReportInvalidValue with the same arguments
 * when no keyword matches.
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
	public class DirtyState : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "clean",
			1, "dirty");

		public const int Clean = 0;
		public const int Dirty = 1;

		/// <summary>
		/// Internal, so only code in this assembly can create one.
		/// </summary>
		internal DirtyState(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
