/*
 * Models a value as a triangle of Low, Mid and High points with an integer rank. A value can be
 * negated, and then it applies only when neither of two boolean edge flags is set. Data settles
 * conflicts in Merge and Normalize: the higher rank wins, then the higher Mid, and equal Mids
 * intersect their ranges. SimpleFuzzy pairs one Data with a negation flag, while CompositeFuzzy
 * keeps a Data for each of the four (first, second) flag pairs and folds values in from the left
 * or right edge. The nested builders collect level-tagged updates, reconcile the three points and
 * hand out instances through an optional counting set.
 */
namespace Dalronia {
	public abstract class TextData {
		/// <summary>
		/// At this rank, Merge adds equal-ranked triangles point by point instead of choosing one,
		/// Normalize keeps both sides, and ToString prints "force".
		/// </summary>
		public const int ForcedPriority = int.MaxValue;
		/// <summary>
		/// The ranks a margin accumulator gives its value: Auto, the rank of an "auto" margin (a negated zero at rank 0 reads as empty).
		/// </summary>
		public static class Modes {
			public const int Auto = 0;
		}
		/// <summary>
		/// A zero triangle at the lowest int rank, so Merge lets any other rank beat it; checks
		/// against it here use reference identity, not Equals.
		/// </summary>
		public static readonly Data EmptyData = new Data(0, 0, 0, int.MinValue);
		/// <summary>
		/// Wraps EmptyData negated, so the indexer yields EmptyData for every flag pair; Merge and
		/// the Union methods skip it by reference.
		/// </summary>
		public static readonly SimpleFuzzy Empty = new SimpleFuzzy(EmptyData, true);
		/// <summary>
		/// The shared default spacing (EmptyData) under the name the box layout compares with.
		/// </summary>
		public static readonly Data DefaultBoxData = EmptyData;
		public abstract bool IsEmpty { get; }
		/// <summary>
		/// Equals and GetHashCode use all four values, so separately built equal triangles are
		/// equal, while the composite slot checks compare references.
		/// </summary>
		public class Data : System.IEquatable<Data> {
			internal double Low;
			internal double Mid;
			internal double High;
			/// <summary>
			/// Уровень значения: значения с одиинаковым уровнем расчитываются как MIN,MED,MAX;
			/// если уровень первого значения ниже, то это значение игнорируется.
			/// </summary>
			int rank; // level
			/// <summary>
			/// Each point and the rank remember the level that last set them. An update applies
			/// only at that level or higher, so later writes at the same level win. Example: after
			/// UpdateLow(5, 2), UpdateLow(3, 1) is ignored but UpdateLow(3, 2) sets Low to 3.
			/// </summary>
			public class TriangularBuilder : Data {
				int lowLevel;
				int midLevel;
				int highLevel;
				int rankLevel;
				readonly Dalronia.Collections.Set<Data> set;
				readonly Data initial;
				public TriangularBuilder(Dalronia.Collections.Set<Data> set, Data initial) {
					this.set = set;
					this.initial = initial;
					Reset();
				}
				public void UpdateLow(double low, int level) { if (level >= this.lowLevel) { this.Low = low; this.lowLevel = level; } }
				public void UpdateMode(double mid, int level) { if (level >= this.midLevel) { this.Mid = mid; this.midLevel = level; } }
				public void UpdateHigh(double high, int level) { if (level >= this.highLevel) { this.High = high; this.highLevel = level; } }
				public void UpdateRank(int value, int level) { if (level >= this.rankLevel) { this.rank = value; this.rankLevel = level; } }
				public Data Initial { get { return initial; } }
				/// <summary>
				/// Stamps all four levels with level, so afterwards only updates at that level or
				/// higher change the copied values.
				/// </summary>
				public void Set(Data source, int level) {
					Low = source.Low;
					Mid = source.Mid;
					High = source.High;
					this.rank = source.rank;
					lowLevel = midLevel = highLevel = rankLevel = level; // uninitialized values
				}
				/// <summary>
				/// Routes one value to any chosen subset of the points through the level-checked
				/// updaters; the rank is left as it is.
				/// </summary>
				public void Set(double value, bool low, bool mid, bool high, int level) {
					if (low) UpdateLow(value, level);
					if (mid) UpdateMode(value, level);
					if (high) UpdateHigh(value, level);
				}
				/// <summary>
				/// Restores the initial triangle at level 0, so any update at level 0 or above can
				/// overwrite it.
				/// </summary>
				public void Reset() { Set(initial, 0); }
				/// <summary>
				/// Bounds still at level 0 take Mid when Mid was set above level 0. Then each
				/// out-of-order pair keeps the point with the higher level and moves the other onto
				/// it; on a tie, Mid beats either bound and Low beats High. Example: Low 5 at level
				/// 1, Mid 3 at level 2, High unset: High becomes 3, then 5 &gt; 3 with High's lower
				/// level gives High 5, then Low 5 &gt; Mid 3 with Mid's higher level gives Low 3,
				/// ending at 3;3;5.
				/// </summary>
				public void Reconcile() {
					if (this.lowLevel == 0 && this.midLevel > 0) this.Low = this.Mid;
					if (this.highLevel == 0 && this.midLevel > 0) this.High = this.Mid;
					if (this.Low > this.High) {
						if (this.highLevel > this.lowLevel) this.Low = this.High;
						else this.High = this.Low;
					}
					if (this.Low > this.Mid) {
						if (this.lowLevel > this.midLevel) this.Mid = this.Low;
						else this.Low = this.Mid;
					}
					if (this.High < this.Mid) {
						if (this.highLevel > this.midLevel) this.Mid = this.High;
						else this.High = this.Mid;
					}
				}
				/// <summary>
				/// Reconciles first, so what it hands out is ordered. With a set, an equal entry
				/// has its count raised and its stored instance returned; otherwise a copy is added
				/// with count 1. Without a set, a fresh copy is returned and the builder is reset.
				/// The builder itself is not returned.
				/// </summary>
				public Data Create() {
					Reconcile();
					if (set != null) {
						int hash = set.GetHashCode(this);
						int index = set.FindEntry(this, hash);
						if (index != -1) {
							++set.Entries[index].value;
							return set.Entries[index].Key;
						} else {
							Data data = new Data(this);
							set.AddEntry(hash, data, 1);
							return data;
						}
					} else {
						Data data = new Data(this);
						Reset();
						return data;
					}
				}
			}
			Data() { }
			/// <summary>
			/// Copies the points and rank but none of the builder's levels.
			/// </summary>
			Data(TriangularBuilder source) {
				Low = source.Low;
				Mid = source.Mid;
				High = source.High;
				rank = source.rank;
			}
			public Data(double low, double mid, double high, int rank) {
				this.High = high;
				this.Low = low;
				this.Mid = mid;
				this.rank = rank;
			}
			public Data(double value, int rank) {
				this.Low = this.Mid = this.High = value;
				this.rank = rank;
			}
			/// <summary>
			/// Mode and Optimum both read Mid, and Rank and Unit both read rank.
			/// </summary>
			public double Min { get { return Low; } }
			public double Mode { get { return Mid; } }
			public double Optimum { get { return Mid; } }
			public double Max { get { return High; } }
			public int Rank { get { return rank; } }
			public int Unit { get { return rank; } }

			/// <summary>
			/// Maps position onto the triangle: -1 gives Low, 0 gives Mid, 1 gives High, linear in
			/// between and clamped outside. Example with 2;4;10: -0.5 gives 2 + 0.5 * 2 = 3, and
			/// 0.5 gives 4 + 0.5 * 6 = 7.
			/// </summary>
			public double GetLength(double position) {
				if (position <= -1) {
					return Low;
				} else if (position <= 0) {
					return Low + (1 + position) * (Mid - Low);
				} else if (position <= 1) {
					return Mid + (position) * (High - Mid);
				} else {
					return High;
				}
			}
			public bool IsZero() { return Low == 0 && Mid == 0 && High == 0; }
			/// <summary>
			/// Prints a single number when all three points coincide, otherwise all three, each to
			/// two decimals, with the rank in brackets.
			/// </summary>
			public override string ToString() {
				if (ReferenceEquals(this, EmptyData)) return "#empty";
				if (Low == Mid && Mid == High) return string.Format("{0:f2}[{1}]", Low, rank == ForcedPriority ? "force" : rank.ToString());
				return string.Format("{0:f2};{1:f2};{2:f2}[{3}]", Low, Mid, High, rank == ForcedPriority ? "force" : rank.ToString());
			}

			public bool Equals(Data other) {
				if (ReferenceEquals(null, other)) return false;
				if (ReferenceEquals(this, other)) return true;
				return other.Low == Low && other.Mid == Mid && other.High == High && other.rank == rank;
			}
			public override bool Equals(object other) {
				if (ReferenceEquals(null, other)) return false;
				if (ReferenceEquals(this, other)) return true;
				return this.Equals(other as Data);
			}
			public override int GetHashCode() {
				// Multiply-by-397 and xor steps run unchecked, so overflow wraps instead of
				// throwing.
				unchecked {
					int result = Low.GetHashCode();
					result = (result * 397) ^ Mid.GetHashCode();
					result = (result * 397) ^ High.GetHashCode();
					result = (result * 397) ^ rank;
					return result;
				}
			}
			/// <summary>
			/// Settles a pair in place and returns early when first is null or EmptyData. The
			/// lower-ranked side becomes EmptyData, and at ForcedPriority both stay. Otherwise the
			/// higher Mid ends in second, and equal Mids leave second as the intersection with
			/// first emptied. Example: 1;3;6 and 2;3;5 at one rank give second 2;3;5.
			/// </summary>
			public static void Normalize(ref Data first, ref Data second) {
				if (first == null || first == EmptyData) return;
				if (first.rank < second.rank) { first = EmptyData; return; } // more powerfull data
				if (first.rank > second.rank) { second = EmptyData; return; } // more powerfull data
				if (first.rank == ForcedPriority) return; // always more powerfull
				if (first.Mid > second.Mid) { second = first; first = EmptyData; return; }
				if (first.Mid < second.Mid) { first = EmptyData; return; }
				double low = System.Math.Max(first.Low, second.Low);
				double high = System.Math.Min(first.High, second.High);
				second = new Data(low, first.Mid, high, first.rank);
				first = EmptyData;
			}
			
			/// <summary>
			/// Chooses without changing either input. The higher rank wins, and when both ranks are
			/// int.MinValue first is returned. ForcedPriority values add unless one is all zero;
			/// otherwise the higher Mid wins and equal Mids intersect. An input that already equals
			/// the intersection is returned itself, so reference checks on slots still match.
			/// Example: 1;3;5 and 2;3;4 at rank 2 give 2..4, returning second.
			/// </summary>
			public static Data Merge(Data first, Data second) {
				if (first.rank < second.rank) return second;
				if (first.rank == int.MinValue) return first;
				if (first.rank > second.rank) return first;
				if (first.rank == ForcedPriority) {
					if (first.IsZero()) return second;
					if (second.IsZero()) return first;
					return new Data(
						first.Low + second.Low,
						first.Mid + second.Mid,
						first.High + second.High,
						ForcedPriority);
				}
				if (first.Mid > second.Mid) return first;
				if (first.Mid < second.Mid) return second;
				double low = System.Math.Max(first.Low, second.Low);
				double high = System.Math.Min(first.High, second.High);
				if (first.Low == low && first.High == high) return first;
				if (second.Low == low && second.High == high) return second;
				return new Data(low, first.Mid, high, first.rank);
			}
		}
		/// <summary>
		/// Unnegated, one triangle serves all four flag pairs; negated, only (false, false) reads
		/// it and every other pair reads EmptyData.
		/// </summary>
		public class SimpleFuzzy : TextData, System.IEquatable<SimpleFuzzy> {
			private readonly Data data;
			private bool negated;
			public SimpleFuzzy(Data data, bool negated) {
				this.data = data;
				this.negated = negated;
			}
			/// <summary>
			/// Uses the TriangularBuilder it is given as its data and adds a negation flag under
			/// the same level rule as the points.
			/// </summary>
			public class SimpleBuilder : SimpleFuzzy {
				int negatedLevel;
				readonly Dalronia.Collections.Set<SimpleFuzzy> set;
				readonly SimpleFuzzy initial;
				public SimpleBuilder(Data.TriangularBuilder data, Dalronia.Collections.Set<SimpleFuzzy> set, SimpleFuzzy initial)
					: base(data, true) {
					this.set = set;
					this.initial = initial;
					Reset();
				}
				public void UpdateNegated(bool negated, int level) { if (level >= this.negatedLevel) { this.negated = negated; this.negatedLevel = level; } }
				/// <summary>
				/// Copies the source through value * scale + add on each point at one level; rank
				/// and negation pass through unscaled. Example: 1;2;3 with scale 2 and add 1 gives
				/// 3;5;7.
				/// </summary>
				public void UpdateFrom(SimpleFuzzy source, int level, double add, double scale) {
					UpdateNegated(source.negated, level);
					this.Data.UpdateLow(source.data.Low * scale + add, level);
					this.Data.UpdateMode(source.data.Mid * scale + add, level);
					this.Data.UpdateHigh(source.data.High * scale + add, level);
					this.Data.UpdateRank(source.data.Rank, level);
				}
				/// <summary>
				/// Casts back to the builder passed to the constructor, so updates reach that same
				/// triangle.
				/// </summary>
				public Data.TriangularBuilder Data {
					get {
						return (Data.TriangularBuilder)data;
					}
				}
				public void Set(SimpleFuzzy source, int level) {
					this.negated = source.negated;
					this.negatedLevel = level;
					this.Data.Set(source.data, level);
				}
				public void Reset() { Set(initial, 0); }
				/// <summary>
				/// Reconciles, then interns the whole value in its own set as
				/// TriangularBuilder.Create does. A new result takes its Data from the data
				/// builder's Create, which interns in that builder's own set. The final Reset
				/// returns both negation and points to their initial values.
				/// </summary>
				public SimpleFuzzy Create() {
					this.Data.Reconcile();
					SimpleFuzzy result;
					if (set != null) {
						int hash = set.GetHashCode(this);
						int index = set.FindEntry(this, hash);
						if (index != -1) {
							++set.Entries[index].value;
							result = set.Entries[index].Key;
						} else {
							result = new SimpleFuzzy(this.Data.Create(), negated);
							set.AddEntry(hash, result, 1);
						}
					} else {
						result = new SimpleFuzzy(this.Data.Create(), negated);
					}
					Reset();
					return result;
				}
			}
			public override Data this[bool first, bool second] { get { return negated && (first || second) ? EmptyData : data; } }
			public override bool IsNegated { get { return negated; } }
			public Data Data { get { return data; } }

			public override bool IsEmpty {
				// Negated all-zero at rank 0 is also empty, besides Empty itself and a negated
				// EmptyData.
				get { return this == Empty || ((data == EmptyData && negated) || (data.IsZero() && data.Rank == 0 && negated)); }
			}
			public bool Equals(SimpleFuzzy other) {
				if (ReferenceEquals(null, other)) return false;
				if (ReferenceEquals(this, other)) return true;
				return Utils.Equals<Data>(other.data, data) && other.negated == negated;
			}
			public override bool Equals(object other) {
				if (ReferenceEquals(null, other)) return false;
				if (ReferenceEquals(this, other)) return true;
				return this.Equals(other as SimpleFuzzy);
			}
			public override int GetHashCode() {
				unchecked {
					int result = 0;
					result = (result * 397) ^ data.GetHashCode();
					result = (result * 397) ^ negated.GetHashCode();
					return result;
				}
			}
			public override string ToString() {
				if (ReferenceEquals(this, Empty)) return "#empty";
				// A trailing "?" marks a negated value.
				if (negated) return data + "?";
				return data.ToString();
			}
		}
		
		public static TextData Create(double low, double mid, double high, int rank, bool negated) {
			return new SimpleFuzzy(new Data(low, mid, high, rank), negated);
		}

		/// <summary>
		/// Mixed negation needs a composite. negatedFirst empties the pairs with first true, and
		/// negatedSecond the pairs with second true. Example: negatedFirst alone leaves data only
		/// in FalseTrue and FalseFalse, and the empty TrueTrue makes IsNegated true.
		/// </summary>
		public static TextData Create(Data data, bool negatedFirst, bool negatedSecond) {
			if (negatedFirst == negatedSecond) return new SimpleFuzzy(data, negatedFirst);
			CompositeFuzzy result = new CompositeFuzzy(data);
			if (negatedFirst) result.TrueFalse = result.TrueTrue = EmptyData;
			if (negatedSecond) result.FalseTrue = result.TrueTrue = EmptyData;
			return result;
		}

		public static TextData Create(double value, int rank, bool negated) { return Create(value, value, value, rank, negated); }

		public static TextData Combine() { return new CompositeFuzzy(); }
		
		/// <summary>
		/// Folds the items left to right, each arriving through UnionRight.
		/// </summary>
		public static TextData Combine(params TextData[] items) {
			CompositeFuzzy result = new CompositeFuzzy();
			foreach (TextData item in items) result.UnionRight(item);
			return result;
		}

		public abstract TextData.Data this[bool first, bool second] { get; }

		/// <summary>
		/// Selects the slot for the flag pair, then interpolates within it.
		/// </summary>
		public double GetLength(bool first, bool second, double position) {
			return this[first, second].GetLength(position);
		}
		public abstract bool IsNegated { get; }
		/// <summary>
		/// A null or Empty side returns the other. Two simple values with equal negation stay
		/// simple with merged triangles. Any other mix puts first in from the left and second from
		/// the right into an empty composite, treating a non-simple value as CompositeFuzzy.
		/// </summary>
		public static TextData Merge(TextData first, TextData second) {
			if (first == null || first == Empty) return second;
			if (second == null || second == Empty) return first;
			SimpleFuzzy l1 = first as SimpleFuzzy;
			SimpleFuzzy l2 = second as SimpleFuzzy;
			if (l1 != null && l2 != null && l1.IsNegated == l2.IsNegated) return new SimpleFuzzy(Data.Merge(l1.Data, l2.Data), l1.IsNegated);
			CompositeFuzzy result = new CompositeFuzzy();
			if (l1 != null) result.UnionLeft(l1.Data, l1.IsNegated); else result.UnionLeft((CompositeFuzzy)first);
			if (l2 != null) result.UnionRight(l2.Data, l2.IsNegated); else result.UnionRight((CompositeFuzzy)second);
			return result;
		}

		/// <summary>
		/// CompositeFuzzy overrides this to copy its slots; other values return themselves.
		/// </summary>
		public virtual TextData Clone() { return this; }
		/// <summary>
		/// A null source clears target; otherwise target is reused when present and allocated when
		/// not.
		/// </summary>
		internal static void Set(ref CompositeFuzzy target, CompositeFuzzy source) {
			if (source == null) {
				target = null;
			} else if (target == null) {
				target = new CompositeFuzzy(source);
			} else {
				target.Set(source);
			}
		}

		/// <summary>
		/// When two slots share one reference, the union methods merge once and assign the result
		/// to both, so the sharing check stays true afterwards.
		/// </summary>
		internal class CompositeFuzzy : TextData {
			internal Data TrueTrue;
			internal Data TrueFalse;
			internal Data FalseTrue;
			internal Data FalseFalse;

			public CompositeFuzzy(CompositeFuzzy source) { Set(source); }
			public CompositeFuzzy() : this(EmptyData) { }
			public CompositeFuzzy(Data data) {
				TrueTrue = data;
				TrueFalse = data;
				FalseTrue = data;
				FalseFalse = data;
			}
			internal void Clear() {
				FalseFalse = EmptyData;
				FalseTrue = EmptyData;
				TrueFalse = EmptyData;
				TrueTrue = EmptyData;
			}
			/// <summary>
			/// Adds a value at the second edge. Negated, it merges only into slots with second
			/// false, and only FalseFalse when TrueTrue is empty. Otherwise each row merges the
			/// value with its second-false slot and fills the row. Example: with TrueFalse a and
			/// FalseFalse b, both first-true slots get Merge(data, a) and both first-false slots
			/// get Merge(data, b).
			/// </summary>
			internal void UnionRight(Data data, bool negated) {
				if (negated) {
					if (TrueTrue == EmptyData) FalseFalse = Data.Merge(FalseFalse, data);
					else if (FalseFalse == TrueFalse) FalseFalse = TrueFalse = Data.Merge(data, TrueFalse);
					else {
						FalseFalse = Data.Merge(data, FalseFalse);
						TrueFalse = Data.Merge(data, TrueFalse);
					}
				} else {
					if (TrueFalse == FalseFalse) {
						TrueTrue = FalseTrue = Data.Merge(data, TrueFalse);
					} else {
						TrueTrue = Data.Merge(data, TrueFalse);
						FalseTrue = Data.Merge(data, FalseFalse);
					}
					FalseFalse = FalseTrue;
					TrueFalse = TrueTrue;
				}
			}
			/// <summary>
			/// Mirrors UnionRight at the first edge: negated merges into first-false slots, and
			/// unnegated fills each column from its first-false slot.
			/// </summary>
			internal void UnionLeft(Data data, bool negated) {
				if (negated) {
					if (FalseFalse == FalseTrue) FalseFalse = FalseTrue = Data.Merge(data, FalseTrue);
					else {
						FalseFalse = Data.Merge(data, FalseFalse);
						FalseTrue = Data.Merge(data, FalseTrue);
					}
				} else {
					if (FalseTrue == FalseFalse) {
						TrueTrue = TrueFalse = Data.Merge(data, FalseFalse);
					} else {
						TrueTrue = Data.Merge(data, FalseTrue);
						TrueFalse = Data.Merge(data, FalseFalse);
					}
					FalseFalse = TrueFalse;
					FalseTrue = TrueTrue;
				}
			}
			internal void Set(CompositeFuzzy other) {
				TrueTrue = other.TrueTrue;
				TrueFalse = other.TrueFalse;
				FalseTrue = other.FalseTrue;
				FalseFalse = other.FalseFalse;
			}
			public override TextData Clone() { return new CompositeFuzzy(this); }

			/// <summary>
			/// Only FalseFalse is checked, the one slot a negated value also reaches.
			/// </summary>
			public override bool IsEmpty { get { return FalseFalse == EmptyData; } }

			/// <summary>
			/// Puts other before this. In general each slot [a, b] becomes Merge(other[a, false],
			/// this[false, b]). A negated other adds only its FalseFalse, as a negated left value.
			/// When this is negated, the second-true slots come from other unmerged.
			/// </summary>
			internal void UnionLeft(CompositeFuzzy other) {
				if (other == null) return; // Keep no change
				if (other.IsEmpty) return; // Keep no change
				// Assign empty
				if (IsEmpty) { Set(other); return; }
				if (other.IsNegated) { UnionLeft(other.FalseFalse, true); return; }
				if (IsNegated) {
					TrueTrue = other.TrueTrue;
					FalseTrue = other.FalseTrue;
					if (other.TrueFalse == other.FalseFalse) {
						TrueFalse = FalseFalse = Data.Merge(other.FalseFalse, FalseFalse);
					} else {
						TrueFalse = Data.Merge(other.TrueFalse, FalseFalse);
						FalseFalse = Data.Merge(other.FalseFalse, FalseFalse);
					}
				} else {
					if (FalseTrue == FalseFalse) {
						if (other.TrueFalse == other.FalseFalse) {
							FalseFalse = FalseTrue = TrueFalse = TrueTrue = Data.Merge(other.FalseFalse, FalseFalse);
						} else {
							TrueFalse = TrueTrue = Data.Merge(other.TrueFalse, FalseFalse);
							FalseFalse = FalseTrue = Data.Merge(other.FalseFalse, FalseFalse);
						}
					} else if (other.TrueFalse == other.FalseFalse) {
						TrueFalse = FalseFalse = Data.Merge(other.FalseFalse, FalseFalse);
						TrueTrue = FalseTrue = Data.Merge(other.FalseFalse, FalseTrue);
					} else {
						TrueTrue = Data.Merge(other.TrueFalse, FalseTrue);
						TrueFalse = Data.Merge(other.TrueFalse, FalseFalse);
						FalseTrue = Data.Merge(other.FalseFalse, FalseTrue);
						FalseFalse = Data.Merge(other.FalseFalse, FalseFalse);
					}
				}
			}

			/// <summary>
			/// Dispatches by type after skipping Empty by reference.
			/// </summary>
			internal void UnionLeft(TextData source) {
				if (ReferenceEquals(source, Empty)) return;
				SimpleFuzzy simple = source as SimpleFuzzy;
				if (simple != null) { UnionLeft(simple.Data, simple.IsNegated); return; }
				UnionLeft((CompositeFuzzy)source);
			}

			internal void UnionRight(TextData source) {
				if (ReferenceEquals(source, Empty)) return;
				SimpleFuzzy simple = source as SimpleFuzzy;
				if (simple != null) { UnionRight(simple.Data, simple.IsNegated); return; }
				UnionRight((CompositeFuzzy)source);
			}

			/// <summary>
			/// Puts other after this: each slot [a, b] generally becomes Merge(this[a, false],
			/// other[false, b]). When this is negated, TrueTrue comes from other and FalseFalse
			/// merges into both first-false slots.
			/// </summary>
			internal void UnionRight(CompositeFuzzy other) {
				if (other == null) return; // Keep no change
				if (other.IsEmpty) return; // Keep no change
				// Assign empty
				if (IsEmpty) { Set(other); return; }
				if (IsNegated) {
					TrueTrue = other.TrueTrue;
					// A value dropped only at the second edge still counts at the first.
					TrueFalse = Data.Merge(TrueFalse, other.TrueFalse);
					if (other.FalseTrue == other.FalseFalse) {
						FalseTrue = FalseFalse = Data.Merge(FalseFalse, other.FalseFalse);
					} else {
						FalseTrue = Data.Merge(FalseFalse, other.FalseTrue);
						FalseFalse = Data.Merge(FalseFalse, other.FalseFalse);
					}
				} else {
					if (FalseTrue == FalseFalse) {
						if (other.FalseTrue == other.FalseFalse) {
							FalseFalse = FalseTrue = TrueFalse = TrueTrue = Data.Merge(FalseFalse, other.FalseFalse);
						} else {
							FalseTrue = TrueTrue = Data.Merge(FalseFalse, other.FalseTrue);
							FalseFalse = TrueFalse = Data.Merge(FalseFalse, other.FalseFalse);
						}
					} else if (other.FalseTrue == other.FalseFalse) {
						FalseTrue = FalseFalse = Data.Merge(FalseFalse, other.FalseFalse);
						TrueTrue = TrueFalse = Data.Merge(TrueFalse, other.FalseFalse);
					} else {
						TrueTrue = Data.Merge(TrueFalse, other.FalseTrue);
						TrueFalse = Data.Merge(TrueFalse, other.FalseFalse);
						FalseTrue = Data.Merge(FalseFalse, other.FalseTrue);
						FalseFalse = Data.Merge(FalseFalse, other.FalseFalse);
					}
				}
			}

			public override Data this[bool first, bool second] { get { return first ? (second ? TrueTrue : TrueFalse) : (second ? FalseTrue : FalseFalse); } }
			
			/// <summary>
			/// True only when TrueTrue is the EmptyData instance itself, as Create leaves it for
			/// either mixed negation.
			/// </summary>
			public override bool IsNegated { get { return ReferenceEquals(TrueTrue, EmptyData); } }
		}
	}
}
