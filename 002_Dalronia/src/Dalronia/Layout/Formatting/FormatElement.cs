using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Destinations;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.Charting.Attributes;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.PageLayout.Formatting;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Publishing.Content.Keys;
using Dalronia.IO;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using ElementKind = Dalronia.Formatting.Layout.ContentKind;
using DockEdge = Dalronia.Edges;
using BoxAnchor = Dalronia.Alignment2;
using TextAlignment = Dalronia.Numbering.Alignment2;

namespace Dalronia.Layout.Formatting
{
    using Geometry = Dalronia.TextData;
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
    using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
    using XmlText = Dalronia.Charting.XmlText;
    using DocumentFormat = Dalronia.Components.ComponentGroup;
    using Border2 = Dalronia.Xml.Styles.Style;
    using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using TextSpan = Dalronia.Text.TextSpan;
    using BorderMode = Dalronia.Formatting.ScaleMode;
    using Measurement = Dalronia.Publisher.Rendering.LayerKey;
    using GraphicsState = Dalronia.Publisher.Graphics.GraphicsState;
    using GoToAction = Dalronia.Drawing.Markup.Fragments.ImageResource;
    using ContentNode = Dalronia.Drawing.Layout.BookmarkItem;
    using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
    using AttributeName = Dalronia.Xml.AttributeFactory;
    using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
    using Include = Dalronia.CodeMarkers.UntrackedAttribute;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using AlignmentInfo = Dalronia.Formatting.Layout.LayoutBox.AlignmentInfo;
    using BoxConstraint = Dalronia.Formatting.Layout.LayoutBox.BoxConstraint;
    using LayoutBox = Dalronia.Formatting.Layout.LayoutBox;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
    using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
    using LayoutReader = Dalronia.Charting.LayoutReader;
    using static Dalronia.Drawing.Matrix2Geometry;
    /// <summary>
    /// Adds four lazily filled caches; other per-box state lives in the LayoutBox base or in the
    /// box's keyed data store, where reads fall back to defaults (Fill for the dock edge, true for
    /// UseFontMetrics, null for the LayoutState) when nothing has been written yet.
    /// </summary>
    internal class FormatElement : LayoutBox
    {
        /// <summary>
        /// Cache behind MarkupNode; filled on the first read after Content2 has a source node and
        /// never refreshed afterwards, so a later change of Content2.SourceNode is not seen.
        /// </summary>
        private ElementNode markupNode;
        /// <summary>
        /// Cache behind ParentMarkupNode, filled from the parent box's content source node under
        /// the same rules as markupNode.
        /// </summary>
        private ElementNode parentMarkupNode;
        /// <summary>
        /// Cache behind Context: Options cast to ContentFormatter on first use.
        /// </summary>
        private ContentFormatter context;
        /// <summary>
        /// Cache behind Resources, taken from Context.Settings on first use; a null Settings value
        /// is looked up again on every access.
        /// </summary>
        private DocumentFormat resources;

        /// <summary>
        /// Passes the box straight to the base constructor; the four caches start empty and fill on
        /// demand.
        /// </summary>
        protected internal FormatElement([Buffer] LayoutBox source)
            : base(source)
        {

        }
        /// <summary>
        /// Hands content to the base twice, as the content element and as its XML source, so this
        /// box's source is the content element itself.
        /// </summary>
        protected internal FormatElement([Buffer]ContentFormatter formatter, [Buffer]ElementDescriptor style, [Include]LayoutBox parent, [Buffer]ContentElement content, [Buffer]LayoutContext edges, [Buffer]ContextState state)
            : base(formatter, style, parent, content, content, edges, state)
        {

        }

        /// <summary>
        /// Same as the previous overload except that the base receives a separate XML source node.
        /// </summary>
        protected internal FormatElement([Buffer]ContentFormatter formatter, [Buffer]ElementDescriptor style, [Include]LayoutBox parent, [Buffer]ContentElement content, IXmlNode source, [Buffer]LayoutContext edges, [Buffer]ContextState state)
            : base(formatter, style, parent, content, source, edges, state)
        {

        }

        /// <summary>
        /// Answers true for every instance, whatever its type or markup.
        /// </summary>
        protected override bool UseOppositeEdge
        {
            get { return true; }
        }

        /// <summary>
        /// Starts from the base clip region and adds rectangles for Inline and Container boxes,
        /// while Ancestor boxes replace the region with the formatter's drawing surface. A null
        /// region from the base is replaced by an empty one only when a rectangle is about to be
        /// added, so other types may still return null.
        /// </summary>
        protected override Brush2 CreateGraphic(Vector origin)
        {
            var r1 = base.CreateGraphic(origin);

            if (Style.Type == ElementKind.Inline)
            {
                if (r1 == null)
                {
                    r1 = new Brush2();
                }

                // Before and After come from the parent's edge mapping, or the default mapping for
                // a box without a parent, so the margins added below lie along the parent's block
                // direction.
                var context = Parent == null ? LayoutContext.Default : Parent.Edges;
                var sides = Offsets.BorderBox.ToSides();

                // Widens the border box by the margin lengths on the before and after sides, so
                // the clip also covers the inline box's margins in that direction.
                sides[context.Before] += Offsets.Margins[context.Before].Content.GetLength(false, false, -1d);
                sides[context.After] += Offsets.Margins[context.After].Content.GetLength(false, false, -1d);

                var gl = new ClipPath<double>();
                var r = sides.ToRectangle(origin, Edges);
                double twipsOutOfPage = -10;
                double twipsOutOfHeaderSize = 50;
                // The rectangle's left edge moves by -10 and its right edge out by 50; a box
                // spanning 100 to 300 gives a clip from 90 to 350, with the vertical span
                // unchanged.
                gl.Rect(r.Left + twipsOutOfPage, r.Bottom, r.Right + twipsOutOfHeaderSize, r.Top);

                r1.Items.Add(gl);
            }

            // Containers are clipped to their padding box, except when the markup token is 5680,
            // which gets no rectangle from this branch.
            if (Style.Type == ElementKind.Container && MarkupNode != null && MarkupNode.TokenId != 5680)
            {
                if (r1 == null)
                {
                    r1 = new Brush2();
                }

                var gl = new ClipPath<double>();
                var r = Offsets.PaddingBox.ToRectangle(origin, Edges);

                double lineX1 = r.Left;
                double lineX2 = r.Right;
                // When the content data is EdgeValues, the horizontal span comes from those values
                // measured from the left of the Placeholder box's content rectangle instead of
                // this padding box. Example: Placeholder content left 40, stored left 10 and right
                // 210 give a clip from 50 to 250.
                if (Content2 != null && Content2.Data != null && Content2.Data is EdgeValues)
                {
                    // A Placeholder box must exist above this one whenever the content data is
                    // EdgeValues, because its offsets are read directly.
                    var bandNode = GetParent(ElementKind.Placeholder);
                    var bandR = bandNode.Offsets.content.ToRectangle(origin, Edges);
                    lineX1 = bandR.Left + ((EdgeValues)Content2.Data)[Side.Left];
                    lineX2 = bandR.Left + ((EdgeValues)Content2.Data)[Side.Right];
                }


                // The vertical span always comes from this box's padding box; only the horizontal
                // span may be replaced.
                gl.Rect(lineX1, r.Bottom, lineX2, r.Top);

                r1.Items.Add(gl);
            }

            // The out parameter replaces whatever the base returned, so an Ancestor box never
            // keeps the base region.
            if (Style.Type == ElementKind.Ancestor)
            {
                Context.GetDrawingSurface(out r1, origin, this);
            }

            return r1;
        }

        /// <summary>
        /// Records the dock edge, pulls this box's offsets in so it does not overlap siblings
        /// docked at the top or bottom, lays out through the base, then sets the layer's
        /// continuation flag and, for static starts, grows the box to hold its children and
        /// terminal floats.
        /// </summary>
        protected internal override void Layout(ContentSource source, PositionInfo start, PositionInfo end)
        {
            // Dock on sibling boxes reads this value back during their own layout; a box that
            // never ran Layout reports Fill.
            this.SetData<DockEdge>(DataKeys.DockProperty, source.Edge);

            // Пытаемся смошенничать с размером секции так,
            // чтобы в ней освободилось для размещения плавающих кусков текста

            if (start != null && !start.IsStatic)
            {
                double r;

                // Every item of Parent.PageView must be a FormatElement because foreach casts each
                // one. A top-docked sibling may pull in this box's before offset and a
                // bottom-docked sibling its after offset; Fill siblings change nothing.
                foreach (FormatElement sibling in Parent.PageView)
                {
                    if (sibling.Dock == DockEdge.Top)
                    {
                        // The sibling's after offset is compared negated. Example: a before offset
                        // of 50 and a top sibling's after offset of -30 give 50 > 30, so the
                        // before offset becomes 30 and r holds the 20 that were removed.
                        if (Offsets[Parent.Edges.Before] > -sibling.Offsets[Parent.Edges.After])
                        {
                            r = Offsets[Parent.Edges.Before];
                            Offsets[Parent.Edges.Before] = -sibling.Offsets[Parent.Edges.After];
                            r -= Offsets[Parent.Edges.Before];

                            // If any float of the top sibling's owner has a top constraint value
                            // at least the sum of the sibling's before and after offsets, the
                            // removed amount is kept as FloatOffset; GetPositionBase later
                            // subtracts it from the top offset of positioned objects in this
                            // frame.
                            if (sibling.RenderContextOwner.Floats != null && sibling.RenderContextOwner.Floats.Count > 0)
                            {
                                foreach (LayoutBox floating in sibling.RenderContextOwner.Floats)
                                {
                                    if (floating.Constraints[Edges.Top].Value >= sibling.Offsets[Parent.Edges.Before] + sibling.Offsets[Parent.Edges.After])
                                    {
                                        RenderContextOwner.FloatOffset = r;
                                    }
                                }
                            }
                        }
                    }

                    else if (sibling.Dock == DockEdge.Bottom)
                    {
                        // Bottom-docked siblings only pull the after offset; no float bookkeeping
                        // is done for them.
                        if (-Offsets[Parent.Edges.After] < sibling.Offsets[Parent.Edges.Before])
                        {
                            Offsets[Parent.Edges.After] = -sibling.Offsets[Parent.Edges.Before];
                        }
                    }
                }
            }
            // Runs after the sibling adjustments so the base lays out within the reduced offsets.
            base.Layout(source, start, end);

            if (start != null && !start.IsStatic)
            {
                bool continued = false;

                // The owner's layer is marked continued only when the owner has neither a previous
                // nor a next part; in every other case the flag is set to false.
                if (!RenderContextOwner.HasPrevious && !RenderContextOwner.HasNext)
                {
                    continued = true;
                }
                RenderContextOwner.Layer.IsContinued = continued;
            }

            // For a static start the box is grown after layout so its content extent along After
            // covers the summed ExtraColumnData widths of its children and the lowest terminal
            // float; a null ContextState skips this step.
            if (start != null && start.IsStatic)
            {
                ContextState state = RenderContextOwner.ContextState;
                if (state != null)
                {
                    // Named height but summed from each child's ExtraColumnData.Width; with no
                    // children it starts from 0.
                    double height = 0;
                    foreach (LayoutBox child in Children)
                    {
                        height += child.ExtraColumnData.Width;
                    }

                    List<LayoutBox> floats = RenderContextOwner.Floats;
                    if (floats != null)
                    {
                        foreach (LayoutBox floating in floats)
                        {
                            double bottom = GetFloatBottom(floating);
                            // Only terminal floats whose bottom exceeds the running total raise
                            // it, so the result is the larger of the children's sum and the lowest
                            // such float.
                            if (bottom > height && floating.Style.IsTerminal)
                            {
                                height = bottom;
                            }
                        }
                    }

                    // Nothing changes when the content already reaches the required extent. A top
                    // dock grows the After offset and any other dock the Before offset; example:
                    // Before 10 and a required 200 with a top dock set After to 190.
                    if (Offsets.content.GetExtent(Edges.After) < height)
                    {
                        if (source.Edge == DockEdge.Top)
                        {
                            Offsets[Edges.After] = height - Offsets[Edges.Before];
                        }
                        else
                        {
                            Offsets[Edges.Before] = height - Offsets[Edges.After];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes where a float ends along Edges.Top: the position base bound on that side plus
        /// the offset plus the box's constraint value. Example: bound 100, offset 20 and constraint
        /// 60 give 180.
        /// </summary>
        private double GetFloatBottom(LayoutBox box)
        {
            EdgeValues offset;
            Vector origin;
            // In this class's GetPositionBase a null state selects the branches that do not read
            // the solver.
            var bounds = box.GetPositionBase(out offset, out origin, null);
            var bottom = bounds[Edges.Top] + offset[Edges.Top] + box.Constraints[Edges.Top].Value;

            // Any NaN term makes the sum NaN, in which case the box's own bottom offset is
            // returned instead.
            if (!double.IsNaN(bottom))
            {
                return bottom;
            }

            return box.Offsets[Edges.Bottom];
        }

        /// <summary>
        /// Draws the box after layout and records navigation data. Anchor children are handled
        /// first and, if any qualifies, the method ends there; otherwise the style type may add
        /// image links, heading outline entries or placed elements and return early, and every
        /// remaining path ends in the base Process.
        /// </summary>
        public override void Process(Vector origin, LayoutContext context)
        {
            // Keeps the base Process to a single run per call even when several anchor children
            // qualify.
            bool anchorsWasMade = false;

            #region Навигация в оглавлении

            if (MarkupNode != null)
            {
                foreach (ElementNode child in MarkupNode.Children)
                {
                    // Children with token 528 that carry attribute 486542801 get a destination
                    // registered at this box's border rectangle; nothing is registered in
                    // preliminary passes.
                    if (child.TokenId == 528)
                    {
                        var attr = child.Attributes[486542801];
                        if (attr != null && !Options.IsPreliminary)
                        {
                            if (!anchorsWasMade)
                            {
                                base.Process(origin, context);
                                anchorsWasMade = true;
                            }

                            // Destinations are recorded only when the renderer's source is a Page;
                            // the base Process has already run either way, so the early return
                            // below still happens.
                            var page = Options.Renderer.Source as Publisher.Rendering.Page;
                            if (page != null)
                            {
                                // The key is the attribute text followed by Context.Level, and
                                // Level is advanced on every use so repeated names get distinct
                                // keys. Example: text x and Level 3 give key x3 and leave Level at
                                // 4.
                                Options.Renderer.Factory.Styles[attr + (Context.Level++).ToString(), Options].AddPosition(page, page.State.EndArrow.Transform((IBoxGeometry)Offsets.BorderBox.ToRectangle(Origin, context)).BBox);
                                // With the Bookmarks source, a section entry named after the
                                // attribute text is added that jumps to the destination just
                                // created; Level - 1 rebuilds the same key, x3 in the example
                                // above.
                                if (Context.RuleConfig.BookmarksSource == "Bookmarks")
                                {
                                    var destination = Options.Renderer.Factory.Styles[attr.ToString() + (Context.Level - 1).ToString(), Options];
                                    Options.Renderer.Factory.Sections.Add(attr.ToString(), Options, new GoToAction(destination, Options));
                                }
                            }
                        }
                    }

                }
            }

            // Once an anchor has been processed, the type-specific handling and the trailing base
            // call are skipped, so the box is not drawn a second time.
            if (anchorsWasMade)
            {
                return;
            }

            #endregion

            switch (Style.Type)
            {
                case ElementKind.Image:
                    {
                        if (!Options.IsPreliminary)
                        {
                            // Обработка гипер-картинок
                            var hyperlink = MarkupNode.SelectSingleNode(new int[] { 268438181, 268437079, 620759520 }) ??
                                            MarkupNode.SelectSingleNode(new int[] { 268435618, 268437079, 620759520 });
                            // Image boxes look for a node along either of two token paths; if it
                            // has string attribute 285215287, the base draws the image and the
                            // value is passed to AddRelationshipLink. Without such a node the
                            // image falls through to the plain base Process.
                            var r = hyperlink;
                            if (r != null)
                            {
                                var attr = r.Attributes[285215287] as StringAttribute;
                                if (attr != null)
                                {
                                    base.Process(origin, context);
                                    AddRelationshipLink(context, attr.Value);
                                    return;
                                }
                            }
                        }
                    }
                    break;
                case ElementKind.Block2:
                    {
                        // A Block2 box directly in a Group, with no parent markup node and
                        // FramedCellLayout offsets, adds its bottom margin to its own padding
                        // offset and max(0, next top margin - own bottom margin) to the next
                        // sibling's. Example: margins 6 and 10 add 6 here and 4 to the next,
                        // together 10; margins 6 and 4 add 6 and 0, together 6, so the two
                        // additions always sum to the larger margin.
                        if (Parent.Style.Type == ElementKind.Group && ParentMarkupNode == null && Offsets is FramedCellLayout)
                        {
                            // корректируем положение текстовой строки в таблице
                            var next = (FormatElement)Parent.Children.GetNext(this);
                            // The last child has no next sibling and gets no adjustment; the
                            // sibling returned by GetNext is cast to FormatElement.
                            if (next != null)
                            {
                                var offset = ((OffsetBox)Offsets.PaddingBox).Offset;
                                offset[Edges.Bottom] += Offsets.Margins[Edges.Bottom].Content.GetLength(false, false, -1d);
                                var nextOffset = ((OffsetBox)next.Offsets.PaddingBox).Offset;
                                nextOffset[Edges.Top] += Math.Max(0d, next.Offsets.Margins[Edges.Top].Content.GetLength(false, false, -1d) - Offsets.Margins[Edges.Bottom].Content.GetLength(false, false, -1d));
                            }
                        }

                        // Heading outline entries are built only when the bookmark source is
                        // Headings and the box has an element style.
                        if (ElementStyle != null && Context.RuleConfig.BookmarksSource == "Headings")
                        {
                            // Обработка заголовков
                            var level = ElementStyle.Get<int>(Keys.ZIndex);
                            var title = Context.ExtractText(MarkupNode);

                            // A level of -1 or an empty extracted title keeps the paragraph out of
                            // the outline.
                            if (level != -1 && !string.IsNullOrEmpty(title))
                            {
                                if (!anchorsWasMade)
                                {
                                    base.Process(origin, context);
                                    anchorsWasMade = true;
                                }
                                var page = Options.Renderer.Source as Publisher.Rendering.Page;
                                if (page != null)
                                {
                                    // Destination keys use the title plus Context.Level, advanced
                                    // per heading, so two headings with the same text do not share
                                    // a destination.
                                    var destination = Options.Renderer.Factory.Styles[title + (Context.Level++), Options];
                                    destination.AddPosition(page, page.State.EndArrow.Transform((IBoxGeometry)Offsets.BorderBox.ToRectangle(Origin, context)).BBox);
                                    var action = new GoToAction(destination, Options);

                                    // IndexStack holds outline levels and StyleStack the matching
                                    // entries; they are pushed and popped in pairs, so both always
                                    // have the same depth.
                                    if (Context.IndexStack.Count == 0)
                                    {
                                        // создаем корень
                                        var root = Options.Renderer.Factory.Sections.Add(title, Options, action);

                                        Context.IndexStack.Push(level);
                                        Context.StyleStack.Push(root);
                                    }
                                    else
                                    {
                                        // кладем на уровень

                                        var previousLevel = -1;
                                        // Pops entries until one with a lower level turns up or
                                        // the stacks run empty. Example with levels 1, 2, 3, 2:
                                        // the last heading pops 3, 2 and 1, finds 1 < 2, pushes
                                        // entry 1 back and becomes its child, leaving levels 1 and
                                        // 2 on the stacks.
                                        ContentNode item = null;
                                        // Снимаем все, что нижестоящее
                                        do
                                        {
                                            previousLevel = Context.IndexStack.Pop();
                                            item = Context.StyleStack.Pop();
                                        } while (previousLevel >= level && Context.IndexStack.Count != 0);

                                        // If even the last popped entry is at the same or a deeper
                                        // level, the stacks are empty and the heading starts a new
                                        // root; example: a level 2 heading followed by a level 1
                                        // heading gives two roots.
                                        if (previousLevel < level)
                                        {
                                            // Если позиция, из которой мы взяли ссылку, выше нашей, то это не дело, то
                                            // вешаем на ссылку ниже, чем была, иначе создаем новый корень для целой
                                            // ветки, из которой мы выдернули нижестоящие ссылки.
                                            Context.IndexStack.Push(previousLevel);
                                            Context.StyleStack.Push(item);

                                            item = item.Items.Add(title, Options, action);
                                        }
                                        else
                                        {
                                            // создаем корень
                                            item = Options.Renderer.Factory.Sections.Add(title, Options, action);
                                        }

                                        // The new heading always ends on top, so the next heading
                                        // is compared with it first.
                                        Context.IndexStack.Push(level);
                                        Context.StyleStack.Push(item);

                                    }
                                }
                            }
                        }

                        // A heading handled here has already run the base Process and must not run
                        // it again.
                        if (anchorsWasMade) { return; }
                    }
                    break;
                case ElementKind.Group:
                    {
                        // Group boxes whose markup node's parent has local name code 2588 or 2527
                        // are drawn by the base and then queue links or placed elements; in
                        // preliminary passes this branch does nothing and the box falls through to
                        // the later checks.
                        if (MarkupNode != null && MarkupNode.Parent != null)
                        {
                            if (MarkupNode.Parent.Name.LocalName.Code == 2588 || MarkupNode.Parent.Name.LocalName.Code == 2527)
                            {
                                if (!Options.IsPreliminary)
                                {
                                    base.Process(origin, context);

                                    switch (MarkupNode.Parent.Name.LocalName.Code)
                                    {
                                        // For 2588 up to three things are queued: a relationship
                                        // link from attribute 285215287, a placed element built by
                                        // Fonts.CreateFont from attribute 486545120, and one built
                                        // by Fonts.CreateImage from attribute 486539426; each is
                                        // skipped when its attribute is absent.
                                        case 2588:
                                            var target = MarkupNode.Parent.Attributes[285215287];
                                            if (target != null)
                                            {
                                                if (!Options.IsPreliminary)
                                                {
                                                    AddRelationshipLink(context, target.ToString());
                                                }
                                            }

                                            // Content2.SourceNode is the node MarkupNode returns,
                                            // so this reads the same parent node as the lookup
                                            // above.
                                            var uriAttribute = Content2.SourceNode.Parent.Attributes[486545120];
                                            if (uriAttribute != null)
                                            {
                                                if (!Options.IsPreliminary)
                                                {
                                                    var uri = uriAttribute.ToString();

                                                    // A single leading slash is removed, so /a/b becomes
                                                    // a/b; any other text is passed unchanged.
                                                    if (uri.StartsWith("/"))
                                                    {
                                                        uri = uri.Substring(1);
                                                    }

                                                    var rect = Offsets.BorderBox.ToRectangle(Origin, context);

                                                    // Placed elements are queued on PendingOps with this
                                                    // box's border rectangle and the layer of the Frame
                                                    // box's render owner, so a Frame box must exist
                                                    // above this one.
                                                    Publisher.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(rect,
                                                        GetParent(ElementKind.Frame).RenderContextOwner.Layer,
                                                        Publisher.Source.Host.Fonts.CreateFont(uri, null, true, Content2.Context),
                                                        null));
                                                }
                                            }

                                            var anchorAttribute = Content2.SourceNode.Parent.Attributes[486539426];
                                            if (anchorAttribute != null && !Options.IsPreliminary)
                                            {
                                                var anchor = anchorAttribute.ToString();
                                                if (anchor.StartsWith("/"))
                                                {
                                                    anchor = anchor.Substring(1);
                                                }

                                                var rect = Offsets.BorderBox.ToRectangle(Origin, context);

                                                Publisher.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(rect,
                                                        GetParent(ElementKind.Frame).RenderContextOwner.Layer,
                                                        Publisher.Source.Host.Fonts.CreateImage(anchor, Options),
                                                        null));
                                            }


                                            // Returns without the trailing base Process because
                                            // the base already ran at the top of this branch.
                                            return;
                                        // For 2527 only attribute 486539426 is read, and the
                                        // element is built with CreateFont rather than
                                        // CreateImage.
                                        case 2527:
                                            var linkAttribute = MarkupNode.Parent.Attributes[486539426];
                                            if (linkAttribute != null && !Options.IsPreliminary)
                                            {
                                                var link = linkAttribute.ToString();
                                                if (link.StartsWith("/"))
                                                {
                                                    link = link.Substring(1);
                                                }

                                                var rect = Offsets.BorderBox.ToRectangle(Origin, context);

                                                Publisher.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(rect,
                                                        GetParent(ElementKind.Frame).RenderContextOwner.Layer,
                                                        Publisher.Source.Host.Fonts.CreateFont(link, null, true, Options),
                                                        null));
                                            }

                                            return;
                                    }
                                    return;
                                }
                            }
                        }

                        // A Group whose own markup name hash is 528 maps its name attribute to the
                        // current page and returns without being drawn at all.
                        if (MarkupNode != null && MarkupNode.Name.HashKey == 528)
                        {
                            var nameAttribute = MarkupNode.Attributes[486542801];
                            if (nameAttribute != null)
                            {
                                var name = nameAttribute.ToString();
                                // Only the first box with a given non-empty name is recorded;
                                // later duplicates keep the earlier page.
                                if (!string.IsNullOrEmpty(name) && !Options.pageMap.ContainsKey(name))
                                {
                                    Options.pageMap.Add(name, Options.CurrentPage);
                                }
                            }

                            return;
                        }
                    }
                    break;
            }

            // Reached by every path that did not return early, including preliminary passes
            // through the link branches.
            base.Process(origin, context);

            if (MarkupNode != null)
            {
                foreach (ElementNode child in MarkupNode.Children)
                {
                    if (child.TokenId == 528)
                    {
                        var attr = child.Attributes[486542801];
                        if (attr != null && !Options.IsPreliminary)
                        {
                            var page = Options.Renderer.Source as Publisher.Rendering.Page;
                            if (page != null)
                            {
                                Options.Renderer.Factory.Styles[attr.ToString(), Options].AddPosition(page, page.State.EndArrow.Transform((IBoxGeometry)Offsets.BorderBox.ToRectangle(Origin, context)).BBox);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Looks up id among the relationships of the package part holding MarkupNode and queues a
        /// placed element for its target over this box's border rectangle; an id with no
        /// relationship queues nothing.
        /// </summary>
        private void AddRelationshipLink(LayoutContext context, String id)
        {
            var relationships = MarkupNode.GetPackagePart(Context.Document2.Package).Relationships;
            var relationship = relationships[id];
            if (relationship != null)
            {
                var target = relationship.Target;
                // The leading slash is dropped the same way as in Process, so /x becomes x.
                if (target.StartsWith("/"))
                {
                    target = target.Substring(1);
                }

                var rect = Offsets.BorderBox.ToRectangle(Origin, context);

                // The element goes on the layer of the Frame box's render owner, so a Frame box
                // must exist above this one.
                Publisher.Source.PendingOps.Add(new Dalronia.Drawing.Layout.PlacedElement(rect,
                        GetParent(ElementKind.Frame).RenderContextOwner.Layer,
                        Publisher.Source.Host.Fonts.CreateFont(target, null, true, Options),
                        null));

            }
        }

        /// <summary>
        /// Page boxes take the formatter's layout content; every other kind takes the layout stored
        /// for its content element.
        /// </summary>
        protected override Border2 CreateXmlContent()
        {
            if (Style.Kind == ElementKind.Page)
            {
                return Context.GetLayoutContent();
            }
            return StyleProperties.GetLayout(Content2);
        }

        /// <summary>
        /// A Group with no source node whose content accepts children paints the borders of its
        /// children as one shared grid and skips the base step; children of such a group that has
        /// no template skip the base step entirely. Everything else finishes through the base.
        /// </summary>
        protected override void FinishProcessing(Vector origin, bool final, LayoutContext context, LayoutContext parentContext)
        {
            if (Content2 != null && Content2.SourceNode == null && Style.Type == ElementKind.Group && Content2.Style.AcceptsChildren)
            {
                // The grid has count + 1 rows and two columns of corners and border maps, one row
                // for each boundary between stacked children including the outer ones; three
                // children give four rows.
                int count = Children.Count;
                var corners = new Vector[count + 1, 2];
                var borders = new SideMap<BorderLines.BorderSegment>[count + 1, 2];
                // Row 0 maps must exist before the loop because child i writes into row i, while
                // row i + 1 is created as each child is reached.
                borders[0, 0] = new SideMap<BorderLines.BorderSegment>();
                borders[0, 1] = new SideMap<BorderLines.BorderSegment>();
                for (int i = 0; i < count; i++)
                {
                    LayoutBox child = Children[i];
                    var box = child.Offsets.BorderBox as OffsetBox;
                    // If any child's border box is not an OffsetBox the method returns here,
                    // skipping both the grid painting and the base step.
                    if (box == null)
                    {
                        return;
                    }
                    var segments = new SideMap<BorderLines.BorderSegment>();
                    // Only sides with a non-empty border get a segment; other sides leave null in
                    // the map.
                    foreach (Side side in SideHelper.All)
                    {
                        if (!Border.IsNullOrEmpty(child.Offsets.GetBorder(side)))
                        {
                            segments[side] = new BorderLines.BorderSegment(child.Offsets.GetBorder(side), 0d, side, Edges, side);
                        }
                    }
                    borders[i + 1, 0] = new SideMap<BorderLines.BorderSegment>();
                    borders[i + 1, 1] = new SideMap<BorderLines.BorderSegment>();
                    // The location uses a context built from index 0 and Edges.Axis, the same form
                    // CreateAlignment builds.
                    Vector location = child.ComputeLocation(origin, LayoutContext.Create(0, Edges.Axis), Edges);
                    foreach (Side side in SideHelper.All)
                    {
                        Side opposite = SideHelper.Opposite(side);
                        // Each corner lies halfway into the offset on this side and halfway into
                        // the offset on the opposite side, measured from the child's location.
                        Vector corner = location + SideHelper.ToVector(side, box.Base[side] + 0.5 * box.Offset[side]) + SideHelper.ToVector(opposite, box.Base[opposite] + 0.5 * box.Offset[opposite]);
                        // The side tests compare with Edges, so which physical side lands in which
                        // grid slot depends on this box's edge mapping.
                        if (side == Edges.Right)
                        {
                            corners[i, 1] = corner;
                            borders[i, 1][Edges.Bottom] = borders[i + 1, 1][Edges.Top] = segments[side];
                        }
                        else if (side == Edges.Top)
                        {
                            // A child's top segment is stored only for the first child; every
                            // later boundary keeps the bottom segment written by the child above
                            // it, so a shared edge appears once in the grid.
                            corners[i, 0] = corner;
                            if (i == 0)
                            {
                                borders[i, 0][Edges.Right] = borders[i, 1][Edges.Left] = segments[side];
                            }
                        }
                        else if (side == Edges.Left)
                        {
                            // Left and right segments are written into both rows that meet the
                            // child, as Bottom of the upper row and Top of the lower row.
                            corners[i + 1, 0] = corner;
                            borders[i, 0][Edges.Bottom] = borders[i + 1, 0][Edges.Top] = segments[side];
                        }
                        else if (side == Edges.Bottom)
                        {
                            corners[i + 1, 1] = corner;
                            borders[i + 1, 0][Edges.Right] = borders[i + 1, 1][Edges.Left] = segments[side];
                        }
                        else
                        {
                            // SideHelper.All is expected to yield only the four sides matched
                            // above; any other value throws.
                            throw new InvalidOperationException();
                        }
                    }
                }

                // Each grid cell pairs a corner point with its border map before all cells are
                // painted together on the publisher's source.
                var cells = new CellBorders[count + 1, 2];
                for (int i = 0; i < count + 1; i++)
                {
                    cells[i, 0] = new CellBorders(corners[i, 0], borders[i, 0]);
                    cells[i, 1] = new CellBorders(corners[i, 1], borders[i, 1]);
                }
                CellBorders.Paint(cells, Edges, Publisher.Source);
                return;
            }
            // Children whose content parent is such a template-less, source-less group return here
            // without the base finishing step.
            if (Content2 != null && Content2.Parent3 != null && Content2.Parent3.SourceNode == null && Parent.Style.Type == ElementKind.Group && Content2.Parent3.Style.AcceptsChildren && Content2.Parent3.Style.Template == null)
            {
                return;
            }
            base.FinishProcessing(origin, final, context, parentContext);
        }

        /// <summary>
        /// Takes the base measures and lets the style properties of Content2 add spacing along this
        /// box's edges before returning the same object.
        /// </summary>
        public override IMutableSideValues<Interval> CreateMeasures()
        {
            var measures = base.CreateMeasures();
            StyleProperties.ApplySpacing(Content2, measures, Edges);
            return measures;
        }

        /// <summary>
        /// Cast of the parent box's content source node to ElementNode, cached after the first
        /// non-null result; null while the parent or its content has no source node, and a source
        /// node of another type makes the cast throw.
        /// </summary>
        public ElementNode ParentMarkupNode
        {
            get
            {
                if (parentMarkupNode == null && Parent != null && Parent.Content2 != null && Parent.Content2.SourceNode != null)
                {
                    parentMarkupNode = (ElementNode)Parent.Content2.SourceNode;
                }
                return parentMarkupNode;
            }
        }

        /// <summary>
        /// Same lazy cast for this box's own content source node; many overrides test it for null
        /// before reading it.
        /// </summary>
        public ElementNode MarkupNode
        {
            get
            {
                if (markupNode == null && Content2 != null && Content2.SourceNode != null)
                {
                    markupNode = (ElementNode)Content2.SourceNode;
                }
                return markupNode;
            }
        }

        /// <summary>
        /// Not cached: the style StyleProperties returns for Content2 wins, then the markup node's
        /// style, otherwise null.
        /// </summary>
        public Style ElementStyle
        {
            get
            {
                var style = StyleProperties.GetStyle(Content2);
                if (style == null && MarkupNode != null)
                {
                    return MarkupNode.Style;
                }
                return style;
            }
        }

        /// <summary>
        /// Options must be a ContentFormatter since the cast throws otherwise; the cast is made
        /// once and kept.
        /// </summary>
        public ContentFormatter Context
        {
            get { return context ?? (context = (ContentFormatter)Options); }
        }

        /// <summary>
        /// Settings are read once and then reused while non-null.
        /// </summary>
        public DocumentFormat Resources
        {
            get { return resources ?? (resources = Context.Settings); }
        }

        /// <summary>
        /// Reads the edge stored by Layout, or Fill when Layout has not run for this box.
        /// </summary>
        public DockEdge Dock
        {
            get { return this.GetData<DockEdge>(DataKeys.DockProperty, DockEdge.Fill); }
        }

        /// <summary>
        /// Builds the line alignment for a text line from the parent content's font and length.
        /// Ascent and descent are scaled by length / UnitsPerEm; example: ascent 800, descent -200,
        /// 1000 units and length 12 give 9.6 above and 2.4 below. Line spacing then depends on
        /// ShouldCollapseLine and the parent markup style.
        /// </summary>
        protected internal override Alignment CreateAlignment(TextLine text)
        {
            var parentContent = Parent.Content2;
            // The subclass is needed because ApplyAlignment, OnEndRender and PrepareLayout cast
            // the alignment to ExtendedAlignment.
            Alignment alignment = new ExtendedAlignment();
            Font font = parentContent.FindFont(text);
            alignment.Fill(font, LayoutContext.Default, GlyphCode.Default2, parentContent.Length);
            // A context built from Edges.Axis decides whether the anchor metric is looked up for
            // horizontal text.
            LayoutContext context = LayoutContext.Create(0, Edges.Axis);
            alignment.Anchor = font.Hints.MetricKindFor(GlyphCode.Default2, context.IsHorizontal);
            alignment.Metrics = new LineMetrics(alignment.Anchor, parentContent.Length, context, font);
            alignment.ScaledDescent = -font.Descent2 * parentContent.Length / font.UnitsPerEm;
            alignment.ScaledAscent = font.Ascent2 * parentContent.Length / font.UnitsPerEm;
            // A collapsing line gets a fixed spacing of 0; otherwise the spacing is fixed at the
            // content length, which the paragraph's positioning mode may then replace.
            if (ShouldCollapseLine((FormatElement)Parent))
            {
                alignment.Sizing = BorderMode.Fixed;
                alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(0d, int.MaxValue, false);
            }
            else
            {
                alignment.Sizing = BorderMode.Fixed;
                alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(parentContent.Length, int.MaxValue, false);
                if (ParentMarkupNode != null && ParentMarkupNode.Style != null)
                {
                    var style = ParentMarkupNode.Style;
                    // Exact makes the spacing proportional and AtLeast keeps it fixed; both use
                    // line spacing times one minus the style's CustomKeys.Rotation value, so
                    // spacing 14 and 0.25 give 10.5. Other modes keep the content length.
                    switch (style.Get<PositionMode>(Keys.Direction))
                    {
                        case PositionMode.Exact:
                            alignment.Sizing = BorderMode.Proportional;
                            alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(Context.GetLineSpacing(Parent.Content2, ChildNodes) * (1d - style.Get<double>(CustomKeys.Rotation)), int.MaxValue, false);
                            break;
                        case PositionMode.AtLeast:
                            alignment.Sizing = BorderMode.Fixed;
                            alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(Context.GetLineSpacing(Parent.Content2, ChildNodes) * (1d - style.Get<double>(CustomKeys.Rotation)), int.MaxValue, false);
                            break;
                    }
                }
            }
            // Placement is Baseline for every alignment built here, which OnBeginRender checks on
            // the parent before widening its start.
            alignment.Placement = ContentAlignment2.Baseline;
            alignment.Mode = ContentDirection.Default;
            return alignment;
        }

        /// <summary>
        /// A line collapses only when no child content of the element is a field paragraph and the
        /// element's markup holds a node with code 486543918 at some depth; a null markup node
        /// never collapses.
        /// </summary>
        private bool ShouldCollapseLine(FormatElement element)
        {
            // The first field paragraph found settles the answer as false.
            foreach (ContentElement child in element.Content2.Children3)
            {
                if (IsFieldParagraph(child.SourceNode as ElementNode, Context))
                {
                    return false;
                }
            }
            return ContainsDescendant(element.MarkupNode, 486543918);
        }

        /// <summary>
        /// Depth-first search in which each node's direct children are checked with FindChild
        /// before recursing into them one by one; the node passed in is not itself tested, and null
        /// yields false.
        /// </summary>
        private bool ContainsDescendant(ElementNode node, int code)
        {
            if (node == null)
            {
                return false;
            }
            if (node.FindChild(code) != null)
            {
                return true;
            }
            foreach (ElementNode child in node.Children)
            {
                if (ContainsDescendant(child, code))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adjusts line spacing from the measured ascent and descent, but only when the parent
        /// markup node has a style; otherwise the alignment stays as CreateAlignment built it.
        /// </summary>
        protected override void ApplyAlignment(Alignment alignment)
        {
            if (ParentMarkupNode != null && ParentMarkupNode.Style != null)
            {
                var extended = (ExtendedAlignment)alignment;
                // With no child nodes nothing has raised the maxima, so the scaled font values
                // stand in for them.
                if (ChildNodes.Count == 0)
                {
                    extended.MaxAscent = alignment.ScaledAscent;
                    extended.MaxDescent = alignment.ScaledDescent;
                }
                var style = ParentMarkupNode.Style;
                // Clamped at zero, so maxima still at negative infinity give a height of 0 rather
                // than a negative one.
                double height = Math.Max(0d, extended.MaxAscent + extended.MaxDescent);
                // Heights are scaled to 98 percent when the formatter reports IsSuppressed.
                double factor = Context.IsSuppressed ? 0.98 : 1d;
                // When the content's extents exceed the measured height, sizing switches to
                // proportional before the mode-specific source is set.
                if (height < alignment.StartExtent + alignment.EndExtent)
                {
                    alignment.Sizing = BorderMode.Proportional;
                }
                switch (style.Get<PositionMode>(Keys.Direction))
                {
                    // Auto scales line spacing by height / 12; example: spacing 12, rotation value
                    // 0 and height 15 give 15.
                    case PositionMode.Auto:
                        alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(Context.GetLineSpacing(Parent.Content2, ChildNodes) * (1d - style.Get<double>(CustomKeys.Rotation)) * height / 12d, int.MaxValue, false);
                        break;
                    case PositionMode.Single:
                        // Single uses the plain height times the factor when the tolerance value
                        // is NaN or below 0.05, so height 15 and factor 0.98 give 14.7; otherwise
                        // it uses the Auto formula times the factor. Other modes leave Source
                        // unchanged.
                        if (double.IsNaN(style.Get<double>(Keys.Tolerance)) || style.Get<double>(Keys.Tolerance) < 0.05)
                        {
                            alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(height * factor, int.MaxValue, false);
                        }
                        else
                        {
                            alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(Context.GetLineSpacing(Parent.Content2, ChildNodes) * (1d - style.Get<double>(CustomKeys.Rotation)) * height / 12d * factor, int.MaxValue, false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds this box's alignment for a rendered line: each handled type computes ascent and
        /// descent, writes its before and after offsets where needed and extends the parent
        /// alignment; at the end the parent's maxima are raised and the result is stored in Align
        /// for OnBeginRender. Types not listed keep the existing Align.
        /// </summary>
        public override void OnEndRender(Alignment parentAlignment, TextLine text)
        {
            // Unhandled types reuse the alignment from an earlier pass; handled types replace it
            // with a new one.
            var alignment = (ExtendedAlignment)Align;
            double size = 0d;
            Font font = null;
            switch (Style.Type)
            {
                // Images take their extents from the before and after offsets already laid out and
                // extend the parent from its anchor, so their height comes from the box rather
                // than from a font.
                case ElementKind.Image:
                    alignment = new ExtendedAlignment();
                    alignment.Anchor = parentAlignment.Anchor;
                    alignment.Metrics = parentAlignment.Metrics;
                    alignment.Offset = 0d;
                    alignment.TrailingOffset = parentAlignment.TrailingOffset + alignment.Offset;
                    alignment.Mode = parentAlignment.Mode;
                    alignment.AboveMax = alignment.StartExtent = Offsets[Edges.Before];
                    alignment.BelowMax = alignment.EndExtent = Offsets[Edges.After];
                    alignment.MergeExtents();
                    parentAlignment.ExtendFromAnchor(alignment, alignment.AboveMax, alignment.BelowMax);
                    break;
                // Groups without markup inherit the parent's anchor and pass every child through
                // OnEndRender; groups with markup choose their anchor from the style's
                // justification and recurse only into positioned children.
                case ElementKind.Group:
                    alignment = new ExtendedAlignment();
                    if (MarkupNode == null)
                    {
                        alignment.Anchor = parentAlignment.Anchor;
                        alignment.Metrics = parentAlignment.Metrics;
                        alignment.Offset = 0d;
                        alignment.TrailingOffset = parentAlignment.TrailingOffset + alignment.Offset;
                        alignment.Mode = parentAlignment.Mode;
                        foreach (LayoutBox child in Children)
                        {
                            child.OnEndRender(alignment, text);
                        }
                        alignment.MergeExtents();
                        parentAlignment.Extend(alignment.AboveMax, alignment.BelowMax);
                    }
                    else
                    {
                        // Baseline and Auto both map to FontLocale.Auto; values not listed leave
                        // the anchor at its default.
                        switch (ElementStyle.Get<TextAlign>(Keys.Justification))
                        {
                            case TextAlign.Baseline:
                                alignment.Anchor = FontLocale.Auto;
                                break;
                            case TextAlign.Bottom:
                                alignment.Anchor = FontLocale.Backward;
                                break;
                            case TextAlign.Top:
                                alignment.Anchor = FontLocale.Forward;
                                break;
                            case TextAlign.Center:
                                alignment.Anchor = FontLocale.Center;
                                break;
                            case TextAlign.Auto:
                                alignment.Anchor = FontLocale.Auto;
                                break;
                        }
                        alignment.Metrics = parentAlignment.Metrics;
                        // Field paragraphs are shifted by half the style's Position value, so 6
                        // gives an offset of 3.
                        if (IsFieldParagraph())
                        {
                            alignment.Offset = MarkupNode.Style.Get<double>(Keys.Position) / 2d;
                        }
                        alignment.TrailingOffset = parentAlignment.TrailingOffset + alignment.Offset;
                        alignment.Mode = parentAlignment.Mode;
                        foreach (LayoutBox child in Children)
                        {
                            if (child.Style.IsPositioned)
                            {
                                child.OnEndRender(alignment, text);
                            }
                        }
                        alignment.MergeExtents();
                        parentAlignment.Extend(alignment.AboveMax, alignment.BelowMax);
                    }
                    // Adds the difference between border box and content offsets on each side, so
                    // borders and padding count in the group's maxima.
                    alignment.MaxDescent += Offsets.BorderBox[Edges.After] - Offsets[Edges.After];
                    alignment.MaxAscent += Offsets.BorderBox[Edges.Before] - Offsets[Edges.Before];
                    break;
                // Text boxes are measured with their content's font unless the segment is blank,
                // the block parent's UseFontMetrics is false and no border colour is set; in that
                // case the maxima stay at negative infinity and the parent keeps its values.
                case ElementKind.Text:
                    alignment = new ExtendedAlignment { Anchor = parentAlignment.Anchor, Metrics = parentAlignment.Metrics };
                    font = Content2.FindFont(text);
                    size = Content2.Length;
                    // Checkbox content is measured at its size divided by the formatter's line
                    // height factor.
                    if (Content2 != null && Context.IsCheckBox(Content2))
                    {
                        size /= Context.LineHeightFactor;
                    }
                    if (!IsBlankSegment(text) || FindBlockParent().GetData<bool>(DataKeys.UseFontMetrics, true) || HasBorderColor())
                    {
                        // Ascent adds the font's CollectionIndex to Ascent2 before scaling.
                        // Example: size 10, Ascent2 800, CollectionIndex 0, Descent2 -200 and 1000
                        // units give 8 above and 2 below.
                        alignment.MaxAscent = size * (font.Ascent2 + font.CollectionIndex) / font.UnitsPerEm;
                        alignment.MaxDescent = -size * font.Descent2 / font.UnitsPerEm;
                        // True raises the text with superscript metrics, false lowers it with
                        // subscript metrics, and no value leaves the offset unset. Example: size
                        // 10, superscript size 600, y offset 300 and 1000 units give scale 0.6 and
                        // offset -1.8.
                        bool? superscript = ElementStyle.Get<bool?>(Keys.Flag);
                        if (superscript.HasValue)
                        {
                            double scale;
                            if (superscript.Value)
                            {
                                scale = font.ScriptMetrics.SuperscriptSize * 1d / font.UnitsPerEm;
                                alignment.Offset = -size * font.ScriptMetrics.SuperscriptYOffset * scale / font.UnitsPerEm;
                            }
                            else
                            {
                                scale = font.ScriptMetrics.SubscriptSize * 1d / font.UnitsPerEm;
                                alignment.Offset = size * font.ScriptMetrics.SubscriptYOffset * scale / font.UnitsPerEm;
                            }
                        }
                        // Nodes with local name code 1829 or 1830 do not add the script offset to
                        // the trailing offset.
                        if (MarkupNode.Name.LocalName.Code != 1829 && MarkupNode.Name.LocalName.Code != 1830)
                        {
                            alignment.TrailingOffset += alignment.Offset;
                        }
                        double above = alignment.MaxAscent;
                        // The after extent takes the larger of the descent and the parent's
                        // trailing offset; both values are then written into the box offsets and
                        // into every extent field.
                        double below = Math.Max(alignment.MaxDescent, parentAlignment.TrailingOffset);
                        Offsets[Edges.Before] = above;
                        Offsets[Edges.After] = below;
                        alignment.ScaledDescent = alignment.BelowMax = alignment.EndExtent = below;
                        alignment.ScaledAscent = alignment.AboveMax = alignment.StartExtent = above;
                        parentAlignment.Extend(above, below);
                        // Checkbox glyphs are moved by a seventh of their size after the extents
                        // were written, so the move leaves those extents as they are.
                        if (Content2 != null && Context.IsCheckBox(Content2))
                        {
                            alignment.Offset -= size / 7d;
                        }
                    }
                    break;
                // Tab boxes take the font and size of the first glyph on the line; with no glyph
                // they ask the resolver for a font matching the content's font descriptor and use
                // the content length.
                case ElementKind.Tab:
                    {
                        var runs = new TextEnumerator(text.GetStart());
                        while (runs.MoveNext(null, 65535))
                        {
                            if (runs.Run.Glyph != null)
                            {
                                font = runs.Run.Glyph.Font;
                                size = runs.FontSize;
                                break;
                            }
                        }
                        if (font == null)
                        {
                            double matchQuality;
                            font = Publisher.Factory.Resources.Resolver.ChooseFont(new FontSpec(Content2.Layout.FontDescriptor.Families, Content2.Layout.FontDescriptor.Weight, Content2.Layout.FontDescriptor.Style, Content2.Layout.FontDescriptor.Size, FontWidth.Normal, FontQuality.Normal, false), 46, out matchQuality);
                            size = Content2.Length;
                        }
                        alignment = new ExtendedAlignment();
                        // Without block font metrics or a border colour the tab adds nothing: the
                        // new alignment keeps its maxima at negative infinity.
                        if (!FindBlockParent().GetData<bool>(DataKeys.UseFontMetrics, true) && !HasBorderColor())
                        {
                            break;
                        }
                        // Same scaling as for text, written into both offsets and extents; the tab
                        // then extends the parent from its anchor like an image does.
                        alignment.MaxAscent = Offsets[Edges.Before] = size * (font.Ascent2 + font.CollectionIndex) / font.UnitsPerEm;
                        alignment.MaxDescent = Offsets[Edges.After] = -size * font.Descent2 / font.UnitsPerEm;
                        alignment.Anchor = parentAlignment.Anchor;
                        alignment.Metrics = parentAlignment.Metrics;
                        alignment.Offset = 0d;
                        alignment.TrailingOffset = parentAlignment.TrailingOffset + alignment.Offset;
                        alignment.Mode = parentAlignment.Mode;
                        alignment.AboveMax = alignment.StartExtent = Offsets[Edges.Before];
                        alignment.BelowMax = alignment.EndExtent = Offsets[Edges.After];
                        alignment.MergeExtents();
                        parentAlignment.ExtendFromAnchor(alignment, alignment.AboveMax, alignment.BelowMax);
                    }
                    break;
            }
            ((ExtendedAlignment)parentAlignment).MaxDescent = Math.Max(alignment.MaxDescent, ((ExtendedAlignment)parentAlignment).MaxDescent);
            ((ExtendedAlignment)parentAlignment).MaxAscent = Math.Max(alignment.MaxAscent, ((ExtendedAlignment)parentAlignment).MaxAscent);
            // The two statements above raise the parent's maxima to at least this box's values,
            // and negative infinity leaves them unchanged. Align is what OnBeginRender reads next.
            Align = alignment;
        }

        /// <summary>
        /// True when the markup node's own style holds a BorderColor value; MarkupNode must not be
        /// null.
        /// </summary>
        private bool HasBorderColor()
        {
            return MarkupNode.Style.ContainsKey<ColorValue>(Keys.BorderColor);
        }

        /// <summary>
        /// Tries preparation first with font metrics off; if either maximum is still negative
        /// infinity afterwards, nothing set it, so the flag is turned on and the base preparation
        /// runs a second time.
        /// </summary>
        protected override void PrepareLayout(TextLine text, Alignment alignment)
        {
            // OnEndRender reads this key from the block parent, so the value written here matters
            // when this box is that block parent.
            this.SetData<bool>(DataKeys.UseFontMetrics, false);
            base.PrepareLayout(text, alignment);
            if (double.IsNegativeInfinity(((ExtendedAlignment)alignment).MaxDescent) || double.IsNegativeInfinity(((ExtendedAlignment)alignment).MaxAscent))
            {
                this.SetData<bool>(DataKeys.UseFontMetrics, true);
                base.PrepareLayout(text, alignment);
            }
        }

        /// <summary>
        /// Walks the runs between the current segment's start and end; any non-control run whose
        /// character is not 32 makes the segment non-blank, and an empty segment counts as blank.
        /// </summary>
        private bool IsBlankSegment(TextLine text)
        {
            var position = new TextEnumerator(CurrentSegment.Start.Clone());
            var end = new TextEnumerator(CurrentSegment.End.Clone());
            while (position.MoveNext(end, 65535))
            {
                TextLine.TextRun run = position.Line.Runs[position.Index];
                if (!run.IsControl && run.Char != 32)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Instance form that checks this box's markup node with this box's formatter.
        /// </summary>
        private bool IsFieldParagraph()
        {
            ElementNode node = MarkupNode;
            return IsFieldParagraph(node, Context);
        }

        /// <summary>
        /// A node with name hash 4254 is a field paragraph when it has a child with hash 5302, or a
        /// child with hash 4025 that the formatter reports as neither a field node nor carrying a
        /// value attribute. Once true the result stays true for the rest of the loop; a null node
        /// gives false.
        /// </summary>
        private static bool IsFieldParagraph(ElementNode node, ContentFormatter formatter)
        {
            bool result = false;
            if (node != null && node.Name.HashKey == 4254)
            {
                foreach (ElementNode child in node.Children)
                {
                    switch (child.Name.HashKey)
                    {
                        case 4025:
                            if (!formatter.IsFieldNode(child) && !formatter.HasValueAttribute(child))
                            {
                                result = true;
                            }
                            break;
                        case 5302:
                            result = true;
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the anchor stored by OnEndRender: shifts the offsets so the box sits at the top,
        /// bottom or centre of the parent line and widens the parent's start extents. Returns at
        /// once when no alignment has been stored yet.
        /// </summary>
        public override void OnBeginRender(Alignment parentAlignment, TextLine text)
        {
            Alignment alignment = Align;
            if (alignment == null)
            {
                return;
            }
            // Extents never raised are treated as zero so the shifts below work on finite values.
            if (double.IsNegativeInfinity(alignment.AboveMax) || double.IsNegativeInfinity(alignment.BelowMax))
            {
                alignment.AboveMax = alignment.BelowMax = alignment.StartExtent = alignment.EndExtent = 0d;
            }
            switch (Style.Type)
            {
                case ElementKind.Image:
                case ElementKind.Container:
                case ElementKind.Group:
                case ElementKind.Tab:
                    // Forward moves the box up by its ascent, Backward down by its descent, and
                    // Center lines up this box's middle with the parent's. Example: own 6 above
                    // and 2 below, parent 12 and 4 give 2 - 4 = -2, so Offset and TrailingOffset
                    // both grow by 2.
                    switch (alignment.Anchor)
                    {
                        case FontLocale.Forward:
                            alignment.Offset -= alignment.AboveMax;
                            alignment.TrailingOffset -= alignment.AboveMax;
                            // Top and bottom anchors also apply the parent's anchor shift;
                            // centring does not.
                            alignment.ApplyAnchorShift(parentAlignment);
                            break;
                        case FontLocale.Backward:
                            alignment.Offset += alignment.BelowMax;
                            alignment.TrailingOffset += alignment.BelowMax;
                            alignment.ApplyAnchorShift(parentAlignment);
                            break;
                        case FontLocale.Center:
                            alignment.Offset -= (alignment.AboveMax - alignment.BelowMax) / 2d - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2d;
                            alignment.TrailingOffset -= (alignment.AboveMax - alignment.BelowMax) / 2d - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2d;
                            break;
                    }
                    // Positioned children of a group are placed against the group's own, now
                    // shifted, alignment.
                    if (Style.Type == ElementKind.Group)
                    {
                        foreach (FormatElement child in Children)
                        {
                            if (child.Style.IsPositioned)
                            {
                                child.OnBeginRender(alignment, text);
                            }
                        }
                    }
                    // The box offsets take the final extents; only a Baseline parent is then
                    // widened, using the border box values.
                    Offsets[Edges.Before] = alignment.StartExtent;
                    Offsets[Edges.After] = alignment.EndExtent;
                    if (parentAlignment.Placement != ContentAlignment2.Baseline)
                    {
                        return;
                    }
                    parentAlignment.ExtendStart(alignment, Offsets.BorderBox[Edges.Before], Offsets.BorderBox[Edges.After]);
                    return;
                // Text applies the same shifts but widens the parent with its own extents rather
                // than its border box.
                case ElementKind.Text:
                    switch (alignment.Anchor)
                    {
                        case FontLocale.Forward:
                            alignment.Offset -= alignment.AboveMax;
                            alignment.TrailingOffset -= alignment.AboveMax;
                            alignment.ApplyAnchorShift(parentAlignment);
                            break;
                        case FontLocale.Backward:
                            alignment.Offset += alignment.BelowMax;
                            alignment.TrailingOffset += alignment.BelowMax;
                            alignment.ApplyAnchorShift(parentAlignment);
                            break;
                        case FontLocale.Center:
                            alignment.Offset -= (alignment.AboveMax - alignment.BelowMax) / 2d - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2d;
                            alignment.TrailingOffset -= (alignment.AboveMax - alignment.BelowMax) / 2d - (parentAlignment.AboveMax - parentAlignment.BelowMax) / 2d;
                            break;
                    }
                    parentAlignment.ExtendStart(alignment, alignment.StartExtent, alignment.EndExtent);
                    return;
                // Line breaks only take the parent's anchor shift; their extents do not widen the
                // parent.
                case ElementKind.LineBreak:
                    alignment.ApplyAnchorShift(parentAlignment);
                    break;
            }
        }

        /// <summary>
        /// For boxes under markup, the leading offset comes from the Block2 box's style: Rotation
        /// is used negated and Weight as it is, each reduced by 10 when the paragraph is numbered.
        /// Example: Rotation 36 with numbering gives -46; Weight 20 without numbering gives 20.
        /// </summary>
        protected override double LeadingOffset()
        {
            if (ParentMarkupNode != null)
            {
                // Requires a Block2 box above; a null style on it yields 0.
                var style = ((FormatElement)GetParent(ElementKind.Block2)).ElementStyle;
                if (style == null)
                {
                    return 0d;
                }
                // Numbered means a level other than -1, or, under a SectionFormatter, a level that
                // has a numbering definition.
                bool numbered = style.Get<int>(Keys.Level) != -1;
                if (Context is SectionFormatter)
                {
                    numbered = ((SectionFormatter)Context).Blocks.NumberingDefinitions.ContainsKey(style.Get<int>(Keys.Level));
                }
                // Rotation is checked before Weight, so a style holding both uses Rotation.
                if (style.ContainsKey<double>(Keys.Rotation))
                {
                    return -style.Get<double>(Keys.Rotation) - (numbered ? 10d : 0d);
                }
                if (style.ContainsKey<double>(Keys.Weight))
                {
                    return style.Get<double>(Keys.Weight) - (numbered ? 10d : 0d);
                }
            }
            // Used when there is no parent markup node or when neither key is set.
            return base.LeadingOffset();
        }

        /// <summary>
        /// Returns a code for the paragraph alignment: 0 for left, 1 for centre, 2 for right and 3
        /// for justify and distribute, with justify giving 0 on the last line. Left and right swap
        /// under a Placeholder whose axis is Centered when the formatter is a WorkbookLayout.
        /// </summary>
        internal override int CountRows(bool lastLine, bool firstLine, bool singleLine)
        {
            // The style comes from the Block2 box, or from the Container box when the block's
            // style is null.
            var style = ((FormatElement)GetParent(ElementKind.Block2)).ElementStyle ?? ((FormatElement)GetParent(ElementKind.Container)).ElementStyle;
            bool rightToLeft = false;
            if (GetParent(ElementKind.Placeholder) != null && GetParent(ElementKind.Placeholder).Edges.Axis == Justification.Centered && Context is WorkbookLayout)
            {
                rightToLeft = true;
            }
            if (style != null)
            {
                switch (style.Get<TextAlignment>(Keys.Alignment))
                {
                    case TextAlignment.Left:
                        return rightToLeft ? 2 : 0;
                    case TextAlignment.Right:
                        return rightToLeft ? 0 : 2;
                    case TextAlignment.Center:
                        return 1;
                    case TextAlignment.Justify:
                        return lastLine ? 0 : 3;
                    case TextAlignment.Distribute:
                        return 3;
                    // Alignments not listed are treated like Left.
                    default:
                        return rightToLeft ? 2 : 0;
                }
            }
            // Reached only when neither box has a style.
            return base.CountRows(lastLine, firstLine, singleLine);
        }

        /// <summary>
        /// Halves the extra width and adds that half to ExtraSpacing on every LayoutBox owning a
        /// root node of the stream, then returns the half. Example: a width of 8 adds 4 to each
        /// owner and returns 4.
        /// </summary>
        protected override double ExpandStep(BoxPlacement placement, double width)
        {
            placement.Stream.Settle(0d);
            width /= 2d;
            placement.Stream.Settle(0d);
            if (placement.Stream.RootStage.Nodes != null)
            {
                // A negative width is refused for a root made of exactly one Group box holding a
                // single image: nothing changes and 0 is returned.
                if (width < 0d && placement.Stream.RootStage.Nodes.Count == 1 && placement.Stream.RootStage.Nodes[0].Owner != null && placement.Stream.RootStage.Nodes[0].Owner is LayoutBox && ((LayoutBox)placement.Stream.RootStage.Nodes[0].Owner).Style.Type == ElementKind.Group && HasSingleImage((LayoutBox)placement.Stream.RootStage.Nodes[0].Owner))
                {
                    return 0d;
                }
                // Root nodes without a LayoutBox owner are skipped.
                foreach (FormatNode node in placement.Stream.RootStage.Nodes)
                {
                    if (node.Owner != null && node.Owner is LayoutBox)
                    {
                        ((LayoutBox)node.Owner).ExtraSpacing += width;
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// True only for exactly one child of Image kind; a null child list gives false.
        /// </summary>
        private bool HasSingleImage(LayoutBox box)
        {
            return box.Children != null && box.Children.Count == 1 && box.Children[0].Style.Kind == ElementKind.Image;
        }

        /// <summary>
        /// Sets length-spec flags from style and markup. Block2 boxes marked collapsed, or marked
        /// ignored inside a Placeholder while not the container's last child, get page and column
        /// values of 1; pinned tabs and nodes with name code 528 or 524 get an infinite length;
        /// container-style groups and placeholders pick relative, ratio, outer or inner flags from
        /// attribute types.
        /// </summary>
        public override void ApplyFixedSize(ref LengthSpec spec)
        {
            if (Style.Type == ElementKind.Block2)
            {
                bool fixedSize = false;
                if (ElementStyle != null)
                {
                    if (ElementStyle.Get<bool>(Keys.IsCollapsed))
                    {
                        fixedSize = true;
                    }
                    if (GetParent(ElementKind.Placeholder) != null)
                    {
                        var container = (FormatElement)GetParent(ElementKind.Container);
                        // The last child of the container is exempt, so a trailing ignored block
                        // keeps its page and column values.
                        if (container.Children.Items.IndexOf(this) != container.Children.Items.Count - 1 && ElementStyle.Get<bool>(Keys.Ignored))
                        {
                            fixedSize = true;
                        }
                    }
                }
                if (fixedSize)
                {
                    spec.ComputedPage = 1f;
                    spec.ComputedColumn = 1f;
                }
            }
            if (Style.Type == ElementKind.Tab && Alignment.IsPinned)
            {
                spec.ComputedLength = float.PositiveInfinity;
            }
            if (Style.Kind == ElementKind.Group || Style.Kind == ElementKind.Placeholder)
            {
                if (Style.IsContainer)
                {
                    // Only containers with no Container box above read the content attribute: type
                    // 1 sets IsRelative, type 3 IsRatio, other types nothing.
                    if (GetParent(ElementKind.Container) == null && StyleProperties.GetAttribute(Content2) != null)
                    {
                        switch (StyleProperties.GetAttribute(Content2).Type)
                        {
                            case 1:
                                spec.IsRelative = true;
                                break;
                            case 3:
                                spec.IsRatio = true;
                                break;
                        }
                    }
                    if (MarkupNode != null)
                    {
                        // Codes 6036 and 4654 read node 486544959 from the section settings of the
                        // Frame box's render owner; its attribute 486545120 picks one flag by
                        // type: 1 outer, 4 inner, 3 relative, 2 ratio.
                        if (MarkupNode.Name.LocalName.Code == 6036 || MarkupNode.Name.LocalName.Code == 4654)
                        {
                            var anchor = (ElementNode)GetParent(ElementKind.Frame).RenderContextOwner.Section.XmlSettings;
                            var relative = anchor.SelectSingleNode(new int[] { 486544959 });
                            if (relative != null && relative.Attributes[486545120] != null)
                            {
                                switch (relative.Attributes[486545120].Type)
                                {
                                    case 1:
                                        spec.IsOuter = true;
                                        break;
                                    case 4:
                                        spec.IsInner = true;
                                        break;
                                    case 3:
                                        spec.IsRelative = true;
                                        break;
                                    case 2:
                                        spec.IsRatio = true;
                                        break;
                                }
                            }
                            else if (anchor.Parent.Name.HashKey == 4649 || anchor.Parent.Parent == null || anchor.Parent.Parent.Name.HashKey != 512)
                            {
                                // Without that node or attribute the box is relative when the
                                // settings node's parent has hash 4649, has no parent of its own,
                                // or that grandparent's hash is not 512.
                                spec.IsRelative = true;
                            }
                        }
                    }
                }
            }
            if (MarkupNode != null)
            {
                if (MarkupNode.Name.LocalName.Code == 528 || MarkupNode.Name.LocalName.Code == 524)
                {
                    spec.ComputedLength = float.PositiveInfinity;
                }
            }
        }

        /// <summary>
        /// Marks the spec relative for locked Block2 boxes and for source-less groups whose
        /// template is a special frame; other boxes leave the spec untouched.
        /// </summary>
        public override void Finish(ref LengthSpec spec)
        {
            if (Style.Type == ElementKind.Block2 && ElementStyle != null && ElementStyle.Get<bool>(Keys.IsLocked))
            {
                spec.IsRelative = true;
            }
            if (Style.Type == ElementKind.Group && Content2.SourceNode == null && IsSpecialFrame(Content2.Style.Template))
            {
                spec.IsRelative = true;
            }
        }

        /// <summary>
        /// True when the template is a ContentElement whose source node has both a position node
        /// and a size node under 486544684, the position attribute 486544691 has type 6 and the
        /// size attribute 486545234 equals 12015; any other template yields false.
        /// </summary>
        private bool IsSpecialFrame(IXmlNode template)
        {
            ElementNode node = null;
            if (template is ContentElement)
            {
                node = (ElementNode)((ContentElement)template).SourceNode;
            }
            if (node != null)
            {
                ElementNode position = node.SelectSingleNode(new int[] { 486544684, 486544683 });
                ElementNode size = node.SelectSingleNode(new int[] { 486544684, 486544698 });
                if (position != null && size != null && position.Attributes[486544691] != null && position.Attributes[486544691].Type == 6 && size.Attributes[486545234] != null && ((NumberAttribute)size.Attributes[486545234]).Number == 12015d)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Block2 boxes with Strikethrough set, or Ignored inside a Placeholder, get page and
        /// column values of 1; unlike ApplyFixedSize the last child is not exempt here. Positioned
        /// boxes are disabled unless their content layout is fixed.
        /// </summary>
        public override void Prepare(ref LengthSpec spec)
        {
            if (Style.Type == ElementKind.Block2)
            {
                bool fixedSize = false;
                if (ElementStyle != null)
                {
                    if (ElementStyle.Get<bool>(Keys.Strikethrough))
                    {
                        fixedSize = true;
                    }
                    if (GetParent(ElementKind.Placeholder) != null && ElementStyle.Get<bool>(Keys.Ignored))
                    {
                        fixedSize = true;
                    }
                }
                if (fixedSize)
                {
                    spec.ComputedPage = 1f;
                    spec.ComputedColumn = 1f;
                }
            }
            if (Style.IsPositioned)
            {
                spec.Disabled = !Content2.Layout.IsFixed;
            }
        }

        /// <summary>
        /// Runs and tabs turn the style's text decoration into a top line and the selectable and
        /// editable flags into a right line; other kinds use the base renderer.
        /// </summary>
        public override BorderSettings CreateRenderer()
        {
            if (Style.Kind == ElementKind.Run || Style.Kind == ElementKind.Tab)
            {
                var style = ElementStyle;
                var settings = new BorderSettings();
                // The top line is set up unless the node's first child is text starting with TOC.
                if (MarkupNode != null && MarkupNode.Children.Count == 0 || (!(MarkupNode.Children[0] is XmlText) || !((XmlText)MarkupNode.Children[0]).StartsWith("TOC")))
                {
                    settings.HasTop = true;
                    // None turns the line off again, Words draws a single line that is not
                    // flexible, and any style not listed falls back to WideDashed.
                    switch (style.Get<BorderStyle2>(Keys.TextDecoration))
                    {
                        case BorderStyle2.None:
                            settings.HasTop = false;
                            break;
                        case BorderStyle2.Single:
                            settings.TopStyle = BorderStyle.Single;
                            break;
                        case BorderStyle2.Double:
                            settings.TopStyle = BorderStyle.ScaledDouble;
                            break;
                        case BorderStyle2.Thick:
                            settings.TopStyle = BorderStyle.Thick;
                            break;
                        case BorderStyle2.Words:
                            settings.TopStyle = BorderStyle.Single;
                            settings.TopFlexible = false;
                            break;
                        case BorderStyle2.Dotted:
                            settings.TopStyle = BorderStyle.BoldDotted;
                            break;
                        case BorderStyle2.DottedHeavy:
                            settings.TopStyle = BorderStyle.HeavyDotted;
                            break;
                        case BorderStyle2.Dash:
                            settings.TopStyle = BorderStyle.Dash;
                            break;
                        case BorderStyle2.DashedHeavy:
                            settings.TopStyle = BorderStyle.HeavyDash;
                            break;
                        case BorderStyle2.DashLong:
                            settings.TopStyle = BorderStyle.LongDash;
                            break;
                        case BorderStyle2.DashLongHeavy:
                            settings.TopStyle = BorderStyle.HeavyLongDash;
                            break;
                        case BorderStyle2.DotDash:
                            settings.TopStyle = BorderStyle.SpacedDotDash;
                            break;
                        case BorderStyle2.DashDotHeavy:
                            settings.TopStyle = BorderStyle.HeavyDashDot;
                            break;
                        case BorderStyle2.DotDotDash:
                            settings.TopStyle = BorderStyle.SpacedDotDotDash;
                            break;
                        case BorderStyle2.DashDotDotHeavy:
                            settings.TopStyle = BorderStyle.HeavyDashDotDot;
                            break;
                        default:
                            settings.TopStyle = BorderStyle.WideDashed;
                            break;
                    }
                    // A DefaultColor background is resolved against the node's style; Shading,
                    // when set, takes precedence over the background.
                    ColorValue background = MarkupNode.Style.Get<ColorValue>(Keys.BackColor);
                    if (background != null && background is DefaultColor)
                    {
                        background = ((DefaultColor)background).Resolve(MarkupNode.Style);
                    }
                    settings.TopColor = style.Get<ColorValue>(Keys.Shading) ?? background;
                }
                if (style.Get<bool>(Keys.Selectable))
                {
                    settings.HasRight = true;
                    settings.RightStyle = BorderStyle.Single;
                }
                // Editable is applied after Selectable, so a box with both flags gets the parallel
                // double style.
                if (style.Get<bool>(Keys.Editable))
                {
                    settings.HasRight = true;
                    settings.RightStyle = BorderStyle.ParallelDouble;
                }
                return settings;
            }
            return base.CreateRenderer();
        }

        /// <summary>
        /// Letter spacing is Percent / 40, so 20 gives 0.5. Distributed paragraphs also pass the
        /// block's content extent along End; no element style gives Geometry.Empty.
        /// </summary>
        protected internal override Geometry CreateSpacing()
        {
            if (ElementStyle != null)
            {
                bool distributed = ElementStyle.Get<TextAlignment>(Keys.Alignment) == TextAlignment.Distribute;
                if (distributed)
                {
                    return Geometry.Create(ElementStyle.Get<double>(Keys.Percent) / 40d, ElementStyle.Get<double>(Keys.Percent) / 40d, FindBlockParent().Offsets.ContentBox.GetExtent(Edges.End), int.MaxValue, true);
                }
                return Geometry.Create(ElementStyle.Get<double>(Keys.Percent) / 40d, int.MaxValue, true);
            }
            return Geometry.Empty;
        }

        /// <summary>
        /// Distributed paragraphs use the spacing for all three values; others use the larger of
        /// the spacing and the block's content extent as the third. Example: spacing 3 and extent
        /// 400 give 3, 3, 400.
        /// </summary>
        protected internal override Geometry.Data CreateSpacingData(double spacing)
        {
            if (ElementStyle != null)
            {
                bool distributed = ElementStyle.Get<TextAlignment>(Keys.Alignment) == TextAlignment.Distribute;
                if (distributed)
                {
                    return new Geometry.Data(spacing, spacing, spacing, int.MaxValue);
                }
            }
            return new Geometry.Data(spacing, spacing, Math.Max(spacing, FindBlockParent().Offsets.ContentBox.GetExtent(Edges.End)), int.MaxValue);
        }

        /// <summary>
        /// Created once from the content's paint bounds and kept in TextLayout; later calls return
        /// the same span.
        /// </summary>
        protected internal override TextSpan GetTextLayout()
        {
            TextSpan span = TextLayout;
            if (span == null)
            {
                var bounds = Content2.Layout.Paint;
                TextLayout = span = new TextSpan(2, 2, bounds);
            }
            return span;
        }

        /// <summary>
        /// After the base colours, a run with a background colour sets it as the fill colour,
        /// except when its first child is text starting with TOC. A DefaultColor is resolved
        /// against the node's style, and a null result falls back to the unresolved colour.
        /// </summary>
        protected internal override void ApplyColorStyle()
        {
            base.ApplyColorStyle();
            if (Style.Type == ElementKind.Run && MarkupNode != null && MarkupNode.Style.Get<ColorValue>(Keys.BackColor) != null)
            {
                if (MarkupNode.Children.Count > 0 && MarkupNode.Children[0] is XmlText && ((XmlText)MarkupNode.Children[0]).StartsWith("TOC"))
                {
                    return;
                }
                ColorValue color = MarkupNode.Style.Get<ColorValue>(Keys.BackColor);
                var defaultColor = color as DefaultColor;
                if (defaultColor != null)
                {
                    defaultColor = defaultColor.Resolve(MarkupNode.Style);
                }
                Publisher.Source.SetFillColor(defaultColor ?? color);
            }
        }

        /// <summary>
        /// Widow and orphan limits of 2 apply unless the style's Shadow flag is true, in which case
        /// both keep their defaults.
        /// </summary>
        protected override KeepOptions CreateWrapState()
        {
            var options = new KeepOptions();
            if (ElementStyle == null || !ElementStyle.Get<bool>(Keys.Shadow))
            {
                options.WidowLines = options.OrphanLines = 2;
            }
            return options;
        }

        /// <summary>
        /// Works out where a tab ends: the first explicit stop past the current pen position, or
        /// else the next multiple of the default tab width. The pen position is Height2, the
        /// solver's measured length, and stops are measured from an indent relative to the layout
        /// bounds; leaders replace the tab's glyph, and pinned tabs make a measuring solver
        /// unbounded.
        /// </summary>
        protected override AlignmentInfo CreateAlignmentInfo(ContextState state)
        {
            // Nodes with name hash 4213 are handled by CreatePositionalTab instead.
            if (MarkupNode != null && MarkupNode.Name.HashKey == 4213)
            {
                return CreatePositionalTab(state);
            }
            LayoutBox block = FindBlockParent();
            LayoutBox anchor = this;
            // Climbs to the first Ancestor box, or the first Container whose parent is a
            // Placeholder, Image or Group; that box's start offset defines the indent.
            while (anchor.Style.Kind != ElementKind.Ancestor && (anchor.Style.Kind != ElementKind.Container || anchor.Parent.Style.Kind != ElementKind.Placeholder && anchor.Parent.Style.Kind != ElementKind.Image && anchor.Parent.Style.Kind != ElementKind.Group))
            {
                anchor = anchor.Parent;
            }
            // The next element's bounds, when the state holds them, replace the block's content
            // bounds as the reference.
            EdgeValues bounds = state.nextElement ?? block.Offsets.content;
            // Example: anchor start offset 30 and bounds start 10 give an indent of 20, so a stop
            // at 100 gives a width of 80.
            double indent = anchor.Offsets[block.Edges.Start] - bounds[block.Edges.Start];
            var info = new AlignmentInfo();
            var tabs = ElementStyle.Get<TabStopCollection>(Keys.ItemList);
            bool firstLineOnly = StyleProperties.GetFlag(Content2);
            info.Height2 = state.document.Measure()[true, false].GetLength(-1d);
            double position;
            Tab offsetTab = null;
            // Default tab width, used when no explicit stop applies.
            double defaultTab = Context.Tracker.WidthPoints;
            // A non-zero OffsetX adds a synthetic left stop at (OffsetX + TopOffset) * 20, with a
            // NaN TopOffset counted as 0; example: 1.5 and 0 give 30. The stop is not added when
            // the formatter reports IsWrapped.
            if (MarkupNode.Style.Get<double>(Keys.OffsetX) != 0d && !Context.IsWrapped)
            {
                if (tabs == null)
                {
                    tabs = new TabStopCollection(0);
                }
                offsetTab = new Tab();
                offsetTab.Alignment = TabStopKind.Left;
                double top = MarkupNode.Style.Get<double>(Keys.TopOffset);
                top = double.IsNaN(top) ? 0d : top;
                offsetTab.Position = MarkupNode.Style.Get<double>(Keys.OffsetX) * 20d + top * 20d;
                tabs.Add(offsetTab);
            }
            if (tabs != null)
            {
                // Sorted after the synthetic stop is added so the search below meets the stops in
                // order.
                tabs.Sort();
            }
            double tolerance = 0.0001;
            info.Width = double.NaN;
            if (tabs != null)
            {
                // With firstLineOnly the search ends before the second stop unless that stop is a
                // default one.
                for (int i = 0; i < tabs.Count && (i != 1 || !firstLineOnly || tabs[1].IsDefault); i++)
                {
                    // A stop qualifies once it lies past the pen minus a 0.0001 tolerance; with
                    // indent 20 and pen 70, a stop at 90 gives 69.9999 and is passed over while
                    // one at 91 qualifies. A second, narrow condition also accepts a stop at 108
                    // when there are exactly six stops, the formatter is hidden and the pen lies
                    // between 108.001 and 108.1.
                    if (tabs[i].Position - indent - tolerance >= info.Height2 || tabs.Count == 6 && tabs[i].Position == 108d && Context.IsHidden && info.Height2 > 108.001 && info.Height2 < 108.1)
                    {
                        // Clear stops are passed over and the search goes on.
                        if (tabs[i].Alignment != TabStopKind.Clear)
                        {
                            // With firstLineOnly, a bar stop lying before the synthetic offset
                            // stop is skipped.
                            if (firstLineOnly && tabs[i].Alignment == TabStopKind.Bar && offsetTab != null && tabs[i].Position < offsetTab.Position)
                            {
                                continue;
                            }
                            info.Width = tabs[i].Position - indent;
                            // The tab is pinned when its stop lies beyond the reference bounds'
                            // start extent.
                            if (tabs[i].Position - indent - bounds.GetExtent(block.Edges.Start) > 0d)
                            {
                                info.IsPinned = true;
                            }
                            info.Placement = tabs[i].LayoutAlignment;
                            char leader;
                            // Dot, hyphen, underscore and middle dot become leader characters;
                            // Heavy draws a single nested line with a colour of three zero
                            // components instead; any other leader draws nothing.
                            switch (tabs[i].Leader)
                            {
                                case LeaderKind.Dot:
                                    leader = '.';
                                    break;
                                case LeaderKind.Hyphen:
                                    leader = '-';
                                    break;
                                case LeaderKind.Underscore:
                                    leader = '_';
                                    break;
                                case LeaderKind.MiddleDot:
                                    leader = '·';
                                    break;
                                case LeaderKind.Heavy:
                                    leader = '\0';
                                    info.Decoration = ContentKind.Nested;
                                    info.EdgeStyle = BorderStyle.Single;
                                    info.Tint = new ColorValue(SRgbColorSpace.Instance, new double[3]);
                                    break;
                                default:
                                    leader = '\0';
                                    break;
                            }
                            // Without a leader character, or with no child content, the search
                            // stops at the stop already chosen.
                            if (leader == 0 || Content2.Children3 == null || Content2.Children3.Count <= 0)
                            {
                                break;
                            }
                            // The glyph at the end of the first child content in the line is
                            // swapped for the leader character in the same font, and the
                            // decoration becomes Content.
                            ContentElement first = ((List<ContentElement>)Content2.Children3)[0];
                            int index = first.GetEnd(state.text).Index;
                            TextLine line = state.text;
                            line.Runs.Items[index].CharCode = leader;
                            line.Runs.Items[index].Glyph = line.Runs.Items[index].Glyph.Font.GetGlyphCell(line.Runs.Items[index].Glyph.Font.Encoding.GetCodeByUnicode((int)leader));
                            info.Decoration = ContentKind.Content;
                            break;
                        }
                    }
                    // Reached for a stop that did not qualify: with firstLineOnly, the first stop
                    // at or past 0 that is not Clear ends the search, giving width 0 when the
                    // content is enabled and the first stop's position otherwise.
                    if (firstLineOnly && tabs[i].Position >= 0d && tabs[i].Alignment != TabStopKind.Clear)
                    {
                        if (StyleProperties.IsEnabled(Content2))
                        {
                            info.Width = 0d;
                        }
                        else
                        {
                            info.Width = tabs[0].Position;
                        }
                        info.Placement = tabs != null && tabs.Count > 0 ? tabs[0].LayoutAlignment : Alignment2.Start;
                        break;
                    }
                }
                // No stop chosen, so default stops are stepped from 0. Example: width 36, indent 0
                // and pen 50 step to 36 and then 72, giving 72.
                if (double.IsNaN(info.Width))
                {
                    position = 0d;
                    // A negative pen plus indent steps downward instead; example: a sum of -60
                    // with width 36 stops at -36.
                    if (indent + info.Height2 < 0d)
                    {
                        while (indent + info.Height2 < position - defaultTab)
                        {
                            position -= defaultTab;
                        }
                    }
                    else
                    {
                        while (position - 0.001 < info.Height2 + indent)
                        {
                            position += defaultTab;
                        }
                    }
                    info.Width = position - indent;
                    info.Placement = Alignment2.Start;
                    info.Decoration = ContentKind.None;
                }
            }
            else
            {
                info.Placement = Alignment2.Start;
                // Without any stops the next default multiple is computed directly: pen 50, indent
                // 0 and width 36 give ceil(50.0001 / 36) * 36 = 72, and a pen of exactly 72 gives
                // 108.
                info.Width = Math.Ceiling((info.Height2 + indent + 0.0001) / defaultTab) * defaultTab - indent;
            }
            // A pinned tab in a Measure pass lifts every split request's length and the solver's
            // target to infinity.
            if (info.IsPinned && state.mode == FormatOption.Measure)
            {
                foreach (SplitRequest request in state.document.Points)
                {
                    request.Extent.ComputedLength = float.PositiveInfinity;
                }
                state.document.Target = double.PositiveInfinity;
            }
            // In a Flags pass firstLineOnly always pins the tab.
            if (firstLineOnly && state.mode == FormatOption.Flags)
            {
                info.IsPinned = true;
            }
            // Rounding is reset to a zero interval for every result computed here.
            info.Rounding = new Interval(0d);
            return info;
        }

        /// <summary>
        /// Builds a tab from three attributes of the node: which box it is relative to, where it
        /// aligns and which leader it draws. Example: centre alignment in a reference whose content
        /// is 400 across gives a width of 200.
        /// </summary>
        private AlignmentInfo CreatePositionalTab(ContextState state)
        {
            int relativeTo = MarkupNode.Attributes[486543641].Type;
            int alignment = MarkupNode.Attributes[486539356].Type;
            int leaderType = MarkupNode.Attributes[486542238].Type;
            var info = new AlignmentInfo();
            info.Height2 = state.document.Measure()[true, false].GetLength(-1d);
            // Type 1 and any unlisted type use the Frame box; type 2 uses the block parent.
            LayoutBox reference = GetParent(ElementKind.Frame);
            switch (relativeTo)
            {
                case 1:
                    reference = GetParent(ElementKind.Frame);
                    break;
                case 2:
                    reference = FindBlockParent();
                    break;
            }
            // Type 3 centres at half the reference content extent, 2 ends at the full extent and 1
            // starts at 0; other types leave width and placement at their defaults.
            switch (alignment)
            {
                case 3:
                    info.Placement = Alignment2.Center;
                    info.Width = reference.Offsets.content.GetExtent(Edges.End) / 2d;
                    break;
                case 2:
                    info.Placement = Alignment2.End;
                    info.Width = reference.Offsets.content.GetExtent(Edges.End);
                    break;
                case 1:
                    info.Placement = Alignment2.Start;
                    info.Width = 0d;
                    break;
            }
            // Nested decoration is the default; type 3 removes decoration and edge style, while
            // types 5, 1, 2 and 4 pick dot, hyphen, middle dot and underscore leaders.
            info.Decoration = ContentKind.Nested;
            char leader = '\0';
            switch (leaderType)
            {
                case 3:
                    info.Decoration = ContentKind.None;
                    info.EdgeStyle = BorderStyle.None;
                    break;
                case 5:
                    leader = '.';
                    break;
                case 1:
                    leader = '-';
                    break;
                case 2:
                    leader = '·';
                    break;
                case 4:
                    leader = '_';
                    break;
            }
            // A leader replaces the glyph at the end of the first child content exactly as in
            // CreateAlignmentInfo, so the content must have at least one child.
            if (leader != 0)
            {
                ContentElement first = ((List<ContentElement>)Content2.Children3)[0];
                int index = first.GetEnd(state.text).Index;
                TextLine line = state.text;
                line.Runs.Items[index].CharCode = leader;
                line.Runs.Items[index].Glyph = line.Runs.Items[index].Glyph.Font.GetGlyphCell(line.Runs.Items[index].Glyph.Font.Encoding.GetCodeByUnicode((int)leader));
                info.Decoration = ContentKind.Content;
            }
            return info;
        }

        /// <summary>
        /// Arranges the image with the graphics states that carry an end-arrow shape removed, then
        /// lays out and draws each text box of the image's outline inside scaled bounds, and
        /// finally rebuilds the removed states.
        /// </summary>
        protected override void ArrangeImage()
        {
            var states = new Stack<GraphicsState>();
            // States are removed only outside preliminary passes and when the parent is not an
            // Ancestor box.
            if (!Options.IsPreliminary && Parent.Style.Type != ElementKind.Ancestor)
            {
                // Removal continues while the current state has EndArrowShape2, each state being
                // kept so it can be replayed afterwards.
                while (Publisher.Source.State.EndArrowShape2 != null)
                {
                    states.Push(Publisher.Source.State);
                    Publisher.Source.PopState();
                }
            }
            base.ArrangeImage();
            // Reads the LayoutState that CreateLayoutState stored under LayoutStateKey.
            var layout = this.GetData<LayoutState>(DataKeys.LayoutStateKey, null);
            // Text boxes are laid out only when the outline has a positive default width and
            // height, which also keeps the scale divisions below from dividing by zero.
            if (layout.Outline.DefaultValue.Width > 0d && layout.Outline.DefaultValue.Height > 0d)
            {
                foreach (Publisher.Layout.TextBox box in layout.Outline.textBoxes)
                {
                    var content = box.Options as ContentElement;
                    if (content != null)
                    {
                        EdgeValues reference = layout.Reference;
                        Vector origin = Origin;
                        // The origin moves right and up by the offsets of the left and top
                        // segments within the content box.
                        origin.X += layout.Segments[Edges.Left].ComputeOffset(reference, Offsets.content, Edges.Left);
                        origin.Y -= layout.Segments[Edges.Top].ComputeOffset(reference, Offsets.content, Edges.Top);
                        // The scale maps outline units to the reference box; a reference 200
                        // across with an outline 100 wide gives scaleX 2.
                        double scaleX = reference.GetExtent(Edges.Left) / layout.Outline.DefaultValue.Width;
                        double scaleY = reference.GetExtent(Edges.Top) / layout.Outline.DefaultValue.Height;
                        // Each text box's rectangle is mapped into the reference with the same
                        // scale, measured against the outline's own default rectangle.
                        var bounds = new EdgeValues(reference[Side.Left] - scaleX * box.Font.Left + scaleX * layout.Outline.DefaultValue.Left, reference[Side.Bottom] - scaleY * box.Font.Bottom + scaleY * layout.Outline.DefaultValue.Bottom, reference[Side.Right] + scaleX * box.Font.Right - scaleX * layout.Outline.DefaultValue.Right, reference[Side.Top] + scaleY * box.Font.Top - scaleY * layout.Outline.DefaultValue.Top);
                        var state = new ContextState();
                        var position = (ContainerPosition)content.GetPosition(null, state);
                        LayoutBox child = position.CreateBox(this, state);
                        bool locked = false;
                        // A lock attribute of type 1 on the content's source parent marks the text
                        // box as locked.
                        if (content.SourceNode != null && content.SourceNode.Parent != null)
                        {
                            var lockAttribute = Options.Options.Attributes.LockAnchor.Get(content.SourceNode.Parent);
                            if (lockAttribute != null && lockAttribute.Type == 1)
                            {
                                locked = true;
                            }
                        }
                        double halfWidth = bounds.GetExtent(child.Edges.End) / 2d;
                        double extra = 100d;
                        // Locked boxes with display alignment 0 grow: the End side by half their
                        // width when that half is under 50, and the After side by 100. Example: a
                        // width of 60 adds 30 and then 100.
                        if (child.GetDisplayAlign() == 0)
                        {
                            if (locked)
                            {
                                if (halfWidth < 50d)
                                {
                                    bounds[child.Edges.End] += halfWidth;
                                }
                                bounds[child.Edges.After] += extra;
                            }
                        }
                        // Constraints and every bounds field of the fresh state point at the
                        // mapped bounds before arranging.
                        child.Constraints[Edges.End].Value = bounds.GetExtent(Edges.End);
                        child.Constraints[Edges.Before].Value = bounds.GetExtent(Edges.Before);
                        state.previousElement = state.Reference = state.currentElement = bounds;
                        state.mode = FormatOption.Format;
                        // A solver with no target limit lets the text box take the length it
                        // needs; Settle(-1) then fixes the result.
                        state.document = new Solver(double.PositiveInfinity, false);
                        child.Arrange(state, position, null);
                        state.document.Settle(-1d);
                        child.Offsets.ContentBox = bounds;
                        // The child's extra spacing equals this box's before offset.
                        child.ExtraSpacing = Offsets[Edges.Before];
                        child.Process(origin, Edges);
                    }
                }
            }
            // The stack returns states in the reverse of the order they were removed, so the last
            // one removed is replayed first, each starting with SaveState and reapplying its
            // matrix, clip shapes and decoration clip.
            while (states.Count > 0)
            {
                GraphicsState saved = states.Pop();
                Publisher.Source.SaveState();
                if (saved.StartArrow2 != null)
                {
                    Publisher.Source.ConcatMatrix(saved.StartArrow2);
                }
                if (saved.StartArrowShape2 != null)
                {
                    foreach (ClipPath<double> clip in saved.StartArrowShape2.Items)
                    {
                        Publisher.Source.IntersectClip(clip);
                    }
                }
                if (saved.StartDecoration2 != null)
                {
                    Publisher.Source.AddClip(saved.StartDecoration2);
                }
            }
        }

        /// <summary>
        /// Returns the LayoutState cached under LayoutStateKey, creating it from MarkupNode on the
        /// first call; later calls ignore segments.
        /// </summary>
        protected override LayoutState CreateLayoutState(IMutableSideValues<Interval> segments)
        {
            var state = this.GetData<LayoutState>(DataKeys.LayoutStateKey, null);
            if (state != null)
            {
                return state;
            }
            this.SetData<LayoutState>(DataKeys.LayoutStateKey, state = CreateLayoutStateFor(MarkupNode));
            return state;
        }

        /// <summary>
        /// Builds the state with two row plans, finds the outline for the node through the
        /// formatter's node map or the resource factory, and sets minimum sizes from the outline's
        /// default size, or 70 for code 3724.
        /// </summary>
        private LayoutState CreateLayoutStateFor(IXmlNode node)
        {
            var state = new LayoutState();
            state.Segments = new SideMap<LayoutState.RowPlan>(new LayoutState.RowPlan(), new LayoutState.RowPlan());
            if (node != null && node.Name.LocalName.Code != 3724)
            {
                // Nodes with code 4305 whose attribute 520096256 has type 2 get a WidthReal
                // attribute written into the node itself: a percentage is taken per thousand of
                // the Inline box's content extent, and a zero width becomes the full extent.
                // Example: extent 400 and 500 give 200.
                if (node.Name.LocalName.Code == 4305)
                {
                    NodeAttribute relative = node.Attributes[520096256];
                    if (relative != null && relative.Type == 2)
                    {
                        NodeAttribute width = Options.Options.DocumentReader.Width.GetEffectiveValue(node);
                        var percent = (LengthAttribute)node.Attributes[520096264];
                        if (percent != null)
                        {
                            node.Attributes[(AttributeName)Options.Options.DocumentReader.WidthReal] = new NumberAttribute(GetParent(ElementKind.Inline).Offsets.content.GetExtent(Edges.End) * percent.GetLength(AttributeKind.None, null, null) / 1000d, AttributeKind.Scale);
                        }
                        else if (((LengthAttribute)width).GetLength(AttributeKind.None, null, null) == 0d)
                        {
                            node.Attributes[(AttributeName)Options.Options.DocumentReader.WidthReal] = new NumberAttribute(GetParent(ElementKind.Inline).Offsets.content.GetExtent(Edges.End), AttributeKind.Scale);
                        }
                    }
                }
                // A node missing from NodeMap is appended to the resources; a mapped node reuses
                // its entry's first block.
                if (!Context.NodeMap.ContainsKey(node))
                {
                    state.Outline = Publisher.Factory.Resources.GetOrAppend(node, node.Content.Owner, Publisher.Log, (BoundingBox)null, Options).Blocks[0];
                }
                else
                {
                    state.Outline = Context.NodeMap[node].Blocks[0];
                }
            }
            // A null outline, as for a null node or code 3724, is replaced by the first block of
            // an entry appended without a data source.
            if (state.Outline == null)
            {
                state.Outline = Publisher.Factory.Resources.GetOrAppend((DataSource)null, Publisher.Log, (BoundingBox)null).Blocks[0];
            }
            if (node != null && node.Name.LocalName.Code == 3724)
            {
                state.Segments[Edges.Left].MinHeight = 70d;
                state.Segments[Edges.Top].MinHeight = 70d;
            }
            else
            {
                state.Segments[Edges.Left].MinHeight = state.Outline.DefaultValue.Width;
                state.Segments[Edges.Top].MinHeight = state.Outline.DefaultValue.Height;
            }
            // Both segments round in steps of 1.
            state.Segments[Edges.Left].Rounding = new Interval(1d);
            state.Segments[Edges.Top].Rounding = new Interval(1d);
            return state;
        }

        /// <summary>
        /// Unitless numbers are returned as they are; every other length is converted to Scale
        /// units.
        /// </summary>
        private double GetOffsetLength(LengthAttribute attribute)
        {
            if (attribute is NumberAttribute && ((NumberAttribute)attribute).Unit == AttributeKind.None)
            {
                return attribute.GetLength(AttributeKind.None, null, null);
            }
            return attribute.GetLength(AttributeKind.Scale, null, null);
        }

        /// <summary>
        /// Finds the reference area, origin and offsets for a positioned object from its markup.
        /// area holds the reference rectangle's sides and offset the object's distance from them;
        /// both start as NaN, so sides that no rule sets stay NaN. Each handled code returns its
        /// own result, while codes without a matching node fall back to the base.
        /// </summary>
        internal override EdgeValues GetPositionBase(out EdgeValues offset, out Vector origin, ContextState state)
        {
            offset = new EdgeValues(double.NaN);
            var area = new EdgeValues(double.NaN);
            origin = default(Vector);
            AttributeNameTable names = Options.Options.DocumentReader;
            LayoutBox horizontal, vertical;
            // The nine codes in the first group read margin-style attributes through the names
            // table; 1700 reads child elements; 5407 and 6036 read frame properties; 2230, 2366,
            // 4023, 5680 and 4877 use fixed rules.
            switch (MarkupNode.Name.LocalName.Code)
            {
                case 1213:
                case 2384:
                case 2647:
                case 3046:
                case 3860:
                case 4083:
                case 4305:
                case 4482:
                case 4737:
                    {
                        // Each margin attribute present becomes the offset on its side.
                        if (names.MarginLeft.GetEffectiveValue(MarkupNode) != null)
                        {
                            offset[Side.Left] = GetOffsetLength((LengthAttribute)names.MarginLeft.GetEffectiveValue(MarkupNode));
                        }
                        if (names.MarginRight.GetEffectiveValue(MarkupNode) != null)
                        {
                            offset[Side.Right] = GetOffsetLength((LengthAttribute)names.MarginRight.GetEffectiveValue(MarkupNode));
                        }
                        if (names.MarginTop.GetEffectiveValue(MarkupNode) != null)
                        {
                            offset[Side.Top] = GetOffsetLength((LengthAttribute)names.MarginTop.GetEffectiveValue(MarkupNode));
                        }
                        if (names.MarginBottom.GetEffectiveValue(MarkupNode) != null)
                        {
                            offset[Side.Bottom] = GetOffsetLength((LengthAttribute)names.MarginBottom.GetEffectiveValue(MarkupNode));
                        }
                        // Without a horizontal relative attribute the horizontal reference comes
                        // from the Ancestor box rather than the page.
                        horizontal = GetParent(ElementKind.Page);
                        vertical = GetParent(ElementKind.Page);
                        NodeAttribute horizontalRelative = names.MsoPositionHorizontalRelative.GetEffectiveValue(MarkupNode);
                        if (horizontalRelative != null)
                        {
                            switch (horizontalRelative.Type)
                            {
                                // Types 5 and 9 use the page margin box; 7 and 11 the Container
                                // content box, falling back to the page, and to the page also for
                                // type 7 when the Frame's dock is not Fill; 3 uses this box's own
                                // origin with a zero-width area; 10 mirrors the offset from the
                                // right margin; any other type uses the page content box.
                                case 5:
                                case 9:
                                    horizontal = GetParent(ElementKind.Page);
                                    area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                    area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];
                                    break;
                                case 7:
                                case 11:
                                    horizontal = GetParent(ElementKind.Container) ?? GetParent(ElementKind.Page);
                                    if (((FormatElement)GetParent(ElementKind.Frame)).Dock != DockEdge.Fill && horizontalRelative.Type == 7)
                                    {
                                        horizontal = GetParent(ElementKind.Page);
                                    }
                                    area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                    area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];
                                    break;
                                case 3:
                                    area[Side.Left] = area[Side.Right] = 0d;
                                    origin[Side.Left] = ComputeOrigin()[Side.Left];
                                    break;
                                case 10:
                                    horizontal = GetParent(ElementKind.Page);
                                    area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                    area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];
                                    // Example: a margin box from 0 to 600, offset 20 and right
                                    // margin 72 give 600 - 0 + 20 - 72 = 548.
                                    offset[Side.Left] = area[Side.Right] - area[Side.Left] + offset[Side.Left] - ((LengthMargin)horizontal.Offsets.Margins[Side.Right]).Length;
                                    break;
                                default:
                                    horizontal = GetParent(ElementKind.Page);
                                    area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                    area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                    origin[Side.Left] = horizontal.Origin[Side.Left];
                                    break;
                            }
                        }
                        else
                        {
                            horizontal = GetParent(ElementKind.Ancestor);
                            if (GetParent(ElementKind.Container) != null)
                            {
                                // Inside a Container whose source hash is 6036 or 5436, that
                                // Container replaces the Ancestor when its margin box starts
                                // further left, except for code 3046.
                                if (GetParent(ElementKind.Container).Content2.SourceNode.Name.HashKey == 6036 || GetParent(ElementKind.Container).Content2.SourceNode.Name.HashKey == 5436)
                                {
                                    if (GetParent(ElementKind.Container).Offsets.MarginBox[Side.Left] < horizontal.Offsets.MarginBox[Side.Left] && MarkupNode.Name.LocalName.Code != 3046)
                                    {
                                        horizontal = GetParent(ElementKind.Container);
                                    }
                                }
                            }
                            area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                            area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                            // A NaN origin on the chosen box is taken from that box's parent
                            // instead.
                            if (!double.IsNaN(horizontal.Origin[Side.Left]))
                            {
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                            }
                            else
                            {
                                origin[Side.Left] = horizontal.Parent.Origin[Side.Left];
                            }
                        }
                        // Horizontal position keywords override the offset: type 5 sets 0, 10
                        // aligns the far edge and 2 centres. Example: an area 600 across and an
                        // object 100 wide centre at 250.
                        if (names.MsoPositionHorizontal.GetEffectiveValue(MarkupNode) != null)
                        {
                            switch (names.MsoPositionHorizontal.GetEffectiveValue(MarkupNode).Type)
                            {
                                case 5:
                                    offset[Side.Left] = 0d;
                                    break;
                                case 10:
                                    offset[Side.Left] = area.GetExtent(Side.Left) - Constraints[Edges.Left].Value;
                                    break;
                                case 2:
                                    offset[Side.Left] = area.GetExtent(Side.Left) / 2d - Constraints[Edges.Left].Value / 2d;
                                    break;
                            }
                        }
                        // A positive left percent is read per thousand of the area width, so width
                        // 500 and 250 give 125.
                        if (names.MsoLeftPercent.GetEffectiveValue(MarkupNode) != null && ((LengthAttribute)names.MsoLeftPercent.GetEffectiveValue(MarkupNode)).GetLength(AttributeKind.None, null, null) > 0d)
                        {
                            offset[Side.Left] = area.GetExtent(Side.Left) / 1000d * ((LengthAttribute)names.MsoLeftPercent.GetEffectiveValue(MarkupNode)).GetLength(AttributeKind.None, null, null);
                        }
                        if (names.MsoPositionVerticalRelative.GetEffectiveValue(MarkupNode) != null)
                        {
                            switch (names.MsoPositionVerticalRelative.GetEffectiveValue(MarkupNode).Type)
                            {
                                // Types 8 and 10 keep the page chosen at the start, with the
                                // vertical area sides left NaN.
                                case 8:
                                case 10:
                                    break;
                                case 12:
                                    vertical = GetParent(ElementKind.Page);
                                    area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                    area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];
                                    break;
                                // Type 9 uses the page margin box; when IsInsideTextBox and
                                // AllowsCellLayout both hold it switches to the Container, unless
                                // the part type is 108 or 105, the local name code is 4737 and the
                                // node has child 117443164.
                                case 9:
                                    vertical = GetParent(ElementKind.Page);
                                    if (IsInsideTextBox() && AllowsCellLayout())
                                    {
                                        var part = (PackagePart)markupNode.Tree.Context;
                                        if (part == null || (part.Type.Id != 108 && part.Type.Id != 105) || markupNode.Name.LocalName.Code != 4737 || markupNode.FindChild(117443164) == null)
                                        {
                                            vertical = GetParent(ElementKind.Container);
                                        }
                                    }
                                    area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                    area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];
                                    break;
                                // Type 6 places the object against this box's own origin with a
                                // zero-height area.
                                case 6:
                                    area[Side.Top] = area[Side.Bottom] = 0d;
                                    origin[Side.Top] = ComputeOrigin()[Side.Top];
                                    break;
                                // Type 7 uses the page content box; without a vertical position
                                // keyword, with a top-docked Frame and a known top offset, the
                                // Frame's content box is used instead and the offset grows by its
                                // height.
                                case 7:
                                    vertical = GetParent(ElementKind.Page);
                                    area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                                    area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                                    if (names.MsoPositionVertical.GetEffectiveValue(MarkupNode) == null)
                                    {
                                        vertical = GetParent(ElementKind.Frame);
                                        if (vertical.RenderContextOwner.Source.Edge == DockEdge.Top && !double.IsNaN(offset[Side.Top]))
                                        {
                                            vertical = GetParent(ElementKind.Frame);
                                            area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                                            area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                                            offset[Side.Top] += vertical.Offsets.ContentBox.GetExtent(Side.Top);
                                        }
                                    }
                                    origin[Side.Top] = vertical.Origin[Side.Top];
                                    break;
                                // Type 1 mirrors the offset from the bottom margin, as type 10
                                // does horizontally.
                                case 1:
                                    vertical = GetParent(ElementKind.Page);
                                    area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                    area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                    origin[Side.Top] = vertical.Origin[Side.Top];
                                    offset[Side.Top] = area[Side.Top] - area[Side.Bottom] + offset[Side.Top] - ((LengthMargin)vertical.Offsets.Margins[Side.Bottom]).Length;
                                    break;
                                // Type 11 measures from the Block2 box; for a terminal box given a
                                // state, the area top is the root owner's before offset minus the
                                // solver's path length to that block.
                                case 11:
                                    vertical = GetParent(ElementKind.Block2);
                                    if (Style.IsTerminal && state != null)
                                    {
                                        area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d, vertical);
                                    }
                                    else
                                    {
                                        area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                    }
                                    area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                    // Clearance stored on the block moves the origin down by that
                                    // amount; none stored adds 0.
                                    double clearance = vertical.GetData<double>(DataKeys.Clear, 0d);
                                    origin[Side.Top] = vertical.Origin[Side.Top] + clearance;
                                    break;
                            }
                        }
                        else if (GetParent(ElementKind.Container) != null && GetParent(ElementKind.Container).Content2.SourceNode != null && GetParent(ElementKind.Container).Content2.SourceNode.Name.HashKey == 6036)
                        {
                            // Without a vertical relative attribute, a Container with source hash
                            // 6036 is the reference; otherwise the Block2 box is, as for type 11
                            // but without clearance.
                            vertical = GetParent(ElementKind.Container);
                            area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                            area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];
                        }
                        else
                        {
                            vertical = GetParent(ElementKind.Block2);
                            if (Style.IsTerminal && state != null)
                            {
                                area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d, vertical);
                            }
                            else
                            {
                                area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                            }
                            area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];
                        }
                        // Vertical position keywords: type 12 sets 0, 1 aligns the far edge, 2
                        // centres.
                        if (names.MsoPositionVertical.GetEffectiveValue(MarkupNode) != null)
                        {
                            switch (names.MsoPositionVertical.GetEffectiveValue(MarkupNode).Type)
                            {
                                case 12:
                                    offset[Side.Top] = 0d;
                                    break;
                                case 1:
                                    offset[Side.Top] = area.GetExtent(Side.Top) - Constraints[Edges.Top].Value;
                                    break;
                                case 2:
                                    offset[Side.Top] = area.GetExtent(Side.Top) / 2d - Constraints[Edges.Top].Value / 2d;
                                    break;
                            }
                        }
                        if (names.MsoTopPercent.GetEffectiveValue(MarkupNode) != null && ((LengthAttribute)names.MsoTopPercent.GetEffectiveValue(MarkupNode)).GetLength(AttributeKind.None, null, null) > 0d)
                        {
                            offset[Side.Top] = area.GetExtent(Side.Top) / 1000d * ((LengthAttribute)names.MsoTopPercent.GetEffectiveValue(MarkupNode)).GetLength(AttributeKind.None, null, null);
                        }
                        // Code 3046 takes its offsets from the smaller coordinates of its two
                        // points, overriding every earlier value.
                        if (MarkupNode.Name.LocalName.Code == 3046)
                        {
                            var from = MarkupNode.Attributes.Get(2294) as PointAttribute;
                            var to = MarkupNode.Attributes.Get(5607) as PointAttribute;
                            if (from != null && to != null)
                            {
                                offset[Side.Top] = Math.Min(from.Y.GetLength(AttributeKind.Scale, null, null), to.Y.GetLength(AttributeKind.Scale, null, null));
                                offset[Side.Left] = Math.Min(from.X.GetLength(AttributeKind.Scale, null, null), to.X.GetLength(AttributeKind.Scale, null, null));
                            }
                        }
                        // Terminal boxes inside a Container not sourced from hash 6036 never keep
                        // a negative offset on any side.
                        if (GetParent(ElementKind.Container) != null)
                        {
                            if (GetParent(ElementKind.Container).Content2.SourceNode == null || GetParent(ElementKind.Container).Content2.SourceNode.Name.HashKey != 6036)
                            {
                                if (Style.IsTerminal)
                                {
                                    foreach (Side side in SideHelper.All)
                                    {
                                        if (offset[side] < 0d)
                                        {
                                            offset[side] = 0d;
                                        }
                                    }
                                }
                            }
                        }
                        LayoutBox frame = GetParent(ElementKind.Frame);
                        LayoutBox block = GetParent(ElementKind.Block2);
                        double floatOffset = frame.RenderContextOwner.FloatOffset;
                        // When Layout recorded a FloatOffset on the frame's owner and the frame's
                        // top offset is below the block's origin Y minus its bottom offset plus
                        // that amount, the top offset is reduced by it; a NaN FloatOffset changes
                        // nothing.
                        if (!double.IsNaN(floatOffset) && frame.Offsets[Edges.Top] < block.Origin.Y - block.Offsets[Edges.Bottom] + floatOffset)
                        {
                            offset[Side.Top] -= floatOffset;
                        }
                        return area;
                    }
                // Code 1700 reads offsets from the text of child 268439545 under each position
                // node, divided by 12700, so 127000 gives 10; the anchor node and both position
                // nodes must exist.
                case 1700:
                    {
                        ElementNode anchor = MarkupNode.FindChild(268435618);
                        ElementNode positionH = anchor.FindChild(268439543);
                        ElementNode positionV = anchor.FindChild(268439544);
                        if (positionH.FindChild(268439545) != null)
                        {
                            offset[Side.Left] = double.Parse(((XmlText)positionH.FindChild(268439545).Children[0]).Text) / 12700d;
                        }
                        if (positionV.FindChild(268439545) != null)
                        {
                            offset[Side.Top] = double.Parse(((XmlText)positionV.FindChild(268439545).Children[0]).Text) / 12700d;
                        }
                        // Horizontal types: 3 and 6 use the page margin box, 1 the Container
                        // content box or else the Ancestor's, 4 the page content box, 8 this box's
                        // origin, and 7 mirrors from the right margin.
                        switch (positionH.Attributes[4371].Type)
                        {
                            case 3:
                            case 6:
                                horizontal = GetParent(ElementKind.Page);
                                area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                                break;
                            case 1:
                                horizontal = GetParent(ElementKind.Container);
                                if (horizontal == null)
                                {
                                    horizontal = GetParent(ElementKind.Ancestor);
                                }
                                area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                                break;
                            case 4:
                                horizontal = GetParent(ElementKind.Page);
                                area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                                break;
                            case 8:
                                area[Side.Left] = area[Side.Right] = 0d;
                                origin[Side.Left] = ComputeOrigin()[Side.Left];
                                break;
                            case 7:
                                horizontal = GetParent(ElementKind.Page);
                                area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                origin[Side.Left] = horizontal.Origin[Side.Left];
                                offset[Side.Left] = area[Side.Right] - area[Side.Left] + offset[Side.Left] - ((LengthMargin)horizontal.Offsets.Margins[Side.Right]).Length;
                                break;
                        }
                        // Vertical types: 7 and 5 use the page margin box, 3 its content box, 8
                        // mirrors from the bottom margin, 6 uses the Block2 box, and 2 uses this
                        // box's origin with the solver-based top when a state is given.
                        switch (positionV.Attributes[4371].Type)
                        {
                            case 7:
                                vertical = GetParent(ElementKind.Page);
                                area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                break;
                            case 5:
                                vertical = GetParent(ElementKind.Page);
                                area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                break;
                            case 2:
                                if (Style.IsTerminal && state != null)
                                {
                                    area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d);
                                }
                                else
                                {
                                    area[Side.Top] = 0d;
                                }
                                area[Side.Bottom] = 0d;
                                origin[Side.Top] = ComputeOrigin()[Side.Top];
                                break;
                            case 3:
                                vertical = GetParent(ElementKind.Page);
                                area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                                area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                break;
                            case 8:
                                vertical = GetParent(ElementKind.Page);
                                area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                offset[Side.Top] = area[Side.Top] - area[Side.Bottom] + offset[Side.Top] - ((LengthMargin)vertical.Offsets.Margins[Side.Bottom]).Length;
                                break;
                            case 6:
                                vertical = GetParent(ElementKind.Block2);
                                if (Style.IsTerminal && state != null)
                                {
                                    area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d, vertical);
                                }
                                else
                                {
                                    area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                }
                                area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                origin[Side.Top] = vertical.Origin[Side.Top];
                                break;
                        }
                        // Alignment text overrides the numeric offset: left and top set 0, right
                        // and bottom align the far edge, and center centres; any other text is
                        // ignored.
                        if (positionH.FindChild(268435546) != null)
                        {
                            string align = ((XmlText)positionH.FindChild(268435546).Children[0]).Text;
                            if (align != null)
                            {
                                switch (align)
                                {
                                    case "left":
                                        offset[Side.Left] = 0d;
                                        break;
                                    case "right":
                                        offset[Side.Left] = area.GetExtent(Side.Left) - Constraints[Edges.Left].Value;
                                        break;
                                    case "center":
                                        offset[Side.Left] = area.GetExtent(Side.Left) / 2d - Constraints[Edges.Left].Value / 2d;
                                        break;
                                }
                            }
                        }
                        if (positionV.FindChild(268435546) != null)
                        {
                            string align = ((XmlText)positionV.FindChild(268435546).Children[0]).Text;
                            if (align != null)
                            {
                                switch (align)
                                {
                                    case "top":
                                        offset[Side.Top] = 0d;
                                        break;
                                    case "bottom":
                                        offset[Side.Top] = area.GetExtent(Side.Top) - Constraints[Edges.Top].Value;
                                        break;
                                    case "center":
                                        offset[Side.Top] = area.GetExtent(Side.Top) / 2d - Constraints[Edges.Top].Value / 2d;
                                        break;
                                }
                            }
                        }
                        return area;
                    }
                // Code 5407 reads a frame node whose x and y lengths are divided by 20, so 1440
                // gives 72; when the node is missing the method falls back to the base.
                case 5407:
                    {
                        ElementNode frame = MarkupNode.SelectSingleNode(new int[] { 486544684, 486544683 });
                        if (frame != null)
                        {
                            if (!double.IsNaN(frame.GetLength(486544688)))
                            {
                                offset[Side.Left] = frame.GetLength(486544688) / 20d;
                            }
                            if (!double.IsNaN(frame.GetLength(486544690)))
                            {
                                offset[Side.Top] = frame.GetLength(486544690) / 20d;
                            }
                            // Inside a parent with hash 5436 a negative top offset is clamped to
                            // 0.
                            if (Content2.SourceNode.Parent.Name.HashKey == 5436 && offset[Side.Top] < 0d)
                            {
                                offset[Side.Top] = 0d;
                            }
                            // The page content box is the vertical default before attribute
                            // 486545166 may pick the page margin box, the page content box, or the
                            // Block2 box (the parent for a terminal box in a box that accepts
                            // children).
                            vertical = GetParent(ElementKind.Page);
                            area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                            area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];
                            if (frame.Attributes[486545166] != null)
                            {
                                switch (frame.Attributes[486545166].Type)
                                {
                                    case 1:
                                        vertical = GetParent(ElementKind.Page);
                                        area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                        area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                    case 3:
                                        vertical = GetParent(ElementKind.Page);
                                        area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                                        area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                    case 2:
                                        vertical = Style.IsTerminal && Parent.Style.AcceptsChildren ? Parent : GetParent(ElementKind.Block2);
                                        if (Style.IsTerminal && state != null)
                                        {
                                            area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d, vertical);
                                        }
                                        else
                                        {
                                            area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                        }
                                        area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                }
                            }
                            // Vertical alignment types: 5 sets the top offset 0, 6 sets it to the
                            // free space and 1 to half of it. Example: reference content 300 and
                            // object 100 give 200 or 100.
                            if (frame.Attributes[486544691] != null)
                            {
                                double space = vertical.Offsets.content.GetExtent(Side.Top) - Offsets.MarginBox.GetExtent(Edges.Top);
                                switch (frame.Attributes[486544691].Type)
                                {
                                    case 5:
                                        offset[Side.Top] = 0d;
                                        break;
                                    case 6:
                                        offset[Side.Top] = space;
                                        break;
                                    case 1:
                                        offset[Side.Top] = space / 2d;
                                        break;
                                }
                            }
                            // When neither top nor bottom offset was set, the top defaults to 0.
                            if (double.IsNaN(offset[Side.Top]) && double.IsNaN(offset[Side.Bottom]))
                            {
                                offset[Side.Top] = 0d;
                            }
                            horizontal = GetParent(ElementKind.Page);
                            area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                            area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                            origin[Side.Left] = horizontal.Origin[Side.Left];
                            // Horizontal reference: type 1 the Container margin box or the page's,
                            // 3 the page content box, 2 the Ancestor content box.
                            if (frame.Attributes[486541812] != null)
                            {
                                switch (frame.Attributes[486541812].Type)
                                {
                                    case 1:
                                        horizontal = GetParent(ElementKind.Container) ?? GetParent(ElementKind.Page);
                                        area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                        area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                    case 3:
                                        horizontal = GetParent(ElementKind.Page);
                                        area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                        area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                    case 2:
                                        horizontal = GetParent(ElementKind.Ancestor);
                                        area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                        area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                }
                            }
                            // Horizontal alignment applies only to boxes with positive content
                            // width: 2 sets the left offset 0, 4 the right offset 0, and 5 centres
                            // in the reference margin box.
                            if (frame.Attributes[486544689] != null && Offsets.content.GetExtent(Side.Left) > 0d)
                            {
                                double space = horizontal.Offsets.MarginBox.GetExtent(Side.Left) - Offsets.MarginBox.GetExtent(Edges.Left);
                                switch (frame.Attributes[486544689].Type)
                                {
                                    case 2:
                                        offset[Side.Left] = 0d;
                                        break;
                                    case 4:
                                        offset[Side.Right] = 0d;
                                        break;
                                    case 5:
                                        offset[Side.Left] = space / 2d;
                                        break;
                                }
                            }
                            if (double.IsNaN(offset[Side.Left]) && double.IsNaN(offset[Side.Right]))
                            {
                                offset[Side.Left] = 0d;
                            }
                            // NaN origin coordinates default to 0.
                            if (double.IsNaN(origin.X))
                            {
                                origin.X = 0d;
                            }
                            if (double.IsNaN(origin.Y))
                            {
                                origin.Y = 0d;
                            }
                            return area;
                        }
                    }
                    break;
                // Code 2230 is placed in the Frame's content box with a zero origin; its top
                // offset starts at the frame's content height and drops by the height of every
                // float bound whose key is at or above this content's id. Example: 500 with two
                // such floats of 40 and 60 gives 400.
                case 2230:
                    {
                        vertical = GetParent(ElementKind.Frame);
                        horizontal = GetParent(ElementKind.Frame);
                        area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                        area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                        area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                        area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                        origin.X = 0d;
                        origin.Y = 0d;
                        offset[Side.Top] = vertical.Offsets.content.GetExtent(Side.Top);
                        offset[Side.Left] = 0d;
                        var floats = GetParent(ElementKind.Ancestor).GetData<BoundsMap<EdgeValues>>(DataKeys.FloatBounds, null);
                        if (floats != null)
                        {
                            foreach (KeyValuePair<int, EdgeValues> item in floats)
                            {
                                if (item.Key >= Content2.Id)
                                {
                                    offset[Side.Top] -= item.Value.GetExtent(Side.Top);
                                }
                            }
                        }
                        return area;
                    }
                // Codes 2366 and 4023 use the first Placeholder among the siblings, or the page,
                // copying its content bounds, with the parent's origin and the style's width and
                // height as offsets.
                case 2366:
                case 4023:
                    {
                        LayoutBox sibling = FindSibling(ElementKind.Placeholder) ?? GetParent(ElementKind.Page);
                        area = sibling.Offsets.content.Clone();
                        origin = Parent.Origin;
                        offset[Side.Left] = StyleProperties.GetWidth(Content2);
                        offset[Side.Top] = StyleProperties.GetHeight(Content2);
                        return area;
                    }
                // Code 5680 keeps the base area but resets the origin to zero and the offset to
                // the fixed values below.
                case 5680:
                    {
                        EdgeValues result = base.GetPositionBase(out offset, out origin, state);
                        origin = new Vector(0d, 0d);
                        offset = new EdgeValues(0d, double.NaN, double.NaN, 0d);
                        return result;
                    }
                // Code 6036 reads a position node at a three-step path and falls back to the base
                // when it is missing. Lengths are divided by 20, and attribute 486545355, read
                // last, overrides 486544690 for the top.
                case 6036:
                    {
                        ElementNode position = MarkupNode.SelectSingleNode(new int[] { 486543138, 486543359, 486541553 });
                        if (position != null)
                        {
                            if (position.Attributes[486545321] != null)
                            {
                                offset[Side.Left] = ((NumberAttribute)position.Attributes[486545321]).Number / 20d;
                            }
                            if (position.Attributes[486544690] != null)
                            {
                                offset[Side.Top] = ((NumberAttribute)position.Attributes[486544690]).Number / 20d;
                            }
                            if (position.Attributes[486545355] != null)
                            {
                                offset[Side.Top] = ((NumberAttribute)position.Attributes[486545355]).Number / 20d;
                            }
                            vertical = GetParent(ElementKind.Page);
                            area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                            area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                            origin[Side.Top] = vertical.Origin[Side.Top];
                            // Vertical reference types match those of code 5407; type 2 also
                            // copies the top to a NaN bottom, so the area has both sides.
                            if (position.Attributes[486545140] != null)
                            {
                                switch (position.Attributes[486545140].Type)
                                {
                                    case 1:
                                        vertical = GetParent(ElementKind.Page);
                                        area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                        area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                    case 3:
                                        vertical = GetParent(ElementKind.Page);
                                        area[Side.Top] = vertical.Offsets.ContentBox[Side.Top];
                                        area[Side.Bottom] = vertical.Offsets.ContentBox[Side.Bottom];
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                    case 2:
                                        vertical = Style.IsTerminal && Parent.Style.AcceptsChildren ? Parent : GetParent(ElementKind.Block2);
                                        if (Style.IsTerminal && state != null)
                                        {
                                            area[Side.Top] = ((LayoutBox)state.document.RootStage.Owner).Offsets[Edges.Before] - state.document.GetPathLength(-1d, vertical);
                                        }
                                        else
                                        {
                                            area[Side.Top] = vertical.Offsets.MarginBox[Side.Top];
                                        }
                                        area[Side.Bottom] = vertical.Offsets.MarginBox[Side.Bottom];
                                        if (double.IsNaN(area[Side.Bottom]))
                                        {
                                            area[Side.Bottom] = area[Side.Top];
                                        }
                                        origin[Side.Top] = vertical.Origin[Side.Top];
                                        break;
                                }
                            }
                            horizontal = GetParent(ElementKind.Page);
                            area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                            area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                            origin[Side.Left] = horizontal.Origin[Side.Left];
                            if (position.Attributes[486541695] != null)
                            {
                                switch (position.Attributes[486541695].Type)
                                {
                                    case 1:
                                        horizontal = GetParent(ElementKind.Container) ?? GetParent(ElementKind.Page);
                                        area[Side.Left] = horizontal.Offsets.MarginBox[Side.Left];
                                        area[Side.Right] = horizontal.Offsets.MarginBox[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                    case 3:
                                        horizontal = GetParent(ElementKind.Page);
                                        area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                        area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                    case 2:
                                        horizontal = GetParent(ElementKind.Ancestor);
                                        area[Side.Right] = horizontal.Offsets.ContentBox[Side.Right];
                                        area[Side.Left] = horizontal.Offsets.ContentBox[Side.Left];
                                        origin[Side.Left] = horizontal.Origin[Side.Left];
                                        break;
                                }
                            }
                            // Horizontal alignment: 2 sets 0, 4 the full free space, 5 half of it.
                            if (position.Attributes[486545325] != null)
                            {
                                double space = horizontal.Offsets.content.GetExtent(Side.Left) - Offsets.MarginBox.GetExtent(Edges.Left);
                                switch (position.Attributes[486545325].Type)
                                {
                                    case 2:
                                        offset[Side.Left] = 0d;
                                        break;
                                    case 4:
                                        offset[Side.Left] = space;
                                        break;
                                    case 5:
                                        offset[Side.Left] = space / 2d;
                                        break;
                                }
                            }
                            // Type 3 resets both offsets to 0; type 1 sets fixed offsets of 53 and
                            // 3.
                            if (position.Attributes[486540975] != null)
                            {
                                switch (position.Attributes[486540975].Type)
                                {
                                    case 3:
                                        offset[Side.Left] = 0d;
                                        offset[Side.Top] = 0d;
                                        break;
                                    case 1:
                                        offset[Side.Left] = 53d;
                                        offset[Side.Top] = 3d;
                                        break;
                                }
                            }
                            // Vertical alignment: 6 sets the bottom offset 0, 5 the top offset 0,
                            // 1 centres in the free space.
                            if (position.Attributes[486545359] != null)
                            {
                                switch (position.Attributes[486545359].Type)
                                {
                                    case 6:
                                        offset[Side.Bottom] = 0d;
                                        break;
                                    case 5:
                                        offset[Side.Top] = 0d;
                                        break;
                                    case 1:
                                        double space = vertical.Offsets.content.GetExtent(Side.Top) - Offsets.MarginBox.GetExtent(Edges.Top);
                                        offset[Side.Top] = space / 2d;
                                        break;
                                }
                            }
                            // Unlike code 5407, this writes into the box's own Origin, not into
                            // the out origin.
                            if (double.IsNaN(Origin.X))
                            {
                                Origin[Edges.Left] = 0d;
                            }
                            if (double.IsNaN(Origin.Y))
                            {
                                Origin[Edges.Top] = 0d;
                            }
                            return area;
                        }
                    }
                    break;
                // Code 4877 pins the object to the page content box: both start and end offsets
                // are 0 and the origin moves down by the area's bottom.
                case 4877:
                    {
                        // Parent hashes 1896, 2082 and 3729 zero the before offset, 1895, 2081 and
                        // 3728 the after offset; any other parent leaves both NaN.
                        switch (ParentMarkupNode.Name.HashKey)
                        {
                            case 1896:
                            case 2082:
                            case 3729:
                                offset[Edges.Before] = 0d;
                                break;
                            case 1895:
                            case 2081:
                            case 3728:
                                offset[Edges.After] = 0d;
                                break;
                        }
                        offset[Edges.Start] = 0d;
                        offset[Edges.End] = 0d;
                        area = GetParent(ElementKind.Page).Offsets.content;
                        origin = new Vector(0d, -area[Edges.Bottom]);
                        return area;
                    }
                default:
                    return base.GetPositionBase(out offset, out origin, state);
            }
            // Reached by codes 5407 and 6036 when their position node is missing.
            return base.GetPositionBase(out offset, out origin, state);
        }

        /// <summary>
        /// True when the content's source node or any of its ancestors has local name code 5436;
        /// false without content.
        /// </summary>
        private bool IsInsideTextBox()
        {
            if (Content2 != null)
            {
                for (IXmlNode node = Content2.SourceNode; node != null; node = node.Parent)
                {
                    if (node.Name.LocalName.Code == 5436)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// False only when the source node's child 117445980 carries the AllowInCell attribute;
        /// true in every other case, including a box without content.
        /// </summary>
        private bool AllowsCellLayout()
        {
            if (Content2 != null && Content2.SourceNode != null)
            {
                ElementNode properties = ((ElementNode)Content2.SourceNode).FindChild(117445980);
                if (properties != null && Options.Options.Attributes.AllowInCell.Get(properties) != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first child of the parent with the given kind, which may be this box itself;
        /// null without a parent or children.
        /// </summary>
        private LayoutBox FindSibling(ElementKind kind)
        {
            if (Parent != null && Parent.Children != null)
            {
                foreach (LayoutBox sibling in Parent.Children)
                {
                    if (sibling.Style.Kind == kind)
                    {
                        return sibling;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds wrap distances around the object to the bounds the base computed, by type and
        /// markup code, then widens non-image bounds by their overlap with the owner's fragments.
        /// NaN distances add nothing unless a default applies.
        /// </summary>
        protected override void ComputeBounds(BoxConstraint constraint)
        {
            base.ComputeBounds(constraint);
            double left, right, top, bottom;
            AttributeNameTable names = Options.Options.DocumentReader;
            if (Style.Type == ElementKind.Placeholder)
            {
                ElementNode frame = MarkupNode.SelectSingleNode(new int[] { 486544684, 486544683 });
                // Frame distances are divided by 20, so 180 gives 9; the frame node must exist for
                // Placeholder boxes.
                left = frame.GetLength(486542257) / 20d;
                right = frame.GetLength(486543723) / 20d;
                top = frame.GetLength(486544880) / 20d;
                bottom = frame.GetLength(486539883) / 20d;
                constraint.Bounds[Edges.Top] += double.IsNaN(top) ? 0d : top;
                constraint.Bounds[Edges.Left] += double.IsNaN(left) ? 0d : left;
                // A negative left or right margin widens the bounds by its size; -10 adds 10.
                if (((LengthMargin)Offsets.margins[Edges.Left]).Length < 0d)
                {
                    constraint.Bounds[Edges.Left] -= ((LengthMargin)Offsets.margins[Edges.Left]).Length;
                }
                constraint.Bounds[Edges.Right] += double.IsNaN(right) ? 0d : right;
                if (((LengthMargin)Offsets.margins[Edges.Right]).Length < 0d)
                {
                    constraint.Bounds[Edges.Right] -= ((LengthMargin)Offsets.margins[Edges.Right]).Length;
                }
                constraint.Bounds[Edges.Bottom] += double.IsNaN(bottom) ? 0d : bottom;
            }
            if (Style.Type == ElementKind.Container)
            {
                // Containers wrap on the vertical layer when Options.IsSpecial reports so and fill
                // otherwise; code 6036 also adds 5 on the left.
                if (Options.IsSpecial(Content2))
                {
                    constraint.ActiveLayer = BoxAnchor.Vertical;
                }
                else
                {
                    constraint.ActiveLayer = BoxAnchor.Fill;
                }
                if (MarkupNode.Name.LocalName.Code == 6036)
                {
                    constraint.Bounds[Edges.Left] += 5d;
                }
            }
            if (Style.Type == ElementKind.Image)
            {
                switch (MarkupNode.Name.LocalName.Code)
                {
                    case 1700:
                        ElementNode anchor = MarkupNode.SelectSingleNode(new int[] { 268435618 });
                        if (anchor != null)
                        {
                            // Code 1700 adds the anchor's four distances and then the effect
                            // extents, each divided by 12700, so 114300 gives 9.
                            left = anchor.GetLength(1589) / 12700d;
                            right = anchor.GetLength(1590) / 12700d;
                            top = anchor.GetLength(1592) / 12700d;
                            bottom = anchor.GetLength(1588) / 12700d;
                            constraint.Bounds[Edges.Top] += double.IsNaN(top) ? 0d : top;
                            constraint.Bounds[Edges.Left] += double.IsNaN(left) ? 0d : left;
                            constraint.Bounds[Edges.Right] += double.IsNaN(right) ? 0d : right;
                            constraint.Bounds[Edges.Bottom] += double.IsNaN(bottom) ? 0d : bottom;
                        }
                        ElementNode effect = MarkupNode.SelectSingleNode(new int[] { 268435618, 268437222 });
                        if (effect != null)
                        {
                            left = effect.GetLength(2895) / 12700d;
                            right = effect.GetLength(4254) / 12700d;
                            top = effect.GetLength(5302) / 12700d;
                            bottom = effect.GetLength(361) / 12700d;
                            constraint.Bounds[Edges.Top] += double.IsNaN(top) ? 0d : top;
                            constraint.Bounds[Edges.Left] += double.IsNaN(left) ? 0d : left;
                            constraint.Bounds[Edges.Right] += double.IsNaN(right) ? 0d : right;
                            constraint.Bounds[Edges.Bottom] += double.IsNaN(bottom) ? 0d : bottom;
                        }
                        break;
                    case 1213:
                    case 2384:
                    case 2647:
                    case 3046:
                    case 3860:
                    case 4083:
                    case 4305:
                    case 4482:
                    case 4737:
                        var leftDistance = (LengthAttribute)MarkupNode.Attributes[(AttributeName)names.MsoWrapDistanceLeft];
                        var rightDistance = (LengthAttribute)MarkupNode.Attributes[(AttributeName)names.MsoWrapDistanceRight];
                        var topDistance = (LengthAttribute)MarkupNode.Attributes[(AttributeName)names.MsoWrapDistanceTop];
                        var bottomDistance = (LengthAttribute)MarkupNode.Attributes[(AttributeName)names.MsoWrapDistanceBottom];
                        // The other drawing codes read wrap distances from the names table in
                        // Scale units.
                        left = leftDistance == null ? double.NaN : leftDistance.GetLength(AttributeKind.Scale, null, null);
                        right = rightDistance == null ? double.NaN : rightDistance.GetLength(AttributeKind.Scale, null, null);
                        bottom = bottomDistance == null ? double.NaN : bottomDistance.GetLength(AttributeKind.Scale, null, null);
                        top = topDistance == null ? double.NaN : topDistance.GetLength(AttributeKind.Scale, null, null);
                        // A wrap node whose attribute 5695 has type 4 switches to the vertical
                        // layer; when the node also has the path under 117445980, missing top and
                        // bottom distances default to 9.36.
                        if (MarkupNode.SelectSingleNode(new int[] { 553654157 }) != null)
                        {
                            if (MarkupNode.SelectSingleNode(new int[] { 553654157 }).Attributes[5695] != null)
                            {
                                if (MarkupNode.SelectSingleNode(new int[] { 553654157 }).Attributes[5695].Type == 4)
                                {
                                    constraint.ActiveLayer = BoxAnchor.Vertical;
                                    if (MarkupNode.SelectSingleNode(new int[] { 117445980, 486544947, 486544671 }) != null)
                                    {
                                        top = double.IsNaN(top) ? 9.36 : top;
                                        bottom = double.IsNaN(bottom) ? 9.36 : bottom;
                                    }
                                }
                            }
                        }
                        constraint.Bounds[Edges.Top] += double.IsNaN(top) ? 0d : top;
                        // Missing left and right distances default to 9, top and bottom to 0.
                        constraint.Bounds[Edges.Left] += double.IsNaN(left) ? 9d : left;
                        constraint.Bounds[Edges.Right] += double.IsNaN(right) ? 9d : right;
                        constraint.Bounds[Edges.Bottom] += double.IsNaN(bottom) ? 0d : bottom;
                        break;
                }
            }
            BoundsMap<EdgeValues> fragments = constraint.Owner.GetFragments();
            // Overlap is accumulated over every fragment of the owner and applied to both top and
            // bottom, then recorded as the column width for this content's id.
            if (Style.Type != ElementKind.Image && fragments != null && fragments.Count > 0)
            {
                double overlap = 0d;
                foreach (EdgeValues fragment in fragments.Values)
                {
                    overlap = OverlapWidth(fragment, constraint.Bounds, constraint.Owner.Edges, overlap);
                }
                constraint.Bounds[Edges.Top] -= overlap;
                constraint.Bounds[Edges.Bottom] += overlap;
                constraint.Owner.SetColumnWidth(Content2.Id, overlap);
            }
        }

        /// <summary>
        /// Produces the layer key for drawing objects: an order value divided by 2.147483647e9 plus
        /// a shift, which keeps any 32-bit value within about one unit of the shift. Terminal boxes
        /// and boxes without content get no key.
        /// </summary>
        protected override Measurement CreateBackground()
        {
            if (Content2 == null)
            {
                return null;
            }
            AttributeNameTable names = Options.Options.DocumentReader;
            double shift = 0d;
            if (Style.IsTerminal)
            {
                return null;
            }
            // Objects in a frame whose dock is not Fill are shifted by -2; an order value of
            // 1073741824 then gives about 0.5 - 2 = -1.5.
            if (GetParent(ElementKind.Frame) != null && ((FormatElement)GetParent(ElementKind.Frame)).Dock != DockEdge.Fill)
            {
                shift = -2d;
            }
            if (MarkupNode != null)
            {
                NodeAttribute order;
                switch (MarkupNode.Name.LocalName.Code)
                {
                    case 1213:
                    case 2384:
                    case 2647:
                    case 3046:
                    case 3860:
                    case 4083:
                    case 4305:
                    case 4482:
                    case 4737:
                        order = names.ZIndex.GetEffectiveValue(MarkupNode);
                        // Only an integer attribute of type -3 sets the order; anything else falls
                        // back to the base.
                        if (order != null && order.Type == -3)
                        {
                            return Measurement.Create(((IntegerAttribute)order).Value / 2.147483647e+09 + shift);
                        }
                        break;
                    case 1700:
                        if (MarkupNode.SelectSingleNode(new int[] { 268435618 }) != null)
                        {
                            order = MarkupNode.SelectSingleNode(new int[] { 268435618 }).Attributes[4372];
                            // For code 1700, attribute 434 of type 4 lowers the shift by one more
                            // before the order attribute 4372 is scaled.
                            if (MarkupNode.SelectSingleNode(new int[] { 268435618 }).Attributes[434] != null)
                            {
                                if (MarkupNode.SelectSingleNode(new int[] { 268435618 }).Attributes[434].Type == 4)
                                {
                                    shift += -1d;
                                }
                            }
                            if (order != null)
                            {
                                return Measurement.Create(((LengthAttribute)order).GetLength(AttributeKind.None, null, null) / 2.147483647e+09 + shift);
                            }
                        }
                        break;
                    // Code 5407 gets a key only when a shift applies, with the shift as its value.
                    case 5407:
                        if (shift != 0d)
                        {
                            return new Measurement(shift);
                        }
                        break;
                }
            }
            return base.CreateBackground();
        }

        /// <summary>
        /// Nodes with hash 1700 arrange their content and join the frame owner's Floats list,
        /// created on first use and kept free of duplicates, before the base arranges them; Layout
        /// and GetFloatBottom read that list later.
        /// </summary>
        protected override LayoutResult ArrangeFixed(ContextState state, ContentPosition start, ContentPosition end)
        {
            if (MarkupNode != null)
            {
                if (MarkupNode.Name.HashKey == 1700)
                {
                    ArrangeContent(state);
                    LayoutBox frame = GetParent(ElementKind.Frame);
                    if (frame.RenderContextOwner.Floats == null)
                    {
                        frame.RenderContextOwner.Floats = new List<LayoutBox>();
                    }
                    if (!frame.RenderContextOwner.Floats.Contains(this))
                    {
                        frame.RenderContextOwner.Floats.Add(this);
                    }
                }
            }
            return base.ArrangeFixed(state, start, end);
        }

        /// <summary>
        /// Builds the wrap constraint: its owner is the nearest Container or Ancestor box above
        /// this one, and its active layer follows the markup code. Without such an owner it throws.
        /// </summary>
        protected override BoxConstraint CreateOptions(ContextState state)
        {
            var constraint = new BoxConstraint();
            LayoutBox owner = Parent;
            while (owner != null && (owner.Style.Kind != ElementKind.Container && owner.Style.Kind != ElementKind.Ancestor))
            {
                owner = owner.Parent;
            }
            if (owner == null)
            {
                throw new InvalidOperationException();
            }
            constraint.Owner = owner;
            switch (MarkupNode.Name.LocalName.Code)
            {
                case 1700:
                    ElementNode anchor = MarkupNode.SelectSingleNode(new int[] { 268435618 });
                    // Every wrap child is visited and later ones override earlier ones: wrap text
                    // type 1 or 4 fills, 3 keeps every side but Left, 2 every side but Right, and
                    // hash 6046 switches to the vertical layer.
                    foreach (ElementNode child in anchor.Children)
                    {
                        switch (child.Name.HashKey)
                        {
                            case 6041:
                            case 6044:
                            case 6045:
                                NodeAttribute wrapText = child.Attributes[6042];
                                switch (wrapText.Type)
                                {
                                    case 1:
                                    case 4:
                                        constraint.ActiveLayer = BoxAnchor.Fill;
                                        break;
                                    case 3:
                                        constraint.ActiveLayer = BoxAnchor.Bottom | BoxAnchor.Right | BoxAnchor.Top;
                                        break;
                                    case 2:
                                        constraint.ActiveLayer = BoxAnchor.Left | BoxAnchor.Bottom | BoxAnchor.Top;
                                        break;
                                }
                                break;
                            case 6046:
                                constraint.ActiveLayer = BoxAnchor.Vertical;
                                break;
                        }
                    }
                    break;
                // Codes 5407 and 6036 and the nine drawing codes fill, 2230 uses the vertical
                // layer, and other codes keep the constraint's default.
                case 5407:
                    constraint.ActiveLayer = BoxAnchor.Fill;
                    break;
                case 1213:
                case 2384:
                case 2647:
                case 3046:
                case 3860:
                case 4083:
                case 4305:
                case 4482:
                case 4737:
                    constraint.ActiveLayer = BoxAnchor.Fill;
                    break;
                case 6036:
                    constraint.ActiveLayer = BoxAnchor.Fill;
                    break;
                case 2230:
                    constraint.ActiveLayer = BoxAnchor.Vertical;
                    break;
            }
            return constraint;
        }

        /// <summary>
        /// Reduces the padding on each side by the given amounts, never below 0, writing the new
        /// value both into the padding box offset and into the FramedCellLayout paddings along the
        /// parent's edges. Example: padding 5 reduced by 8 becomes 0, and padding 12 reduced by 4
        /// becomes 8.
        /// </summary>
        protected override void SetOffsets(double start, double end, double before, double after)
        {
            var box = Offsets.PaddingBox as OffsetBox;
            // When the padding box is not an OffsetBox nothing changes; otherwise Offsets must be
            // a FramedCellLayout.
            if (box == null)
            {
                return;
            }
            ((FramedCellLayout)Offsets).Paddings[Parent.Edges.Start] = new Padding(box.offset[Parent.Edges.Start] = Math.Max(0d, box.offset[Parent.Edges.Start] - start), false);
            ((FramedCellLayout)Offsets).Paddings[Parent.Edges.End] = new Padding(box.offset[Parent.Edges.End] = Math.Max(0d, box.offset[Parent.Edges.End] - end), false);
            ((FramedCellLayout)Offsets).Paddings[Parent.Edges.Before] = new Padding(box.offset[Parent.Edges.Before] = Math.Max(0d, box.offset[Parent.Edges.Before] - before), false);
            ((FramedCellLayout)Offsets).Paddings[Parent.Edges.After] = new Padding(box.offset[Parent.Edges.After] = Math.Max(0d, box.offset[Parent.Edges.After] - after), false);
        }

        /// <summary>
        /// Always assigns the looked-up border to the out parameter, so in a chain joined by
        /// &amp;&amp; the first key that has a border stops the lookups and leaves that border in
        /// place.
        /// </summary>
        private bool IsBorderMissing(Style style, out Border border, Key<BorderLine> key)
        {
            return (border = (Border)style.Get<BorderLine>(key)) == null;
        }

        /// <summary>
        /// Prepares a non-fixed table from markup styles: column widths, cleared row heights,
        /// per-cell borders resolved through fallback chains, merged hidden cells, table borders,
        /// width and layout mode.
        /// </summary>
        protected override void OnArrangeContent(EdgeValues bounds)
        {
            // Content2.Children3 must be a TableContent here.
            var table = (TableContent)Content2.Children3;
            if (table.IsFixed)
            {
                return;
            }
            table.WidthMode = TableContent.ColumnWidthMode.Shrinkable;
            table.HeightMode = TableContent.ColumnWidthMode.Shrinkable;
            var style = MarkupNode.Style;
            var noBorders = new SideMap<Border>((Border)null, (Border)null);
            for (int i = 0; i < table.Columns.Length; i++)
            {
                var columnStyle = ((ElementNode)table.ColumnNodes[i]).Style;
                // A zero width becomes NaN for both width fields; columns marked Ignored get
                // infinite specs.
                double width = columnStyle.Get<double>(Keys.MarginBottom);
                table.Columns[i] = new TableContent.ColumnEntry(noBorders, width == 0d ? double.NaN : width, width == 0d ? double.NaN : width, table.ColumnNodes[i]);
                if (columnStyle.Get<bool>(Keys.Ignored))
                {
                    table.Columns[i].Spec = new LengthSpec(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                }
            }
            for (int i = 0; i < table.RowHeights.Length; i++)
            {
                table.RowHeights[i] = null;
            }
            int span;
            for (int row = 0; row < table.Cells.GetLength(0); row++)
            {
                for (int column = 0; column < table.Cells.GetLength(1); column++)
                {
                    TableContent.TableCell cell = table.GetCell(row, column, out span);
                    if (cell != null)
                    {
                        var cellStyle = ((ElementNode)cell.Element.SourceNode).Style;
                        // Cells with attribute 6032 get Nil borders in a colour of three 1
                        // components on every side and take their width from the style.
                        if (((ElementNode)cell.Element.SourceNode).Attributes[6032] != null)
                        {
                            var none = new Border(0d, new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d }), BorderStyle.Nil, false);
                            table.Cells[row, column] = new TableContent.CellBorder(new SideMap<Border>(none, none));
                            cell.Width = cellStyle.Get<LengthAttribute>(Keys.ImageAttribute);
                        }
                        else
                        {
                            Border startBorder, endBorder, beforeBorder, afterBorder;
                            // Each side tries its style key first, then up to four fallbacks that
                            // differ for cells on the outer edge; if all fail or give an Empty
                            // style, one last key is read, chosen by whether the cell lies on that
                            // edge.
                            if (IsBorderMissing(cellStyle, out startBorder, Keys.BorderTopStyle))
                            {
                                if (column == 0)
                                {
                                    if (IsBorderMissing(cellStyle, out startBorder, Keys.GridLine) && IsBorderMissing(cellStyle, out startBorder, Keys.EdgeBottom) && IsBorderMissing(cellStyle, out startBorder, Keys.FrameBottom))
                                    {
                                        IsBorderMissing(cellStyle, out startBorder, Keys.DiagonalDown);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out startBorder, Keys.Rule) && IsBorderMissing(cellStyle, out startBorder, Keys.EdgeBottom) && IsBorderMissing(cellStyle, out startBorder, Keys.GutterTop))
                                {
                                    IsBorderMissing(cellStyle, out startBorder, Keys.DiagonalDown);
                                }
                            }
                            if (startBorder == null || startBorder.Style == BorderStyle.Empty)
                            {
                                IsBorderMissing(cellStyle, out startBorder, column == 0 ? Keys.BorderBottom : Keys.BorderStart);
                            }
                            if (IsBorderMissing(cellStyle, out endBorder, Keys.BorderRightStyle))
                            {
                                if (column == table.Cells.GetLength(1) - 1)
                                {
                                    if (IsBorderMissing(cellStyle, out endBorder, Keys.CornerRadius) && IsBorderMissing(cellStyle, out endBorder, Keys.EdgeRight) && IsBorderMissing(cellStyle, out endBorder, Keys.FrameRight))
                                    {
                                        IsBorderMissing(cellStyle, out endBorder, Keys.CornerBottomRight);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out endBorder, Keys.CornerRadius) && IsBorderMissing(cellStyle, out endBorder, Keys.EdgeRight) && IsBorderMissing(cellStyle, out endBorder, Keys.GutterTop))
                                {
                                    IsBorderMissing(cellStyle, out endBorder, Keys.CornerBottomRight);
                                }
                            }
                            if (endBorder == null || endBorder.Style == BorderStyle.Empty)
                            {
                                IsBorderMissing(cellStyle, out endBorder, column == table.Cells.GetLength(1) - 1 ? Keys.BorderRight : Keys.BorderStart);
                            }
                            if (IsBorderMissing(cellStyle, out beforeBorder, Keys.BorderLeftStyle))
                            {
                                if (row == 0)
                                {
                                    if (IsBorderMissing(cellStyle, out beforeBorder, Keys.EdgeSpacing) && IsBorderMissing(cellStyle, out beforeBorder, Keys.EdgeTop) && IsBorderMissing(cellStyle, out beforeBorder, Keys.FrameTop))
                                    {
                                        IsBorderMissing(cellStyle, out beforeBorder, Keys.CornerBottomLeft);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out beforeBorder, Keys.EdgeSpacing) && IsBorderMissing(cellStyle, out beforeBorder, Keys.CornerTopRight) && IsBorderMissing(cellStyle, out beforeBorder, Keys.FrameTop))
                                {
                                    IsBorderMissing(cellStyle, out beforeBorder, Keys.Divider);
                                }
                            }
                            if (beforeBorder == null || beforeBorder.Style == BorderStyle.Empty)
                            {
                                IsBorderMissing(cellStyle, out beforeBorder, row == 0 ? Keys.BorderTop : Keys.BorderEnd);
                            }
                            if (IsBorderMissing(cellStyle, out afterBorder, Keys.BorderBottomStyle))
                            {
                                if (row == table.Cells.GetLength(0) - 1)
                                {
                                    if (IsBorderMissing(cellStyle, out afterBorder, Keys.Frame) && IsBorderMissing(cellStyle, out afterBorder, Keys.EdgeLeft) && IsBorderMissing(cellStyle, out afterBorder, Keys.FrameLeft))
                                    {
                                        IsBorderMissing(cellStyle, out afterBorder, Keys.DiagonalUp);
                                    }
                                }
                                else if (IsBorderMissing(cellStyle, out afterBorder, Keys.Frame) && IsBorderMissing(cellStyle, out afterBorder, Keys.CornerTopRight) && IsBorderMissing(cellStyle, out afterBorder, Keys.FrameLeft))
                                {
                                    IsBorderMissing(cellStyle, out afterBorder, Keys.Divider);
                                }
                            }
                            if (afterBorder == null || afterBorder.Style == BorderStyle.Empty)
                            {
                                IsBorderMissing(cellStyle, out afterBorder, row == table.Cells.GetLength(0) - 1 ? Keys.BorderLeft : Keys.BorderEnd);
                            }
                            // Before, after, start and end are mapped to physical sides through
                            // Edges; any side still null becomes Border.Empty.
                            SideMap<Border> borders = SideMap<Border>.FromStartEnd(Edges, beforeBorder ?? Border.Empty, afterBorder ?? Border.Empty, startBorder ?? Border.Empty, endBorder ?? Border.Empty);
                            table.Cells[row, column] = new TableContent.CellBorder(borders);
                            // The width is kept only when the style's length is a NumberAttribute;
                            // any other type gives null.
                            cell.Width = cellStyle.Get<LengthAttribute>(Keys.ImageAttribute) as NumberAttribute;
                            cell.VerticalAlign = Context.MapAlignment(cellStyle.Get<Underline2>(Keys.VerticalDock));
                            var reader = new LayoutReader(cell.Element.SourceNode);
                            bool? visible = reader.IsVisible;
                            // An explicitly invisible cell outside the row whose index equals
                            // HeaderRows merges into the cell above: that cell's row span grows by
                            // one, so 1 becomes 2, and it is stored in every column it spans on
                            // this row.
                            if (!visible.GetValueOrDefault() && visible.HasValue && row != table.HeaderRows)
                            {
                                TableContent.TableCell above = table.GetCell(row - 1, column, out span);
                                if (above != null)
                                {
                                    above.RowSpan += 1;
                                    for (int i = above.Column; i < above.Column + above.ColumnSpan; i++)
                                    {
                                        table.SetCell(row, i, above);
                                    }
                                    // The merged cell's spacing is recomputed from the formatter's
                                    // margin range.
                                    StyleProperties.SetSpacing(above.Element, Context.GetMarginRange(above.Element));
                                }
                            }
                        }
                    }
                }
            }
            BorderLine topLine = style.Get<BorderLine>(Keys.BorderTop);
            BorderLine leftLine = style.Get<BorderLine>(Keys.BorderLeft);
            BorderLine bottomLine = style.Get<BorderLine>(Keys.BorderBottom);
            BorderLine rightLine = style.Get<BorderLine>(Keys.BorderRight);
            // Table borders come from the table style's top, left, bottom and right lines, with
            // missing lines becoming Empty.
            table.Borders = SideMap<Border>.FromStartEnd(Edges,
                topLine == null ? Border.Empty : (Border)topLine,
                leftLine == null ? Border.Empty : (Border)leftLine,
                bottomLine == null ? Border.Empty : (Border)bottomLine,
                rightLine == null ? Border.Empty : (Border)rightLine);
            // When the Frame box is docked Fill, half of two padding values is added to the extent
            // used for percentage widths.
            double paddingFactor = 0d;
            if (((FormatElement)GetParent(ElementKind.Frame)).Dock == DockEdge.Fill)
            {
                paddingFactor = 0.5;
            }
            if (style.Get<LengthAttribute>(Keys.Decorator) != null)
            {
                // A percentage width is converted with GetLength, passing the content extent plus
                // those paddings as its third argument, when the extent is positive, and kept as a
                // percentage otherwise; other widths are kept. Without a width the table is 100
                // percent.
                if (((NumberAttribute)style.Get<LengthAttribute>(Keys.Decorator)).Unit == AttributeKind.Percent)
                {
                    if (bounds.GetExtent(Edges.End) > 0d)
                    {
                        table.Width = new NumberAttribute(style.Get<LengthAttribute>(Keys.Decorator).GetLength(AttributeKind.Percent, null, bounds.GetExtent(Edges.End) + style.Get<double>(Keys.PaddingTop) * paddingFactor + style.Get<double>(Keys.PaddingRight) * paddingFactor), AttributeKind.Scale);
                    }
                    else
                    {
                        table.Width = style.Get<LengthAttribute>(Keys.Decorator);
                    }
                }
                else
                {
                    table.Width = style.Get<LengthAttribute>(Keys.Decorator);
                }
            }
            else
            {
                table.Width = new NumberAttribute(100d, AttributeKind.Percent);
            }
            // Collapsed selects fixed table layout; otherwise the layout is auto.
            table.LayoutMode = style.Get<bool>(Keys.Collapsed) ? TableLayoutMode.Fixed : TableLayoutMode.Auto;
        }

        /// <summary>
        /// Returns 0, 1 or 2 for the content's vertical alignment from the frame's dock, the
        /// section settings or the markup style, falling back to the base; ArrangeImage grows
        /// locked text boxes only when this returns 0.
        /// </summary>
        protected internal override int GetDisplayAlign()
        {
            AttributeNameTable names = Options.Options.DocumentReader;
            if (Style.Kind == ElementKind.Frame)
            {
                DockEdge dock = RenderContextOwner.Source.Edge;
                // Bottom-docked frames answer 2; Fill frames read the type of attribute 486545120
                // on the page section's child 486545128: 3 gives 0, 1 gives 2, 2 gives 1.
                if (dock == DockEdge.Bottom)
                {
                    return 2;
                }
                if (dock == DockEdge.Fill)
                {
                    var section = (ElementNode)((ContentElement)GetParent(ElementKind.Page).Source).SourceNode;
                    if (section != null && section.FindChild(486545128) != null)
                    {
                        switch (section.FindChild(486545128).Attributes[486545120].Type)
                        {
                            case 3:
                                return 0;
                            case 1:
                                return 2;
                            case 2:
                                return 1;
                        }
                    }
                }
            }
            if (MarkupNode != null)
            {
                // Tokens 677, 5436 and 5680 map the style's VerticalDock as top 0, centre 1,
                // bottom 2; token 5683 maps VTextAnchor types 1, 3 and 2 the same way.
                switch (MarkupNode.TokenId)
                {
                    case 677:
                    case 5436:
                    case 5680:
                        switch (MarkupNode.Style.Get<Underline2>(Keys.VerticalDock))
                        {
                            case Underline2.Top:
                                return 0;
                            case Underline2.Bottom:
                                return 2;
                            case Underline2.Center:
                                return 1;
                        }
                        break;
                    case 5683:
                        if (names.VTextAnchor.GetEffectiveValue(MarkupNode) != null)
                        {
                            switch (names.VTextAnchor.GetEffectiveValue(MarkupNode).Type)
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
                }
            }
            return base.GetDisplayAlign();
        }

        /// <summary>
        /// Finds how far down a wrap must push this box: the first terminal box among the root
        /// owner's boxes that blocks on the chosen side sets the distance from its bounds; with
        /// none, the overlap with the owner's pieces is used. Inline boxes and a missing content or
        /// root stage give 0.
        /// </summary>
        protected override double GetLeadingSpace(ContextState state)
        {
            if (Content2 == null || state.document.RootStage == null || Style.Kind == ElementKind.Inline)
            {
                return 0d;
            }
            ElementNode wrap = null;
            int wrapSide = 2;
            if (MarkupNode != null)
            {
                // The search covers every child, so the last child holding a grandchild with hash
                // 627 supplies the wrap node.
                foreach (ElementNode child in MarkupNode.Children)
                {
                    foreach (ElementNode grandChild in child.Children)
                    {
                        if (grandChild.Name.HashKey == 627)
                        {
                            wrap = grandChild;
                            break;
                        }
                    }
                }
                // wrapSide stays 2 unless the wrap node's attribute 486544959 has type 2 and
                // attribute 486540124 is present.
                if (wrap != null && wrap.Attributes[486544959] != null && wrap.Attributes[486544959].Type == 2 && wrap.Attributes[486540124] != null)
                {
                    wrapSide = wrap.Attributes[486540124].Type;
                }
            }
            var owner = (LayoutBox)state.document.RootStage.Owner;
            if (owner.Boxes != null)
            {
                foreach (LayoutBox box in owner.Boxes)
                {
                    if (box.Style.IsTerminal)
                    {
                        bool blocks;
                        // 4 always blocks, 1 blocks boxes whose active layer includes the Right
                        // bit of Edges, 3 those with the Left bit, and 2 or any other value never
                        // blocks.
                        switch (wrapSide)
                        {
                            case 4:
                                blocks = true;
                                break;
                            case 1:
                                blocks = ((int)box.Constraint.ActiveLayer & (int)Edges.Right) != 0;
                                break;
                            case 3:
                                blocks = ((int)box.Constraint.ActiveLayer & (int)Edges.Left) != 0;
                                break;
                            default:
                                blocks = false;
                                break;
                        }
                        // The space returned is the blocking box's bound on the owner's After side
                        // minus the solver's current path length.
                        if (blocks)
                        {
                            return box.Constraint.Bounds[owner.Edges.After] - state.document.GetPathLength(0d);
                        }
                    }
                }
            }
            return GetOverlapSpace(state, owner);
        }

        /// <summary>
        /// Accumulates the overlap between this content's cell bounds and each piece of the owner
        /// through OverlapWidth; with no cell bounds or no pieces it returns 0.
        /// </summary>
        private double GetOverlapSpace(ContextState state, LayoutBox owner)
        {
            double overlap = 0d;
            EdgeValues cell = GetCellBounds(Content2.Id);
            if (cell == null)
            {
                return overlap;
            }
            BoundsMap<EdgeValues> pieces = owner.GetPieces();
            if (pieces != null)
            {
                foreach (EdgeValues piece in pieces.Values)
                {
                    overlap = OverlapWidth(piece, cell, owner.Edges, overlap);
                }
            }
            return overlap;
        }

        /// <summary>
        /// For token 5407, stretches the offsets so the content spans the given width, adding the
        /// difference to the End side, the Start side or half to each according to horizontal
        /// alignment, with the Repeat flag swapping left and right. Example: width 300 and extent
        /// 200 centred add 50 to each side.
        /// </summary>
        protected override void AdjustPosition(ContextState state, double width)
        {
            LayoutContext context = Parent.Edges;
            if (MarkupNode != null)
            {
                if (MarkupNode.TokenId == 5407)
                {
                    TextAlignment alignment = MarkupNode.Style.Get<TextAlignment>(Keys.HorizontalAlignment);
                    if (MarkupNode.Style.Get<bool>(Keys.Repeat))
                    {
                        switch (alignment)
                        {
                            case TextAlignment.Left:
                                alignment = TextAlignment.Right;
                                break;
                            case TextAlignment.Right:
                                alignment = TextAlignment.Left;
                                break;
                        }
                    }
                    switch (alignment)
                    {
                        case TextAlignment.Left:
                            if (width != Offsets.content.GetExtent(context.Start))
                            {
                                Offsets[context.End] += width - Offsets.content.GetExtent(context.Start);
                                // In a Measure pass the state's current element is adjusted by its
                                // own difference, which may differ from the box's.
                                if (state.mode == FormatOption.Measure)
                                {
                                    state.currentElement[context.End] += width - state.currentElement.GetExtent(context.Start);
                                }
                            }
                            break;
                        case TextAlignment.Right:
                            if (width != Offsets.content.GetExtent(context.Start))
                            {
                                Offsets[context.Start] += width - Offsets.content.GetExtent(context.Start);
                                if (state.mode == FormatOption.Measure)
                                {
                                    state.currentElement[context.Start] += width - state.currentElement.GetExtent(context.Start);
                                }
                            }
                            break;
                        case TextAlignment.Center:
                            if (width != Offsets.content.GetExtent(context.Start))
                            {
                                double shift = width - Offsets.content.GetExtent(context.Start);
                                Offsets[context.Start] += shift / 2d;
                                Offsets[context.End] += shift / 2d;
                                if (state.mode == FormatOption.Measure)
                                {
                                    double stateShift = width - state.currentElement.GetExtent(context.Start);
                                    state.currentElement[context.Start] += stateShift / 2d;
                                    state.currentElement[context.End] += stateShift / 2d;
                                }
                            }
                            break;
                    }
                }
            }
            // The base adjustment runs for every box after any change made here.
            base.AdjustPosition(state, width);
        }

        /// <summary>
        /// Runs show their current segment; other boxes show their type name.
        /// </summary>
        public override string ToString()
        {
            if (Style.Type == ElementKind.Run)
            {
                return CurrentSegment.ToString();
            }
            return Style.Type.ToString();
        }

        /// <summary>
        /// Page formatters get a solver with no target limit, not suspended and locked when the
        /// container can break; others use the base layout info.
        /// </summary>
        protected override LayoutResult CreateLayoutInfo(PositionInfo start, PositionInfo end)
        {
            if (Context is PageFormatter)
            {
                return base.CreateLayoutInfo(start, end, new Solver(double.PositiveInfinity, false) { Suspended = false, Locked = Container.CanBreak });
            }
            return base.CreateLayoutInfo(start, end);
        }

        /// <summary>
        /// Adds running maxima of ascent and descent to Alignment; both start at negative infinity,
        /// which PrepareLayout takes as nothing measured and ApplyAlignment clamps to a height of
        /// 0.
        /// </summary>
        private class ExtendedAlignment : Alignment
        {
            public double MaxDescent = double.NegativeInfinity, MaxAscent = double.NegativeInfinity;
        }
    }
}
