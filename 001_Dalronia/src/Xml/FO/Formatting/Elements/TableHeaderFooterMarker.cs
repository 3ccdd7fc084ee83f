/*
 * Defines an inline element that flags its nearest table-header or table-footer ancestor as having
 * retrieve-table markers when it is parsed. At layout it replaces its contents with a single space
 * text node. The factory reports the retrieve-table-marker element name and inline level, creates
 * an after-cursor but no box, and gives no unit kind.
 */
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
    internal class TableHeaderFooterMarker : FoElement
    {
        public TableHeaderFooterMarker(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        public override bool Visit(LayoutState layout)
        {
            // The contents are replaced rather than appended on each visit, and Visit always
            // returns false.
            contents = new System.Collections.ArrayList();
			contents.Add(layout.State.Factory.CreateTextNode(this, " ", null));
			return false;
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new TableHeaderFooterMarkerFactory();
			}
		}

        private class TableHeaderFooterMarkerFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                IXmlElement el = new TableHeaderFooterMarker(name, parentElement, context, lineInfo);
				// Content parsing runs before the ancestor search.
				el = factory.ParseElementContent(el, parentElement, null);
				bool found = true;
				IXmlElement parent = parentElement;

				// The search starts at parentElement and stops at the first ancestor named
				// table-footer or table-header; only that ancestor gets the flag.
				while(parent != null && !(parent.Name.Name.Equals("table-footer") || parent.Name.Name.Equals("table-header")))
				{
					parent = parent.Parent;
				}
				if(parent != null)
				{
					FoElement nf = parent as FoElement;
					nf.SetValue(XslFoSchema.HasRetrieveTableMarkersAttribute,true);
					found = false;
				}
				else
				{
					found = false;
				}

                // The parsed element is returned whether or not a matching ancestor was found; the
                // cast turns a result of any other type into null.
                return el as FoElement;
			}

            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            { 
                return null; 
            }
            
            Dalronia.Xml.FO.Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            { 
                return Dalronia.Xml.FO.Flow.Iterators.ContentIterator.CreateAfter(element, cursor, layout);
            }
            
            UnitKind IElementFactory.GetUnitKind(FoElement element)          
            { 
                return UnitKind.None; 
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
                    return XslFoSchema.RetrieveTableMarkerElement;
                }
            }
        }
    }
}
