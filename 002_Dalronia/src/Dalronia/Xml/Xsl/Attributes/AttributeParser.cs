using System;  
using System.Xml;

namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class AttributeParser : PropertyAttributeBase
    {
        public AttributeParser(Tag sym, Tag def) : base(sym, def) { }
        /// <summary>
        /// Parses the attribute unless it is inherited or has its default value.
        /// </summary>			
        /// <param name="element">Element that owns the attribute.</param>
        /// <param name="info">Information about attribute presence.</param>
        public override void Parse(AttributeName2 element, XmlNode info, IXmlLineInfo geometer, XmlTree context)
        {
            // Inherited or defaulted values are only flagged as resolved, so ParseValue sees
            // explicit values only.
            if (TryReadInherit(element, info) || IsDefaulted(element, info))
                ApplyFlags(info);
            else
            {
                ParseValue(element, info, geometer, context);
            }
        }
        public override void ApplyFlags(XmlNode into)
        {
            // The OR keeps the other flag bits, and marking twice changes nothing.
            into.Flags |= 2;
        }
    }
}
