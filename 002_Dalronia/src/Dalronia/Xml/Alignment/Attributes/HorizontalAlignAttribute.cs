using System;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Html;

namespace Dalronia.Xml.Alignment.Attributes
{
	using HtmlDocument = Dalronia.Xml.XmlTree;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Represents the 'align' attribute in the HTML.
	/// </summary>
	internal class HorizontalAlignAttribute : CssAttributeParser
	{
        public const int Center = 2;
        public const int Justify = 4;
        public const int Left = 5;
        public const int Right = 6;

        /// <summary>
        /// Legal values for align attributes.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> legalValues = AttributeFactory.CreateAttributeMap(
                Center, "center",
                Justify, "justify",
                Left, "left",
                Right, "right"
            );

		/// <summary>
		/// Creates an instance of the align attribute.
		/// </summary>
		/// <param name="tag">The tag of the attribute.</param>
		/// <param name="parentTag">The tag of the element.</param>
        internal HorizontalAlignAttribute(Tag tag, Tag parentTag) : base(tag, parentTag)
        {
		}

        public override void Parse(ParseInput input, HtmlNode node, System.Xml.IXmlLineInfo lineInfo, HtmlDocument document)
        {
            // The same two-step match applies here, but a recognized align value sets no alignment
            // flag.
            if (!TryReadKeyword(input, node, legalValues) &&
                !TryReadKeyword(ParseInput.Create(input.Normalize()), node, legalValues))
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
	}
	
	/// <summary>
	/// Represents the 'valign' attribute in the HTML.
	/// </summary>
	internal class VerticalAlignAttribute : CssAttributeParser
	{
        public const int Baseline = 1;
        /// <summary>
        /// Middle shares the number 2 with HorizontalAlignAttribute.Center, so a bare number does
        /// not tell the two attributes apart.
        /// </summary>
        public const int Middle = 2;
        public const int Top = 7;
        public const int Bottom = 8;

        /// <summary>
        /// Legal values for valign attributes.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> legalValues = AttributeFactory.CreateAttributeMap(
                Baseline, "baseline",
                Middle, "middle",
                Top, "top",
                Bottom, "bottom"
            );

		/// <summary>
		/// Creates an instance of the valign attribute.
		/// </summary>
		/// <param name="tag">The tag of the attribute.</param>
		/// <param name="parentTag">The tag of the element.</param>
		public VerticalAlignAttribute(Tag tag, Tag parentTag) : base(tag, parentTag)
		{
		}

        public override void Parse(ParseInput input, HtmlNode node, System.Xml.IXmlLineInfo lineInfo, HtmlDocument document)
        {
            // The value is tried first as written, then normalized; the normalized attempt runs
            // only when the exact match fails.
            if (!TryReadKeyword(input, node, legalValues) &&
                !TryReadKeyword(ParseInput.Create(input.Normalize()), node, legalValues))
            {
                // The invalid value is reported from the input as written, not from its normalized
                // form.
                ReportInvalidValue(input, node, lineInfo, document);
				// Returning here skips SetAlignFlag, so an unrecognized valign never marks the
				// element as aligned.
				return;
			}

			// this property will affect the total alignment of the element, so set its flag.
            ApplyFlags(node);
		}

        public override void ApplyFlags(HtmlNode node)
		{
            // Only bit 128 is ORed in, so any other bits already held in Depth are kept and
            // setting the flag twice changes nothing.
            node.Depth |= 128;
		}
	}
}
