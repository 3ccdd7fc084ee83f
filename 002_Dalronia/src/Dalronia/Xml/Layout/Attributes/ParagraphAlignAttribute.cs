/*
 * Parses paragraph alignment keywords into integer type codes, accepting raw text when no keyword
 * matches. The initial value is start and the attribute is flagged as inherited.
 * GetEffectiveAlignment reduces a parsed code to Start, End or Center, and resolves inside and
 * outside from the cell owner's IsAdjustable flag.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.Attributes
{
  public class ParagraphAlignAttribute: AttributeBase
  {
    #region Declarations
    public new const int Inherit = 0;
    public const int Start = 1;
    public const int Center = 2;
    public const int End = 3;
    public const int Justify = 4;
    public const int Inside = 5;
    public const int Outside = 6;
    public const int Left = 7;
    public const int Right = 8;

    private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
      Inherit, "inherit",
      Start, "start",
      Center, "center",
      End, "end",
      Justify, "justify",
      Inside, "inside",
      Outside, "outside",
      Left, "left",
      Right, "right");
    #endregion
    internal ParagraphAlignAttribute(Tag name, Tag scope): base(name, scope)
    {
      // Until a value is parsed, the initial value is the start keyword's entry from the map.
      InitialValue = values["start"];
      Inherited = true;
    }

    #region IAttribute Members

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
    {
      // Keywords are tried first, then raw text. The value is reported invalid only when both
      // fail.
      if (!TryReadKeyword(context, node, values))
        if (!TryReadRawText(context, node))
          ReportInvalidValue(context, node, lineInfo, tree);
    }
    #endregion
    /// <summary>
    /// Left and Right fold into Start and End. Inside gives Start when cell.Owner.IsAdjustable is
    /// true and End otherwise, and Outside does the reverse. For example, Inside in a
    /// non-adjustable owner yields End. Justify, Inherit and any other type return -1.
    /// </summary>
    static public int GetEffectiveAlignment(IAttribute attribute, CellLayout cell)
    {
      switch (attribute.Type)
      {
        case Start: case Left:
          return Start;
        case End: case Right:
          return End;
        case Center:
          return Center;
        case Inside:
          if (!cell.Owner.IsAdjustable)
            return End;
          return Start;
        case Outside:
          if (!cell.Owner.IsAdjustable)
            return Start;
          return End;
      }
      return -1;
    }
  }
}
