/*
 * Parses either a single system font keyword or a font shorthand assembled into six slots through
 * five injected CompoundReaders. In the shorthand, slots 0 to 2 are optional parts in any order,
 * slot 3 is required, slot 4 holds an optional line height after a slash, and slot 5 is filled by
 * the last reader once slot 3 is set. The list is stored only when slots 3 and 5 are set and the
 * input is used up. ApplyFlags then runs on every path that does not return early.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class SystemFontAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Caption = 1;
        public const int Icon = 2;
        public const int Menu = 3;
        public const int MessageBox = 4;
        public const int SmallCaption = 5;
        public const int StatusBar = 6;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "caption",
            2, "icon",
            3, "menu",
            4, "message-box",
            5, "small-caption",
            6, "status-bar"
        );

        /// <summary>
        /// Indexed 0 to 4 in Parse, so the constructor must receive at least five readers, in slot
        /// order.
        /// </summary>
        private CompoundReader[] readers;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref='SystemFontAttribute'/>.
        /// </summary>
        /// <param name="tag">Тэг, которому принадлежит атрибут.</param>
        /// <param name="parentTag">Тэг родитель.</param>
        public SystemFontAttribute(Tag tag, Tag parentTag, params CompoundReader[] readers)
            : base(tag, parentTag) {
            this.readers = readers;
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
            if (!TryReadKeyword(input, node, keywords)) {
                ListAttribute r =
                    new ListAttribute(6, input);

                // Pre-filling with null gives six addressable slots, so any optional part that is
                // left out stays null in the stored list.
                for (int i = 0; i < 6; i++) {
                    _ = r.Items.Add(null);
                }

                int j = 0;
                int l = -1;

                while (input.SkipWhitespace(ref j)) {
                    // Until the required slot 3 is filled, each round tries every still-empty
                    // optional slot in order and restarts on success. A token rejected by readers
                    // 0 to 2 must be accepted by reader 3, or the value is reported as invalid.
                    if (r.Items[3] == null) {
                        if (r.Items[0] == null) {
                            r.Items[0] = readers[0].Read(input, ref j, ref l, node);
                            if (r.Items[0] != null) {
                                continue;
                            }
                        }

                        if (r.Items[1] == null) {
                            r.Items[1] = readers[1].Read(input, ref j, ref l, node);
                            if (r.Items[1] != null) {
                                continue;
                            }
                        }

                        if (r.Items[2] == null) {
                            r.Items[2] = readers[2].Read(input, ref j, ref l, node);
                            if (r.Items[2] != null) {
                                continue;
                            }
                        }

                        r.Items[3] = readers[3].Read(input, ref j, ref l, node);
                        if (r.Items[3] == null) {
                            ReportInvalidValue(input, node, lineInfo, log);
                            return;
                        }

                        // An optional "/value" right after slot 3 goes through ReadLineHeight into
                        // slot 4.
                        if (input.SkipWhitespace(ref j) && input[j] == '/') {
                            j++;
                            r.Items[4] = ReadLineHeight(input, ref j);
                        }
                    }
                    else {
                        // Once slot 3 is set, every remaining token is read by readers[4] into
                        // slot 5, each one replacing the previous.
                        r.Items[5] = readers[4].Read(input, ref j, ref l, node);
                        if (r.Items[5] == null) {
                            ReportInvalidValue(input, node, lineInfo, log);
                            return;
                        }
                    }
                }

                // If this test fails, nothing is stored and no error is reported here.
                if (!input.SkipWhitespace(ref j) && r.Items[3] != null && r.Items[5] != null) {
                    node.Attributes[this] = r;
                }
            }

            ApplyFlags(node);
        }

        /// <summary>
        /// Помечает значение текущего атрибута указанный как заданный явно.
        /// </summary>
        /// <param name="node">Свойства атрибутов, к которым относится
        ///    текущий тэг.</param>
        public override void ApplyFlags(IXmlNode node) {
            node.Depth |= AttributeFlags.DefinesValue; ;
        }
    }
}
