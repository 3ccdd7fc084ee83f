namespace Dalronia.Formatting.Attributes
{
    using System.Xml;
    using Dalronia.Xml;
    using Dalronia.n2738;

    public class LaxAttributeParser : AttributeParserBase
    {
        internal LaxAttributeParser(Tag _element, Tag _attribute)
            : base(_element, _attribute)
        {
        }

        public override void Parse(ParseContext _reportContext, IXmlNode node, IXmlLineInfo info, XmlTree _expressionProcessor)
        {
            // No number read is tried here; anything not accepted as text goes to the fallback,
            // with the node's line info.
            if (this.TryReadAnyText(_reportContext, node) != true)
            {
                this.ParseFallback(_reportContext, node, info, _expressionProcessor);
            }
        }
    }
}
