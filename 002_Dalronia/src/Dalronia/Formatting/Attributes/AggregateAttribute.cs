/*
 * Parses an attribute value that names one of ten aggregate keywords into an int code. The values
 * map pairs each public constant with its keyword through AttributeFactory.CreateAttributeMap.
 * Parse gives that map to the inherited TryReadKeyword and falls back to ReportInvalidValue when
 * it returns false.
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
	using IAttribute = Dalronia.Xml.IAttribute;
    public class AggregateAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Codes run 0 to 9 in the alphabetical order of the keywords. As const fields they are
        /// copied into any code compiled against them, so renumbering needs those callers rebuilt.
        /// </summary>
        public const int Average = 0;
        public const int Count = 1;
        public const int CountNums = 2;
        public const int Custom = 3;
        public const int Max = 4;
        public const int Min = 5;
        public const int None = 6;
        public const int StdDev = 7;
        public const int Sum = 8;
        public const int Var = 9;

        /// <summary>
        /// Keys must match exactly, including camel case such as "countNums" and "stdDev". A
        /// different spelling falls to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Average, "average",
                Count, "count",
                CountNums, "countNums",
                Custom, "custom",
                Max, "max",
                Min, "min",
                None, "none",
                StdDev, "stdDev",
                Sum, "sum",
                Var, "var");

        /// <summary>
        /// Internal, so only this assembly can build the parser; both tags go unchanged to the
        /// base.
        /// </summary>
        internal AggregateAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match is passed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
