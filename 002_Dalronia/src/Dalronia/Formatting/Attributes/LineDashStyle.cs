/*
 * Parses line dash-style attribute values, mapping eleven short names such as dash, lgDashDot and
 * sysDot to the constants 0 to 10, with the inherited compile as fallback for nodes the map pass
 * rejects.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
using AttributeMap=Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute>;

    public class LineDashStyle: EnumAttributeBase
    {
        public const int Dash = 0;
        public const int DashDot = 1;
        public const int Dot = 2;
        /// <summary>
        /// The Long and System constants map to names with the short prefixes "lg" and "sys", so
        /// LongDash maps to "lgDash" and SystemDot to "sysDot".
        /// </summary>
        public const int LongDash = 3;
        public const int LongDashDot = 4;
        public const int LongDashDotDot = 5;
        public const int Solid = 6;
        public const int SystemDash = 7;
        public const int SystemDashDot = 8;
        public const int SystemDashDotDot = 9;
        public const int SystemDot = 10;
        /// <summary>
        /// Pairs run value then name, so keep the constants and this table in step when adding a
        /// style.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Dash,"dash",
            DashDot,"dashDot",
            Dot,"dot",
            LongDash,"lgDash",
            LongDashDot,"lgDashDot",
            LongDashDotDot,"lgDashDotDot",
            Solid,"solid",
            SystemDash,"sysDash",
            SystemDashDot,"sysDashDot",
            SystemDashDotDot,"sysDashDotDot",
            SystemDot,"sysDot"
        });

        internal LineDashStyle(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If CompileAttributes returns false, the node is passed on to CompileAttribute.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
