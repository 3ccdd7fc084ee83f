/*
 * Parses a CSS content value into an attribute on the element. Parse walks the text token by
 * token, handing quoted strings, attr(), counter(), counters() and url() to their readers, and
 * matching anything else as a keyword from contentKeywords. Each value read joins a ListAttribute
 * that is stored under this parser as the element's attribute key. The keywords none and normal
 * are only valid alone and are stored directly. Any token that fails to read, or a value with no
 * tokens, reports an invalid value and stores nothing. The counter readers resolve an optional
 * list-style name through listStyles and default to Decimal.
 */
using System;
using System.Xml;
using System.Text;

using Dalronia.Collections;
using Dalronia.Publisher.Layout;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ColumnType = Dalronia.Xml.Css.Attributes.CounterStyle;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;

    public class ContentProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser {

        /// <summary>
        /// Type codes reported by parsed values. Parse checks None and Normal, and
        /// AttributeReference reports AttrValue.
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
        public const int AttrValue = 10;

        public ContentProperty(Tag nameTag, Tag valueTag, TagTable tags) : base(nameTag, valueTag) {
            if (object.ReferenceEquals(tags, null))
                throw new ArgumentNullException("tags");

            this.tags = tags;

            // Maps list-style names to the CounterStyle used as the style argument of counter()
            // and counters(). A name missing from this table makes the whole counter token
            // invalid.
            this.listStyles = new StringKeyDictionary<ColumnType>(15, true) {
                {"none", ColumnType.None},
                {"circle", ColumnType.Circle},
                {"disc", ColumnType.Disc},
                {"square", ColumnType.Square},
                {"armenian", ColumnType.Armenian},
                {"georgian", ColumnType.Georgian},
                {"lower-roman", ColumnType.LowerRoman},
                {"upper-roman", ColumnType.UpperRoman},
                {"decimal", ColumnType.Decimal},
                {"decimal-leading-zero", ColumnType.DecimalLeadingZero},
                {"lower-alpha", ColumnType.LowerAlpha},
                {"lower-greek", ColumnType.LowerGreek},
                {"lower-latin", ColumnType.LowerLatin},
                {"upper-alpha", ColumnType.UpperAlpha},
                {"upper-latin", ColumnType.UpperLatin}
            };
        }

        public override void Parse(ParseContext value, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler document) {
            ListAttribute result = new ListAttribute();
            string location = string.Format("#{0}#{1}", element.Content.LineNumber, element.Content.LinePosition);

            int position = 0;
            while (position < value.Length) {
                // A false return is treated as reaching the end of the input.
                if (!value.SkipWhitespace(ref position))
                    break;

                AttributeValue attr;

                char current = value[position];
                // Dispatch goes by first character and then prefix. "counter(" and "counters("
                // differ at their eighth character, so their order of checks does not matter.
                if (current == '"' || current == '\'')
                    attr = this.ReadString(value, ref position);
                else if (current == 'a' && value.StartsWith("attr(", position))
                    attr = this.ReadAttr(value, ref position, element);
                else if (current == 'c' && value.StartsWith("counter(", position))
                    attr = this.ReadCounter(value, ref position);
                else if (current == 'c' && value.StartsWith("counters(", position))
                    attr = this.ReadCounters(value, ref position);
                else if (current == 'u' && value.StartsWith("url(", position))
                    attr = this.ReadUrl(value, ref position, document.Source.BaseUri, location);
                else
                    attr = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadTableValue(value, ref position, element, this.contentKeywords);

                if (attr != null) {
                    // For input "none" the keyword is stored directly. For "'a' none" the list
                    // already holds one item, so the value is invalid. For "none 'a'" the parser
                    // returns right after none.
                    if (attr.Type == None || attr.Type == Normal) {
                        if (result.Items.Count > 0) {
                            ReportInvalidValue(value, element, lineInfo, document);
                            return;
                        }

                        element.Attributes[this] = attr;
                        return;
                    }

                    result.Items.Add(attr);
                }
                else {
                    ReportInvalidValue(value, element, lineInfo, document);
                    return;
                }
            }

            // Empty or whitespace-only input produces no items and is reported as invalid.
            if (result.Items.Count > 0) {
                element.Attributes[this] = result;
                return;
            }

            ReportInvalidValue(value, element, lineInfo, document);
        }

        private AttributeValue ReadAttr(ParseContext value, ref int position, ElementNode element) {
            // Skips the five characters of "attr(".
            position += 5;
            if (!value.SkipWhitespace(ref position))
                return null;

            int length = value.GetIdentifierLength(position);
            if (length < 1)
                return null;

            // Resolves the identifier to a Tag through the shared tag table.
            Tag tag = value.GetItem(this.tags, position, length);
            position += length;

            if (!value.SkipWhitespace(ref position))
                return null;

            if (value[position] != ')')
                return null;

            position++;

            // A tag whose Id is 0 yields an empty StringAttribute instead of an
            // AttributeReference.
            if (tag.Id == 0)
                return new StringAttribute(string.Empty);
            
            return new AttributeReference(tag);
        }

        private AttributeValue ReadCounters(ParseContext value, ref int position) {
            // Skips the nine characters of "counters(".
            position += 9;
            if (!value.SkipWhitespace(ref position))
                return null;

            int length0 = value.GetIdentifierLength(position);
            string counter;
            if (length0 > 0)
                counter = value.ToString(position, length0);
            else
                return null;

            position += length0;

            if (!value.SkipWhitespace(ref position))
                return null;

            if (value[position] != ',')
                return null;

            position++;
            if (!value.SkipWhitespace(ref position))
                return null;

            // The separator must be quoted. Characters up to the matching quote are copied
            // verbatim, with no escape handling.
            char quote = value[position];
            if (quote != '\'' && quote != '"')
                return null;

            position++;
            // Clears the shared buffer before collecting this separator.
            this.buffer.Remove(0, this.buffer.Length);
            while (position < value.Length && value[position] != quote) {
                this.buffer.Append(value[position]);
                position++;
            }

            if (position >= value.Length || value[position] != quote)
                return null;

            position++;
            // Input ending right after the separator is accepted with Decimal style, even without
            // a closing parenthesis.
            if (!value.SkipWhitespace(ref position))
                return new CountersWithSeparatorAttribute(counter, this.buffer.ToString(), ColumnType.Decimal);

            if (value[position] == ')') {
                position++;
                return new CountersWithSeparatorAttribute(counter, this.buffer.ToString(), ColumnType.Decimal);
            }
            else if (value[position] != ',')
                return null;

            position++;
            if (!value.SkipWhitespace(ref position))
                return null;

            ColumnType listStyle;
            int length = value.GetIdentifierLength(position);
            if (length < 1)
                return null;

            // Hashes the identifier and then looks it up in listStyles. An index of -1 means an
            // unknown style, and the token fails.
            int hashCode = value.GetHashCode<ColumnType>(this.listStyles, position, length);
            int index = value.FindKeyword<ColumnType>(this.listStyles, position, length, hashCode);

            position += length;
            if (index != -1)
                listStyle = this.listStyles.Entries[index].value;
            else
                return null;

            if (!value.SkipWhitespace(ref position))
                return new CountersWithSeparatorAttribute(counter, this.buffer.ToString(), listStyle);
            
            if (value[position] == ')') {
                position++;
                return new CountersWithSeparatorAttribute(counter, this.buffer.ToString(), listStyle);
            }

            return null;
        }

        private AttributeValue ReadCounter(ParseContext value, ref int position) {
            // Skips the eight characters of "counter(". For example, "counter(item, lower-roman)"
            // gives CountersAttribute("item", LowerRoman).
            position += 8;
            if (!value.SkipWhitespace(ref position))
                return null;

            int length = value.GetIdentifierLength(position);
            string counter;
            if (length > 0)
                counter = value.ToString(position, length);
            else
                return null;

            position += length;

            // Input ending after the counter name is accepted with Decimal style and no closing
            // parenthesis.
            if (!value.SkipWhitespace(ref position))
                return new CountersAttribute(counter, ColumnType.Decimal);

            if (value[position] == ')') {
                position++;
                return new CountersAttribute(counter, ColumnType.Decimal);
            }
            else if (value[position] != ',')
                return null;

            position++;
            if (!value.SkipWhitespace(ref position))
                return null;

            ColumnType listStyle;
            int length0 = value.GetIdentifierLength(position);
            if (length0 < 1)
                return null;

            int hashCode = value.GetHashCode<ColumnType>(this.listStyles, position, length0);
            int index = value.FindKeyword<ColumnType>(this.listStyles, position, length0, hashCode);
            if (index != -1)
                listStyle = this.listStyles.Entries[index].value;
            else
                return null;

            position += length0;
            if (!value.SkipWhitespace(ref position))
                return new CountersAttribute(counter, listStyle);

            if (value[position] == ')') {
                position++;
                return new CountersAttribute(counter, listStyle);
            }

            return null;
        }

        private readonly TagTable tags;
        private readonly StringKeyDictionary<ColumnType> listStyles;
        /// <summary>
        /// The numbers match the type constants above, for example 2 with "normal" and Normal = 2,
        /// and 1 with "none" and None = 1.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> contentKeywords = AttributeFactory.CreateAttributeMap(2, "normal", 1, "none", 3, "open-quote", 4, "close-quote", 5, "no-open-quote", 6, "no-close-quote");
        /// <summary>
        /// One builder is shared by every ReadCounters call on this instance.
        /// </summary>
        private readonly StringBuilder buffer = new StringBuilder();
    }
}
