/*
 * Placement works out, for one layout area, a chain of nested boxes (outer, border, padded and
 * final) from the box handed to Arrange, and lets callers read or move that area's edges. The
 * Create overloads choose between two variants. SimplePlacement is used when there is no spacing
 * and there are no lengths, the area is not relative, and it has a parent with the same block
 * progression; in that case all four boxes are the one arranged box. Every other case gets
 * SpacedPlacement, which derives each inner box by adding spacing widths and then length values to
 * the edges of the box outside it. Its edge setters move the outer box and shift each distinct
 * inner box by the same amount. Arrange must run before any edge or area property is read, because
 * until then the boxes are null.
 */
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;

using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Flow.Iterators {

	internal abstract class Placement : ICloneable {

        public abstract Placement Clone();

        /// <summary>
        /// By default the resolved values are the plain Spacing, Lengths and OuterArea.
        /// SpacedPlacement overrides them with copies captured on its first Arrange.
        /// </summary>
        public virtual SideSet ResolvedSpacing {
            get {
                return Spacing;
            }
        }

        public virtual BoxSpacing ResolvedLengths {
            get {
                return Lengths;
            }
        }

        public virtual FlowBox ResolvedOuterArea {
            get {
                return OuterArea;
            }
        }

        /// <summary>
        /// Both methods take the caller's box as the new outer area and rebuild every box derived
        /// from it. They differ only in how the final area is formed.
        /// </summary>
        public abstract void Arrange(FlowBox box, IArea area);
        public abstract void ArrangeReversed(FlowBox box, IArea area);

        public abstract double BeforeEdge {
            get;
            set;
        }

        public abstract double AfterEdge {
            get;
            set;
        }

        public abstract double Start {
            get;
            set;
        }

        public abstract double End {
            get;
            set;
        }

		/// <summary>
		/// The indexer maps a side to one of the four edge properties: Backward reads or writes
		/// BeforeEdge, AfterEdge reads or writes AfterEdge, and Start and End map to themselves.
		/// </summary>
		public double this [Dalronia.Core.SideKind side] {
			get {
				switch (side) {
				case Dalronia.Core.SideKind.Backward:
					return BeforeEdge;
				case Dalronia.Core.SideKind.AfterEdge:
					return AfterEdge;
				case Dalronia.Core.SideKind.Start:
					return Start;
				case Dalronia.Core.SideKind.End:
					return End;
				}
				// Any side without a case reads as NaN, so callers that do arithmetic on the
				// result get NaN rather than an exception.
				return Double.NaN;
			}
			set {
				// For a side without a case, the setter does nothing.
				switch (side) {
				case Dalronia.Core.SideKind.Backward:
					BeforeEdge = value;
					break;
				case Dalronia.Core.SideKind.AfterEdge:
					AfterEdge = value;
					break;
				case Dalronia.Core.SideKind.Start:
					Start = value;
					break;
				case Dalronia.Core.SideKind.End:
					End = value;
					break;
				}
			}
		}

        /// <summary>
        /// The four areas are nested from the outside in. When a layer has nothing to add, its
        /// property returns the same instance as the layer outside it.
        /// </summary>
        public abstract FlowBox OuterArea {
            get;
        }

        public abstract FlowBox BorderArea {
            get;
        }

        public abstract FlowBox PaddedArea {
            get;
        }

        public abstract FlowBox FinalArea {
            get;
        }

        public abstract SideSet Spacing {
            get;
        }

        /// <summary>
        /// Only SpacedPlacement stores a value written here. SimplePlacement discards it.
        /// </summary>
        public abstract BoxSpacing Lengths {
            get;
            set;
        }
    
        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so copies made through
        /// ICloneable are the same deep copies.
        /// </summary>
        object System.ICloneable.Clone() {
            return Clone();
        }

		/// <summary>
		/// Spacing and lengths are both computed from the element, with a false flag passed to each
		/// factory, before the variant is chosen.
		/// </summary>
		public static Placement Create(IArea area, FoElement element) {
			SideSet spacing = SideSet.Create(area.BlockProgression, area.Properties, element, false);
			BoxSpacing lengths = BoxSpacing.Create(area, element, false);
			// The simple variant needs all five conditions at once. A root area (one with a null
			// parent) or a change of block progression therefore always gets SpacedPlacement, even
			// when it has no spacing.
			if (spacing == SideSet.None && lengths == BoxSpacing.None && !area.IsRelative && area.Parent != null && area.BlockProgression == area.Parent.BlockProgression) {
				return new Placement.SimplePlacement();
			} else {
				return new Placement.SpacedPlacement(spacing, lengths);
			}
		}

        /// <summary>
        /// This overload is the same as the previous one, except that the caller supplies the
        /// lengths instead of having them computed from the element.
        /// </summary>
        public static Placement Create(IArea area, FoElement element, BoxSpacing lengths) {
			SideSet spacing = SideSet.Create(area.BlockProgression, area.Properties, element, false);
			if (spacing == SideSet.None && lengths == BoxSpacing.None && !area.IsRelative && area.Parent != null && area.BlockProgression == area.Parent.BlockProgression) {
				return new Placement.SimplePlacement();
			} else {
				return new Placement.SpacedPlacement(spacing, lengths);
			}
        }

        public static Placement Create(IArea area, FoElement element, BoxSpacing lengths, SideSet spacing) {
			return Create(area, element, lengths, spacing, false);
		}

        /// <summary>
        /// When forceSpaced is true, a SpacedPlacement is returned even when the conditions for the
        /// simple variant all hold.
        /// </summary>
        public static Placement Create(IArea area, FoElement element, BoxSpacing lengths, SideSet spacing, bool forceSpaced) {
			if (forceSpaced == false && spacing == SideSet.None && lengths == BoxSpacing.None && !area.IsRelative && area.Parent != null && area.BlockProgression == area.Parent.BlockProgression) {
				return new Placement.SimplePlacement();
        	} else {
				return new Placement.SpacedPlacement(spacing, lengths);
			}
        }

        
        /// <summary>
        /// This always returns the simple variant; no area or element is consulted.
        /// </summary>
        public static Placement CreateEmpty() {
            return new Placement.SimplePlacement();
        }
        
        /// <summary>
        /// A single box reference plays every role here, so writes through the edge setters change
        /// the caller's box in place.
        /// </summary>
        private class SimplePlacement : Placement {
            private FlowBox arrangedBox;
			
            /// <summary>
            /// The box is copied, so the clone and the original can then be moved independently.
            /// This needs Arrange to have run first, because arrangedBox starts null.
            /// </summary>
            public override Placement Clone() {
                Placement.SimplePlacement copy = new Placement.SimplePlacement();
                copy.arrangedBox = arrangedBox.Clone();
                return copy;
            }

            /// <summary>
            /// The box is stored by reference, not copied, and the area argument is not used.
            /// </summary>
            public override void Arrange(FlowBox box, IArea area) {
                arrangedBox = box;
            }
        
            public override void ArrangeReversed(FlowBox box, IArea area) {
                arrangedBox = box;
            }


			/// <summary>
			/// BeforeEdge and AfterEdge map onto the box's CrossStart and CrossEnd; Start and End
			/// map straight across.
			/// </summary>
			public override double BeforeEdge {
                get {
                    return arrangedBox.CrossStart;
                }
                set {
                    arrangedBox.CrossStart = value;
                }
            }

			public override double AfterEdge {
                get {
                    return arrangedBox.CrossEnd;
                }
                set {
                    arrangedBox.CrossEnd = value;
                }
            }

            public override double Start {
                get {
                    return arrangedBox.Start;
                }
                set {
                    arrangedBox.Start = value;
                }
            }

            public override double End {
                get {
                    return arrangedBox.End;
                }
                set {
                    arrangedBox.End = value;
                }
            }
			
			
			public override FlowBox OuterArea {
                get {
                    return arrangedBox;
                }
            }

            public override FlowBox BorderArea {
                get {
                    return arrangedBox;
                }
            }

            public override FlowBox PaddedArea {
                get {
                    return arrangedBox;
                }
            }

            public override FlowBox FinalArea {
                get {
                    return arrangedBox;
                }
            }

            public override SideSet Spacing {
                get {
                    return SideSet.None;
                }
            }

            public override BoxSpacing Lengths {
                get {
                    return BoxSpacing.None;
                }
                // Writes are ignored, so Lengths always reads BoxSpacing.None.
                set {
                }
            }
			

		}
		
		
		/// <summary>
		/// The spacing and lengths given to the constructor are used on every Arrange. The resolved
		/// copies and the two trackers are created on the first Arrange only and then kept.
		/// </summary>
		private class SpacedPlacement : Placement {
			
			private SideSet spacing;
			private BoxSpacing lengths;
			
			/// <summary>
			/// Each of these may be the same instance as the box just outside it. The edge setters
			/// and Clone compare references to decide whether to shift or copy a box separately.
			/// </summary>
			private FlowBox outerArea;
            private FlowBox borderArea;
            private FlowBox paddedArea;
            private FlowBox finalArea;

			/// <summary>
			/// These copies are taken once, in the parent's block progression, on the first
			/// Arrange. Later Arrange calls leave them unchanged.
			/// </summary>
			private SideSet resolvedSpacing;
			private BoxSpacing resolvedLengths;

			/// <summary>
			/// outerTracker follows the outer box in the parent's progression, with a positive
			/// child count. finalTracker follows the final box in the area's own progression, with
			/// a negated child count.
			/// </summary>
			private FlowBox.AreaTracker outerTracker;
			private FlowBox.AreaTracker finalTracker;

			public SpacedPlacement(SideSet spacing, BoxSpacing lengths) {
				this.spacing = spacing;
				this.lengths = lengths;
			}
			
			/// <summary>
			/// The copy keeps the sharing between boxes. If two neighbouring layers are the same
			/// instance in the original, they are one instance in the copy, so the copy's edge
			/// setters skip the same layers the original's would.
			/// </summary>
			public override Placement Clone() {
				Placement.SpacedPlacement copy = new Placement.SpacedPlacement(spacing.Clone(), lengths.Clone());
				copy.outerArea = outerArea.Clone();
				if (outerArea != borderArea) {
	                copy.borderArea = borderArea.Clone();
        		} else {
        			copy.borderArea = copy.outerArea;
        		}
        		if (borderArea != paddedArea) {
		            copy.paddedArea = paddedArea.Clone();
    		    } else {
    		    	copy.paddedArea = copy.borderArea;
    		    }
       			if (paddedArea != finalArea) {
		            copy.finalArea = finalArea.Clone();
        		} else {
        			copy.finalArea = copy.paddedArea;
        		}

				// The trackers are rebuilt over the copy's own boxes, with the original's writing
				// mode and child count, instead of being copied. They therefore follow the copy's
				// boxes.
				copy.outerTracker = new FlowBox.AreaTracker(outerTracker.WritingMode, outerTracker.ChildCount, copy.OuterArea);
				copy.finalTracker = new FlowBox.AreaTracker(finalTracker.WritingMode, finalTracker.ChildCount, copy.FinalArea);
				// The resolved values are cloned from the copy's unresolved Lengths and Spacing,
				// not from the original's resolved copies.
				copy.resolvedLengths = copy.Lengths.Clone(outerTracker.WritingMode, outerTracker.ChildCount);
				copy.resolvedSpacing = copy.Spacing.Clone(outerTracker.WritingMode, outerTracker.ChildCount);

				return copy;
			}

			/// <summary>
			/// The outer box comes from the caller. The border box adds spacing widths to it, the
			/// padded box adds length values to the border box, and the final box is either the
			/// padded box or a clone of it.
			/// </summary>
			public override void Arrange(FlowBox box, IArea area) {
				if (outerTracker == null) {
					// Without a parent, the area's own block progression is used in place of the
					// parent's.
					outerTracker = new FlowBox.AreaTracker((area.Parent == null ? area.BlockProgression : area.Parent.BlockProgression), area.ChildCount, box);
                } else {
        		    outerTracker.SetInner(box);
                }

				// These are filled only when still null, so later Arrange calls keep the values
				// taken on the first call.
				if (resolvedLengths == null) {
					resolvedLengths = lengths.Clone((area.Parent == null ? area.BlockProgression : area.Parent.BlockProgression), area.ChildCount);
        		}
        		if (resolvedSpacing == null) {
        			resolvedSpacing = spacing.Clone((area.Parent == null ? area.BlockProgression : area.Parent.BlockProgression), area.ChildCount);
	            }
                
                outerArea = box;
                
                if (spacing != SideSet.None) {
	                // Spacing is resolved against the area's properties on every Arrange before
	                // its widths are read.
	                spacing.Resolve(area.Properties);
                    // Each edge of the outer box has the matching width added to it. For example,
                    // an outer CrossStart of 0 with a BlockBefore width of 2 gives a border
                    // CrossStart of 2, and an outer CrossEnd of 100 with a BlockAfter width of 3
                    // gives 103.
                    borderArea = FlowBox.Create(box.WritingMode,
                    	(outerArea.CrossStart + spacing.BlockBefore.Width),
                        (outerArea.CrossEnd + spacing.BlockAfter.Width),
                        (outerArea.Start + spacing.Start.Width), (outerArea.End + spacing.End.Width));
                } else {
                    borderArea = outerArea;
                }

                if (lengths != BoxSpacing.None) {
	                // Lengths are initialized against the area's configuration and properties
	                // before their values are added to the border box.
	                lengths.Initialize(area.Properties.Configuration, area.Properties);
	                paddedArea = FlowBox.Create(box.WritingMode,
	                    (borderArea.CrossStart + lengths.Before.Length),
	                    (borderArea.CrossEnd + lengths.After.Length),
	                    (borderArea.Start + lengths.Start.Length), (borderArea.End + lengths.End.Length));
	            } else {
					paddedArea = borderArea;
	            }

				// A relative area, or one whose progression differs from its parent's, gets a
				// final box cloned into the parent's progression. Otherwise the final box is the
				// padded box itself.
				if (area.IsRelative || (area.Parent != null && area.BlockProgression != area.Parent.BlockProgression)) {
					finalArea = paddedArea.Clone((area.Parent.BlockProgression), area.ChildCount);
				} else {
					finalArea = paddedArea;
				}

                // finalTracker is created once. Later calls only point it at the new final box.
                if (finalTracker == null) {
					finalTracker = new FlowBox.AreaTracker(area.BlockProgression, -area.ChildCount, FinalArea);
                } else {
		            finalTracker.SetInner(FinalArea);
                }
			}
			
			/// <summary>
			/// This variant reads area.Parent with no null check, so the area passed in must have a
			/// parent.
			/// </summary>
			public override void ArrangeReversed(FlowBox box, IArea area) {

				if (outerTracker == null) {
					outerTracker = new FlowBox.AreaTracker(area.Parent.BlockProgression, area.ChildCount, box);
                } else {
        		    outerTracker.SetInner(box);
                }

				if (resolvedLengths == null) {
					resolvedLengths = lengths.Clone(area.Parent.BlockProgression, area.ChildCount);
        		}
        		if (resolvedSpacing == null) {
        			resolvedSpacing = spacing.Clone(area.Parent.BlockProgression, area.ChildCount);
	            }
                
                outerArea = box;
                
                if (spacing != SideSet.None) {
	                spacing.Resolve(area.Properties);
                    borderArea = FlowBox.Create(box.WritingMode,
                    	(outerArea.CrossStart + spacing.BlockBefore.Width),
                        (outerArea.CrossEnd + spacing.BlockAfter.Width),
                        (outerArea.Start + spacing.Start.Width), (outerArea.End + spacing.End.Width));
                } else {
                    borderArea = outerArea;
                }

                if (lengths != BoxSpacing.None) {
	                lengths.Initialize(area.Properties.Configuration, area.Properties);
	                paddedArea = FlowBox.Create(box.WritingMode,
	                    (borderArea.CrossStart + lengths.Before.Length),
	                    (borderArea.CrossEnd + lengths.After.Length),
	                    (borderArea.Start + lengths.Start.Length), (borderArea.End + lengths.End.Length));
	            } else {
					paddedArea = borderArea;
	            }

				// The final box keeps the outer box's cross edges and takes the padded box's start
				// and end. If no spacing or lengths were applied, it is the outer box itself.
				if (outerArea != paddedArea) {
					finalArea = FlowBox.Create(box.WritingMode,	outerArea.CrossStart, outerArea.CrossEnd, paddedArea.Start, paddedArea.End);
	            } else {
					finalArea = outerArea;
				}

				// The final box is re-expressed in the parent's progression only when the two
				// progressions differ. Unlike Arrange, being relative alone does not trigger this.
				if (area.BlockProgression != area.Parent.BlockProgression) {
					finalArea = finalArea.Clone(area.Parent.BlockProgression, area.ChildCount);
                }
                
                if (finalTracker == null) {
					finalTracker = new FlowBox.AreaTracker(area.BlockProgression, -area.ChildCount, FinalArea);
                } else {
		            finalTracker.SetInner(FinalArea);
                }
			}


            public override double BeforeEdge {
                get {
                    return outerArea.CrossStart;
                }
                // The other layers are shifted by the change rather than set to the new value, so
                // the gap between each layer and the outer box stays fixed. For example, moving
                // CrossStart from 0 to 5 gives a delta of 5, and a border CrossStart of 2 becomes
                // 7.
                set {
					double delta = value - outerArea.CrossStart;
                    outerArea.CrossStart = value;

					// A layer that is the same instance as the one outside it has already moved
					// with that layer. Skipping it avoids shifting it twice.
					if (outerArea != borderArea) {
						borderArea.CrossStart += delta;
					}
					if (borderArea != paddedArea) {
                		paddedArea.CrossStart += delta;
            		}
            		// The final box is moved through finalTracker rather than directly. This
            		// happens only when the final box is distinct from the padded box.
            		if (paddedArea != finalArea) {
                		finalTracker.CrossStart += delta;
            		}
                }
            }

            public override double AfterEdge {
                get {
                    return outerArea.CrossEnd;
                }
                set {
					double delta = value - outerArea.CrossEnd;
                    outerArea.CrossEnd = value;

					if (outerArea != borderArea) {
						borderArea.CrossEnd += delta;
					}
					if (borderArea != paddedArea) {
                		paddedArea.CrossEnd += delta;
            		}
            		if (paddedArea != finalArea) {
                		finalTracker.CrossEnd += delta;
            		}
                }
            }

            public override double Start {
                get {
                    return outerArea.Start;
                }
                set {
					double delta = value - outerArea.Start;
                    outerArea.Start = value;

					if (outerArea != borderArea) {
						borderArea.Start += delta;
					}
					if (borderArea != paddedArea) {
                		paddedArea.Start += delta;
            		}
            		if (paddedArea != finalArea) {
                		finalTracker.Start += delta;
            		}
                }
            }

            public override double End {
                get {
                    return outerArea.End;
                }
                set {
					double delta = value - outerArea.End;
                    outerArea.End = value;

					if (outerArea != borderArea) {
						borderArea.End += delta;
					}
					if (borderArea != paddedArea) {
                		paddedArea.End += delta;
            		}
            		if (paddedArea != finalArea) {
                		finalTracker.End += delta;
            		}
                }
            }


            public override FlowBox OuterArea {
                get {
                    return outerArea;
                }
            }

            public override FlowBox BorderArea {
                get {
                    return borderArea;
                }
            }

            public override FlowBox PaddedArea {
                get {
                    return paddedArea;
                }
            }

            public override FlowBox FinalArea {
                get {
                    return finalArea;
                }
            }

            public override SideSet Spacing {
                get {
                    return spacing;
                }
            }

            public override BoxSpacing Lengths {
                get {
                    return lengths;
                }
                set {
					lengths = value;
                }
            }
			
			public override SideSet ResolvedSpacing {
                get {
                    return resolvedSpacing;
                }
            }

            public override BoxSpacing ResolvedLengths {
                get {
                    return resolvedLengths;
                }
            }

            /// <summary>
            /// This returns the tracker built on the first Arrange, not the outer box that was last
            /// assigned.
            /// </summary>
            public override FlowBox ResolvedOuterArea {
                get {
                    return outerTracker;
                }
            }
		}
	}
}
