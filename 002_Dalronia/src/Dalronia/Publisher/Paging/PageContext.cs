/*
 * Holds one page of a PageSet: its box, an optional clip box, its content bounds, and the canvas
 * that a render context assigns through IDestinationHolder.Dest. Blocks collects the text boxes
 * placed on the page. The tag can only be set by the four-argument constructor.
 */
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Paging
{
		class PageContext : IDestinationHolder
		{
			private StateTrackingCanvas dest;
			private PageSet parent;
			private BoundingBox bbox;
			private BoundingBox clipBounds;
			private BoundingBox contentBounds;
			public List<TextBox> Blocks = new List<TextBox>();
			private object tag;
			public PageContext(PageSet parent, BoundingBox pageBBox)
			{
				this.parent = parent;
				bbox = pageBBox;
			}
			public PageContext(PageSet parent, BoundingBox pageBBox, BoundingBox clipBounds, object tag)
			{
				this.parent = parent;
				bbox = pageBBox;
				this.clipBounds = clipBounds;
				this.tag = tag;
			}
			public BoundingBox ClipBounds
			{
				get
				{
					// With no clip box given, clipping falls back to the page box itself.
					return clipBounds ?? bbox;
				}
				set
				{
					clipBounds = value;
				}
			}
			public BoundingBox ContentBounds
			{
				get
				{
					return contentBounds;
				}
				set
				{
					contentBounds = value;
				}
			}
			public StateTrackingCanvas Dest
			{
				get
				{
					return dest;
				}
				set
				{
					dest = value;
				}
			}
			public BoundingBox BBox
			{
				get
				{
					return bbox;
				}
				set
				{
					bbox = value;
				}
			}
		}
}
