/*
 * Turns CSS margin, padding and border attribute text into typed values on an XML node, through
 * attribute-parse handlers exposed as static delegate fields. Each Apply method first lets
 * TrySetInherit claim a bare "inherit". It then reads tokens with a shared index and a length that
 * holds the size of the pending token, where -1 means not yet measured. Keyword tables built in
 * the static constructor are tried before falling back to CssValueParser for lengths and colours.
 * The multi-value forms spread one to four parsed values over top, right, bottom and left
 * properties, keep the raw text under the attribute's own name, and send any other count to
 * ElementInfo.ValidateAttribute.
 */
using System;
using System.Collections;
using System.Drawing;
using Dalronia.Core;

namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	internal class BorderHandlers
	{
		/// <summary>
		/// Runs before any static member of BorderHandlers is used, so the delegates are created
		/// once and the keyword tables are filled before a handler can look them up. The tables are
		/// fields of the nested classes, but nothing in those classes fills them, so they stay null
		/// until this constructor has run.
		/// </summary>
		static BorderHandlers()
		{
			AutoOrLengthHandler = new XmlTreeParser.AttributeParseHandler(ApplyAutoOrLength);
			AutoEdgesHandler = new XmlTreeParser.AttributeParseHandler(ApplyAutoEdges);
			LengthHandler = new XmlTreeParser.AttributeParseHandler(ApplyLength);
			LengthEdgesHandler = new XmlTreeParser.AttributeParseHandler(ApplyLengthEdges);
			LineWidthHandler = new XmlTreeParser.AttributeParseHandler(ApplyLineWidth);
			LineWidthEdgesHandler = new XmlTreeParser.AttributeParseHandler(ApplyLineWidthEdges);
			ColorHandler = new XmlTreeParser.AttributeParseHandler(ApplyColor);
			ColorEdgesHandler = new XmlTreeParser.AttributeParseHandler(ApplyColorEdges);
			BorderStyleHandler = new XmlTreeParser.AttributeParseHandler(ApplyBorderStyle);
			BorderStyleEdgesHandler = new XmlTreeParser.AttributeParseHandler(ApplyBorderStyleEdges);
			BorderShorthandHandler = new XmlTreeParser.AttributeParseHandler(ApplyBorderShorthand);

			#region initialize hash-tables
			// Keys are TextSlice values, so a lookup with a substring of the attribute text
			// matches only through TextSlice's Equals and GetHashCode. Each value is a Token
			// pairing the numeric code from the nested class with its spelling.
			AutoValue.Keywords = new Hashtable(1);// {auto}
			AutoValue.Keywords[(TextSlice)"auto"] = new Token(AutoValue.Auto, "auto");

			LineWidth.Keywords = new Hashtable(3); // {thin, medium, thick}
			LineWidth.Keywords[(TextSlice)"thin"] = new Token(LineWidth.Thin, "thin");
			LineWidth.Keywords[(TextSlice)"thick"] = new Token(LineWidth.Thick, "thick");
			LineWidth.Keywords[(TextSlice)"medium"] = new Token(LineWidth.Medium, "medium");

			TransparentColor.Keywords = new Hashtable(1); // {transparent}
			TransparentColor.Keywords[(TextSlice)"transparent"] = new Token(TransparentColor.Transparent, "transparent");

			// The capacity of ten fits the ten style keywords; it only sizes the table, since a
			// Hashtable grows as needed.
			BorderStyle.Keywords = new Hashtable(10);//{none, hidden, dotted, dashed, solid, double, groove, ridge, inset, outset}
			BorderStyle.Keywords[(TextSlice)"none"] = new Token(BorderStyle.None, "none");
			BorderStyle.Keywords[(TextSlice)"hidden"] = new Token(BorderStyle.Hidden, "hidden");
			BorderStyle.Keywords[(TextSlice)"dotted"] = new Token(BorderStyle.Dotted, "dotted");
			BorderStyle.Keywords[(TextSlice)"dashed"] = new Token(BorderStyle.Dashed, "dashed");
			BorderStyle.Keywords[(TextSlice)"solid"] = new Token(BorderStyle.Solid, "solid");
			BorderStyle.Keywords[(TextSlice)"double"] = new Token(BorderStyle.Double, "double");
			BorderStyle.Keywords[(TextSlice)"groove"] = new Token(BorderStyle.Groove, "groove");
			BorderStyle.Keywords[(TextSlice)"ridge"] = new Token(BorderStyle.Ridge, "ridge");
			BorderStyle.Keywords[(TextSlice)"inset"] = new Token(BorderStyle.Inset, "inset");
			BorderStyle.Keywords[(TextSlice)"outset"] = new Token(BorderStyle.Outset, "outset");
			#endregion
		}

		#region static methods

		/// <summary>
		/// Fills length with the identifier length at index only while length is negative. A length
		/// already measured is kept, which lets a caller measure once and try several keyword
		/// tables at the same position.
		/// </summary>
		private static void MeasureToken(TextSlice value, int index, ref int length)
		{
			if (length < 0)
			{
				length = value.ReadIdentifier(index);
			}
		}		

		/// <summary>
		/// Accepts "inherit" after trimming surrounding whitespace, and a null value simply returns
		/// false. On a match it stores a Token with code 1, which no nested keyword class uses,
		/// under the attribute's own name; every caller returns at once, so no other parse runs.
		/// </summary>
		private static bool TrySetInherit(TextSlice value, QualifiedName name, IXmlNode node)
		{
			if (value == null || value.Trim().ToString() != "inherit")
				return false;

			node.Attributes.Add(name, new Token(1, "inherit"));
			return true;
		}

		/// <summary>
		/// Looks up the token starting at index and spanning length characters. On a hit it moves
		/// index past the token and sets length back to -1 so the next token is measured afresh. On
		/// a miss both stay unchanged, so the caller can retry the same token another way. The
		/// substring uses length as given, so MeasureToken must have run first.
		/// </summary>
		private static IXmlValue TryLookupKeyword(IDictionary keywords, TextSlice value, ref int index, ref int length)
		{
			IXmlValue result;
			result = keywords[value.Substring(index, length)] as IXmlValue;
			if (result == null)
			{
				return null;
			}
			index += length;
			length = -1;

			return result;
		}

		#endregion
		#region property implementations

		/// <summary>
		/// Tries the "auto" keyword first, then a length expression from the same index. Length is
		/// dropped to -1 before ParseExpression because that call moves index by itself, and the
		/// old measure would describe the wrong token on the next call.
		/// </summary>
		private static IXmlValue ParseAutoOrLength(TextSlice value, ref int index, ref int length)
		{
			MeasureToken(value, index, ref length);

			IXmlValue result;
			if ((result = TryLookupKeyword(AutoValue.Keywords, value, ref index, ref length)) != null)
				return result;

			length = -1;

			return Dalronia.XML.CssValueParser.ParseExpression(value, ref index);
		}

		/// <summary>
		/// Handles a single auto-or-length value: the parsed value is stored under the attribute's
		/// own name, and if neither form parses the attribute goes to ElementInfo.ValidateAttribute
		/// instead.
		/// </summary>
		public static void ApplyAutoOrLength(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			IXmlValue result;

			int index = 0;  int length = -1;

			if ((result = ParseAutoOrLength(source.AttributeValue, ref index, ref length)) != null)
			{
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Reads up to four auto-or-length values separated by whitespace and writes them to the
		/// four margin properties, whatever the attribute's own name is.
		/// </summary>
		public static void ApplyAutoEdges(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			TextSlice str = source.AttributeValue;
			int index = 0; int length = -1;

			System.Collections.ArrayList arrlist = new System.Collections.ArrayList();

			// Each pass starts at the index SkipWhitespace leaves. The same length is carried
			// between passes, so a token that was measured but not consumed is not measured again.
			while (str.SkipWhitespace(ref index))
			{
				IXmlValue result;
				if ((result = ParseAutoOrLength(str, ref index, ref length)) != null)
				{
					arrlist.Add(result);
				}
				else
				{
					ElementInfo.ValidateAttribute(source, element, node);
					break;
				}
			}

			// Values follow the box order top, right, bottom, left, and missing sides copy the
			// opposite one. For "0 auto" the count is 2, so top and bottom get 0 and left and
			// right get auto. For "1px 2px 3px", top is 1px, left and right are 2px, and bottom is
			// 3px.
			switch (arrlist.Count)
			{
				case 1:
					node.Attributes.Add(PropertyNames.MarginTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginBottom, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginLeft, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginRight, arrlist[0] as IXmlValue);
					// Besides the four sides, the full original text is kept under the attribute's
					// own name as an IdentifierValue.
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 2:
					node.Attributes.Add(PropertyNames.MarginTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginBottom, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginLeft, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 3:
					node.Attributes.Add(PropertyNames.MarginTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginBottom, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginLeft, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				// With four values, index 1 is right and index 3 is left: "1px 2px 3px 4px" gives
				// top 1px, right 2px, bottom 3px and left 4px.
				case 4:
					node.Attributes.Add(PropertyNames.MarginTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginBottom, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginLeft, arrlist[3] as IXmlValue);
					node.Attributes.Add(PropertyNames.MarginRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;

				// Zero values, as for blank text, or more than four fall through to
				// ElementInfo.ValidateAttribute, and no side is written.
				default:
					ElementInfo.ValidateAttribute(source, element, node);
					break;
			}
		}



		/// <summary>
		/// Accepts only a length expression, with no keywords. ParseExpression returns an
		/// ILengthValue, which is stored as an IXmlValue when it is not null.
		/// </summary>
		public static void ApplyLength(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			IXmlValue result;
			int index = 0;
			ILengthValue lengthValue = Dalronia.XML.CssValueParser.ParseExpression(source.AttributeValue, ref index);
			result = lengthValue;
			if (lengthValue != null)
			{
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Uses the same one-to-four spreading as ApplyAutoEdges but without the "auto" keyword,
		/// and the values go to the four padding properties. No length variable is needed because
		/// ParseExpression advances index directly.
		/// </summary>
		public static void ApplyLengthEdges(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			TextSlice str = source.AttributeValue;
			int index = 0;

			System.Collections.ArrayList arrlist = new System.Collections.ArrayList();

			while (str.SkipWhitespace(ref index))
			{
				ILengthValue result = Dalronia.XML.CssValueParser.ParseExpression(str, ref index);
				IXmlValue item = result;
				if (result != null)
				{
					arrlist.Add(item);
				}
				else
				{
					ElementInfo.ValidateAttribute(source, element, node);
					break;
				}
			}
			
			// Same side mapping as the margin form: index 0 is top, 1 is right, 2 is bottom and 3
			// is left, and opposite sides repeat when fewer values are given.
			switch (arrlist.Count)
			{
				case 1:
					node.Attributes.Add(PropertyNames.PaddingTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingBottom, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingLeft, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingRight, arrlist[0] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 2:
					node.Attributes.Add(PropertyNames.PaddingTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingBottom, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingLeft, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 3:
					node.Attributes.Add(PropertyNames.PaddingTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingBottom, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingLeft, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 4:
					node.Attributes.Add(PropertyNames.PaddingTop, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingBottom, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingLeft, arrlist[3] as IXmlValue);
					node.Attributes.Add(PropertyNames.PaddingRight, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;

				default:
					ElementInfo.ValidateAttribute(source, element, node);
					break;
			}
		}

		#region border-width

		/// <summary>
		/// Tries thin, medium and thick before a length expression. As in ParseAutoOrLength, the
		/// measure is dropped before ParseExpression moves index.
		/// </summary>
		private static IXmlValue ParseLineWidth(TextSlice value, ref int index, ref int length)
		{
			MeasureToken(value, index, ref length);

			IXmlValue result;
			if ((result = TryLookupKeyword(LineWidth.Keywords, value, ref index, ref length)) != null)
				return result;

			length = -1;

			return Dalronia.XML.CssValueParser.ParseExpression(value, ref index);
		}

		/// <summary>
		/// border-top-width
		/// border-right-width
		/// border-bottom-width
		/// border-left-width
		/// outline-width
		/// </summary>
		/// <param name="source"></param>
		/// <param name="element"></param>
		/// <param name="node"></param>
		private static void ApplyLineWidth(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			// The method is private, so callers reach it through LineWidthHandler. A single
			// keyword or length is stored under the attribute's own name; otherwise
			// ElementInfo.ValidateAttribute takes over.
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			IXmlValue result;

			int index = 0; int length = -1;


			if ((result = ParseLineWidth(source.AttributeValue, ref index, ref length)) != null)
			{
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// &lt;border-width&gt;{1,4}
		/// </summary>
		/// <param name="source"></param>
		/// <param name="element"></param>
		/// <param name="node"></param>
		private static void ApplyLineWidthEdges(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			TextSlice str = source.AttributeValue;
			int index = 0;	int length = -1;

			System.Collections.ArrayList arrlist = new System.Collections.ArrayList();

			// A shared length carries a pending token measure into the next iteration;
			// TryLookupKeyword resets it to -1 when a keyword matches, and ParseLineWidth resets it
			// before trying a length expression.
			while (str.SkipWhitespace(ref index))
			{
				IXmlValue width;
				if ((width = ParseLineWidth(str, ref index, ref length)) != null)
				{
					arrlist.Add(width);
				}
				else
				{
					ElementInfo.ValidateAttribute(source, element, node);
					break;
				}
			}
			
			// Writes the four border width properties in top, right, bottom, left order. For "thin
			// thick", both tokens hit the keyword table, so top and bottom get thin and left and
			// right get thick.
			switch (arrlist.Count)
			{
				case 1:
					node.Attributes.Add(PropertyNames.BorderTopWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 2:
					node.Attributes.Add(PropertyNames.BorderTopWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftWidth, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightWidth, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 3:
					node.Attributes.Add(PropertyNames.BorderTopWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomWidth, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftWidth, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightWidth, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 4:
					node.Attributes.Add(PropertyNames.BorderTopWidth, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomWidth, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftWidth, arrlist[3] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightWidth, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;

				default:
					ElementInfo.ValidateAttribute(source, element, node);
					break;
			}
		}

		#endregion
		#region border-color

		/// <summary>
		/// Only "transparent" is looked up as a keyword. Every other colour form is left to
		/// CssValueParser.ParseColor, which starts at the same index after the measure is dropped.
		/// </summary>
		private static IXmlValue ParseColorValue(TextSlice value, ref int index, ref int length)
		{
			MeasureToken(value, index, ref length);

			IXmlValue result;
			if ((result = TryLookupKeyword(TransparentColor.Keywords, value, ref index, ref length)) != null)
				return result;

			length = -1;

			return Dalronia.XML.CssValueParser.ParseColor(value, ref index);
		}

		/// <summary>
		/// Stores one colour value under the attribute's own name, or hands the attribute to
		/// ElementInfo.ValidateAttribute when neither "transparent" nor ParseColor accepts it.
		/// </summary>
		private static void ApplyColor(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			IXmlValue result;

			int index = 0; int length = -1;


			if ((result = ParseColorValue(source.AttributeValue, ref index, ref length)) != null)
			{
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Each token is tried as "transparent" and then as a colour, and one to four results are
		/// spread over the four border colour properties.
		/// </summary>
		private static void ApplyColorEdges(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			TextSlice str = source.AttributeValue;
			int index = 0; int length = -1;

			System.Collections.ArrayList arrlist = new System.Collections.ArrayList();

			while (str.SkipWhitespace(ref index))
			{
				IXmlValue result;
				if ((result = ParseColorValue(str, ref index, ref length)) != null)
				{
					arrlist.Add(result);
				}
				else
				{
					ElementInfo.ValidateAttribute(source, element, node);
					break;
				}
			}
			
			// Same top, right, bottom, left mapping as the width and margin forms.
			switch (arrlist.Count)
			{
				case 1:
					node.Attributes.Add(PropertyNames.BorderTopColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 2:
					node.Attributes.Add(PropertyNames.BorderTopColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftColor, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightColor, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 3:
					node.Attributes.Add(PropertyNames.BorderTopColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomColor, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftColor, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightColor, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 4:
					node.Attributes.Add(PropertyNames.BorderTopColor, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomColor, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftColor, arrlist[3] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightColor, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;

				default:
					ElementInfo.ValidateAttribute(source, element, node);
					break;
			}
		}

		#endregion

		#region border-style

		/// <summary>
		/// border-top-style
		/// border-left-style
		/// border-right-style
		/// border-bottom-style
		/// outline-style
		/// </summary>
		/// <param name="source"></param>
		/// <param name="element"></param>
		/// <param name="node"></param>
		private static void ApplyBorderStyle(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			// Style values are keywords only, with no expression fallback, so any text outside the
			// ten style keywords goes to ElementInfo.ValidateAttribute.
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			IXmlValue result;

			int index = 0; int length = -1;

			// Measures the first token so that TryLookupKeyword gets a real length instead of -1.
			MeasureToken(source.AttributeValue, index, ref length);

			if ((result = TryLookupKeyword(BorderStyle.Keywords, source.AttributeValue, ref index, ref length)) != null)
			{
				node.Attributes.Add(source.CurrentAttributeTag, result);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Reads one to four style keywords. The lookup reads source.AttributeValue, the text str
		/// was taken from, using the index and length measured on str.
		/// </summary>
		private static void ApplyBorderStyleEdges(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			TextSlice str = source.AttributeValue;
			int index = 0; int length = -1;

			System.Collections.ArrayList arrlist = new System.Collections.ArrayList();

			while (str.SkipWhitespace(ref index))
			{
				// Measures again only when the previous pass consumed a keyword and left length at
				// -1.
				MeasureToken(str, index, ref length);

				IXmlValue result;
				if ((result = TryLookupKeyword(BorderStyle.Keywords, source.AttributeValue, ref index, ref length)) != null)
				{
					arrlist.Add(result);
				}
				else
				{
					ElementInfo.ValidateAttribute(source, element, node);
					break;
				}
			}

			// Same side mapping as the other forms: "solid none" gives solid to top and bottom and
			// none to left and right.
			switch (arrlist.Count)
			{
				case 1:
					node.Attributes.Add(PropertyNames.BorderTopStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 2:
					node.Attributes.Add(PropertyNames.BorderTopStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftStyle, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightStyle, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 3:
					node.Attributes.Add(PropertyNames.BorderTopStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomStyle, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftStyle, arrlist[1] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightStyle, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;
				case 4:
					node.Attributes.Add(PropertyNames.BorderTopStyle, arrlist[0] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderBottomStyle, arrlist[2] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderLeftStyle, arrlist[3] as IXmlValue);
					node.Attributes.Add(PropertyNames.BorderRightStyle, arrlist[1] as IXmlValue);
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(str));
					break;

				default:
					ElementInfo.ValidateAttribute(source, element, node);
					break;
			}
		}

		#endregion

		#region 'border' compond properties

		/// <summary>
		/// border
		/// </summary>
		/// <param name="source"></param>
		/// <param name="element"></param>
		/// <param name="node"></param>
		private static void ApplyBorderShorthand(XmlReaderBase source, ElementInfo element, IXmlNode node)
		{
			// Accepts width, style and colour in any order, each at most once, and stores them as
			// one ValueList under the attribute's own name. No per-side properties are written
			// here.
			if (TrySetInherit(source.AttributeValue, source.CurrentAttributeTag, node))
				return;

			int index = 0; int length = -1;
			// Works on a trimmed copy of the value, so all indexes below refer to the trimmed
			// text.
			TextSlice str = source.AttributeValue.Trim();
			MeasureToken(str, index, ref length);

			IXmlValue width = null;
			IXmlValue style = null;
			IXmlValue color = null;

			// Each token is offered to the slots that are still empty, in the order width, style,
			// colour, and the first slot that accepts it is filled. A token that no empty slot
			// accepts, including a second value of a kind already filled, stops the loop, and the
			// rest of the text is left unread.
			while (str.SkipWhitespace(ref index))
			{
				if (width == null)
				{
					if ((width = ParseLineWidth(str, ref index, ref length)) != null)
						continue;
				}

				if (style == null)
				{
					// Measured again because ParseLineWidth sets length to -1 after a failed width
					// attempt, and a filled width slot leaves -1 from its keyword hit.
					MeasureToken(str, index, ref length);
					if ((style = TryLookupKeyword(BorderStyle.Keywords, str, ref index, ref length)) != null)
						continue;
				}

				if (color == null)
				{
					if ((color = ParseColorValue(str, ref index, ref length)) != null)
						continue;
				}

				break;
			}

			// Empty slots take defaults: medium width, none style and Color.Black. When the
			// measured tokens are "thick dashed", thick hits the width table, dashed hits the
			// style table, and colour falls back to black.
			if (width == null)
				width = new Token(LineWidth.Medium, "medium");

			if (style == null)
				style = new Token(BorderStyle.None, "none");

			if (color == null)
				color = new RgbColorValue(Color.Black);

			// The list order is always width, style, colour, whatever order the text used.
			ICollection values = new IXmlValue[] { width, style, color };
			node.Attributes.Add(source.CurrentAttributeTag, new ValueList(values));
		}

		#endregion

		#endregion

		#region fields

		/// <summary>
		/// These are delegates wrapping the Apply methods, created once in the static constructor
		/// so every caller shares the same instances. Outside this class, the private Apply methods
		/// are reachable only through these fields.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler AutoOrLengthHandler;

		/// <summary>
		/// Wraps ApplyAutoEdges, which writes the four margin properties.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler AutoEdgesHandler;

		public static readonly XmlTreeParser.AttributeParseHandler LengthHandler;

		/// <summary>
		/// Wraps ApplyLengthEdges, which writes the four padding properties.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler LengthEdgesHandler;

		/// <summary>
		/// border-width
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler LineWidthHandler;
		/// <summary>
		/// &lt;border-width&gt;{1,4}
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler LineWidthEdgesHandler;

		/// <summary>
		/// Wraps ApplyColor, which accepts a single colour or "transparent".
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler ColorHandler;

		/// <summary>
		/// &lt;border-color&gt;{1,4}
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler ColorEdgesHandler;

		/// <summary>
		/// border-style
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler BorderStyleHandler;

		/// <summary>
		/// &lt;border-style&gt;{1,4}
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler BorderStyleEdgesHandler;


		/// <summary>
		/// border
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler BorderShorthandHandler;

		#endregion

		#region constant implementation

		/// <summary>
		/// Codes in these nested classes run from 2 to 16 without overlap, and 1 is taken by
		/// inherit, so a Token's code alone tells which keyword it came from.
		/// </summary>
		public class AutoValue
		{
			public const int Auto = 2;
			internal static Hashtable Keywords;
		}

		/// <summary>
		/// border-width
		/// </summary>
		public class LineWidth
		{
			/// <summary>
			/// These are the codes stored in the width keyword Tokens; Medium is also the width
			/// ApplyBorderShorthand uses when none is given.
			/// </summary>
			public const int Thin = 3;
			public const int Medium = 4;
			public const int Thick = 5;
			internal static Hashtable Keywords;
		}

		/// <summary>
		/// border-color
		/// </summary>
		public class TransparentColor
		{
			public const int Transparent = 6;
			internal static Hashtable Keywords;
		}

		public class BorderStyle
		{
			/// <summary>
			/// None is also the style ApplyBorderShorthand uses when none is given.
			/// </summary>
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

			internal static Hashtable Keywords;
		}

		#endregion
	}
}
