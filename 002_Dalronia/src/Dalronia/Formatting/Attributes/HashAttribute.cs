/*
 * Parses the hash enumeration attribute: Parse passes the node and a one-entry attributeMap to
 * TryParseAttributes, and calls ReportUnknownAttributes with the context, node, line info and tree
 * only when that call returns false.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// Provides parsing and validation for the hash enumeration attribute.
	/// </summary>
	public class HashAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Equals the 0 paired with "hash" in attributeMap, so the two must change together.
		/// </summary>
		public const int Hash = 0;
		
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> attributeMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap
		(
			0, "hash"
		);
		
		internal HashAttribute(Tag ownerTag, Tag targetTag) : base(ownerTag, targetTag)
		{
		}
		
		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (TryParseAttributes(context, node, attributeMap) == false)
			{
				ReportUnknownAttributes(context, node, lineInfo, tree);
			}
		}
	}
}
