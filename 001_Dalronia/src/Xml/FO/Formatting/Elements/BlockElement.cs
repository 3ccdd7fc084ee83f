/*
 * Block-level formatting-object element and the handler that creates it and lays it out. The
 * handler's Parse builds a BlockElement and passes it to the factory so the factory reads its
 * children. For layout, CreateBox gives the element a FlowContainer and CreateCursor gives it a
 * ContentIterator.
 */
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.IndexRanges;
using Dalronia.Unicode;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements
{
	class BlockElement: FoElement
	{
		public BlockElement(ElementName name, IXmlElement parentElement, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
	 : base(name, parentElement, context, lineInfo) {}

        private class DefaultElementFactory: IElementFactory
        {
            FoElement IElementFactory.Parse(ElementName name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
            {
                BlockElement r = new BlockElement(name, parentElement, context, lineInfo);
                // The result is cast with as, so Parse returns null if ParseElementContent gives
                // back something that is not an FoElement.
                return factory.ParseElementContent(r, parentElement, null) as FoElement;
            }
            AlignmentContext IElementFactory.CreateBox(FoElement element, AlignmentContext context, LayoutState state)
            {
                return new FlowContainer(context, element, state.State);
            }
            ContentCursor IElementFactory.CreateCursor(FoElement element, ContentCursor cursor, LayoutState state)
            {
                return new ContentIterator(element);
            }
            UnitKind IElementFactory.GetUnitKind(FoElement element)
            {
                return UnitKind.None;
            }

            /// <summary>
            /// FoElement.IsBlockLevel delegates here, so an element using this handler reports
            /// block level and never inline level.
            /// </summary>
            bool IElementFactory.IsBlockLevel(FoElement element)
            {
                return true;
            }

            bool IElementFactory.IsInlineLevel(FoElement element)
            {
                return false;
            }
            ElementName IElementFactory.ElementName { get { return XslFoSchema.BlockElement; } }
        }

        /// <summary>
        /// Each read builds a new handler instance, which holds no state.
        /// </summary>
        public static IElementFactory Factory { get { return new DefaultElementFactory(); } }

        /// <summary>
        /// Returns the RetrieveMarker stored under InitialPropSetAttribute as an ObjectAttribute,
        /// the form FoElement.SetValue writes. It is null when there is no attribute set, no such
        /// entry, or the stored object is not a RetrieveMarker.
        /// </summary>
        public RetrieveMarker Content
        {
            get
            {
                if (attributeSet != null && attributeSet[XslFoSchema.InitialPropSetAttribute] != null)
                    return (attributeSet[XslFoSchema.InitialPropSetAttribute] as ObjectAttribute).Object as RetrieveMarker;
                return null;
            }
        }
	}
}
