using System;

namespace Dalronia.Xml.FO.IndexRanges {
	
	internal class SumLength : Dalronia.Core.FuzzyNumber {

		internal Dalronia.Core.FuzzyNumber FirstLength;
		/// <summary>
		/// The constructor always replaces the None initializer.
		/// </summary>
		private Dalronia.Core.FuzzyNumber secondLength = Dalronia.Core.FuzzyNumber.None;

		public SumLength( Dalronia.Core.FuzzyNumber first, Dalronia.Core.FuzzyNumber second ) {
			FirstLength = first;
			secondLength = second;
		}

		public override bool IsNormal {
			get { return FirstLength.IsNormal && secondLength.IsNormal; }
		}

		public override bool IsUnbounded {
			get { return FirstLength.IsUnbounded || secondLength.IsUnbounded; }
		}
		
		public override double Maximum {
			get { return FirstLength.Maximum+secondLength.Maximum; }
		}

		public override double Peak {
			get { return FirstLength.Peak+secondLength.Peak; }
		}

		public override double Minimum {
			get { return FirstLength.Minimum+secondLength.Minimum; }
		}

		protected override Int32 Order {
			get { return 3; }
		}

		public override Int32 Level {
			get { return System.Math.Max(FirstLength.Level,secondLength.Level); }
		}

		/// <summary>
		/// Two sums combine part by part. None, or a normal other when skipNormal is set, leaves
		/// this unchanged. A normal this under skipNormal yields other. Otherwise, other is folded
		/// into the second part only.
		/// </summary>
		protected override Dalronia.Core.FuzzyNumber Merge( Dalronia.Core.FuzzyNumber other, Boolean skipNormal ) {
			SumLength sum = other as SumLength;
			if ( sum != null ) {
				return new SumLength( Dalronia.Core.FuzzyNumber.Combine(FirstLength, sum.FirstLength, skipNormal), Dalronia.Core.FuzzyNumber.Combine(secondLength, sum.secondLength, skipNormal) );
			}
			if ( other == Dalronia.Core.FuzzyNumber.None || skipNormal&&other.IsNormal ) {
				return this;
			}
			if ( skipNormal&&IsNormal ) {
				return other;
			}
			return new SumLength( FirstLength, Dalronia.Core.FuzzyNumber.Combine(secondLength, other, skipNormal) );
		}
		
		public override Double ToDouble( Double basis ) {
			return FirstLength.ToDouble(basis)+secondLength.ToDouble(basis);
		}

	}

}
