using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Fo;

namespace Dalronia.Xml.Layout.Attributes
{
	using ConstantAttribute = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	public class InitialPageNumberAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int AutoOdd = 2;
		public const int AutoEven = 3;

		private readonly StringKeyDictionary<ConstantAttribute> _attrConstants = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit",
			Auto, "auto",
			AutoOdd, "auto-odd",
		    AutoEven, "auto-even");

		internal InitialPageNumberAttribute(Tag tag, Tag baseTag) : base(tag, baseTag)
		{
			// "auto" must stay a key of the map, or this lookup fails.
			DefaultConstantAttribute = _attrConstants["auto"];
		}

		/// <summary>
		/// A value passes if it is a keyword or an integer (the page number). It is
		/// reported only when both checks fail.
		/// </summary>
		public override void Parse(XmlContext value, XmlNode2 xsltContext, IXmlLineInfo lineInfo, XmlParseInfo results)
		{
			if (!IsConstantAttribute(value, xsltContext, _attrConstants) && !TryReadInteger(value, xsltContext))
            {
                Error(value, xsltContext, lineInfo, results);
            }
		}
	}
}
