/*
 * Holds three attribute parsers that share one pattern: each scans from position 0, stores its
 * result in e.Attributes under this attribute on success, and otherwise hands off to n23AB.
 * PairedAttributeList reads alternating number and value items, SingleAttributeParser reads one
 * value item, and OptionalAttributeList reads numbers that may be left empty between commas.
 */
using System.Xml;
using Dalronia.Xml.ValueParsers;

namespace Dalronia.LineStyles.Attributes
{
	internal class PairedAttributeList : AttributeBase
	{
		public PairedAttributeList()
		{
		}

		public PairedAttributeList(Tag owner, Tag value)
			: base(owner, value)
		{
		}

		#region Parsing
		
		public override void Parse(TextScanner text, Dalronia.Xml.XmlNode e, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext element)
		{
			int position = 0;

			// Starts at -1 and is passed by reference, so each n3FBA call in the loop sees the
			// index left by the previous one.
			int lastIndex = -1;

			n2FA0Attribute result = new n2FA0Attribute();
			
			while (text.n2B9D(',', ref position))
			{
				NumberAttribute length = this.n3F0B(text, ref position);
				
				if (length == null)
					break;

				// The number is added before its value is parsed, so a null value leaves an odd
				// item count in the list.
				result.Items.Add(length);
				
				n2FF7Attribute value = this.n3FBA(text, ref position, ref lastIndex, e, Dalronia.Xml.Formatting.NamedColors.n2FF9);

				if (value == null)
					break;

				result.Items.Add(value);
			}

			// Either null above ends the loop early; the list is stored only if n2318 then returns
			// false at the stop position.
			if (!text.n2318(ref position))
			{
				e.Attributes[this] = result;
				return;
			}

			this.n23AB(text, e, lineInfo, element);
		}

		#endregion
	}

	internal class SingleAttributeParser : AttributeBase
	{
		public SingleAttributeParser()
		{
		}

		public SingleAttributeParser(Tag owner, Tag value)
			: base(owner, value)
		{
		}

		#region Parsing
	 
		public override void Parse(TextScanner text, Dalronia.Xml.XmlNode e, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext element)
		{
			int position = 0;

			int lastIndex = -1;

			// Uses the same -1 start index and NamedColors.n2FF9 argument as the paired parser,
			// but reads just one value.
			Dalronia.Xml.IAttribute result = this.n3FBA(text, ref position, ref lastIndex, e, Dalronia.Xml.Formatting.NamedColors.n2FF9);

			if (result != null)
			{
				e.Attributes[this] = result;
				return;
			}

			this.n23AB(text, e, lineInfo, element);
		}
		
		#endregion

	}


	internal class OptionalAttributeList : AttributeBase
	{
		public OptionalAttributeList()
		{
		}

		internal OptionalAttributeList(Tag owner, Tag value)
			: base(owner, value)
		{
		}

		#region Parsing

		public override void Parse(TextScanner text, Dalronia.Xml.XmlNode e, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext element)
		{
			int position = 0;

			n2FA0Attribute result = new n2FA0Attribute();

			while (text.n2318(ref position))
			{
				NumberAttribute length = this.n3F0B(text, ref position);

				if (length == null)
				{
					if (!text.n2322(',', ref position)) // se for ',' atribui length como 0, se nao fez break.
						break;

					// For the text ",5" the empty slot becomes 0, giving the items 0 and 5.
					length = new NumberAttribute(0d);
				}
				else
					text.n2B9D(',', ref position);

				result.Items.Add(length);
			}

			// Anything left unread after the loop, or an input that yields no numbers, sends the
			// text to n23AB instead.
			if (position != text.Length || result.Items.Count == 0)
			{
				this.n23AB(text, e, lineInfo, element);
				return;
			}

			e.Attributes[this] = result;
		}

		#endregion

	}
}
