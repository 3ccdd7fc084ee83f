/*
 * Parses a comma-separated list of font family names into a ListAttribute. Parse first tries
 * TryReadInherit, then calls Read from position 0. Read calls ReadFamilyName once per entry and
 * fails as a whole when any entry fails or none is found. Generic family keywords resolve to
 * shared table values, and other names become new StringAttribute objects. A successful Parse
 * stores the list on the node under this parser and sets bit value 4 in the node's Depth through
 * ApplyFlags.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ValueGroup = Dalronia.Xml.Attributes.ListAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Styles;
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Xml;

    public class FontFamilyAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        public const int Inherit = 0;
        public const int Serif = 1;
        public const int SansSerif = 2;
        public const int Cursive = 3;
        public const int Fantasy = 4;
        public const int Monospace = 5;
        /// <summary>
        /// inherit is absent from this table because Parse handles it through TryReadInherit before
        /// any list is read.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 1, "serif", 2, "sans-serif", 3, "cursive", 4, "fantasy", 5, "monospace" });

        public FontFamilyAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadInherit(text, node))
            {
                int position = 0;
                // itemIndex starts at -1 here; Read itself never uses it.
                int app = -1;
                AttributeValue attribute = this.Read(text, ref position, ref app, node);
                if (attribute == null)
                {
                    this.ReportInvalidValue(text, node, lineInfo, errorHandler);
                }
                else
                {
                    node.Attributes[this] = attribute;
                    this.ApplyFlags(node);
                }
            }
        }

        public AttributeValue Read(ParseContext text, ref int position, ref int itemIndex, ElementNode node)
        {
            int length = text.Length;
            ValueGroup attribute = new ValueGroup();
            while (position < length)
            {
                AttributeValue familyName;
                if ((familyName = this.ReadFamilyName(text, ref position)) == null)
                {
                    return null;
                }
                attribute.Items.Add(familyName);
                // The result of SkipSeparator is ignored. Each name reader already stops at a
                // comma or at the end, so the loop continues from wherever the separator ends.
                text.SkipSeparator(',', ref position);
            }
            if (attribute.Items.Count == 0)
            {
                return null;
            }
            return attribute;
        }

        private AttributeValue ReadFamilyName(ParseContext text, ref int position)
        {
            if (!text.SkipWhitespace(ref position))
            {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            int length = text.Length;
            int nameStart = position;
            // A quoted name is copied up to the closing quote with no keyword lookup, so serif
            // written in quotes stays a plain string.
            if (text[position] == '\'')
            {
                position++;
                while (text[position] != '\'')
                {
                    if (position >= length)
                    {
                        position = nameStart;
                        return null;
                    }
                    builder.Append(text[position++]);
                }
                position++;
                // After the closing quote, any remaining non-whitespace must begin with a comma;
                // otherwise position is restored and the entry fails.
                if (text.SkipWhitespace(ref position) && (text[position] != ','))
                {
                    position = nameStart;
                    return null;
                }
                return new StringAttribute(builder.ToString());
            }
            bool afterSpace = false;
            char ch;
            // An unquoted name runs to the next comma or the end, and each run of whitespace keeps
            // only its first character. For example, Times  New  Roman with a trailing space
            // becomes Times New Roman: the double gaps collapse and the final space is dropped
            // below.
            while ((position < length) && ((ch = text[position]) != ','))
            {
                if (char.IsWhiteSpace(ch))
                {
                    if (!afterSpace)
                    {
                        builder.Append(ch);
                    }
                    afterSpace = true;
                }
                else
                {
                    builder.Append(ch);
                    afterSpace = false;
                }
                position++;
            }
            if (builder.Length == 0)
            {
                position = nameStart;
                return null;
            }
            if (afterSpace)
            {
                builder.Length--;
            }
            // The collapsed name is looked up in the keyword table straight from the builder,
            // without making a string first; a hit returns the table's shared value.
            int hashCode = this.keywords.GetHashCode(builder, 0, builder.Length);
            int index = this.keywords.FindEntry(builder, 0, builder.Length, hashCode);
            if (index != -1)
            {
                return this.keywords.Entries[index].value;
            }
            return new StringAttribute(builder.ToString());
        }

        public override void ApplyFlags(ElementNode node)
        {
            node.Depth |= 4;
        }
    }
}
