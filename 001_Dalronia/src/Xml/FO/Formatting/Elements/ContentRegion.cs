/*
 * Records each parsed element of this kind in its container's markers list during Load, then flags
 * the enclosing table, flow or static-content ancestors as having markers. The factory builds the
 * element through the parser's generic content parsing and reports it under the schema's marker
 * element name. It gives no box, no cursor and no unit kind, and it is neither block nor inline
 * level. All state this code touches is attribute values on the container and on the ancestors it
 * finds.
 */
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
#pragma warning disable
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.Parsing;
using System.Collections;
using Dalronia.Unicode;

using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements
{
    using IParserContext = Dalronia.Xml.Parsing.IParserContext;
    internal class ContentRegion : FoElement
    {
        public ContentRegion(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        public override void Load(IList list, Dalronia.Xml.ElementTree.Element container, object data, IParserContext documentFactory)
        {
            FoElement element = container as FoElement;
            // The markers list lives as an attribute value on the container. It is created the
            // first time one of these elements loads into that container, so later siblings append
            // to the same list.
            ArrayList al = element.Get(XslFoSchema.MarkersAttribute) as ArrayList;

            if(al == null)
            {
                al = new ArrayList();
                element.SetValue(XslFoSchema.MarkersAttribute, al);
            }
            al.Add(this);

            bool found = true;

            IXmlElement parent = element;

            // Each pass climbs to the nearest table, flow or static-content element, which is the
            // container itself if its name matches, and flags it. Only a table lets the climb go
            // on. Example: container inside a table inside a flow: the table is flagged, the climb
            // continues, the flow is flagged, and the loop ends because a flow is not a table.
            while (found)
            {
                while(parent != null && 
                    !(parent.Name.Name.Equals("table") || parent.Name.Name.Equals("flow") || parent.Name.Name.Equals("static-content")))
                {
                    parent = parent.Parent;
                }
                if(parent != null)
                {
                    element = parent as FoElement;
                    object tf = element.Get(XslFoSchema.HasMarkersAttribute);
                    // If the ancestor is already flagged, an earlier load marked this chain, so
                    // found becomes false and no further ancestor is visited.
                    if(tf == null || !((bool)tf))
                    {
                        element.SetValue(XslFoSchema.HasMarkersAttribute, true);
                    }
                    else
                    {
                        found = false;
                    }

                    // The climb restarts from the table's parent so the same table is not matched
                    // again. A flow or static-content match ends the walk.
                    if (element.Name.Name.Equals("table"))
                        parent = parent.Parent;
                    else
                        found = false;
                }
                else
                {
                    // No matching ancestor remains, so the walk stops with nothing more flagged.
                    found = false;
                }
            }
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new ContentRegionFactory();
			}
		}

        private class ContentRegionFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                // ParseElementContent fills the new element from the reader's content. The cast
                // turns a result of any other type into null.
                return factory.ParseElementContent(new ContentRegion(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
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
                    return XslFoSchema.MarkerElement; 
                } 
            }
        }
	}
}
