/*
 * Steps through the child contents of a formatting element one at a time, creating a layout item
 * for the current child only when it is needed and keeping that item with the child's index. Next
 * moves past the active child when that child reports IsFinished false and HasNext true, then
 * builds the item for the new index. Skip and SetChild move the position directly. The factories
 * return a BlockIterator when the previous cursor is positioned. The nested buffered variant adds
 * a list of pending cursors and a completion flag, and IsFinished and HasNext check these before
 * the base logic.
 */
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using System;
using System.Collections;

using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Flow.Iterators {

  internal class ContentIterator : ContentCursor {

    /// <summary>
    /// Both previous and state are ignored, and the iterator starts before the first child.
    /// </summary>
    public static ContentCursor Create(FoElement element, ContentCursor previous, LayoutState state) {
      return new ContentIterator(element);
    }

    public static ContentCursor CreateAfter(FoElement element, ContentCursor previous, LayoutState state) {
      if ((previous != null) && (previous.IsPositioned)) {
        // A positioned previous cursor is continued as a BlockIterator over its own element, and
        // the given element is not used.
        return new BlockIterator(previous.Element, previous as ContentIterator, state);
      } else {
        return new ContentIterator(element);
      }
    }

    protected FoElement		ContentElement;

    protected ContentCursor		ChildIterator;

    /// <summary>
    /// -1 means not started; otherwise it is the index in ContentElement.Contents of the current
    /// child.
    /// </summary>
    protected internal int		ChildIndex;

    public ContentIterator(FoElement element) {
      ContentElement = element;
      ChildIterator = null;
      ChildIndex = -1;
    }

    protected ContentIterator(ContentIterator other) {
      ContentElement = other.ContentElement;
      
      ChildIndex = other.ChildIndex;
      if  (other.ChildIterator != null) {
        // The copy gets a clone of the active child, made with the new iterator passed as its
        // parent.
        ChildIterator = other.ChildIterator.Clone(this);
      }
    }

    public ContentCursor	Child {
      get {
        return ChildIterator;
      }
    }

    public virtual void SetChild(ContentCursor child, FoElement element) {
      if (child is BlockIterator) {
        // A BlockIterator sets the position to its EndIndex, and a clone parented to this iterator
        // is kept in place of the passed object.
        ChildIndex = (child as BlockIterator).EndIndex;
        ChildIterator = child.Clone(this);
        return;
      }
      if (element != null && ContentElement != null) {
        // The position is found by looking up element in this element's Contents.
        ChildIndex = ContentElement.Contents.IndexOf(element);
      } else {
        ChildIndex = 0;
      }
      ChildIterator = child;
    }

    public virtual bool	IsPositioned {
      get {
        return (ContentElement.IsBlockLevel || ContentElement.Name == ElementNames.InlineContainerElement);
      }
    }

    public virtual bool	IsFinished() {
      // An element with no contents reports false, so an empty element never counts as having
      // content left.
      if (ContentElement == null || ContentElement.Contents == null || ContentElement.Contents.Count == 0) {
        return false;
      }

      if (ChildIndex < 0) {
        // Not started yet, so every child is still ahead.
        return true;
      }

      if (ChildIterator != null) {
        if (ChildIterator.IsFinished()) {
          return true;
        }
        // While a child is active, ChildIndex still points at that child, so only later siblings
        // count; without the minus one a finished last child would report more content.
        return (ChildIndex < ContentElement.Contents.Count - 1);
      }
      
      return (ChildIndex < ContentElement.Contents.Count);
    }

    public void Reset() {
    }

    public virtual ContentCursor Next(LayoutState state) {
      
      if (ContentElement == null) {
        return null;
      }

      // An active child that reports IsFinished false but HasNext true is dropped, and the index
      // moves on to the next sibling; otherwise the current child is returned again.
      if (ChildIterator != null && ! ChildIterator.IsFinished() && ChildIterator.HasNext()) {
        ChildIterator = null;
        ChildIndex++;
      }

      // ChildIndex of -1 marks "not started"; the first call moves it to the first child.
      if (ChildIndex < 0) {
        ChildIndex = 0;
      }
      
      // With 3 contents and ChildIndex at 3, no item is created and the current child, possibly
      // null, is returned.
      if (ChildIterator == null && ContentElement.Contents != null && ChildIndex < ContentElement.Contents.Count) {
        // The child element at ChildIndex creates its own layout item, with this iterator passed
        // to it.
        ChildIterator = (ContentElement.Contents[ChildIndex] as FoElement).CreateLayoutItem(state, this);
      }
      

      return ChildIterator;
    }

    public virtual AlignmentContext CreateBox(AlignmentContext area, LayoutState state) {
      return ContentElement.CreateBox(area, state);
    }

    public virtual ContentCursor Clone(ContentCursor parent) {
      return new ContentIterator(this);
    }

    public FoElement	Element {
      get {
        return ContentElement;
      }
    }

    public void SetElement(FoElement element) {
      ContentElement = element;
      // The active child is rebound to the entry at the same ChildIndex in the new element's
      // Contents.
      if (ChildIterator != null) {
        // Assumes ChildIndex is a valid index into the new element's Contents; -1 or past the end
        // throws.
        ChildIterator.SetElement(ContentElement.Contents[ChildIndex] as FoElement);
      }
    }

    public virtual bool HasNext() {
      // At index 2 this is true whatever the child is doing; at index 0 it depends on the child,
      // and at -1 it is false.
      return ((ChildIndex > 0) || (ChildIndex == 0 && ChildIterator != null &&ChildIterator.HasNext()));
    }

    public void Skip() {
      if (ChildIterator != null) {
        ChildIterator = null;
      }
      // From the not-started state, Skip moves -1 to 0 and then to 1, so the first child is passed
      // over.
      if (ChildIndex < 0) {
        ChildIndex = 0;
      }
      ChildIndex++;
    }

    public class BufferedContentIterator : ContentIterator {

      public static ContentCursor Factory(FoElement element, ContentCursor previous, LayoutState state) {
        if ((previous != null) && (previous.IsPositioned)) {
          return new BlockIterator(previous.Element, previous as ContentIterator, state);
        } else {
          return new BufferedContentIterator(element);
        }
      }			

      /// <summary>
      /// Cursors held back for later; any entry makes IsFinished report true.
      /// </summary>
      protected ArrayList					PendingItems;

      protected bool						Finished;
      
      public BufferedContentIterator(FoElement element) : base(element) {
        PendingItems = new ArrayList();
      }

      public BufferedContentIterator(FoElement element, ArrayList items) : base(element) {
        // The given list is copied, so later changes to it do not alter PendingItems.
        PendingItems = new ArrayList(items);
      }

      public BufferedContentIterator(BufferedContentIterator other) : base(other) {
        
        PendingItems = new ArrayList();
        if (other.PendingItems != null) {
          // Each pending cursor is cloned with the copy as its parent, and a null list in the
          // source gives an empty list.
          foreach (ContentCursor ann in other.PendingItems) {
            PendingItems.Add(ann.Clone(this));
          }
        }
        Finished = other.Finished;
      }

      public ArrayList		Pending {
        get {
          return PendingItems;
        }
        set {
          PendingItems = value;
        }
      }

      public bool IsCompleted {
        get {
          return Finished;
        }
        set {
          Finished = value;
        }
      }

      public override bool	IsFinished() {

        // The Pending setter may store null, so the count is only read after a null check.
        if (PendingItems != null && PendingItems.Count > 0) {
          return true;
        }
        
        return base.IsFinished();
      }

      public override ContentCursor Clone(ContentCursor parent) {
        return new BufferedContentIterator(this);
      }

      public override bool HasNext() {
        // Setting IsCompleted makes HasNext true whatever the position is.
        return Finished || base.HasNext();
	    }
    }
  }
}
