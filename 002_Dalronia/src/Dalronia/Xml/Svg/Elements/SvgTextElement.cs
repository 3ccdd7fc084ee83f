/*
 * Models a container SVG element that shares state with the nearest enclosing instance of its own
 * type: nested elements with a matching tag reuse the owner's id-to-element dictionary, and every
 * descendant borrows the owner's style builder. CreateTextCategoryBuilder must run on the root
 * before any descendant reads TextCategoryBuilder; otherwise that getter throws. Accept drives the
 * visitor in a fixed order: begin, viewport, children, end, then FinishRender.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Fonts;
using Dalronia.Text;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using Layout2 = Dalronia.TextData;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using TagComparer = Dalronia.Utils;
    internal class SvgTextElement : ContainerElement
    {
        private SvgTextElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
            : base(context, parent, document)
        {
            // A parent with the same local name means this element is nested, so it reuses the
            // owner's dictionary and ids resolve across the whole nested tree; otherwise it starts
            // its own.
            if (parent != null && TagComparer.Equals<Tag>(parent.Name.LocalName, context.LocalName))
            {
                this.ElementsById = GetOwnerElement(parent).ElementsById;
            }
            else
            {
                this.ElementsById = new Dictionary<String, ISvgElement>();
            }
        }

        public static SvgTextElement GetOwnerElement(SvgNode parent)
        {
            SvgNode svg = parent;
            // The walk starts at the parent itself, so a parent that is an SvgTextElement is
            // returned directly; null comes back when the chain runs out.
            while (svg != null && !(svg is SvgTextElement))
            {
                svg = svg.Parent;
            }
            return svg as SvgTextElement;
        }

        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
        {
            return new SvgTextElement(context, parent, document);
        }

        public void CreateTextCategoryBuilder(SettingsCollection settings)
        {
            // Each set is seeded with the Layout2 empty value before a builder is created over it.
            var layoutElements = new Set<Layout2.SimpleFuzzy>();
            layoutElements.Add((Layout2.SimpleFuzzy)Layout2.Empty);

            var layoutData = new Set<Layout2.Data>();
            layoutData.Add(Layout2.EmptyData);

            var fontStacks = new Set<FontStack>();
            var fontSpecs = new Set<FontSpec>();
            var textFormats = new Set<TextFormat>();

            var fontBuilder = new FontSpec.FontBuilder(fontSpecs, new FontStack.Builder(fontStacks));
            var metrics = new Layout2.Data.TriangularBuilder(layoutData, new Layout2.Data(double.NaN, int.MaxValue));
            var formatOptions =
                new Layout2.SimpleFuzzy.SimpleBuilder(metrics, layoutElements, new Layout2.SimpleFuzzy(metrics.Initial, false));

            // The last argument converts pixels to points: at 96 pixels per inch it is 72 / 96 =
            // 0.75.
            textCategoryBuilder = new TextFormat.StyleBuilder(textFormats, null, formatOptions, fontBuilder,
                (FontSettings)settings[PageSetting.FontSettings],
                72d / ((DocumentConfiguration)settings[PageSetting.Document]).PixelsPerInch);
            textCategoryBuilder.Font.Families.Add("Arial");
            textCategoryBuilder.Size = 10d;
            textCategoryBuilder.Spacing = double.NaN;
            textCategoryBuilder.Font.ItalicAngle = 100d;
            textCategoryBuilder.Font.Style = Dalronia.Fonts.FontStyle.Normal;
            textCategoryBuilder.Font.Stretch = FontWidth.Normal;
            textCategoryBuilder.Font.Weight = 400;

            // SVG's default white space (xml:space="default"): line feeds are removed, tabs become spaces
            // (the Preserve treatment) and runs of spaces collapse.
            textCategoryBuilder.Script = HyphenKind.Ignore;
            textCategoryBuilder.Capitalization = JustifyKind.None;
            textCategoryBuilder.IsDecorationActive = true;
            textCategoryBuilder.IsScriptActive = true;
            textCategoryBuilder.Decoration = LineBreakKind.Preserve;

            // The format built from these defaults is stored as DefaultFormat before Reset is
            // called on the builder.
            var ret = textCategoryBuilder.Create();
            textCategoryBuilder.DefaultFormat = ret;
            textCategoryBuilder.Reset();
        }

        public TextFormat.StyleBuilder TextCategoryBuilder
        {
            get
            {
                // The builder is resolved lazily and cached. A non-root element copies its owner's
                // reference, found from Parent, so the root itself must already hold one.
                if (textCategoryBuilder == null)
                {
                    var svg = GetOwnerElement(Parent);
                    if (svg != null)
                    {
                        textCategoryBuilder = svg.TextCategoryBuilder;
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            "Call method CreateTextCategoryBuilder on root SVG firstly.");
                    }
                }
                return textCategoryBuilder;
            }
        }

        public override void Accept(ISvgVisitor visitor)
        {
            // The viewport is applied after Begin and before the children render, so children are
            // laid out in this element's bounds.
            visitor.Begin(this);

            visitor.ApplyViewport(visitor.CalculateBounds());

            visitor.RenderChildren();

            // After End the element inherits from its own parent again (ContainerElement.FinishRender).
            visitor.End(this);
            FinishRender(visitor);
        }

        internal int NestingLevel;

        /// <summary>
        /// The same dictionary instance is shared by nested elements, so an id added through any of
        /// them is visible to all.
        /// </summary>
        public Dictionary<String, ISvgElement> ElementsById;


        private TextFormat.StyleBuilder textCategoryBuilder;
    }
}
