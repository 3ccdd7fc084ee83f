/*
 * Builds a chart node in an XML element tree that loads its geometry, adjustment values and
 * styling once and then answers value lookups. Load reads position and size attributes into Bounds
 * and copies up to eight adjustment lengths into Values. It then loads the axis, label, grid and
 * renderer parts and takes style lists from a keyed child node. Evaluate turns a
 * ShapeValueAttribute into a number from the state Load set up, such as Bounds, Values, Offset and
 * Items. LogOnce and FindOutermost read the Depth of the topmost element in a chain of nested
 * chart elements.
 */
using Dalronia.Charting.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using System;
using System.Collections.Generic;


namespace Dalronia.Charting2
{
    #region ChartElement

    internal class ChartElement : ElementBase
    {
        /// <summary>
        /// Makes LogOnce write its entry only on the first call in mode 0 for this instance.
        /// </summary>
        private bool loggedOnce;
        /// <summary>
        /// Read only from the outermost chart element of a nested chain, where LogOnce logs its
        /// reciprocal.
        /// </summary>
        internal int Depth;

        protected internal LineStyle Axis;
        protected internal GradientFill Labels;
        protected internal ShapeEffect Grid;
        protected internal ElementRenderer Renderer;
        protected internal ListAttribute Style;
        protected bool Loaded;
        protected internal double?[] Values;
        protected internal PointAttribute Offset;
        protected internal BoundingBox Bounds;
        protected internal ListAttribute Border;

        public double BaseWidth, BaseHeight;
        private ListAttribute items;
        /// <summary>
        /// Holds the Items indices whose evaluation is in progress, so Evaluate can detect an item
        /// that refers back to itself.
        /// </summary>
        public Stack<int> VisitStack;

        public ChartElement(ElementDefinition element, IXmlNode parent, XmlTree text) : base(element, parent, text)
        {
            // Every one of the eight adjustment slots starts as null, and Evaluate reads a null
            // slot as 0.
            Values = new double?[8];
            Values[0] = null;
            Values[1] = null;
            Values[2] = null;
            Values[3] = null;
            Values[4] = null;
            Values[5] = null;
            Values[6] = null;
            Values[7] = null;
            // Both base sizes default to 100, and Evaluate multiplies them by the Factor scale.
            BaseWidth = 100;
            BaseHeight = 100;
            items = new ListAttribute();
            VisitStack = new Stack<int>();

            Labels = new GradientFill();
            Axis = new LineStyle();
            Grid = new ShapeEffect();
        }

        private static ChartElement FindOutermost(ChartElement element)
        {
            IXmlNode transform = element;
            while (transform != null && (!(transform is ChartElement) || transform.Parent is ChartElement)) transform = transform.Parent;
            return transform as ChartElement;
        }

        protected void LogOnce(ShapeRenderer renderer)
        {
            if (renderer.Mode == 0)
            {
                if (!loggedOnce)
                {
                    loggedOnce = true;
                    var dpi = FindOutermost(this).Depth;
                    // The Depth 0 case writes 0 and avoids a division by zero; a Depth of 4 writes
                    // 0.25.
                    renderer.Log.n1EDC(dpi == 0 ? 0 : 1.0 / dpi);
                }
            }
        }

        public static ElementBase Create(ElementDefinition element, IXmlNode parent, XmlTree text)
        {
            return new ChartElement(element, parent, text);
        }

        internal static ChartElement CreateNamed(ElementDefinition element, IXmlNode parent, XmlTree text, string name, bool useTransform)
        {
            return new ChartElement(element, parent, text);
        }

        protected double GetRadius(LengthAttribute attribute, ShapeRenderer renderer)
        {
            return attribute.GetLength(AttributeKind.Scale, renderer, ViewportBase.n44E4.R);
        }

        #region public virtual void Load(ShapeRenderer renderer)

        public virtual void Load(ShapeRenderer renderer)
        {
            // Load runs only once per element; later calls return at once.
            if (Loaded)
            {
                return;
            }

            var width = Attributes.Get(1115) as PointAttribute;
            var mod = Attributes.Get(1113) as PointAttribute;
            // Attribute 1115 gives the size and 1113 the position. With size only, the box starts
            // at the origin. With both, a position of (10, 20) and a size of 50 by 30 give (10,
            // 20, 60, 50). With position only, a 1000 by 1000 box is used. With neither, Bounds
            // keeps its previous value.
            if (mod == null)
            {
                if (width != null)
                {
                    Bounds = new BoundingBox(0, 0, width.ComputeWidth(renderer), width.ComputeHeight(renderer));
                }
            }
            else
            {
                if (width != null)
                {
                    Bounds = new BoundingBox(mod.ComputeX(renderer), mod.ComputeY(renderer),
                        mod.ComputeX(renderer) + width.ComputeWidth(renderer), mod.ComputeY(renderer) + width.ComputeHeight(renderer));
                }
                else Bounds = new BoundingBox(mod.ComputeX(renderer), mod.ComputeY(renderer), mod.ComputeX(renderer) + 1000, mod.ComputeY(renderer) + 1000);
            }

            var adjustments = Attributes.Get(61) as ListAttribute;
            if (adjustments != null)
            {
                // Copies at most eight entries: a list of ten fills every slot and the last two
                // entries are ignored, while a shorter list leaves the remaining slots null.
                for (int i = 0; i < adjustments.Items.Count && i < Values.Length; i++)
                    Values[i] = adjustments[i].GetLength(AttributeKind.None, renderer, ViewportBase.n44E4.R);
            }

            // Loaded is set before the parts load, so any re-entry into Load while they run
            // returns immediately.
            Loaded = true;
            if (Axis != null)
                Axis.Load(renderer, this);
            LoadStyles(renderer);

            if (Labels != null)
                Labels.Load(renderer, this);

            if (Grid != null)
                Grid.Load(renderer, this);

            // An existing Renderer is kept; only when none is set is the child with the renderer
            // key looked up.
            Renderer = Renderer ?? FindChildByKey(117446019) as ElementRenderer;
            if (Renderer != null)
                Renderer.Load(renderer);
        }

        #endregion

        protected virtual void LoadStyles(ShapeRenderer renderer)
        {
            // Offset and Border come only from the keyed style child and stay null without it.
            var style = FindChildByKey(117444484);
            if (style != null)
            {
                Offset = style.Attributes.Get(3041) as PointAttribute;
                Style = style.Attributes.Get(5854) as ListAttribute;
                Border = style.Attributes.Get(5470) as ListAttribute;
            }
            // The element's own attribute 3972 is used only when the style child did not supply a
            // list.
            Style = Style ?? Attributes.Get(3972) as ListAttribute;
        }

        #region public virtual void Prepare(ShapeRenderer renderer)
        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void Prepare(ShapeRenderer renderer) { }
        #endregion

        #region public ListAttribute Items
        public ListAttribute Items
        {
            get { return items; }
            set { items = value; }
        }
        #endregion

        public static ChartElement FindAncestor(IXmlNode node)
        {
            ChartElement actual = null;
            IXmlNode current = node;
            while (current != null && ((actual = current as ChartElement) == null)) current = current.Parent;
            return actual;
        }

        #region public double Evaluate(ShapeValueAttribute value, AttributeKind kind, IAttributeEvaluator context, object dimension)
        /// <summary>
        /// Computes value for ShapeValueAttribute object
        /// </summary>
        public double Evaluate(ShapeValueAttribute value, AttributeKind kind, IAttributeEvaluator context, object dimension)
        {
            // unit scales to the requested kind and percent to the Original kind, both along X;
            // the Bounds-based cases below multiply by one of them.
            double unit = context.GetScaledValue(AttributeKind.Scale, kind, ViewportBase.n44E4.X);
            double percent = context.GetScaledValue(AttributeKind.Scale, AttributeKind.Original, ViewportBase.n44E4.X);
            switch (value.kind)
            {
                case ShapeValueAttribute.n9339.n1B2C:
                    // An index outside the eight slots gives NaN.
                    if (value.index < 0 || value.index >= Values.Length) return double.NaN;
                    return Values[value.index].GetValueOrDefault() * context.GetScaledValue(AttributeKind.None, kind, dimension);
                case ShapeValueAttribute.n9339.n935F:
                    // An index already on the stack means the item's value depends on itself, so
                    // NaN is returned instead of recursing without end; an index past the end of
                    // Items also gives NaN.
                    if (VisitStack.Contains(value.index) || Items.Items.Count <= value.index) return double.NaN;
                    VisitStack.Push(value.index);
                    var result = Items[value.index].GetLength(AttributeKind.None, context, dimension)
                        * context.GetScaledValue(AttributeKind.None, kind, dimension);
                    VisitStack.Pop();
                    return result;
                case ShapeValueAttribute.n9339.Width:
                    return Bounds.Width * unit;
                case ShapeValueAttribute.n9339.Height:
                    return Bounds.Height * unit;
                case ShapeValueAttribute.n9339.n909B:
                    // Horizontal center: Left 10 and Width 40 give 30 times unit.
                    return (Bounds.Left + Bounds.Width * 0.5) * unit;
                case ShapeValueAttribute.n9339.roleIndex:
                    return (Bounds.Right + Bounds.Height * 0.5) * unit;
                case ShapeValueAttribute.n9339.n4499:
                    // Offset comes from the style node and stays null when none was found, in
                    // which case the offset counts as zero.
                    if (Offset == null) return 0;
                    return Offset.X.GetLength(kind, context, dimension);
                case ShapeValueAttribute.n9339.n44A4:
                    if (Offset == null) return 0;
                    return Offset.Y.GetLength(kind, context, dimension);
                case ShapeValueAttribute.n9339.n40B8:
                    // Returns 1 only when the part exists and is rendered, otherwise 0.
                    return Axis == null || !Axis.IsRendered ? 0 : 1;
                case ShapeValueAttribute.n9339.n407D:
                    return Labels == null || !Labels.IsRendered ? 0 : 1;
                case ShapeValueAttribute.n9339.n42A5:
                    return Axis.Thickness * context.GetScaledValue(AttributeKind.Scale, AttributeKind.Factor, dimension);
                case ShapeValueAttribute.n9339.n9353:
                    return BaseWidth * context.GetScaledValue(AttributeKind.Scale, AttributeKind.Factor, dimension);
                case ShapeValueAttribute.n9339.n935E:
                    return BaseHeight * context.GetScaledValue(AttributeKind.Scale, AttributeKind.Factor, dimension);
                case ShapeValueAttribute.n9339.n8336:
                    return Bounds.Width * percent;
                case ShapeValueAttribute.n9339.n8340:
                    return Bounds.Height * percent;
                case ShapeValueAttribute.n9339.n833C:
                    // Half of the width: a Width of 200 gives 100 times percent.
                    return Bounds.Width * percent * 0.5;
                case ShapeValueAttribute.n9339.n8346:
                    return Bounds.Height * percent * 0.5;
                case ShapeValueAttribute.n9339.n8379:
                    // The index picks a variant: 0 or 1 return a value, and any other index breaks
                    // out to the NaN below.
                    if (value.index == 0) return Bounds.Left * unit;
                    if (value.index == 1) return Bounds.Right * unit;
                    break;
                case ShapeValueAttribute.n9339.n834C:
                    if (value.index == 0) return (Bounds.Left + Bounds.Width) * unit;
                    if (value.index == 1) return (Bounds.Right + Bounds.Height) * unit;
                    break;
                case ShapeValueAttribute.n9339.n8350:
                    if (value.index == 0) return (Bounds.Left + Bounds.Width * 0.5) * unit;
                    if (value.index == 1) return (Bounds.Right + Bounds.Height * 0.5) * unit;
                    break;
            }
            // Reached by unmatched kinds and by indexed cases whose index was neither 0 nor 1.
            return double.NaN;
        }
        #endregion
    }
    #endregion
}
