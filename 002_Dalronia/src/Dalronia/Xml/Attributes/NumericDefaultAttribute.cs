/*
 * Declares an attribute parser whose value passes down the node hierarchy and defaults to the
 * number 1 when absent. Parsing tries each reader in turn until one accepts the input.
 */
using System.Xml;

namespace Dalronia.Xml.Attributes
{
	using ReadSettings = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// Takes all parsing machinery from the base parser and overrides only the default value,
	/// inheritance and the order of reads.
	/// </summary>
	internal class NumericDefaultAttribute: AttributeDefinition
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of <see cref="NumericDefaultAttribute"/> class.
		/// </summary>
		/// <param name="tag">XML tag.</param>
		/// <param name="alternateTag">XML tag.</param>
		public NumericDefaultAttribute(Tag tag, Tag alternateTag)
			: base(tag, alternateTag)
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Returns default value of the attribute.
		/// </summary>
		protected override AttributeValue DefaultValue => new ValueParsers.NumberAttribute(1d);

		/// <summary>
		/// Gets whether attribute value is inherited along the node hierarchy.
		/// </summary>
		public override bool Inherited => true;

		#endregion Properties

		#region Methods

		/// <summary>
		/// Parses an attribute.
		/// </summary>
		public override void Parse(ParseContext cursor, Formatting.ReadSettings settings, System.Xml.IXmlLineInfo lineInfo, XmlTree errors)
		{
			// Short-circuiting means the first reader returning true ends parsing. Numeric
			// parsing, the only step given line info and errors, runs only when both earlier reads
			// fail.
			if(!TryReadInherit(cursor, settings) && !TryReadKeyword(cursor, settings))
				ParseNumericValue(cursor, settings, lineInfo, errors);
		}

		#endregion Methods
	}
}
