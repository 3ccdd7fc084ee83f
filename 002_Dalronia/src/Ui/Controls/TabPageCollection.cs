/*
 * Typed tab-page list over the inherited List, adding lookup by position or title.
 */
using DocumentTab = Ui.Controls.TabPage;

namespace Ui.Controls
{
	public class TabPageCollection : Crownwood.DotNetMagic.Painting.ItemListBase
	{
		public DocumentTab Add(DocumentTab value)
		{
			List.Add(value);
			// Returns its argument so adding and keeping the tab fit one expression.
			return value;
		}

		public void AddRange(DocumentTab[] values)
		{
			foreach (DocumentTab tab in values)
			{
				Add(tab);
			}
		}

		public void Remove(DocumentTab value)
		{
			List.Remove(value);
		}

		public void Insert(int index, DocumentTab value)
		{
			List.Insert(index, value);
		}

		public bool Contains(DocumentTab value)
		{
			return List.Contains(value);
		}

		public DocumentTab this[int index]
		{
			get
			{
				// The as cast gives null, not an exception, for an item that is not a tab.
				return List[index] as DocumentTab;
			}
		}

		public DocumentTab this[string title]
		{
			get
			{
				foreach (DocumentTab tab in List)
				{
					// Exact, case-sensitive match; with duplicate titles the first wins.
					if (tab.Title == title)
					{
						return tab;
					}
				}
				return null;
			}
		}

		public int IndexOf(DocumentTab value)
		{
			return List.IndexOf(value);
		}
	}
}
