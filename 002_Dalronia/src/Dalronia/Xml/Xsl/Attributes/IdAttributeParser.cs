/*
 * Parses an id attribute: a trimmed, non-empty value is stored on the node as a string attribute
 * and registered in the tree's id map, and a duplicate only logs a warning.
 */
using System;
using System.Xml;

namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class IdAttributeParser : PropertyAttributeBase
    {
        internal IdAttributeParser(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(AttributeName2 value, XmlNode node, IXmlLineInfo lineInfo, XmlTree context)
        {
            value = value.Trim();

            // An empty or whitespace-only value leaves the node unchanged and logs nothing.
            if (value.Length > 0)
            {
                String name = value.ToString();

                // The first element to claim an id keeps it; a later duplicate is warned about and
                // gets no attribute, so the map and attributes stay consistent.
                if (context.Ids.ContainsKey(name))
                {
                    context.Log.Warning(node.EventKind, "Element with given id already exists.", node, lineInfo, value, this);
                    return;
                }
                node.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(name);
                context.Ids.Add(name, node);
            }

        }
    }
}
