/*
 * Parses the CSS caption-side value from five keywords, inherit, top, bottom, left and right,
 * coded 0 to 4 as in the public constants; any other text is reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using CssValue = Dalronia.Xml.IAttribute;
   public class CaptionSideProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
   {
      public const int Inherit = 0;
      public const int Top = 1;
      public const int Bottom = 2;
      public const int Left = 3;
      public const int Right = 4;
      private readonly Dalronia.Collections.StringKeyDictionary<CssValue>  keywords = AttributeFactory.CreateAttributeMap(
         0, "inherit",
         1, "top",
         2, "bottom",
         3, "left",
         4, "right");

      /// <summary>
      /// DefaultValue is not overridden here, so the base class's default applies.
      /// </summary>
      internal CaptionSideProperty(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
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
