/*
 * Parses a length value. On success it stores the number on the node and ORs this parser's flags
 * into the node's Depth; if no number is read, the value is reported invalid.
 */
using System;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	internal class PercentLengthAttribute : LengthAttributeBase
	{
		protected readonly AttributeFlags flags;
		internal PercentLengthAttribute(Tag name, Tag alternateName, AttributeFlags flags)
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
		/// Looks only at the character at position. For "50%", a '%' there gives Percent; any other
		/// character, as in "50px", gives Factor. In both cases position jumps to the input's end,
		/// so the rest of the input is consumed.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseInput input, ref System.Int32 position)
		{
			if (input[position] == '%')
			{
				position = input.Length;
				return AttributeKind.Percent;
			}
			position = input.Length;
			return AttributeKind.Factor;
		}

		/// <summary>
		/// Flags are merged with bitwise OR, so bits already set on the node are kept.
		/// </summary>
		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth |= (System.Int32)flags;
		}
	}
}
