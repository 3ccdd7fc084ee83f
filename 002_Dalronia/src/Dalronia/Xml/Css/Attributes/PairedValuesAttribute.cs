/*
 * Parses a value made of two parts, each read by its own CompoundReader, accepting them in either
 * order and always storing them as [first reader's value, second reader's value]. TryReadInherit
 * handles inherit. Other text is stored only when both parts are read and nothing but whitespace
 * follows.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class PairedValuesAttribute : CssAttributeParser {
        private readonly CompoundReader[] readers;

        internal PairedValuesAttribute(Tag tag, Tag parentTag, params CompoundReader[] readers)
            : base(tag, parentTag) {
            this.readers = readers;
        }

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (TryReadInherit(input, node)) {
                return;
            }

            int i = 0;
            int j = -1;
            ListAttribute r =
                new ListAttribute(2, input);

            AttributeValue o = readers[0].Read(input, ref i, ref j, node);
            AttributeValue a = readers[1].Read(input, ref i, ref j, node);
            // Retrying reader 0 after reader 1 is what allows the reversed order: if the first
            // token suits only reader 1, reader 0 gets the second token here.
            o ??= readers[0].Read(input, ref i, ref j, node);
            if (o == null || a == null) {
                ReportInvalidValue(input, node, lineInfo, log);
                return;
            }

            r.Items.Add(o);
            r.Items.Add(a);

            if (!input.SkipWhitespace(ref i)) {
                node.Attributes[this] = r;
                return;
            }
            ReportInvalidValue(input, node, lineInfo, log);
        }
    }
}
