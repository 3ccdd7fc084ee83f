/*
 * Turns an attribute's text into number pairs and stores the result in node.Attributes, keyed by
 * the attribute object itself. PairAttribute reads one pair at the start of the text, and
 * PairListAttribute reads a run of pairs into a ListAttribute. Both read each pair with the same
 * ParsePair logic. When no pair can be read, both fall back to ParseScalar.
 */
using System;
using System.Xml;
using System.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Charting.Attributes
{
    internal class PairAttribute : XmlAttributeNode
    {
        public PairAttribute()
        {
        }
        internal PairAttribute(Tag longTag, Tag shortTag)
            : base(longTag, shortTag)
        {
        }
        /// <summary>
        /// Reads two numbers with ParseNumber into a PointAttribute. If either number is missing,
        /// it resets position to its starting value and returns null, so a failed attempt advances
        /// nothing.
        /// </summary>
        private PointAttribute ParsePair(CompositeFormat format, ref System.Int32 position)
        {
            System.Int32 iBeg = position;
            NumberAttribute attrPlacement = ParseNumber(format, ref position);
            if (attrPlacement == null)
            {
                position = iBeg;
                return null;
            }
            // The result of SkipChar is ignored here, so whatever SkipChar reports does not stop
            // the second number from being read.
            format.SkipChar(',', ref position);
            NumberAttribute attrSize = ParseNumber(format, ref position);
            if (attrSize == null)
            {
                position = iBeg;
                return null;
            }
            return new PointAttribute(attrPlacement, attrSize);
        }
        public override void Parse(CompositeFormat format, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            System.Int32 iBeg = 0;
            PointAttribute att = ParsePair(format, ref iBeg);
            // If the text does not start with a pair, ParseScalar handles the whole value instead.
            if (att == null) { ParseScalar(format, node, lineInfo, tree); return; }
            node.Attributes[this] = att;
        }
    }
    internal class PairListAttribute : XmlAttributeNode
    {
        public PairListAttribute()
        {
        }
        internal PairListAttribute(Tag longTag, Tag shortTag)
            : base(longTag, shortTag)
        {
        }
        private PointAttribute ParsePair(CompositeFormat format, ref System.Int32 position)
        {
            System.Int32 iBeg = position;
            NumberAttribute attrPlacement = ParseNumber(format, ref position);
            if (attrPlacement == null)
            {
                position = iBeg;
                return null;
            }
            format.SkipChar(',', ref position);
            NumberAttribute attrSize = ParseNumber(format, ref position);
            if (attrSize == null)
            {
                position = iBeg;
                return null;
            }
            return new PointAttribute(attrPlacement, attrSize);
        }
        public override void Parse(CompositeFormat format, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            System.Int32 iBeg = 0;
            PointAttribute o;
            ListAttribute listAttrs = new ListAttribute();
            // Each pair is read only after a SkipChar(',') call reports true, and the loop ends on
            // the first false result or the first failed pair.
            while (format.SkipChar(',', ref iBeg))
            {
                if ((o = ParsePair(format, ref iBeg)) == null) { break; }
                listAttrs.Items.Add(o);
            }
            // The scalar fallback happens only when no pair was read at all. Pairs read before a
            // failure are kept, and the rest of the text is ignored.
            if (listAttrs.Items.Count == 0) { ParseScalar(format, node, lineInfo, tree); return; }
            node.Attributes[this] = listAttrs;
        }
    }
}
