/*
 * Defines an attribute restricted to the keywords discard and retain. After a successful match,
 * Parse calls ApplyFlags, which forwards the state to the CssAttributeParser passed in at
 * construction. It sets no DefaultValue and is not marked inherited.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes.Conditional
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class RetentionAttribute : AttributeBase
	{
		public const int Discard = 1;
		public const int Retain = 2;

		private readonly Dalronia.Xml.Css.Attributes.CssAttributeParser parser;

		/// <summary>
		/// There is no inherit entry here, so inherit fails the keyword match like any other
		/// unknown text.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Discard, "discard",
				Retain, "retain"
			)
		;

		internal RetentionAttribute(Tag tag, Tag ownerTag,
			Dalronia.Xml.Css.Attributes.CssAttributeParser parser) : base(tag, ownerTag)
		{
			this.parser = parser;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}

			// Reached only on a match; invalid values return before the parser sees the state.
			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			parser.ApplyFlags(state);
		}
	}
}
