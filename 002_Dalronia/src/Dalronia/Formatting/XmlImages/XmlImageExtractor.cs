/*
 * Fills bound text and picture content in a parsed XML tree from an external data source.
 * ProcessImageNodes walks the root's direct children in order. A child with local-name id 3901
 * goes to ReadProperties, which records the content kind in state and, for a binding child, the
 * store item id, XPath and a namespace manager. A child with id 3899 goes to ProcessContent, which
 * fetches the bound string and either rewrites a paragraph's first text node or stores a decoded
 * image under a key written into the picture's embed attribute. These fields persist across calls
 * and are never reset, so a properties child must precede the content child it applies to.
 */
namespace Dalronia.Formatting.XmlImages
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Text.RegularExpressions;
    using Dalronia.Components;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using ElementNode = Dalronia.Components.ElementNode;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using NameTable = System.Xml.NameTable;
    using IImageDataSource = Dalronia.Formatting.CustomXml.CustomXmlReader;
    using XmlNames = Dalronia.Components.ComponentGroup;
    
    class XmlImageExtractor
    {
        /// <summary>
        /// Codes for the content kind last set by ReadProperties; Default 0 is the field's initial
        /// value and is handled like Text, while Drawing has no branch in ProcessContent, so a
        /// drawing binding changes nothing.
        /// </summary>
        public class State
        {
            public const int Default = 0;
            public const int Text = 1;
            public const int Picture = 2;
            public const int Drawing = 3;
        }

        /// <summary>
        /// Keyed by storeItemId + "#" + xpath; supplied from outside through ImageStreams, and only
        /// added to by this class.
        /// </summary>
        private Dictionary<string, Stream> imageStreams;
        private XmlNames names;
        private IImageDataSource dataSource;
        private int state = 0;

        /// <summary>
        /// Set true by the first binding child and never cleared, so later content children reuse
        /// the last storeItemId, xpath and namespaceManager even when their own properties had no
        /// binding.
        /// </summary>
        private bool hasBinding;
        private string storeItemId;
        /// <summary>
        /// Stays null when no binding carried a prefix-mappings attribute, and is then passed to
        /// GetData as null.
        /// </summary>
        private XmlNamespaceManager namespaceManager;
        private string xpath;
        
        public XmlImageExtractor(IImageDataSource dataSource, XmlNames names)
        {
            this.dataSource = dataSource;
            this.names = names;
        }

        public Dictionary<string, Stream> ImageStreams
        {
            set{ this.imageStreams = value; }
            get{ return this.imageStreams; }
        }
        
        public void ProcessImageNodes(IXmlNode root)
        {
            foreach (IXmlNode current in root.Children)
            {
                // Only these two ids are acted on; every other child is skipped, and sibling order
                // decides which properties apply to which content.
                switch (current.Name.LocalName.Id)
                {
                case 3901:
                    this.ReadProperties(current);
                    break;
                case 3899:
                    this.ProcessContent(current);
                    break;
                }
            }
        }
        
        private void ReadProperties(IXmlNode node)
        {
            foreach (IXmlNode child in node.Children)
            {
                
                // Ids 801, 2439 and 3175 set the content kind; a later one in the same node
                // overwrites an earlier one.
                switch (child.Name.LocalName.Id)
                {
                case 801:
                    this.state = State.Text;
                    break;
                case 2439:
                    this.state = State.Picture;
                    break;
                case 3175:
                    this.state = State.Drawing;
                    break;
                case 3563:
                    hasBinding = true;
                    // Each attribute is read separately; a missing one keeps its value from an
                    // earlier binding rather than being cleared.
                    if (child.Attributes[names.StoreItemId] != null) 
                        storeItemId = child.Attributes[names.StoreItemId].ToString();
                    if (child.Attributes[names.XPath] != null) 
                        xpath = child.Attributes[names.XPath].ToString();
                    var attribute = child.Attributes[names.PrefixMappings];
                    if(attribute != null)
                    {
                        // A fresh manager replaces any earlier one as soon as the attribute
                        // exists, even if the pattern below then fails and adds nothing.
                        namespaceManager = new XmlNamespaceManager(new NameTable());
                        var v = attribute.ToString();
                        // The whole value must be one or more xmlns:prefix='uri' entries in single
                        // quotes, optionally separated by whitespace; each repetition adds a
                        // capture, e.g. xmlns:a='urn:x' xmlns:b='urn:y' gives prefix captures :a,
                        // :b and uri captures urn:x, urn:y.
                        var m = Regex.Match(v, "^(xmlns(?<prefix>:[a-zA-Z0-9]+)='(?<uri>[^']+)'\\s*)+$");
                        if(m.Success)
                        {
                            for(var n = 0; n < m.Groups["prefix"].Captures.Count; n++)
                            {
                                // Prefix and uri captures share index n because each repetition
                                // captures one of each; Substring(1) drops the leading colon, so
                                // :a registers as a.
                                namespaceManager.AddNamespace(
                                    m.Groups["prefix"].Captures[n].Value.Substring(1),
                                    m.Groups["uri"].Captures[n].Value
                                    );
                            }
                        }
                    }
                    break;
                }
            }
        }

        private void ProcessContent(IXmlNode node)
        {
            if(hasBinding)
            {
                // Data is fetched before state is examined, so a Drawing binding still calls
                // GetData.
                var str = dataSource.GetData(xpath, storeItemId, namespaceManager);
                switch (state)
                {
                case State.Default:
                case State.Text:
                    if (str != null)
                    {
                        IXmlNode paragraph = FindParagraph(node);
                        if (paragraph != null)
                        {
                            // текст первого узла заменяется полученными данными
                            TextNode textNode = paragraph.Children[0] as TextNode;
                            // Only the paragraph's first child is considered; if it is not a
                            // TextNode, no text is replaced, but empty runs are still removed
                            // below.
                            if (textNode != null)
                            {
                                textNode.Text = str;

                                // удаляем все остальные узлы
                                int c = paragraph.Children.Count;
                                // Counting down from the last index keeps the positions of
                                // unvisited children stable during removal, and stopping at 1
                                // keeps the updated text node at index 0.
                                for (int i = c - 1; i >= 1; i--)
                                {
                                    paragraph.Children.Remove(paragraph.Children[i]);
                                }
                            }
                            RemoveEmptyParagraphs(paragraph);
                            // A found paragraph ends the method here; when none is found, the
                            // switch breaks with the tree unchanged.
                            return;
                        }
                    }
                    break;
                case State.Picture:
                    if (str != null)
                    {
                        // A value under 100 characters containing any of these extensions
                        // anywhere, e.g. logo.png, is not decoded and the node is left as it is;
                        // longer values skip this check.
                        if (str.Length < 100)
                        {
                            string[] extensions = new string[]
                            {
                                ".png", ".jpg", ".gif", ".wmf", ".emf", ".wmz", ".emz", ".tiff"
                            };
                            for (int index = 0; index < extensions.Length; index++)
                            {
                                string extension = extensions[index];
                                if (str.IndexOf(extension) != -1)
                                {
                                    return;
                                }
                            }
                        }

                        // Follows a fixed chain of element names from the content node down to the
                        // blip element; a null result skips decoding.
                        ElementNode imageNode = (node as ElementNode).SelectSingleNode(new QualifiedName[] 
                        {
                            names.Paragraph,
                            names.Run,
                            names.Drawing,
                            names.Inline,
                            names.Graphic,
                            names.GraphicData,
                            names.Picture,
                            names.BlipFill,
                            names.Blip
                        });

                        MemoryStream stream = new MemoryStream();
                        try
                        {                            
                            if (imageNode != null)
                            {
                                // Invalid base64 throws here, before the embed attribute is set,
                                // so the empty catch leaves the node unchanged.
                                byte[] imageBytes = Convert.FromBase64String(str);
                                // Example: store item id abc and xpath /r/img give key abc#/r/img;
                                // two bindings with the same pair share one entry holding the
                                // first decoded image.
                                string text = storeItemId + "#" + xpath;
                                imageNode.Attributes[names.Embed] = new StringAttribute(text);
                                // ImageStreams must be assigned before a picture binding reaches
                                // this point.
                                if (!ImageStreams.ContainsKey(text))
                                {                                    
                                    stream.Write(imageBytes, 0, imageBytes.Length);
                                    // Rewinds to 0 so a later reader starts at the first image
                                    // byte.
                                    stream.Position = 0L;
                                    ImageStreams.Add(text, stream);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                   break;
                }
            }
        }

        // удаляет соседние узлы без текста, кроме узла с полученными данными
        private void RemoveEmptyParagraphs(IXmlNode paragraph)
        {
            // Steps up two levels from the paragraph and scans that node's children, so the
            // paragraph must have both a parent and a grandparent.
            var xParagraph = paragraph.Parent.Parent;
            var xParagraphsToRemove = new List<IXmlNode>();
            // Matches are collected first and removed in a second loop, so Children is not changed
            // while the foreach enumerates it.
            foreach (var rItem in xParagraph.Children)
            {
                // The run that holds the paragraph (paragraph.Parent) is excluded, so the replaced
                // text is kept even when IsEmpty would count it as empty.
                if (rItem.Name == names.Run  && 
                    IsEmpty(rItem)
                    && paragraph.Parent != rItem
                    )
                {
                    xParagraphsToRemove.Add(rItem);
                }
            }

            foreach (var rItem in xParagraphsToRemove)
            {
                xParagraph.Children.Remove(rItem);                
            }
            
        }

        private bool IsEmpty(IXmlNode node)
        {
            // Text, tab, break, symbol and object elements count as content by name alone, without
            // looking at their children.
            if (node.Name == names.Text ||
                node.Name == names.Tab ||
                node.Name == names.Break ||
                node.Name == names.Symbol ||
                node.Name == names.Object)
            {
                return false;                
            }
            
            // Any other node is empty only if every child is empty, checked recursively; a leaf
            // with any other name counts as empty.
            foreach (var rItem in node.Children)
            {
                var rRes = IsEmpty(rItem);
                if (!rRes)
                {
                    return false;
                }
            }

            return true;
        }        

        /// <summary>
        /// Depth-first search for a child with local-name id 1378.
        /// </summary>
        private IXmlNode FindParagraph(IXmlNode node)
        {
            // The first child with id 564 or 628 ends the search inside its subtree, returning
            // null from there even if a later sibling holds a match.
            foreach (IXmlNode child in node.Children)
            {
				switch(child.Name.LocalName.Id)
				{
				    case 564:
				    case 628:
				        IXmlNode found = this.FindParagraph(child);
				        return found;
			
				    case 1378:
				        IXmlNode paragraph = child;
				        return paragraph;
				}
            }
            // Reached only when no direct child had one of those ids; this loop returns on its
            // first pass, so only the first child's subtree is searched, and a childless node
            // yields null.
            foreach (IXmlNode child in node.Children)
            {
                if (child.Name.LocalName.Id == 1378)
                {
                    IXmlNode paragraph = child;
                    return paragraph;
                }
                IXmlNode found = FindParagraph(child);
                return found;
            }
            return null;
        }
    }
}
