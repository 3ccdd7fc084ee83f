/*
 * Forms the base of the MathML element tree: each element keeps its owning MathRoot, copies the
 * root's current style values into its own fields, and then reads its attributes and children from
 * a MathReader through overridable hooks. CreateElement maps a tag's local name to the matching
 * element class, and element constructors read their own content, so a parent builds its subtree
 * by handing each child node to the factory. Style properties fall back to the root's style
 * whenever their field is null, and the two CreateSource overloads format location text for
 * messages.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
  internal abstract class MathElement : XmlElement
  {
    /// <summary>
    /// Kind codes for each element type; 23 and 25 are not used by any constant here.
    /// </summary>
    public const int IdentifierKind = 1;
    public const int OperatorKind = 2;
    public const int NumberKind = 3;
    public const int TextKind = 4;
    public const int SpaceKind = 5;
    public const int StringKind = 6;
    public const int RowKind = 7;
    public const int FractionKind = 8;
    public const int RootKind = 9;
    public const int SqrtKind = 10;
    public const int SubSupKind = 11;
    public const int SubKind = 12;
    public const int SupKind = 13;
    public const int StyleKind = 14;
    public const int PaddedKind = 15;
    public const int FencedKind = 16;
    public const int PhantomKind = 17;
    public const int UnderOverKind = 18;
    public const int UnderKind = 19;
    public const int OverKind = 20;
    public const int MultiScriptsKind = 21;
    public const int NoneKind = 22;
    public const int PreScriptsKind = 24;
    public const int TableKind = 26;
    public const int ActionKind = 27;
    /// <summary>
    /// InitializeFields reads this root's Style, so it must be set before that call.
    /// </summary>
    protected MathRoot owner;
    protected MathVariantAttribute typeface;
    protected LayoutInfo layout;
    protected ColorAttribute brush;
    protected ColorAttribute pen;
    protected Dalronia.Xml.n2BF0Attribute stretchy;
    protected Dalronia.Xml.n2A8AAttribute alignment;
    protected Dalronia.Xml.n28B3Attribute leadingSpace;
    protected Dalronia.Xml.n28B3Attribute trailingSpace;
    protected FontWeightAttribute fontSizeInfo;
    protected FontStyleAttribute fontStyleInfo;
    protected n2A6D fontFamilyInfo;

    public MathElement(MathRoot root)
    {
      owner = root;
      InitializeFields();
    }

    /// <summary>
    /// Fields are initialized from the root's style before ReadContent runs, so subclass fields
    /// such as child lists exist, and attribute readers find the inherited values already set and
    /// can replace them.
    /// </summary>
    public MathElement(MathRoot root, MathReader reader)
    {
      owner = root;
      // This value is built from the reader before any content is read, while the reader is still
      // on this element's start tag.
      n2659 = Dalronia.Xml.n22D4.Create(reader);
      if (root != null)
      {
        n05D6 = reader.Name;
      }

      InitializeFields();
      ReadContent(reader);
    }

    public MathRoot Context
    {
      get
      {
        return owner;
      }
    }

    /// <summary>
    /// Attributes are read before children, while the reader is still on the start tag.
    /// </summary>
    protected virtual void ReadContent(MathReader reader)
    {
      ReadAttributes(reader);
      ReadChildren(reader);
    }

    /// <summary>
    /// Content is read only when the reader is a MathReader; any other XmlReader leaves the element
    /// with just its style defaults.
    /// </summary>
    protected override void ReadContent(System.Xml.XmlReader reader)
    {
      MathReader mathReader = reader as MathReader;
      if (mathReader != null)
      {
        ReadContent(mathReader);
      }
    }

    protected virtual void ReadAttributes(MathReader reader)
    { }

    protected virtual void ReadChildren(MathReader reader)
    { }

    /// <summary>
    /// Copies the root's current style values, so an element takes the style in force when it is
    /// built; the root's later style reaches the element only through properties whose field is
    /// null.
    /// </summary>
    protected override void InitializeFields()
    {
      typeface = owner.Style.Typeface;
      layout = owner.Style.Layout;
      brush = owner.Style.Brush;
      pen = owner.Style.Pen;
      stretchy = owner.Style.Stretchy;
      alignment = owner.Style.Alignment;
      leadingSpace = owner.Style.LeadingSpace;
      trailingSpace = owner.Style.TrailingSpace;
      fontFamilyInfo = owner.Style.FontFamily;
      fontSizeInfo = owner.Style.FontSize;
      fontStyleInfo = owner.Style.FontStyle;
    }

    /// <summary>
    /// Returns null for unknown names and for a nested math element, which also adds a warning to
    /// the root's list, so callers must check for null. The new element's constructor consumes its
    /// own attributes and children from the reader.
    /// </summary>
    public static MathElement CreateElement(MathReader reader, MathRoot root)
    {
      switch (reader.LocalName)
      {
        case "mi":
          return new IdentifierElement(root, reader);
        case "mo":
          return new MathOperator(root, reader);
        case "mn":
          return new NumberElement(root, reader);
        case "mtext":
          return new TextRunElement(root, reader);
        case "mspace":
          return new SpaceElement(root, reader);
        case "ms":
          return new StringElement(root, reader);
        case "mrow":
          return new RowElement(root, reader);
        case "mfrac":
          return new FractionElement(root, reader);
        case "mroot":
          return new RootElement(root, reader);
        case "msqrt":
          return new SqrtElement(root, reader);
        case "msubsup":
          return new MathSubSup(root, reader);
        case "msub":
          return new SubElement(root, reader);
        case "msup":
          return new SupElement(root, reader);
        case "mstyle":
          return new StyleElement(root, reader);
        case "mpadded":
          return new PaddedElement(root, reader);
        case "mfenced":
          return new FencedElement(root, reader);
        case "mphantom":
          return new PhantomElement(root, reader);
        case "munderover":
          return new UnderOverElement(root, reader);
        case "munder":
          return new UnderElement(root, reader);
        case "mover":
          return new OverElement(root, reader);
        case "mmultiscripts":
          return new MultiScriptsElement(root, reader);
        case "none":
          return new None(root, reader);
        case "mprescripts":
          return new PreScriptsElement(root, reader);
        case "mtable":
          return new MathTable(root, reader);
        case "mtr":
          return new TableElement(root, reader);
        case "mlabeledtr":
          return new LabeledTableRowElement(root, reader);
        case "mtd":
          return new MathTableCell(root, reader);
        case "menclose":
          return new MencloseElement(root, reader);
        case "maction":
          return new ActionElement(root, reader);
        case "math":
          root.n0067.Warnings.Add(new n0001.Warning("nested math element", "Dalronia.MathML"));
          return null;
        default:
          return null;
      }
    }

    /// <summary>
    /// Each style property below follows the same rule: the getter falls back to the root's current
    /// style when its field is null, so setting null restores the inherited value on the next read.
    /// </summary>
    public MathVariantAttribute Typeface
    {
      get
      {
        if (typeface == null)
        {
          typeface = owner.Style.Typeface;
        }

        return typeface;
      }

      set
      {
        typeface = value;
      }
    }

    public LayoutInfo Layout
    {
      get
      {
        if (layout == null)
        {
          layout = owner.Style.Layout;
        }

        return layout;
      }

      set
      {
        layout = value;
      }
    }

    public ColorAttribute Brush
    {
      get
      {
        if (brush == null)
        {
          brush = owner.Style.Brush;
        }

        return brush;
      }

      set
      {
        brush = value;
      }
    }

    public ColorAttribute Pen
    {
      get
      {
        if (pen == null)
        {
          pen = owner.Style.Pen;
        }

        return pen;
      }

      set
      {
        pen = value;
      }
    }

    public Dalronia.Xml.n2BF0Attribute Stretchy
    {
      get
      {
        if (stretchy == null)
        {
          stretchy = owner.Style.Stretchy;
        }

        return stretchy;
      }

      set
      {
        stretchy = value;
      }
    }

    public Dalronia.Xml.n2A8AAttribute Alignment
    {
      get
      {
        if (alignment == null)
        {
          alignment = owner.Style.Alignment;
        }

        return alignment;
      }

      set
      {
        alignment = value;
      }
    }

    public Dalronia.Xml.n28B3Attribute LeadingSpace
    {
      get
      {
        if (leadingSpace == null)
        {
          leadingSpace = owner.Style.LeadingSpace;
        }

        return leadingSpace;
      }

      set
      {
        leadingSpace = value;
      }
    }

    public Dalronia.Xml.n28B3Attribute TrailingSpace
    {
      get
      {
        if (trailingSpace == null)
        {
          trailingSpace = owner.Style.TrailingSpace;
        }

        return trailingSpace;
      }

      set
      {
        trailingSpace = value;
      }
    }

    public FontWeightAttribute FontSize
    {
      get
      {
        if (fontSizeInfo == null)
        {
          fontSizeInfo = owner.Style.FontSize;
        }

        return fontSizeInfo;
      }

      set
      {
        fontSizeInfo = value;
      }
    }

    public FontStyleAttribute FontStyle
    {
      get
      {
        if (fontStyleInfo == null)
        {
          fontStyleInfo = owner.Style.FontStyle;
        }

        return fontStyleInfo;
      }

      set
      {
        fontStyleInfo = value;
      }
    }

    public n2A6D FontFamily
    {
      get
      {
        if (fontFamilyInfo == null)
        {
          fontFamilyInfo = owner.Style.FontFamily;
        }

        return fontFamilyInfo;
      }

      set
      {
        fontFamilyInfo = value;
      }
    }

    /// <summary>
    /// Always reports that the element is not suppressed.
    /// </summary>
    public bool IsSuppressed()
    {
      return false;
    }

    public static object CreateSource(MathElement element)
    {
      return "in <fo:" + element.Name + "..> at line " +
        element.n22D4.LineNumber + " position " + element.n22D4.LinePosition;
    }

    public static object CreateSource(MathReader reader, string detail)
    {
      return "attr " + reader.Name + " at line " +
        reader.LineNumber + " position " + reader.LinePosition + " (" + detail + ")";
    }
  }
}
