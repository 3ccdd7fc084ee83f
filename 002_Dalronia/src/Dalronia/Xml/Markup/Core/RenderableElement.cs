/*
 * An abstract drawable element that builds its path geometry lazily and then drives a render
 * visitor through a fixed sequence. On the first Accept it creates an empty path, lets the
 * subclass fill it through DefineAttributes, and closes it once more when the fill-rule type is 2.
 * Every Accept then starts a pen from defaultAlignment and passes it by reference to fill and then
 * stroke. It renders markers, the clip path, the shape and uses in that order, and ends with
 * FinishRender.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Svg;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Markup.Core {
	using KeywordFactory = Dalronia.Xml.AttributeFactory;
	using StyleAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ElementHandler = Dalronia.Xml.QualifiedName;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ParseSettings = Dalronia.Xml.XmlTree;
    internal abstract class RenderableElement : ContainerElement {
        //-------------------------
        //  Поля
        //-------------------------

        public ClipPath<StyleAttribute> styleList;

        public abstract void DefineAttributes();

        protected PenStyle defaultAlignment = PenStyle.Default;
        //-------------------------
        //  Конструкторы
        //-------------------------

        protected RenderableElement(ElementHandler name, ElementNode owner, ParseSettings xmlLineInfo) : base(name, owner, xmlLineInfo) {
        }

        //-------------------------
        //  Методы
        //-------------------------

        public StyleAttribute Get(KeywordFactory attribute) {
            // The cast throws if the effective value is not a length attribute.
            return (StyleAttribute)attribute.GetEffectiveValue(this);
        }

        public override void Accept(RenderContext visitor) {
            // The path is built only once and cached, so later calls reuse it even if attributes
            // change. DefineAttributes must write into the styleList created just before it.
            if (styleList == null) {
                styleList = new ClipPath<StyleAttribute>();
                DefineAttributes();
                // fill-rule evenodd (type 2) closes the path once more after the attributes are defined.
                if (Attributes[visitor.names.FillRule].Type == 2) {
                    styleList.ClosePath();
                }
            }

            var pen = defaultAlignment;

            visitor.Begin(this);
            visitor.ApplyTransform();

            // Stroke runs after fill on the same ref pen, so it sees any change the fill made.
            visitor.ApplyFill(ref pen);
            visitor.ApplyStroke(ref pen);

            visitor.RenderMarker();
            visitor.RenderClipPath();

            // The shape is drawn after the marker and clip-path steps, with the pen as left by
            // fill and stroke.
            visitor.RenderShape(styleList, pen);

            visitor.RenderUses();
            visitor.End(this);

            // After End the element inherits from its own parent again (ContainerElement.FinishRender).
            FinishRender(visitor);
        }
    }
}
