/*
 * Checks an attribute during XML parsing. When n73C7 returns true for the context and node, Parse
 * stops without reporting anything. Otherwise it hands the node, line info and tree to
 * ReportInvalidValue.
 */
using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
    /// <summary>
    /// XmlAttributeNode is a local alias for CssAttributeParser, which is the real base class here.
    /// </summary>
    internal class FormCheckedAttributeParser : XmlAttributeNode
    {
        public FormCheckedAttributeParser()
        {

        }

        internal FormCheckedAttributeParser(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {

        }

#region XmlAttributeNode Members

        override public void Parse(
            CompositeFormat context,
            Dalronia.Xml.IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo,
            Dalronia.Xml.XmlTree tree)
        {
            // Only the context and node go to this check, so lineInfo and tree are used only when
            // reporting a failure.
            if (n73C7(context, node))
                return;

            ReportInvalidValue(context, node, lineInfo, tree);
        }
#endregion
    }
}
