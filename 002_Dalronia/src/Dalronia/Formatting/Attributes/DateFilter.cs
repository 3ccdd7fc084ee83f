/*
 * Parses relative date-filter attribute values such as today, lastWeek or nextMonth, mapping ten
 * camel-case names to the constants 0 to 9 and leaving anything else to the inherited compile.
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

    public class DateFilter: EnumAttributeBase
    {
        /// <summary>
        /// The constants are numbered in alphabetical order of their names, with Last7Days first
        /// and Yesterday last.
        /// </summary>
        public const int Last7Days = 0;
        public const int LastMonth = 1;
        public const int LastWeek = 2;
        public const int NextMonth = 3;
        public const int NextWeek = 4;
        public const int ThisMonth = 5;
        public const int ThisWeek = 6;
        public const int Today = 7;
        public const int Tomorrow = 8;
        public const int Yesterday = 9;
        /// <summary>
        /// Each pair lists the value before its name, so "last7Days" yields Last7Days (0) and
        /// "yesterday" yields 9.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Last7Days,"last7Days",
            LastMonth,"lastMonth",
            LastWeek,"lastWeek",
            NextMonth,"nextMonth",
            NextWeek,"nextWeek",
            ThisMonth,"thisMonth",
            ThisWeek,"thisWeek",
            Today,"today",
            Tomorrow,"tomorrow",
            Yesterday,"yesterday"
        });

        internal DateFilter(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // When the map pass returns false, the node goes to the base class's own compile.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
