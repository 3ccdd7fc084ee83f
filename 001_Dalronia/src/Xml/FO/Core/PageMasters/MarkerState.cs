/*
 * Holds the per-page layout position of a flow or static-content element while pages are rendered.
 * Create chooses the subclass by element name. The base supplies a lazily built cursor and no-op
 * hooks. ContentMarkerState keeps a byte state plus content lists and marker cursors, and its
 * Advance and ShouldStop react to the first or last page only when that state is 4 or 5.
 * RetrieveMarkerState acts once per page. It copies its element and replaces each retrieve-marker
 * child with content found among markers from earlier content, the sequence and the page's
 * regions. It then builds a fresh cursor from that copy. Clone gives copies with their own
 * cursors.
 */
using BoundaryAttribute = Dalronia.Xml.FO.IAttributeValue;
using System;
using System.Collections;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Layout.Columns;
using Dalronia.Xml.FO.Layout.Markers;
namespace Dalronia.Xml.FO.Core.PageMasters
{
	internal abstract class MarkerState
	{
		protected MarkerState(FoElement element, ContentCursor position)
		{
			this.element = element;
			this.position = position;
		}

		/// <summary>
		/// Any other element name gives null, which callers have to handle.
		/// </summary>
		public static MarkerState Create(FoElement element)
		{
			if (element.Name == XslFoSchema.FlowElement)
			{
				return new MarkerState.ContentMarkerState(element);
			}
			if (element.Name == XslFoSchema.StaticContentElement)
			{
				return new MarkerState.RetrieveMarkerState(element);
			}
			return null;
		}

		public abstract MarkerState Clone();

		public virtual bool ShouldStop(FoDocumentRenderer renderer)
		{
			return false;
		}

		public virtual void Advance(FoDocumentRenderer renderer)
		{
		}

		public virtual void ApplyContent(Page page, ItemList earlierMarkers, ItemList sequenceMarkers)
		{
		}

		public virtual bool HasPendingContent(FoDocumentRenderer renderer)
		{
			return false;
		}

		
		/// <summary>
		/// The first read after position is null builds a cursor from the element and caches it.
		/// Setting null, as RetrieveMarkerState's Advance and Reset do, makes the next read build a
		/// new one.
		/// </summary>
		public virtual ContentCursor Position
		{
			get
			{
				if (this.position == null)
				{
					this.position = this.element.CreateLayoutItem(null, null);
				}
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		public virtual void Reset()
		{
		}

		protected FoElement element;

		protected ContentCursor position;

		public class ContentMarkerState : MarkerState
		{
			public ContentMarkerState(FoElement element) : base(element, null)
			{
			}

			/// <summary>
			/// The lists are copied shallowly, so adding to or removing from a clone's list leaves
			/// the original alone while the items are shared; cursors are cloned outright.
			/// </summary>
			public override MarkerState Clone()
			{
				MarkerState.ContentMarkerState copy = new MarkerState.ContentMarkerState(this.element);
				copy.state = this.state;
				if (this.position != null)
				{
					copy.position = this.position.Clone(null);
				}
				if (this.leadingContent != null)
				{
					copy.leadingContent = new ArrayList(this.leadingContent);
				}
				if (this.trailingContent != null)
				{
					copy.trailingContent = new ArrayList(this.trailingContent);
				}
				if (this.leadingMarker != null)
				{
					copy.leadingMarker = this.leadingMarker.Clone(null);
				}
				if (this.trailingMarker != null)
				{
					copy.trailingMarker = this.trailingMarker.Clone(null);
				}
				return copy;
			}

			/// <summary>
			/// State 4 drops to 0 on the first page and state 5 on the last page; every other
			/// value, and these two on other pages, stays as is.
			/// </summary>
			public override void Advance(FoDocumentRenderer renderer)
			{
				switch (this.state)
				{
				case 4:
					if (renderer.IsFirstPage)
					{
						this.state = 0;
						return;
					}
					break;
				case 5:
					if (renderer.IsLastPage)
					{
						this.state = 0;
					}
					break;
				}
			}

			public override bool HasPendingContent(FoDocumentRenderer renderer)
			{
				// Reading Position here may create the cursor as a side effect.
				return this.Position.IsFinished() || (this.leadingContent != null && this.leadingContent.Count > 0) || (this.trailingContent != null && this.trailingContent.Count > 0) || (this.leadingMarker != null && this.leadingMarker.IsFinished()) || (this.trailingMarker != null && this.trailingMarker.IsFinished());
			}

			/// <summary>
			/// This mirrors Advance with the pages swapped. Example: with state 4 on a page that is
			/// last but not first, this returns true and Advance keeps the state at 4.
			/// </summary>
			public override bool ShouldStop(FoDocumentRenderer renderer)
			{
				switch (this.state)
				{
				case 4:
					if (renderer.IsLastPage)
					{
						return true;
					}
					break;
				case 5:
					if (renderer.IsFirstPage)
					{
						return true;
					}
					break;
				}
				return false;
			}

			public byte state;

			public ArrayList leadingContent;

			public ArrayList trailingContent;

			public ContentCursor leadingMarker;

			public ContentCursor trailingMarker;
		}

		public class RetrieveMarkerState : MarkerState
		{
			/// <summary>
			/// Stops ApplyContent from running again until Advance clears it; Clone does not copy
			/// it, so a clone starts unapplied.
			/// </summary>
			private bool applied;

			public RetrieveMarkerState(FoElement element) : base(element, null)
			{
			}

			public override MarkerState Clone()
			{
				return new MarkerState.RetrieveMarkerState(this.element)
				{
					position = this.position != null ? this.position.Clone(null) : null
				};
			}

			public override void Advance(FoDocumentRenderer renderer)
			{
				this.position = null;
				this.applied = false;
			}

			/// <summary>
			/// Unlike Advance, applied is kept, so ApplyContent will not rebuild, and the next
			/// Position read makes a cursor from the unresolved element.
			/// </summary>
			public override void Reset()
			{
				this.position = null;
			}

			public override void ApplyContent(Page page, ItemList earlierMarkers, ItemList sequenceMarkers)
			{
				if (!this.applied && page != null)
				{
					this.applied = true;
					// When the flag is absent or false, the page still counts as applied and
					// position is left untouched.
					object obj = this.element.Get(XslFoSchema.HasRetrieveMarkersAttribute);
					if (obj != null && (bool)obj)
					{
						ItemList pageMarkers = new ItemList();
						foreach (Region region in page.RegionSet.Children)
						{
							pageMarkers.AddRange(region.Layout.Items, true);
						}
						// Markers are added in the order earlier content, sequence, then page; the
						// page-sequence list skips earlier content.
						ItemList documentMarkers = new ItemList();
						documentMarkers.AddRange(earlierMarkers, false);
						documentMarkers.AddRange(sequenceMarkers, false);
						documentMarkers.AddRange(pageMarkers, false);
						ItemList pageSequenceMarkers = new ItemList();
						pageSequenceMarkers.AddRange(sequenceMarkers, false);
						pageSequenceMarkers.AddRange(pageMarkers, false);
						// Resolution removes and inserts children, so it runs on a copy and the
						// element itself stays intact for later pages.
						FoElement element = this.element.Clone();
						ResolveMarkers(element, pageMarkers, documentMarkers, pageSequenceMarkers);
						this.position = element.CreateLayoutItem(null, null);
					}
				}
			}

			private static void ResolveMarkers(FoElement parent, ItemList pageMarkers, ItemList documentMarkers, ItemList pageSequenceMarkers)
			{
				if (parent.Contents != null)
				{
					for (int i = 0; i < parent.Contents.Count; i++)
					{
						FoElement element = parent.Contents[i] as FoElement;
						if (element.Name.Name.Equals("retrieve-marker"))
						{
							FoElement element2 = null;
							BoundaryAttribute boundary = element[XslFoSchema.RetrieveBoundaryAttribute];
							// Boundary type 3 searches document markers, 2 page-sequence markers,
							// and any other type only this page's markers.
							switch (boundary.Type)
							{
							case 3:
								element2 = documentMarkers.FindStartMarker(element);
								break;
							case 2:
								element2 = pageSequenceMarkers.FindStartMarker(element);
								break;
							default:
								element2 = pageMarkers.FindStartMarker(element);
								break;
							}
							// Example: a retrieve-marker at index 2 that resolves to three
							// children is removed and they are inserted at 2. Then i becomes 5,
							// the i-- gives 4 and the loop's i++ gives 5, the next original
							// sibling. When nothing is found, i goes 2 to 1 and back to 2, the
							// sibling that moved into that slot. Inserted children are never
							// searched for further retrieve-markers.
							parent.Contents.RemoveAt(i);
							if (element2 != null && element2.Contents != null)
							{
								// The found marker is cloned and re-parented under the
								// retrieve-marker's parent, and its style state is reset before
								// its children are spliced in.
								element2 = element2.Clone();
								element2.SetParent(element.Parent);
								element2.ResetStyleState();
								((ArrayList)parent.Contents).InsertRange(i, element2.Contents);
								i += element2.Contents.Count;
							}
							i--;
						}
						else
						{
							ResolveMarkers(element, pageMarkers, documentMarkers, pageSequenceMarkers);
						}
					}
				}
			}
		}
	}
}
