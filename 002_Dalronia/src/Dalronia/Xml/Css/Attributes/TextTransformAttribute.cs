/*
 * Parses the CSS text-transform value from five keywords, coded 0 to 4 as the public constants,
 * with none as the default. The property reports itself as inherited, and a valid keyword sets a
 * flag bit on the node.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class TextTransformAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Capitalize = 1;
      public const int Uppercase = 2;
      public const int Lowercase = 3;
      public const int None = 4;
      /// <summary>
      /// Assigned only in the constructor, to the map's entry for none.
      /// </summary>
      private CssValue defaultValue;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue> keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "capitalize",
         2, "uppercase",
         3, "lowercase",
         4, "none");

      public TextTransformAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
      {
         defaultValue = keywords["none"];
      }

      public override bool Inherited
      {
         get
         {
            // Always true, unlike the other parsers shown here, which keep the base class's
            // Inherited.
            return true;
         }
      }

      protected override CssValue DefaultValue
      {
         get
         {
            return defaultValue;
         }
      }

      public override void Parse(ParseContext context,
         IXmlNode node, global::System.Xml.IXmlLineInfo lineInfo,
         XmlTree aparms)
      {
         if (!TryReadKeyword(context, node, keywords))
         {
            ReportInvalidValue(context, node, lineInfo, aparms);
            return;
         }
         ApplyFlags(node);
      }

      public override void ApplyFlags(IXmlNode node)
      {
         // ORs in bit 0x4 and keeps the other bits; Parse calls this only after a valid keyword.
         node.Depth |= 0x4;
      }
   }
}
