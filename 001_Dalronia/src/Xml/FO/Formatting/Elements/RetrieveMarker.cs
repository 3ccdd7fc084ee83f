/*
 * Defines an element whose factory parses it, assigns null to its white-space, linefeed, direction
 * and bidi attributes, and stores it on its parent as the initial property set instead of
 * returning it. The factory reports the initial-property-set element name and block level, with no
 * box, cursor or unit kind.
 */
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
#pragma warning disable
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Core;
using Dalronia.Unicode;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements
{
    internal class RetrieveMarker : FoElement
    {
		public RetrieveMarker(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo) : base(name, parentElement, context, lineInfo)
		{

		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new RetrieveMarkerFactory();
			}
		}

        private class RetrieveMarkerFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                RetrieveMarker element = new RetrieveMarker(name, parentElement, context, lineInfo);
				// The cast gives null if content parsing returns any other type, and then nothing
				// is stored on the parent.
				element = factory.ParseElementContent(element, parentElement, null) as RetrieveMarker;
				
				if (element != null) 
				{
					// Each of these six attributes is assigned null before the element is stored.
					if (element.Attributes != null)
					{
						element.Attributes [XslFoSchema.WhiteSpaceAttribute] = null;
						element.Attributes [XslFoSchema.WhiteSpaceCollapseAttribute] = null;
						element.Attributes [XslFoSchema.WhiteSpaceTreatmentAttribute] = null;

						element.Attributes [XslFoSchema.LinefeedTreatmentAttribute] = null;
						element.Attributes [XslFoSchema.DirectionAttribute] = null;
						element.Attributes [XslFoSchema.UnicodeBidiAttribute] = null;
					}

					// parentElement is used without a null check. Only the first such element per
					// parent is stored; later ones leave the existing value in place.
					FoElement parent = parentElement;

					if(parent.Get(XslFoSchema.InitialPropSetAttribute) == null)
						parent.SetValue(XslFoSchema.InitialPropSetAttribute, element);
				}
				// Null is returned in every case. The parsed element is reachable only through the
				// parent's attribute value.
				return null;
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
                    return XslFoSchema.InitialPropertySetElement;
                }
            }

        }
	}
}
