/*
 * A length range made of minimum, optimum and maximum, where a NaN bound leaves that side
 * unconstrained. Intervals are summed from layout metric data, intersected pairwise with Combine
 * and resolved to one length by GetLength. The nested PrioritizedInterval lets competing settings
 * overwrite each component by priority before it produces a plain Interval.
 */
namespace Dalronia {
	using Extents = Dalronia.Formatting.Layout.MetricNode;
	using Sentinels = Dalronia.TextData;
	public class Interval {
		public double
			min,
			Value,
			max;

		public double Minimum { get { return min; } set { min = value; } }
		public double Optimum { get { return Value; } set { Value = value; } }
		public double Maximum { get { return max; } set { max = value; } }

		public bool Contains(double length) {
			return (double.IsNaN(min) || length >= min) && (double.IsNaN(max) || length <= max);
		}

		public Interval(double value) {
			min = Value = max = value;
		}

		public Interval(double min, double value, double max) {
			this.min = min;
			this.Value = value;
			this.max = max;
		}

		/// <summary>
		/// Maps x onto -1..1. It is -1 at or below min, rises linearly to 0 at value, then to 1 at
		/// max, and is 1 above max. With 0, 10, 20, x = 5 gives -0.5 and x = 15 gives 0.5.
		/// </summary>
		public static double ToSignedRatio(double x, double min, double value, double max) {
			if (x <= min) {
				return -1.0;
			}
			if (x <= value) {
				return -1 + (x - min) / (value - min);
			}
			if (x <= max) {
				return (x - value) / (max - value);
			}
			return 1;
		}

		public void Add(Extents.Data data) {
			min += data.min;
			Value += data.Value;
			max += data.max;
		}
		public void AddExtended(Extents.Data data) {
			min += data.min;
			Value += data.Value;
			max += data.max;
			// Space before and after are added only when present and not equal to the shared
			// default box data.
			if (data.SpaceBefore != null && data.SpaceBefore != Sentinels.DefaultBoxData) {
				min += data.SpaceBefore.Min;
				Value += data.SpaceBefore.Optimum;
				max += data.SpaceBefore.Max;
			}
			if (data.SpaceAfter != null && data.SpaceAfter != Sentinels.DefaultBoxData) {
				min += data.SpaceAfter.Min;
				Value += data.SpaceAfter.Optimum;
				max += data.SpaceAfter.Max;
			}
		}

		/// <summary>
		/// Comparisons with NaN are false, so a NaN bound leaves Value as it is. When min exceeds
		/// max the second check wins: min 5, max 3 and Value 4 end as 3.
		/// </summary>
		public void ClampValue() {
			if (Value < min) {
				Value = min;
			}
			if (Value > max) {
				Value = max;
			}
		}

		/// <summary>
		/// Example: with Value NaN, min 2 and max 8, a preferred 10 returns 8.
		/// </summary>
		public double GetLength(double preferred) {
			if (!double.IsNaN(Value)) {
				return Value;
			}
			if (!double.IsNaN(min) && preferred < min) {
				return min;
			}
			if (!double.IsNaN(max) && preferred > max) {
				return max;
			}
			return preferred;
		}

		public bool IsNaN {
			get { return double.IsNaN(Value) && double.IsNaN(min) && double.IsNaN(max); }
		}

		/// <summary>
		/// Narrows to the intersection by taking the larger minimum and the smaller maximum. An
		/// unset (NaN) current bound is simply replaced.
		/// </summary>
		public void Combine(double newMin, double newMax) {
			if (double.IsNaN(min) || newMin > min) {
				min = newMin;
			}
			if (double.IsNaN(max) || newMax < max) {
				max = newMax;
			}
			ClampValue();
		}

		public void Combine(Interval a) {
			Combine(a.min, a.max);
			ClampValue();
			// Passing the narrowed bounds back leaves both intervals holding the same
			// intersection.
			a.Combine(min, max);
			a.ClampValue();
		}

		public class PrioritizedInterval : Interval {
			private int 
				minPriority,
				valuePriority,
				maxPriority;

			public PrioritizedInterval(double value) : base(value) {
			}

			public Interval Create() {
				// Widens the bounds to include Value before copying, which also changes this
				// instance.
				if (min > Value) {
					min = Value;
				}
				if (max < Value) {
					max = Value;
				}
				return new Interval(min, Value, max);
			}

			/// <summary>
			/// Each selected component changes only when priority is at least the one that last set
			/// it, starting from 0. Equal priorities therefore let the later call win.
			/// </summary>
			public void Set(double value, int priority, bool setMin, bool setValue, bool setMax) {
				if (setMin && priority >= minPriority) {
					min = value;
					minPriority = priority;
				}
				if (setValue && priority >= valuePriority) {
					Value = value;
					valuePriority = priority;
				}
				if (setMax && priority >= maxPriority) {
					max = value;
					maxPriority = priority;
				}
			}
		}

		public bool IsWithinRange(double x) {
			// NaN bounds always pass, but a NaN Value fails the last test, making the result
			// false.
			return !(x < min) && !(x > max) && x <= Value;
		}
	}
}
