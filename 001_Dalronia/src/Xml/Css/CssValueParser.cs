/*
 * Provides shared token helpers for CSS value parsing: inherit detection, identifier measuring,
 * keyword lookup, digit and url counting, and the one-to-four edge expansion. They follow one
 * index and length convention, where length -1 means the token at index is not yet measured, and a
 * successful keyword match advances index and resets length.
 */
using System;
using Dalronia.Core;

namespace Dalronia.XML
{
	using Dalronia.XML.Css;

	internal partial class CssValueParser
	{
		
		#region static methods


		/// <summary>
		/// One Token instance is stored for every inherit match, so all nodes that inherit share
		/// it.
		/// </summary>
		private static readonly TextSlice InheritKeyword = (TextSlice)"inherit";
		private static  readonly Token InheritToken = new Token(1, "inherit");

		public static bool TrySetInherit(TextSlice value, QualifiedName name, IXmlNode node)
		{
			if (!value.Equals(InheritKeyword))
				return false;

			node.Attributes.Add(name, InheritToken);
			return true;
		}

		public static void MeasureToken(TextSlice value, int index, ref int length)
		{
			if (length < 0)
			{
				length = value.ReadIdentifier(index);
			}
		}

		public static IXmlValue TryLookupKeyword(System.Collections.IDictionary keywords, TextSlice value, ref int index, ref int length)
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

		/// <summary>
		/// Returns the measured identifier length, or, when that is zero, counts consecutive digits
		/// starting at index instead. Length itself keeps the identifier measure.
		/// </summary>
		public static int ReadDigits(TextSlice value, int index, ref int length)
		{
			MeasureToken(value, index, ref length);
			int result = length;

            if ( result == 0 )
            {
                while(Char.IsDigit(value[ index++ ]))
                    result++;
            }

			return result;
		}

		/// <summary>
		/// Recognises url(...) when the measured token is the three letters "url" followed by "(".
		/// It then measures the inner text and, if ")" follows, returns that count plus 5 for
		/// "url(" and ")": an inner count of 3 in "url(abc)" gives 8. Otherwise strict yields 0 and
		/// non-strict yields the plain measured length. Index is a value parameter, so moving it
		/// here leaves the caller's index alone.
		/// </summary>
		public static int ReadUrlOrNumber(TextSlice value, int index, ref int length, bool strict)
		{
			int result = MeasureNumber(value, index, ref length);
			TextSlice url = (TextSlice)"url";

			if (length == 3 && value.Substring(index, length).Equals(url))
			{
				if (value[index += length] == '(')
				{
					index++;
					length = -1;
					result = MeasureNumber(value, index, ref length);
					if (value[index + result] == ')')
					{
						length = -1;
						return result + 5;
					}
				}
			}
			
			if(strict)
                return 0;
			
			return length;
		}

		/// <summary>
		/// Tries a keyword first, then ParseOptionalGroup or ParseExpression as optionalGroup
		/// selects. Length is reset only when some value was produced, so after a total failure the
		/// caller still holds the measure of the unconsumed token.
		/// </summary>
		public static IXmlValue ParseTokenValue(TextSlice value, ref int index, 
			ref int length, System.Collections.IDictionary keywords, bool optionalGroup)
		{
			MeasureToken(value, index, ref length);
			IXmlValue result = TryLookupKeyword(keywords, value, ref index, ref length);
			
			if(result != null)
				return result;

			result = optionalGroup ? Dalronia.XML.CssValueParser.ParseOptionalGroup(value, ref index) : Dalronia.XML.CssValueParser.ParseExpression(value, ref index);

			if(result != null)
				length = -1;

			return result;
		}

		/// <summary>
		/// For a quote character the span comes from FindMatchingChar. Otherwise counting starts
		/// from the measured length and extends over following letters and digits: from a zero
		/// measure at "12px " it counts 1, 2, p and x and stops at the space with 4.
		/// </summary>
		public static int MeasureNumber(TextSlice value, int index, ref int length)
		{
			MeasureToken(value, index, ref length);
			int count = 0;
			char ch = value[index];
			if (ch == '"' || ch == '\'')
			{
				count = value.FindMatchingChar(ch, index);
			}
			else
			{
				if (length > 0)
				{
					count = length;
					ch = value[index + count];
				}
				while (char.IsLetterOrDigit(ch))
				{
					count++;
					ch = value[index + count];
				}
			}
			return count;
		
		}

		/// <summary>
		/// Returns false and writes nothing for counts outside 1 to 4. Otherwise the values are
		/// read in top, right, bottom, left order: count 3 gives values[2] to bottom and values[1]
		/// to both left and right.
		/// </summary>
		public static bool ApplyEdgeValues(IXmlNode node, IXmlValue[] values, int count, QualifiedName top, QualifiedName bottom, QualifiedName left, QualifiedName right)
		{
			bool flag = true;
			switch (count)
			{
				case 1:
					node.Attributes.Add(top, values[0]);
					node.Attributes.Add(bottom, values[0]);
					node.Attributes.Add(left, values[0]);
					node.Attributes.Add(right, values[0]);
					break;
				case 2:
					node.Attributes.Add(top, values[0]);
					node.Attributes.Add(bottom, values[0]);
					node.Attributes.Add(left, values[1]);
					node.Attributes.Add(right, values[1]);
					break;
				case 3:
					node.Attributes.Add(top, values[0]);
					node.Attributes.Add(bottom, values[2]);
					node.Attributes.Add(left, values[1]);
					node.Attributes.Add(right, values[1]);
					break;
				case 4:
					node.Attributes.Add(top, values[0]);
					node.Attributes.Add(bottom, values[2]);
					node.Attributes.Add(left, values[3]);
					node.Attributes.Add(right, values[1]);
					break;

				default:
					flag = false;
					break;
			}
			return flag;
		}

		#endregion		
	}
}
