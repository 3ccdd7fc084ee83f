/*
 * Models values as fuzzy numbers of three shapes (a shared empty value, a crisp point that is
 * plain or normal, and a trapezoid given by minimum, peak and maximum), each tagged with an
 * integer level, and folds several of them into one. The static Create and CreateFilled factories
 * choose the shape, collapsing equal bounds into a crisp point. Combine merges pairs left to
 * right. In a merge the higher level wins outright, while equal levels either add (at MaxLevel,
 * treated as unbounded) or pick a maximum or intersection.
 */
namespace Dalronia.Core {
	using System;

	internal abstract class FuzzyNumber {
		/// <summary>
		/// A level equal to MaxLevel marks a number as unbounded: equal-level merges then add
		/// values instead of taking a maximum or an intersection.
		/// </summary>
		public const int MaxLevel = Int32.MaxValue;
		public const int MinLevel = Int32.MinValue;

		protected abstract FuzzyNumber Merge(FuzzyNumber other, bool skipNormal);
		/// <summary>
		/// Merge priority: 0 for the empty value, 1 for crisp numbers (normal ones inherit it), 2
		/// for trapezoids. Combine calls Merge on the operand with the larger Order, so a Merge
		/// never sees a partner of higher Order.
		/// </summary>
		protected abstract int Order { get; }

		public abstract double Minimum { get; }
		public abstract double Peak { get; }

		public abstract double Maximum { get; }
		public abstract bool IsNormal { get; }
		public abstract int Level { get; }
		public abstract bool IsUnbounded { get; }
		public abstract double ToDouble(double position);
		public static FuzzyNumber None {
			get {
				return empty;
			}
		}

		public static bool IsNone(FuzzyNumber other) {
			return other == empty;
		}

		/// <summary>
		/// A normal number at MinLevel with value 0 collapses to the shared None, which every Merge
		/// treats as an identity.
		/// </summary>
		public static FuzzyNumber Create(double value, int level, bool normal) {
			if (normal) {
				if (level == MinLevel && value == 0.0) {
					return None;
				}

				return new NormalCrispNumber(value, level);
			} 
			return new CrispNumber(value, level);
		}
		public static FuzzyNumber Create(double minimum, double peak, double maximum, int level, bool normal) {
			// Equal bounds have no spread, so a crisp point is built instead of a degenerate
			// trapezoid, with the same MinLevel-and-zero rule as the single-value overload.
			if (minimum == peak && peak == maximum) {
				// same as a constant
				if (normal) {
					if (level == MinLevel && minimum == 0.0) {
						return None;
					}

					return new NormalCrispNumber(minimum, level);
				} 
				return new CrispNumber(minimum, level);
			}
			return new TrapezoidalNumber(minimum, peak, maximum, normal, level);
		}

		/// <summary>
		/// Fills NaN components, then clamps the order before calling Create. Each NaN bound takes
		/// the first non-NaN of peak, minimum and maximum, or 0 when all are NaN. Example: (5, NaN,
		/// 3) fills the peak with 5; then minimum 5 exceeds maximum 3, so peak and maximum become 5
		/// and the result is a crisp 5.
		/// </summary>
		public static FuzzyNumber CreateFilled(double minimum, double peak, double maximum, int level, bool normal) {			
			double ok = Double.NaN;

			if (!Double.IsNaN(peak)) {
				ok = peak;
			}
			else if (!Double.IsNaN(minimum)) {
				ok = minimum;
			}
			else if (!Double.IsNaN(maximum)) {
				ok = maximum;
			} else {
				ok = 0.0;
			}

			if (Double.IsNaN(ok)) {
				return empty;
			}

			if (Double.IsNaN(minimum)) {
				minimum = ok;
			}

			if (Double.IsNaN(peak)) {
				peak = ok;
			}

			if (Double.IsNaN(maximum)) {
				maximum = ok;
			}

			// Only one correction is applied: a minimum above the maximum collapses the shape onto
			// the minimum; otherwise the peak is clamped into [minimum, maximum].
			if (minimum > maximum) {
				maximum = peak = minimum;
			}
			else if (peak > maximum) { 
				peak = maximum;
			}
			else if (peak < minimum) {
				peak = minimum;
			}

			return Create(minimum, peak, maximum, level, normal);
		}

		public double DistanceFromMinimum(double position) {
			// returns 0 .. (maximum - minimum)
			return ToDouble(position) - Minimum;
		}

		/// <summary>
		/// An empty array gives None. A single element is returned as is, without the skipNormal
		/// filter.
		/// </summary>
		public static FuzzyNumber Combine(bool skipNormal, params FuzzyNumber[] numbers) {
			if (numbers.Length > 0) {
				FuzzyNumber result = numbers[0];

				for (int i = 1; i < numbers.Length; i++) {
					result = Combine(result, numbers[i], skipNormal);
				}

				return result;
			}
			else {
				return None;
			}
		}

		/// <summary>
		/// Null operands, and normal ones when skipNormal is set, are dropped, and if both drop the
		/// result is None. A tie in Order goes to second.Merge(first).
		/// </summary>
		public static FuzzyNumber Combine(FuzzyNumber first, FuzzyNumber second, bool skipNormal) {
			if (first == null || (skipNormal && first.IsNormal)) {
				if (second == null || (skipNormal && second.IsNormal)) {
					return None;
				}
				else {
					return second;
				}
			}
			else {
				if (second == null || (skipNormal && second.IsNormal)) {
					return first;
				}
				else if (first.Order > second.Order) {
					return first.Merge(second, skipNormal);
				}
				else {
					return second.Merge(first, skipNormal);
				}
			}
		}

		/// <summary>
		/// Zero everywhere, at level 0, and normal, so skipNormal filtering discards it. Combine
		/// reaches its Merge only when both operands are empty.
		/// </summary>
		private class EmptyNumber : FuzzyNumber {
			protected override FuzzyNumber Merge(FuzzyNumber other, bool skipNormal) {
				return None;
			}

			protected override int Order {
				get {
					return 0;
				}
			}

			public override double Minimum {
				get {
					return 0.0;
				}
			}

			public override double Peak {
				get {
					return 0.0;
				}
			}

			public override double Maximum {
				get {
					return 0.0;				
				}
			}

			public override bool IsNormal {
				get {
					return true;
				}
			}

			public override bool IsUnbounded {
				get {
					return false;				
				}
			}

			public override int Level {
				get {
					return 0;
				}
			}

			public override double ToDouble(double position) {
				return 0.0;
			}
		}

		private static FuzzyNumber empty = new EmptyNumber();

		// represents one parameter value
		private class CrispNumber : FuzzyNumber {
			private double value;
			private int level;

			/// <summary>
			/// The higher level wins unchanged. At equal levels an unbounded number adds the
			/// other's peak, and a bounded one keeps the larger. Example: values 2 and 5 at level 3
			/// give a new crisp 5, while at MaxLevel they give 7.
			/// </summary>
			protected override FuzzyNumber Merge(FuzzyNumber other, bool skipNormal) {
				if (other == null || other == None || (skipNormal && other.IsNormal)) {
					return this;
				}
				else {
					if (this.level > other.Level) {
						// on top
						return this;
					}
					else if (this.level < other.Level) {
						// on bottom                        
						// select the one on top
						return other;
					} 

					if (IsUnbounded) {
						return new CrispNumber(value + other.Peak, level);
					}
					else {
						return new CrispNumber(Math.Max(value, other.Peak), level);
					}
				}
			}

			protected override int Order {
				get {
					return 1;
				}
			}

			public CrispNumber(double value, int level) {
				this.value = value;
				this.level = level;
			}

			public override double Minimum {
				get {
					return value;
				}
			}

			public override double Peak {
				get {
					return value;
				}
			}

			public override double Maximum {
				get {
					return value;				
				}
			}

			public override int Level {
				get {
					return level;
				}
			}

			public override bool IsUnbounded {
				get {
					return level == Int32.MaxValue;
				}
			}

			public override bool IsNormal {
				get {
					return false;
				}				
			}

			public override double ToDouble(double position) {
				return value;
			}
		}


		// represents one parameter value
		private class NormalCrispNumber : CrispNumber {
			/// <summary>
			/// skipNormal is not consulted here; Combine has already applied it. Against another
			/// normal number at an equal bounded level, the larger peak wins, with other winning a
			/// tie. Against a non-normal number the result is a plain CrispNumber, so normality is
			/// lost even when this side wins on level.
			/// </summary>
			protected override FuzzyNumber Merge(FuzzyNumber other, bool skipNormal) {
				if (other == None) {
					return this;
				}
				if (other.IsNormal) {
					if (this.Level > other.Level) {
						// on top
						return this;
					} else if (this.Level < other.Level) {
						// on bottom                        
						// select the one on top
						return other;
					}

					if (IsUnbounded) {
						return new NormalCrispNumber(Peak + other.Peak, this.Level);
					}
					else {
						if (Peak > other.Peak) {
							return this;
						}
						else {
							return other;
						}
					}
				}
				else {
					if (this.Level > other.Level) {
						return new CrispNumber(Peak, this.Level);
					} 
					
					if (this.Level < other.Level) {
						// on bottom                        
						// select the one on top
						return other;
					}

					if (IsUnbounded) {
						return new CrispNumber(Peak + other.Peak, this.Level);
					}
					else {
						return new CrispNumber(Math.Max(Peak, other.Peak), this.Level);
					}
				}
			}


			public NormalCrispNumber(double value, int level) : base(value, level) {
				
			}


			public override bool IsNormal {
				get {
					return true;
				}				
			}
		}

		// represents weight
		private class TrapezoidalNumber : FuzzyNumber {
			protected override int Order {
				get {
					return 2;
				}
			}
			
			private double minimum, peak, maximum;
			private int level;
			private bool normal;

			public override bool IsNormal {
				get {
					return normal;
				}
			}
		
			public override double Minimum {
				get {
					return minimum;
				}
			}

			public override double Peak {
				get {
					return peak;
				}
			}

			public override double Maximum {
				get {
					return maximum;
				}
			}


			public override int Level {
				get {
					return level;
				}
			}

			public override bool IsUnbounded {
				get {
					return level == Int32.MaxValue;
				}
			}

			/// <summary>
			/// With skipNormal a normal trapezoid gives way: to empty if the partner is skipped
			/// too, otherwise to the partner. At equal levels an unbounded pair adds
			/// component-wise. Otherwise the shapes intersect through CreateFilled, taking the
			/// largest minimum, the averaged peak and the smallest maximum; (0, 2, 6) and (1, 4, 5)
			/// give (1, 3, 5). The result is normal only if both inputs are.
			/// </summary>
			protected override FuzzyNumber Merge(FuzzyNumber other, bool skipNormal) {
				if (other == null || other == empty || (skipNormal && other.IsNormal)) {
					if (skipNormal && normal) {
						return empty;
					}
					else {
						return this;
					}
				}
				else {
					
					if (skipNormal && normal) {
						return other;
					}
					else {
						if (this.level > other.Level) {
							// on top
							return this;
						}
						else if (this.level < other.Level) {
							// on bottom                        
							// select the one on top
							return other;
						}

						if (IsUnbounded) {
							return Create(minimum + other.Minimum, peak + other.Peak, maximum + other.Maximum, this.level, normal && other.IsNormal);
						}
						else {
							return CreateFilled(Math.Max(minimum, other.Minimum), (peak + other.Peak) * 0.5, Math.Min(maximum, other.Maximum), this.level, normal && other.IsNormal);
						}
					}
				}
			}
			
			public TrapezoidalNumber(double minimum, double peak, double maximum, bool normal, int level) {
				this.minimum = minimum;
				this.peak = peak;
				this.maximum = maximum;
				this.level = level;
				this.normal = normal;
			}

			/// <summary>
			/// Linear in two halves: -1 gives the minimum, 0 the peak and 1 the maximum, with
			/// positions beyond ±1 clamped. For (0, 2, 6), -0.5 gives 1 and 0.5 gives 4.
			/// </summary>
			public override double ToDouble(double position) { 
				if (position < 0) {
					if (position <=-1.0) {
						return minimum;
					}
					return (peak - minimum) * position + peak;
				} 
					
				if (position >= 1.0) {
					return maximum;
				}

				return (maximum - peak) * position + peak;
			}
		}
	}

}
