/*
 * Wraps the inherited List with methods typed to ControlItem, each forwarding directly to it.
 */
using System;
using App.Ui.Styling;

namespace App.Ui.Controls
{
	internal class ControlCollection : ControlCollectionBase
	{
		#region ControlCollection

		public ControlItem Add(ControlItem value)
		{
			List.Add(value);
			return value;
		}

		public void AddRange(ControlItem[] items)
		{
			// Adds items one at a time through Add; a null array throws when the foreach starts.
			foreach(ControlItem item in items)
				Add(item);
		}

		public void Remove(ControlItem value)
		{
			List.Remove(value);
		}

		public void Insert(int index, ControlItem value)
		{
			List.Insert(index, value);
		}

		public bool Contains(ControlItem value)
		{
			return List.Contains(value);
		}

		public ControlItem this[int index]
		{
			get
			{
				// The as cast yields null rather than throwing if a stored entry is not a
				// ControlItem.
				return List[index] as ControlItem;
			}
		}

		public int IndexOf(ControlItem value) 
		{
			return List.IndexOf(value);
		}

		#endregion
	}
}
