using System.Collections;
using System.Drawing;
using Dalronia.XML;

namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	/// <summary>
	/// Format:
	/// background: [ background-color || background-image || background-repeat || background-attachment || background-position ] | inherit
	/// 
	/// There are 5 subattributes
	/// 
	/// background-color: transparent | <color> | inherit
	///		<color> = #rrggbb | #rgb | color name
	/// background-image: <url> | none | inherit
	///		<url> = url(adress)
	/// background-repeat: repeat | repeat-x | repeat-y | no-repeat | inherit
	/// background-attachment: scroll | fixed | inherit
	/// background-position: [<percentage> | <length>]{1,2} | [[top | center | bottom] || [left | center | right]] | inherit
	///		<percentage> = '0% - '100%'
	///		<length> = cm | mm | pt | px
	/// 
	/// Examples:
	/// background: url(ad.jpg) repeat;
	/// background: center center;
	/// background: left top;
	/// background: 20pt 30pt;
	/// background: 30% 30%;
	/// background: red repeat-x url(url.jpg) fixed center;
	/// background: blue repeat-x url(url.jpg) fixed center center;
	/// background: blue repeat-x url(url.jpg) fixed 30% 30%;
	/// background: blue repeat-x url(url.jpg) fixed 2cm 30pt;
	/// background: url(mypic.gif) repeat fixed 44px 44px;
	/// background: 33% 33% url(mypic.gif) repeat fixed blue;
	/// background: red no-repeat url(url.jpg) scroll center center;
	/// background: inherit;
	/// </summary>
	internal class BackgroundParser : object{
		public class Image : object {
			public const int None = 2;
			internal static System.Collections.Hashtable keywords;
			/// <summary>
			/// Shared instance handed to every node without an image, so it must not be changed
			/// after assignment.
			/// </summary>
			public static Token Default = new Token(2, "none");
		}
		public class Color : object {
			public static RgbColorValue Default = new RgbColorValue(System.Drawing.Color.Transparent);
		}
		public class RepeatKind : object {
			public const int RepeatBoth = 3;
			public const int RepeatHorizontal = 4;
			public const int RepeatVertical = 5;
			public const int NoRepeat = 6;
			internal static System.Collections.Hashtable keywords;
			public static Token Default = new Token(3, "repeat");
		}
		public class AttachmentKind : object {
			public const int Scroll = 7;
			public const int Fixed = 8;
			internal static System.Collections.Hashtable keywords;
			public static Token Default = new Token(7, "scroll");
		}
		public class Position : object {
			public const int Left = 9;
			public const int Right = 10;
			public const int Center = 11;
			public const int Top = 12;
			public const int Bottom = 13;
			internal static System.Collections.Hashtable keywords;
			/// <summary>
			/// Default for a missing half of a position pair: 50 Em, the centre used when only one
			/// axis or center is given.
			/// </summary>
			public static UnitLength Default = new UnitLength(50, Dalronia.XML.LengthUnit.Em);
		}

		public static readonly XmlTreeParser.AttributeParseHandler ColorParser = new XmlTreeParser.AttributeParseHandler(ParseColor);
		public static readonly XmlTreeParser.AttributeParseHandler ImageParser = new XmlTreeParser.AttributeParseHandler(ParseImage);
		public static readonly XmlTreeParser.AttributeParseHandler RepeatParser = new XmlTreeParser.AttributeParseHandler(ParseRepeat);
		public static readonly XmlTreeParser.AttributeParseHandler AttachmentParser = new XmlTreeParser.AttributeParseHandler(ParseAttachment);
		public static readonly XmlTreeParser.AttributeParseHandler PositionParser = new XmlTreeParser.AttributeParseHandler(ParsePosition);
		public static readonly XmlTreeParser.AttributeParseHandler ShorthandParser = new XmlTreeParser.AttributeParseHandler(Parse);

		static BackgroundParser () {
			// Capacities match the number of keywords added below to each table.
			BackgroundParser.Image.keywords = new System.Collections.Hashtable(1);
			BackgroundParser.RepeatKind.keywords = new System.Collections.Hashtable(4);
			BackgroundParser.AttachmentKind.keywords = new System.Collections.Hashtable(2);
			BackgroundParser.Position.keywords = new System.Collections.Hashtable(5);

			Dalronia.Core.TextSlice key;
			
			// One TextSlice variable is reused as the key; each assignment replaces it before the
			// next insert.
			key = "none";
			BackgroundParser.Image.keywords[key] = new Token(2, "none");

			key = "repeat";
			BackgroundParser.RepeatKind.keywords[key] = new Token(3, "repeat");

			key = "repeat-x";
			BackgroundParser.RepeatKind.keywords[key] = new Token(4, "repeat-x");

			key = "repeat-y";
			BackgroundParser.RepeatKind.keywords[key] = new Token(5, "repeat-y");

			key = "no-repeat";
			BackgroundParser.RepeatKind.keywords[key] = new Token(6, "no-repeat");

			key = "scroll";
			BackgroundParser.AttachmentKind.keywords[key] = new Token(7, "scroll");

			key = "fixed";
			BackgroundParser.AttachmentKind.keywords[key] = new Token(8, "fixed");
		
			key = "left";
			BackgroundParser.Position.keywords[key] = new Token(9, "left");
			
			key = "top";
			BackgroundParser.Position.keywords[key] = new Token(12, "top");

			key = "center";
			BackgroundParser.Position.keywords[key] = new Token(11, "center");
		
			key = "right";
			BackgroundParser.Position.keywords[key] = new Token(10, "right");

			key = "bottom";
			BackgroundParser.Position.keywords[key] = new Token(13, "bottom");
		}

		private static RgbColorValue ParseColor(Dalronia.Core.TextSlice text, ref int start, ref int end) {
			//text - attribute value
			//ref start - start position of the searched value (first non-white letter of the attribute value)
			//ref end - end position of the searched value

			RgbColorValue color;

			if ((color = Dalronia.XML.CssValueParser.ParseColor (text, ref start)) == null) {
				//this value is not color
				return null;
			}
			
			// Moves end back so the caller sees the colour's span as closed; start was already
			// advanced by ParseColor.
			end--;

			return color;
		}

		private static void ParseColor(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			// Trimming first lets TrySetInherit and the parsers start at index 0 on the first
			// non-blank character.
			Dalronia.Core.TextSlice value = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			// end of -1 marks the token length as not yet measured.
			int start = 0, end = -1;
			RgbColorValue color = ParseColor(value, ref start, ref end);
			result = color;
			if (color != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}
		
		private static IXmlValue ParseImage(Dalronia.Core.TextSlice text, ref int start, ref int end, bool allowUnknown) {
			//text - attribute value
			//ref start - start position of the searched value (first non-white letter of the attribute value)
			//ref end - end position of the searched value
			//allowUnknown - also accept a value that is not a keyword

			IXmlValue result;
			
			int length = -1;
			
			// Measures the current token so the keyword lookup only compares that span.
			CssValueParser.MeasureToken(text, start, ref end);
			
			if ((result = CssValueParser.TryLookupKeyword(BackgroundParser.Image.keywords, text, ref start, ref end)) != null) {
				return result;
			} else if ((length = CssValueParser.ReadUrlOrNumber(text, start, ref end, allowUnknown)) > 0)
			{
				// start is moved past the address so the shorthand loop continues after it.
				result = new UrlValue(text.Substring(start, length).ToString());
				start += length;
				return result;
			}

			return null;
		}

		private static void ParseImage(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice value = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0, end = -1;
			
			// allowUnknown is false here, so the single-value property accepts only a recognised
			// address or none.
			if ((result = ParseImage(value, ref start, ref end, false)) != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}

		private static void ParseRepeat(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice value = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node)) {
				return;
			}
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(BackgroundParser.RepeatKind.keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}

		private static void ParseAttachment(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice value = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node)) {
				return;
			}
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(BackgroundParser.AttachmentKind.keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}

		private static IXmlValue ParsePosition(Dalronia.Core.TextSlice text, ref int start, ref int end) {
			//text - attribute value
			//ref start - start position of the searched value (first non-white letter of the attribute value)
			//ref end - end position of the searched value

			IXmlValue first;
			IXmlValue second = null;
			IXmlValue horizontal = null;
			IXmlValue vertical = null;

			// The last argument lets non-keyword values such as lengths and percentages through,
			// e.g. "30% 30%".
			first = CssValueParser.ParseTokenValue(text, ref start, ref end, BackgroundParser.Position.keywords, true);

			if (first == null) {
				//this value is not position
				return null;
			}
			
			// A second value is read only when non-blank text remains after the first.
			if (text.SkipWhitespace(ref start)) {
				second = CssValueParser.ParseTokenValue(text, ref start, ref end, BackgroundParser.Position.keywords, true);
			}

			// Type codes are the Position constants: 9 left, 10 right, 11 center, 12 top, 13
			// bottom.
			int type = first.Type;
			switch (type) {
				case 9: case 10: { //left and right
					horizontal = first;
					break;
				}
				case 12: case 13: { //top and bottom
					vertical = first;
					break;
				}
				// center leaves both axes open, so it ends up at the default unless the second
				// value fills one.
				case 11: { //center
					break;
				}
				// A length or percentage as the first value is horizontal, as in "20pt 30pt".
				default: {
					horizontal = first;
					break;
				}
			}

			if (second != null) {
				switch(second.Type) {
					// A second center keeps any axis already set and lets the default fill the
					// other.
					case 11/*center*/: {
						break;
					}
					
					// A keyword for an axis already taken by the first value is ignored; e.g.
					// "left right" keeps left.
					case 9/*left*/: case 10/*right*/: {
						if (horizontal == null) {
							horizontal = second;
						}
						break;
					}

					case 12/*top*/: case 13/*bottom*/: {
						if (vertical == null) {
							vertical = second;
						}
						break;
					}

					// A length second value is always vertical, even if the first set vertical;
					// e.g. "top 20pt" gives vertical 20pt.
					default: {
						vertical = second;
						break;
					}
				}
			}

			if (horizontal == null) {
				horizontal = BackgroundParser.Position.Default;
			}

			if (vertical == null) {
				vertical = BackgroundParser.Position.Default;
			}

			// Result is always a pair ordered horizontal, vertical.
			return new ValuePair(horizontal, vertical);
		}

		private static void ParsePosition(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			Dalronia.Core.TextSlice value = source.AttributeValue.Trim();
			if(CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node)) {
				return;
			}

			IXmlValue result;
			int start = 0, end = -1;

			if ((result = ParsePosition(value, ref start, ref end)) != null) {
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}
			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Shorthand: each token is tried as colour, image, repeat, attachment, then position; each
		/// slot is filled once and every missing one gets its default.
		/// </summary>
		public static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			//source - attribute being parsed (name, value...)
			//element - element the attribute belongs to
			//node - node receiving the parsed values

			int start = 0, end = -1;
			Dalronia.Core.TextSlice text = source.AttributeValue.Trim();

			if(CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node)) {
				return;
			}

			//find nonwhite space for searching atribut
			CssValueParser.MeasureToken(text, start, ref end);

			//here store values for parsed atribut
			IXmlValue image = null, repeat = null, color = null;
			IXmlValue attachment = null, position = null;

			// Each branch that succeeds must advance start, or the loop would read the same token
			// again.
			while (text.SkipWhitespace(ref start)) {//while we have "somehing" not white in atribut source
				CssValueParser.MeasureToken(text, start, ref end);//find nonwhite
				if (color == null) {//color is not defined yet
					RgbColorValue parsedColor = Dalronia.XML.CssValueParser.ParseColor(text, ref start);
					color = parsedColor;
					if (parsedColor != null) {
						// Colour parsing moves start but not end, so end is reset to force a fresh
						// measurement.
						end = -1;
						continue;
					}
				}
				if (image == null) {//image is not defined yet
					// allowUnknown is true, so any token read as an address is taken as the image.
					if ((image = ParseImage(text, ref start, ref end, true)) != null) {
						continue;
					}
				}
				if (repeat == null) {//repeat is not defined yet
					if ((repeat = CssValueParser.TryLookupKeyword(BackgroundParser.RepeatKind.keywords, text,  ref start, ref end)) != null) {
						continue;
					}
				}
				if (attachment == null) {//attachment is not defined yet
					if ((attachment = CssValueParser.TryLookupKeyword(BackgroundParser.AttachmentKind.keywords, text,  ref start, ref end)) != null) {
						continue;
					}
				}
				// Position is tried last and consumes up to two tokens, so "center center" fills
				// one slot.
				if (position == null) {//position is not defined yet
					if ((position = ParsePosition(text, ref start, ref end)) != null) {
						continue;
					}
				}
				// No slot accepted this token, so parsing stops here.
				break;
			}
			//insert other values
			if (image == null) {
				image = BackgroundParser.Image.Default;//image url
			}
			if (repeat == null) {
				repeat = BackgroundParser.RepeatKind.Default;//repeat
			}
			if (color == null) {
				color = BackgroundParser.Color.Default;//color
			}
			if (attachment == null) {
				attachment = BackgroundParser.AttachmentKind.Default;//attachment
			}
			if (position == null) {
				// The shorthand default position is 0, 0, unlike the 50 Em used when only one axis
				// is given.
				position = new ValuePair(new UnitLength(0, Dalronia.XML.LengthUnit.Em), new UnitLength(0, Dalronia.XML.LengthUnit.Em));//position x and y
			}

			node.Attributes.Add(PropertyNames.BackgroundImage, image);//image url
			node.Attributes.Add(PropertyNames.BackgroundColor, color);//color
			node.Attributes.Add(PropertyNames.BackgroundRepeat, repeat);//repeat
			node.Attributes.Add(PropertyNames.BackgroundAttachment, attachment);//attachment
			node.Attributes.Add(PropertyNames.BackgroundPosition, position);//position
			// The trimmed source text is also kept under the shorthand property name.
			node.Attributes.Add(PropertyNames.Background, new IdentifierValue(text));//source expression string
		}
	}
}
