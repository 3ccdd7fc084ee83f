/*
 * Defines SVG presentation attributes that are parsed from keyword text: an aspect ratio made of
 * an optional defer prefix, an alignment and an optional meet or slice, plus the align/stretch and
 * fill rule keywords. Each Parse either stores its result in the element's attribute table or
 * reports the text as invalid. The aspect ratio attribute also supplies a three-item fallback when
 * the element has no value of its own.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml2PDF;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValueList = Dalronia.Xml.Attributes.ListAttribute;
	using AttributeValueBase = Dalronia.Xml.IAttribute;
	internal class AspectRatioProperty : StyleAttributeBase
	{
		public const int None = 1,
		                 XMinYMin = 2,
		                 XMidYMin = 3,
		                 XMaxYMin = 4,
		                 XMinYMid = 5,
		                 XMidYMid = 6,
		                 XMaxYMid = 7,
		                 XMinYMax = 8,
		                 XMidYMax = 9,
		                 XMaxYMax = 10,
		                 Meet = 11,
		                 Slice = 12,
		                 Defer = 13;

		/// <summary>
		/// Used when the element has no parsed value: slot 0 is null (no defer), slot 1 is xMidYMid
		/// and slot 2 is meet, the same layout that Parse produces.
		/// </summary>
		protected AttributeValueList FallbackValue;

		private readonly StringKeyDictionary<AttributeValueBase> alignValues =
			StyleKey.CreateAttributeMapFromPairs(1, "none",
			              2, "xMinYMin", 3, "xMidYMin", 4, "xMaxYMin",
			              5, "xMinYMid", 6, "xMidYMid", 7, "xMaxYMid",
			              8, "xMinYMax", 9, "xMidYMax", 10, "xMaxYMax");

		private readonly StringKeyDictionary<AttributeValueBase> meetOrSliceValues =
			StyleKey.CreateAttributeMapFromPairs(11, "meet", 12, "slice");

		internal AspectRatioProperty(Tag name, Tag namespaceName) : base(name, namespaceName)
		{
			FallbackValue = new AttributeValueList(3);
			FallbackValue.Items.Add(null);
			FallbackValue.Items.Add(alignValues["xMidYMid"]);
			FallbackValue.Items.Add(meetOrSliceValues["meet"]);
		}

		public override void Parse(ParseContext value, ElementNode element, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			int position = 0;
			AttributeValueList result = new AttributeValueList(3, value);
			// The list is filled with nulls up to its Capacity so that the three slots (defer,
			// align, meet-or-slice) can be assigned by index.
			for (int i = 0; i < result.Items.Capacity; i++) result.Items.Add(null);

			if (value.SkipWhitespace(ref position) && value.StartsWith("defer ", position))
			{
				result.Items[0] = new AttributeValue(Defer, "defer");
				// Six is the length of "defer " including its trailing space, so reading resumes
				// at the alignment keyword.
				position += 6;
			}
			else result.Items[0] = null;

			// An alignment keyword is required, while meet or slice is optional and falls back to
			// meet. For example, "xMinYMax" stores [null, xMinYMax, meet], but "slice" alone fails
			// here and is reported as invalid.
			if ((result.Items[1] = CssValueParser.ReadTableValue(value, ref position, element, alignValues)) != null)
			{
				result.Items[2] = CssValueParser.ReadTableValue(value, ref position, element, meetOrSliceValues);
				if (result.Items[2] == null) result.Items[2] = meetOrSliceValues["meet"];
				// The result is stored only when SkipWhitespace returns false after the last
				// keyword; otherwise control falls through to the invalid report.
				if (!value.SkipWhitespace(ref position)) { element.Attributes[this] = result; return; }
			}
			ReportInvalidValue(value, element, lineInfo, settings);
		}

		public override AttributeValueBase GetEffectiveValue(ElementNode element)
		{
			// Only the element's own entry is checked; when it is missing, the shared
			// FallbackValue instance is returned.
			AttributeValueBase result = element.Attributes.Get(this);
			if (result == null) result = FallbackValue;
			return result;
		}
	}

	internal class AlignProperty : StyleAttributeBase
	{
		public const int Align = 1,
		                 Stretch = 2;
		private readonly StringKeyDictionary<AttributeValueBase> values =
			StyleKey.CreateAttributeMapFromPairs(1, "align", 2, "stretch");

		internal AlignProperty(Tag name, Tag namespaceName) : base(name, namespaceName) {}

		public override void Parse(ParseContext value, ElementNode element, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			if (!TryReadKeyword(value, element, values)) ReportInvalidValue(value, element, lineInfo, settings);
		}
	}

	internal class FillRuleProperty : StyleAttributeBase
	{
		public const int Inherit = 0,
		                 NonZero = 1,
		                 EvenOdd = 2;

		private readonly StringKeyDictionary<AttributeValueBase> values =
			StyleKey.CreateAttributeMapFromPairs(0, "inherit", 1, "nonzero", 2, "evenodd");

		internal FillRuleProperty(Tag name, Tag namespaceName) : base(name, namespaceName) { }

		protected override AttributeValueBase DefaultValue { get { return values["nonzero"]; } }

		/// <summary>
		/// This attribute is reported as inherited and defaults to nonzero; the text "inherit"
		/// parses to the value with code 0.
		/// </summary>
		public override bool Inherited { get { return true; } }

		public override void Parse(ParseContext value, ElementNode element, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			if (!TryReadKeyword(value, element, values)) ReportInvalidValue(value, element, lineInfo, settings);
		}
	}
}
