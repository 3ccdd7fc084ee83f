/*
 * Fills template data nodes with values fetched from a conversion state. Children of a root are
 * walked in order: an xPath child records the value kind, the source name, the ID and the
 * namespace prefixes in fields that are never reset, and each later data child uses whatever those
 * fields hold at that point. Text values replace the content of the data node's text element and
 * prune plain sibling cells from its row. Image values that do not look like short file names are
 * stored as an embedded paragraph, linked to the picture element by a generated key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Reporting.Formatting.Embedded
{
    using Dalronia.Rendering.Formatting;

    /// <summary>
    /// Visits template nodes, reads the xPath settings and substitutes
    /// the data values into text cells and images.
    /// </summary>
    internal class ShapeConverter
    {
        #region Members

        // Provides streams for data
        private Dictionary<string, Stream> streams;
        // Package context
        private PackageContext context;

        /// <summary>
        /// Source of the data values; GetData receives the recorded dsn, ID and namespace manager.
        /// </summary>
        private ConversionState state;

        /// <summary>
        /// State of the reader
        /// </summary>
        private int readerState = 0;
        /// <summary>
        /// True if an xPath element is detected
        /// </summary>
        private bool xPathDetected;
        /// <summary>
        /// The value of the xPath/$dsn attribute
        /// </summary>
        private string dsn;
        /// <summary>
        /// Namespace manager for the current xPath element
        /// </summary>
        private System.Xml.XmlNamespaceManager namespaceManager;
        /// <summary>
        /// ID of the xPath element
        /// </summary>
        string ID;

        #endregion Members

        #region Constructor

        /// <summary>
        /// The context supplies the attribute id and element names used when an image value is
        /// embedded.
        /// </summary>
        public ShapeConverter(ConversionState state, PackageContext context)
        {
            this.state = state;
            this.context = context;
        }

        #endregion Constructor

        #region Methods
        
        public Dictionary<string, Stream> Streams
        {
            get { return this.streams; }
            set { this.streams = value; }
        }

        /// <summary>
        /// Visits the child nodes of the given node
        /// </summary>
        public void ProcessNodes(XmlNode root)
        {
            // Only direct children are examined, and other ids are skipped. An xPath child must
            // come before the data child it configures. Its settings also apply to every later
            // data child until another xPath child overwrites them.
            foreach (XmlNode node in root.Children)
            {
                switch (node.Name.LocalName.Id)
                  {
                    case 3676:
                        VisitXPath(node);
                        break;
                    case 3674:
                        VisitData(node);
                        break;
                }
            }
        }

        /// <summary>
        /// Visits xPath-element
        /// </summary>
        private void VisitXPath(XmlNode xPathNode)
        {
            foreach (XmlNode node in xPathNode.Children)
            {
                switch (node.Name.LocalName.Id)
                {
                    // These three children only change readerState, so if several appear the last
                    // one wins. Without any of them readerState keeps its prior value, which is
                    // State.None at first and is handled like text.
                    case 4311:
                        this.readerState = State.Text;
                        break;
                    case 3164:
                        this.readerState = State.Image;
                        break;
                    case 1094:
                        this.readerState = State.Date;
                        break;
                    case 1069:
                        // The flag is set even when neither attribute is present; dsn and ID then
                        // keep their earlier values, which are null at first.
                        xPathDetected = true;
                        if (node.Attributes[486544039] != null)
                        {
                            dsn = node.Attributes[486544039].ToString();
                        }
                        if (node.Attributes[486543347] != null)
                        {
                            ID = node.Attributes[486543347].ToString();
                        }
                        NodeAttribute nspaces = node.Attributes[486542497];
                        if (nspaces != null)
                        {
                            // A fresh, empty manager replaces the old one even if the pattern
                            // below fails to match. Without the attribute, the previous manager
                            // stays.
                            namespaceManager = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
                            // The whole string must consist of xmlns:prefix='uri' declarations
                            // separated by optional whitespace; an unprefixed xmlns='...' makes
                            // the entire match fail.
                            Match nmatch = Regex.Match(nspaces.ToString(),
                                @"^(xmlns(?<prefix>:[a-zA-Z0-9]+)='(?<uri>[^']+)'\s*)+$");
                            if (nmatch.Success)
                            {
                                for (int i = 0; i < nmatch.Groups["prefix"].Captures.Count; i++)
                                {
                                    // Captures of the repeated groups pair up by index, and
                                    // Substring(1) drops the captured colon. For example,
                                    // "xmlns:a='urn:x' xmlns:b='urn:y'" adds a→urn:x and b→urn:y.
                                    namespaceManager.AddNamespace(nmatch.Groups["prefix"].Captures[i].Value.Substring(1), nmatch.Groups["uri"].Captures[i].Value);

                                }
                            }                            
                        }                        
                        break;
                }
            }
        }

        /// <summary>
        /// Visits and processes a data node
        /// </summary>
        /// <param name="dataNode"></param>
        private void VisitData(XmlNode dataNode)
        {
            // Data nodes met before any xPath child are left untouched.
            if (xPathDetected)
            {
                string value = state.GetData(dsn, ID, namespaceManager);
                switch (readerState)
                {
                    // A null value, or a cell without a text element, leaves the node unchanged
                    // through the break.
                    case State.None:
                    case State.Text:                    
                        if (value != null)
                        {                               
                            XmlNode textNode = FindTextNode(dataNode);
                            
                            if (textNode != null)
                            {
                                // Take the first child node (text node) and set the value as its text
                                TextNode text = textNode.Children[0] as TextNode;
                                if (text != null)
                                {
                                    text.Text = value;
                                    int count = textNode.Children.Count;
                                    // Children after the first are removed from the last index
                                    // downward, so the indices still to be visited stay valid.
                                    for (int i = count-1;i >= 1;i--)
                                    {
                                        textNode.Children.Remove(textNode.Children[i]);
                                    }
                                }
                                // remove other unnecessary cell items
                                RemoveRedundantCells(textNode);
                                return;
                            }
                        }                                        
                        break;
                    case State.Image:
                        if (value != null)
                        {
                            // A short value containing any listed extension anywhere, compared in
                            // lower case, is left alone. For example, "Logo.PNG" becomes
                            // "logo.png", contains ".png" and returns. Values of 100 characters or
                            // more skip this check.
                            if (value.Length < 100)
                            {
                                string[] exceptions = new string[] { ".png", ".jpg", ".gif", ".wmf", ".emf", ".wmz", ".emz", ".tiff" };
                                string v2 = value.ToLower();
                                foreach (string e in exceptions)
                                {
                                    if (v2.IndexOf(e) != -1)
                                    {
                                        return;
                                    }
                                }
                            }
                            //Processing
                            FormatElement picture = (dataNode as FormatElement).SelectSingleNode(new int[] { 486542302, 486542618, 486540617, 268437578, 620758832, 620758833, 587205721, 587202970, 620757401 });
                            // Exceptions are swallowed, so a failure keeps whatever was already
                            // assigned and the conversion goes on.
                            try
                            {
                                if (picture != null)
                                {
                                    // The key joins dsn and ID, so dsn "orders" and ID "7" give
                                    // "xPath:orders#7". The same key marks the picture and
                                    // registers the paragraph, which links the two.
                                    string store = "xPath:" + dsn + "#" + ID;

                                    picture.Attributes[context.SourceKeyAttribute] =
                                          new StringAttribute(store);

                                    FormatElement paragraph = new FormatElement(context.ParagraphName, null, dataNode.Document);
                                    paragraph.Children.Add(new TextNode(context.TextName, paragraph, paragraph.Document, value, FontTable.FontSlot.Default));
                                    dataNode.Document.EmbeddedNodes.Add(store, paragraph);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    // State.Date and any other value do nothing.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// removes redundant cells
        /// </summary>
        /// <param name="cell">current cell</param>
        private void RemoveRedundantCells(XmlNode cell)
        {
            // The argument is the text element, so its parent is taken as the cell to keep and its
            // grandparent as the row.
            XmlNode row = cell.Parent.Parent;
            //remove cells in current row
            List<XmlNode> to_remove = new List<XmlNode>();
            // Matches are collected first and removed afterwards, so the row's children are not
            // changed while being enumerated. The text element's own cell is always kept.
            foreach (XmlNode row_elem in row.Children)
            {
                if (row_elem.Name.QualifiedId == 486542618/*TableCell*/
                    && IsPlainNode(row_elem))
                {
                    if (cell.Parent != row_elem)
                    {
                        to_remove.Add(row_elem);
                    }                    
                }
            }
            foreach (XmlNode item in to_remove)
            {
                row.Children.Remove(item);
            }
        }

        /// <summary>
        /// Checks whether the node and its descendants are plain nodes
        /// </summary>
        /// <param name="node">node to check</param>
        /// <returns>true if the node and all descendants are
        /// not "compute" nodes</returns>
        private bool IsPlainNode(XmlNode node)
        {
            // This check is recursive and returns false as soon as the node or any descendant has
            // either id. A childless node that matches neither id is plain.
            if (node.Name.QualifiedId == 486540914 /*compute-expression*/ 
                || node.Name.QualifiedId == 486542937/*localization-attribute*/)
                return false;
            else
            {
                foreach (XmlNode child in node.Children)
                {
                    if (!IsPlainNode(child))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Searches the text node inside a cell node
        /// </summary>
        /// <param name="cellNode">Current node is a cell</param>
        /// <returns>The text node</returns>
        private XmlNode FindTextNode(XmlNode cellNode)
        {
            // In the first pass, the first direct child with id 3038 or 3354 ends the search with
            // the result found inside it, even if that result is null. A child with id 4207 is
            // returned directly.
            foreach (XmlNode node in cellNode.Children)
            {
                switch (node.Name.LocalName.Id)
                {
                    case 3038:
                    case 3354:
                        return FindTextNode(node);
                    case 4207:
                        return node;
                }
            }

            // This pass runs only when no direct child has any of those three ids. It searches
            // depth-first and returns the first 4207 element at any depth, or null.
            foreach (XmlNode node in cellNode.Children)
            {
                if (node.Name.LocalName.Id == 4207)
                {
                    return node;
                }
                else
                {
                    XmlNode found = FindTextNode(node);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        #endregion Methods

        /// <summary>
        /// Integer codes for readerState; None equals the field's initial value.
        /// </summary>
        public class State
        {
            public const int None = 0;
            public const int Text = 1;
            public const int Image = 2;
            public const int Date = 3;
        };
    }
}
