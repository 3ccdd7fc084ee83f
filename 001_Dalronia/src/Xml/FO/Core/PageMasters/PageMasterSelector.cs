/*
 * Represents a container element whose children are page-master choices, stepped through in
 * document order by a cursor. The cursor builds a sub-cursor for the current child through
 * RepeatablePageMaster.Create or ConditionalPageMasterSet.Create and asks it for the next page;
 * when that sub-cursor is exhausted, it moves on to the next usable child. Current delegates to
 * whichever sub-cursor is active. The nested parser constructs the element and hands child parsing
 * to the factory, reporting it as neither block-level nor inline-level.
 */
using IPageMasterReference = Dalronia.Xml.FO.Core.PageMasters.IStepSource;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;


namespace Dalronia.Xml.FO.Core.PageMasters
{
	internal class PageMasterSelector : FoElement,
		IPageMasterReference
	{
		PageSequence pageSequence;

		public PageMasterSelector( PropertyName name, Dalronia.Xml.IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			: base( name, parent, context, lineInfo )
		{
			// Null when the parent is not a PageSequence; cursors pass this sequence into each
			// child's Create call.
			pageSequence = parent as PageSequence;
		}

		public PageSequence Sequence
		{
			get { return pageSequence; }
		}
		public IPageMasterCursor CreateCursor()
		{
			return new PageMasterSelectorCursor( this );
		}

		public static IElementFactory Parser
		{
			get { return new PageMasterSelectorParser(); }
		}

		public class PageMasterSelectorCursor : IPageMasterCursor
		{
			IPageMasterCursor current;
			PageMasterSelector selector;
			/// <summary>
			/// Position in selector.Contents of the child behind current; it is -1 before the first
			/// MoveNext.
			/// </summary>
			int index;

			public PageMasterSelectorCursor( PageMasterSelector owner )
			{
				selector = owner;
				current = null;
				index = -1;
			}

			/// <summary>
			/// The active sub-cursor is cloned rather than shared, and the index is copied, so the
			/// copy resumes at the same child.
			/// </summary>
			public IPageMasterCursor Clone()
			{
				PageMasterSelectorCursor copy = new PageMasterSelectorCursor( selector );
				if( current != null )
					copy.current = current.Clone();
				copy.index = index;
				return copy;
			}

			/// <summary>
			/// Returns true as soon as the active sub-cursor accepts a page. Otherwise it advances
			/// index past children that yield no sub-cursor (unrecognised names give null) until
			/// one is built, then retries with it. It returns false once index passes the last
			/// child or there are no contents. For example, with children [repeatable alternatives,
			/// single reference], the single-reference sub-cursor is only tried after the
			/// alternatives one returns false.
			/// </summary>
			public bool MoveNext( bool firstPage, bool lastPage, bool blankPage, bool oddPage )
			{
				while( true )
				{
					if( current != null && current.MoveNext( firstPage, lastPage, blankPage, oddPage ) )
						return true;

					current = null;
					while( current == null )
					{
						index++;
						if( selector.Contents != null && index < selector.Contents.Count )
						{
							FoElement child = selector.Contents[ index ] as FoElement;

							// Three of the four recognised names share
							// RepeatablePageMaster.Create; only the alternatives element uses
							// ConditionalPageMasterSet.Create.
							if( child.Name == XslFoSchema.SimplePageMasterElement )
							{
								current = RepeatablePageMaster.Create( child, selector.Sequence );
							}
							else if( child.Name == XslFoSchema.RepeatablePageMasterReferenceElement )
							{
								current = RepeatablePageMaster.Create( child, selector.Sequence );
							}
							else if( child.Name == XslFoSchema.RepeatablePageMasterAlternativesElement )
							{
								current = ConditionalPageMasterSet.Create( child, selector.Sequence );
							}
							else if( child.Name == XslFoSchema.SinglePageMasterReferenceElement )
							{
								current = RepeatablePageMaster.Create( child, selector.Sequence );
							}
							else
							{
								current = null;
							}
						}
						else
						{
							return false;
						}
					}
				}
			}

			/// <summary>
			/// Null until MoveNext has produced an active sub-cursor, and null again after MoveNext
			/// has returned false.
			/// </summary>
			public PageLayout Current( int pageNumber, FlowBox pageArea, FoOptions config, FoElement element )
			{
				if( current != null )
					return current.Current( pageNumber, pageArea, config, element );
				return null;
			}
		}

		class PageMasterSelectorParser : IElementFactory
		{
			/// <summary>
			/// Builds the element first, then lets the factory parse its children into it, and
			/// casts the result back to FoElement.
			/// </summary>
			FoElement IElementFactory.Parse( PropertyName name, System.Xml.XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			{
				return factory.ParseElementContent( new PageMasterSelector( name, parent, context, lineInfo ), parent, null ) as FoElement;
			}

			AlignmentContext IElementFactory.CreateBox( FoElement element, AlignmentContext alignment, LayoutState state )
			{
				return null;
			}
			ContentCursor IElementFactory.CreateCursor( FoElement element, ContentCursor cursor, LayoutState state )
			{
				return null;
			}
			Dalronia.Unicode.UnitKind IElementFactory.GetUnitKind( FoElement element )
			{
				return Dalronia.Unicode.UnitKind.None;
			}
			bool IElementFactory.IsBlockLevel( FoElement element )
			{
				return false;
			}
			bool IElementFactory.IsInlineLevel( FoElement element )
			{
				return false;
			}
			PropertyName IElementFactory.ElementName
			{
				get { return XslFoSchema.PageSequenceMasterElement; }
			}
		}
	}
}
