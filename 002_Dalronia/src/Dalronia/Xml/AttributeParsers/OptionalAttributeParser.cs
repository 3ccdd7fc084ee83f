using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
	/// <summary>
	/// Provides ability to exclude properties from serialization.
	/// </summary>
	internal class OptionalAttributeParser : XmlAttributeNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OptionalAttributeParser"/> class.
		/// </summary>
		public OptionalAttributeParser()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OptionalAttributeParser"/> class.
		/// </summary>
		/// <param name="firstTag">First tag passed to the base parser.</param>
		/// <param name="secondTag">Second tag passed to the base parser.</param>
		internal OptionalAttributeParser(Tag firstTag, Tag secondTag)
			: base(firstTag, secondTag)
		{
		}

		/// <summary>
		/// Called in order to initialize object data.
		/// </summary>
		/// <param name="context">Parsing context.</param>
		/// <param name="node">Node being parsed.</param>
		/// <param name="lineInfo">Line information of the node.</param>
		/// <param name="tree">XML tree.</param>
        public override void Parse(CompositeFormat context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// The name check runs first; because && short-circuits, the condition check is never
			// evaluated for an attribute already skipped by name. If either check asks to skip,
			// Parse returns without doing anything further.
			if (!ShouldSkipByName(context, node) && !ShouldSkipByCondition(context, node))
			{
				// Reached only when neither check asks to skip.
				ParseCore(context, node, lineInfo, tree);
			}
		}
	}
}
