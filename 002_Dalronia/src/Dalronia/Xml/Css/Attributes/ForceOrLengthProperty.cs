/*
 * Parses a property that takes the keyword force or, failing that, a value read by
 * ReadNamedFunction; the base is given AttributeFlags.Length.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class ForceOrLengthProperty : AttributeValueParser
	{
		public const int Force = 1;

		/// <summary>
		/// Holds one entry, force, with code 1.
		/// </summary>
		private readonly NamedAttributeTable keywords = new NamedAttributeTable();

		public ForceOrLengthProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag, false, AttributeFlags.Length)
		{
			keywords.Add("force", Force);
		}

		/// <summary>
		/// The table lookup runs first, so force is matched before ReadNamedFunction runs.
		/// </summary>
		protected internal override bool Read(ParseInput input, ref int position, ref int tokenStart, bool strict, IXmlNode node, out ValueAttribute value)
		{
			return ReadFromTable(input, ref position, ref tokenStart, strict, out value, keywords)
					|| ReadNamedFunction(input, ref position, ref tokenStart, strict, out value);
		}
	}
}
