using System;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes {
/// <summary>
/// Only one name is accepted, "typeAny" with code 0.
/// </summary>
public class TypeFilterAttribute : EnumAttributeBase {
  public const Int32 TypeAny = 0;

  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "typeAny"});

  internal TypeFilterAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  /// <summary>
  /// Any text other than "typeAny" goes to ParseUnmatched.
  /// </summary>
  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ParseUnmatched(note, element, line, home);
  }
}
}
