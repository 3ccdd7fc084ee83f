/*
 * Computes where content may be placed around floated areas, and keeps the shared state and
 * bookkeeping for laying out and paginating. LayoutState.CollectExclusions turns float items of
 * the break chain into an Exclusions set, with each range mapped into the target area's
 * coordinates. Exclusions.FitArea then shifts the cross position and cuts the available extent
 * into segments. Info holds document-wide counters and tables: an id sequence, named value tables,
 * and index groups whose open ranges are closed at a level.
 */
using AreaRegistry = Dalronia.Xml.NameTable;
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.IndexRanges;

namespace Dalronia.Xml.FO.Flow.Iterators {
	internal class Exclusions {
		public abstract class ExclusionItem {
			public abstract FlowBox Area {
				get;
			}

			public abstract Exclusions.ExclusionFlags Sides {
				get;
			}

			protected ExclusionItem() {
			}

			public class ExclusionArea : Exclusions.ExclusionItem {
				public override FlowBox Area {
					get { return area; }
				}
				public override Exclusions.ExclusionFlags Sides {
					get { return sides; }
				}

				private FlowBox area;
				private Exclusions.ExclusionFlags sides;

				public ExclusionArea(FlowBox area, Exclusions.ExclusionFlags sides) {
					this.area = area;
					this.sides = sides;
				}
			}
		}

		/// <summary>
		/// Start and End mark exclusions that cut the line's extent, and Left and Right mark ones
		/// that push the cross position; as FitArea's clear argument, only ClearEnd, ClearStart and
		/// ClearBoth act.
		/// </summary>
		[Flags]
		public enum ExclusionFlags : int {
			None = 0x0,
			Start = 0x1,
			End = 0x2,
			Left = 0x4,
			Right = 0x8,
			ClearEnd = End | Left | Right,
			ClearStart = Start | Left | Right,
			ClearSides = Left | Right,
			ClearBoth = Start | End | Left | Right
		}

		public System.Collections.ArrayList Items {
			get { return items; }
		}

		/// <summary>
		/// Returns the free segments of bounds at position for the given extent, moving position
		/// past exclusions it must clear. It returns null when an exclusion has no side flags, or
		/// when one with Left but not Right overlaps; narrowed is set only when splitting cuts
		/// segments.
		/// </summary>
		public LineArea.SegmentList FitArea(FlowBox bounds, ref double position, double extent, Exclusions.ExclusionFlags clear, out bool narrowed, bool split) {
			LineArea.SegmentList result = new LineArea.SegmentList();
			if(items == null) {
				result.Items.Add(new LineArea.SegmentList.Segment(null,bounds.Clone()));
				narrowed = false;
				return result;
			}
			foreach(ExclusionItem item in items) {
				if((item.Sides & (ExclusionFlags.Start | ExclusionFlags.End)) == ExclusionFlags.None) {
					if(item.Sides == ExclusionFlags.None) {
						narrowed = false;
						return null;
					}
					// Example: bounds.CrossStart 100, item CrossStart 40 and CrossEnd 70, position
					// 50, extent 20: 70 exceeds 100-40=60, so position becomes max(50,170)=170,
					// and without Right the fit fails with null.
					if(((item.Sides & ExclusionFlags.Left) != ExclusionFlags.None) && position+extent > bounds.CrossStart-item.Area.CrossStart) {
						position = System.Math.Max(position,bounds.CrossStart+item.Area.CrossEnd);
						if(((item.Sides & ExclusionFlags.Right) == ExclusionFlags.None)) {
							narrowed = false;
							return null;
						}
					}
					if(((item.Sides & ExclusionFlags.Right) != ExclusionFlags.None) && position > bounds.CrossStart-item.Area.CrossStart) {
						position = System.Math.Max(position,bounds.CrossStart+item.Area.CrossEnd);
					}
				}
				// Any clear value other than these three, including None and ClearSides, moves
				// nothing here.
				bool clears = false;
				switch(clear) {
					case ExclusionFlags.ClearEnd:
						clears = (item.Sides & ExclusionFlags.End) != ExclusionFlags.None;
						break;
					case ExclusionFlags.ClearStart:
						clears = (item.Sides & ExclusionFlags.Start) != ExclusionFlags.None;
						break;
					case ExclusionFlags.ClearBoth:
						clears = (item.Sides & (ExclusionFlags.Start | ExclusionFlags.End)) != ExclusionFlags.None;
						break;
				}
				if(clears)
					position = System.Math.Max(position,bounds.CrossStart+item.Area.CrossEnd);
				
			}
			// Splitting starts from one full segment, which the exclusions below trim, drop or
			// divide; without split this single segment is the result.
			result.Items.Add(new LineArea.SegmentList.Segment(null,bounds.Clone()));
			narrowed = false;
			if(split) {
				foreach(ExclusionItem exclusion in items) {
					// An exclusion applies only if, for each of its Left and Right flags, it
					// overlaps position to position+extent; one with neither Start nor End falls
					// through the switch.
					if(((exclusion.Sides & (ExclusionFlags.Left)) == ExclusionFlags.None || bounds.CrossStart-exclusion.Area.CrossStart < position+extent)) {
						if(((exclusion.Sides & (ExclusionFlags.Right)) == ExclusionFlags.None || position < bounds.CrossStart+exclusion.Area.CrossEnd)) {
							switch(exclusion.Sides & (ExclusionFlags.Start | ExclusionFlags.End)) {
								case ExclusionFlags.Start:
									// Segments starting at or before the exclusion's start are
									// dropped, and the rest have their end clamped to the negated
									// start; i-- after RemoveAt keeps the index on the next
									// segment.
									for(int i = 0; i < result.Items.Count; ++i) {
										LineArea.SegmentList.Segment segment = result.Items[i] as LineArea.SegmentList.Segment;
										if(segment.Extent.Start <= exclusion.Area.Start) {
											result.Items.RemoveAt(i--);
										} else {
											segment.Extent.End = Math.Min(segment.Extent.End,-exclusion.Area.Start);
										}
									}
									narrowed = true;
									break;
								case ExclusionFlags.End:
									for(int i = 0; i < result.Items.Count; ++i) {
										LineArea.SegmentList.Segment segment = result.Items[i] as LineArea.SegmentList.Segment;
										if(segment.Extent.End <= exclusion.Area.End) {
											result.Items.RemoveAt(i--);
										} else {
											segment.Extent.Start = Math.Min(segment.Extent.Start,-exclusion.Area.End);
										}
									}
									narrowed = true;
									break;
								// With both flags a segment is dropped, trimmed on one side, or
								// cut in two when it reaches past both sides; the new piece is
								// inserted after it, and i is advanced first so the piece is
								// skipped.
								case ExclusionFlags.Start | ExclusionFlags.End:
									for(int i = 0; i < result.Items.Count; ++i) {
										LineArea.SegmentList.Segment segment = result.Items[i] as LineArea.SegmentList.Segment;
										if(segment.Extent.End <= exclusion.Area.End) {
											if(segment.Extent.Start <= exclusion.Area.Start) {
												result.Items.RemoveAt(i--);
											} else {
												segment.Extent.End = Math.Min(segment.Extent.End,-exclusion.Area.Start);												
											}
										} else if(segment.Extent.Start <= exclusion.Area.Start) {
											segment.Extent.Start = Math.Min(segment.Extent.Start,-exclusion.Area.End);
										} else {
											LineArea.SegmentList.Segment rest = new LineArea.SegmentList.Segment(null,segment.Extent.Clone());
											segment.Extent.End = Math.Min(segment.Extent.End,-exclusion.Area.Start);
											rest.Extent.Start = Math.Min(rest.Extent.Start,-exclusion.Area.End);
											++i;
											result.Items.Insert(i,rest);
										}
									}
									narrowed = true;
									break;
							}
						}
					}
				}
			}
			return result;
		}

		private ArrayList items = new ArrayList();
	}

	/// <summary>
	/// Per-layout state passed through the iterators; the renderer-backed properties are read live.
	/// </summary>
	internal class LayoutState {
		private FoDocumentRenderer renderer;
		public LayoutState(FoDocumentRenderer renderer) {
			this.renderer = renderer;
		}
		public Dalronia.Drawing.FontProvider Resources {
			get { return renderer.Resources; }
		}
		public FoOptions Culture {
			get { return renderer.Config; }
		}
		public ProgressTracker Settings {
			get { return renderer.Progress; }
		}
		public FlowBox Leading;
		public FlowBox Trailing;
		public Dalronia.Unicode.TextShaper Breaker;

		/// <summary>
		/// Shallow copy: Exclusions, Floats, the space specifiers and Breaker stay shared, and only
		/// Leading and Trailing get their own copies, so both must be non-null.
		/// </summary>
		public LayoutState Clone() {
			LayoutState result = this.MemberwiseClone() as LayoutState;
			result.Leading = this.Leading.Clone();
			result.Trailing = this.Trailing.Clone();
			result.IsPending = false;
			return result;
		}

		public bool HasOverflow;
		public bool IsSplitting;

		public bool IsLocked = false;

		public Exclusions Exclusions;

		/// <summary>
		/// Builds a fresh set from the float items whose Type is 3 and that are BoxItem instances,
		/// using box.Rule as the sides; a float whose context is neither area nor one of its
		/// ancestors is left out.
		/// </summary>
		public Exclusions CollectExclusions(AlignmentContext area) {
			Exclusions result = new Exclusions();
			if (Floats != null && Floats.Items != null) {
				foreach (Dalronia.Xml.FO.Layout.Markers.LayoutItem item in Floats.Items) {
					if (item.Type == 3) {
						Dalronia.Xml.FO.Layout.Markers.BoxItem box = item as Dalronia.Xml.FO.Layout.Markers.BoxItem;
						if (box != null) {
							FlowBox range = box.Range;
							AlignmentContext current = area;
							Stack path = new Stack();
							// The stack lets the conversion run from just inside the float's
							// context down to area, one ToInner per level; when area is the
							// context, the range is used unchanged.
							while (current != null && !object.ReferenceEquals(current, box.Context)) {
								path.Push(current);
								current = current.Parent;
							}
							if (current != null) {
								while (path.Count > 0) {
									current = path.Pop() as AlignmentContext;
									range = current.ToInner(range);
								}
								result.Items.Add(new Exclusions.ExclusionItem.ExclusionArea(range, box.Rule));
							}
						}
					}
				}
			}
			return result;
		}


		public SpaceSpecifier Initial;
		public SpaceSpecifier Working;
		public SpaceSpecifier Final;
		public BreakChain Floats;
		public SpaceSpecifier Current;
		public FoDocumentRenderer State {
			get { return renderer; }
		}
		public Dalronia.Core.FloatBounds Run;
		public bool IsPending = false;
	}

	internal class BreakFlag {
		protected BreakFlag(bool enabled, FormatResultType type) {
			resultType = type;
			this.enabled = enabled;
		}
		public static BreakFlag Create(bool enabled, FormatResultType type) {
			return new BreakFlag(enabled,type);
		}

		private bool enabled;
		public virtual bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}

		private FormatResultType resultType;
		public FormatResultType Type {
			get { return resultType; }
			set { resultType = value; }
		}

		public virtual bool IsClearing {
			// True when the type has any bit of FormatResultType.BreakMask.
			get { return !((FormatResultType.BreakMask & resultType) == 0); }
		}
	}

	internal class LevelTable : SortedList {
		public LengthSpec this[int level] {
			get {
				// A read of a missing level inserts a zero LengthSpec, so reading also grows the
				// table.
				if (!this.ContainsKey(level))
					this.Add(level,new LengthSpec(0.0));
				return (LengthSpec)base[level];
			}
			set {
				base[level] = value;
			}
		}
	}

	internal class Info {
		public const int PhaseOne = 1;
		public const int PhaseTwo = 2;
		public const int PhaseThree = 3;
		public const int PhaseFour = 4;

		private int lastId;

		/// <summary>
		/// A missing name or key reads as null, and the inner table for a name is created on first
		/// write.
		/// </summary>
		public object this[string name, int key] {
			get {
				Hashtable table = values[name] as Hashtable;
				if (table != null)
					return table[key];
				return null;
			}
			set {
				Hashtable table = values[name] as Hashtable;
				if (table == null) {
					table = new Hashtable();
					values[name] = table;
				}
				table[key] = value;
			}
		}

		/// <summary>
		/// Pre-increment: the first id is 1.
		/// </summary>
		public int NextId() {
			lastId++;
			return lastId;
		}

		public IndexGroup this[string groupName] {
			get {
				IndexGroup group = groups[groupName] as IndexGroup;
				if (group == null) {
					group = new IndexGroup();
					groups[groupName] = group;
				}
				return group;
			}
		}

		/// <summary>
		/// Gives every range still open by name, in every group, an end Index at level with a new
		/// id. Add removes the name from byName, so the loop runs over a copy and never changes the
		/// dictionary it enumerates.
		/// </summary>
		public void Close(int level, FoElement element, string name) {
			foreach (string groupName in groups.Keys) {
				IndexGroup group = groups[groupName] as IndexGroup;
				IDictionary open = new Hashtable(group.byName);
				foreach (string key in open.Keys) {
					Index start = (Index)group.byName[key];
					Index end = new Index();
					end.Text = "";
					end.Parent = null;
					end.Level = level;
					end.Id = NextId();
					end.Element = element;
					group.Add(start, end, key);
				}
			}
		}

		private Hashtable values = new Hashtable();
		private IDictionary groups = new Hashtable();

		private static AreaRegistry registry = new AreaRegistry();

		public struct Index {
			public int Level;
			public FoElement Element;
			public string Text;
			public FoElement Parent;
			public int Id;

			/// <summary>
			/// Level is the current absolute page number, Element the current page's element, and
			/// Id a new id from the page info; Text is the index-class value or empty.
			/// </summary>
			public Index(LayoutState state, FoElement element) {
				Level = state.State.AbsolutePageNumber;
				Element = ((AlignmentContext)state.State.CurrentPage).Element;
				Id = state.State.PageInfo.NextId();
				if (element != null) {
					KeywordAttribute attribute = element[XslFoSchema.IndexClassAttribute] as KeywordAttribute;
					if (attribute != null) {
						Text = attribute.Value;
					} else {
						Text = "";
					}
					// Only the first id is recorded; an element already numbered keeps its number.
					if (element.Get(XslFoSchema.NumberInDocumentAttribute) == null) {
						element.SetValue(XslFoSchema.NumberInDocumentAttribute, Id);
					}
				} else {
					Text = "";
				}
				Parent = null;
			}

			public string GetString(LayoutState state) {
				return state.State.GetPageNumberString(Level);
			}
		}

		/// <summary>
		/// OpenAt and CloseAt hold -1 until set, and Origin keeps the node given at construction.
		/// </summary>
		public class IndexRange {
			public Index Start;
			public Index End;
			public object Node;
			public object Origin;
			public bool Closed;
			public int OpenAt;
			public int CloseAt;

			public IndexRange(Index start, Index end, object node) {
				Start = start;
				End = end;
				Node = node;
				Origin = node;
				OpenAt = CloseAt = -1;
				Closed = false;
			}

			public bool SameLevel() {
				return Start.Level == End.Level;
			}

			public IndexRange Clone() {
				return (IndexRange)MemberwiseClone();
			}
		}

		public class IndexGroup {
			public IDictionary Lookup;

			/// <summary>
			/// Cloned ranges let callers change them without affecting the group.
			/// </summary>
			public ArrayList CopyRanges() {
				ArrayList result = new ArrayList();
				foreach (IndexRange range in ranges) {
					result.Add(range.Clone());
				}
				return result;
			}

			/// <summary>
			/// Adding a range closes its name by removing it from byName, as the element overload
			/// does with byElement.
			/// </summary>
			public void Add(Index start, Index end, string name) {
				ranges.Add(new IndexRange(start, end, name));
				byName.Remove(name);
			}

			public void Add(Index start, Index end, FoElement element) {
				ranges.Add(new IndexRange(start, end, element));
				byElement.Remove(element);
			}

			private ArrayList ranges = new ArrayList();
			public IDictionary byName = new Hashtable();
			public IDictionary byElement = new Hashtable();
		}
	}
}
