/*
 * Strips one leading "#" from the attribute text and passes the rest to the inner attribute, if
 * one is set.
 */
namespace Dalronia.Xml.Attributes
{
	using ParseOptions = Dalronia.Xml.XmlTree;
	using ParseState = Dalronia.Xml.IXmlNode;
	using TextSegment = Dalronia.Xml.ParseContext;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class HashPrefixTrimmer : AttributeBase
    {
        public HashPrefixTrimmer()
        {
        }

        public HashPrefixTrimmer(Tag tag, Tag ownerTag, Dalronia.Xml.ParserContext context)
          : base(tag, ownerTag, context)
        {
        }

        public override void Parse(
          TextSegment segment,
          Dalronia.Xml.ParseState state,
          System.Xml.IXmlLineInfo lineInfo,
          Dalronia.Xml.ParseOptions options)
        {
            string str = segment.ToString(0, segment.Length);
            // Only one "#" is removed, so "##ff" reaches the inner attribute as "#ff", and text
            // without the prefix passes through unchanged.
            if (str.StartsWith("#"))
                str = str.Substring(1);
            if (InnerAttribute == null)
                return;
            // The trimmed text goes into a new segment, while state, line info and options pass
            // through as given.
            InnerAttribute.Parse(TextSegment.Create(str), state, lineInfo, options);
        }
    }
}
