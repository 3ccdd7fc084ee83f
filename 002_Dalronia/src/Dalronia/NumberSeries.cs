/*
 * Represents an immutable sequence of doubles as a root value plus an optional list of further
 * values, with one shared instance standing for the empty series. The Create overloads build
 * longer series by concatenating or appending, TryParse reads values from a FormatTemplate, and
 * the private Next cursor feeds comparison, hashing and text output.
 */
using System;
using System.Collections.Generic;

namespace Dalronia {
	/// <summary>
	/// Immutable
	/// </summary>
	public class NumberSeries : IComparable<NumberSeries> {
		/// <summary>
		/// Root 0 with no list; Create(0) and the merging overloads hand back this instance so
		/// IsNullOrEmpty can test it by reference.
		/// </summary>
		private static readonly NumberSeries empty = new NumberSeries(0);

		private readonly double root;
		private readonly List<double> poly;
		
		internal NumberSeries(double root) {
			this.root = root;
		}

		internal NumberSeries(double root, List<double> poly) {
			this.root = root;
			this.poly = poly;
		}

		public static NumberSeries Create(double n) {
			if (n == 0) {
				return empty;
			}

			return new NumberSeries(n);
		}

		public static NumberSeries Create(NumberSeries index1, NumberSeries index2) {
			if (IsNullOrEmpty(index1)) {
				if (IsNullOrEmpty(index2)) {
					return empty;
				}

				return index2;
			}

			if (IsNullOrEmpty(index2)) {
				return index1;
			}

			// Result reads index1.root, index1's list, index2.root, then index2's list.
			List<double> list = new List<double>(Utils.Count(index1.poly) + 1 + Utils.Count(index2.poly));
			Utils.AddRange(list, index1.poly);
			list.Add(index2.root);
			Utils.AddRange(list, index2.poly);

			return new NumberSeries(index1.root, list);
		}
		
		public static NumberSeries Create(NumberSeries index1, double q) {
			if (IsNullOrEmpty(index1)) {
				if (q == 0) {
					return empty;
				}
				return new NumberSeries(q);
			}
			if (q == 0) {
				return index1;
			}

			List<double> list = new List<double>(Utils.Count(index1.poly) + 1);
			Utils.AddRange(list, index1.poly);
			list.Add(q);

			return new NumberSeries(index1.root, list);
		}

		public static bool TryParse(FormatTemplate tk, out NumberSeries index) {
			int pi = 0;

			double q;
			if (tk.IgnoreWhiteSpace(ref pi) && tk.Parse(ref pi, out q)) {
				if (tk.IgnoreWhiteSpace(ref pi)) {
					List<double> poly = new List<double>();
					for (; ; ) {
						double t;
						if (!tk.Parse(ref pi, out t)) {
							index = null;
							return false;
						}
						// Later zeros are not stored, and a leading zero root is replaced by the
						// first nonzero value read.
						if (t != 0) {
							if (q == 0) {
								q = t;
							}
							else {
								poly.Add(t);
							}

							if (!tk.IgnoreWhiteSpace(ref pi)) {
								break;
							}
						}
					}
					index = new NumberSeries(q, poly);
					return true;
				}
				else {
					index = new NumberSeries(q);
					return true;
				}
			}
			index = null;
			return false;
		}

		public static NumberSeries Empty {
			get {
				return empty;
			}
		}

		public static bool IsNullOrEmpty(NumberSeries index) {
			return ReferenceEquals(index, null) || ReferenceEquals(empty, index);
		}

		/// <summary>
		/// The cursor starts at -2: the first call yields the root unless it is zero, moving to -1,
		/// and later calls step through the list. q is reset to 0, so an exhausted series reads as
		/// trailing zeros.
		/// </summary>
		bool Next(ref int i, out double q) {
			q = 0;
			if (i == -2) {
				q = root;
				++i;
				if (q != 0) {
					return true;
				}
			}

			if (i < Utils.Count(poly) - 1) {
				++i;
				q = poly[i];
				return true;
			}
			return false;
		}

		public int CompareTo(NumberSeries index) {
			if (ReferenceEquals(index, null)) {
				throw new ArgumentNullException("index");
			}

			int i1 = -2;
			int i2 = -2;

			int n = 0;
			// A shorter series is padded with zeros, so {3} against {3, 2} compares 0 with 2 and
			// returns -1, while {3} against {3, -1} returns 1.
			while (n == 0) {
				double q1;
				bool b1 = Next(ref i1, out q1);
				double q2;
				bool b2 = index.Next(ref i2, out q2);
				if (!b1 && !b2) {
					break;
				}

				n = q1.CompareTo(q2);
			}

			return n;
		}

		public bool Equals(NumberSeries index) {
			if (ReferenceEquals(index, null)) return false;
			if (ReferenceEquals(index, this)) return true;

			return CompareTo(index) == 0;
		}

		public override bool Equals(Object obj) {
			return Equals(obj as NumberSeries);
		}

		public override int GetHashCode() {
			int h = 0;
			double q;
			int i = -2;
			while (Next(ref i, out q)) {
				// XOR ignores order, so {1, 2} and {2, 1} hash alike.
				h ^= q.GetHashCode();
			}

			return h;
		}

		public override string ToString() {
			double n;
			int i = -2;
			if (Next(ref i, out n)) {
				FormatBuilder sb = new FormatBuilder();
				sb.Append(n);

				while (Next(ref i, out n)) {
					sb.Append("; "); 
					sb.Append(n);
				}

				return sb.ToString();
			}

			// A series that yields nothing, such as the empty one, prints "0".
			return "0";
		}
		
	}

}
