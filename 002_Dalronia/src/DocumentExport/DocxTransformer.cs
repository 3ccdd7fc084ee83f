/*
 * Rewrites an XmlTree in place, entirely inside the constructor, by walking it depth-first from
 * the root and dispatching on each node's local-name code. Code-4592 nodes have their Base64 text
 * decoded into streams stored in Images under their Id, and are then removed from the tree. A
 * code-4605 node records its rFonts child, and later code-769 nodes each get a generated div
 * subtree whose font attributes are copied from that child or set to defaults. The first non-empty
 * code-44 node is flattened into its first child, which moves to the front of the root. The shared
 * rFontsNode field makes traversal order matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Components;

namespace DocumentExport
{
    using ElementNode = Dalronia.Components.ElementNode;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    public class DocxTransformer
    {
        #region Properties

        /// <summary>
        /// Written while visiting a code-4605 node, where the last matching child wins, and read by
        /// every later code-769 node; it is never reset to null.
        /// </summary>
        private IXmlNode rFontsNode; 

        public XmlTree Document { get { return tree; } }
        public ComponentGroup Names { get { return names; } }

        public Dictionary<string, Stream> Images { get { return images; } }
        #endregion

        #region Members

        /// <summary>
        /// Keyed by each image node's Id attribute text; a repeated Id throws instead of
        /// overwriting.
        /// </summary>
        private Dictionary<string, Stream> images = new Dictionary<string, Stream>();

        private XmlTree tree;
        private ComponentGroup names;

        /// <summary>
        /// Cleared after the first code-44 node with children is flattened, so later code-44 nodes
        /// are only traversed.
        /// </summary>
        protected bool IsFirstSection = true;
        #endregion

        #region Constructor


        /// <summary>
        /// names must be assigned before ProcessNode runs because every case reads it.
        /// </summary>
        public DocxTransformer(XmlTree tree, ComponentGroup names)
        {
            this.names = names;
            this.tree = tree;
            ProcessNode(Document.Element);
        }

        /// <summary>
        /// Returns true when the caller should detach this node; otherwise recurses into the
        /// children and returns false.
        /// </summary>
        private bool ProcessNode(IXmlNode node)
        {
            switch (node.Name.LocalName.Code)
	        {
                case 4592 :
                    var imageName = node.Attributes[Names.Id].ToString();
                    if (!images.ContainsKey(imageName))
                    {
                        // Expects the first child to be a TextNode holding Base64; the decoded
                        // stream is left open inside Images.
                        var imageSource = (node.Children[0] as TextNode).Text;
                        var image = DecodeBase64Stream(imageSource);
                        images.Add(imageName,image);
                    }
                    else
                        throw new Exception("Picture duplicates!");
                    // The image node's children are never visited, and the parent's loop removes
                    // it.
                    return true;

                case 4605 :
                    foreach (var item in node.Children)
                        if (item.Name.LocalName.Name == "rFonts")
                            rFontsNode = item;
                    // break, unlike return, falls through to the child traversal below.
                    break;
                case 769:
                    var div = new ElementNode(names.Div,node,node.Content);
                    var localP = new ElementNode(names.P,div,node.Content);
                    var localR = new ElementNode(names.R,localP,node.Content);
                    var localT = new ElementNode(names.T,localP,node.Content);
                    var localRPr = new ElementNode(names.RPr,div,node.Content);
                    var localRFonts = new ElementNode(names.T,localRPr,node.Content);
                    var localXRFonts = new ElementNode(names.RFonts,localRFonts,node.Content);
                    // Defaults apply when no rFonts child has been seen earlier in traversal
                    // order.
                    if (rFontsNode == null)
                    {
                        localXRFonts.Attributes[names.Ascii] = new StringAttribute("Calibri");
                        localXRFonts.Attributes[names.HAnsi] = new StringAttribute("Calibri");
                        localXRFonts.Attributes[names.EastAsia] = new StringAttribute("Calibri");
                        localXRFonts.Attributes[names.Cs] = new StringAttribute("Times New Roman");
                    }
                    else
                    {
                        localXRFonts.Attributes[names.Ascii] = new StringAttribute(rFontsNode.Attributes[Names.Ascii].ToString());
                        localXRFonts.Attributes[names.HAnsi] = new StringAttribute(rFontsNode.Attributes[Names.HAnsi].ToString());
                        localXRFonts.Attributes[names.EastAsia] = new StringAttribute(rFontsNode.Attributes[Names.EastAsia].ToString());
                        localXRFonts.Attributes[names.Cs] = new StringAttribute(rFontsNode.Attributes[Names.Cs].ToString());
                        // The source node is detached from its parent once copied, but the field
                        // still refers to it.
                        rFontsNode.Parent.Children.Remove(rFontsNode);
                    }
                    localRFonts.Children.Add(localXRFonts);
                    localP.Children.Add(localR);
                    localP.Children.Add(localT);
                    localRPr.Children.Add(localRFonts);
                    div.Children.Add(localP);
                    div.Children.Add(localRPr);
                    // Appended before the traversal below, so the generated div is visited too.
                    node.Children.Add(div);
                    break;
                case 44: 
                    if (IsFirstSection && node.Children.Count != 0)
                    {
                        var innerDiv = node.Children[0];
                        // Walks backwards from the last child, so children [A, B, C] leave A with
                        // C appended before B.
                        for (int i = node.Children.Count - 1; i >= 1; i--)
                        {
                            innerDiv.Children.Add(node.Children[i]);
                            node.Children.RemoveAt(i);
                        }
                        node.Children.Remove(innerDiv);
                        // The section node remains in the tree with no children, while innerDiv
                        // becomes the root's first child.
                        tree.Element.Children.Insert(0, innerDiv);
                        IsFirstSection = false;
                        // innerDiv is no longer under node, so it is processed here, and it is
                        // dropped from the root if it asks to be.
                        if (ProcessNode(innerDiv)) innerDiv.Parent.Children.Remove(innerDiv);
                        // Returning true makes the parent remove the emptied section node.
                        return true;
                    }
                    break;
		    }
            var deleteItems = new List<IXmlNode>();
            {
                // The snapshot keeps recursive edits from disturbing this loop, and removals wait
                // until the loop ends.
                var items = new IXmlNode[node.Children.Count];
                node.Children.CopyTo(items, 0);
                foreach (var item in items)
	                        {
                                if (ProcessNode(item)) deleteItems.Add(item);
	                        }
                foreach (var item in deleteItems)
                            item.Parent.Children.Remove(item);
                return false;
            }
        }
        /// <summary>
        /// Malformed Base64 makes Convert throw a FormatException; the stream is rewound to 0 so
        /// readers start at the first byte.
        /// </summary>
        protected Stream DecodeBase64Stream(string Text)
        {
            byte[] ByteStream = Convert.FromBase64String(Text);
            var returnStream = new MemoryStream();
            returnStream.Write(ByteStream, 0, ByteStream.Length);
            returnStream.Position = 0;
            return returnStream;
        }
        #endregion
    }
}
