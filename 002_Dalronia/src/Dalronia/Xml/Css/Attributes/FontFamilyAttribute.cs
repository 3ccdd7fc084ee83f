/*
 * Parses a comma-separated font family list. Parse first lets TryReadInherit handle inherit, then
 * Read walks the input, calling ReadFamilyName for each entry and skipping the comma after it. Any
 * entry that fails makes the whole list fail. ReadFamilyName accepts a quoted name or an unquoted
 * run of words; the five generic family keywords map to shared map values, and other names become
 * strings. A stored list also sets the DefinesValue flag on the node.
 */
using System.Text;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class FontFamilyAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0;
        public const int Serif = 1;
        public const int SansSerif = 2;
        public const int Cursive = 3;
        public const int Fantasy = 4;
        public const int Monospace = 5;

        /// <summary>
        /// There is no inherit entry here: inherit is handled only by TryReadInherit in Parse, and
        /// inside a list the word becomes an ordinary family name.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "serif",
            2, "sans-serif",
            3, "cursive",
            4, "fantasy",
            5, "monospace"
        );

        public FontFamilyAttribute() { }

        public FontFamilyAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Показывает, наследуется ли значение разбираемого атрибута.
        /// </summary>
        public override bool Inherited => true;

        /// <summary>
        /// Разбор текущего атрибута, содержащего семейство гарнитуры.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая атрибут.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadInherit(input, node)) {
                int i = 0;
                int j = -1;
                AttributeValue r = Read(
                    input, ref i, ref j, node);
                if (r == null) {
                    ReportInvalidValue(input, node, lineInfo, log);
                    return;
                }

                node.Attributes[this] = r;
                ApplyFlags(node);
            }
        }

        /// <summary>
        /// Читает комплексный атрибут из ридера.
        /// </summary>
        /// <param name="input">Ридер.</param>
        /// <param name="position">Позиция в единице.</param>
        public AttributeValue Read(ParseInput input, ref int position, ref int kind, IXmlNode node) {
            int l = input.Length;
            ListAttribute r = new ListAttribute();
            // Each pass must consume a name or the call returns null, so a partial list is never
            // returned.
            while (position < l) {
                AttributeValue ari;
                if ((ari = ReadFamilyName(input, ref position)) == null) {
                    return null;
                }

                r.Items.Add(ari);

                // The result is discarded. An unquoted name already runs to the next comma or the
                // end, and a quoted name demands a comma or the end after it.
                _ = input.SkipSeparator(',', ref position);
            }
            // An empty input never enters the loop and yields null rather than an empty list.
            return r.Items.Count == 0 ? null : (AttributeValue)r;
        }

        /// <summary>
        /// Читает простой атрибут из ридера.
        /// </summary>
        /// <param name="input">Ридер.</param>
        /// <param name="position">Позиция в единице.</param>
        private AttributeValue ReadFamilyName(ParseInput input, ref int position) {
            // Leading whitespace is skipped; if only whitespace remains, the entry fails.
            if (!input.SkipWhitespace(ref position)) {
                return null;
            }

            StringBuilder stb = new StringBuilder();
            int ngth = input.Length;
            int stpos = position;
            // Quoted form: characters up to the closing single quote are copied as they are,
            // spaces included.
            if (input[position] == '\'') {
                position++;
                while (input[position] != '\'') {
                    if (position < ngth) {
                        _ = stb.Append(input[position++]);
                    }
                    else {
                        position = stpos;
                        return null;
                    }
                }

                position++;
                // After the closing quote, only the end of input or a comma may follow; anything
                // else restores position to the opening quote and fails the entry.
                if (!input.SkipWhitespace(ref position) || input[position] == ',') {
                    return new StringAttribute(stb.ToString());
                }
                position = stpos;
                return null;
            }

            // Tracks whether the last copied character was whitespace, so a run of spaces or tabs
            // is copied as its first character only: "Times   New Roman" becomes "Times New
            // Roman".
            bool isWhSpace = false;
            while (position < ngth) {
                char c = input[position];
                if (c == ',') {
                    break;
                }

                if (char.IsWhiteSpace(c)) {
                    if (!isWhSpace) {
                        _ = stb.Append(c);
                    }
                    isWhSpace = true;
                }
                else {
                    _ = stb.Append(c);
                    isWhSpace = false;
                }

                position++;
            }

            if (stb.Length == 0) {
                position = stpos;
                return null;
            }

            // Drops the single whitespace kept from a trailing run, so "serif " becomes "serif"
            // before the keyword lookup.
            if (isWhSpace) {
                stb.Length--;
            }

            // The lookup runs on the builder contents without first making a string; a match
            // returns the shared keyword value, and any other name returns a new StringAttribute.
            int hash = keywords.GetHashCode(stb,
                0, stb.Length);
            int j = keywords.Find(stb, 0, stb.Length, hash);
            return j != -1 ? keywords.Entries[j].value : (AttributeValue)new StringAttribute(stb.ToString());
        }

        /// <summary>
        /// Помечает значение текущего атрибута указанный как заданный явно.
        /// </summary>
        /// <param name="node">Свойства атрибутов, к которым относится
        ///текущий тэг.</param>
        public override void ApplyFlags(IXmlNode node) {
            node.Depth |= AttributeFlags.DefinesValue;
        }
    }
}
