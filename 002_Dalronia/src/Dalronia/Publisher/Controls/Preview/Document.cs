/*
 * Holds the preview side of a published document. PageViewState carries the zoom, current page,
 * page count and layout mode. Document builds one PagePreview per source page when it is
 * constructed, passing each preview its owning Document and a zero-based index.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalronia.Publisher.Controls.Preview
{
	using PageBounds = Dalronia.BoundingBox;
	// Maintains the scale level and the current page.
	internal struct PageViewState
	{
		/// <summary>
		/// Starts at zoom 100, page 1 and Continuous layout. The setters do not check ranges.
		/// </summary>
		public PageViewState(int pageCount)
		{
			zoom = 100;
			currentPage = 1;
			layoutMode = ControlPart.Continuous;
			this.pageCount = pageCount;
		}

		public int Zoom
		{
			get { return zoom; }
			set { zoom = value; }
		}

		public int CurrentPage
		{
			get { return currentPage; }
			set { currentPage = value; }
		}

		public int PageCount
		{
			get { return pageCount; }
		}

		public bool IsEmpty
		{
			get { return pageCount == 0; }
		}

		public ControlPart LayoutMode
		{
			get { return layoutMode; }
			set { layoutMode = value; }
		}

		private int zoom;
		private int currentPage;
		private int pageCount;
		private ControlPart layoutMode;
	}

	internal class Document
	{
		private PublishDocument source;
		private List<PagePreview> pages;

		internal List<PagePreview> Pages
		{
			get { return pages; }
		}

		internal PublishDocument Source
		{
			get { return source; }
		}

		internal Document(PublishDocument document)
		{
			source = document;
			CreatePages();
		}

		private void CreatePages()
		{
			// With a null source, pages stays null and Pages returns null rather than an empty
			// list.
			if (source == null)
				return;

			pages = new List<PagePreview>();
			for (int pageIndex = 0; pageIndex < source.PageCount; ++pageIndex)
			{
				PagePreview page = new PagePreview(this, pageIndex);
				pages.Add(page);
			}
		}

		public PageBounds GetPage(int pageIndex)
		{
			return null;
		}
	}
}
