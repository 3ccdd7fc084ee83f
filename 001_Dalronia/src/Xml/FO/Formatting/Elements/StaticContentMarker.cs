/*
 * Defines an element that, once parsed, flags its nearest static-content ancestor as having
 * retrieve markers. Parse builds the element, runs generic content parsing, and then climbs from
 * the parent element by name. If no such ancestor exists, nothing is flagged and the parsed
 * element is still returned. The factory reports the retrieve-marker element name and neither
 * block nor inline level, with no box, cursor or unit kind.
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
    internal class StaticContentMarker : FoElement
    {
        public StaticContentMarker(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        public new static IElementFactory Factory
        {
            get
            {
                return new StaticContentMarkerFactory();
            }
        }

        private class StaticContentMarkerFactory : IElementFactory
        {
            FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            {
                IXmlElement el = new StaticContentMarker(name, parentElement, context, lineInfo);
                // Parsing runs before the ancestor walk, so the flag is set after the element's
                // own content has been read.
                el = factory.ParseElementContent(el, parentElement, null);
                bool found = true;
                IXmlElement parent = parentElement;

                // The search starts at parentElement itself and compares only Name.Name with
                // "static-content".
                while(parent != null && !parent.Name.Name.Equals("static-content"))
                {
                    parent = parent.Parent;
                }
                if(parent != null)
                {
                    FoElement nf = parent as FoElement;
                    // Only the nearest matching ancestor is flagged; ancestors further out are not
                    // visited.
                    nf.SetValue(XslFoSchema.HasRetrieveMarkersAttribute,true);
                    found = false;
                }
                else
                {
                    found = false;
                }

                // The cast turns a parse result of any other type into null.
                return el as FoElement;
            }
        
            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            { 
                return null; 
            }
            
            Dalronia.Xml.FO.Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            { 
                return null; 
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
                return false; 
            }

            ElementType IElementFactory.ElementName 
            { 
                get 
                { 
                    return XslFoSchema.RetrieveMarkerElement;
                }
            }
        }
    }
}
