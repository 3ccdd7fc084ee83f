namespace Dalronia.Formatting.Layout
{
	using Sentinels = Dalronia.TextData;

	/// <summary>
	/// A length along one axis as the space resolution of the layout sees it: the spaces before the
	/// first fixed length (all spaces when there is none), the fixed lengths with the spaces between
	/// them already resolved, and the spaces after the last fixed length. The spaces are TextData
	/// values (conditional ones drop out at an edge, ranks decide which of two spaces wins), so a
	/// sequence resolves differently at the start or end of an area: the indexers of Range and
	/// MetricNode give the resolution for the two edge flags.
	/// A sequence joined "reversed" runs against the one it joins (a track stacked toward the
	/// opposite side, or a side's spacing built from the content outward): its spaces before and
	/// after change places.
	/// Range (the cell layout's name) and MetricNode (the box layout's) share this.
	/// </summary>
	public class SpaceSequence
	{
		private Sentinels leading;
		private Sentinels trailing;
		private bool hasLength;
		private double low;
		private double mid;
		private double high;
		private bool isSealed;

		internal SpaceSequence()
		{
		}

		/// <summary>True when the sequence holds no fixed length, only spaces: an edge beyond it
		/// still reaches the spaces on its other side.</summary>
		internal bool HoldsSpacesOnly
		{
			get { return !hasLength; }
		}

		internal void Clear()
		{
			CheckWritable();
			leading = null;
			trailing = null;
			hasLength = false;
			low = mid = high = 0;
		}

		/// <summary>No later change is accepted (a shared piece appended to many others).</summary>
		internal void MakeReadOnly()
		{
			isSealed = true;
		}

		internal void CopyFrom(SpaceSequence source, bool reversed)
		{
			if (ReferenceEquals(source, this))
			{
				source = Copy(source);
			}
			Clear();
			AppendSequence(source, reversed);
		}

		internal void AppendSequence(SpaceSequence source, bool reversed)
		{
			if (source == null)
			{
				return;
			}
			if (ReferenceEquals(source, this))
			{
				source = Copy(source);
			}
			if (!source.hasLength)
			{
				AppendSpace(reversed ? Transpose(source.leading) : source.leading);
				return;
			}
			AppendSpace(reversed ? Transpose(source.trailing) : source.leading);
			AppendLength(source.low, source.mid, source.high);
			trailing = reversed ? Transpose(source.leading) : source.trailing;
		}

		internal void PrependSequence(SpaceSequence source, bool reversed)
		{
			CheckWritable();
			SpaceSequence joined = new SpaceSequence();
			joined.AppendSequence(source, reversed);
			joined.AppendSequence(this, false);
			leading = joined.leading;
			trailing = joined.trailing;
			hasLength = joined.hasLength;
			low = joined.low;
			mid = joined.mid;
			high = joined.high;
		}

		internal void AppendSpace(Sentinels space)
		{
			CheckWritable();
			if (space == null || ReferenceEquals(space, Sentinels.Empty))
			{
				return;
			}
			if (hasLength)
			{
				trailing = Sentinels.Merge(trailing, space);
			}
			else
			{
				leading = Sentinels.Merge(leading, space);
			}
		}

		internal void PrependSpace(Sentinels space)
		{
			SpaceSequence piece = new SpaceSequence();
			piece.AppendSpace(space);
			PrependSequence(piece, false);
		}

		/// <summary>
		/// A fixed length: the spaces pending before it are resolved between the two fixed lengths
		/// (no edge there) and become part of the length.
		/// </summary>
		internal void AppendLength(double lowValue, double midValue, double highValue)
		{
			CheckWritable();
			if (hasLength && trailing != null)
			{
				Sentinels.Data between = trailing[false, false];
				low += between.Min;
				mid += between.Mode;
				high += between.Max;
				trailing = null;
			}
			hasLength = true;
			low += lowValue;
			mid += midValue;
			high += highValue;
		}

		/// <summary>
		/// A length that drops out at an edge like a conditional space (conditional true), or a
		/// plain fixed length. A conditional length goes with the spaces pending before it: it is
		/// added to each of their values, so it drops out exactly when they do (the letter spacing
		/// after a word space); with no space pending it is a forced conditional space of its own.
		/// </summary>
		internal void AppendLength(double length, bool conditional)
		{
			if (!conditional)
			{
				AppendLength(length, length, length);
				return;
			}
			CheckWritable();
			Sentinels pending = hasLength ? trailing : leading;
			if (pending == null || ReferenceEquals(pending, Sentinels.Empty))
			{
				// A zero conditional length with no space pending adds nothing: as a forced space it
				// would outrank the margins it meets (a field's Extend(0, true)).
				if (length == 0)
					return;
				AppendSpace(Sentinels.Create(length, Sentinels.ForcedPriority, true));
			}
			else if (hasLength)
			{
				trailing = Widen(trailing, length);
			}
			else
			{
				leading = Widen(leading, length);
			}
		}

		private static Sentinels.Data Widen(Sentinels.Data data, double length)
		{
			if (data == null || ReferenceEquals(data, Sentinels.EmptyData))
			{
				return data;
			}
			return new Sentinels.Data(data.Min + length, data.Mode + length, data.Max + length, data.Rank);
		}

		private static Sentinels Widen(Sentinels space, double length)
		{
			Sentinels.SimpleFuzzy simple = space as Sentinels.SimpleFuzzy;
			if (simple != null)
			{
				return new Sentinels.SimpleFuzzy(Widen(simple.Data, length), simple.IsNegated);
			}
			return MapSlots((Sentinels.CompositeFuzzy)space, delegate(Sentinels.Data data) { return Widen(data, length); });
		}

		/// <summary>
		/// A composite with each slot mapped; slots that shared one value keep sharing the mapped
		/// one (the unions tell shared slots apart by reference).
		/// </summary>
		private static Sentinels.CompositeFuzzy MapSlots(Sentinels.CompositeFuzzy composite, System.Converter<Sentinels.Data, Sentinels.Data> map)
		{
			System.Collections.Generic.List<Sentinels.Data> from = new System.Collections.Generic.List<Sentinels.Data>(4);
			System.Collections.Generic.List<Sentinels.Data> to = new System.Collections.Generic.List<Sentinels.Data>(4);
			System.Converter<Sentinels.Data, Sentinels.Data> once = delegate(Sentinels.Data data)
			{
				for (int i = 0; i < from.Count; i++)
				{
					if (ReferenceEquals(from[i], data))
					{
						return to[i];
					}
				}
				Sentinels.Data mapped = map(data);
				from.Add(data);
				to.Add(mapped);
				return mapped;
			};
			Sentinels.CompositeFuzzy result = new Sentinels.CompositeFuzzy(composite);
			result.TrueTrue = once(composite.TrueTrue);
			result.TrueFalse = once(composite.TrueFalse);
			result.FalseTrue = once(composite.FalseTrue);
			result.FalseFalse = once(composite.FalseFalse);
			return result;
		}

		internal void PrependLength(double length, bool conditional)
		{
			SpaceSequence piece = new SpaceSequence();
			piece.AppendLength(length, conditional);
			PrependSequence(piece, false);
		}

		/// <summary>
		/// The parts for the two edge flags: with no fixed length, all spaces resolve together as
		/// the exact part; else the spaces before resolve against the start edge and the spaces
		/// after against the end edge.
		/// </summary>
		internal void Resolve(bool atStart, bool atEnd, out Sentinels.Data before, out Sentinels.Data exact, out Sentinels.Data after, out double lowValue, out double midValue, out double highValue)
		{
			if (!hasLength)
			{
				before = null;
				after = null;
				exact = (leading == null) ? Sentinels.EmptyData : leading[atStart, atEnd];
				lowValue = midValue = highValue = 0;
				return;
			}
			exact = null;
			before = (leading == null) ? Sentinels.EmptyData : leading[atStart, false];
			after = (trailing == null) ? Sentinels.EmptyData : trailing[false, atEnd];
			lowValue = low;
			midValue = mid;
			highValue = high;
		}

		/// <summary>
		/// Fixes every part at a stretch position (-1 the minimum, 0 the optimum, 1 the maximum);
		/// the spaces keep their rank and condition.
		/// </summary>
		internal void Fix(double position)
		{
			CheckWritable();
			if (hasLength)
			{
				low = mid = high = LengthAt(low, mid, high, position);
			}
			leading = Fix(leading, position);
			trailing = Fix(trailing, position);
		}

		internal static double LengthAt(double lowValue, double midValue, double highValue, double position)
		{
			return new Sentinels.Data(lowValue, midValue, highValue, 0).GetLength(position);
		}

		internal static double LengthAt(Sentinels.Data data, double position)
		{
			return (data == null) ? 0 : data.GetLength(position);
		}

		private static Sentinels.Data Fix(Sentinels.Data data, double position)
		{
			if (data == null || ReferenceEquals(data, Sentinels.EmptyData))
			{
				return data;
			}
			return new Sentinels.Data(data.GetLength(position), data.Rank);
		}

		private static Sentinels Fix(Sentinels space, double position)
		{
			if (space == null || ReferenceEquals(space, Sentinels.Empty))
			{
				return space;
			}
			Sentinels.SimpleFuzzy simple = space as Sentinels.SimpleFuzzy;
			if (simple != null)
			{
				return new Sentinels.SimpleFuzzy(Fix(simple.Data, position), simple.IsNegated);
			}
			return MapSlots((Sentinels.CompositeFuzzy)space, delegate(Sentinels.Data data) { return Fix(data, position); });
		}

		/// <summary>A space group read the other way: its start and end conditions change places.</summary>
		private static Sentinels Transpose(Sentinels space)
		{
			Sentinels.CompositeFuzzy composite = space as Sentinels.CompositeFuzzy;
			if (composite == null)
			{
				return space;
			}
			Sentinels.CompositeFuzzy result = new Sentinels.CompositeFuzzy(composite);
			result.TrueFalse = composite.FalseTrue;
			result.FalseTrue = composite.TrueFalse;
			return result;
		}

		private static SpaceSequence Copy(SpaceSequence source)
		{
			SpaceSequence copy = new SpaceSequence();
			copy.leading = source.leading;
			copy.trailing = source.trailing;
			copy.hasLength = source.hasLength;
			copy.low = source.low;
			copy.mid = source.mid;
			copy.high = source.high;
			return copy;
		}

		private void CheckWritable()
		{
			if (isSealed)
			{
				throw new System.InvalidOperationException("The range is sealed.");
			}
		}

		public override string ToString()
		{
			if (!hasLength)
			{
				return (leading == null) ? "[]" : "[" + leading + "]";
			}
			return string.Format("[{0} | {1:f2};{2:f2};{3:f2} | {4}]", leading, low, mid, high, trailing);
		}
	}
}
