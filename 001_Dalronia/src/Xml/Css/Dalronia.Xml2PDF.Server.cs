namespace Dalronia.XML.Css
{
    /// <summary>
    /// The values are implicit, counting up from Active = 0 in declaration order. Inserting a
    /// member renumbers every member after it.
    /// </summary>
    internal enum PseudoKind2
    {
    Active,
    After,
    Before,
    Checked,
    Disabled,
    Empty,
    Enabled,
    FirstChild,
    FirstLetter,
    FirstLine,
    FirstOfType,
    Focus,
    Hover,
    Lang,
    LastChild,
    LastOfType,
    Link,
    Not,
    NthChild,
    NthLastChild,
    NthLastOfType,
    NthOfType,
    OnlyChild,
    OnlyOfType,
    ReadOnly,
    Root,
    Selection,
    Target,
    Visited
    }
    internal enum AttributeMatchType
    {
    Exact,
    Includes,
    DashMatch,
    StartsWith,
    EndsWith,
    Contains
    }

}
namespace Dalronia.XML.Shapes
{
    /// <summary>
    /// The values are implicit, and None = 0 is the default. A member added anywhere except the end
    /// shifts the numeric value of every later command.
    /// </summary>
    internal enum PathCommand {
        None,
        MoveTo,
        LineTo,
        CurveControl,
        Close,
        End,
        Translate, 
        RelativeLineTo, 
        RelativeCurveTo, 
        NoFill, 
        NoStroke,
        ArcEllipse,
        Arc,
        ArcTo,
        ArcRelative,
        ClockwiseArc,
        ClockwiseArcRelative,
        QuadraticX, 
        QuadraticY, 
        QuadraticBezier, 
        HandleA, 
        HandleB,
        HandleC,
        HandleD,
        HandleE,
        HandleF,
        HandleG,
        HandleH,
        HandleI,
    }

    internal enum PathState
    {
    Initial,
    Open,
    Closed
    }
}
namespace Dalronia.Xml
{
using System.Collections;


    internal interface IXmlElement
    {
    PropertyName Name
    {
    get;
    }
    IDocumentElement Owner
    {
    get;
    }
    IXmlElement Parent
    {
    get;
    }
    IList Contents
    {
    get;
    }
    IAttributeCollection Attributes
    {
    get;
    set;
    }
    void Load(IList contents, Dalronia.Xml.n00D4.Element element, object data, Dalronia.Xml.Parsing.IParserContext factory);
    IXmlElement CreateElement(IAttributeCollection attributes, IList contents, Dalronia.Core.ProgressTracker tracker);
    }

    namespace FO {
    internal interface IAttributeValue
    {
    int Type
    {
    get;
    }
    FO.IAttributeValue Resolve(IContext context);
    LengthValue ToLength(IContext context, double reference);
    LengthValue ToLength(IContext context, PropertyName property);
    LengthValue ToLength(IContext context, PropertyName property, PropertyName name);
    double GetAbsolute(IContext context, PropertyName property);
    bool HasSameUnit(FO.IAttributeValue other);
    }
    }

    internal interface IStringAttribute : FO.IAttributeValue
    {
    string Value
    {
    get;
    }
    }

    internal interface IContext
    {
    LengthValue Resolve(ref LengthValue value);
    FO.IAttributeValue FindAttribute(INamedAttribute name);
    AttributeFunction GetFunction(PropertyName name);
    double GetNumber(PropertyName property);
    object GetValue();
    }

    internal delegate FO.IAttributeValue AttributeFunction(FO.IAttributeValue[] arguments);

    internal interface INamedAttribute : FO.IAttributeValue
    {
    PropertyName Name
    {
    get;
    }
    }

    internal interface IAttributeCollection
    {
    void Add(PropertyName name, FO.IAttributeValue value);
    int Count
    {
    get;
    }
    void Remove(PropertyName name);
    FO.IAttributeValue this[PropertyName name]
    {
    get;
    set;
    }
    NameTable Owner
    {
    get;
    }
    IAttributeCollection Clone();
    }


    internal interface IDocumentElement : IXmlElement
    {
    Dalronia.Xml.Parsing.IParserContext Factory
    {
    get;
    }
    }


    internal interface IBooleanAttribute : FO.IAttributeValue
    {
    bool Value
    {
    get;
    }
    }
}
namespace Dalronia.Xml.FO.Formatting
{
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Flow.Iterators;

    internal interface ElementHandlerBase
            {
        FoElement Parse(
        PropertyName name, 
        System.Xml.XmlReader reader, 
        FoFactory factory, 
        Dalronia.Xml.FO.Formatting.Elements.FoElement parent,
        Dalronia.Xml.FO.Formatting.Elements.ElementContext context, 
        System.Xml.IXmlLineInfo lineInfo);

        AlignmentContext CreateBox(
        FoElement element, 
        AlignmentContext parent,
        LayoutState state);

        ContentCursor CreateCursor(
        FoElement element, 
        ContentCursor previous,
        LayoutState state);

        Dalronia.Unicode.UnitKind GetUnitKind(
        FoElement element);

        bool IsBlockLevel(
        FoElement element);
        bool IsInlineLevel(
        FoElement element);

        PropertyName ElementName
        {
            get;
        }
    }

    /// <summary>
    /// The members are single bits, so options combine with |. A value of 0 means no option and has
    /// no name.
    /// </summary>
    [System.Flags]
    internal enum ElementOptions
    {
        IgnoreUnknown = 1,
        PreserveSpace = 2,
        Inherit = 4,
        Strict = 8,
    }
}
namespace Dalronia.Xml.FO.Formatting.Elements
{
    /// <summary>
    /// This enum has no Flags attribute, and Block (3) is not meant to equal Text | Inline, even
    /// though 1 | 2 == 3. Compare whole values, not bits.
    /// </summary>
    internal enum Filter : byte
    {
        None = 0,
        Text = 1,
        Inline = 2,
        Block = 3,
        All = 4,
    }

    [System.Flags]
    internal enum ElementFlags
    {
        Block = 1,
        Inline = 2,
        Neutral = 4,
        /// <summary>
        /// Mixed is Inline | Neutral (2 | 4) and does not include Block. (x &amp; Mixed) != 0 is
        /// true when either bit is set. Compare (x &amp; Mixed) == Mixed when both bits are
        /// required.
        /// </summary>
        Mixed = 6,
    }
}
namespace Dalronia.Xml.FO.Elements.Tabs
{
    internal enum TabAlignment
    {
        Left,
        Center,
        Right,
    }
}
namespace Dalronia.Xml.FO.Core.Formatting.Backgrounds
{
using Dalronia.Xml.FO.Flow.Iterators;

    internal interface AreaRenderer
    {
        AreaRenderer Next
        {
        get;
        set;
        }
        Dalronia.Drawing.Document.Faces.PageOutput Output
        {
        get;
        }
        void Render(
        AlignmentContext area, 
        Dalronia.Core.Point2D offset);
        void RenderContent(
        AlignmentContext area, 
        Dalronia.Core.Point2D offset);
        void BeginDocument(
        IDocumentElement document);
    }
}
namespace Dalronia.Xml.FO.Flow.Iterators
{
using System.Collections;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;

    internal interface AlignmentContext
    {
        AlignmentContext Parent
        {
            get;
            set;
        }
        IAreaBehavior Behavior
        {
            get;
        }
        PropertyName Display
        {
            get;
        }
        Dalronia.Core.Orientation BlockProgression
        {
            get;
        }
        bool IsFloating
        {
            get;
        }
        bool IsRelative
        {
            get;
        }
        bool IsPositioned
        {
            get;
        }
        bool CanBreak
        {
            get;
        }
        bool CanStretch
        {
            get;
        }
        BoxEdges Edges
        {
            get;
        }
        FlowBox ContentArea
        {
            get;
        }
        FlowBox FlowRange
        {
            get;
        }
        Placement Placement
        {
            get;
        }
        FoElement Element
        {
            get;
        }
        FlowBox ClipRange
        {
            get;
        }
        BlockProperties Properties
        {
            get;
        }
        ContentCursor CreateCursor(LayoutState state, ContentCursor previous);
        BreakFlag Format(LayoutState state, ContentCursor cursor);
        bool Complete(LayoutState state, bool force);
        bool Width(LayoutState state, ContentCursor cursor, bool measureOnly);
        void Process(AreaRenderer renderer, Dalronia.Core.Point2D origin);
        void PaintBackground(BackgroundPainter painter, Dalronia.Core.Point2D offset);
        void DrawCellBorder(BorderRenderer renderer, Dalronia.Core.Point2D offset);
        ICollection Children
        {
            get;
        }
        double FontSize
        {
            get;
        }
        Dalronia.Drawing.Fonts.IFont Font
        {
            get;
        }
        int ChildCount
        {
            get;
        }
        Dalronia.Core.Offset RelativeOffset
        {
            get;
        }
        FlowBox ToOuter(FlowBox box);
        FlowBox ToInner(FlowBox box);
    }

    internal interface ContentCursor
    {
        bool IsFinished();
        void Reset();
        ContentCursor Next(LayoutState state);
        AlignmentContext CreateBox(AlignmentContext parent, LayoutState state);
        ContentCursor Clone(ContentCursor parent);
        bool HasNext();
        void Skip();
        bool IsPositioned
        {
            get;
        }
        FoElement Element
        {
            get;
        }
        void SetElement(FoElement element);
    }

    internal interface AreaBase : AlignmentContext
    {
        void Layout(SpaceSpecifier space, ref Dalronia.Core.FloatBounds bounds, bool isFirst, ref double value, bool isLast, LayoutState state);
        void ApplySpace(SpaceSpecifier space, bool isLast);
        AreaBase Split(AlignmentContext first, AlignmentContext second, int index);
        void FillLevels(LevelTable table);
        double GetLevelHeight(double extent, LevelTable table, int level);
        bool Adjust(bool stretch, Dalronia.Core.FuzzyNumber amount, bool isLast);
        bool IsDirty
        {
            get;
            set;
        }
        double Offset
        {
            get;
            set;
        }
        double Clear
        {
            get;
            set;
        }
    }

    internal interface IAreaBehavior
    {
        bool IsContainer
        {
            get;
        }
        bool IsBlock
        {
            get;
        }
        bool IsInline
        {
            get;
        }
        bool IsTable
        {
            get;
        }
        bool IsList
        {
            get;
        }
    }

    /// <summary>
    /// None is 0, so x.HasFlag(None) is always true. Test for None with x == None. The byte backing
    /// leaves room only for bits up to 128.
    /// </summary>
    [System.Flags]
    internal enum FormatResultType : byte
    {
        None = 0,
        Completed = 1,
        Continued = 2,
        Fixed = 4,
    }

    internal interface FormattingObject : AreaBase, AlignmentContext
    {
        Dalronia.Unicode.TextShaper Shaper
        {
            get;
        }
        void SetIndents(ScaledLength length, double start, double end);
        void Align(Alignment alignment, ref double start, ref double end, ref double ascent, ref double descent, ref double leading, double width, double available, int lineIndex);
        void Justify(ScaledLength length, ref double start, ref double end, int firstIndex, int lineIndex, double available);
        void AddBreaks(BreakChain breaks);
        ArrayList GetLines(bool includeEmpty);
        void ApplyDecorations(DecorationBuilder builder, double x, double y, double width);
    }

    internal interface IColumnArea : AreaBase, AlignmentContext
    {
        IColumnArea Split(ICollection breaks, int columnIndex, AlignmentContext container, bool force, int index);
    }

    internal delegate void ProgressHandler(double progress, bool isLast);
}
namespace Dalronia.Xml.FO.Layout.Markers
{
using Dalronia.Xml.FO.Flow.Iterators;

    internal interface LayoutItem
    {
        int Position
        {
            get;
            set;
        }
        int Index
        {
            get;
            set;
        }
        int Type
        {
            get;
        }
        LayoutItem Clone();
        void Apply(AlignmentContext area, double progress);
        void Measure(AlignmentContext area, ref double start, ref double end);
    }
}
namespace Dalronia.Xml.FO.Debug.Painting
{
    internal struct DebugEntry
    {
    public Dalronia.Xml.FO.Borders.ScaledLength Length;
    public Dalronia.Xml.FO.Borders.FlowBox Box;
    public double Y;
    }
}
namespace Dalronia.Xml.FO.Core.PageMasters
{
    using LayoutConfig = Dalronia.Xml.FO.Formatting.FoOptions;

    internal interface IStepSource
    {
    IPageMasterCursor CreateCursor();
    }

    internal interface IPageMasterCursor
    {
    IPageMasterCursor Clone();

    bool MoveNext(
    bool isFirst,
    bool isLast,
    bool isBlank,
    bool isOdd);

    PageLayout Current(
    int pageNumber,
    Dalronia.Xml.FO.Borders.FlowBox area, 
    LayoutConfig config,
    Dalronia.Xml.FO.Formatting.Elements.FoElement sequence);
    }
}
namespace Dalronia.Xml.n00D4
{
using System.Xml;


    internal delegate FO.IAttributeValue AttributeFactory(PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value);



    internal delegate IXmlElement ElementFactory(PropertyName name, XmlReader reader, Factory factory, IXmlElement parent, IDocumentElement document,IXmlLineInfo lineInfo);

}
namespace Dalronia.Xml.Parsing
{
    internal interface IParserContext
    {
    IDocumentElement Parse(  Dalronia.Core.ProgressTracker tracker);

    IXmlElement ParseChildElement(IXmlElement parent, 
        object data);

    IXmlElement CreateTextNode(IXmlElement parent, 
        object data);

    FO.IAttributeValue ParseAttribute(  PropertyName name, IXmlElement element, IAttributeCollection attributes, string value);

    System.Xml.IXmlLineInfo LineInfo
    {
    get;
    }

    System.Xml.XmlReader Reader
    {
    get;
    }

    IDocumentElement CurrentRoot
    {
        get;
    }

    NameTable NameTable
    {
    get;
    }
    }

    internal delegate IXmlElement ElementBuilder(PropertyName name, IXmlElement parent, IParserContext factory, object data);
}
namespace Dalronia.Xml2PDF
{
    /// <summary>
    /// Reserved1 (-3904) is every bit except the lowest two and the eight named permission bits,
    /// whose sum is 3900; 3900 | 3 = 3903, and ~3903 = -3904. AllowAll (-4) is Reserved1 with all
    /// named bits added: -3904 + 3900 = -4. The lowest two bits stay clear in both, so ORing or
    /// ANDing named flags into either never sets them.
    /// </summary>
    [System.Flags]
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public enum AccessPermissions {
        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved1 = -3904,

        /// <summary>
        /// The reader can print the document?
        /// </summary>
        Print = 4,

        /// <summary>
        /// The reader can modify the content of the document?
        /// </summary>
        Modify = 8,

        /// <summary>
        /// The reader can extract text and graphics?
        /// </summary>
        CopyPaste = 16,

        /// <summary>
        /// The reader can add or modify the text annotations and fill in form fields?
        /// </summary>
        InteractiveAndModifyAnnots = 32,

        /// <summary>
        /// The reader can fill in the form fields (even if <see cref="AccessPermissions.InteractiveAndModifyAnnots"/> is not permitted)?
        /// </summary>
        Interactive = 256,

        /// <summary>
        /// The reader can extract text and graphics (even if <see cref="AccessPermissions.CopyPaste"/> is not permitted)?
        /// </summary>
        Extract = 512,

        /// <summary>
        /// The document can be asembled by the reader (even if <see cref="AccessPermissions.Modify"/> is not permitted)?
        /// </summary>
        Assemble = 1024,

        /// <summary>
        /// The reader can print the document in high quality (even if <see cref="AccessPermissions.Print"/> is not permitted)?
        /// </summary>
        PrintHQ = 2048, // 0x00000800

        /// <summary>
        /// The reader can perform all listed operations.
        /// </summary>
        AllowAll = -4
    }

    /// <summary>
    /// Defines the interface for the object that handles notifications from the <see cref="Publisher"/> objects and generates additional external messages.
    /// </summary>
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public interface IEventsReceiver {
        /// <summary>
        /// Called by the publisher when a new warning occured during the transforming process.
        /// </summary>
        /// <param name="message">Warning text.</param>
        /// <param name="type">Warning type.</param>
        /// <param name="source">Identification of the source object that generated a warning 
        /// (e.g. element of the input XSL-FO document or element of the output PDF-document).</param>
        void OnNewWarning(string message, string type, string source, double level);

        /// <summary>
        /// Called by the publisher to report the progress of a transforming process.
        /// </summary>
        /// <param name="current">Current progress value.</param>
        /// <param name="overall">Maximum progress value.</param>
        void OnProgress(double current, double overall);

        /// <summary>
        /// Called by the publisher when a new processing stage has been started.
        /// </summary>
        /// <param name="description">Stage description text.</param>
        /// <param name="stageWeight">Stage weight.</param>
        void OnBeginStage(string description, double stageWeight);

        /// <summary>
        /// Called by the publisher when a new processing stage has been finished.
        /// </summary>
        /// <param name="description">Stage name.</param>
        /// <param name="parentDescription">Parent stage description text (this parameter is always null).</param>
        void OnEndStage(string description, string parentDescription);
    }

    /// <summary>
    /// Defines the interface for receivers of resolving requests for the mergefield elements.
    /// </summary>
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public interface IMergeFieldResolver {
        /// <summary>
        /// Resolves the mergefield element.
        /// </summary>
        /// <param name="name">The name of the mergefield element.</param>
        /// <returns>The content of the mergefield element.</returns>
        string ResolveMergeField(
          string name);

        /// <summary>
        /// Gets the current record number.
        /// </summary>
        /// <returns>Current record number.</returns>
        int RecordNumber();

        /// <summary>
        /// Switches to the next record.
        /// </summary>
        bool NextRecord();
    }
}
namespace Dalronia.Fonts
{
    using System;
    using System.IO;
    using System.Collections;

    internal enum FontKind
    {
        CompactFontFormat,
        Cff,
        TrueTypeWithPost,
        TrueType2,
        Type1,
        Type3,
        CidType0,
        CidType2,
        OpenType,
        Other
    }
    internal interface CffValue
    {
    CffValueType Type { get; }
    CffValue Clone();

    bool IsTrue { get; }
    }

    /// <summary>
    /// The numbering does not match PdfType, so casting a value across to it gives the wrong kind.
    /// </summary>
    internal enum CffValueType
    {
        Null = 0,
        Integer = 1,
        Real = 2,
        Boolean = 3,
        Name = 4,
        String = 5,
        Array = 6,
        Dictionary = 7,
        Operator = 8,
        Mark = 9,
        Procedure = 10,
        Numeric = Integer,
        Stream = 11,
        Type1Mode = 12,
        Type2 = 13,
    }

    internal struct CffGlyphRef
    {
    public int Code;
    public string Name;
    public int PlatformId;
    public int EncodingId;
    /// <summary>
    /// Kind is zero, which is ByCode, in a default instance, so a zeroed CffGlyphRef reads as a
    /// lookup by Code.
    /// </summary>
    public GlyphReferenceKind Kind;
    public int Index { get { return Code; } set { Code = value; } }
    public int Value { get { return Code; } set { Code = value; } }
    public enum GlyphReferenceKind 
        {
        ByCode,
        ByName,
        ByUnicode,
        ByIndex = ByCode,
        GlyphId = 3,
        ByGlyphId = GlyphId,
        }
    public int Index { get { return Code; } set { Code = value; } }
    public int Value { get { return Code; } set { Code = value; } }
    }

    internal delegate void NotifyHandler();
    /// <summary>
    /// No member is zero, so a default value matches no code. The members are not listed in numeric
    /// order (290–293 come before 257), but every value is explicit, so reordering them changes
    /// nothing.
    /// </summary>
    internal enum FontErrorCode
    {
        Code290 = 290,
        Code291 = 291,
        Code292 = 292,
        Code293 = 293,
        Code257 = 257,
        Code258 = 258,
        Code259 = 259,
        Code260 = 260,
        Code261 = 261,
        Code262 = 262,
        Code263 = 263,
        Code264 = 264,
        Code265 = 265,
        Code266 = 266,
        Code267 = 267,
        Code273 = 273,
        Code274 = 274,
        Code275 = 275,
        Code276 = 276,
        Code277 = 277,
        Code513 = 513,
        Code514 = 514,
        Code769 = 769,
        Code1025 = 1025,
        Code1026 = 1026,
        Code1027 = 1027,
        Code1281 = 1281,
        Code1282 = 1282,
        Code1283 = 1283
    }

    /// <summary>
    /// Copying this struct copies the three list references, not the lists. A copy and its source
    /// share Starts, Ends and Values, so adding to one shows up in the other.
    /// </summary>
    internal struct CffStemRange
    {
    public ArrayList Starts;

    public ArrayList Ends;

    public ArrayList Values;

    public int Min;

    public int Max;

    public int First;

    public int Last;
    }

    internal struct HorizontalMetric
    {
    public int AdvanceWidth;

    public int LeftSideBearing;
    }

    internal delegate bool ErrorFilter(Exception exception);
    internal enum TransformKind
    {
        None,
        Translate,
        Scale,
        ScaleTranslate,
        Rotate,
        RotateTranslate,
        Skew,
        Full,
    }

    /// <summary>
    /// Copying this struct shares the same Stream object. Closing or seeking through one copy
    /// affects every other copy.
    /// </summary>
    internal struct StreamEntry
    {
    public int PlatformId;

    public int EncodingId;

    public Stream Data;
    }
    internal enum SubsetMode
    {
        None = 0,
        Standard = 1,
        Expert = 2,
        ExpertSubset = 3,
        Custom = 4,
        Identity = 5,
        Full = 6,
        Symbolic = 7,
    }

    /// <summary>
    /// Copying this struct copies only the Widths reference, so copies share one list.
    /// </summary>
    internal struct DeviceRecord
    {
    public byte PixelSize;

    public byte MaxWidth;

    public ArrayList Widths;
    }

    internal delegate bool WarningCallback(WarningEvent warning);

}
