/*
 * Describes one XML attribute by its namespace and local-name tags, and turns the attribute's text
 * into values. In the base class, Parse stores the raw text on a node. The protected readers form
 * a small expression parser: ReadLength handles signs, numbers, parentheses and function calls,
 * and climbs operator precedence by calling itself, ParseOperator and ParseFunction. ParseNumber
 * and ParseAngleUnit read numbers and unit words, and every reader advances a position passed by
 * ref. Equality and hashing use both tags, so a factory can serve as a key, which is how Parse
 * files values in node.Attributes. Static helpers build name-to-value tables from id/name or
 * value/name pairs.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using System;
using System.Xml;

namespace Dalronia.Xml
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.IAttribute;
	using ExpressionAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NameComparer = Dalronia.Utils;
	public class AttributeFactory : IEquatable<Dalronia.Xml.AttributeFactory>
	{
		/// <summary>
		/// The namespace tag may be null; Length then counts it as zero.
		/// </summary>
		private readonly Tag namespaceTag;
		private readonly Tag localName;
		public AttributeFactory(Tag namespaceTag, Tag localName)
		{
			this.namespaceTag = namespaceTag;
			this.localName = localName;
		}
		public Tag Namespace
		{
			get
			{
				return this.namespaceTag;
			}
		}
		public Tag LocalName
		{
			get
			{
				return this.localName;
			}
		}
		/// <summary>
		/// The numeric code the local name was registered with; attribute switches read it.
		/// </summary>
		public int Id
		{
			get
			{
				return this.localName.Code;
			}
		}
		/// <summary>
		/// The value to use for this attribute on the node; the base takes the value as read.
		/// </summary>
		public virtual AttributeValue GetValue(IXmlNode node, AttributeValue value)
		{
			return value;
		}
		public int LocalNameLength
		{
			get
			{
				return this.localName.Length;
			}
		}
		public int Length
		{
			get
			{
				// Example: a namespace tag of length 3 and a local name of length 5 give 8; with
				// no namespace tag the result is 5.
				return ((this.namespaceTag != null) ? this.namespaceTag.Length : 0) + this.localName.Length;
			}
		}
		public bool Equals(Dalronia.Xml.AttributeFactory other)
		{
			// Both tags must match. The namespace goes through NameComparer.Equals, while
			// this.localName is dereferenced directly, so it must not be null.
			return !object.ReferenceEquals(other, null) && this.localName.Equals(other.localName) && NameComparer.Equals<Tag>(this.namespaceTag, other.namespaceTag);
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as Dalronia.Xml.AttributeFactory);
		}
		public override int GetHashCode()
		{
			// XORs the hashes of the same two tags that Equals compares, so equal factories get
			// equal hashes.
			return NameComparer.GetHashCode(this.namespaceTag) ^ this.localName.GetHashCode();
		}
		public override string ToString()
		{
			// Only the local name is shown; the namespace is left out.
			return this.localName.ToString();
		}
		public virtual AttributeBase GetEffectiveValue(IXmlNode node)
		{
			// Looks up the node's stored attribute by local name and namespace; the overload below
			// does the same lookup.
			return node.Attributes.Get(this.localName, this.namespaceTag);
		}
		public virtual AttributeBase GetEffectiveValue(IXmlNode node, AttributeBase defaultValue)
		{
			return node.Attributes.Get(this.localName, this.namespaceTag);
		}
		protected void ReportInvalidValue(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Logs a warning under the node's event kind, passing the text and this factory along
			// with the node and line info.
			tree.Log.Warning(node.EventKind, "Unknown attribute value", node, lineInfo, text, this);
		}
		protected virtual Dalronia.Xml.Attributes.AttributeKind ParseAngleUnit(ParseContext text, ref int position)
		{
			// Matches grad, deg or rad at position, each followed by a character that is not a
			// letter or digit. On a match position moves past the word; otherwise it stays put and
			// None is returned. Example: at "deg)" position advances by 3 and Degree is returned,
			// while "degx" gives None.
			char unit = text[position];
			if (unit == 'g')
			{
				if (text[position + 1] == 'r' && text[position + 2] == 'a' && text[position + 3] == 'd' && !char.IsLetterOrDigit(text[position + 4]))
				{
					position += 4;
					return AttributeKind.Grad;
				}
			}
			else if (unit == 'd')
			{
				if (text[position + 1] == 'e' && text[position + 2] == 'g' && !char.IsLetterOrDigit(text[position + 3]))
				{
					position += 3;
					return AttributeKind.Degree;
				}
			}
			else if (unit == 'r')
			{
				if (text[position + 1] == 'a' && text[position + 2] == 'd' && !char.IsLetterOrDigit(text[position + 3]))
				{
					position += 3;
					return AttributeKind.Radian;
				}
			}
			return AttributeKind.None;
		}
		protected ExpressionAttribute ReadLength(ParseContext text, ref int position, int precedence, bool allowSign, bool whitespaceSensitive, bool inFunction)
		{
			// Returns null when SkipWhitespace reports there is nothing left to read.
			if (!text.SkipWhitespace(ref position))
			{
				return null;
			}
			// current is the scan cursor; position is moved only in the loop below, to the end of
			// the last complete operand.
			int current = position;
			bool negate = false;
			bool explicitPlus = false;
			ExpressionAttribute result;
			// A leading sign is read only when allowSign or inFunction is set. Right operands are
			// read with allowSign false, so "2*-3" parses only inside a function.
			if (allowSign || inFunction)
			{
				char sign = text[current];
				switch (sign)
				{
				case '-':
					current++;
					negate = true;
					break;
				case '+':
					current++;
					explicitPlus = true;
					break;
				}
			}
			char first = text[current];
			switch (first)
			{
			case '.':
			case '0':
			case '1':
			case '2':
			case '3':
			case '4':
			case '5':
			case '6':
			case '7':
			case '8':
			case '9':
				{
					// A leading digit or dot starts a number, which may carry a unit suffix.
					Dalronia.Xml.Attributes.NumberAttribute number = this.ParseNumber(text, ref current);
					result = number;
					if (number == null)
					{
						return null;
					}
					break;
				}
			case '(':
				// "+(" is rejected; a '-' before the parenthesis is allowed and negates the whole
				// group.
				if (explicitPlus)
				{
					return null;
				}
				current++;
				// The group is read at precedence 0 with signs allowed and whitespace ignored, and
				// a closing ')' is then required.
				if ((result = this.ReadLength(text, ref current, 0, true, false, inFunction)) == null || !text.SkipWhitespace(ref current))
				{
					return null;
				}
				if (text[current++] != ')')
				{
					return null;
				}
				break;
			default:
				// Otherwise only a function call can start an operand, and again not after '+'.
				if (explicitPlus)
				{
					return null;
				}
				if (char.IsLetter(first))
				{
					ExpressionAttribute function = this.ParseFunction(text, ref current, -1);
					result = function;
					if (function != null)
					{
						break;
					}
				}
				return null;
			}
			if (negate)
			{
				// Negation is built as a subtraction node whose left operand is null.
				result = new BinaryExpressionAttribute(null, FillRule.Subtract, result);
			}
			while (true)
			{
				// Records where the operand read so far ends. If no operator follows, or its right
				// operand fails, position stays here, before the operator.
				position = current;
				FillRule op;
				int opPrecedence;
				if (!this.ParseOperator(text, ref current, out op, out opPrecedence, whitespaceSensitive))
				{
					break;
				}
				// An operator that binds no tighter than the caller's level is left to the caller,
				// which makes operators left-associative. Example "1-2-3": the right operand of
				// the first '-' is read at level 1 and stops at the second '-', giving 1-2; the
				// loop then applies -3. In "1+2*3" the right operand at level 1 takes '*' (level
				// 2), giving 1+(2*3).
				if (opPrecedence <= precedence)
				{
					break;
				}
				ExpressionAttribute right = this.ReadLength(text, ref current, opPrecedence, false, whitespaceSensitive, inFunction);
				if (right == null)
				{
					break;
				}
				result = new BinaryExpressionAttribute(result, op, right);
			}
			return result;
		}
		protected virtual ExpressionAttribute ParseFunction(ParseContext text, ref int position, int nameLength)
		{
			if (!text.SkipWhitespace(ref position))
			{
				return null;
			}
			if (nameLength < 0)
			{
				// A nameLength below zero means the caller did not measure the name, so the
				// identifier at position is measured here.
				nameLength = text.GetIdentifierLength(position);
			}
			int start = position;
			position += nameLength;
			Dalronia.Xml.Attributes.ListAttribute arguments = new Dalronia.Xml.Attributes.ListAttribute();
			text.SkipWhitespace(ref position);
			// Without '(' the call does not parse, and position is restored below.
			if (text[position] == '(')
			{
				position++;
				ExpressionAttribute argument;
				while (text.SkipWhitespace(ref position))
				{
					// Each argument is a full expression with signs allowed. Arguments are
					// separated by commas, and an empty list such as "f()" is accepted.
					argument = this.ReadLength(text, ref position, 0, true, false, true);
					if (argument == null)
					{
						break;
					}
					arguments.Items.Add(argument);
					if (!text.SkipSeparator(',', ref position))
					{
						break;
					}
				}
				if (text.SkipWhitespace(ref position) && text[position] == ')')
				{
					position++;
					// The result pairs the argument list with the function name, interned through
					// ProportionalWidthTable.
					return new Dalronia.Xml.Attributes.ColumnWidth.ColumnWidthAttribute(arguments, Dalronia.Xml.Attributes.ColumnWidth.ColumnWidthAttribute.ProportionalWidthTable.Intern(text.ToString(start, nameLength)));
				}
			}
			// Any failure rewinds to the start of the name, so the caller sees no input consumed.
			position = start;
			return null;
		}
		protected virtual bool ParseOperator(ParseContext text, ref int position, out FillRule op, out int precedence, bool whitespaceSensitive)
		{
			// spaceBefore is set only when whitespaceSensitive is on and whitespace comes right
			// before the operator. In that case '+' and '-' are not operators, so "1 -2" stops
			// after 1 while "1-2" subtracts.
			bool spaceBefore = whitespaceSensitive && char.IsWhiteSpace(text[position]);
			text.SkipWhitespace(ref position);
			switch (text[position])
			{
			case '+':
				if (spaceBefore)
				{
					goto default;
				}
				op = FillRule.Add;
				precedence = 1;
				position++;
				return true;
			case '-':
				if (spaceBefore)
				{
					goto default;
				}
				op = FillRule.Subtract;
				precedence = 1;
				position++;
				return true;
			case '*':
				// '*', "mod" and "div" bind at level 2, above '+' and '-' at level 1.
				op = FillRule.Multiply;
				precedence = 2;
				position++;
				return true;
			case 'm':
				if (!text.StartsWith("od", position + 1))
				{
					goto default;
				}
				op = FillRule.Modulo;
				precedence = 2;
				position += 3;
				return true;
			case 'd':
				if (!text.StartsWith("iv", position + 1))
				{
					goto default;
				}
				op = FillRule.Divide;
				precedence = 2;
				position += 3;
				return true;
			default:
				// When there is no operator, the out values are placeholders. ReadLength discards
				// them and keeps position from before this whitespace skip.
				op = FillRule.Subtract;
				precedence = 0;
				return false;
			}
		}
		protected virtual Dalronia.Xml.Attributes.AttributeKind ParseUnitSuffix(ParseContext text, ref int position)
		{
			// The base reads no unit; a subclass overrides this to attach a unit after
			// ParseNumber's digits.
			return Dalronia.Xml.Attributes.AttributeKind.None;
		}
		protected Dalronia.Xml.Attributes.NumberAttribute ParseNumber(ParseContext text, ref int position)
		{
			double value;
			// TryReadDouble advances position past the digits, and the unit suffix is read from
			// there. Returns null when no number can be read.
			if (text.TryReadDouble(ref position, out value))
			{
				return new Dalronia.Xml.Attributes.NumberAttribute(value, this.ParseUnitSuffix(text, ref position));
			}
			return null;
		}
		public virtual void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The base stores the whole text as a StringAttribute keyed by this factory.
			node.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(text.ToString());
		}
		/// <summary>
		/// Hook for subclasses; the base does nothing.
		/// </summary>
		public virtual void ApplyFlags(IXmlNode node)
		{
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMap(int id1, string name1)
		{
			// Each name maps to an AttributeValue carrying its id and name. The fixed-size
			// overloads build the table from CacheSegment entries and pass true, as the params
			// form does.
			return new StringKeyDictionary<AttributeBase>(true, new CacheSegment<AttributeBase>[]
			{
				new CacheSegment<AttributeBase>(name1, new Dalronia.Xml.Attributes.AttributeValue(id1, name1))
			});
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMap(int id1, string name1, int id2, string name2)
		{
			return new StringKeyDictionary<AttributeBase>(true, new CacheSegment<AttributeBase>[]
			{
				new CacheSegment<AttributeBase>(name1, new Dalronia.Xml.Attributes.AttributeValue(id1, name1)),
				new CacheSegment<AttributeBase>(name2, new Dalronia.Xml.Attributes.AttributeValue(id2, name2))
			});
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMap(int id1, string name1, int id2, string name2, int id3, string name3)
		{
			return new StringKeyDictionary<AttributeBase>(true, new CacheSegment<AttributeBase>[]
			{
				new CacheSegment<AttributeBase>(name1, new Dalronia.Xml.Attributes.AttributeValue(id1, name1)),
				new CacheSegment<AttributeBase>(name2, new Dalronia.Xml.Attributes.AttributeValue(id2, name2)),
				new CacheSegment<AttributeBase>(name3, new Dalronia.Xml.Attributes.AttributeValue(id3, name3))
			});
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMap(int id1, string name1, int id2, string name2, int id3, string name3, int id4, string name4)
		{
			return new StringKeyDictionary<AttributeBase>(true, new CacheSegment<AttributeBase>[]
			{
				new CacheSegment<AttributeBase>(name1, new Dalronia.Xml.Attributes.AttributeValue(id1, name1)),
				new CacheSegment<AttributeBase>(name2, new Dalronia.Xml.Attributes.AttributeValue(id2, name2)),
				new CacheSegment<AttributeBase>(name3, new Dalronia.Xml.Attributes.AttributeValue(id3, name3)),
				new CacheSegment<AttributeBase>(name4, new Dalronia.Xml.Attributes.AttributeValue(id4, name4))
			});
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMap(params object[] pairs)
		{
			// pairs alternate value, then name. An int value becomes AttributeValue(id, name); any
			// other value is cast to IAttribute and stored as is. Example: (1, "a", attr, "b")
			// maps "a" to AttributeValue(1, "a") and "b" to attr. pairs needs an even length with
			// a string at every odd index, and capacity is half the count.
			StringKeyDictionary<AttributeBase> map = new StringKeyDictionary<AttributeBase>(pairs.Length / 2, true);
			for (int index = 0; index < pairs.Length; index += 2)
			{
				if (pairs[index] is int)
				{
					map.Add((string)pairs[index + 1], new Dalronia.Xml.Attributes.AttributeValue((int)pairs[index], (string)pairs[index + 1]));
				}
				else
				{
					map.Add((string)pairs[index + 1], (AttributeBase)pairs[index]);
				}
			}
			return map;
		}
		/// <summary>
		/// CreateAttributeMap under the names the property parsers call it by.
		/// </summary>
		public static StringKeyDictionary<AttributeBase> CreateKeywords(params object[] pairs)
		{
			return CreateAttributeMap(pairs);
		}
		public static ChoiceCollection<AttributeBase> CreateChoices(params object[] pairs)
		{
			// Delegates to Create, which builds a ChoiceCollection rather than a
			// StringKeyDictionary.
			return Create(pairs);
		}
		public static StringKeyDictionary<AttributeBase> CreateAttributeMapFromPairs(params object[] pairs)
		{
			return CreateAttributeMap(pairs);
		}
		/// <summary>
		/// The same map as CreateAttributeMap, as the ChoiceCollection the SVG parsers keep.
		/// </summary>
		public static ChoiceCollection<AttributeBase> Create(params object[] pairs)
		{
			// Uses the same pair format and layout as the params CreateAttributeMap.
			ChoiceCollection<AttributeBase> map = new ChoiceCollection<AttributeBase>(pairs.Length / 2, true);
			for (int index = 0; index < pairs.Length; index += 2)
			{
				if (pairs[index] is int)
				{
					map.Add((string)pairs[index + 1], new Dalronia.Xml.Attributes.AttributeValue((int)pairs[index], (string)pairs[index + 1]));
				}
				else
				{
					map.Add((string)pairs[index + 1], (AttributeBase)pairs[index]);
				}
			}
			return map;
		}
		/// <summary>
		/// This matches CreateAttributeMap except that false is passed to the dictionary.
		/// </summary>
		public static StringKeyDictionary<AttributeBase> CreateAttributesUnordered(params object[] pairs)
		{
			StringKeyDictionary<AttributeBase> map = new StringKeyDictionary<AttributeBase>(pairs.Length / 2, false);
			for (int index = 0; index < pairs.Length; index += 2)
			{
				if (pairs[index] is int)
				{
					map.Add((string)pairs[index + 1], new Dalronia.Xml.Attributes.AttributeValue((int)pairs[index], (string)pairs[index + 1]));
				}
				else
				{
					map.Add((string)pairs[index + 1], (AttributeBase)pairs[index]);
				}
			}
			return map;
		}
	}
}
