using Dalronia.Collections;
using Dalronia.Publisher;

namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// A page sequence (fo:page-sequence, an HTML section between named pages, a sheet): its
	/// content element, its flows by name, the page masters its pages take and the style of its
	/// page numbers.
	/// </summary>
	internal class ContentGroups
	{
		private readonly ContentLayoutBase owner;
		private readonly Fo.ContentElement element;
		private readonly ReferenceList<ContentPage.Reference> pageMasters;
		private readonly TagMap<Tag, Fo.ContentElement> flows = new TagMap<Tag, Fo.ContentElement>();
		private PageNumber.NumberStyle numbering = PageNumber.Decimal;
		private bool startsNewPage = true;

		/// <summary>
		/// The number of pages laid out for the sequence so far; the layout loop counts it up.
		/// </summary>
		public int PageCounter;

		public ContentGroups(ContentLayoutBase owner, Fo.ContentElement element, ReferenceList<ContentPage.Reference> pageMasters)
		{
			this.owner = owner;
			this.element = element;
			this.pageMasters = pageMasters;
		}

		/// <summary>
		/// The sequence's content element.
		/// </summary>
		public Fo.ContentElement Element
		{
			get { return element; }
		}

		/// <summary>
		/// Element under the names the other formatters give it.
		/// </summary>
		public Fo.ContentElement Root
		{
			get { return element; }
		}

		public Fo.ContentElement Owner
		{
			get { return element; }
		}

		public Fo.ContentElement Section
		{
			get { return element; }
		}

		public ReferenceList<ContentPage.Reference> PageMasters
		{
			get { return pageMasters; }
		}

		/// <summary>
		/// The flows by flow name, in the order they were added.
		/// </summary>
		public TagMap<Tag, Fo.ContentElement> Flows
		{
			get { return flows; }
		}

		/// <summary>
		/// Flows under the names the sheet and Word section formatters give them.
		/// </summary>
		public TagMap<Tag, Fo.ContentElement> Areas
		{
			get { return flows; }
		}

		public TagMap<Tag, Fo.ContentElement> Groups
		{
			get { return flows; }
		}

		/// <summary>
		/// A cursor at the start of each of the sequence's flows.
		/// </summary>
		public Positions.PositionCursor GetCursor()
		{
			return new Positions.PositionCursor(this, owner);
		}

		public void AddFlow(Fo.ContentElement flow, Tag flowName)
		{
			flows.Add(flowName, flow);
		}

		/// <summary>
		/// AddFlow under the name the HTML formatter gives it.
		/// </summary>
		public void Attach(Fo.ContentElement flow, Tag flowName)
		{
			flows.Add(flowName, flow);
		}

		/// <summary>
		/// How the sequence's page numbers are written (format, grouping, prefix); decimal until a
		/// formatter sets it.
		/// </summary>
		public PageNumber.NumberStyle Numbering
		{
			get { return numbering; }
			set { numbering = value; }
		}

		/// <summary>
		/// Numbering under the name the layout loop gives it: PageNumbers[i] is the number of the
		/// page with index i.
		/// </summary>
		public PageNumber.NumberStyle PageNumbers
		{
			get { return numbering; }
		}

		/// <summary>
		/// Whether the sequence begins on a page of its own rather than on a page still held open by
		/// the sequence before it. A page sequence starts a new page (XSL-FO 6.4.5), so this holds
		/// unless a formatter clears it.
		/// </summary>
		public bool StartsNewPage
		{
			get { return startsNewPage; }
			set { startsNewPage = value; }
		}
	}
}
