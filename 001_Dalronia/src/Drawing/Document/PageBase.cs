/*
 * Defines a numbered page with an optional label, and gathers the link destinations found along
 * its positions. Each destination is paired with the visit state where it was met and passed to
 * the document settings for remapping.
 */
using System.Collections;
using Dalronia.Drawing.Document.XPS;

namespace Dalronia.Drawing.Document
{
	internal class PageBase : Page2
	{
		protected int pageNumber;

		protected string label;
		
		public PageBase(DocumentContext document, int number, Dalronia.Core.Rectangle2 bounds)
			: base(document, bounds)
		{
			pageNumber = number;
		}

		public override int PageNumber
		{
			get
			{
				return pageNumber;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		/// <summary>
		/// Only the top view of each state's item stack is read. A state with an empty stack, or a
		/// view without elements, adds nothing, so a page without destinations returns an empty
		/// list.
		/// </summary>
		public System.Collections.ArrayList CollectDestinations()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			System.Collections.IEnumerator e = GetPositionEnumerator();
			while (e.MoveNext())
			{
				PageVisit.VisitState state = (PageVisit.VisitState)e.Current;
				if (state.Items.Count > 0)
				{
					IDocumentView view = (IDocumentView)state.Items.Peek();
					if (view.Elements != null)
					{
						ResolvedDestination resolved;
						foreach (Destination destination in view.Elements)
						{
							resolved = new ResolvedDestination(destination, state);
							this.Document.Settings.RemapDestination(resolved);
							result.Add(resolved);
						}
					}
				}
			}
			return result;
		}
	}
}
