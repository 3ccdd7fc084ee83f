/*
 * Parses an OLE aspect attribute that accepts exactly two keywords, DVASPECT_CONTENT (0) and
 * DVASPECT_ICON (1), and reports any other value as invalid.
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
	public class OleAspectAttribute: EnumAttributeBase
	{
		public const int DvaspectContent = 0,
						 DvaspectIcon = 1;

		/// <summary>
		/// Unlike most keyword maps in this namespace, these keywords are written in upper case
		/// with underscores. They match the constants DvaspectContent and DvaspectIcon by code.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "DVASPECT_CONTENT", (object)1, "DVASPECT_ICON"});

		internal OleAspectAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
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
