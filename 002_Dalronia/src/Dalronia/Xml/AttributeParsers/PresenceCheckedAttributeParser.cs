/*
 * Mirrors the form-checked parser but gates on n5084 instead. A true result ends Parse silently,
 * and anything else is passed, with its line info and tree, to ReportInvalidValue.
 */
using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
    internal class PresenceCheckedAttributeParser : XmlAttributeNode
    {
        public PresenceCheckedAttributeParser()
        {

        }

        internal PresenceCheckedAttributeParser(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {

        }

#region XmlAttributeNode Members

        /// <summary>
        /// CompositeFormat is a local alias for ParseContext, not a string-formatting type.
        /// </summary>
        override public void Parse(
            CompositeFormat context,
            Dalronia.Xml.IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo,
            Dalronia.Xml.XmlTree tree)
        {
            if (n5084(context, node))
                return;

            // This runs whenever n5084 returns false, so every failed check leads to exactly one
            // report.
            ReportInvalidValue(context, node, lineInfo, tree);
        }
#endregion
    }
}
