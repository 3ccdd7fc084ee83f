/*
 * Parses a property that accepts only the keywords none, x, xy or y, stored as codes 0 to 3; any
 * other text is reported as invalid on the node.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class AxisFlagsProperty : CssAttributeParser
	{
		public const int None = 0;
		public const int X = 1;
		public const int Xy = 2;
		public const int Y = 3;

		/// <summary>
		/// CreateFlagKeywords takes code and text pairs, code first.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords =
			PropertyName.CreateFlagKeywords(
			None, "none",
			X, "x",
			Xy, "xy",
			Y, "y"
			);

		internal AxisFlagsProperty(Tag ownerTag, Tag valueTag) 
				: base(ownerTag, valueTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords))
				ReportInvalidValue(input, node, lineInfo, tree);
		}
	}
}
