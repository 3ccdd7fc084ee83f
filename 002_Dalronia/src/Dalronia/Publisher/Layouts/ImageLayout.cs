/*
 * An ILayout that yields at most one canvas. The first n341E call adds a form to the publication's
 * Forms and assigns it to the page context; every later call clears it. Dest is therefore null
 * from the second page on, and formats that check Dest draw nothing more. n3420 does nothing, and
 * n42A9 only moves the index without bringing the form back.
 */
#region Using directives

using Dalronia.Publisher.Formats;

#endregion

namespace Dalronia.Publisher.Layouts
{
	internal class ImageLayout : ILayout
	{
		private readonly Rectangle2 defaultBox;
		private readonly Publication publication;
		private Canvas form;
		private readonly Log log;
		private Document parent;
		private int current = -1;

		public ImageLayout(Rectangle2 defaultBox, Publication publication, Log log)
		{
			this.defaultBox = defaultBox;
			this.publication = publication;
			this.log = log;
		}

		#region ILayout Members

		int ILayout.n341E(Rectangle2 box, IPageContext pageContext)
		{
			if (current == -1)
			{
				if (box == null)
				{
					box = defaultBox;
				}

				form = publication.Forms.Add(box);

				if (pageContext != null)
				{
					pageContext.Dest = form;
				}
			}
			else
			{
				form = null;
			}

			current++;
			return current;
		}

		void ILayout.n42A9(int index, IPageContext pageContext)
		{
			current = index;
		}

		void ILayout.n3420(int index)
		{
		}

		Canvas ILayout.Dest
		{
			get { return current >= 0 ? form : null; }
		}

		public bool IsSequential
		{
			get { return true; }
		}

		public Publication Owner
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
