/*
 * Turns raw SVG attribute text into typed values. It covers font sizes given as keywords or
 * lengths, several enumerated choices, semicolon-separated animation lists, whitespace- or
 * comma-separated point lists, and a value that may be "none". Each class overrides Parse to fill
 * its own fields from the string, InitDefaults to set the state that stands when nothing usable
 * was parsed, and ToString to render that state as text. The enumerated classes keep an int in the
 * inherited enumValue and read it back through Value. Unknown enum text mostly only adds a warning
 * to the context, while out-of-range key values throw XmlNodeException.
 */
namespace Dalronia.SVG
{
	using PointValueAttribute = Dalronia.SVG.WhitespaceAttribute;
	using ALengthAttribute = Dalronia.Xml.LengthAttribute;
	#region FontSizeAttribute
	internal class FontSizeAttribute : ALengthAttribute
	{
		#region Members
	
		/// <summary>
		/// Each flag records whether Parse matched one keyword. A match returns at once, so a
		/// successful Parse leaves the matched flag true and all earlier flags false.
		/// </summary>
		bool xxsmall;
		bool xsmall;
		bool small;
		bool medium;
		bool large;
		bool xlarge;
		bool xxlarge;
		bool larger;
		bool smaller;

		/// <summary>
		/// Parse never sets this; it changes only through the Inherit setter or the reset in
		/// InitDefaults.
		/// </summary>
		bool isInherit = false;
		#endregion
		#region Constructors

		public FontSizeAttribute(SvgElement owner) : base(owner) { }

		public FontSizeAttribute(SvgElement owner, string s) : base(owner, s) { }
		public FontSizeAttribute(SvgElement owner, string s, string name) : base(owner, s, name) { }
	
		#endregion

		/// <summary>
		/// Empty or null input is resolved before keyword matching. With no attribute name it just
		/// sets defaults (medium). With a name, it uses the value held under that name in the
		/// context's scoped attribute stack. If no such value exists, it uses the host document's
		/// font size formatted by UnitConverter. Either way, the resolved text then goes through
		/// the same keyword checks below.
		/// </summary>
		protected override void Parse(string s)
		{
		
			if (s == null || s.Length == 0)
			{
				if (attributeName.Length == 0)
				{
					InitDefaults();
					return;
				}
				else
				{
					// The scope stack holds values set on enclosing elements, so a hit here means
					// the size is inherited rather than given on this element.
					Dalronia.Xml.ScopedAttributeStack scope = context.GetResult();
					s = scope.Get(attributeName);
					if (s != null)
					{
						// Cleared so the attribute is marked as not set on this element itself,
						// even though its value is still parsed below.
						enabled = false;
					}
					else
					{
						s = Dalronia.Core.UnitConverter.ToString((context as SvgElement).Host.Document.FontSize, 2);
					}
				}
			}

			// Comparisons are exact and case-sensitive, so "Large" or " large" is not a keyword
			// and falls through to the length parser.
			xxsmall = s.Equals("xx-small");
			if (xxsmall)
			{
				return;
			}

			xsmall = s.Equals("x-small");
			if (xsmall)
			{
				return;
			}

			small = s.Equals("small");
			if (small)
			{
				return;
			}

			medium = s.Equals("medium");
			if (medium)
			{
				return;
			}

			large = s.Equals("large");
			if (large)
			{
				return;
			}

			xlarge = s.Equals("x-large");
			if (xlarge)
			{
				return;
			}

			xxlarge = s.Equals("xx-large");
			if (xxlarge)
			{
				return;
			}

			larger = s.Equals("larger");
			if (larger)
			{
				return;
			}

			smaller = s.Equals("smaller");
			if (smaller)
			{
				return;
			}

			// Anything that is not one of the nine keywords, such as "14pt" or "1.5em", is handed
			// to the base length parser.
			base.Parse(s);
		}

		public bool XxSmall
		{
			get
			{
				return xxsmall;
			}
		}

		public bool XSmall
		{
			get
			{
				return xsmall;
			}
		}

		public bool Small
		{
			get
			{
				return small;
			}
		}

		public bool Medium
		{
			get
			{
				return medium;
			}
		}

		/// <summary>
		/// Declared new to hide an inherited member of the same name; this one reports only whether
		/// the "large" keyword was parsed.
		/// </summary>
		public new bool Large
		{
			get
			{
				return large;
			}
		}

		public bool XLarge
		{
			get
			{
				return xlarge;
			}
		}

		public bool XxLarge
		{
			get
			{
				return xxlarge;
			}
		}

		public bool Larger
		{
			get
			{
				return larger;
			}
		}

		public bool Smaller
		{
			get
			{
				return smaller;
			}
		}

		/// <summary>
		/// Settable from outside because nothing in Parse detects inheritance; InitDefaults resets
		/// it to false.
		/// </summary>
		public bool Inherit
		{
			get
			{
				return isInherit;
			}
			set { isInherit = value; }
		}

		/// <summary>
		/// Medium is the default, so ToPoints returns the host size unchanged until a value
		/// is parsed.
		/// </summary>
		protected override void InitDefaults()
		{	
			xxsmall = false;
			xsmall	= false;
			small	= false;
			medium	= true;
			large	= false;
			xlarge	= false;
			xxlarge = false;
			larger	= false;
			smaller	= false;
			isInherit = false;
		}

		/// <summary>
		/// Flags are checked in the same order Parse sets them. When no keyword flag is set, the
		/// numeric length text comes from the base class.
		/// </summary>
		public override string ToString()
		{
			string x = "";
			x += "\n      fontSize: ";
			if (xxsmall)
			{
				return x + "xx-small";
			}

			if (xsmall)
			{
				return x + "x-small";
			}

			if (small)
			{
				return x + "small";
			}

			if (medium)
			{
				return x + "medium";
			}

			if (large)
			{
				return x + "large";
			}

			if (xlarge)
			{
				return x + "x-large";
			}

			if (xxlarge)
			{
				return x + "xx-large";
			}

			if (larger)
			{
				return x + "larger";
			}

			if (smaller)
			{
				return x + "smaller";
			}
			
			return x + base.ToString();
		}

		/// <summary>
		/// Absolute keywords scale the document font size by powers of 1.2, with medium as the
		/// base. For a document size of 12, xx-small gives 12/1.728 ≈ 6.94, small 10, large 14.4
		/// and xx-large 12×1.728 = 20.736. "larger" and "smaller" are not scaled here and, like
		/// numeric lengths, go to the base conversion.
		/// </summary>
		public override double ToPoints()
		{
            SvgElement svg = context as SvgElement;
			if(xxsmall)
			{
				return svg.Host.Document.FontSize/1.728;
			}

			if (xsmall)
			{
				return svg.Host.Document.FontSize/1.44;
			}

			if (small)
			{
				return svg.Host.Document.FontSize/1.2;
			}

			if (medium)
			{
				return svg.Host.Document.FontSize;
			}

			if (large)
			{
				return svg.Host.Document.FontSize*1.2;
			}

			if (xlarge)
			{
				return svg.Host.Document.FontSize*1.44;
			}

			if (xxlarge)
			{
				return svg.Host.Document.FontSize*1.728;
			}

			return base.ToPoints();
		}
	}
	#endregion
	#region UnitsAttribute
	/// <summary>
	/// Holds a gradientUnits-style choice as 0 (userSpaceOnUse) or 1 (objectBoundingBox);
	/// objectBoundingBox is the default.
	/// </summary>
	internal class UnitsAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int UserSpaceOnUse		= 0;
		public const int ObjectBoundingBox	= 1;

		public UnitsAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public UnitsAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Null restores the default. Any other unmatched text, including an empty string, only
		/// adds a warning and leaves the previous enumValue in place.
		/// </summary>
		protected override void Parse(string s)
		{
			if (s == null)
			{
				InitDefaults();
				return;
			}
		
			switch (s)
			{
				case "userSpaceOnUse":
					enumValue = UserSpaceOnUse;
					return;
				case "objectBoundingBox":
					enumValue = ObjectBoundingBox;
					return;
			}
			
            context.AddWarning("Unknown gradientUnits value", s);
		}

		protected override void InitDefaults()
		{
			enumValue = ObjectBoundingBox;
		}

		/// <summary>
		/// Prints only the two known values; any other stored number yields just the label.
		/// </summary>
		public override string ToString()
		{
			string res = "";
			res += "\n    gradientUnits : ";
			switch (Value)
			{
				case UserSpaceOnUse:
					res += "userSpaceOnUse";
					break;
				case ObjectBoundingBox:
					res += "objectBoundingBox";
					break;
			}
			return res;
		}
	}
    #endregion
    #region ImageRenderingAttribute
    /// <summary>
    /// Stores image-rendering as 0 auto, 1 optimizeSpeed or 2 optimizeQuality, defaulting to auto.
    /// </summary>
    internal class ImageRenderingAttribute : Dalronia.Xml.XmlEnumAttribute
    {
        public const int Auto = 0;
        public const int OptimizeSpeed = 1;
        public const int OptimizeQuality = 2;

        public ImageRenderingAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

        public ImageRenderingAttribute(Dalronia.Xml.XmlLoader owner, string s)
            : base(owner, s)
        {
        }
        /// <summary>
        /// Extra overload that passes an attribute name through to the base class.
        /// </summary>
        public ImageRenderingAttribute(Dalronia.Xml.XmlLoader owner, string s, string name)
            : base(owner, s, name)
        {
        }

        /// <summary>
        /// Same scheme as the units attribute: null restores auto, and unknown text adds a warning
        /// without changing the stored value.
        /// </summary>
        protected override void Parse(string s)
        {
            if (s == null)
            {
                InitDefaults();
                return;
            }

            switch (s)
            {
                case "auto":
                    enumValue = Auto;
                    return;
                case "optimizeSpeed":
                    enumValue = OptimizeSpeed;
                    return;
                case "optimizeQuality":
                    enumValue = OptimizeQuality;
                    return;
            }

            context.AddWarning("Unknown image-rendering value", s);
        }

        protected override void InitDefaults()
        {
            enumValue = Auto;
        }

        public override string ToString()
        {
            string res = "";
            res += "\n    image-rendering : ";
            switch (Value)
            {
                case Auto:
                    res += "auto";
                    break;
                case OptimizeSpeed:
                    res += "optimizeSpeed";
                    break;
                case OptimizeQuality:
                    res += "optimizeQuality";
                    break;
            }
            return res;
        }
    }
    #endregion
    #region KeyPointsAttribute
    /// <summary>
    /// Parses a semicolon-separated list of numbers, each required to lie in 0..1, into an ordered
    /// list of NumberAttribute objects.
    /// </summary>
    internal class KeyPointsAttribute : Dalronia.Xml.XmlAttribute
	{
		private System.Collections.ArrayList keyTimesArray;

		public KeyPointsAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public KeyPointsAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Unlike the key-times parser, null or empty input throws rather than leaving an empty
		/// list. For "0; 0.5;1" the loop trims, splits off "0", trims " 0.5;1" to split off "0.5",
		/// then takes "1" with no semicolon left and stops, giving three entries. A trailing ";"
		/// just ends the loop on the emptied string.
		/// </summary>
		protected override void Parse(string s)
		{
			InitDefaults();

			if (s != null && s.Length > 0)
			{
				int pos = 0;
				while (s.Length > 0)
				{
					s = s.Trim();
					pos = s.IndexOf (";");
					string str = "";
					if (pos == -1)
					{
						str = s;
					}
					else
					{
						str = s.Substring(0, pos);
						s = s.Remove(0, pos + 1);
					}
					Dalronia.Xml.NumberAttribute f = new Dalronia.Xml.NumberAttribute(context, str); 
					// The range check is inclusive, so exactly 0 and 1 pass; a value like 1.2 or
					// -0.1 aborts the whole parse with an exception.
					if ((f.Value < 0) ||(f.Value> 1))
					{
						throw new Dalronia.Xml.XmlNodeException("The values must all be in the range 0 to 1 in the AKeyTimes");
					}
					keyTimesArray.Add(f);
					if (pos == -1)
					{
						break;
					}
				}
			}
			else
			{
				throw new Dalronia.Xml.XmlNodeException("Bad string for parsing");
			}
		}

		protected override void InitDefaults()
		{
			keyTimesArray = new System.Collections.ArrayList();
		}

		/// <summary>
		/// False when the list was never created as well as when it is empty, so callers can test
		/// before indexing.
		/// </summary>
		public bool HasKeyPoints()
		{
			return keyTimesArray != null && 0 !=GetKeyPointCount();
		}

		public System.Collections.IEnumerator EnumeratePoints()
		{
			return this.keyTimesArray.GetEnumerator();
		}

		public int GetKeyPointCount()
		{
			return this.keyTimesArray.Count;
		}

		/// <summary>
		/// Position is zero-based in input order; an index outside 0..count-1 fails in the
		/// ArrayList indexer.
		/// </summary>
		public Dalronia.Xml.NumberAttribute GetKeyPoint(int position)
		{
			return (Dalronia.Xml.NumberAttribute)keyTimesArray[position];
		}

		public override string ToString()
		{
			string res = "\n    keyPoints: ";
			if (HasKeyPoints())
			{
				for (int i = 0; i < GetKeyPointCount(); i++)
				{
					res += "\n\t" + GetKeyPoint(i).ToString();
				}
			}
			return res;
		}
	}
    #endregion
    #region KeySplinesAttribute
    /// <summary>
    /// Holds the keySplines list, one ControlPointAttribute per semicolon-separated group, in input
    /// order.
    /// </summary>
    internal class KeySplinesAttribute : Dalronia.Xml.XmlAttribute
	{
		private System.Collections.ArrayList splinesArray;

		public KeySplinesAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }
		public KeySplinesAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Null or empty input leaves an empty list without error. Otherwise each group between
		/// semicolons, after trimming the remainder, is parsed by ControlPointAttribute.
		/// </summary>
		protected override void Parse(string s)
		{
			InitDefaults();
			if (s == null || s.Length == 0)
			{
				return;
			}

			if (s != null && s.Length > 0)
			{
				int pos = 0;
				while (s.Length > 0)
				{
					s = s.Trim();
					pos = s.IndexOf (";");
					if (pos == -1)
					{
						splinesArray.Add(new ControlPointAttribute(context, s));
					}
					else
					{
						splinesArray.Add(new ControlPointAttribute(context, s.Substring(0, pos)));
						s = s.Remove(0, pos + 1);
					}

					if (pos == -1)
					{
						break;
					}
				}
			}
			else
			{
				throw new Dalronia.Xml.XmlNodeException("Bad string for parsing");
			}
		}

		protected override void InitDefaults()
		{
			splinesArray = new System.Collections.ArrayList();
		}

		public bool HasKeySplines()
		{
			return splinesArray != null && 0 !=GetKeySplineCount();
		}

		public System.Collections.IEnumerator EnumerateSplines()
		{
			return this.splinesArray.GetEnumerator();
		}

		public int GetKeySplineCount()
		{
			return this.splinesArray.Count;
		}

		public ControlPointAttribute GetKeySpline(int position)
		{
			return (ControlPointAttribute)splinesArray[position];
		}

		/// <summary>
		/// Spline texts are appended with no separator of their own, so spacing depends on
		/// ControlPointAttribute.ToString.
		/// </summary>
		public override string ToString()
		{
			string res = "\n    keySplines: ";
			if (HasKeySplines())
			{
				for (int i = 0; i < GetKeySplineCount(); i++)
				{
					res += GetKeySpline(i).ToString();
				}
			}
			return res;
		}
	}
    #endregion
    #region KeyTimesAttribute
    /// <summary>
    /// Same parsing as the key-points list (numbers in 0..1 split on semicolons), kept separately
    /// for keyTimes.
    /// </summary>
    internal class KeyTimesAttribute : Dalronia.Xml.XmlAttribute
	{
		private System.Collections.ArrayList keyTimesArray;

		public KeyTimesAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public KeyTimesAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Differs from the key-points parser only in that null or empty input yields an empty list
		/// instead of an exception.
		/// </summary>
		protected override void Parse(string s)
		{
			InitDefaults();
			if (s == null || s.Length == 0)
			{
				s = "";
				return;
			}

			if (s != null && s.Length > 0)
			{
				int pos = 0;
				while (s.Length > 0)
				{
					s = s.Trim();
					pos = s.IndexOf (";");
					string str = "";
					if (pos == -1)
					{
						str = s;
					}
					else
					{
						str = s.Substring(0, pos);
						s = s.Remove(0, pos + 1);
					}
					Dalronia.Xml.NumberAttribute f = new Dalronia.Xml.NumberAttribute(context, str); 
					if ((f.Value < 0) ||(f.Value> 1))
					{
						throw new Dalronia.Xml.XmlNodeException("The values must all be in the range 0 to 1 in the AKeyTimes");
					}
					keyTimesArray.Add(f);
					if (pos == -1)
					{
						break;
					}
				}
			}
			else
			{
				throw new Dalronia.Xml.XmlNodeException("Bad string for parsing");
			}
		}

		protected override void InitDefaults()
		{
			keyTimesArray = new System.Collections.ArrayList();
		}

		public bool HasKeyTimes()
		{
			return keyTimesArray != null && 0 !=GetKeyTimeCount();
		}

		public System.Collections.IEnumerator EnumerateTimes()
		{
			return this.keyTimesArray.GetEnumerator();
		}

		public int GetKeyTimeCount()
		{
			return this.keyTimesArray.Count;
		}

		public Dalronia.Xml.NumberAttribute GetKeyTime(int position)
		{
			return (Dalronia.Xml.NumberAttribute)keyTimesArray[position];
		}

		public override string ToString()
		{
			string res = "\n    keyTimes: ";
			if (HasKeyTimes())
			{
				for (int i = 0; i < GetKeyTimeCount(); i++)
				{
					res += "\n\t" + GetKeyTime(i).ToString();
				}
			}
			return res;
		}
	}
    #endregion
    #region PointListAttribute
    /// <summary>
    /// Collects coordinate pairs as PathSegmentAttribute objects, each built from an "x,y" string.
    /// </summary>
    internal class PointListAttribute : Dalronia.Xml.XmlAttribute
    {
        private System.Collections.ArrayList firstValues;
        private System.Collections.ArrayList secondValues;
        private System.Collections.ArrayList points;

        public PointListAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }
        public PointListAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }
        /// <summary>
        /// Commas and line breaks become spaces before splitting, so empty tokens from repeated
        /// separators are skipped. Tokens are then taken two at a time: "10,20  30\t40" yields
        /// "10,20" and "30,40". An odd count, or input with no tokens, adds a warning with the
        /// normalized string and returns, keeping pairs already added. Parse appends to points
        /// without clearing it; the lists are created by InitDefaults.
        /// </summary>
        protected override void Parse(string s)
        {
            if (s == null)
            {
                context.AddWarning("*null*");
                return;
            }

            s = s.Replace(',', ' ');
            // Comma, space, CR, LF and tab all separate tokens.
            s = s.Replace("\r\n", " ");
            s = s.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');

            string[] mArray = s.Split(' ');
            int i = 0;
            while (i < mArray.Length)
            {
                while (i < mArray.Length && mArray[i].Length == 0)
                {
                    i += 1;
                }

                if (i >= mArray.Length)
                {
                    context.AddWarning(s);
                    return;
                }

                string arg1 = mArray[i];
                i += 1;

                while (i < mArray.Length && mArray[i].Length == 0)
                {
                    i += 1;
                }

                if (i >= mArray.Length)
                {
                    context.AddWarning(s);
                    return;
                }

                string arg2 = mArray[i];
				// The pair is joined with a comma so PathSegmentAttribute receives a single
				// coordinate string.
				points.Add(new PathSegmentAttribute(context, arg1 + "," + arg2));
                i += 1;
            }
        }
        /// <summary>
        /// Creates all three lists empty; Parse itself fills only points.
        /// </summary>
        protected override void InitDefaults()
        {
            firstValues = new System.Collections.ArrayList();
            secondValues = new System.Collections.ArrayList();
            points = new System.Collections.ArrayList();
        }

		/// <summary>
		/// Like the other Has methods, this is safe to call before the list exists and returns
		/// false then.
		/// </summary>
		public bool HasFirstValues()
		{
			return firstValues != null && 0 != GetFirstValueCount();
		}

        public System.Collections.IEnumerator EnumerateFirstValues()
        {
			return this.firstValues.GetEnumerator();
        }

        public int GetFirstValueCount()
        {
			return firstValues.Count;
        }

        public PointValueAttribute GetFirstValue(int position)
        {
			return (PointValueAttribute)firstValues[position];
        }

        public bool HasSecondValues()
        {
			return secondValues != null && 0 != GetSecondValueCount();
        }

        public System.Collections.IEnumerator EnumerateSecondValues()
        {
			return this.secondValues.GetEnumerator();
        }

        public int GetSecondValueCount()
        {
			return secondValues.Count;
        }

        public PointValueAttribute GetSecondValue(int position)
        {
			return (PointValueAttribute)secondValues[position];
        }

        public bool HasPoints()
        {
			return points != null && 0 != GetPointCount();
        }

        public System.Collections.IEnumerator EnumeratePoints()
        {
			return this.points.GetEnumerator();
        }

        public int GetPointCount()
        {
			return points.Count;
        }

        public PathSegmentAttribute GetPoint(int position)
        {
			return (PathSegmentAttribute)points[position];
        }

		/// <summary>
		/// Writes three sections in order, separated by newlines: first values, then points, then
		/// second values. An empty section leaves its line blank.
		/// </summary>
		public override string ToString()
		{
			string res = "";
			if (HasFirstValues())
			{
				for (int i = 0; i < GetFirstValueCount(); i++)
				{
					res = res + " " + GetFirstValue(i).ToString();
				}
			}
			res +="\n";
			if (HasPoints())
			{
				for (int i = 0; i < GetPointCount(); i++)
				{
					res = res + "   " + GetPoint(i).ToString();
				}
			}
			res +="\n";
			if (HasSecondValues())
			{
				for (int i = 0; i < GetSecondValueCount(); i++)
				{
					res = res + " " + GetSecondValue(i).ToString();
				}
			}
			return res;
		}

    }
	#endregion

	#region NoneOrStringAttribute
	/// <summary>
	/// A string attribute that also recognises the literal "none", tracked separately from the base
	/// string value.
	/// </summary>
	internal class NoneOrStringAttribute : Dalronia.Xml.StringAttribute
	{
		bool none;

		public NoneOrStringAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public NoneOrStringAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// On "none" the base parser is skipped, so the inherited string value is not updated by
		/// this call.
		/// </summary>
		protected override void Parse(string s)
		{
			none = s.Equals("none");
			if (none)
				return;

			base.Parse(s);
		}

		public bool IsNone
		{
			get { return none; }
		}

		/// <summary>
		/// Starts as none, so IsNone stays true until Parse sees some other text.
		/// </summary>
		protected override void InitDefaults()
		{
			none = true;
		}
		/// <summary>
		/// Returns the bare word "none" with no label, unlike most siblings, otherwise defers to
		/// the base string text.
		/// </summary>
		public override string ToString()
		{
			if (IsNone)
				return "none";

			return base.ToString();
		}
	}
	#endregion
	#region MarkerUnitsAttribute
	/// <summary>
	/// Stores markerUnits as 0 strokeWidth or 1 userSpaceOnUse, defaulting to strokeWidth.
	/// </summary>
	internal class MarkerUnitsAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int StrokeWidth	= 0;
		public const int UserSpaceOnUse	= 1;

		public MarkerUnitsAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public MarkerUnitsAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Null, empty or unrecognised text changes nothing and adds no warning, unlike the other
		/// enumerated parsers here.
		/// </summary>
		protected override void Parse(string s)
		{
			if (s == null || s.Length == 0)
			{
				return;
			}

			switch (s)
			{
				case "strokeWidth":
					
					enumValue = StrokeWidth;
					return;
				
				case "userSpaceOnUse":
				
					enumValue = UserSpaceOnUse;
					return;
			}
		}

		protected override void InitDefaults()
		{
			enumValue = StrokeWidth;
		}

		public override string ToString()
		{
			string res = "";
			res += "\n    markerUnits : ";
			switch (Value)
			{
				case UserSpaceOnUse:
					res += "userSpaceOnUse";
					break;
				case StrokeWidth:
					res += "strokeWidth";
					break;
			}
			return res;
		}
	}
	#endregion

	#region MediaAttribute
	/// <summary>
	/// Maps the ten CSS media type names to 0..9, defaulting to all.
	/// </summary>
	internal class MediaAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int All		= 0;
		public const int Aural		= 1;
		public const int Braille	= 2;
		public const int Embossed	= 3;
		public const int Handheld	= 4;
		public const int Print		= 5;
		public const int Projection	= 6;
		public const int Screen		= 7;
		public const int Tty		= 8;
		public const int Tv			= 9;

		public MediaAttribute(Dalronia.Xml.XmlLoader owner) : base(owner) { }

		public MediaAttribute(Dalronia.Xml.XmlLoader owner, string s) : base(owner, s) { }

		/// <summary>
		/// Null restores all. Unknown text, including an empty string, reaches the default branch,
		/// adds a warning and keeps the previous value.
		/// </summary>
		protected override void Parse(string s)
		{
			if (s == null)
			{
				InitDefaults();
				return;
			}

			switch (s)
			{
				case "all":
					enumValue = All;
					return;
				case "aural":
					enumValue = Aural;
					return;
				case "braille":
					enumValue = Braille;
					return;
				case "embossed":
					enumValue = Embossed;
					return;
				case "handheld":
					enumValue = Handheld;
					return;
				case "print":
					enumValue = Print;
					return;
				case "projection":
					enumValue = Projection;
					return;
				case "screen":
					enumValue = Screen;
					return;
				case "tty":
					enumValue = Tty;
					return;
				case "tv":
					enumValue = Tv;
					return;
				default:
					context.AddWarning("Unknown media value", s);
					break;
			}
		}

		protected override void InitDefaults()
		{
			enumValue = All;
		}

		/// <summary>
		/// Returns only the media name, with no label prefix.
		/// </summary>
		public override string ToString()
		{
			string res = "";
			switch (Value)
			{
				case All:
					res += "all";
					break;
				case Aural:
					res += "aural";
					break;
				case Braille:
					res += "braille";
					break;
				case Embossed:
					res += "embossed";
					break;
				case Handheld:
					res += "handheld";
					break;
				case Print:
					res += "print";
					break;
				case Projection:
					res += "projection";
					break;
				case Screen:
					res += "screen";
					break;
				case Tty:
					res += "tty";
					break;
				case Tv:
					res += "tv";
					break;
			}
			return res;
		}
	}
	#endregion

}
