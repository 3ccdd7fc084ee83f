/*
 * Holds two typed lists built on the library's item list base, one of DropZone items and one of
 * ZoneHitTester items, each passing its calls through to the inherited List. The DropZone list can
 * also find the zone under a screen point.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ui.Controls
{
	internal class TileCollection:Crownwood.DotNetMagic.Painting.ItemListBase
	{
		#region Public Methods
		public DropZone Add(DropZone value)
		{
			this.List.Add(value);
			return value;
		}

		public void AddRange(DropZone[] values)
		{
			foreach(DropZone dItem in values)
				Add(dItem);
		}
		public void Remove(DropZone value)
		{
			this.List.Remove(value);
		}
		public void Insert(Int32 index, DropZone value)
		{
			this.List.Insert(index, value);
		}
		public Boolean Contains(DropZone value)
		{
			return this.List.Contains(value);
		}
		/// <summary>
		/// Checks zones in list order and returns the first one whose ScreenBounds holds the point.
		/// Where zones overlap, the one earlier in the list wins. Returns null if no zone matches
		/// or the list is empty.
		/// </summary>
		public DropZone Contains(Point pointToContains)
		{
			foreach (DropZone dI in List) 
			{
				if(dI.ScreenBounds.Contains(pointToContains))
				{
					return dI;
				}
			}
			return null;
		}

		public DropZone this[Int32 index]
		{
			get
			{
				// Returns null rather than throwing if the stored item is not a DropZone.
				return this.List[index] as DropZone;
			}
		}


		public int IndexOf(DropZone value)
		{
			return this.List.IndexOf(value);
		}
		#endregion
	}


	internal class SegmentCollection:Crownwood.DotNetMagic.Painting.ItemListBase
	{
		#region Public Methods
		public ZoneHitTester Add(ZoneHitTester value)
		{
			this.List.Add(value);
			return value;
		}

		/// <summary>
		/// Appends each element in array order.
		/// </summary>
		public void AddRange(ZoneHitTester[] values)
		{
			foreach(ZoneHitTester dItem in values)
				Add(dItem);
		}
		public void Remove(ZoneHitTester value)
		{
			this.List.Remove(value);
		}
		public void Insert(Int32 index, ZoneHitTester value)
		{
			this.List.Insert(index, value);
		}
		public Boolean Contains(ZoneHitTester value)
		{
			return this.List.Contains(value);
		}
		public ZoneHitTester this[Int32 index]
		{
			get
			{
				// Returns null rather than throwing if the stored item is not a ZoneHitTester.
				return this.List[index] as ZoneHitTester;
			}
		}


		public int IndexOf(ZoneHitTester value)
		{
			return this.List.IndexOf(value);
		}
		#endregion
	}
}
