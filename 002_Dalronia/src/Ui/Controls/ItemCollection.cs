/*
 * Wraps the inherited List in methods typed for TabGroupBase, so callers add, insert, remove, find
 * and index tab groups without casting.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using Crownwood.DotNetMagic.Painting;
namespace Ui.Controls
{
	internal class ItemCollection : ItemListBase
	{
		public TabGroupBase Add(TabGroupBase value)
		{
			base.List.Add(value);
			return value;
		}

		public void AddRange(TabGroupBase[] values)
		{
			foreach (TabGroupBase value in values)
			{
				this.Add(value);
			}
		}

		public void Remove(TabGroupBase value)
		{
			base.List.Remove(value);
		}

		public void Insert(int index, TabGroupBase value)
		{
			base.List.Insert(index, value);
		}

		public bool Contains(TabGroupBase value)
		{
			return base.List.Contains(value);
		}

		/// <summary>
		/// True as soon as any single element of the argument is found here, not only when all are;
		/// an empty argument gives false.
		/// </summary>
		public bool Contains(ItemCollection values)
		{
			foreach (TabGroupBase value in values)
			{
				if (this.Contains(value))
				{
					return true;
				}
			}
			return false;
		}

		public TabGroupBase this[int index]
		{
			get
			{
				// Uses as, so an entry that is not a TabGroupBase reads back as null instead of
				// throwing.
				return base.List[index] as TabGroupBase;
			}
			set
			{
				base.List[index] = value;
			}
		}

		public int IndexOf(TabGroupBase value)
		{
			return base.List.IndexOf(value);
		}
	}
}
