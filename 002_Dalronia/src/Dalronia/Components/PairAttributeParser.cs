/*
 * Parses an attribute made of two lengths into one LengthPair, stored on the node under this
 * parser. If the read fails, the value is reported as invalid and nothing is stored. In this file
 * LengthValue names LengthAttribute, not the NumberAttribute the same alias names in
 * AttributeNode.
 */
using System.Xml;

using Dalronia.Drawing.Colors;
using Dalronia.Layout.Attributes;
using Dalronia.Xml;
using FormatTemplate = Dalronia.Xml.ParseContext;
using Dalronia.Xml.Attributes;
using LengthValue = Dalronia.Xml.Attributes.LengthAttribute;

namespace Dalronia.Components
{
    internal class PairAttributeParser : AttributeNode
    {
        internal PairAttributeParser(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag) { }

        /// <summary>
        /// Reads two lengths, with an optional comma between them.
        /// </summary>
        private LengthPair ReadPair(FormatTemplate text, ref int position)
        {
            // If either half fails, position rewinds to start, so a caller never sees a
            // half-consumed pair.
            int start = position;
            LengthValue first = ReadNumberOrLength(text, ref position);

            if (first == null)
            {
                position = start;
                return null;
            }

            // With or without a comma, the second read starts where the first one ended.
            text.SkipOptionalSeparator(',', ref position);

            LengthValue second = ReadNumberOrLength(text, ref position);

            if (second == null)
            {
                position = start;
                return null;
            }
            return new LengthPair(first, second);
        }

        public override void Parse(FormatTemplate text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            int position = 0;

            LengthPair pair = ReadPair(text, ref position);

            // A null pair means one of the two lengths could not be read, and ReadPair has already
            // rewound position.
            if (pair == null)
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }

            node.Attributes[this] = pair;
        }
    }
}
