/*
 * Stores one value per physical side: left, bottom, right and top. Values are set directly, or
 * through a Direction whose side mappings choose which physical side gets each logical value.
 * Every factory starts from an empty map and calls SetSides twice, and each call sets a side and
 * its opposite. Clone copies the four values, shallow or deep.
 */
using System;
using SideNames = Dalronia.Formatting.Layout.Direction;

namespace Dalronia {
    public class SideMap<T> : IMutableSideValues<T>, ISideValues<T> {

        T left;
        T bottom;
        T right;
        T top;

        public SideMap() {
        }

        public SideMap(T left, T bottom, T right, T top) {
            this.left = left;
            this.bottom = bottom;
            this.right = right;
            this.top = top;
        }

		public SideMap(T horizontal, T vertical) {
			// Horizontal fills left and right; vertical fills top and bottom.
			right = left = horizontal;
			top = bottom = vertical;
		}

		public static SideMap<T> FromStartEnd(SideNames direction, T before, T after, T start, T end) {
			SideMap<T> bounds = new SideMap<T>();
			// If Before and Start map to the same axis, the second call overwrites the pair the
			// first call set.
			bounds.SetSides(direction.Before, before, after);
			bounds.SetSides(direction.Start, start, end);
			return bounds;
		}

		/// <summary>
		/// Parameters follow the four-argument constructor's order, but the direction decides which
		/// physical sides they reach.
		/// </summary>
		public static SideMap<T> FromLeftTop(SideNames direction, T left, T bottom, T right, T top) {
			SideMap<T> bounds = new SideMap<T>();
			bounds.SetSides(direction.Left, left, right);
			bounds.SetSides(direction.Top, top, bottom);
			return bounds;
		}

		/// <summary>
		/// The four physical sides named through the direction's mapping, bottom and left first
		/// (the caller's order), each with its opposite.
		/// </summary>
		public static SideMap<T> FromBottomLeft(SideNames direction, T bottom, T left, T top, T right) {
			SideMap<T> bounds = new SideMap<T>();
			bounds.SetSides(direction.Left, left, right);
			bounds.SetSides(direction.Top, top, bottom);
			return bounds;
		}

		/// <summary>The layout code's other name for FromStartEnd.</summary>
		public static SideMap<T> CreateForEdges(SideNames direction, T before, T after, T start, T end) {
			return FromStartEnd(direction, before, after, start, end);
		}

        public T this[Side side] {
            get {
				switch (side) {
				case Side.Left:
					return left;
				case Side.Bottom:
					return bottom;
				case Side.Right:
					return right;
				case Side.Top:
					return top;
                default:
                    // An enum value outside the four sides throws.
                    throw new ArgumentException("Unknown side", "side");
                }
            }
            set {
				switch (side) {
				case Side.Left:
					left = value;
					break;
				case Side.Bottom:
					bottom = value;
					break;
				case Side.Right:
					right = value;
					break;
				case Side.Top:
					top = value;
					break;
                default:
                    throw new ArgumentException("Unknown side", "side");
                }
            }
        }

        /// <summary>
        /// Example: SetSides(Side.Right, 5, 2) sets right to 5 and left to 2.
        /// </summary>
        public void SetSides(Side side, T value, T opposite) {
			switch (side) {
			case Side.Left:
				left = value;
				right = opposite;
				break;
			case Side.Bottom:
				bottom = value;
				top = opposite;
				break;
			case Side.Right:
				right = value;
				left = opposite;
				break;
			case Side.Top:
				top = value;
				bottom = opposite;
				break;
			default:
				throw new ArgumentException("Unknown side", "side");
			}
        }

        /// <summary>The layout code's other name for SetSides.</summary>
        public void Set(Side side, T value, T opposite) {
            SetSides(side, value, opposite);
        }

        internal static T Clone(T value) {
            // Null stays null; any other value must implement ICloneable or the cast throws
            // InvalidCastException, value types included.
            if (ReferenceEquals(value, null))
                return default(T);
            return (T)((ICloneable)value).Clone();
        }

        public IMutableSideValues<T> Clone(bool deep) {
            if (!deep)
                return new SideMap<T>(left, bottom, right, top);
            return new SideMap<T>(Clone(left), Clone(bottom), Clone(right), Clone(top));
        }
    }
}
