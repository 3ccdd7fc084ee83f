/*
 * Lays out, places and paints one box of the formatting tree. Arrange either hands the box's range
 * to LayoutChildren or, for boxes that are positioned, deferred, or whose After edge differs from
 * the parent's, copies the current element's sides into Offsets, clamps them by Constraints, lays
 * the children out in a nested Solver and fixes the box's size. Per-box values live in
 * attachedData, a key/value map read and written through GetData and SetData; Arrange also uses it
 * to pass fragment maps up to the Ancestor box. Place then sets final offsets, walking table rows
 * for Placeholder boxes, and Draw paints backgrounds, with a fallback chain for table cells.
 */
using System;
using System.Collections.Generic;

using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;
using Dalronia.Text;
using Dalronia.Xml.Css;
using Dalronia.CodeMarkers;
using Dalronia.Drawing.Graphics;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;

namespace Dalronia.Formatting.Layout
{
	using Border2 = Dalronia.Xml.Styles.Style;
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Sides = Dalronia.SideHelper;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using Geometry = Dalronia.TextData;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	using Extents = Dalronia.Formatting.Layout.MetricNode;
	using AffineMatrix = Dalronia.Drawing.Matrix2;
	using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
	internal partial class LayoutBox : FormatNode.AreaBase
	{
		/// <summary>
		/// Per-side switches: ResolveSpans reads the parent's Start and End entries to pick a
		/// segment extent, then passes the whole map to Offsets.ApplyMask.
		/// </summary>
		[Buffer]
		internal SideMap<bool> Flags = new SideMap<bool>();
		/// <summary>
		/// -1 means no scale yet; Place keeps the current value when it is passed -1, and
		/// SetScaleHint overwrites it directly.
		/// </summary>
		protected double Scale = -1;
		/// <summary>
		/// Starts as NaN; ApplyGridPositions sets it for table cells from ComputeLocation before
		/// painting their backgrounds.
		/// </summary>
		protected internal Vector Origin = Vector.NaN;
		private readonly SideMap<BorderLines.BorderSegment> cache = new SideMap<BorderLines.BorderSegment>();

		/// <summary>
		/// Lays out the content between cursor and limit and returns Stop, Overflow or the
		/// children's result, each combined with Handled where returned here. Mode 0 is measuring
		/// against the document; other modes work on a FlowNode in context.currentElement.
		/// </summary>
		public ArrangeResult Arrange([Buffer] ContextState context, [Buffer] ContainerPosition cursor, [Include] ContainerPosition limit)
		{
			// Fragments recorded by an earlier run for the same content Id, stored on the Ancestor
			// box by the tail of this method, are handed back to this box as Pieces.
			LayoutBox ancestor = GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor);
			BoundsMap<BoundsMap<EdgeValues>> fragmentsById = ancestor.GetData<BoundsMap<BoundsMap<EdgeValues>>>(DataKeys.FragmentsById, null);
			if (fragmentsById != null && fragmentsById.ContainsKey(Content2.Id))
				SetData<BoundsMap<EdgeValues>>(DataKeys.Pieces, fragmentsById[Content2.Id]);

			// In mode 0 a box whose parent is a Placeholder takes its End constraint from the
			// current element's End side.
			if (context.mode == 0 && Parent.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
				Constraints[Parent.Edges.End].Value = context.currentElement.GetSide(Parent.Edges.End);

			// Outside mode 0 most cases consume the whole range by moving the cursor to the limit
			// and stopping, without laying out children.
			if (context.mode != 0)
			{
				if (Style.Positioned)
				{
					// A positioned box under an Inline root stage advances that stage by its
					// constraint on the root side, when one is set, and consumes its range.
					if (context.document.RootStage != null && ((LayoutBox)context.document.RootStage.Owner).Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline)
					{
						if (!double.IsNaN(Constraints[context.document.RootStage.Side].Value))
							context.document.currentStage.Content.Advance(Constraints[context.document.RootStage.Side].Value, false);
						cursor.MoveTo(limit);
						return ArrangeResult.Stop | ArrangeResult.Handled;
					}
				}
				else
				{
					if (Style.IsDeferred && context.document.RootStage != null)
					{
						cursor.MoveTo(limit);
						return ArrangeResult.Stop | ArrangeResult.Handled;
					}
					IMutableSideValues<Interval> limits = Constraints;
					// When the parent's End constraint is set, the flow node grows up to this
					// box's End constraint, or its Before constraint if the End side is null.
					// Example: constraint 120, current End 100, so Expand by 20.
					if (!double.IsNaN(limits[Parent.Edges.End].Value))
					{
						FlowNode flow = (FlowNode)context.currentElement;
						if (flow.sides[Edges.End] != null)
						{
							if (limits[Edges.End].Value > context.currentElement.GetSide(Edges.End))
								flow.Expand(limits[Edges.End].Value - context.currentElement.GetSide(Edges.End), Edges.End);
						}
						else if (limits[Edges.Before].Value > context.currentElement.GetSide(Edges.Before))
							flow.Expand(limits[Edges.Before].Value - context.currentElement.GetSide(Edges.Before), Edges.Before);
					}
					// Children are laid out only when the flow node has a Start side; otherwise
					// the range is consumed.
					if (((FlowNode)context.currentElement).sides[Edges.Start] != null)
						return LayoutChildren(context, cursor, limit, false);
					cursor.MoveTo(limit);
					return ArrangeResult.Stop | ArrangeResult.Handled;
				}
			}

			// The same test gates ApplyWidthLimits: these boxes size themselves in their own
			// Solver instead of flowing in the parent's.
			if (Style.Positioned || Edges.After != Parent.Edges.After || Style.IsDeferred)
			{
				IMutableSideValues<Interval> bounds = Constraints;
				foreach (Side side in Sides.All)
					Offsets[side] = context.currentElement[side];

				// The End offset is the constraint minus the opposite offset. Example: value 200,
				// opposite offset 10, so Offsets[end] becomes 190; with no value it is capped at
				// max only when max is below the content side.
				Side end = Edges.End;
				if (!double.IsNaN(bounds[end].Value))
				{
					if (context.mode != 0)
						((FlowNode)context.currentElement).Expand(bounds[end].Value - Offsets[Sides.Opposite(end)], Edges.End);
					Offsets[end] = bounds[end].Value - Offsets[Sides.Opposite(end)];
				}
				else if (bounds[end].max < Offsets.content.GetSide(end))
				{
					if (context.mode != 0)
						((FlowNode)context.currentElement).Expand(bounds[end].max - Offsets[Sides.Opposite(end)], Edges.End);
					Offsets[end] = bounds[end].max - Offsets[Sides.Opposite(end)];
				}

				// The nested context starts from a clone, so the children's work never changes
				// Offsets.content or the caller's element. Its Solver has unbounded extent, so the
				// loop below runs until the cursor reaches the limit whatever the children return.
				ContextState inner = new ContextState();
				inner.previousElement = inner.Reference = inner.currentElement = context.mode == 0 ? Offsets.content.Clone() : context.currentElement.Clone();
				inner.mode = context.mode;
				inner.document = new Solver(double.PositiveInfinity, false);
				inner.document.Begin(this, Edges.After);
				while (cursor.HasContentAhead(limit))
					LayoutChildren(inner, cursor, limit, false);
				inner.document.End(this);
				inner.document.Settle(0);

				// The After size is the measured extent, replaced by a set constraint value, then
				// raised to min and lowered to max; max wins because it is applied last. Example:
				// measured 50, min 60, max 55, so size is 55.
				double measured = inner.document.Measure(0);
				double size = measured;
				if (!double.IsNaN(bounds[Edges.After].Value))
					size = bounds[Edges.After].Value;
				if (size < bounds[Edges.After].min)
					size = bounds[Edges.After].min;
				if (size > bounds[Edges.After].max)
					size = bounds[Edges.After].max;

				Direction parentEdges = Parent.Edges;
				// When After runs with the parent's After or End, or ShouldSkipSpacing holds, the
				// size fixes the After offset; otherwise it fixes Before.
				if (Edges.After == parentEdges.After || Edges.After == parentEdges.End || ShouldSkipSpacing())
					Offsets[Edges.After] = size - Offsets[Edges.Before];
				else
					Offsets[Edges.Before] = size - Offsets[Edges.After];

				double shift = 0;
				// Case 1 shifts the children by half the free space, case 2 by all of it. Example:
				// size 100, measured 60, so shift 20 or 40.
				switch (GetDisplayAlign())
				{
					case 1:
						shift = (size - measured) / 2;
						break;
					case 2:
						shift = size - measured;
						break;
				}
				if (shift != 0)
				{
					// Only children that accept children receive the shift, through ExtraSpacing.
					foreach (LayoutBox kid in children)
					{
						if (kid.Style.AcceptsChildren)
							kid.ExtraSpacing += shift;
					}
				}

				// In mode 0 the outer stage advances by this box's content side on the root side;
				// an outer Solver that has stopped turns the result into Overflow.
				if (context.mode == 0)
				{
					context.document.currentStage.Content.Advance(Offsets.content.GetSide(context.document.RootStage.Side), false);
					if (context.document.Stop)
						return ArrangeResult.Overflow | ArrangeResult.Handled;
				}
				return ArrangeResult.Stop | ArrangeResult.Handled;
			}

			// Ordinary flow: after the children, any Fragments on this box are stored in the
			// ancestor's map under the content Id, the map being created if absent, so a later
			// Arrange of the same content reads them as Pieces.
			ArrangeResult result = LayoutChildren(context, cursor, limit, false);
			BoundsMap<EdgeValues> fragments = GetData<BoundsMap<EdgeValues>>(DataKeys.Fragments, null);
			if (fragments != null)
			{
				if (fragmentsById == null)
					fragmentsById = new BoundsMap<BoundsMap<EdgeValues>>();
				fragmentsById[Content2.Id] = fragments;
				ancestor.SetData<BoundsMap<BoundsMap<EdgeValues>>>(DataKeys.FragmentsById, fragmentsById);
			}
			// Flagged only ever spreads upward to the ancestor; it is never cleared here.
			if (GetData<bool>(DataKeys.Flagged, false))
				ancestor.SetData<bool>(DataKeys.Flagged, true);
			return result;
		}

		/// <summary>
		/// For the same self-sizing boxes as Arrange, fits the End constraint between measured
		/// minimum and maximum extents. Max is first raised to any set min. Example: existing min
		/// 80, measured 50 and 70, so min stays 80 and max becomes 80 unless already lower.
		/// </summary>
		private void ApplyWidthLimits(IMutableSideValues<Interval> limits)
		{
			if (Style.Positioned || Edges.After != Parent.Edges.After || Style.IsDeferred)
			{
				double minimum = MeasureExtent(FormatOption.Flags, true, double.PositiveInfinity);
				double maximum = MeasureExtent(FormatOption.MaxWidth, true, double.PositiveInfinity);
				if (!double.IsNaN(limits[Edges.End].min))
					maximum = Math.Max(limits[Edges.End].min, maximum);
				if (double.IsNaN(limits[Edges.End].min) || limits[Edges.End].min < minimum)
					limits[Edges.End].min = minimum;
				if (double.IsNaN(limits[Edges.End].max) || limits[Edges.End].max > maximum)
					limits[Edges.End].max = maximum;
			}
		}

		/// <summary>
		/// Copy constructor used by Clone. Style, Options, Parent, content and source are shared;
		/// Offsets is cloned with this as owner; children start from a fresh handler, so no kids
		/// are copied.
		/// </summary>
		protected internal LayoutBox([Buffer] LayoutBox other)
		{
			Style       = other.Style;
			Options   = other.Options;
			Parent         = other.Parent;
			Content2      = other.Content2;
			Edges     = other.Edges;
			IsDeferred = other.IsDeferred;
			IsReversed = other.IsReversed;
			Source    = other.Source;
			Offsets    = other.Offsets.Clone(this);
			ExtraSpacing  = other.ExtraSpacing;
			TrailingSpace    = other.TrailingSpace;

			children    = Style.CreateContentHandler(this);

			attachedData = new TagMap<DataKeys, object>(other.attachedData.Count);

			// Entries with a negative hash code or a non-copyable key are skipped; cloneable
			// values are cloned through ICloneable, keeping null as null, and others are shared.
			foreach (TagMap<DataKeys, object>.Entry rec in other.attachedData.Entries)
				if (rec.HashCode >= 0 && rec.Key.IsCopyable)
				{
					if (rec.Key.IsCloneable)
						attachedData.AddEntry(rec.HashCode, rec.Key, rec.value == null ? null : ((ICloneable)rec.value).Clone());
					else
						attachedData.AddEntry(rec.HashCode, rec.Key, rec.value);
				}
		}

		// The constructor for new elements.
		protected internal LayoutBox([Buffer] ContentLayoutBase options, [Buffer] ElementDescriptor style, [Include] LayoutBox parent, [Buffer] ContentElement content, [Buffer] IXmlNode source, [Buffer] Direction edges, [Buffer] ContextState context)
		{
			// Fields are set before BuildFormatting and CreateContentHandler, which both receive
			// this and may read them.
			this.Options   = options;
			this.Style         = style;
			this.Parent    = parent;
			this.Content2 = content;
			this.Edges     = edges;
			this.Source    = source;

			attachedData = new TagMap<DataKeys, object>();
			Offsets    = Style.BuildFormatting(this, context);
			children    = Style.CreateContentHandler(this);
		}

		public ContentElement OwningContent
		{
			get
			{
				// Walks up the parent chain to the nearest box with content; boxes without content
				// use their ancestor's.
				LayoutBox parent = this;
				while (parent.Content2 == null)
					parent = parent.Parent;
				return parent.Content2;
			}
		}

		public IXmlNode SourceElement
		{
			get
			{
				// Same walk over content elements, through Parent3, to the first one with a source
				// node.
				ContentElement element = this.OwningContent;
				while (element.SourceNode == null)
					element = element.Parent3;
				return element.SourceNode;
			}
		}

		/// <summary>
		/// Boxes accepting children can grow on After unless reversed and on Before unless
		/// deferred; positioned ones on End and Start under the same rules. The AcceptsChildren
		/// test wins if both hold.
		/// </summary>
		public virtual bool CanExpand(Side side)
		{
			if (Style.AcceptsChildren)
			{
				if (side == Edges.After)
					return !IsReversed;
				else if (side == Edges.Before)
					return !IsDeferred; 
			}
			else if (Style.Positioned)
			{
				if (side == Edges.End)
					return !IsReversed;
				else if (side == Edges.Start)
					return !IsDeferred;
			}
			return false;
		}

		/// <summary>
		/// Subareas of this area.
		/// </summary>
		[Buffer]
		public ChildCollection2 Kids
		{
			get { return children; }
		}

		[Buffer]
		public LayoutBox Container
		{
			// The nearest Page box above this one, found by GetParent.
			get { return GetParent(Dalronia.Formatting.Layout.ContentKind.Page); }
		}

		/// <summary>
		/// Builds a resume position for this box's content. Leaf kinds and Placeholder return at
		/// once; Block2 delegates to its first child or its content; container kinds point their
		/// ContainerPosition at the first child's element.
		/// </summary>
		public ContentPosition CreatePosition(ContextState context)
		{
			ContainerPosition a;
			switch (Style.Kind)
			{
				case Dalronia.Formatting.Layout.ContentKind.Image: case Dalronia.Formatting.Layout.ContentKind.Tab:
					ContentPosition r = new LeafContentPosition(Content2);
					r.Offset = BaseOffset;
					return r;
				case Dalronia.Formatting.Layout.ContentKind.Text:
					CellStyle s = CurrentSegment;
					ContentPosition v = new TextContentPosition(Content2, Content2.GetStart(s.Start3.Line), Content2.GetEnd(s.Start3.Line), s.Start3);
					v.Offset = BaseOffset;
					return v;
				case Dalronia.Formatting.Layout.ContentKind.Block2:
					ContentPosition z = Children.Count == 0 ? 
						Content2.GetPosition(null, context) : Children.Items[0].CreatePosition(context);
					z.Offset = BaseOffset;
					return z;
				case Dalronia.Formatting.Layout.ContentKind.Inline:
					a = new LineContentPosition(Parent.Content2, (List<ContentElement>)Parent.Content2.Children3, 0, Parent.GetData<TextLine>(DataKeys.Line, null));
					break;
				case Dalronia.Formatting.Layout.ContentKind.Container: case Dalronia.Formatting.Layout.ContentKind.Group: case Dalronia.Formatting.Layout.ContentKind.Ancestor: case Dalronia.Formatting.Layout.ContentKind.Cell: case Dalronia.Formatting.Layout.ContentKind.Section:
					a = new ContainerPosition(Content2, (List<ContentElement>)Content2.Children3);
					break;
				case Dalronia.Formatting.Layout.ContentKind.Placeholder:
					if (IsDeferred)
					{
						// A deferred table gets a position without the layout state held in
						// children.
						return new TableContentPosition(Content2);
					}
					else
					{
						return new TableContentPosition(Content2, (TableLayoutState)children);
					}	
				default: throw new InvalidOperationException("Invalid AreaContentType.");
			}
			if (Children.Count > 0)
			{
				a.ChildPosition = Children.Items[0].CreatePosition(context);
				a.Index = a.Children.IndexOf(a.ChildPosition.Element);
				// A deferred first child keeps its index but drops its child position.
				if (Children.Items[0].IsDeferred)
					a.ChildPosition = null;
			}
			else
				a.Index = 0;

			// An empty box inside a Block2 borrows the first non-empty sibling's first child
			// position; -1 marks not found and falls back to 0.
			if (Children.Count == 0 && Parent != null && Parent.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Block2)
			{
				a.Index = -1;
				for (int i = 0; i < Parent.Children.Count; i++)
				{
					if (Parent.Children[i].Children.Count != 0)
					{
						a.ChildPosition = Parent.Children[i].Children.Items[0].CreatePosition(context);
						a.Index = a.Children.IndexOf(a.ChildPosition.Element);
						if (!Parent.Children[i].Children.Items[0].IsDeferred)
							break;
						a.ChildPosition = null;
						break;
					}
				}
				if (a.Index == -1)
					a.Index = 0;
			}

			a.Offset = BaseOffset;
			return a;
		}

		/// <summary>
		/// Nulls the value but keeps the entry, so GetData then returns its default and SetData
		/// refills the slot.
		/// </summary>
		protected void ClearData([Buffer] DataKeys key)
		{
			int r = attachedData.GetHashCode(key);
			int v = attachedData.FindEntry(key, r);
			if (v != -1)
				attachedData.Entries[v].value = null;
		}

		/// <summary>
		/// Returns defaultValue both when the key is absent and when its stored value is null.
		/// </summary>
		[Include]
		public T GetData<T>([Buffer] DataKeys.Key<T> key, [Include] T defaultValue)
		{
			int r = attachedData.GetHashCode(key);
			int v = attachedData.FindEntry(key, r);
			if (v == -1)
				return defaultValue;
			else
				return (T)(attachedData.Entries[v].value ??  defaultValue);
		}

		[Include]
		protected T? GetNullableData<T>([Buffer] DataKeys.Key<T> key) where T : struct
		{
			int r = attachedData.GetHashCode(key);
			int v = attachedData.FindEntry(key, r);
			// Absent and null-valued keys both yield null.
			if (v == -1 || attachedData.Entries[v].value == null)
				return null;
			else
				return (T)attachedData.Entries[v].value;
		}

		public void SetData<T>([Buffer] DataKeys.Key<T> key, [Include] T value)
		{
			int r = attachedData.GetHashCode(key);
			int v = attachedData.FindEntry(key, r);
			// Adds the key on first use and replaces the value afterwards, so one entry exists per
			// key.
			if (v == -1)
				attachedData.AddEntry(r, key, value);
			else
				attachedData.Entries[v].value = value;
		}

		protected void SetNullableData<T>([Buffer] DataKeys.Key<T> key, [Include] T? value) where T : struct
		{
			int r = attachedData.GetHashCode(key);
			int v = attachedData.FindEntry(key, r);
			// A null value is stored as null rather than removing the entry.
			if (v == -1)
				attachedData.AddEntry(r, key, value.HasValue? value.Value : (object)null);
			else
				attachedData.Entries[v].value = value.HasValue? value.Value : (object)null;
		}

		internal BoundsMap<EdgeValues> GetPieces()
		{
			return GetData<BoundsMap<EdgeValues>>(DataKeys.Pieces, null);
		}

		internal BoundsMap<EdgeValues> GetFragments()
		{
			return GetData<BoundsMap<EdgeValues>>(DataKeys.Fragments, null);
		}

		internal void SetColumnWidth(int id, double width)
		{
			BoundsMap<double> v;
			// The map is created and stored on first use; a repeated id overwrites its width.
			if ((v = GetData<BoundsMap<double>>(DataKeys.ColumnWidths, null)) == null)
				SetData<BoundsMap<double>>(DataKeys.ColumnWidths, v = new BoundsMap<double>());
			v[id] = width;
		}

		[Buffer]
		public virtual IMutableSideValues<Interval> Constraints
		{
			get
			{
				// Created lazily and stored, so changes made through the returned reference, as
				// Arrange and ApplyWidthLimits make, persist on the box.
				IMutableSideValues<Interval> rv = GetData<IMutableSideValues<Interval>>(DataKeys.Constraints, null);
				if (rv == null)
					SetData<IMutableSideValues<Interval>>(DataKeys.Constraints, rv = CreateMeasures());
				return rv;
			}

			set 
			{
				SetData<IMutableSideValues<Interval>>(DataKeys.Constraints, value);
			}
		}

		public virtual IMutableSideValues<Interval> CreateMeasures()
		{
			// NaN marks an unset value; Arrange tests Value with IsNaN before using it.
			return new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
		}

		public virtual Vector? ExplicitOrigin
		{
			get
			{
				// Null unless a value has been set.
				return GetNullableData<Vector>(DataKeys.ExplicitOrigin);
			}

			set 
			{
				SetNullableData<Vector>(DataKeys.ExplicitOrigin, value);
			}
		}

		public Extents GetExtent(Side side, bool inner)
		{
			Extents result;
			switch (Style.Kind)
			{
				// Block2 and Placeholder pass true as GetSpacing's last argument; all other kinds
				// pass false.
				case Dalronia.Formatting.Layout.ContentKind.Block2:
					result = Offsets.GetSpacing(side, inner, true);
					// Block2 ends its spacing extent with a zero length: the half-leading of its lines
					// resolves inside it, apart from the spaces of the block around it.
					result.ExtendEnd(0, false);
					break;
				case Dalronia.Formatting.Layout.ContentKind.Placeholder:
					result = Offsets.GetSpacing(side, inner, true);
					break;
				default:
					result = Offsets.GetSpacing(side, inner, false);
					break;
			}
			return result;
		}

		public virtual void Prepare(ref LengthSpec p)
		{
		}

		public virtual void ApplyFixedSize(ref LengthSpec p)
		{
			switch (Style.Kind)
			{
				// Only Inline boxes merge their FixedSize, and only when one is set.
				case Dalronia.Formatting.Layout.ContentKind.Inline:
					LengthSpec? a = FixedSize;
					if (a.HasValue)
						p.Merge(a.Value);
					break;
			}
		}

		public virtual void Finish(ref LengthSpec p)
		{
		}

		protected virtual LayoutBox Clone()
		{
			return new LayoutBox(this);
		}

		public void ResolveSpans()
		{
			// For Text boxes the Flags on the parent's Start and End pick one extent of the
			// current segment, whose leading and trailing lengths, computed at Scale, replace the
			// margins on those sides.
			if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Text)
			{
				Extents.Data m = CurrentSegment.Extent[Flags[Parent.Edges.Start], Flags[Parent.Edges.End]];
				if (m.Leading != null)
					Offsets.margins[Parent.Edges.Start] = new StackedMargin(Geometry.Create(m.Leading.GetLength(Scale), m.Leading.Unit, false));
				if (m.Trailing != null)
					Offsets.margins[Parent.Edges.End] = new StackedMargin(Geometry.Create(m.Trailing.GetLength(Scale), m.Trailing.Unit, false));
			}
			// Applied for every kind, after any margin replacement.
			Offsets.ApplyMask(Flags);
		}

		public virtual void Place(double position, double before, double after, Side side, double scale)
		{
			// Passing -1 keeps the earlier scale, which the recursive cell Place calls rely on.
			Scale = scale == -1 ? Scale : scale;
			switch (Style.Kind)
			{
				case Dalronia.Formatting.Layout.ContentKind.Inline:
					ExtraSpacing = position + Offsets[Edges.Before];
					break;
				case Dalronia.Formatting.Layout.ContentKind.Placeholder:
					ExtraSpacing = position;
					Offsets[Sides.Opposite(side)] = before;
					Offsets[side] = after;
					// delta starts at minus LeadingOffset and grows by each row's height, giving
					// the offset of the row being placed across header, body and footer.
					double delta = -(Cells.LeadingOffset);

					TableLayoutState[] inn = new TableLayoutState[3] { Cells.Header, Cells, Cells.Footer };
					for (int areaType = 0; areaType < inn.Length; ++areaType)
					{
						if (inn[areaType] == null)
							continue;
						TableLayoutState area = inn[areaType];
						for (int i = area.FirstRow; i < area.FirstRow + area.RowCount; ++i)
						{
							for (int j = 0; j < area.Columns; ++j)
							{
								CellItem<LayoutBox> cell = area[i, j];
								// A spanning cell is placed only at its anchor slot, where its own
								// Row and Column match.
								if (cell == null || cell.Row != i || cell.Column != j)
									continue;
								Solver s = cell.Item.GetData<Solver>(DataKeys.CellSolver, null);
								s.Settle(0);
								// Height is the sum of spanned rows. Example: rowspan 2 over rows
								// of 30 and 40 gives 70; the space left over the settled content
								// feeds GetSpacingOffset.
								double height = 0;
								for (int r = cell.Row; r < cell.Row + cell.RowSpan; ++r)
									height += area.GetRowHeight(r);
								// Expand
								double alignmentSpace = GetSpacingOffset(cell, height - s.RootStage.Extent.GetLength());
								if (alignmentSpace > 0)
								{
									foreach (LayoutBox kid in cell.Item.Kids)
									{
										if (kid.Style.AcceptsChildren)
											kid.ExtraSpacing += alignmentSpace;
									}											
								}
								// Cells flowing the table's After way are placed recursively;
								// others have their offsets set directly.
								if (cell.Item.Edges.After == Edges.After)
								{
								    cell.Item.Place(delta, cell.Item.Offsets[Edges.Before] - cell.Item.Offsets.BorderBox[Edges.Before], height + cell.Item.Offsets[Edges.After] - cell.Item.Offsets.BorderBox[Edges.After], Edges.After, -1);
								}
								else
								{
									cell.Item.Offsets[Edges.After] = height + cell.Item.Offsets[Edges.After] - cell.Item.Offsets.BorderBox.GetExtent(Edges.After);
									cell.Item.ExtraSpacing = delta + cell.Item.Offsets.BorderBox[Edges.Before];
								}
							}
							delta += area.GetRowHeight(i);
						}
					}
					break;
				case  Dalronia.Formatting.Layout.ContentKind.Container:
					ExtraSpacing = position;
					// Offsets change only when side matches After or the parent is a Placeholder;
					// when side differs from After, the opposite offset is added to ExtraSpacing.
					if (Edges.After == side || Parent.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
						{
							Offsets[Sides.Opposite(side)] = before;
							Offsets[side] = after;
						}
					if (Edges.After != side)
						ExtraSpacing += Offsets[Sides.Opposite(side)];
					break;
				case Dalronia.Formatting.Layout.ContentKind.Cell:
					ExtraSpacing = position;
					Offsets[Sides.Opposite(side)] = before;
					Offsets[side] = after;

					// Child i takes its After extent from column i's stream after settling it,
					// with Before reset to 0.
					for (int i = 0; i < Children.Count; i++)
					{
						ExtraColumnData.Columns[i].Stream.Settle(0);
						Children[i].Offsets[Edges.Before] = 0;
						Children[i].Offsets[Edges.After] = ExtraColumnData.Columns[i].Stream.RootStage.Extent[true, true].GetLength(0);
					}
					break;
				default:
					ExtraSpacing = position;
					Offsets[Sides.Opposite(side)] = before;
					Offsets[side] = after;
					break;
			}
		}

		/// <summary>
		/// Extra space put before a cell's content. Cells that are not deferred get 0; a positive
		/// cell Offset wins; Middle gets half the space and Bottom all of it. Example: space 40,
		/// Middle, so 20.
		/// </summary>
		private double GetSpacingOffset(CellItem<LayoutBox> cell, double space)
		{
			if (!cell.Item.IsDeferred)
				return 0;
			if (cell.Offset > 0)
				return cell.Offset;
			if (cell.VerticalAlign == CellVerticalAlign.Middle)
				return space / 2;
			else if (cell.VerticalAlign == CellVerticalAlign.Bottom)
				return space;
			return 0;
		}

		public void SetScaleHint(double scale)
		{
			Scale = scale;
		}

		public IRenderContext Publisher
		{
			get { return Options.Renderer; }
		}

		protected virtual bool IsVisible
		{
			get { return true; }
		}

		/// <summary>
		/// Virtual hook with no graphic by default.
		/// </summary>
		protected virtual Brush2 CreateGraphic(Vector origin)
		{
			return null;
		}

		/// <summary>
		/// Returns null by default, so Draw and ApplyGridPositions paint nothing for the box
		/// itself.
		/// </summary>
		protected virtual Border2 CreateXmlContent()
		{
			return null;
		}

		/// <summary>
		/// Sets each cell's Origin and paints its background. Unlike Place, there is no anchor
		/// check, so every non-null slot is handled.
		/// </summary>
		private void ApplyGridPositions(Vector origin, Direction offset)
		{
			TableContent a = (TableContent)Content2.Children3;
			TableLayoutState[] aas = new TableLayoutState[3] { Cells.Header, Cells, Cells.Footer };
			// First row index of header, body and footer in the table's row lists. Example: 2
			// header and 5 body rows give 0, 2 and 7; c + i indexes ColumnEntries and RowSpans.
			int[] sta = new int[3] { 0, a.HeaderRowCount, a.HeaderRowCount + a.BodyRowCount };
			for (int areaType = 0; areaType < aas.Length; ++areaType)
			{
				var area = aas[areaType];
				if (area == null)
					continue;
				int c = sta[areaType];
				for (int i = area.FirstRow; i < area.FirstRow + area.RowCount; ++i)
				{
					for (int j = 0; j < area.Columns; ++j)
					{
						CellItem<LayoutBox> cell = area[i, j];
						if (cell == null)
							continue;
						var rec = cell.Item.ComputeLocation(origin, offset, Edges);
						cell.Item.Origin = rec;

						// Transfrom for rotate
						int runRotate = -1;
						// A cell whose orientation differs from the table's is drawn under a
						// rotation about its origin; the saved state is restored on every path
						// below.
						Direction rotate = Direction.Create(cell.Item.Edges.Orientation - Edges.Orientation, cell.Item.Edges.Mode);
						if (rotate.Orientation != 0)
						{
							runRotate = Options.Renderer.Source.SaveState();
							AffineMatrix m = AffineMatrix.CreateRotation(-rotate.Orientation * Math.PI / 180, cell.Item.Origin.X, cell.Item.Origin.Y);
							Options.Renderer.Source.ConcatMatrix(m);
						}

						// The cell's own background wins, then ColumnEntries[c + i], RowSpans[c +
						// i], CellSlots[j] and GridSpanRows[j]; the first non-null one is painted.
						Border2 b = cell.Item.CreateXmlContent();
						if (b != null)
						{
							cell.Item.PaintBackground(rec, b);
							if (runRotate > -1)
								Options.Renderer.Source.RestoreTo(runRotate);
						}
						else
						{
							TableContent.ColumnEntry columnEntry = a.ColumnEntries[c + i];
							if (columnEntry != null)
							{
								b = columnEntry.CreateXmlContent(Options);
								if (b != null)
								{
									cell.Item.PaintBackground(rec, b);
									if (runRotate > -1)
										Options.Renderer.Source.RestoreTo(runRotate);
									continue;
								}
							}

							TableContent.RowSpan d = a.RowSpans[c + i];
							if (d != null)
							{
								b = d.CreateXmlContent(Options);
								if (b != null)
								{
									cell.Item.PaintBackground(rec, b);
									if (runRotate > -1)
										Options.Renderer.Source.RestoreTo(runRotate);
									continue;
								}
							}

							TableContent.CellSlot e = a.CellSlots[j];
							if (e != null)
							{
								b = e.CreateXmlContent(Options);
								if (b != null)
								{
									cell.Item.PaintBackground(rec, b);
									if (runRotate > -1)
										Options.Renderer.Source.RestoreTo(runRotate);
									continue;
								}
							}

							TableContent.GridSpanRow f = a.GridSpanRows[j];
							if (f != null)
							{
								b = f.CreateXmlContent(Options);
								if (b != null)
								{
									cell.Item.PaintBackground(rec, b);
									if (runRotate > -1)
										Options.Renderer.Source.RestoreTo(runRotate);
									continue;
								}
							}
							if (runRotate > -1)
								Options.Renderer.Source.RestoreTo(runRotate);
						}
					}
				}
			}
		}

		protected virtual void Draw(Vector origin, Direction offset)
		{
			// Paints the box's own background when one exists, then cell backgrounds for
			// Placeholder boxes.
			Border2 a = CreateXmlContent();
			if (a != null)
				PaintBackground(origin, a);
			if (Style.Type == Dalronia.Formatting.Layout.ContentKind.Placeholder)
				ApplyGridPositions(origin, offset);
		}
	}
}
