/*
 * Merges runs of consecutive paragraphs that carry identical paragraph borders into one
 * wx:pBdrGroup element. Update walks the document's w:pPr/w:pBdr elements in document order and
 * skips any inside a style, table or sdt. A run grows while the next paragraph sibling owns the
 * next listed border and NodesMatch finds that border equal to the run's first. The group is then
 * built from a prefix-rewritten copy of the borders, clones of the paragraphs, and optional
 * margins and shading. NodesMatch and AttributesMatch compare elements recursively and consult the
 * rules table for names to pass over or to treat as mismatches.
 */
using System;
using System.Collections;
using System.Xml;

using Dalronia.BinaryData;



namespace Dalronia.WordML
{
    internal class BorderGroupConverter : XmlPartBase
    {
        // [ element_name, process_mode ]
        private Hashtable rules = new Hashtable();

        public BorderGroupConverter(ref XmlDocument xmlDocument)
        {
            document = xmlDocument;
            InitNamespaces();
        }

        /// <summary>
        /// This constructor reuses the given namespace manager instead of calling InitNamespaces,
        /// so that manager must already resolve the w and wx prefixes.
        /// </summary>
        public BorderGroupConverter(ref XmlDocument xmlDocument, XmlNamespaceManager manager)
        {
            document = xmlDocument;
            namespaceManager = manager;
        }

        /** normalize whole document */
        public virtual void Update()
        {

            XmlNodeList borderNodes = document.DocumentElement.SelectNodes(
                "//w:pPr/w:pBdr",
                namespaceManager);

            for (int index = 0; index < borderNodes.Count; index++)
            {
                XmlNode border = borderNodes[index];
                XmlNode last = border;

                int count = 1;

                // Borders under any ancestor named style, tbl or sdt are left unchanged; the check
                // compares local names only, so the prefix does not matter.
                XmlNodeList ancestors = border.SelectNodes("ancestor::*", namespaceManager);
                bool accept = true;
                foreach (XmlNode ancestor in ancestors)
                {
                    if (ancestor.LocalName == "style")
                    {
                        accept = false;
                        break;
                    }

                    if (ancestor.LocalName == "tbl")
                    {
                        accept = false;
                        break;
                    }

                    if (ancestor.LocalName == "sdt")
                    {
                        accept = false;
                        break;
                    }

                }

                if (accept == false)
                    continue;

                // Example: if borderNodes 0, 1 and 2 sit in three sibling paragraphs with matching
                // borders, the loop ends with count 3 and last at node 2. A paragraph without a
                // border between them breaks the chain, because its successor is not the next
                // listed border's paragraph.
                while (GetParagraph(last).NextSibling != null
                   && ((index + count) < borderNodes.Count)
                   && GetParagraph(last).NextSibling == GetParagraph(borderNodes[index + count])
                   && NodesMatch(border, borderNodes[index + count]))
                {
                    last = borderNodes[index + count];
                    count++;
                }

                {
                    XmlElement group = document.CreateElement(
                        "wx",
                        "pBdrGroup",
                        namespaceManager.LookupNamespace("wx"));
                    {
                        XmlElement borders = document.CreateElement(
                            "wx",
                            "borders",
                            namespaceManager.LookupNamespace("wx"));
                        {
                            String xml = border.InnerXml;

                            // Every occurrence of the text "w:" in the copied markup becomes
                            // "wx:", which moves child element and attribute names under the wx
                            // prefix.
                            xml = xml.Replace("w:", "wx:");

                            // The explicit xmlns:wx declaration binds the prefix on borders itself
                            // before its inner markup is parsed.
                            borders.SetAttribute("xmlns:wx", namespaceManager.LookupNamespace("wx"));
                            borders.InnerXml = xml;
                            {
                                // Each wx:sz attribute on the copied children adds a wx:bdrwidth
                                // attribute of 2.5 times its value on the same element; for
                                // example, sz "4" gives bdrwidth "10".
                                XmlNodeList sizes = borders.SelectNodes("*//@wx:sz", namespaceManager);
                                foreach (XmlAttribute size in sizes)
                                {
                                    double width = Convert.ToDouble(size.Value);
                                    width *= 2.5;
                                    size.OwnerElement.SetAttribute("bdrwidth", namespaceManager.LookupNamespace("wx"), width.ToString());
                                }
                            }

                            group.AppendChild(borders);
                        }



                        // The first paragraph is cloned but left in place, because the group later
                        // replaces it. The other paragraphs are cloned and then removed, so their
                        // content exists only inside the group.
                        for (int k = 0; k < count; k++)
                        {
                            group.AppendChild(GetParagraph(borderNodes[index + k]).CloneNode(true));

                            if (k > 0)
                            {
                                GetParagraph(borderNodes[index + k]).ParentNode.RemoveChild(GetParagraph(borderNodes[index + k]));
                            }
                        }

                        // Margin elements are copied from the pPr only when the group holds a
                        // single paragraph.
                        if (count == 1)
                        {
                            if (border.ParentNode.SelectSingleNode("wx:margin-right", namespaceManager) != null)
                            {
                                group.AppendChild(border.ParentNode.SelectSingleNode("wx:margin-right", namespaceManager).CloneNode(true));
                            }

                            if (border.ParentNode.SelectSingleNode("wx:margin-left", namespaceManager) != null)
                            {
                                group.AppendChild(border.ParentNode.SelectSingleNode("wx:margin-left", namespaceManager).CloneNode(true));
                            }
                        }

                        // Shading comes from the first paragraph's pPr only. Its fill attribute
                        // becomes wx:bgcolor, and other attributes keep their local names in the
                        // wx namespace.
                        XmlNode shading = border.ParentNode.SelectSingleNode(
                            "w:shd",
                            namespaceManager);

                        if (shading != null)
                        {
                            XmlElement shd = border.OwnerDocument.CreateElement(
                                "wx",
                                "shd",
                                namespaceManager.LookupNamespace("wx"));

                            foreach (XmlAttribute attribute in shading.Attributes)
                            {
                                if (attribute.LocalName == "fill")
                                {
                                    shd.SetAttribute(
                                        "bgcolor",
                                        namespaceManager.LookupNamespace("wx"),
                                        attribute.Value);
                                }
                                else
                                {
                                    shd.SetAttribute(
                                        attribute.LocalName,
                                        namespaceManager.LookupNamespace("wx"),
                                        attribute.Value);
                                }
                            }

                            group.AppendChild(shd);
                        }

                        // The group takes the first paragraph's place in its parent, since pBdr's
                        // parent is pPr and pPr's parent is the paragraph.
                        XmlNode parent = border.ParentNode;
                        parent.ParentNode.ParentNode.ReplaceChild(group, parent.ParentNode);

                        // Steps past the merged borders, whose paragraphs are now gone; with count
                        // 3 at index 0, the loop resumes at index 3.
                        index += count - 1;
                    }
                }
            }
        }

        private XmlNode GetParagraph(XmlNode last)
        {
            return last.ParentNode.ParentNode;
        }

        /// <summary>
        /// Two nodes are equal when their local names match, each side's attributes match the
        /// other's, and their child elements pair up in order. Children whose names appear in rules
        /// are passed over or end the match as a failure.
        /// </summary>
        private bool NodesMatch(XmlNode first, XmlNode second)
        {
            if (first.LocalName != second.LocalName)
            {
                return false;
            }

            if (!AttributesMatch(first, second))
            {
                return false;
            }

            if (!AttributesMatch(second, first))
            {
                return false;
            }

            // process children
            XmlNodeList firstChildren = first.SelectNodes("*", namespaceManager);
            XmlNodeList secondChildren = second.SelectNodes("*", namespaceManager);

            int i = 0;
            int j = 0;

            // i and j advance separately, so an ignored child on one side does not shift the
            // pairing on the other.
            while (i < firstChildren.Count)
            {
                if (j >= secondChildren.Count)
                {
                    return false;
                }

                if (rules.ContainsKey(firstChildren[i].LocalName))
                {
                    ElementMatchRule rule = (ElementMatchRule)rules[firstChildren[i].LocalName];
                    switch (rule)
                    {
                        case ElementMatchRule.Skip:
                            return false;
                        case ElementMatchRule.Ignore:
                            i++;
                            continue;
                    }
                }

                if (rules.ContainsKey(secondChildren[j].LocalName))
                {
                    switch ((ElementMatchRule)rules[secondChildren[j].LocalName])
                    {
                        case ElementMatchRule.Skip:
                            return false;
                        case ElementMatchRule.Ignore:
                            j++;
                            continue;
                    }
                }

                if (!NodesMatch(firstChildren[i], secondChildren[j]))
                {
                    return false;
                }

                i++;
                j++;
            }

            // Children left over on the second side are allowed only if each of them is ruled
            // Ignore; any other leftover makes the nodes differ.
            for (int k = j; k < secondChildren.Count; k++)
            {
                if (rules.ContainsKey(secondChildren[k].LocalName))
                {
                    if ((ElementMatchRule)rules[secondChildren[k].LocalName] != ElementMatchRule.Ignore)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// This check runs one way, and NodesMatch calls it in both directions. Every attribute of
        /// first that has no rule needs an attribute with the same qualified name and an equal
        /// value on second.
        /// </summary>
        private bool AttributesMatch(XmlNode first, XmlNode second)
        {
            foreach (XmlAttribute attribute in first.Attributes)
            {
                XmlAttribute other;
                // Rule lookups use the local name, while the counterpart attribute is found by
                // qualified name; any rule value other than Skip is passed over.
                if (rules.ContainsKey(attribute.LocalName))
                {
                    switch ((ElementMatchRule)rules[attribute.LocalName])
                    {
                        case ElementMatchRule.Ignore:
                            continue;

                        case ElementMatchRule.Skip:
                            return false;
                        default:
                            continue;
                    }
                }
                else if ((other = second.Attributes[attribute.Name]) != null)
                {
                    if (attribute.Value != other.Value)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }

            return true;
        }
    }
}
