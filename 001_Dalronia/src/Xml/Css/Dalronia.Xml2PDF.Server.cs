/*
 * Declares the interfaces and enums that connect a formatting pipeline. A handler parses an
 * element from an XmlReader into an FoElement, then builds an AlignmentContext box and a
 * ContentCursor for it. Boxes and cursors create each other: a box makes cursors from a
 * LayoutState, and a cursor makes child boxes under a parent, so layout alternates between the
 * two. A box is formatted against a cursor and returns a BreakFlag. It is then drawn through
 * AreaRenderer objects linked by Next, while page master cursors step through page layouts.
 */
namespace Dalronia.Xml.FO.Formatting
{
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Flow.Iterators;

    /// <summary>
    /// Each handler reports the element name it serves through ElementName; Parse also receives the
    /// reader's IXmlLineInfo, so source positions are at hand while the element is built.
    /// </summary>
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

        /// <summary>
        /// The previous cursor and the LayoutState are passed in so a new cursor can be created
        /// relative to where content iteration already stands.
        /// </summary>
        ContentCursor CreateCursor(
        FoElement element, 
        ContentCursor previous,
        LayoutState state);

        Dalronia.Unicode.UnitKind GetUnitKind(
        FoElement element);

        /// <summary>
        /// Block and inline level are two separate queries, so the contract allows an element to
        /// answer false to both or true to both.
        /// </summary>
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
    /// Each option is a distinct power of two, so options combine with bitwise OR and are tested
    /// with AND.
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
    /// Not marked Flags, so values are compared whole; Block (3) equals Text | Inline numerically,
    /// so OR-ing Text and Inline would silently yield Block.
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
        /// Mixed is Inline | Neutral (2 | 4), so a test such as (flags &amp; Inline) != 0 is also
        /// true for Mixed, while the Block bit stays clear.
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

    /// <summary>
    /// Next is settable, which lets renderers be linked into a singly linked chain that shares a
    /// PageOutput through Output.
    /// </summary>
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
        /// <summary>
        /// Render and RenderContent take the same area and offset, so a caller chooses between
        /// drawing the whole area and drawing only its content at that origin.
        /// </summary>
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

    /// <summary>
    /// Parent has a setter, so a box can be attached to a different parent after it is created;
    /// ToOuter and ToInner map a FlowBox in each direction between the box's frames.
    /// </summary>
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
        /// <summary>
        /// Format works from a cursor, such as one returned by CreateCursor, so repeated calls can
        /// resume content where the cursor stands.
        /// </summary>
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

    /// <summary>
    /// Clone takes a parent cursor, so a copy can be attached under another cursor; Reset, Skip and
    /// Next move the position, while HasNext and IsFinished only query it.
    /// </summary>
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
        /// <summary>
        /// SetElement allows an existing cursor to be pointed at another element instead of
        /// building a new one.
        /// </summary>
        void SetElement(FoElement element);
    }

    internal interface AreaBase : AlignmentContext
    {
        /// <summary>
        /// Bounds and value are passed by ref, so Layout updates the caller's variables in place
        /// rather than returning new ones.
        /// </summary>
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
    /// Last uses 128, the top bit of the byte, so this byte-backed enum has no room left for
    /// another single-bit flag.
    /// </summary>
    [System.Flags]
    internal enum FormatResultType : byte
    {
        None = 0,
        Completed = 1,
        Continued = 2,
        Fixed = 4,
        // The break chain asked the layout to stop (state.Floats.Stop, or the block iterator's
        // Stop): the caller applies the split it finds. BreakMask holds these, BreakFlag.IsClearing
        // tests it.
        Interrupted = 8,
        Overflow = 16,
        Stopped = 32,
        Deferred = 64,
        // A column set was cut at a break chosen by the chain and content is left for the next
        // region or page (ColumnSetFormatter); the region stops there.
        Last = 128,
        /// <summary>
        /// BreakMask equals 8 | 16 | 32 | 64 | 128 = 248 and leaves out Completed, Continued and
        /// Fixed; for example, Completed | Overflow = 17, and 17 &amp; 248 = 16, which is nonzero.
        /// </summary>
        BreakMask = Interrupted | Overflow | Stopped | Deferred | Last,
    }

    internal interface FormattingObject : AreaBase, AlignmentContext
    {
        Dalronia.Unicode.TextShaper Shaper
        {
            get;
        }
        void SetIndents(ScaledLength length, double start, double end);
        /// <summary>
        /// The start, end, ascent, descent and leading values are passed by ref and adjusted in
        /// place, given the line's width, the available space and the line index.
        /// </summary>
        void Align(Alignment alignment, ref double start, ref double end, ref double ascent, ref double descent, ref double leading, double width, double available, int lineIndex);
        void Justify(ScaledLength length, ref double start, ref double end, int firstIndex, int lineIndex, double available);
        void AddBreaks(BreakChain breaks);
        ArrayList GetLines(bool includeEmpty);
        void ApplyDecorations(DecorationBuilder builder, double x, double y, double width);
    }

    internal interface IColumnArea : AreaBase, AlignmentContext
    {
        /// <summary>
        /// Unlike AreaBase.Split, this overload splits using a collection of breaks for one column
        /// index, and the force flag is passed along.
        /// </summary>
        IColumnArea Split(ICollection breaks, int columnIndex, AlignmentContext container, bool force, int index);
    }

    /// <summary>
    /// Callers receive a progress value together with whether the step is the last one.
    /// </summary>
    internal delegate void ProgressHandler(double progress, bool isLast);
}
namespace Dalronia.Xml.FO.Layout.Markers
{
using Dalronia.Xml.FO.Flow.Iterators;

    /// <summary>
    /// Position and Index can be reassigned, while Type is read-only; Clone yields a copy whose
    /// position can be changed independently.
    /// </summary>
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
    /// <summary>
    /// As a struct with public fields, an entry is copied whenever it is assigned or passed by
    /// value.
    /// </summary>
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

    /// <summary>
    /// Clone lets a caller keep a snapshot of the cursor's position before advancing it; MoveNext
    /// is driven by the first, last, blank and odd page flags, and Current returns a PageLayout for
    /// a page number, area, options and sequence.
    /// </summary>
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
