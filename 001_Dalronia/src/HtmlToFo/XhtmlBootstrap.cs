/*
 * Keeps the converter's shared, process-wide tables: the display categories an element can fall
 * into, the CSS property names that may pass through to FO as attributes, and a list of attributes
 * to drop. The static constructor calls Init, which fills SupportedAttributes the first time and
 * does nothing once it holds names. StyleAttribute.Write looks up each style property in
 * SupportedAttributes: a name found there is written, kept or excluded, and any other name only
 * adds a warning. Because the lists are public static and mutable, anything added to them affects
 * all later conversions in the process.
 */
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// The tables the XHTML to FO converter shares. Init is called before every load.
	/// </summary>
	internal class XhtmlBootstrap
	{
		/// <summary>
		/// How HtmlElementHelpers.GetDisplayType classes an element: Inline the inline elements
		/// (a, b, span, img ...), Block the blocks (div, p, h1 ...), Table the table elements
		/// List the list elements, Text a text node.
		/// </summary>
		public enum DisplayType
		{
			/// <summary>
			/// Unknown is the first member, so it has the value 0 and is what an unassigned
			/// DisplayType field or a default(DisplayType) holds.
			/// </summary>
			Unknown,
			Inline,
			Block,
			Table,
			List,
			Text
		}

		/// <summary>
		/// The CSS properties written through to FO as attributes: those the FO formatter knows
		/// the property names Xml/FO/Formatting/XslFoSchema.cs registers, and those FoXmlWriter takes
		/// by name. Any other property of a style gives an "unsupported attribute is used in css" warning.
		/// </summary>
		public static ArrayList SupportedAttributes = new ArrayList();

		/// <summary>
		/// Attributes FoXmlWriter drops without writing them (besides display, which it drops by
		/// name). The converter names none.
		/// </summary>
		public static ArrayList SkippedAttributes = new ArrayList();

		/// <summary>
		/// An explicit static constructor runs once, before the first use of any static member. The
		/// field initializers run before its body, so both lists already exist when Init fills
		/// SupportedAttributes. This is why SupportedAttributes is already filled the first time
		/// StyleAttribute reads it.
		/// </summary>
		static XhtmlBootstrap()
		{
			Init();
		}

		/// <summary>
		/// Init can be called any number of times. After the first fill, each later call returns at
		/// once, so no name is added twice. If the list has been emptied, a call fills it again.
		/// </summary>
		public static void Init()
		{
			// The check looks only at SupportedAttributes, and SkippedAttributes is not filled
			// here. So if a caller adds even one name to SupportedAttributes before the static
			// constructor runs, Init returns early and the built-in names are never added.
			if (SupportedAttributes.Count != 0)
				return;
			// A name matches only if it is exactly the same string. ArrayList.Contains uses string
			// equality, which is case-sensitive, and it scans the list from the start each time.
			// So a style key that differs from a name here only in letter case, such as "Color",
			// gives the unsupported-attribute warning. Adding a name here makes StyleAttribute
			// write that property through instead of warning about it. Removing a name makes
			// StyleAttribute warn about it instead.
			SupportedAttributes.AddRange(new string[] {
				"absolute-position", "active-state", "after", "alignment-adjust", "alignment-baseline", "allowed-height-scale",
				"allowed-width-scale", "auto-restore", "azimuth", "background", "background-attachment", "background-color",
				"background-image", "background-position", "background-position-horizontal", "background-position-vertical", "background-repeat", "baseline-shift",
				"before", "blank-or-not-blank", "block-progression-dimension", "border", "border-after", "border-after-color",
				"border-after-precedence", "border-after-style", "border-after-width", "border-before", "border-before-color", "border-before-precedence",
				"border-before-style", "border-before-width", "border-bottom", "border-bottom-color", "border-bottom-style", "border-bottom-width",
				"border-collapse", "border-color", "border-end", "border-end-color", "border-end-precedence", "border-end-style",
				"border-end-width", "border-insideh", "border-insideh-color", "border-insideh-style", "border-insideh-width", "border-insidev",
				"border-insidev-color", "border-insidev-style", "border-insidev-width", "border-left", "border-left-color", "border-left-style",
				"border-left-width", "border-right", "border-right-color", "border-right-style", "border-right-width", "border-separation",
				"border-spacing", "border-start", "border-start-color", "border-start-precedence", "border-start-style", "border-start-width",
				"border-style", "border-top", "border-top-color", "border-top-style", "border-top-width", "border-width",
				"bottom", "break-after", "break-before", "caption-side", "case-name", "case-title",
				"change-bar-class", "change-bar-color", "change-bar-offset", "change-bar-placement", "change-bar-style", "change-bar-width",
				"character", "clear", "clip", "color", "color-profile-name", "column-count",
				"column-gap", "column-number", "column-width", "content-height", "content-type", "content-width",
				"country", "cue", "cue-after", "cue-before", "description", "destination-placement-offset",
				"direction", "display-align", "dominant-baseline", "elevation", "empty-cells", "end",
				"end-indent", "ends-row", "extent", "external-destination", "float", "flow-map-name",
				"flow-map-reference", "flow-name", "flow-name-reference", "font", "font-family", "font-selection-strategy",
				"font-size", "font-size-adjust", "font-stretch", "font-style", "font-variant", "font-weight",
				"force-page-count", "format", "glyph-orientation-horizontal", "glyph-orientation-vertical", "grouping-separator", "grouping-size",
				"height", "hyphenate", "hyphenation-character", "hyphenation-keep", "hyphenation-ladder-count", "hyphenation-push-character-count",
				"hyphenation-remain-character-count", "id", "index-class", "index-key", "indicate-destination", "initial-page-number",
				"inline-progression-dimension", "internal-destination", "intrinsic-scale-value", "intrusion-displace", "keep-together", "keep-with-next",
				"keep-with-previous", "language", "last-line-end-indent", "leader-alignment", "leader-length", "leader-pattern",
				"leader-pattern-width", "left", "letter-spacing", "letter-value", "level-name", "line-height",
				"line-height-shift-adjustment", "line-stacking-strategy", "linefeed-treatment", "margin", "margin-bottom", "margin-left",
				"margin-right", "margin-top", "marker-class-name", "master-name", "master-reference", "max-height",
				"max-width", "maximum-repeats", "media-usage", "merge-pages-across-index-key-references", "merge-ranges-across-index-key-references", "merge-sequential-page-numbers",
				"min-height", "min-width", "name", "number-columns-repeated", "number-columns-spanned", "number-rows-spanned",
				"odd-or-even", "orphans", "overflow", "padding", "padding-after", "padding-before",
				"padding-bottom", "padding-end", "padding-left", "padding-right", "padding-start", "padding-top",
				"page-break-after", "page-break-before", "page-break-inside", "page-citation-strategy", "page-height", "page-number-treatment",
				"page-position", "page-width", "pause", "pause-after", "pause-before", "pitch",
				"pitch-range", "play-during", "position", "precedence", "provisional-distance-between-starts", "provisional-label-separation",
				"ref-id", "ref-index-key", "ref-parent", "reference-orientation", "region-name", "region-name-reference",
				"relative-align", "relative-position", "rendering-intent", "retrieve-boundary", "retrieve-boundary-within-table", "retrieve-class-name",
				"retrieve-position", "retrieve-position-within-table", "richness", "right", "role", "rule-style",
				"rule-thickness", "scale-option", "scaling", "scaling-method", "score-spaces", "script",
				"show-destination", "show-state", "size", "source-document", "space-after", "space-before",
				"space-end", "space-start", "span", "speak", "speak-header", "speak-numeral",
				"speak-punctuation", "speech-rate", "src", "start", "start-indent", "starting-state",
				"starts-row", "stress", "suppress-at-line-break", "switch-to", "table-format", "table-layout",
				"table-omit-footer-at-break", "table-omit-header-at-break", "target-presentation-context", "target-processing-context", "target-stylesheet", "text-align",
				"text-align-last", "text-altitude", "text-decoration", "text-depth", "text-indent", "text-shadow",
				"text-transform", "top", "treat-as-word-space", "unicode-bidi", "value", "var",
				"vertical-align", "visibility", "voice-family", "volume", "white-space", "white-space-collapse",
				"white-space-treatment", "widows", "width", "word-spacing", "wrap-option", "writing-mode",
				"z-index", "z-index-level",
				// FoXmlWriter.WriteAttributeString takes these by name: the list style it keeps for the list
				// items, and display, which it drops.
				"list-style", "list-style-image", "list-style-position", "list-style-type", "display"
			});
		}
	}
}
