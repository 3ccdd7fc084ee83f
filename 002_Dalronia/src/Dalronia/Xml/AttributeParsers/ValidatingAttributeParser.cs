using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
	/// <summary>
	/// Provides ability to exclude properties from serialization if they have a not valid value.
	/// </summary>
	internal class ValidatingAttributeParser : XmlAttributeNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatingAttributeParser"/> class.
		/// </summary>
		public ValidatingAttributeParser()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatingAttributeParser"/> class.
		/// </summary>
		/// <param name="firstTag">First tag passed to the base parser.</param>
		/// <param name="secondTag">Second tag passed to the base parser.</param>
		internal ValidatingAttributeParser(Tag firstTag, Tag secondTag)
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
			// The value is read only when this validity check does not ask to skip it; otherwise
			// Parse returns without doing anything further and raises nothing of its own.
			if (!ShouldSkipInvalid(context, node))
			{
				// Reached only when ShouldSkipInvalid returns false.
				ParseCore(context, node, lineInfo, tree);
			}
		}
	}
}
