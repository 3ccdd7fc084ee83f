/*
 * Parses a background position value. The keyword map is tried first. Otherwise Read collects up
 * to two items, each a percentage or a position keyword, and turns their type combination into a
 * two-item ListAttribute or rejects it. Parse stores the result on the node only when Read
 * succeeds and nothing but whitespace follows. Every other outcome is reported as invalid. Read
 * has the shared reader signature, so callers passing their own position and kind can reuse the
 * same two-item logic.
 */
using System.Collections.Generic;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    internal class BackgroundPositionAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Top = 1;
        public const int Center = 2;
        public const int Bottom = 3;
        public const int Left = 4;
        public const int Right = 5;
        public const int Auto = 6;

        /// <summary>
        /// Keywords that may appear as one of the two position items; inherit and auto are in a
        /// separate map because they are accepted only alone, through TryReadKeyword.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> positionKeywords = AttributeFactory.CreateAttributeMap(
            1, "top",
            2, "center",
            3, "bottom",
            4, "left",
            5, "right"
        );

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            6, "auto"
        );

        internal BackgroundPositionAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                int i = 0;
                int o = -1;
                AttributeValue ari =
                    Read(input, ref i, ref o, node);

                if (ari != null && !input.SkipWhitespace(ref i)) {
                    node.Attributes[this] = ari;
                    return;
                }
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }

        /// <summary>
        /// position is advanced past whatever was consumed, and the returned list keeps the raw
        /// source text from the first item to the stop point.
        /// </summary>
        public AttributeValue Read(ParseInput input, ref int position, ref int kind, IXmlNode node) {
#pragma warning disable IDE0028 // Упрощение инициализации коллекции
            List<AttributeValue> ff =
                new List<AttributeValue>(2);
#pragma warning restore IDE0028 // Упрощение инициализации коллекции
            int t1 = 0;
            input.SkipWhitespace(ref position);
            int stpos = position;
            // Each round tries a percentage before a keyword. The loop stops at end of input,
            // after two items, or at the first token that neither reader accepts, leaving position
            // on that token.
            while (position < input.Length && ff.Count < 2) {
                AttributeValue ari = ReadPercentage(input, ref position, node);
                ari ??= ReadKeyedValue(input, ref position, ref kind, node, positionKeywords);
                if (ari == null) {
                    break;
                }

                ff.Add(ari);
                // Packs each item's Type + 2 into three bits, with the first item ending up in the
                // higher bits. For example, one item of Type -1 gives 1, and two items of Type -1
                // give (1 << 3) | 1 = 9. Reading nothing leaves 0, which falls to the default
                // case.
                t1 = (t1 << 3) | (ari.Type + 2);
            }

            switch (t1) {
                case 9:
                case 11:
                case 12:
                case 13:
                case 33:
                case 35:
                case 36:
                case 37:
                case 49:
                case 51:
                case 52:
                case 53:
                case 57:
                case 59:
                case 60:
                case 61:
                    // These combinations are already in the stored order, so the items are kept as
                    // read.
                    return new ListAttribute(
                        ff,
                        input.Substring(stpos, position - stpos)
                    );
                case 25:
                case 28:
                case 30:
                case 31:
                case 38:
                case 39:
                case 41:
                case 44:
                case 46:
                case 47:
                    // These combinations were read in the opposite order, so the pair is swapped
                    // before the list is built.
                    ff.Reverse();
                    return new ListAttribute(
                        ff,
                        input.Substring(stpos, position - stpos)
                    );
                case 1:
                case 4:
                case 6:
                case 7:
                    // A lone item whose Type gives one of these codes gets 50 percent appended as
                    // the second value.
                    ff.Add(new NumberAttribute(
                        50,
                        AttributeKind.Percent
                    ));
                    return new ListAttribute(
                        ff,
                        input.Substring(stpos, position - stpos)
                    );
                case 3:
                case 5:
                    // A lone item of these types is moved to second place, and 50 percent takes
                    // the first.
                    ff.Add(ff[0]);
                    ff[0] = new NumberAttribute(
                        50,
                        AttributeKind.Percent
                    );
                    return new ListAttribute(
                        ff,
                        input.Substring(stpos, position - stpos)
                    );
                // Any other combination, including an empty read, makes Read return null.
                default:
                    return null;
            }
        }
    }
}
