/*
 * Render context that draws into a single form of the target document. Only the first BeginItem
 * creates the form, sized to the given box or the frame box, and exposes it. Every later call
 * leaves Dest null, so any further item draws nothing. currentPageNo counts calls to BeginItem,
 * and EndItem restores a count value, bringing the form back only for code 0.
 */
namespace Dalronia.Publisher.Rendering
{
		class ImageLayout : IRenderContext
		{
			private BoundingBox frameBBox;
			private Document2 dst;
			private StateTrackingCanvas dest;
			private StateTrackingCanvas form;
			private Log log;
			private Dalronia.Publisher.Paging.PageSet parent;
			private int currentPageNo = -1;
			public ImageLayout(BoundingBox frameBbox, Document2 dst, Log log)
			{
				this.frameBBox = frameBbox;
				this.dst = dst;
				this.log = log;
			}
			int IRenderContext.BeginItem(BoundingBox bbox, Dalronia.Publisher.Paging.IDestinationHolder holder)
			{
				if (currentPageNo == -1)
				{
					if (bbox == null)
					{
						bbox = frameBBox;
					}
					dest = dst.Forms.Add(bbox);
					form = dest;
					if (holder != null)
					{
						holder.Dest = dest;
					}
				}
				else
				{
					dest = null;
				}
				// The first call moves the counter from -1 to 0, so the form's item always gets
				// code 0.
				currentPageNo++;
				return currentPageNo;
			}
			void IRenderContext.EndItem(int code, Dalronia.Publisher.Paging.IDestinationHolder holder)
			{
				currentPageNo = code;
				// Only code 0, the first item, owns the form; any other code restores a null
				// destination.
				dest = code == 0 ? form : null;
			}
			/// <summary>
			/// Nothing happens here; the form stays in dst.Forms.
			/// </summary>
			void IRenderContext.SkipItem(int code)
			{
			}
			StateTrackingCanvas IRenderContext.Dest
			{
				get
				{
					// Before any BeginItem, there is no destination.
					if (currentPageNo < 0)
					{
						return null;
					}
					return dest;
				}
			}
			public bool IsActive
			{
				get
				{
					return true;
				}
			}
			public Document2 Target
			{
				get
				{
					return dst;
				}
			}
			public Log Log
			{
				get
				{
					return log;
				}
			}
			public Dalronia.Publisher.Paging.PageSet Parent
			{
				get
				{
					return parent;
				}
				set
				{
					parent = value;
				}
			}
		}
}
