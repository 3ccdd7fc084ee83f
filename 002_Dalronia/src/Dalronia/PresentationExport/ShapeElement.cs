/*
 * Defines the base shape built from one shape element of a slide, plus a subclass that draws a
 * referenced image. The base constructor finds the element's style, non-visual, properties and
 * text nodes. It registers the shape in the slide's map under its ShapeKey and, when the master
 * map holds the same key, links that master shape so it can supply a missing position. It then
 * computes bounds relative to the parent bounds on top of the state stack and combines its own
 * rotation and flip matrix with the parent transform. The image subclass moves the edges of those
 * bounds by a percentage rectangle and draws the image's first page under the shape's transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Drawing;
using Dalronia.Collections;
using Dalronia.Charting;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    /// <summary>
    /// Subclasses override Process to draw themselves. The base version draws nothing.
    /// </summary>
    internal abstract class ShapeElement //Shape
    {
        internal ElementProcessor document;
		private string id;
        private XmlElement element;

        internal BoundingBox bounds;
        internal double rotation;//Rotation in radians
        internal XmlElement styleNode;
        internal XmlElement hyperlinkNode;
        protected XmlElement fillNode;
        protected XmlElement lineNode;
        internal XmlElement textNode;
        /// <summary>
        /// ComputeBounds resets this to identity and rebuilds it from rotation and flips. The
        /// constructor then multiplies it by the parent's transform.
        /// </summary>
        private AffineMatrix transform;//Transformation Matrix for every element
        /// <summary>
        /// Set only when this shape is the first registered under its key and the master map holds
        /// the same key. ComputeBounds uses it when the shape has no transform element of its own.
        /// </summary>
        internal ShapeElement inheritedShape; //Copy of the shape from master slide
        public String Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        private ShapeKey key;
        public ShapeKey Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// Looks for a nested key element under the first non-visual properties child found among
        /// two candidates. It returns null if any step is missing, and such a shape is not
        /// registered in any map.
        /// </summary>
        internal ShapeKey ReadShapeKey()
        {
            XmlElement props = element.GetChild(536874616);
            if (props == null) props = element.GetChild(536874613);
            if (props == null) return null;
            XmlElement inner = props.GetChild(536874615);
            XmlElement keyNode = null;
            if (inner != null) keyNode = inner.GetChild(536874926);
            if (keyNode != null) return new ShapeKey(keyNode);
            return null;
        }
        internal XmlElement propertiesNode;
        public XmlElement Element
        {
            get
            {
                return element;
            }
        }

        public BoundingBox Bounds
        {
            get
            {
                return bounds;
            }
        }

        public AffineMatrix Transform
        {
            get
            {
                return transform;
            }
        }
        private Dictionary<int, Dalronia.Numbering.Style> styles = new Dictionary<int, Dalronia.Numbering.Style>();
        public Dictionary<int, Dalronia.Numbering.Style> Styles
        {
            get
            {
                return styles;
            }
            set
            {
                styles = value;
            }
        }
        /// <summary>
        /// The order of steps matters. The key lookup must come before ComputeBounds so that an
        /// inherited master shape is available when the element has no transform of its own. The
        /// states stack must hold at least one entry, because its top is peeked for the parent
        /// bounds and transform.
        /// </summary>
        public ShapeElement(Xml.IXmlNode element, ElementProcessor document, Stack<GraphicsState> states, TagMap<ShapeKey, ShapeElement> shapes, TagMap<ShapeKey, ShapeElement> masterShapes)
        {
            this.element = (XmlElement)element;
            this.document = document;
            styleNode = this.element.GetChild(536876592);
            if (styleNode != null)
            {
                // The formatter refreshes the style node before the shape's own style map is
                // loaded from it.
                document.RenderContext.Formatter.RefreshStyle(styleNode);
                LoadStyles(styleNode);
            }
            XmlElement nonVisual = this.element.GetChild(620759355);
            if (nonVisual != null)
            {
                XmlElement nonVisualProps = nonVisual.GetChild(620759356);
                if (nonVisualProps != null)
                {
                    hyperlinkNode = nonVisualProps.GetChild(620762399);
                }
                if (nonVisualProps != null)
                {
                    fillNode = nonVisualProps.GetChild(436211998);
                }
                if (nonVisualProps != null)
                {
                    lineNode = nonVisualProps.GetChild(318767927);
                }
            }
            // The properties container comes from one of two child kinds. The text node is then
            // looked up under it, trying a second child id when the first is absent.
            propertiesNode = this.element.GetChild(536875971);
            if (propertiesNode == null)
            {
                propertiesNode = this.element.GetChild(536873322);
            }
            if (propertiesNode != null)
            {
                textNode = propertiesNode.GetChild(620761198);
            }
            if (textNode == null && propertiesNode != null)
            {
                textNode = propertiesNode.GetChild(620758214);
            }
            key = ReadShapeKey();
            // Only the first shape with a given key is stored. A later duplicate is neither stored
            // nor linked to a master shape, and a shape without a key is skipped.
            if (key != null && !shapes.ContainsKey(key))
            {
                shapes.Add(key, this);
                if (masterShapes != null && masterShapes.ContainsKey(key))
                {
                    inheritedShape = masterShapes[key];

                }
            }
            bounds = ComputeBounds(states.Peek().Bounds);
            // The local rotation and flip matrix from ComputeBounds is multiplied by the parent
            // transform.
            transform = transform.Multiply(states.Peek().Transform);
        }
        internal void LoadStyles(XmlElement styleNode)
        {
            // Without the nested style element, the styles map keeps its previous contents.
            XmlElement style = styleNode.SelectSingleNode(new int[] { 620760176 });
            if (style != null)
            {
                styles = document.RenderContext.Formatter.Tables.LoadStyleMap(style);
            }
        }
        /// <summary>
        /// Tries four child kinds in order to find the non-visual properties, then returns one
        /// attribute of its nested element as text.
        /// </summary>
        internal string GetName()
        {
            XmlElement cNvPr = element.GetChild(536874616);
            if (cNvPr == null)
            {
                cNvPr = element.GetChild(536874613);
            }
            if (cNvPr == null)
            {
                cNvPr = element.GetChild(536874611);
            }
            if (cNvPr == null)
            {
                cNvPr = element.GetChild(536874614);
            }

            XmlElement AnotherNode = cNvPr.GetChild(536871826);
            return ((object)AnotherNode.Attributes[3537]).ToString();
        }


        /// <summary>
        /// Builds bounds bottom-up from the top-down offset and extent under the transform element,
        /// with each value divided by EmuPerPoint. For example, with parent top 480, offset top 100
        /// and height 50 after division, the box runs vertically from 330 to 380. With no transform
        /// element and no inherited shape, the result is an all-zero box with an identity
        /// transform.
        /// </summary>
        internal BoundingBox ComputeBounds(BoundingBox parentBounds)
        {
            double width = 0;
            double height = 0;
            double left = 0;
            double top = 0;
            XmlElement container = element.GetChild(536875971);
            if (container == null)
            {
                container = element.GetChild(536873322);
            }
            XmlElement xfrm = null;
            if (container != null) xfrm = container.GetChild(620763060);
            // Falls back to a transform element directly under the shape when the properties
            // container has none.
            if (xfrm == null) xfrm = element.GetChild(536876980);
            BoundingBox result = new BoundingBox(0, 0, 0, 0);
            transform = new AffineMatrix(1, 0, 0, 1, 0, 0);
            if (xfrm != null)
            {
                XmlElement ext = xfrm.GetChild(620758907);
                width = ((NumberAttribute)(object)ext.Attributes[1278]).Number / PresentationDocument.EmuPerPoint;
                height = ((NumberAttribute)(object)ext.Attributes[1284]).Number / PresentationDocument.EmuPerPoint;
                XmlElement offset = xfrm.GetChild(620760726);
                left = ((NumberAttribute)(object)(offset.Attributes[6057])).Number / PresentationDocument.EmuPerPoint;
                top = ((NumberAttribute)(object)(offset.Attributes[6091])).Number / PresentationDocument.EmuPerPoint;
                result = new BoundingBox(left + parentBounds.Left, parentBounds.Top - top - height, parentBounds.Left + left + width, parentBounds.Top - top);
                if (xfrm.Attributes[4470] != null)
                {
                    // The attribute is in 60000ths of a degree, so multiplying by pi and dividing
                    // by 10800000 gives radians: 5400000 becomes pi/2, a quarter turn. Without the
                    // attribute, rotation keeps its earlier value, which is 0 for a new shape.
                    rotation = ((NumberAttribute)(object)(xfrm.Attributes[4470])).Number * Math.PI / 10800000.0;
                }
                // The rotation is about the box centre, at x = left + width/2 and y = bottom +
                // height/2.
                transform = transform.Multiply(AffineMatrix.CreateRotation(rotation, result.Width / 2 + result.Left, result.Height / 2 + result.Bottom));
                if (xfrm.Attributes[2118] != null)
                {
                    // The mere presence of the attribute triggers the flip. It maps x to left +
                    // right - x, mirroring about the box's vertical centre line.
                    transform = transform.Multiply(new AffineMatrix(-1, 0, 0, 1, result.Left + result.Right, 0));
                }
                if (xfrm.Attributes[2119] != null)
                {
                    // Mirrors in the same way about the horizontal centre line, mapping y to top +
                    // bottom - y.
                    transform = transform.Multiply(new AffineMatrix(1, 0, 0, -1, 0, result.Top + result.Bottom));
                }
            }
            else if (inheritedShape != null)
            {
                // Calling ComputeBounds on the master shape overwrites that shape's transform. So
                // the master's transform is saved first, the fresh value is copied into this
                // shape, and the master's own value is then restored.
                AffineMatrix inheritedTransform = inheritedShape.transform;
                BoundingBox inheritedBounds = inheritedShape.ComputeBounds(parentBounds);
                transform = inheritedShape.transform;
                inheritedShape.transform = inheritedTransform;
                return inheritedBounds;
            }
            return result;
        }

        /// <summary>
        /// Empty in the base class. Subclasses override it to draw into the render context at the
        /// given page index.
        /// </summary>
        public virtual void Process(IRenderContext renderContext, int index)
        {

        }
    }

    internal class PageLinkShape : ShapeElement
    {
        public PageLinkShape(Xml.IXmlNode element, ElementProcessor document, Stack<GraphicsState> states, TagMap<ShapeKey, ShapeElement> shapes, TagMap<ShapeKey, ShapeElement> masterShapes)
            : base(element, document, states, shapes, masterShapes)
        {
            // The holder comes from one of two child ids. The rectangle is applied only when it
            // has at least one attribute.
            XmlElement holder = Element.GetChild(536871406) ?? Element.GetChild(620757486);
            XmlElement rect = holder.GetChild(620762066);
            if (rect != null && rect.Attributes.Count != 0)
            {
                // Values are fractions of the box in 100000ths. With width 200 and a left value of
                // 10000, the left edge moves 20 to the left. A positive value moves any edge
                // outward, and a missing attribute leaves that edge where it is.
                double left = (rect.Attributes[2895] != null ? -((NumberAttribute)(object)rect.Attributes[2895]).Number * bounds.Width / 100000.0 : 0.0) + bounds.Left;
                double bottom = (rect.Attributes[361] != null ? -((NumberAttribute)(object)rect.Attributes[361]).Number * bounds.Height / 100000.0 : 0.0) + bounds.Bottom;
                double right = (rect.Attributes[4254] != null ? ((NumberAttribute)(object)rect.Attributes[4254]).Number * bounds.Width / 100000.0 : 0.0) + bounds.Right;
                double top = (rect.Attributes[5302] != null ? ((NumberAttribute)(object)rect.Attributes[5302]).Number * bounds.Height / 100000.0 : 0.0) + bounds.Top;
                bounds = new BoundingBox(left, bottom, right, top);

            }
        }
        public override void Process(IRenderContext renderContext, int index)
        {
            // The image is fetched from, or added to, the factory's resource cache, and only its
            // first block is drawn.
            PageSet pages = renderContext.Factory.Resources.GetOrAppend(document.LoadImage(Element), renderContext.Log, null);

            // The graphics state is saved before the shape's transform is applied and restored to
            // that level afterwards. This keeps the rotation and flips from carrying over to later
            // drawing.
            int oldv = renderContext.Source.SaveState(); // save
            renderContext.Source.ConcatMatrix(Transform);

            renderContext.Source.DrawSubContext(pages.Blocks[0].Source, bounds);

            renderContext.Source.RestoreTo(oldv);
        }

    }

}
