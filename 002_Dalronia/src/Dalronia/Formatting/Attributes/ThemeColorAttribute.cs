/*
 * Parses a theme color name and stores it as one of seventeen integer constants. Any other value
 * is reported through ReportInvalidValue.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;


namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
  public class ThemeColorAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. The keywords are camel case,
    /// such as "followedHyperlink" and "whenNotActive"-style names, so "FollowedHyperlink" is not
    /// listed here.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        Accent1, "accent1",
        Accent2, "accent2",
        Accent3, "accent3",
        Accent4, "accent4",
        Accent5, "accent5",
        Accent6, "accent6",
        Background1, "background1",
        Background2, "background2",
        Dark1, "dark1",
        Dark2, "dark2",
        FollowedHyperlink, "followedHyperlink",
        Hyperlink, "hyperlink",
        Light1, "light1",
        Light2, "light2",
        None, "none",
        Text1, "text1",
        Text2, "text2" });

    /// <summary>
    /// The values run from 0 to 16 in the alphabetical order of the keywords. Example: "dark2" maps
    /// to Dark2, which is 9.
    /// </summary>
    public const int Accent1 = 0;
    public const int Accent2 = 1;
    public const int Accent3 = 2;
    public const int Accent4 = 3;
    public const int Accent5 = 4;
    public const int Accent6 = 5;
    public const int Background1 = 6;
    public const int Background2 = 7;
    public const int Dark1 = 8;
    public const int Dark2 = 9;
    public const int FollowedHyperlink = 10;
    public const int Hyperlink = 11;
    public const int Light1 = 12;
    public const int Light2 = 13;
    /// <summary>
    /// "none" is an ordinary keyword here with the value 14; it is not a default or empty value.
    /// </summary>
    public const int None = 14;
    public const int Text1 = 15;
    public const int Text2 = 16;

    internal ThemeColorAttribute(Tag tag, Tag tag2)
        : base(tag, tag2)
    {
    }

    /// <summary>
    /// ReportInvalidValue runs only when TryReadKeyword returns false for this map.
    /// </summary>
    public override void Parse(ParseContext reader, IXmlNode node, IXmlLineInfo xmlInfo, XmlTree tree)
    {
      if (TryReadKeyword(reader, node, values) == false)
      {
        ReportInvalidValue(reader, node, xmlInfo, tree);
      }
    }
  }
}
