/*
 * Three CSS attribute parsers, each trying the inherit keyword first and then a numeric reading,
 * and passing the value to add_unknown when neither reader accepts it. The size and precision
 * parsers report themselves as inherited and default to 0 and 4, while the checked parser keeps
 * the base class's members for both.
 */
using System.Xml;
using Tag = Dalronia.Xml.Element.Tag;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
	internal class CheckedAttribute
		: CssAttributeParser
	{
		internal CheckedAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
		}

		public override void Parse(ValueReader elementInfo, StyleNode attribute, IXmlLineInfo xmlLineInfo, ErrorCallback source)
		{
			// The && short-circuits, so the number reader runs only when the inherit reader
			// returns false, and add_unknown runs only when both return false.
			if (!TryReadInherit(elementInfo, attribute)
				&& !TryReadNumberOnly(elementInfo, attribute)
				)
				add_unknown(elementInfo, attribute, xmlLineInfo, source);
		}
	}

	internal class SizeAttribute
		: CssAttributeParser
	{
		public SizeAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{ }

		protected override Attribute_ DefaultValue
		{
			// Each get builds a new NumberAttribute, so callers never share one default instance.
			get { return new Dalronia.Xml.Attributes.NumberAttribute(0d); }
		}

		public override bool Inherited
		{
			get { return true; }
		}

		public override void Parse(ValueReader elementInfo, StyleNode attribute, IXmlLineInfo xmlLineInfo, ErrorCallback source)
		{
			// Unlike the other two parsers, this one uses TryReadNumber rather than
			// TryReadNumberOnly.
			if (!TryReadInherit(elementInfo, attribute) &&
				!TryReadNumber(elementInfo, attribute) )
					add_unknown(elementInfo, attribute, xmlLineInfo, source);
		}
	}

	internal class PrecisionAttribute
		: CssAttributeParser
	{
		public PrecisionAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{ }

		protected override Attribute_ DefaultValue
		{
			// Each get builds a new NumberAttribute holding 4.
			get { return new Dalronia.Xml.Attributes.NumberAttribute(4d); }
		}

		public override bool Inherited
		{
			get { return true; }
		}

		public override void Parse(ValueReader elementInfo, StyleNode attribute, IXmlLineInfo xmlLineInfo, ErrorCallback source)
		{
			if (!TryReadInherit(elementInfo, attribute)
				&& !TryReadNumberOnly(elementInfo, attribute)
				)
				add_unknown(elementInfo, attribute, xmlLineInfo, source);
		}
	}
}
