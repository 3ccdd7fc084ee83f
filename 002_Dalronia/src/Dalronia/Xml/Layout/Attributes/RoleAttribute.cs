/*
 * Parses a role attribute whose default is the keyword none.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class RoleAttribute : AttributeBase
    {
	    public const int Inherit = 0;
		public const int None = 1;

		private readonly StringKeyDictionary<AttributeValue> attributes =
			AttributeFactory.CreateAttributeMap(
				Inherit, "inherit",
				None, "none"
			);

		internal RoleAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			this.DefaultValue = attributes["none"];
		}

		#region Parsing

		public override void Parse(XmlContext reader, XmlNode2 param, System.Xml.IXmlLineInfo info, XmlParseInfo source)
		{
			// Three forms are tried in order with short-circuit: the inherit or none keywords,
			// then TryParseAttribute, then an expression. Later readers are skipped once one
			// succeeds, and the warning is raised only when all three fail.
			if (!TryReadKeyword(reader, param, attributes) &&
				!TryParseAttribute(reader, param) && !TryReadExpression(reader, param))
			{
				ParseWarning(reader, param, info,  source);
			}
		}

		#endregion
    }
}
