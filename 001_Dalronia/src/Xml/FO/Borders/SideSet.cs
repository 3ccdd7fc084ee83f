/*
 * Holds the four spacings of a box's sides and lets callers reach them either by flow-relative
 * side (before, after, start, end) or by physical side (left, right, top, bottom). Directional
 * sets store the four values in flow-relative order and translate physical names through their
 * orientation. A rotated set is a view over a directional set that shifts the physical sides by
 * quarter turns. A uniform set returns one spacing for every side and ignores writes. The
 * element-based Create overload merges an element's shorthand, flow-relative and physical padding
 * attributes into one set and resolves it against the context.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ResolveContext = Dalronia.Xml.IContext;
using Dalronia.Core;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Formatting.Elements;
namespace Dalronia.Xml.FO.Borders
{
	/// <summary>
	/// In a concrete set, the flow-relative and physical properties refer to the same four stored
	/// values. Writing Left may therefore change what Start or BlockBefore returns, depending on
	/// the orientation.
	/// </summary>
	internal abstract class SideSet
	{
		public abstract Spacing BlockBefore
		{
			get;
			set;
		}
		public abstract Spacing BlockAfter
		{
			get;
			set;
		}
		public abstract Spacing Start
		{
			get;
			set;
		}
		public abstract Spacing End
		{
			get;
			set;
		}
		/// <summary>
		/// These are the physical sides. Each one names one of the flow-relative sides above, and
		/// which one depends on the orientation.
		/// </summary>
		public abstract Spacing Left
		{
			get;
			set;
		}
		public abstract Spacing Right
		{
			get;
			set;
		}
		public abstract Spacing Top
		{
			get;
			set;
		}
		public abstract Spacing Bottom
		{
			get;
			set;
		}
		/// <summary>
		/// Initializes every stored spacing against the context. Both sets built by the
		/// element-based Create overload are resolved before they are returned.
		/// </summary>
		public abstract void Resolve(ResolveContext context);
		public abstract SideSet Clone();
		/// <summary>
		/// The orientation and angle overloads may return this instance, or a view over it, rather
		/// than a copy, so a write through the result can change the source. Only the parameterless
		/// Clone copies the spacings.
		/// </summary>
		public abstract SideSet Clone(Dalronia.Core.Orientation orientation);
		/// <summary>
		/// Clones and rotates, according the specified rotation angle.
		/// </summary>
		public abstract SideSet Rotate(int angle);
		public abstract SideSet Clone(Dalronia.Core.Orientation orientation, int angle);
		/// <summary>
		/// Reaches only the four flow-relative sides. Any other SideKind reads as null, and a write
		/// with it is dropped.
		/// </summary>
		public Spacing this[Dalronia.Core.SideKind side]
		{
			get
			{
				Dalronia.Core.SideKind kind = side;
				switch (kind)
				{
					case Dalronia.Core.SideKind.Backward:
						return this.BlockBefore;
					case Dalronia.Core.SideKind.AfterEdge:
						return this.BlockAfter;
					case Dalronia.Core.SideKind.Start:
						return this.Start;
					case Dalronia.Core.SideKind.End:
						return this.End;
					default:
						return null;
				}
			}
			set
			{
				Dalronia.Core.SideKind kind = side;
				switch (kind)
				{
					case Dalronia.Core.SideKind.Backward:
						this.BlockBefore = value;
						break;
					case Dalronia.Core.SideKind.AfterEdge:
						this.BlockAfter = value;
						break;
					case Dalronia.Core.SideKind.Start:
						this.Start = value;
						break;
					case Dalronia.Core.SideKind.End:
						this.End = value;
						break;
				}
			}
		}
		/// <summary>
		/// Reads Width from each of the four flow-relative sides, so all four must be non-null
		/// before this is called.
		/// </summary>
		public virtual FlowBox GetWidths(Dalronia.Core.Orientation orientation)
		{
			return FlowBox.Create(orientation, this.BlockBefore.Width, this.BlockAfter.Width, this.Start.Width, this.End.Width);
		}
		/// <summary>
		/// A shared uniform set around Spacing.None. Because uniform sets discard writes, assigning
		/// sides through it leaves it unchanged.
		/// </summary>
		public static SideSet None
		{
			get
			{
				return SideSet.none;
			}
		}
		/// <summary>
		/// RightUp gets the set whose physical and flow-relative names coincide. Every other
		/// orientation gets a set that remaps physical sides through its end and start directions.
		/// </summary>
		public static SideSet Create(Dalronia.Core.Orientation orientation)
		{
			if (orientation == Dalronia.Core.Orientation.RightUp)
			{
				return new SideSet.DirectionalSideSet.DefaultSideSet();
			}
			return new SideSet.DirectionalSideSet.WritingModeSideSet(orientation);
		}
		/// <summary>
		/// There are three outcomes. With alwaysCreate and no HasPaddings attribute, the result is
		/// a set of four default conditional lengths. With HasPaddings present, the result is built
		/// from the padding attributes whatever alwaysCreate is. Otherwise the shared None set is
		/// returned.
		/// </summary>
		public static SideSet Create(Dalronia.Core.Orientation orientation, ResolveContext context, FoElement element, bool alwaysCreate)
		{
			if (alwaysCreate)
			{
				// A null element or a null attribute table counts as having no HasPaddings
				// attribute.
				if (element == null || element.Attributes == null || element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.HasPaddingsAttribute] == null)
				{
					// The defaults are assigned through the physical sides, so the orientation
					// decides which flow-relative slot each one lands in.
					SideSet sides = SideSet.Create(orientation);
					sides.Left = Spacing.Create(new ConditionalLength());
					sides.Right = Spacing.Create(new ConditionalLength());
					sides.Top = Spacing.Create(new ConditionalLength());
					sides.Bottom = Spacing.Create(new ConditionalLength());
					sides.Resolve(context);
					return sides;
				}
			}
			if (element != null && element.Attributes != null && element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.HasPaddingsAttribute] != null)
			{
				// These are four physical working lengths. Each attribute below merges into one of
				// them, and they are wrapped into Spacing values only at the end.
				ConditionalLength left = new ConditionalLength();
				ConditionalLength right = new ConditionalLength();
				ConditionalLength top = new ConditionalLength();
				ConditionalLength bottom = new ConditionalLength();
				// For the padding shorthand, a single value applies to all four sides, while a
				// composite list is spread out according to its length.
				ConditionalLength padding = element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingAttribute] as ConditionalLength;
				if (padding != null)
				{
					if (padding.Length is CompositeExpression)
					{
						CompositeExpression list = padding.Length as CompositeExpression;
						// The list order is top, right, bottom, left, with a missing entry taken
						// from the opposite side. For example, [a, b] gives top = bottom = a and
						// left = right = b, and [a, b, c] gives top a, left and right b, bottom c.
						// A list of any other length leaves all four lengths at their defaults.
						switch (list.Items.Length)
						{
							case 1:
								left.Length = (right.Length = (top.Length = (bottom.Length = list.Items[0])));
								break;
							case 2:
								left.Length = (right.Length = list.Items[1]);
								top.Length = (bottom.Length = list.Items[0]);
								break;
							case 3:
								left.Length = (right.Length = list.Items[1]);
								top.Length = list.Items[0];
								bottom.Length = list.Items[2];
								break;
							case 4:
								left.Length = list.Items[3];
								right.Length = list.Items[1];
								top.Length = list.Items[0];
								bottom.Length = list.Items[2];
								break;
						}
					}
					else
					{
						left.Length = (right.Length = (top.Length = (bottom.Length = padding.Length)));
					}
				}
				// The area is built from these same four length objects and the orientation. Start
				// and end padding are merged through its Start and End.
				var area = new BoxArea(left, right, top, bottom, orientation);
				// Before, after, start and end paddings are merged first. Padding-left, -right,
				// -top and -bottom are merged last, on top of whatever those contributed.
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingBeforeAttribute] as ConditionalLength);
				if (padding != null)
				{
					// BlockEdge picks the physical length on which the before edge lies for this
					// orientation.
					SideSet.BlockEdge(orientation, true, left, right, top, bottom).MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingAfterAttribute] as ConditionalLength);
				if (padding != null)
				{
					SideSet.BlockEdge(orientation, false, left, right, top, bottom).MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingStartAttribute] as ConditionalLength);
				if (padding != null)
				{
					(area.Start as ConditionalLength).MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingEndAttribute] as ConditionalLength);
				if (padding != null)
				{
					(area.End as ConditionalLength).MergeFrom(padding);
				}
				// Physical paddings merge straight into their own length, whatever the
				// orientation.
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingLeftAttribute] as ConditionalLength);
				if (padding != null)
				{
					left.MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingRightAttribute] as ConditionalLength);
				if (padding != null)
				{
					right.MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingTopAttribute] as ConditionalLength);
				if (padding != null)
				{
					top.MergeFrom(padding);
				}
				padding = (element.Attributes[Dalronia.Xml.FO.Formatting.XslFoSchema.PaddingBottomAttribute] as ConditionalLength);
				if (padding != null)
				{
					bottom.MergeFrom(padding);
				}
				// The finished lengths are set through the physical properties, which the new set
				// maps into its flow-relative storage for this orientation.
				SideSet result = SideSet.Create(orientation);
				result.Left = Spacing.Create(left);
				result.Right = Spacing.Create(right);
				result.Top = Spacing.Create(top);
				result.Bottom = Spacing.Create(bottom);
				result.Resolve(context);
				return result;
			}
			// With no padding attributes and alwaysCreate false, the result is the shared None
			// set, not a fresh instance.
			return SideSet.none;
		}
		public static SideSet CreateUniform(Spacing spacing)
		{
			return new SideSet.UniformSideSet(spacing);
		}
		/// <summary>
		/// Maps the before edge (or the after edge, when before is false) to a physical length by
		/// the end direction. RightUp or Up gives top/bottom, Down gives bottom/top, Right2 gives
		/// left/right, and any other direction gives right/left. RotatedSideSet uses the same
		/// mapping for BlockBefore and BlockAfter.
		/// </summary>
		private static ConditionalLength BlockEdge(Dalronia.Core.Orientation orientation, bool before, ConditionalLength left, ConditionalLength right, ConditionalLength top, ConditionalLength bottom)
		{
			if (orientation == Dalronia.Core.Orientation.RightUp || orientation.EndDirection == Dalronia.Core.FlowDirection.Up)
			{
				return before ? top : bottom;
			}
			if (orientation.EndDirection == Dalronia.Core.FlowDirection.Down)
			{
				return before ? bottom : top;
			}
			if (orientation.EndDirection == Dalronia.Core.FlowDirection.Right2)
			{
				return before ? left : right;
			}
			return before ? right : left;
		}
		protected SideSet()
		{
		}
		private static SideSet none = SideSet.CreateUniform(Spacing.None);
		/// <summary>
		/// Stores the four values in flow-relative order: TopSide holds BlockBefore, BottomSide
		/// BlockAfter, LeftSide Start and RightSide End. Subclasses decide which field each
		/// physical side means.
		/// </summary>
		internal abstract class DirectionalSideSet : SideSet
		{
			public Spacing TopSide;
			public Spacing BottomSide;
			public Spacing LeftSide;
			public Spacing RightSide;
			/// <summary>
			/// Makes a deep copy: a new set of the same orientation with each flow-relative spacing
			/// cloned, so the physical mapping is kept. All four fields must be non-null.
			/// </summary>
			public override SideSet Clone()
			{
				SideSet sides = SideSet.Create(this.WritingModeValue);
				sides.BlockBefore = this.TopSide.Clone();
				sides.BlockAfter = this.BottomSide.Clone();
				sides.Start = this.LeftSide.Clone();
				sides.End = this.RightSide.Clone();
				return sides;
			}
			/// <summary>
			/// All four fields must be set, since Init is called on each of them.
			/// </summary>
			public override void Resolve(ResolveContext context)
			{
				this.TopSide.Init(context);
				this.BottomSide.Init(context);
				this.LeftSide.Init(context);
				this.RightSide.Init(context);
			}
			/// <summary>
			/// The same orientation returns this instance itself. A different orientation returns
			/// an unrotated view that shares this set's storage.
			/// </summary>
			public override SideSet Clone(Dalronia.Core.Orientation orientation)
			{
				if (orientation != this.WritingModeValue)
				{
					return new SideSet.RotatedSideSet(orientation, 0, this);
				}
				return this;
			}
			/// <summary>
			/// Multiples of 360, including 0 and -360, return this instance. Any other angle,
			/// negative ones too, yields a rotated view whose constructor normalizes it; for
			/// example, -90 becomes 270.
			/// </summary>
			public override SideSet Rotate(int angle)
			{
				if (angle % 360 != 0)
				{
					return new SideSet.RotatedSideSet(this.WritingModeValue, angle, this);
				}
				return this;
			}
			/// <summary>
			/// A zero effective angle falls back to the orientation-only Clone, so the result may
			/// still be this instance.
			/// </summary>
			public override SideSet Clone(Dalronia.Core.Orientation orientation, int angle)
			{
				if (angle % 360 != 0)
				{
					return new SideSet.RotatedSideSet(orientation, angle, this);
				}
				return this.Clone(orientation);
			}
			public override Spacing BlockBefore
			{
				get
				{
					return this.TopSide;
				}
				set
				{
					this.TopSide = value;
				}
			}
			public override Spacing BlockAfter
			{
				get
				{
					return this.BottomSide;
				}
				set
				{
					this.BottomSide = value;
				}
			}
			public override Spacing Start
			{
				get
				{
					return this.LeftSide;
				}
				set
				{
					this.LeftSide = value;
				}
			}
			public override Spacing End
			{
				get
				{
					return this.RightSide;
				}
				set
				{
					this.RightSide = value;
				}
			}
			/// <summary>
			/// The orientation that the stored flow-relative values are laid out for. Clone, Rotate
			/// and RotatedSideSet compare against it to decide whether to unwrap.
			/// </summary>
			public abstract Dalronia.Core.Orientation WritingModeValue
			{
				get;
			}
			protected DirectionalSideSet()
			{
			}
			/// <summary>
			/// For RightUp, each physical side reads and writes the field of the same name. Top is
			/// therefore BlockBefore, Bottom is BlockAfter, Left is Start and Right is End.
			/// </summary>
			internal class DefaultSideSet : SideSet.DirectionalSideSet
			{
				public override Dalronia.Core.Orientation WritingModeValue
				{
					get
					{
						return Dalronia.Core.Orientation.RightUp;
					}
				}
				public override Spacing Left
				{
					get
					{
						return this.LeftSide;
					}
					set
					{
						this.LeftSide = value;
					}
				}
				public override Spacing Right
				{
					get
					{
						return this.RightSide;
					}
					set
					{
						this.RightSide = value;
					}
				}
				public override Spacing Top
				{
					get
					{
						return this.TopSide;
					}
					set
					{
						this.TopSide = value;
					}
				}
				public override Spacing Bottom
				{
					get
					{
						return this.BottomSide;
					}
					set
					{
						this.BottomSide = value;
					}
				}
			}
			/// <summary>
			/// Finds each physical side by checking the end direction first, to see whether the
			/// block axis lies on this side, and then the start direction.
			/// </summary>
			internal class WritingModeSideSet : SideSet.DirectionalSideSet
			{
				private Dalronia.Core.Orientation orientation;
				internal WritingModeSideSet(Dalronia.Core.Orientation orientation)
				{
					this.orientation = orientation;
				}
				public override Dalronia.Core.Orientation WritingModeValue
				{
					get
					{
						return this.orientation;
					}
				}
				/// <summary>
				/// An end direction of Right2 puts the before value on the left, and Left2 puts the
				/// after value there. Otherwise Left is Start when the start direction is Right2,
				/// and End if not.
				/// </summary>
				public override Spacing Left
				{
					get
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Right2)
						{
							return this.TopSide;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Left2)
						{
							return this.BottomSide;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Right2)
						{
							return this.LeftSide;
						}
						return this.RightSide;
					}
					// Writes follow the same branch order as the getter, so a value written to
					// Left reads back from Left.
					set
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Right2)
						{
							this.TopSide = value;
							return;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Left2)
						{
							this.BottomSide = value;
							return;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Right2)
						{
							this.LeftSide = value;
							return;
						}
						this.RightSide = value;
					}
				}
				/// <summary>
				/// Takes the opposite field to Left in every branch. For example, with end
				/// direction Right2, Right returns the after value.
				/// </summary>
				public override Spacing Right
				{
					get
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Right2)
						{
							return this.BottomSide;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Left2)
						{
							return this.TopSide;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Right2)
						{
							return this.RightSide;
						}
						return this.LeftSide;
					}
					set
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Right2)
						{
							this.BottomSide = value;
							return;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Left2)
						{
							this.TopSide = value;
							return;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Right2)
						{
							this.RightSide = value;
							return;
						}
						this.LeftSide = value;
					}
				}
				/// <summary>
				/// An end direction of Up puts the before value on top, and Down puts the after
				/// value there. Otherwise Top is Start when the start direction is Up, and End if
				/// not.
				/// </summary>
				public override Spacing Top
				{
					get
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Up)
						{
							return this.TopSide;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Down)
						{
							return this.BottomSide;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Up)
						{
							return this.LeftSide;
						}
						return this.RightSide;
					}
					set
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Up)
						{
							this.TopSide = value;
							return;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Down)
						{
							this.BottomSide = value;
							return;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Up)
						{
							this.LeftSide = value;
							return;
						}
						this.RightSide = value;
					}
				}
				/// <summary>
				/// Takes the opposite field to Top in every branch, so Top and Bottom never name
				/// the same field for one orientation.
				/// </summary>
				public override Spacing Bottom
				{
					get
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Up)
						{
							return this.BottomSide;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Down)
						{
							return this.TopSide;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Up)
						{
							return this.RightSide;
						}
						return this.LeftSide;
					}
					set
					{
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Up)
						{
							this.BottomSide = value;
							return;
						}
						if (this.orientation.EndDirection == Dalronia.Core.FlowDirection.Down)
						{
							this.TopSide = value;
							return;
						}
						if (this.orientation.StartDirection == Dalronia.Core.FlowDirection.Up)
						{
							this.RightSide = value;
							return;
						}
						this.LeftSide = value;
					}
				}
			}
		}
		/// <summary>
		/// A view that wraps a directional set without copying it, so reads and writes reach the
		/// inner set. Its physical sides are the inner physical sides turned by quarter turns, and
		/// its flow-relative sides are derived from the view's own orientation.
		/// </summary>
		private class RotatedSideSet : SideSet
		{
			private Dalronia.Core.Orientation orientation;
			private int angle;
			private SideSet.DirectionalSideSet inner;
			/// <summary>
			/// Negative angles are raised by 360 until they are non-negative, then reduced mod 360.
			/// For example, -450 becomes 270 and 450 becomes 90.
			/// </summary>
			public RotatedSideSet(Dalronia.Core.Orientation orientation, int angle, SideSet.DirectionalSideSet inner)
			{
				while (angle < 0)
				{
					angle += 360;
				}
				angle %= 360;
				this.orientation = orientation;
				this.angle = angle;
				this.inner = inner;
			}
			/// <summary>
			/// At 90 Left reads the inner Top, at 180 the inner Right and at 270 the inner Bottom.
			/// Any other stored angle, 0 included, reads the inner Left unchanged.
			/// </summary>
			public override Spacing Left
			{
				get
				{
					switch (this.angle)
					{
						case 90:
							return this.inner.Top;
						case 180:
							return this.inner.Right;
						case 270:
							return this.inner.Bottom;
						default:
							return this.inner.Left;
					}
				}
				set
				{
					switch (this.angle)
					{
						case 90:
							this.inner.Top = value;
							break;
						case 180:
							this.inner.Right = value;
							break;
						case 270:
							this.inner.Bottom = value;
							break;
						default:
							this.inner.Left = value;
							break;
					}
				}
			}
			/// <summary>
			/// At 90 Top is the inner Right, so each physical side moves one position per quarter
			/// turn.
			/// </summary>
			public override Spacing Top
			{
				get
				{
					switch (this.angle)
					{
						case 90:
							return this.inner.Right;
						case 180:
							return this.inner.Bottom;
						case 270:
							return this.inner.Left;
						default:
							return this.inner.Top;
					}
				}
				set
				{
					switch (this.angle)
					{
						case 90:
							this.inner.Right = value;
							break;
						case 180:
							this.inner.Bottom = value;
							break;
						case 270:
							this.inner.Left = value;
							break;
						default:
							this.inner.Top = value;
							break;
					}
				}
			}
			public override Spacing Right
			{
				get
				{
					switch (this.angle)
					{
						case 90:
							return this.inner.Bottom;
						case 180:
							return this.inner.Left;
						case 270:
							return this.inner.Top;
						default:
							return this.inner.Right;
					}
				}
				set
				{
					switch (this.angle)
					{
						case 90:
							this.inner.Bottom = value;
							break;
						case 180:
							this.inner.Left = value;
							break;
						case 270:
							this.inner.Top = value;
							break;
						default:
							this.inner.Right = value;
							break;
					}
				}
			}
			public override Spacing Bottom
			{
				get
				{
					switch (this.angle)
					{
						case 90:
							return this.inner.Left;
						case 180:
							return this.inner.Top;
						case 270:
							return this.inner.Right;
						default:
							return this.inner.Bottom;
					}
				}
				set
				{
					switch (this.angle)
					{
						case 90:
							this.inner.Left = value;
							break;
						case 180:
							this.inner.Top = value;
							break;
						case 270:
							this.inner.Right = value;
							break;
						default:
							this.inner.Bottom = value;
							break;
					}
				}
			}
			/// <summary>
			/// Picks a physical side of this view by the end direction. Because the physical
			/// getters are rotated, BlockBefore of a 90-degree view with end direction Up is the
			/// inner Right.
			/// </summary>
			public override Spacing BlockBefore
			{
				get
				{
					switch (this.orientation.EndDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							return this.Top;
						case Dalronia.Core.FlowDirection.Down:
							return this.Bottom;
						case Dalronia.Core.FlowDirection.Right2:
							return this.Left;
						default:
							return this.Right;
					}
				}
				set
				{
					switch (this.orientation.EndDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							this.Top = value;
							break;
						case Dalronia.Core.FlowDirection.Down:
							this.Bottom = value;
							break;
						case Dalronia.Core.FlowDirection.Right2:
							this.Left = value;
							break;
						default:
							this.Right = value;
							break;
					}
				}
			}
			public override Spacing BlockAfter
			{
				get
				{
					switch (this.orientation.EndDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							return this.Bottom;
						case Dalronia.Core.FlowDirection.Down:
							return this.Top;
						case Dalronia.Core.FlowDirection.Right2:
							return this.Right;
						default:
							return this.Left;
					}
				}
				set
				{
					switch (this.orientation.EndDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							this.Bottom = value;
							break;
						case Dalronia.Core.FlowDirection.Down:
							this.Top = value;
							break;
						case Dalronia.Core.FlowDirection.Right2:
							this.Right = value;
							break;
						default:
							this.Left = value;
							break;
					}
				}
			}
			/// <summary>
			/// Start and End use the start direction instead: Up gives Top, Down gives Bottom,
			/// Right2 gives Left, and anything else gives Right.
			/// </summary>
			public override Spacing Start
			{
				get
				{
					switch (this.orientation.StartDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							return this.Top;
						case Dalronia.Core.FlowDirection.Down:
							return this.Bottom;
						case Dalronia.Core.FlowDirection.Right2:
							return this.Left;
						default:
							return this.Right;
					}
				}
				set
				{
					switch (this.orientation.StartDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							this.Top = value;
							break;
						case Dalronia.Core.FlowDirection.Down:
							this.Bottom = value;
							break;
						case Dalronia.Core.FlowDirection.Right2:
							this.Left = value;
							break;
						default:
							this.Right = value;
							break;
					}
				}
			}
			public override Spacing End
			{
				get
				{
					switch (this.orientation.StartDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							return this.Bottom;
						case Dalronia.Core.FlowDirection.Down:
							return this.Top;
						case Dalronia.Core.FlowDirection.Right2:
							return this.Right;
						default:
							return this.Left;
					}
				}
				set
				{
					switch (this.orientation.StartDirection)
					{
						case Dalronia.Core.FlowDirection.Up:
							this.Bottom = value;
							break;
						case Dalronia.Core.FlowDirection.Down:
							this.Top = value;
							break;
						case Dalronia.Core.FlowDirection.Right2:
							this.Right = value;
							break;
						default:
							this.Left = value;
							break;
					}
				}
			}
			/// <summary>
			/// Adds the requested angle to the current one and normalizes the sum. A full turn with
			/// the inner orientation returns the inner set itself; for example, a 90-degree view
			/// rotated by 270 unwraps.
			/// </summary>
			public override SideSet Rotate(int angle)
			{
				angle += this.angle;
				while (angle < 0)
				{
					angle += 360;
				}
				angle %= 360;
				if (angle == 0 && this.orientation == this.inner.WritingModeValue)
				{
					return this.inner;
				}
				return new SideSet.RotatedSideSet(this.orientation, angle, this.inner);
			}
			/// <summary>
			/// Keeps the current angle, and unwraps only when that angle is 0 and the orientation
			/// is the inner one.
			/// </summary>
			public override SideSet Clone(Dalronia.Core.Orientation orientation)
			{
				if (orientation == this.inner.WritingModeValue && this.angle == 0)
				{
					return this.inner;
				}
				return new SideSet.RotatedSideSet(orientation, this.angle, this.inner);
			}
			/// <summary>
			/// Composes angles the way Rotate does, but under a new orientation.
			/// </summary>
			public override SideSet Clone(Dalronia.Core.Orientation orientation, int angle)
			{
				angle += this.angle;
				while (angle < 0)
				{
					angle += 360;
				}
				angle %= 360;
				if (angle == 0 && orientation == this.inner.WritingModeValue)
				{
					return this.inner;
				}
				return new SideSet.RotatedSideSet(orientation, angle, this.inner);
			}
			/// <summary>
			/// Resolving goes to the wrapped set, so every view over it sees the resolved values.
			/// </summary>
			public override void Resolve(ResolveContext context)
			{
				this.inner.Resolve(context);
			}
			/// <summary>
			/// Delegates to the inner set, so the widths come from the inner set's own
			/// flow-relative sides rather than this view's rotated ones.
			/// </summary>
			public override FlowBox GetWidths(Dalronia.Core.Orientation orientation)
			{
				return this.inner.GetWidths(orientation);
			}
			/// <summary>
			/// Copies the inner set. The cast holds because a directional Clone builds its result
			/// with Create, which only yields directional sets.
			/// </summary>
			public override SideSet Clone()
			{
				return (new SideSet.RotatedSideSet(this.orientation, angle, (SideSet.DirectionalSideSet)this.inner.Clone()));
			}
		}
		/// <summary>
		/// One spacing stands for all eight sides. Setters discard the value, and the orientation
		/// and rotation methods return this instance.
		/// </summary>
		internal class UniformSideSet : SideSet
		{
			private Spacing spacing;
			internal UniformSideSet(Spacing spacing)
			{
				this.spacing = spacing;
			}
			public override Spacing BlockBefore
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing BlockAfter
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing Start
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing End
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing Left
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing Right
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing Top
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override Spacing Bottom
			{
				get
				{
					return this.spacing;
				}
				set
				{
				}
			}
			public override SideSet Clone(Dalronia.Core.Orientation orientation)
			{
				return this;
			}
			/// <summary>
			/// The only clone here that copies: it builds a new uniform set around a cloned
			/// spacing.
			/// </summary>
			public override SideSet Clone()
			{
				return new SideSet.UniformSideSet(this.spacing.Clone());
			}
			public override SideSet Clone(Dalronia.Core.Orientation orientation, int angle)
			{
				return this;
			}
			public override SideSet Rotate(int angle)
			{
				return this;
			}
			public override void Resolve(ResolveContext context)
			{
				this.spacing.Init(context);
			}
		}
	}
}
