using System;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	//<mspace width="expression">
	//<mspace height="expression">
	//<mspace depth="expression">
	//<mspace lspace="expression">
	internal class LengthAttribute : DimensionAttribute
	{
		// unit codes
		private const int UnitlessCode = 0;
		private const int EmCode = 1;
		private const int ExCode = 2;
		private const int PixelCode = 3;
		private const int InchCode = 4;
		private const int CentimeterCode = 5;
		private const int MillimeterCode = 6;
		private const int PointCode = 7;
		private const int PicaCode = 8;
		private const int PercentCode = 9;

		/// <summary>
		/// Names the dimension that a unitless or percent number is measured against; when a
		/// unitless value names none, Parse sets it to the attribute's own dimension.
		/// </summary>
		private string relativeTo;
		/// <summary>
		/// A space means no sign; '+' adds the amount to the current size of the attribute's own
		/// dimension, and '-' subtracts it from that size.
		/// </summary>
		private char sign = ' ';
		/// <summary>
		/// Records which of width, lspace, height or depth this attribute sets; the constructor and
		/// the setter ignore any other name.
		/// </summary>
		private string dimension = "width";

		/// <summary>
		/// Constructor
		/// </summary>
		public LengthAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public LengthAttribute(MathRoot context, string DefaultValue) : base(context, DefaultValue) {}

		public LengthAttribute(MathRoot context, string DefaultValue, string dimensionName) : base(context, DefaultValue) 
		{
			if(dimensionName.Equals("width") || dimensionName.Equals("lspace") || dimensionName.Equals("height") || dimensionName.Equals("depth"))
			{
				dimension = dimensionName;
			}
		}


		/// <summary>
		/// Parses initial value of the attribute
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null)
			{
				return;
			}

			DefaultValue = DefaultValue.Trim();

			if(DefaultValue.Length == 0)
			{
				return;
			}

			//if initialValue starts from + or - sign
			if(DefaultValue[0] == '+' || DefaultValue[0] == '-')
			{
				//set the sign
				sign  = DefaultValue[0];

				//remove sign character
				DefaultValue = DefaultValue.Remove(0, 1);
			}

			// Only the first matching keyword is taken, in this order, and every occurrence of it
			// is removed from the text.
			if(DefaultValue.IndexOf("width") != -1)
			{
				relativeTo= "width";
				DefaultValue = DefaultValue.Replace("width", "");
			}
			else if(DefaultValue.IndexOf("height") != -1)
			{
				relativeTo = "height";
				DefaultValue = DefaultValue.Replace("height", "");
			}
			else if(DefaultValue.IndexOf("depth") != -1)
			{
				relativeTo = "depth";
				DefaultValue = DefaultValue.Replace("depth", "");
			}
			else if(DefaultValue.IndexOf("lspace") != -1)
			{
				relativeTo = "lspace";
				DefaultValue = DefaultValue.Replace("lspace", "");
			}

			MathRoot tagHandler = context as MathRoot;
			if(tagHandler != null)
			{
				// Named math spaces are expanded only for horizontal dimensions, and only when the
				// context is a MathRoot.
				if(dimension.Equals("lspace") || dimension.Equals("width"))
				{
					// Longer names are tested first because "thinmathspace" is a substring of
					// "verythinmathspace" and "veryverythinmathspace"; the thick names follow the
					// same order.
					if(DefaultValue.IndexOf("veryverythinmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("veryverythinmathspace", tagHandler.Style.VeryVeryThinMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("verythinmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("verythinmathspace", tagHandler.Style.VeryThinMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("thinmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("thinmathspace", tagHandler.Style.ThinMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("mediummathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("mediummathspace", tagHandler.Style.MediumMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("veryverythickmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("veryverythickmathspace", tagHandler.Style.VeryVeryThickMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("verythickmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("verythickmathspace", tagHandler.Style.VeryThickMathSpace.ToString());
					}
					else if(DefaultValue.IndexOf("thickmathspace") != -1)
					{
						DefaultValue = DefaultValue.Replace("thickmathspace", tagHandler.Style.ThickMathSpace.ToString());
					}
				}
			}

 
			// A bare keyword such as "+width" leaves no text behind, so it is read as 1.0 times
			// that dimension.
			if(DefaultValue.Length == 0)//if there is no actual integer in the attribute, just one of these names
			{
				DefaultValue = "1.0";
			}

			//if there is an integer, just parse it
			base.Parse(DefaultValue);

			if(UnitCode == UnitlessCode)
			{
				if(relativeTo == null || relativeTo.Length == 0)
				{
					relativeTo = dimension;
				}
			}
		}

		/// <summary>
		/// Example: "+50%" on width with width 20 takes 20 as the percent base, which gives 10, and
		/// then adds the reference 20 for a result of 30.
		/// </summary>
		public double ToDouble(double em, double ex, double lspace, double width, double height, double depth)
		{
			double percentBase = 0;
			if(UnitCode == PercentCode)
			{
				switch(relativeTo)
				{
					case "width":
						percentBase = width;
						break;
					case "height":
						percentBase = height;
						break;
					case "depth":
						percentBase = depth;
						break;
				}

				// A percent with no keyword is measured against width only when this attribute is
				// width; otherwise the base stays 0.
				if(relativeTo == null || relativeTo.Length == 0)
				{
					if(dimension.Equals("width"))
					{
						percentBase = width;
					}
				}
			}

			double result = ToDouble(em, ex, percentBase);
			if(UnitCode == UnitlessCode)
			{
				switch(relativeTo)
				{
					case "lspace":
						result *= lspace;
						break;
					case "width":
						result *= width;
						break;
					case "height":
						result *= height;
						break;
					case "depth":
						result *= depth;
						break;
				}
			}

			double reference = 0;
			if(sign == ' ')
			{
				return result;
			}
 
			switch(dimension)
			{
				case "lspace":
					reference = lspace;
					break;
				case "width":
					reference = width;
					break;
				case "height":
					reference = height;
					break;
				case "depth":
					reference = depth;
					break;
			}

			if(sign == '+')
			{
				result += reference;
			}
			else
			{
				result = reference - result;
			}

			// Non-width dimensions are clipped at zero when they shrink a positive size: "-2pt" on
			// height 1.5 gives -0.5, which becomes 0.
			if(!dimension.Equals("width") && result < 0 && reference > 0)
			{
				result = 0;
			}
 
			return result;
		}

		/// <summary>
		/// Resolves em, ex and percent with the given sizes. Relative expressions are rewritten
		/// through ConvertRelativeUnits and parsed again, and absolute units fall through to
		/// ToPoints.
		/// </summary>
		public double ToDouble(double em, double ex, double percentBase)
		{
			if(Relative)
			{
				DimensionAttribute attr = new DimensionAttribute(context, ConvertRelativeUnits(RawExpression, em, ex, percentBase));
				return attr.ToPoints();
			}


			switch(UnitCode)
			{
				case UnitlessCode:
					return NumericValue;
				case EmCode:
					return em * NumericValue;
				case ExCode:
					return ex * NumericValue;
				case PixelCode:
					// Pixels use the fixed factor 0.7443, so 10px gives 7.443.
					return 0.7443 * NumericValue;
				case PercentCode:
					return percentBase * NumericValue /100;
			}
			return ToPoints();
		}

		/// <summary>
		/// Converts absolute units to points at 72 per inch: 2.54cm or 25.4mm give 72 and 1 pica
		/// gives 12, while em, ex and percent give 0 here.
		/// </summary>
		public double ToPoints()
		{
			switch(Unit)
			{
				case UnitlessCode:
					return NumericValue;
				case PixelCode:
					return 0.7443 * NumericValue;
				case InchCode:
					return NumericValue * 72;
				case CentimeterCode:
					return NumericValue / 2.54 * 72;
				case MillimeterCode:
					return NumericValue / 25.4 * 72;
				case PicaCode:
					return 12 * NumericValue;
				case PointCode:
					return NumericValue;
			}
			return 0;
		}

		/// <summary>
		/// Returns attribute's name (width, lspace, height, depth)
		/// </summary>
		public string DefaultDimension
		{
			get
			{
				return dimension;
			}
			set
			{
				if(value.Equals("width") || value.Equals("lspace") || value.Equals("height") || value.Equals("depth"))
				{
					dimension = value;
				}
			}
		}
	}
}
