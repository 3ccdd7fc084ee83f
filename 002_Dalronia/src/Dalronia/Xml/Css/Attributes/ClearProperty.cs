/*
 * Parses the CSS clear value from the keywords inherit, left, right, both and none, coded 0 to 4
 * like the public constants, and reports any other text as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class ClearProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Left = 1;
      public const int Right = 2;
      public const int Both = 3;
      public const int None = 4;
      private readonly CssValue defaultValue;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue>  keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "left",
         2, "right",
         3, "both",
         4, "none");

      internal ClearProperty(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
      {
         // The default is taken from the same map, so it is the very value object that a parsed
         // none yields.
         defaultValue = keywords["none"];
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

      protected override CssValue DefaultValue
      {
         get
         {
            return defaultValue;
         }
      }
   }
}
