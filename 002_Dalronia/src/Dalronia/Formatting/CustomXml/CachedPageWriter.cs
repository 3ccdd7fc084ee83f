/*
 * Fills a bound content element from custom XML data. Process walks the element's children in
 * order: one kind of child (ReadProperties) records the binding and a mode, and another
 * (ApplyContent) fetches the bound value from the CustomXmlReader and writes it into the element.
 * The binding is kept in fields (mode, hasXPath, xPath, ID, namespaceManager), so the properties
 * child must come before the content child, and values left by an earlier call stay on the
 * instance for the next one. In the text modes the fetched string replaces the first text node and
 * empty siblings are pruned. In the image mode a Base64 value is stored in node.Content.Attributes
 * under a key, and the target element is pointed at that key.
 */
namespace Dalronia.Formatting.CustomXml
{
	using IAttribute = Dalronia.Xml.IAttribute;
	using NameTable = System.Xml.NameTable;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using DocumentFormat = Dalronia.Components.ComponentGroup;
    using Dalronia.Charting;
    using Dalronia.Layout.Formatting;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using XmlText = Dalronia.Charting.XmlText;
    using ElementNode = Dalronia.Numbering.StyledElement;
    internal class CachedPageWriter
    {
        private Dictionary<string, Stream> streams;
        private DocumentFormat format;
        private CustomXmlReader reader;
        /// <summary>
        /// Holds 0 until ReadProperties sets 1, 2 or 3, matching the State constants; ApplyContent
        /// treats 0 and 1 as text, 2 as image, and leaves the node untouched for any other value.
        /// </summary>
        private int mode;
        /// <summary>
        /// True only when the latest binding child carries the XPath attribute; ID and
        /// namespaceManager keep their earlier values when their attributes are missing.
        /// </summary>
        private bool hasXPath;
        private string xPath;
        private XmlNamespaceManager namespaceManager;
        private string ID;
        public Dictionary<string, Stream> Streams
        {
            get
            {
                return this.streams;
            }
            set
            {
                this.streams = value;
            }
        }
        public CachedPageWriter(CustomXmlReader reader, DocumentFormat format)
        {
            this.mode = 0;
            this.reader = reader;
            this.format = format;
        }
        /// <summary>
        /// Children are handled in document order, and children with any other name id are skipped.
        /// </summary>
        public void Process(IXmlNode root)
        {
            foreach (IXmlNode child in root.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 4638:
                        this.ReadProperties(child);
                        break;

                    case 4636:
                        this.ApplyContent(child);
                        break;
                }
            }
        }
        // The Word layout's names for Process: a content control (SectionFormatter.2) and a cell group
        // (SectionFormatter.7) are filled alike (the twin XmlImageExtractor.ProcessImageNodes is called at both).
        public void Write(IXmlNode root) { Process(root); }
        public void Apply(IXmlNode root) { Process(root); }
        /// <summary>
        /// Each recognised mode child overwrites the previous mode, so when several appear the last
        /// one wins.
        /// </summary>
        private void ReadProperties(IXmlNode node)
        {
            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 5454:
                        this.mode = 1;
                        break;

                    case 4026:
                        this.mode = 2;
                        break;

                    case 1363:
                        this.mode = 3;
                        break;

                    case 1303:
                    {
                        // Reset at each binding child: a binding without the XPath attribute
                        // switches data fetching off, even if an earlier binding had set it.
                        this.hasXPath = true;
                        if (child.Attributes[486545347] != null)
                        {
                            this.xPath = child.Attributes[486545347].ToString();
                        }
                        else
                        {
                            this.hasXPath = false;
                        }
                        if (child.Attributes[486544414] != null)
                        {
                            this.ID = child.Attributes[486544414].ToString();
                        }
                        // The prefix-mapping attribute is a whitespace-separated list of
                        // xmlns:prefix='uri' entries; a new manager replaces any earlier one.
                        IAttribute prefixMappings = child.Attributes[486543371];
                        if (prefixMappings != null)
                        {
                            this.namespaceManager = new XmlNamespaceManager(new NameTable());
                            // The whole string must match, so one malformed entry, or an
                            // unprefixed xmlns='...', leaves the new manager empty; the prefix and
                            // uri groups keep one capture per repetition in the same order, which
                            // lets index i pair them.
                            Match match = Regex.Match(prefixMappings.ToString(), @"^(xmlns(?<prefix>:[a-zA-Z0-9]+)='(?<uri>[^']+)'\s*)+$");
                            if (match.Success)
                            {
                                for (int i = 0; i < match.Groups["prefix"].Captures.Count; i++)
                                {
                                    // Substring(1) drops the leading colon that the prefix group
                                    // captured: "xmlns:ns0='urn:a' xmlns:ns1='urn:b'" adds ns0 for
                                    // urn:a and ns1 for urn:b.
                                    this.namespaceManager.AddNamespace(match.Groups["prefix"].Captures[i].Value.Substring(1), match.Groups["uri"].Captures[i].Value);
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }
        private void ApplyContent(IXmlNode node)
        {
            // Without a non-empty XPath nothing is fetched and the node stays as it is, whatever
            // the mode.
            if (this.hasXPath && (this.xPath != ""))
            {
                string data = this.reader.GetData(this.xPath, this.ID, this.namespaceManager);
                if (data != null)
                {
                    // Only CR and LF are trimmed, not spaces or tabs; a value made only of line
                    // breaks, such as "\r\n", becomes " " so the text branch still sees non-empty
                    // data and writes a blank instead of keeping the existing text.
                    string trimmed = data.Trim(new char[] { '\n', '\r' });
                    if ((trimmed.Length == 0) && (data.Length > 0))
                    {
                        trimmed = " ";
                    }
                    data = trimmed;
                }
                switch (this.mode)
                {
                    case 2:
                    {
                        if (data == null)
                        {
                            break;
                        }
                        // A short value naming an image file extension anywhere in it, for example
                        // "photo.PNG" once lowered, is taken as a file reference and nothing is
                        // written.
                        if (data.Length < 100)
                        {
                            string lowerData = data.ToLower();
                            string[] strArray = new string[] { ".png", ".jpg", ".gif", ".wmf", ".emf", ".wmz", ".emz", ".tiff" };
                            foreach (string imageExtension in strArray)
                            {
                                if (lowerData.IndexOf(imageExtension) != -1)
                                {
                                    return;
                                }
                            }
                        }
                        // Descends through a fixed chain of name ids to the element that will
                        // carry the key.
                        ElementNode target = (node as ElementNode).SelectSingleNode(new int[] { 486543138, 486543518, 486540964, 268438181, 620759355, 620759356, 587206583, 587203054, 620757485 });
                        try
                        {
                            if (target != null)
                            {
                                // Example: xPath "/r/pic" with ID "item1" gives the key
                                // "xPath:/r/pic#item1", so the same binding always yields the same
                                // key.
                                string key = "xPath:" + this.xPath + "#" + this.ID;
                                bool flag = true;
                                try
                                {
                                    // Used only as a check: the decoded bytes are dropped, and a
                                    // value that is not valid Base64 leaves the node unchanged.
                                    Convert.FromBase64String(data);
                                }
                                catch (Exception)
                                {
                                    flag = false;
                                }
                                if (flag)
                                {
                                    // Points the target at the key, then stores a new element
                                    // holding the raw Base64 text under that same key in
                                    // node.Content.Attributes, so both ends meet through the key.
                                    target.Attributes[this.format.InlineImageKeyAttribute] = new StringAttribute(key);
                                    ElementNode inlineNode = new ElementNode(this.format.n7AE0, null, node.Content);
                                    inlineNode.Children.Add(new XmlText(this.format.n7ABC, inlineNode, inlineNode.Content, data, FormatDefaults.ScriptKind.Ascii));
                                    node.Content.Attributes.Add(key, inlineNode);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return;
                    }
                    case 0:
                    case 1:
                        // Null or empty data keeps the existing text, so an unbound or empty value
                        // never blanks the element.
                        if (!string.IsNullOrEmpty(data))
                        {
                            IXmlNode textBlock = this.FindTextNode(node);
                            if (textBlock != null)
                            {
                                // Only the first child's text is replaced; when it is not an
                                // XmlText, the text is left alone but empty siblings are still
                                // removed.
                                XmlText text = textBlock.Children[0] as XmlText;
                                if (text != null)
                                {
                                    text.Text = data;
                                    int count = textBlock.Children.Count;
                                    // Deletes from the end back to index 1 so the indexes still to
                                    // visit don't shift; afterwards the block holds only its first
                                    // child.
                                    for (int i = count - 1; i >= 1; i--)
                                    {
                                        textBlock.Children.Remove(textBlock.Children[i]);
                                    }
                                }
                                this.RemoveEmptySiblings(textBlock);
                            }
                        }
                        break;

                    default:
                        return;
                }
            }
        }
        private void RemoveEmptySiblings(IXmlNode node)
        {
            // Works on the text block's grandparent: every child that IsEmpty reports as empty is
            // removed, except the text block's own parent. Removals are collected first because
            // the children collection is being enumerated.
            IXmlNode parent = node.Parent.Parent;
            List<IXmlNode> list = new List<IXmlNode>();
            foreach (IXmlNode child in parent.Children)
            {
                if (this.IsEmpty(child) && (node.Parent != child))
                {
                    list.Add(child);
                }
            }
            foreach (IXmlNode item in list)
            {
                parent.Children.Remove(item);
            }
        }
        /// <summary>
        /// A node counts as non-empty only if it or some descendant has one of the two listed hash
        /// keys; a leaf with any other name counts as empty.
        /// </summary>
        private bool IsEmpty(IXmlNode node)
        {
            switch (node.Name.HashKey)
            {
                case 486541380:
                case 486543359:
                    return false;
            }
            foreach (IXmlNode child in node.Children)
            {
                if (!this.IsEmpty(child))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// First pass: a child with id 5302 is returned at once, children with ids 3874 or 4254 are
        /// searched recursively, and the first hit in document order wins.
        /// </summary>
        private IXmlNode FindTextNode(IXmlNode node)
        {
            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 3874:
                    case 4254:
                    {
                        IXmlNode item = this.FindTextNode(child);
                        if (item != null)
                        {
                            return item;
                        }
                        break;
                    }
                    case 5302:
                        return child;
                }
            }
            // Fallback: only the first child is tried; it is returned if it has id 5302, otherwise
            // the search descends into it and its result, even null, is returned without trying
            // further children.
            foreach (IXmlNode child in node.Children)
            {
                if (child.Name.LocalName.Id == 5302)
                {
                    return child;
                }
                return this.FindTextNode(child);
            }
            return null;
        }

        /// <summary>
        /// Names the values ReadProperties puts in mode; Date (3) falls to ApplyContent's default
        /// branch, which writes nothing.
        /// </summary>
        public class State
        {
            public const int None = 0;
            public const int Text = 1;
            public const int Image = 2;
            public const int Date = 3;
        }
    }
}
