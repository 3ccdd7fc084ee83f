/*
 * Parses a scope attribute whose value must be one of ten short keywords held in ScopeNames, each
 * paired with a numeric code equal to one of the public constants. Parse checks the value against
 * that table and reports an invalid value when no keyword is read.
 */
using System.Xml;
using System.ComponentModel.Design;
using System.Drawing.Design;

using Dalronia.Xml;
using Dalronia.Collections;
using System.Windows.Forms.Design;


namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class ScopeAttribute2 : EnumAttributeBase
    {
        /// <summary>
        /// Each constant matches the number paired with a keyword in ScopeNames, so All = 0 goes
        /// with "all" and Assert = 1 with "asst".
        /// </summary>
        public const int All = 0;
        public const int Assert = 1;
        public const int Document = 2;
        public const int Node = 3;
        public const int NonAssert = 4;
        public const int NonNormal = 5;
        public const int Normal = 6;
        public const int ParentTransparent = 7;
        public const int Presentation = 8;
        public const int SiblingTransparent = 9;

        internal ScopeAttribute2(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {

        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // ReportInvalidValue runs only when TryReadKeyword returns false for the ScopeNames
            // table.
            if (!TryReadKeyword(context, node, ScopeNames))
                ReportInvalidValue(context, node, lineInfo, tree);
        }

        /// <summary>
        /// Pairs are number then keyword, ten in all, and the table is keyed by the keyword
        /// strings.
        /// </summary>
        public static readonly StringKeyDictionary<IAttribute> ScopeNames = AttributeFactory.CreateAttributesUnordered(new object[] {
            0, "all",
            1, "asst",
            2, "doc",
            3, "node",
            4, "nonAsst",
            5, "nonNorm",
            6, "norm",
            7, "parTrans",
            8, "pres",
            9, "sibTrans"
        });
    }
}
