using System;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Formatting.Contents.Positions.Fo
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using LayoutBox = Dalronia.Formatting.Layout.LayoutBox;
	using ContentKind = Dalronia.Formatting.Layout.ContentKind;

	/// <summary>
	/// A position in the content tree of the XSL-FO formatter (ContentLayoutBase): how far the
	/// content of one element has been laid out.
	/// </summary>
	internal abstract class ContentPosition : ICloneable
	{
		/// <summary>
		/// The element this position walks.
		/// </summary>
		protected readonly ContentElement element;

		/// <summary>
		/// The extent laid out so far.
		/// </summary>
		protected double length;

		protected ContentPosition(ContentElement element)
		{
			this.element = element;
		}

		/// <summary>
		/// True once some content has been laid out from this position.
		/// </summary>
		public abstract bool IsAtStart { get; }

		/// <summary>
		/// True once all the content has been laid out.
		/// </summary>
		public abstract bool IsAtEnd { get; }

		/// <summary>
		/// Skips what is left before the limit.
		/// </summary>
		public abstract void InsertBefore(ContentPosition limit);

		/// <summary>
		/// Takes over the progress of the target; with no target, moves to the end.
		/// </summary>
		public abstract void MoveTo(ContentPosition target = null);

		/// <summary>
		/// A deep copy: advancing it leaves this position as it is.
		/// </summary>
		public abstract ContentPosition Clone();

		/// <summary>
		/// Whether there is content left before the limit (null: before the end).
		/// </summary>
		public abstract bool HasContentAhead(ContentPosition limit);

		/// <summary>
		/// The position of the next child to lay out, with its limit.
		/// </summary>
		public abstract ContentPosition Next(ContentPosition limit, out ContentPosition childLimit, ContextState context);

		public double Length
		{
			get { return length; }
			set { length = value; }
		}

		public ContentElement Element
		{
			get { return element; }
		}

		/// <summary>
		/// The box that lays out the element from this position, made by the element's formatter.
		/// </summary>
		public virtual LayoutBox CreateBox(LayoutBox parent, ContextState context)
		{
			return element.Context.LayoutBox(element, parent, context, this, element.Kind);
		}

		// The same members under the names the layout boxes give them.

		public bool IsBefore(ContentPosition limit)
		{
			return HasContentAhead(limit);
		}

		public bool IsComplete
		{
			get { return IsAtEnd; }
		}

		public bool IsFinished
		{
			get { return IsAtStart; }
		}

		public void AssignFrom(ContentPosition target)
		{
			MoveTo(target);
		}

		public void SkipChildren(ContentPosition limit)
		{
			InsertBefore(limit);
		}

		public double Offset
		{
			get { return length; }
			set { length = value; }
		}

		public LayoutBox CreateLayoutBox(LayoutBox parent, ContextState context)
		{
			return CreateBox(parent, context);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}

	/// <summary>
	/// The position in a flow of a page sequence: a container position that knows its sequence,
	/// whether the flow is static (laid out anew on every page) and the cursors saved for its
	/// boxes.
	/// </summary>
	internal class PositionInfo : ContainerPosition
	{
		private readonly ContentGroups groups;
		private readonly bool isStatic;
		private readonly TagMap<int, List<LayoutBox.CursorSnapshot>> snapshots = new TagMap<int, List<LayoutBox.CursorSnapshot>>();

		/// <summary>
		/// A forced page break is pending on this flow.
		/// </summary>
		public bool ForcePageBreak;

		/// <summary>
		/// Each list is copied, so adding snapshots to the copy leaves the source's lists as they
		/// are; the snapshots themselves are shared.
		/// </summary>
		protected PositionInfo(PositionInfo other)
			: base(other)
		{
			groups = other.groups;
			isStatic = other.isStatic;
			ForcePageBreak = other.ForcePageBreak;
			foreach (KeyValuePair<int, List<LayoutBox.CursorSnapshot>> pair in other.snapshots)
			{
				snapshots.Add(pair.Key, new List<LayoutBox.CursorSnapshot>(pair.Value));
			}
		}

		public PositionInfo(ContentElement element, ContentGroups groups, List<ContentElement> children, bool isStatic)
			: base(element, children)
		{
			this.groups = groups;
			this.isStatic = isStatic;
		}

		public ContentGroups Groups
		{
			get { return groups; }
		}

		/// <summary>
		/// A static flow (fo:static-content) is laid out from its start on every page and never
		/// counts as content left.
		/// </summary>
		public bool IsStatic
		{
			get { return isStatic; }
		}

		public bool IsStart
		{
			get { return isStatic; }
		}

		public TagMap<int, List<LayoutBox.CursorSnapshot>> Snapshots
		{
			get { return snapshots; }
		}

		/// <summary>
		/// Always false: a flow position is never locked against a page break (gen B's twin,
		/// CompositePosition.IsLocked, is false as well).
		/// </summary>
		internal bool IsLocked
		{
			get { return false; }
		}

		/// <summary>
		/// ForcePageBreak under the name the box layout gives it: the flow waits for the next page.
		/// </summary>
		public bool Deferred
		{
			get { return ForcePageBreak; }
			set { ForcePageBreak = value; }
		}

		public bool AtEnd
		{
			get { return IsAtEnd; }
		}

		public bool HasMore(ContentPosition limit)
		{
			return HasContentAhead(limit);
		}

		public override void MoveTo(ContentPosition target = null)
		{
			base.MoveTo(target);
			PositionInfo other = (PositionInfo)target;
			// The snapshots are cleared first, so the result holds only the target's snapshots.
			snapshots.Clear();
			if (other != null)
			{
				foreach (KeyValuePair<int, List<LayoutBox.CursorSnapshot>> pair in other.snapshots)
				{
					snapshots.Add(pair.Key, new List<LayoutBox.CursorSnapshot>(pair.Value));
				}
			}
		}

		public override ContentPosition Clone()
		{
			return new PositionInfo(this);
		}
	}
}

namespace Dalronia.Formatting.Contents.Positions
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;

	/// <summary>
	/// Walks a list of child elements by index, holding a nested position inside the current item.
	/// </summary>
	internal class ContainerPosition : Fo.ContentPosition
	{
		/// <summary>
		/// Shared empty list, for an element without children; it is never written to.
		/// </summary>
		protected static readonly List<ContentElement> EmptyChildren = new List<ContentElement>();

		internal Fo.ContentPosition child;
		internal int index;
		private bool emptyCompleted;

		/// <summary>
		/// The child elements walked.
		/// </summary>
		public List<ContentElement> Children;

		protected ContainerPosition(ContainerPosition other)
			: base(other.element)
		{
			// The child is cloned while the list is shared, so advancing a copy never moves the
			// original.
			child = other.child == null ? null : other.child.Clone();
			Children = other.Children;
			index = other.index;
			emptyCompleted = other.emptyCompleted;
		}

		public ContainerPosition(ContentElement element, List<ContentElement> children)
			: base(element)
		{
			Children = children ?? EmptyChildren;
		}

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// The children under the name the FO block gives them.
		/// </summary>
		public List<ContentElement> Items
		{
			get { return Children; }
		}

		/// <summary>
		/// The position inside the current child.
		/// </summary>
		public Fo.ContentPosition Cursor
		{
			get { return child; }
			set { child = value; }
		}

		public Fo.ContentPosition ChildPosition
		{
			get { return child; }
			set { child = value; }
		}

		public override bool HasContentAhead(Fo.ContentPosition limit)
		{
			if (limit == null)
			{
				// With no limit, a negative index means nothing has been consumed yet.
				if (index < 0) return true;
				if (child != null)
				{
					if (child.HasContentAhead(null)) return true;
					// A live child with no more to give leaves content only if a later item exists.
					return index < Children.Count - 1;
				}
				return index < Children.Count;
			}

			ContainerPosition other = limit as ContainerPosition;
			// Limits are only comparable when taken from the same element.
			if (other == null || !ReferenceEquals(element, other.element)) throw new ArgumentException("Invalid position.");
			if (index < other.index) return true;
			if (index == other.index)
			{
				// At the same index with no child started here, there is content ahead only if the
				// limit has already gone into that item.
				if (child == null) return other.child != null ? other.child.IsAtStart : false;
				if (other.child == null) return false;
				return child.HasContentAhead(other.child);
			}
			return false;
		}

		public override bool IsAtEnd
		{
			get
			{
				// An empty list has no index to compare, so the end is tracked by a flag set in
				// MoveTo.
				if (Children.Count == 0) return emptyCompleted;
				return index >= Children.Count || index == Children.Count - 1 && child != null && child.IsAtEnd;
			}
		}

		public override bool IsAtStart
		{
			get
			{
				if (Children.Count == 0) return emptyCompleted;
				return index > 0 || index == 0 && child != null && child.IsAtStart;
			}
		}

		public override void MoveTo(Fo.ContentPosition target = null)
		{
			if (target == null)
			{
				child = null;
				index = Children.Count;
				// Marks an empty list as consumed, since index equals Count in both states.
				if (Children.Count == 0) emptyCompleted = true;
			}
			else
			{
				ContainerPosition other = target as ContainerPosition;
				if (other == null || !ReferenceEquals(element, other.element)) throw new ArgumentException("Invalid position.");
				index = other.index;
				// Cloned so later changes to the target do not leak into this one.
				child = other.child == null ? null : other.child.Clone();
				emptyCompleted = other.emptyCompleted;
			}
		}

		public override Fo.ContentPosition Next(Fo.ContentPosition limit, out Fo.ContentPosition childLimit, ContextState context)
		{
			// Move to the next item if the current one is complete.
			if (child != null && child.IsAtEnd)
			{
				index++;
				child = null;
			}

			childLimit = null;

			if (limit == null)
			{
				if (child == null && index < Children.Count)
					child = Children[index].GetPosition(this, context);
			}
			else
			{
				ContainerPosition other = limit as ContainerPosition;
				if (other == null || !ReferenceEquals(element, other.element)) throw new ArgumentException("Invalid position.");
				if (child == null)
				{
					// Items before the limit's index are laid out with no inner limit.
					if (index < other.index) child = Children[index].GetPosition(this, context);
					else if (index == other.index && other.child != null)
					{
						child = Children[index].GetPosition(this, context);
						// On the limit's own item, the child is limited to the part the limit has
						// already reached.
						childLimit = other.child.Clone();
					}
				}
			}

			return child;
		}

		public override void InsertBefore(Fo.ContentPosition limit)
		{
			// The whole current item is skipped rather than split at the limit.
			if (HasContentAhead(limit))
			{
				child = null;
				++index;
			}
		}

		public override Fo.ContentPosition Clone()
		{
			return new ContainerPosition(this);
		}
	}

	/// <summary>
	/// The positions of all the flows of a page sequence, by flow name.
	/// </summary>
	internal class PositionCursor : ICloneable
	{
		private readonly ContentGroups section;
		private readonly ChainedDictionary<Tag, Fo.PositionInfo> positions;

		protected PositionCursor(PositionCursor other)
		{
			section = other.section;
			// The positions are copied so that advancing the clone does not move this cursor.
			positions = new ChainedDictionary<Tag, Fo.PositionInfo>(other.positions.Count);
			foreach (KeyValuePair<Tag, Fo.PositionInfo> pair in other.positions)
			{
				positions.Add(pair.Key, (Fo.PositionInfo)pair.Value.Clone());
			}
		}

		/// <summary>
		/// One position per flow of the sequence.
		/// </summary>
		public PositionCursor(ContentGroups section, ContentLayoutBase context)
		{
			this.section = section;
			positions = new ChainedDictionary<Tag, Fo.PositionInfo>(section.Flows.Count);
			foreach (KeyValuePair<Tag, ContentElement> entry in section.Flows)
			{
				positions.Add(entry.Key, context.CreatePosition(entry.Value, section));
			}
		}

		public ContentGroups Section
		{
			get { return section; }
		}

		/// <summary>
		/// The page sequence's element.
		/// </summary>
		public ContentElement Element
		{
			get { return section.Element; }
		}

		/// <summary>
		/// Always false: a cursor is built from the sequence's flows and never stands for a blank
		/// page of its own.
		/// </summary>
		public bool IsBlank
		{
			get { return false; }
		}

		public ChainedDictionary<Tag, Fo.PositionInfo> Positions
		{
			get { return positions; }
		}

		/// <summary>
		/// Whether a flow that is not static has content left before the limit's position of the
		/// same flow (no limit: before its end).
		/// </summary>
		public bool HasMore(PositionCursor limit)
		{
			foreach (KeyValuePair<Tag, Fo.PositionInfo> pair in positions)
			{
				// Static flows are skipped so they cannot hold the sequence open.
				if (!pair.Value.IsStatic && pair.Value.HasContentAhead(limit != null ? limit.positions[pair.Key] : null))
				{
					return true;
				}
			}
			return false;
		}

		public PositionCursor Clone()
		{
			return new PositionCursor(this);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
