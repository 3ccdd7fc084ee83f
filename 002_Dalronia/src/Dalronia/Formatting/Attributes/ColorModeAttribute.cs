/*
 * Parses a color-mode attribute into one of twelve integer codes, from auto (0) to white (11).
 * Parse looks the value up in the keywords map and reports it as invalid when the lookup fails;
 * nothing else is accepted.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class ColorModeAttribute: EnumAttributeBase
	{
		public const int
			Auto = 0,
			Black = 1,
			BlackTextAndLines = 2,
			Color = 3,
			GrayOutline = 4,
			GrayScale = 5,
			Hide = 6,
			HighContrast = 7,
			InverseGray = 8,
			LightGrayscale = 9,
			Undrawn = 10,
			White = 11
			;

		/// <summary>
		/// Alternating code/keyword pairs whose codes must stay equal to the constants, so
		/// GrayScale is 5 in both places and a new mode needs both an entry and a constant.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[]
			{
				(object)0, "auto", 	(object)1, "black", 	(object)2, "blackTextAndLines", 	(object)3, "color", 	(object)4, "grayOutline", 	(object)5, "grayScale", 	
				(object)6, "hide", 	(object)7, "highContrast", 	(object)8, "inverseGray", 	(object)9, "lightGrayscale", 	(object)10, "undrawn", 	(object)11, "white"});

		internal ColorModeAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
