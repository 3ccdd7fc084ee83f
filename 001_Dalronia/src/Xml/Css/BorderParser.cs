/*
 * Parses the border family of attributes into typed values on an XML node. Each public handler
 * field wraps one private parse method, and the keyword tables for width, style and
 * collapse/separate are filled once in the static constructor and read through CssValueParser
 * lookups. Most handlers let TrySetInherit claim the value first, then either store a result under
 * the current attribute tag or hand the attribute to ElementInfo.ValidateAttribute. The box
 * handlers read up to four values and pass them to ApplyEdgeValues with four per-edge property
 * names. ParseShorthand fills width, style and color slots in any order and stores them as one
 * list.
 */
using System.Collections;
using System.Drawing;
using Dalronia.XML;

namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	/// <summary>
	/// Format:
	/// border: border-width || border-style || border-color
	///	border-width: thin | medium | thick
	///	border-style: none | hidden | dotted | dashed | solid | double | groove | ridge | inset | outset
	///	border-color: transparent | <color>
	///		<color> = #rrggbb | #rgb | color name
	/// Examples:
	/// border: thick solid #FF0000;
	/// border: hidden #FF0000 medium;
	/// border: ridge blue;
	/// border: thin dotted purple;
	/// border: thick solid red;
	/// border: blue dotted medium;
	/// border: blue;
	/// border: dotted blue thin;
	/// border: hidden blue;
	/// border: ridge blue medium;
	/// border: medium dashed #E5D5B0;
	///	border: inherit;
	/// </summary>
	internal class BorderParser : object {
		/// <summary>
		/// Width codes 3 to 5 are the Token codes registered for thin, medium and thick in the
		/// static constructor. Default is medium, which ParseShorthand stores when no width is
		/// read.
		/// </summary>
		public class Width : object {
			public const int Thin = 3;
			public const int Medium = 4;
			public const int Thick = 5;
			internal static System.Collections.Hashtable keywords;
			public static Token Default = new Token(4, "medium");
		}
		public class Color : object {
			public static Token Default;
		}
		/// <summary>
		/// Style codes 7 to 16 match the tokens for none through outset. Default is none, which
		/// ParseShorthand stores when no style is read.
		/// </summary>
		public class Style : object {
			public const int None = 7;
			public const int Hidden = 8;
			public const int Dotted = 9;
			public const int Dashed = 10;
			public const int Solid = 11;
			public const int Double = 12;
			public const int Groove = 13;
			public const int Ridge = 14;
			public const int Inset = 15;
			public const int Outset = 16;
			internal static System.Collections.Hashtable keywords;
			public static Token Default = new Token(7, "none");
		}
		public class SeparateKind : object {
			public const int Collapse = 17;
			public const int Separate = 18;
			internal static System.Collections.Hashtable keywords;
			public static Token Default = new Token(18, "separate");
		}

		/// <summary>
		/// These fields bind the private methods below as attribute handlers. They are static
		/// readonly, so each delegate is created once with the class.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler WidthParser = new XmlTreeParser.AttributeParseHandler(ParseWidth);
		public static readonly XmlTreeParser.AttributeParseHandler WidthBoxParser = new XmlTreeParser.AttributeParseHandler(ParseWidthBox);
		public static readonly XmlTreeParser.AttributeParseHandler ColorParser = new XmlTreeParser.AttributeParseHandler(ParseColor);
		public static readonly XmlTreeParser.AttributeParseHandler ColorBoxParser = new XmlTreeParser.AttributeParseHandler(ParseColorBox);
		public static readonly XmlTreeParser.AttributeParseHandler StyleParser = new XmlTreeParser.AttributeParseHandler(ParseStyle);
		public static readonly XmlTreeParser.AttributeParseHandler StyleBoxParser = new XmlTreeParser.AttributeParseHandler(ParseStyleBox);
		public static readonly XmlTreeParser.AttributeParseHandler ShorthandParser = new XmlTreeParser.AttributeParseHandler(ParseShorthand);
		public static readonly XmlTreeParser.AttributeParseHandler SeparateParser = new XmlTreeParser.AttributeParseHandler(ParseSeparate);
		/// <summary>
		/// Inside this class the name AnyValueParser refers to this field, not to the
		/// AnyValueParser class.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler AnyValueParser = new XmlTreeParser.AttributeParseHandler(ParseAnyValue);

		/// <summary>
		/// The tables map TextSlice keys, the type the attribute text is read as, to Token values
		/// whose codes match the constants in the nested classes.
		/// </summary>
		static BorderParser () {
			BorderParser.Width.keywords = new System.Collections.Hashtable(3);
			BorderParser.Style.keywords = new System.Collections.Hashtable(10);
			BorderParser.SeparateKind.keywords = new System.Collections.Hashtable(3);

			Dalronia.Core.TextSlice key;

			key = "thin";
			BorderParser.Width.keywords[key] = new Token(3, "thin");
			key = "thick";
			BorderParser.Width.keywords[key] = new Token(5, "thick");
			key = "medium";
			BorderParser.Width.keywords[key] = new Token(4, "medium");

			key = "none";
			BorderParser.Style.keywords[key] = new Token(7, "none");
			
			key = "hidden";
			BorderParser.Style.keywords[key] = new Token(8, "hidden");
			
			key = "dotted";
			BorderParser.Style.keywords[key] = new Token(9, "dotted");
			
			key = "dashed";
			BorderParser.Style.keywords[key] = new Token(10, "dashed");
			
			key = "solid";
			BorderParser.Style.keywords[key] = new Token(11, "solid");
			
			key = "double";
			BorderParser.Style.keywords[key] = new Token(12, "double");
			
			key = "groove";
			BorderParser.Style.keywords[key] = new Token(13, "groove");
			
			key = "ridge";
			BorderParser.Style.keywords[key] = new Token(14, "ridge");
			
			key = "inset";
			BorderParser.Style.keywords[key] = new Token(15, "inset");
			
			key = "outset";
			BorderParser.Style.keywords[key] = new Token(16, "outset");

			key = "collapse";
			BorderParser.SeparateKind.keywords[key] = new Token(17, "collapse");
			
			key = "separate";
			BorderParser.SeparateKind.keywords[key] = new Token(18, "separate");

			// Inherit is put in the separate table with code 1 because ParseSeparate does not call
			// TrySetInherit. It therefore reaches inherit by keyword lookup, like collapse and
			// separate.
			key = "inherit";
			BorderParser.SeparateKind.keywords[key] = new Token(1, "inherit");
		}

		/// <summary>
		/// Accepts one width value. ParseTokenValue is passed false here and true in the box and
		/// shorthand readers.
		/// </summary>
		private static void ParseWidth(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0, end = -1;
			if ((result = CssValueParser.ParseTokenValue(text, ref start, ref end, BorderParser.Width.keywords, false)) != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				// The value is stored before the rest is checked. For "thin x", thin is added and,
				// because x remains after skipping whitespace, ValidateAttribute is also called.
				if (!text.SkipWhitespace(ref start)) {
					return;
				}
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Reads up to four width values from the trimmed text. For example, "thin thick" ends with
		/// count 2, values[0] thin and values[1] thick.
		/// </summary>
		private static void ParseWidthBox(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			int start = 0, end = -1;
			IXmlValue[] values = new IXmlValue[4];
			int count = 0;

			while (text.SkipWhitespace(ref start)) {
				// The count check keeps the four-slot array in bounds. A fifth token, like a token
				// that does not parse, goes to ValidateAttribute and ends the loop.
				if (count < 4) {
					IXmlValue value;

					if ((value = CssValueParser.ParseTokenValue(text, ref start, ref end, BorderParser.Width.keywords, true)) != null) {
						values[count++] = value;
						continue;
					}
				}

				ElementInfo.ValidateAttribute(source, element, node);
				break;
			}

			// Values read before a stop are still passed on. The edge names go in top, right,
			// bottom, left order, and when ApplyEdgeValues returns true the whole trimmed text is
			// also kept as an IdentifierValue under this attribute's own tag.
			if (CssValueParser.ApplyEdgeValues(node, values, count, PropertyNames.BorderTopWidth, PropertyNames.BorderRightWidth, PropertyNames.BorderBottomWidth, PropertyNames.BorderLeftWidth)) {
				node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Unlike the box readers, this one passes the untrimmed AttributeValue to both
		/// TrySetInherit and ParseColor, starting at offset 0. Any text after the color is not
		/// checked here.
		/// </summary>
		private static void ParseColor(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			if(CssValueParser.TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0;
			
			RgbColorValue color = Dalronia.XML.CssValueParser.ParseColor(source.AttributeValue, ref start);
			result = color;
			if (color != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Uses the same four-slot pattern as ParseWidthBox, with ParseColor moving start past each
		/// color it reads.
		/// </summary>
		private static void ParseColorBox(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			int start = 0;
			IXmlValue[] values = new IXmlValue[4];
			int count = 0;

			while (text.SkipWhitespace(ref start)) {
				if (count < 4) {
					// Positions come from the trimmed text and parsing reads the same trimmed text.
					RgbColorValue color = Dalronia.XML.CssValueParser.ParseColor(text, ref start);
					IXmlValue value = color;

					if (color != null) {
						values[count++] = value;
						continue;
					}
				}

				ElementInfo.ValidateAttribute(source, element, node);
				break;
			}

			if (CssValueParser.ApplyEdgeValues(node, values, count, PropertyNames.BorderTopColor, PropertyNames.BorderRightColor, PropertyNames.BorderBottomColor, PropertyNames.BorderLeftColor)) {
				node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}

		private static void ParseStyle(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			if(CssValueParser.TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0, end = -1;

			// end is passed by ref to MeasureToken before the lookup, and TryLookupKeyword is then
			// given that same start and end.
			CssValueParser.MeasureToken(source.AttributeValue, start, ref end);

			if ((result = CssValueParser.TryLookupKeyword(BorderParser.Style.keywords, source.AttributeValue, ref start, ref end)) != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}

		private static void ParseStyleBox(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0, end = -1;
			IXmlValue[] values = new IXmlValue[4];
			int count = 0;

			while (text.SkipWhitespace(ref start)) {
				if (count < 4) {
					// end is measured again for each token so that the lookup works on the bounds
					// of the current token rather than the previous one.
					CssValueParser.MeasureToken(text, start, ref end);
					if ((result = CssValueParser.TryLookupKeyword(BorderParser.Style.keywords, text, ref start, ref end)) != null) {
						values[count++] = result;
						continue;
					}
				}

				ElementInfo.ValidateAttribute(source, element, node);
				break;
			}

			if (CssValueParser.ApplyEdgeValues(node, values, count, PropertyNames.BorderTopStyle, PropertyNames.BorderRightStyle, PropertyNames.BorderBottomStyle, PropertyNames.BorderLeftStyle)) {
				node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
			} else {
				ElementInfo.ValidateAttribute(source, element, node);
			}

			CssValueParser.TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node);
		}

		private static void ParseShorthand(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			// source - attribute being parsed (name, value...)
			// element - element the attribute belongs to
			// node - node receiving the parsed values

			int start = 0, end = -1;
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();

			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			CssValueParser.MeasureToken(text, start, ref end);

			//here store values for parsed atribut
			IXmlValue width = null, style = null, color = null;
			
			// Each token is tried against the unfilled slots in width, style, color order, and the
			// first match fills its slot. For "thick solid #FF0000", thick fills width, solid
			// skips the filled width slot and fills style, and #FF0000 fills color.
			while (text.SkipWhitespace(ref start)) {
				CssValueParser.MeasureToken(text, start, ref end);
				if (width == null) {
					if ((width = CssValueParser.ParseTokenValue(text, ref start, ref end, BorderParser.Width.keywords, true)) != null) {
						continue;
					}
				}
				if (style == null) {
					if ((style = CssValueParser.TryLookupKeyword(BorderParser.Style.keywords, text, ref start, ref end)) != null) {
						continue;
					}
				}
				if (color == null) {
					RgbColorValue parsedColor = Dalronia.XML.CssValueParser.ParseColor(text, ref start);

					color = parsedColor;
					if (parsedColor != null) {
						// ParseColor moves only start, so end is reset to -1, the value it starts
						// with, before the next token is measured.
						end = -1;
						continue;
					}
				}

				// This step is reached when no unfilled slot accepted the token; a token of an
				// already filled kind is only tried against the remaining slots. The slots read so
				// far are kept and given defaults below.
				ElementInfo.ValidateAttribute(source, element, node);
				break;
			}
			if (width == null) {
				width = BorderParser.Width.Default;
			}

			if (style == null) {
				style = BorderParser.Style.Default;
			}
			if (color == null) {
				color = BorderParser.Color.Default;
			}

			// The three values are stored together as one ValueList, in width, style, color order,
			// under the current tag rather than as separate properties.
			node.Attributes.Add(source.CurrentAttributeTag, new ValueList(new IXmlValue[]{width, style, color}));
		}

		private static void ParseSeparate(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			// The value is not trimmed here, and inherit is found through the table like any other
			// keyword.
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(BorderParser.SeparateKind.keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}

		private static void ParseAnyValue(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			int start = 0;
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();

			if (CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			// ParsePair reads from the start of the trimmed text. Text after what it reads is not
			// examined in this method.
			IXmlValue result = Dalronia.XML.CssValueParser.ParsePair(text, ref start);

			if (result == null) {
				ElementInfo.ValidateAttribute(source, element, node);
				return;
			}

			node.Attributes.Add(source.CurrentAttributeTag, result);
		}
	}
}
