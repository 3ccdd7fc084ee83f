/*
 * Defines an inline element that, at layout, finds the page of a referenced object and rebuilds
 * its contents as folio prefix, page number text and folio suffix. Visit picks the target key,
 * which is a fixed last-page key or the ref-id, and looks the object up in the flow object
 * registry. It then climbs to the object's page sequence, reads the page number string from page
 * information, and hands both to BuildContents. Three factories share one implementation: the
 * plain citation, a last-page variant that differs only in element name, and a fallback that
 * parses a VariableElement instead.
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
    internal class PageNumberCitation : TableColumn
    {
        public PageNumberCitation(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        /// <summary>
        /// Replaces the contents outright, so repeated visits do not pile up text. Returns true
        /// only when both a page sequence and a page number were found.
        /// </summary>
        private bool BuildContents(FoElement pageSequence, string pageNumber, ParserFactory factory)
		{
            if (pageSequence != null) 
			{
				contents = new System.Collections.ArrayList();

				// The first folio-prefix child of the page sequence is reparented to this element,
				// and its children are appended before the number.
				FoElement block = pageSequence[0, XslFoSchema.FolioPrefixElement];
				if (block != null && block.Contents != null) 
				{
					block.SetParent(this);
					foreach (FoElement element in block.Contents) 
					{
						contents.Add(element);
					}
				}
				// A missing page number shows as "?" between prefix and suffix.
				contents.Add(factory.CreateTextNode(this, pageNumber == null ? "?" : pageNumber, null));
				{
					// The first folio-suffix child is handled like the prefix, and its children
					// follow the number.
					FoElement e = pageSequence[0, XslFoSchema.FolioSuffixElement];
					
					if (e != null && e.Contents != null) 
					{
						e.SetParent(this);
						foreach (FoElement element in e.Contents) 
						{
							contents.Add(element);
						}
					}
				}

			} 
			else 
			{
				// Without a page sequence there is no prefix or suffix to find, so the contents
				// are "?" alone.
				contents = new System.Collections.ArrayList();
				contents.Add(factory.CreateTextNode(this, "?", null));
			}
			if (attributeSet == null) 
			{
				attributeSet = new Dalronia.Xml.ElementTree.AttributeCollection2(XslFoSchema.AttributeTable);
			}
			// Keep-together-within-line is set to enum value 2 on every call, after the collection
			// is created if absent.
			attributeSet[XslFoSchema.KeepTogetherWithinLineAttribute] = new XmlEnum(2);

			// Style state is reset after contents and attributes change.
			ResetStyleState();
			return pageSequence != null && pageNumber != null;
		}

        public override bool Visit(LayoutState layout)
		{
			string l = null;
			// The last-page element uses the fixed key "#LastPage" in place of a ref-id. With
			// neither, l stays null and BuildContents produces "?" and returns false.
			if (elementName == XslFoSchema.PageNumberCitationLastElement) 
			{
				l = "#LastPage";
			} 
			else 
			{
                var ident = this[XslFoSchema.RefIdAttribute] as ImageMarker;
				if (ident != null) 
				{
					l = ident.ToString();
				}
			}
			FoElement block = null;
			string type = null;
			if (l != null) 
			{
                block = layout.State.Factory.FlowObjectRegistry[l] as FoElement;

                // Climbs parents until it reaches a page-sequence element. It ends at null when
                // the registered object has no page-sequence ancestor or is missing from the
                // registry.
                for(; block != null && block.Name != XslFoSchema.PageSequenceElement; block = block.Parent as FoElement)
                    {}

                // Index 1 of page information gives the page number text. Index 2 gives an element
                // that is used as the page sequence only when the registry climb found none.
                type = layout.State.PageInfo[l, 1] as string;

                if(block == null)
                    block = layout.State.PageInfo[l, 2] as FoElement;
			}
			return BuildContents(block, type, layout.State.Factory);
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new PageNumberCitationFactory();
			}
		}

        public static IElementFactory LastPageFactory
        {
			get 
			{
				return new LastPageCitation();
			}
		}

        public static IElementFactory FallbackFactory
        {
			get 
			{
				return new FallbackCitation();
			}
		}

        private class PageNumberCitationFactory : IElementFactory
        {
            /// <summary>
            /// Virtual and overridden by the fallback factory. ElementName is overridden by both
            /// subclasses.
            /// </summary>
            public virtual FoElement Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            {
                return factory.ParseElementContent(new PageNumberCitation(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
            }

            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
                // All three factories share this page-reference box and the after-cursor below.
                return new Dalronia.Xml.FO.Flow.Rules.InlineArea.PageReference(alignment, layout.State, element);
            }

            Dalronia.Xml.FO.Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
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

            public virtual ElementType ElementName
            {
                get
                {
                    return XslFoSchema.PageNumberCitationElement;
                }
            }
        }

        /// <summary>
        /// Inherits everything from the plain factory and changes only the element name, so
        /// PageNumberCitation handles both cases and Visit tells them apart by elementName.
        /// </summary>
        private class LastPageCitation : PageNumberCitation.PageNumberCitationFactory
        {
            public override ElementType ElementName
            {
                get
                {
                    return XslFoSchema.PageNumberCitationLastElement;
                }
            }
        }

        private class FallbackCitation : PageNumberCitation.PageNumberCitationFactory
        {
            /// <summary>
            /// Builds a VariableElement instead of a PageNumberCitation but keeps the citation's
            /// box, cursor, unit kind and inline level.
            /// </summary>
            public override FoElement Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            {
                return factory.ParseElementContent(new VariableElement(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
            }

            public override ElementType ElementName
            {
                get
                {
                    return XslFoSchema.VariableElement;
                }
            }
        }
	}
}
