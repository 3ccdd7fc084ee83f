using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
    /// <summary>
    /// Specifies the scope a setting applies to: all, asst, doc, node, nonAsst, nonNorm, norm, parTrans, pres or sibTrans.
    /// </summary>
    internal class NodeScopeAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Corresponds to the "all" value.
        /// </summary>
        public const int All = 0;

        /// <summary>
        /// Corresponds to the "asst" value.
        /// </summary>
        public const int Assistive = 1;

        /// <summary>
        /// Corresponds to the "doc" value.
        /// </summary>
        public const int Document = 2;

        /// <summary>
        /// Corresponds to the "node" value.
        /// </summary>
        public const int Node = 3;

        /// <summary>
        /// Corresponds to the "nonAsst" value.
        /// </summary>
        public const int NonAssistive = 4;

        /// <summary>
        /// Corresponds to the "nonNorm" value.
        /// </summary>
        public const int NonNormal = 5;

        /// <summary>
        /// Corresponds to the "norm" value.
        /// </summary>
        public const int Normal = 6;

        /// <summary>
        /// Corresponds to the "parTrans" value.
        /// </summary>
        public const int ParagraphTranslation = 7;

        /// <summary>
        /// Corresponds to the "pres" value.
        /// </summary>
        public const int Preserve = 8;

        /// <summary>
        /// Corresponds to the "sibTrans" value.
        /// </summary>
        public const int SiblingTranslation = 9;

        /// <summary>
        /// Initializes a new instance of the NodeScopeAttribute class.
        /// </summary>
        public NodeScopeAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NodeScopeAttribute class with the specified tags.
        /// </summary>
        internal NodeScopeAttribute(Tag comment, Tag xmlnsComment) : base(comment, xmlnsComment)
        {
        }

        /// <summary>
        /// Sets the value of the current NodeScopeAttribute instance in accordance with the contents of the XML attribute.
        /// </summary>
        /// <param name="parser">Parser context the value is read from.</param>
        /// <param name="value">Current XML node.</param>
        /// <param name="lineInfo">Obtains the current position in a file.</param>
        /// <param name="context">Context information for the NodeScopeAttribute instance.</param>
        public override void Parse(ParserContext parser, Dalronia.Xml.XmlNode value, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
        {
            // A value that matches none of the keywords in ScopeValues is not rejected here. It
            // goes to ParseAnyAttribute, so markup outside the fixed set is still parsed.
            // ParseEnumeration gets neither lineInfo nor context; only the fallback does.
            // ScopeValues pairs each number with its keyword, and those numbers equal the
            // constants above (0 for "all" up to 9 for "sibTrans"), so adding or reordering a
            // keyword means changing both in step.
            if (!this.ParseEnumeration(parser, value, ScopeValues))
                this.ParseAnyAttribute(parser, value, lineInfo, context);
        }

        /// <summary>
        /// An array of valid attribute values and corresponding values of a current enumeration member.
        /// </summary>
        public static readonly ChoiceCollection<IAttribute> ScopeValues = AttributeName.n2FE6(new object[] { 0, "all", 1, "asst", 2, "doc", 3, "node", 4, "nonAsst", 5, "nonNorm", 6, "norm", 7, "parTrans", 8, "pres", 9, "sibTrans" });
    }
}
