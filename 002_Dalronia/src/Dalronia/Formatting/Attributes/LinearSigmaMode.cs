/*
 * Parses a mode keyword into one of five codes and reports unmatched text as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class LinearSigmaMode : EnumAttributeBase
	{
		public const int Any = 0;
		public const int Linear = 1;
		public const int LinearSigma = 2;
		public const int None = 3;
		public const int Sigma = 4;

		/// <summary>
		/// The key for code 2, "linear sigma", contains a space. In alphabetical order this
		/// combined keyword sorts between "linear" and "none", which fixes its number.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "any",
			1, "linear",
			2, "linear sigma",
			3, "none",
			4, "sigma"
			);

		internal LinearSigmaMode(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
