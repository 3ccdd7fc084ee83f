/*
 * Render context that gives each item its own new page in the target document. BeginItem adds a
 * page sized to the item box, or to the content box when none is given, hands it to the holder and
 * returns its index. EndItem reselects a page by that index. SkipItem applies the owner's source
 * to the current page and disposes it when the document has an owner, then clears it. Dest is null
 * between SkipItem and the next BeginItem.
 */
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Paging
{
  using Publisher = Dalronia.Publisher;
  class SinglePageLayout : IRenderContext
  {
    private BoundingBox pageContentBBox ;
    private Dalronia.Publisher.Rendering.Document2 publisherDoc;
    private Dalronia.Publisher.Rendering.PublishedPage page;
    private Log log;
    private PageSet parent;

    public SinglePageLayout(BoundingBox pageContentBBox, Dalronia.Publisher.Rendering.Document2 publisherDoc, Log log)
    {
      this.pageContentBBox = pageContentBBox;
      this.publisherDoc = publisherDoc;
      this.log = log;
    }

    int Publisher.Rendering.IRenderContext.BeginItem(BoundingBox bbox, IDestinationHolder holder)
    {
      if (bbox == null)
      {
        bbox = pageContentBBox;
      }
      page = publisherDoc.Pages.Add(bbox);
      if (holder != null)
      {
        holder.Dest = page;
      }
      // The returned code is the new page's index; for example, the third page added returns 2.
      return publisherDoc.Pages.Count - 1;
    }

    void Publisher.Rendering.IRenderContext.EndItem(int code, IDestinationHolder holder)
    {
      // EndItem only reselects the page; the holder is ignored.
      page = publisherDoc.Pages[code];
    }

    void Publisher.Rendering.IRenderContext.SkipItem(int code)
    {
      // Without an owner, the page is only forgotten, not applied or disposed.
      if (publisherDoc.Owner != null)
      {
        publisherDoc.Owner.ApplySource(page);
        page.Dispose();
      }
      page = null;
    }

    StateTrackingCanvas Publisher.Rendering.IRenderContext.Dest
    {
      get
      {
        return page;
      }
    }

    public bool IsActive
    {
      get
      {
        return true;
      }
    }

    public Dalronia.Publisher.Rendering.Document2 Target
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

    public PageSet Parent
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
