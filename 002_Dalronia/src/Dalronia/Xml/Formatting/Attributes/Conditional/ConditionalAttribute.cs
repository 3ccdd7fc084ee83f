/*
 * Defines an attribute that accepts a length. Once the length is read, ApplyFlags hands the state
 * to the CssAttributeParser supplied at construction. A rejected value is reported and returns
 * before ApplyFlags runs.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes.Conditional
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class ConditionalAttribute : AttributeBase
    {
		private readonly Dalronia.Xml.Css.Attributes.CssAttributeParser parser;

		internal ConditionalAttribute(Tag tag, Tag ownerTag,
			Dalronia.Xml.Css.Attributes.CssAttributeParser parser) : base(tag, ownerTag)
		{
			this.parser = parser;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadLength(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}

			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			parser.ApplyFlags(state);
		}
	}
}
