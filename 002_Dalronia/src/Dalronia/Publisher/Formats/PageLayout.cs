/*
 * An ILayout that gives every n341E call a new page appended to the publication's Pages, returns
 * that page's index and keeps only the current page as Dest. n3420 ends the page: when
 * publication.n42AC is set, the page is passed to its n1EBC and disposed. Dest is then null until
 * the next n341E or n42A9.
 */
#region Using directives

using Dalronia.Publisher.Layouts;

#endregion

namespace Dalronia.Publisher.Formats
{
	using Publisher = Dalronia.Publisher;
	internal class PageLayout : ILayout
	{
		private readonly Rectangle2 defaultBox;
		private readonly Publisher.Layouts.Publication publication;
		private Publisher.Layouts.Page page;
		private readonly Log log;
		private Document parent;

		public PageLayout(Rectangle2 defaultBox, Publisher.Layouts.Publication publication, Log log)
		{
			this.defaultBox = defaultBox;
			this.publication = publication;
			this.log = log;
		}
    	#region ILayout Members

		int ILayout.n341E(Rectangle2 box, IPageContext pageContext)
		{
			if (box == null)
			{
				box = defaultBox;
			}

			page = publication.Pages.Add(box);

			if (pageContext != null)
			{
				pageContext.Dest = page;
			}

			return publication.Pages.Count - 1;
		}

		/// <summary>
		/// Reselects an existing page by index; the page context is left untouched.
		/// </summary>
		void ILayout.n42A9(int index, IPageContext pageContext)
		{
			page = publication.Pages[index];
		}

		void ILayout.n3420(int index)
		{
			if (publication.n42AC != null)
			{
				publication.n42AC.n1EBC(page);
				page.Dispose();
			}
			page = null;
		}

		Canvas ILayout.Dest
		{
			get { return page; }
		}

		public bool IsSequential
		{
			get { return true; }
		}

		public Publisher.Layouts.Publication Owner
		{
			get { return publication; }
		}

		public Log Log
		{
			get { return log; }
		}

		public Document Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		#endregion
	}
}
