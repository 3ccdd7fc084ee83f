/*
 * Reads a textPath element: first the shared text attributes through the base class, then the link
 * and start offset, then its children. Character data becomes runs through CreateTextRun. Tspan
 * and nested textPath elements become child elements, anchors become AnchorElement children, and
 * other elements are skipped. No space trimming is done in ReadAttributes; the inherited Normalize
 * methods run when an enclosing element's pass recurses into this one. The ITextUnit members
 * mirror SvgText: zero sizes, UnitKind.LineBreak, and a direction kept in the direction state.
 */
namespace Dalronia.SVG
{
  using System;
  using System.Xml;
  using System.Collections;

  using Dalronia.Xml;
  using Dalronia.Core;
  using Dalronia.Drawing.Fonts;
  using Dalronia.Unicode;

  /// <summary>
  /// Holds the link and the start offset of the "textPath" tag.
  /// </summary>
  internal class SvgTextPath : SvgTextBase, ITextUnit
  {
    private Dalronia.Xml.UrlAttribute href;
    private LengthAttribute startOffset;

    private IFont fontInfo;
    private int endIndex;
    private int startIndex;

    public SvgTextPath(SvgElement document) : base(document)
    {
    }
    public SvgTextPath(SvgElement document, System.Xml.XmlReader reader) : base(document, reader)
    {
    }

    ITextUnit ITextUnit.Parent
    {
      get
      {
        return null;
      }
    }

    protected override void ReadAttributes(XmlReader reader)
    {
      // Moves to the element node, so that base.ReadAttributes and the GetAttribute calls read
      // this element's attributes.
      reader.MoveToContent();

      base.ReadAttributes(reader);


      // The attribute is looked up by its qualified name, so it depends on the exact xlink prefix.
      string value = reader.GetAttribute("xlink:href");
      if (value != null && value.Length != 0) {
        href = new UrlAttribute(Document, value);
      }
      
      // An absent or empty startOffset keeps the "0" length set in Initialize.
      value = reader.GetAttribute("startOffset");
      if (value != null && value.Length != 0) {
        startOffset = new LengthAttribute(Document, value);
      }
      
      if (!reader.IsEmptyElement) {
        Document.BeginContext(reader);
        while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("textPath"))){
          // Unlike in SvgText, SignificantWhitespace nodes are not turned into runs here.
          if (XmlNodeType.CDATA == reader.NodeType ||
              XmlNodeType.Text == reader.NodeType ||
              XmlNodeType.Whitespace == reader.NodeType){
            children.Add(CreateTextRun(reader.Value, xmlSpaceState.XmlSpace));
            continue;
          }
          switch (reader.LocalName) {
            case "tspan":
              children.Add(new TSpanElement(Document, reader));
              continue;
            case "a":
              // Anchors are kept here as AnchorElement children, whereas SvgText passes over the
              // anchor tag itself.
              children.Add(new AnchorElement(Document, reader));
              continue;
            case "textPath":
              children.Add(new SvgTextPath(Document, reader));
              continue;
            default:
              Document.SkipElement(reader);
              break;
          }
        }

        Document.EndContext();
      }

      // Registers under the id from XmlSpaceState, even for an empty element.
      Document.RegisterId(XmlSpaceState.Id.Value, this);
    }

    protected override void Initialize()
    {
      // Defaults are an offset of "0", a link with no value and ElementTypeCode 25.
      startOffset = new LengthAttribute(Document, "0");
      href = new Dalronia.Xml.UrlAttribute(Document);
      ElementTypeCode = 25;

      base.Initialize();
    }

    public UrlAttribute Link
    {
      get
      {
        return href;
      }
    }

    public LengthAttribute StartOffset { get { return startOffset; } }


    public override string ToString()
    {
      // The text form of this element is always empty.
      return "";
    }

    /// <summary>
    /// Builds the same format as SvgText.Measure: a new TextFormat of the given width, with
    /// vertical alignment 1, 3 or 2 for Spacing 0, 2 or any other value.
    /// </summary>
    public TextFormat Measure(TextFormat format, double width)
    {
      TextFormat result = new TextFormat(width);
      result.HorizontalAlignment = 1;

      result.FontQuery = renderRoot;
      result.FontSize = font.Size.ToPoints();
      result.HorizontalScaling = 1.0d;
      result.LineMode = 2;
      result.Font = Font2;
      switch (DirectionState.Spacing.Value) {
        case 0:
          result.VerticalAlignment = 1;
          break;
        case 2:
          result.VerticalAlignment = 3;
          break;
        case 1:
        default:
          result.VerticalAlignment = 2;
          break;
      }

      result.AutoSize = false;
      result.Flags = 6;

      return result;
    }

    void ITextUnit.Layout(TextShaper shaper)
    {
    }

    public IFont Font2
    {
      set
      {
        fontInfo = value;
      }

      get
      {
        return fontInfo;
      }
    }

    public int EndIndex {
      set { endIndex = value; }

      get { return endIndex; }
    }

    public byte HitTest(Orientation orientation,
      TextShaper.Glyph glyph)
    {
      return 0;
    }

    public int StartIndex {
      set
      {
        startIndex = value;
      }
      get
      {
        return startIndex;
      }
    }

    public IList Contents {
      get {
        return children;
      }
    }

    public IList Children {
      get {
        return children;
      }
    }
 
    public Dalronia.Unicode.UnitKind Type {
      get {
        // Reports UnitKind.LineBreak, as SvgText does.
        return Dalronia.Unicode.UnitKind.LineBreak;
      }
    }

    /// <summary>
    /// The text of the first child when it is a text run, as in TSpanElement.Text; otherwise
    /// empty.
    /// </summary>
    public string Text {
      get {
        TextNode node = children.Count > 0 ? children[0] as TextNode : null;
        return node != null ? node.CDATA : "";
      }
    }

    public BidiClass Direction
    {
      get
      {
        // Right-to-left only for a present Origin with value 1.
        if (directionState.Origin != null &&
          directionState.Origin.Value == 1) {
          return BidiClass.RightToLeft;
        }
        else {
          return BidiClass.LeftToRight;
        }
      }
      set
      {
        // Any value other than RightToLeft stores ltr.
        if (value == BidiClass.RightToLeft)
          DirectionState.origin = new DirectionAttribute(Document, "rtl");
        else
          DirectionState.origin = new DirectionAttribute(Document, "ltr");
      }
    }

    public void Reset2()
    {
      // Copies Baseline into Origin within the same state object.
      directionState.Origin = directionState.Baseline;
    }
    /// <summary>
    /// The explicit size members report zero, IsEmpty reports false and GetAttributes returns null.
    /// </summary>
    int ITextUnit.Height {
      get {
        return 0;
      }
    }
    int ITextUnit.Baseline {
      get {
        return 0;
      }
    }
    int ITextUnit.Width {
      get {
        return 0;
      }
    }
    bool ITextUnit.IsEmpty {
      get
      {
        return false;
      }

    }
    Hashtable ITextUnit.GetAttributes()
    {
      return null;
    }
  }
}
