using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Formatting.Layout.Nodes;

namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using Sides = Dalronia.SideHelper;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	public class Border : IComparable<Border>, IEquatable<Border>
	{
		/// <summary>
		/// Collects one side's border from several attributes. Each setter keeps a value only when
		/// its priority is at least the one already stored. With equal priorities the later
		/// attribute wins. For example, a general width at priority 2 followed by a side width at
		/// priority 5 keeps the side width, whatever the order of the attributes.
		/// </summary>
		public class BorderBuilder : Border
		{
			private readonly Set<Border> set;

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

			public void SetLength(double length, int priority)
			{
				// A lower priority is ignored and an equal one overwrites. So with equal
				// priorities, the attribute seen last wins.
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
			/// Restores the defaults: the default length, style None, a three-component sRGB colour
			/// with all components zero, orientation true, and every priority at 0. A priority of 0
			/// lets any later setter with priority 0 or more overwrite these defaults.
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
			/// Normalises before pooling so that equal-looking borders share one instance: a None
			/// or Hidden style forces length 0, and a length of 0 with a visible style turns the
			/// style into None. Without this, two invisible borders with different widths would be
			/// stored as distinct entries.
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
                
                // With a set, an equal Border already in the set is returned instead of a new one,
                // and the set's count for that entry goes up by one. A new entry starts at 1.
                // Without a set, every call allocates.
                if(set!=null)
                {
                    // The hash is computed once and reused for both the lookup and the insert, so
                    // both use the same bucket. The builder itself is the probe, which works
                    // because BorderBuilder is a Border and uses the same Equals and GetHashCode.
                    int hashCode = set.GetHashCode(this);
                    int index = set.FindEntry(this, hashCode);

                    if (index == -1)
                    {
                        result = new Border(this.length, this.color, this.style, this.orientation);

                        set.AddEntry(hashCode, result, 1);
                    }
                    else
                    {
                        // The pooled instance is returned, not a copy. Callers share it, so its
                        // mutable Color must not be changed through it.
                        result = set.Entries[index].Key;

                        set.Entries[index].value++;
                    }
                }
                else
                {
                    result = new Border(this.length, this.color, this.style, this.orientation);
                }
				
				// The builder is cleared after every Create, so the next element starts from
				// defaults and priority 0. The result no longer depends on the builder's fields.
				Reset();
				
				return result;
			}
		}

        internal class BorderParser
        {
            private readonly SideMap<BorderBuilder> boders;

            public double thinLength = 1d;
            public double mediumLength = 5d;
            public double thickLength = 10d;

            public BorderParser(SideMap<BorderBuilder> borders)
            {
                this.boders = borders;
            }

            public SideMap<BorderBuilder> Builders
            {
                get { return this.boders; }
            }

		    private IXmlNode elementAttributes;
			private AttributeNode numberStyle;

			/// <summary>
			/// Returns the shared empty borders when there is nothing to read and the box is not
			/// visible. Otherwise it applies every border attribute to the per-side builders and
			/// then builds all four sides. The builders are reset by Create, so a parse does not
			/// leak state into the next one.
			/// </summary>
			public IMutableSideValues<Border> Parse(IXmlNode elementAttributes, AttributeNode numberStyle, bool visible)
			{
                // Bit 2 of Depth is tested here. When it is clear and visible is false, no
                // attributes are read, even if some are present.
                if ((elementAttributes == null || elementAttributes.Attributes == null || (elementAttributes.Depth & 2) == 0) && !visible)
                {
                    return BoxModel.EmptyBorders;
                }
					
				// These are kept in fields only for the duration of this call, so the Set helpers
				// can resolve values. They are cleared before returning.
				this.elementAttributes = elementAttributes;
                this.numberStyle = numberStyle;

                if (elementAttributes != null && elementAttributes.Attributes != null)
                {
                    foreach (KeyValuePair<AttributeName, ValueAttribute> attribute in elementAttributes.Attributes)
                    {
                        // Priorities decide which source wins for a side. Values are 1 for the
                        // border shorthand, 2 for the general width, style and colour, 4 or 5 for
                        // single-edge attributes, and 6 for length and orientation. A more
                        // specific attribute therefore overrides a general one whatever the order
                        // of the attributes.
                        switch (attribute.Key.Id)
                        {
                            case AttributeId.border_left_width:
                                SetWidth(attribute, numberStyle.Edges.Left, 5);
                                break;
                            case AttributeId.border_left_color:
                                SetColor(attribute, numberStyle.Edges.Left, 5);
                                break;
                            case AttributeId.border_left_style:
                                SetStyle(attribute, numberStyle.Edges.Left, 5);
                                break;
                            case AttributeId.border_left:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Left, 5);
                                break;

                            case AttributeId.border_bottom_width:
                                SetWidth(attribute, numberStyle.Edges.Bottom, 5);
                                break;
                            case AttributeId.border_bottom_color:
                                SetColor(attribute, numberStyle.Edges.Bottom, 5);
                                break;
                            case AttributeId.border_bottom_style:
                                SetStyle(attribute, numberStyle.Edges.Bottom, 5);
                                break;
                            case AttributeId.border_bottom:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Bottom, 5);
                                break;

                            case AttributeId.border_right_width:
                                SetWidth(attribute, numberStyle.Edges.Right, 5);
                                break;
                            case AttributeId.border_right_color:
                                SetColor(attribute, numberStyle.Edges.Right, 5);
                                break;
                            case AttributeId.border_right_style:
                                SetStyle(attribute, numberStyle.Edges.Right, 5);
                                break;
                            case AttributeId.border_right:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Right, 5);
                                break;

                            case AttributeId.border_top_width:
                                SetWidth(attribute, numberStyle.Edges.Top, 5);
                                break;
                            case AttributeId.border_top_color:
                                SetColor(attribute, numberStyle.Edges.Top, 5);
                                break;
                            case AttributeId.border_top_style:
                                SetStyle(attribute, numberStyle.Edges.Top, 5);
                                break;
                            case AttributeId.border_top:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Top, 5);
                                break;

                            case AttributeId.border_before_width:
                                SetWidth(attribute, numberStyle.Edges.Before, 4);
                                break;
                            case AttributeId.border_before_length:
                                SetWidth(attribute, numberStyle.Edges.Before, 6);
                                break;
                            case AttributeId.border_before_orientation:
                                SetTransparency(attribute, numberStyle.Edges.Before, 6);
                                break;
                            case AttributeId.border_before_color:
                                SetColor(attribute, numberStyle.Edges.Before, 4);
                                break;
                            case AttributeId.border_before_style:
                                SetStyle(attribute, numberStyle.Edges.Before, 4);
                                break;
                            case AttributeId.border_before:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Before, 5);
                                break;

                            case AttributeId.border_after_width:
                                SetWidth(attribute, numberStyle.Edges.After, 4);
                                break;
                            case AttributeId.border_after_length:
                                SetWidth(attribute, numberStyle.Edges.After, 6);
                                break;
                            case AttributeId.border_after_orientation:
                                SetTransparency(attribute, numberStyle.Edges.After, 6);
                                break;
                            case AttributeId.border_after_color:
                                SetColor(attribute, numberStyle.Edges.After, 4);
                                break;
                            case AttributeId.border_after_style:
                                SetStyle(attribute, numberStyle.Edges.After, 4);
                                break;
                            case AttributeId.border_after:
                                SetWidthStyleColor(attribute, numberStyle.Edges.After, 4);
                                break;

                            case AttributeId.border_start_width:
                                SetWidth(attribute, numberStyle.Edges.Start, 4);
                                break;
                            case AttributeId.border_start_length:
                                SetWidth(attribute, numberStyle.Edges.Start, 6);
                                break;
                            case AttributeId.border_start_orientation:
                                SetTransparency(attribute, numberStyle.Edges.Start, 6);
                                break;
                            case AttributeId.border_start_color:
                                SetColor(attribute, numberStyle.Edges.Start, 4);
                                break;
                            case AttributeId.border_start_style:
                                SetStyle(attribute, numberStyle.Edges.Start, 4);
                                break;
                            case AttributeId.border_start:
                                SetWidthStyleColor(attribute, numberStyle.Edges.Start, 4);
                                break;

                            case AttributeId.border_end_width:
                                SetWidth(attribute, numberStyle.Edges.End, 4);
                                break;
                            case AttributeId.border_end_length:
                                SetWidth(attribute, numberStyle.Edges.End, 6);
                                break;
                            case AttributeId.border_end_orientation:
                                SetTransparency(attribute, numberStyle.Edges.End, 6);
                                break;
                            case AttributeId.border_end_color:
                                SetColor(attribute, numberStyle.Edges.End, 4);
                                break;
                            case AttributeId.border_end_style:
                                SetStyle(attribute, numberStyle.Edges.End, 4);
                                break;
                            case AttributeId.border_end:
                                SetWidthStyleColor(attribute, numberStyle.Edges.End, 4);
                                break;

                            case AttributeId.border_width:
                                SetWidthAll(attribute, 2);
                                break;
                            case AttributeId.border_style:
                                SetStyleAll(attribute, 2);
                                break;
                            case AttributeId.border_color:
                                SetColorAll(attribute, 2);
                                break;
                            case AttributeId.border:
                                SetAll(attribute, 1);
                                break;
                        }
                    }     
                }
                
                this.elementAttributes = null;
                this.numberStyle = null;
                
                // Only the four physical sides are produced. The before, after, start and end
                // attributes reach them because Edges maps each relative edge onto a physical
                // Side.
                return new SideMap<Border>(boders[Side.Left].Create(),
                                             boders[Side.Bottom].Create(),
                                             boders[Side.Right].Create(),
                                             boders[Side.Top].Create());
			}

		    /// <summary>
		    /// Width type codes 1, 2 and 3 map to the thin, medium and thick lengths. Code -1 is
		    /// measured as a length. A negative measured length is still accepted when the value is
		    /// the number 0, which becomes a zero width. Anything else is passed to
		    /// HandleAttributeBegin and does not change the builder.
		    /// </summary>
		    private void SetWidth(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            switch (attribute.Type)
		            {
		                case 3:
		                    boders[side].SetLength(thickLength, priority);
		                    return;
		                case 2:
		                    boders[side].SetLength(mediumLength, priority);
		                    return;
		                case 1:
		                    boders[side].SetLength(thinLength, priority);
		                    return;
		                case -1:
		                    // The side is ORed into the flags argument, so the measurement knows
		                    // which side it is for.
		                    double number = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, numberStyle, 768 | (int)side);
		                    if (number >= 0)
		                    {
		                        boders[side].SetLength(number, priority);
		                        return;
		                    }
		                    if (attribute is NumberAttribute && ((NumberAttribute)attribute).Number == 0)
		                    {
		                        boders[side].SetLength(0, priority);
		                        return;
		                    }
		                    break;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    /// <summary>
		    /// Type 1 sets the orientation flag to true and type 2 sets it to false. Other values
		    /// are passed to HandleAttributeBegin.
		    /// </summary>
		    private void SetTransparency(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            switch (attribute.Type)
		            {
		                case 1:
		                    boders[side].SetTransparent(true, priority);
		                    return;
		                case 2:
		                    boders[side].SetTransparent(false, priority);
		                    return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    /// <summary>
		    /// Only type -4 is read as a colour. Any other resolved value is passed to
		    /// HandleAttributeBegin.
		    /// </summary>
		    private void SetColor(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            if (attribute.Type == -4)
		            {
		                boders[side].SetColor(((ColorAttribute)attribute).Color, priority);
		                return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    private void SetStyle(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            // Types 4, 5 and 6 return without setting a style and without reporting
		            // anything, so they leave the side's current style as it is.
		            switch (attribute.Type)
		            {
		                case 4:
		                case 5:
		                case 6:
		                    return;
		                case 7:
		                    boders[side].SetStyle(BorderStyle.Dashed, priority);
		                    return;
		                case 3:
		                    boders[side].SetStyle(BorderStyle.Dotted, priority);
		                    return;
		                case 9:
		                    boders[side].SetStyle(BorderStyle.Double, priority);
		                    return;
		                case 10:
		                    boders[side].SetStyle(BorderStyle.Groove, priority);
		                    return;
		                case 2:
		                    boders[side].SetStyle(BorderStyle.Hidden, priority);
		                    return;
		                case 12:
		                    boders[side].SetStyle(BorderStyle.Inset, priority);
		                    return;
		                case 1:
		                    boders[side].SetStyle(BorderStyle.None, priority);
		                    return;
		                case 13:
		                    boders[side].SetStyle(BorderStyle.Outset, priority);
		                    return;
		                case 11:
		                    boders[side].SetStyle(BorderStyle.Ridge, priority);
		                    return;
		                case 8:
		                    boders[side].SetStyle(BorderStyle.Solid, priority);
		                    return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

            /// <summary>
            /// A three-item group is read as width, style and colour, in that order. Each item goes
            /// through the matching single setter, so every part keeps its own priority check.
            /// </summary>
            private void SetWidthStyleColor(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), side, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[1]), side, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[2]), side, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// Expands one to four values in the order top, right, bottom, left. Trailing items are
            /// missing once a null is found. For example, with 2 values the top and bottom get item
            /// 0 and the right and left get item 1. With 3 values the left copies the right.
            /// </summary>
            private void SetWidthAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        // Counting stops at the first null or after 4 items. A null in the middle
                        // therefore hides every item after it.
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Edges.Top, priority);
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Edges.Right, priority);
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Edges.Bottom, priority);
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Edges.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

			/// <summary>
			/// Uses the same one-to-four expansion as SetWidthAll, applied to colours.
			/// </summary>
			private void SetColorAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Edges.Top, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Edges.Right, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Edges.Bottom, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Edges.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// Uses the same one-to-four expansion as SetWidthAll, applied to styles.
            /// </summary>
            private void SetStyleAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Edges.Top, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Edges.Right, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Edges.Bottom, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Edges.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// A grouped value is applied to every side with the same priority. The lowest
            /// priority, 1, is used, so any side-specific attribute overrides it.
            /// </summary>
            private void SetAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        foreach (Side side in Sides.All)
                        {
                            SetWidthStyleColor(attr, side, priority);
                        }
                    }
                    else
                    {
                        numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                    }
                }
            }
        }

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
		/// The rank is the style's hash code. CompareTo(Border, int) splits styles into two
		/// families using the value 10.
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
	    /// Any None or Hidden border collapses to the shared Empty instance. Other borders are
	    /// copied field by field.
	    /// </summary>
	    public virtual Border Clone()
	    {
            if(IsNullOrEmpty(this))
                return Border.Empty;
	        
            return new Border(length, color, style, orientation);
	    }

        /// <summary>
        /// An empty border always yields true. Otherwise the result is true only when the
        /// orientation flag, inside and value are all true.
        /// </summary>
        public bool ResolveFlag(bool value, bool inside)
        {
            if (IsNullOrEmpty(this))
                return true;

            return orientation && inside && value;
        }

        /// <summary>
        /// Null, None and Hidden all count as equal and sort before any visible border. Visible
        /// borders are ordered by length first and then by style rank.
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
        /// Weighs the composited red, green and blue channels, where each channel is 1 - (1 - c) *
        /// alpha. Green always has weight 2 and r and b set the other weights. For example,
        /// components (0, 0, 0) with alpha 1 and r = b = 1 give 0, and the same colour with alpha 0
        /// gives 4.
        /// </summary>
        public static double BlendedChannel(ColorValue color, int r, int b)
        {
            return r * (1 - (1 - color.Components[0]) * color.Alpha) + b * (1 - (1 - color.Components[2]) * color.Alpha) + 2 * (1 - (1 - color.Components[1]) * color.Alpha);
        }

        /// <summary>
        /// Picks which of two touching borders wins, returning a positive value when this one wins.
        /// When the styles are in different rank families, the comparison throws.
        /// </summary>
        public int CompareTo(Border other, int cmp)
        {
            if (other == null || other.color == null)
                return 1;

            if (color == null)
                return -1;

            int rv;

            // For styles with rank below 10: None always loses, and a style with SortOrder 100
            // always wins. Otherwise the longer border wins, then the higher SortOrder, then cmp,
            // and a full tie goes to this border.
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
        /// Shared empty border with a null colour. It counts as empty because its style is None.
        /// </summary>
        public static readonly Border Empty = new Border(0, null, BorderStyle.None, true);

        /// <summary>
        /// Hidden counts as empty in the same way as None, both for comparison and for cloning.
        /// </summary>
        public static bool IsNullOrEmpty(Border value)
        {
            return value == null || value.style == BorderStyle.None ||
				value.style == BorderStyle.Hidden;
        }

        #region IEquatable<Border> Members

        /// <summary>
        /// Every field takes part, including orientation, so two borders that differ only in that
        /// flag are separate entries in the pool.
        /// </summary>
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
        /// Uses the same four fields as Equals, which BorderBuilder.Create relies on when it looks
        /// up pooled borders.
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
