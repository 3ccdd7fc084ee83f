/*
 * Reads the attribute's whole text, drops one leading "#", and hands the remainder to n80EF as a
 * new CompositeFormat with the same node, line info and tree.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.Xml.Attributes4
{
	using CompositeFormat = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
    internal class IdAttribute : ValueAttribute
    {
        public IdAttribute()
        {
        }

        public IdAttribute(Tag ownerTag, Tag targetTag, AttributeName attributeName)
            : base(ownerTag, targetTag, attributeName)
        {
        }

        public override void Parse(CompositeFormat format, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            string value = format.ToString(0, format.Length);
            // Only one "#" is removed, so "##a" becomes "#a" and a lone "#" becomes an empty
            // string.
            if (value.StartsWith("#"))
                value = value.Substring(1);
            // If n80EF is null, the value is computed and then dropped.
            if (n80EF != null)
                n80EF.Parse(CompositeFormat.Create(value), node, lineInfo, tree);
        }
    }
}
