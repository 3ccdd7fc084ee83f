/*
 * Parses an alignment attribute by matching its text against a table of four named integer codes,
 * and reports an invalid value when ParseEnum does not accept it; DefaultValue is taken from the
 * same table through the "left" name.
 */
namespace Dalronia.Xml.Attributes
{
	using ParseSink = Dalronia.Xml.XmlTree;
	using ParseState = Dalronia.Xml.IXmlNode;
    class AlignAttribute : Dalronia.Xml.n337C.Attributes.TagAttribute
    {
        public const int Left = 1;

        public const int Right = 2;

        public const int LeftOverlap = 3;

        public const int RightOverlap = 4;

        /// <summary>
        /// Pairs each code with its lowercase name; Parse matches against these names, and
        /// DefaultValue looks up an entry by one of them.
        /// </summary>
        readonly Collections.OptionMap<AttributeValue> enumList = OptionMapBuilder.New(
            Left,         "left",
            Right,        "right",
            LeftOverlap,  "leftoverlap",
            RightOverlap, "rightoverlap");

        public AlignAttribute()
        { }

        internal AlignAttribute(Tag tag, Tag firstTag)
            : base(tag, firstTag)
        { }

        public override void Parse(ParseContext declaration, ParseState parser, System.Xml.IXmlLineInfo lineInfo, ParseSink loader)
        {
            if(!this.ParseEnum(declaration, parser, enumList))
                this.ReportInvalidValue(declaration, parser, lineInfo, loader);
        }

        protected override AttributeValue DefaultValue
        {
            get
            {
                return enumList["left"];
            }
        }
    }
}
