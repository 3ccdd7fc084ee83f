using System.Collections.Generic;

namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// The page masters of a page sequence as a list of ranges: each range gives one item (a
	/// ContentPage.Reference) for a number of consecutive pages (fo:single-page-master-reference
	/// is a range of 1, a repeatable reference a range of maximum-repeats, int.MaxValue for no
	/// limit). Minimum and Maximum are carried with the list and copied with it.
	/// </summary>
	internal class ReferenceList<T> where T : class
	{
		/// <summary>
		/// One range: the item and the number of pages it covers.
		/// </summary>
		public class Range
		{
			public int Count;
			public T value;

			public Range(int count, T value)
			{
				this.Count = count;
				this.value = value;
			}
		}

		private readonly List<Range> ranges = new List<Range>();
		private readonly int minimum;
		private readonly int maximum;

		public ReferenceList(int minimum, int maximum)
		{
			this.minimum = minimum;
			this.maximum = maximum;
		}

		/// <summary>
		/// A list with one item for every page (a simple page master used as a sequence).
		/// </summary>
		public ReferenceList(int minimum, T item)
			: this(minimum, int.MaxValue)
		{
			AddRange(int.MaxValue, item);
		}

		public int Minimum
		{
			get { return minimum; }
		}

		public int Maximum
		{
			get { return maximum; }
		}

		public List<Range> Ranges
		{
			get { return ranges; }
		}

		/// <summary>
		/// Each item once, in the order of its first range.
		/// </summary>
		public IEnumerable<T> Items
		{
			get
			{
				List<T> items = new List<T>();
				foreach (Range range in ranges)
				{
					if (!items.Contains(range.value))
					{
						items.Add(range.value);
					}
				}
				return items;
			}
		}

		/// <summary>
		/// The number of pages of the range that holds the page with the given 0-based number; past
		/// the last range the last range's count when repeatLast is set, else 0.
		/// </summary>
		public int GetCount(int pageNumber, bool repeatLast)
		{
			int remaining = pageNumber;
			foreach (Range range in ranges)
			{
				if (remaining < range.Count)
				{
					return range.Count;
				}
				remaining -= range.Count;
			}
			return repeatLast && ranges.Count > 0 ? ranges[ranges.Count - 1].Count : 0;
		}

		/// <summary>
		/// True while the ranges cover fewer pages than the maximum, so a page past them has no item
		/// of its own (the twin SegmentList's room below its limit): a simple page master, one range
		/// up to the maximum, has none.
		/// </summary>
		public bool HasMore
		{
			get
			{
				long covered = minimum;
				foreach (Range range in ranges)
				{
					covered += range.Count;
				}
				return covered < maximum;
			}
		}

		public void AddRange(int count, T item)
		{
			ranges.Add(new Range(count, item));
		}

		/// <summary>
		/// The item for the page with the given 0-based number in the sequence. Past the last range
		/// the last item is given again when repeatLast is set, else null.
		/// </summary>
		public T this[int pageNumber, bool repeatLast]
		{
			get
			{
				int remaining = pageNumber;
				foreach (Range range in ranges)
				{
					if (remaining < range.Count)
					{
						return range.value;
					}
					remaining -= range.Count;
				}
				return repeatLast && ranges.Count > 0 ? ranges[ranges.Count - 1].value : null;
			}
		}
	}
}
