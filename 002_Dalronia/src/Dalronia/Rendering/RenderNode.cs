/*
 * Builds drawable nodes from spreadsheet drawing elements. The RenderNode constructor takes
 * children of the element by numeric id (anchor, shadow, geometry, outline) and finds a style key.
 * It registers the first node seen for each key in keyMap and links Parent from parentMap, then
 * computes Bounds and Transform against the top entry of transformStack. ComputeBounds places the
 * node from offsets and extents measured down from the parent's top and builds the transform from
 * rotation and flip attributes. LayerShape adjusts those bounds by proportional insets and, in
 * Process, draws a rectangle and a page inside a named content layer.
 */
namespace Dalronia.Rendering
{
    using System;
    using System.Collections.Generic;
    using Dalronia.Collections;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.n5619;
    using Dalronia.Publisher.Documents;
    using Dalronia.Publisher.n2259;
    using Dalronia.Styling;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using AffineTransform = Dalronia.Drawing.Matrix2;
    using ExportOptions = Dalronia.BoundingBox;

    internal abstract class RenderNode
    {
        internal RenderContext Context;

        private string name;

        private SpreadsheetElement element;

        /// <summary>
        /// Set by the constructor from ComputeBounds and possibly changed again by a subclass
        /// constructor such as LayerShape's.
        /// </summary>
        internal ExportOptions Bounds;

        internal double Rotation;

        internal SpreadsheetElement Anchor;

        internal SpreadsheetElement Shadow;

        internal SpreadsheetElement Outline;

        /// <summary>
        /// Reset to identity on each ComputeBounds call, then combined with the transform from the
        /// stack in the constructor.
        /// </summary>
        private AffineTransform transform;

        internal RenderNode Parent;

        private ShapeStyleKey key;

        internal SpreadsheetElement Geometry;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public ShapeStyleKey Key
        {
            get
            {
                return key;
            }
        }

        public SpreadsheetElement Element
        {
            get
            {
                return element;
            }
        }

        public ExportOptions Extent
        {
            get
            {
                return Bounds;
            }
        }

        public AffineTransform Transform
        {
            get
            {
                return transform;
            }
        }

        /// <summary>
        /// Tries two child ids in turn, then goes down two more levels; any missing level gives
        /// null, so such a node has no Key and is never put in keyMap.
        /// </summary>
        internal ShapeStyleKey FindResourceRef()
        {
            SpreadsheetElement np = element.n60B2(536873798);
            if (np == null)
            {
                np = element.n60B2(536873795);
            }
            if (np == null)
            {
                return null;
            }
            SpreadsheetElement np2 = np.n60B2(536873797);
            if (np2 == null)
            {
                return null;
            }
            SpreadsheetElement np3 = np2.n60B2(536874064);
            if (np3 != null)
            {
                return new ShapeStyleKey(np3);
            }
            return null;
        }

        /// <summary>
        /// Starts empty and is replaced as a whole by LoadStyles or the setter.
        /// </summary>
        private Dictionary<int, Style> borderStyles = new Dictionary<int, Style>();

        public Dictionary<int, Style> BorderStyles
        {
            get
            {
                return borderStyles;
            }
            set
            {
                borderStyles = value;
            }
        }

     
        //Constructors
        public RenderNode(XmlNode node, RenderContext context, Stack<TransformState> transformStack, KeyValueMap<ShapeStyleKey,RenderNode> keyMap,KeyValueMap<ShapeStyleKey,RenderNode> parentMap)
        {
            // The cast throws InvalidCastException when node is not a SpreadsheetElement.
            this.element = (SpreadsheetElement)node;
            this.Context = context;
            Anchor = this.element.n60B2(536875370);
            // Shadow is set only when both nested children exist; otherwise it stays null.
            SpreadsheetElement attr = this.element.n60B2(620758832);
            if (attr!= null)
            {
                SpreadsheetElement np2 = attr.n60B2(620758833);
                if (np2 != null)
                {
                    Shadow = np2.n60B2(620761258);
                }
            }
           
            // Geometry falls back to a second child id; Outline likewise tries two ids, but only
            // when Geometry exists.
            Geometry = this.element.n60B2(536874930);
            if (Geometry == null)
            {
                Geometry = this.element.n60B2(536872793);
            }
            if (Geometry != null)
            {
                Outline = Geometry.n60B2(620760303);
            }
            if (Outline == null && Geometry != null)
            {
                Outline = Geometry.n60B2(620758001);
            }
            key = FindResourceRef();
           
            // Only the first node with a given key is registered; a later node with the same key
            // is not added and gets no Parent from parentMap.
            if (key != null && !keyMap.ContainsKey(key))
            {
                keyMap.Add(key, this);
                if (parentMap != null && parentMap.ContainsKey(key))
                {
                    Parent = parentMap[key];
                }
            }
            // Parent must be set before this call, because ComputeBounds falls back to it when the
            // node has no placement of its own. transformStack must not be empty, since Stack.Peek
            // throws InvalidOperationException on an empty stack.
            Bounds = ComputeBounds(transformStack.Peek().Bounds);
            transform = transform.Multiply(transformStack.Peek().Transform);
        }


        //Methods

        internal void LoadStyles(SpreadsheetElement anchor)
        {
            // Leaves borderStyles unchanged when the anchor has no styles child.
            SpreadsheetElement stylesNode = anchor.SelectSingleNode(new int[] { 620759452 });
            if (stylesNode != null)
            {
                borderStyles = Context.n62E7.n60A2.n6076.n62F1(stylesNode);
            }
        }

        /// <summary>
        /// Tries four child ids in order and expects one of them to exist with a child carrying
        /// attribute 2755. That attribute's text becomes the name LayerShape uses for its layer.
        /// </summary>
        internal string GetName()
        {
            SpreadsheetElement np = element.n60B2(536873798);
            if (np == null)
            {
                np = element.n60B2(536873795);
            }
            if (np == null)
            {
                np = element.n60B2(536873793);
            }
            if (np == null)
            {
                np = element.n60B2(536873796);
            }
            SpreadsheetElement np2 = np.n60B2(536871679);
            return np2.Attributes[2755].ToString();
        }

        /// <summary>
        /// Values are divided by n62E7.n642A and measured downward from parentBounds.Top. For
        /// example, with parent Left 10 and Top 100, offsets 5 and 20 and extents 30 and 40, the
        /// result is left 15, bottom 40, right 45, top 80.
        /// </summary>
        internal ExportOptions ComputeBounds(ExportOptions parentBounds)
        {
            double num = 0;
            double num2 = 0;
            double num3 = 0;
            double num4 = 0;
            SpreadsheetElement properties = element.n60B2(536874930);
            if (properties == null)
            {
                properties = element.n60B2(536872793);
            }
            SpreadsheetElement np = null;
            if (properties != null)
            {
                np = properties.n60B2(620761752);
            }
            ExportOptions result = new ExportOptions(0d, 0d, 0d, 0d);
            // Identity is set even when the method returns Parent's bounds, so a node placed
            // through its Parent keeps an identity transform of its own.
            transform = new AffineTransform(1d, 0d, 0d, 1d, 0d, 0d);
            if (np != null)
            {
                SpreadsheetElement np2 = np.n60B2(620758498);
                num = ((NumberAttribute)np2.Attributes[1057]).Number / n62E7.n642A;
                num2 = ((NumberAttribute)np2.Attributes[1063]).Number / n62E7.n642A;
                SpreadsheetElement np3 = np.n60B2(620759902);
                num3 = ((NumberAttribute)np3.Attributes[4751]).Number / n62E7.n642A;
                num4 = ((NumberAttribute)np3.Attributes[4783]).Number / n62E7.n642A;
                result = new ExportOptions(num3 + parentBounds.Left, parentBounds.Top - num4 - num2, parentBounds.Left + num3 + num, parentBounds.Top - num4);
                if (np.Attributes[3534] != null)
                {
                    // Rotation is not reset when the attribute is missing, so a second call keeps
                    // the earlier angle. A stored 5400000 gives π/2, since 10800000 maps to π.
                    Rotation = ((NumberAttribute)np.Attributes[3534]).Number * 3.1415926535897931d / 10800000.0d;
                }
                // Passes Rotation and the centre of result, (Left + Width/2, Bottom + Height/2),
                // to AffineTransform.n33A8 before any flips are applied.
                transform = transform.Multiply(AffineTransform.n33A8(Rotation, result.Width / 2d + result.Left, result.Height / 2d + result.Bottom));
                if (np.Attributes[1652] != null)
                {
                    // Read as a, b, c, d, e, f, this matrix sends x to Left + Right − x, so with
                    // Left 15 and Right 45 the point 15 maps to 45. The next matrix does the same
                    // for y with Top + Bottom.
                    transform = transform.Multiply(new AffineTransform(-1, 0, 0, 1, result.Left + result.Right, 0));
                }
                if (np.Attributes[1653] != null)
                {
                    transform = transform.Multiply(new AffineTransform(1, 0, 0, -1, 0, result.Top + result.Bottom));
                }
            }
            else if (Parent != null)
            {
                // Parent's bounds are computed again against this node's parentBounds, and that
                // call resets Parent's own transform.
                return Parent.ComputeBounds(parentBounds);
            }
            return result;
        }


        /// <summary>
        /// Does nothing in the base class; subclasses draw here.
        /// </summary>
        public virtual void Process(IPublisherCanvas canvas, int index)
        {
        }
    }
    internal class LayerShape : RenderNode
    {
        /// <summary>
        /// Requires one of the two children to exist, since np is used without a null check. With
        /// no inset attributes, the bounds stay as computed by the base constructor.
        /// </summary>
        public LayerShape(XmlNode node, RenderContext context, Stack<TransformState> transformStack, KeyValueMap<ShapeStyleKey,RenderNode> keyMap, KeyValueMap<ShapeStyleKey,RenderNode> parentMap)
            : base(node, context, transformStack, keyMap, parentMap)
        {
            SpreadsheetElement np = Element.n60B2(536871322);
            if (np == null)
            {
                np = Element.n60B2(620757402);
            }
            SpreadsheetElement np2 = np.n60B2(620761023);
            if (np2 != null)
            {
                if (np2.Attributes.Count == 0)
                {
                    return;
                }
                double X = 0;
                if (np2.Attributes[2248] != null)
                {
                    // Each value is a share of the size, where 100000 is the full width or height.
                    // For example, with Width 200, a left value of 10000 moves Left by −20 and a
                    // right value of 5000 moves Right by +10; top and bottom work the same way
                    // with Height.
                    X = -((NumberAttribute)np2.Attributes[2248]).Number * Bounds.Width / 100000.0;
                }
                double Y = 0;
                if (np2.Attributes[292] != null)
                {
                    Y = -((NumberAttribute)np2.Attributes[292]).Number * Bounds.Height / 100000.0;
                }
                double num = 0;
                if (np2.Attributes[3354] != null)
                {
                    num = ((NumberAttribute)np2.Attributes[3354]).Number * Bounds.Width / 100000.0;
                }
                double num2 = 0;
                if (np2.Attributes[4207] != null)
                {
                    num2 = ((NumberAttribute)np2.Attributes[4207]).Number * Bounds.Height / 100000.0;
                }
                // Arguments are in left, bottom, right, top order, as in ComputeBounds.
                Bounds = new ExportOptions(Bounds.Left + X, Bounds.Bottom + Y, Bounds.Right + num, Bounds.Top + num2);
            }
        }

        /// <summary>
        /// Gets page from canvas.n1F24.Resources.n3217 for this node's element, then wraps the
        /// drawing in a content layer named from GetName and adds that layer to the default order.
        /// The calls come in pairs: the id from n1F1A goes back to n1F2A last, and the id from
        /// n3C94 goes to n3C97. Any new drawing must go between these pairs. The first page of page
        /// is drawn into Bounds, so at least one page must exist.
        /// </summary>
        public override void Process(IPublisherCanvas canvas, int index)
        {
            RenderOptions page = canvas.n1F24.Resources.n3217(Context.n6401(Element),canvas.Log,(ExportOptions)null);
            String layer = GetName();
            int graphicsId = canvas.Dest.n1F1A();
            var contentLayer = canvas.n1F24.OC.Add(layer,layer);
            canvas.n1F24.OC.Default.n2CA5 = true;
            canvas.n1F24.OC.Default.Order.Add(contentLayer,layer);
            int layerId = canvas.Dest.n3C94(contentLayer);
            canvas.Dest.n2DE4(Transform);
            canvas.Dest.n2013(Colors.n339D);
            canvas.Dest.n2011(5d);
            canvas.Dest.Rect(Bounds);
            canvas.Dest.n1F35();
            canvas.Dest.n31CC(page.Pages[0].Dest,Bounds);
            canvas.Dest.n3C97(layerId);
            canvas.Dest.n1F2A(graphicsId);
        }
    }
}
