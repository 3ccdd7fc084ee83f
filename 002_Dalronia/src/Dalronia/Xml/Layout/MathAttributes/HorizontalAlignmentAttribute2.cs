/*
 * Defines two keyword-only parsers built on the CSS attribute parser: one for horizontal alignment
 * (left, right and their overlap forms) and one for vertical alignment (top, bottom, center,
 * baseline, axis). Each accepts only its own keywords and reports any other text as invalid. Each
 * supplies its default through the DefaultValue property, left and baseline respectively, instead
 * of setting InitialValue in the constructor. Keyword ids start at 1, and neither map lists an
 * inherit keyword.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class HorizontalAlignmentAttribute2 : CssValueParser
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int LeftOverlap = 3;
		public const int RightOverlap = 4;

		/// <summary>
		/// Keys are lowercase with no separator, for example leftoverlap for LeftOverlap (3).
		/// </summary>
		readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap(
				1, "left",
				2, "right",
				3, "leftoverlap",
				4, "rightoverlap");

		internal HorizontalAlignmentAttribute2(Tag tag, Tag owner)
			: base(tag, owner)
		{
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadKeyword(text, context, values))
				return;

			ReportInvalidValue(text, context, info, source);
		}

		protected override IAttribute DefaultValue
		{
			get	{ return values["left"]; }
		}
	}

	public class VerticalAlignmentAttribute : CssValueParser
	{
		public const int Top = 1;
		public const int Bottom = 2;
		public const int Center = 3;
		public const int Baseline = 4;
		public const int Axis = 5;

		readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap(
				1, "top",
				2, "bottom",
				3, "center",
				4, "baseline",
				5, "axis");

		public VerticalAlignmentAttribute(Tag tag, Tag owner)
			: base(tag, owner)
		{
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadKeyword(text, context, values))
				return;

			ReportInvalidValue(text, context, info, source);
		}

		protected override IAttribute DefaultValue
		{
			get	{ return values["baseline"]; }
		}
	}
}
