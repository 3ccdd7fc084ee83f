/*
 * LayoutBox is an element node that describes one layout region. Load reads its values from
 * attributes and child elements: the bounds from Position and Size, up to eight height ratios, the
 * viewport, overflow and auxiliary lists from a View child, and the stroke, fill, viewBox and
 * transform helpers. EvaluateGuide then turns a GuideValueAttribute code into a number from those
 * values, using conversion factors that the evaluator supplies. Load has to run before
 * EvaluateGuide, because until then bounds, viewport and heightRatios hold nothing. FindRoot and
 * FindOutermostRoot find an enclosing LayoutBox by walking Parent links. SNIType gives
 * EvaluateGuide's switch cases their names for the attribute's codes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;
using Dalronia.Components;
using Dalronia.Layout.Attributes;
using ElementNode = Dalronia.Components.ElementNode;

namespace Dalronia.Layout
{
    using PageBounds = Dalronia.BoundingBox;
    using PairAttribute = Dalronia.Layout.Attributes.LengthPair;
    using TransformElement = TextPathElement;
    using ViewBoxStyle = ShadowEffect;
    /// <summary>
    /// Корневой узел декларации.
    /// </summary>
    internal class LayoutBox : ElementNode
    {
        /// <summary>Значение матрицы преобразования от локальной системы координат.</summary>
        protected internal TransformElement transform;

        /// <summary>
        /// Created in the constructor and loaded with this box in Load. EvaluateGuide reads its
        /// IsVisible as a 1/0 flag and its LineWidth for the FontSize case.
        /// </summary>
        protected internal StrokeStyle strokeStyle;

        /// <summary>
        /// Loaded after LoadView. EvaluateGuide reads only its IsVisible, as the 1/0 result of the
        /// IsOverflowHidden case.
        /// </summary>
        protected internal FillStyle fillStyle;

        /// <summary>
        /// Loaded after the fill style. Nothing else in this class reads it.
        /// </summary>
        protected internal ViewBoxStyle viewBox;

        /// <summary>Коэффициент расчета ширины линии.</summary>
        public double LineWidthFactor = 100.0;
        /// <summary>Коэффициент расчета размера шрифта.</summary>
        public double FontSizeFactor = 100.0;

        /// <summary>
        /// Only the outermost root's value is used, by WarnPixelScale, which logs 1.0 / PixelScale.
        /// The division is floating-point, so a value of 0 logs positive infinity instead of
        /// throwing.
        /// </summary>
        internal int PixelScale;

        /// <summary>Значение корневого атрибута overflow.</summary>
        protected internal Dalronia.Xml.Attributes.ListAttribute overflow;

        /// <summary>
        /// Содержит смещение и размер корневой отображаемой
        /// области в пунктах.
        /// </summary>
        protected internal PageBounds bounds;

        /// <summary>
        /// Список значений атрибута стиля HeightRatio.
        /// </summary>
        protected internal System.Nullable<double>[] heightRatios;

        /// <summary>
        /// Значение атрибута стиля Viewport.
        /// </summary>
        protected internal PairAttribute viewport;

        /// <summary>Признак выведенного предупреждения о масштабировании.</summary>
        private bool scaleWarningShown;

        /// <summary>
        /// Set before the helpers load, so any later call to Load returns at once, including a call
        /// made back into this box while its styles are loading.
        /// </summary>
        protected bool loaded;

        /// <summary>
        /// Comes only from the View child's Auxiliary attribute. It is null when there is no View
        /// child or when that attribute is not a ListAttribute.
        /// </summary>
        protected internal Dalronia.Xml.Attributes.ListAttribute auxiliaryValues;

        /// <summary>
        /// Starts as an empty list and is never filled by Load. Only the AspectRatios setter
        /// replaces it, and the AspectRatio guide indexes into it.
        /// </summary>
        private Dalronia.Xml.Attributes.ListAttribute aspectRatios;

        public LayoutBox(Dalronia.Xml.QualifiedName name, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree content): base(name, parent, content)
        {
            // Eight slots. Load keeps the first eight items of a HeightRatios list and ignores the
            // rest. Unset slots stay null and count as 0 in Evaluate.
            this.heightRatios = new System.Nullable<double>[] { null, null, null, null, null, null, null, null };
            // Every new box starts with non-null helpers. Load and EvaluateGuide still test them
            // for null because the fields are protected internal and can be reassigned.
            this.aspectRatios = new Dalronia.Xml.Attributes.ListAttribute(); this.fillStyle = new FillStyle(); this.strokeStyle = new StrokeStyle(); this.viewBox = new ViewBoxStyle();
        }

        /// <summary>
        /// Climbs to the top of the unbroken chain of LayoutBox ancestors: the walk stops at the
        /// first LayoutBox whose parent is not a LayoutBox. Example: start at D, whose parent C is
        /// a LayoutBox, whose parent B is not. D's parent is a LayoutBox, so the walk moves to C;
        /// C's parent is not, so C is returned.
        /// </summary>
        private static LayoutBox FindOutermostRoot(LayoutBox node)
        {
            Dalronia.Xml.IXmlNode current = node;
            while (current != null && (!(current is LayoutBox) || current.Parent is LayoutBox)) current = current.Parent;
            // Null is returned only when the walk runs off the top. That cannot happen when the
            // walk starts at a LayoutBox, because it then stops at a LayoutBox at the latest.
            return current as LayoutBox;
        }

        /// <summary>
        /// При первом вызове выводит предупреждение о масштабе пикселя.
        /// </summary>
        /// <param name="context">Контекст загрузки/обработки.</param>
        protected void WarnPixelScale(SvgRenderer context)
        {
            // The shown flag belongs to this box, so each LayoutBox warns at most once, and only
            // when the context's Mode is 0. Other boxes in the same document can warn again.
            if (context.Mode == 0 && !scaleWarningShown)
            {
                scaleWarningShown = true;
                // The value comes from the outermost root rather than this box; as the walk starts
                // at this box, the lookup cannot return null here.
                context.Log.PixelScaleWarning(1.0 / FindOutermostRoot(this).PixelScale);
            }
        }

        /// <summary>
        /// Создает новый корневой элемент.
        /// </summary>
        /// <param name="name">Локальное имя корневого узла SVG исходника.</param>
        /// <param name="parent">Родительский XML-элемент.</param>
        /// <param name="content">Контекст элемента.</param>
        /// <returns>Новый объект - корневой элемент наследованный от XML-элемента.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public static ElementNode Create(Dalronia.Xml.QualifiedName name, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree content)
        {
            return new LayoutBox(name, parent, content);
        }

        /// <summary>
        /// Возвращает значения указанного атрибута (абсолютной длиной).
        /// </summary>
        /// <param name="attribute">Значение атрибута.</param>
        /// <param name="context">Контекст загрузки/обработки.</param>
        /// <returns>Значения указанного атрибута.</returns>
        protected double GetAbsoluteLength(Dalronia.Xml.Attributes.LengthAttribute attribute, SvgRenderer context)
        {
            return attribute.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, context, UnitResolverBase.LengthProperty.Radius);
        }

        /// <summary>
        /// Загружает исходные значения для расчетов размеров.
        /// </summary>
        /// <param name="context">Контекст загрузки/обработки документа.</param>
        public virtual void Load(SvgRenderer context)
        {
            if (loaded)
            {
                return;
            }

            // The as casts mean an attribute of some other type counts as absent.
            var size = this.Attributes.Get(context.AttributeNames.Size) as PairAttribute;
            var position = this.Attributes.Get(context.AttributeNames.Position) as PairAttribute;
            // When neither Position nor Size is present, bounds is not assigned here and keeps
            // whatever it held before.
            if (position != null)
            {
                if (size != null)
                {
                    var x = position.GetXLength(context);
                    var y = position.GetYLength(context);
                    // Stored as (x, y, x + width, y + height). Example: position (10, 20) and size
                    // (100, 50) give (10, 20, 110, 70).
                    this.bounds = new PageBounds(x, y, x + size.GetWidth(context), y + size.GetHeight(context));
                }
                else
                {
                    var x = position.GetXLength(context);
                    var y = position.GetYLength(context);
                    // Without a size the extent is fixed at 1000 by 1000. Example: position (10,
                    // 20) gives (10, 20, 1010, 1020).
                    this.bounds = new PageBounds(x, y,
                        x + 1000.0,
                        y + 1000.0);
                }
            }
            else if (size != null)
            {
                // A size with no position puts the box at the origin.
                this.bounds = new PageBounds(0.0, 0.0, size.GetWidth(context), size.GetHeight(context));

            }

            
            var aspectRatio = this.Attributes.Get(context.AttributeNames.HeightRatios) as Dalronia.Xml.Attributes.ListAttribute;
            if (aspectRatio != null)
            {
                for (int i = 0; i < aspectRatio.Items.Count && i < this.heightRatios.Length; i++)
                {
                    // Values are read with AttributeKind.None and stored unscaled. EvaluateGuide
                    // applies the scale when it reads them.
                    this.heightRatios[i] = aspectRatio[i].GetLength(Dalronia.Xml.Attributes.AttributeKind.None, context, UnitResolverBase.LengthProperty.Radius);
                }
            }
            // The helpers load in this order: stroke, view attributes, fill, viewBox, then
            // transform.
            this.loaded = true;
            if (this.strokeStyle != null) this.strokeStyle.Load(context, this);
            this.LoadView(context);
            if (this.fillStyle != null) this.fillStyle.Load(context, this);
            if (this.viewBox != null) this.viewBox.Load(context, this);
            // A transform that is already set is kept. Otherwise a child named Transform is used,
            // but only if it is a TransformElement.
            this.transform = this.transform ?? this.FindChild(context.AttributeNames.Transform) as TransformElement;
            if (this.transform != null) this.transform.Load(context);
        }

        protected virtual void LoadView(SvgRenderer context)
        {
            // загружаем атрибуты представления.
            ElementNode view = this.FindChild(context.AttributeNames.View);
            // загружаем значение атрибута Viewport.
            if (view != null)
            {
                // These three assignments overwrite the fields even when an attribute is missing,
                // leaving that field null.
                this.viewport = view.Attributes.Get(context.AttributeNames.Viewport) as PairAttribute;
                this.overflow = view.Attributes.Get(context.AttributeNames.Overflow) as Xml.Attributes.ListAttribute;
                this.auxiliaryValues = view.Attributes.Get(context.AttributeNames.Auxiliary) as Xml.Attributes.ListAttribute;
            }
            // The root's own RootOverflow attribute is used only when no overflow list came from a
            // View child.
            this.overflow = this.overflow ?? this.Attributes.Get(context.AttributeNames.RootOverflow) as Dalronia.Xml.Attributes.ListAttribute;
        }

        /// <summary>
        /// Производит окончательные вычисления перед обработкой.
        /// </summary>
        /// <param name="context">Контекст загрузки/обработки документа.</param>
        public virtual void Complete(SvgRenderer context)
        {}

        /// <summary>
        /// Draws the box; each shape gives its own order of steps (the base draws nothing).
        /// </summary>
        public virtual void Render(SvgRenderer renderer)
        {
        }

        /// <summary>
        /// Replaces the whole list that EvaluateGuide's AspectRatio case indexes; the box never
        /// fills this list itself.
        /// </summary>
        public Dalronia.Xml.Attributes.ListAttribute AspectRatios
        {
          get { return this.aspectRatios; }
          set{ this.aspectRatios = value; }
        }

        /// <summary>
        /// Находит корневой узел (SVG документ).
        /// </summary>
        /// <param name="node">Текущий узел.</param>
        /// <returns>Найденный, или NULL</returns>
        public static LayoutBox FindRoot(Dalronia.Xml.IXmlNode node)
        {
            // Returns the nearest LayoutBox, which may be the node itself, unlike
            // FindOutermostRoot, which climbs to the top of the chain. The result is null when no
            // ancestor is a LayoutBox.
            LayoutBox root = null;
            while (node != null && (root = node as LayoutBox) == null) node = node.Parent;
            return root;
        }

        /// <summary>
        /// Возвращает значение заранее вычисленного атрибута.
        /// </summary>
        /// <param name="computed">Вычисляемый атрибут.</param>
        /// <param name="kind">Какой это атрибут (X или Y?).</param>
        /// <param name="evaluator">Контекст загрузки/обработки.</param>
        /// <param name="state">Контекст элемента.</param>
        /// <returns>Значение заранее вычисленного атрибута.</returns>
        public double EvaluateGuide(Dalronia.Layout.Attributes.GuideValueAttribute computed, Dalronia.Xml.Attributes.AttributeKind kind, Dalronia.Xml.Attributes.IAttributeEvaluator evaluator, object state)
        {
            // scale converts from Absolute2 to the requested kind, while viewportScale always
            // converts to Original whatever kind is asked for. Both are computed before the
            // switch, even for cases that use neither.
            double scale = evaluator.GetScaledValue(Xml.Attributes.AttributeKind.Absolute2, kind, Dalronia.Drawing.UnitResolverBase.LengthProperty.X);
            double viewportScale = evaluator.GetScaledValue(Xml.Attributes.AttributeKind.Absolute2, Xml.Attributes.AttributeKind.Original, Dalronia.Drawing.UnitResolverBase.LengthProperty.X);

            switch (computed.Kind)
            {
                case SNIType.HeightRatio:
                    // A slot that was never set yields 0, so the result is 0. computed.Value
                    // indexes the eight-slot array, so a value above 7 throws
                    // IndexOutOfRangeException. Example: a slot holding 0.5 with a factor of 2
                    // gives 1.0.
                    return this.heightRatios[computed.Value].GetValueOrDefault() * evaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind.None, kind, state);
                case SNIType.AspectRatio:
                    // The list item is resolved as a None-kind length and then scaled the same way
                    // as the height ratios.
                    return this.AspectRatios[computed.Value].GetLength(Dalronia.Xml.Attributes.AttributeKind.None, evaluator, state) * evaluator.GetScaledValue(Xml.Attributes.AttributeKind.None, kind, state);
                case SNIType.VerticalScaleHeight:
                    // Example: a bounds width of 200 with a scale of 0.5 gives 100.
                    return this.bounds.Width * scale;
                case SNIType.HorizonatalScaleHeight:
                    return this.bounds.Height * scale;

                case SNIType.HorizontalScaleCenter:
                    // Example: Left 10 and width 100 give (10 + 50) * scale, which is 60 * scale.
                    return (this.bounds.Left + 0.5 * this.bounds.Width) * scale;
                case SNIType.VerticalScaleCenter:
                    // The vertical centre is measured from bounds.Bottom plus half the height.
                    return (this.bounds.Bottom + 0.5 * this.bounds.Height)* scale;
                
                case SNIType.Viewport:
                    // Needs LoadView to have found a Viewport pair; otherwise viewport is null and
                    // reading X throws.
                    return this.viewport.X.GetLength(kind, evaluator, state);
                case SNIType.IsViewportXAssigned:
                    return this.viewport.Y.GetLength(kind, evaluator, state);
                
                case SNIType.IsPreserveAspectRatioFit:
                    // The stroke and fill checks become numbers: 1 when the style exists and is
                    // visible, 0 otherwise.
                    return this.strokeStyle != null && this.strokeStyle.IsVisible ? 1 : 0;

                case SNIType.IsOverflowHidden:
                    return this.fillStyle != null && this.fillStyle.IsVisible ? 1 : 0;
                case SNIType.FontSize:
                    // Unlike the cases above, this reads strokeStyle with no null check. The line
                    // width is converted from Absolute2 to Absolute3.
                    return this.strokeStyle.LineWidth*evaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind.Absolute2, Dalronia.Xml.Attributes.AttributeKind.Absolute3, state);
                case SNIType.SVGSize:
                    // With the default factor of 100.0 and a conversion factor of 0.75, the result
                    // is 75.
                    return this.LineWidthFactor*evaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind.Absolute2, Dalronia.Xml.Attributes.AttributeKind.Absolute3, state);
                case SNIType.SVGFontSize:
                    return this.FontSizeFactor*evaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind.Absolute2, Dalronia.Xml.Attributes.AttributeKind.Absolute3, state);
                case SNIType.ViewportWidth:
                    // These ignore the requested kind and use the Original conversion. Example:
                    // width 200 with viewportScale 2 gives 400, and the half-width case gives 200.
                    return this.bounds.Width*viewportScale;
                case SNIType.ViewportHeight:
                    return this.bounds.Height*viewportScale;

                case SNIType.ViewportHalfWidth:
                    return this.bounds.Width*viewportScale/2.0;
                case SNIType.ViewportHalfHeight:
                    return this.bounds.Height*viewportScale/2.0;

                case SNIType.ViewportLeftRight:
                    // computed.Value picks the axis: 0 reads the horizontal edge (Left) and 1 the
                    // vertical one (Bottom). Any other value breaks out of the switch to NaN.
                    if (computed.Value == 0)
                    {
                        return this.bounds.Left * scale;
                    }
                    else if (computed.Value == 1)
                    {
                        return this.bounds.Bottom * scale;
                    }
                    break;

                case SNIType.ViewportLeftOrRightPlusWidth:
                    if (computed.Value == 0)
                    {
                        return (this.bounds.Left + this.bounds.Width) * scale;
                    }
                    else if (computed.Value == 1)
                    {
                        return (this.bounds.Bottom + this.bounds.Height) * scale;
                    }
                    break;

                case SNIType.ViewportCented:
                    if (computed.Value == 0)
                    {
                        return (this.bounds.Left + 0.5 * this.bounds.Width) * scale;
                    }
                    else if (computed.Value == 1)
                    {
                        return (this.bounds.Bottom + 0.5 * this.bounds.Height) * scale;
                    }
                    break;
            }
            // NaN is returned for a code no case handles, or for a Value other than 0 or 1 in the
            // three axis cases.
            return double.NaN;
        }
    }
    /// <summary>
    /// The guide value kinds EvaluateGuide tells apart, under the names its cases give them
    /// (GuideValueAttribute's codes: "#n", "@n", width, height, xcenter, ycenter, xlimo, ylimo,
    /// hasstroke, hasfill, pixellinewidth, pixelwidth, pixelheight, emuwidth, emuheight,
    /// emuwidth2, emuheight2, topleft, bottomright, center).
    /// </summary>
    internal static class SNIType
    {
        /// <summary>
        /// Each constant is copied from a GuideValueAttribute code, so the switch compares
        /// computed.Kind against those same numbers.
        /// </summary>
        public const int HeightRatio = Dalronia.Layout.Attributes.GuideValueAttribute.Adjust;
        public const int AspectRatio = Dalronia.Layout.Attributes.GuideValueAttribute.Reference;
        public const int VerticalScaleHeight = Dalronia.Layout.Attributes.GuideValueAttribute.Width;
        public const int HorizonatalScaleHeight = Dalronia.Layout.Attributes.GuideValueAttribute.Height;
        public const int HorizontalScaleCenter = Dalronia.Layout.Attributes.GuideValueAttribute.XCenter;
        public const int VerticalScaleCenter = Dalronia.Layout.Attributes.GuideValueAttribute.YCenter;
        public const int Viewport = Dalronia.Layout.Attributes.GuideValueAttribute.XLimo;
        public const int IsViewportXAssigned = Dalronia.Layout.Attributes.GuideValueAttribute.YLimo;
        public const int IsPreserveAspectRatioFit = Dalronia.Layout.Attributes.GuideValueAttribute.HasStroke;
        public const int IsOverflowHidden = Dalronia.Layout.Attributes.GuideValueAttribute.HasFill;
        public const int FontSize = Dalronia.Layout.Attributes.GuideValueAttribute.PixelLineWidth;
        public const int SVGSize = Dalronia.Layout.Attributes.GuideValueAttribute.PixelWidth;
        public const int SVGFontSize = Dalronia.Layout.Attributes.GuideValueAttribute.PixelHeight;
        public const int ViewportWidth = Dalronia.Layout.Attributes.GuideValueAttribute.EmuWidth;
        public const int ViewportHeight = Dalronia.Layout.Attributes.GuideValueAttribute.EmuHeight;
        public const int ViewportHalfWidth = Dalronia.Layout.Attributes.GuideValueAttribute.EmuWidth2;
        public const int ViewportHalfHeight = Dalronia.Layout.Attributes.GuideValueAttribute.EmuHeight2;
        public const int ViewportLeftRight = Dalronia.Layout.Attributes.GuideValueAttribute.TopCenter;
        public const int ViewportLeftOrRightPlusWidth = Dalronia.Layout.Attributes.GuideValueAttribute.BottomRight;
        public const int ViewportCented = Dalronia.Layout.Attributes.GuideValueAttribute.Center;
    }
}
