/*
 * Defines an inherited property that takes true, false or inherit, with true as its initial value.
 * When Parse accepts one of the three keywords, it also calls ApplyFlags, which sets a bit on the
 * element; rejected input is reported without ApplyFlags being called.
 */
using System;
using Dalronia.Xml.Attributes;
using System.IO;
using System.Xml;
using Dalronia.Collections;
namespace Dalronia.Xml.Fo.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class TriStateBooleanAttribute : PropertyAttributeBase 
	{
		public const int Inherit = 0;
		public const int False = 1;
		public const int True = 2;

		private readonly ChoiceCollection<ValueAttribute> choices = AttributeName.Create(
			Inherit, "inherit",
			False, "false",
			True, "true");

		internal TriStateBooleanAttribute(Tag attributeTag, Tag elementTag) : base(attributeTag, elementTag)
		{
			InitialValue = choices["true"];
			IsInherited = true;
		}

		public override void Parse(CharCursor input, XmlNode element, IXmlLineInfo lineInfo, XmlTree errors)
		{
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
			else
			{
				// The flag is set for every accepted keyword, including false and inherit, not
				// only for true.
				ApplyFlags(element);
			}
		}

		public override void ApplyFlags(XmlNode element)
		{
			// Bitwise OR adds the value 4 and keeps all other bits, so calling this again has no
			// further effect.
			element.Flags |= 4;
		}
	}
}
