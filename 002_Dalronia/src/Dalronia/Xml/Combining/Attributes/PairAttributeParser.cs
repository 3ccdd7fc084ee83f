/*
 * Parses attribute text into key/value token pairs: one parser accepts a single pair, the other a
 * sequence of pairs. Both read two tokens through ReadToken with a comma skip between them, and
 * rewind the read position when a pair is incomplete. Each then either stores its result in the
 * element's attribute table, keyed by the parser itself, or reports an invalid value.
 */
using System;

namespace Dalronia.Xml.Combining.Attributes
{
	using ParseErrorSink = Dalronia.Xml.XmlTree;
	using AttributeNode = Dalronia.Xml.IXmlNode;
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class PairAttributeParser : AttributeParserBase
    {
        public PairAttributeParser()
        { }

        internal PairAttributeParser(Tag patternTag, Tag exceptionTag) : base(patternTag, exceptionTag) { }

        /// <summary>
        /// Reads the key, then the value. On success start ends after the value; if either token is
        /// missing, start is restored to its entry value, so the caller sees no partial
        /// consumption.
        /// </summary>
        private AttributePair ParsePair(ParseContext src, ref Int32 start)
        {
            Int32 pos = start;
            Dalronia.Xml.Attributes.AttributeToken key = ReadToken(src, ref start);
            if (key == null)
            {
                start = pos;
                return null;
            }
            src.SkipSeparator(',', ref start);
            Dalronia.Xml.Attributes.AttributeToken value = ReadToken(src, ref start);
            if (value == null)
            {
                start = pos;
                return null;
            }
            return new AttributePair(key, value);
        }

        public override void Parse(ParseContext src, Dalronia.Xml.AttributeNode elementInfo,
                                   System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseErrorSink dest)
        {
            // Parsing begins at offset 0 of src.
            Int32 start = 0;
            AttributePair v = ParsePair(src, ref start);
            if (v == null)
            {
                ReportInvalidValue(src, elementInfo, lineInfo, dest);
                return;
            }
            // The parser instance is the table key, so each parser owns one slot, and a repeated
            // parse overwrites it.
            elementInfo.Attributes[this] = v;
        }
    }

    internal class ListAttributeParser : AttributeParserBase
    {
        public ListAttributeParser()
        { }

        internal ListAttributeParser(Tag patternTag, Tag exceptionTag) : base(patternTag, exceptionTag) { }

        /// <summary>
        /// Same steps as PairAttributeParser.ParsePair, including restoring start when either token
        /// is missing.
        /// </summary>
        private AttributePair ParsePair(ParseContext src, ref Int32 start)
        {
            Int32 pos = start;
            Dalronia.Xml.Attributes.AttributeToken key = ReadToken(src, ref start);
            if (key == null)
            {
                start = pos;
                return null;
            }
            src.SkipSeparator(',', ref start);
            Dalronia.Xml.Attributes.AttributeToken value = ReadToken(src, ref start);
            if (value == null)
            {
                start = pos;
                return null;
            }
            return new AttributePair(key, value);
        }

        public override void Parse(ParseContext src, Dalronia.Xml.AttributeNode elementInfo,
                                   System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseErrorSink dest)
        {
            Int32 start = 0;
            AttributePair pair;
            Dalronia.Xml.Attributes.PairListAttribute pairs = new Dalronia.Xml.Attributes.PairListAttribute();
            // Each pair must be preceded by a successful SkipSeparator. Reading stops at the first
            // pair that fails, keeping the pairs already read.
            while (src.SkipSeparator(',', ref start))
            {
                if ((pair = ParsePair(src, ref start)) == null)
                    break;
                pairs.Items.Add(pair);
            }
            // No complete pair, for example a key with no value token, is reported as invalid and
            // nothing is stored.
            if (pairs.Items.Count == 0)
            {
                ReportInvalidValue(src, elementInfo, lineInfo, dest);
                return;
            }
            elementInfo.Attributes[this] = pairs;
        }
    }
}
