namespace Dalronia.Formatting.Layout
{
	using RangeUtil = Dalronia.TextData;

	/// <summary>
	/// The cell layout's length of a track part (its content, its extent, a margin, the offset
	/// before it): a SpaceSequence. Append and Extend join a range, space or length at the end;
	/// Add joins a range at the start (the stage stack walks from the innermost track outward) but
	/// a space or length at the end, and Prepend joins at the start. The flag of a joined range tells
	/// that it runs reversed, the flag of a joined length that it drops out at an edge.
	/// </summary>
	public class Range : SpaceSequence
	{
		/// <summary>The shared empty range; Track.GetWritable replaces it before any write.</summary>
		public static readonly Range Empty = new Range();

		public Range()
		{
		}

		public Range(Range source, bool reversed)
		{
			CopyFrom(source, reversed);
		}

		/// <summary>True when the range holds only spaces, so an edge beyond it still reaches the
		/// spaces on its other side.</summary>
		public bool IsFixed
		{
			get { return HoldsSpacesOnly; }
		}

		public Data this[bool atStart, bool atEnd]
		{
			get { return new Data(this, atStart, atEnd); }
		}

		public void Append(Range range, bool reversed)
		{
			AppendSequence(range, reversed);
		}

		public void Append(RangeUtil space, bool reversed)
		{
			AppendSequence(Of(space), reversed);
		}

		public void Append(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		public void Extend(Range range, bool reversed)
		{
			AppendSequence(range, reversed);
		}

		public void Extend(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		/// <summary>The length of the fragment not continued at this side: it drops out where the range meets an area edge (SpacingBox's primary border or padding).</summary>
		public void AddFirst(double length)
		{
			AppendLength(length, true);
		}

		/// <summary>The length the continued fragment takes instead (the alternate border or padding): it counts only where the range meets an area edge.</summary>
		public void AddRest(double length)
		{
			RangeUtil.CompositeFuzzy space = new RangeUtil.CompositeFuzzy(new RangeUtil.Data(length, RangeUtil.ForcedPriority));
			space.FalseFalse = RangeUtil.EmptyData;
			AppendSpace(space);
		}

		public void Append(double length)
		{
			AppendLength(length, false);
		}

		/// <summary>Moves the end by a fixed distance.</summary>
		public void MoveEnd(double distance, bool conditional)
		{
			AppendLength(distance, conditional);
		}

		public void Add(Range range, bool reversed)
		{
			PrependSequence(range, reversed);
		}

		/// <summary>
		/// A side's spacing is built with Add from the content outward (padding, border, margin,
		/// as BoxModel.GetSpacing builds the box layout's): a space or length joins at the end.
		/// </summary>
		public void Add(RangeUtil space, bool reversed)
		{
			AppendSequence(Of(space), reversed);
		}

		public void Add(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		public void Prepend(Range range, bool reversed)
		{
			PrependSequence(range, reversed);
		}

		public void Prepend(double length)
		{
			PrependLength(length, false);
		}

		public void Prepend(double length, bool conditional)
		{
			PrependLength(length, conditional);
		}

		public void Set(Range source, bool reversed)
		{
			CopyFrom(source, reversed);
		}

		public void Reset()
		{
			Clear();
		}

		public void Seal()
		{
			MakeReadOnly();
		}

		/// <summary>Fixes the range at a stretch position (CellLayout.Scale keeps the same offset).</summary>
		public void Scale(double position)
		{
			Fix(position);
		}

		/// <summary>The length between two fixed neighbours (no edge on either side).</summary>
		public double GetLength(double position)
		{
			return this[false, false].GetLength(position);
		}

		public double GetLength()
		{
			return GetLength(0.0);
		}

		private static SpaceSequence Of(RangeUtil space)
		{
			SpaceSequence piece = new SpaceSequence();
			piece.AppendSpace(space);
			return piece;
		}

		/// <summary>
		/// A range resolved for its two edge flags: Exact holds the spaces of a range without fixed
		/// length (Leading and Trailing are null then); else Leading holds the spaces after the fixed
		/// length (met by what follows, as Track.Propagate resolves a preceding range's Leading against
		/// the next margin) and Trailing the spaces before it. Callers that move Exact into Leading or
		/// Trailing leave it set, so it counts only while both are null. Callers resolve the spaces against their neighbours
		/// (TextData.Data.Normalize) and then add the parts up.
		/// </summary>
		public class Data
		{
			public RangeUtil.Data Leading;
			public RangeUtil.Data Exact;
			public RangeUtil.Data Trailing;
			private double low;
			private double mid;
			private double high;

			internal Data(SpaceSequence range, bool atStart, bool atEnd)
			{
				range.Resolve(atStart, atEnd, out Trailing, out Exact, out Leading, out low, out mid, out high);
			}

			/// <summary>The spaces before the fixed length (Trailing), by the cell layout's margin name.</summary>
			public RangeUtil.Data OppositeInner
			{
				get { return Trailing; }
			}

			/// <summary>The spaces after the fixed length (Leading).</summary>
			public RangeUtil.Data OwnInner
			{
				get { return Leading; }
			}

			/// <summary>
			/// The fixed length alone at the minimum, the optimum and the maximum (the spaces before
			/// and after stay apart, as Interval.AddExtended adds them separately).
			/// </summary>
			public double Value
			{
				get { return mid; }
			}

			public double Minimum
			{
				get { return low; }
			}

			public double Optimum
			{
				get { return mid; }
			}

			public double Maximum
			{
				get { return high; }
			}

			/// <summary>
			/// Adds another resolved range's parts to the fixed length. Resolved parts no longer
			/// depend on their order, so the reversed flag changes nothing here.
			/// </summary>
			public void Append(Data other, bool reversed)
			{
				low += other.GetLength(-1);
				mid += other.GetLength(0);
				high += other.GetLength(1);
			}

			public void Append(RangeUtil.Data space)
			{
				if (space == null)
				{
					return;
				}
				low += space.Min;
				mid += space.Mode;
				high += space.Max;
			}

			public double GetLength(double position)
			{
				return SpaceSequence.LengthAt(low, mid, high, position) + SpaceSequence.LengthAt(Leading, position) + (Leading == null && Trailing == null ? SpaceSequence.LengthAt(Exact, position) : 0) + SpaceSequence.LengthAt(Trailing, position);
			}

			public double GetLength()
			{
				return GetLength(0.0);
			}
		}
	}
}
