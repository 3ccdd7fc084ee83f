/*
 * Parses a page-count forcing property from a fixed keyword map; text that is not one of the seven
 * keywords is reported as invalid on the node.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class ForcePageCountProperty : CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Even = 2;
		public const int Odd = 3;
		public const int EndOnEven = 4;
		public const int EndOnOdd = 5;
		public const int NoForce = 6;
		/// <summary>
		/// Extra7 and Extra17 have no entry in the keyword map below.
		/// </summary>
		public const int Extra7 = 7;
		public const int Extra17 = 17;

		/// <summary>
		/// Pairs are code then text, and inherit takes code 0.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(
			Inherit, "inherit",
			Auto, "auto",
			Even, "even",
			Odd, "odd",
			EndOnEven, "end-on-even",
			EndOnOdd, "end-on-odd",
			NoForce, "no-force"
			);

		internal ForcePageCountProperty(Tag ownerTag, Tag valueTag) 
				: base(ownerTag, valueTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(input, node, keywords)) ReportInvalidValue(input, node, lineInfo, tree);
		}
	}
}
