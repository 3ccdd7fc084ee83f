/*
 * Accepts a change-bar width given either as a length or as one of the keywords thin, medium or
 * thick, and reports any other value through Error.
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
	public class ChangeBarWidthAttribute : AttributeBase
	{
		/// <summary>
		/// There is no Inherit code here, so the codes start at 1, not 0.
		/// </summary>
		public const int Thin = 1;
		public const int Medium = 2;
		public const int Thick = 3;

		private readonly StringKeyDictionary<ConstantAttribute> _attrConstants = AttributeFactory.CreateAttributeMap(
			Thin, "thin",
			Medium, "medium",
		    Thick, "thick");

		internal ChangeBarWidthAttribute(Tag tag, Tag baseTag) : base(tag, baseTag)
		{
			DefaultConstantAttribute = _attrConstants["medium"];
			// Like BorderCollapseAttribute, this attribute sets Inherited.
			Inherited = true;
		}

		public override void Parse(XmlContext value, XmlNode2 xsltContext, IXmlLineInfo lineInfo, XmlParseInfo results)
		{
			// A length is tried first. Because && short-circuits, the keyword map is checked only
			// when the value does not read as a length, and the error is reported only when both
			// checks fail.
			if (!TryReadLength(value, xsltContext) && !IsConstantAttribute(value, xsltContext, _attrConstants))
            {
                Error(value, xsltContext, lineInfo, results);
            }
		}
	}
}
