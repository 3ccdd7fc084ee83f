/*
 * Represents a text element read from an XmlReader and, through ITextUnit, offers it to the
 * Unicode layout code as a unit. ReadAttributes reads writing-mode and lets the base class fill
 * the shared attribute holders. It then turns the element's content into children: text runs,
 * tspan elements and textPath elements. Anchor tags are passed over, but their inner content still
 * arrives through the same loop. After the content is read, leading and trailing spaces are
 * trimmed across the whole child tree when xml:space has value 0. Clone and CloneOrCreate, exposed
 * as CloneFactory, give BidiRunResolver a RunFactory that copies an element with a new direction
 * and child list.
 */
namespace Dalronia.SVG
{
  using System;
  using System.Xml;
  using System.Collections;

  using Dalronia.Core;
  using Dalronia.Drawing.Fonts;
  using Dalronia.Xml;
  using Dalronia.Unicode;

  internal class SvgText : SvgTextBase, ITextUnit
  {
    private WritingModeAttribute writingMode;
    private IFont fontInfo;
    private int endIndex;
    private int startIndex;

    public SvgText(SvgElement document) : base(document)
    {
    }
    public SvgText(SvgElement document, XmlReader reader) : base(document, reader)
    {
    }

    Dalronia.Unicode.ITextUnit Dalronia.Unicode.ITextUnit.Parent
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Builds a new TextFormat of the given width. Vertical alignment follows
    /// DirectionState.Spacing: 0 gives 1, 2 gives 3, and 1 or any other value gives 2.
    /// </summary>
    public Dalronia.Unicode.TextFormat Measure(TextFormat format, double width)
    {
      TextFormat result = new TextFormat(width);

      result.HorizontalAlignment = 1;

      result.FontQuery = renderRoot;
      result.FontSize = font.Size.ToPoints();
      result.HorizontalScaling = 1.0d;
      result.LineMode = 2;
      result.Font = Font2;
      switch (DirectionState.Spacing.Value)
      {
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


    protected override void ReadAttributes(XmlReader reader)
    {
      reader.MoveToContent();
      // Content is read only from a text element; any other current node stops parsing with
      // SvgException.
      if (!reader.LocalName.Equals("text")) {
        throw new SvgException("text is not a top node");
      }

      // An absent or empty writing-mode keeps the value set up in Initialize.
      string value = reader.GetAttribute("writing-mode");
      if (value != null && value.Length != 0) {
        writingMode = new WritingModeAttribute(Document, value);
      }

      base.ReadAttributes(reader);

      if (!reader.IsEmptyElement) {
        // The loop stops at the closing text tag or when the reader has no more nodes;
        // BeginContext and EndContext bracket the whole content.
        Document.BeginContext(reader);
        while (reader.Read() && (reader.NodeType !=
          XmlNodeType.EndElement || !reader.LocalName.Equals("text"))){
          if (XmlNodeType.CDATA == reader.NodeType ||
              XmlNodeType.Text == reader.NodeType ||
              XmlNodeType.Whitespace == reader.NodeType ||
              XmlNodeType.SignificantWhitespace == reader.NodeType){
            // Every kind of character data, whitespace included, becomes a run through
            // CreateTextRun, which collapses or preserves spaces by xml:space.
            children.Add(CreateTextRun(reader.Value, xmlSpaceState.XmlSpace));
            continue;
          }

          switch (reader.LocalName) {
            // An anchor's tags are passed over without skipping its subtree, so its inner content
            // is read by this same loop as direct children of the text element.
            case "a":
              continue;
            case "tspan":
              children.Add(new TSpanElement(Document, reader));
              continue;
            case "textPath":
              children.Add(new SvgTextPath(Document, reader));
              continue;
            default:
              Document.SkipElement(reader);
              break;
          }
        }

        // Trimming waits until all children exist, because a space at one child's edge depends on
        // its neighbours, including text inside nested tspan and textPath children. Both passes
        // start with true, so spaces at the very start and end of the element are removed.
        if (xmlSpaceState.XmlSpace.Value == 0) {
          NormalizeLeadingSpaces(true);
          NormalizeTrailingSpaces(true);
        }
        Document.EndContext();
      }

      // Registers under the id read into XmlSpaceState, whether or not the element had content.
      Document.RegisterId(XmlSpaceState.Id.Value, this);
    }

    protected override void Initialize()
    {
      ElementTypeCode = 5;
      // The default writing mode is built with no value; base.Initialize then creates the shared
      // holders and lists.
      writingMode = new WritingModeAttribute(Document);

      base.Initialize();
    }

    public WritingModeAttribute WritingMode { get { return writingMode; } }

    public override string ToString()
    {
      // Text form: a line of 40 dashes, a newline and the label, then the CDATA field's text when
      // one is set.
      string result = "";
      for (int i = 0; i < 40; i ++) {
        result += "-";
      }
      result += "\n";

      result += "Obj: Text";
      if (this.CDATA != null) {
        result += this.CDATA.ToString();
      }

      return result;
    }

    public SvgText Clone(BidiClass direction, ICollection contents)
    {
      // MemberwiseClone copies fields by reference, so the clone shares the attribute holders,
      // including directionState, with the original. A null contents also leaves both sharing one
      // children list. The Direction assignment below therefore writes into the shared direction
      // state.
      SvgText clone = base.MemberwiseClone() as SvgText;
      if (contents != null) {
        clone.children = new ArrayList(contents);
      }
      clone.Direction = direction;
      return clone;
    }

    static protected ITextUnit CloneOrCreate(ITextUnit unit, BidiClass
      direction, ICollection contents)
    {
      // Any unit that is not an SvgText gets a fresh SvgText with no document; direction and
      // contents are not applied to it.
      SvgText text = (unit as SvgText);

      if (text != null) {
        return text.Clone(direction, contents);
      }

      return new SvgText(null);
    }

    void Dalronia.Unicode.ITextUnit.Layout(TextShaper shaper)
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

    public int EndIndex
    {
      set
      {
        endIndex = value;
      }

      get
      {
        return endIndex;
      }
    }

    public byte HitTest(Orientation orientation, TextShaper.Glyph glyph)
    {
      return 0;
    }

    public int StartIndex
    {
      set
      {
        startIndex = value;
      }
      get
      {
        return startIndex;
      }
    }

    /// <summary>
    /// Contents and Children hand out the same children list that the base exposes as Children2, so
    /// changes made through any of them are seen by all.
    /// </summary>
    public IList Contents
    {
      get
      {
        return children;
      }
    }

    public IList Children
    {
      get
      {
        return children;
      }
    }

    public Dalronia.Unicode.UnitKind Type
    {
      get
      {
        // Every instance reports UnitKind.LineBreak, whatever its content.
        return Dalronia.Unicode.UnitKind.LineBreak;
      }
    }

    public String Text
    {
      get
      {
        // Reads the first child as CDataContent, so it needs at least one child whose type derives
        // from CDataContent.
        return (children[0] as Dalronia.Xml.CDataContent).CDATA;
      }
    }

    public BidiClass Direction
    {
      get
      {
        // Right-to-left only when an Origin exists and its value is 1; a missing origin reads as
        // left-to-right.
        if (directionState.Origin != null && directionState.Origin.Value == 1) {
          return BidiClass.RightToLeft;
        }
        else {
          return BidiClass.LeftToRight;
        }
      }
      set
      {
        // Any value other than RightToLeft, neutral classes included, stores ltr.
        if (value == BidiClass.RightToLeft)
          DirectionState.origin = new DirectionAttribute(Document, "rtl");
        else
          DirectionState.origin = new DirectionAttribute(Document, "ltr");
      }
    }

    public void Reset2()
    {
      // Restores Origin from the Baseline attribute of the same state object.
      directionState.Origin = directionState.Baseline;
    }
    /// <summary>
    /// The explicit ITextUnit size members report zero, IsEmpty reports false and GetAttributes
    /// returns null, whatever the element contains.
    /// </summary>
    int Dalronia.Unicode.ITextUnit.Height
    {
      get
      {
        return 0;
      }
    }
    int Dalronia.Unicode.ITextUnit.Baseline
    {
      get
      {
        return 0;
      }
    }
    int Dalronia.Unicode.ITextUnit.Width
    {
      get
      {
        return 0;
      }
    }
    bool Dalronia.Unicode.ITextUnit.IsEmpty
    {
      get
      {
        return false;
      }

    }
    Hashtable Dalronia.Unicode.ITextUnit.GetAttributes()
    {
      return null;
    }

    /// <summary>
    /// Static delegate wrapping CloneOrCreate, so BidiRunResolver can produce SvgText copies.
    /// </summary>
    static public BidiRunResolver.RunFactory CloneFactory = new
      BidiRunResolver.RunFactory(CloneOrCreate);
  }
}
