/*
 * Parses a relative length like the percent parser: it stores the number, ORs its flags into the
 * node's Depth, and reports a value it cannot read as a number as invalid. A trailing '*' is
 * accepted alongside '%'.
 */
using System;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	internal class RelativeLengthAttribute : LengthAttributeBase
	{
		protected readonly AttributeFlags flags;
		internal RelativeLengthAttribute(Tag name, Tag alternateName, AttributeFlags flags)
			: base(name, alternateName)
		{
			this.flags = flags;
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			System.Int32 position = 0;
			NumberAttribute number = ReadNumber(input, ref position);
			if (number != null)
			{
				node.Attributes[this] = number;
				ApplyFlags(node);
			}
			else
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
		/// <summary>
		/// Both '%' and '*' yield Percent, so "3*" and "3%" get the same kind. Any other character
		/// yields Factor. In every case position is moved to the end of the input.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseInput input, ref System.Int32 position)
		{
			if (input[position] == '%')
			{
				position = input.Length;
				return AttributeKind.Percent;
			}
			else if (input[position] == '*')
			{
				position = input.Length;
				return AttributeKind.Percent;
			}
			position = input.Length;
			return AttributeKind.Factor;
		}

		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth |= (System.Int32)flags;
		}
	}
}
