/*
 * Parses a sequence of column widths, where each item is a length or one of namedspace, auto or
 * fit, and collects them in a ListAttribute stored on the node. The default is auto.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using LengthValue = Dalronia.Xml.Attributes.LengthAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class ColumnWidthAttributeType : CssValueParser
	{
		public const int Namedspace = 1;
		public const int Auto = 2;
		public const int Fit = 3;

		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Namedspace, "namedspace", Auto, "auto", Fit, "fit");

		internal ColumnWidthAttributeType(Tag ownerTag, Tag tag)
			: base(ownerTag, tag)
		{
		}

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			int offset = 0;
			ListAttribute value = new ListAttribute(10);
			// Each item is tried as a length first and then as a table keyword value. When neither
			// matches, the loop stops early and the offset stays where that item began.
			while (offset < data.Length)
			{
				LengthValue lengthValue = ReadLength (data, ref offset);
				IAttribute item = lengthValue;
				if (lengthValue == null)
				{
					item = CssValueParser.ReadTableValue (data, ref offset, context, keywords);
					if (item == null)
					{
						break;
					}
				}

				// We've got the next value, so we add it to the list.
				value.Items.Add(item);
			}

			// The list is stored only when SkipWhitespace returns false after the loop. Otherwise
			// the value is reported as invalid and nothing is stored. Empty data skips the loop
			// and produces an empty list.
			if (!data.SkipWhitespace(ref offset))
			{
				context.Attributes[this] = value;
				return;
			}
			ReportInvalidValue(data, context, line, tree);
		}

		protected override IAttribute DefaultValue
		{
			get { return keywords["auto"]; }
		}
	}
}
