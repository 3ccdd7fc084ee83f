/*
 * Parses a reference area keyword and, on success, marks the node by setting bit 0x40 in its
 * Depth; unknown text is reported as invalid.
 */
using System;
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class ReferenceAreaProperty : CssAttributeParser
	{
		public const int Absolete = 13;
		public const int Bottom = 1;
		public const int Center = 2;
		public const int Char = 3;
		public const int InnerMarginArea = 4;
		public const int Left = 5;
		public const int Line = 6;
		public const int Margin = 7;
		public const int OuterMarginArea = 8;
		public const int Page = 9;
		public const int Right = 10;
		public const int Text = 11;
		public const int Top = 12;

		/// <summary>
		/// Several texts share a code: left and left-margin-area both give 5, and right, top and
		/// bottom likewise share codes with their margin-area forms.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(
			Absolete, "absolete",
			Left, "left-margin-area",
			Center, "center",
			Right, "right-margin-area",
			InnerMarginArea, "inner-margin-area",
			OuterMarginArea, "outer-margin-area",
			Top, "top-margin-area",
			Bottom, "bottom-margin-area",
			Margin, "margin",
			Page, "page",
			Text, "text",
			Char, "char",
			Line, "line",
			Left, "left",
			Right, "right",
			Top, "top",
			Bottom, "bottom"
		);

		public ReferenceAreaProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Flags are applied only after a keyword was read, so invalid input leaves Depth as it
			// was.
			if (TryReadKeyword(input, node, keywords)) ApplyFlags(node);
			else ReportInvalidValue(input, node, lineInfo, tree);
		}

		public override void ApplyFlags(IXmlNode node)
		{
			// OR keeps the other bits, so Depth 0x80 becomes 0xC0, and setting the bit twice
			// changes nothing.
			node.Depth |= 0x40;
		}
	}
}
