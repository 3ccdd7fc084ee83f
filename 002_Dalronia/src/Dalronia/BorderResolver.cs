/*
 * Rewrites parsed formatting trees and the content trees built from them before layout. The merge
 * methods look under each element with name id 3038 for adjacent children with name id 3354, and
 * move one sibling's text into the other when their property children match and no space sits at
 * the join. The styling methods give each content node, from the top down, a style, a frame, size
 * bounds, a page reference and a hidden flag. These come from line spacing, positioning attributes
 * and colours. Other methods rebuild or extend a body's section-property children and attach note
 * content by bookmark id. They share the fields currentElement, pageNumberNode, bookmarkIds,
 * annotationMap and the reused defaultStyle builder.
 */
using System;
using System.Collections.Generic;

using Dalronia.Styling;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;
using Dalronia.NumericUtils;


namespace Dalronia
{
    namespace Rendering.Formatting
    {
        partial class BorderResolver : FormattedContentRenderer
        {
            #region collapse spans
            /// <summary>
            /// Searches the tree depth first. An element with name id 3038 goes to
            /// MergeSplitParagraphs and its subtree is not searched further. Every other node is
            /// searched recursively.
            /// </summary>
            private void FindSectionBreaks(Dalronia.Xml.XmlNode root)
            {
                foreach (Dalronia.Xml.XmlNode elem in root.ChildNodes)
                {
                    int num = elem.Name.Id;
                    switch (num)
                    {
                        case 3038:
                            MergeSplitParagraphs((FormatElement)elem);
                            break;
                        default:
                            FindSectionBreaks(elem);
                            break;
                    }
                }
            }

            /// <summary>
            /// Pairs each child with the sibling that follows it, working from the second-to-last
            /// child down to index 1. It stops at the first pair where either member is not id
            /// 3354. Because it runs backwards, merged text collects leftwards. With four children,
            /// pair (2,3) is handled first and then (1,2), so child 2 may already hold child 3's
            /// text when it moves into child 1. The child at index 0 is never the target.
            /// </summary>
            private void MergeSplitParagraphs(FormatElement paragraph)
            {
                // With no children or one child there is no pair to compare.
                if (paragraph.ChildNodes.Count < 2)
                {
                    return;
                }
                for (int i = paragraph.ChildNodes.Count - 2; i > 0; i--)
                {
                    FormatElement current = ((FormatElement)paragraph.ChildNodes[i]);
                    if (current.Name.Id != 3354)
                    {
                        return;
                    }
                    FormatElement next = ((FormatElement)paragraph.ChildNodes[i + 1]);
                    if (next.Name.Id != 3354)
                    {
                        return;
                    }
                    // The later sibling is the source and the earlier sibling is the target, so
                    // text moves towards the front.
                    if (CanMergeParagraphs(next, current))
                    {
                        MoveParagraphContent(next, current);
                    }
                }
            }

            /// <summary>
            /// Appends the text nodes of each direct 4207 child of source to the first 4207
            /// descendant of target, re-parents them and flags them as merged. It then clears
            /// source, which stays in its parent's child list as an empty element. The target
            /// descendant must exist; CanMergeParagraphs checks this before this method is called.
            /// </summary>
            private void MoveParagraphContent(FormatElement source, FormatElement target)
            {
                FormatElement r = target.FindDescendant(4207);
                foreach (FormatElement child in source.ChildNodes)
                {
                    if (child.Name.Id == 4207)
                    {
                        foreach (TextNode text in child.ChildNodes)
                        {
                            r.ChildNodes.Add(text);
                            text.Parent = r;
                            text.IsMerged = true;
                        }
                    }
                }
                source.ChildNodes.Clear();
            }

            /// <summary>
            /// Creates one run under target that holds a single text node with one fixed character
            /// in the default font slot. The run is created with target as its parent and is also
            /// added to target's child list, so both links are set.
            /// </summary>
            private void AppendMarkerParagraph(FormatElement target)
            {
                FormatElement run = new FormatElement(DocumentContext.Run, target, target.Context);
                TextNode text = new TextNode(documentContext.Text, run, run.Context, new String('ʛ', 1), FontFormatting.FontSlot.Default);
                run.ChildNodes.Add(text);
                target.ChildNodes.Add(run);
            }

            /// <summary>
            /// Allows a merge only if all of these hold: both elements contain only allowed child
            /// kinds, both have equal property children, the target has a text node under a 4207
            /// descendant, and the source has one under its 486543471 child.
            /// </summary>
            private bool CanMergeParagraphs(FormatElement source, FormatElement target)
            {
                // test spans for the same contents - style, attributes, etc.
                if (!HasOnlySimpleChildren(source) || !HasOnlySimpleChildren(target))
                {
                    return false;
                }

                if (!HaveEqualChildProperties(source, target))
                {
                    return false;
                }
                FormatElement targetText = target.FindDescendant(4207);
                FormatElement rpr = source.FindChild(486543471);
                if (targetText == null || rpr == null)
                {
                    return false;
                }
                // The text nodes compared below are the first id-1 node found under each of these
                // elements.
                rpr = rpr.FindChild(1);
                targetText = targetText.FindDescendant(1);
                if (targetText == null || rpr == null)
                {
                    return false;
                }
                // Merges only when the join point has no space on either side. For example, target
                // "foo" and source "bar" merge into "foobar". Target "foo " or source " bar"
                // blocks the merge.
                if (((TextNode)targetText).Text[((TextNode)targetText).Text.Length - 1] != ' ' && ((TextNode)rpr).Text[0] != ' ')
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Compares the 486542831 property child of the two elements. If both lack it they
            /// count as equal; if only one lacks it they differ. Otherwise the property children
            /// must have the same count and match position by position, so the same properties in a
            /// different order count as different.
            /// </summary>
            private bool HaveEqualChildProperties(FormatElement first, FormatElement second)
            {
                FormatElement firstProperties = first.FindChild(486542831);
                FormatElement secondProperties = second.FindChild(486542831);
                if (firstProperties == null) return (secondProperties == null); //both are null -> contents are the same
                if (secondProperties == null) return false;
                if (firstProperties.ChildNodes.Count != secondProperties.ChildNodes.Count) return false;

                for (int i = 0; i < firstProperties.ChildNodes.Count; i++)
                {
                    if (HasDifferentNodes(firstProperties.ChildNodes[i], secondProperties.ChildNodes[i]))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Compares two nodes structurally and returns true at the first difference. It checks
            /// type ids, then child counts, then each child pair recursively in order, then
            /// attribute counts. Last, it looks up each of the first node's attributes by key in
            /// the second node.
            /// </summary>
            private bool HasDifferentNodes(XmlNode first, XmlNode second)
            {
                if (first.Name.TypeId != second.Name.TypeId) return true;
                if (first.ChildNodes.Count != second.ChildNodes.Count) return true;
                for (int i = 0; i < first.ChildNodes.Count; i++)
                    if (HasDifferentNodes(first.ChildNodes[i], second.ChildNodes[i])) return true;

                if (first.Attributes.Count != second.Attributes.Count) return true;
                foreach (KeyValuePair<AttributeName, NodeAttribute> kvp in first.Attributes)
                {
                    if (!second.Attributes.Contains(kvp.Key))
                        return true;
                    if (HasDifferentAttribute(kvp.Value, second.Attributes[kvp.Key]))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Reports a difference only when both attributes have the same Type and Equals returns
            /// false. Attributes whose Types differ return false, so they are not counted as
            /// different.
            /// </summary>
            private bool HasDifferentAttribute(NodeAttribute first, NodeAttribute second)
            {
                if (first.Type != second.Type) return false;
                bool t = first.Equals(second);
                return !t;
            }

            /// <summary>
            /// Only children with name ids 2270, 3567 or 4207 are allowed. An element with no
            /// children passes.
            /// </summary>
            private bool HasOnlySimpleChildren(FormatElement element)
            {   // this checks, whether span contents allows removing or joining

                // this is checked on all the children
                foreach (XmlNode child in element.ChildNodes)
                {
                    switch (child.Name.Id)
                    {
                        case 2270:
                        case 3567:
                        case 4207:
                            continue;

                        default:
                            return false;
                    }
                }

                return true;
            }

            private bool IsSectionWrapper(FormatElement element)
            {
                // Returns true only for a chain of single children: exactly one child with id
                // 3038, which in turn has exactly one child with id 3224.
                if (element.ChildNodes.Count == 1 && element.ChildNodes[0].Name.Id == 3038)
                {
                    FormatElement section = (FormatElement)element.ChildNodes[0];
                    if (section.ChildNodes.Count == 1 && section.ChildNodes[0].Name.Id == 3224)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion // collapse spans

            #region footnotes/endnotes
            /// <summary>
            /// Applies styles to every part of the section, in the order of the Parts dictionary's
            /// values.
            /// </summary>
            private void ApplyStylesToSection(ContentGroup section)
            {
                foreach (ContentNode d in section.Parts.Values)
                {
                    ApplyStyleRecursive(d);
                }
            }

            /// <summary>
            /// Sets the node's values before visiting its children, so each parent is done before
            /// its descendants. The frame, size and page-reference setters run even when the node
            /// has no element. Only the style and the hidden flag depend on an element being
            /// present. Null entries in the child list are skipped.
            /// </summary>
            private void ApplyStyleRecursive(ContentNode content)
            {
                if (content.Node != null)
                {
                    StyleApplier.SetStyle(content, ((FormatElement)content.Node).Style);
                }
                StyleApplier.SetBorderFrame(content, GetBorderFrame(content));
                StyleApplier.SetDefaultSize(content, GetDefaultSize(content));
                StyleApplier.SetPageReference(content, GetPageReference(content));
                if (content.Node != null && content.Node.Attributes[1616] != null)
                {
                    StyleApplier.SetHidden(content, true);
                }

                if (content.Children != null)
                {
                    foreach (ContentNode c in content.Children)
                    {
                        if (c != null)
                        {
                            ApplyStyleRecursive(c);
                        }
                    }
                }
            }

            private Dalronia.Xml.Attributes.BorderStyleAttribute GetPageReference(ContentNode content)
            {
                // Only nodes with name id 528 that carry attribute 486543736 yield a reference.
                // All other nodes get null.
                if (content.Node != null && content.Node.Name.Id == 528 && content.Node.Attributes[486543736] != null)
                {
                    return (BorderStyleAttribute)content.Node.Attributes[486543736];
                }
                return null;
            }

            /// <summary>
            /// Starts from the base class's bounds and overrides edges according to the element's
            /// type id. Type 4295 uses line spacing. Type 3705 gets fixed edge values. Type 4732
            /// uses its positioning attributes. A node without an element, or of any other type,
            /// keeps the base result unchanged.
            /// </summary>
            internal override ISides<BoundaryEntry> GetDefaultSize(ContentNode content)
            {
                ISides<BoundaryEntry> r = base.GetDefaultSize(content);
                FormatElement node = (FormatElement)content.Node;
                if (node != null)
                {
                    int num = node.TypeId;
                    switch (num)
                    {
                        case 4295:
                            // height starts as NaN, meaning no spacing has been found yet. The
                            // first bound found resets it to 0 before adding. has_max becomes true
                            // once any item supplies a minimum.
                            bool has_max = false;
                            double height = System.Double.NaN, l = 0;
                            // For a cell that spans a single grid item, GetCellSlice returns null,
                            // so the ancestor fallback below is used instead.
                            List<FormatElement> spacings = GetCellSlice(content);
                            if (spacings != null)
                            {
                                // Adds up every defined minimum and maximum of the spanned items.
                                // For example, if one item has a minimum of 12 and another a
                                // maximum of 14, height becomes 26 and has_max is true. Items
                                // without a LineSpacing key give null and are skipped.
                                foreach (FormatElement spp in spacings)
                                {
                                    BoundaryEntry rr = GetDimensionRange(spp);
                                    if (rr != null)
                                    {
                                        if (!System.Double.IsNaN(rr.min))
                                        {
                                            if (System.Double.IsNaN(height))
                                            {
                                                height = 0;
                                            }
                                            has_max = true;
                                            height += rr.min;
                                        }
                                        if (!System.Double.IsNaN(rr.max))
                                        {
                                            if (System.Double.IsNaN(height))
                                            {
                                                height = 0;
                                            }
                                            height += rr.max;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Climbs from the element to the nearest ancestor-or-self whose
                                // local name id is 4425. node is overwritten here, which is why
                                // the height-rule check below reads content.Node instead.
                                while (node != null && node.Name.LocalName.Id != 4425)
                                {
                                    node = (FormatElement)node.Parent;
                                }

                                if (node != null)
                                {
                                    Style p5ft = node.Style;
                                    // Without a LineSpacing key, l stays 0, so an AtLeast rule
                                    // yields a minimum of 0.
                                    if (p5ft.ContainsKey<double>(Keys.LineSpacing))
                                    {
                                        l = p5ft.Get<double>(Keys.LineSpacing);
                                    }
                                    switch (p5ft.Get<LineSpacingRule>(Keys.LineSpacingRule))
                                    {
                                        case LineSpacingRule.AtLeast:
                                            r[Edge.Top].min = l;
                                            // When the cell's own height rule is Exact, the
                                            // maximum is also pinned to the line spacing, so the
                                            // top edge becomes a fixed value.
                                            if (((FormatElement)content.Node).Style.Get<HeightRule>(Keys.HeightRule) == HeightRule.Exact)
                                            {
                                                r[Edge.Top].max = l;
                                            }
                                            break;

                                        case LineSpacingRule.Exact:
                                            r[Edge.Top].max = l;
                                            break;
                                    }

                                }
                            }

                            // height is still NaN on the ancestor path, so only the summing loop
                            // sets a bottom edge. l is 0 on that path, so the bottom value equals
                            // the summed height. For example, 26 becomes the bottom minimum when
                            // has_max is set and the maximum otherwise.
                            if (!System.Double.IsNaN(height))
                            {
                                // Uses a fresh entry so that only the one bound set next applies
                                // to the bottom edge.
                                r[Edge.Bottom] = new BoundaryEntry(Double.NaN);
                                if (has_max)
                                {
                                    r[Edge.Bottom].min = l + height;
                                }
                                else
                                {
                                    r[Edge.Bottom].max = l + height;
                                }
                            }
                            break;

                        case 3705:
                            r[Edge.Right].max = 145.0;
                            r[Edge.Top].max = 0.0;
                            break;

                        case 4732:
                            // Follows the three-id path down to the positioning element. Both
                            // lengths are divided by 20. A NaN length leaves its edge as the base
                            // class set it.
                            FormatElement posit = node.SelectSingleNode(new int[] { 486542302, 486542488, 486541041 });
                            if (posit != null)
                            {
                                double px = posit.GetLength(486543936) / 20.0;
                                double py = posit.GetLength(486541156) / 20.0;
                                if (!System.Double.IsNaN(py) && posit.Attributes[486541273] != null)
                                {
                                    // Attribute types other than the two handled here leave the
                                    // top edge unchanged.
                                    switch (posit.Attributes[486541273].Type)
                                    {
                                        case 3: // relative
                                            r[Edge.Top].max = py;
                                            break;
                                        case 1: // paragraph
                                            r[Edge.Top].min = py;
                                            break;
                                    }
                                }
                                if (!System.Double.IsNaN(px))
                                {
                                    r[Edge.Left].max = px;
                                }
                            }
                            break;
                    }
                }
                return r;
            }

            /// <summary>
            /// Casts the node's placement to a grid cell and its parent's child list to the grid
            /// model. A span of 1 returns null. A trailing part shifts every index by the grid's
            /// Offset. For example, Start 2, Span 3 and Offset 10 in a trailing part read items 12,
            /// 13 and 14. A leading part reads items 2, 3 and 4.
            /// </summary>
            private List<FormatElement> GetCellSlice(ContentNode content)
            {
                GridModel.GridCell fr = (GridModel.GridCell)content.Placement;
                GridModel f = (GridModel)content.Parent.Children;

                if (fr.Span == 1)
                {
                    return null;
                }

                int offset = fr.Part == PartKind.Trailing ? f.Offset : 0;

                List<FormatElement> spacing = new List<FormatElement>(fr.Span);
                for (int i = fr.Start; i < fr.Start + fr.Span; i++)
                {
                    spacing.Add((FormatElement)f.Items[i + offset]);
                }
                return spacing;
            }

            /// <summary>
            /// Returns null when the style has no LineSpacing key, which callers treat as having no
            /// bounds. Otherwise AtLeast sets the minimum and Exact the maximum. Any other rule
            /// returns an entry with neither set by this method.
            /// </summary>
            private BoundaryEntry GetDimensionRange(FormatElement element)
            {
                Style p5ft = element.Style;

                BoundaryEntry r = null;
                double l = Double.NaN;
                if (p5ft.ContainsKey<double>(Keys.LineSpacing))
                {
                    l = p5ft.Get<double>(Keys.LineSpacing);
                    r = new BoundaryEntry(Double.NaN);
                }
                if (r != null)
                {
                    switch (p5ft.Get<LineSpacingRule>(Keys.LineSpacingRule))
                    {
                        case LineSpacingRule.AtLeast:
                            r.min = l;
                            break;
                        case LineSpacingRule.Exact:
                            r.max = l;
                            break;
                    }
                }
                return r;
            }
            #endregion // footnotes/notes
            #region headers/footers

            /// <summary>
            /// Uses the first top-level child with local name id 296 as the background and loads
            /// one nested child with the same id into the first layer of defaultStyle. It then
            /// applies the background's colour attribute, sets the margin area to 0, turns clipping
            /// off and builds the frame. It returns null when there is no background. The shared
            /// builder is not reset here first.
            /// </summary>
            public override FrameStyle GetDocumentStyle()
            {

                Dalronia.Xml.XmlNode background = null;

                foreach (Dalronia.Xml.XmlNode node in DocumentElement.ChildNodes)
                {
                    if (node.Name.LocalName.Id == 296)
                    {
                        background = node;
                        break;
                    }
                }
                if (background == null)
                {
                    return null;
                }

                XmlNode inner = null;

                // There is no break in this loop, so when several nested children match, the last
                // one is loaded.
                foreach (XmlNode child in background.ChildNodes)
                {
                    if (child.Name.LocalName.Id == 296)
                    {
                        inner = child;
                    }
                }

                if (inner != null)
                {
                    defaultStyle[0].Load(inner, 0);
                }

                if (background.Attributes[486540057] != null)
                {
                    defaultStyle.SetColor(((ColorAttribute)background.Attributes[486540057]).Color, 1);
                }
                defaultStyle.SetArea(BoxArea.Margin, 0);
                defaultStyle[0].SetClip(ClipMode.None, 0);

                return defaultStyle.Create();
            }

            private FrameStyle GetBorderFrame(ContentNode content)
            {
                // Root nodes and detached nodes of kind -1 never get a frame. Any other node must
                // have a parent. A node under a Background parent gets a fill frame. Otherwise the
                // element's name id selects a colour frame (3038) or a shading frame (4207), and
                // every other id gets null.
                if (content.Kind != ContentKind.Root && content.Kind != (ContentKind)(-1))
                {
                    if (content.Parent.Kind == ContentKind.Background)
                    {
                        return CreateFillFrame(content);
                    }
                    else if (content.Node != null)
                    {
                        switch (content.Node.Name.Id)
                        {
                            case 3038:
                                return CreateColorFrame(content);

                            case 4207:
                                return CreateShadingFrame(content);
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Walks up from the content node itself to the nearest node whose element has name id
            /// 3354. Returns null when no ancestor matches.
            /// </summary>
            private static Style FindParagraphStyle(ContentNode content)
            {
                ContentNode current = content;
                for (; current != null && (current.Node == null || current.Node.Name.Id != 3354); current = current.Parent)
                {
                }

                if (current != null && current.Node != null)
                {
                    return ((FormatElement)current.Node).Style;
                }
                return null;
            }

            /// <summary>
            /// Resets the shared builder first, so nothing from an earlier frame leaks into the
            /// shading frame. Returns null when the nearest 3354 paragraph's style has no highlight
            /// colour.
            /// </summary>
            private FrameStyle CreateShadingFrame(ContentNode content)
            {
                Style p = FindParagraphStyle(content);

                defaultStyle.Reset();
                if (p.Get<ColorValue>(Keys.HighlightColor) != null)
                {
                    defaultStyle.SetColor(p.Get<ColorValue>(Keys.HighlightColor), 1);
                }
                else
                {
                    return null;
                }
                defaultStyle.SetArea(BoxArea.Margin, 0);

                return defaultStyle.Create();
            }

            /// <summary>
            /// Returns null when there is no fill colour. Unlike the shading frame, this path does
            /// not reset the builder before setting the colour.
            /// </summary>
            private FrameStyle CreateFillFrame(ContentNode content)
            {
                Style p = ((FormatElement)content.Node).Style;
                if (p.Get<ColorValue>(Keys.FillColor) != null)
                {
                    Dalronia.Drawing.Colors.ColorValue c = p.Get<ColorValue>(Keys.FillColor);
                    defaultStyle.SetColor(c, 1);
                    return defaultStyle.Create();
                }
                return null;
            }

            /// <summary>
            /// Unlike the fill and shading variants, this builds a frame without testing the colour
            /// first.
            /// </summary>
            private FrameStyle CreateColorFrame(ContentNode content)
            {
                defaultStyle.SetColor(((FormatElement)content.Node).Style.Get<ColorValue>(Keys.ParagraphColor), 1);

                return defaultStyle.Create();
            }

            /// <summary>
            /// Builds a detached element that is the root of its own new parse context, and wraps
            /// it in a content node of kind -1. GetBorderFrame therefore never gives that node a
            /// frame.
            /// </summary>
            private ContentNode CreateContentFromNode(SchemaNode schema)
            {
                ParseContext context = new ParseContext(null, new Log(), null);
                FormatElement element = new FormatElement(schema, null, context);
                context.Root = element;
                ContentNode content = new ContentNode(element, this, null, new List<ContentNode>(), (ContentKind)(-1), ContentState.Block);

                return content;
            }

            /// <summary>
            /// Removes every child with id 3685 except one in the last position, keeping the other
            /// children in their original order. Each removed element is stored in currentElement,
            /// so the last one removed wins. AppendSectionTemplate reads this field later. The
            /// child list is rebuilt only when something was removed.
            /// </summary>
            private void ReorderSectionElements(FormatElement body)
            {
                List<Dalronia.Xml.XmlNode> kept = new List<XmlNode>();
                foreach (FormatElement element in body.ChildNodes)
                {
                    if (element.Name.Id != 3685)
                    {
                        kept.Add(element);
                        continue;
                    }

                    // For example, with children [P, S1, P, S2], S1 is taken out and remembered,
                    // while S2 stays because it is last.
                    if (body.ChildNodes.IndexOf(element) == (body.ChildNodes.Count - 1))
                    {
                        kept.Add(element);
                        continue;
                    }

                    currentElement = element;
                } // each node

                if (kept.Count != body.ChildNodes.Count)
                {
                    body.ChildNodes.Clear();
                    foreach (Dalronia.Xml.XmlNode node in kept)
                    {
                        body.ChildNodes.Add(node);
                    }
                }
            }

            /// <summary>
            /// Stores in pageNumberNode the 3148 child of any 3685 child that has exactly one
            /// child. When several match, the last one in body order wins. AppendSectionTemplate
            /// uses this node in place of default margins.
            /// </summary>
            private void FindPageNumberNode(FormatElement body)
            {
                foreach (XmlNode section in body.ChildNodes)
                {
                    if (section.Name.Id == 3685)
                    {
                        if (section.ChildNodes.Count == 1)
                        {
                            foreach (XmlNode child in section.ChildNodes)
                            {
                                if (child.Name.Id == 3148)
                                {
                                    pageNumberNode = child;
                                }
                            }
                        }
                    }
                }
            }
            #endregion // headers/footers
            #region "hyper-specialized" stuff

            /// <summary>
            /// Formats each top-level child of the base result as a special section. Styles are
            /// applied to the whole tree only after all formatting is done.
            /// </summary>
            public override ContentNode CreateFormattedContent(ContentNode content)
            {
                ContentNode result = base.CreateFormattedContent(content);
                // process all the special column sections
                foreach (ContentNode child in result.Children)
                {
                    FormatNode(child, true);
                }

                ApplyStyleRecursive(result);

                return result;
            }
            /// <summary>
            /// If ReorderSectionElements saved an element and HasBothMarkersNode accepts it, that
            /// element is appended back to the body and nothing else is added. Otherwise, a
            /// non-empty body whose last child is neither id 3685 nor local name "sect" gets a
            /// generated section-properties element. An empty body gets nothing.
            /// </summary>
            void AppendSectionTemplate(FormatElement body)
            {
                if (currentElement != null && HasBothMarkersNode(currentElement))
                {
                    body.ChildNodes.Add(currentElement);
                    return;
                }
                if (body.ChildNodes.Count > 0)
                {
                    if (body.ChildNodes[body.ChildNodes.Count - 1].Name.Id != 3685 && body.ChildNodes[body.ChildNodes.Count - 1].Name.LocalName.ToString() != "sect")
                    {
                        // Each generated element is created with its parent already set, but it is
                        // still added to the child list explicitly below.
                        FormatElement fakeSectionProperties = new FormatElement(documentContext.SectionProperties, body, body.Context);
                        FormatElement pageSize = new FormatElement(documentContext.PageSize, fakeSectionProperties, body.Context);
                        pageSize.Attributes[documentContext.Width] = new NumberAttribute(720 * 17.0);
                        pageSize.Attributes[documentContext.Height] = new NumberAttribute(720 * 22.0);
                        FormatElement sectionSettings;
                        if (pageNumberNode != null)
                        {
                            // The existing page-number node is reused as-is. Its Parent is not
                            // reassigned here.
                            sectionSettings = (FormatElement)pageNumberNode;
                        }
                        else
                        {
                            sectionSettings = new FormatElement(documentContext.PageMargins, fakeSectionProperties, body.Context);
                            sectionSettings.Attributes[documentContext.MarginTop] = new NumberAttribute(720 * 2.0);
                            sectionSettings.Attributes[documentContext.MarginRight] = new NumberAttribute(720 * 2.0);
                            sectionSettings.Attributes[documentContext.MarginBottom] = new NumberAttribute(720 * 2.0);
                            sectionSettings.Attributes[documentContext.MarginLeft] = new NumberAttribute(720 * 2.0);
                            sectionSettings.Attributes[documentContext.HeaderDistance] = new NumberAttribute(720 * 1.0);
                            sectionSettings.Attributes[documentContext.FooterDistance] = new NumberAttribute(720 * 1.0);
                            sectionSettings.Attributes[documentContext.Gutter] = new NumberAttribute(0 * 1.0);
                        }

                        FormatElement colsSettings = new FormatElement(documentContext.Columns, fakeSectionProperties, body.Context);
                        colsSettings.Attributes[documentContext.ColumnSpace] = new NumberAttribute(720 * 1.0);
                        FormatElement colSettings = new FormatElement(documentContext.DocumentGrid, fakeSectionProperties, body.Context);
                        colSettings.Attributes[documentContext.LinePitch] = new NumberAttribute(360);

                        fakeSectionProperties.ChildNodes.Add(pageSize);
                        fakeSectionProperties.ChildNodes.Add(sectionSettings);
                        fakeSectionProperties.ChildNodes.Add(colsSettings);
                        fakeSectionProperties.ChildNodes.Add(colSettings);

                        // The generated element is appended only when the last child's name is not
                        // a BreakName. Otherwise it is built but never attached to the child list.
                        if (!(body.ChildNodes[body.ChildNodes.Count - 1].Name is BreakName))
                        {
                            body.ChildNodes.Add(fakeSectionProperties);
                        }
                    }
                }
            }
            #endregion // "hyper-specialized" stuff
            #region "Footnotes/Endnotes Positioning"
            /// <summary>
            /// Gathers bookmark ids from the body of every section, flushing deferred layout before
            /// each section, and drops duplicates. It then appends the matching note for each id to
            /// the last section's body in ascending id order. Nodes with id 1454 found three levels
            /// down in each attached note are mapped to the same bookmark id as their 1455
            /// counterpart, which links the two.
            /// </summary>
            private void LinkBookmarks()
            {
                ContentGroup f = Sections[Sections.Count - 1];
                ContentNode o = f.Parts[Names.Add("body")];
                List<int> ids = new List<int>();
                List<int> new_ids;
                foreach (ContentGroup doc in Sections)
                {
                    // Pending layout work is flushed before each section's ids are collected.
                    if (Layout.Mode == LayoutMode.Deferred)
                    {
                        Layout.Flush();
                    }
                    new_ids = CollectBookmarkIds(doc.Parts[Names.Add("body")]);
                    foreach (int i in new_ids)
                    {
                        if (!ids.Contains(i))
                        {
                            ids.Add(i);
                        }
                    }
                }

                if (ids.Count == 0)
                {
                    return;
                }
                // When any id is found, note 0 is included too. For example, ids {3, 1} become {0,
                // 1, 3}, and notes are attached in that order.
                if (!ids.Contains(0))
                {
                    ids.Add(0);
                }

                ids.Sort();
                foreach (int i in ids)
                {
                    if (Layout.Notes.ContainsKey(i))
                    {
                        o.Children.Add(Layout.Notes[i]);
                        Layout.Notes[i].Parent = o;

                        foreach (ContentNode p2 in Layout.Notes[i].Children)
                        {
                            if (p2.Children != null)
                            {
                                foreach (ContentNode p3 in p2.Children)
                                {
                                    if (p3.Children == null) continue;
                                    foreach (ContentNode p4 in p3.Children)
                                    {
                                        if (p4.Node != null && p4.Node.Name.Id == 1454)
                                        {
                                            annotationMap.Add(p4, bookmarkIds[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Does the same linking as the overload above, but for a single section. It attaches
            /// notes to that section's own body, does not remove duplicate ids and does not flush
            /// the layout.
            /// </summary>
            private void LinkBookmarks(ContentGroup section)
            {
                ContentNode o = section.Parts[Names.Add("body")];
                List<int> ids = CollectBookmarkIds(o);
                if (ids.Count == 0)
                {
                    return;
                }
                if (!ids.Contains(0))
                {
                    ids.Add(0);
                }

                ids.Sort();
                foreach (int i in ids)
                {
                    if (Layout.Notes.ContainsKey(i))
                    {
                        o.Children.Add(Layout.Notes[i]);
                        Layout.Notes[i].Parent = o;

                        foreach (ContentNode p2 in Layout.Notes[i].Children)
                        {
                            // Like the overload that walks all sections, this one skips
                            // null child lists.
                            if (p2.Children == null) continue;
                            foreach (ContentNode p3 in p2.Children)
                            {
                                if (p3.Children == null) continue;
                                foreach (ContentNode p4 in p3.Children)
                                {
                                    if (p4.Node != null && p4.Node.Name.Id == 1454)
                                    {
                                        annotationMap.Add(p4, bookmarkIds[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Looks exactly three levels below the body for nodes with id 1455. Each one's
            /// attribute 486541313 is truncated to an int. A new bookmark id from the layout is
            /// stored for it in bookmarkIds, and the node is mapped to that bookmark id. For
            /// example, an attribute of 5.0 gives id 5, and bookmarkIds[5] receives the next
            /// bookmark id. The returned list keeps the order in which nodes were found.
            /// </summary>
            private List<int> CollectBookmarkIds(ContentNode body)
            {
                List<int> ids = new List<int>();
                foreach (ContentNode p2 in body.Children)
                {
                    if (p2.Children != null)
                    {
                        foreach (ContentNode p3 in p2.Children)
                        {
                            if (p3.Children != null)
                            {
                                foreach (ContentNode p4 in p3.Children)
                                {
                                    if (p4.Node != null && p4.Node.Name.Id == 1455)
                                    {
                                        ids.Add((int)((Dalronia.Xml.Attributes.NumberAttribute)p4.Node.Attributes[486541313]).Number);
                                        bookmarkIds.Add(ids[ids.Count - 1], Layout.NextBookmarkId());

                                        annotationMap.Add(p4, bookmarkIds[ids[ids.Count - 1]]);
                                    }
                                }
                            }
                        }
                    }
                }

                return ids;
            }
            #endregion "Footnotes/Endnotes Positioning"

            #region Header/footer contents helpers
            /// <summary>
            /// Returns null with a null tag when there is no footer. Otherwise the tag is the
            /// attribute 486543736 string, or "default", followed by "-footer". All content built
            /// from the footer's children goes into one shared list. After each child is built, at
            /// most one not-yet-formatted entry is formatted. For example, if the first child adds
            /// two entries and the second adds none, both entries still get formatted, one per loop
            /// pass. Entries beyond the number of children stay unformatted. Styles are applied
            /// only after every child is built.
            /// </summary>
            private ContentNode CreateFooterContent(FormatElement footer, out Tag tag)
            {
                tag = null;
                if (footer != null)
                {
                    String v = (footer.Attributes[486543736] == null) ? "default" : ((Dalronia.Xml.Attributes.StringAttribute)footer.Attributes[486543736]).Value;


                    tag = Names.Add(v + "-footer");

                    List<ContentNode> children = new List<ContentNode>();
                    ContentNode result = new ContentNode(footer, this, null, children, (ContentKind)(-1), ContentState.Block);

                    int i = 0;
                    foreach (Dalronia.Xml.XmlNode child in footer.ChildNodes)
                    {
                        BuildContent(child, result, children, false);

                        if (i < children.Count)
                        {
                            FormatNode(children[i++], false);
                        }
                    }

                    ApplyStyleRecursive(result);

                    return result;
                }
                return null;
            }

            /// <summary>
            /// Works like CreateFooterContent but builds the header and gives it a tag ending in
            /// "-header". It applies the same rule of formatting at most one entry per child.
            /// </summary>
            private ContentNode CreateHeaderContent(FormatElement header, out Tag tag)
            {
                tag = null;
                if (header != null)
                {
                    String name = (header.Attributes[486543736] == null) ? "default" : ((Dalronia.Xml.Attributes.StringAttribute)header.Attributes[486543736]).Value;


                    tag = Names.Add(name + "-header");

                    List<ContentNode> children = new List<ContentNode>();
                    ContentNode result = new ContentNode(header, this, null, children, (ContentKind)(-1), ContentState.Block);

                    int i = 0;
                    foreach (Dalronia.Xml.XmlNode child in header.ChildNodes)
                    {
                        BuildContent(child, result, children, false);

                        if (i < children.Count)
                        {
                            FormatNode(children[i++], false);
                        }
                    }

                    ApplyStyleRecursive(result);

                    return result;
                }
                return null;
            }
            #endregion
        }
    }
}
