using System.Xml;
using Dalronia.Collections;
using Dalronia.Components;
using Dalronia.Xml;



namespace Dalronia.Formatting.Attributes
{
  public class ReferenceTypeAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Spellings here start with a capital letter, and no constant is 0: Internal is 1 and External
    /// is 2.
    /// </summary>
    private readonly StringKeyDictionary<n1CE3Attribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        External, "External",
        Internal, "Internal" });

    public const int External = 2;
    public const int Internal = 1;

    internal ReferenceTypeAttribute(Tag tag, Tag tag2)
        : base(tag, tag2)
    {
    }

    public override void Parse(ParseContext reader, IXmlNode node, IXmlLineInfo xmlInfo, XmlTree tree)
    {
      if (n2F3A(reader, node, values) == false)
      {
        n2F0C(reader, node, xmlInfo, tree);
      }
    }
  }
}
