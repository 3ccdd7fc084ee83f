/*
 * Defines an inline element that, at layout, adds to its contents a text node taken from page
 * information keyed by the element's ref-id. Its factory gives it a page-reference inline area and
 * an after-cursor. Visit needs layout.State to supply the page information and the node factory,
 * and its return value tells whether the lookup found text. The factory reports the page-number
 * element name, a line-break unit kind and inline level.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
#pragma warning disable
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Unicode;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements
{
    internal class CounterReference : TableColumn
    {
        public CounterReference(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

		public override bool Visit(LayoutState layout)
		{
            // Without a ref-id there is nothing to look up, so no text is added and Visit returns
            // false.
            var ident = this[XslFoSchema.RefIdAttribute] as ImageMarker;
			if (ident != null) 
			{
                // The lookup uses the ref-id's text with the fixed index 3. A missing or
                // non-string entry gives null.
                string trpg = layout.State.PageInfo[ident.ToString(), 3] as string;
				// A text node is added even when the lookup fails; it then holds the empty string.
				// It is appended to whatever contents already exist.
				contents.Add(layout.State.Factory.CreateTextNode(this, trpg == null ? "" : trpg, null));

				// Style state is reset once the contents change. The keep-together-within-line
				// attribute is then set to enum value 2, and the attribute collection is created
				// first if it is absent.
				ResetStyleState();
				if (attributeSet == null) 
				{
					attributeSet = new Dalronia.Xml.ElementTree.AttributeCollection2(XslFoSchema.AttributeTable);
				}
				attributeSet[XslFoSchema.KeepTogetherWithinLineAttribute] = new XmlEnum(2);

				// True only when page information held a string for this ref-id.
				return trpg != null;
			}
			return false;
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new CounterReferenceFactory();
			}
		}

        private class CounterReferenceFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                return factory.ParseElementContent(new CounterReference(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
			}
			
            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
                return new Dalronia.Xml.FO.Flow.Rules.InlineArea.PageReference(alignment, layout.State, element);
            }
            
            Dalronia.Xml.FO.Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
                // The cursor continues after this element, using the incoming cursor and layout
                // state.
                return Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter(element, cursor, layout);
            }
            
            UnitKind IElementFactory.GetUnitKind(FoElement element)          
            {
                return UnitKind.LineBreak;
            }
            
            bool IElementFactory.IsBlockLevel(FoElement element) 
            {
                return false;
            }
            
            bool IElementFactory.IsInlineLevel(FoElement element)
            { 
                return true;
            }
            
            ElementType IElementFactory.ElementName 
            { 
                get 
                { 
                    return XslFoSchema.PageNumberElement; 
                } 
            }
        }
	}
}
