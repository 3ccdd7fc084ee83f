/*
 * Parses the view mode enumeration attribute: Parse passes the node and attributeMap to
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
	/// Provides parsing and validation for the view mode enumeration attribute.
	/// </summary>
	public class ViewModeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Each constant equals the number paired with its name in attributeMap (backwardCompatible
		/// 0, edit 1, view 2), so both sides change together.
		/// </summary>
		public const int BackwardCompatible = 0;
		public const int Edit = 1;
		public const int View = 2;
		
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> attributeMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap
		(
			0, "backwardCompatible",
			1, "edit",
			2, "view"
		);
		
		internal ViewModeAttribute(Tag ownerTag, Tag targetTag) : base(ownerTag, targetTag)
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
