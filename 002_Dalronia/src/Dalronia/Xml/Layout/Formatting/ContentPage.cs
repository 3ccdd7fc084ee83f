using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Formatting.Contents
{
	using LayoutContext = Dalronia.Formatting.Layout.Direction;

	/// <summary>
	/// A page master: the page size and margins, its regions by name and the flows that go to
	/// them (fo:simple-page-master, the HTML page, a Word section's page, a sheet's page).
	/// </summary>
	internal class ContentPage
	{
		private readonly EdgeValues size;
		private readonly EdgeValues margins;
		private readonly TagMap<Tag, ContentSource> regions;
		private readonly List<FlowMarker> flows;
		private LayoutContext layoutContext = LayoutContext.Default;
		private ContentElement root;
		private bool isOrdered;

		public ContentPage(EdgeValues size, EdgeValues margins)
			: this(size, margins, new TagMap<Tag, ContentSource>(), new List<FlowMarker>())
		{
		}

		public ContentPage(EdgeValues size, EdgeValues margins, TagMap<Tag, ContentSource> regions, List<FlowMarker> flows)
		{
			this.size = size;
			this.margins = margins;
			this.regions = regions;
			this.flows = flows;
		}

		public EdgeValues Size
		{
			get { return size; }
		}

		public EdgeValues Margins
		{
			get { return margins; }
		}

		public TagMap<Tag, ContentSource> Regions
		{
			get { return regions; }
		}

		/// <summary>
		/// The page's box (its size) under the name the page layout loop gives it.
		/// </summary>
		public EdgeValues Region
		{
			get { return size; }
		}

		/// <summary>
		/// A copy of the value with the page margins taken off every side; the value passed in is
		/// left unchanged.
		/// </summary>
		public EdgeValues GetOffsets(EdgeValues value)
		{
			EdgeValues result = value.Clone();
			foreach (Side side in SideHelper.All)
			{
				result[side] = result[side] - margins[side];
			}
			return result;
		}

		/// <summary>
		/// The flows in the order their regions are laid out.
		/// </summary>
		public List<FlowMarker> Flows
		{
			get { return flows; }
		}

		/// <summary>
		/// Flows under the name the page layout loop gives them.
		/// </summary>
		public List<FlowMarker> Markers
		{
			get { return flows; }
		}

		public LayoutContext LayoutContext
		{
			get { return layoutContext; }
			set { layoutContext = value; }
		}

		/// <summary>
		/// LayoutContext under the name the HTML formatter gives it.
		/// </summary>
		public LayoutContext Layout
		{
			get { return layoutContext; }
			set { layoutContext = value; }
		}

		/// <summary>
		/// The content element the page belongs to (a sheet, a Word section's page).
		/// </summary>
		public ContentElement Root
		{
			get { return root; }
			set { root = value; }
		}

		/// <summary>
		/// Root under the name the Word section formatter gives it.
		/// </summary>
		public ContentElement PageElement
		{
			get { return root; }
			set { root = value; }
		}

		/// <summary>
		/// Puts the flows in the order the page layout loop lays them out, once per page master (the
		/// twin of ContentRegions.Normalize): the flows going to one region stand together, at the
		/// place of the region's first flow, each region's flows in their own order. A flow map can
		/// send flows to a region after another region's (XslFoFormatter.FormatPageSequence).
		/// </summary>
		public void Reset()
		{
			if (isOrdered)
			{
				return;
			}
			isOrdered = true;

			List<FlowMarker> ordered = new List<FlowMarker>(flows.Count);
			List<ContentSource> seen = new List<ContentSource>();
			foreach (FlowMarker flow in flows)
			{
				if (seen.Contains(flow.Region))
				{
					continue;
				}
				seen.Add(flow.Region);
				foreach (FlowMarker other in flows)
				{
					if (ReferenceEquals(other.Region, flow.Region))
					{
						ordered.Add(other);
					}
				}
			}
			flows.Clear();
			flows.AddRange(ordered);
		}

		/// <summary>
		/// A copy with its own size, margins, region map and flow list; the regions themselves are
		/// shared, so a flow map can rewire the copy's flows without touching the original.
		/// </summary>
		public ContentPage Clone()
		{
			TagMap<Tag, ContentSource> regionsCopy = new TagMap<Tag, ContentSource>();
			foreach (KeyValuePair<Tag, ContentSource> region in regions)
			{
				regionsCopy.Add(region.Key, region.Value);
			}
			return new ContentPage(size.Clone(), margins.Clone(), regionsCopy, new List<FlowMarker>(flows))
			{
				layoutContext = layoutContext,
				root = root
			};
		}

		/// <summary>
		/// The page masters one page position can take, each with the conditions under which it is
		/// chosen (fo:repeatable-page-master-alternatives with its conditional references; a single
		/// unconditional entry for a plain reference).
		/// </summary>
		public class Reference
		{
			private readonly List<Entry> entries = new List<Entry>();

			public Reference()
			{
			}

			public Reference(ContentPage page)
			{
				Add(page);
			}

			public List<Entry> Entries
			{
				get { return entries; }
			}

			public void Add(ContentPage page)
			{
				entries.Add(new Entry(null, null, null, null, null, null, page));
			}

			/// <summary>
			/// A null condition matches any page. isFirst, isLast and isRest are the page positions of
			/// XSL-FO (page-position "only" sets both isFirst and isLast), isOdd and isEven its
			/// odd-or-even, isBlank its blank-or-not-blank.
			/// </summary>
			public void Add(bool? isFirst, bool? isLast, bool? isOdd, bool? isRest, bool? isEven, bool? isBlank, ContentPage page)
			{
				entries.Add(new Entry(isFirst, isLast, isOdd, isRest, isEven, isBlank, page));
			}

			/// <summary>
			/// The first entry whose conditions hold, or null. pageNumber is the 0-based number of
			/// the page in its sequence (0 is the first page); pageIndex the 0-based index of the page
			/// in the document, so pageIndex + 1 is its number when numbering runs on.
			/// </summary>
			public ContentPage this[int pageNumber, int pageIndex, bool isLast, bool isBlank]
			{
				get
				{
					foreach (Entry entry in entries)
					{
						if (entry.Matches(pageNumber, pageIndex, isLast, isBlank))
						{
							return entry.Page;
						}
					}
					return null;
				}
			}

			public class Entry
			{
				public readonly bool? IsFirst;
				public readonly bool? IsLast;
				public readonly bool? IsOdd;
				public readonly bool? IsRest;
				public readonly bool? IsEven;
				public readonly bool? IsBlank;
				public ContentPage Page;

				public Entry(bool? isFirst, bool? isLast, bool? isOdd, bool? isRest, bool? isEven, bool? isBlank, ContentPage page)
				{
					IsFirst = isFirst;
					IsLast = isLast;
					IsOdd = isOdd;
					IsRest = isRest;
					IsEven = isEven;
					IsBlank = isBlank;
					Page = page;
				}

				public Entry(Entry other)
					: this(other.IsFirst, other.IsLast, other.IsOdd, other.IsRest, other.IsEven, other.IsBlank, other.Page)
				{
				}

				internal bool Matches(int pageNumber, int pageIndex, bool isLast, bool isBlank)
				{
					bool first = pageNumber == 0;
					bool odd = (pageIndex + 1) % 2 == 1;
					return Holds(IsFirst, first) && Holds(IsLast, isLast) && Holds(IsRest, !first && !isLast) &&
						Holds(IsOdd, odd) && Holds(IsEven, !odd) && Holds(IsBlank, isBlank);
				}

				private static bool Holds(bool? condition, bool value)
				{
					return !condition.HasValue || condition.Value == value;
				}
			}
		}
	}
}
