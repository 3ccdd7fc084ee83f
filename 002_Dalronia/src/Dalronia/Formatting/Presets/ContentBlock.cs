using Dalronia.Components;

namespace Dalronia.Formatting.Presets
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using PointD = Dalronia.Vector;
	using Vector = Dalronia.Formatting.EdgeValues;
	using BorderSide = Dalronia.Edges;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using AxisLength = Dalronia.Interval;
	using IResourceSet = Dalronia.Publisher.Rendering.LayerKey;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
	using AlignmentFlags = Dalronia.Alignment2;
	using static Dalronia.Drawing.Matrix2Geometry;
    /// <summary>
    /// Layout block whose overrides read the source document node behind its content (its name
    /// code, attributes and resolved style) to decide geometry and styling. Many overrides end in
    /// the CellLayout implementation when none of their cases match.
    /// </summary>
    public class ContentBlock : Dalronia.Formatting.Layout.CellLayout
    {
        /// <summary>
        /// Builds a block from an existing layout; all the work is left to the base constructor,
        /// and this class adds no state of its own.
        /// </summary>
        protected internal ContentBlock([Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Layout.CellLayout source) : base(source)
        {
        }

        /// <summary>
        /// Uses the content element itself as the XML source node. Both explicit casts throw
        /// InvalidCastException when the formatter is not a ContentFormatter or the content does
        /// not implement IXmlNode.
        /// </summary>
        protected internal ContentBlock([Dalronia.CodeMarkers.Tracked] ReportFormatter formatter, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Layout.BaseMarginFormatter definition, [Dalronia.CodeMarkers.Untracked] Dalronia.Formatting.Layout.CellLayout parent, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.ContentElement content, [Dalronia.CodeMarkers.Tracked] SideNames span, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.LayoutState state)
            : base((Dalronia.Formatting.Contents.ContentFormatter)formatter, definition, parent, content, (Dalronia.Xml.IXmlNode)content, span, state)
        {
        }

        /// <summary>
        /// Same as the previous constructor, but the source node is passed separately instead of
        /// being taken from the content element.
        /// </summary>
        protected internal ContentBlock([Dalronia.CodeMarkers.Tracked] ReportFormatter formatter, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Layout.BaseMarginFormatter definition, [Dalronia.CodeMarkers.Untracked] Dalronia.Formatting.Layout.CellLayout parent, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.ContentElement content, Dalronia.Xml.IXmlNode source, [Dalronia.CodeMarkers.Tracked] SideNames span, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.LayoutState state)
            : base((Dalronia.Formatting.Contents.ContentFormatter)formatter, definition, parent, content, source, span, state)
        {
        }

        /// <summary>
        /// Reported as true for every block of this type; what mirroring changes is decided by the
        /// base class.
        /// </summary>
        protected override bool IsMirrored => true;

        /// <summary>
        /// Starts from the base outline and may add one clip path: a horizontally unbounded band
        /// for Page blocks, or the exact empty-value box for Container blocks. For any other kind
        /// the base result is returned as is, which may be null.
        /// </summary>
        protected override Dalronia.Drawing.Graphics.ClipRegion CreateOutline(PointD origin)
        {
            Dalronia.Drawing.Graphics.ClipRegion result = base.CreateOutline(origin);

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Page)
            {
                // The base class may return no region; an empty one is created so the clip path
                // below has somewhere to go.
                if (result == null)
                {
                    result = new Dalronia.Drawing.Graphics.ClipRegion();
                }

                var direction = Parent == null ? SideNames.Default : Parent.Span;

                // The extents are converted to a value set that the next two statements widen; the
                // clip is built from these widened values rather than from Extents directly.
                var values = Extents.BaseValues.ToValues();

                // Page clips are widened by the margin stacks on both Before and After sides,
                // measured along the parent's direction. The page's default direction is used when
                // there is no parent.
                values[direction.Before] += Extents.MarginItems[direction.Before].Content.GetLength(false, false, -1d);
                values[direction.After] += Extents.MarginItems[direction.After].Content.GetLength(false, false, -1d);

                var clip = new Dalronia.Drawing.Graphics.ClipPath<double>();

                // The widened values are placed at the given origin using this block's own Span,
                // even though the margins were measured along the parent's direction.
                var bounds = values.GetBoundingBox(origin, Span);

                // The rectangle runs 1000 units past the left and right edges, so in practice only
                // the top and bottom cut. With bounds Left 0 and Right 500 the clip spans -1000 to
                // 1500 horizontally.
                clip.LineTo(bounds.Left - 1000, bounds.Bottom, bounds.Right + 1000, bounds.Top);

                result.Items.Add(clip);
            }

            // Checked independently of the Page branch, so a block of another kind still keeps its
            // base outline untouched.
            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Container)
            {
                if (result == null)
                {
                    result = new Dalronia.Drawing.Graphics.ClipRegion();
                }

                var clip = new Dalronia.Drawing.Graphics.ClipPath<double>();

                // Containers clip to their empty-value box with no widening, so their content
                // cannot paint outside it.
                var bounds = Extents.EmptyValues.GetBoundingBox(origin, Span);

                clip.LineTo(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);

                result.Items.Add(clip);
            }

            // Either the base outline, the base outline with one clip added, or a new region
            // holding only that clip.
            return result;
        }

        /// <summary>
        /// Reads back the content kind that ArrangePositions stores under the Alignment key; a
        /// block that has not been arranged yet reports Fill. Siblings and CreateTransform read
        /// this value on other blocks.
        /// </summary>
        internal BorderSide Placement => GetData(Dalronia.Formatting.Layout.DataKey.Alignment, BorderSide.Fill);

        /// <summary>
        /// Arranges this block between two positions: first it caps its extents against Top and
        /// Bottom siblings, then the base class arranges it, then the page wholeness flag and the
        /// wrap growth are updated.
        /// </summary>
        protected internal override void ArrangePositions(Dalronia.Formatting.Contents.FormatContent content,
                                                          Dalronia.Formatting.Contents.Positions.PositionInfo start,
                                                          Dalronia.Formatting.Contents.Positions.PositionInfo end)
        {
            // Stored first, so that siblings reading Placement during their own arrangement see
            // this block's kind.
            SetData(Dalronia.Formatting.Layout.DataKey.Alignment, content.Kind);

            // This adjustment applies only at a starting position without the Wrap flag. It keeps
            // this block from overlapping siblings placed at the top or bottom. The block's Before
            // extent is capped by a top sibling's After extent, and its After extent is adjusted
            // against a bottom sibling's Before extent.
            if (start != null && !start.Wrap)
            {
                // Every entry of the parent's page element list is cast to ContentBlock; an entry
                // of another type throws InvalidCastException.
                foreach (ContentBlock sibling in Parent.PageElement)
                {
                    // A Top sibling with After extent -20 caps this block's Before at 20: a Before
                    // of 35 becomes 20, a Before of 15 stays.
                    if (sibling.Placement == BorderSide.Top)
                    {
                        if (Extents[Parent.Span.Before] > -sibling.Extents[Parent.Span.After])
                        {
                            Extents[Parent.Span.Before] = -sibling.Extents[Parent.Span.After];
                        }
                    }
                    else if (sibling.Placement == BorderSide.Bottom && -Extents[Parent.Span.After] < sibling.Extents[Parent.Span.Before])
                    {
                        // With a Bottom sibling whose Before is 12 and this block's After at -5,
                        // the test 5 < 12 holds and After becomes -12.
                        Extents[Parent.Span.After] = -sibling.Extents[Parent.Span.Before];
                    }
                }
            }

            // The base arrangement runs after the capping, so it works with the capped extents.
            base.ArrangePositions(content, start, end);

            if (start != null && !start.Wrap)
            {
                // The page counts as whole only when the render state has neither a previous nor a
                // next part.
                RenderState.Page.IsWhole = !RenderState.HasPrevious && !RenderState.HasNext;
            }

            // For starting positions with the Wrap flag, the extent is grown to at least the
            // summed line extents of the children. The growth goes to the side opposite the
            // content kind: a Top block grows its After side so that Before plus After equals the
            // sum. With a sum of 30 and Before at 10, After becomes 20.
            if (start != null && start.Wrap)
            {
                // Without a placement in the render state the wrap growth is skipped.
                var state = RenderState.Placement;

                if (state != null)
                {
                    double height = 0;

                    // Sums the line extents of every child segment; with children of 10, 12 and 8
                    // the sum is 30.
                    foreach (Dalronia.Formatting.Layout.CellLayout child in ChildSegments)
                    {
                        height += child.LineState.Extent;
                    }

                    // The growth triggers when the base value on the After side is below the sum;
                    // otherwise the extents stay as arranged.
                    if (Extents.baseValues.GetValue(Span.After) < height)
                    {
                        if (content.Kind == BorderSide.Top)
                        {
                            Extents[Span.After] = height - Extents[Span.Before];
                        }
                        else
                        {
                            // For any other content kind the Before side takes the remainder: with
                            // a sum of 30 and After at 12, Before becomes 18.
                            Extents[Span.Before] = height - Extents[Span.After];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the block at its final position, with three kinds of extra work: margin
        /// collapsing between Field segments, queued placed elements for rows whose source parent
        /// has code 1172 or 3067, and bookmark positions for source children with id 3472.
        /// </summary>
        public override void Process(PointD origin, SideNames span)
        {
            // The style is expected to be a ReportFormatter; the cast throws otherwise.
            var formatter = (ReportFormatter)style;

            var kind = Definition.Type;

            if (kind == Dalronia.Formatting.Layout.ElementKind.Field)
            {
                // Applies only to a Field inside a Row that has no source node, and only when this
                // block's extents are a SpacingBox.
                if (Parent.Definition.Type == Dalronia.Formatting.Layout.ElementKind.Row && Parent.Content2.SourceNode == null && Extents is Dalronia.Formatting.SpacingBox)
                {
                    // The following segment, cast to ContentBlock; none exists for the last
                    // segment, and then nothing changes.
                    var next = (ContentBlock)ChildSegments.GetNext(this);

                    // This block's bottom offset grows by its whole bottom margin and the next
                    // block's top offset only by the part of its top margin beyond that, so the
                    // gap equals the larger margin. Bottom 10 and next top 14 add 10 and 4, a gap
                    // of 14; with next top 6 the Max gives 0 and the gap stays 10.
                    if (next != null)
                    {
                        ((Dalronia.Formatting.OffsetCoordinates)Extents.EmptyValues).Offset[Span.Bottom] += Extents.MarginItems[Span.Bottom].Content.GetLength(false, false, -1d);
                        ((Dalronia.Formatting.OffsetCoordinates)next.Extents.EmptyValues).Offset[Span.Top] += System.Math.Max(0d, next.Extents.MarginItems[Span.Top].Content.GetLength(false, false, -1d) - Extents.MarginItems[Span.Bottom].Content.GetLength(false, false, -1d));
                    }
                }
            }
            else if (kind == Dalronia.Formatting.Layout.ElementKind.Row && Content2.SourceNode != null && (Content2.SourceNode.Parent.Name.LocalName.Code == 1172 || Content2.SourceNode.Parent.Name.LocalName.Code == 3067) && !style.IsFirstPass)
            {
                // Reached only for a Row whose source parent has code 1172 or 3067, outside the
                // first pass. The base runs first so that Extents and Origin hold their final
                // values before the bounds below are read.
                base.Process(origin, span);

                switch (Content2.SourceNode.Parent.Name.LocalName.Code)
                {
                    case 1172:
                        // The relation id attribute of the source parent, looked up through the
                        // formatter's format names.
                        var relation = Content2.SourceNode.Parent.Attributes[formatter.FormatNames.RelationIdAttribute];

                        if (relation != null && !style.IsFirstPass)
                        {
                            var relationId = relation.ToString();

                            // The relationships come from the stylesheet that the source node
                            // resolves in the source content's package.
                            var relationships = ((ElementNode)Content2.SourceNode).ResolveStylesheet(formatter.sourceContent.Package).Relationships;

                            var target = relationships[relationId].TargetPath;

                            // One leading slash is stripped, so "/a/b" becomes "a/b"; any other
                            // target is used unchanged.
                            if (target.StartsWith("/"))
                            {
                                target = target.Substring(1);
                            }

                            // The bounds use the block's Origin property with the span passed in,
                            // not the origin argument.
                            var bounds = Extents.BaseValues.GetBoundingBox(Origin, span);

                            // The queued element carries the bounds, the page of the nearest
                            // Wrapper ancestor and a resource created from the target path; the
                            // canvas handles it later.
                            Canvas.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(bounds, GetParent(Dalronia.Formatting.Layout.ElementKind.Wrapper).RenderState.Page, Canvas.Source.Host.Fonts.CreateFont(target, null, true, Content2.Tree), null));
                        }

                        // The same source parent can carry both attributes, in which case two
                        // placed elements are queued for the same bounds.
                        var anchor = Content2.SourceNode.Parent.Attributes[formatter.FormatNames.HyperlinkAnchorAttribute];

                        if (anchor != null && !style.IsFirstPass)
                        {
                            var anchorName = anchor.ToString();

                            if (anchorName.StartsWith("/"))
                            {
                                anchorName = anchorName.Substring(1);
                            }

                            var anchorBounds = Extents.BaseValues.GetBoundingBox(Origin, span);

                            // Unlike the relation branch, the anchor name goes to CreateImage
                            // together with the content tree cast to PageBuilder.
                            Canvas.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(anchorBounds, GetParent(Dalronia.Formatting.Layout.ElementKind.Wrapper).RenderState.Page, Canvas.Source.Host.Fonts.CreateImage(anchorName, (Dalronia.Publisher.Layout.PageBuilder)Content2.Tree), null));
                        }

                        // Returns without the second base call and the bookmark scan, since base
                        // processing already ran for this row.
                        return;

                    // This code reads only the hyperlink anchor attribute, but hands it to
                    // CreateFont as the relation branch does.
                    case 3067:
                        var link = Content2.SourceNode.Parent.Attributes[formatter.FormatNames.HyperlinkAnchorAttribute];

                        if (link != null && !style.IsFirstPass)
                        {
                            var linkTarget = link.ToString();

                            if (linkTarget.StartsWith("/"))
                            {
                                linkTarget = linkTarget.Substring(1);
                            }

                            var linkBounds = Extents.BaseValues.GetBoundingBox(Origin, span);

                            Canvas.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(linkBounds, GetParent(Dalronia.Formatting.Layout.ElementKind.Wrapper).RenderState.Page, Canvas.Source.Host.Fonts.CreateFont(linkTarget, null, true, Content2.Tree), null));
                        }

                        // Returns for the same reason as the other case: base processing already
                        // ran.
                        return;
                }
            }

            // Every block not caught by the row case gets here, including a Field whose offsets
            // were just adjusted.
            base.Process(origin, span);

            if (Content2 != null && Content2.SourceNode != null)
            {
                foreach (ElementNode child in Content2.SourceNode.Children)
                {
                    // Only source children whose name id is 3472 and that carry the bookmark name
                    // attribute record a position.
                    if (child.NameId == 3472)
                    {
                        var attribute = child.Attributes[formatter.FormatNames.BookmarkNameAttribute];

                        if (attribute != null && !style.IsFirstPass)
                        {
                            // The AddPosition step runs only when the host target is a Page. Its bounds
                            // are transformed by the page's current EndArrow transform before use.
                            if (style.Host.Source is Dalronia.Publisher.Rendering.Page page)
                            {
                                // Every matching child records this block's bounds, not its own,
                                // under the entry keyed by the attribute text.
                                style.Host.Factory.Styles[attribute.ToString(), style].AddPosition(page, page.State.EndArrow.Transform((IRectangleGeometry)Extents.BaseValues.GetBoundingBox(Origin, span)).BBox);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the style box painted behind the block: a page background for n221B, none for
        /// Wrapper, a frame box when the parent is Fixed, and otherwise a highlight or section
        /// shading chosen by the content's name code. Anything unmatched gets no style box.
        /// </summary>
        internal override Dalronia.Xml.Styles.Style BuildStyleBox()
        {
            switch (Definition.Type)
            {
                case Dalronia.Formatting.Layout.ElementKind.n221B:
                    return CreatePageBackground();

                case Dalronia.Formatting.Layout.ElementKind.Wrapper:
                    return null;

                default:
                    // The Fixed parent test comes before the name code, so a block in a Fixed
                    // parent always gets the frame box.
                    if (Parent.Definition.Type == Dalronia.Formatting.Layout.ElementKind.Fixed)
                    {
                        return CreateFrameBox();
                    }

                    var content = Content2;

                    if (content != null && content.SourceNode != null)
                    {
                        // The name code read here is the content element's own name, through its
                        // IXmlNode cast, not its source node's.
                        switch (((Dalronia.Xml.IXmlNode)content).Name.LocalName.Code)
                        {
                            case 564:
                                return CreateHighlightBox(content);

                            case 1378:
                                return CreateSectionShading(content);
                        }
                    }

                    return null;
            }
        }

        /// <summary>
        /// Walks up the content element chain to the first element whose source node has local name
        /// id 628 and returns that node's style. Elements without a source node are passed over;
        /// the empty loop body leaves all work in the loop header.
        /// </summary>
        private Dalronia.Document.Styling.Style FindSectionStyle(Dalronia.Formatting.Contents.ContentElement element)
        {
            var current = element;

            for (; current != null && (current.SourceNode == null || current.SourceNode.Name.LocalNameId != 628); current = current.ParentElement)
            {
            }

            // When the walk runs off the top, current is null and so is the result.
            return current?.SourceNode == null ? null : ((ElementNode)current.SourceNode).style;
        }

        /// <summary>
        /// Builds a shading box from the background color of the nearest section style found by
        /// FindSectionStyle.
        /// </summary>
        private Dalronia.Xml.Styles.Style CreateSectionShading(Dalronia.Formatting.Contents.ContentElement element)
        {
            var sectionStyle = FindSectionStyle(element);

            var builder = ((ReportFormatter)style).styleSheet;

            // The shared builder is reset before anything is set on it.
            builder.Reset();

            // Without a background color on the section style no style box is made and null is
            // returned.
            if (sectionStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.BackgroundColor) != null)
            {
                builder.SetColor(sectionStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.BackgroundColor), 1);
            }
            else
            {
                return null;
            }

            // The fill origin is set to the Margin region with value 0 before the style is
            // created.
            builder.SetOrigin(Dalronia.Xml.Css.Region2.Margin, 0);

            return builder.Create();
        }

        /// <summary>
        /// Builds a box colored with the outline color of this block's source node style; with no
        /// outline color the result is null. The shared builder is used without a reset here.
        /// </summary>
        private Dalronia.Xml.Styles.Style CreateFrameBox()
        {
            var nodeStyle = ((ElementNode)Content2.SourceNode).style;

            if (nodeStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.OutlineColor) != null)
            {
                var color = nodeStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.OutlineColor);

                var builder = ((ReportFormatter)style).styleSheet;

                builder.SetColor(color, 1);

                return builder.Create();
            }

            return null;
        }

        /// <summary>
        /// Builds the page background from the document element: the first direct child with name
        /// code 44 supplies the background, and an inner child with the same code supplies an
        /// inline image.
        /// </summary>
        private Dalronia.Xml.Styles.Style CreatePageBackground()
        {
            Dalronia.Xml.IXmlNode background = null;

            var names = ((ReportFormatter)style).FormatNames;

            var builder = ((ReportFormatter)style).styleSheet;

            // Breaks at the first match, so only the first child with code 44 is used.
            foreach (Dalronia.Xml.IXmlNode child in ((ReportFormatter)style).DocumentElement.Children)
            {
                if (child.Name.LocalName.Code == 44)
                {
                    background = child;

                    break;
                }
            }

            // A document without such a child has no page background.
            if (background == null)
            {
                return null;
            }

            Dalronia.Xml.IXmlNode fill = null;

            // No break here, so when several inner children match, the last one wins.
            foreach (Dalronia.Xml.IXmlNode child in background.Children)
            {
                if (child.Name.LocalName.Code == 44)
                {
                    fill = child;
                }
            }

            if (fill != null)
            {
                // The inline image is set on layer 0 of the builder.
                builder[0].SetInlineImage(fill, 0);
            }

            // The color comes from the background color attribute, cast to ColorAttribute; without
            // that attribute no color is set.
            if (background.Attributes[names.BackgroundColorAttribute] != null)
            {
                builder.SetColor(((Dalronia.Xml.Attributes.ColorAttribute)background.Attributes[names.BackgroundColorAttribute]).Color, 1);
            }

            // Origin at the Margin region and clip None on layer 0 are set whether or not an image
            // or color was found.
            builder.SetOrigin(Dalronia.Xml.Css.Region2.Margin, 0);

            builder[0].SetClip(Dalronia.Xml.Css.Region2.None, 0);

            return builder.Create();
        }

        /// <summary>
        /// Builds a box colored with the Foreground color of the source node's current style; the
        /// node argument is not read.
        /// </summary>
        private Dalronia.Xml.Styles.Style CreateHighlightBox(Dalronia.Xml.IXmlNode node)
        {
            var builder = ((ReportFormatter)style).styleSheet;

            builder.SetColor(((ElementNode)Content2.SourceNode).CurrentStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.Foreground), 1);

            return builder.Create();
        }

        /// <summary>
        /// Builds the line alignment for this block from the parent content's font and its Width as
        /// the font size. Ascent and descent are scaled as metric times size over UnitsPerEm: size
        /// 12, UnitsPerEm 1000, Ascent2 800 and Descent2 -200 give 9.6 and 2.4. The line height
        /// source then depends on the parent's line spacing kind.
        /// </summary>
        protected internal override Dalronia.Formatting.Alignment CreateAlignment(Dalronia.Text.TextBuffer textBuffer)
        {
            var parentContent = Parent.Content2;

            var result = new AlignmentState();

            var font = parentContent.FindFont(textBuffer);

            // The state is filled with the font, the default direction, the Default2 glyph code
            // and the parent width.
            result.Fill(font, SideNames.Default, Dalronia.Text.GlyphCode.Default2, parentContent.Width);

            // A direction built from only the axis of this block's span, with 0 as its first
            // argument.
            var direction = SideNames.Create(0, Span.Axis);

            // The anchor is the font's metric kind for the Default2 glyph on that direction's
            // axis, and the line metrics are built from it.
            result.Anchor = font.Hints.MetricKindFor(Dalronia.Text.GlyphCode.Default2, direction.IsHorizontal);
            result.Metrics = new Dalronia.Formatting.LineMetrics(result.Anchor, parentContent.Width, direction, font);

            result.ScaledDescent = -font.Descent2 * parentContent.Width / font.UnitsPerEm;
            result.ScaledAscent = font.Ascent2 * parentContent.Width / font.UnitsPerEm;
            result.Sizing = Dalronia.Formatting.ScaleMode.Fixed;
            // Default line height source: the parent width itself, with Fixed sizing. Spacing
            // kinds other than Exact and AtLeast keep this.
            result.Source = (TextData.SimpleFuzzy)TextData.Create(parentContent.Width, int.MaxValue, false);

            // The parent's source node is cast to ElementNode; the line spacing rules apply only
            // when it has a current style.
            if (Parent.Content2 != null && ((ElementNode)Parent.Content2.SourceNode).CurrentStyle != null)
            {
                var lineStyle = ((ElementNode)Parent.Content2.SourceNode).CurrentStyle;

                switch (lineStyle.Get<Dalronia.Document.Styling.LineSpacingKind>(Dalronia.Document.Styling.Keys.Unit))
                {
                    case Dalronia.Document.Styling.LineSpacingKind.Exact:

                        result.Sizing = Dalronia.Formatting.ScaleMode.Proportional;
                        // Exact spacing switches to Proportional sizing with LineHeight divided by
                        // 20; a LineHeight of 240 gives 12.
                        result.Source = (TextData.SimpleFuzzy)TextData.Create(lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight) / 20, int.MaxValue, false);

                        break;

                    case Dalronia.Document.Styling.LineSpacingKind.AtLeast:

                        result.Sizing = Dalronia.Formatting.ScaleMode.Fixed;
                        // AtLeast keeps Fixed sizing but uses the same LineHeight divided by 20.
                        result.Source = (TextData.SimpleFuzzy)TextData.Create(lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight) / 20, int.MaxValue, false);

                        break;
                }
            }

            // Placement and direction are fixed, whatever the spacing rule.
            result.Placement = Dalronia.Formatting.ContentAlignment2.Baseline;
            result.Mode = Dalronia.Formatting.ContentDirection.LeftToRight;

            return result;
        }

        /// <summary>
        /// Draws the image content and then lays out and processes one child per text box whose
        /// options are a content element. While this runs, the canvas states carrying an end arrow
        /// shape are taken off and rebuilt afterwards in their original nesting.
        /// </summary>
        protected override void DrawImage()
        {
            var saved = new System.Collections.Generic.Stack<Dalronia.Publisher.Graphics.GraphicsState>();

            if (!style.IsFirstPass)
            {
                // Pops states from the canvas until the current one has no EndArrowShape2; on the
                // first pass nothing is popped and the stack stays empty.
                while (Canvas.Source.State.EndArrowShape2 != null)
                {
                    saved.Push(Canvas.Source.State);

                    Canvas.Source.PopState();
                }
            }

            base.DrawImage();

            // The axis layout cached by CreateAxisLayout in the Direction data slot.
            var layout = GetData(Dalronia.Formatting.Layout.DataKey.Direction, (Dalronia.Formatting.Layout.CellLayout.AxisLayout)null);

            foreach (Dalronia.Publisher.Layout.TextBox box in layout.Font.textBoxes)
            {
                if (box.Options is Dalronia.Formatting.Contents.ContentElement element)
                {
                    var offsets = layout.Offsets;

                    var origin = Origin;

                    // The origin moves right by the left extent and down, with Y decreasing, by
                    // the top extent, both computed from the layout's offsets and this block's
                    // base values.
                    origin.X += layout.Extents[Span.Left].ComputeExtent(offsets, Extents.baseValues, Span.Left);
                    origin.Y -= layout.Extents[Span.Top].ComputeExtent(offsets, Extents.baseValues, Span.Top);

                    // Scale factors map font units to the offsets: a left offset of 200 over a
                    // default width of 100 gives scaleX 2.
                    double scaleX = offsets.GetValue(Span.Left) / layout.Font.DefaultValue.Width;
                    double scaleY = offsets.GetValue(Span.Top) / layout.Font.DefaultValue.Height;

                    // Each edge starts at the offset and moves by the box's distance from the
                    // default value's edge, scaled. With offset Left 5, box Left 10, default Left
                    // 0 and scaleX 2, the left edge is 5 - 20 + 0 = -15.
                    var bounds = new Vector(
                        offsets[Side.Left] - scaleX * box.Font.Left + scaleX * layout.Font.DefaultValue.Left,
                        offsets[Side.Bottom] - scaleY * box.Font.Bottom + scaleY * layout.Font.DefaultValue.Bottom,
                        offsets[Side.Right] + scaleX * box.Font.Right - scaleX * layout.Font.DefaultValue.Right,
                        offsets[Side.Top] + scaleY * box.Font.Top - scaleY * layout.Font.DefaultValue.Top
                    );

                    // A fresh layout state for each text box keeps the boxes' layouts independent
                    // of one another.
                    var state = new Dalronia.Formatting.LayoutState();

                    var position = (Dalronia.Formatting.Contents.Positions.ContentPosition)element.CreatePosition(null, state);

                    // The position is resolved with this block as the parent layout, giving the
                    // child to arrange.
                    var child = position.Resolve(this, state);

                    // The child's optimum sizes on the End and Before axes come from the box
                    // bounds.
                    child.AxisValues[Span.End].Optimum = bounds.GetValue(Span.End);
                    child.AxisValues[Span.Before].Optimum = bounds.GetValue(Span.Before);

                    // The left, right and current runs are all set to the box bounds.
                    state.leftRun = state.rightRun = state.currentRun = bounds;

                    state.mode = Dalronia.Formatting.ContentFormatMode.Format;
                    // An unlimited stage width, so the arrangement is not cut short by width.
                    state.Kind = new Dalronia.Formatting.Layout.StageStack(double.PositiveInfinity, false);

                    // Arranges the child, trims the stage stack, then fixes the child's content
                    // values to the bounds and its offset to this block's Before extent before
                    // processing it at the shifted origin.
                    child.ArrangeBlock(state, position, null);

                    state.Kind.Trim(-1d);
                    child.Extents.ContentValues = bounds;
                    child.Offset = Extents[Span.Before];
                    child.Process(origin, Span);
                }
            }

            // The stack returns the deepest popped state first, so states are rebuilt in their
            // original nesting: SaveState, then the StartArrow2 matrix, each clip of
            // StartArrowShape2 intersected, then StartDecoration2 added as a clip.
            while (saved.Count > 0)
            {
                var graphicsState = saved.Pop();

                Canvas.Source.SaveState();

                if (graphicsState.StartArrow2 != null)
                {
                    Canvas.Source.ConcatMatrix(graphicsState.StartArrow2);
                }

                if (graphicsState.StartArrowShape2 != null)
                {
                    foreach (Dalronia.Drawing.Graphics.ClipPath<double> clip in graphicsState.StartArrowShape2.Items)
                    {
                        Canvas.Source.IntersectClip(clip);
                    }
                }

                if (graphicsState.StartDecoration2 != null)
                {
                    Canvas.Source.AddClip(graphicsState.StartDecoration2);
                }
            }
        }

        /// <summary>
        /// Sets the line height source of an alignment from the parent's line spacing. The height
        /// is the sum of the two limits, not below 0; when it is smaller than the start and end
        /// extents together, sizing becomes Proportional.
        /// </summary>
        protected override void OnAlignmentChanged(Dalronia.Formatting.Alignment alignment)
        {
            if ((Parent.Content2 != null) && (((ElementNode)Parent.Content2.SourceNode).CurrentStyle != null))
            {
                // With no child grid entries the limits are taken from the scaled ascent and
                // descent; the alignment must be an AlignmentState or the casts throw.
                if (ChildGrid.Count == 0)
                {
                    ((AlignmentState)alignment).WidthLimit = alignment.ScaledAscent;
                    ((AlignmentState)alignment).HeightLimit = alignment.ScaledDescent;
                }
                var lineStyle = ((ElementNode)Parent.Content2.SourceNode).CurrentStyle;
                // If a limit was never set it stays at negative infinity, the sum is negative
                // infinity, and Max makes the height 0.
                double height = System.Math.Max(0, ((AlignmentState)alignment).WidthLimit + ((AlignmentState)alignment).HeightLimit);
                if (height < (alignment.StartExtent + alignment.EndExtent))
                {
                    alignment.Sizing = Dalronia.Formatting.ScaleMode.Proportional;
                }
                switch (lineStyle.Get<Dalronia.Document.Styling.LineSpacingKind>(Dalronia.Document.Styling.Keys.Unit))
                {
                    case Dalronia.Document.Styling.LineSpacingKind.Auto:

                        // Auto spacing scales the height by LineHeight over 240: a LineHeight of
                        // 360 and a height of 12 give 18.
                        alignment.Source = (TextData.SimpleFuzzy)TextData.Create(lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight) * height / 240, int.MaxValue, false);

                        break;

                    // For the kind whose underlying value is 0, a LineHeight that is NaN or below
                    // 0.1 leaves the height as is; otherwise the Auto formula applies.
                    case 0:

                        if (double.IsNaN(lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight)) || lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight) < 0.1)
                        {
                            alignment.Source = (TextData.SimpleFuzzy)TextData.Create(height, int.MaxValue, false);
                            break;
                        }
                        alignment.Source = (TextData.SimpleFuzzy)TextData.Create(lineStyle.Get<double>(Dalronia.Document.Styling.Keys.LineHeight) * height / 240, int.MaxValue, false);

                        break;
                }
            }
        }

        /// <summary>
        /// First alignment pass: builds this block's AlignmentState by definition kind, folds its
        /// ascent and descent into the parent alignment, raises the parent's limits to at least its
        /// own, and stores the state in Align. A block whose Align is already set returns at once,
        /// so the state is built only once.
        /// </summary>
        public override void OnAlignmentApplied(Dalronia.Formatting.Alignment parentAlignment, Dalronia.Text.TextBuffer textBuffer)
        {
            var state = (AlignmentState)Align;

            double size = 0;

            Dalronia.Fonts.Font font = null;

            if (state != null)
            {
                return;
            }

            switch (Definition.Type)
            {
                case Dalronia.Formatting.Layout.ElementKind.Image:

                    // An image takes its anchor, metrics and mode from the parent and gets no
                    // shift of its own.
                    state = new AlignmentState();

                    state.Anchor = parentAlignment.Anchor;
                    state.Metrics = parentAlignment.Metrics;
                    state.Offset = 0;
                    // The TrailingOffset value of each child builds on the parent's value plus the child's
                    // own shift.
                    state.TrailingOffset = parentAlignment.TrailingOffset + state.Offset;
                    state.Mode = parentAlignment.Mode;
                    // The image's height counts in its line's height, as a text's ascent and descent do (the Tab case's
                    // limits), so an auto-spaced line grows to hold it.
                    state.WidthLimit = state.AboveMax = state.StartExtent = Extents[Span.Before];
                    state.HeightLimit = state.BelowMax = state.EndExtent = Extents[Span.After];

                    // After merging, the state itself and its maxima are passed to the parent's
                    // Include.
                    state.MergeExtents();

                    parentAlignment.Include(state, state.AboveMax, state.BelowMax);

                    break;

                case Dalronia.Formatting.Layout.ElementKind.Row:

                    // A row builds its own state and passes it to its children, so they measure
                    // against the row rather than the line.
                    state = new AlignmentState();

                    if (Content2.SourceNode == null)
                    {
                        // A row without a source node copies the parent's anchor, metrics and mode
                        // and runs every child segment against its state.
                        state.Anchor = parentAlignment.Anchor;
                        state.Metrics = parentAlignment.Metrics;
                        state.Offset = 0;
                        state.TrailingOffset = parentAlignment.TrailingOffset + state.Offset;
                        state.Mode = parentAlignment.Mode;

                        foreach (Dalronia.Formatting.Layout.CellLayout child in ChildSegments)
                        {
                            child.OnAlignmentApplied(state, textBuffer);
                        }

                        state.MergeExtents();

                        // Only the merged maxima reach the parent here; unlike the image and tab
                        // cases, the state itself is not passed.
                        parentAlignment.Include(state.AboveMax, state.BelowMax);
                    }
                    else
                    {
                        // The text alignment comes from the style of the source node's parent;
                        // Baseline and Auto both map to the Auto anchor, and values not listed
                        // leave the anchor at its default.
                        var textAlign = ((ElementNode)Content2.SourceNode.Parent).style.Get<Dalronia.Document.Styling.TextAlign>(Dalronia.Document.Styling.Keys.TextAlignment);

                        switch (textAlign)
                        {
                            case Dalronia.Document.Styling.TextAlign.Baseline:
                                state.Anchor = Dalronia.Fonts.FontLocale.Auto;
                                break;

                            case Dalronia.Document.Styling.TextAlign.Bottom:
                                state.Anchor = Dalronia.Fonts.FontLocale.Backward;
                                break;

                            case Dalronia.Document.Styling.TextAlign.Top:
                                state.Anchor = Dalronia.Fonts.FontLocale.Forward;
                                break;

                            case Dalronia.Document.Styling.TextAlign.Center:
                                state.Anchor = Dalronia.Fonts.FontLocale.Center;
                                break;

                            case Dalronia.Document.Styling.TextAlign.Auto:

                                state.Anchor = Dalronia.Fonts.FontLocale.Auto;

                                break;
                        }

                        state.Metrics = parentAlignment.Metrics;
                        // The row is shifted by half the Position style value: a Position of 6
                        // gives an offset of 3, added to the parent's trailing offset.
                        state.Offset = ((ElementNode)Content2.SourceNode).style.Get<double>(Dalronia.Document.Styling.Keys.Position) / 2;
                        state.TrailingOffset = parentAlignment.TrailingOffset + state.Offset;
                        state.Mode = parentAlignment.Mode;

                        foreach (Dalronia.Formatting.Layout.CellLayout child in ChildSegments)
                        {
                            // Only inline children (the definition's second flag) take part in row alignment.
                            if (child.Definition.IsInline)
                            {
                                child.OnAlignmentApplied(state, textBuffer);
                            }
                        }

                        state.MergeExtents();

                        parentAlignment.Include(state.AboveMax, state.BelowMax);
                    }

                    // In both row branches the limits are then corrected by the difference between
                    // the base value and the current extent on each side.
                    state.HeightLimit += Extents.BaseValues[Span.After] - Extents[Span.After];
                    state.WidthLimit += Extents.BaseValues[Span.Before] - Extents[Span.Before];

                    break;

                case Dalronia.Formatting.Layout.ElementKind.Text:
                    {
                        // Text takes the parent's anchor and metrics, and its own font at the
                        // content's Width as size.
                        state = new AlignmentState();

                        state.Anchor = parentAlignment.Anchor;
                        state.Metrics = parentAlignment.Metrics;
                        font = Content2.FindFont(textBuffer);
                        size = Content2.Width;
                        // With size 10, Ascent2 800, CollectionIndex 200 and UnitsPerEm 1000 the
                        // ascent limit is 10; a Descent2 of -250 gives a descent limit of 2.5.
                        state.WidthLimit = size * (font.Ascent2 + font.CollectionIndex) / font.UnitsPerEm;
                        state.HeightLimit = -size * font.Descent2 / font.UnitsPerEm;
                        System.Nullable<bool> raised = ((ElementNode)Content2.SourceNode.Parent).style.Get<System.Nullable<bool>>(Dalronia.Document.Styling.Keys.Flag);
                        // An unset flag leaves the shift at 0. True shifts by the negated ySubscriptYOffset
                        // metric and false by the ySuperscriptYOffset metric, each scaled twice by UnitsPerEm.
                        if (raised.HasValue)
                        {
                            if (raised.Value)
                            {
                                var scale = font.CharMap.ySubscriptYSize * 1 / font.UnitsPerEm;
                                state.Offset = -size * font.CharMap.ySubscriptYOffset * scale / font.UnitsPerEm;
                            }
                            else
                            {
                                var scale = font.CharMap.ySuperscriptYSize * 1 / font.UnitsPerEm;
                                state.Offset = size * font.CharMap.ySuperscriptYOffset * scale / font.UnitsPerEm;
                            }
                        }
                        // The trailing offset adds this text's shift to the parent's, so nested
                        // shifts add up.
                        state.TrailingOffset = parentAlignment.TrailingOffset + state.Offset;
                        var ascent = state.WidthLimit;
                        // The descent is never smaller than the parent's TrailingOffset value.
                        var descent = System.Math.Max(state.HeightLimit, parentAlignment.TrailingOffset);
                        // The block's own extents are overwritten with the computed ascent and
                        // descent, and the state mirrors them as its maxima and extents.
                        Extents[Span.Before] = ascent;
                        Extents[Span.After] = descent;
                        state.ScaledDescent = state.BelowMax = state.EndExtent = descent;
                        state.ScaledAscent = state.AboveMax = state.StartExtent = ascent;

                        // Text reports only the two numbers to the parent, not the state.
                        parentAlignment.Include(ascent, descent);
                    }
                    break;

                case Dalronia.Formatting.Layout.ElementKind.Tab:
                    {
                        // Takes the font and size of the first text buffer element that has a
                        // style.
                        var cursor = new Dalronia.Text.FilteredCursor(textBuffer.CreateStartCursor());

                        while (cursor.MoveNext(null, 65535))
                        {
                            if (cursor.Element.Style != null)
                            {
                                font = cursor.Element.Style.Font;
                                size = cursor.FontSize;
                                break;
                            }
                        }

                        // With no styled element, a font is chosen from the content run's font and
                        // the size falls back to the content's Width; the scale returned alongside
                        // it is not used.
                        if (font == null)
                        {
                            font = Canvas.Factory.Resources.Resolver.ChooseFont(Content2.Run.Font, 46, out double fallbackScale);
                            size = Content2.Width;
                        }

                        state = new AlignmentState();

                        // The tab's extents follow the same formula as text, written both to the
                        // state limits and to this block's extents.
                        state.WidthLimit = Extents[Span.Before] = size * (font.Ascent2 + font.CollectionIndex) / font.UnitsPerEm;
                        state.HeightLimit = Extents[Span.After] = -size * font.Descent2 / font.UnitsPerEm;

                        state.Anchor = parentAlignment.Anchor;
                        state.Metrics = parentAlignment.Metrics;
                        state.Offset = 0;
                        state.TrailingOffset = parentAlignment.TrailingOffset + state.Offset;
                        state.Mode = parentAlignment.Mode;
                        state.AboveMax = state.StartExtent = Extents[Span.Before];
                        state.BelowMax = state.EndExtent = Extents[Span.After];

                        state.MergeExtents();

                        // Like the image case, the tab passes the state with its maxima to the
                        // parent.
                        parentAlignment.Include(state, state.AboveMax, state.BelowMax);
                    }
                    break;
            }

            ((AlignmentState)parentAlignment).HeightLimit = System.Math.Max(state.HeightLimit, ((AlignmentState)parentAlignment).HeightLimit);
            ((AlignmentState)parentAlignment).WidthLimit = System.Math.Max(state.WidthLimit, ((AlignmentState)parentAlignment).WidthLimit);

            // The parent's limits were raised to at least this state's limits just above; storing
            // the state in Align ends this pass for the block and enables OnAlignmentSet.
            Align = state;
        }

        /// <summary>
        /// Second alignment pass: shifts the stored state by its anchor relative to the parent,
        /// recurses into inline row children and writes the final extents. Forward moves the
        /// offsets up by the state's AboveMax, Backward down by its BelowMax, and Center by the
        /// difference of half-heights.
        /// </summary>
        public override void OnAlignmentSet(Dalronia.Formatting.Alignment parentAlignment, Dalronia.Text.TextBuffer textBuffer)
        {
            var state = Align;

            if (state == null)
            {
                return;
            }

            switch (Definition.Type)
            {
                case Dalronia.Formatting.Layout.ElementKind.Image:
                case Dalronia.Formatting.Layout.ElementKind.Container:
                case Dalronia.Formatting.Layout.ElementKind.Row:
                case Dalronia.Formatting.Layout.ElementKind.Tab:

                    // A maximum left at negative infinity means nothing was included; both maxima
                    // and both extents then drop to 0 so the arithmetic below stays finite.
                    if (double.IsNegativeInfinity(state.AboveMax) || double.IsNegativeInfinity(state.BelowMax))
                    {
                        state.AboveMax = state.BelowMax = state.StartExtent = state.EndExtent = 0;
                    }

                    switch (state.Anchor)
                    {
                        case Dalronia.Fonts.FontLocale.Forward:

                            state.Offset -= state.AboveMax;
                            state.TrailingOffset -= state.AboveMax;
                            state.ApplyAnchorShift(parentAlignment);

                            break;

                        case Dalronia.Fonts.FontLocale.Backward:

                            state.Offset += state.BelowMax;
                            state.TrailingOffset += state.BelowMax;
                            state.ApplyAnchorShift(parentAlignment);

                            break;

                        case Dalronia.Fonts.FontLocale.Center:

                            // Center example: a child with AboveMax 8 and BelowMax 2 has a half
                            // difference of 3; a parent with 12 and 4 has 4; the offset changes by
                            // -(3 - 4), that is +1.
                            state.Offset -= (state.AboveMax - state.BelowMax) / 2 - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2;
                            state.TrailingOffset -= (state.AboveMax - state.BelowMax) / 2 - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2;

                            break;
                    }

                    // A row's inline children are set against the row's own state, after the row's
                    // shift has been applied.
                    if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Row)
                    {
                        foreach (ContentBlock child in ChildSegments)
                        {
                            if (child.Definition.IsInline)
                            {
                                child.OnAlignmentSet(state, textBuffer);
                            }
                        }
                    }

                    // The extents are written only after the children are set, taking the state's
                    // start and end extents.
                    Extents[Span.Before] = state.StartExtent;
                    Extents[Span.After] = state.EndExtent;

                    // The parent is updated only under the Baseline alignment. Other alignments keep
                    // their extents without reporting back.
                    if (parentAlignment.Placement != Dalronia.Formatting.ContentAlignment2.Baseline)
                    {
                        break;
                    }

                    // Under Baseline the parent is extended with this block's base values, not
                    // with the state's extents.
                    parentAlignment.ExtendStart(state, Extents.BaseValues[Span.Before], Extents.BaseValues[Span.After]);

                    break;

                case Dalronia.Formatting.Layout.ElementKind.Text:

                    // Text has no negative-infinity guard and no children to recurse into.
                    switch (state.Anchor)
                    {
                        case Dalronia.Fonts.FontLocale.Forward:

                            state.Offset -= state.AboveMax;
                            state.TrailingOffset -= state.AboveMax;
                            state.ApplyAnchorShift(parentAlignment);

                            break;

                        case Dalronia.Fonts.FontLocale.Backward:

                            state.Offset += state.BelowMax;
                            state.TrailingOffset += state.BelowMax;
                            state.ApplyAnchorShift(parentAlignment);

                            break;

                        case Dalronia.Fonts.FontLocale.Center:

                            state.Offset -= (state.AboveMax - state.BelowMax) / 2 - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2;
                            state.TrailingOffset -= (state.AboveMax - state.BelowMax) / 2 - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2;

                            break;
                    }

                    // Text always extends the parent, with its own start and end extents, whatever
                    // the parent's placement.
                    parentAlignment.ExtendStart(state, state.StartExtent, state.EndExtent);

                    break;

                case Dalronia.Formatting.Layout.ElementKind.n0B59:

                    // For n0B59 only the anchor shift is applied; offsets and extents stay as they
                    // are.
                    state.ApplyAnchorShift(parentAlignment);

                    break;
            }
        }

        /// <summary>
        /// Returns the leading space from the parent node's style. A Spacing value is negated and a
        /// Scale value is used as is, and either drops by 10 when the Columns value is not -1:
        /// Spacing 18 with Columns set gives -28, Scale 5 without gives 5. With neither key the
        /// base value is used.
        /// </summary>
        protected override double GetLeadingSpace()
        {
            var parentContent = Parent.Content2;

            var node = (ElementNode)parentContent.SourceNode;

            var numbered = ((ElementNode)parentContent.SourceNode).style.Get<int>(Dalronia.Document.Styling.Keys.Columns) != -1;

            const double indent = 10;

            return node.style.ContainsKey<double>(Dalronia.Document.Styling.Keys.Spacing) ? -node.style.Get<double>(Dalronia.Document.Styling.Keys.Spacing) - (numbered ? indent : 0) : node.style.ContainsKey<double>(Dalronia.Document.Styling.Keys.Scale) ? node.style.Get<double>(Dalronia.Document.Styling.Keys.Scale) - (numbered ? indent : 0) : base.GetLeadingSpace();
        }

        /// <summary>
        /// Maps the parent node's alignment to a small code: Left 0, Center 1, Right 2, Both 3, and
        /// any other value 0. Without a parent node or style the base decides.
        /// </summary>
        protected override int GetSpanOffset(bool isFirst, bool isLast, bool isSingle)
        {
            var node = (ElementNode)Parent.Content2.SourceNode;

            var nodeStyle = node?.style;

            if (nodeStyle != null)
            {
                switch (nodeStyle.Get<Dalronia.Document.Styling.ListStyle2>(Dalronia.Document.Styling.Keys.Alignment))
                {
                    case Dalronia.Document.Styling.ListStyle2.Left:
                        return 0;

                    case Dalronia.Document.Styling.ListStyle2.Right:
                        return 2;

                    case Dalronia.Document.Styling.ListStyle2.Center:
                        return 1;

                    // Distribute: a span flagged first gets 0 and any other gets 3; the last and
                    // single flags are not read.
                    case Dalronia.Document.Styling.ListStyle2.Distribute:

                        // For Distribute alignment only the first span gets 0; every later span gets 3.
                        return isFirst ? 0 : 3;

                    case Dalronia.Document.Styling.ListStyle2.Both:
                        return 3;

                    default:
                        return 0;
                }
            }

            return base.GetSpanOffset(isFirst, isLast, isSingle);
        }

        /// <summary>
        /// Adjusts a length constraint by kind: a visible Field sets the secondary and tertiary
        /// values to 1, a Tab whose behavior flag is set gets an unlimited primary value, and a
        /// block Row with a source node reads break and wrapper settings.
        /// </summary>
        public override void ValidateMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Field && ((ElementNode)Content2.SourceNode).CurrentStyle != null && ((ElementNode)Content2.SourceNode).CurrentStyle.Get<bool>(Dalronia.Document.Styling.Keys.Visible))
            {
                constraint.Tertiary = 1;
                constraint.Secondary = 1;
            }

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Tab && Behavior.IsVisible2)
            {
                constraint.Primary = float.PositiveInfinity;
            }

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Row && Definition.IsBlock && Content2.SourceNode != null)
            {
                // Only a node with name id 128 and a break type attribute is checked; type 1 makes
                // the constraint proportional, type 3 stretches it, and other types change
                // nothing.
                if (((ElementNode)Content2.SourceNode).NameId == 128 && ((ElementNode)Content2.SourceNode).Attributes[((ReportFormatter)style).FormatNames.BreakType] != null)
                {
                    switch (((ElementNode)Content2.SourceNode).Attributes[((ReportFormatter)style).FormatNames.BreakType].Type)
                    {
                        case 1:
                            constraint.IsProportional = true;
                            break;

                        case 3:
                            constraint.IsStretch = true;
                            break;
                    }
                }

                // For name code 4025 the setting comes from the nearest Wrapper ancestor's section
                // settings, through its n6027 child and that child's n6028 attribute.
                if (Content2.SourceNode.Name.LocalName.Code == 4025)
                {
                    var wrapperNode = (ElementNode)GetParent(Dalronia.Formatting.Layout.ElementKind.Wrapper).RenderState.Section.XmlSettings;
                    var names = ((ReportFormatter)style).FormatNames;
                    var setting = wrapperNode.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.n6027 });
                    if (setting != null && setting.Attributes[names.n6028] != null)
                    {
                        // Types 1 to 4 map to trailing, stretch, proportional and leading; an
                        // unlisted type leaves the constraint alone.
                        switch (setting.Attributes[names.n6028].Type)
                        {
                            case 1:
                                constraint.IsTrailing = true;
                                break;

                            case 4:
                                constraint.IsLeading = true;
                                break;

                            case 3:
                                constraint.IsProportional = true;
                                break;

                            case 2:
                                constraint.IsStretch = true;
                                break;
                        }
                    }
                    else
                    {
                        constraint.IsProportional = true;
                    }
                }
            }
        }

        /// <summary>
        /// A Field whose source node's current style has Capitalized set is made proportional;
        /// nothing else changes here.
        /// </summary>
        public override void FinalizeMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Field && ((ElementNode)Content2.SourceNode).CurrentStyle != null && ((ElementNode)Content2.SourceNode).CurrentStyle.Get<bool>(Dalronia.Document.Styling.Keys.Capitalized))
            {
                constraint.IsProportional = true;
            }
        }

        /// <summary>
        /// A Field with Strikethrough set in its current style gets the secondary and tertiary
        /// values of 1, as a visible Field does in ValidateMode.
        /// </summary>
        public override void AdjustMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Field && ((ElementNode)Content2.SourceNode).CurrentStyle != null && ((ElementNode)Content2.SourceNode).CurrentStyle.Get<bool>(Dalronia.Document.Styling.Keys.Strikethrough))
            {
                constraint.Tertiary = 1;
                constraint.Secondary = 1;
            }
        }

        /// <summary>
        /// Builds the border for blocks of the kind whose value is 0 and for Tab blocks, and defers
        /// to the base for every other kind. The top border comes from the node's decoration style,
        /// the left border from the Selectable and Editable flags.
        /// </summary>
        public override Dalronia.Formatting.BorderOptions GetBorder()
        {
            if (Definition.Type != 0 && Definition.Type != Dalronia.Formatting.Layout.ElementKind.Tab)
            {
                return base.GetBorder();
            }

            var nodeStyle = ((ElementNode)Content2.SourceNode).style;

            var result = new Dalronia.Formatting.BorderOptions();

            // The top border is set up unless the first source child is a TextNode carrying the
            // Option4 flag; no children or a non-text first child also count as set up.
            if (Content2.SourceNode.Children.Count == 0 || !(Content2.SourceNode.Children[0] is TextNode) || (((TextNode)Content2.SourceNode.Children[0]).Flags & TextNode.TextFlags.Option4) == 0)
            {
                result.TopEnabled = true;

                // Each decoration maps to one border style; None turns the top border off again,
                // and any decoration not listed falls to WideDashed.
                switch (nodeStyle.Get<Dalronia.Document.Styling.BorderLineStyle>(Dalronia.Document.Styling.Keys.Decoration))
                {
                    case Dalronia.Document.Styling.BorderLineStyle.None:

                        result.TopEnabled = false;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Single:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.Single;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Double:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.ScaledDouble;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Thick:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.Thick;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Words:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.Single;
                        // Words draws a single line with TopJoins off.
                        result.TopJoins = false;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Dotted:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.BoldDotted;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DottedHeavy:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.HeavyDotted;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.Dash:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.Dash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DashedHeavy:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.HeavyDash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DashLong:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.LongDash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DashLongHeavy:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.HeavyLongDash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DotDash:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.SpacedDotDash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DashDotHeavy:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.HeavyDashDot;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DotDotDash:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.SpacedDotDotDash;

                        break;

                    case Dalronia.Document.Styling.BorderLineStyle.DashDotDotHeavy:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.HeavyDashDotDot;

                        break;

                    default:

                        result.TopStyle = Dalronia.Formatting.BorderStyle.WideDashed;

                        break;
                }

                // The top color comes from the Shading key, even when the decoration turned the
                // top border off.
                result.TopColor = nodeStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.Shading);
            }

            if (nodeStyle.Get<bool>(Dalronia.Document.Styling.Keys.Selectable))
            {
                result.LeftEnabled = true;
                result.LeftStyle = Dalronia.Formatting.BorderStyle.Single;
            }

            // Checked after Selectable, so a node with both flags ends up with the ParallelDouble
            // style.
            if (nodeStyle.Get<bool>(Dalronia.Document.Styling.Keys.Editable))
            {
                result.LeftEnabled = true;
                result.LeftStyle = Dalronia.Formatting.BorderStyle.ParallelDouble;
            }

            return result;
        }

        /// <summary>
        /// Builds the spacing used for empty content from the source parent's current style; with
        /// no current style the result is TextData.Empty.
        /// </summary>
        protected internal override TextData GetEmptySpacing()
        {
            if (((ElementNode)Content2.SourceNode.Parent).CurrentStyle == null)
            {
                return TextData.Empty;
            }

            // Weight divided by 40: a Weight of 80 gives 2.
            double width = ((ElementNode)Content2.SourceNode.Parent).CurrentStyle.Get<double>(Dalronia.Document.Styling.Keys.Weight) /
                           40;

            bool justified = ((ElementNode)Content2.SourceNode.Parent).CurrentStyle.Get<Dalronia.Document.Styling.ListStyle2>(Dalronia.Document.Styling.Keys.Alignment) ==
                             Dalronia.Document.Styling.ListStyle2.Both;

            // Both alignment always gets a justified spacing that reaches to the page's content
            // End value; other alignments get plain spacing, and a zero width gives
            // TextData.Empty.
            return justified ? TextData.Create(width, width, GetPage().Extents.ContentValues.GetValue(Span.End), int.MaxValue, true) :
                   width != 0 ? TextData.Create(width, int.MaxValue, true) : TextData.Empty;
        }

        /// <summary>
        /// Reduces the offsets on all four parent-direction sides by the given shifts, clamping
        /// each at 0, and stores each result both in the offset coordinates and as that side's
        /// padding. Nothing happens when the empty values are not OffsetCoordinates; the extents
        /// must then be a SpacingBox or the cast throws.
        /// </summary>
        protected override void SetBounds(double startShift, double endShift, double leadShift, double trailShift)
        {
            if (!(Extents.EmptyValues is Dalronia.Formatting.OffsetCoordinates coordinates))
            {
                return;
            }

            ((Dalronia.Formatting.SpacingBox)Extents).Paddings[Parent.Span.Start] =
                new Dalronia.Formatting.Padding(coordinates.offsets[Parent.Span.Start] = System.Math.Max(0, coordinates.offsets[Parent.Span.Start] - startShift), false);
            ((Dalronia.Formatting.SpacingBox)Extents).Paddings[Parent.Span.End] =
                new Dalronia.Formatting.Padding(coordinates.offsets[Parent.Span.End] = System.Math.Max(0, coordinates.offsets[Parent.Span.End] - endShift), false);
            ((Dalronia.Formatting.SpacingBox)Extents).Paddings[Parent.Span.Before] =
                new Dalronia.Formatting.Padding(coordinates.offsets[Parent.Span.Before] = System.Math.Max(0, coordinates.offsets[Parent.Span.Before] - leadShift), false);
            ((Dalronia.Formatting.SpacingBox)Extents).Paddings[Parent.Span.After] =
                new Dalronia.Formatting.Padding(coordinates.offsets[Parent.Span.After] = System.Math.Max(0, coordinates.offsets[Parent.Span.After] - trailShift), false);
        }

        /// <summary>
        /// Under Both alignment all three values equal the spacing. Otherwise the third is at least
        /// the page's content End value: spacing 4 with an End value of 450 gives 4, 4, 450.
        /// </summary>
        protected internal override TextData.Data CreateSpacingData(double spacing)
        {
            if (((ElementNode)Content2.SourceNode.Parent).CurrentStyle != null)
            {
                bool justified = ((ElementNode)Content2.SourceNode.Parent).CurrentStyle.Get<Dalronia.Document.Styling.ListStyle2>(Dalronia.Document.Styling.Keys.Alignment) ==
                                 Dalronia.Document.Styling.ListStyle2.Both;
                if (justified)
                {
                    return new TextData.Data(spacing, spacing, spacing, int.MaxValue);
                }
            }

            return new TextData.Data(spacing, spacing, System.Math.Max(spacing, GetPage().Extents.ContentValues.GetValue(Span.End)), int.MaxValue);
        }

        /// <summary>
        /// Created on the first call and cached in HyphenCache; later calls return the cached span
        /// even if the run's paint has changed since.
        /// </summary>
        protected internal override Dalronia.Text.TextSpan GetHyphenator()
        {
            return HyphenCache ?? (HyphenCache = new Dalronia.Text.TextSpan(2, 2, Content2.Run.Paint));
        }

        /// <summary>
        /// After the base reset, text whose parent element's current style has a border color uses
        /// that color as the fill, unless its first source child is a TextNode flagged Option4, the
        /// same test GetBorder uses.
        /// </summary>
        protected internal override void ResetColor()
        {
            base.ResetColor();

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Text && Content2.ParentElement.SourceNode != null && ((ElementNode)Content2.ParentElement.SourceNode).CurrentStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.BorderColor) != null)
            {
                if (Content2.SourceNode.Children.Count <= 0 || !(Content2.SourceNode.Children[0] is TextNode) || (((TextNode)Content2.SourceNode.Children[0]).Flags & TextNode.TextFlags.Option4) == 0)
                {
                    Canvas.Source.SetFillColor(((ElementNode)Content2.ParentElement.SourceNode).CurrentStyle.Get<Dalronia.Drawing.Colors.ColorValue>(Dalronia.Document.Styling.Keys.BorderColor));
                }
            }
        }

        /// <summary>
        /// Paragraph defaults of 2 rows and 2 columns apply unless the source node's current style
        /// has Shadow set; a missing node or style counts as not set.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout.ParagraphInfo CreateParagraph()
        {
            var result = new Dalronia.Formatting.Layout.CellLayout.ParagraphInfo();

            if (Content2.SourceNode == null || ((ElementNode)Content2.SourceNode).CurrentStyle == null || !((ElementNode)Content2.SourceNode).CurrentStyle.Get<bool>(Dalronia.Document.Styling.Keys.Shadow))
            {
                result.DefaultRows = result.DefaultColumns = 2;
            }

            return result;
        }

        /// <summary>
        /// Works out where the next tab stop lands for this tab block and how it looks. Stop
        /// positions are made relative to the nearest enclosing block, the first stop at or past
        /// the current extent wins, and without a usable stop the default step is used. A stop with
        /// a leader writes the leader character into the text buffer.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout.Behavior2 CreateTabState(Dalronia.Formatting.LayoutState state)
        {
            var page = GetPage();

            Dalronia.Formatting.Layout.CellLayout block = this;

            // Climbs to the first Block ancestor, or to a Container whose parent is Fixed or
            // Image; the empty loop body leaves all work in the header.
            for (; block.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Block && (block.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Container || (block.Parent.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Fixed && block.Parent.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Image)); block = block.Parent)
            {
            }

            // The run comes from the state's fill run when it has one, else from the page's base
            // values.
            var run = state.fillRun ?? page.Extents.baseValues;

            // Stop positions are measured from the block's start edge: a block start of 36 over a
            // run start of 0 gives an indent of 36.
            double indent = block.Extents[page.Span.Start] - run[page.Span.Start];

            var tab = new Dalronia.Formatting.Layout.CellLayout.Behavior2();
            var stops = ((ElementNode)Content2.SourceNode).CurrentStyle.Get<Dalronia.Document.Styling.TabStopList>(Dalronia.Document.Styling.Keys.Anchor);
            bool isListItem = Content2.SourceNode.Attributes[((ReportFormatter)style).FormatNames.ListTabMarkAttribute] != null;
            // The tab's extent is the measured length of the current stage span, and stops are
            // compared against it.
            tab.Extent = state.Kind.MeasureSpan()[true, false].GetLength(-1d);
            // A nonzero Opacity value adds a left tab at that value times 20 before the other
            // stops, creating an empty list when there was none, and the list is sorted again.
            if (((ElementNode)Content2.SourceNode).CurrentStyle.Get<double>(Dalronia.Document.Styling.Keys.Opacity) != 0)
            {
                if (stops == null)
                {
                    stops = new Dalronia.Document.Styling.TabStopList(0);
                }
                stops.InsertLeadingTab(((ElementNode)Content2.SourceNode).CurrentStyle.Get<double>(Dalronia.Document.Styling.Keys.Opacity) * 20, Dalronia.Document.Styling.TabStopKind.Left);
                stops.Sort();
            }

            double position;

            // The default step between automatic stops comes from the formatter's header and
            // footer width setting.
            double defaultStep = ((ReportFormatter)Content2.Tree).headerFooterOptions.WidthPoints;

            if (stops != null)
            {
                // NaN marks that no stop has been chosen yet.
                tab.Start2 = double.NaN;

                // For a list item the loop stops before index 1, so only the first stop is ever
                // looked at.
                for (int index = 0; index < stops.Count && (index != 1 || !isListItem); index++)
                {
                    // The first stop not cleared whose relative position reaches the extent,
                    // within 0.0001, wins. With indent 36, extent 50 and stops at 72 and 100: 72 -
                    // 36 = 36 is too small, 100 - 36 = 64 is taken.
                    if (stops[index].Position - indent - 0.0001 >= tab.Extent && stops[index].Alignment != Dalronia.Document.Styling.TabStopKind.Clear)
                    {
                        tab.Start2 = stops[index].Position - indent;

                        // The tab becomes visible when the stop lies past the run's start value.
                        if (stops[index].Position - indent - run.GetValue(page.Span.Start) > 0)
                        {
                            tab.IsVisible2 = true;
                        }

                        tab.Alignment = stops[index].TextAnchor;

                        char leader;

                        switch (stops[index].Leader)
                        {
                            case Dalronia.Numbering.LeaderKind.Dot:
                                leader = '.';
                                break;

                            case Dalronia.Numbering.LeaderKind.Hyphen:
                                leader = '-';
                                break;

                            case Dalronia.Numbering.LeaderKind.Underscore:
                                leader = '_';
                                break;

                            case Dalronia.Numbering.LeaderKind.MiddleDot:
                                leader = '·';
                                break;

                            case Dalronia.Numbering.LeaderKind.Heavy:

                                leader = '\0';

                                // Heavy gives no leader character but a fixed-height single border
                                // in a color of three zero components, and then ends the loop.
                                tab.HeightMode = Dalronia.Formatting.Layout.CellLayout.HeightMode.Fixed;
                                tab.BorderStyle = Dalronia.Formatting.BorderStyle.Single;
                                tab.BorderColor = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3]);

                                break;

                            default:

                                leader = '\0';

                                break;
                        }

                        // Without a leader character the search ends here with the stop already
                        // chosen.
                        if (leader == 0)
                        {
                            break;
                        }

                        // The leader goes at the end position of the first content child: the
                        // glyph there takes the leader character and the font's glyph cell for it.
                        var first = ((System.Collections.Generic.List<Dalronia.Formatting.Contents.ContentElement>)Content2.Children2)[0];

                        var glyphIndex = first.GetEndPosition(state.textStyle).Index;

                        var textBuffer = state.textStyle;

                        textBuffer.Elements.Items[glyphIndex].Character = leader;
                        textBuffer.Elements.Items[glyphIndex].Style = textBuffer.Elements.Items[glyphIndex].Style.Font.GetGlyphCell(textBuffer.Elements.Items[glyphIndex].Style.Font.Encoding.GetCodeByUnicode(leader));
                        tab.HeightMode = Dalronia.Formatting.Layout.CellLayout.HeightMode.Content;

                        break;
                    }

                    // A list item whose first stop has a non-negative position but did not qualify
                    // starts at 0 with the first stop's text anchor.
                    if (isListItem && stops[index].Position >= 0)
                    {
                        tab.Start2 = 0;
                        tab.Alignment = (Dalronia.Formatting.Layout.CellLayout.Alignment2)(stops != null && stops.Count > 0 ? (int)stops[0].TextAnchor : 0);
                        break;
                    }
                }

                // With no stop chosen, the position steps by the default width until it passes
                // extent plus indent. Step 36, extent 50 and indent 10: 36 then 72, which passes
                // 60, so Start2 is 62.
                if (double.IsNaN(tab.Start2))
                {
                    position = 0;

                    while (position - 0.001 < tab.Extent + indent)
                    {
                        position += defaultStep;
                    }

                    tab.Start2 = position - indent;
                    tab.Alignment = Dalronia.Formatting.Layout.CellLayout.Alignment2.Start;
                    tab.HeightMode = Dalronia.Formatting.Layout.CellLayout.HeightMode.Auto;
                }
            }
            else
            {
                tab.Alignment = Dalronia.Formatting.Layout.CellLayout.Alignment2.Start;
                // Without any stop list the next step is computed directly: truncating (50 + 10) /
                // 36 gives 1, plus 1 gives 2 steps, 72 - 10 = 62.
                tab.Start2 = ((int)((tab.Extent + indent) / defaultStep) + 1) * defaultStep - indent;
            }

            // A visible tab with mode 0 removes the width limit from every stage point and from
            // the stage itself.
            if (tab.IsVisible2 && state.mode == 0)
            {
                foreach (Dalronia.Formatting.Layout.StageRecord point in state.Kind.Points)
                {
                    point.sizing.Primary = float.PositiveInfinity;
                }

                state.Kind.Width = double.PositiveInfinity;
            }

            // The tab's rectangle is the interval of length 0.
            tab.Rect = new AxisLength(0);

            return tab;
        }

        /// <summary>
        /// Returns the axis layout cached in the Direction data slot, building and storing it from
        /// the source node on the first call; DrawImage reads the same slot.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout.AxisLayout CreateAxisLayout(IMutableSideValues<AxisLength> extents)
        {
            var layout = GetData(Dalronia.Formatting.Layout.DataKey.Direction, (Dalronia.Formatting.Layout.CellLayout.AxisLayout)null);

            if (layout != null)
            {
                return layout;
            }

            SetData(Dalronia.Formatting.Layout.DataKey.Direction, layout = BuildAxisLayout(Content2.SourceNode));

            return layout;
        }

        /// <summary>
        /// Builds the axis layout: two track extents, a resource block for the source node, and
        /// minimum sizes for both axes. Code 4656 gets no resource lookup and fixed minimums of 70;
        /// others take the resource's width and height.
        /// </summary>
        private Dalronia.Formatting.Layout.CellLayout.AxisLayout BuildAxisLayout(Dalronia.Xml.IXmlNode node)
        {
            var layout = new Dalronia.Formatting.Layout.CellLayout.AxisLayout();

            layout.Extents = new SideMap<Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent>(new Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent(),
                                                                                                     new Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent());

            if (node != null && node.Name.LocalName.Code != 4656)
            {
                if (node.Name.LocalName.Code == 631)
                {
                    var sizeMode = node.Attributes[((ReportFormatter)style).FormatNames.HorizontalRuleAttribute];

                    // For code 631 with horizontal rule type 2 and a zero effective width, the
                    // source node gets a WidthReal attribute set to the page's End base value, so
                    // it spans the page.
                    if (sizeMode != null && sizeMode.Type == 2)
                    {
                        var width = style.Document3.DocumentReader.Width.GetEffectiveValue(node);

                        if (((Dalronia.Xml.Attributes.LengthAttribute)width).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) == 0)
                        {
                            node.Attributes[style.Document3.DocumentReader.WidthReal] = new Dalronia.Xml.Attributes.NumberAttribute(GetParent(Dalronia.Formatting.Layout.ElementKind.Page).Extents.baseValues.GetValue(Span.End), Dalronia.Xml.Attributes.AttributeKind.Absolute2);
                        }
                    }
                }

                // The formatter's per-element resource map is used when it has an entry for the
                // node; otherwise the resource is fetched or appended from the canvas factory.
                if (!((ReportFormatter)style).resourceByElement.ContainsKey(node))
                {
                    layout.Font = Canvas.Factory.Resources.GetOrAppend(node,
                                                               node.Content.Owner,
                                                               Canvas.Log,
                                                               (PageBounds)null,
                                                               (Dalronia.Publisher.Layout.PageBuilder)style
                                                              ).Blocks[0];
                }
                else
                {
                    layout.Font = ((ReportFormatter)style).resourceByElement[node].Blocks[0];
                }
            }

            // Any node without a resource block, including a null node and code 4656, falls back
            // to a resource built from a null data source.
            if (layout.Font == null)
            {
                layout.Font = Canvas.Factory.Resources.GetOrAppend((Dalronia.IO.DataSource)null, Canvas.Log, (PageBounds)null).Blocks[0];
            }

            if (node != null && node.Name.LocalName.Code == 4656)
            {
                layout.Extents[Span.Left].Minimum = 70;
                layout.Extents[Span.Top].Minimum = 70;
            }
            else
            {
                layout.Extents[Span.Left].Minimum = layout.Font.Value.Width;
                layout.Extents[Span.Top].Minimum = layout.Font.Value.Height;
            }

            // Both axes get limits of the length-1 interval.
            layout.Extents[Span.Left].Limits = new AxisLength(1);
            layout.Extents[Span.Top].Limits = new AxisLength(1);

            return layout;
        }

        /// <summary>
        /// Resolves where a positioned element goes, as a reference range (the result), offsets
        /// within it and an origin. NaN marks anything left unset. Shape codes read effective style
        /// properties, code 1901 reads its anchor child nodes and 2876 its table position
        /// properties; any other code, or 2876 without those properties, goes to the base.
        /// </summary>
        protected override Vector ResolvePosition(out Vector offsets, out PointD origin, Dalronia.Formatting.LayoutState state)
        {
            offsets = new Vector(double.NaN);
            var result = new Vector(double.NaN);
            origin = default(PointD);

            var node = (ElementNode)Content2.SourceNode;

            var properties = style.Document3.DocumentReader;

            var names = ((ReportFormatter)style).FormatNames;

            Dalronia.Formatting.Layout.CellLayout horizontal;

            Dalronia.Formatting.Layout.CellLayout vertical;

            switch (node.Name.LocalName.Code)
            {
                case 360:
                case 442:
                case 616:
                case 631:
                case 696:
                case 1766:
                case 2058:
                case 2396:
                case 2592:
                    {
                        // Each margin property that has an effective value sets the matching
                        // offset, as an absolute length.
                        if (properties.MarginLeft.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            offsets[Side.Left] = ((Dalronia.Xml.Attributes.LengthAttribute)properties.MarginLeft.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        }

                        if (properties.MarginRight.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            offsets[Side.Right] = ((Dalronia.Xml.Attributes.LengthAttribute)properties.MarginRight.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        }

                        if (properties.MarginTop.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            offsets[Side.Top] = ((Dalronia.Xml.Attributes.LengthAttribute)properties.MarginTop.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        }

                        if (properties.MarginBottom.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            offsets[Side.Bottom] = ((Dalronia.Xml.Attributes.LengthAttribute)properties.MarginBottom.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        }

                        // The n221B ancestor is the default reference in both directions.
                        horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                        vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                        if (properties.MsoPositionHorizontalRelative.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            // The relative type picks the reference and whether its computed
                            // margins or its content values give the range.
                            switch (properties.MsoPositionHorizontalRelative.GetEffectiveValue((Dalronia.Xml.IXmlNode)node).Type)
                            {
                                case 5:
                                case 9:

                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                    result[Side.Right] = horizontal.Extents.ComputedMargins[Side.Right];
                                    result[Side.Left] = horizontal.Extents.ComputedMargins[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];

                                    break;

                                case 7:

                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Container) ?? GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                    result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                    result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];

                                    break;

                                case 3:

                                    // Type 3 ties the element to its line: a zero range with the
                                    // origin taken from the line origin.
                                    result[Side.Left] = result[Side.Right] = 0;
                                    origin[Side.Left] = GetLineOrigin()[Side.Left];

                                    break;

                                case 10:

                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                    result[Side.Right] = horizontal.Extents.ComputedMargins[Side.Right];
                                    result[Side.Left] = horizontal.Extents.ComputedMargins[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];
                                    // Type 10 measures from the right: with Right 500, Left 50, an
                                    // offset of 20 and a right margin length of 40, the left
                                    // offset becomes 430.
                                    offsets[Side.Left] = result[Side.Right] - result[Side.Left] + offsets[Side.Left] - ((Dalronia.Formatting.LengthMargin)horizontal.Extents.MarginItems[Side.Right]).Length;

                                    break;

                                case 11:

                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Field);

                                    result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                    result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];

                                    break;

                                default:

                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                    result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                    result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];

                                    break;
                            }
                        }
                        else
                        {
                            // Without a relative type a Container ancestor is preferred, and
                            // inside one any negative offset is clamped to 0.
                            if (GetParent(Dalronia.Formatting.Layout.ElementKind.Container) != null)
                            {
                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Container);

                                foreach (Side side in SideHelper.All)
                                {
                                    if (offsets[side] < 0)
                                    {
                                        offsets[side] = 0;
                                    }
                                }
                            }
                            else
                            {
                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);
                            }

                            result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                            result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                            origin[Side.Left] = horizontal.Origin[Side.Left];
                        }

                        if (properties.MsoPositionHorizontal.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            // Type 5 pins the offset to 0; type 10 puts the far edge at the range
                            // value, and type 2 centers. A range value of 400 and an optimum of
                            // 100 give 300 and 150.
                            switch (properties.MsoPositionHorizontal.GetEffectiveValue((Dalronia.Xml.IXmlNode)node).Type)
                            {
                                case 5:

                                    offsets[Side.Left] = 0;

                                    break;

                                case 10:

                                    offsets[Side.Left] = result.GetValue(Side.Left) - AxisValues[Span.Left].Optimum;

                                    break;

                                case 2:

                                    offsets[Side.Left] = result.GetValue(Side.Left) / 2 - AxisValues[Span.Left].Optimum / 2;

                                    break;
                            }
                        }

                        // A positive left percent overrides the offset as the range value over
                        // 1000 times the percent: 400 / 1000 * 250 gives 100.
                        if (properties.MsoLeftPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null && ((Dalronia.Xml.Attributes.LengthAttribute)properties.MsoLeftPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) > 0)
                        {
                            offsets[Side.Left] = result.GetValue(Side.Left) / 1000 * ((Dalronia.Xml.Attributes.LengthAttribute)properties.MsoLeftPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null);
                        }

                        if (properties.MsoPositionVerticalRelative.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            switch (properties.MsoPositionVerticalRelative.GetEffectiveValue((Dalronia.Xml.IXmlNode)node).Type)
                            {
                                // Types 8 and 10 leave the vertical range and origin as they are.
                                case 8:
                                case 10:

                                    break;

                                case 9:
                                case 12:

                                    vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);
                                    result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                    result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];

                                    break;

                                case 6:

                                    result[Side.Top] = result[Side.Bottom] = 0;
                                    origin[Side.Top] = GetLineOrigin()[Side.Top];

                                    break;

                                case 7:

                                    vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                    result[Side.Top] = vertical.Extents.ContentValues[Side.Top];
                                    result[Side.Bottom] = vertical.Extents.ContentValues[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];

                                    break;

                                case 1:

                                    vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);
                                    result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                    result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];
                                    // Type 1 measures the top offset from the bottom edge, in the
                                    // same way as the horizontal type 10.
                                    offsets[Side.Top] = result[Side.Top] - result[Side.Bottom] + offsets[Side.Top] - ((Dalronia.Formatting.LengthMargin)vertical.Extents.MarginItems[Side.Bottom]).Length;

                                    break;

                                case 11:

                                    vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.Field);

                                    result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                    result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];

                                    break;
                            }
                        }
                        else
                        {
                            // Without a vertical relative type the reference is the nearest Field
                            // ancestor.
                            vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.Field);

                            if (Definition.IsFloat && state != null)
                            {
                                // For flagged definitions with a state, the top is measured back
                                // from the root stage's Before extent by the length already laid
                                // out up to the vertical reference.
                                result[Side.Top] = ((Dalronia.Formatting.Layout.CellLayout)state.Kind.RootStage.Key).Extents[Span.Before] - state.Kind.MeasureLength(-1, vertical);
                            }
                            else
                            {
                                result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                            }

                            result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];
                        }

                        if (properties.MsoPositionVertical.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            // Type 12 pins the top to 0, type 1 aligns to the far edge and type 2
                            // centers, as on the horizontal axis.
                            switch (properties.MsoPositionVertical.GetEffectiveValue((Dalronia.Xml.IXmlNode)node).Type)
                            {
                                case 12:

                                    offsets[Side.Top] = 0;

                                    break;

                                case 1:

                                    offsets[Side.Top] = result.GetValue(Side.Top) - AxisValues[Span.Top].Optimum;

                                    break;

                                case 2:

                                    offsets[Side.Top] = result.GetValue(Side.Top) / 2 - AxisValues[Span.Top].Optimum / 2;

                                    break;
                            }
                        }

                        // A positive top percent overrides the top offset in the same way as the
                        // left percent.
                        if (properties.MsoTopPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null && ((Dalronia.Xml.Attributes.LengthAttribute)properties.MsoTopPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) > 0)
                        {
                            offsets[Side.Top] = result.GetValue(Side.Top) / 1000 * ((Dalronia.Xml.Attributes.LengthAttribute)properties.MsoTopPercent.GetEffectiveValue((Dalronia.Xml.IXmlNode)node)).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null);
                        }

                        // Code 442 takes its offsets from its from and to points, using the
                        // smaller coordinate of each: from (10, 40) and to (30, 5) give top 5 and
                        // left 10.
                        if (node.Name.LocalName.Code == 442)
                        {
                            var from = node.Attributes.Get((Dalronia.Xml.AttributeFactory)names.FromAttribute) as Dalronia.Layout.Attributes.LengthPair;

                            var to = node.Attributes.Get((Dalronia.Xml.AttributeFactory)names.ToAttribute) as Dalronia.Layout.Attributes.LengthPair;

                            if (from != null && to != null)
                            {
                                offsets[Side.Top] = System.Math.Min(from.Y.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null), to.Y.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null));
                                offsets[Side.Left] = System.Math.Min(from.X.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null), to.X.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null));
                            }
                        }

                        return result;
                    }

                case 1901:
                    {
                        // Reads the anchor child and its horizontal and vertical position
                        // children.
                        var anchor = node.FindChild(names.AnchorName);

                        var horizontalNode = anchor.FindChild(names.HorizontalPositionName);

                        var verticalNode = anchor.FindChild(names.VerticalPositionName);

                        if (horizontalNode.FindChild(names.PositionOffsetName) != null)
                        {
                            // The offset text is parsed with double.Parse under the current
                            // culture and divided by 12700: "254000" gives 20. A text that does
                            // not parse throws FormatException.
                            offsets[Side.Left] = double.Parse(((TextNode)horizontalNode.FindChild(names.PositionOffsetName).Children[0]).Text) / 12700;
                        }

                        if (verticalNode.FindChild(names.PositionOffsetName) != null)
                        {
                            offsets[Side.Top] = double.Parse(((TextNode)verticalNode.FindChild(names.PositionOffsetName).Children[0]).Text) / 12700;
                        }

                        // The relative-from type of the horizontal position picks the reference,
                        // as the shape types do above; unlisted types keep the range as
                        // initialized, NaN.
                        switch (horizontalNode.Attributes[names.HorizontalRelativeFromAttribute].Type)
                        {
                            case 3:
                            case 6:

                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Right] = horizontal.Extents.ComputedMargins[Side.Right];
                                result[Side.Left] = horizontal.Extents.ComputedMargins[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];

                                break;

                            case 1:

                                // Type 1 uses the nearest Container, or the nearest Block when
                                // there is none.
                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Container);

                                if (horizontal == null)
                                {
                                    horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Block);
                                }

                                result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];

                                break;

                            case 4:

                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];

                                break;

                            case 8:

                                result[Side.Left] = result[Side.Right] = 0;
                                origin[Side.Left] = GetLineOrigin()[Side.Left];

                                break;

                            case 7:

                                horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Right] = horizontal.Extents.ComputedMargins[Side.Right];
                                result[Side.Left] = horizontal.Extents.ComputedMargins[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                                offsets[Side.Left] = result[Side.Right] - result[Side.Left] + offsets[Side.Left] - ((Dalronia.Formatting.LengthMargin)horizontal.Extents.MarginItems[Side.Right]).Length;

                                break;
                        }

                        switch (verticalNode.Attributes[names.VerticalRelativeFromAttribute].Type)
                        {
                            case 5:
                            case 7:

                                vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];

                                break;

                            case 2:

                                // Type 2 is line-relative; a floating block with a state measures
                                // back from the root stage over all the laid-out length, not up to
                                // a reference.
                                if (Definition.IsFloat && state != null)
                                {
                                    result[Side.Top] = ((Dalronia.Formatting.Layout.CellLayout)state.Kind.RootStage.Key).Extents[Span.Before] - state.Kind.MeasureLength(-1);
                                }
                                else
                                {
                                    result[Side.Top] = 0;
                                }

                                result[Side.Bottom] = 0;
                                origin[Side.Top] = GetLineOrigin()[Side.Top];

                                break;

                            case 3:

                                vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Top] = vertical.Extents.ContentValues[Side.Top];
                                result[Side.Bottom] = vertical.Extents.ContentValues[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];

                                break;

                            case 8:

                                vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                offsets[Side.Top] = result[Side.Top] - result[Side.Bottom] + offsets[Side.Top] - ((Dalronia.Formatting.LengthMargin)vertical.Extents.MarginItems[Side.Bottom]).Length;

                                break;

                            case 6:

                                vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.Field);

                                if (Definition.IsFloat && state != null)
                                {
                                    result[Side.Top] = ((Dalronia.Formatting.Layout.CellLayout)state.Kind.RootStage.Key).Extents[Span.Before] - state.Kind.MeasureLength(-1, vertical);
                                }
                                else
                                {
                                    result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                }

                                result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];

                                break;
                        }

                        // An align child overrides the offset set from the position offset; the
                        // text is compared exactly, so another spelling or case leaves the offset
                        // alone.
                        if (horizontalNode.FindChild(names.HorizontalAlignName) != null)
                        {
                            switch (((TextNode)horizontalNode.FindChild(names.HorizontalAlignName).Children[0]).Text)
                            {
                                case "left":

                                    offsets[Side.Left] = 0;

                                    break;

                                case "right":

                                    offsets[Side.Left] = result.GetValue(Side.Left) - AxisValues[Span.Left].Optimum;

                                    break;

                                case "center":

                                    offsets[Side.Left] = result.GetValue(Side.Left) / 2 - AxisValues[Span.Left].Optimum / 2;

                                    break;
                            }
                        }

                        if (verticalNode.FindChild(names.VerticalAlignName) != null)
                        {
                            switch (((TextNode)verticalNode.FindChild(names.VerticalAlignName).Children[0]).Text)
                            {
                                case "top":

                                    offsets[Side.Top] = 0;

                                    break;

                                case "bottom":

                                    offsets[Side.Top] = result.GetValue(Side.Top) - AxisValues[Span.Top].Optimum;

                                    break;

                                case "center":

                                    offsets[Side.Top] = result.GetValue(Side.Top) / 2 - AxisValues[Span.Top].Optimum / 2;

                                    break;
                            }
                        }

                        return result;
                    }

                case 2876:
                    {
                        // The frame is the table position properties node under the table
                        // properties.
                        var frame = node.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.TablePropertiesName, names.TablePositionPropertiesName });

                        if (frame != null)
                        {
                            if (!double.IsNaN(frame.GetLength(names.TablePositionXAttribute)))
                            {
                                // Position values are divided by 20 and used only when they are
                                // not NaN.
                                offsets[Side.Left] = frame.GetLength(names.TablePositionXAttribute) / 20;
                            }

                            if (!double.IsNaN(frame.GetLength(names.TablePositionYAttribute)))
                            {
                                offsets[Side.Top] = frame.GetLength(names.TablePositionYAttribute) / 20;
                            }

                            // Under a parent with local name id 2880 a negative top offset is
                            // clamped to 0.
                            if (Content2.SourceNode.Parent.Name.LocalNameId == 2880 && offsets[Side.Top] < 0)
                            {
                                offsets[Side.Top] = 0;
                            }

                            // The default vertical reference is the n221B ancestor's content
                            // range; the vertical anchor may replace it.
                            vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                            result[Side.Top] = vertical.Extents.ContentValues[Side.Top];
                            result[Side.Bottom] = vertical.Extents.ContentValues[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];

                            if (frame.Attributes[names.VerticalAnchorAttribute] != null)
                            {
                                switch (frame.Attributes[names.VerticalAnchorAttribute].Type)
                                {
                                    case 1:

                                        vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                        result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                        result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];

                                        break;

                                    case 3:

                                        vertical = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                        result[Side.Top] = vertical.Extents.ContentValues[Side.Top];
                                        result[Side.Bottom] = vertical.Extents.ContentValues[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];

                                        break;

                                    case 2:

                                        // Anchor type 2 uses the parent when this block floats and
                                        // the parent is a block, and otherwise the nearest Field
                                        // ancestor.
                                        vertical = Definition.IsFloat && Parent.Definition.IsBlock ? Parent : GetParent(Dalronia.Formatting.Layout.ElementKind.Field);

                                        if (Definition.IsFloat && state != null)
                                        {
                                            result[Side.Top] = ((Dalronia.Formatting.Layout.CellLayout)state.Kind.RootStage.Key).Extents[Span.Before] - state.Kind.MeasureLength(-1, vertical);
                                        }
                                        else
                                        {
                                            result[Side.Top] = vertical.Extents.ComputedMargins[Side.Top];
                                        }

                                        result[Side.Bottom] = vertical.Extents.ComputedMargins[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];

                                        break;
                                }
                            }

                            if (frame.Attributes[names.TablePositionYSpecAttribute] != null)
                            {
                                // The free height is the reference's top base value minus this
                                // block's own top computed margin: 700 - 100 gives 600, so type 1
                                // centers at 300 and type 6 puts the top at 600.
                                double freeHeight = vertical.Extents.baseValues.GetValue(Side.Top) -
                                                    Extents.ComputedMargins.GetValue(Span.Top);

                                switch (frame.Attributes[names.TablePositionYSpecAttribute].Type)
                                {
                                    case 5:

                                        offsets[Side.Top] = 0;

                                        break;

                                    case 1:

                                        offsets[Side.Top] = freeHeight / 2;

                                        break;

                                    case 6:

                                        offsets[Side.Top] = freeHeight;

                                        break;
                                }
                            }

                            // When neither top nor bottom offset is known, the element sits at the
                            // top.
                            if (double.IsNaN(offsets[Side.Top]) && double.IsNaN(offsets[Side.Bottom]))
                            {
                                offsets[Side.Top] = 0;
                            }

                            // The default horizontal reference is the n221B ancestor's content
                            // range; the horizontal anchor may replace it.
                            horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                            result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                            result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                            origin[Side.Left] = horizontal.Origin[Side.Left];

                            if (frame.Attributes[names.HorizontalAnchorAttribute] != null)
                            {
                                switch (frame.Attributes[names.HorizontalAnchorAttribute].Type)
                                {
                                    case 1:

                                        horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Container) ?? GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                        result[Side.Left] = horizontal.Extents.ComputedMargins[Side.Left];
                                        result[Side.Right] = horizontal.Extents.ComputedMargins[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];

                                        break;

                                    case 3:

                                        horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.n221B);

                                        result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                        result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];

                                        break;

                                    case 2:

                                        horizontal = GetParent(Dalronia.Formatting.Layout.ElementKind.Block);

                                        result[Side.Right] = horizontal.Extents.ContentValues[Side.Right];
                                        result[Side.Left] = horizontal.Extents.ContentValues[Side.Left];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];

                                        break;
                                }
                            }

                            if (frame.Attributes[names.TablePositionXSpecAttribute] != null)
                            {
                                // The free width is computed like the free height: type 2 pins
                                // left, type 4 pins right, and type 5 centers at half of it.
                                double freeWidth = horizontal.Extents.baseValues.GetValue(Side.Left) -
                                                   Extents.ComputedMargins.GetValue(Span.Left);

                                switch (frame.Attributes[names.TablePositionXSpecAttribute].Type)
                                {
                                    case 2:

                                        offsets[Side.Left] = 0;

                                        break;

                                    case 4:

                                        offsets[Side.Right] = 0;

                                        break;

                                    case 5:

                                        offsets[Side.Left] = freeWidth / 2;

                                        break;
                                }
                            }

                            // When neither left nor right offset is known, the element sits at the
                            // left.
                            if (double.IsNaN(offsets[Side.Left]) && double.IsNaN(offsets[Side.Right]))
                            {
                                offsets[Side.Left] = 0;
                            }

                            // Origin components still NaN after all this become 0.
                            if (double.IsNaN(origin.X))
                            {
                                origin.X = 0;
                            }

                            if (double.IsNaN(origin.Y))
                            {
                                origin.Y = 0;
                            }

                            return result;
                        }

                        // Without a frame node, code 2876 also falls through to the base.
                        break;
                    }
            }

            return base.ResolvePosition(out offsets, out origin, state);
        }

        /// <summary>
        /// After the base reset, adds the distances kept between this block and surrounding text to
        /// the placement offsets: Fixed blocks from their table position properties, images from
        /// their anchor or from wrap distance properties. A missing distance adds nothing, except
        /// for the left and right shape distances, which default to 9.
        /// </summary>
        protected override void ResetPassState(Dalronia.Formatting.Layout.CellLayout.CellPlacement placement)
        {
            base.ResetPassState(placement);

            double left, right, top, bottom;

            var content = Content2;

            var names = ((ReportFormatter)style).FormatNames;

            var properties = style.Document3.DocumentReader;

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Fixed)
            {
                var frame = ((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.TablePropertiesName, names.TablePositionPropertiesName });

                // Each distance is divided by 20; a NaN distance adds 0.
                left = frame.GetLength(names.LeftFromTextAttribute) / 20;

                right = frame.GetLength(names.RightFromTextAttribute) / 20;

                top = frame.GetLength(names.TopFromTextAttribute) / 20;

                bottom = frame.GetLength(names.BottomFromTextAttribute) / 20;

                placement.Offset[Span.Top] += double.IsNaN(top) ? 0 : top;

                placement.Offset[Span.Left] += double.IsNaN(left) ? 0 : left;

                // A negative left margin length is subtracted, so its size is added: a margin of
                // -15 adds 15 to the left offset. The right side does the same.
                if (((Dalronia.Formatting.LengthMargin)Extents.marginValues[Span.Left]).Length < 0)
                {
                    placement.Offset[Span.Left] -= ((Dalronia.Formatting.LengthMargin)Extents.marginValues[Span.Left]).Length;
                }

                placement.Offset[Span.Right] += double.IsNaN(right) ? 0 : right;

                if (((Dalronia.Formatting.LengthMargin)Extents.marginValues[Span.Right]).Length < 0)
                {
                    placement.Offset[Span.Right] -= ((Dalronia.Formatting.LengthMargin)Extents.marginValues[Span.Right]).Length;
                }

                placement.Offset[Span.Bottom] += double.IsNaN(bottom) ? 0 : bottom;
            }

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Image)
            {
                switch (content.SourceNode.Name.LocalName.Code)
                {
                    case 1901:
                        {
                            var anchor = ((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName });

                            if (anchor != null)
                            {
                                // Anchor distances are divided by 12700 and added, each NaN adding
                                // 0.
                                left = anchor.GetLength(names.DistanceLeftAttribute) / 12700;
                                right = anchor.GetLength(names.DistanceRightAttribute) / 12700;
                                top = anchor.GetLength(names.DistanceTopAttribute) / 12700;
                                bottom = anchor.GetLength(names.DistanceBottomAttribute) / 12700;

                                placement.Offset[Span.Top] = placement.Offset[Span.Top] + (double.IsNaN(top) ? 0 : top);
                                placement.Offset[Span.Left] =
                                    placement.Offset[Span.Left] + (double.IsNaN(left) ? 0 : left);
                                placement.Offset[Span.Right] =
                                    placement.Offset[Span.Right] + (double.IsNaN(right) ? 0 : right);
                                placement.Offset[Span.Bottom] =
                                    placement.Offset[Span.Bottom] + (double.IsNaN(bottom) ? 0 : bottom);
                            }

                            // The effect extent adds to the same offsets, on top of the anchor
                            // distances.
                            var effectExtent = ((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName, names.EffectExtentName });

                            if (effectExtent != null)
                            {
                                left = effectExtent.GetLength(names.EffectExtentLeftAttribute) / 12700;
                                right = effectExtent.GetLength(names.EffectExtentRightAttribute) / 12700;
                                top = effectExtent.GetLength(names.EffectExtentTopAttribute) / 12700;
                                bottom = effectExtent.GetLength(names.EffectExtentBottomAttribute) / 12700;

                                placement.Offset[Span.Top] = placement.Offset[Span.Top] + (double.IsNaN(top) ? 0 : top);
                                placement.Offset[Span.Left] =
                                    placement.Offset[Span.Left] + (double.IsNaN(left) ? 0 : left);
                                placement.Offset[Span.Right] =
                                    placement.Offset[Span.Right] + (double.IsNaN(right) ? 0 : right);
                                placement.Offset[Span.Bottom] =
                                    placement.Offset[Span.Bottom] + (double.IsNaN(bottom) ? 0 : bottom);
                            }
                        }
                        break;

                    case 442:
                    case 360:
                    case 616:
                    case 631:
                    case 696:
                    case 1766:
                    case 2058:
                    case 2396:
                    case 2592:
                        {
                            var leftDistance = (Dalronia.Xml.Attributes.LengthAttribute)((ElementNode)content.SourceNode).Attributes[properties.MsoWrapDistanceLeft];
                            var rightDistance = (Dalronia.Xml.Attributes.LengthAttribute)((ElementNode)content.SourceNode).Attributes[properties.MsoWrapDistanceRight];
                            var topDistance = (Dalronia.Xml.Attributes.LengthAttribute)((ElementNode)content.SourceNode).Attributes[properties.MsoWrapDistanceTop];
                            var bottomDistance = (Dalronia.Xml.Attributes.LengthAttribute)((ElementNode)content.SourceNode).Attributes[properties.MsoWrapDistanceBottom];

                            // Each wrap distance that is present is read as an absolute length; a
                            // missing one is NaN.
                            left = leftDistance == null ? double.NaN : leftDistance.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                            right = rightDistance == null ? double.NaN : rightDistance.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                            bottom = bottomDistance == null ? double.NaN : bottomDistance.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                            top = topDistance == null ? double.NaN : topDistance.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);

                            // An n60BA child whose n60BB attribute has type 4 sets the placement's
                            // lines to Vertical.
                            if (((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.n60BA }) != null)
                            {
                                if (((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.n60BA }).Attributes[names.n60BB] != null)
                                {
                                    if (((ElementNode)content.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.n60BA }).Attributes[names.n60BB].Type == 4)
                                    {
                                        placement.Lines = AlignmentFlags.Vertical;
                                    }
                                }
                            }

                            placement.Offset[Span.Top] = placement.Offset[Span.Top] + (double.IsNaN(top) ? 0 : top);
                            // Missing left and right distances add 9 while missing top and bottom
                            // add 0, so a shape with no distances is 9 from text at each side.
                            placement.Offset[Span.Left] =
                                placement.Offset[Span.Left] + (double.IsNaN(left) ? 9 : left);
                            placement.Offset[Span.Right] =
                                placement.Offset[Span.Right] + (double.IsNaN(right) ? 9 : right);
                            placement.Offset[Span.Bottom] = placement.Offset[Span.Bottom] + (double.IsNaN(bottom) ? 0 : bottom);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Computes the stacking value of a positioned element: an integer z-index, or an anchor's
        /// relative height, divided by int.MaxValue plus a shift of -2 for elements behind the
        /// content. Other elements, and elements without such a value, use the base transform.
        /// </summary>
        protected override IResourceSet CreateTransform()
        {
            if (Content2 == null)
            {
                return null;
            }

            var node = (ElementNode)Content2.SourceNode;

            var properties = style.Document3.DocumentReader;

            double shift = 0;

            if (node != null)
            {
                switch (node.Name.LocalName.Code)
                {
                    case 360:
                    case 442:
                    case 616:
                    case 631:
                    case 696:
                    case 1766:
                    case 2058:
                    case 2396:
                    case 2592:

                        var zIndex = properties.ZIndex.GetEffectiveValue((Dalronia.Xml.IXmlNode)node);

                        // The shift is -2 when the nearest Wrapper ancestor's Placement is not
                        // Fill.
                        if (((ContentBlock)GetParent(Dalronia.Formatting.Layout.ElementKind.Wrapper)).Placement != BorderSide.Fill)
                        {
                            shift = -2;
                        }

                        if (zIndex != null && zIndex.Type == -3)
                        {
                            // Only a z-index of type -3 is used. A value of 1073741824 gives about
                            // 0.5, or about -1.5 with the shift.
                            return IResourceSet.Create(((Dalronia.Xml.Attributes.IntegerAttribute)zIndex).Value / 2147483647.0 + shift);
                        }

                        break;

                    case 1901:

                        var names = ((ReportFormatter)style).FormatNames;

                        if (node.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName }) != null)
                        {
                            var relativeHeight = node.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName }).Attributes[names.RelativeHeightAttribute];

                            // Behind-document type 4 shifts by -2; the shift is used only when a
                            // relative height is present.
                            if (node.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName }).Attributes[names.BehindDocumentAttribute] != null)
                            {
                                if (node.SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName }).Attributes[names.BehindDocumentAttribute].Type == 4)
                                {
                                    shift = -2;
                                }
                            }

                            if (relativeHeight != null)
                            {
                                // The relative height is scaled the same way. The BehindDocumentAttribute type 4
                                // flag places the shape below the others.
                                return IResourceSet.Create(((Dalronia.Xml.Attributes.LengthAttribute)relativeHeight).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) / 2147483647.0 + shift);
                            }
                        }

                        break;
                }
            }

            return base.CreateTransform();
        }

        /// <summary>
        /// Creates the placement options: the nearest Container or Block ancestor as the cell, and
        /// the way text lines flow around the element, chosen by the source node's name code. Codes
        /// not listed keep the default lines.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout.CellPlacement CreateOptions(Dalronia.Formatting.LayoutState state)
        {
            var placement = new Dalronia.Formatting.Layout.CellLayout.CellPlacement();

            var cell = Parent;

            for (; cell != null && cell.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Container && cell.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Block;)
            {
                cell = cell.Parent;
            }

            // A block with no Container or Block ancestor cannot be placed and throws
            // InvalidOperationException.
            if (cell == null)
            {
                throw new System.InvalidOperationException();
            }

            placement.Cell = cell;

            var names = ((ReportFormatter)style).FormatNames;

            ElementNode node;

            switch (Content2.SourceNode.Name.LocalName.Code)
            {
                case 1901:

                    node = ((ElementNode)Content2.SourceNode).SelectSingleNode(new Dalronia.Xml.QualifiedName[] { names.AnchorName });

                    // Wrap children with ids 4028 to 4030 map their wrap text type to Fill, Right
                    // or Left, and id 4031 maps to Vertical; a later child overrides an earlier
                    // one.
                    foreach (ElementNode child in node.Children)
                    {
                        switch (child.Name.LocalNameId)
                        {
                            case 4028:
                            case 4029:
                            case 4030:

                                var wrapText = child.Attributes[names.WrapTextAttribute];

                                switch (wrapText.Type)
                                {
                                    case 1:
                                    case 4:

                                        placement.Lines = AlignmentFlags.Fill;

                                        break;

                                    case 3:

                                        placement.Lines = AlignmentFlags.Right;

                                        break;

                                    case 2:

                                        placement.Lines = AlignmentFlags.Left;

                                        break;
                                }

                                break;

                            case 4031:

                                placement.Lines = AlignmentFlags.Vertical;

                                break;
                        }
                    }

                    break;

                case 2876:

                    placement.Lines = AlignmentFlags.Fill;

                    break;

                case 360:
                case 442:
                case 616:
                case 631:
                case 696:
                case 1766:
                case 2058:
                case 2396:
                case 2592:

                    placement.Lines = AlignmentFlags.Fill;

                    break;
            }

            return placement;
        }

        /// <summary>
        /// A floating Row without a source node paints its children's borders as one grid, so
        /// shared edges are drawn once. Its children then skip their own painting, and every other
        /// block paints through the base.
        /// </summary>
        protected override void PaintBorders(PointD origin, bool isLast, SideNames span, SideNames parentSpan)
        {
            var content = Content2;

            if (content != null && content.SourceNode == null && Definition.Type == Dalronia.Formatting.Layout.ElementKind.Row && content.Options.IsFloating)
            {
                int count = ChildSegments.Count;
                // The grid has one more row than there are children and two columns: each child
                // adds its lower corners and edges, the first child also sets the top row.
                var corners = new PointD[count + 1, 2];
                var edges = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>[count + 1, 2];
                edges[0, 0] = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>();
                edges[0, 1] = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>();

                for (int index = 0; index < count; index++)
                {
                    var child = ChildSegments[index];

                    var coordinates = child.Extents.BaseValues as Dalronia.Formatting.OffsetCoordinates;

                    // If any child lacks offset coordinates, nothing is painted for the row at
                    // all, not even by the base.
                    if (coordinates == null)
                    {
                        return;
                    }

                    var childEdges = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>();

                    foreach (Side side in SideHelper.All)
                    {
                        // Only sides whose inset border is not null or empty get an edge; the
                        // others stay empty in the child's map.
                        if (!Dalronia.Formatting.Border.IsNullOrEmpty(child.Extents.GetInsets(side)))
                        {
                            childEdges[side] = new Dalronia.Formatting.BorderDrawing.BorderEdge(child.Extents.GetInsets(side), 0, side, Span, side);
                        }
                    }

                    edges[index + 1, 0] = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>();
                    edges[index + 1, 1] = new SideMap<Dalronia.Formatting.BorderDrawing.BorderEdge>();

                    var childOrigin = child.ComputeOrigin(origin, SideNames.Create(0, Span.Axis), Span);

                    foreach (Side side in SideHelper.All)
                    {
                        var nextSide = SideHelper.NextCounterClockwise(side);

                        // Each corner lies halfway into the border band on both of its sides: a
                        // base of 10 and an offset of 2 put the side at 11.
                        var corner = childOrigin + SideHelper.ToPoint(side, coordinates.Base[side] + 0.5 * coordinates.Offset[side]) + SideHelper.ToPoint(nextSide, coordinates.Base[nextSide] + 0.5 * coordinates.Offset[nextSide]);

                        if (side == Span.Right)
                        {
                            corners[index, 1] = corner;

                            // The child's right edge is the bottom of one row and the top of the
                            // next in the second column; the left edge does the same in the first
                            // column.
                            edges[index, 1][Span.Bottom] = edges[index + 1, 1][Span.Top] = childEdges[side];
                        }
                        else if (side == Span.Top)
                        {
                            corners[index, 0] = corner;

                            if (index == 0)
                            {
                                edges[index, 0][Span.Right] = edges[index, 1][Span.Left] = childEdges[side];
                            }
                        }
                        else if (side == Span.Left)
                        {
                            corners[index + 1, 0] = corner;

                            edges[index, 0][Span.Bottom] = edges[index + 1, 0][Span.Top] = childEdges[side];
                        }
                        else if (side == Span.Bottom)
                        {
                            corners[index + 1, 1] = corner;

                            edges[index + 1, 0][Span.Right] = edges[index + 1, 1][Span.Left] = childEdges[side];
                        }
                        else
                        {
                            // Only the four sides of the span are expected; any other side throws.
                            throw new System.InvalidOperationException();
                        }
                    }
                }

                var cells = new Dalronia.Formatting.BorderCell[count + 1, 2];

                for (int row = 0; row < count + 1; row++)
                {
                    cells[row, 0] = new Dalronia.Formatting.BorderCell(corners[row, 0], edges[row, 0]);
                    cells[row, 1] = new Dalronia.Formatting.BorderCell(corners[row, 1], edges[row, 1]);
                }

                // The whole grid is painted once, on the canvas source, and the method returns
                // before the base painting.
                Dalronia.Formatting.BorderCell.Paint(cells, Span, Canvas.Source);

                return;
            }

            // Children of such a row paint nothing themselves when the row has no anchor.
            // This avoids drawing the borders that the grid above owns a second time.
            if (content != null && content.ParentElement != null && content.ParentElement.SourceNode == null && Parent.Definition.Type == Dalronia.Formatting.Layout.ElementKind.Row && content.ParentElement.Options.IsFloating && content.ParentElement.Options.Anchor == null)
            {
                return;
            }

            // Every block not handled above paints its own borders through the base class.
            base.PaintBorders(origin, isLast, span, parentSpan);
        }

        /// <summary>
        /// For a node with id 2880 the row height of the nearest ancestor with name code 821 sets
        /// the top offset: Exact makes it the minimum and AtLeast the optimum. Other spacing kinds,
        /// or no such ancestor, leave the base offsets.
        /// </summary>
        public override IMutableSideValues<AxisLength> GetAnchorOffsets()
        {
            var offsets = base.GetAnchorOffsets();

            var node = Content2?.SourceNode as ElementNode;

            if (node != null && node.NameId == 2880)
            {
                while (node != null && node.Name.LocalName.Code != 821)
                {
                    node = (ElementNode)node.Parent;
                }

                if (node != null)
                {
                    var rowStyle = node.style;

                    // NaN when the row style has no Size, so an Exact row without a size gets a
                    // NaN minimum.
                    double height = double.NaN;

                    if (rowStyle.ContainsKey<double>(Dalronia.Document.Styling.Keys.Size))
                    {
                        height = rowStyle.Get<double>(Dalronia.Document.Styling.Keys.Size);
                    }

                    switch (rowStyle.Get<Dalronia.Document.Styling.LineSpacingKind>(Dalronia.Document.Styling.Keys.ContentUnit))
                    {
                        case Dalronia.Document.Styling.LineSpacingKind.Exact:

                            offsets[Parent.Span.Top].Minimum = height;

                            break;

                        case Dalronia.Document.Styling.LineSpacingKind.AtLeast:

                            offsets[Parent.Span.Top].Optimum = height;

                            break;
                    }
                }
            }

            return offsets;
        }

        /// <summary>
        /// Looks up a border line under the key, converts it to a Border into the out parameter,
        /// and reports whether it was missing. The border lookups chain calls with &amp;&amp;, so a
        /// chain stops at the first key that has a border.
        /// </summary>
        private bool IsBorderMissing(Dalronia.Document.Styling.Style nodeStyle, out Dalronia.Formatting.Border border, Dalronia.Document.Styling.Key<Dalronia.Numbering.BorderLine> key)
        {
            return (border = (Dalronia.Formatting.Border)nodeStyle.Get<Dalronia.Numbering.BorderLine>(key)) == null;
        }

        /// <summary>
        /// Rebuilds the table content from the source styles: fixed layout modes, row layouts
        /// without borders, cleared column slots, one border set per cell, vertical merges joined
        /// to the cell above, and the outer table borders and width.
        /// </summary>
        protected override void LayoutContent(Vector bounds)
        {
            var table = (Dalronia.Formatting.Contents.TableContent)Content2.Children2;

            table.HeightMode = Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed;
            table.WidthMode = Dalronia.Formatting.Contents.TableContent.LayoutMode.Fixed;

            var tableStyle = ((ElementNode)Content2.SourceNode).style;

            var noBorders = new SideMap<Dalronia.Formatting.Border>((Dalronia.Formatting.Border)null, (Dalronia.Formatting.Border)null);

            // Each row layout takes the Ascent value of its row node's style as both of its
            // numbers.
            for (int column = 0; column < table.Rows.Length; column++)
            {
                var columnStyle = ((ElementNode)table.RowNodes[column]).style;

                table.Rows[column] =
                    new Dalronia.Formatting.Contents.TableContent.RowLayout(noBorders, columnStyle.Get<double>(Dalronia.Document.Styling.Keys.Ascent), columnStyle.Get<double>(Dalronia.Document.Styling.Keys.Ascent));
            }

            for (int index = 0; index < table.ColumnSlots.Length; index++)
            {
                table.ColumnSlots[index] = null;
            }

            for (int row = 0; row < table.CellBorders.GetLength(0); row++)
            {
                for (int column = 0; column < table.CellBorders.GetLength(1); column++)
                {
                    var cell = table[row, column];

                    if (cell != null)
                    {
                        // Border keys are read from the cell's own source node style.
                        var cellStyle = ((ElementNode)cell.ContentElement.SourceNode).style;

                        // Cells with this attribute get a zero-width border on every side in the
                        // Nil style, with white as the color. The width then comes from a
                        // separate key, and the border lookup chain below is skipped.
                        if (((ElementNode)cell.ContentElement.SourceNode).Attributes[((ReportFormatter)style).FormatNames.SpacerAttribute] != null)
                        {
                            // A spacer cell gets a zero-width Nil border in white on every side,
                            // and its width from the ClassRef key.
                            var hidden = new Dalronia.Formatting.Border(0, new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 1, 1, 1 }), Dalronia.Formatting.BorderStyle.Nil, false);

                            table.CellBorders[row, column] = new Dalronia.Formatting.Contents.TableContent.CellBorder(new SideMap<Dalronia.Formatting.Border>(hidden, hidden));
                            table[row, column].Width = cellStyle.Get<Dalronia.Xml.Attributes.NumberAttribute>(Dalronia.Document.Styling.Keys.ClassRef);
                        }
                        else
                        {
                            Dalronia.Formatting.Border leftBorder;

                            // The left border tries the cell's own key first; if it is missing,
                            // the first column tries four more keys in order and inner columns
                            // another four.
                            if (IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.LeftWidth))
                            {
                                if (column == 0)
                                {
                                    if (IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.LeftGap) && IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.LeftMargin) &&
                                        IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.TopSpacing))
                                    {
                                        IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.TopOffset);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.TopGap) && IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.LeftMargin) &&
                                         IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.LeftIndent))
                                {
                                    IsBorderMissing(cellStyle, out leftBorder, Dalronia.Document.Styling.Keys.TopOffset);
                                }
                            }
                            // A border that is still missing, or that carries the Empty style,
                            // falls back once more: to the table-edge key on the outer column, or
                            // to the inner key otherwise.
                            if (leftBorder == null || ReferenceEquals(leftBorder.Style, Dalronia.Formatting.BorderStyle.Empty))
                            {
                                // A border still missing or in the Empty style gets one last key:
                                // the table-edge key in the first column, the inner key otherwise.
                                IsBorderMissing(cellStyle, out leftBorder, column == 0 ? Dalronia.Document.Styling.Keys.TopBorderWidth : Dalronia.Document.Styling.Keys.LeftPadding);
                            }

                            Dalronia.Formatting.Border rightBorder;

                            // The right border follows the same chain, with the last-column test
                            // deciding between outer and inner keys.
                            if (IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.BottomIndent))
                            {
                                if (column == table.CellBorders.GetLength(1) - 1)
                                {
                                    if (IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.BottomRadius) && IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.BottomPadding) &&
                                        IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.RightSpacing))
                                    {
                                        IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.RightOffset);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.BottomRadius) && IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.BottomPadding) &&
                                         IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.LeftIndent))
                                {
                                    IsBorderMissing(cellStyle, out rightBorder, Dalronia.Document.Styling.Keys.RightOffset);
                                }
                            }
                            if (rightBorder == null || ReferenceEquals(rightBorder.Style, Dalronia.Formatting.BorderStyle.Empty))
                            {
                                IsBorderMissing(cellStyle, out rightBorder, column == table.CellBorders.GetLength(1) - 1 ? Dalronia.Document.Styling.Keys.RightBorderWidth : Dalronia.Document.Styling.Keys.LeftPadding);
                            }

                            Dalronia.Formatting.Border topBorder;

                            // The top border chains in the same way, with the first row using the
                            // outer keys.
                            if (IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.TopIndent))
                            {
                                if (row == 0)
                                {
                                    if (IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.TopRadius) && IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.TopPadding) &&
                                        IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.LeftSpacing))
                                    {
                                        IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.LeftOffset);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.TopRadius) && IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.BottomMargin) &&
                                         IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.LeftSpacing))
                                {
                                    IsBorderMissing(cellStyle, out topBorder, Dalronia.Document.Styling.Keys.RightRadius);
                                }
                            }
                            if (topBorder == null || ReferenceEquals(topBorder.Style, Dalronia.Formatting.BorderStyle.Empty))
                            {
                                IsBorderMissing(cellStyle, out topBorder, row == 0 ? Dalronia.Document.Styling.Keys.LeftBorderWidth : Dalronia.Document.Styling.Keys.RightPadding);
                            }

                            Dalronia.Formatting.Border bottomBorder;

                            // The bottom border chains in the same way, with the last row using
                            // the outer keys.
                            if (IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.RightWidth))
                            {
                                if (row == table.CellBorders.GetLength(0) - 1)
                                {
                                    if (IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.RightGap) && IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.RightMargin) &&
                                        IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.BottomSpacing))
                                    {
                                        IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.BottomOffset);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.RightGap) && IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.BottomMargin) &&
                                         IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.BottomSpacing))
                                {
                                    IsBorderMissing(cellStyle, out bottomBorder, Dalronia.Document.Styling.Keys.RightRadius);
                                }
                            }
                            if (bottomBorder == null || ReferenceEquals(bottomBorder.Style, Dalronia.Formatting.BorderStyle.Empty))
                            {
                                IsBorderMissing(cellStyle, out bottomBorder, row == table.CellBorders.GetLength(0) - 1 ? Dalronia.Document.Styling.Keys.BottomBorderWidth : Dalronia.Document.Styling.Keys.RightPadding);
                            }

                            // Sides that found no border at all become Border.Empty.
                            var cellBorders = new SideMap<Dalronia.Formatting.Border>(leftBorder ?? Dalronia.Formatting.Border.Empty, bottomBorder ?? Dalronia.Formatting.Border.Empty,
                                                                                     rightBorder ?? Dalronia.Formatting.Border.Empty, topBorder ?? Dalronia.Formatting.Border.Empty);

                            // The cell width is the ValueSource length only when it is a
                            // NumberAttribute; any other length type yields null.
                            table[row, column].Width = cellStyle.Get<Dalronia.Xml.Attributes.LengthAttribute>(Dalronia.Document.Styling.Keys.ValueSource) as Dalronia.Xml.Attributes.NumberAttribute;

                            table.CellBorders[row, column] = new Dalronia.Formatting.Contents.TableContent.CellBorder(cellBorders);
                            table[row, column].VerticalAlignment = ((ReportFormatter)style).MapVerticalAlignment(cellStyle.Get<Dalronia.Document.Styling.VerticalAlign>(Dalronia.Document.Styling.Keys.VerticalAlign));

                            var merge = new CellProperties(cell.ContentElement.SourceNode, ((ReportFormatter)style).FormatNames);

                            // A cell that continues a vertical merge joins the cell above: its row
                            // span grows by one and every column that cell covers in this row
                            // points to it. A cell above at column 2 spanning 2 columns takes
                            // columns 2 and 3.
                            if (merge.VerticalMerge == false)
                            {
                                var above = table[row - 1, column];

                                above.RowSpan += 1;

                                for (int spanned = above.Column; spanned < above.Column + above.ColSpan; spanned++)
                                {
                                    table[row, spanned] = above;
                                }
                            }
                        }
                    }
                }
            }

            // The outer borders come from the table's own style, with Border.Empty for any side it
            // does not set.
            var top = tableStyle.Get<Dalronia.Numbering.BorderLine>(Dalronia.Document.Styling.Keys.TopBorderWidth);
            var bottom = tableStyle.Get<Dalronia.Numbering.BorderLine>(Dalronia.Document.Styling.Keys.BottomBorderWidth);
            var right = tableStyle.Get<Dalronia.Numbering.BorderLine>(Dalronia.Document.Styling.Keys.RightBorderWidth);
            var left = tableStyle.Get<Dalronia.Numbering.BorderLine>(Dalronia.Document.Styling.Keys.LeftBorderWidth);

            table.TableBorders = new SideMap<Dalronia.Formatting.Border>(top == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)top,
                                                                 bottom == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)bottom,
                                                                 right == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)right,
                                                                 left == null ? Dalronia.Formatting.Border.Empty : (Dalronia.Formatting.Border)left);

            table.TableWidth = tableStyle.Get<Dalronia.Xml.Attributes.LengthAttribute>(Dalronia.Document.Styling.Keys.SourceAttribute);

            // Fixed height and width modes are set above, yet the table layout itself is Auto.
            table.TableLayout = Dalronia.Formatting.Contents.AutoMode.Auto;
        }

        /// <summary>
        /// Returns a vertical alignment code where Top maps to 0, Center to 1 and Bottom to 2, as
        /// the 2880 case shows. Wrappers read the theme kind or the page node, id 1431 reads the
        /// text anchor property and id 2880 its VerticalAlign style. Anything unmatched falls to
        /// the base.
        /// </summary>
        protected override int GetAlignKind()
        {
            var node = Content2?.SourceNode as ElementNode;

            var properties = style.Document3.DocumentReader;

            if (Definition.Type == Dalronia.Formatting.Layout.ElementKind.Wrapper)
            {
                switch (RenderState.Theme.Kind)
                {
                    case BorderSide.Bottom:

                        return 2;

                    // For a Fill theme the code comes from the n6117 attribute of the page node's
                    // n6116 child; without that child the checks below run.
                    case BorderSide.Fill:

                        var pageNode = (ElementNode)((Dalronia.Formatting.Contents.ContentElement)GetParent(Dalronia.Formatting.Layout.ElementKind.n221B).xmlSource).SourceNode;

                        var names = ((ReportFormatter)style).FormatNames;

                        if (pageNode != null && pageNode.FindChild(names.n6116) != null)
                        {
                            switch (pageNode.FindChild(names.n6116).Attributes[names.n6117].Type)
                            {
                                case 3:

                                    return 0;

                                case 1:

                                    return 2;

                                case 2:

                                    return 1;
                            }
                        }

                        break;
                }
            }

            if (node != null)
            {
                switch (node.NameId)
                {
                    case 1431:

                        // Text anchor types 1, 3 and 2 give 0, 1 and 2; other types fall to the
                        // base.
                        if (properties.VTextAnchor.GetEffectiveValue((Dalronia.Xml.IXmlNode)node) != null)
                        {
                            switch (properties.VTextAnchor.GetEffectiveValue((Dalronia.Xml.IXmlNode)node).Type)
                            {
                                case 1:

                                    return 0;

                                case 2:

                                    return 2;

                                case 3:

                                    return 1;
                            }
                        }

                        break;

                    case 2880:

                        switch (node.style.Get<Dalronia.Document.Styling.VerticalAlign>(Dalronia.Document.Styling.Keys.VerticalAlign))
                        {
                            case Dalronia.Document.Styling.VerticalAlign.Top:

                                return 0;
                            case Dalronia.Document.Styling.VerticalAlign.Bottom:

                                return 2;

                            case Dalronia.Document.Styling.VerticalAlign.Center:

                                return 1;
                        }

                        break;
                }
            }

            return base.GetAlignKind();
        }

        /// <summary>
        /// For an element with id 2876 the gap between the given extent and the start base value is
        /// given to the sides by block alignment: Left adds it on the End side, Right on the Start
        /// side, Center half on each. With an extent of 500 and a start value of 400, Center adds
        /// 50 to each side.
        /// </summary>
        protected override void ApplyExtent(Dalronia.Formatting.LayoutState state, double extent)
        {
            var node = Content2?.SourceNode as ElementNode;

            var direction = Parent.Span;

            if (node != null)
            {
                switch (node.NameId)
                {
                    case 2876:

                        var alignment = node.style.Get<Dalronia.Document.Styling.ListStyle2>(Dalronia.Document.Styling.Keys.BlockAlignment);

                        switch (alignment)
                        {
                            case Dalronia.Document.Styling.ListStyle2.Left:

                                if (extent != Extents.baseValues.GetValue(direction.Start))
                                {
                                    Extents[direction.End] += extent - Extents.baseValues.GetValue(direction.Start);
                                    // The current run is adjusted alongside, by its own gap from
                                    // its start value rather than the block's.
                                    state.currentRun[direction.End] += extent - state.currentRun.GetValue(direction.Start);
                                }

                                break;

                            case Dalronia.Document.Styling.ListStyle2.Right:

                                if (extent != Extents.baseValues.GetValue(direction.Start))
                                {
                                    Extents[direction.Start] += extent - Extents.baseValues.GetValue(direction.Start);
                                    state.currentRun[direction.Start] += extent - state.currentRun.GetValue(direction.Start);
                                }

                                break;

                            case Dalronia.Document.Styling.ListStyle2.Center:

                                if (extent != Extents.baseValues.GetValue(direction.Start))
                                {
                                    double extraSpace = extent - Extents.baseValues.GetValue(direction.Start);

                                    double extraRun = extent - state.currentRun.GetValue(direction.Start);

                                    Extents[direction.Start] += extraSpace / 2;
                                    state.currentRun[direction.Start] += extraRun / 2;

                                    Extents[direction.End] += extraSpace / 2;
                                    state.currentRun[direction.End] += extraRun / 2;
                                }

                                break;
                        }

                        break;
                }
            }

            // The base always runs afterwards, with the original extent.
            base.ApplyExtent(state, extent);
        }

        /// <summary>
        /// A block whose kind has the value 0 shows its current line; every other block shows its
        /// kind name.
        /// </summary>
        public override string ToString()
        {
            return Definition.Type == 0 ? CurrentLine.ToString() : Definition.Type.ToString();
        }

        /// <summary>
        /// Line alignment state that also tracks the largest ascent and descent limits met so far;
        /// OnAlignmentApplied and OnAlignmentChanged read and write them.
        /// </summary>
        private class AlignmentState : Dalronia.Formatting.Alignment
        {
            /// <summary>
            /// Starts at negative infinity, so the first Math.Max with a real value takes that
            /// value: Max(-inf, 7) is 7.
            /// </summary>
            public double HeightLimit = double.NegativeInfinity;
            /// <summary>
            /// Starts at negative infinity like HeightLimit; OnAlignmentChanged adds the two
            /// limits, and the Max with 0 turns an unset sum into a height of 0.
            /// </summary>
            public double WidthLimit = double.NegativeInfinity;
        }
    }
}
