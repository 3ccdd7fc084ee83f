using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;

	/// <summary>
	/// hyphenation-character: one character, or inherit. Inherited; the initial value is the hyphen
	/// U+2010. The layout takes the first character of the string value (Type -2).
	/// </summary>
	public class HyphenationCharacterAttribute : AttributeBase
	{
		internal HyphenationCharacterAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
			this.DefaultValue = new Dalronia.Xml.Attributes.StringAttribute("\u2010");
			this.Inherited = true;
		}

		public override void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			string value = text.Trim().ToString();
			if (!TryReadInherit(text, node))
			{
				if (value.Length == 1)
				{
					node.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(value);
				}
				else
				{
					ReportInvalidValue(text, node, lineInfo, tree);
				}
			}
		}
	}

	/// <summary>
	/// border-separation: a length, or inherit. Inherited; the initial value is 0pt. The table layout
	/// reads it as one length when borders are separate.
	/// </summary>
	public class BorderSeparationAttribute : AttributeBase
	{
		internal BorderSeparationAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
			this.DefaultValue = new LengthValue(0d, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
			this.Inherited = true;
		}

		public override void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInherit(text, node) && !TryReadLength(text, node))
			{
				ReportInvalidValue(text, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// grouping-size: an integer, or inherit (the digits between grouping separators of a page number).
	/// </summary>
	public class GroupingSizeAttribute : AttributeBase
	{
		internal GroupingSizeAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInherit(text, node) && !TryReadInteger(text, node))
			{
				ReportInvalidValue(text, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// src: a URI specification (url(...), a string or bare text), or inherit.
	/// </summary>
	public class SourceAttribute : AttributeBase
	{
		internal SourceAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInherit(text, node) && !TryReadUriOrData(text, node))
			{
				ReportInvalidValue(text, node, lineInfo, tree);
			}
		}
	}
}
