/*
 * Defines an inline element that shows the current page number at layout, surrounded by the folio
 * prefix and suffix taken from the current page's element. Visit takes the element of the current
 * page context and the page number string from layout state and passes them to BuildContents,
 * which rebuilds the contents on each call. The factory gives it a page-reference inline area, an
 * after-cursor, a line-break unit kind, inline level and the page-number element name.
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
    internal class PageNumberReference : TableColumn
    {
        public PageNumberReference(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        /// <summary>
        /// Builds prefix children, then the number or "?", then suffix children. The contents are
        /// "?" alone when there is no page sequence. Style state is not reset here.
        /// </summary>
        private bool BuildContents(FoElement pageSequence, string pageNumber, ParserFactory factory)
		{
            if (pageSequence != null) 
			{
				contents = new System.Collections.ArrayList();

				// The first folio-prefix child is reparented to this element, and its children are
				// added to these contents directly.
				FoElement block = pageSequence[0, XslFoSchema.FolioPrefixElement];
				if (block != null && block.Contents != null) 
				{
					block.SetParent(this);
					foreach (FoElement element in block.Contents) 
					{
						contents.Add(element);
					}
				}
				contents.Add(factory.CreateTextNode(this, pageNumber == null ? "?" : pageNumber, null));
				{
					// The first folio-suffix child is handled the same way after the number.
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
				contents = new System.Collections.ArrayList();
				contents.Add(factory.CreateTextNode(this, "?", null));
			}
			if (attributeSet == null) 
			{
				attributeSet = new Dalronia.Xml.ElementTree.AttributeCollection2(XslFoSchema.AttributeTable);
			}
			// Enum value 2 is written on every call, and the collection is created on first use.
			attributeSet[XslFoSchema.KeepTogetherWithinLineAttribute] = new XmlEnum(2);

			// False when either the page sequence or the page number string is missing, even
			// though "?" text was still added.
			return pageSequence != null && pageNumber != null;
		}

		public override bool Visit(LayoutState layout)
		{
			// Casts CurrentPage to AlignmentContext and uses its Element as the page sequence, so
			// prefix and suffix come from that element's children.
			return BuildContents(((AlignmentContext)layout.State.CurrentPage).Element, layout.State.PageNumberString, layout.State.Factory);
		}

        public new static IElementFactory Factory
		{
			get 
			{
				return new PageNumberReferenceFactory();
			}
		}

        private class PageNumberReferenceFactory : IElementFactory
		{
			FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			{
                return factory.ParseElementContent(new PageNumberReference(name, parentElement, context, lineInfo), parentElement, null) as FoElement;
			}

            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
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
