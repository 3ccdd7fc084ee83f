/*
 * Sparse per-index table of transform entries. The indexer creates an entry on first access, so
 * lookups never return null. Each entry starts with every number NaN and the flag cleared.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Svg.Elements {
	class TransformTable {

		public class ElementTransform {
			public ElementTransform() {
				// NaN marks a value as unset, and both IsNaN and Rotate rely on that.
				OffsetX = OffsetY = ScaleX = ScaleY = rotate = double.NaN;
			}

			public double OffsetX, OffsetY, ScaleX, ScaleY;
			private double rotate;
			public bool IsDefined;

			// The names the text-path layout gives the same fields: absolute x/y, relative dx/dy
			// and the chunk-start flag.
			public double X { get { return OffsetX; } set { OffsetX = value; } }
			public double Y { get { return OffsetY; } set { OffsetY = value; } }
			public double Dx { get { return ScaleX; } set { ScaleX = value; } }
			public double Dy { get { return ScaleY; } set { ScaleY = value; } }
			public bool StartsChunk { get { return IsDefined; } set { IsDefined = value; } }

			/// <summary>
			/// True only when every number is still NaN and the flag is false, meaning nothing has
			/// been assigned.
			/// </summary>
			public bool IsNaN() {
				if (!double.IsNaN(OffsetX) ||
					!double.IsNaN(OffsetY) ||
					!double.IsNaN(ScaleX) ||
					!double.IsNaN(ScaleY) ||
					!double.IsNaN(rotate) ||
					IsDefined)
					return false;
				return true;
			}

			public double Rotate {
				get {
					if (!double.IsNaN(rotate))
						return rotate;
					// An unset rotation reads as 0, while IsNaN still treats it as unset.
					return 0;
				}
				set { rotate = value; }
			}

		}

		public ElementTransform this[int index] {
			get {
				ElementTransform transform;
				// Reading an index adds an entry, so even read-only access grows the table.
				if (!transforms.TryGetValue(index, out transform))
					transforms.Add(index, transform = new ElementTransform());
				return transform;
			}
		}

		Dictionary<int, ElementTransform> transforms = new Dictionary<int, ElementTransform>();
	}
}
