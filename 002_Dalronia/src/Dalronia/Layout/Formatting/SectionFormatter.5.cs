/*
 * Rewrites and styles an XML element tree for layout. Adjacent elements are tested for joining by
 * comparing their property children recursively and checking the characters at the text boundary.
 * ReorderNotes, FindSeparator, FindContinuation, EnsureSpacingRun and MergeNoteContent inspect and
 * rewrite a body's children, passing nodes to each other through the fields pendingRun,
 * separatorNote and continuationNote. ApplyNodeStyle walks a ContentElement tree through Children3
 * and gives each node its style, drawing, margin intervals, attribute and flag through
 * StyleProperties; the drawings are built with the shared Layout builder. CollectNoteIds and the
 * two LinkBodies overloads number referenced content through Layout2, append it to a body and
 * record labels in labelsById and contentTexts. CreateHeader and CreateFooter build a styled
 * ContentElement from a reference node, with a tag named from the reference's type attribute.
 */
using System.Collections.Generic;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Numbering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using SkippedName = Dalronia.Components.ForwardingElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using Border2 = Dalronia.Xml.Styles.Style;
    using AttributeName = Dalronia.Xml.AttributeFactory;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using ElementDefinition = Dalronia.Xml.QualifiedName;
    internal partial class SectionFormatter : ContentFormatter
    {
        /// <summary>
        /// Returns true only when both elements pass HasOnlyPlainChildren, their property children
        /// match under ChildrenMatch, both text nodes can be reached by the key lookups, and
        /// neither the last character of the second element's text nor the first character of the
        /// first element's text is a space. For example, texts "ab" and "cd" give true, while "ab "
        /// with "cd" gives false.
        /// </summary>
        private bool CanJoinRuns(ElementNode first, ElementNode second)
        {
            if (!HasOnlyPlainChildren(first) || !HasOnlyPlainChildren(second))
            {
                return false;
            }

            if (!ChildrenMatch(first, second))
            {
                return false;
            }

            // Either lookup can return null, and then the pair is never joined.
            ElementNode lastText = second.FindDescendant(5302);
            ElementNode firstText = first.FindChildByKey(486544566);
            if (lastText == null || firstText == null)
            {
                return false;
            }

            // The nodes reached by key 1 are cast to XmlText below, so they must be text nodes.
            // Both texts must also be non-empty, because their first and last characters are
            // indexed directly.
            firstText = firstText.FindChildByKey(1);
            lastText = lastText.FindDescendant(1);

            if (lastText == null || firstText == null)
            {
                return false;
            }

            // The cast goes through object, so a node that is not an XmlText throws
            // InvalidCastException here instead of yielding false.
            if (((XmlText)(object)(lastText)).Text[((XmlText)(object)(lastText)).Text.Length - 1] != ' ' && ((XmlText)(object)(firstText)).Text[0] != ' ')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the property child of each element by the same key. When both are absent they
        /// match, and when only one is absent they do not. Otherwise they must have the same number
        /// of children, and each pair at the same position must pass NodesDiffer, so identical
        /// children in a different order count as a mismatch.
        /// </summary>
        private bool ChildrenMatch(ElementNode first, ElementNode second)
        {
            ElementNode firstProperties = first.FindChildByKey(486543774);
            ElementNode secondProperties = second.FindChildByKey(486543774);

            if (firstProperties == null)
            {
                return secondProperties == null;
            }

            if (secondProperties == null)
            {
                return false;
            }

            if (firstProperties.Children.Count != secondProperties.Children.Count)
            {
                return false;
            }

            for (int i = 0; i < firstProperties.Children.Count; i++)
            {
                if (NodesDiffer(firstProperties.Children[i], secondProperties.Children[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two nodes as trees, depth first. The name hash is checked first, then the child
        /// count, then every child pair in order, and only then the attributes. A difference deep
        /// in the children therefore returns before any attribute is looked at.
        /// </summary>
        private bool NodesDiffer(IXmlNode left, IXmlNode right)
        {
            if (left.Name.HashKey != right.Name.HashKey)
            {
                return true;
            }

            if (left.Children.Count != right.Children.Count)
            {
                return true;
            }

            for (int i = 0; i < left.Children.Count; i++)
            {
                if (NodesDiffer(left.Children[i], right.Children[i]))
                {
                    return true;
                }
            }

            if (left.Attributes.Count != right.Attributes.Count)
            {
                return true;
            }

            // The attribute counts are equal and every key on the left is looked up on the right,
            // so a true result here means the two key sets and all their values agree.
            foreach (KeyValuePair<AttributeName, IAttribute> attribute in left.Attributes)
            {
                // A null from the indexer is treated as a missing attribute and counts as a
                // difference.
                if (right.Attributes[attribute.Key] == null)
                {
                    return true;
                }
                else
                {
                    if (AttributesDiffer(attribute.Value, right.Attributes[attribute.Key]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The Type check comes first, so Equals only ever runs on two attributes of the same Type.
        /// </summary>
        private bool AttributesDiffer(IAttribute left, IAttribute right)
        {
            if (left.Type != right.Type)
            {
                return true;
            }

            return !left.Equals(right);
        }
        /// <summary>
        /// Accepts only children whose name keys are among the three listed and returns false at
        /// the first other key. An element with no children passes.
        /// </summary>
        private bool HasOnlyPlainChildren(ElementNode element)
        {
            foreach (IXmlNode child in element.Children)
            {
                switch (child.Name.Key)
                {
                    case 2928: continue;
                    case 4510: continue;
                    case 5302: continue;
                    default: return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Needs exactly one child, so zero or two children give false even if one of them has the
        /// key.
        /// </summary>
        private bool HasOnlyChildNamed(IXmlNode node)
        {
            return node.Children.Count == 1 && node.Children[0].Name.Key == 4095;
        }
        /// <summary>
        /// True only for an element whose single child has key 3874 and whose grandchild is itself
        /// the only child with key 4095. That child is cast to ElementNode, so a child of another
        /// node type would throw.
        /// </summary>
        private bool IsEmptyWrapper(ElementNode element)
        {
            if (element.Children.Count == 1 && element.Children[0].Name.Key == 3874)
            {
                ElementNode child = (ElementNode)(element.Children[0]);
                if (HasOnlyChildNamed(child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the root of each flow is passed in; ApplyNodeStyle reaches the descendants by
        /// recursion.
        /// </summary>
        private void StyleSection(ContentGroups groups)
        {
            foreach (ContentElement element in groups.Flows.Values)
            {
                ApplyNodeStyle(element);
            }
        }
        /// <summary>
        /// Sets up to five properties on a node and then recurses into its non-null Children3. A
        /// node without a SourceNode gets no style and no flag, but it still gets layout, spacing
        /// and attribute values.
        /// </summary>
        private void ApplyNodeStyle(ContentElement node)
        {
            if (node.SourceNode != null)
            {
                // SourceNode is cast to ElementNode, so a source of another type throws here.
                StyleProperties.SetStyle(node, ((ElementNode)node.SourceNode).Style);
            }

            // GetDrawing returns null for frames, for nodes of kind -1 and for unmatched keys, and
            // that null is passed to SetLayout as is.
            StyleProperties.SetLayout(node, GetDrawing(node));
            StyleProperties.SetSpacing(node, GetMarginRange(node));
            StyleProperties.SetAttribute(node, GetImageAttribute(node));

            // The flag is only ever set to true here; nodes without attribute 2073 are left
            // untouched.
            if (node.SourceNode != null && node.SourceNode.Attributes[2073] != null)
            {
                StyleProperties.SetFlag(node, true);
            }

            if (node.Children3 != null)
            {
                foreach (ContentElement child in node.Children3)
                {
                    if (child != null)
                    {
                        ApplyNodeStyle(child);
                    }
                }
            }
        }
        /// <summary>
        /// Returns attribute 486544959 only when the source node has key 627 and carries that
        /// attribute; every other node gets null. The cast through object throws if the attribute
        /// is not an AttributeValue.
        /// </summary>
        private AttributeValue GetImageAttribute(ContentElement node)
        {
            if (node.SourceNode != null && node.SourceNode.Name.Key == 627 && node.SourceNode.Attributes[486544959] != null)
            {
                return (AttributeValue)(object)node.SourceNode.Attributes[486544959];
            }
            return null;
        }
        /// <summary>
        /// Starts from the base class intervals and overrides only the sides chosen by the source
        /// element's TokenId. A node with no source element, or with any other TokenId, keeps the
        /// base values unchanged.
        /// </summary>
        internal override IMutableSideValues<Interval> GetMarginRange(ContentElement node)
        {
            IMutableSideValues<Interval> margins = base.GetMarginRange(node);

            ElementNode element = (ElementNode)node.SourceNode;
            if (element != null)
            {
                switch (element.TokenId)
                {
                    // Handles a table cell. When the cell spans several rows, the spans of those
                    // rows are added into extra and later written to the bottom side. When the
                    // cell spans one row, the enclosing element found below sets the top side, and
                    // extra stays NaN, so the bottom side keeps its base value.
                    case 5436:
                        {
                            bool hasMinimum = false;
                            double extra = double.NaN;
                            double ratio = double.NaN;
                            List<ElementNode> sectionNodes;
                            sectionNodes = GetSectionNodes(node);
                            if (sectionNodes != null)
                            {
                                // Both the min and the Value part of each row's span are added.
                                // extra stays NaN until the first non-NaN part appears, so rows
                                // without a Ratio add nothing. For example, if one row gives min
                                // 12 with a NaN Value and another gives Value 15 with a NaN min,
                                // extra becomes 27 and hasMinimum is true.
                                foreach (ElementNode sectionNode in sectionNodes)
                                {
                                    Interval span;
                                    span = ToSpan(sectionNode);
                                    if (span != null)
                                    {
                                        if (!double.IsNaN(span.min))
                                        {
                                            if (double.IsNaN(extra))
                                            {
                                                extra = 0;
                                            }
                                            hasMinimum = true;
                                            extra += span.min;
                                        }
                                        if (!double.IsNaN(span.Value))
                                        {
                                            if (double.IsNaN(extra))
                                            {
                                                extra = 0;
                                            }
                                            extra += span.Value;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Walks up Parent links to the first element whose local name id
                                // is 5633. If none is found, element ends as null and no margin is
                                // changed in this branch.
                                while (element != null && element.Name.LocalName.Id != 5633)
                                {
                                    element = (ElementNode)element.Parent;
                                }

                                if (element != null)
                                {
                                    Style style;
                                    style = element.Style;
                                    if (style.ContainsKey<double>(Keys.Ratio))
                                    {
                                        ratio = style.Get<double>(Keys.Ratio);
                                    }

                                    // The match uses exact double equality, so only a stored value
                                    // of exactly 51.35 is replaced.
                                    if (ratio.Equals(51.35))
                                    {
                                        ratio = 50d;
                                    }

                                    // AtLeast writes the ratio, or 0 when it is missing, as the
                                    // top minimum, and also writes it as the top Value when the
                                    // cell's list style is n509D. Exact writes only the top Value.
                                    // Any other mode leaves the top side as it is.
                                    switch (style.Get<PositionMode>(Keys.Orientation))
                                    {
                                        case PositionMode.AtLeast:
                                            margins[Side.Top].min = double.IsNaN(ratio) ? 0 : ratio;
                                            if (((ElementNode)node.SourceNode).Style.Get<CollapseMode>(Keys.ListStyle) == CollapseMode.n509D && !double.IsNaN(ratio))
                                            {
                                                margins[Side.Top].Value = ratio;
                                            }
                                            break;
                                        case PositionMode.Exact:
                                            if (!double.IsNaN(ratio))
                                            {
                                                margins[Side.Top].Value = ratio;
                                            }
                                            break;
                                    }
                                }
                            }

                            // This is reached only from the multi-row path. There ratio is still
                            // NaN, so it becomes 0 and the bottom side gets just extra, for
                            // example 27.
                            if (!double.IsNaN(extra))
                            {
                                ratio = double.IsNaN(ratio) ? 0 : ratio;
                                // The base bottom interval is replaced, not merged, so any bottom
                                // value from the base class is lost.
                                margins[Side.Bottom] = new Interval(double.NaN);

                                // A minimum is written when any spanned row gave a min and the
                                // list style is not n509D. Otherwise the total is written as a
                                // fixed Value.
                                if (hasMinimum && ((ElementNode)node.SourceNode).Style.Get<CollapseMode>(Keys.ListStyle) != CollapseMode.n509D)
                                {
                                    margins[Side.Bottom].min = ratio + extra;
                                }
                                else
                                {
                                    margins[Side.Bottom].Value = ratio + extra;
                                }
                            }
                        }
                        break;
                    // Always pins the right side to 145 and the top side to 0, whatever the base
                    // returned.
                    case 4693:
                        {
                            margins[Side.Right].Value = 145;
                            margins[Side.Top].Value = 0;
                        }
                        break;
                    case 6036:
                        {
                            // The properties element is reached through a fixed three-key path,
                            // and a missing path leaves the margins as the base returned them.
                            ElementNode properties = element.SelectSingleNode(new int[] { 486543138, 486543359, 486541553 });
                            if (properties != null)
                            {
                                // Lengths are divided by 20, so 240 becomes 12. NaN divided by 20
                                // stays NaN, which the checks below rely on to skip missing
                                // lengths.
                                double indent = properties.GetLength(486545234) / 20;
                                double spacing = properties.GetLength(486541687) / 20;

                                if (!double.IsNaN(spacing) && properties.Attributes[486541835] != null)
                                {
                                    // Type 3 writes the spacing as a fixed top Value and type 1 as
                                    // a top minimum. Other types set nothing.
                                    switch (properties.Attributes[486541835].Type)
                                    {
                                        case 3:
                                            margins[Side.Top].Value = spacing;
                                            break;
                                        case 1:
                                            margins[Side.Top].min = spacing;
                                            break;
                                    }
                                }

                                if (!double.IsNaN(indent))
                                {
                                    margins[Side.Left].Value = indent;
                                }
                            }
                        }
                        break;
                }
            }

            return margins;
        }
        /// <summary>
        /// Returns the row elements covered by a cell that spans more than one row, or null when it
        /// spans exactly one row. node.Data must be a TableCell and the parent's Children3 must be
        /// a TableContent, or the casts throw. For example, a body cell at Row 2 with RowSpan 3 and
        /// RowOffset 1 yields row elements 3, 4 and 5.
        /// </summary>
        private List<ElementNode> GetSectionNodes(ContentElement node)
        {
            TableContent.TableCell cell;
            cell = (TableContent.TableCell)node.Data;

            TableContent table;
            table = (TableContent)node.Parent3.Children3;

            if (cell.RowSpan == 1)
            {
                return null;
            }

            // A body cell counts its rows from the body's first row, so its row indices are offset
            // by the head rows before indexing the table's row nodes.
            int offset = (cell.Part == ContentLayout.Body) ? table.RowOffset : 0;

            // A RowSpan of 0 or less returns an empty list, not null, so the caller takes the
            // multi-row path and ends up changing nothing.
            List<ElementNode> nodes = new List<ElementNode>(cell.RowSpan);
            for (int i = cell.Row; i < cell.Row + cell.RowSpan; i++)
            {
                nodes.Add((ElementNode)table.RowElements[i + offset]);
            }
            return nodes;
        }
        /// <summary>
        /// Gives null when the row style has no Ratio. Otherwise AtLeast puts the ratio into min
        /// and Exact puts it into Value, while any other orientation returns an interval with
        /// neither part set from the ratio.
        /// </summary>
        private Interval ToSpan(ElementNode sectionNode)
        {
            Style style = sectionNode.Style;

            Interval span = null;
            double ratio = double.NaN;

            if (style.ContainsKey<double>(Keys.Ratio))
            {
                ratio = style.Get<double>(Keys.Ratio);
                span = new Interval(double.NaN);
            }

            if (span != null)
            {
                switch (style.Get<PositionMode>(Keys.Orientation))
                {
                    case PositionMode.AtLeast:
                        span.min = ratio;
                        break;
                    case PositionMode.Exact:
                        span.Value = ratio;
                        break;
                }
            }
            return span;
        }
        /// <summary>
        /// Builds the page-level drawing from the first child of the document element whose local
        /// name id is 365, and returns null when there is none. The inner content, a color
        /// attribute if present, the origin and the clip are all fed into Layout before Create.
        /// </summary>
        public override Border2 GetLayoutContent()
        {
            IXmlNode background = null;

            foreach (IXmlNode node in DocumentElement.Children)
            {
                if (node.Name.LocalName.Id == 365)
                {
                    background = node;
                    break;
                }
            }

            if (background == null)
            {
                return null;
            }

            IXmlNode content = null;
            foreach (IXmlNode child in background.Children)
            {
                // The loop has no break, so the last matching child wins here, while the outer
                // search above stops at the first match.
                if (child.Name.LocalName.Id == 365)
                {
                    content = child;
                }
            }

            if (content != null)
            {
                Layout[0].n419B(content, 0);
            }

            if (background.Attributes[486540204] != null)
            {
                // The attribute is cast to ColorAttribute through object, so an attribute of
                // another type throws here.
                Layout.SetColor(((Dalronia.Xml.Attributes.ColorAttribute)(object)(background.Attributes[486540204])).Color, 1);
            }

            Layout.SetOrigin(Region2.Margin, 0);
            Layout[0].SetClip(Region2.None, 0);

            return Layout.Create();
        }
        /// <summary>
        /// Chooses a drawing for a node. Frames and nodes of kind -1, the kind given to wrappers,
        /// headers and footers, get none. A child of a Placeholder gets an outline color drawing
        /// before its own key is looked at, so a 3874 node under a placeholder never gets a
        /// highlight drawing. Parent3 is read directly, so it must not be null once the kind checks
        /// pass.
        /// </summary>
        private Border2 GetDrawing(ContentElement node)
        {
            if (node.Kind == ContentKind.Frame || node.Kind == (ContentKind)(-1))
            {
                return null;
            }

            if (node.Parent3.Kind == ContentKind.Placeholder)
            {
                return CreateColorDrawing(node);
            }
            else if (node.SourceNode != null)
            {
                switch (node.SourceNode.Name.Key)
                {
                    case 3874:
                        return CreateHighlightDrawing(node);
                    case 5302:
                        return CreateFillDrawing(node);
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up Parent3 to the nearest node, itself included, whose source has key 4254 and
        /// returns that source's style. It returns null when no ancestor qualifies.
        /// </summary>
        private static Style FindStyleOwner(ContentElement element)
        {
            ContentElement owner = element;
            while (owner != null && (owner.SourceNode == null || owner.SourceNode.Name.Key != 4254))
            {
                owner = owner.Parent3;
            }

            if (owner != null && owner.SourceNode != null)
            {
                return ((ElementNode)owner.SourceNode).Style;
            }
            return null;
        }

        /// <summary>
        /// The style comes from FindStyleOwner and is used without a null check, so the node must
        /// have an ancestor with key 4254. Layout is reset before the color check, so a null return
        /// still leaves the builder cleared. Neither CreateColorDrawing nor CreateHighlightDrawing
        /// calls Reset.
        /// </summary>
        private Border2 CreateFillDrawing(ContentElement element)
        {
            Style style = FindStyleOwner(element);

            Layout.Reset();
            if (style.Get<ColorValue>(Keys.BorderColor) != null)
            {
                Layout.SetColor(style.Get<ColorValue>(Keys.BorderColor), 1);
            }
            else
            {
                return null;
            }

            Layout.SetOrigin(Region2.Margin, 0);
            return Layout.Create();
        }

        /// <summary>
        /// Returns null when no outline color is set, and in that case Layout is left untouched.
        /// </summary>
        private Border2 CreateColorDrawing(ContentElement node)
        {
            Style style = ((ElementNode)node.SourceNode).Style;

            if (style.Get<ColorValue>(Keys.OutlineColor) != null)
            {
                ColorValue color = style.Get<ColorValue>(Keys.OutlineColor);
                Layout.SetColor(color, 1);
                return Layout.Create();
            }
            return null;
        }

        /// <summary>
        /// Sets the fore color without checking it, so a style without one passes a null color to
        /// SetColor.
        /// </summary>
        private Border2 CreateHighlightDrawing(ContentElement element)
        {
            Layout.SetColor(((ElementNode)element.SourceNode).Style.Get<ColorValue>(Keys.ForeColor), 1);
            return Layout.Create();
        }

        /// <summary>
        /// Gives the definition its own one-element XmlTree and wraps that element in a closed
        /// ContentElement of kind -1. Because of that kind, GetDrawing returns no drawing for the
        /// wrapper.
        /// </summary>
        private ContentElement WrapNode(ElementDefinition definition)
        {
            XmlTree tree = new XmlTree(null, new Log(), null);
            ElementNode element = new ElementNode(definition, null, tree);
            tree.Element = element;

            ContentElement wrapper = new ContentElement(element, this, null, new List<ContentElement>(), (ContentKind)(-1), ContentState.Closed);
            return wrapper;
        }
        /// <summary>
        /// Rebuilds the body's children in a new order. Ordinary children are kept in place, while
        /// children that hold a note with key 4654, or that are such notes themselves, may be held
        /// back in deferred and reinserted later at a recorded position. position always equals the
        /// number of entries already in ordered, except after the final child is added.
        /// </summary>
        private void ReorderNotes(ElementNode body)
        {
            ElementNode note = null;
            int position = 0;
            bool hasPendingBreak = false;
            ElementNode pendingBreak = null;
            int shift = 0;

            List<KeyValuePair<ElementNode, int>> deferred = new List<KeyValuePair<ElementNode, int>>();
            List<IXmlNode> ordered = new List<IXmlNode>();

            // Each child is cast to ElementNode by the foreach, so a child of another node type
            // throws InvalidCastException.
            foreach (ElementNode child in body.Children)
            {
                note = null;

                if (child.Name.Key == 3874)
                {
                    // Looks two levels down, through a 4095 child, for a 4654 node. When there are
                    // several, the last one found is kept.
                    foreach (ElementNode inner in child.Children)
                    {
                        if (inner.Name.Key == 4095)
                        {
                            foreach (ElementNode candidate in inner.Children)
                            {
                                if (candidate.Name.Key == 4654)
                                {
                                    note = candidate;
                                }
                            }
                        }
                    }
                }

                if (child.Name.Key != 4654 && note == null)
                {
                    ordered.Add(child);
                    position++;
                }
                else
                {
                    // The final child is appended without advancing position. Every deferred entry
                    // therefore has a recorded index no larger than position, so it is inserted
                    // before this child and the child stays last.
                    if (body.Children.IndexOf(child) == body.Children.Count - 1)
                    {
                        ordered.Add(child);
                        continue;
                    }

                    if (HasBreakContent(child))
                    {
                        // The field pendingRun keeps the last note-holding child with break
                        // content, and EnsureSpacingRun and MergeNoteContent read it later.
                        pendingRun = child;
                    }

                    // The marker is read from the nested note when there is one, and otherwise
                    // from the child itself.
                    var marker = (note != null) ? (note.Attributes[486543781] as NumberAttribute) : (child.Attributes[486543781] as NumberAttribute);

                    if (marker == null || (marker.Number != 1.6777215e+07 && marker.Number != 1.6777214e+07))
                    {
                        if (note != null)
                        {
                            ordered.Add(child);
                            position++;
                        }
                        else if (HasBreakContent(child))
                        {
                            // A break held back earlier is released just before this child, and
                            // deferred is cleared because this child takes the place of the
                            // entries held so far.
                            if (hasPendingBreak)
                            {
                                ordered.Add(pendingBreak);
                                position++;
                                hasPendingBreak = false;
                                pendingBreak = null;
                            }
                            ordered.Add(child);
                            position++;
                            deferred.Clear();
                        }
                    }
                    else
                    {
                        // Children whose marker has one of the two listed values and which carry
                        // break content are held back at the current position. The first such
                        // child whose marker is the second value also becomes the pending break.
                        if ((HasBreakContent(child) && note == null) || HasBreakContent(note))
                        {
                            if (marker.Number == 1.6777214e+07 && !hasPendingBreak)
                            {
                                hasPendingBreak = true;
                                pendingBreak = child;
                            }
                            KeyValuePair<ElementNode, int> entry = new KeyValuePair<ElementNode, int>(child, position);
                            deferred.Add(entry);
                        }
                        else
                        {
                            // A marked child without break content moves the last deferred entry's
                            // position forward, so that entry is inserted after everything added
                            // since it was deferred.
                            if (deferred.Count > 0)
                            {
                                KeyValuePair<ElementNode, int> last = deferred[deferred.Count - 1];
                                ElementNode lastNode = last.Key;
                                deferred[deferred.Count - 1] = new KeyValuePair<ElementNode, int>(lastNode, position);
                            }
                        }
                    }
                }
            }

            // shift counts the insertions already made, so each entry still lands at its intended
            // place. For example, two entries recorded at position 1 go to indices 1 and 2 and
            // keep their original order.
            for (int i = 0; i < deferred.Count; i++)
            {
                ordered.Insert(deferred[i].Value + shift, deferred[i].Key);
                shift += 1;
            }

            deferred.Clear();
            if (ordered.Count != body.Children.Count)
            {
                body.Children.Clear();
                foreach (IXmlNode item in ordered)
                {
                    body.Children.Add(item);
                }
            }
        }
        /// <summary>
        /// Checks only direct children for the four break keys, and a null node yields false, which
        /// lets callers pass a missing note.
        /// </summary>
        private bool HasBreakContent(IXmlNode node)
        {
            if (node == null)
            {
                return false;
            }

            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.Key)
                {
                    case 2225: return true;
                    case 2228: return true;
                    case 2469: return true;
                    case 2474: return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores in separatorNote the 4010 grandchild of a 4654 child that has exactly one child,
        /// and the last such match in the body wins. The field is not cleared when nothing matches,
        /// so a value from an earlier body remains.
        /// </summary>
        private void FindSeparator(ElementNode body)
        {
            foreach (IXmlNode child in body.Children)
            {
                if (child.Name.Key == 4654)
                {
                    if (child.Children.Count == 1)
                    {
                        foreach (IXmlNode grandChild in child.Children)
                        {
                            if (grandChild.Name.Key == 4010)
                            {
                                separatorNote = grandChild;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores whatever the two-key path yields, null included, in continuationNote.
        /// </summary>
        private void FindContinuation(ElementNode body)
        {
            continuationNote = body.SelectSingleNode(new int[] {
                738202153, 486543918
            });
        }
        /// <summary>
        /// Formats each resolved child first and then styles the whole resolved tree in one
        /// recursive pass.
        /// </summary>
        public override ContentElement ResolveNode(ContentElement node)
        {
            ContentElement resolved = base.ResolveNode(node);

            foreach (ContentElement child in resolved.Children3)
            {
                FormatContent(child, true);
            }

            ApplyNodeStyle(resolved);
            return resolved;
        }

        /// <summary>
        /// Makes sure the body ends with section-level properties. A trailing 4654 child is merged
        /// with related content. Otherwise pendingRun is appended when IsTrailingFieldRun accepts
        /// it. Otherwise, when the last child is neither a 4654 node nor named "sect", a default
        /// properties element is built. An empty body gets nothing from the first and third
        /// branches.
        /// </summary>
        private void EnsureSpacingRun(ElementNode body)
        {
            if (body.Children.Count > 0 && body.Children[body.Children.Count - 1].Name.Key == 4654)
            {
                MergeNoteContent(body.Children[body.Children.Count - 1]);
            }
            else if (pendingRun != null && IsTrailingFieldRun(pendingRun))
            {
                body.Children.Add(pendingRun);
            }
            else if (body.Children.Count > 0 && body.Children[body.Children.Count - 1].Name.Key != 4654 && body.Children[body.Children.Count - 1].Name.LocalName.ToString() != "sect")
            {
                ElementNode sectionProperties = new ElementNode(StructureNames.SectionPropertiesElement, body, body.Tree);
                ElementNode pageSize = new ElementNode(StructureNames.PageSizeElement, sectionProperties, body.Tree);
                pageSize.Attributes[StructureNames.PageWidthAttribute] = new NumberAttribute(12240);
                pageSize.Attributes[StructureNames.PageHeightAttribute] = new NumberAttribute(15840);

                ElementNode pageMargins;
                // The element stored by FindSeparator is used in place of the default margins
                // element built below.
                if (separatorNote != null)
                {
                    pageMargins = (ElementNode)separatorNote;
                }
                else
                {
                    pageMargins = new ElementNode(StructureNames.PageMarginsElement, sectionProperties, body.Tree);
                    pageMargins.Attributes[StructureNames.MarginTopAttribute] = new NumberAttribute(1440);
                    pageMargins.Attributes[StructureNames.MarginRightAttribute] = new NumberAttribute(1440);
                    pageMargins.Attributes[StructureNames.MarginBottomAttribute] = new NumberAttribute(1440);
                    pageMargins.Attributes[StructureNames.MarginLeftAttribute] = new NumberAttribute(1440);
                    pageMargins.Attributes[StructureNames.HeaderDistanceAttribute] = new NumberAttribute(720);
                    pageMargins.Attributes[StructureNames.FooterDistanceAttribute] = new NumberAttribute(720);
                    pageMargins.Attributes[StructureNames.GutterAttribute] = new NumberAttribute(0);
                }

                ElementNode columns = new ElementNode(StructureNames.ColumnsElement, sectionProperties, body.Tree);
                columns.Attributes[StructureNames.ColumnSpaceAttribute] = new NumberAttribute(720);

                ElementNode grid = new ElementNode(StructureNames.DocumentGridElement, sectionProperties, body.Tree);
                grid.Attributes[StructureNames.LinePitchAttribute] = new NumberAttribute(360);

                sectionProperties.Children.Add(pageSize);
                sectionProperties.Children.Add(pageMargins);
                sectionProperties.Children.Add(columns);
                sectionProperties.Children.Add(grid);

                // The properties element is always built in this branch, but it is appended only
                // when the last child's name is not a SkippedName.
                if (!(body.Children[body.Children.Count - 1].Name is SkippedName))
                {
                    body.Children.Add(sectionProperties);
                }
            }
        }

        /// <summary>
        /// Adds two kinds of children to the target. First come children of pendingRun whose name
        /// the target lacks, taken only when the target has no break content. Then come matching
        /// children of the next section whose type, "default" when the attribute is missing, is not
        /// yet on a same-named child of the target. All additions are appended after both scans, so
        /// each scan compares only against the target's original children.
        /// </summary>
        private void MergeNoteContent(IXmlNode target)
        {
            List<IXmlNode> additions = new List<IXmlNode>();

            if (pendingRun != null && !HasBreakContent(target))
            {
                foreach (IXmlNode source in pendingRun.Children)
                {
                    bool found = false;
                    foreach (IXmlNode existing in target.Children)
                    {
                        if (source.Name == existing.Name)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        additions.Add(source);
                    }
                }
            }

            if (!IsSectionBoundary(target))
            {
                IXmlNode nextSection = FindNextSection(target);
                if (nextSection != null)
                {
                    foreach (IXmlNode reference in nextSection.Children)
                    {
                        bool found = false;
                        // Children of the next section that fail this name test are marked found
                        // and are never copied.
                        if (reference.Name.HashKey == 486541738 || reference.Name.HashKey == 486541738)
                        {
                            StringAttribute attribute = reference.Attributes[486544959] as StringAttribute;
                            string type = (attribute == null) ? "default" : attribute.Value;

                            foreach (IXmlNode existing in target.Children)
                            {
                                if (reference.Name == existing.Name)
                                {
                                    StringAttribute existingAttribute = existing.Attributes[486544959] as StringAttribute;
                                    string existingType = (existingAttribute == null) ? "default" : existingAttribute.Value;

                                    if (existingType == type)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            found = true;
                        }

                        if (!found)
                        {
                            additions.Add(reference);
                        }
                    }
                }
            }

            foreach (IXmlNode addition in additions)
            {
                target.Children.Add(addition);
            }
        }
        /// <summary>
        /// Collects the distinct note ids from every section body in first-seen order, adds id 0,
        /// sorts them, and appends each id's content from Layout2.Contents to the last section's
        /// body. For example, sections yielding [3,1] and [1,2] give [3,1,2], then [0,1,2,3]. Id 0
        /// is appended only if Contents has it.
        /// </summary>
        private void LinkBodies()
        {
            if (Sections.Count == 0)
            {
                return;
            }

            ContentGroups lastGroup = Sections[Sections.Count - 1];

            ContentElement body = lastGroup.Flows[tagNames.Intern("body")];

            List<int> ids = new List<int>();

            foreach (ContentGroups group in Sections)
            {
                // In EachSect mode, Reset is called once per section before that section's note ids
                // are gathered.
                if (Layout2.Mode == ModeKind.EachSect)
                {
                    Layout2.Reset();
                }

                // CollectNoteIds also assigns labels through Layout2.NextNumber, so labels are
                // handed out in section order, after any Reset done for the section above.
                List<int> groupIds = CollectNoteIds(group.Flows[tagNames.Intern("body")]);

                foreach (int id in groupIds)
                {
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }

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
                if (Layout2.Contents.ContainsKey(i))
                {
                    body.Children3.Add(Layout2.Contents[i]);
                    // Parent3 is repointed so that the appended content belongs to the last
                    // section's body.
                    Layout2.Contents[i].Parent3 = body;

                    foreach (ContentElement block in Layout2.Contents[i].Children3)
                    {
                        if (block.Children3 != null)
                        {
                            foreach (ContentElement line in block.Children3)
                            {
                                if (line.Children3 != null)
                                {
                                    // Items with key 1829 inside the appended content are
                                    // registered in contentTexts under the label that
                                    // CollectNoteIds stored for this id.
                                    foreach (ContentElement item in line.Children3)
                                    {
                                        if (item.SourceNode.Name.Key == 1829)
                                        {
                                            contentTexts.Add(item, labelsById[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does the same linking for one group, appending content to that group's own body and
        /// never calling Reset. Here every block and line must have non-null Children3, because
        /// they are iterated without checks.
        /// </summary>
        private void LinkBodies(ContentGroups groups)
        {
            ContentElement body = groups.Flows[tagNames.Intern("body")];
            List<int> ids = CollectNoteIds(body);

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
                if (Layout2.Contents.ContainsKey(i))
                {
                    body.Children3.Add(Layout2.Contents[i]);
                    Layout2.Contents[i].Parent3 = body;

                    foreach (ContentElement block in Layout2.Contents[i].Children3)
                    {
                        foreach (ContentElement line in block.Children3)
                        {
                            foreach (ContentElement item in line.Children3)
                            {
                                if (item.SourceNode.Name.Key == 1829)
                                {
                                    contentTexts.Add(item, labelsById[i]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks three levels (block, line, item) and returns the ids of items whose source has key
        /// 1830, in the order met, repeats included. Each hit takes the next number from Layout2 as
        /// its label, stored both by id in labelsById and by item in contentTexts.
        /// </summary>
        private List<int> CollectNoteIds(ContentElement body)
        {
            List<int> ids = new List<int>();

            foreach (ContentElement block in body.Children3)
            {
                if (block.Children3 != null)
                {
                    foreach (ContentElement line in block.Children3)
                    {
                        if (line.Children3 != null)
                        {
                            foreach (ContentElement item in line.Children3)
                            {
                                if (item.SourceNode != null && item.SourceNode.Name.Key == 1830)
                                {
                                    // The numeric attribute is truncated toward zero by the int
                                    // cast, so 3.7 becomes 3.
                                    ids.Add((int)((NumberAttribute)(object)item.SourceNode.Attributes[486541879]).Number);
                                    labelsById.Add(ids[ids.Count - 1], Layout2.NextNumber());

                                    contentTexts.Add(item, labelsById[ids[ids.Count - 1]]);
                                }
                            }
                        }
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// Returns null with a null tag when there is no reference. Otherwise the tag is the type
        /// attribute, or "default", followed by "-footer", so a type "first" gives "first-footer".
        /// </summary>
        private ContentElement CreateFooter(ElementNode reference, out Tag tag)
        {
            tag = null;
            if (reference != null)
            {
                string type = reference.Attributes[486544959] == null ? "default" : ((StringAttribute)(object)reference.Attributes[486544959]).Value;
                tag = tagNames.Intern(type + "-footer");

                List<ContentElement> children = new List<ContentElement>();
                ContentElement footer = new ContentElement(reference, this, null, children, (ContentKind)(-1), ContentState.Closed);

                int i = 0;
                foreach (IXmlNode child in reference.Children)
                {
                    // After each source child is built, at most one new entry is formatted. If
                    // BuildTree adds several entries for one child, the extra ones are formatted
                    // in later iterations, and any left over after the last child stay
                    // unformatted.
                    BuildTree(child, footer, children, false);
                    if (i < children.Count)
                    {
                        FormatContent(children[i++], false);
                    }
                }

                // Styling runs after every child has been built, so the recursive pass covers the
                // whole footer tree. Its kind of -1 gives the footer itself no drawing.
                ApplyNodeStyle(footer);
                return footer;
            }
            return null;
        }

        /// <summary>
        /// Builds a header the same way as CreateFooter, using the tag suffix "-header" and the
        /// same "default" fallback for a missing type attribute.
        /// </summary>
        private ContentElement CreateHeader(ElementNode reference, out Tag tag)
        {
            tag = null;
            if (reference != null)
            {
                string type = reference.Attributes[486544959] == null ? "default" : ((StringAttribute)(object)reference.Attributes[486544959]).Value;
                tag = tagNames.Intern(type + "-header");

                List<ContentElement> children = new List<ContentElement>();
                ContentElement header = new ContentElement(reference, this, null, children, (ContentKind)(-1), ContentState.Closed);

                int i = 0;
                foreach (IXmlNode child in reference.Children)
                {
                    BuildTree(child, header, children, false);
                    if (i < children.Count)
                    {
                        FormatContent(children[i++], false);
                    }
                }

                ApplyNodeStyle(header);
                return header;
            }
            return null;
        }
    }
}
