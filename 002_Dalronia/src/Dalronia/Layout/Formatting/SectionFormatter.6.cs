/*
 * Prepares content trees for layout. FormatContent handles elements whose source local-name code
 * is 3874: it adds a one-space filler when such an element has nothing to render, flattens its
 * children and queues numbering. On top-level calls it also records which page names are open and
 * files the body children under those names. FormatChildren and the header and footer builders run
 * FormatContent over each element they build, so the page tables, openPageIds and contentList
 * collect entries across calls in document order. MergeGroups and MergeRuns gather neighbouring
 * elements with matching properties into wrapper groups. The remaining methods turn package parts
 * and page-setup nodes into ContentPage geometry.
 */
namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using AttributeType = Dalronia.Xml.Attributes.AttributeType;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using TextNode = Dalronia.Charting.XmlText;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using EdgeValues = Dalronia.Formatting.EdgeValues;
    using Dalronia;
    using Dalronia.Charting;
    using Dalronia.Collections;
    using Dalronia.Formatting.Contents;
    using Dalronia.Formatting.Layout;
    using Dalronia.Numbering;
    using Dalronia.Packaging;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using System;
    using System.Collections.Generic;

    internal partial class SectionFormatter : ContentFormatter
    {
        #region

        /// <summary>
        /// Runs in three phases. First, a 3874 element is rewritten: filler, flattening, numbering
        /// and RightToLeft. Second, when nested is false, its children update the shared
        /// page-tracking tables. Third, any ContentElement held as the style node is formatted
        /// through FormatChildren, which calls back into this method, so this method recurses down
        /// the style-node chain.
        /// </summary>
        internal void FormatContent(ContentElement element, bool nested)
        {
            IXmlNode item = element.SourceNode;
            // Elements of any other name skip the first two phases and only reach the style-node
            // step at the end.
            if (item != null && item.Name.LocalName.Code == 3874)
            {
                // hasContent becomes true in three cases: a child with code 4654, which also stops
                // the scan; a placeholder child; or a closed-style child with a grandchild that
                // HasRenderableContent accepts. Only the 4654 case breaks the loop, so the other
                // cases keep scanning.
                bool hasContent = false;
                foreach (ContentElement child in element.Children3)
                {
                    if ((child.SourceNode != null) && (child.SourceNode.Name.LocalName.Code == 4654))
                    {
                        hasContent = true;
                        break;
                    }
                    if (child.Kind == ContentKind.Placeholder)
                    {
                        hasContent = true;
                    }
                    else if (child.Style.IsClosed && (child.Children3 != null))
                    {
                        foreach (ContentElement grandChild in child.Children3)
                        {
                            if (HasRenderableContent(grandChild))
                            {
                                hasContent = true;
                            }
                        }
                    }
                }

                // needsNumbering is set only when the node has a Level property and has neither
                // field children nor a nested row without text. If that Level is above 0, the node
                // is also made invisible, which suppresses the filler below. For example, Level 2
                // with no fields gives needsNumbering true and visible false. Level 0 keeps
                // visible true.
                bool needsNumbering = false;
                bool visible = true;

                if (((ElementNode)item).Properties.ContainsKey<int>(Keys.Level))
                {
                    // The nested-row case counts only when ExtractText gives null or an empty
                    // string. A nested row that has text still allows numbering.
                    if (!(HasFieldContent(element) || (HasNestedRow(element.SourceNode) && string.IsNullOrEmpty(ExtractText((ElementNode)element.SourceNode)))))
                    {
                        needsNumbering = true;
                    }

                    if (((ElementNode)item).Properties.Get<int>(Keys.Level) > 0)
                    {
                        if (needsNumbering)
                        {
                            visible = false;
                        }
                    }
                }

                // singleBreak is set when the parent has a node at the path {486544705, 486541772}
                // whose attribute 5856 is missing or string-typed, and exactly one of the parent's
                // children has the hash key 486543138. Zero such children, or two or more, leave
                // it false.
                bool singleBreak = false;
                if (item.Parent != null)
                {
                    if (((ElementNode)item.Parent).SelectSingleNode(new[] { 486544705, 486541772 }) != null)
                    {
                        if ((((ElementNode)item.Parent).SelectSingleNode(new[] { 486544705, 486541772 }).Attributes[5856] == null) ||
                            ((ElementNode)item.Parent).SelectSingleNode(new[] { 486544705, 486541772 }).Attributes[5856].Type == AttributeType.String)
                        {
                            int breakCount = 0;
                            // The foreach casts every child of the parent to ElementNode.
                            foreach (ElementNode sibling in item.Parent.Children)
                            {
                                if (sibling.Name.HashKey == 486543138)
                                {
                                    breakCount++;
                                }
                            }
                            if (breakCount == 1)
                            {
                                singleBreak = true;
                            }
                        }
                    }
                }
                // A filler is added only when no content was found, the node is visible and there
                // is no single break. It is an Inline group holding one space, appended to this
                // element's children so the empty element still produces a line.
                if (!hasContent && (visible && !singleBreak))
                {
                    ContentElement row = element;
                    ContentElement filler = new ContentElement(new ElementNode(StructureNames.Inline, item, item.Content), this, row, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);
                    // If the source has a 486543774 node under a 486543359 child, the filler takes
                    // that node's Properties object, so the space is styled like that node.
                    if ((((ElementNode)row.SourceNode).FindChild(486543359) != null)
                        && ((ElementNode)row.SourceNode).FindChild(486543359).FindChild(486543774) != null)
                    {
                        ((ElementNode)filler.SourceNode).Properties = ((ElementNode)row.SourceNode).FindChild(486543359).FindChild(486543774).Properties;
                    }
                    // The Filler attribute with value 1.0 marks this group as inserted, not
                    // authored.
                    filler.SourceNode.Attributes[AttributeNames.Filler] = new NumberAttribute(1.0);

                    // The text node holds a single ASCII space. It is parented to the filler, and
                    // the filler is parented to the row.
                    ContentElement text = new ContentElement(new TextNode(StructureNames.Text, filler.SourceNode, item.Content, " ", FormatDefaults.ScriptKind.Ascii), this, filler, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);
                    filler.Children3.Add(text);
                    row.Children3.Add(filler);
                }

                // Results go into a separate list first, so Children3 is not changed while
                // FlattenChildren is still enumerating it. The list is then copied back in order.
                List<ContentElement> contents = new List<ContentElement>();
                FlattenChildren(element, contents);
                element.Children3.Clear();
                foreach (ContentElement content in contents)
                {
                    element.Children3.Add(content);
                }

                // Numbering is registered with the shared fieldManager only while isEmitting is
                // set. In other passes the flag is computed but not acted on.
                if (needsNumbering && isEmitting)
                {
                    fieldManager.AddNumbering(item, element);
                }

                // Only the presence of the IsBreakable key is tested, so a stored false value
                // still sets RightToLeft.
                if (((ElementNode)item).Properties.ContainsKey<bool>(Keys.IsBreakable))
                {
                    element.RightToLeft = true;
                }
            }

            // The page-tracking phase reads and changes pageNamesById, openPageIds,
            // contentsByPageName and contentList. All of these persist across calls, so top-level
            // children must be formatted in document order.
            if (!nested && (item != null) && (item.Name.LocalName.Code == 3874))
            {
                int imageBodies = 0;
                ContentElement firstImageBody = null;
                foreach (ContentElement child in element.Children3)
                {
                    if (child.SourceNode != null && child.SourceNode.Name.LocalName.Code == 528)
                    {
                        // A 528 child opens the page id taken from attribute 486541879, truncated
                        // to int. The id is opened only on its first appearance. For example, if
                        // id 7 is opened, then closed by a 524, then met again in a 528, it is not
                        // reopened, because its name is already recorded.
                        int pageId = (int)((NumberAttribute)child.SourceNode.Attributes[486541879]).Number;
                        if (!(this.pageNamesById.ContainsKey(pageId)))
                        {
                            this.pageNamesById.Add(pageId, child.SourceNode.Attributes[486542801].ToString());
                            this.openPageIds.Add(pageId);
                        }
                    }

                    // Children whose LocalNameId is 2588 are added to contentList.
                    if (child.SourceNode != null && child.SourceNode.Name.LocalNameId == 2588)
                    {
                        this.contentList.Add(child);
                    }

                    // A 524 child closes the page id held in its attribute 486541879, so later
                    // 4254 children are no longer filed under that page's name.
                    if (child.SourceNode != null && child.SourceNode.Name.LocalName.Code == 524)
                    {
                        this.openPageIds.Remove((int)((NumberAttribute)child.SourceNode.Attributes[486541879]).Number);
                    }

                    // Each 4254 child is added to the list of every page name still open, and it
                    // lands in several lists when several pages are open. The Clip check sits
                    // inside this loop, so a child is marked Clipped only when at least one page
                    // is open.
                    if ((child.SourceNode != null) && (child.SourceNode.Name.LocalNameId == 4254))
                    {
                        foreach (int openId in this.openPageIds)
                        {
                            if (((ElementNode)child.SourceNode).Properties.Get<bool>(Keys.Clip))
                            {
                                child.Metrics = ContentMetrics.Clipped;
                            }
                            if (!this.contentsByPageName.ContainsKey(this.pageNamesById[openId]))
                            {
                                this.contentsByPageName.Add(this.pageNamesById[openId], new List<ContentElement>());
                            }
                            this.contentsByPageName[this.pageNamesById[openId]].Add(child);
                        }
                    }

                    // Counts the 4254 children that contain a 486544569 node and keeps the first
                    // one found.
                    if (((child.SourceNode != null) && (child.SourceNode.Name.LocalNameId == 4254)) && (((ElementNode)child.SourceNode).FindChild(486544569) != null))
                    {
                        imageBodies++;
                        if (firstImageBody == null)
                        {
                            firstImageBody = child;
                        }
                    }
                }
                // When exactly 91 such bodies are counted, the first child of the first body is
                // appended again to that body's children, so the same element instance appears
                // twice. firstImageBody cannot be null here because the count is above zero.
                if (imageBodies == 91)
                {
                    ContentElement repeated = null;
                    foreach (ContentElement bodyChild in firstImageBody.Children3)
                    {
                        repeated = bodyChild;
                        break;
                    }
                    if (repeated != null)
                    {
                        firstImageBody.Children3.Add(repeated);
                    }
                }
            }

            // The style node is cast directly to ContentElement. FormatChildren then formats that
            // element's children as top-level content.
            if (element.Style.Node != null)
            {
                ContentElement page = (ContentElement)element.Style.Node;
                FormatChildren(page);
            }
        }

        /// <summary>
        /// Styles the element first. Then, for each child, it runs FormatContent with nested false
        /// before ApplyNodeStyle, so the rewriting and page tracking happen before the child is
        /// styled.
        /// </summary>
        private void FormatChildren(ContentElement element)
        {
            ApplyNodeStyle(element);
            if (element.Children3 != null)
            {
                foreach (ContentElement child in element.Children3)
                {
                    FormatContent(child, false);
                    ApplyNodeStyle(child);
                }
            }
        }

        /// <summary>
        /// Decides in order. Images defer to ShouldPlaceImage. A 145 node is true if any child of
        /// any of its cells is renderable, checked recursively. A closed-style element with no
        /// style node is true, except that 627 and 5305 nodes need attribute 486544959 to be an
        /// expression. Everything else is false.
        /// </summary>
        private bool HasRenderableContent(ContentElement element)
        {
            if (element.Kind == ContentKind.Image)
            {
                return this.ShouldPlaceImage(element);
            }

            // A 145 node returns from this branch whatever its cells contain, so it never reaches
            // the closed-style test below.
            if ((element.SourceNode != null) && (element.SourceNode.Name.LocalNameId == 145))
            {
                foreach (ContentElement cell in element.Children3)
                {
                    foreach (ContentElement cellChild in cell.Children3)
                    {
                        if (HasRenderableContent(cellChild))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            if (element.Style.IsClosed && element.Style.Node == null)
            {
                // For 627 and 5305 nodes, a string-typed or missing 486544959 attribute counts as
                // not renderable. IsFieldNode treats the string-typed case as a field instead.
                if ((element.SourceNode.Name.LocalNameId == 627) || (element.SourceNode.Name.LocalNameId == 5305))
                {
                    if ((element.SourceNode.Attributes[486544959] != null) && (element.SourceNode.Attributes[486544959].Type == AttributeType.Expression))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the node is itself 3874 and has a 4095 child with a 4654 child of its
        /// own. Deeper nesting is not searched.
        /// </summary>
        private bool HasNestedRow(IXmlNode node)
        {
            if (node.Name.LocalNameId == 3874)
            {
                foreach (IXmlNode child in node.Children)
                {
                    if (child.Name.LocalNameId == 4095)
                    {
                        foreach (IXmlNode grandChild in child.Children)
                        {
                            if (grandChild.Name.LocalNameId == 4654)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the element's children to result, left to right. A 2588 child is replaced by its
        /// own flattened children at any depth, and is not added itself. A 4254 child first has its
        /// cells rewritten. A child whose SmallCaps property is true is left out, but its cells are
        /// still rewritten.
        /// </summary>
        private void FlattenChildren(ContentElement element, List<ContentElement> result)
        {
            foreach (ContentElement child in element.Children3)
            {
                if (child.SourceNode.Name.LocalNameId == 2588)
                {
                    this.FlattenChildren(child, result);
                }
                else
                {
                    // The cells of a 4254 child are rebuilt into a new list and copied back after
                    // the loop, because the loop is still enumerating Children3.
                    if ((child.SourceNode != null) && (child.SourceNode.Name.LocalName.Code == 4254))
                    {
                        ContentElement piece;
                        List<ContentElement> cells = new List<ContentElement>();
                        foreach (ContentElement cell in child.Children3)
                        {
                            if ((cell.SourceNode != null) && (cell.SourceNode.Name.LocalNameId == 4254))
                            {
                                // A nested 4254 cell is replaced by its own flattened children.
                                this.FlattenChildren(cell, cells);
                            }
                            else
                            {
                                // A cell's style-node subtree is formatted before the cell itself
                                // is placed.
                                if ((cell.Style != null) && (cell.Style.Node is ContentElement))
                                {
                                    this.FormatChildren((ContentElement)cell.Style.Node);
                                }
                                // A 5302 cell with more than one child node is split into one Text
                                // piece per child node. Each piece shares the cell's SourceNode,
                                // is parented to the 4254 element, and uses Data to hold the
                                // child's index. For example, three child nodes give pieces with
                                // Data 0, 1 and 2, and the original cell is dropped.
                                if (((cell.SourceNode != null) && (cell.SourceNode.Children.Count > 1)) && (cell.SourceNode.Name.LocalName.Code == 5302))
                                {
                                    foreach (IXmlNode part in cell.SourceNode.Children)
                                    {
                                        piece = new ContentElement(cell.SourceNode, this, child, new List<ContentElement>(), ContentKind.Text, ContentState.Closed);
                                        piece.Data = cell.SourceNode.Children.IndexOf(part);
                                        cells.Add(piece);
                                    }
                                    continue;
                                }
                                // A cell that is not split keeps its place, with Data 0 meaning it
                                // stands for its whole source node.
                                cell.Data = 0;
                                cells.Add(cell);
                            }
                        }
                        child.Children3.Clear();
                        foreach (ContentElement cell in cells)
                        {
                            child.Children3.Add(cell);
                        }
                    }
                    if (!((ElementNode)child.SourceNode).Properties.Get<bool>(Keys.SmallCaps))
                    {
                        result.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// A field node is a 627 node whose 486544959 attribute is string-typed. HasFieldNode
        /// checks only direct children, and HasFieldContent applies that check to the source of
        /// each child element.
        /// </summary>
        private bool IsFieldNode(IXmlNode node)
        {
            if ((node.Name.LocalNameId == 627) &&
                ((node.Attributes[486544959] != null)
                && (node.Attributes[486544959].Type == AttributeType.String)))
            {
                return true;
            }
            return false;
        }

        private bool HasFieldNode(IXmlNode node)
        {
            foreach (IXmlNode child in node.Children)
            {
                if (IsFieldNode(child))
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasFieldContent(ContentElement element)
        {
            foreach (ContentElement child in element.Children3)
            {
                if (this.HasFieldNode(child.SourceNode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each group, runs MergeRuns on every child, then joins consecutive 3874 children
        /// whose properties have the same bounds as the run's first member into an Open wrapper
        /// owned by groups.Owner. Any other child ends the run. For example, A and B with the same
        /// bounds followed by C give [wrapper(A, B), C].
        /// </summary>
        private void MergeGroups(ContentGroups groups)
        {
            foreach (ContentElement group in groups.Groups.Values)
            {
                List<ContentElement> list = new List<ContentElement>();
                ContentElement wrapper = new ContentElement(null, this, groups.Owner, new List<ContentElement>(), ContentKind.Group, ContentState.Open);
                ContentElement current = null;
                Style style = null;
                foreach (ContentElement child in group.Children3)
                {
                    this.MergeRuns(child);
                    // The name is read from the element itself through IXmlNode, not from its
                    // SourceNode.
                    if (child.SourceNode != null && ((IXmlNode)child).Name.LocalName.Code == 3874)
                    {
                        if (current != null)
                        {
                            // style stays the properties of the run's first member. Each new child
                            // is compared against that first member, not against the previous
                            // child.
                            if ((style != null) && (((ElementNode)child.SourceNode).Properties != null) && style.HasSameBounds(((ElementNode)child.SourceNode).Properties))
                            {
                                if (current.Kind == ContentKind.Group)
                                {
                                    child.SetParent(current);
                                }
                                else
                                {
                                    // The first match turns the single current element into a
                                    // wrapper. A fresh wrapper is made so the next run cannot
                                    // reuse this one.
                                    current.SetParent(wrapper);
                                    style = ((ElementNode)current.SourceNode).Properties;
                                    child.SetParent(wrapper);
                                    current = wrapper;
                                    wrapper = new ContentElement(null, this, groups.Owner, new List<ContentElement>(), ContentKind.Group, ContentState.Open);
                                }
                                continue;
                            }
                            list.Add(current);
                            current = child;
                            style = ((ElementNode)child.SourceNode).Properties;
                            continue;
                        }
                        style = ((ElementNode)child.SourceNode).Properties;
                        current = child;
                        continue;
                    }
                    if (current != null)
                    {
                        list.Add(current);
                        current = null;
                    }
                    list.Add(child);
                }
                // current can be null here, so null entries are skipped when the children are
                // re-attached to the group through SetParent.
                list.Add(current);
                group.Children3.Clear();
                foreach (ContentElement merged in list)
                {
                    if (merged != null)
                    {
                        merged.SetParent(group);
                    }
                }
            }
        }

        /// <summary>
        /// An element with no source only passes the call on to its children. A 3874 element has
        /// its children regrouped. Unlike MergeGroups, this compares HasSameBox, uses Closed
        /// wrappers parented to the element, and considers every child with a source node, not only
        /// 3874 ones. Any other element is recursed into.
        /// </summary>
        private void MergeRuns(ContentElement element)
        {
            if (element.SourceNode == null)
            {
                if (element.Children3 != null)
                {
                    foreach (ContentElement child in element.Children3)
                    {
                        this.MergeRuns(child);
                    }
                }
                return;
            }
            if (((IXmlNode)element).Name.LocalName.Code == 3874)
            {
                List<ContentElement> list = new List<ContentElement>();
                ContentElement wrapper = new ContentElement(null, this, element, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);
                ContentElement current = null;
                Style style = null;
                foreach (ContentElement child in element.Children3)
                {
                    // Children with no SourceNode never enter list, so they are not re-attached
                    // after Children3 is cleared.
                    if (child.SourceNode != null)
                    {
                        if (current != null)
                        {
                            if ((style != null) && (((ElementNode)child.SourceNode).Properties != null) && style.HasSameBox(((ElementNode)child.SourceNode).Properties))
                            {
                                // A child joins an existing group only if it is a wrapper built
                                // here, with no source node. An authored group with a source node
                                // is wrapped like any other element.
                                if ((current.Kind == ContentKind.Group) && (current.SourceNode == null))
                                {
                                    child.SetParent(current);
                                }
                                else
                                {
                                    current.SetParent(wrapper);
                                    style = ((ElementNode)current.SourceNode).Properties;
                                    child.SetParent(wrapper);
                                    current = wrapper;
                                    wrapper = new ContentElement(null, this, element, new List<ContentElement>(), ContentKind.Group, ContentState.Closed);
                                }
                            }
                            else
                            {
                                list.Add(current);
                                current = child;
                                style = ((ElementNode)child.SourceNode).Properties;
                            }
                        }
                        else
                        {
                            style = ((ElementNode)child.SourceNode).Properties;
                            current = child;
                        }
                    }
                }
                if (current != null)
                {
                    list.Add(current);
                }
                element.Children3.Clear();
                foreach (ContentElement merged in list)
                {
                    merged.SetParent(element);
                }
            }
            else if (element.Children3 != null)
            {
                foreach (ContentElement child in element.Children3)
                {
                    this.MergeRuns(child);
                }
            }
        }

        /// <summary>
        /// Returns null, with a null tag, when there is no header node. Otherwise the tag is the
        /// layout name plus "-header", defaulting to "default-header", and the key is read from
        /// attribute 285215287 for Document2.Relationships. Template bodies are built before the
        /// header part's bodies into the same contents list, under a Root element whose source is
        /// the header part. Each built element is then formatted as top-level and the root is
        /// styled.
        /// </summary>
        private ContentElement BuildHeader(IXmlNode headerNode, out Tag headerTag)
        {
            headerTag = null;

            if (headerNode != null)
            {
                string id = ((StringAttribute)headerNode.Attributes[285215287]).Value;
                string layout;
                if (headerNode.Attributes[486544959] != null)
                {
                    layout = ((StringAttribute)headerNode.Attributes[486544959]).Value;
                }
                else
                {
                    layout = "default";
                }
                headerTag = this.tagNames.Intern(layout + "-header");

                PackagePart part = Document2.Relationships[id].GetTargetPart();
                PackagePart template = this.FindTemplate(headerNode, layout);

                List<ContentElement> contents = new List<ContentElement>();

                ContentElement header = new ContentElement(part.XmlContent, this, null, contents, ContentKind.Root, ContentState.Closed);
                if (template != null)
                {
                    foreach (IXmlNode body in template.XmlContent.Children)
                    {
                        this.BuildTree(body, header, contents, false);
                    }
                }
                foreach (IXmlNode body in part.XmlContent.Children)
                {
                    this.BuildTree(body, header, contents, false);
                }

                foreach (ContentElement content in contents)
                {
                    this.FormatContent(content, false);
                }
                this.ApplyNodeStyle(header);
                return header;
            }
            return null;
        }

        /// <summary>
        /// No template is used when the node's parent is a section boundary. Otherwise the
        /// same-named node with a matching layout is looked for in the next section boundary found
        /// from this node.
        /// </summary>
        private PackagePart FindTemplate(IXmlNode node, string layout)
        {
            if (IsSectionBoundary(node.Parent))
            {
                return null;
            }

            IXmlNode section = this.FindNextSection(node);
            string id = this.FindTemplateName(section, layout, node.Name.LocalNameId);
            if (id != null)
            {
                return Document2.Relationships[id].GetTargetPart();
            }
            return null;
        }

        /// <summary>
        /// Checks only the section's direct children. It returns the 285215287 value of the first
        /// child that has the same name id and a string 486544959 attribute equal to layout, and
        /// returns null if there is none. A layout attribute that is not a StringAttribute never
        /// matches.
        /// </summary>
        private string FindTemplateName(IXmlNode section, string layout, int nameId)
        {
            foreach (IXmlNode node in section.Children)
            {
                if (node.Name.LocalNameId == nameId)
                {
                    StringAttribute attr = node.Attributes[486544959] as StringAttribute;
                    if (attr != null && attr.Value == layout)
                    {
                        string value = ((StringAttribute)node.Attributes[285215287]).Value;
                        return value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null node counts as a boundary. A node whose hash key is not 486543918 never does.
        /// Otherwise, a missing numeric 486543781 attribute or the values 16777215 and 16777214
        /// mean true. Any other value is true only when the node is the last child of a 486539776
        /// parent. For example, a value of 5 as the second-to-last child gives false.
        /// </summary>
        private bool IsSectionBoundary(IXmlNode node)
        {
            if (node == null)
            {
                return true;
            }

            if (node.Name.HashKey != 486543918)
            {
                return false;
            }
            NumberAttribute attribute = node.Attributes[486543781] as NumberAttribute;
            if (attribute == null)
            {
                return true;
            }
            if ((attribute.Number != 16777215.0) && (attribute.Number != 16777214.0))
            {
                IXmlNode parent = node.Parent;
                if ((parent.Name.HashKey == 486539776) && (parent.Children.IndexOf(node) == (parent.Children.Count - 1)))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests the node, then its following siblings, then each ancestor and the siblings after
        /// it, and returns the first node IsSectionBoundary accepts. Children are never descended
        /// into. The result is null once the walk runs past a node with no parent.
        /// </summary>
        private IXmlNode FindNextSection(IXmlNode node)
        {
            if (IsSectionBoundary(node))
            {
                return node;
            }
            IXmlNode parent = node.Parent;

            if (parent == null)
            {
                return null;
            }
            if ((parent.Children == null) || (parent.Children.Count == 0))
            {
                return null;
            }
            int index = parent.Children.IndexOf(node);
            // The range check requires at least one following sibling, so the last child goes
            // straight to its parent.
            if ((index >= 0) && (index <= (parent.Children.Count - 2)))
            {
                for (int i = index + 1; i < parent.Children.Count; i++)
                {
                    IXmlNode section = this.FindNextSection(parent.Children[i]);
                    if (section != null)
                    {
                        return section;
                    }
                }
            }
            return this.FindNextSection(parent);
        }

        /// <summary>
        /// Built like BuildHeader, with the tag suffix "-footer" but without a template part. Its
        /// contents are formatted top-level, then the root is styled.
        /// </summary>
        private ContentElement BuildFooter(IXmlNode footerNode, out Tag footerTag)
        {
            footerTag = null;

            if (footerNode != null)
            {
                string id = ((StringAttribute)footerNode.Attributes[285215287]).Value;
                string layout;
                if (footerNode.Attributes[486544959] != null)
                {
                    layout = ((StringAttribute)footerNode.Attributes[486544959]).Value;
                }
                else
                {
                    layout = "default";
                }
                footerTag = this.tagNames.Intern(layout + "-footer");

                PackagePart part = Document2.Relationships[id].GetTargetPart();
                List<ContentElement> contents = new List<ContentElement>();
                ContentElement footer = new ContentElement(part.XmlContent, this, null, contents, ContentKind.Root, ContentState.Closed);
                foreach (IXmlNode body in part.XmlContent.Children)
                {
                    this.BuildTree(body, footer, contents, false);
                }
                foreach (ContentElement content in contents)
                {
                    this.FormatContent(content, false);
                }
                this.ApplyNodeStyle(footer);
                return footer;
            }
            return null;
        }

        /// <summary>
        /// Reads the size node (4013) and body node (4010) from the page's source children, and
        /// notes whether a 4534 child is present. All lengths are divided by 20. When
        /// Tracker.RestartNumbering is true, the gutter moves from the side margins to the bottom
        /// margin.
        /// </summary>
        private ContentPage BuildPageLayout(ContentElement page, Tag headerTag, Tag footerTag, ContentElement header, ContentElement footer, bool? isRecto)
        {
            ElementNode sizeNode = null;
            ElementNode bodyNode = null;
            bool gutterOnOuterSide = false;
            foreach (IXmlNode child in page.SourceNode.Children)
            {
                switch (child.Name.LocalName.Code)
                {
                    case 4013:
                        sizeNode = (ElementNode)child;
                        break;

                    case 4010:
                        bodyNode = (ElementNode)child;
                        break;

                    case 4534:
                        gutterOnOuterSide = true;
                        break;
                }
            }
            EdgeValues pageBox = new EdgeValues(0.0, 0.0, sizeNode.GetLength(486545234) / 20.0, sizeNode.GetLength(486541687) / 20.0);
            EdgeValues margins;
            double gutter = bodyNode.GetLength(486541685) / 20.0;
            double bottomGutter = 0.0;
            if ((Tracker != null) && Tracker.RestartNumbering.GetValueOrDefault())
            {
                bottomGutter = gutter;
                gutter = 0.0;
            }
            if (double.IsNaN(gutter))
            {
                gutter = 0.0;
            }
            double topShift = 0.0;
            // A top length of exactly 1526 gives a shift of 2.0, added on recto pages and
            // subtracted on others. For example, 1526 / 20 = 76.3 becomes 78.3 on recto pages and
            // 74.3 on others.
            if (bodyNode.GetLength(486539882) == 1526.0)
            {
                topShift = 2.0;
            }
            // Recto pages put the 486543719 length first and the 486542254 length third, and other
            // pages swap them. A null isRecto counts as not recto. The gutter follows the
            // 486542254 side unless the 4534 flag moves it. For example, 1440, 1800 and a gutter
            // of 18 give 72 and 108 on recto pages, and 108 and 72 on others.
            if (isRecto == true)
            {
                margins = new EdgeValues(
                    bodyNode.GetLength(486543719) / 20.0 + (gutterOnOuterSide ? gutter : 0.0),
                    bodyNode.GetLength(486539882) / 20.0 + topShift,
                    bodyNode.GetLength(486542254) / 20.0 + (gutterOnOuterSide ? 0.0 : gutter),
                    bodyNode.GetLength(486544877) / 20.0 + bottomGutter);
            }
            else
            {
                margins = new EdgeValues(
                    bodyNode.GetLength(486542254) / 20.0 + (gutterOnOuterSide ? 0.0 : gutter),
                    bodyNode.GetLength(486539882) / 20.0 - topShift,
                    bodyNode.GetLength(486543719) / 20.0 + (gutterOnOuterSide ? gutter : 0.0),
                    bodyNode.GetLength(486544877) / 20.0 + bottomGutter);
            }

            TagMap<Tag, ContentSource> sources = new TagMap<Tag, ContentSource>();
            // The body source fills the area with zero edges, under the interned tag "body".
            ContentSource body = new ContentSource(this.tagNames.Intern("body"), new EdgeValues(0.0, 0.0, 0.0, 0.0), Edges.Fill);
            sources.Add(this.tagNames.Intern("body"), body);
            List<FlowMarker> flow = new List<FlowMarker>();
            if (headerTag != null)
            {
                // A header extent of NaN falls back to 35.4. The header region is skipped only
                // when a header exists, is an empty wrapper and has extent 0. Its last edge is the
                // extent minus the top margin, for example 36 - 72 = -36.
                double headerExtent = bodyNode.GetLength(486541733) / 20.0;
                if (double.IsNaN(headerExtent))
                {
                    headerExtent = 35.4;
                }
                if (header == null || !IsEmptyWrapper((ElementNode)header.SourceNode) || headerExtent != 0.0)
                {
                    ContentSource headerSource = new ContentSource(headerTag, new EdgeValues(0.0, 0.0, 0.0, -margins[Side.Top] + headerExtent), Edges.Top);
                    sources.Add(headerTag, headerSource);
                    flow.Add(new FlowMarker(headerTag, headerSource));
                }
            }
            if (footerTag != null)
            {
                // The footer uses the same fallback and skip rule as the header. Its offset is in
                // the second edge component: the extent minus the bottom margin.
                double footerExtent = bodyNode.GetLength(486541489) / 20.0;
                if (double.IsNaN(footerExtent))
                {
                    footerExtent = 35.4;
                }
                if (footer == null || !IsEmptyWrapper((ElementNode)footer.SourceNode) || footerExtent != 0.0)
                {
                    ContentSource footerSource = new ContentSource(footerTag, new EdgeValues(0.0, -margins[Side.Bottom] + footerExtent, 0.0, 0.0), Edges.Bottom);
                    sources.Add(footerTag, footerSource);
                    flow.Add(new FlowMarker(footerTag, footerSource));
                }
            }
            // The body marker is added after the header and footer markers, so it is last in the
            // flow.
            flow.Add(new FlowMarker(this.tagNames.Intern("body"), body));
            return new ContentPage(pageBox, margins, sources, flow) { PageElement = page };
        }

        /// <summary>
        /// Only 4737, 3046, 4305 and 2384 nodes can be skipped. They are skipped unless a child of
        /// the great-grandparent contains a 486544566 node. A null great-grandparent means skip.
        /// The parent and grandparent must exist, because they are dereferenced.
        /// </summary>
        private bool ShouldSkipNode(ContentElement element)
        {
            if ((((element.SourceNode.Name.LocalName.Code != 4737) && (element.SourceNode.Name.LocalName.Code != 3046)) && (element.SourceNode.Name.LocalName.Code != 4305)) && (element.SourceNode.Name.LocalName.Code != 2384))
            {
                return false;
            }
            if (element.SourceNode.Parent.Parent.Parent != null)
            {
                foreach (ElementNode node in element.SourceNode.Parent.Parent.Parent.Children)
                {
                    if (node.FindChild(486544566) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Starts with the node itself and moves up through its parents. It returns the first node
        /// whose hash key equals code, or null if the root is passed.
        /// </summary>
        private IXmlNode FindAncestor(IXmlNode node, int code)
        {
            while ((node != null) && (node.Name.HashKey != code))
            {
                node = node.Parent;
            }
            return node;
        }
        #endregion
    }
}
