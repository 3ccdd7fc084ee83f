/*
 * Holds the state and parsing shared by text-content elements. That state is a set of attribute
 * holders that the document renderer fills, the x, y, dx and dy length lists, and a children list
 * of text runs and nested elements. Initialize must run before ReadAttributes, because parsing
 * appends into the lists that Initialize creates. CreateTextRun turns raw character data into a
 * run, collapsing or keeping whitespace by xml:space and reporting each character with a font
 * selector to the document. The two Normalize methods walk the children, recursing into tspan and
 * textPath, to drop spaces at run boundaries.
 */
namespace Dalronia.SVG
{
    using CharacterData = Dalronia.Xml.CDataContent;
  using System;
  using System.Text;
  using System.Xml;
  using System.Collections;
  using Dalronia.Xml;
  using Dalronia.Drawing.Fonts;
  using Dalronia.Css;

  internal class SvgTextBase : SvgElementBase
  {
    /// <summary>
    /// Attribute holders are created once in Initialize and filled in place by ReadAttributes; the
    /// public properties return these same objects.
    /// </summary>
    protected RenderingSet fill;
    protected CoreAttributes xmlSpaceState;
    protected FillAndStrokeStyle color;
    protected ConditionalAttributes conditional;
    protected StyleContainer style;
    protected PairedAttributeHolder clip;
    protected ElementListHolder mask;
    protected EmptyContextOne filter;
    protected PresentationAttributes overflow;
    protected EmptyContextTwo cursor;
    protected ElementLayout directionState;
    protected ElementDefinition font;
    protected LengthTriple opacity;
    protected GradientTransform transform;
    /// <summary>
    /// Children in document order: TextNode runs plus nested TSpanElement, SvgTextPath or other
    /// elements that subclasses add.
    /// </summary>
    protected ArrayList children;
    /// <summary>
    /// Position lengths parsed from dx, dy, x and y, kept in attribute order.
    /// </summary>
    protected ArrayList dxList;
    protected ArrayList dyList;
    protected ArrayList xPositions;
    protected ArrayList yPositions;
    protected CharacterData cdata;
    protected IFontQuery renderRoot;

    public SvgTextBase(SvgElement document) : base(document) { }

    public SvgTextBase(SvgElement document, XmlReader reader) : base(document, reader) { }

    protected override void ReadAttributes(XmlReader reader)
    {
      // Each renderer call reads into the holder it is given rather than returning a new one, so
      // the holders must already exist.
      Document.renderer.LoadStyleOverrides(style);
      Document.renderer.ReadRenderingAttributes(fill);
      Document.renderer.ReadPaintAttributes(color);
      Document.renderer.ReadCoreAttributes(xmlSpaceState);
      Document.renderer.ReadConditionalAttributes(conditional);
      Document.renderer.ReadClipAttributes(clip);
      Document.renderer.ReadMaskAttribute(mask);
      Document.renderer.ReadUnusedAttributes(filter);
      Document.renderer.ReadFocusEvents(overflow);
      Document.renderer.ReadNoOpAttributes(cursor);
      Document.renderer.ReadFontAttributes(font);
      Document.renderer.ReadOpacityAttributes(opacity);
      Document.renderer.ReadTextAttributes(directionState);
      // Assigned on every read; when transform is absent, the constructor receives null.
      transform = new GradientTransform(Document, reader.GetAttribute("transform"));
      string value = reader.GetAttribute("dx");
      string[] dxParts;
      LengthAttribute dxLength;
      if (value != null && value.Length != 0) {
        // Values are split on semicolon, space and comma, and empty pieces are dropped: "10, 20"
        // splits into "10", "" and "20" and yields two lengths. Tabs and newlines are not
        // separators; they are only trimmed from the ends of each piece.
        dxParts = value.Split(new char[]{';',' ',','});
        foreach (string dxPart in dxParts){
          if (dxPart.Trim().Length != 0) {
            dxLength = new LengthAttribute(Document, dxPart.Trim());
            // Entries are appended, so the lists keep whatever they already held.
            dxList.Add(dxLength);
          }
        }
      }

      value = reader.GetAttribute("dy");

      LengthAttribute dyLength, xLength;
      string[] dyParts;
      if (value != null && value.Length != 0) {
        dyParts = value.Split(new char[]{';',' ',','});
        foreach (string dyPart in dyParts){
          if (dyPart.Trim().Length != 0) {
            dyLength = new LengthAttribute(Document, dyPart.Trim());
            dyList.Add(dyLength);
          }
        }
      }
      // x and y follow the same splitting rules as dx and dy.
      value = reader.GetAttribute("x");
      string[] xParts;
      if (value != null && value.Length != 0) {
        xParts = value.Split(new char[]{';',' ',','});
        foreach (string xPart in xParts){
          if (xPart.Trim().Length != 0) {
            xLength = new LengthAttribute(Document, xPart.Trim());
            xPositions.Add(xLength);
          }
        }
      }
      value = reader.GetAttribute("y");
      string[] yParts;
      LengthAttribute yLength;
      if (value != null && value.Length != 0) {
        yParts = value.Split(new char[]{';',' ',','});
        foreach (string yPart in yParts){
          if (yPart.Trim().Length != 0) {
            yLength = new LengthAttribute(Document, yPart.Trim());
            yPositions.Add(yLength);
          }
        }
      }
    }

    /// <summary>
    /// Walks the children in order, carrying whether the text before them ended in a space; a run
    /// that follows such a space loses its leading spaces. Returns the state after the last child,
    /// so the caller's later siblings continue from it. Example: children "a " then a tspan holding
    /// " b" leave pendingSpace true after the first run, so the tspan's run becomes "b".
    /// </summary>
    protected bool NormalizeLeadingSpaces(bool pendingSpace)
    {
      for (int index = 0; index < children.Count; index++) {
        TextNode text = children[index] as TextNode;

        if (text != null) {
          if (pendingSpace) {
            // The run is replaced by a new TextNode rather than edited. A run trimmed to nothing
            // is skipped and leaves pendingSpace true for the next child.
            children[index] = new TextNode(text.CDATA.TrimStart(' '), this, Document);
            if ((children[index] as TextNode).CDATA.Length == 0) {
              continue;
            }
          }
          // The ending is tested on the run as it was before trimming; TrimStart only removes
          // leading spaces, so a non-empty result has the same last character.
          if (text.CDATA[text.CDATA.Length - 1] == ' ') {
            pendingSpace = true;
          }
          else {
            pendingSpace = false;
          }
        }
        TSpanElement span = children[index] as TSpanElement;
        if (span != null) {
          // Nested elements take the current state and return their own, so space trimming carries
          // across element boundaries.
          pendingSpace = span.NormalizeLeadingSpaces(pendingSpace);
        }
        SvgTextPath textPath = children[index] as SvgTextPath;
        if (textPath != null) {
          pendingSpace = textPath.NormalizeLeadingSpaces(pendingSpace);
        }
      }
      return pendingSpace;
    }

    /// <summary>
    /// Walks the children from last to first, trimming trailing spaces from each character-data
    /// child until one still holds text. Because TrimEnd leaves no space at the end of a non-empty
    /// run, such a run ends the walk with false. Example: for children "x  ", a tspan and "  ", the
    /// last run becomes empty and the walk moves on to the tspan; if the tspan returns false, "x  "
    /// is left as it was.
    /// </summary>
    protected bool NormalizeTrailingSpaces(bool pendingSpace)
    {
      for (int index = children.Count - 1; index > -1; index--) {
        CharacterData text = children[index] as CharacterData;
        if (text != null) {
          // Any CDataContent child, not only a TextNode, is replaced by a TextNode built from the
          // trimmed text.
          children[index] = new TextNode(text.CDATA.TrimEnd(' '), this, Document);
          TextNode trimmed = children[index] as TextNode;
          if (trimmed.CDATA.Length == 0) {
            continue;
          }
          if (trimmed.CDATA[trimmed.CDATA.Length - 1] != ' ') {
            return false;
          }
        }
        TSpanElement span = children[index] as TSpanElement;
        if (span != null) {
          pendingSpace = span.NormalizeTrailingSpaces(pendingSpace);
        }
        SvgTextPath textPath = children[index] as SvgTextPath;
        if (textPath != null) {
          pendingSpace = textPath.NormalizeTrailingSpaces(pendingSpace);
        }

        // A nested element that found text also stops the walk for earlier children.
        if (!pendingSpace) {
          return pendingSpace;
        }
      }

      // Reached when every child was empty after trimming or returned true; the caller's value
      // then passes through.
      return pendingSpace;
    }

    public System.Collections.ArrayList XPositions { get { return xPositions; } }

    public System.Collections.ArrayList YPositions { get { return yPositions; } }

    public System.Collections.ArrayList DxList { get { return dxList; } }

    public System.Collections.ArrayList DyList { get { return dyList; } }

    public CharacterData CDATA { get { return cdata; } }

    protected override void Initialize()
    {
      fill = new RenderingSet();
      opacity = new LengthTriple();
      xmlSpaceState = new CoreAttributes();
      conditional = new ConditionalAttributes();
      style = new StyleContainer();
      clip = new PairedAttributeHolder();
      mask = new ElementListHolder();
      directionState = new ElementLayout();
      filter = new EmptyContextOne();
      overflow = new PresentationAttributes();
      cursor = new EmptyContextTwo();
      font = new ElementDefinition();

      // cdata and transform start null; every list starts empty.
      cdata = null;
      transform = null;

      children = new ArrayList();
      color = new FillAndStrokeStyle();
      dxList = new ArrayList();
      dyList = new ArrayList();
      xPositions = new ArrayList();
      yPositions = new ArrayList();
    }

    protected TextNode CreateTextRun(string text, XmlSpaceAttribute xmlSpace)
    {
      TextNode node = new TextNode(text, this, Document);
      // An empty input returns a run with empty text before any whitespace handling or font
      // lookup.
      if (node.CDATA.Length == 0) {
        return node;
      }
      string result = "";

      // With xml:space value 0, each run of spaces, tabs, CR and LF becomes one space: "a \n\t b"
      // gives "a b". A single leading or trailing space remains for the Normalize passes to trim.
      if (xmlSpaceState.XmlSpace.Value == 0) {
        bool inSpace = false;
        StringBuilder collapsed = new StringBuilder();
        string source = node.CDATA;
        for (int i = 0; i < source.Length; i ++){
          char c = source[i];
          if (c == ' ' || c == '\n' || c == '\r' || c =='\t') {
            if (!inSpace) {
              collapsed.Append(' ');
            }
            inSpace = true;
          }
          else {
            inSpace = false;
            collapsed.Append(c);
          }
        }
        result = collapsed.ToString();
      }
      else {
        // Otherwise CRLF becomes LF first, so a line break counts as one space. Each LF, CR and
        // tab then becomes a space with no collapsing: "a\r\n\tb" gives "a  b" with two spaces.
        StringBuilder preserved = new StringBuilder();
        result = node.CDATA.Replace("\r\n", "\n");
        string source = result;
        for (int i = 0; i < source.Length; i ++){
          char c = source[i];
          switch (c) {
            case '\n':
            case '\r':
            case '\t':
              preserved.Append(' ');
              continue;
            default:
              preserved.Append(c);
              break;
          }
        }
        result = preserved.ToString();
      }

      // The selector is built from the font holder's fields and the host document. Each character
      // of the processed text is then passed with it to Document.CountCharacter.
      FontSelector selector =
        new FontSelector(
        (IFontQuery)Document.Host.Document,
        font.Name,
        font.Label,
        font.Style,
        font.Hint,
        font.Tooltip);

      int index;
      for (index = 0; index < result.Length; index++)
        Document.CountCharacter(result[index], selector);

      // The returned run is a new TextNode holding the processed text, not the node created at the
      // start.
      return new TextNode(result, this, Document);
    }

    public IFontQuery CreateTextRenderer()
    {
      // Builds a new selector on every call, with the same arguments as CreateTextRun.
      return new FontSelector((IFontQuery)Document.Host.Document,
        font.Name,
        font.Label,
        font.Style,
        font.Hint,
        font.Tooltip);
    }

    /// <summary>
    /// These properties hand out the live holder objects and lists, so changes made through them
    /// alter this element.
    /// </summary>
    public RenderingSet Fill { get { return fill; } }

    public ElementLayout DirectionState { get { return directionState; } }

    public LengthTriple Opacity { get { return opacity; } }

    public ArrayList Children2 { get { return children; } }

    public FillAndStrokeStyle Color { get { return color; } }

    public ElementDefinition Font { get { return font; } }

    public GradientTransform Transform { get { return transform; } }

    public CoreAttributes XmlSpaceState { get { return xmlSpaceState; } }

    public ConditionalAttributes Conditional { get { return conditional; } }

    public StyleContainer Style { get { return style; } }

    public PairedAttributeHolder Clip { get { return clip; } }

    public ElementListHolder Mask { get { return mask; } }

    public EmptyContextOne Filter { get { return filter; } }

    public PresentationAttributes Overflow { get { return overflow; } }

    public EmptyContextTwo Cursor { get { return cursor; } }
  }
}
