/*
 * Holds a fixed jump target: a published page, four edge coordinates, a zoom factor and a
 * DestinationKind telling which of those values apply. Instances are immutable and compare by
 * value, so two destinations built with the same numbers are interchangeable as dictionary keys.
 */
using System;

namespace Dalronia.Drawing
{
	namespace Destinations
	{
		internal class ExplicitDestination : PlacementSet, IEquatable<ExplicitDestination>
		{
			private readonly Dalronia.Publisher.Rendering.PublishedPage page;

			private readonly double left;

			private readonly double top;

			private readonly double bottom;

			private readonly double right;

			private readonly double zoom;

			private readonly DestinationKind type;

			/// <summary>
			/// Parameters arrive as left, bottom, right, top, which differs from the field order,
			/// so callers must pass the bottom edge second.
			/// </summary>
			internal ExplicitDestination(DestinationKind type, Dalronia.Publisher.Rendering.PublishedPage page, double left, double bottom, double right, double top, double zoom)
			{
				this.type = type;
				this.page = page;
				this.left = left;
				this.top = top;
				this.bottom = bottom;
				this.right = right;
				this.zoom = zoom;
			}

			public Dalronia.Publisher.Rendering.PublishedPage TargetPage
			{
				get
				{
					return this.page;
				}
			}

			public double Left
			{
				get
				{
					return this.left;
				}
			}

			public double Top
			{
				get
				{
					return this.top;
				}
			}

			public double Bottom
			{
				get
				{
					return this.bottom;
				}
			}

			public double Right
			{
				get
				{
					return this.right;
				}
			}

			public double Zoom
			{
				get
				{
					return this.zoom;
				}
			}

			public DestinationKind PageMode
			{
				get
				{
					return this.type;
				}
			}

			/// <summary>
			/// Uses Double.Equals, under which NaN equals NaN, so destinations that leave the same
			/// coordinates as NaN still match.
			/// </summary>
			public bool Equals(ExplicitDestination obj)
			{
				if (ReferenceEquals(obj, null))
				{
					return false;
				}
				if (ReferenceEquals(obj, this))
				{
					return true;
				}
				if (object.Equals(this.page, obj.page))
				{
					if (this.left.Equals(obj.left))
					{
						if (this.right.Equals(obj.right))
						{
							if (this.top.Equals(obj.top))
							{
								if (this.bottom.Equals(obj.bottom))
								{
									if (this.zoom.Equals(obj.zoom))
									{
										return this.type.Equals(obj.type);
									}
								}
							}
						}
					}
				}
				return false;
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as ExplicitDestination);
			}

			public override int GetHashCode()
			{
				// Zoom is left out of the hash but checked in Equals, which still keeps equal
				// objects hashing alike.
				return this.page.GetHashCode() ^ this.left.GetHashCode() ^ this.right.GetHashCode() ^ this.top.GetHashCode() ^ this.bottom.GetHashCode() ^ this.type.GetHashCode();
			}

			public override string ToString()
			{
				return String.Format("{0} {1} {2} {3} {4} {5} {6}", page, type, ToString(left), ToString(bottom), ToString(right), ToString(top), ToString(zoom));
			}

			/// <summary>
			/// An unset coordinate stored as NaN becomes an empty string. Any other value is
			/// formatted with a leading space, so the summary simply omits values that do not
			/// apply.
			/// </summary>
			static String ToString(Double value)
			{
				if (Double.IsNaN(value))
				{
					return String.Empty;
				}
				else
				{
					return StringFormat2.Format(" {0}", value);
				}
			}

			public enum DestinationKind
			{
				XYZ = 0,
				Fit = 1,
				FitH = 2,
				FitV = 3,
				FitR = 4,
				FitB = 5,
				FitBH = 6,
				FitBV = 7,
			}
		}
	}
}
