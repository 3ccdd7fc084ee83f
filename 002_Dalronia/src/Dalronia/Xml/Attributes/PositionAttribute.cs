/*
 * Defines a positional attribute whose value is one of three keywords, start, middle or end, each
 * tied to a numeric constant. Parsing first tries to match the input against those keywords and
 * falls back to a second base-class routine when no match is reported.
 */
using System.Xml;
using Dalronia.Xml.Formatting;
using Dalronia.Collections;

namespace Dalronia.Xml.Attributes
{
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	class PositionAttribute : AttributeDefinition
	{
		public const int Start = 1;
		public const int Middle = 2;
		public const int End = 3;
		
		/// <summary>
		/// Pairs each constant with its keyword, so Start (1) goes with "start" and End (3) with
		/// "end".
		/// </summary>
		private readonly ChoiceCollection<IAttribute> values =
				global::DictionaryBuilder.n23A9(
						Start, "start",
						Middle, "middle",
						End, "end");

		protected override IAttribute DefaultValue
		{
			get
			{
				// Looked up by keyword, so the default depends on "start" staying in the table.
				return values["start"];
			}
		}

		/// <inheritdoc/>
		public override bool Inherited
		{
			get
			{
				return true;
			}
		}
		
		public PositionAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		
		/// <inheritdoc/>
		public override void Parse(global::CharCursor cursor, global::ElementContext context, IXmlLineInfo lineInfo, global::ErrorSink errors)
		{
			// The fallback runs only when the keyword match returns false, and it alone receives
			// the line info and error sink.
			if (! n23AA(cursor, context, values))
				n23AB(cursor, context, lineInfo, errors);
		}
	}
}
