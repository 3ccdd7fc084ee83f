/*
 * Checks a border-collapse value against the keywords inherit, collapse, collapse-with-precedence
 * and separate, and reports anything else through Error.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Fo;

namespace Dalronia.Xml.Layout.Attributes
{
	using ConstantAttribute = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	public class BorderCollapseAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Collapse = 1;
		public const int CollapseWithPrecedence = 2;
		public const int Separate = 3;

		/// <summary>
		/// Codes run 0 to 3 and are looked up by keyword text, for example "separate" gives
		/// Separate, 3.
		/// </summary>
		private readonly StringKeyDictionary<ConstantAttribute> _attrConstants = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit",
			Collapse, "collapse",
			CollapseWithPrecedence, "collapse-with-precedence",
		    Separate, "separate");

		internal BorderCollapseAttribute(Tag tag, Tag baseTag) : base(tag, baseTag)
		{
			// The default is the "collapse" entry, code 1.
			DefaultConstantAttribute = _attrConstants["collapse"];
			// Unlike BlankOrNotBlankAttribute, this attribute sets Inherited.
			Inherited = true;
		}

		public override void Parse(XmlContext value, XmlNode2 xsltContext, IXmlLineInfo lineInfo, XmlParseInfo results)
		{
			// Only a listed keyword passes, and no length or number form is accepted.
			if (!IsConstantAttribute(value, xsltContext, _attrConstants))
            {
                Error(value, xsltContext, lineInfo, results);
            }
		}
	}
}
