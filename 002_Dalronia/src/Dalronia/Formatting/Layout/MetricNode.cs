namespace Dalronia.Formatting.Layout
{
	using Sentinels = Dalronia.TextData;

	/// <summary>
	/// The box layout's length of a format node part (its content, its total, a margin, the metrics
	/// before it): the SpaceSequence that the cell layout names Range. Merge and Add join at
	/// the end, Append at the start (the solver's walk from the innermost node outward); the flag of
	/// a joined node tells that it runs reversed, the flag of a joined length that it drops out at
	/// an edge.
	/// </summary>
	public class MetricNode : SpaceSequence
	{
		/// <summary>The shared empty node; FormatNode.GetWritable replaces it before any write.</summary>
		public static readonly MetricNode Empty = new MetricNode();

		public MetricNode()
		{
		}

		public MetricNode(MetricNode source, bool reversed)
		{
			CopyFrom(source, reversed);
		}

		/// <summary>True when the node holds only spaces (Range.IsFixed).</summary>
		public bool IsFixed
		{
			get { return HoldsSpacesOnly; }
		}

		public Data this[bool atStart, bool atEnd]
		{
			get { return new Data(this, atStart, atEnd); }
		}

		public void Merge(MetricNode node, bool reversed)
		{
			AppendSequence(node, reversed);
		}

		public void Add(Sentinels space, bool reversed)
		{
			AppendSequence(Of(space), reversed);
		}

		public void Add(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		public void Add(MetricNode node, bool reversed)
		{
			AppendSequence(node, reversed);
		}

		public void Extend(MetricNode node, bool reversed)
		{
			AppendSequence(node, reversed);
		}

		public void ExtendEnd(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		public void Extend(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		/// <summary>The length of the fragment not continued at this side (Range.AddFirst, FramedCellLayout's current border or padding).</summary>
		public void AddCurrent(double length)
		{
			AppendLength(length, true);
		}

		/// <summary>The length the continued fragment takes instead (Range.AddRest): it counts only where the node meets an area edge.</summary>
		public void AddNext(double length)
		{
			Sentinels.CompositeFuzzy space = new Sentinels.CompositeFuzzy(new Sentinels.Data(length, Sentinels.ForcedPriority));
			space.FalseFalse = Sentinels.EmptyData;
			AppendSpace(space);
		}

		/// <summary>Joins a length at the start (Range.Prepend).</summary>
		public void Adjust(double length, bool conditional)
		{
			PrependLength(length, conditional);
		}

		public void Add(double length)
		{
			AppendLength(length, false);
		}

		public void Prepend(double length)
		{
			PrependLength(length, false);
		}

		/// <summary>Moves the end by a length (Range.MoveEnd).</summary>
		public void Advance(double length, bool conditional)
		{
			AppendLength(length, conditional);
		}

		public void Append(MetricNode node, bool reversed)
		{
			PrependSequence(node, reversed);
		}

		public void Expand(MetricNode node, bool reversed)
		{
			PrependSequence(node, reversed);
		}

		public void ExtendStart(double length, bool conditional)
		{
			PrependLength(length, conditional);
		}

		/// <summary>No later change is accepted (Range.Seal).</summary>
		public void Close()
		{
			MakeReadOnly();
		}

		/// <summary>Fixes the node at a stretch position (Range.Scale; FormatNode.SetScale's edge flags are resolved later by Data).</summary>
		public void Scale(double position, bool atStart, bool atEnd)
		{
			Fix(position);
		}

		public void Set(MetricNode source, bool reversed)
		{
			CopyFrom(source, reversed);
		}

		public void Reset()
		{
			Clear();
		}

		/// <summary>The length between two fixed neighbours (Range.GetLength).</summary>
		public double GetLength(double position)
		{
			return this[false, false].GetLength(position);
		}

		public double GetLength()
		{
			return GetLength(0.0);
		}

		private static SpaceSequence Of(Sentinels space)
		{
			SpaceSequence piece = new SpaceSequence();
			piece.AppendSpace(space);
			return piece;
		}

		/// <summary>
		/// A node resolved for its two edge flags (Range.Data): Exact holds the spaces of a node
		/// without fixed length (SpaceAfter and SpaceBefore are null then); else SpaceAfter holds the spaces after the
		/// fixed length (met by what follows, as FormatNode.Place resolves the preceding node's SpaceAfter
		/// against the next margin) and SpaceBefore the spaces before it. Callers that move Exact into SpaceAfter
		/// or SpaceBefore leave it set, so it counts only while both are null.
		/// </summary>
		public class Data
		{
			public Sentinels.Data SpaceAfter;
			public Sentinels.Data Exact;
			public Sentinels.Data SpaceBefore;
			private double low;
			private double mid;
			private double high;

			internal Data(SpaceSequence node, bool atStart, bool atEnd)
			{
				node.Resolve(atStart, atEnd, out SpaceBefore, out Exact, out SpaceAfter, out low, out mid, out high);
			}

			/// <summary>The parts under the names of the text layout: Leading the spaces before the fixed length, Trailing those after.</summary>
			public Sentinels.Data Leading
			{
				get { return SpaceBefore; }
			}

			public Sentinels.Data Trailing
			{
				get { return SpaceAfter; }
			}

			/// <summary>The fixed length alone at the minimum, the optimum and the maximum (Range.Data's).</summary>
			public double min
			{
				get { return low; }
			}

			public double Value
			{
				get { return mid; }
			}

			public double max
			{
				get { return high; }
			}

			/// <summary>Value under the name the solver reads the root extent by (StageStack reads Range.Data.Value there).</summary>
			public double End
			{
				get { return mid; }
			}

			/// <summary>Adds another resolved node's parts to the fixed length; the flag changes nothing
			/// once the parts are resolved.</summary>
			public void Add(Data other, bool reversed)
			{
				low += other.GetLength(-1);
				mid += other.GetLength(0);
				high += other.GetLength(1);
			}

			public void Add(Sentinels.Data space)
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
				return SpaceSequence.LengthAt(low, mid, high, position) + SpaceSequence.LengthAt(SpaceAfter, position) + (SpaceAfter == null && SpaceBefore == null ? SpaceSequence.LengthAt(Exact, position) : 0) + SpaceSequence.LengthAt(SpaceBefore, position);
			}

			public double GetLength()
			{
				return GetLength(0.0);
			}
		}
	}
}
