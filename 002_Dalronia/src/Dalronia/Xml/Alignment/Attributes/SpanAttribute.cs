/*
 * Parses an attribute that must be an integer and reports any other value as invalid.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class SpanAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		private readonly Dalronia.Xml.Attributes.IntegerAttribute defaultValue;
		
		internal SpanAttribute(Tag attributeTag, Tag elementTag, Dalronia.Xml.Attributes.IntegerAttribute defaultValue)
			: base(attributeTag, elementTag)
		{
			this.defaultValue = defaultValue;
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInteger(context, node))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
		
		/// <summary>
		/// When the attribute is absent, the default comes from the IntegerAttribute passed to the
		/// constructor, so each registration chooses its own default.
		/// </summary>
		protected override PropertyValue DefaultValue
		{
			get { return defaultValue; }
		}
	}
}
