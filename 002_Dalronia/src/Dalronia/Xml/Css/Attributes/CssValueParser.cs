/*
 * Parses CSS property text held in a ParseContext into attribute objects, stores the result on the
 * element under this instance as key, and resolves a property's effective value by walking up the
 * element tree. The Read* helpers take a position by ref and move it past what they consume. Most
 * of them put the position back when they fail, so callers can try another form at the same place.
 * The TryRead* methods parse the whole value from position 0, accept no leftover text, and on
 * success assign element.Attributes[this]. The code treats a false result from SkipWhitespace as
 * reaching the end of the data.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	/// <summary>
	/// Invalid declaration results in ignoring it.
	/// </summary>
	public class CssValueParser : AttributeName
	{
		/// <summary>
		/// Scratch buffer shared by every ReadString call on this instance. It is cleared at the
		/// start of each call and copied out with ToString before the call returns.
		/// </summary>
		private readonly StringBuilder _sb = new StringBuilder();

		public CssValueParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

		/// <summary>
		/// Passes a length of -1 so that the identifier length is measured at the current position.
		/// </summary>
		protected static CssAttribute ReadTableValue(ParseContext data, ref int position, ElementNode element, StringKeyDictionary<CssAttribute> db)
		{
			int length = -1;
			return ReadTableValue(data, ref position, ref length, element, db);
		}

		/// <summary>
		/// Skips whitespace, measures an identifier unless the caller passed a non-negative length,
		/// then hashes and looks up that span in db. On a hit the position stays after the word and
		/// length resets to -1. On a miss the position rewinds to the start of the word, after the
		/// whitespace, and length keeps the measured value so the next reader can reuse it.
		/// </summary>
		protected static CssAttribute ReadTableValue(ParseContext data, ref int position, ref int length, ElementNode element, StringKeyDictionary<CssAttribute> db)
		{
			if (!data.SkipWhitespace(ref position))
				return null;

			if (length < 0)
				length = data.GetIdentifierLength(position);

			int start = position;
			position += length;
			int code = data.GetHashCode<CssAttribute>(db, start, length);
			int index = data.FindEntry<CssAttribute>(db, start, length, code);
			if (index != -1)
			{
				length = -1;
				return db.Entries[index].value;
			}
			position = start;
			return null;
		}

		/// <summary>
		/// Does the same lookup as ReadTableValue against a colour table and wraps the hit in a new
		/// ColorAttribute with the entry's name. A null table returns null without moving.
		/// </summary>
		private static ColorAttribute ReadNamedColor(ParseContext data, ref int position, ref int length, StringKeyDictionary<ColorValue> db)
		{
			if (db == null)
				return null;

			if (!data.SkipWhitespace(ref position))
				return null;

			if (length < 0)
				length = data.GetIdentifierLength(position);

			int start = position;
			position += length;
			int code = data.GetHashCode<ColorValue>(db, start, length);
			int index = data.FindEntry<ColorValue>(db, start, length, code);
			if (index != -1)
			{
				length = -1;
				return new ColorAttribute(db.Entries[index].value, db.Entries[index].name);
			}
			position = start;
			return null;
		}

		/// <summary>
		/// Reads a colour and an optional following icc-color(profile[, n, ...]). When the icc part
		/// is well formed, the result is a two-item list of the colour and a ShapeFunction. When it
		/// is malformed, the position goes back to just before "icc-color(" and the colour alone is
		/// returned.
		/// </summary>
		protected CssAttribute ReadIccColor(ParseContext data, ref int position, ElementNode element)
		{
			CssAttribute color = ReadColor(data, ref position, element, CssColorTable.Colors);
			if (color == null)
				return null;

			if (!data.SkipWhitespace(ref position) || !data.StartsWith("icc-color(", position))
				return color;

			int oldPosition = position;
			position += "icc-color(".Length;
			// ReadIdentifier fails when the profile name is the last text in the data, so a name
			// without a closing parenthesis is rejected here.
			var profile = ReadIdentifier(data, ref position, element);
			if (profile == null)
			{
				position = oldPosition;
				return color;
			}

			if (data.SkipWhitespace(ref position))
			{
				var attr = new ListAttribute(2);
				attr.Items.Add(color);
				// "icc-color(name)" with no numbers gives a ShapeFunction with a null argument
				// list.
				if (data[position] == ')')
				{
					position++;
					data.SkipWhitespace(ref position);
					attr.Items.Add(new ShapeFunction(profile, null));
					return attr;
				}

				double x;
				var arg = new List<double>();
				// Each number must be preceded by a separator. The return value of TryReadDouble
				// is ignored, and a NaN result ends the list. For example, ", 0.1, 0.2)" collects
				// [0.1, 0.2].
				while (data.SkipSeparator(',', ref position))
				{
					data.TryReadDouble(ref position, out x);
					if (double.IsNaN(x))
						break;
					arg.Add(x);
				}
				// Needs at least one number and a closing parenthesis. Anything else falls through
				// to the rewind below.
				if (arg.Count > 0 && data[position] == ')')
				{
					position++;
					data.SkipWhitespace(ref position);
					attr.Items.Add(new ShapeFunction(profile, arg));
					return attr;
				}
			}

			position = oldPosition;
			return color;
		}

		protected CssAttribute ReadInteger(ParseContext data, ref int position, ElementNode element)
		{
			int s;
			if (data.TryReadInteger(ref position, out s))
				return new IntegerValue(s);
			return null;
		}

		/// <summary>
		/// Makes the same ParseChannel call as ReadNumberOnly. The element argument is not used.
		/// </summary>
		protected LengthAttribute ReadNumber(ParseContext data, ref int position, ElementNode element)
		{
			return ParseChannel(data, ref position, 0, true, false, false);
		}

		/// <summary>
		/// Each item is read after a SkipSeparator call, including the first, and reading stops at
		/// the first failed separator or length. When nothing was read, the position goes back to
		/// just after the leading whitespace.
		/// </summary>
		protected ListAttribute ReadCommaList(ParseContext data, ref int position, ElementNode element)
		{
			data.SkipWhitespace(ref position);

			int oldPosition = position;
			var coords = new ListAttribute();
			LengthValue x;
			while (data.SkipSeparator(',', ref position) && (x = ReadLengthValue(data, ref position)) != null)
				coords.Items.Add(x);

			if (coords.Items.Count > 0)
				return coords;

			position = oldPosition;
			return null;
		}

		/// <summary>
		/// Comma-separated keywords from db, with the same stopping and rewind rules as
		/// ReadCommaList.
		/// </summary>
		protected ListAttribute ReadTableList(ParseContext data, ref int position, ElementNode element, StringKeyDictionary<CssAttribute> db)
		{
			data.SkipWhitespace(ref position);

			int start = position;
			var coords = new ListAttribute();

			CssAttribute attr;
			while (data.SkipSeparator(',', ref position) && (attr = ReadTableValue(data, ref position, element, db)) != null)
				coords.Items.Add(attr);

			if (coords.Items.Count > 0)
				return coords;

			position = start;
			return null;
		}

		/// <summary>
		/// The whole value must be a keyword list followed only by whitespace.
		/// </summary>
		protected bool TryReadTableList(ParseContext data, ElementNode element, StringKeyDictionary<CssAttribute> db)
		{
			int position = 0;
			CssAttribute attr = ReadTableList(data, ref position, element, db);
			if (attr != null && !data.SkipWhitespace(ref position))
			{
				element.Attributes[this] = attr;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The number must be followed directly by '%'. For example, "50%" gives 50 as Relative2
		/// with the position at 3. Any other input rewinds and returns null.
		/// </summary>
		protected static CssAttribute ReadPercentage(ParseContext data, ref int position, ElementNode element)
		{
			int start = position;
			if (data.TryReadDouble(ref position, out double value) && data[position] == '%')
			{
				position++;
				return new LengthValue(value, AttributeKind.Relative2);
			}
			position = start;

			return null;
		}

		protected LengthAttribute ReadNumberOnly(ParseContext data, ref int position)
		{
			return ParseChannel(data, ref position, 0, true, false, false);
		}

		/// <summary>
		/// Passes a length of -1 so that the colour reader measures any identifier itself.
		/// </summary>
		protected ColorAttribute ReadColor(ParseContext data, ref int position, ElementNode element, StringKeyDictionary<ColorValue> db)
		{
			int length = -1;
			return ReadColor(data, ref position, ref length, element, db);
		}

		/// <summary>
		/// Reads a url attribute.
		/// </summary>
		protected CssAttribute ReadRawValue(ParseContext data, ref int position, string charsToStop, ElementNode element)
		{
			// Source location text has the form "#line#column", for example "#3#7".
			string srcLocation = $"#{element.LineInfo.LineNumber}#{element.LineInfo.LinePosition}";

			data.SkipWhitespace(ref position);
			int valueStart = position;

			switch (data[position])
			{
				// A quoted token keeps its quotes and ends after the matching quote. If the quote
				// is never closed, the position ends one past the end of the data, and the range
				// check below rejects it.
				case '\'':
					do
					{
						position++;
					} while (position < data.Length && data[position] != '\'');
					position++;
					break;
				case '"':
					do
					{
						position++;
					} while (position < data.Length && data[position] != '"');
					position++;
					break;
				case 'u':
					if (data.StartsWith("url(", position))
					{
						// Inside url( a quoted value drops both quotes, because valueOffset steps
						// past the opening quote and valueEnd stops at the closing one. An
						// unquoted value runs up to ')' and keeps trailing spaces: "url(a.png )"
						// gives "a.png ".
						position += 4;
						data.SkipWhitespace(ref position);
						int valueOffset = position;

						int valueEnd;
						switch (data[position])
						{
							case '"':
								do
								{
									position++;
								} while (position < data.Length && data[position] != '"');
								valueEnd = position;
								position++;
								valueOffset++;
								data.SkipWhitespace(ref position);
								break;
							case '\'':
								do
								{
									position++;
								} while (position < data.Length && data[position] != '\'');
								valueEnd = position;
								position++;
								valueOffset++;
								data.SkipWhitespace(ref position);
								break;
							default:
								while (position < data.Length && data[position] != ')')
									position++;
								valueEnd = position;
								break;
						}

						if (data[position] == ')')
						{
							position++;
							data.SkipWhitespace(ref position);
							return new CssUrlAttribute(data.ToString(valueOffset, valueEnd - valueOffset), element.LineInfo.Document.BaseURI, srcLocation);
						}

						position = valueStart;
						return null;
					}
					// A 'u' that does not start "url(" is read as an ordinary token.
					goto default;
				default:

					// With no stop characters the token ends at whitespace. With stop characters
					// it ends only at one of them, so whitespace stays inside the token.
					if (string.IsNullOrEmpty(charsToStop))
						while (position < data.Length && !char.IsWhiteSpace(data[position]))
							position++;
					else
						while (position < data.Length && charsToStop.IndexOf(data[position]) == -1)
							position++;

					break;
			}

			// Accepts only a non-empty token that did not run past the end of an unclosed quote.
			if (position > valueStart && position <= data.Length)
				return new CssUrlAttribute(data.ToString(valueStart, position - valueStart), element.LineInfo.Document.BaseURI, srcLocation);


			position = valueStart;
			return null;
		}

		/// <summary>
		/// Accepts only text that starts with "url(". A quoted or unquoted value is skipped up to
		/// ')'. When no ')' is found, the position rewinds to the start and null is returned.
		/// </summary>
		protected CssAttribute ReadUrl(ParseContext data, ref int position, string baseUri, string srcLocation)
		{
			data.SkipWhitespace(ref position);
			int start = position;

			if (data.StartsWith("url(", position))
			{
				position += 4;
				int valueOffset = position;
				data.SkipWhitespace(ref position);

				switch (data[position])
				{
					case '"':
						do
						{
							position++;
						} while (position < data.Length && data[position] != '"');
						position++;
						data.SkipWhitespace(ref position);
						break;
					case '\'':
						do
						{
							position++;
						} while (position < data.Length && data[position] != '\'');
						position++;
						data.SkipWhitespace(ref position);
						break;
					default:
						while (position < data.Length && data[position] != ')')
							position++;
						break;
				}

				if (data[position] == ')')
				{
					position++;
					data.SkipWhitespace(ref position);
					return new CssUrlAttribute(data.ToString(valueOffset, position - valueOffset - 1), baseUri, srcLocation);
				}

				position = start;
				return null;
			}

			position = start;
			return null;
		}

		/// <summary>
		/// Overridable entry point for colour parsing. The base version defers to ReadColorCore.
		/// </summary>
		protected virtual ColorAttribute ReadColor(ParseContext data, ref int position, ref int length, ElementNode element, StringKeyDictionary<ColorValue> db)
		{
			return ReadColorCore(data, ref position, ref length, element, db);
		}

		/// <summary>
		/// Accepts three forms: '#' with hex digits, rgb(r,g,b), or a name from db. On failure the
		/// position returns to where the call began, or to where ReadNamedColor leaves it.
		/// </summary>
		protected ColorAttribute ReadColorCore(ParseContext data, ref int position, ref int length, ElementNode element, StringKeyDictionary<ColorValue> db)
		{
			int start = position;

			// Skip all white-spaces.
			if (!data.SkipWhitespace(ref position))
				return null;

			int r, g, b;
			if (data[position] == '#')
			{
				position++;
				if ((r = data.ReadHexDigit(ref position)) == -1 ||
					(g = data.ReadHexDigit(ref position)) == -1 ||
					(b = data.ReadHexDigit(ref position)) == -1)
				{
					position = start;
					return null;
				}
				// Three hex digits give channels of digit/15, so "#f80" gives (1, 8/15, 0) with
				// source text "#f80". Six digits pair up as bytes over 255, so "#ff8800" gives (1,
				// 136/255, 0). With four or five digits, only the first three are used and the
				// extra digits are left unread.
				start = position;
				int r2, g2, b2;
				if ((r2 = data.ReadHexDigit(ref position)) == -1 ||
					(g2 = data.ReadHexDigit(ref position)) == -1 ||
					(b2 = data.ReadHexDigit(ref position)) == -1)
				{
					position = start;
					return new ColorAttribute(new ColorValue(SRgbColorSpace.Instance, new double[] { r / 15.0, g / 15.0, b / 15.0 }), data.ToString(position - 4, 4));
				}
				return new ColorAttribute(new ColorValue(SRgbColorSpace.Instance, new double[] { (((r << 4) + g) / 255.0), (((b << 4) + r2) / 255.0), (((g2 << 4) + b2) / 255.0) }), data.ToString(position - 7, 7));
			}

			if (data.StartsWith("rgb(", position))
			{
				// Each channel is read with ReadNumber, converted with GetLength against 255 and
				// truncated to an int, then divided by 255. The third channel must be followed by
				// ')' at the position ReadNumber leaves.
				position += 4;

				LengthAttribute channel;
				if ((channel = ReadNumber(data, ref position, element)) != null &&
					data.SkipSeparator(',', ref position)
					)
				{
					r = (int)channel.GetLength(AttributeKind.None, null, 255.0);

					if ((channel = ReadNumber(data, ref position, element)) != null &&
						data.SkipSeparator(',', ref position)
						)
					{
						g = (int)channel.GetLength(AttributeKind.None, null, 255.0);
						if ((channel = ReadNumber(data, ref position, element)) != null &&
							data[position] == ')'
							)
						{
							b = (int)channel.GetLength(AttributeKind.None, null, 255.0);
							position++;
							length = -1;
							return new ColorAttribute(new ColorValue(SRgbColorSpace.Instance, new double[] { r / 255.0, g / 255.0, b / 255.0 }), data.ToString(start, position - start));
						}
					}
				}
			}
			else
			{
				// Any text that is neither '#' nor "rgb(" goes to the named-colour lookup.
				return ReadNamedColor(data, ref position, ref length, db);
			}

			// Reached when an rgb( form is incomplete. The position is restored to where the call
			// started, before the whitespace.
			position = start;
			return null;
		}

		/// <summary>
		/// Returns the identifier only when more non-whitespace text follows it. An identifier at
		/// the very end of the data gives null, and the position is not restored on failure.
		/// </summary>
		protected static StringAttribute ReadIdentifier(ParseContext data, ref int position, ElementNode element)
		{
			// Skip all white-space characters
			data.SkipWhitespace(ref position);

			int valueLength = data.GetIdentifierLength(position);

			int start = position;
			position += valueLength;

			// If we were able to read some characters, we have to skip 
			// all white spaces after them and return this value.
			if (valueLength > 0 && !data.SkipWhitespace(ref position))
				return new StringAttribute(data.ToString(start, valueLength));

			// In other cases, return null
			return null;
		}

		/// <summary>
		/// The character at the position is taken as the quote, and text is copied until the same
		/// character appears again. A backslash starts an escape that is decoded by ReadEscape, and
		/// a zero result is dropped. For example, 'a\41 b' gives "aAb". The closing quote is
		/// consumed unless the end of the data was reached.
		/// </summary>
		protected StringAttribute ReadString(ParseContext data, ref int position)
		{
			char toStop = data[position];
			position++;

			_sb.Remove(0, _sb.Length);

			while (data[position] != toStop && position < data.Length)
			{
				if (data[position] == '\\')
				{
					char ch = ReadEscape(data, ref position);
					if (ch != 0)
						_sb.Append(ch);
				}
				else
				{
					_sb.Append(data[position]);
					position++;
				}
			}

			if (position != data.Length)
				position++;

			return new StringAttribute(_sb.ToString());
		}

		/// <summary>
		/// Reads up to six hex digits after the backslash and swallows one following space. The
		/// value is cast to char, so anything above 0xFFFF keeps only its low 16 bits. When no hex
		/// digit follows, the result is 0 and the next character stays unread, so "\n" reads as a
		/// plain 'n'.
		/// </summary>
		private static char ReadEscape(ParseContext data, ref int position)
		{
			position++;
			int count = 0;
			int value = 0;
			while (count < 6 && position < data.Length)
			{
				int d = Utils.HexDigitValue(data[position]);
				if (d == -1)
					break;

				value <<= 4;
				value += d;

				count++;
				position++;
			}

			if (data[position] == ' ')
				position++;

			return (char)value;
		}

		/// <summary>
		/// Accepts "inherit", or else a run of values where each option fills its slot at most
		/// once, in any order. Each pass tries the unfilled options at the current position and
		/// keeps the first match. The shared length lets a measured identifier carry from one
		/// option to the next. If any text remains that no unfilled option accepts, or the value is
		/// blank, the parse fails. Slots that are never matched stay null in the stored list.
		/// </summary>
		protected bool TryReadAlternatives(ParseContext data, IStyleInheritance[] options, ElementNode element)
		{
			if (!TryReadInherit(data, element))
			{
				var values = new List<CssAttribute>(options.Length);
				int i;
				for (i = 0; i < options.Length; i++)
					values.Add(null);

				int position = 0;
				int length = -1;
				bool success = false;

				while (data.SkipWhitespace(ref position))
				{
					for (i = 0; i < options.Length; i++)
					{
						if (values[i] == null)
						{
							CssAttribute value = options[i].Read(data, ref position, ref length, element);
							if (value != null)
							{
								values[i] = value;
								success = true;
								break;
							}
						}
					}

					// Stop trying...
					if (i == options.Length)
					{
						success = false;
						break;
					}
				}

				if (!success)
					return false;
				element.Attributes[this] = new ListAttribute(values, data);
			}
			return true;
		}

		/// <summary>
		/// Trims the value and looks up the whole text as one key. On a hit, the table's own entry
		/// object is stored rather than a copy.
		/// </summary>
		protected bool TryReadNamedValue(ParseContext data, ElementNode element, StringKeyDictionary<CssAttribute> db)
		{
			data = data.Trim();

			int code = data.GetHashCode<CssAttribute>(db, 0, data.Length);
			int index = data.FindEntry<CssAttribute>(db, 0, data.Length, code);
			if (index != -1)
			{
				element.Attributes[this] = db.Entries[index].value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The whole value must be an integer followed at most by whitespace.
		/// </summary>
		protected bool TryReadInteger(ParseContext data, ElementNode element)
		{
			int position = 0;
			int value;
			if (data.TryReadInteger(ref position, out value) && !data.SkipWhitespace(ref position))
			{
				element.Attributes[this] = new IntegerValue(value);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches the first character and then looks one character ahead. A match advances the
		/// position by the suffix length. No match returns None and leaves the position unchanged.
		/// Only the first two letters are checked, so "pxx" reads as px and leaves the last 'x'.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseContext data, ref int position)
		{
			switch (data[position])
			{
				case '%':
					position++;
					return AttributeKind.Relative2;

				case 'c':
					if (data[position + 1] == 'm')
					{
						position += 2;
						return AttributeKind.Relative;
					}
					break;

				case 'e':
					switch (data[position + 1])
					{
						case 'm':
							position += 2;
							return AttributeKind.Em;
						case 'x':
							position += 2;
							return AttributeKind.Ex;
					}
					break;

				case 'm':
					if (data[position + 1] == 'm')
					{
						position += 2;
						return AttributeKind.Millimeters;
					}
					break;

				case 'i':
					if (data[position + 1] == 'n')
					{
						position += 2;
						return AttributeKind.Inches;
					}
					break;

				case 'p':
					switch (data[position + 1])
					{
						case 't':
							position += 2;
							return AttributeKind.Absolute2;
						case 'x':
							position += 2;
							return AttributeKind.Absolute3;
						case 'c':
							position += 2;
							return AttributeKind.Picas;
					}
					break;
			}

			return AttributeKind.None;
		}

		/// <summary>
		/// The number must be followed directly by '%' and then at most by whitespace.
		/// </summary>
		protected bool TryReadPercentage(ParseContext data, ElementNode element)
		{
			int position = 0;
			double value;
			if (data.TryReadDouble(ref position, out value))
			{
				if (data[position++] == '%' && !data.SkipWhitespace(ref position))
				{
					element.Attributes[this] = new LengthValue(value, AttributeKind.Relative2);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Unlike the other whole-value readers, this one allows no trailing whitespace: the colour
		/// must end exactly at the end of the data.
		/// </summary>
		protected bool TryReadColor(ParseContext data, ElementNode element, StringKeyDictionary<ColorValue> db)
		{
			int position = 0;
			var color = ReadColor(data, ref position, element, db);
			if (position == data.Length && color != null)
			{
				element.Attributes[this] = color;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The whole value must be one ParseChannel number, with only whitespace around it. Blank
		/// input fails.
		/// </summary>
		protected bool TryReadNumber(ParseContext data, ElementNode element)
		{
			int pos = 0;
			if (data.SkipWhitespace(ref pos))
			{
				var range = ParseChannel(data, ref pos, 0, true, false, false);
				CssAttribute value = range;
				if (range != null && !data.SkipWhitespace(ref pos))
				{
					element.Attributes[this] = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Makes the same check as TryReadNumber.
		/// </summary>
		protected bool TryReadSingleNumber(ParseContext data, ElementNode element)
		{
			int pos = 0;
			if (data.SkipWhitespace(ref pos))
			{
				var range = ParseChannel(data, ref pos, 0, true, false, false);
				CssAttribute value = range;
				if (range != null && !data.SkipWhitespace(ref pos))
				{
					element.Attributes[this] = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Accepts a bare number with no unit, so "5px" fails because "px" is left over. The value
		/// is stored with kind None.
		/// </summary>
		protected bool TryReadUnitlessNumber(ParseContext data, ElementNode element)
		{
			double value;
			int pos = 0;
			if (data.TryReadDouble(ref pos, out value) && !data.SkipWhitespace(ref pos))
			{
				element.Attributes[this] = new LengthValue(value, AttributeKind.None);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts a value of exactly one character, without trimming, so " a" fails.
		/// </summary>
		protected bool TryReadSingleToken(ParseContext data, ElementNode element)
		{
			if (data.Length == 1)
			{
				element.Attributes[this] = new StringAttribute(data.ToString());
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stores the raw text unchanged and always succeeds.
		/// </summary>
		protected bool TryReadAnyText(ParseContext data, ElementNode element)
		{
			element.Attributes[this] = new StringAttribute(data.ToString());
			return true;
		}

		/// <summary>
		/// Unlike ReadIdentifier, this one requires that nothing but whitespace follows the
		/// identifier.
		/// </summary>
		protected bool TryReadIdentifier(ParseContext data, ElementNode element)
		{
			int pos = 0;
			data.SkipWhitespace(ref pos);

			int valueLength = data.GetIdentifierLength(pos);

			int startPos = pos;
			pos += valueLength;

			if (valueLength > 0 && !data.SkipWhitespace(ref pos))
			{
				element.Attributes[this] = new StringAttribute(data.ToString(startPos, valueLength));
				return true;
			}

			return false;
		}

		protected bool TryReadUrl(ParseContext data, ElementNode element)
		{
			int position = 0;
			// A "data:" URI is stored whole, with no further parsing.
			if (data.StartsWith("data:", position))
			{
				var attribute = new CssUrlAttribute(data.ToString(), element.LineInfo.Document.BaseURI, $"#{element.LineInfo.LineNumber}#{element.LineInfo.LinePosition}");
				element.Attributes[this] = attribute;
				return true;
			}

			{
				CssAttribute attribute;
				// Otherwise the value is read as one raw token that ends at whitespace, and
				// nothing may follow it.
				if ((attribute = ReadRawValue(data, ref position, null, element)) != null && !data.SkipWhitespace(ref position))
				{
					element.Attributes[this] = attribute;
					return true;
				}
			}

			return false;
		}

		protected bool TryReadInherit(ParseContext data, ElementNode element)
		{
			int position = 0;
			// Only the exact word "inherit" with surrounding whitespace is accepted. "inheritx"
			// fails because 'x' is left over.
			if (data.SkipWhitespace(ref position) && data.StartsWith("inherit", position))
			{
				position += 7;

				if (!data.SkipWhitespace(ref position))
				{
					element.Attributes[this] = _inherit;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Shared marker stored for every "inherit" value. It is constructed with 0, the Type that
		/// both GetEffectiveValue overloads treat as a request to look at the parent.
		/// </summary>
		private static readonly AttributeValue _inherit = new AttributeValue(0, "inherit");

		/// <summary>
		/// Gets a value indicating whether the style with this attribute is inherited from parent or no.
		/// </summary>
		public virtual bool Inherited
		{
			get { return false; }
		}

		/// <summary>
		/// Returned by both GetEffectiveValue overloads when the walk finds no explicit value.
		/// </summary>
		protected virtual CssAttribute DefaultValue
		{
			get { return null; }
		}

		/// <summary>
		/// Fetches value of the attribute by walking through the element tree.
		/// </summary>
		public override CssAttribute GetEffectiveValue(ElementNode element)
		{
			bool inherited = Inherited;
			CssAttribute defaultAttribute;
			AttributeCollection2 attributes;

			do
			{
				attributes = element.Attributes;
				defaultAttribute = attributes?.Get(this);
				bool inherit;
				if (defaultAttribute != null)
				{
					if (defaultAttribute.Type == 0)
						inherit = true;
					else
						return defaultAttribute;
				}
				else
					inherit = inherited;

				if (!inherit)
					break;
				element = element.InheritanceParent;
			} while (element != null);

			return DefaultValue;
		}

		/// <summary>
		/// The base version stores the raw text as a string, and the line info and error handler
		/// are not used.
		/// </summary>
		public override void Parse(ParseContext data, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			element.Attributes[this] = new StringAttribute(data.ToString());
		}

		/// <summary>
		/// Fetches value of the attribute by walking through the element tree.
		/// </summary>
		public override CssAttribute GetEffectiveValue(ElementNode element, CssAttribute value)
		{
			while (true)
			{
				if (value == null && element.Attributes != null)
					value = element.Attributes.Get(this);

				if (value != null)
				{
					if (value.Type != 0)
						return value;
				}
				else if (!Inherited)
					break;

				element = element.Parent;

				if (element == null)
					break;

				value = null;
			}

			return DefaultValue;
		}

		/// <summary>
		/// The whole value must be a list from ReadList followed only by whitespace.
		/// </summary>
		protected bool TryParseList(ParseContext data, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			int position = 0;
			CssAttribute attribute;
			if ((attribute = ReadList(data, ref position)) != null && !data.SkipWhitespace(ref position))
			{
				element.Attributes[this] = attribute;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Alternates ReadListItem and ReadListSeparator. The position is then rewound to just
		/// after the last item, so a dangling separator is left unread. For "a, b," the list holds
		/// a and b, its text is "a, b", and TryParseList then fails on the leftover ','.
		/// </summary>
		protected CssAttribute ReadList(ParseContext data, ref int position)
		{
			var items = new List<CssAttribute>();
			CssAttribute attr;

			int start = position;
			int lastPosition = position;
			while ((attr = ReadListItem(data, ref position)) != null)
			{
				items.Add(attr);
				lastPosition = position;

				if (!ReadListSeparator(data, ref position))
					break;
			}
			position = lastPosition;

			if (items.Count > 0)
				return new ListAttribute(items, data.Substring(start, position - start));

			return null;
		}

		/// <summary>
		/// The base version reads no items, so ReadList returns null unless a subclass overrides
		/// this method.
		/// </summary>
		protected virtual CssAttribute ReadListItem(ParseContext data, ref int position)
		{
			return null;
		}

		/// <summary>
		/// The default separator is a comma, read through SkipSeparator.
		/// </summary>
		protected virtual bool ReadListSeparator(ParseContext data, ref int position)
		{
			return data.SkipSeparator(',', ref position);
		}
	}
}
