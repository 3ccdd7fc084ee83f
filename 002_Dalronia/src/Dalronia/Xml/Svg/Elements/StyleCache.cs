/*
 * Keeps one mutable set of box numbers per integer key, created on first lookup so callers can
 * write into it directly. Each new set starts with every number unset as NaN, and IsEmpty reports
 * whether any number or the Locked flag has been set since.
 */
using System.Collections.Generic;

namespace Dalronia.Xml.Svg.Elements
{
	internal class StyleCache
	{
		readonly Dictionary<int, NumericValues> entries = new Dictionary<int, NumericValues>();

		public NumericValues this[int index]
		{
			get
			{
				NumericValues values;
				if (!entries.TryGetValue(index, out values))
				{
					entries.Add(index, values = new NumericValues());
				}
				return values;
			}
		}

		public class NumericValues
		{
			public double Left;
			public double Top;
			public double Right;
			public double Bottom;
			double rotation;
			public bool Locked;

			public NumericValues()
			{
				this.Left = Top = Right = Bottom = rotation = double.NaN;
			}

			public bool IsEmpty()
			{
				if (!double.IsNaN(Left) || !double.IsNaN(Top) || !double.IsNaN(Right) || !double.IsNaN(Bottom) || !double.IsNaN(rotation) || Locked)
				{
					return false;
				}
				return true;
			}

			public double Rotate
			{
				get
				{
					// An unset rotation reads as 0, so callers can't tell it from an explicit
					// zero, though IsEmpty still can.
					if (!double.IsNaN(rotation))
					{
						return rotation;
					}
					return 0d;
				}
				set { rotation = value; }
			}
		}
	}
}
