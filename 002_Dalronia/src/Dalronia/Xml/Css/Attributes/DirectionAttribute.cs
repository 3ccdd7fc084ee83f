/*
 * Parses the CSS direction value, inherit, ltr or rtl, coded 0, 1 and 2 as the public constants,
 * and reports any other text as invalid. It keeps the base class's default.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class DirectionAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Ltr = 1;
      public const int Rtl = 2;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue> keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "ltr",
         2, "rtl");

      public DirectionAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
      {
      }

      public override void Parse(ParseContext context,
         IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo,
         XmlTree aparms)
      {
         if (!TryReadKeyword(context, node, keywords))
         {
            ReportInvalidValue(context, node, lineInfo, aparms);
         }
      }
   }
}
