/*
 * Three CSS-style attribute parsers that each map keyword names to integer codes and either store
 * the value read for a node or report an invalid value. Each builds its map through
 * AttributeFactory.CreateAttributeMap from alternating code and name pairs. The vertical and
 * horizontal parsers also supply a default value from their own maps.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.ValueParsers {
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
  /// <summary>
  /// Вертикальное выравнивание ячейки исходя из выравнивания в строке.
  /// </summary>
  class VerticalAlignmentAttribute : CssAttributeParser {
    /// <summary>
    /// Codes 1 to 5 are paired with the keyword names in the map below, so a code and its name must
    /// stay together there.
    /// </summary>
    public const int Top = 1;
    public const int Bottom = 2;
    public const int Center = 3;
    public const int Baseline = 4;
    public const int Axis = 5;

    private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(
      Top, "top", Bottom, "bottom", Center, "center", Baseline, "baseline", Axis, "axis"
    );

    public VerticalAlignmentAttribute() { }

    public VerticalAlignmentAttribute(Tag ownerTag, Tag attributeTag) : base(ownerTag, attributeTag) { }

    /// <summary>
    /// Reading starts at position 0, and ReadKeyedList advances pos past what it consumed. The
    /// value is stored only when SkipWhitespace from that position returns false; otherwise the
    /// value is reported as invalid.
    /// </summary>
    public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      int pos = 0;
      var attr = ReadKeyedList(input, ref pos, node, keywords);
      if (!input.SkipWhitespace(ref pos))
        node.Attributes[this] = (KeywordAttribute)attr;
      else
        ReportInvalidValue(input, node, lineInfo, tree);
    }

    protected override KeywordAttribute DefaultValue {
      get {
     // The default is fetched by name, so it depends on "baseline" staying a key in the map.
     return keywords["baseline"];
      }
    }
  }

	/// <summary>
	/// Scope has no DefaultValue override, so it keeps whatever CssAttributeParser provides.
	/// </summary>
	class ScopeAttribute : CssAttributeParser {
    public const int Local = 1;
    public const int Global = 2;

    private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(
      Local, "local", Global, "global"
    );

    public ScopeAttribute() { }

    internal ScopeAttribute(Tag ownerTag, Tag attributeTag) : base(ownerTag, attributeTag) { }

    public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      // Nothing is stored here directly; the value is left to TryReadKeyword, and a false result
      // is reported as invalid.
      if (!TryReadKeyword(input, node, keywords))
        ReportInvalidValue(input, node, lineInfo, tree);
    }
  }

  /// <summary>
  /// Горизонтальное выравнивание ячейки исходя из выравнивания в строке.
  /// </summary>
  class HorizontalAlignmentAttribute: CssAttributeParser {
    public const int Left = 1;
    public const int Right = 2;
    public const int LeftOverlap = 3;
    public const int RightOverlap = 4;

    private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(
      Left, "left", Right, "right", LeftOverlap, "leftoverlap", RightOverlap, "rightoverlap"
    );

    public HorizontalAlignmentAttribute() { }

    internal HorizontalAlignmentAttribute(Tag ownerTag, Tag attributeTag) : base(ownerTag, attributeTag) { }

    public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadKeyword(input, node, keywords))
        ReportInvalidValue(input, node, lineInfo, tree);
    }

    protected override KeywordAttribute DefaultValue {
      get {
        // The default is fetched by name, so it depends on "left" staying a key in the map.
        return keywords["left"];
      }
    }
  }
}
