/*
 * Builds a tree of shape elements from a group element at construction time, then renders that
 * tree inside an optional content group. The constructor pushes a graphics state holding this
 * group's transform onto the shared states stack, so that every child constructor, including
 * nested groups, reads it through Peek; each push is paired with a pop before the constructor
 * returns. Frame children that carry a Source also follow package relationships from a data model
 * part to a drawing part, and that drawing's shape nodes are added as further children. Process
 * replays the children in the order they were collected, under a clip and this group's transform.
 */
using System.Collections.Generic;

using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Packaging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    class ContentGroup : ShapeElement
    {
        private const int ShapeTag = 4988;
        private const int ConnectorTag = 1282;
        private const int GroupTag = 2408;
        private const int LinkTag = 4023;
        private const int FrameTag = 2366;

        /// <summary>
        /// The relationship constants are matched against element names and attributes in parts
        /// reached through a frame's Source, not in the group element itself.
        /// </summary>
        private const int RelationshipIdAttribute = 285214280;
        private const int RelationshipListTag = 436209545;
        private const int DrawingTreeTag = 805311435;
        private const int AlternateDrawingTreeTag = 822088651;

        private const int GroupPropertiesTag = 536873322;
        private const int TransformTag = 620763060;
        private const int ExtentTag = 620757830;
        private const int OffsetTag = 620757833;
        private const int WidthAttribute = 1278;
        private const int HeightAttribute = 1284;
        private const int XAttribute = 6057;
        private const int YAttribute = 6091;

        /// <summary>
        /// Set once in the constructor from the parent's bounds; Process does not read it.
        /// </summary>
        BoundingBox groupBounds;

        private List<ShapeElement> children = new List<ShapeElement>();

        /// <summary>
        /// The constructor fills this list, and Process walks it in that order. Assigning a new
        /// list replaces what the constructor built.
        /// </summary>
        public List<ShapeElement> Children
        {
            get { return children; }
            set { children = value; }
        }

        public ContentGroup(IXmlNode node, ElementProcessor document, Stack<GraphicsState> states, TagMap<ShapeKey, ShapeElement> shapes, TagMap<ShapeKey, ShapeElement> sharedShapes)
            : base(node, document, states, shapes, sharedShapes)
        {
            // Taken from the parent's state before this group pushes its own, so the offset is
            // measured inside the enclosing bounds.
            groupBounds = ComputeBounds2(states.Peek().Bounds);
            // The pushed state keeps the parent's bounds but carries this group's Transform, so
            // children built below see it on top of the stack. It is popped at the end of the
            // constructor.
            states.Push(new GraphicsState(states.Peek().Bounds, Transform));

            // A child is tested against every tag in turn, and one that matches none is skipped.
            // Children keep their document order.
            foreach (XmlElement child in Element.Children)
            {
                if (child.Name.Code == ShapeTag || child.Name.Code == ConnectorTag)
                {
                    StrokedShape shape = new StrokedShape(child, document, states, shapes, sharedShapes);
                    children.Add(shape);
                } 
                
                if (child.Name.Code == GroupTag)
                {
                    ContentGroup group = new ContentGroup(child, document, states, shapes, sharedShapes);
                    children.Add(group);
                }

                if (child.Name.Code == LinkTag)
                {
                    PageLinkShape link = new PageLinkShape(child, document, states, shapes, sharedShapes);
                    children.Add(link);
                }

                if (child.Name.Code == FrameTag)
                {
                    PaintElement frame = new PaintElement(child, document, states, shapes, sharedShapes);
                    children.Add(frame);
                
                    // A frame without a Source is kept as a plain child, and no relationship
                    // lookup happens.
                    if (frame.Source != null)
                    {	
                        // The drawing's shapes are built under the frame's own bounds and
                        // transform, so they are placed relative to the frame. The state is popped
                        // once the drawing has been read.
                        states.Push(new GraphicsState(frame.ComputeBounds(states.Peek().Bounds), frame.Transform));

                        XmlTree tree = child.Tree;
                        // The null-conditional means a Source without this attribute yields null,
                        // and the lookup below is skipped.
                        string relationshipId = frame.Source.Attributes.Get(RelationshipIdAttribute)?.ToString();
                        if (relationshipId != null)
                        {
                            // The tree's UserData holds the package part whose relationship table
                            // resolves the id to the data model part.
                            XmlElement dataModel = (XmlElement)((PackagePart)tree.UserData).Relationships[relationshipId].GetTargetPart().XmlContent;
                            XmlElement relationshipList = null;
                            if (dataModel != null)
                            {
                                relationshipList = dataModel.FindChild(RelationshipListTag);
                            }

                            // May return null, in which case no drawing is loaded for this frame.
                            string drawingId = PresentationHelpers.ReadFontFace(relationshipList);
                            if (drawingId != null)
                            {
                                XmlElement drawing = (XmlElement)((PackagePart)tree.UserData).Relationships[drawingId].GetTargetPart().XmlContent;
                                XmlElement drawingTree = null;
                                if (drawing != null)
                                {
                                    drawingTree = drawing.FindChild(DrawingTreeTag);
                                }
                                // The alternate tag is tried only when the drawing part exists but
                                // has no child under the first tag.
                                if (drawing != null && drawingTree == null)
                                {
                                    drawingTree = drawing.FindChild(AlternateDrawingTreeTag);
                                }
                                if (drawingTree != null)
                                {
                                    // Runs before the loop, so the ShapeTag comparison below is
                                    // made against the rewritten tree.
                                    PresentationHelpers.RewritePresentationNamespace(drawingTree);

                                    foreach (IXmlNode drawingNode in drawingTree.Children)
                                    {
                                        // Only shape nodes from the drawing are taken. Connectors,
                                        // groups, links and frames found there are ignored.
                                        if (drawingNode.Name.Code == ShapeTag)
                                        {
                                            StrokedShape shape = new StrokedShape(drawingNode, document, states, shapes, sharedShapes);
                                            children.Add(shape);
                                        }
                                    }
                                }
                            }
                        }

                        states.Pop();
                    }
                    
                }
            }

            states.Pop();
        }

        /// <summary>
        /// Converts the group's offset and extent from EMU to points by dividing by EmuPerPoint,
        /// then places them inside outer, with y measured downward from outer.Top. For example,
        /// with outer Left 0 and Top 540, and x 10, y 20, width 100, height 50, the result is (10,
        /// 470, 110, 520). Without group properties or a transform, all four values stay 0, giving
        /// a zero-size box at the outer top-left corner.
        /// </summary>
        public BoundingBox ComputeBounds2(BoundingBox outer)
        {
            double width = 0;
            double height = 0;
            double x = 0;
            double y = 0;
            XmlElement properties = Element.FindChild(GroupPropertiesTag);
            if (properties != null)
            {
                XmlElement transform = properties.FindChild(TransformTag);
                if (transform != null)
                {
                    XmlElement extent = transform.FindChild(ExtentTag);
                    width = ((NumberAttribute)extent.Attributes[WidthAttribute]).Number / PresentationDocument.EmuPerPoint;
                    height = ((NumberAttribute)extent.Attributes[HeightAttribute]).Number / PresentationDocument.EmuPerPoint;
                    XmlElement offset = transform.FindChild(OffsetTag);
                    x = ((NumberAttribute)offset.Attributes[XAttribute]).Number / PresentationDocument.EmuPerPoint;
                    y = ((NumberAttribute)offset.Attributes[YAttribute]).Number / PresentationDocument.EmuPerPoint;
                }
            }
            return new BoundingBox(x + outer.Left, outer.Top - y - height, outer.Left + x + width, outer.Top - y);
        }

        /// <summary>
        /// Wraps the children in an optional content group named after this element, clips to it
        /// and applies Transform before each child draws.
        /// </summary>
        public override void Process(IRenderContext context, int pageNumber)
        {
            string name = GetName();
            int savedState = context.Source.SaveState();

            // The group is registered with the factory's selections and appended to the default
            // order under the same name, and the default configuration's BaseState is set to true.
            OptionalContentGroup group = context.Factory.Selections.Add(name, name);
            context.Factory.Selections.Default.BaseState = true;
            context.Factory.Selections.Default.Order.Add(group, name);

            int shapevis = context.Source.AddClip(group);
            context.Source.ConcatMatrix(Transform);

            foreach (ShapeElement child in children)
            {
                child.Process(context, pageNumber);
            }

            // The clip depth from AddClip is restored first, then the state saved at entry,
            // undoing the clip and the matrix in reverse order.
            context.Source.RestoreDepth(shapevis);
            context.Source.RestoreTo(savedState);

        }
    }
}
