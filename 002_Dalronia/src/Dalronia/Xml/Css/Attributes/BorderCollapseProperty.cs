/*
 * Parses the CSS border-collapse value: the keywords inherit, collapse and separate, stored as
 * codes 0, 1 and 2 to match the public constants, with separate as the default.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class BorderCollapseProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Collapse = 1;
      public const int Separate = 2;
      private readonly CssValue defaultValue;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue>  keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "collapse",
         2, "separate");

      internal BorderCollapseProperty(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
      {
         // The default comes from the keyword map, so it is the same value object that a parsed
         // separate yields.
         defaultValue = keywords["separate"];
      }

      public override void Parse(ParseContext context,
         IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo,
         XmlTree aparms)
      {
         // Text that is not one of the three keywords is reported as invalid.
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
