/*
 * Base class for attribute parsers that turn the text in a ParseContext into an IAttribute value
 * stored on a node. Parse calls the subclass's Read from position 0 with length -1. On success it
 * stores the value under this parser as key and ORs Flags into node.Depth. On failure it falls
 * back to an inherit check, and otherwise reports the value as invalid. The protected helpers are
 * building blocks for Read: separated sequences, keyword tables, raw tokens, and values allowed in
 * any order. All of them share a cursor passed by ref, plus a cached identifier length where -1
 * means "not measured yet".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
	namespace Css
	{
		namespace Attributes
		{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using TextAttribute = Dalronia.Xml.Attributes.CssUrlAttribute;
			public abstract class AttributeValueParser : CssAttributeParser
			{
				/// <summary>
				/// Bit flags ORed into node.Depth whenever parsing succeeds or the input is
				/// accepted as inherit.
				/// </summary>
				internal AttributeFlags Flags;
				internal bool IsRequired;
				internal PropertyValue DefaultValue2;
				protected AttributeValueParser(Tag tag, Tag ownerTag, bool isRequired, AttributeFlags flags)
					: base(tag, ownerTag)
				{
					this.IsRequired = isRequired;
					this.Flags = flags;
				}
				/// <summary>
				/// Contract for subclasses: return true with position advanced past the value, or
				/// false when the text does not form a valid value.
				/// </summary>
				protected internal abstract bool Read(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value);
				public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
				{

					int position = 0;
					PropertyValue value;

					// -1 tells helpers such as ReadFromTable that the identifier length at
					// position has not been measured yet.
					int length = -1;
					if (!Read(input, ref position, ref length, false, node, out value))
					{
						// The inherit path stores no value in node.Attributes but still sets the
						// flags.
						if (TryReadInherit(input, node))
						{
							node.Depth |= (int)Flags;
							return;
						}
						ReportInvalidValue(input, node, lineInfo, tree);
						return;
					}
					node.Attributes[this] = value;
					node.Depth |= (int)Flags;
				}

				/// <summary>
				/// A separator of '\0' means items are separated by whitespace alone.
				/// </summary>
				protected bool MatchSeparator(ParseInput input, ref int position, char separator)
				{
					if (separator == '\0')
					{
						return input.SkipWhitespace(ref position);
					}
					return input.SkipSeparator(separator, ref position);
				}
				/// <summary>
				/// Reads one or more ReadItem values joined by separator into a ListAttribute that
				/// keeps the source text. An item that fails may be retried inside parentheses. If
				/// no item parses, the whole sequence may itself be parenthesised, as in "(a, b)",
				/// which is handled by one recursive call.
				/// </summary>
				protected bool ReadSequence(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value, char separator)
				{
					value = null;

					if (!input.SkipWhitespace(ref position))
					{
						return false;
					}

					int start = position;
					int lastPosition = position;
					int lastLength = length;
					List<PropertyValue> list = new List<PropertyValue>();
					do
					{
						PropertyValue item;

						if (!ReadItem(input, ref position, ref length, embedded, node, out item))
						{
							// Only an opening parenthesis gives a failed item a second chance;
							// anything else ends the sequence.
							if (input[position] != '(')
							{
								break;
							}

							position++;
							// The cursor moved past '(', so any cached identifier length no longer
							// applies.
							length = -1;
							if (!ReadItem(input, ref position, ref length, embedded, node, out item) || !input.SkipWhitespace(ref position))
							{
								break;
							}
							if (input[position++] != ')')
							{
								break;
							}
						}
						list.Add(item);
						lastPosition = position;
						lastLength = length;
					}
					while (MatchSeparator(input, ref position, separator));
					if (list.Count > 0)
					{
						// Rewind to just after the last good item, so a trailing separator is left
						// unconsumed: for "a, b, " the cursor ends after "b".
						position = lastPosition;
						length = lastLength;
						value = new ListAttribute(list, input.Substring(start, position - start));
						return true;
					}

					position = lastPosition;
					length = lastLength;
					if (input[position] == '(')
					{
						position++;
						if (ReadSequence(input, ref position, ref length, embedded, node, out value, separator) && input.SkipWhitespace(ref position))
						{
							if (input[position++] == ')')
							{
								return true;
							}
						}
					}

					// On failure both cursor and cached length are restored, so the caller can try
					// another reading at the same spot.
					position = lastPosition;
					length = lastLength;
					value = null;
					return false;
				}
				/// <summary>
				/// Subclasses that call ReadSequence must override this; the base version throws.
				/// </summary>
				protected virtual bool ReadItem(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value)
				{
					throw new System.InvalidOperationException();
				}
				/// <summary>
				/// Measures the identifier at position if length is negative, then looks it up by
				/// hash in table. A hit consumes it and resets length to -1. A miss returns false
				/// but keeps the measured length, so another reader at the same position can reuse
				/// it.
				/// </summary>
				protected bool ReadFromTable(ParseInput input, ref int position, ref int length, bool embedded, out PropertyValue value, NamedAttributeTable table)
				{
					value = null;

					if (!input.SkipWhitespace(ref position))
					{
						return false;
					}
					if (length < 0)
					{
						length = input.GetIdentifierLength(position);
					}
					if (length > 0)
					{
						int hashCode = input.GetHashCode<PropertyValue>(table, position, length);
						int index = input.FindKeyword(table, position, length, hashCode);
						if (index != -1)
						{
							position += length;
							length = -1;
							value = table.Entries[index].value;
							return true;
						}
					}

					return false;
				}
				/// <summary>
				/// Succeeds only when ReadColorValue returns a value from the CSS colour table.
				/// </summary>
				protected bool ReadPlainValue(ParseInput input, ref int position, ref int length, bool embedded, out PropertyValue value)
				{
					return (value = ReadColorValue(input, ref position, ref length, null, Dalronia.Xml.Styles.CssColorTable.Colors)) != null;
				}
				/// <summary>
				/// Despite the name, this reads a length via ReadLength; length is reset only when
				/// a value was read.
				/// </summary>
				protected bool ReadFunction(ParseInput input, ref int position, ref int length, bool embedded, out PropertyValue value)
				{
					Dalronia.Xml.Attributes.LengthAttribute lengthValue = ReadLength(input, ref position, 0, !embedded, false, true);
					PropertyValue result = lengthValue;
					value = lengthValue;
					if (result != null)
					{
						length = -1;
						return true;
					}
					return false;
				}
				/// <summary>
				/// Reads an integer; on success length is reset to -1, since the cursor moved.
				/// </summary>
				protected bool ReadNamedFunction(ParseInput input, ref int position, ref int length, bool embedded, out PropertyValue value)
				{
					if ((value = ReadInteger(input, ref position, null)) != null)
					{
						length = -1;
						return true;
					}
					return false;
				}
				/// <summary>
				/// Takes raw text as a TextAttribute tagged with a "#line#column" location of the
				/// node's content. Quoted text keeps its quotes. url(...) keeps only the inner URL,
				/// without quotes. Bare text stops at whitespace, ',' or ')' when embedded, and
				/// otherwise runs to the end of input.
				/// </summary>
				protected bool ReadToken(ParseInput input, ref int position, ref int length, bool embedded, out PropertyValue value, IXmlNode node)
				{
					string location = String.Format("#{0}#{1}", node.Content.LineNumber, node.Content.LinePosition);

					input.SkipWhitespace(ref position);
					int start = position;
					char c = input[position];
					switch (c)
					{
						case '\'':
							while (true)
							{
								position++;
								if ((position >= input.Length) || (input[position] == '\''))
								{
									break;
								}
							}
							// Steps past the closing quote. For an unclosed string such as 'abc
							// (length 4), position ends at 5, which fails the bound check below
							// and is rejected.
							position++;
							break;
						case '"':
							while (true)
							{
								position++;
								if ((position >= input.Length) || (input[position] == '"'))
								{
									break;
								}
							}
							position++;
							break;
						case 'u':
							if (input.StartsWith("url(", position))
							{
								position += 4;
								input.SkipWhitespace(ref position);
								int index = position;
								char quote = input[position];
								int end;
								if (quote == '"' || quote == '\'')
								{
									while (true)
									{
										position++;
										if ((position >= input.Length) || (input[position] == quote))
										{
											break;
										}
									}
									end = position;
									position++;
									// Excludes the opening quote from the URL text; end already
									// points at the closing quote.
									index++;
									input.SkipWhitespace(ref position);
								}
								else
								{
									while ((position < input.Length) && (input[position] != ')'))
									{
										position++;
									}
									end = position;
								}
								if (input[position] == ')')
								{
									position++;
									input.SkipWhitespace(ref position);
									value = new TextAttribute(input.ToString(index, end - index), node.Content.Source.BaseUri, location);
									length = -1;
									return true;
								}
								// A url( without a closing ')' is rejected, and the cursor returns
								// to the token start.
								position = start;
								value = null;
								return false;
							}
							goto default;
						default:
							if (embedded)
							{
								while ((position < input.Length) && !char.IsWhiteSpace(input[position]) && (input[position] != ',') && (input[position] != ')'))
								{
									position++;
								}
							}
							else
							{
								while (position < input.Length)
								{
									position++;
								}
							}
							break;
					}

					// The upper bound rejects the unclosed-quote case, where position overshoots
					// Length by one.
					if ((position > start) && (position <= input.Length))
					{
						value = new TextAttribute(input.ToString(start, position - start), node.Content.Source.BaseUri, location);
						length = -1;
						return true;
					}
					position = start;

					value = null;
					return false;
				}
				/// <summary>
				/// Fills count slots in any order: each round tries every still-empty slot with
				/// ReadIndexedValue, plain or in parentheses, and takes the first that matches.
				/// With count 2 and input "x y", if "x" fits slot 1, "y" is then tried only on slot
				/// 0. Slots never matched stay null in the resulting ArrayAttribute.
				/// </summary>
				protected bool ReadOrderedValues(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value, int count)
				{
					int start = position;
					int startLength = length;
					List<PropertyValue> list = new List<PropertyValue>();
					for (int i = 0; i < count; i++)
					{
						list.Add(null);
					}
					bool found = false;
					while (position < input.Length)
					{
						bool matched = false;
						for (int j = 0; j < count; j++)
						{
							int savedPosition = position;
							int savedLength = length;
							if (list[j] == null)
							{
								if (ReadIndexedValue(input, ref position, ref length, true, node, out value, j))
								{
									list[j] = value;
									matched = true;
									break;
								}
								if (input[position] == '(')
								{
									position++;
									if (ReadIndexedValue(input, ref position, ref length, true, node, out value, j) && input.SkipWhitespace(ref position))
									{
										if (input[position++] == ')')
										{
											list[j] = value;
											matched = true;
											break;
										}
									}
								}
							}
							// Undo any partial advance before trying the next slot, so each slot
							// starts from the same cursor.
							position = savedPosition;
							length = savedLength;
						}
						// No empty slot accepted the next text, so the loop ends; a repeat value
						// for an already filled slot also ends it here.
						if (!matched)
						{
							break;
						}
						found = true;
					}
					if (found)
					{
						value = new ArrayAttribute(list, input.Substring(start, position - start));
						return true;
					}
					length = startLength;
					position = start;
					value = null;
					return false;
				}
				/// <summary>
				/// Subclasses that call ReadOrderedValues must override this; the base version
				/// throws.
				/// </summary>
				protected virtual bool ReadIndexedValue(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value, int index)
				{
					throw new System.InvalidOperationException();
				}
			}
		}
	}
}
