/*
 * Keeps an ordered list of wizard pages in the inherited List, with add, insert, remove, lookup by
 * position or title, and an overload that builds a page from tab event data.
 */
using System;
using System.Collections.Generic;

namespace App.Ui.Controls
{
    /// <exclude/>
    internal class StripItemCollection : App.Ui.Styling.ControlCollectionBase
    {
        /// <exclude/>
        public WizardPage Add(WizardTabEventArgs value)
        {
            // Builds a new page from the eight event values, then hands it to Add(WizardPage) so
            // both overloads store pages the same way.
            WizardPage item = new WizardPage();

            item.Title = value.Title;
            item.Control = value.Control;
            item.Image = value.Image;
            item.ImageIndex = value.ImageIndex;
            item.ImageList = value.ImageList;
            item.Icon = value.Icon;
            item.Selected = value.Selected;
            item.StartFocus = value.StartFocus;

            return Add(item);
        }

        /// <exclude/>
        public WizardPage Add(WizardPage value)
        {
            List.Add(value);

            return value;
        }

        /// <exclude/>
        public void AddRange(WizardPage[] pages)
        {
            // Each page goes through Add one at a time, in array order; a null array throws when
            // the loop starts.
            foreach (WizardPage page in pages)
            {
                Add(page);
            }
        }

        /// <exclude/>
        public void Remove(WizardPage value)
        {
            List.Remove(value);
        }

        /// <exclude/>
        public void Insert(int index, WizardPage value)
        {
            List.Insert(index, value);
        }

		/// <exclude/>
		public bool Contains(WizardPage value)
		{
			return List.Contains(value);
		}

        /// <exclude/>
        public WizardPage this[int index]
        {
            // The as cast returns null instead of throwing when the stored element is not a
            // WizardPage.
            get { return List[index] as WizardPage; }
        }

		/// <exclude/>
		public WizardPage this[string title]
		{
			get 
			{
				// Scans in list order with a case-sensitive string comparison, so the first page
				// with a duplicate title wins; null means no page matched.
				foreach (WizardPage page in List)
				{
					if (page.Title == title)
					{
						return page;
					}
				}

				return null; 
			}
		}

        /// <exclude/>
        public int IndexOf(WizardPage value)
        {
            return List.IndexOf(value);
        }
    }
}
