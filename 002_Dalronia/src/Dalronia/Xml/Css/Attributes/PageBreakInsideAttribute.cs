/*
 * Parses the CSS page-break-inside value, inherit, auto or avoid, coded 0 to 2, and on a valid
 * keyword marks the node through ApplyFlags.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class PageBreakInsideAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Auto = 1;
      public const int Avoid = 2;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue> keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "auto",
         2, "avoid");

      public PageBreakInsideAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
      {
      }

      public override void Parse(ParseContext context,
         IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo,
         XmlTree aparms)
      {
         if (!TryReadKeyword(context, node, keywords))
         {
            ReportInvalidValue(context, node, lineInfo, aparms);
            // Invalid input returns before ApplyFlags, so the node gets no flag.
            return;
         }
         ApplyFlags(node);
      }

      public override void ApplyFlags(IXmlNode node)
      {
         // Sets bit 0x20 in the node's Depth and leaves the other bits as they were; repeating the
         // call changes nothing further.
         node.Depth |= 0x20;
      }
   }
}
