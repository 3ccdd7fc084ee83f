/*
 * Defines an attribute that accepts an integer or the keyword force. After a successful read it
 * delegates flag setting to the CssAttributeParser it was built with. No DefaultValue is set here,
 * and ApplyFlags runs only after a successful read.
 */
using System.Xml;
using System.Xml.Schema;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes.Conditional
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ForcedBreakAttribute : AttributeBase
	{
		/// <summary>
		/// This is the code stored with the force keyword, the only entry in the table.
		/// </summary>
		public const int Force = 1;

		private readonly Dalronia.Xml.Css.Attributes.CssAttributeParser parser;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords(Force, "force")
		;

		internal ForcedBreakAttribute(Tag tag, Tag ownerTag,
			Dalronia.Xml.Css.Attributes.CssAttributeParser parser) : base(tag, ownerTag)
		{
			this.parser = parser;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// The integer is tried before the keyword, so numeric text never reaches the keyword
			// table.
			if(!TryReadInteger(context, state) && !TryReadKeyword(context, state, keywords))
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
