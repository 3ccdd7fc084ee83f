/*
 * Records where a tagged target landed in the output. For each published page it keeps a list of
 * bounding boxes added through AddPosition, and TryGetTopmost later picks one page and one box
 * from them. Identity is the owner plus the tag, so recorded positions never affect equality or
 * hashing.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing
{
	namespace Destinations
	{
		internal class DeferredAction : PlacementSet, IEquatable<DeferredAction>
		{
			private readonly Dalronia.Publisher.Paging.PageSet owner;
			private readonly Tag tag;
			private readonly TagMap<PublishedPage, List<BoundingBox>> positions = new TagMap<PublishedPage, List<BoundingBox>>();

			public DeferredAction(Dalronia.Publisher.Paging.PageSet owner, Tag tag)
			{
				this.owner = owner;
				this.tag = tag;
			}

			public Dalronia.Publisher.Paging.PageSet Owner
			{
				get
				{
					return this.owner;
				}
			}

			public TagMap<PublishedPage, List<BoundingBox>> Positions
			{
				get
				{
					return this.positions;
				}
			}

			public Tag Marker
			{
				get
				{
					return this.tag;
				}
			}

			/// <summary>
			/// Keeps the page with the smallest NumberValue, and a later page with an equal number
			/// replaces an earlier one. On that page it keeps the box with the greatest Top. For
			/// example, page 3 with tops 100 and 250 plus page 2 with top 40 yields page 2 and the
			/// box at 40. With nothing recorded it returns false and both outputs stay null.
			/// </summary>
			public bool TryGetTopmost(out PublishedPage page, out BoundingBox info)
			{
				page = null;
				info = null;

				foreach (KeyValuePair<PublishedPage, List<BoundingBox>> kvp in this.positions)
				{
					if (page == null || page.NumberValue >= kvp.Key.NumberValue)
					{
						if (page != null)
						{
							// Clears the box taken from the page being replaced, so the result
							// always comes from the chosen page.
							info = null;
						}

						page = kvp.Key;

						foreach (BoundingBox testInfo in kvp.Value)
						{
							if (info == null || info.Top < testInfo.Top)
							{
								info = testInfo;
							}
						}
					}
				}

				return page != null;
			}

			public void AddPosition(PublishedPage page, BoundingBox info)
			{
				List<BoundingBox> list;

				// Each page's list is created on its first box and then reused for later boxes.
				if (!this.positions.TryGetValue(page, out list))
				{
					this.positions.Add(page, list = new List<BoundingBox>());
				}

				list.Add(info);
			}

			public bool Equals(DeferredAction obj)
			{
				if (ReferenceEquals(obj, null))
				{
					return false;
				}
				if (ReferenceEquals(obj, this))
				{
					return true;
				}
				return
					object.Equals(this.owner, obj.owner)
					&& this.tag.Equals(obj.tag)
					;
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as DeferredAction);
			}

			public override int GetHashCode()
			{
				return
					Dalronia.Utils.GetHashCode(this.owner)
					^ this.tag.GetHashCode()
					;
			}

			public override string ToString()
			{
				return this.tag.Name;
			}
		}
	}
}
