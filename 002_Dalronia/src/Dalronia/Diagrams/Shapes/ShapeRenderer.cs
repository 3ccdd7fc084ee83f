/*
 * Draws drawing-markup nodes onto a GraphicsContext canvas by following package relationships from
 * the node given to Process. Process records that node in CurrentNode and chooses one of three
 * paths. The first hands a referenced part to LayoutBuilder. The second renders a referenced slide
 * into an off-screen layout, or builds a ShapeContext from connection nodes and passes it to a
 * Rotation chosen by walking a condition tree. The third opens an embedded image and draws it
 * transformed and clipped. ApplyStrokeColor, ApplyStrokeWidth, GetStopColor and DrawPath read the
 * ShapeContext kept in m_shared, and lengths resolve through this class acting as an
 * IAttributeEvaluator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Diagrams.Shapes
{
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
	using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
	using PageSet = Dalronia.Publisher.Layout.PageBuilder;
	using DocNode = Dalronia.Numbering.StyledElement;
	using ConversionContext = Dalronia.Components.ComponentGroup;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using CollectionAction = Dalronia.Xml.Attributes.FillRule;
    /// <summary>
    /// This class performes processing special DrawingML tags.
    /// </summary>
    internal class ShapeRenderer:Dalronia.Xml.Attributes.IAttributeEvaluator
    {
        /// <summary>
        /// Builder variables, passed on to ImageEffects when an image is drawn and exposed through
        /// Options.
        /// </summary>
        private readonly ConversionContext mp_shared;
        /// <summary>
        /// Receives the warning logged when an image source cannot be found.
        /// </summary>
        private Log m_log;
        /// <summary>
        /// Passed to XmlTree.OpenSource as the provider for opening embedded images.
        /// </summary>
        private Dalronia.IO.FileProvider mp_readerHolder;
        private Dalronia.IO.DataSource mp_currentReader;
        /// <summary>
        /// Gives the canvas, factory and log for off-screen rendering, and a Parent that is cast to
        /// ContentFormatter or SectionFormatter depending on the path.
        /// </summary>
        private IRenderContext m_drawingTemplate;
        /// <summary>
        /// Canvas taken from the template's Source when the object is built; every drawing call in
        /// DrawImage and DrawPath goes to it.
        /// </summary>
        private StateTrackingCanvas mp_container;
        /// <summary>
        /// Set by Process; every other path reads its Content to reach the package part, so Process
        /// has to run before them.
        /// </summary>
        internal DocNode CurrentNode;
        private Dictionary<string, DocNode> m_slideLayout;
        /// <summary>
        /// Assigned only in hyperlinkInAnchor. ApplyStrokeColor, ApplyStrokeWidth, GetStopColor and
        /// DrawPath dereference it, so they need that method to have run first.
        /// </summary>
        private ShapeContext m_shared;

        /// <summary>
        /// Creates a new instance of DrawingMLSpecialProcessor class
        /// using specified page container, Log instance, object designating 
        /// the reader and variables of the builder.
        /// </summary>
        /// <param name="theDrawingTemplate">
        /// Template with DrawingML object.
        /// </param>
        /// <param name="theLog"></param>
        /// <param name="theReaderHolder"></param>
        /// <param name="theCurrentReader"></param>
        /// <param name="theVariables"></param>
        public ShapeRenderer(IRenderContext theDrawingTemplate, 
            Log theLog, Dalronia.IO.FileProvider theReaderHolder, 
            Dalronia.IO.DataSource theCurrentReader,ConversionContext theVariables)
        {
            // The canvas is captured once here, so later changes to the template's Source are not
            // seen through mp_container.
            m_drawingTemplate = theDrawingTemplate;
            mp_container = theDrawingTemplate.Source;
            m_log = theLog;
            mp_readerHolder = theReaderHolder;
            mp_currentReader = theCurrentReader;
            mp_shared = theVariables;
        }

        /// <summary>
        /// Information about shapes which should share the same gradient.
        /// </summary>
        public ShapeContext Layout
        {
            // Stays null until hyperlinkInAnchor gets past its layout checks.
            get { return m_shared; }
        }

        /// <summary>
        /// The target for drawing elements.
        /// </summary>
        public StateTrackingCanvas Destination
        {
            get { return mp_container; }
        }

        /// <summary>
        /// Variables of the builder and several numbers used by the builder.
        /// </summary>
        public ConversionContext Options
        {
            get { return mp_shared; }
        }

        /// <summary>
        /// Plain get/set over m_slideLayout; no shown method reads or writes the field except
        /// through this property.
        /// </summary>
        public Dictionary<string, DocNode> NodeMap
        {
            get { return m_slideLayout; }
            set { m_slideLayout = value; }
        }

        /// <summary>
        /// Gets a matrix transforming the coordinate system into coordinate system of parent element.
        /// </summary>
        public Dalronia.Drawing.Matrix2 ComputeTransform(DocNode transformNode)
        {
            // These zeros and the identity matrix are what a null transformNode returns, so
            // callers always get a usable matrix.
            double cx = 0;
            double cy = 0;
            double x = 0;
            double y = 0;
            double angle = 0;
            BoundingBox extViewBounds = new BoundingBox(0, 0, 0, 0);
            Dalronia.Drawing.Matrix2 firstTransform = new Dalronia.Drawing.Matrix2(1, 0, 0, 1, 0, 0);

            // The child lookups below are dereferenced without checks, so a non-null transformNode
            // has to contain both children and all four number attributes.
            if (transformNode != null)
            {
                // The two numbers of this child become cx and cy, divided by EmuPerPoint to turn
                // the stored integers into points.
                DocNode offNode = transformNode.FindChild(620758907);
                cx = ((NumberAttribute)offNode.Attributes[1278]).Number / Dalronia.PresentationExport.PresentationDocument.EmuPerPoint;
                cy = ((NumberAttribute)offNode.Attributes[1284]).Number / Dalronia.PresentationExport.PresentationDocument.EmuPerPoint;

                // The two numbers of this child become x and y, the lower-left corner of the box,
                // using the same unit conversion.
                DocNode extNode = transformNode.FindChild(620760726);
                x = ((NumberAttribute)extNode.Attributes[6057]).Number / Dalronia.PresentationExport.PresentationDocument.EmuPerPoint;
                y = ((NumberAttribute)extNode.Attributes[6091]).Number / Dalronia.PresentationExport.PresentationDocument.EmuPerPoint;

                // BoundingBox takes left, bottom, right, top here. For example x=10, y=20, cx=100,
                // cy=50 gives a box spanning 10..110 across and 20..70 up.
                extViewBounds = new BoundingBox(x, y, x + cx, y + cy);
                // FitMatrix scales the canvas bounds uniformly into this box, so the rotation and
                // flips below work in the box's coordinates.
                firstTransform = FitMatrix(extViewBounds, mp_container.Bounds);

                // Rotation is optional; without the attribute the angle stays 0 and the rotation
                // below is the identity.
                if (transformNode.Attributes[4470] != null)
                {
                    // The attribute is read as sixty-thousandths of a degree. For example 5400000
                    // becomes 90 degrees, which is π/2 radians.
                    angle = ((NumberAttribute)transformNode.Attributes[4470]).Number * System.Math.PI / 180 / 60000;
                }

                // The pivot is the centre of the box: Left + Width/2 across and Bottom + Height/2
                // up.
                firstTransform = firstTransform.Multiply(
                    Dalronia.Drawing.Matrix2.CreateRotation(angle, extViewBounds.Width / 2 + extViewBounds.Left, extViewBounds.Height / 2 + extViewBounds.Bottom));

                // Horizontal flip: x' = Left + Right - x mirrors across the box's vertical centre
                // line. With Left=10 and Right=110, x=10 maps to 110.
                if (transformNode.Attributes[2118] != null)
                {
                    firstTransform = firstTransform.Multiply(new Dalronia.Drawing.Matrix2(-1, 0, 0, 1, extViewBounds.Left + extViewBounds.Right, 0));
                }

                // Vertical flip, the same mirror about Top + Bottom. Both flips can apply
                // together.
                if (transformNode.Attributes[2119] != null)
                {
                    firstTransform = firstTransform.Multiply(new Dalronia.Drawing.Matrix2(1, 0, 0, -1, 0, extViewBounds.Top + extViewBounds.Bottom));
                }
            }
            // Callers hand this matrix to DrawImage, which concatenates it before clipping and
            // drawing the image.
            return firstTransform;
        }
        /// <summary>
        /// Processes the tag.
        /// </summary>
        /// <param name="theDrawingTag"></param>
        public void Process(DocNode theDrawingTag)
        {
            // Stored first because the helper methods and DrawImage read CurrentNode.Content to
            // resolve relationship ids.
            this.CurrentNode = theDrawingTag;

            DocNode inlineTag;
            // An inline child takes priority, and its part is laid out with nothing else drawn.
            if ((inlineTag = CurrentNode.FindChild(318767927)) != null)
            {
                processHyperlinkInInline(inlineTag);
                return;
            }

            // Checked only after the inline case; an anchor child also ends processing here.
            if ((inlineTag = CurrentNode.FindChild(436211998)) != null)
            {
                processHyperlinkInAnchor(inlineTag);
                return;
            }

            // The transform source is either the current node itself, when its local name matches,
            // or one of its children.
            DocNode transformTag = null;
            if (CurrentNode.Name.LocalName.Id == 4023)
            {
                transformTag = CurrentNode;
            }
            else
            {
                transformTag = CurrentNode.FindChild(587206583);
            }

            // The three-step descent runs only when a transform source exists. Any missing level
            // leaves inlineTag null, and the ?? below then falls back to transformTag.
            if (transformTag != null)
            {
                inlineTag = CurrentNode.FindChild(201329749);
                if (inlineTag != null) inlineTag = inlineTag.FindChild(620761980);
                if (inlineTag != null) inlineTag = inlineTag.FindChild(620762051);
            }
            // When transformTag is null, inlineTag is already null from the anchor lookup, so
            // nothing further is drawn.
            inlineTag = inlineTag ?? transformTag;
            if (inlineTag != null)
            {
                // Three alternative child names are tried in order, and the first one found wins.
                inlineTag = inlineTag.FindChild(587203054) ?? inlineTag.FindChild(620757486) ?? inlineTag.FindChild(637534702);
            }
            if (inlineTag != null)
            {
                // This grandchild is what DrawImage reads its embed attributes from.
                if ((inlineTag = inlineTag.FindChild(620757485)) != null)
                {
                    Dalronia.Drawing.Matrix2 m = null;
                    // The matrix stays null when no transform element is found, and DrawImage then
                    // applies no extra positioning.
                    if (transformTag != null)
                    {
                        // Three alternative container names are tried in order before looking for
                        // the transform element inside.
                        DocNode anchorParent = transformTag.FindChild(587207619) ?? transformTag.FindChild(637539267)
                            ?? transformTag.FindChild(587204970);
                        DocNode xfrmElement = null;

                        if (anchorParent != null)
                        {
                            xfrmElement = anchorParent.FindChild(620763060);
                        }
                        if (xfrmElement != null)
                        {
                            m = ComputeTransform(xfrmElement);
                        }
                    }
                    // Runs even when m is null; only the embed attributes decide whether anything
                    // is drawn.
                    DrawImage(inlineTag, m);
                }
            }
        }
        /// <summary>
        /// Processes the inline tag by laying out the part it refers to.
        /// </summary>
        /// <param name="inlineTag">inline tag</param>
        private void processHyperlinkInInline(DocNode inlineTag)
        {
            // The tree's Context is cast to PackagePart so the relationship id can be resolved
            // against that part.
            Dalronia.Xml.XmlTree reader = CurrentNode.Content;
            // The attribute is converted with ToString before the null test, so the relationship
            // attribute has to be present.
            string id = ((object)inlineTag.Attributes.Get(285215287)).ToString();
            if (id != null)
            {
                // Follows the relationship to its target part and uses that part's parsed XML as
                // the node to lay out.
                DocNode node = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[id].GetTargetPart().XmlContent);
                if (node != null)
                {
                    // Lays out into this renderer's canvas, using the template's parent as the
                    // ContentFormatter.
                    Dalronia.Charting.Radial.LayoutBuilder.Process(node, m_drawingTemplate.Parent as Dalronia.Layout.Formatting.ContentFormatter, Destination);
                }
            }
        }
        /// <summary>
        /// Processes the anchor tag.
        /// </summary>
        /// <param name="anchorTag">anchor tag</param>
        private void processHyperlinkInAnchor(DocNode anchorTag)
        {
            // Resolves the same way as the inline case, but the target only decides which of the
            // two anchor renderers runs.
            Dalronia.Xml.XmlTree reader = CurrentNode.Content;
            string id = ((object)anchorTag.Attributes.Get(285214280)).ToString();
            if (id != null)
            {
                // The target's content is loaded here only to look for the child whose
                // relationship id is read next.
                DocNode node = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[id].GetTargetPart().XmlContent);
                DocNode hlinkClickTag = null;
                if (node != null)
                {
                    hlinkClickTag = node.FindChild(436209545);
                }
                // A non-null string here means the target refers onward to another part;
                // hyperlinkFromDocumentsRelationship resolves that chain again itself.
                string relationshipId = PresentationHelpers.ReadFontFace(hlinkClickTag);
                if (relationshipId != null)
                {
                    hyperlinkFromDocumentsRelationship(anchorTag);
                    return;
                }
            }
            // Reached when the id resolves to nothing onward, so the anchor is treated as a
            // diagram.
            hyperlinkInAnchor(anchorTag);
        }
        /// <summary>
        /// Draws the part referred to by the relationship of the anchor tag.
        /// </summary>
        /// <param name="anchorTag">anchor tag</param>
        private void hyperlinkFromDocumentsRelationship(DocNode anchorTag)
        {
            // Repeats the resolution done in processHyperlinkInAnchor, then follows the second
            // relationship r from the same part.
            Dalronia.Xml.XmlTree reader = CurrentNode.Content;
            string id = ((object)anchorTag.Attributes.Get(285214280)).ToString();
            if (id != null)
            {
                // A missing target leaves hlinkClickTag null, and what ReadFontFace returns
                // decides whether anything happens.
                DocNode node = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[id].GetTargetPart().XmlContent);
                DocNode hlinkClickTag = null;
                if (node != null)
                {
                    hlinkClickTag = node.FindChild(436209545);
                }
                // r is looked up in the relationships of the current node's part, not in the part
                // just loaded.
                string r = PresentationHelpers.ReadFontFace(hlinkClickTag);
                if (r != null)
                {
                    // The part named by r supplies both the slide XML and, further down, the part
                    // handed to Document2.
                    DocNode slideNode = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[r].GetTargetPart().XmlContent);
                    DocNode aTag = null;
                    // Two child names are tried; the second is looked up only when the first is
                    // absent.
                    if (slideNode != null)
                    {
                        aTag = slideNode.FindChild(805311435);
                    }
                    if (slideNode != null && aTag == null)
                    {
                        aTag = slideNode.FindChild(822088651);
                    }
                    if (aTag != null)
                    {
                        // Namespaces are rewritten before the children are scanned by name code.
                        PresentationHelpers.RewritePresentationNamespace(aTag);
                        foreach (Dalronia.Xml.IXmlNode attribute in aTag.Children)
                        {
                            // Each matching child renders the whole slide again onto the canvas; a
                            // slide with no matching child draws nothing.
                            if (attribute.Name.Code == 4988)
                            {
                                var context = m_drawingTemplate.Parent as Dalronia.Layout.Formatting.ContentFormatter;

                                #region copy
                                // Off-screen target sized to the current canvas bounds; after
                                // processing, its Source is drawn into the real canvas.
                                Dalronia.Publisher.Rendering.ImageLayout layout = new Dalronia.Publisher.Rendering.ImageLayout(m_drawingTemplate.Source.Bounds,
                                    m_drawingTemplate.Factory, m_drawingTemplate.Log);
                                // The new document draws into the off-screen layout and shares the
                                // stream, document, options and settings of the parent
                                // ContentFormatter.
                                Dalronia.PresentationExport.PresentationDocument layout2 = new Dalronia.PresentationExport.PresentationDocument(context.Stream, context.Document2,
                                    null, layout, context.Options, context.Settings, null);
                                // Slide bounds and formatter bounds are each built as new boxes
                                // from the canvas bounds' left, bottom, right and top.
                                layout2.SlideBounds = new BoundingBox(m_drawingTemplate.Source.Bounds.Left, m_drawingTemplate.Source.Bounds.Bottom,
                                    m_drawingTemplate.Source.Bounds.Right, m_drawingTemplate.Source.Bounds.Top);
                                // Theme colors come from the parent formatter's template, so the
                                // slide resolves scheme colors the same way as the surrounding
                                // document.
                                Dalronia.PresentationExport.ThemeProcessor data = new Dalronia.PresentationExport.ThemeProcessor
                                {
                                    Colors = context.Template.colors
                                };
                                layout2.RootSlide = data;
                                layout2.Formatter.SetBounds(new BoundingBox(m_drawingTemplate.Source.Bounds.Left, m_drawingTemplate.Source.Bounds.Bottom,
                                    m_drawingTemplate.Source.Bounds.Right, m_drawingTemplate.Source.Bounds.Top));
                                // Document2 is built on the part named by r, the same part whose
                                // XML was read above.
                                Dalronia.PresentationExport.Document2 slide = new Dalronia.PresentationExport.Document2(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[r].GetTargetPart(), layout2);

                                // The page item covers the full canvas bounds and is tied to this
                                // one slide.
                                Dalronia.PresentationExport.PageItem gt = new Dalronia.PresentationExport.PageItem(layout2,
                                    new BoundingBox(m_drawingTemplate.Source.Bounds.Left, m_drawingTemplate.Source.Bounds.Bottom,
                                    m_drawingTemplate.Source.Bounds.Right, m_drawingTemplate.Source.Bounds.Top), slide);
                                // The item is registered in SlidePages and Blocks, and the slide
                                // in Slides, before the processing calls run.
                                layout2.SlidePages.Add(gt);
                                layout2.Blocks.Add(gt);
                                layout2.Slides.Add(slide);
                                // ProcessSlide, AdvanceFormatter and Process run in this order on
                                // the document built above.
                                layout2.ProcessSlide(slide);
                                layout2.AdvanceFormatter();
                                layout2.Process();
                                #endregion

                                // Draws the off-screen result into the current canvas over the
                                // same bounds it was laid out in.
                                m_drawingTemplate.Source.DrawSubContext(((IRenderContext)layout).Source, m_drawingTemplate.Source.Bounds);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the shapes of the anchored diagram and lets the chosen processor draw them.
        /// </summary>
        /// <param name="anchorTag">anchor tag</param>
        private void hyperlinkInAnchor(DocNode anchorTag)
        {
            // All three ids are converted with ToString before any null test; id is the data part,
            // layoutId the layout part and styleId the style part.
            Dalronia.Xml.XmlTree reader = CurrentNode.Content;            
            string id = ((object)anchorTag.Attributes.Get(285214280)).ToString();
            string layoutId = ((object)anchorTag.Attributes.Get(285215817)).ToString();
            string styleId = ((object)anchorTag.Attributes.Get(285213850)).ToString();

            if (id != null)
            {
                DocNode node = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[id].GetTargetPart().XmlContent);
                // Entries that lack the type attribute, keyed by attribute 3450. Dictionary.Add
                // throws on a repeated key.
                Dictionary<string, Dalronia.Xml.IXmlNode> stopsDictionary = new Dictionary<string, Dalronia.Xml.IXmlNode>();
                Dictionary<string, Dalronia.Xml.IXmlNode> cxnDictionary = new Dictionary<string, Dalronia.Xml.IXmlNode>();
                Dictionary<string, Dalronia.Xml.IXmlNode> shapeDictionary = new Dictionary<string, Dalronia.Xml.IXmlNode>();
                Dictionary<string, Dalronia.Xml.IXmlNode> lineDictionary = new Dictionary<string, Dalronia.Xml.IXmlNode>();
                string textBoxIdentification = null;
                // The container child has to exist, since its Children are enumerated without a
                // check.
                DocNode allTags = node.FindChild(436211831);
                Dalronia.Xml.IAttribute attribute;

                // Only children with the matching local name are sorted; every other child is
                // ignored.
                foreach (Dalronia.Xml.IXmlNode tag in allTags.Children)
                {
                    if (tag.Name.LocalName.Id == 4212)
                    {
                        // The attribute's Type picks the bucket. An absent attribute means the
                        // plain bucket, and types outside 1, 3, 4 and 5 are dropped.
                        attribute = tag.Attributes.Get(5695);
                        if (attribute == null)
                        {
                            // The key is the string of attribute 3450; the same key is matched
                            // later against the stID of line entries.
                            stopsDictionary.Add(((object)tag.Attributes[3450]).ToString(), tag);
                        }
                        else switch (attribute.Type)
                        {
                            // Only the identifier is kept, and a later entry of this type
                            // overwrites an earlier one.
                            case 1:
                                textBoxIdentification = ((object)tag.Attributes[3450]).ToString();
                                break;
                            case 3:
                                cxnDictionary.Add(((object)tag.Attributes[3450]).ToString(), tag);
                                break;
                            case 5:
                                shapeDictionary.Add(((object)tag.Attributes[3450]).ToString(), tag);
                                break;
                            case 4:
                                lineDictionary.Add(((object)tag.Attributes[3450]).ToString(), tag);
                                break;
                        }
                    }
                }
                // stopsDictionary2 maps each line entry to the plain entry it points at; its Count
                // drives the condition tree below. stopsDictionary3 maps line entries to shape
                // entries.
                Dictionary<DocNode, DocNode> stopsDictionary2 = new 
                    Dictionary<DocNode, DocNode>();
                Dictionary<DocNode, DocNode> stopsDictionary3 = new 
                    Dictionary<DocNode, DocNode>();
                DocNode textBoxTag = null;
                // Each line entry falls into at most one bucket, checked in order: text box, plain
                // entry, then shape.
                foreach (DocNode tag in lineDictionary.Values)
                {
                    DocNode nvCxnSpPrTag = tag.FindChild(436211818);
                    // stID is the id this entry points at; it is compared with the text box id and
                    // with the keys of the earlier dictionaries.
                    string stID = ((object)nvCxnSpPrTag.Attributes[4108]).ToString();
                    if (stID.Equals(textBoxIdentification))
                    {
                        textBoxTag = tag;
                    }
                    else if (stopsDictionary.ContainsKey(stID))
                    {
                        // The line entry is the key, so each appears once; many lines may point to
                        // the same plain entry.
                        stopsDictionary2.Add(tag, stopsDictionary[stID] as DocNode);
                    }
                    else if (shapeDictionary.ContainsKey(stID) && 
                        !((object)nvCxnSpPrTag.Attributes[4132]).ToString().ToLower().StartsWith("conn"))
                    {
                        // Shape targets whose attribute 4132 starts with "conn", in any case, are
                        // skipped.
                        stopsDictionary3.Add(tag, shapeDictionary[stID] as DocNode);
                    }
                }
                // Built from the sorted entries and this renderer, but used only when the layout
                // walk below succeeds.
                ShapeContext linearGradientInfo = new 
                    ShapeContext(textBoxTag, stopsDictionary2, stopsDictionary3,this);
            
                // Without a layout id nothing is drawn and m_shared is left unchanged.
                if (layoutId != null)
                {
                    Rotation hlinkForChoose = null;
                    // The layout part supplies the condition tree walked next and the node type
                    // read after it.
                    DocNode nodeB = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[layoutId].GetTargetPart().XmlContent);
                    DocNode spTag = nodeB.FindChild(436210580);
                    DocNode conditionTag = spTag.FindChild(436208459);

                    // Walks down the tree until a node with local name id 83 is reached, or a node
                    // with no condition attribute stops the walk.
                    while (conditionTag.Name.LocalName.Id != 83)
                    {
                        // This node kind is passed through by stepping into its first child.
                        if (conditionTag.Name.LocalName.Id == 843)
                        {
                            conditionTag = conditionTag.Children[0] as DocNode;
                        }
                        else
                        {
                            // A missing condition attribute ends the walk early; the check after
                            // the loop then falls back to a fixed child of the layout root.
                            Dalronia.Xml.IAttribute condition = conditionTag.Attributes[2302];
                            if (condition == null)
                            {
                                break;
                            }
                            // Type 0 compares the number of stopsDictionary2 entries with the
                            // integer in attribute 5856.
                            if (condition.Type == 0)
                            {
                                // Truncated to int. For example 3.0 gives i = 3.
                                int i = (int)(conditionTag.Attributes[5856] as Dalronia.Xml.Attributes.NumberAttribute).Number;
                                bool conditionMet = false;
                                // The comparison is made only when both qualifier attributes have
                                // these types; otherwise conditionMet stays false and the else
                                // branch is taken.
                                if (conditionTag.Attributes[356].Type == 1
                                    && conditionTag.Attributes[4217].Type == 3)
                                {
                                    // The type of attribute 3814 picks the operator: 0 ==, 1 >, 2
                                    // >=, 3 <, 4 <=, 5 !=. For example 4 entries, i = 3 and type 1
                                    // gives 4 > 3, so the branch is met.
                                    switch (conditionTag.Attributes[3814].Type)
                                    {
                                        case 0:
                                            if (stopsDictionary2.Count == i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                        case 1:
                                            if (stopsDictionary2.Count > i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                        case 2:
                                            if (stopsDictionary2.Count >= i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                        case 3:
                                            if (stopsDictionary2.Count < i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                        case 4:
                                            if (stopsDictionary2.Count <= i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                        case 5:
                                            if (stopsDictionary2.Count != i)
                                            {
                                                conditionMet = true;
                                            }
                                            break;
                                    }
                                }
                                // A met condition descends into its own first child; a failed one
                                // jumps to the first child of the parent's second child.
                                if (conditionMet)
                                {
                                    conditionTag = conditionTag.Children[0] as DocNode;
                                }
                                else
                                {
                                    // This branch assumes the parent has at least two children and
                                    // that the second has a child.
                                    conditionTag = conditionTag.Parent.Children[1].Children[0] as DocNode;
                                }
                            }
                            else if (condition.Type == 7)
                            {
                                // Type 7 ignores the entry count and branches only on these three
                                // attribute types: first child if all match, otherwise second
                                // child.
                                if (conditionTag.Attributes[263].Type == 5
                                    && conditionTag.Attributes[3814].Type == 0
                                    && conditionTag.Attributes[5856].Type == 0)
                                {
                                    conditionTag = conditionTag.Children[0] as DocNode;
                                }
                                else
                                {
                                    conditionTag = conditionTag.Children[1] as DocNode;
                                }
                            }
                        }
                    }

                    // Reached after an early break; the fallback child of the layout root is used
                    // instead.
                    if (conditionTag.Name.LocalName.Id != 83)
                    {
                        conditionTag = nodeB.FindChild(436207699);
                    }

                    // No usable node from either source means nothing is drawn.
                    if (conditionTag == null)
                    {
                        return;
                    }
                    // Only type 2 produces a Rotation; any other type leaves hlinkForChoose null,
                    // and the method returns below.
                    if (conditionTag.Attributes[5695].Type == 2)
                    {
                        double fi1 = double.NaN;
                        double fi2 = double.NaN;
                        // The children supply two angles in degrees. A child missing for either
                        // type leaves that angle NaN.
                        foreach (Dalronia.Xml.IXmlNode data in conditionTag.Children)
                        {
                            switch (data.Attributes[5695].Type)
                            {
                                case 45:
                                    fi1 = double.Parse(((object)data.Attributes[5856]).ToString());
                                    break;
                                case 43:
                                    fi2 = double.Parse(((object)data.Attributes[5856]).ToString());
                                    break;
                                default: break;
                            }
                        }
                        // Degrees are turned into radians. For example 90 and 180 become π/2 and
                        // π.
                        hlinkForChoose = new Rotation(fi1 * System.Math.PI / 180, fi2 * System.Math.PI / 180);
                    }
                    // Returns before m_shared is assigned, so an earlier ShapeContext stays in
                    // effect.
                    if (hlinkForChoose == null)
                    {
                        return;
                    }
                    // The first two lookups in this chain are dereferenced without checks; only
                    // the last one may be null.
                    DocNode mkrTag = spTag.FindChild(436209864).FindChild(436210580).FindChild(436212353);
                    if (mkrTag != null)
                    {
                        Dalronia.Xml.IAttribute apt;
                        // The node type is the string of this attribute, with "ellipse" as the
                        // default whenever the attribute or the node is missing.
                        if ((apt = mkrTag.Attributes[5695]) != null)
                        {
                            linearGradientInfo.NodeType = ((object)apt).ToString();
                        }
                        else
                        {
                            linearGradientInfo.NodeType = "ellipse";
                        }
                    }
                    else
                    {
                        linearGradientInfo.NodeType = "ellipse";
                    }
                    // Kind is always set to the same value on this path.
                    linearGradientInfo.Kind = "rightArrow";
                    // Published before the style lookup and the Rotation call, so methods called
                    // back during drawing see the finished context.
                    m_shared = linearGradientInfo;
                    // Without a style id, nodesByName and FillColor keep whatever ShapeContext set
                    // when it was created.
                    if (styleId != null)
                    {
                        DocNode styleNode = (DocNode)(((Dalronia.Packaging.PackagePart)reader.Context).Relationships[styleId].GetTargetPart().XmlContent);
                        // Maps entry names from attribute 3537 to their nodes; the stroke and fill
                        // methods look shapes up here by name.
                        var gradientLst = new Dictionary<string, DocNode>();
                        foreach (Dalronia.Xml.IXmlNode entry in styleNode.Children)
                        {
                            if (entry.Name.LocalName.Id == 5209)
                            {
                                gradientLst.Add(((object)entry.Attributes[3537]).ToString(), entry as DocNode);
                            }
                        }
                        // ApplyStrokeColor and ApplyStrokeWidth index this map with a name read
                        // from each shape.
                        linearGradientInfo.nodesByName = gradientLst;
                        // Both lookups are dereferenced, so the style part has to contain this
                        // two-level child.
                        DocNode clrTag = styleNode.FindChild(436208361);
                        clrTag = clrTag.FindChild(436208354);

                        Dalronia.Drawing.Colors.ColorValue color2 = null;
                        Dalronia.Xml.IAttribute att;
                        // The color name is looked up in the section formatter's template colors.
                        // An unknown name leaves color2 null, and the later null fallbacks take
                        // over.
                        if ((att = clrTag.Attributes[5695]) != null)
                        {
                            (m_drawingTemplate.Parent as Dalronia.Layout.Formatting.SectionFormatter).
                                Template.colors.TryGetValue(((object)att).ToString(), out color2);
                        }
                        // This becomes the last fallback before black in ApplyStrokeColor, and the
                        // stroke color in ApplyStrokeWidth.
                        linearGradientInfo.FillColor = color2;
                    }
                    // The Rotation receives this renderer and the context, and does the actual
                    // drawing.
                    hlinkForChoose.Process(this, 
                        linearGradientInfo);
                }                
            }                     
        }
        /// <summary>
        /// Finds color in gradient for each shape.
        /// </summary>
        /// <param name="currentElement">table with informattion about gradient</param>
        /// <param name="nodeId">ID of the node</param>
        /// <param name="singleFill">enum that is to find stop in gradient</param>
        public void ApplyStrokeColor(DocNode currentElement, DocNode firstCurrentElement, 
            int nodeId, ShapeRenderer.ScalePhase singleFill)
        {
            // Colors are tried in a fixed order: the shape's own fill, then the named style entry,
            // then the shared FillColor, then black.
            Dalronia.Drawing.Colors.ColorValue totalFamilyColor = null;
            DocNode fillTag;
            // A direct fill on the shape uses stop 0, whatever nodeId is.
            if ((fillTag = currentElement.FindChild(436212675)) != null)
            {
                if ((fillTag = fillTag.FindChild(620761939)) != null)
                {
                    totalFamilyColor = GetStopColor(fillTag, 0, singleFill);
                }
            }
            // The name attribute is read from firstCurrentElement, which may be a different node
            // from the one whose own fill was checked.
            Dalronia.Xml.IAttribute attribute = 
                firstCurrentElement.FindChild(436211818).Attributes[4137];
            if (attribute != null)
            {
                // The style entry's gradient is sampled at nodeId, so shapes in a series get
                // evenly spread colors.
                if ((fillTag = m_shared.nodesByName[((object)attribute).ToString()]) != null)
                {
                    totalFamilyColor = totalFamilyColor ?? 
                        GetStopColor(fillTag.FindChild(436209646),nodeId,singleFill);
                }
            }
            // A null result here means neither the shape nor its style entry gave a color.
            totalFamilyColor = totalFamilyColor ?? m_shared.FillColor;
            // The final fallback is the CSS table's black, so a fill color is always set.
            totalFamilyColor = totalFamilyColor ?? 
                Dalronia.Xml.Styles.CssColorTable.Colors["black"];
            // Sets the fill on the shared canvas, and it remains the current fill for later
            // drawing.
            Destination.SetFillColor(totalFamilyColor);
        }

        /// <summary>
        /// Works like ApplyStrokeColor but for the outline, and also sets the line width. Without
        /// any color it returns early and leaves the canvas stroke untouched.
        /// </summary>
        public void ApplyStrokeWidth(DocNode currentElement, DocNode firstCurrentElement, 
            int nodeId, ShapeRenderer.ScalePhase singleFill)
        {
            Dalronia.Drawing.Colors.ColorValue totalFamilyColor = null;
            DocNode fillTag,lineTag;
            // NaN marks "no width given" until it is replaced by the 2.0 default below.
            double weight = double.NaN;
            Dalronia.Xml.Attributes.LengthAttribute len;
            // Width and color both come from the line child of the shape's own properties; with no
            // line child, only the style and shared fallbacks remain.
            if ((fillTag = currentElement.FindChild(436212675)) != null)
            {
                if ((lineTag = fillTag.FindChild(620760123)) != null)
                {
                    len = lineTag.Attributes[5970] 
                        as Dalronia.Xml.Attributes.LengthAttribute;
                    if (len != null)
                    {
                        // The length is resolved with this renderer as the evaluator and 2.0 as
                        // context, then scaled by AngleScale.
                        weight = len.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, 2.0) 
                            * DrawingMlConverter.AngleScale;
                    }
                    if ((fillTag = lineTag.FindChild(620761939)) != null)
                    {
                        totalFamilyColor = GetStopColor(fillTag, 0, singleFill);
                    }
                }                
            }
            // Name lookup as in ApplyStrokeColor, but this reads the line gradient child of the
            // style entry.
            Dalronia.Xml.IAttribute attribute = 
                firstCurrentElement.FindChild(436211818).Attributes[4137];
            if (attribute != null)
            {
                if ((fillTag = m_shared.nodesByName[((object)attribute).ToString()]) 
                    != null)
                {
                    totalFamilyColor = totalFamilyColor ?? 
                        GetStopColor(fillTag.FindChild(436210661), nodeId, singleFill);
                }
            }
            // There is no black fallback here: a null color skips both the stroke color and the
            // width.
            totalFamilyColor = totalFamilyColor ?? m_shared.FillColor;
            // Returning here keeps whatever stroke color and width the canvas already had.
            if (totalFamilyColor == null)
            {
                return;
            }
            Destination.SetStrokeColor(totalFamilyColor);
            // 2.0 is used when no width attribute was found.
            weight = double.IsNaN(weight) ? 2.0 : weight;
            // The width is divided by the distance the current state's StartArrow2 transform gives
            // for that width, then multiplied by the width. For example, if TransformDistance(2)
            // returned 4, the width set would be 2/4*2 = 1.
            Destination.SetLineWidth(weight/mp_container.State.StartArrow2.TransformDistance(weight)*weight);
        }

        /// <summary>
        /// Gets the color of gradient for each shape.
        /// </summary>
        private Dalronia.Drawing.Colors.ColorValue GetStopColor(DocNode gradStop, int number, ShapeRenderer.ScalePhase singleFill)
        {
            // A null node gives null, so callers fall through to their next color source.
            if (gradStop == null)
            {
                return null;
            }
            var sectionFormatter = (m_drawingTemplate.Parent as Dalronia.Layout.Formatting.SectionFormatter);
            // The count of items in the series comes from GuideCount in the Outer phase and
            // PathCount in the Inner phase.
            int family = singleFill == ShapeRenderer.ScalePhase.Outer ? m_shared.GuideCount : m_shared.PathCount;
            // familyNum is the number of gaps between gradient stops.
            int familyNum = gradStop.Children.Count - 1;
            // A single stop is returned as it is, whatever number is.
            if (familyNum == 0)
            {
                return sectionFormatter.GetColor
                    (gradStop.Children[0] as DocNode);
            }
            // family becomes the last item index, so number/family runs from 0 to 1 across the
            // series.
            family--;
            // Maps the item onto the stop scale. For example 3 stops (familyNum 2), 5 items
            // (family 4) and number 1 give alfa 0.5.
            double alfa = (double)familyNum * (double)number / family;
            int q = (int)alfa;
            // A whole alfa lands exactly on a stop. For example number 2 gives alfa 1.0, which is
            // stop 1.
            if (alfa == q)
            {
                return sectionFormatter.GetColor
                    (gradStop.Children[q] as DocNode);
            }
            // w is the fraction between stop q and stop q+1. With alfa 0.5, q is 0 and w is 0.5,
            // halfway between stops 0 and 1.
            double w = alfa - q;
            Dalronia.Drawing.Colors.ColorValue mainFamily = sectionFormatter.GetColor(gradStop.Children[q] as DocNode);
            Dalronia.Drawing.Colors.ColorValue familyFamily = sectionFormatter.GetColor(gradStop.Children[q + 1] as DocNode);
            // Blends the first three components linearly and keeps the first stop's color space,
            // so both stops are treated as three-component colors.
            return new Dalronia.Drawing.Colors.ColorValue(mainFamily.ColorSpace,
                new double[]{mainFamily.Components[0] + 
                    (familyFamily.Components[0] - mainFamily.Components[0]) * w, mainFamily.Components[1] + 
                    (familyFamily.Components[1] - mainFamily.Components[1]) * w, mainFamily.Components[2] + 
                    (familyFamily.Components[2] - mainFamily.Components[2]) * w});    
        }
        /// <summary>
        /// Process the spPr tag.
        /// </summary>
        /// <param name="spPrTag">spPr tag</param>
        /// <param name="thePosition">position</param>
        public void DrawImage(DocNode spPrTag, Dalronia.Drawing.Matrix2 thePosition)
        {
            // Needs CurrentNode to have been set by Process, so that the embed id resolves against
            // the right part.
            Dalronia.Xml.XmlTree reader = CurrentNode.Content;
            // Two alternative attributes are checked, and the first one present supplies the path.
            Dalronia.Xml.IAttribute embAttributePresent = spPrTag.Attributes.Get(285214448);
            embAttributePresent = embAttributePresent ?? spPrTag.Attributes.Get(285215751);
            if (embAttributePresent != null)
            {
                string filePath = ((object)embAttributePresent).ToString();

                Dalronia.IO.DataSource hisReader = null;

                // Only a missing file is caught and logged as a warning; any other exception from
                // OpenSource propagates.
                try
                {
                    hisReader = reader.OpenSource(filePath, "", mp_readerHolder, spPrTag);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // After this warning hisReader stays null and nothing is drawn.
                    m_log.Warning(Dalronia.Publisher.Events.LogLevel.Warning,
                        "image not found", spPrTag);
                }
                // Everything below runs only for an opened source.
                if (hisReader != null)
                {
                    // ImageEffects gets the properties node, the builder variables and the parent
                    // formatter. Its Process becomes the source's callback and its IsPassThrough
                    // the validation flag.
                    DrawingMlConverter.ImageEffects picturesRel = new 
                        DrawingMlConverter.ImageEffects(spPrTag, mp_shared, m_drawingTemplate.Parent as Dalronia.Layout.Formatting.ContentFormatter);
                    hisReader.Tag = new Dalronia.IO.DataSource.DataSourceCallback(picturesRel.Process);
                    hisReader.ValidationResult = new bool?(picturesRel.IsPassThrough);

                    // The host's resource set returns the page builder for this source, and its
                    // first block supplies both the drawing and the image's bounds.
                    PageSet doc = mp_container.Host.
                                                        Resources.GetOrAppend(hisReader, m_log, null);
                    // A new box built from the canvas bounds' left, bottom, right and top, used
                    // for the clip and as the fit target.
                    BoundingBox firstBBox = new BoundingBox(mp_container.Bounds.Left, mp_container.Bounds.Bottom,
                        mp_container.Bounds.Right, mp_container.Bounds.Top);
                    // The image's natural bounds, which the matrix below maps onto the canvas box.
                    BoundingBox secondBBox = doc.Blocks[0].DefaultValue;
                    Dalronia.Drawing.Matrix2 mmatrix;

                    // Paths with this prefix are scaled uniformly by FitMatrix; other paths use
                    // Matrix2.FromRectangles from the image box to the canvas box.
                    if (filePath.StartsWith("xPath:"))
                    {
                        mmatrix = FitMatrix(firstBBox, secondBBox);
                    }
                    else
                    {
                        mmatrix = Dalronia.Drawing.Matrix2.FromRectangles(secondBBox, firstBBox);
                    }

                    // The saved state is restored at the end, so the position, clip and matrices
                    // below do not leak to later drawing.
                    int mode = mp_container.SaveState();
                    Dalronia.Drawing.Graphics.ClipPath<double> maskPath = new Dalronia.Drawing.Graphics.ClipPath<double>();
                    maskPath.Rect(firstBBox.Left, firstBBox.Bottom, firstBBox.Right, firstBBox.Top);

                    // The placement matrix from ComputeTransform is applied first, before the clip
                    // and the image matrix.
                    if (thePosition != null)
                    {
                        mp_container.ConcatMatrix(thePosition);
                    }

                    mp_container.DrawCircle(firstBBox.Left, firstBBox.Top, 0);
                    mp_container.DrawCircle(firstBBox.Right, firstBBox.Bottom, 0);
                    mp_container.DrawCircle(firstBBox.Left, firstBBox.Bottom, 0);
                    mp_container.DrawCircle(firstBBox.Right, firstBBox.Top, 0);
                    // Clips to the canvas box after the placement matrix and before the image
                    // matrix.
                    mp_container.IntersectClip(maskPath);
                    // Applied last, so the image's own coordinates are mapped into the clipped
                    // box.
                    mp_container.ConcatMatrix(mmatrix);
                    // Draws the first block's drawing over its own bounds inside the transformed,
                    // clipped state.
                    mp_container.DrawSubContext(doc.Blocks[0].Source, doc.Blocks[0].DefaultValue);
                    // Restores to the level saved above.
                    mp_container.RestoreTo(mode);
                }
            }
        }
        /// <summary>
        /// Gets a matrix transforming the rectangle into another reactangle.
        /// </summary>
        private Dalronia.Drawing.Matrix2 FitMatrix(BoundingBox r1, BoundingBox r2)
        {
            // Scales r2 uniformly into r1, using the smaller of the width and height ratios so the
            // whole of r2 fits.
            Dalronia.Drawing.Matrix2 pmatrix = null;
            double left = r2.Left;
            double bottom = r2.Bottom;
            double width = r2.Width;
            double height = r2.Height;
            // For example r1 200x100 and r2 50x50 give the ratios 4 and 2, so the scale is 2.
            double scale = System.Math.Min(r1.Width / width, r1.Height / height);
            // True when the width ratio is the larger, meaning height limits the scale.
            bool first = r1.Width / width > r1.Height / height;
            // In this case left edges are aligned and vertical centres matched. In the example: tx
            // = 0 - 2*0 = 0 and ty = 0 + 50 - 2*25 = 0.
            if (first)
            {
                pmatrix = new Dalronia.Drawing.Matrix2(scale, 0, 0, scale, 
                    r1.Left - scale * left, r1.Bottom + r1.Height / 2 - scale * (bottom + height / 2));
            }
            else
            {
                // Otherwise horizontal centres are matched and bottom edges aligned.
                pmatrix = new Dalronia.Drawing.Matrix2(scale, 0, 0, scale, 
                    r1.Left + r1.Width / 2 - scale * (left + width / 2), r1.Bottom - scale * bottom);    
            }
            return pmatrix;
        }
        /// <summary>
        /// Walks a shape tree depth-first in document order: group nodes recurse and path nodes are
        /// drawn, and other children are skipped.
        /// </summary>
        internal void ProcessChildren(Dalronia.Xml.IXmlNode gs, ShapeRenderer.ScalePhase singleFill)
        {
            foreach (Dalronia.Xml.IXmlNode child in gs.Children)
            {
                // Groups recurse with the same phase, so nested paths are scaled with the same
                // guide set.
                if (child.Name.LocalName.Id == 3977)
                {
                    ProcessChildren(child, singleFill);
                }
                if (child.Name.LocalName.Id == 3972)
                {
                    DrawPath(child, singleFill);
                }
            }
        }
        /// <summary>
        /// Scales the path's own coordinate space to the shape size, replays its commands onto the
        /// canvas, sets the paint mode and then restores the canvas state.
        /// </summary>
        private void DrawPath(Dalronia.Xml.IXmlNode currentElement, ShapeRenderer.ScalePhase singleFill)
        {            
            Dalronia.Xml.Attributes.LengthAttribute referenceLength1;
            Dalronia.Xml.Attributes.LengthAttribute referenceLength2;
            // A scale of 1 is kept on an axis whose reference size attribute is absent.
            double px = 1;
            double py = 1;
            // The x scale is the shape width divided by the path's declared width. Outer reads
            // guideValues and Inner reads derivedValues, both under the key "w".
            if ((referenceLength1 = currentElement.Attributes[5970] as Dalronia.Xml.Attributes.LengthAttribute) != null)
            {
                switch (singleFill)
                {
                    case ShapeRenderer.ScalePhase.Outer:
                        // For example a shape width of 200 and a path width of 100 give px = 2.
                        px = m_shared.guideValues["w"] / referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                        break;
                    case ShapeRenderer.ScalePhase.Inner:
                        px = m_shared.derivedValues["w"] / referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                        break;
                }
            }

            // The y scale comes the same way, from the "h" entry.
            if ((referenceLength2 = currentElement.Attributes[2423] as 
                Dalronia.Xml.Attributes.LengthAttribute) != null)
            {
                switch (singleFill)
                {
                    case ShapeRenderer.ScalePhase.Outer:
                        py = m_shared.guideValues["h"] / referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                        break;
                    case ShapeRenderer.ScalePhase.Inner:
                        py = m_shared.derivedValues["h"] / referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                        break;
                }
            }
            // Saved so the scale and line width below apply only to this path.
            int mode = mp_container.SaveState();
            mp_container.ConcatMatrix(new Dalronia.Drawing.Matrix2(px, 0, 0, py, 0, 0));
            // The line width is divided by sqrt(px² + py²). For example px = py = 2 divides it by
            // about 2.83.
            mp_container.SetLineWidth(mp_container.State.StrokeWidth / System.Math.Sqrt(px * px + py * py));
            // px and py are reused from here on as the current pen position, starting at the
            // origin.
            px = 0;
            py = 0;
            // Children are replayed in order, and each command updates the tracked pen position
            // that the arc command needs.
            foreach (Dalronia.Xml.IXmlNode sett in currentElement.Children)
            {
                // Each point child holds x and y lengths scaled by AngleScale. This command sets
                // the origin and also becomes the pen position.
                if (sett.Name.LocalName.Id == 3472)
                {
                    Dalronia.Xml.IXmlNode settings = ((DocNode)sett).FindChild(620761204);
                    referenceLength1 = settings.Attributes[6057] as Dalronia.Xml.Attributes.LengthAttribute;
                    referenceLength2 = settings.Attributes[6091] as Dalronia.Xml.Attributes.LengthAttribute;
                    // The assignments inside the call update the tracked position in the same
                    // step.
                    mp_container.SetOrigin(px = referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) *
                        DrawingMlConverter.AngleScale, py = referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale);
                }
                else if (sett.Name.LocalName.Id == 3144)
                {
                    // Same point reading as above, but the point is passed to MoveTo.
                    Dalronia.Xml.IXmlNode settings = ((DocNode)sett).FindChild(620761204);
                    referenceLength1 = settings.Attributes[6057] as Dalronia.Xml.Attributes.LengthAttribute;
                    referenceLength2 = settings.Attributes[6091] as Dalronia.Xml.Attributes.LengthAttribute;
                    mp_container.MoveTo(px = referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale,
                        py = referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale);
                }
                else if (sett.Name.LocalName.Id == 256)
                {
                    // a and b are the two arc radii, scaled by AngleScale.
                    double a = DrawingMlConverter.AngleScale * 
                        ((LengthAttribute)sett.Attributes[6028] ).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                    double b = DrawingMlConverter.AngleScale * 
                        ((LengthAttribute)sett.Attributes[2561] ).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill);
                    // The start angle is scaled by ArcScale and subtracted from 2π; a result of 2π
                    // or more wraps down by one turn.
                    double lambda1 = 2 * System.Math.PI - 
                        ((LengthAttribute)sett.Attributes[5088] ).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.ArcScale;
                    // For example a start of 0 gives exactly 2π, which wraps to 0.
                    if (lambda1 >= 2 * System.Math.PI)
                    {
                        lambda1 -= 2 * System.Math.PI;
                    }
                    // The sweep is scaled by ArcScale; lambda3 is the angle at the end of the arc.
                    double lambda2 = ((LengthAttribute)sett.Attributes[5275] ).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.ArcScale;
                    double lambda3 = lambda1 - lambda2;
                    // The centre is worked back from the current pen position. For example pen
                    // (10, 0), a = b = 10 and lambda1 0 give the centre (0, 0).
                    double c = px - a * System.Math.Cos(lambda1);
                    double d = py + b * System.Math.Sin(lambda1);
                    // Angles are passed negated, and the last flag is true only for a negative
                    // sweep.
                    mp_container.AddRoundedRectangle(c, d, a, b, -lambda1, -lambda3, (lambda2 >= 0 ? 0 : 1) == 1 ? true : false);
                    // The pen moves to the arc's end. Continuing the example with a scaled sweep
                    // of π/2: lambda3 is -π/2, so px = 0 and py = 0 - 10*sin(-π/2) = 10.
                    px = c + a * System.Math.Cos(lambda3);
                    py = d - b * System.Math.Sin(lambda3);
                }
                else if (sett.Name.LocalName.Id == 1199)
                {
                    // Three point children in order: first control point, second control point,
                    // end point. The end point becomes the pen position.
                    referenceLength1 = sett.Children[0].Attributes[6057] as Dalronia.Xml.Attributes.LengthAttribute;
                    referenceLength2 = sett.Children[0].Attributes[6091] as Dalronia.Xml.Attributes.LengthAttribute;
                    double cX2 = ((LengthAttribute) sett.Children[1].Attributes[6057] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    double cY2 = ((LengthAttribute) sett.Children[1].Attributes[6091] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    px = ((LengthAttribute) sett.Children[2].Attributes[6057] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    py = ((LengthAttribute) sett.Children[2].Attributes[6091] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    // The first control point is resolved inline here; the second control point
                    // and the end point were resolved above.
                    mp_container.SetLastPoint(referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * 
                        DrawingMlConverter.AngleScale, referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale, cX2, cY2,
                        px, py);
                }
                else if (sett.Name.LocalName.Id == 4235)
                {
                    // Two point children: the control point, then the end point, which becomes the
                    // pen position.
                    referenceLength1 = sett.Children[0].Attributes[6057] as Dalronia.Xml.Attributes.LengthAttribute;
                    referenceLength2 = sett.Children[0].Attributes[6091] as Dalronia.Xml.Attributes.LengthAttribute;
                    px = ((LengthAttribute) sett.Children[1].Attributes[6057] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    py = ((LengthAttribute) sett.Children[1].Attributes[6091] )
                        .GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale;
                    // The control point is resolved inline here; px and py already hold the end
                    // point.
                    mp_container.QuadraticCurveTo(referenceLength1.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale,
                        referenceLength2.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, this, singleFill) * DrawingMlConverter.AngleScale, px, py);
                }
                else if (sett.Name.LocalName.Id == 880)
                {
                    // Closes the current subpath; the tracked pen position is not changed.
                    mp_container.ClosePath();
                }
            }
            // Starts from stroke and fill; each attribute below narrows the mode with a bitwise
            // AND.
            Dalronia.Drawing.PaintMode paintMode = Dalronia.Drawing.PaintMode.StrokeAndFill;
            // This attribute type narrows the mode to fill.
            if (currentElement.Attributes[5176] != null 
                && currentElement.Attributes[5176].Type == 2)
            {
                paintMode &= Dalronia.Drawing.PaintMode.Fill;
            }
            // This attribute type narrows the mode to stroke.
            if (currentElement.Attributes[2029] != null 
                && currentElement.Attributes[2029].Type == 4)
            {
                paintMode &= Dalronia.Drawing.PaintMode.Stroke;
            }
            // The path is painted with the current fill and stroke while the scaling is still in
            // effect.
            Destination.SetFillMode(PresentationHelpers.ToPenStyle(paintMode));
            // Restores the state saved before scaling, so the next path starts clean.
            mp_container.RestoreTo(mode);
        }
#pragma warning disable 1591
        /// <summary>
        /// Part of IAttributeEvaluator: returns the UnitMath factor between the two kinds and
        /// ignores context.
        /// </summary>
        public double GetScaledValue(AttributeKind fromKind,
            AttributeKind toKind, object context)
        {
            return UnitMath.GetFactor(fromKind, toKind);
        }
        /// <summary>
        /// Delegates the conversion to UnitMath and passes the caller's context through.
        /// </summary>
        public double GetOperandValue(AttributeKind fromKind,
            AttributeKind toKind, CollectionAction action,
            out AttributeKind resultKind, object context)
        {
            return UnitMath.Convert(fromKind, toKind, action, out resultKind, null, context);
        }
        /// <summary>
        /// Throws for every call, so any evaluation that needs to pick among candidate attributes
        /// fails when this class is the evaluator.
        /// </summary>
        public Dalronia.Xml.IAttribute SelectAttribute(Dalronia.Xml.IAttribute[] candidates, Tag tag, object context)
        {
            throw new NotSupportedException();
        }
#pragma warning restore 1591
        /// <summary>
        /// Chooses the guide set: Outer reads GuideCount and guideValues, and Inner reads PathCount
        /// and derivedValues.
        /// </summary>
        public enum ScalePhase
        {
            Outer,
            Inner,
        }
    }
}
