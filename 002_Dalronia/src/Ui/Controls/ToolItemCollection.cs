/*
 * Keeps ToolItem objects in the inherited List and wraps it with typed add, insert, remove, search
 * and indexing.
 */
using System;
using System.Collections.Generic;
using Ui.Rendering;

namespace Ui.Controls
{
	public class ToolItemCollection : ItemListBase
	{
		/// <summary>
		/// Copies eight of the TabPage's properties into a new ToolItem and stores that, so the
		/// item returned is the new one, not the TabPage.
		/// </summary>
		public ToolItem Add(TabPage value)
		{
			ToolItem page = new ToolItem();
			page.Title = value.Title;
			page.Control = value.Control;
			page.Image = value.Image;
			page.ImageIndex = value.ImageIndex;
			page.ImageList = value.ImageList;
			page.Icon = value.Icon;
			page.Selected = value.Selected;
			page.IconFileName = value.IconFileName;
			return Add(page);
		}

		public ToolItem Add(ToolItem value)
		{
			List.Add(value);
			return value;
		}

		public void AddRange(ToolItem[] range)
		{
			foreach (ToolItem page in range)
			{
				Add(page);
			}
		}

		public void Remove(ToolItem value)
		{
			List.Remove(value);
		}

		public void Insert(int index, ToolItem value)
		{
			List.Insert(index, value);
		}

		public bool Contains(ToolItem value)
		{
			return List.Contains(value);
		}

		public ToolItem this[int index]
		{
			get
			{
				return List[index] as ToolItem;
			}
		}

		/// <summary>
		/// Returns the first item whose Title equals title by string ==, or null if none matches.
		/// </summary>
		public ToolItem this[string title]
		{
			get
			{
				foreach (ToolItem page in List)
				{
					if (page.Title == title)
						return page;
				}
				return null;
			}
		}

		public int IndexOf(ToolItem value)
		{
			return List.IndexOf(value);
		}
	}
}
