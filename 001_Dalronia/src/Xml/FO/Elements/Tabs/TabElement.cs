/*
 * Defines the tab inline element and the loader that the schema uses for it. The element measures
 * like its base but marks the result with white-space treatment 1, counts as a Space unit and
 * exposes a single space as its text. The nested loader, registered under the tab name in
 * TabsAttribute.Load, parses the element through the factory, builds a TabBox for layout and
 * reports the element as inline-level and not block-level.
 */
using InlineElementBase = Dalronia.Xml.FO.Formatting.Elements.TableColumn;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
namespace Dalronia.Xml.FO.Elements.Tabs
{
    using System;
    using System.Xml;
    using Dalronia.Xml.ElementTree;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Formatting.Elements;

    internal class TabElement : InlineElementBase
    {
        public TabElement(ElementName name, IXmlElement source, ElementContext context, IXmlLineInfo lineInfo) : base(name, source, context, lineInfo)
        {
        }

        public override Dalronia.Unicode.UnitKind Type => Dalronia.Unicode.UnitKind.Space;

        public override Dalronia.Unicode.TextFormat Measure(Dalronia.Unicode.TextFormat format, double fontSize)
        {
            // The base measurement is kept and only its white-space treatment is overridden.
            Dalronia.Unicode.TextFormat result = base.Measure(format, fontSize);
            result.WhiteSpaceTreatment = 1;
            return result;
        }

        public override Dalronia.Xml.FO.Flow.Iterators.AlignmentContext CreateBox(Dalronia.Xml.FO.Flow.Iterators.AlignmentContext parent, Dalronia.Xml.FO.Flow.Iterators.LayoutState state)
        {
            // Delegates to the base; the loader's CreateBox is the path that builds a TabBox.
            return base.CreateBox(parent, state);
        }

        public override Dalronia.Xml.FO.Flow.Iterators.ContentCursor CreateLayoutItem(Dalronia.Xml.FO.Flow.Iterators.LayoutState state, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor)
        {
            return Dalronia.Xml.FO.Flow.Iterators.LayoutCursor.CreateFor(this, cursor, state);
        }

        /// <summary>
        /// Text is a single space, in line with the Space unit kind.
        /// </summary>
        public override string Text => " ";

        public class TabElementLoader : IElementFactory
        {
            FoElement IElementFactory.Parse(ElementName name, XmlReader reader, ParserFactory factory, FoElement source, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
            {
                TabElement element = new TabElement(name, source, context, lineInfo);
                // The factory's result is cast with as, so any result that is not an FoElement
                // comes back as null.
                return factory.ParseElementContent(element, source, null) as FoElement;
            }

            AlignmentContext IElementFactory.CreateBox(FoElement element, AlignmentContext parent, LayoutState state)
            {
                // Passes state.State as the renderer, as TabBox.CreateBox does.
                return new TabBox(parent, element, state.State);
            }

            ContentCursor IElementFactory.CreateCursor(FoElement element, ContentCursor cursor, LayoutState state)
            {
                return LayoutCursor.CreateFor(element, cursor, state);
            }

            Dalronia.Unicode.UnitKind IElementFactory.GetUnitKind(FoElement element)
            {
                return Dalronia.Unicode.UnitKind.Space;
            }

            bool IElementFactory.IsBlockLevel(FoElement element)
            {
                return false;
            }

            bool IElementFactory.IsInlineLevel(FoElement element)
            {
                return true;
            }

            ElementName IElementFactory.ElementName => TabsAttribute.TabElementName;
        }
    }
}
