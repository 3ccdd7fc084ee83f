/*
 * Lays out and renders XML-sourced boxes inside the document formatter. It builds the grid model
 * of a table: rows, row groups, columns, column groups, cell borders and layout attributes passed
 * down to cells. It also sizes replaced images, aligns boxes on a text line, and adds named
 * destinations and links to published pages. OnArrangeContent drives the table path: it fixes
 * collapseMode first, then CreateTableBorders fills the tableBorders, rowBorders and columnBorders
 * fields that GetBorders falls back on for every row, group, column and cell registered
 * afterwards. Inline alignment runs in two passes, OnEndRender creating an Align and OnBeginRender
 * settling it, and Group boxes drive both passes for their children.
 */
namespace Dalronia.Xml.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using Border2 = Dalronia.Xml.Styles.Style;
	using Geometry = Dalronia.TextData;
	using TextSpan = Dalronia.Text.TextSpan;
	using Measurement = Dalronia.Publisher.Rendering.LayerKey;
	using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
    using System;
    using System.Collections.Generic;
    using Dalronia.Drawing.Colors;
    using Dalronia.Drawing.Destinations;
    using Dalronia.Drawing.Graphics;
    using Dalronia.Fonts;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Contents;
    using Dalronia.Formatting.Layout;
    using Dalronia.Formatting.Layout.Nodes;
    using Dalronia.IO;
    using Dalronia.CodeMarkers;
    using Dalronia.Publisher.Paging;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Text;
    using Dalronia.Xml.Alignment.Attributes;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Css;

    /// <summary>
    /// Class that represent IMAGE and TABLE tags in the formatting tree.
    /// </summary>
    internal class TableCellBox : AttributeNode
    {
        /// <summary>
        /// Fallback used by OnArrangeContent for both the width and the height of every row entry
        /// when the size mode asks for a size but neither the size list nor attribute 769 gives a
        /// usable one.
        /// </summary>
        private const double DefaultSize = 1.4886;

        /// <summary>
        /// Four-bit mask that CreateOptions XORs with an edge flag, so the resulting active layer
        /// keeps every side bit except that one; for a flag value of 1, 15 ^ 1 gives 14.
        /// </summary>
        private const int SideMask = 15;

        /// <summary>
        /// Ids matched against attribute lookups (Attributes.Get and Key.Id or BaseCode) and
        /// against element codes (Name.Code) in the methods below.
        /// </summary>
        private const int ColorId = 445;
        private const int NameId = 2615;
        private const int AnchorElementId = 2;
        private const int HrefId = 2563;
        private const int ImageElementId = 2666;
        private const int AlignId = 90;
        private const int VAlignId = 5863;
        private const int WidthId = 5996;
        private const int TableElementId = 5310;

        /// <summary>
        /// Fallback borders for cells whose own markup defines none. CreateTableBorders sets them
        /// for collapse mode -1 and for the default case, and GetBorders returns them for
        /// BorderScope.Cell.
        /// </summary>
        private IMutableSideValues<Border> tableBorders;

        /// <summary>
        /// Shared row rules, set by CreateTableBorders for collapse modes 0, 2 and 3. GetBorders
        /// hands them out for the row scopes, either as they are or as a clone with one side
        /// nulled.
        /// </summary>
        private IMutableSideValues<Border> rowBorders;

        /// <summary>
        /// Shared column rules, set by CreateTableBorders for collapse modes 0, 1 and 3 and used by
        /// GetBorders for the column scopes.
        /// </summary>
        private IMutableSideValues<Border> columnBorders;

        /// <summary>
        /// Derived in OnArrangeContent from the type of the attribute read into rules: -2 when that
        /// attribute is absent or has an unlisted type, otherwise -1, 0, 1, 2 or 3. It must be set
        /// before CreateTableBorders and GetBorders run, because both branch on it.
        /// </summary>
        private int collapseMode;

        #region constructors

        /// <summary>
        /// Copy constructor used by Clone; it passes the source box to the base constructor and
        /// assigns nothing of its own.
        /// </summary>
        protected internal TableCellBox([Buffer] Dalronia.Formatting.Layout.LayoutBox source) :
            base(source)
        {
        }

        /// <summary>
        /// Passes content twice, as both the content and the source-node argument of the base
        /// constructor; the overload below takes a separate source node.
        /// </summary>
        protected internal TableCellBox([Buffer] DocumentFormatter formatter, [Buffer] ElementDescriptor descriptor, [Include] Dalronia.Formatting.Layout.LayoutBox parent, [Buffer] ContentElement content,
                                       [Buffer] LayoutContext edges, [Buffer] ContextState state)
            : base(formatter, descriptor, parent, content, content, edges, state)
        {
        }

        protected internal TableCellBox([Buffer] DocumentFormatter formatter, [Buffer] ElementDescriptor descriptor, [Include] Dalronia.Formatting.Layout.LayoutBox parent, [Buffer] ContentElement content, IXmlNode source,
                                       [Buffer] LayoutContext edges, [Buffer] ContextState state)
            : base(formatter, descriptor, parent, content, source, edges, state)
        {
        }

        #endregion constructors

        /// <summary>
        /// Builds the copy through the copy constructor, so a clone keeps this type and its
        /// overrides.
        /// </summary>
        protected override Dalronia.Formatting.Layout.LayoutBox Clone()
        {
            return new TableCellBox(this);
        }

        /// <summary>
        /// Both accessors cast Options to DocumentFormatter, so the box must be owned by that
        /// formatter; with any other options object the cast throws InvalidCastException.
        /// </summary>
        internal RenderContext2 Schema
        {
            get { return ((DocumentFormatter) Options).Context2; }
        }

        internal AttributeNameTable Names
        {
            get { return ((DocumentFormatter) Options).AttributeNames; }
        }

        /// <summary>
        /// Style resolution has two stages. The formatter's StyleBuilder first tries the whole
        /// source node. Only if Apply reports false does a ColorAttribute under ColorId produce a
        /// style carrying that color. When neither applies, for example on a node with no
        /// attributes, the result is null.
        /// </summary>
        protected override Border2 CreateXmlContent()
        {
            DocumentFormatter xmlFormatter = (DocumentFormatter) Options;
            if (xmlFormatter.StyleBuilder.Apply(Source))
            {
                return xmlFormatter.StyleBuilder.Create();
            }
            ValueAttribute colorAttr = null;
            if (Source != null && Source.Attributes != null)
            {
                colorAttr = Source.Attributes.Get(ColorId);
            }
            if (colorAttr != null && colorAttr is ColorAttribute)
            {
                xmlFormatter.StyleBuilder.SetColor(((ColorAttribute) colorAttr).Color, 0);
                return xmlFormatter.StyleBuilder.Create();
            }
            return null;
        }

        /// <summary>
        /// The fill color comes from this element's own color attribute when that is a
        /// ColorAttribute. Any other value, or none, leaves the color to the base implementation.
        /// </summary>
        protected internal override void ApplyColorStyle()
        {
            IXmlNode virtualElement = SourceElement;
            ColorAttribute attrColor = (virtualElement.Attributes[(AttributeKey) Names.color] as ColorAttribute);
            if (attrColor != null)
            {
                Publisher.Dest.SetFillColor(attrColor.Color);
            }
            else
            {
                base.ApplyColorStyle();
            }
        }

        /// <summary>
        /// A background layer key is built only when Content2 exists and the Priority property
        /// resolves to type -3, using its integer value. Type 1 and every other type give null, as
        /// does a box without content.
        /// </summary>
        protected override Measurement CreateBackground()
        {
            if (Content2 != null)
            {
                ValueAttribute kind = Names.Priority.Resolve(SourceElement);
                switch (kind.Type)
                {
                    case 1:
                        return null;
                    case -3:
                        return Measurement.Create(((IntegerAttribute) kind).Value);
                }
            }
            return null;
        }

        /// <summary>
        /// Adds two page-level side effects around the base processing: a named destination for a
        /// name attribute and a link annotation for anchor elements. Both are placed at the border
        /// box transformed by the current page matrix. Both are skipped in preliminary passes and
        /// when the renderer's destination is not a PublishedPage.
        /// </summary>
        public override void Process(Vector destXml, LayoutContext context)
        {
            // The name is read before base.Process runs and used only afterwards, once the box has
            // been placed and its border box has bounds.
            String nameA = null;
            ValueAttribute nameAttr;
            if (Content2 != null && Content2.Attributes != null)
            {
                nameAttr = Content2.Attributes.Get(NameId);
                if (nameAttr != null)
                {
                    nameA = nameAttr.ToString();
                }
            }
            // set Anchor if any
            base.Process(destXml, context);
            if (!String.IsNullOrEmpty(nameA) && !Options.IsPreliminary)
            {
                var page = this.Options.Renderer.Dest as PublishedPage;
                if (page != null)
                {
                    // NamedDestinations is indexed by the name and the options object. Place
                    // receives the page and the bounding box of the transformed border box, so the
                    // target covers this element's whole border box.
                    this.Options.Renderer.Context.NamedDestinations[nameA, this.Options].Place(page, page.State.Matrix.Transform(Offsets.BorderBox.GetBounds(Origin, context)).BBox);
                }
            }

            //set link if any
            String href = null;
            bool isInternal = false;
            // Only source nodes whose element code equals AnchorElementId produce links; for any
            // other element href stays null and the block below does nothing.
            if (Content2 != null && Content2.SourceNode != null && Content2.SourceNode.Name.Code == AnchorElementId)
            {
                ValueAttribute attrHref = Content2.SourceNode.Attributes.Get(HrefId);
                if (attrHref != null)
                {
                    href = attrHref.ToString();
                    // Fragment references become internal links, so '#intro' turns into the
                    // destination name 'intro'. Values starting with mailto: are kept verbatim.
                    // Every other value is resolved against the document's location, and the
                    // OriginalString of the resulting URI is used.
                    if (href.StartsWith("#"))
                    {
                        isInternal = true;
                        href = href.Substring(1);
                    }
                    else if (!href.StartsWith("mailto:"))
                    {
                        href = Resource.ResolveUri(href, Options.Source.Location).OriginalString;
                    }
                }
            }

            if (!String.IsNullOrEmpty(href) && !Options.IsPreliminary)
            {
                var page = this.Options.Renderer.Dest as PublishedPage;
                if (page != null)
                {
                    DrawingFactory dest;
                    if (isInternal)
                    {
                        // Internal links cast Options to PageSet, which throws
                        // InvalidCastException for any other options type.
                        dest = this.Options.Renderer.Context.Links.CreateInternal(href, (PageSet) Options);
                    }
                    else
                    {
                        dest = Options.Renderer.Context.Links.CreateExternal(href, null, true, Options);
                    }

                    // Uses the same transformed rectangle as the named destination above, so a
                    // link and a target on one element cover the same area; the link is then
                    // appended to the page's PathElements.
                    var link = new Link(page.State.Matrix.Transform(Offsets.BorderBox.GetBounds(Origin, context)), null, dest, null);

                    Options.Renderer.Dest.PathElements.Add(link);
                }
            }
        }

        /// <summary>
        /// The box is hidden only when the visibility property of the source node resolves to type
        /// 2. A missing content or source node, a null result, or any other type keeps it visible.
        /// </summary>
        protected override bool IsVisible
        {
            get
            {
                if (Content2 != null && Content2.SourceNode != null)
                {
                    var visibility = Names.Visibility.Resolve(Content2.SourceNode);
                    if (visibility != null && visibility.Type == 2)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public override void Prepare(ref LengthSpec spec)
        {
            // Base preparation runs first, so the display check below can override the limits the
            // base computed.
            base.Prepare(ref spec);
            if (Content2 != null)
            {
                ValueAttribute displayAttribute = Names.Display.Resolve(Content2);
                if (displayAttribute != null)
                {
                    switch (displayAttribute.Type)
                    {
                        case 2:
                            // none
                            spec.ComputedColumn = float.PositiveInfinity;
                            // Both computed limits are pushed to positive infinity together.
                            spec.ComputedPage = float.PositiveInfinity;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Page-break properties are applied at two points: the before-break here and the
        /// after-break in Finish, both through ApplyBreak. A box without content keeps spec
        /// unchanged.
        /// </summary>
        public override void ApplyFixedSize(ref LengthSpec spec)
        {
            if (Content2 != null)
            {
                ApplyBreak(Content2, Names.BreakBefore, ref spec);
            }
        }

        public override void Finish(ref LengthSpec spec)
        {
            if (Content2 != null)
            {
                ApplyBreak(Content2, Names.BreakAfter, ref spec);
            }
        }

        /// <summary>
        /// Maps the resolved break property onto LengthSpec: type 2 sets IsRelative, 3 sets
        /// ComputedPage to infinity, 4 sets IsOuter and 5 sets IsInner. Other types leave spec
        /// untouched. Nothing here clears a flag, so flags already set on spec stay set.
        /// </summary>
        private void ApplyBreak(IXmlNode node, AttributeKey key, ref LengthSpec spec)
        {
            ValueAttribute attr = key.Resolve(node);
            switch (attr.Type)
            {
                case 2:
                    spec.IsRelative = true;
                    break;
                case 3:
                    spec.ComputedPage = float.PositiveInfinity;
                    break;
                case 4:
                    spec.IsOuter = true;
                    break;
                case 5:
                    spec.IsInner = true;
                    break;
            }
        }

        /// <summary>
        /// Shrinks each of Min, Mode and Max of a fuzzy border measurement by extent, halves what
        /// is left and clamps at zero. Mode 20 with extent 10 gives (20 - 10) / 2 = 5, and Mode 6
        /// with extent 10 gives 0. Rank and negation are copied unchanged. ExtendParent uses the
        /// Mode of the result as extra space on each side in bordered placement.
        /// </summary>
        protected override Geometry.SimpleFuzzy OffsetBorder(Geometry.SimpleFuzzy source, double extent)
        {
            // The builder comes from Options.Style rather than being created here; every field is
            // updated before Create is called.
            Geometry.SimpleFuzzy.SimpleBuilder builder = Options.Style;
            builder.Data.UpdateLow(Math.Max((source.Data.Min - extent) / 2, 0), 1);
            builder.Data.UpdateMode(Math.Max((source.Data.Mode - extent) / 2, 0), 1);
            builder.Data.UpdateHigh(Math.Max((source.Data.Max - extent) / 2, 0), 1);
            builder.Data.UpdateRank(source.Data.Rank, 1);

            builder.UpdateNegated(source.IsNegated, 1);
            return builder.Create();
        }

        /// <summary>
        /// Same as OffsetBorder without the halving: Mode 20 with extent 10 gives 10, and any
        /// result below zero becomes 0.
        /// </summary>
        protected override Geometry.SimpleFuzzy OffsetBorderFull(Geometry.SimpleFuzzy source, double extent)
        {
            Geometry.SimpleFuzzy.SimpleBuilder builder = Options.Style;
            builder.Data.UpdateLow(Math.Max(source.Data.Min - extent, 0), 1);
            builder.Data.UpdateMode(Math.Max(source.Data.Mode - extent, 0), 1);
            builder.Data.UpdateHigh(Math.Max(source.Data.Max - extent, 0), 1);
            builder.Data.UpdateRank(source.Data.Rank, 1);

            builder.UpdateNegated(source.IsNegated, 1);
            return builder.Create();
        }

        /// <summary>
        /// Builds an alignment for a box sized by its font. Ascent and descent are scaled from font
        /// units by the content length. For example, Ascent 800 with UnitsPerEm 1000 and Length 12
        /// gives 9.6 for StartExtent, AboveMax and ScaledAscent. Offset and TrailingOffset are the
        /// negated baseline metric from StyleMetrics.
        /// </summary>
        protected internal override Alignment CreateAlignment(TextLine line)
        {
            Alignment rt = new Alignment();
            ContentElement contents = this.OwningContent;
            Font font = contents.FindFont(line);
            // A fresh direction of 0 in this box's orientation is used instead of Edges itself,
            // both for the anchor lookup and for StyleMetrics.
            LayoutContext layout = LayoutContext.Create(0, Edges.Orientation);
            rt.Anchor = font.Metrics.GetAnchor(contents.Extents.Language, layout.Direction);
            rt.Metrics = new StyleMetrics(rt.Anchor, contents.Length, layout, font);
            // The chained assignments give three fields one value; with the numbers above and
            // Descent 200 it is -2.4.
            rt.EndExtent = rt.BelowMax = rt.ScaledDescent = -font.Descent * contents.Length / font.UnitsPerEm;
            rt.StartExtent = rt.AboveMax = rt.ScaledAscent = font.Ascent * contents.Length / font.UnitsPerEm;
            rt.Source = contents.Layout.Frame;
            rt.Placement = AlignMode.Normal;
            rt.Sizing = BorderMode.Outer;
            rt.Mode = AlignmentMode.Default;
            rt.TrailingOffset = rt.Offset = -rt.Metrics[MetricKind.Baseline];
            return rt;
        }

        /// <summary>
        /// First pass of inline alignment for a line. A box that already has an Align returns at
        /// once, so repeated calls do nothing. The content kind decides how the alignment is built.
        /// Group boxes recurse into their children and also run the children's OnBeginRender pass.
        /// Text boxes measure glyphs directly and create no Align.
        /// </summary>
        public override void OnEndRender(Alignment parent, TextLine line)
        {
            Alignment align = this.Align;
            if (align != null)
            {
                return;
            }
            Dalronia.Formatting.Layout.ContentKind kind = Style.Type;
            // A Container whose source is an ImageElementId element is aligned as an image, not
            // stacked.
            if (kind == Dalronia.Formatting.Layout.ContentKind.Container && Content2 != null && Content2.SourceNode.Name.Code == ImageElementId)
            {
                kind = Dalronia.Formatting.Layout.ContentKind.Image;
            }
            EdgeValues size;
            switch (kind)
            {
                case Dalronia.Formatting.Layout.ContentKind.Container:
                    // Stacked alignment takes its extents from the margin box. Attribute offsets
                    // are then applied with a NaN width, and the parent is extended from the
                    // anchor.
                    this.Align = align = Dalronia.Formatting.Alignment.CreateStacked(this, parent, Names, line);
                    size = Offsets.MarginBox;
                    align.AboveMax = align.StartExtent = size[Edges.Inline];
                    align.BelowMax = align.EndExtent = size[Edges.Block];
                    Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, Content2, align, parent, align.AboveMax, align.BelowMax, Double.NaN, true, Names);
                    parent.ExtendFromAnchor(align, align.AboveMax, align.BelowMax);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Image:
                    // Same steps as Container but built with CreateAligned; w stays NaN, so no
                    // explicit width reaches ApplyAttributeOffset.
                    this.Align = align = Dalronia.Formatting.Alignment.CreateAligned(this, parent, Names, line);
                    double w = Double.NaN;
                    size = Offsets.MarginBox;
                    align.AboveMax = align.StartExtent = size[Edges.Inline];
                    align.BelowMax = align.EndExtent = size[Edges.Block];
                    Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, Content2, align, parent, align.AboveMax, align.BelowMax, w, true, Names);
                    parent.ExtendFromAnchor(align, align.AboveMax, align.BelowMax);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Group:
                    // Children must finish their own OnEndRender against this alignment before
                    // MergeExtents combines their extents. Only then do they run OnBeginRender and
                    // this group applies its attribute offset, passing false where the other kinds
                    // pass true.
                    this.Align = align = Dalronia.Formatting.Alignment.CreateFromContent(this, parent, Names, line);
                    foreach (Dalronia.Formatting.Layout.LayoutBox item in Children)
                    {
                        item.OnEndRender(align, line);
                    }
                    align.MergeExtents();
                    foreach (Dalronia.Formatting.Layout.LayoutBox item in Children)
                    {
                        item.OnBeginRender(align, line);
                    }
                    Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, Content2, align, parent, align.AboveMax, align.BelowMax, Double.NaN, false, Names);
                    parent.ExtendFromAnchor(align, align.AboveMax, align.BelowMax);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Text:
                    {
                        // Both maxima start at negative infinity so that any measured run wins. If
                        // every run is hidden, a control run or has no glyphs, both are reset to 0
                        // below.
                        double maxNextLine = double.NegativeInfinity;
                        double maxWidth = double.NegativeInfinity;
                        TextCursor cursor = CurrentSegment.End;
                        TextEnumerator tc = new TextEnumerator(CurrentSegment.Start);
                        // Walks the text from the segment start to the segment end cursor, one run
                        // position at a time, and scales glyph height and width by the
                        // enumerator's current scale.
                        while (tc.MoveNext(cursor, Char.MaxValue))
                        {
                            TextLine.TextRun item = tc.Line.Runs[tc.Index];
                            if (item.IsHidden || item.IsControl || item.Glyphs == null)
                            {
                                continue;
                            }
                            maxNextLine = Math.Max(maxNextLine, item.Glyphs.GetHeight(tc.Position) * tc.Scale);
                            maxWidth = Math.Max(maxWidth, item.Glyphs.GetWidth(tc.Position) * tc.Scale);
                        }
                        if (Double.IsNegativeInfinity(maxNextLine))
                        {
                            maxNextLine = 0;
                        }
                        if (Double.IsNegativeInfinity(maxWidth))
                        {
                            maxWidth = 0;
                        }

                        // Text boxes write the measured width and height straight into Offsets and
                        // extend the parent by them; this.Align stays null, so the trailing-offset
                        // step below is skipped.
                        Offsets[Edges.Inline] = maxWidth;
                        Offsets[Edges.Block] = maxNextLine;
                        parent.Extend(maxWidth, maxNextLine);
                        break;
                    }
            }
            // The trailing offset accumulates down the nesting: a parent TrailingOffset of 3 plus
            // this Offset of -2 gives 1.
            if (align != null)
            {
                align.TrailingOffset = parent.TrailingOffset + align.Offset;
            }
        }

        /// <summary>
        /// Second pass of inline alignment, run after OnEndRender has created Align; boxes without
        /// one, such as Text boxes, return at once. Image and Container apply the anchor shift and
        /// extend the parent. A Group first recurses so its children are settled, then copies its
        /// final extents into Offsets.
        /// </summary>
        public override void OnBeginRender(Alignment parent, TextLine line)
        {
            Alignment align = this.Align;
            if (align == null)
            {
                return;
            }
            switch (this.Style.Type)
            {
                case Dalronia.Formatting.Layout.ContentKind.Image:
                case Dalronia.Formatting.Layout.ContentKind.Container:
                    align.ApplyAnchorShift(parent);
                    ExtendParent(parent, align);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Group:
                    // The foreach casts each child to TableCellBox, so every child of a Group box
                    // must be one; a child of another type throws InvalidCastException.
                    foreach (TableCellBox item in this.Children)
                    {
                        item.OnBeginRender(align, line);
                    }
                    align.ApplyAnchorShift(parent);
                    // A sum of negative infinity means no child extended the alignment. All four
                    // extents are then zeroed so that Offsets never receives an infinite size.
                    if (double.IsNegativeInfinity(align.AboveMax + align.BelowMax))
                    {
                        align.AboveMax = align.BelowMax = align.EndExtent = align.StartExtent = 0;
                    }
                    Offsets[Edges.Inline] = align.AboveMax;
                    Offsets[Edges.Block] = align.BelowMax;
                    ExtendParent(parent, align);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.LineBreak:
                    // Line breaks only shift the anchor; they neither set Offsets nor extend the
                    // parent.
                    align.ApplyAnchorShift(parent);
                    break;
            }
        }

        /// <summary>
        /// Normal placement extends the parent by the box's own extents. Bordered placement also
        /// adds the Mode of OffsetBorder, taken over the full extent, on both sides. Source Mode 20
        /// with extents 6 and 4 gives (20 - 10) / 2 = 5, so the parent is extended by 11 and 9.
        /// Other placements leave the parent unchanged.
        /// </summary>
        private void ExtendParent(Alignment parent, Alignment align)
        {
            switch (parent.Placement)
            {
                case AlignMode.Normal:
                    parent.ExtendStart(align, align.StartExtent, align.EndExtent);
                    break;
                case AlignMode.Bordered:
                    double left = OffsetBorder(align.Source, align.StartExtent + align.EndExtent).Data.Mode;
                    parent.ExtendStart(align, align.StartExtent + left, align.EndExtent + left);
                    break;
            }
        }

        #region Table collapse

        /// <summary>
        /// Leading space a box needs to clear the terminal boxes of the current box's owner. It is
        /// 0 without content, without a current box, or for inline boxes. Otherwise each terminal
        /// box accepted by the resolved text-align type contributes its block-edge bound minus the
        /// fragment length, and the largest value wins.
        /// </summary>
        protected override double GetLeadingSpace(ContextState state)
        {
            if (Content2 == null || state.document.CurrentBox == null || Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline)
            {
                return 0;
            }
            //if different sides has different with -- take max
            double maxShift = 0;

            Dalronia.Formatting.Layout.LayoutBox tc = state.document.CurrentBox.owner as Dalronia.Formatting.Layout.LayoutBox;
            if (tc.Boxes != null)
            {
                Fragment s = state.document.CreateFragment();
                // The fragment holds only this box's extent along the owner's inline edge, so
                // GetLength(-1) is the length subtracted from each accepted child's bound.
                s.Add(GetExtent(tc.Edges.Inline, false), true);
                int align = Names.TextAlign.Resolve(Content2).Type;
                bool accept;
                foreach (Dalronia.Formatting.Layout.LayoutBox child in tc.Boxes)
                {
                    if (child.Style.IsTerminal)
                    {
                        // Type 3 accepts every terminal box. Type 1 accepts those whose active
                        // layer has the Right bit, and type 2 those with the Left bit. Any other
                        // type accepts none, which leaves the result at 0.
                        switch (align)
                        {
                            case 3:
                                accept = true;
                                break;
                            case 1:
                                accept = (((int) child.Constraint.ActiveLayer & (int) Edges.Right) != 0);
                                break;
                            case 2:
                                accept = (((int) child.Constraint.ActiveLayer & (int) Edges.Left) != 0);
                                break;
                            default:
                                accept = false;
                                break;
                        }

                        if (accept)
                        {
                            // maxShift starts at 0, so it never goes negative: a bound of 12
                            // against a length of 15 keeps 0, while a bound of 20 gives 5.
                            maxShift = Math.Max(maxShift, child.Constraint.Bounds[tc.Edges.Block] - s.GetLength(-1));
                        }
                    }
                }
            }
            return maxShift;
        }

        /// <summary>
        /// Builds the constraint for a floated box. The owner is the nearest ancestor of Container
        /// or Ancestor kind, or one that is terminal or deferred. For type 1 the active layer is
        /// every side bit except the owner's start edge; for type 2, every bit except its end edge.
        /// A missing ancestor, a missing attribute or any other type throws
        /// InvalidOperationException, so this must be called only for boxes that float.
        /// </summary>
        protected override Dalronia.Formatting.Layout.LayoutBox.BoxConstraint CreateOptions(ContextState state)
        {
            Dalronia.Formatting.Layout.LayoutBox.BoxConstraint sides = new Dalronia.Formatting.Layout.LayoutBox.BoxConstraint();
            Dalronia.Formatting.Layout.LayoutBox tn = Parent;
            while (tn != null)
            {
                if (tn.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container
                    || tn.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Ancestor
                    || tn.Style.IsTerminal
                    || tn.Style.IsDeferred)
                {
                    break;
                }
                tn = tn.Parent;
            }
            if (tn == null)
            {
                throw new InvalidOperationException();
            }
            sides.Owner = tn;
            // Because of the ?? fallback, AlignId is read only when Float resolves to null, not
            // when Float resolves to an unlisted type.
            ValueAttribute attr = (Names.Float.Resolve(Content2) ?? Content2.Attributes.Get(AlignId));
            if (attr != null)
            {
                switch (attr.Type)
                {
                    case 1:
                        sides.ActiveLayer = (Dalronia.Alignment2) (SideMask ^ (int) tn.Edges.Start);
                        break;
                    case 2:
                        sides.ActiveLayer = (Dalronia.Alignment2) (SideMask ^ (int) tn.Edges.End);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
            return sides;
        }

        #endregion Table Collapse

        /// <summary>
        /// Finds the containing box used for positioning, returns its content size, and fills
        /// overrides per side from absolute length attributes. Span kind 3 walks up to the first
        /// ancestor that is positioned (Position type 2, 3 or 4) or is a Frame or Container. Span
        /// kind 4 uses Container directly.
        /// </summary>
        internal override EdgeValues GetPositionBase(out EdgeValues overrides, out Vector origin, ContextState state)
        {
            EdgeValues parentSize;
            IXmlNode element = OwningContent;
            Dalronia.Formatting.Layout.LayoutBox box = null;
            int spanKind = ((DocumentFormatter) this.Options).GetSpanKind(element);
            switch (spanKind)
            {
                case 3:
                    box = Parent;
                    while (box != null)
                    {
                        bool positioned = false;
                        if ((box.Content2 != null) && (box.Content2.SourceNode != null))
                            switch (Names.Position.Resolve(box.Content2).Type)
                            {
                                case 2:
                                case 3:
                                case 4:
                                    positioned = true;
                                    break;
                            }

                        if (positioned || (box.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Frame) || (box.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container))
                        {
                            break;
                        }
                        box = box.Parent;
                    }
                    break;
                case 4:
                    box = Container;
                    break;
            }
            // Edges, size and origin all come from the chosen containing box, so the side names
            // below map through that box's orientation, not this one's.
            LayoutContext edges = box.Edges;
            parentSize = box.Offsets.content;
            origin = box.Origin;

            // Every side starts as NaN. Only sides with a matching attribute whose resolved value
            // is an absolute length are replaced, so NaN marks a side without an override.
            overrides = new EdgeValues(double.NaN);
            if (parentSize != null)
            {
                foreach (KeyValuePair<AttributeKey, ValueAttribute> pair in element.Attributes)
                {
                    // Each of the four attribute ids maps to one side of the containing box:
                    // edges.Left, Right, Top or Bottom. Any other attribute is ignored.
                    switch (pair.Key.Id)
                    {
                        case 2990:
                            OverrideAbsoluteLength(element, parentSize, pair, overrides, edges.Left);
                            break;
                        case 4455:
                            OverrideAbsoluteLength(element, parentSize, pair, overrides, edges.Right);
                            break;
                        case 5613:
                            OverrideAbsoluteLength(element, parentSize, pair, overrides, edges.Top);
                            break;
                        case 618:
                            OverrideAbsoluteLength(element, parentSize, pair, overrides, edges.Bottom);
                            break;
                    }
                }
            }
            return parentSize;
        }

        /// <summary>
        /// Override <paramref name="overrides" /> coordinate if attribute has absolute measurement
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="parentSize">Parent size</param>
        /// <param name="pair">Pair of attribute measurement name and value</param>
        /// <param name="overrides">Size for overriding</param>
        /// <param name="side">Size coordinate for overriding</param>
        private void OverrideAbsoluteLength(IXmlNode element, EdgeValues parentSize, KeyValuePair<AttributeKey, ValueAttribute> pair, EdgeValues overrides, Side side)
        {
            // Resolves the raw pair value in the element's context. Only type -1 is treated as a
            // length, and it is measured with the parent size along the same side as its reference
            // value.
            ValueAttribute attr = pair.Key.Resolve(element, pair.Value);
            if (attr.Type == -1)
            {
                overrides[side] = ((LengthAttribute) attr).GetLength(AttributeKind.Scale, null, parentSize.Get(side));
            }
        }

        /// <summary>
        /// Builds the table grid model on the TableContent, in a fixed order. The size mode and the
        /// rules attribute set w, h and collapseMode first, because CreateTableBorders reads
        /// collapseMode and fills the border fields that every later GetBorders call falls back on.
        /// Rows are registered next, then column groups, columns and row groups in document order,
        /// with the footer group last. Layout attributes are then pushed down from columns and
        /// column groups. Finally each cell gets its borders, width and vertical alignment.
        /// </summary>
        protected override void OnArrangeContent(EdgeValues parentSize)
        {
            TableContent table = (TableContent) Content2.Children3;
            IXmlNode ve = Content2.SourceNode;

            double w = double.NaN;
            double h = double.NaN;

            // Only size mode type 2 computes w and h; for any other type both stay NaN.
            ValueAttribute al = Names.SizeMode.Resolve(ve);
            if (al.Type == 2)
            {
                //then find width and height attribute
                LengthListAttribute wh = ve.Attributes.Get((AttributeKey) Names.Size) as LengthListAttribute;
                // The first list item is the height and the second the width. A negative height
                // becomes NaN. A missing, negative or NaN width copies the height. So [5] and [5,
                // -1] both give w = h = 5, while [-2] leaves both NaN.
                if (wh != null)
                {
                    if (wh.Items.Count > 0)
                    {
                        LengthAttribute @where = wh.Items[0] as LengthAttribute;
                        if (@where != null)
                        {
                            h = @where.GetLength(AttributeKind.Scale, null, null);
                            if (h < 0)
                            {
                                h = double.NaN;
                            }
                        }
                    }
                    if (wh.Items.Count > 1 && !double.IsNaN(h))
                    {
                        LengthAttribute @where = wh.Items[1] as LengthAttribute;
                        if (@where != null)
                        {
                            w = @where.GetLength(AttributeKind.Scale, null, null);
                        }
                        if (w < 0 || double.IsNaN(w))
                        {
                            w = h;
                        }
                    }
                    else
                    {
                        w = h;
                    }
                }
                // Attribute 769 supplies both dimensions when the list gave no height; a negative
                // length there is ignored.
                if (double.IsNaN(h))
                {
                    //check width
                    LengthAttribute @where = ve.Attributes.Get(769) as LengthAttribute;
                    if (@where != null)
                    {
                        double length = @where.GetLength(AttributeKind.Scale, null, null);
                        if (length >= 0)
                        {
                            w = length;
                            h = length;
                        }
                    }
                }
                // Last resort: DefaultSize for both dimensions when no width was found.
                if (double.IsNaN(w))
                {
                    w = h = DefaultSize;
                }
            }

            ValueAttribute rules = ve.Attributes.Get(4549);
            // -2 marks the absence of the attribute read into rules. The switch maps types 5, 4,
            // 3, 2 and 1 to modes 0, 1, 2, 3 and -1, and any other type keeps -2.
            this.collapseMode = -2;
            if (rules != null)
            {
                // Any rules attribute also clears w and h. CreateTableBorders below then gets
                // false for doubleBorders, and every row entry gets NaN sizes.
                var val = double.NaN;
                w = h = val;
                switch (rules.Type)
                {
                    case 5:
                        this.collapseMode = 0;
                        break;
                    case 4:
                        this.collapseMode = 1;
                        break;
                    case 3:
                        this.collapseMode = 2;
                        break;
                    case 2:
                        this.collapseMode = 3;
                        break;
                    case 1:
                        this.collapseMode = -1;
                        break;
                }
            }
            // set default border
            table.TableBorders = CreateTableBorders(ve, !double.IsNaN(w));

            // The table width is read through the Names registry and, when it is a length,
            // replaced by its DistributeLength result with false as the last argument. Cells use
            // the same call, while columns and column groups pass true.
            table.Width = ve.Attributes[(AttributeKey) Names.Width] as LengthAttribute;
            if (table.Width != null)
            {
                table.Width = table.Width.DistributeLength(this, null, false);
            }

            // Only type 2 selects fixed layout; type 1 and every other type select auto.
            var designMode = ve.Attributes[(AttributeKey) Names.TableLayout];
            switch (designMode.Type)
            {
                case 2:
                    table.LayoutMode = TableLayoutMode.Fixed;
                    break;
                case 1:
                    table.LayoutMode = TableLayoutMode.Auto;
                    break;
                default:
                    table.LayoutMode = TableLayoutMode.Auto;
                    break;
            }

            table.InlineWidthMode = TableContent.ColumnWidthMode.Proportional;
            table.BlockWidthMode = TableContent.ColumnWidthMode.Proportional;
            // One entry per row element. The first row is marked Top and, in tables of two or more
            // rows, the last row Bottom; a single row gets Top only. GetBorders uses that side to
            // drop the rule on the table's outer edge.
            for (int i = 0; i < table.RowElements.Count; i++)
            {
                Side? forRow = null;
                if (i == 0)
                {
                    forRow = Side.Top;
                }
                else if (i == table.RowElements.Count - 1)
                {
                    forRow = Side.Bottom;
                }
                IMutableSideValues<Border> border = GetBorders(table.RowElements[i], BorderScope.RowStart, forRow);

                // Every row entry receives the same w and h computed above.
                table.RowEntries[i] = new TableContent.ColumnEntry(border, w, h, table.RowElements[i]);

                // Row-level layout attributes are applied before any group or column attributes.
                // ApplyLayoutAttributes only fills values a cell lacks, so row values beat row
                // groups, which beat columns, which beat column groups.
                KeyValuePair<AttributeKey, ValueAttribute>[] rowLayout = GetLayoutAttributes(table.RowElements[i]);

                if (rowLayout != null)
                {
                    ApplyLayoutAttributes(table, rowLayout, i, 1, 0, table.Columns);
                }
            }

            // Four separate counters. columnIndex is the next grid column for any column.
            // groupColumnIndex is the next column for column-group spans. groupIndex and rowIndex
            // track the current row group and its first row.
            int columnIndex = 0;
            int groupColumnIndex = 0;
            int groupIndex = 0;
            int rowIndex = 0;
            IXmlNode footer = null;

            foreach (IXmlNode item in ve.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 929:
                        AddColumnGroup(item, table, ref groupColumnIndex, ref columnIndex, parentSize);
                        break;
                    case 924:
                        AddColumn(item, table, ref columnIndex, null, parentSize, BorderScope.ColumnStart);
                        break;
                    case 5545:
                        AddRowGroup(item, table, groupIndex, rowIndex, parentSize);
                        // rowIndex advances by the group's size even when AddRowGroup skipped a
                        // group without children, so later groups keep their grid rows.
                        rowIndex += table.GroupSizes[groupIndex];
                        groupIndex += 1;
                        break;
                    case 5435:
                        AddRowGroup(item, table, groupIndex, rowIndex, parentSize);
                        rowIndex += table.GroupSizes[groupIndex];
                        groupIndex += 1;
                        break;
                    case 5541:
                        // The footer group is only remembered here; it is added after every other
                        // row group, so its rows follow them whatever its position in the markup.
                        footer = item;
                        break;
                }
            }

            // In collapse modes 0 and 1, every column slot not covered by an explicit column gets
            // a synthetic column element, so GetBorders can give it the shared column rules. The
            // first slot is marked Left and the last Right.
            if (collapseMode == 0 || collapseMode == 1)
            {
                // One synthetic element is shared by every filled slot; each such CellSlot spans
                // one column and has no width.
                IXmlNode column = new ElementNode2(Schema.ColumnName, ve, ve.Tree);
                for (int i2 = 0; i2 < table.ColumnSlots.Length; i2++)
                {
                    if (table.ColumnSlots[i2] == null)
                    {
                        Side? side = null;
                        if (i2 == 0)
                        {
                            side = Side.Left;
                        }
                        else if (i2 == table.ColumnSlots.Length - 1)
                        {
                            side = Side.Right;
                        }
                        table.ColumnSlots[i2] = new TableContent.CellSlot(i2, 1, null, GetBorders(column, BorderScope.ColumnStart, side), column);
                    }
                }
            }

            if (footer != null)
            {
                // Added with the group index and row index reached after all other groups, which
                // places the footer rows last.
                AddRowGroup(footer, table, groupIndex, rowIndex, parentSize);
            }

            // Column layout attributes cover every row, from 0 through the header, body and footer
            // counts. After a slot is handled, i jumps past its span, so a slot spanning three
            // columns is applied once, not three times.
            for (int i = 0; i < table.Columns; i++)
            {
                TableContent.CellSlot col1 = table.ColumnSlots[i];
                if (col1 != null)
                {
                    KeyValuePair<AttributeKey, ValueAttribute>[] rowLayout = GetLayoutAttributes(col1.Element);
                    if (rowLayout != null)
                    {
                        ApplyLayoutAttributes(table, rowLayout, 0, table.HeaderRowCount + table.BodyRowCount + table.FooterRowCount, col1.Start, col1.Span);
                    }
                    i += col1.Span - 1;
                }
            }

            //spanned cells
            for (int i = 0; i < table.Columns; i++)
            {
                // Column-group spans come last, so their attributes only reach cells that rows,
                // row groups and columns left unset.
                TableContent.GridSpanRow row = table.SpanRows[i];
                if (row != null)
                {
                    KeyValuePair<AttributeKey, ValueAttribute>[] rowLayout = GetLayoutAttributes(row.Element);
                    if (rowLayout != null)
                    {
                        ApplyLayoutAttributes(table, rowLayout, 0, table.HeaderRowCount + table.BodyRowCount + table.FooterRowCount, row.Start, row.Span);
                    }
                    i += row.Span - 1;
                }
            }

            // Cell pass. GetCell reports a cell for every grid position it covers, and only the
            // position matching its origin (row plus top offset, and column) is processed. The
            // CellBorder built there is stored in every position the cell spans. For example, a
            // cell at row 1, column 2 with RowSpan 2 and ColumnSpan 3 fills CellBorders[1..2,
            // 2..4].
            for (int i2 = 0; i2 < table.HeaderRowCount + table.BodyRowCount + table.FooterRowCount; i2++)
            {
                for (int j = 0; j < table.Columns; j++)
                {
                    int top;
                    TableContent.TableCell cell = table.GetCell(i2, j, out top);
                    if (cell != null)
                    {
                        if (cell.Row + top == i2 && cell.Column == j)
                        {
                            ContentElement content = cell.Content;
                            TableContent.CellBorder cellBorder = new TableContent.CellBorder(GetBorders(content.SourceNode, BorderScope.Cell, null));
                            for (int k = cell.Row + top; k < cell.Row + top + cell.RowSpan; k++)
                            {
                                for (int l = cell.Column; l < cell.Column + cell.ColumnSpan; l++)
                                {
                                    table.CellBorders[k, l] = cellBorder;
                                }
                            }
                            // Min and max widths are reset to NaN on every arrange, and an
                            // explicit WidthId length becomes the cell width.
                            cell.MinWidth = Double.NaN;
                            cell.MaxWidth = Double.NaN;
                            var @where = content.SourceNode.Attributes.Get(WidthId) as LengthAttribute;
                            if (@where != null)
                            {
                                cell.Width = @where.DistributeLength(this, null, false);
                            }
                            // Attribute 5908 on the cell itself wins. Otherwise VAlignId is
                            // searched on the cell and its ancestors, stopping before the table
                            // element. No value gives Middle. Types 7, 2, 8 and 1 give Top,
                            // Middle, Bottom and Baseline, and any other type gives Top.
                            ValueAttribute att = content.SourceNode.Attributes.Get(5908) ??
                                FindInheritedAttribute(content.SourceNode, VAlignId);
                            if (att == null)
                            {
                                cell.VerticalAlign = CellVerticalAlign.Middle;
                            }
                            else
                            {
                                switch (att.Type)
                                {
                                    case 7:
                                        cell.VerticalAlign = CellVerticalAlign.Top;
                                        break;
                                    case 2:
                                        cell.VerticalAlign = CellVerticalAlign.Middle;
                                        break;
                                    case 8:
                                        cell.VerticalAlign = CellVerticalAlign.Bottom;
                                        break;
                                    case 1:
                                        cell.VerticalAlign = CellVerticalAlign.Baseline;
                                        break;
                                    default:
                                        cell.VerticalAlign = CellVerticalAlign.Top;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a row group covering GroupSizes[groupIndex] rows from start, and every covered
        /// row in RowGroups refers to the same RowSpan. Groups without children are skipped. The
        /// first group is marked Top and the last one, by index against GroupSizes.Count, Bottom.
        /// Its borders use RowEnd scope, and its layout attributes are spread over all its rows and
        /// every column.
        /// </summary>
        private void AddRowGroup(IXmlNode group, TableContent table, int groupIndex, int start, EdgeValues parentSize)
        {
            if (group.Children != null && group.Children.Count > 0)
            {
                Side? side = null;
                if (groupIndex == 0)
                {
                    side = Side.Top;
                }
                else if (groupIndex == table.GroupSizes.Count - 1)
                {
                    side = Side.Bottom;
                }

                IMutableSideValues<Border> borders = GetBorders(group, BorderScope.RowEnd, side);
                int length = table.GroupSizes[groupIndex];
                TableContent.RowSpan tmp = new TableContent.RowSpan(start, length, borders, group);
                for (int i = 0; i < length; i++)
                {
                    table.RowGroups[start + i] = tmp;
                }
                var layout = GetLayoutAttributes(group);
                if (layout != null)
                {
                    ApplyLayoutAttributes(table, layout, tmp.Start, tmp.Span, 0, table.Columns);
                }
            }
        }

        /// <summary>
        /// Adds one column element to ColumnSlots and advances columnIndex past it. The ColSpan
        /// value is raised to at least 1, then cut to fit the grid: with 4 columns, columnIndex 3
        /// and span 3, span becomes 1. Once the grid is full, span becomes 0, nothing is stored and
        /// columnIndex does not move. A column's own width replaces the width passed in from its
        /// group.
        /// </summary>
        private void AddColumn(IXmlNode column, TableContent table, ref int columnIndex, LengthAttribute width, EdgeValues parentSize, BorderScope scope)
        {
            int span = ((IntegerAttribute) column.Attributes[(AttributeKey) Schema.ColSpan]).Value;
            if (span < 1)
            {
                span = 1;
            }

            var @where = column.Attributes.Get(WidthId) as LengthAttribute;
            if (@where != null)
            {
                width = @where.DistributeLength(this, null, true);
            }
            if (columnIndex + span > table.Columns)
            {
                span = table.Columns - columnIndex;
            }
            // The first column is marked Left and a column ending at the last grid column Right; a
            // single column covering the whole grid gets Left only.
            Side? side = null;
            if (columnIndex == 0)
            {
                side = Side.Left;
            }
            else if (columnIndex + span == table.Columns)
            {
                side = Side.Right;
            }
            IMutableSideValues<Border> borders = GetBorders(column, scope, side);
            TableContent.CellSlot tmp = new TableContent.CellSlot(columnIndex, span, width, borders, column);
            // All covered slots point to one CellSlot, which lets the column layout pass in
            // OnArrangeContent skip ahead by its Span.
            int i = columnIndex;
            columnIndex = columnIndex + span;
            while (i < columnIndex)
            {
                table.ColumnSlots[i] = tmp;
                i++;
            }
        }

        /// <summary>
        /// A group with no child columns is treated as a single column with ColumnEnd scope, and
        /// groupColumnIndex advances by the columns it took. Otherwise each child becomes a column
        /// with ColumnStart scope and the group's width as its default. A GridSpanRow with
        /// ColumnEnd borders is then stored in SpanRows for every column the children covered. If
        /// the children took no columns, the method returns without a span and without advancing
        /// groupColumnIndex.
        /// </summary>
        private void AddColumnGroup(IXmlNode group, TableContent table, ref int groupColumnIndex, ref int columnIndex, EdgeValues parentSize)
        {
            if (group.Children == null || group.Children.Count == 0)
            {
                int cnt = columnIndex;
                AddColumn(group, table, ref columnIndex, null, parentSize, BorderScope.ColumnEnd);
                groupColumnIndex += (columnIndex - cnt);
            }
            else
            {
                LengthAttribute width = group.Attributes.Get(WidthId) as LengthAttribute;
                if (width != null)
                {
                    width = width.DistributeLength(this, null, true);
                }
                int num = columnIndex;
                foreach (IXmlNode column in group.Children)
                {
                    AddColumn(column, table, ref columnIndex, width, parentSize, BorderScope.ColumnStart);
                }
                int count = columnIndex - num;
                if (count == 0)
                {
                    return;
                }

                Side? side = null;
                if (groupColumnIndex == 0)
                {
                    side = Side.Left;
                }
                else if (groupColumnIndex + count == table.Columns)
                {
                    side = Side.Right;
                }

                IMutableSideValues<Border> borders = GetBorders(group, BorderScope.ColumnEnd, side);
                TableContent.GridSpanRow o = new TableContent.GridSpanRow(groupColumnIndex, count, borders, group);
                for (int i = groupColumnIndex; i < groupColumnIndex + count; i++)
                {
                    table.SpanRows[i] = o;
                }
                groupColumnIndex += count;
            }
        }

        /// <summary>
        /// Collects, by BaseCode, the attributes a row, group or column passes on to its cells, in
        /// four fixed slots: VAlignId, AlignId, 809 and 817. Only VAlignId or AlignId makes the
        /// result non-null, so a node carrying just 809 or 817 passes nothing on. Slots for absent
        /// attributes keep default pairs with a null Key.
        /// </summary>
        private static KeyValuePair<AttributeKey, ValueAttribute>[] GetLayoutAttributes(IXmlNode node)
        {
            var tmp = new KeyValuePair<AttributeKey, ValueAttribute>[4];
            bool hasLayout = false;
            foreach (KeyValuePair<AttributeKey, ValueAttribute> pair in node.Attributes)
            {
                switch (pair.Key.BaseCode)
                {
                    case VAlignId: //valign
                        hasLayout = true;
                        tmp[0] = pair;
                        break;
                    case AlignId: //align
                        hasLayout = true;
                        tmp[1] = pair;
                        break;
                    case 809: //bgcolor
                        tmp[2] = pair;
                        break;
                    case 817: //background
                        tmp[3] = pair;
                        break;
                }
            }

            if (!hasLayout)
                return null;

            return tmp;
        }

        /// <summary>
        /// Writes the layout slots onto each cell whose origin lies in the given row and column
        /// range. It changes the cell's source-node attributes, so later reads in OnArrangeContent
        /// see the values. The VAlignId slot is copied when the cell has no VAlignId of its own.
        /// Slots 1 to 3 are copied only when the cell lacks AlignId and the layout has one; 809 and
        /// 817 then travel with it and may replace the cell's own values.
        /// </summary>
        private static void ApplyLayoutAttributes(TableContent table, KeyValuePair<AttributeKey, ValueAttribute>[] layout,
                                         int row, int rowCount, int column, int columnCount)
        {
            for (int i = row; i < row + rowCount; i++)
            {
                for (int j = column; j < column + columnCount; j++)
                {
                    int top;
                    TableContent.TableCell cell = table.GetCell(i, j, out top);
                    if (cell != null)
                    {
                        if (cell.Row + top == i && cell.Column == j)
                        {
                            IXmlNode item = cell.Content.SourceNode;

                            if ((item.Attributes.Get(VAlignId) == null)
                                && (layout[0].Key != null))
                            {
                                item.Attributes[layout[0].Key] = layout[0].Value;
                            }

                            if ((item.Attributes.Get(AlignId) == null)
                                && (layout[1].Key != null))
                            {
                                for (int k = 1; k < 4; k++)
                                {
                                    if (layout[k].Key != null)
                                    {
                                        item.Attributes[layout[k].Key] = layout[k].Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A zero height is replaced by the content's Length; any other height, or a null content,
        /// leaves height as it is.
        /// </summary>
        protected override void AdjustHeight(ContentElement content, ref double height)
        {
            if (height == 0 && content != null)
            {
                height = content.Length;
            }
        }

        /// <summary>
        /// Return computed value of width in points
        /// </summary>
        /// <param name="width">Attribute</param>
        /// <returns>Value in points</returns>
        private double GetBorderWidth(NumberAttribute width)
        {
            // The width is read in its own unit, then multiplied by the box's scaled
            // Factor-to-Scale value, the same value CreateTableBorders uses for fullWidth.
            double r = width.GetLength(width.Unit, null, null);
            return r * this.GetScaledValue(AttributeKind.Factor, AttributeKind.Scale, null);
        }

        #region table and cell layout

        /// <summary>
        /// Table borders
        /// </summary>
        /// <param name="table">Table element whose borders are defined</param>
        /// <param name="doubleBorders">Whether outset and inset borders are used</param>
        /// <returns>Four borders</returns>
        private IMutableSideValues<Border> CreateTableBorders(IXmlNode table, bool doubleBorders)
        {
            // Borders parsed from the table markup are kept unless the parser returns the shared
            // BoxModel.EmptyBorders instance. In that case a BorderWidth value, or a unit width
            // when only attribute 2280 is present, produces an override border: Outset or Ridge
            // depending on doubleBorders. The type of attribute 2280 chooses which sides get it.
            // The method also fills the row, column or cell fallback fields for collapseMode.
            Border.BorderParser parser = ((DocumentFormatter) Options).Borders;
            IMutableSideValues<Border> rt = parser.Parse(table, this, false);
            NumberAttribute width = table.Attributes[(AttributeKey) Schema.BorderWidth] as NumberAttribute;
            ValueAttribute border = table.Attributes.Get(2280);
            double splittedWidth = Double.NaN;
            // fullWidth is one unit converted through GetScaledValue; it sizes the attribute-only
            // case and every cell rule below.
            double fullWidth = GetScaledValue(AttributeKind.Factor, AttributeKind.Scale, null);
            if (width != null)
            {
                splittedWidth = GetBorderWidth(width);
            }
            else if (border != null)
            {
                splittedWidth = 1 * fullWidth;
            }
            ColorValue blackColor = new ColorValue(SRgbColorSpace.Instance, new double[3]);
            Border overrideBorder = null;
            // The test is by reference, so only the shared EmptyBorders object counts as no
            // borders. A NaN or non-positive width also produces no override.
            if ((ReferenceEquals(rt, BoxModel.EmptyBorders)) && (!double.IsNaN(splittedWidth)) && (splittedWidth > 0))
            {
                if (doubleBorders)
                {
                    overrideBorder = new Border(splittedWidth, blackColor, BorderStyle.Outset, false);
                }
                else
                {
                    overrideBorder = new Border(splittedWidth, blackColor, BorderStyle.Ridge, false);
                }
            }
            if (overrideBorder != null)
            {
                // Without attribute 2280 the override goes into the two-argument SideMap. With it,
                // the attribute's type selects a side pattern, type 1 clears all sides through
                // SingleValue, and an unlisted type keeps the parsed result.
                if (border == null)
                {
                    rt = new SideMap<Border>(overrideBorder, overrideBorder);
                }
                else
                {
                    switch (border.Type)
                    {
                        case 2:
                            rt = new SideMap<Border>(Border.Empty,
                                                 Border.Empty,
                                                 Border.Empty,
                                                 overrideBorder);
                            break;
                        case 3:
                            rt = new SideMap<Border>(Border.Empty,
                                                 overrideBorder,
                                                 Border.Empty,
                                                 Border.Empty);
                            break;
                        case 8:
                        case 9:
                            rt = new SideMap<Border>(overrideBorder,
                                                 overrideBorder);
                            break;
                        case 4:
                            rt = new SideMap<Border>(Border.Empty,
                                                 overrideBorder,
                                                 Border.Empty,
                                                 overrideBorder);
                            break;
                        case 6:
                            rt = new SideMap<Border>(overrideBorder,
                                                 Border.Empty,
                                                 Border.Empty,
                                                 Border.Empty);
                            break;
                        case 7:
                            rt = new SideMap<Border>(Border.Empty,
                                                 Border.Empty,
                                                 overrideBorder,
                                                 Border.Empty);
                            break;
                        case 1:
                            rt = new SingleValue<Border>(Border.Empty);
                            break;
                        case 5:
                            rt = new SideMap<Border>(overrideBorder,
                                                 Border.Empty,
                                                 overrideBorder,
                                                 Border.Empty);
                            break;
                    }
                }
            }

            Border cellBorder;
            // Cell rules are always fullWidth wide: Inset in blackColor for double borders,
            // otherwise Solid in its Gray.
            if (doubleBorders)
            {
                cellBorder = new Border(fullWidth, blackColor, BorderStyle.Inset, false);
            }
            else
            {
                cellBorder = new Border(fullWidth, blackColor.Gray, BorderStyle.Solid, false);
            }
            // Only the fields for the current collapseMode are assigned. Modes 0 and 3 set both
            // row and column rules, 1 only the column rules, 2 only the row rules, and -1 an empty
            // table border. Any other mode, including the -2 default, uses the cell rule as
            // tableBorders only when a BorderWidth attribute gave a positive width.
            switch (this.collapseMode)
            {
                case -1:
                    this.tableBorders = new SingleValue<Border>(Border.Empty);
                    break;

                case 0:
                case 3:
                    // Row rules are on the top and bottom sides, column rules on left and right.
                    // This follows the argument order used by SideMap elsewhere in this class.
                    this.rowBorders = new SideMap<Border>(Border.Empty, cellBorder, Border.Empty, cellBorder);
                    this.columnBorders = new SideMap<Border>(cellBorder, Border.Empty, cellBorder, Border.Empty);
                    break;

                case 1:
                    this.columnBorders = new SideMap<Border>(cellBorder, Border.Empty, cellBorder, Border.Empty);
                    break;

                case 2:
                    this.rowBorders = new SideMap<Border>(Border.Empty, cellBorder, Border.Empty, cellBorder);
                    break;

                default:
                    if ((width != null) && (splittedWidth > 0))
                    {
                        this.tableBorders = new SideMap<Border>(cellBorder, cellBorder);
                    }
                    else
                    {
                        this.tableBorders = new SingleValue<Border>(Border.Empty);
                    }
                    break;
            }

            return rt;
        }

        /// <summary>
        /// Tells GetBorders which fallback to use when an element defines no borders of its own:
        /// Cell maps to tableBorders, ColumnStart and ColumnEnd to the column rules, and RowStart
        /// and RowEnd to the row rules.
        /// </summary>
        private enum BorderScope
        {
            Cell, RowStart, RowEnd, ColumnStart, ColumnEnd
        }

        //row or column of the cell
        private IMutableSideValues<Border> GetBorders(IXmlNode node, BorderScope scope, Side? side)
        {
            // Element borders from markup win; fallbacks apply only when the parser returns the
            // shared EmptyBorders instance. Cell returns tableBorders when set. ColumnStart
            // returns the column rules in modes 0, 1 and 3, ColumnEnd only in mode 3. RowStart
            // returns the row rules in modes 0 and 2, RowEnd in modes 2 and 3. Every other case
            // returns the parsed empty value.
            Border.BorderParser parser = ((DocumentFormatter) Options).Borders;
            IMutableSideValues<Border> rt = parser.Parse(node, this, false);
            if (ReferenceEquals(rt, BoxModel.EmptyBorders))
            {
                switch (scope)
                {
                    case BorderScope.Cell:
                        if (tableBorders != null)
                        {
                            return tableBorders;
                        }
                        break;
                    case BorderScope.ColumnStart:
                        if (columnBorders != null)
                        {
                            switch (this.collapseMode)
                            {
                                case 0:
                                case 1:
                                case 3:
                                {
                                    // An inner column (side null) shares the columnBorders object
                                    // itself. An edge column gets Clone(false) of it with the
                                    // outer side set to null: Left for the first column, Right for
                                    // the last. Any other side throws InvalidOperationException.
                                    if (side == null)
                                    {
                                        return this.columnBorders;
                                    }
                                    switch (side)
                                    {
                                        case Side.Left:
                                        {
                                            IMutableSideValues<Border> borders = this.columnBorders.Clone(false);
                                            borders[Side.Left] = null;
                                            return borders;
                                        }
                                        case Side.Right:
                                        {
                                            IMutableSideValues<Border> borders = this.columnBorders.Clone(false);
                                            borders[Side.Right] = null;
                                            return borders;
                                        }
                                        default:
                                            throw new InvalidOperationException("Invalid side for column case");
                                    }
                                }
                            }
                        }
                        break;
                    case BorderScope.ColumnEnd:
                        // Column groups, and groups acting as a single column, get the column
                        // rules only in mode 3, with the same edge handling as ColumnStart.
                        if ((columnBorders != null) && (this.collapseMode == 3))
                        {
                            if (side == null)
                            {
                                return this.columnBorders;
                            }
                            switch (side)
                            {
                                case Side.Left:
                                    {
                                        IMutableSideValues<Border> borders = this.columnBorders.Clone(false);
                                        borders[Side.Left] = null;
                                        return borders;
                                    }
                                case Side.Right:
                                    {
                                        IMutableSideValues<Border> borders = this.columnBorders.Clone(false);
                                        borders[Side.Right] = null;
                                        return borders;
                                    }
                                default:
                                    throw new InvalidOperationException("Invalid side for column case");
                            }
                        }
                        break;
                    case BorderScope.RowStart:
                        if (rowBorders != null)
                        {
                            switch (this.collapseMode)
                            {
                                case 0:
                                case 2:
                                {
                                    // Rows follow the same pattern, nulling Top for the first row
                                    // and Bottom for the last; a Left or Right side here throws.
                                    if (side == null)
                                    {
                                        return this.rowBorders;
                                    }
                                    switch (side)
                                    {
                                        case Side.Bottom:
                                        {
                                            IMutableSideValues<Border> borders = this.rowBorders.Clone(false);
                                            borders[Side.Bottom] = null;
                                            return borders;
                                        }
                                        case Side.Top:
                                        {
                                            IMutableSideValues<Border> borders = this.rowBorders.Clone(false);
                                            borders[Side.Top] = null;
                                            return borders;
                                        }
                                        default:
                                            throw new InvalidOperationException("Invalid side for column case");
                                    }
                                }
                            }
                        }
                        break;
                    case BorderScope.RowEnd:
                        if (rowBorders != null)
                        {
                            // Row groups get the row rules in modes 2 and 3, while single rows get
                            // them in modes 0 and 2.
                            switch (this.collapseMode)
                            {
                                case 2:
                                case 3:
                                {
                                    if (side == null)
                                    {
                                        return this.rowBorders;
                                    }
                                    switch (side)
                                    {
                                        case Side.Bottom:
                                        {
                                            IMutableSideValues<Border> borders = this.rowBorders.Clone(false);
                                            borders[Side.Bottom] = null;
                                            return borders;
                                        }
                                        case Side.Top:
                                        {
                                            IMutableSideValues<Border> borders = this.rowBorders.Clone(false);
                                            borders[Side.Top] = null;
                                            return borders;
                                        }
                                        default:
                                            throw new InvalidOperationException("Invalid side for column case");
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            return rt;
        }

        #endregion table and cell layout

        #region Image
        /// <summary>
        /// Sizing state for replaced content, computed once and cached under
        /// DataKeys.LayoutStateKey; later calls return the cached object. The image comes from the
        /// Source attribute of one of the listed element codes or base codes, and with no image the
        /// method throws. Requested lengths from segments are turned into scale factors against the
        /// image's intrinsic size.
        /// </summary>
        protected override Dalronia.Formatting.Layout.LayoutBox.LayoutState CreateLayoutState(IMutableSideValues<Interval> segments)
        {
            Dalronia.Formatting.Layout.LayoutBox.LayoutState state = this.GetData<Dalronia.Formatting.Layout.LayoutBox.LayoutState>(DataKeys.LayoutStateKey, null);
            if (state != null)
            {
                return state;
            }
            state = new Dalronia.Formatting.Layout.LayoutBox.LayoutState();
            state.IsLocked = false;
            this.SetData<Dalronia.Formatting.Layout.LayoutBox.LayoutState>(DataKeys.LayoutStateKey, state);
            IXmlNode ics = Content2.SourceNode;
            if ((ics.Name.Code == ImageElementId) ||
                (ics.Name.Code == 3708) ||
                (ics.Name.Code == 2732) ||
                (ics.Name.Code == 4659) ||
                (ics.Name.Code == 1776) ||
                (ics.Name.BaseCode == 5274) ||
                (ics.Name.BaseCode == 3292))
            {
                ContentSourceAttribute o = ics.Attributes[(AttributeKey) Schema.Source] as ContentSourceAttribute;
                if (o != null)
                {
                    state.Outline = o.Image;
                }
            }
            if (state.Outline == null)
            {
                throw new InvalidOperationException("no image");
            }
            state.Segments = new SideMap<Dalronia.Formatting.Layout.LayoutBox.LayoutState.RowPlan>((new Dalronia.Formatting.Layout.LayoutBox.LayoutState.RowPlan()), (new Dalronia.Formatting.Layout.LayoutBox.LayoutState.RowPlan()));
            BoundingBox bounds = state.Outline.BBox;
            // MinHeight holds the intrinsic size on each axis: the bounding-box width for Left and
            // the height for Top. Both length rules are proportional with value 0.
            state.Segments[Edges.Left].MinHeight = bounds.Width;
            state.Segments[Edges.Left].LengthRule = new NumberAttribute(0, AttributeKind.Proportional);
            state.Segments[Edges.Top].MinHeight = bounds.Height;
            state.Segments[Edges.Top].LengthRule = new NumberAttribute(0, AttributeKind.Proportional);

            // Each requested min, value and max is divided by the intrinsic size, so a 200-wide
            // image asked for 100 gets 0.5. Parts left NaN in the request keep the starting value
            // from the Interval constructor.
            Interval width = new Interval(Double.NaN, 1, Double.NaN);
            Interval scale = segments[Edges.Left];
            if (!Double.IsNaN(scale.min))
            {
                width.min = scale.min / state.Segments[Edges.Left].MinHeight;
            }

            if (!Double.IsNaN(scale.Value))
            {
                width.Value = scale.Value / state.Segments[Edges.Left].MinHeight;
            }

            if (!Double.IsNaN(scale.max))
            {
                width.max = scale.max / state.Segments[Edges.Left].MinHeight;
            }

            Interval height = new Interval(Double.NaN, 1, Double.NaN);
            Interval heightScale = segments[Edges.Top];
            if (!Double.IsNaN(heightScale.min))
            {
                height.min = heightScale.min / state.Segments[Edges.Top].MinHeight;
            }

            if (!Double.IsNaN(heightScale.Value))
            {
                height.Value = heightScale.Value / state.Segments[Edges.Top].MinHeight;
            }

            if (!Double.IsNaN(heightScale.max))
            {
                height.max = heightScale.max / state.Segments[Edges.Top].MinHeight;
            }

            // When only one axis was requested, the other copies its three factors and IsLocked is
            // set, which keeps the aspect ratio: a request of 100 on a 200-wide axis alone scales
            // both axes by 0.5. When both axes or neither were requested, each keeps its own
            // factors and IsLocked stays false.
            if ((heightScale.IsNaN) && (!scale.IsNaN))
            {
                height.Value = width.Value;
                height.min = width.min;
                height.max = width.max;
                state.IsLocked = true;
            }
            else if ((!heightScale.IsNaN) && (scale.IsNaN))
            {
                width.Value = height.Value;
                width.min = height.min;
                width.max = height.max;
                state.IsLocked = true;
            }

            // ClampValue runs on each interval before it is stored as Rounding on its axis.
            width.ClampValue();
            height.ClampValue();

            state.Segments[Edges.Left].Rounding = width;
            state.Segments[Edges.Top].Rounding = height;

            return state;
        }

        /// <summary>
        /// Only a Container whose source is an ImageElementId element gets a graphic: a clip region
        /// holding one rectangle of the border box at origin, built with a fresh direction of 0 in
        /// this box's orientation. Every other box returns null.
        /// </summary>
        protected override Brush2 CreateGraphic(Vector origin)
        {
            if (Style.Type == Dalronia.Formatting.Layout.ContentKind.Container &&
                Content2 != null &&
                Content2.SourceNode.Name.Code == ImageElementId)
            {
                Brush2 rt = new Brush2();
                ClipPath<double> lazy = new ClipPath<double>();
                BoundingBox box = Offsets.BorderBox.GetBounds(origin, LayoutContext.Create(0, Edges.Orientation));
                lazy.Rect(box.Left, box.Bottom, box.Right, box.Top);
                rt.Items.Add(lazy);
                return rt;
            }
            return null;
        }

        #endregion

        #region References

        /// <summary>
        /// Width and height intervals are built only for nodes whose Depth has bit 0x1000 set;
        /// other nodes, and boxes without content, get NaN on both axes. Element code 2328 gets a
        /// fixed width entry of 0 at priority 3, and its attributes are ignored. For other nodes
        /// the listed attributes fill the intervals, and attribute 4897 sets the height at priority
        /// 0 only on local name 2560.
        /// </summary>
        public override IMutableSideValues<Interval> CreateMeasures()
        {
            IXmlNode node = this.Content2 == null ? null : this.Content2.SourceNode;
            if (node != null && (node.Depth & 0x1000) != 0)
            {
                IMutableSideValues<Interval.PrioritizedInterval> ru = new SideMap<Interval.PrioritizedInterval>(new Interval.PrioritizedInterval(double.NaN),
                                                              new Interval.PrioritizedInterval(double.NaN));
                if (node.Name.Code == 2328)
                {
                    ru[Edges.Left].Set(0, 3, true, true, true);

                    return new SideMap<Interval>(ru[Side.Left].Create(),
                                            ru[Side.Top].Create());
                }
                foreach (KeyValuePair<AttributeKey, ValueAttribute> kvp in node.Attributes)
                {
                    switch (kvp.Key.Id)
                    {
                        case WidthId:
                            // Priority 3 with all three flags, so this sets min, value and max
                            // together; the min and max variants below touch only their own bound,
                            // at priority 4.
                            SetLengthFromAttribute(kvp, node, ru[Edges.Left], true, true, true, 3, Edges.Left);
                            break;

                        case 3429://min-width
                            SetLengthFromAttribute(kvp, node, ru[Edges.Left], true, false, false, 4, Edges.Left);
                            break;

                        case 3327://max-width
                            SetLengthFromAttribute(kvp, node, ru[Edges.Left], false, false, true, 4, Edges.Left);
                            break;

                        case 4897:
                            if (node.Name.LocalName.Id == 2560)
                            {
                                SetLengthFromAttribute(kvp, node, ru[Edges.Top], true, true, true, 0, Edges.Top);
                            }

                            break;

                        case 2486://height
                            SetLengthFromAttribute(kvp, node, ru[Edges.Top], true, true, true, 3, Edges.Top);
                            break;

                        case 3399://min-height
                            SetLengthFromAttribute(kvp, node, ru[Edges.Top], true, false, false, 4, Edges.Top);
                            break;

                        case 3309://max-height
                            SetLengthFromAttribute(kvp, node, ru[Edges.Top], false, false, true, 4, Edges.Top);
                            break;
                    }
                }
                return new SideMap<Interval>(ru[Side.Left].Create(), ru[Side.Top].Create());
            }

            return new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
        }

        /// <summary>
        /// Resolves the attribute in the node's context and writes it into the interval at the
        /// given priority, touching only the bounds flagged by min, value and max. Types 0 and 1,
        /// and unlisted types, leave the interval alone. Type 2 writes NaN. Type -1 writes the
        /// computed length, passing the side's flag value combined with 3072 as the last argument.
        /// </summary>
        public void SetLengthFromAttribute(KeyValuePair<AttributeKey, ValueAttribute> kvp,
                                       IXmlNode node,
                                       Interval.PrioritizedInterval interval,
                                       bool min,
                                       bool value,
                                       bool max,
                                       int priority,
                                       Side side)
        {
            ValueAttribute attr = kvp.Key.Resolve(node, kvp.Value);

            if (attr != null)
            {
                switch (attr.Type)
                {
                    case 0:
                    case 1:
                        break;
                    case 2:
                        interval.Set(Double.NaN, priority, min, value, max);
                        break;
                    case -1:
                        interval.Set(((LengthAttribute) attr).GetLength(AttributeKind.Scale, this, (int) side | 3072),
                                  priority,
                                  min,
                                  value,
                                  max);
                        break;
                }
            }
        }
        #endregion //references

        #region Inline/Block

        /// <summary>
        /// Returns 2 only for element code 2328 with Depth bit 0x1000 set, the same node test
        /// CreateMeasures uses; every other box returns -1.
        /// </summary>
        protected override int GetDisplayAlign2()
        {
            IXmlNode node = this.Content2 == null ? null : this.Content2.SourceNode;
            if (node != null && node.Name.Code == 2328 &&
                (node.Depth & 0x1000) != 0)
            {
                return 2;
            }

            return -1;
        }

        /// <summary>
        /// Only element codes 5446 and 5544 carry a display alignment; all other boxes, and boxes
        /// without content or source node, return 0. The DisplayAlign property is tried first, then
        /// the node's own VAlignId attribute. A node with neither returns 1, and unlisted types
        /// return 0.
        /// </summary>
        protected internal override int GetDisplayAlign()
        {
            if (Content2 == null)
            {
                return 0;
            }
            IXmlNode node = Content2.SourceNode;
            if (node == null)
            {
                return 0;
            }
            switch (node.Name.Code)
            {
                case 5446:
                case 5544:
                    ValueAttribute attr =
                        Names.DisplayAlign.Resolve(Content2.SourceNode) ?? Content2.SourceNode.Attributes.Get(VAlignId);
                    if (attr != null)
                    {
                        switch (attr.Type)
                        {
                            case 8:
                                // bottom
                                return 2;

                            case 2:
                                // middle
                                return 1;

                            case 7:
                                // top
                                return 0;

                            default:
                                return 0;
                        }
                    }

                    return 1;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Text indent is read from the source element and computed with flag 2048; a missing
        /// attribute or a NaN length gives 0.
        /// </summary>
        protected override double LeadingOffset()
        {
            ValueAttribute attr = Names.TextIndent.Resolve(SourceElement);
            if (attr != null)
            {
                double size = (((LengthAttribute) attr).GetLength(AttributeKind.Scale, this, 2048));
                if (!double.IsNaN(size))
                    return size;
            }
            return 0;
        }

        /// <summary>
        /// Maps a vertical alignment type to a small integer depending on the row's position.
        /// Without a VerticalAlign value, the listed element codes fall back to an inherited
        /// AlignId. Codes 5446 and 5544 also reject type 15. When nothing is found, 5544 returns 1
        /// and the others return 0.
        /// </summary>
        internal override int CountRows(bool isFirst, bool isMiddle, bool isLast)
        {
            IXmlNode node = SourceElement;
            ValueAttribute attr = Names.VerticalAlign.Resolve(node);

            if (attr == null)
            {
                switch (node.Name.Code)
                {
                    case 1593:
                    case 2424:
                    case 2425:
                    case 2426:
                    case 2427:
                    case 2428:
                    case 2429:
                    case 3874:
                        attr = FindInheritedAttribute(node, AlignId);
                        if (attr != null)
                        {
                            break;
                        }
                        return 0;

                    case 5446:
                        attr = FindInheritedAttribute(node, AlignId);
                        if (attr != null && attr.Type != 15)
                        {
                            break;
                        }
                        return 0;

                    case 5544:
                        attr = FindInheritedAttribute(node, AlignId);
                        if (attr != null && attr.Type != 15)
                        {
                            break;
                        }
                        return 1;

                    default:
                        return 0;
                }
            }

            // First and last rows use a shorter mapping in which type 4 gives 0 instead of 3: a
            // middle row with type 4 returns 3, a first or last row returns 0. Types 2 and 6 give
            // 1 and 2 in both cases, and type 5 and unlisted types give 0.
            if ((isFirst || isLast))
            {
                switch (attr.Type)
                {
                    case 4:
                    case 5:
                        return 0;
                    case 2:
                        return 1;

                    case 6:
                        return 2;
                }
            }

            switch (attr.Type)
            {
                case 5:
                    return 0;

                case 2:
                    return 1;
                case 6:
                    return 2;
                case 4:
                    return 3;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the nearest attribute with the given id, starting at node and moving up through
        /// each parent. The search ends without a result at the root or at a TableElementId
        /// element, whose own attributes are not checked, so table-level values never reach cells
        /// through this lookup.
        /// </summary>
        private ValueAttribute FindInheritedAttribute(IXmlNode node, int id)
        {
            while (true)
            {
                if (node == null || node.Name.Code == TableElementId)
                {
                    return null;
                }
                ValueAttribute rt = node.Attributes.Get(id);
                if (rt != null)
                {
                    return rt;
                }
                node = node.Parent;
            }
        }

        /// <summary>
        /// The TextSpan is built once from the content layout bounds, with Int32.MaxValue for both
        /// counts, and cached on the box for later calls.
        /// </summary>
        protected internal override TextSpan GetTextLayout()
        {
            TextSpan dq = this.CachedTextSpan;
            if (dq == null)
            {
                Bounds bounds = this.Content2.Layout.Bounds;
                this.CachedTextSpan = dq = new TextSpan(Int32.MaxValue, Int32.MaxValue, bounds);
            }
            return dq;
        }

        /// <summary>
        /// Places a box's content vertically when the given height differs from its content size.
        /// The mode n comes from the Float property (type 1 or 2), else from the raw type of the
        /// node's AlignId attribute, else from the parent's VerticalAlign, where 2, 5 and 6 become
        /// 3, 1 and 2. Without a mode, or without content or source node, the base method decides.
        /// </summary>
        protected override void AdjustPosition(ContextState state, double height)
        {
            if (Content2 == null)
            {
                base.AdjustPosition(state, height);
                return;
            }

            IXmlNode vel = Content2.SourceNode;
            if (vel == null)
            {
                base.AdjustPosition(state, height);
                return;
            }

            ValueAttribute tableLayout = Names.VerticalAlign.Resolve(vel.Parent);
            ValueAttribute md = vel.Attributes.Get(AlignId);
            ValueAttribute align = Names.Float.Resolve(vel);
            int n = -1;
            if (align != null)
            {
                switch (align.Type)
                {
                    case 1:
                        n = 1;
                        break;
                    case 2:
                        n = 2;
                        break;
                }
            }
            if ((n == -1) && (md != null))
            {
                n = md.Type;
            }
            if ((n == -1) && (tableLayout != null))
            {
                switch (tableLayout.Type)
                {
                    case 2:
                        n = 3;
                        break;
                    case 5:
                        n = 1;
                        break;
                    case 6:
                        n = 2;
                        break;
                }
            }

            if (n == -1)
            {
                base.AdjustPosition(state, height);
                return;
            }
            // When the given height differs from the content size at the parent's start edge, half
            // the difference is the padding: height 50 with content 30 gives 10. Mode 3 adds 10 to
            // both the start and end offsets; modes that add to only one side add the whole 20.
            LayoutContext side = Parent.Edges;
            if (height != Offsets.ContentBox.Get(side.Start))
            {
                double padding = (height - Offsets.ContentBox.Get(side.Start)) / 2.0;
                switch (vel.Name.Code)
                {
                    // Codes 1593 and 2560 handle modes 1, 2 and 3, and the table element handles
                    // modes 3 and 2. Every other combination falls through to the last step, which
                    // adds the whole difference to the end side.
                    case 1593:
                    case 2560:
                        switch (n)
                        {
                            case 1: // top
                                Offsets[side.End] += padding * 2.0;
                                // Offsets and state.currentElement are changed together in every
                                // branch, so both record the same shift.
                                state.currentElement[side.End] += padding * 2.0;
                                return;
                            case 2: // middle
                                Offsets[side.Start] += (padding * 2.0);
                                state.currentElement[side.Start] += (padding * 2.0);
                                return;
                            case 3:
                                Offsets[side.End] += padding;
                                state.currentElement[side.End] += padding;
                                Offsets[side.Start] += padding;
                                state.currentElement[side.Start] += padding;
                                return;
                        }
                        break;
                    case TableElementId:
                        if (n == 3)
                        {
                            Offsets[side.End] += padding;
                            state.currentElement[side.End] += padding;
                            Offsets[side.Start] += padding;
                            state.currentElement[side.Start] += padding;
                            return;
                        }
                        if (n == 2)
                        {
                            Offsets[side.Start] += (padding * 2.0);
                            state.currentElement[side.Start] += (padding * 2.0);
                            return;
                        }
                        break;
                }

                Offsets[side.End] += (padding * 2.0);
                state.currentElement[side.End] += (padding * 2.0);
            }
        }
    }
}
