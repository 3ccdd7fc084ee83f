/*
 * Describes one border edge by its length, style, color and a flag, and can order two edges in two
 * ways. A nested builder collects each property under a priority and normalizes the result. It can
 * intern borders in a Set, where each entry keeps a use count. Equality and hashing cover all four
 * fields, so equal borders built through the builder resolve to one shared instance.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using Sides = Dalronia.SideHelper;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	public partial class Border : IComparable<Border>, IEquatable<Border>
	{
		/// <summary>
		/// Because the builder is itself a Border, its current fields serve directly as the lookup
		/// key in the set, before any new Border is allocated.
		/// </summary>
		public class BorderBuilder : Border
		{
			/// <summary>
			/// May be null, in which case Create allocates a new Border on every call instead of
			/// interning.
			/// </summary>
			private readonly Set<Border> set;

			/// <summary>
			/// Each property keeps the priority of its last accepted write, and a later call is
			/// ignored only when its priority is lower.
			/// </summary>
			private int lengthPriority;
			private int stylePriority;
			private int colorPriority;
			private int orientationPiority;
			private readonly double defLength;

            public BorderBuilder(Set<Border> set, double defLength)
			{
				this.set = set;
				this.defLength = defLength;
				Reset();
			}

			/// <summary>
			/// A tie overwrites: SetLength(2, 5) then SetLength(1, 3) keeps 2, but a following
			/// SetLength(1, 5) stores 1.
			/// </summary>
			public void SetLength(double length, int priority)
			{
				if (priority < this.lengthPriority)
				{
					return;
				}

				this.length = length;
				this.lengthPriority = priority;
			}

			public void SetStyle(BorderStyle style, int priority)
			{
				if (priority < this.stylePriority)
				{
					return;
				}

				this.style = style;
				this.stylePriority = priority;
			}

			public void SetColor(ColorValue color, int priority)
			{
				if (priority < this.colorPriority)
				{
					return;
				}

				this.color = color;
				this.colorPriority = priority;
			}

			/// <summary>
			/// Writes the orientation field, which is read back through IsDefined and ResolveFlag.
			/// </summary>
			public void SetTransparent(bool orientation, int priority)
			{
				if (priority < this.orientationPiority)
				{
					return;
				}

				this.orientation = orientation;
				this.orientationPiority = priority;
			}

			/// <summary>
			/// Zeroing every priority lets the first write after a reset win at any non-negative
			/// priority; the color starts as sRGB with three zero components.
			/// </summary>
			public void Reset()
			{
				this.length = defLength;
				lengthPriority = 0;
				this.style = BorderStyle.None;
				stylePriority = 0;
				this.color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
				colorPriority = 0;
				this.orientation = true;
				orientationPiority = 0;
			}

			/// <summary>
			/// Normalizes before lookup: None or Hidden forces length 0, and a zero length turns
			/// any other style into None, so Solid with length 0 becomes None/0.
			/// </summary>
			public Border Create()
			{
				if (this.style == BorderStyle.None || this.style == BorderStyle.Hidden)
				{
					this.length = 0;
				}
				else if (this.length == 0)
				{
					this.style = BorderStyle.None;
				}

                Border result;
                
                if(set!=null)
                {
                    // A new entry is stored with count 1; a match increments the count and returns
                    // the stored instance, so callers may share one object.
                    int hashCode = set.GetHashCode(this);
                    int index = set.FindEntry(this, hashCode);

                    if (index == -1)
                    {
                        result = new Border(this.length, this.color, this.style, this.orientation);

                        set.AddEntry(hashCode, result, 1);
                    }
                    else
                    {
                        result = set.Entries[index].Key;

                        set.Entries[index].value++;
                    }
                }
                else
                {
                    result = new Border(this.length, this.color, this.style, this.orientation);
                }
				
				// Runs after the result is taken, so the returned Border, which is never the
				// builder itself, keeps its values while the builder starts over.
				Reset();
				
				return result;
			}
		}

		/// <summary>
		/// Leaves length 0, no color and orientation false, with style None.
		/// </summary>
		private Border()
		{
            style = BorderStyle.None;
		}

		public Border(double length, ColorValue color, BorderStyle style, bool orientation)
		{
			this.color = color;
		    this.orientation = orientation;
		    this.length = length;
			this.style = style;
		}

        private double length;

		private BorderStyle style;

		private ColorValue color;

		private bool orientation;
			
		public double Length
		{
			get { return length; }
		}

		public BorderStyle Style
		{
			get { return style; }
		}

		public ColorValue Color
		{
			get { return color; }
            set { color = value; }
		}

		/// <summary>
		/// The hash code of the style, used by CompareTo(Border, int) to split styles into those
		/// below 10 and those at or above 10.
		/// </summary>
		public int StyleRank
		{
            get { return this.style.GetHashCode(); }
		}

	    public bool IsDefined
	    {
            get { return orientation; }
	    }

	    /// <summary>
	    /// Empty borders (null style aside, None or Hidden) map to the shared Empty instance
	    /// instead of a copy.
	    /// </summary>
	    public virtual Border Clone()
	    {
            if(IsNullOrEmpty(this))
                return Border.Empty;
	        
            return new Border(length, color, style, orientation);
	    }

        /// <summary>
        /// An empty border yields true whatever the inputs; otherwise orientation, inside and value
        /// must all be true.
        /// </summary>
        public bool ResolveFlag(bool value, bool inside)
        {
            if (IsNullOrEmpty(this))
                return true;

            return orientation && inside && value;
        }

        /// <summary>
        /// Null and empty borders sort before defined ones and equal each other; defined borders
        /// order by length, then by the style's hash code.
        /// </summary>
        public virtual int CompareTo(Border other)
		{
            if (IsNullOrEmpty(other))
                return IsNullOrEmpty(this)?0:1;

            if (IsNullOrEmpty(this))
                return -1;

            if (this.length != other.length)
				return this.length.CompareTo(other.length);

            return this.style.GetHashCode().CompareTo(other.style.GetHashCode());
        }

        /// <summary>
        /// Each channel is composited over white by alpha as 1-(1-c)*a, then weighted r, 2 and b
        /// for red, green and blue; opaque black gives 0, and any color with alpha 0 and r=b=1
        /// gives 4.
        /// </summary>
        public static double BlendedChannel(ColorValue color, int r, int b)
        {
            return r * (1 - (1 - color.Components[0]) * color.Alpha) + b * (1 - (1 - color.Components[2]) * color.Alpha) + 2 * (1 - (1 - color.Components[1]) * color.Alpha);
        }

        /// <summary>
        /// Ranks two borders for precedence; a null other or null color loses to the side that has
        /// one, cmp breaks ties, and mixing a below-10 rank with one of 10 or more throws.
        /// </summary>
        public int CompareTo(Border other, int cmp)
        {
            if (other == null || other.color == null)
                return 1;

            if (color == null)
                return -1;

            int rv;

            // None always loses, SortOrder 100 always wins, then length, SortOrder and cmp decide,
            // and a full tie returns 1.
            if (this.StyleRank < 10 && other.StyleRank < 10)
            {
                if (other.style == BorderStyle.None)
                    return 1;

                if (this.style == BorderStyle.None)
                    return -1;

                if (this.style.SortOrder == 100)
                    return 1;

                if (other.style.SortOrder == 100)
                    return -1;
                
				rv = length.CompareTo(other.Length);
				if (rv != 0)
					return rv;

				int _stylePriority = style.SortOrder;

				rv = _stylePriority.CompareTo(other.style.SortOrder);
                if (rv != 0)
                    return rv;

                if (cmp != 0)
                    return cmp;

                return 1;
            }
            else if (this.StyleRank >= 10 && other.StyleRank >= 10)
            {
                if (other.style == BorderStyle.Empty)
                    return 1;

                if (this.style == BorderStyle.Empty)
                    return -1;

                rv = cmp.CompareTo(0);
                if (rv != 0)
                    return rv;

                double _styleWidth = style.DeflateWidth(length) * style.SortOrder;
                rv = _styleWidth.CompareTo(other.style.DeflateWidth(other.length) * other.style.SortOrder);
                if (rv != 0)
                    return rv;
                
                rv = style.SortOrder.CompareTo(other.style.SortOrder);
                if (rv != 0)
                    return rv;

                // Weights (1,1), (0,1) and (0,0) compare all channels, then blue with green, then
                // green alone; when all tie the result is 1 either way.
                double weight1 = BlendedChannel(color, 1, 1);
                double weight2 = BlendedChannel(other.color, 1, 1);
                rv = weight1.CompareTo(weight2);
                if (rv != 0)
                    return rv;

                weight1 = BlendedChannel(color, 0, 1);
                weight2 = BlendedChannel(other.color, 0, 1);
                rv = weight1.CompareTo(weight2);
                if (rv != 0)
                    return rv;

                weight1 = BlendedChannel(color, 0, 0);
                weight2 = BlendedChannel(other.color, 0, 0);
                rv = weight1.CompareTo(weight2);
                if (rv != 0)
                    return rv;

                if (style.GetLineCount() == 0)
                    return 1;

                return 1;
            }
            else
            {
                throw new InvalidOperationException("Undefined border.");
            }
        }

        /// <summary>
        /// Shared zero-length border with no color and style None, returned by Clone for empty
        /// input.
        /// </summary>
        public static readonly Border Empty = new Border(0, null, BorderStyle.None, true);

        /// <summary>
        /// Hidden counts as empty as well as None, matching the builder's normalization to length
        /// 0.
        /// </summary>
        public static bool IsNullOrEmpty(Border value)
        {
            return value == null || value.style == BorderStyle.None ||
				value.style == BorderStyle.Hidden;
        }

        #region IEquatable<Border> Members

        public bool Equals(Border other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Colors are compared through Utils.Equals rather than ==, alongside length, style and
            // orientation.
            return other.length == length && other.style == style && Utils.Equals(other.color, color) && other.orientation == orientation;
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as Border);
        }

        /// <summary>
        /// Mixes the same four fields compared by Equals, multiplying by 397 between them;
        /// unchecked lets the product wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = length.GetHashCode();
                result = (result * 397) ^ style.GetHashCode();
                result = (result * 397) ^ Utils.GetHashCode(color);
                result = (result * 397) ^ orientation.GetHashCode();
                return result;
            }
        }

        #endregion
    }
}
