/*
 * Parses the CSS content property: a whitespace-separated mix of quoted strings, attr(),
 * counter(), counters(), url() and keywords. The keywords none and normal are stored on their own.
 * Every other item is collected into a ListAttribute stored under this parser on the node. An item
 * that cannot be read reports the value as invalid, and nothing is stored. The counter functions
 * take an optional style looked up in counterStyles, defaulting to Decimal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Collections;

namespace Dalronia.Xml
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
	namespace Css
	{
		namespace Attributes
		{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
			internal class ContentPropertyParser : CssAttributeParser
			{
				/// <summary>
				/// Type codes for content items; AttrValue reports 10, and the keyword map uses 1
				/// to 6 as ids.
				/// </summary>
				public const int None = 1;
				public const int Normal = 2;
				public const int OpenQuote = 3;
				public const int CloseQuote = 4;
				public const int NoOpenQuote = 5;
				public const int NoCloseQuote = 6;
				public const int Counter = 7;
				public const int Counters = 8;
				public const int String = 9;
				public const int Attr = 10;
				private readonly StringKeyDictionary<CounterStyle> counterStyles;
				/// <summary>
				/// Built from id, name pairs; for example "normal" maps to id 2.
				/// </summary>
				private readonly StringKeyDictionary<PropertyValue> keywords = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] { 2, "normal", 1, "none", 3, "open-quote", 4, "close-quote", 5, "no-open-quote", 6, "no-close-quote" });
				/// <summary>
				/// Shared per parser instance and cleared at the start of each counters() read.
				/// </summary>
				private readonly StringBuilder buffer = new StringBuilder();
				public ContentPropertyParser(Tag tag, Tag ownerTag)
					: base(tag, ownerTag)
				{
					counterStyles = new StringKeyDictionary<CounterStyle>(15, true)
					{
						{
							"none",
							CounterStyle.None
						},

						{
							"circle",
							CounterStyle.Circle
						},

						{
							"disc",
							CounterStyle.Disc
						},

						{
							"square",
							CounterStyle.Square
						},

						{
							"armenian",
							CounterStyle.Armenian
						},

						{
							"georgian",
							CounterStyle.Georgian
						},

						{
							"lower-roman",
							CounterStyle.LowerRoman
						},

						{
							"upper-roman",
							CounterStyle.UpperRoman
						},

						{
							"decimal",
							CounterStyle.Decimal
						},

						{
							"decimal-leading-zero",
							CounterStyle.DecimalLeadingZero
						},

						{
							"lower-alpha",
							CounterStyle.LowerAlpha
						},

						{
							"lower-greek",
							CounterStyle.LowerGreek
						},

						{
							"lower-latin",
							CounterStyle.LowerLatin
						},

						{
							"upper-alpha",
							CounterStyle.UpperAlpha
						},

						{
							"upper-latin",
							CounterStyle.UpperLatin
						}
					};
				}
				/// <summary>
				/// Walks the input item by item, dispatching on the first character of each.
				/// Prefixes that do not form a known function fall through to keyword lookup.
				/// </summary>
				public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
				{
					ListAttribute list = new ListAttribute();

					string location = string.Format("#{0}#{1}", node.Content.LineNumber, node.Content.LinePosition);

					int i = 0;
					while (i < input.Length)
					{
						if (!input.SkipWhitespace(ref i))
						{
							break;
						}
						PropertyValue value = null;
						bool matched = true;

						switch (input[i])
						{
							case '"':
							case '\'':
								value = ReadString(input, ref i);
								break;
							case 'a':
								if (input.StartsWith("attr(", i))
								{
									value = ReadAttr(input, ref i, node);
								}
								else
								{
									matched = false;
								}
								break;
							case 'c':
								if (input.StartsWith("counter(", i))
								{
									value = ReadCounter(input, ref i);
								}
								else if (input.StartsWith("counters(", i))
								{
									value = ReadCounters(input, ref i);
								}
								else
								{
									matched = false;
								}
								break;
							case 'u':
								if (input.StartsWith("url(", i))
								{
									// Relative URLs resolve against the tree's source base URI.
									value = ReadUrl(input, ref i, tree.Source.BaseUri, location);
								}
								else
								{
									matched = false;
								}
								break;
							default:
								matched = false;
								break;
						}
						if (!matched)
						{
							value = CssAttributeParser.ReadKeyedValue(input, ref i, node, keywords);
						}
						if (value != null)
						{
							// none or normal must stand alone: "'a' none" is reported invalid.
							// When either comes first, it is stored at once, and the rest of the
							// input is not examined.
							if (value.Type == 1 || value.Type == 2)
							{
								if (list.Items.Count > 0)
								{
									ReportInvalidValue(input, node, lineInfo, tree);
									return;
								}
								node.Attributes[this] = value;
								return;
							}
							else
							{
								list.Items.Add(value);
								continue;
							}
						}
						else
						{
							// Any unreadable item invalidates the whole property, and nothing is
							// stored.
							ReportInvalidValue(input, node, lineInfo, tree);
						}
						return;
					}

					// Empty or all-whitespace input yields no items and is reported invalid.
					if (list.Items.Count > 0)
					{
						node.Attributes[this] = list;
						return;
					}
					ReportInvalidValue(input, node, lineInfo, tree);
				}
				/// <summary>
				/// Expects attr( then an identifier, optional whitespace and ')'. A mismatch
				/// returns null with the cursor partly advanced, which is harmless because Parse
				/// then stops.
				/// </summary>
				private PropertyValue ReadAttr(ParseInput input, ref int position, IXmlNode node)
				{
					position += 5;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					int length = input.GetIdentifierLength(position);
					if (length < 1)
					{
						return null;
					}
					string name = input.ToString(position, length);
					position += length;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					if (input[position] != ')')
					{
						return null;
					}
					position++;
					return new AttrValue(name);
				}
				/// <summary>
				/// Reads counters(name, "sep"[, style]). The separator is the raw text between
				/// matching quotes, with no escapes. For example, counters(item, ".", upper-roman)
				/// gives name "item", separator "." and style UpperRoman.
				/// </summary>
				private PropertyValue ReadCounters(ParseInput input, ref int position)
				{
					position += 9;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					int length = input.GetIdentifierLength(position);
					string counterName;
					if (length > 0)
					{
						counterName = input.ToString(position, length);
					}
					else
					{
						return null;
					}
					position += length;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					if (input[position] != ',')
					{
						return null;
					}
					position++;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					char quote = input[position];
					if (quote != '\'' && quote != '"')
					{
						return null;
					}
					position++;
					buffer.Remove(0, buffer.Length);
					while (input[position] != quote && position < input.Length)
					{
						buffer.Append(input[position]);
						position++;
					}
					if (input[position] != quote)
					{
						return null;
					}
					position++;
					// When SkipWhitespace reports false here, the value is returned without
					// requiring a closing ')'.
					if (!input.SkipWhitespace(ref position))
					{
						return new CounterSeparatorAttribute(counterName, buffer.ToString(), CounterStyle.Decimal);
					}
					if (input[position] == ')')
					{
						position++;
						return new CounterSeparatorAttribute(counterName, buffer.ToString(), CounterStyle.Decimal);
					}
					if (input[position] != ',')
					{
						return null;
					}
					position++;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					CounterStyle style;
					int styleLength = input.GetIdentifierLength(position);
					if (styleLength < 1)
					{
						return null;
					}
					// The style name must match a counterStyles entry exactly as looked up; an
					// unknown style makes the whole function invalid.
					int hashCode = input.GetHashCode<CounterStyle>(counterStyles, position, styleLength);
					int index = input.FindKeyword(counterStyles, position, styleLength, hashCode);
					position += styleLength;
					if (index != -1)
					{
						style = counterStyles.Entries[index].value;
					}
					else
					{
						return null;
					}
					if (!input.SkipWhitespace(ref position))
					{
						return new CounterSeparatorAttribute(counterName, buffer.ToString(), style);
					}
					if (input[position] == ')')
					{
						position++;
						return new CounterSeparatorAttribute(counterName, buffer.ToString(), style);
					}
					return null;
				}
				/// <summary>
				/// Reads counter(name[, style]); counter(chapter) gives name "chapter" with style
				/// Decimal.
				/// </summary>
				private PropertyValue ReadCounter(ParseInput input, ref int position)
				{
					position += 8;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					int length = input.GetIdentifierLength(position);
					string counterName;
					if (length > 0)
					{
						counterName = input.ToString(position, length);
					}
					else
					{
						return null;
					}
					position += length;
					if (!input.SkipWhitespace(ref position))
					{
						return new CounterAttribute(counterName, CounterStyle.Decimal);
					}
					if (input[position] == ')')
					{
						position++;
						return new CounterAttribute(counterName, CounterStyle.Decimal);
					}
					if (input[position] != ',')
					{
						return null;
					}
					position++;
					if (!input.SkipWhitespace(ref position))
					{
						return null;
					}
					CounterStyle style;


					int styleLength = input.GetIdentifierLength(position);
					if (styleLength < 1)
					{
						return null;
					}
					int hashCode = input.GetHashCode<CounterStyle>(counterStyles, position, styleLength);
					int index = input.FindKeyword(counterStyles, position, styleLength, hashCode);
					if (index != -1)
					{
						style = counterStyles.Entries[index].value;
					}
					else
					{
						return null;
					}
					position += styleLength;
					if (!input.SkipWhitespace(ref position))
					{
						return new CounterAttribute(counterName, style);
					}
					if (input[position] == ')')
					{
						position++;
						return new CounterAttribute(counterName, style);
					}
					return null;
				}
			}
		}
	}
}

namespace Dalronia.Xml.Css.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Content item for attr(name), with Type 10 matching the Attr code. Two values are equal when
	/// they hold the same name, compared with ordinal string equality. Tag returns that name.
	/// </summary>
	internal class AttrValue : PropertyValue, System.IEquatable<PropertyValue>
	{
		private readonly string name;
		internal AttrValue(string name)
		{
			this.name = name;
		}
		public bool Equals(PropertyValue other)
		{
			AttrValue attr = other as AttrValue;
			if (attr == null)
			{
				return false;
			}
			if (attr.name == name)
			{
				return true;
			}
			return false;
		}

		public int Type
		{
			get
			{
				return 10;
			}
		}
		public void ToString(TextBuilder builder)
		{
			builder.Append(string.Format("attr({0})", name));
		}

		public string Tag
		{
			get { return name; }
		}
	}
}
