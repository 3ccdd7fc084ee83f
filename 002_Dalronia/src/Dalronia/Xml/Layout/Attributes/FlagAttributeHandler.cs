
/*
 * Parses an attribute that accepts inherit or a number and, when either reads, marks the node by
 * setting a bit in its Depth.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class FlagAttributeHandler :
      AttributeBase
    {
      public FlagAttributeHandler(Tag primaryTag, Tag secondaryTag)
        : base(primaryTag, secondaryTag)
      {
      }
      public override void Parse(XmlContext value, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo tree)
      {
        // The number is tried only if inherit fails; if both fail the value is reported and no
        // flag is set.
        if (!this.TryReadInherit(value, node) && !this.TryReadNumber(value, node))
          this.ReportInvalidValue(value, node, lineInfo, tree);
        else
          this.ApplyFlags(node);
      }

      public override void ApplyFlags(XmlNode2 node)
      {
        // The bitwise OR keeps any bits already set, so repeated calls change nothing further.
        node.Depth |= 8;
      }
    }
}
