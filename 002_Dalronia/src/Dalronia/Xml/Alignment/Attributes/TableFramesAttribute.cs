/*
 * Parses a table frame keyword into one of nine codes, from Void 1 to Border 9. The raw value is
 * looked up first, then a normalized copy, and only a value that matches neither is reported
 * invalid.
 */
using System;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class TableFramesAttribute : CssAttributeParser
	{
		public const System.Int32 Void = 1;
		public const System.Int32 Above = 2;
		public const System.Int32 Below = 3;
		public const System.Int32 HorizontalSides = 4;
		public const System.Int32 VerticalSides = 5;
		public const System.Int32 LeftHandSide = 6;
		public const System.Int32 RightHandSide = 7;
		public const System.Int32 Box = 8;
		public const System.Int32 Border = 9;

		/// <summary>
		/// Several keywords are short forms: "hsides" gives 4, "vsides" 5, "lhs" 6 and "rhs" 7.
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(Void, "void", Above, "above", Below, "below", HorizontalSides, "hsides", VerticalSides, "vsides", LeftHandSide, "lhs", RightHandSide, "rhs", Box, "box", Border, "border");

		public TableFramesAttribute(Tag name, Tag alternateName)
			: base(name, alternateName)
		{

		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			if (!TryReadKeyword(input, node, keywords) && !TryReadKeyword(ParseInput.Create(input.Normalize()), node, keywords))
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
	}
}
