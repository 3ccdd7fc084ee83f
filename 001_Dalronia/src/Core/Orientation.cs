/*
 * Models the eight ways two perpendicular flow directions can pair, as shared instances built once
 * when the type loads, and turns them into axis vectors, rotations and remapped single directions.
 * FromDirections looks an instance up, and Rotate swaps one instance for another by reference
 * identity. The indexer and the edge properties let callers ask for a signed axis vector by side.
 * The constructor is private, so these eight are the only instances, and callers must obtain them
 * through the static members.
 */
using System.Runtime.CompilerServices;

namespace Dalronia.Core
{
internal class Orientation
{
			/// <summary>
			/// Side for which the indexer yields (1, 0) in every instance. A Right2 start gives
			/// End, and a Left2 start gives Start, since minus (-1, 0) is (1, 0). A Right2 end
			/// gives AfterEdge, and a Left2 end gives Backward.
			/// </summary>
			SideKind horizontalEdge;		// X协调
			/// <summary>
			/// Likewise the side whose indexer vector is (0, -1), the Up vector. For DownRight it
			/// is Start, because minus the Down start vector (0, 1) is (0, -1).
			/// </summary>
			SideKind verticalEdge;		// Y协调
			FlowDirection startDirection;
			FlowDirection endDirection;

			static Orientation rightUp = new Orientation(FlowDirection.Right2, FlowDirection.Up);
			static Orientation leftUp = new Orientation(FlowDirection.Left2, FlowDirection.Up);
			static Orientation rightDown = new Orientation(FlowDirection.Right2, FlowDirection.Down);
			static Orientation leftDown = new Orientation(FlowDirection.Left2, FlowDirection.Down);
			static Orientation upRight = new Orientation(FlowDirection.Up, FlowDirection.Right2);
			static Orientation downRight = new Orientation(FlowDirection.Down, FlowDirection.Right2);
			static Orientation upLeft = new Orientation(FlowDirection.Up, FlowDirection.Left2);
			static Orientation downLeft = new Orientation(FlowDirection.Down, FlowDirection.Left2);
			/// <summary>
			/// Rows are picked by transform 0 to 7 and columns by the direction's byte value 0 to
			/// 4. Column 0 holds default(FlowDirection) in every row, and rows 4 through 7 repeat
			/// rows 2, 3, 0 and 1.
			/// </summary>
			static FlowDirection[][] directionTable = new FlowDirection[][] {
				new FlowDirection[] { default(FlowDirection), FlowDirection.Right2, FlowDirection.Left2, FlowDirection.Up, FlowDirection.Down },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Down, FlowDirection.Up, FlowDirection.Right2, FlowDirection.Left2 },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Left2, FlowDirection.Right2, FlowDirection.Down, FlowDirection.Up },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Up, FlowDirection.Down, FlowDirection.Left2, FlowDirection.Right2 },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Left2, FlowDirection.Right2, FlowDirection.Down, FlowDirection.Up },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Up, FlowDirection.Down, FlowDirection.Left2, FlowDirection.Right2 },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Right2, FlowDirection.Left2, FlowDirection.Up, FlowDirection.Down },
				new FlowDirection[] { default(FlowDirection), FlowDirection.Down, FlowDirection.Up, FlowDirection.Right2, FlowDirection.Left2 }
			};

			/// <summary>
			/// Each switch sets only one of the two edge fields, so both get set only when start
			/// and end lie on different axes, as all eight callers here pass. The default branches
			/// take Down.
			/// </summary>
			Orientation(FlowDirection start, FlowDirection end) {
				startDirection = start;
				endDirection = end;

				switch (start) {
				case FlowDirection.Right2: horizontalEdge = SideKind.End; break;
				case FlowDirection.Left2: horizontalEdge = SideKind.Start; break;
				case FlowDirection.Up: verticalEdge = SideKind.End; break;
				default: verticalEdge = SideKind.Start; break;
				}
				switch (end) {
				case FlowDirection.Right2: horizontalEdge = SideKind.AfterEdge; break;
				case FlowDirection.Left2: horizontalEdge = SideKind.Backward; break;
				case FlowDirection.Up: verticalEdge = SideKind.AfterEdge; break;
				default: verticalEdge = SideKind.Backward; break;
				}
			}

			// 返回水平或垂直偏移
			public Point2D this[SideKind side] {
				get {
					// End, and any unlisted value, falls through to StartVector. Backward and
					// Start negate the end and start vectors.
					switch (side) {
					case SideKind.Backward: return -1d * EndVector;
					case SideKind.AfterEdge: return EndVector;
					case SideKind.Start: return -1d * StartVector;
					}
					return StartVector;
				}
			}

			// X协调
			public SideKind HorizontalEdge {
				get {
					return horizontalEdge;
				}
			}

			// Y协调
			public SideKind VerticalEdge {
				get {
					return verticalEdge;
				}
			}

			public FlowDirection StartDirection {
				get {
					return startDirection;
				}
			}

			public FlowDirection EndDirection {
				get {
					return endDirection;
				}
			}

			/// <summary>
			/// Returns null when both directions share an axis, such as (Right2, Left2) or (Up,
			/// Up), so callers must check the result.
			/// </summary>
			public static Orientation FromDirections(FlowDirection start, FlowDirection end) {

				switch (start) {
				case FlowDirection.Right2:
					switch (end) {
					case FlowDirection.Up: return RightUp;
					case FlowDirection.Down: return RightDown;
					}
					break;

				case FlowDirection.Left2:
					switch (end) {
					case FlowDirection.Up: return LeftUp;
					case FlowDirection.Down: return LeftDown;
					}
					break;

				case FlowDirection.Up:
					switch (end) {
					case FlowDirection.Right2: return UpRight;
					case FlowDirection.Left2: return UpLeft;
					}
					break;

				case FlowDirection.Down:
					switch (end) {
					case FlowDirection.Right2: return DownRight;
					case FlowDirection.Left2: return DownLeft;
					}
					break;
				}
				return null;
			}

			/// <summary>
			/// Up is (0, -1), so y grows downward. Down and any unlisted value give (0, 1).
			/// </summary>
			private static Point2D DirectionVector(FlowDirection direction) {
				switch (direction) {
				case FlowDirection.Right2: return new Point2D(1d, 0d);
				case FlowDirection.Left2: return new Point2D(-1d, 0d);
				case FlowDirection.Up: return new Point2D(0d, -1d);
				}
				return new Point2D(0d, 1d);
			}

			public Point2D StartVector {
				get {
					return DirectionVector(startDirection);
				}
			}

			public Point2D EndVector {
				get {
					return DirectionVector(endDirection);
				}
			}

			public static Orientation RightUp {
				get {
					return rightUp;
				}
			}

			public static Orientation LeftUp {
				get {
					return leftUp;
				}
			}

			public static Orientation RightDown {
				get {
					return rightDown;
				}
			}

			public static Orientation LeftDown {
				get {
					return leftDown;
				}
			}

			public static Orientation UpRight {
				get {
					return upRight;
				}
			}

			public static Orientation DownRight {
				get {
					return downRight;
				}
			}

			public static Orientation UpLeft {
				get {
					return upLeft;
				}
			}

			public static Orientation DownLeft {
				get {
					return downLeft;
				}
			}

			/// <summary>
			/// Synchronized on a static method locks on the Orientation type, so concurrent calls
			/// run one at a time.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public static Orientation Rotate(Orientation orientation, int angle) {
				// Maps -90 to 270 and 450 to 90. Below -360 the remainder stays negative, and any
				// result other than 0, 90 or 180 (for example 45, or -450) takes the last branch
				// of each group, the one for 270.
				angle = (angle + 360) % 360;
				// Compares references against the eight instances. Each 90 step turns Right2 into
				// Down, Down into Left2, Left2 into Up and Up into Right2 in both components, so
				// RightUp at 90 becomes DownRight.
				if ((object)orientation == (object)RightUp) {
					if (angle == 0) {
						return RightUp;
					} else if (angle == 90) {
						return DownRight;
					} else if (angle == 180) {
						return LeftDown;
					} else {
						return UpLeft;
					}
				} else if ((object)orientation == (object)LeftUp) {
					if (angle == 0) {
						return LeftUp;
					} else if (angle == 90) {
						return UpRight;
					} else if (angle == 180) {
						return RightDown;
					} else {
						return DownLeft;
					}
				} else if ((object)orientation == (object)RightDown) {
					if (angle == 0) {
						return RightDown;
					} else if (angle == 90) {
						return DownLeft;
					} else if (angle == 180) {
						return LeftUp;
					} else {
						return UpRight;
					}
				} else if ((object)orientation == (object)LeftDown) {
					if (angle == 0) {
						return LeftDown;
					} else if (angle == 90) {
						return UpLeft;
					} else if (angle == 180) {
						return RightUp;
					} else {
						return DownRight;
					}
				} else if ((object)orientation == (object)UpRight) {
					if (angle == 0) {
						return UpRight;
					} else if (angle == 90) {
						return RightDown;
					} else if (angle == 180) {
						return DownLeft;
					} else {
						return LeftUp;
					}
				} else if ((object)orientation == (object)DownRight) {
					if (angle == 0) {
						return DownRight;
					} else if (angle == 90) {
						return LeftDown;
					} else if (angle == 180) {
						return UpLeft;
					} else {
						return RightUp;
					}
				} else if ((object)orientation == (object)UpLeft) {
					if (angle == 0) {
						return UpLeft;
					} else if (angle == 90) {
						return RightUp;
					} else if (angle == 180) {
						return DownRight;
					} else {
						return LeftDown;
					}
				} else {
					// Reached for DownLeft, and also for null or any other reference, which is
					// then treated as DownLeft.
					if (angle == 0) {
						return DownLeft;
					} else if (angle == 90) {
						return LeftUp;
					} else if (angle == 180) {
						return UpRight;
					} else {
						return RightDown;
					}
				}
			}

			/// <summary>
			/// Turns 90 at a time while angle is positive, so zero and negative angles return the
			/// direction unchanged and a partial step rounds up. For example, 45 turns once, and
			/// 180 turns Right2 to Down to Left2.
			/// </summary>
			public static FlowDirection RotateDirection(FlowDirection direction, int angle) {

				while (angle > 0) {
					angle -= 90;
					switch (direction) {
					case FlowDirection.Right2: direction = FlowDirection.Down; break;
					case FlowDirection.Down: direction = FlowDirection.Left2; break;
					case FlowDirection.Left2: direction = FlowDirection.Up; break;
					// Up, and any other value, becomes Right2.
					default: direction = FlowDirection.Right2; break;
					}
				}
				return direction;
			}

			/// <summary>
			/// A byte argument, as ResolveDirection passes, selects this overload over the int one.
			/// A transform above 7, or a direction value above 4, throws IndexOutOfRangeException.
			/// </summary>
			public static FlowDirection RotateDirection(FlowDirection direction, byte transform) {
				return directionTable[transform][(byte)direction];
			}

			// The text shaper's name: a glyph's transform byte (odd ones swap its width and height)
			// turns the unit's direction.
			public static FlowDirection ResolveDirection(FlowDirection direction, byte transform) {
				return RotateDirection(direction, transform);
			}

			/// <summary>
			/// IsHorizontal and IsVertical are exact complements, and both look only at the start
			/// direction.
			/// </summary>
			public bool IsHorizontal {
				get {
					return startDirection == FlowDirection.Right2 || startDirection == FlowDirection.Left2;
				}
			}

			public bool IsVertical {
				get {
					return startDirection != FlowDirection.Right2 && startDirection != FlowDirection.Left2;
				}
			}
}

}
