/*
 * Supplies the element handler for the float element, whose name it reports through ElementName.
 * Parsing goes through the factory's CreateElement, so the parent filter applies and an ordinary
 * FoElement is built. During layout, the float's resolved kind decides the box type and
 * inline-level status, while the cursor comes from ContentIterator.
 */
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System.Xml;
using Dalronia.Core;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Flow.Rules;
using Dalronia.Xml.FO.IndexRanges;

namespace Dalronia.Xml.FO.Formatting
{
    using Anchor = Dalronia.Xml.FO.Flow.Rules.Anchor;
    /// <summary>
    /// Фабрика элемента float
    /// </summary>
    internal class FoParserFactory
    {

        public static IElementFactory Parser
        {
            get
            {
                // Each read returns a new handler instance.
                return new ElementParser();
            }
        }

        private class ElementParser : IElementFactory
        {
            public ElementParser()
            {
            }

            Elements.FoElement IElementFactory.Parse(ElementName name, System.Xml.XmlReader reader, FoFactory factory, Elements.FoElement parent, Elements.ElementContext context, System.Xml.IXmlLineInfo lineInfo)
            {
                // The reader, context and line info arguments are ignored, because CreateElement
                // uses the factory's own reader and FlowRoot. The result is null when the filter
                // rejects the element.
                return factory.CreateElement(name, parent, null) as Elements.FoElement;
            }

            AlignmentContext IElementFactory.CreateBox(Elements.FoElement element, AlignmentContext parentContext, LayoutState state)
            {
                // Resolves the float kind using the current writing mode and page parity, so the
                // same element can get a different box on odd and even pages. Kind 8 gives a
                // FlowContainer; every other kind gives an Anchor.
                if (SideAttribute.ResolveKind(element[XslFoSchema.FloatAttribute], state.Leading.WritingMode, state.State.IsOddPage) != 8)
                {
                    return new Anchor(parentContext, element, state.State);
                }
                else
                {
                    return new FlowContainer(parentContext, element, state.State);
                }
            }

            ContentCursor IElementFactory.CreateCursor(Elements.FoElement element, ContentCursor cursor, LayoutState state)
            {
                return ContentIterator.Create(element, cursor, state);
            }

            UnitKind IElementFactory.GetUnitKind(Elements.FoElement element)
            {
                return UnitKind.None;
            }

            bool IElementFactory.IsBlockLevel(Elements.FoElement element)
            {
                // A float reports itself as block-level whatever its attributes.
                return true;
            }

            /// <summary>
            /// Implements the interface member implicitly. Unlike CreateBox, the kind is resolved
            /// with a fixed RightUp orientation and the odd-page flag false, so the answer ignores
            /// the actual layout. Kinds 1, 2, 7 and 9 count as inline-level.
            /// </summary>
            public bool IsInlineLevel(Elements.FoElement element)
            {
                int kind = SideAttribute.ResolveKind(element[XslFoSchema.FloatAttribute], Orientation.RightUp, false);
                switch(kind)
                {
                    case 1:
                    case 2:
                    case 7:
                    case 9:
                        return true;
                    default :
                        return false;
                } 
            }

            ElementName IElementFactory.ElementName
            {
                get
                {
                    return XslFoSchema.FloatElement;
                }
            }
        }
    }
}
