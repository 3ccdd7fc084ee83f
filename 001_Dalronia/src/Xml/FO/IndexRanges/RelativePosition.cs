/*
 * Lays out and renders a floating area at a position measured from an anchor area. The nested
 * Position iterator builds a RelativePosition by walking up from the current area either to the
 * nearest relative container or to the enclosing page, and that container becomes the anchor.
 * Format finds the enclosing line area, or a reference area, and maps its bounds up to the anchor
 * to get floatOffset. It then applies clearance and intrusion, builds the leading and trailing
 * spans, formats the content into a new BreakChain and shifts that chain into anchor coordinates.
 * UpdateAnchor, AdjustSpan, FloatArea, OnPaintPass and Process all read or change the same
 * floatOffset, blockDisplacement and anchorShift fields.
 */
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using IPropertySource = Dalronia.Xml.IContext;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.PropertyName;
	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Flow.Iterators;

	/// <summary>
	/// Represents fo:float area.
	/// </summary>
	internal class RelativePosition : FlowContainer {
		/// <summary>
		/// Side codes compared with the value resolved from the float attribute in the constructor;
		/// Alignment maps any code not listed here to ClearSides.
		/// </summary>
		private const int FloatToEnd = 1;
		private const int FloatToStart = 2;
		private const int FloatAcross = 7;
		/// <summary>
		/// Compared with attribute Type values: before/top in AdjustSpan and intrusion-displace in
		/// Format.
		/// </summary>
		private const int AutoKeyword = 1;
		private const int LineKeyword = 5;
		/// <summary>
		/// Default ref-parent type, which makes CreateBox stop at the nearest relative container;
		/// any other type makes it stop at a Page.
		/// </summary>
		private const int NearestContainer = 2;

		/// <summary>
		/// Area whose RelativeOffset is the base of every position this float computes.
		/// </summary>
		private IArea anchor;
		private int side;
		/// <summary>
		/// Set only by UpdateAnchor, and only when the updated area is the anchor; added in
		/// AdjustSpan and Process.
		/// </summary>
		private double anchorShift;
		private BreakChain layout;
		/// <summary>
		/// Block offset after clearance, stored at the end of Format; zero for floats across the
		/// full width.
		/// </summary>
		private double blockDisplacement;
		public Dalronia.Xml.FO.Layout.Markers.BoxItem template;
		/// <summary>
		/// Offset from the anchor's relative origin to the float's before/start corner; adding
		/// anchor.RelativeOffset back gives the mapped bounds corner.
		/// </summary>
		private Dalronia.Core.Offset floatOffset;
		/// <summary>
		/// Cleared only in Format, for a full-width float that has an explicit before inset.
		/// </summary>
		private bool positioned = true;

		/// <summary>
		/// Create <see cref="RelativePosition"/>
		/// </summary>
		public RelativePosition(IArea parentArea, IArea anchorArea, Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer documentRenderer) : base(parentArea, foElement, documentRenderer) {
			// Resolves the float side from the float attribute, the parent's block progression and
			// whether the page is odd.
			side = Dalronia.Xml.FO.Attributes.ConditionalityParser.ResolveConditionalityCode(foElement[XslFoSchema.FloatAttribute], parentArea.BlockProgression, documentRenderer.IsOddPage);
			anchor = anchorArea;
			borders = new Dalronia.Xml.FO.Borders.BoxEdges(writingMode);
			startLength = endLength = Dalronia.Core.FuzzyNumber.None;
		}

		/// <summary>
		/// Create copy of this <see cref="RelativePosition"/>
		/// </summary>
		protected override FlowContainer Clone() {
			// MemberwiseClone copies fields shallowly, so the copy then gets its own Offset built
			// from this one before later writes to floatOffset.Y.
			RelativePosition copy = MemberwiseClone() as RelativePosition;
			copy.floatOffset = new Dalronia.Core.Offset(floatOffset);
			return copy;
		}

		#region Properties
		/// <summary>
		/// Area reserved for floating content.
		/// </summary>
		public Dalronia.Xml.FO.Borders.FlowBox FloatArea {
			get {
				// Widens a copy of the final area on both sides by the combined offsets; with
				// floatOffset.X = 10 and anchor X = 5, Start drops by 15 and End rises by 15.
				Dalronia.Xml.FO.Borders.FlowBox box = offsets.FinalArea.Clone();
				box.Start -= floatOffset.X + anchor.RelativeOffset.X;
				box.End += floatOffset.X + anchor.RelativeOffset.X;
				box.CrossStart -= floatOffset.Y + anchor.RelativeOffset.Y + blockDisplacement;
				box.CrossEnd += floatOffset.Y + anchor.RelativeOffset.Y + blockDisplacement;
				return box;
			}
		}

		/// <summary>
		/// Get layout created by this float.
		/// </summary>
		public BreakChain Layout {
			get {
				return layout;
			}
		}
		
		/// <summary>
		/// Get/Set block containing this float.
		/// </summary>
		public IArea Anchor {
			get {
				return anchor;
			}
			set {
				anchor = value;
			}
		}

		/// <summary>
		/// Get side where this float is placed.
		/// </summary>
		public Exclusions.ExclusionFlags Alignment {
			get {
				switch (side) {
					case FloatToEnd:
						return Exclusions.ExclusionFlags.ClearEnd;
					case FloatToStart:
						return Exclusions.ExclusionFlags.ClearStart;
					case FloatAcross:
						return Exclusions.ExclusionFlags.ClearBoth;
					default:
						return Exclusions.ExclusionFlags.ClearSides;
				}
			}
		}
		#endregion

		#region Formatting
		/// <summary>
		/// Recomputes floatOffset the way Format does, but also adds clearValue to the line bottom;
		/// floatOffset changes only when a line area is found before any positioned area.
		/// </summary>
		public void UpdateAnchor(IArea area, double shift) {
			//find enclosing line area.
			IArea container = parent;
			// A positioned ancestor ends the search with null, so no line-based offset is
			// computed.
			while (container != null && !(container is LineArea)) {
				if (container.IsPositioned) {
					container = null;
				} else {
					container = container.Parent;
				}
			}			
			Dalronia.Xml.FO.Borders.FlowBox bounds = Dalronia.Xml.FO.Borders.FlowBox.Create(writingMode);
			if (container != null) {
				double d = element[XslFoSchema.MarginTopAttribute].ToLength((IPropertySource)tracker, double.NaN).GetPoints();
				if (!double.IsNaN(d)) {
					// Makes the bounds symmetric around the line bottom: a content end of 12,
					// clearValue 3 and margin 2 give CrossEnd 17 and CrossStart -17.
					bounds.CrossStart = - (bounds.CrossEnd = container.ContentArea.CrossEnd + clearValue + d);
				} else {
					bounds.CrossStart = - (bounds.CrossEnd = container.ContentArea.CrossEnd + clearValue);
				}
				bounds.Start = - (bounds.End = 0.0);
				// ToOuter re-expresses the bounds in each parent's coordinates; the walk ends only
				// when it reaches the anchor, so the anchor must be an ancestor of the line area.
				for (; container != anchor; container = container.Parent) {
					bounds = container.ToOuter(bounds);
				}
				floatOffset = new Dalronia.Core.Offset(-anchor.RelativeOffset.X - bounds.Start, -anchor.RelativeOffset.Y - bounds.CrossStart);
			}
			// Only a shift reported for the anchor itself is stored.
			if (anchor == area) {
				anchorShift = shift;
			}			
		}

		/// <summary>
		/// Grows the anchor's before and after space so it covers the float's edges relative to the
		/// anchor, and only when both before and top are auto; Math.Max means the values never
		/// shrink.
		/// </summary>
		public void AdjustSpan(IArea area, ref double before, ref double after) {
			if (area == anchor && element[XslFoSchema.Before].Type == AutoKeyword && element[XslFoSchema.Top].Type == AutoKeyword) {
				before = System.Math.Max(before, offsets.BeforeEdge - anchorShift - blockDisplacement - anchor.RelativeOffset.Y - floatOffset.Y);
				after = System.Math.Max(after, offsets.AfterEdge + anchorShift + blockDisplacement + anchor.RelativeOffset.Y + floatOffset.Y);
			}
		}
		#endregion

		#region Areas
		/// <summary>
		/// Breakable floats get their layout item from the element; others use the base cursor.
		/// </summary>
		public override ContentCursor CreateCursor(LayoutState state, ContentCursor cursor) {
			if (CanBreak) {
				return element.CreateLayoutItem(state, cursor);
			} else {
				return base.CreateCursor(state, cursor);
			}
		}

		/// <summary>
		/// Get area behavior.
		/// </summary>
		public override IAreaBehavior Behavior {
			get {
				return BreakKind.Forced;
			}
		}

		/// <summary>
		/// Get area kind.
		/// </summary>
		public override AreaKind Display {
			get {
				return AreaClasses.SideFloat;
			}			
		}

		/// <summary>
		/// true unless a full-width float was placed at an explicit before offset.
		/// </summary>
		public bool IsPositioned {
			get {				
				return positioned;
			}
		}

		/// <summary>
		/// Render the float at its resolved position.
		/// </summary>
		public override void Process(Dalronia.Xml.FO.Core.Formatting.Backgrounds.AreaRenderer renderer, Dalronia.Core.Point2D origin) {								
			// Anchor position plus floatOffset in the anchor's block progression, plus
			// blockDisplacement and anchorShift along its end vector; the element's
			// position-offset properties are applied afterwards.
			Dalronia.Core.Point2D position = anchor.RelativeOffset.Position + floatOffset * anchor.BlockProgression + (blockDisplacement + anchorShift) * anchor.BlockProgression.EndVector;
			LayoutHelper.ApplyPositionOffset(ref position, element, this);
			renderer.Render(this, position);
		}
		
		/// <summary>
		/// Get rectangle created from the offset properties of the float.
		/// </summary>
		private Dalronia.Xml.FO.Borders.FlowBox ResolveInsets() {
			// Insets use the anchor's block progression; left/right resolve against the flow width
			// and top/bottom against its height.
			Dalronia.Xml.FO.Borders.FlowBox insets = Dalronia.Xml.FO.Borders.FlowBox.Create(anchor.BlockProgression);
			insets.Left = element[XslFoSchema.Left].ToLength((IPropertySource)tracker, anchor.FlowRange.Width).GetPoints();
			insets.Right = element[XslFoSchema.Right].ToLength((IPropertySource)tracker, anchor.FlowRange.Width).GetPoints();
			insets.Top = element[XslFoSchema.Top].ToLength((IPropertySource)tracker, anchor.FlowRange.Height).GetPoints();
			insets.Bottom = element[XslFoSchema.Bottom].ToLength((IPropertySource)tracker, anchor.FlowRange.Height).GetPoints();
			// The start, end, before and after properties are read only for sides that the
			// absolute properties left as NaN.
			if (double.IsNaN(insets.Start)) {
				insets.Start = element[XslFoSchema.Start].ToLength((IPropertySource)tracker, anchor.FlowRange.MainExtent).GetPoints();
			}
			if (double.IsNaN(insets.End)) {
				insets.End = element[XslFoSchema.End].ToLength((IPropertySource)tracker, anchor.FlowRange.MainExtent).GetPoints();
			}
			if (double.IsNaN(insets.CrossStart)) {
				insets.CrossStart = element[XslFoSchema.Before].ToLength((IPropertySource)tracker, anchor.FlowRange.CrossExtent).GetPoints();
			}
			if (double.IsNaN(insets.CrossEnd)) {
				insets.CrossEnd = element[XslFoSchema.After].ToLength((IPropertySource)tracker, anchor.FlowRange.CrossExtent).GetPoints();
			}
			return insets;
		}

		/// <summary>
		/// Format content of the float.
		/// </summary>
		public BreakFlag Format(LayoutState state, ContentCursor cursor, Dalronia.Xml.FO.Layout.Markers.ItemList items) {
			// The content box starts as a copy of the anchor's flow range; only its cross start
			// and main sides are changed below.
			Dalronia.Xml.FO.Borders.FlowBox box = anchor.FlowRange.Clone();						

			//
			//Create area to save content for block floater.
			//			
			IArea container = parent;
			// Same search as in UpdateAnchor; this bounds calculation leaves out clearValue.
			while (container != null && !(container is LineArea)) {
				if (container.IsPositioned) {
					container = null;
				} else {
					container = container.Parent;
				}
			}
			Dalronia.Xml.FO.Borders.FlowBox bounds = Dalronia.Xml.FO.Borders.FlowBox.Create(writingMode);
			if (container != null) {				
				double d = element[XslFoSchema.MarginTopAttribute].ToLength((IPropertySource)tracker, double.NaN).GetPoints();
				if (!double.IsNaN(d)) {
					bounds.CrossStart = - (bounds.CrossEnd = container.ContentArea.CrossEnd + d);
				} else {
					bounds.CrossStart = - (bounds.CrossEnd = container.ContentArea.CrossEnd);
				}				
				bounds.Start = - (bounds.End = 0.0);
				for (; container != anchor; container = container.Parent) {
					bounds = container.ToOuter(bounds);
				}					
			} else {				
				IArea reference;
				// With no line area, the reference is the parent when it is the anchor and the
				// grandparent otherwise.
				if (anchor == parent) {					
					reference = parent;
				} else {
					reference = parent.Parent;
				}	
				double d = element[XslFoSchema.MarginTopAttribute].ToLength((IPropertySource)tracker, double.NaN).GetPoints();
				if (!double.IsNaN(d)) {
					// Signs are reversed compared with the line branch: CrossStart 100, Add 4,
					// Minimum 6 and margin 2 give CrossStart 88 and CrossEnd -88.
					bounds.CrossEnd = - (bounds.CrossStart = reference.FlowRange.CrossStart - state.Current.Add - state.Current.Value.Minimum - d);
				} else {
					bounds.CrossEnd = - (bounds.CrossStart = reference.FlowRange.CrossStart - state.Current.Add - state.Current.Value.Minimum);
				}
				bounds.Start = - (bounds.End = 0.0);
				for (; reference != anchor; reference = reference.Parent) {
					bounds = reference.ToOuter(bounds);
				}					
			}
			// Same formula as UpdateAnchor, so both methods give the same offset convention.
			floatOffset = new Dalronia.Core.Offset(-anchor.RelativeOffset.X - bounds.Start, -anchor.RelativeOffset.Y - bounds.CrossStart);

			//			
			//Area reserved for floater
			//
			Dalronia.Xml.FO.Borders.FlowBox reserved = ResolveInsets();
			
			//
			//Create starting position for content			
			//
			box.CrossStart = bounds.CrossStart;

			//Create and set layout.
			if (state == null) {
				// Without a caller state, a fresh one is built whose float chain is seeded with
				// the given items.
				state = new LayoutState(tracker.Context);
				state.Floats = new BreakChain.MultiWidthChain(double.NaN);
				state.Floats.Items.AddRange(items, false);				
			}
			// Saved so that blockOffset can be rebuilt from it plus clearValue or plus the trial
			// shift.
			double previousOffset = blockOffset;
			double shift = 0.0;			
			int clear = Dalronia.Xml.FO.Attributes.SideAttribute.ResolveKind(element[XslFoSchema.Clear], writingMode, state.State.IsOddPage);			
			int intrusion = element[XslFoSchema.IntrusionDisplaceAttribute].Type;
			// First break lookup at shift 0; clear was resolved with the page parity.
			LineArea.SegmentList segments = LayoutHelper.ResolveBreakPosition(this, state, 0, box, clear);									
			blockOffset = previousOffset + clearValue;
			// For line or auto intrusion, the offset moves down one minimum line height at a time
			// until a lookup returns segments. With a line height of 12 and two empty tries, shift
			// is 24 and clearValue grows by 24.
			if (intrusion == LineKeyword || intrusion == AutoKeyword) {
				while (segments.Items.Count == 0) {
					shift += tracker.LineHeight.Minimum;
					this.blockOffset = previousOffset + shift;
					segments = LayoutHelper.ResolveBreakPosition(this, state, 0 + shift, box, clear);							
				}
				clearValue += shift;
				blockOffset = previousOffset + clearValue;
				// box.Start and box.End are each limited with Math.Min against the first segment's
				// start and the last segment's end.
				box.Start = System.Math.Min(box.Start, segments[0].Extent.Start);
				box.End = System.Math.Min(box.End, segments[segments.Items.Count - 1].Extent.End);
			}

			// Now includes clearance; it becomes blockDisplacement unless the float spans the full
			// width.
			previousOffset = blockOffset;
			//
			//Calculate floater position
			//				
			Dalronia.Xml.FO.Borders.FlowBox span = box.Clone();
			// A full-width float takes the anchor's whole main range less any resolved start/end
			// insets. An explicit before inset pins it to the anchor top, clears positioned and
			// recomputes floatOffset.Y. Block offsets are zeroed, so blockDisplacement ends at 0.
			if (side == FloatAcross) {
				box.Start = anchor.FlowRange.Start;
				box.End = anchor.FlowRange.End;
				if (!double.IsNaN(reserved.MainExtent)) {
					box.Start -= reserved.Start;
					box.End -= reserved.End;
				}
				box.CrossStart -= blockOffset;
				if (!double.IsNaN(reserved.CrossStart)) {					
					positioned = false;
					double margin = element[XslFoSchema.MarginTopAttribute].ToLength((IPropertySource)tracker, double.NaN).GetPoints();
					if (!double.IsNaN(margin)) {
						box.CrossStart = anchor.FlowRange.CrossStart - reserved.CrossStart - margin;
					} else {
						box.CrossStart = anchor.FlowRange.CrossStart - reserved.CrossStart;
					}					
					floatOffset.Y = -anchor.RelativeOffset.Y - box.CrossStart;
				}
				state.Leading = box.Clone();
				state.Trailing = box.Clone();
				blockOffset = previousOffset = 0.0;				
			} else {
				// Side floats collapse the span by its main extent at the end edge (end floats) or
				// the start edge (all other sides), then Width measures content inside the
				// expandable span.
				if (side == FloatToEnd) {
					span.End -= span.MainExtent;
				} else {
					span.Start -= span.MainExtent;
				}
				box.CrossStart -= blockOffset;
				state.Leading = state.Trailing = new Dalronia.Xml.FO.Borders.ExpandableSpan(box.Clone(), span);								
				Width(state, cursor.Clone(null), true);
			}			

			// After arranging from the leading span, the space state is reset and a new chain is
			// created as this float's layout, seeded with an entry whose destination is this
			// float.
			offsets.Arrange(state.Leading.Clone(), this);
			state.Current = new SpaceSpecifier();
			state.Run = new Dalronia.Core.FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			state.Initial = state.Working = state.Final = new SpaceSpecifier();
			layout = state.Floats = new BreakChain.MultiWidthChain(double.NaN);
			state.Floats.Add(new Dalronia.Core.FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity), null, this);

			state.IsPending = true;
			// Content is formatted into the new chain, then Layout resolves the last entry's
			// constraint and length.
			BreakFlag result = Format(state, cursor);
			Layout(new SpaceSpecifier(0.0, false, Dalronia.Core.FuzzyNumber.None), ref layout.Last.Constraint, true, ref layout.Last.ResolvedLength, false, state);

			// Closes the chain: a new closing entry is added if the last entry still leads into
			// this float; otherwise the last entry's source is set.
			if (state.Floats.Last.Destination == this) {
				state.Floats.Add(new Dalronia.Core.FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity), this, null);
			} else {
				state.Floats.Last.Source = this;
			}

			//
			//Convert to anchor coordinates.
			//
			double y = offsets.BeforeEdge - box.CrossStart;
			// Shifts every entry by y = BeforeEdge - box.CrossStart into anchor coordinates;
			// BeforeEdge 5 and CrossStart -20 give y = 25.
			foreach (LayoutItem item in layout.Children) {
				item.ResolvedLength += y;
				item.MaximumLength += y;
			}
			layout.Last.ResolvedLength += y;
			layout.Last.MaximumLength += y;
			
			blockDisplacement = previousOffset;
			return result;
		}

		/// <summary>
		/// Merges the before or after spacing of this float with its first or last block child and
		/// moves offsets and children to match.
		/// </summary>
		public override void OnPaintPass(SpaceSpecifier space, bool before, bool propagate) {
			Dalronia.Core.Orientation orientation = Dalronia.Core.Orientation.Rotate(writingMode, ChildCount);
			// Returns at once when the rotated orientation and the parent's block progression lie
			// on different axes.
			if (orientation.IsVertical ^ parent.BlockProgression.IsVertical) {//if not same writing mode direction return.                
				return;
			}
			if (orientation != parent.BlockProgression) {
				// Same axis but a different orientation: when propagate is set, the opposite edge
				// is handled once, with propagate off so the call does not repeat.
				if (propagate) {
					OnPaintPass(new SpaceSpecifier(), !before, false);
				}
			}
			space = new SpaceSpecifier(space);

			// == binds tighter than ^, so keep is !CanStretch when exactly one of "same
			// orientation" and before holds, and !CanBreak otherwise.
			bool keep = orientation == parent.BlockProgression ^ before ? !CanStretch : !CanBreak;

			Dalronia.Core.SideKind edge = before ? startSide : endSide;
			Dalronia.Core.SideKind oppositeEdge = edge;
			if (parent.BlockProgression != orientation) {
				// XOR with 1 swaps side kind values in pairs (0↔1, 2↔3) when orientations differ.
				oppositeEdge = (Dalronia.Core.SideKind)((byte)1 ^ (byte)edge);
			}
			Dalronia.Xml.FO.Borders.BorderSpecification border = offsets.ResolvedLengths[edge];
			Dalronia.Xml.FO.Borders.Spacing spacing = offsets.ResolvedSpacing[edge];
			
			// Combine updates spacing and border by reference; both are written back below.
			space.Add -= space.Combine(ref spacing, ref border, before ? startLength : endLength, keep);

			offsets.ResolvedLengths[edge] = border;
			offsets.ResolvedSpacing[edge] = spacing;

			bool breaks = AcceptsBreak(border, spacing);

			// With the same orientation, before scans from the first child; a different
			// orientation reverses the direction.
			bool forward = before ^ !(orientation == parent.BlockProgression);
			bool expand = keep;

			int i = forward ? 0 : (children.Count - 1);

			while (forward ? i < children.Count : i > -1) {
				AreaBase child = children[i] as AreaBase;
				if (child != null && child.Behavior.IsBlock) {
					child.ApplySpace(space, forward);

					// A child that absorbs the space passes its edge spaces back and is marked
					// dirty; the scan then goes on to the next block child.
					if (child.Adjust(space.IsConditional, space.Value, forward)) {
						space.MergeLengths(new Dalronia.Core.FuzzyNumber[] { child.Edges[startSide].Space, child.Edges[endSide].Space });
						child.IsDirty = true;

						expand = true;
					} else {
						if (breaks) {
							borders[edge] = Dalronia.Xml.FO.Borders.Dimension.Create(Dalronia.Core.FuzzyNumber.Combine(child.Edges[oppositeEdge].Space, before ? startLength : endLength, space.IsConditional));
							child.Edges[oppositeEdge] = Dalronia.Xml.FO.Borders.Dimension.None;
						}

						if (forward) {
							// Gap between the child's offset and its start content side less its
							// minimum space; it is moved into floatOffset.Y and removed from the
							// end offset, and every block child moves back by it.
							double len = child.Offset - child.ContentArea[startSide] - child.Edges[startSide].Space.Minimum;
							this.floatOffset.Y += len;
							offsets[endSide] -= len;
							if (parent.BlockProgression == orientation) {
								Offset += len;
							}
							foreach (IArea area in children) {
								child = area as AreaBase;
								if (child != null && child.Behavior.IsBlock) {
									child.Offset -= len;
								}
							}
						} else {
							// Scanning backward sets the end offset from the child's end edge
							// relative to the start offset.
							double len = child.Offset + child.ContentArea[endSide] + child.Edges[endSide].Space.Minimum;
							offsets[endSide] = len - offsets[startSide];
						}
						expand = false;
						break;
					}
				}
				i += forward ? 1 : -1;
			}

			// Reached only when every scanned block child adjusted, or when none was a block: the
			// outer extent at the start side is taken from the children or the offsets.
			if (expand) { //expand to siblings
				double len = offsets.OuterArea.GetExtent(startSide);
				if (forward) {
					foreach (IArea area in children) {
						AreaBase child = area as AreaBase;
						if (child != null && child.Behavior.IsBlock) {
							child.Offset -= len;
						}
					}
					offsets[startSide] -= len;
				} else {
					offsets[endSide] -= len;
				}
			}

			offsets.Arrange(offsets.OuterArea, this);
		}

		public override bool IsFloating {
			get {
				return true;
			}
		}
		#endregion
		
		#region Inner Classes
		/// <summary>
		/// Represents fo:float position.
		/// </summary>
		public class Position : ContentIterator {
			public Position(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement) : base(foElement) { }            

			/// <summary>
			/// Walks up from the given area to the container chosen by the ref-parent type; returns
			/// null when the container found has no RelativeOffset.
			/// </summary>
			public override IArea CreateBox(IArea area, LayoutState state) {
				IArea container = area;

				int reference = NearestContainer;

				FoAttribute attribute = ContentElement.Attributes[XslFoSchema.RefParentAttribute];
				if (attribute != null) {
					reference = attribute.Type;
				}
				if (reference == NearestContainer) {
					while (container != null) {
						if (container.IsRelative) {
							break;
						}
						container = container.Parent;
					}
				} else {
					while (container != null) {
						if (container is Dalronia.Xml.FO.Layout.Columns.Page) {
							break;
						}
						container = container.Parent;
					}
				}
				if (container.RelativeOffset != null) {
					return new RelativePosition(area, container, ContentElement, state.State);					
				}
				return null;
			}

			/// <summary>
			/// Create copy of this <see cref="Position"/>
			/// </summary>
			public override ContentCursor Clone(ContentCursor cursor) {
				// The copy gets the same element and child index and a child iterator cloned with
				// the copy as its parent.
				Position copy = new Position(ContentElement);
				copy.ChildIndex = ChildIndex;
				if (ChildIterator != null) {
					copy.ChildIterator = ChildIterator.Clone(copy);
				}				
				return copy;
			}
		}
		#endregion		
	}
}
