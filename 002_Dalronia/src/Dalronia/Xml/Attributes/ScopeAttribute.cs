/*
 * Parses a scope attribute by matching its text against two named codes, local (1) and global (2),
 * and reports an invalid value through the loader when ParseEnum does not accept it.
 */
namespace Dalronia.Xml.Attributes
{
	using ParseSink = Dalronia.Xml.XmlTree;
	using ParseState = Dalronia.Xml.IXmlNode;
    class ScopeAttribute : Dalronia.Xml.n337C.Attributes.TagAttribute
    {
        public const int Local = 1;

        public const int Global = 2;

        readonly Collections.OptionMap<AttributeValue> enumList = OptionMapBuilder.New(
            Local,  "local", 
            Global, "global");

        public ScopeAttribute()
        { }

        internal ScopeAttribute(Tag tag, Tag firstTag)
            : base(tag, firstTag)
        { }

        public override void Parse(ParseContext declaration, ParseState parser, System.Xml.IXmlLineInfo lineInfo, ParseSink loader)
        {
            // The line info is passed along so the report can give the attribute's position.
            if (!this.ParseEnum(declaration, parser, enumList))
                this.ReportInvalidValue(declaration, parser, lineInfo, loader);
        }
    }
}
