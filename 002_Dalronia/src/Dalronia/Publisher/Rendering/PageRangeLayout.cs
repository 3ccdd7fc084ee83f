/*
 * Render context that draws content once into forms and stamps them onto a range of existing
 * pages. With shareForm, one form serves every page from firstPageNo to lastPageNo; otherwise
 * there is one form per page. BeginItem creates forms at the given resolution until formCount
 * exist. SkipItem draws the current form onto its pages, and Dest returns the current item's form,
 * or null past the last one.
 */
using System.Collections.Generic;
using Dalronia.Drawing.Graphics;
using Dalronia.Publisher.Paging;

namespace Dalronia.Publisher.Rendering
{
		class PageRangeLayout : IRenderContext
		{
			private BoundingBox pageContentBBox;
			private Document2 publisherDoc;
			private List<StateTrackingCanvas> dests;
			private int formCount;
			private int firstPageNo;
			private int lastPageNo;
			private Log log;
			private Dalronia.Publisher.Paging.PageSet parent;
			private int currentPageNo = -1;
			private double resolution;
			public PageRangeLayout(BoundingBox pageContentBBox, Document2 publisherDoc, Log log, int firstPageNo, int lastPageNo, bool shareForm, double resolution)
			{
				if (shareForm)
				{
					formCount = 1;
				}
				else
				{
					// For example, pages 2 to 5 give four forms.
					formCount = lastPageNo - firstPageNo + 1;
				}
				this.firstPageNo = firstPageNo;
				this.resolution = resolution;
				this.lastPageNo = lastPageNo;
				this.pageContentBBox = pageContentBBox;
				this.publisherDoc = publisherDoc;
				this.log = log;
				dests = new List<StateTrackingCanvas>();
			}
			int IRenderContext.BeginItem(BoundingBox bbox, IDestinationHolder holder)
			{
				// The counter starts at -1, so only the first formCount calls create forms; later
				// calls just advance the counter.
				if (currentPageNo < formCount - 1)
				{
					if (bbox == null)
					{
						bbox = pageContentBBox;
					}
					StateTrackingCanvas form = publisherDoc.Forms.Add(bbox);
					// Drawing goes into the form's layer keyed by the configured resolution.
					form.CurrentLayer = form.Layers[new Resolution(resolution)];
					dests.Add(form);
					if (holder != null)
					{
						holder.Dest = form;
					}
				}
				currentPageNo++;
				return currentPageNo;
			}
			void IRenderContext.EndItem(int code, IDestinationHolder holder)
			{
				currentPageNo = code;
			}
			void IRenderContext.SkipItem(int code)
			{
				// The form is stamped only when the skipped item is the current one and owns a
				// form.
				if (currentPageNo < formCount && currentPageNo == code)
				{
					// Pages start at firstPageNo plus the form index and step by formCount. For
					// pages 2 to 5, a shared form goes onto pages 2, 3, 4 and 5. With four forms,
					// form 1 goes only onto page 3, because the next step, page 7, is past 5.
					int i = firstPageNo + currentPageNo;
					while (i <= lastPageNo)
					{
						publisherDoc.Pages[i].DrawCanvasLayers(dests[currentPageNo], publisherDoc.Pages[i].BBox);
						i += formCount;
					}
				}
			}
			StateTrackingCanvas IRenderContext.Dest
			{
				get
				{
					if (currentPageNo >= 0 && currentPageNo < formCount)
					{
						return dests[currentPageNo];
					}
					return null;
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
					return publisherDoc;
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
