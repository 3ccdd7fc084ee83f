/*
 * Defines an element whose Load stands in a TableAndCaption for itself. That object is built with
 * the table element name, the container as parent, this element and an empty list, and all loading
 * goes to it. The factory parses content generically and reports the table-and-caption element
 * name and block level. It gives no box, cursor or unit kind of its own.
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
    internal class InlineBlock : FoElement
    {
        public InlineBlock(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        public override void Load(IList list, Dalronia.Xml.ElementTree.Element container, object data, IParserContext documentFactory)
        {
			// Base Load is not called. The list, container and data arguments go to the new
			// TableAndCaption instead. The container is cast to FoElement, so another kind of
			// container becomes null.
			TableAndCaption bl = new TableAndCaption(XslFoSchema.TableElement, container as FoElement, this, new ArrayList());
			bl.Load(list, container, data, documentFactory);
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new InlineBlockFactory();
			}
		}

        private class InlineBlockFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                // Generic content parsing fills the element. The cast turns a result of any other
                // type into null.
                return factory.ParseElementContent(new InlineBlock(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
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
                // Reports block level while giving no box or cursor here.
                return true; 
            }
            
            bool IElementFactory.IsInlineLevel(FoElement element)           
            {
                return false;
            }
            
            ElementType IElementFactory.ElementName 
            { 
                get 
                { 
                    return XslFoSchema.TableAndCaptionElement; 
                } 
            }
        }
    }
}
