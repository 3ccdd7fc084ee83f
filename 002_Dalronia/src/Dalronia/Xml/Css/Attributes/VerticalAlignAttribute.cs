namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Represents the alignment attribute specification.
    /// </summary>
    public class VerticalAlignAttribute : ValueListProperty
    {
        /// <summary>
        /// Unspecified.
        /// </summary>
        public const int Unspecified = 0;
        /// <summary>
        /// Baseline.
        /// </summary>
        public const int Baseline = 1;
        /// <summary>
        /// Middle.
        /// </summary>
        public const int Middle = 2;
        /// <summary>
        /// Sub.
        /// </summary>
        public const int Sub = 3;
        /// <summary>
        /// Super.
        /// </summary>
        public const int Super = 4;
        /// <summary>
        /// Text-top.
        /// </summary>
        public const int TextTop = 5;
        /// <summary>
        /// Text-bottom.
        /// </summary>
        public const int TextBottom = 6;
        /// <summary>
        /// Top.
        /// </summary>
        public const int Top = 7;
        /// <summary>
        /// Bottom.
        /// </summary>
        public const int Bottom = 8;
        /// <summary>
        /// Central.
        /// </summary>
        public const int Central = 9;
        /// <summary>
        /// Use-script.
        /// </summary>
        public const int UseScript = 10;

        /// <summary>
        /// Top.
        /// </summary>
        public readonly AttributeValue TopAttribute;
        /// <summary>
        /// Middle.
        /// </summary>
        public readonly AttributeValue MiddleAttribute;
        /// <summary>
        /// Bottom.
        /// </summary>
        public readonly AttributeValue BottomAttribute;

        private readonly Dalronia.Xml.Collections.KeywordValueCollection keywords = new Dalronia.Xml.Collections.KeywordValueCollection();

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        /// <param name="tag">name of tag to associate with atribute.</param>
        /// <param name="element">element for which attribute is defined.</param>
        public VerticalAlignAttribute(Tag tag, Tag element) : base(tag, element, false, KeywordMode.AlignmentBaseline) {
            DefaultValue = keywords.Add("baseline", 1);
            // Only the middle, top and bottom entries are kept as fields, so callers can compare a
            // parsed value against them.
            MiddleAttribute = keywords.Add("middle", 2);
            keywords.Add("sub", 3);
            keywords.Add("super", 4);
            keywords.Add("text-top", 5);
            keywords.Add("text-bottom", 6);
            TopAttribute = keywords.Add("top", 7);
            BottomAttribute = keywords.Add("bottom", 8);
            keywords.Add("central", 9);
            // The codes passed here must match the public constants, since a parsed keyword
            // carries this number.
            keywords.Add("use-script", UseScript);
        }

        /// <summary>
        /// Reads value from element and validates it.
        /// </summary>
        /// <param name="context">attribute lexer</param>
        /// <param name="start">start position of value</param>
        /// <param name="end">end position of value</param>
        /// <param name="inBraces">value in braces expected</param>
        /// <param name="node">element scope acceptor</param>
        /// <param name="value">if succeeded parameter receives the instance of read value; otherwise null</param>
        protected internal override bool Read(ParseContext context, ref int start, ref int end, bool inBraces, ElementNode node, out AttributeValue value) {
            // Keywords are tried first; only text that is not a known keyword is read as a length.
            return ReadKeyword(context, ref start, ref end, inBraces, out value, keywords) || ReadLengthValue(context, ref start, ref end, inBraces, out value);
        }
    }
}
