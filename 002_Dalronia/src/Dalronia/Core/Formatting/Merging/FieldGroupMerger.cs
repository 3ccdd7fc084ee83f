/*
 * Fills grouped elements with rebuilt copies of the lines listed for their group. ExpandAll hands
 * each element to Expand. Expand acts only when the element's source node carries the schema's
 * group attribute and the groups dictionary maps that attribute's text to a non-null list. It
 * first drops the element's existing children with local-name id 628 whose items IsEmptyLine finds
 * all empty. It then builds a fresh row for each group line, copying its nodes and styles, and
 * places the rows ahead of the remaining children in the group's order. The element's own child
 * list is changed in place.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Components;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;

namespace Dalronia.Core.Formatting.Merging
{
    using MarkupSchema = Dalronia.Components.ComponentGroup;
    using XmlElementWrapper = Dalronia.Components.ElementNode;
    using ContentKind = Dalronia.Formatting.Contents.ContentKind;
    class FieldGroupMerger
    {
        /// <summary>
        /// The elements list itself is only read; all changes happen inside each element's child
        /// list.
        /// </summary>
        public static void ExpandAll(MarkupSchema schema, List<ContentElement> elements, 
            Dictionary<string, List<ContentElement>> groups)
        {
            foreach (ContentElement element in elements)
            {
                Expand(schema, element, groups);
            }
        }

        private static void Expand(MarkupSchema schema, ContentElement content,
            Dictionary<string, List<ContentElement>> groups)
        {
            List<ContentElement> tocLines = null;
            if (content.SourceNode.Attributes[schema.GroupAttribute] != null)
            {
                string key = (content.SourceNode.Attributes[schema.GroupAttribute]).ToString();
                // A missing key and a null list both leave the element untouched.
                if (!groups.ContainsKey(key) || groups[key] == null)
                {
                    return;
                }
                tocLines = groups[key];
            }
            else
            {
                return;
            }
            // Children2 must really be a List<ContentElement> or the cast throws; edits to this
            // list change the element itself.
            List<ContentElement> children = (List<ContentElement>)content.Children2;
            // Walks backwards so that RemoveAt does not shift indexes still to be visited. A line
            // with no children at all stays marked empty and is removed.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                ContentElement child = children[i];
                if (child.SourceNode.Name.LocalName.Id == 628)
                {
                    bool lineIsEmpty = true;
                    foreach (ContentElement item in child.Children2)
                    {
                        if (!IsEmptyLine(item))
                        {
                            lineIsEmpty = false;
                            break;
                        }
                    }
                    if (lineIsEmpty)
                    {
                        children.RemoveAt(i);
                    }
                }
            }

            // Each new row is inserted at index 0, so going from last to first keeps the group's
            // order. For lines A, B and C, inserting C, then B, then A gives A, B, C ahead of the
            // kept children. The rows are added after the removal pass, so they are never removed
            // themselves.
            for (int j = tocLines.Count - 1; j >= 0; j--)
            {
                XmlElementWrapper lineNode = new XmlElementWrapper(tocLines[j].SourceNode.Name, content.SourceNode, content.SourceNode.Content);
                ContentElement lineElement = new ContentElement(lineNode, 
                                                content.Tree, content, new List<ContentElement>(),
                                                ElementKind.Row, ContentKind.Block);
                // The cloned style is pointed at the new row node and has its Anchor tab-stop list
                // set to null before Resolve.
                lineNode.CurrentStyle = ((XmlElementWrapper)tocLines[j].SourceNode).CurrentStyle.Clone();
                lineNode.CurrentStyle.Element = lineNode;
                lineNode.CurrentStyle.Set<Dalronia.Document.Styling.TabStopList>(Dalronia.Document.Styling.Keys.Anchor, null);
                lineNode.CurrentStyle.Resolve();
                // When a group line has exactly three children, only its first child with name
                // hash 1381 is left out of the row; any later one with that hash is kept.
                bool frstWord = (tocLines[j].Children2.Count == 3);
                foreach (ContentElement contTocLine in tocLines[j].Children2)
                {
                    if (contTocLine.SourceNode.Name.HashKey == 1381 && frstWord == true)
                    {
                        frstWord = false;
                        continue;
                    }
                    XmlElementWrapper tocLineContent;
                    // Text nodes are recreated with their text and kind; any other node becomes a
                    // plain element with the same name.
                    if (contTocLine.SourceNode is TextNode)
                    {
                        tocLineContent = new TextNode(contTocLine.SourceNode.Name,
                                                                        lineNode, content.SourceNode.Content,
                                                                        ((TextNode)contTocLine.SourceNode).Text,
                                                                        ((TextNode)contTocLine.SourceNode).kind
                                                                        );
                    }
                    else
                    {
                        tocLineContent = new XmlElementWrapper(contTocLine.SourceNode.Name, lineNode, content.SourceNode.Content);
                    }
                    // The source node's own children are attached as they are, not recreated, so
                    // the group line and the new item hold the same child nodes.
                    foreach (XmlElementWrapper childNode in contTocLine.SourceNode.Children)
                    {
                        tocLineContent.Children.Add(childNode);
                    }
                    // The item's ContentElement starts with an empty child list; only the node
                    // tree below it carries the grandchildren.
                    ContentElement itemElement = new ContentElement(
                        tocLineContent, content.Tree,
                        lineElement, new List<ContentElement>(),
                        contTocLine.Kind, contTocLine.Options);
                    tocLineContent.CurrentStyle = ((XmlElementWrapper)contTocLine.SourceNode).CurrentStyle.Clone();
                    tocLineContent.CurrentStyle.Element = tocLineContent;
                    tocLineContent.CurrentStyle.Resolve();
                    lineNode.Children.Add(tocLineContent);
                    lineElement.Children2.Add(itemElement);
                }
                children.Insert(0, lineElement);
            }
        }

        /// <summary>
        /// An item is empty only if its local-name id is 1378 and every child has flags of 0 or
        /// exactly Option4. Items with any other name count as non-empty, and an item of that name
        /// with no children counts as empty. Every child must be a TextNode, since the foreach cast
        /// throws otherwise.
        /// </summary>
        private static bool IsEmptyLine(ContentElement line)
        {
            if (line.SourceNode.Name.LocalName.Id == 1378)
            {
                foreach (TextNode node in line.SourceNode.Children)
                {
                    if ((node.Flags != 0)
                        && (node.Flags != TextNode.TextFlags.Option4))
                    {
                        return false; // not empty
                    }
                }
                return true;
            }
            return false;
        }
    }
}
