/*
 * Checks an attribute value against four keywords, inherit, blank, not-blank and any, each tied to
 * an integer code. Any other value is reported through Error.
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
	public class BlankOrNotBlankAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Blank = 1;
		public const int NotBlank = 2;
		public const int Any = 3;

		/// <summary>
		/// Entries are keyed by keyword text, so a lookup by string returns the entry built with
		/// the matching code.
		/// </summary>
		private readonly StringKeyDictionary<ConstantAttribute> _attrConstants = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit",
			Blank, "blank",
			NotBlank, "not-blank",
		    Any, "any");

		internal BlankOrNotBlankAttribute(Tag tag, Tag baseTag) : base(tag, baseTag)
		{
			// The default is the "any" entry, code 3.
			DefaultConstantAttribute = _attrConstants["any"];
		}

		public override void Parse(XmlContext value, XmlNode2 xsltContext, IXmlLineInfo lineInfo, XmlParseInfo results)
		{
			// Only a keyword from the map passes, and no other value form is tried before the
			// error is reported.
			if (!IsConstantAttribute(value, xsltContext, _attrConstants))
            {
                Error(value, xsltContext, lineInfo, results);
            }
		}
	}
}
