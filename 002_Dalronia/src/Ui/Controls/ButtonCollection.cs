/*
 * Wraps the inherited List so callers can add, insert, remove, find and index ImageButton items
 * without casting.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal class ButtonCollection : ItemListBase
	{

		#region Add, AddRange, Remove, Insert, Contains and indexOf

		public ImageButton Add(ImageButton value)
		{
			this.List.Add(value);
			return value;
		}

		/// <summary>
		/// Adds each element in order through Add, so items before a failing element stay added,
		/// and a null array throws.
		/// </summary>
		public void AddRange(ImageButton[] values)
		{
			foreach (ImageButton value in values)
			{
				this.Add(value);
			}
		}

		public void Remove(ImageButton value)
		{
			this.List.Remove(value);
		}

		public void Insert(int index, ImageButton value)
		{
			this.List.Insert(index, value);
		}

		public bool Contains(ImageButton value)
		{
			return this.List.Contains(value);
		}

		public ImageButton this[int index]
		{
			get
			{
				// Because of the as cast, an item that is not an ImageButton yields null instead
				// of throwing.
				return this.List[index] as ImageButton;
			}
		}

		public int IndexOf(ImageButton value)
		{
			return this.List.IndexOf(value);
		}

		#endregion
	}
}
