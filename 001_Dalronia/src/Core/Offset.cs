/*
 * Holds a pair of logical coordinates plus a separately settable position, and projects the pair
 * onto an Orientation's axes. X weights StartVector and Y weights EndVector, so for RightUp the
 * pair (3, 2) maps to (3, -2).
 */
using Dalronia.Core;

namespace Dalronia.Core
{
	internal class Offset {
			double x;
			double y;
			Point2D position;

			public Offset() {
			}

			public Offset(double x, double y) {
				this.x = x;
				this.y = y;
			}

			public Offset(Offset other)
				: this(other.x, other.y) {
				position = other.Position;
			}

			// Logical X协调
			public double X {
				get {
					return x;
				}

				set {
					x = value;
				}
			}

			// Logical Y协调
			public double Y {
				get {
					return y;
				}

				set {
					y = value;
				}
			}

			// 逻辑位置
			public Point2D Position {
				get {
					return position;
				}

				set {
					position = value;
				}
			}

			public static Point2D operator *(Offset offset, Orientation orientation) {
				return orientation.StartVector * offset.X + orientation.EndVector * offset.Y;
			}
	}

}
