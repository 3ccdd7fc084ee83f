/*
 * Evaluates named function calls inside attribute expressions and supplies the built-in numeric
 * and colour functions. A FunctionCall looks up its function through the context, resolves every
 * argument and calls the delegate, and it keeps itself when the delegate returns null. The
 * ToLength overloads accept only a LengthValue result and otherwise give a unitless NaN.
 * BuiltinFunctions caches one delegate per built-in evaluator; most evaluators return null when
 * their arguments do not fit, while rgb-icc returns colour objects carrying an error text for most
 * bad input. FunctionNames interns the matching names in a shared NameTable.
 */
namespace Dalronia.Xml
{
	#region Using Directives

	using System;
	using System.Text;
	using ExpressionFunction = Dalronia.Xml.AttributeFunction;
	using ImageMarker = Dalronia.Xml.INamedAttribute;

	#endregion
	
	/// <summary>
	/// This class represents a function call.
	/// </summary>
	internal class FunctionCall : FO.IAttributeValue
	{
		#region Constructors

		/// <summary>
		/// The argument array is stored by reference, not copied. Resolve and the ToLength
		/// overloads read its Length once a function is found, so they expect it to be non-null.
		/// </summary>
		public FunctionCall(PropertyName name, FO.IAttributeValue[] arguments)
		{
			this.name = name;
			this.arguments = arguments;
		}

		#endregion
		
		#region public override string ToString()
		
		/// <summary> 
		/// Returns a <see cref="System.String"/> that represents the current <see cref="Dalronia.Xml.FunctionCall"/>. 
		/// </summary> 
		public override string ToString()
		{
			// Prints the call as name(arg1, arg2, ...). A null or empty argument array prints
			// name().
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(name.Name);
			stringBuilder.Append("(");

			if (arguments != null && arguments.Length > 0)
			{
				stringBuilder.Append(arguments[0]);
				for (int i = 1; i < arguments.Length; i ++)
				{
					stringBuilder.Append(", ");
					stringBuilder.Append(arguments[i]);
				}
			}
			stringBuilder.Append(")");

			return stringBuilder.ToString();
		}
		#endregion
		#region Properties
		
		/// <summary>
		/// Array of <see cref="Dalronia.Xml.IAttributeValue" />.
		/// </summary>
		public FO.IAttributeValue[] Arguments
		{
			get
			{
				return arguments;
			}
		}

		/// <summary>
		/// Descriptor of function
		/// </summary>
		public PropertyName Name
		{
			get
			{
				return name;
			}
		}	

		#endregion
		#region [FO.IAttributeValue] Interface Methods
		
		int FO.IAttributeValue.Type
		{
			get
			{
				return -10;
			}
		}

		FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context)
		{
			// Without a context, or with no function registered under this name, the call stays
			// unresolved and is returned as is.
			if (context != null)
			{
				ExpressionFunction function =
					context.GetFunction(name);

				if (function != null)
				{
					FO.IAttributeValue[] pars =
						new FO.IAttributeValue[arguments.Length];

					for (int i = 0; i < arguments.Length; i ++)
					{
						// Arguments are resolved before the call, so functions receive folded
						// values such as a LengthValue rather than nested expressions.
						pars[i] = arguments[i].Resolve(context);
					}
	
					FO.IAttributeValue result = 
						function(pars);

					// A null result means the function rejected its arguments, and the call itself
					// stays in the tree in unresolved form.
					if (result == null)
					{
						return this;
					}
					else
					{
						return result;
					}
				}
			}

			return this;
		}

		LengthValue FO.IAttributeValue.ToLength(
			IContext context, 
			double parentValue)
		{
			// from-parent is answered directly from parentValue in points before any lookup, so a
			// parentValue of 12 gives 12 Point.
			if (name.Name.Equals("from-parent"))
			{
				return new LengthValue(parentValue, LengthValue.LengthUnit.Point);
			}
			if (context != null)
			{
				ExpressionFunction function =
					context.GetFunction(name);

				if (function != null)
				{
					FO.IAttributeValue[] pars =
						new FO.IAttributeValue[arguments.Length];

					for (int i = 0; i < arguments.Length; i ++)
					{
						pars[i] = arguments[i].Resolve(context);
					}

					FO.IAttributeValue result =
						function(pars);

					// Only a LengthValue result counts as a length. A colour, any other value, or
					// null gives a unitless NaN.
					if (result == null || ! (result is LengthValue))
					{
						return new LengthValue(
							Double.NaN,
							LengthValue.LengthUnit.None);
					}
					else
					{
						return (LengthValue)result;
					}
				}
			}

			return new LengthValue(
				Double.NaN, 
				LengthValue.LengthUnit.None);
		}

		/// <summary>
		/// Same lookup and result rules as the parentValue overload, but without the from-parent
		/// shortcut.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(
			IContext context, 
			PropertyName baseName)
		{
			if (context != null)
			{
				ExpressionFunction function =
					context.GetFunction(name);

				if (function != null)
				{
					FO.IAttributeValue[] pars =
						new FO.IAttributeValue[arguments.Length];

					for (int i = 0; i < arguments.Length; i ++)
					{
						pars[i] = arguments[i].Resolve(context);
					}

					FO.IAttributeValue result =
						function(pars);

					if (result == null || ! (result is LengthValue))
					{
						return new LengthValue(
							Double.NaN,
							LengthValue.LengthUnit.None);
					}
					else
					{
						return (LengthValue)result;
					}
				}
			}

			return new LengthValue(
				Double.NaN, 
				LengthValue.LengthUnit.None);
		}

		LengthValue FO.IAttributeValue.ToLength(
			IContext context, 
			PropertyName baseName,
			PropertyName name)
		{
			// Here this.name is the function and name is the property being computed. from-parent
			// for the font-size property short-circuits to 100 Percent without consulting the
			// context.
			if (this.name.Name.Equals("from-parent") && 
				name.Name.Equals("font-size"))
			{
				return new LengthValue(
					100, 
					LengthValue.LengthUnit.Percent);
			}
			if (context != null)
			{
				ExpressionFunction function =
					context.GetFunction(this.name);

				if (function != null)
				{
					// One extra slot carries the property name, wrapped in an ElementTree.Name, as
					// the final argument. Functions called through this overload therefore see
					// arguments.Length + 1 values, and their count checks must allow for that.
					FO.IAttributeValue[] pars =
						new FO.IAttributeValue[this.arguments.Length + 1];

					for (int i = 0; i < this.arguments.Length; i ++)
					{
						pars[i] = this.arguments[i].Resolve(context);
					}
					pars[pars.Length - 1] =
						new ElementTree.Name(name);

					FO.IAttributeValue result =
						function(pars);

					if (result == null || ! (result is LengthValue))
					{
						return new LengthValue(
							Double.NaN,
							LengthValue.LengthUnit.None);
					}
					else
					{
						return (LengthValue)result;
					}
				}
			}

			return new LengthValue(
				Double.NaN, 
				LengthValue.LengthUnit.None);
		}
		double FO.IAttributeValue.GetAbsolute(
			IContext context, 
			PropertyName baseName)
		{
			// Only a Point result yields a number. Any other unit, or a unitless NaN from a failed
			// lookup, gives NaN.
			LengthValue result = 
				((FO.IAttributeValue)this).ToLength(context, baseName);
			
			if (result.Unit == LengthValue.LengthUnit.Point)
			{
				return result.Value;
			}
			return double.NaN;
		}

		bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other)
		{
			// Two function calls match when their names are equal as strings, whatever their
			// arguments. Against any other value the call matches if any argument matches, and a
			// null other never matches.
			if (other != null)
			{
				var fc = other as FunctionCall;
				if (fc != null)
				{
					return fc.name.Name == this.name.Name;
				}

				if (this.arguments != null)
				{
					foreach (var argument in this.arguments)
					{
						if (argument.HasSameUnit(other))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region Protected members
		
		/// <summary>
		/// These are the unresolved argument expressions, and each one is resolved again on every
		/// evaluation.
		/// </summary>
		protected FO.IAttributeValue[] arguments;
		/// <summary>
		/// The function name is used both for the context lookup and for printing.
		/// </summary>
		protected PropertyName name;
		#endregion
	}

	/// <summary>
	/// Static home of the built-in evaluators. Each public property returns one delegate created
	/// once during type initialisation, so callers get the same instance every time.
	/// </summary>
	internal sealed class BuiltinFunctions
	{
// -------------- Numeric ---------------

		
		public static ExpressionFunction Floor
		{
			get
			{
				return floorFunction;
			}
		}
		/// <summary>
		/// Accepts exactly one unitless LengthValue. floor(2.7) gives 2 and floor(-2.7) gives -3,
		/// while floor of 2.7 Point, or a call with two arguments, gives null.
		/// </summary>
		private static FO.IAttributeValue EvaluateFloor(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1 && 
				arguments[0] is LengthValue)
			{
				LengthValue numericValue =
					(LengthValue)arguments[0];
				
				if (numericValue.Unit == LengthValue.LengthUnit.None)
				{
					return new LengthValue(
						Math.Floor(numericValue.Value),
						LengthValue.LengthUnit.None); 
				}
			}
			
			return null;
		}

		public static ExpressionFunction Sqrt
		{
			get
			{
				return sqrtFunction;
			}
		}
		/// <summary>
		/// Uses the same checks as floor. A negative unitless value gives NaN from Math.Sqrt rather
		/// than null, and sqrt(9) gives 3.
		/// </summary>
		private static FO.IAttributeValue EvaluateSqrt(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1 && 
				arguments[0] is LengthValue)
			{
				LengthValue numericValue =
					(LengthValue)arguments[0];
				
				if (numericValue.Unit == LengthValue.LengthUnit.None)
				{
					return new LengthValue(
						Math.Sqrt(numericValue.Value),
						LengthValue.LengthUnit.None); 
				}
			}
			
			return null;
		}

		public static ExpressionFunction Ceiling
		{
			get
			{
				return ceilingFunction;
			}
		}
		/// <summary>
		/// Accepts one unitless value. ceiling(2.1) gives 3, and ceiling(-2.1) gives -2.
		/// </summary>
		private static FO.IAttributeValue EvaluateCeiling(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1 && 
				arguments[0] is LengthValue)
			{
				LengthValue numericValue =
					(LengthValue)arguments[0];
				
				if (numericValue.Unit == LengthValue.LengthUnit.None)
				{
					return new LengthValue(
						Math.Ceiling(numericValue.Value),
						LengthValue.LengthUnit.None); 
				}
			}
			
			return null;
		}

		public static ExpressionFunction Round
		{
			get
			{
				return roundFunction;
			}
		}
		/// <summary>
		/// Math.Round with no rounding mode rounds halves to even, so round(2.5) gives 2 and
		/// round(3.5) gives 4.
		/// </summary>
		private static FO.IAttributeValue EvaluateRound(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1 && 
				arguments[0] is LengthValue)
			{
				LengthValue numericValue =
					(LengthValue)arguments[0];
				
				if (numericValue.Unit == LengthValue.LengthUnit.None)
				{
					return new LengthValue(
						Math.Round(numericValue.Value),
						LengthValue.LengthUnit.None); 
				}
			}
			
			return null;
		}

		public static ExpressionFunction Min
		{
			get
			{
				return minFunction;
			}
		}
		/// <summary>
		/// Takes exactly two LengthValues of the same unit and keeps that unit, so min(3 Point, 5
		/// Point) gives 3 Point. Mixed units give null, and Math.Min returns NaN if either value is
		/// NaN.
		/// </summary>
		private static FO.IAttributeValue EvaluateMin(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 2 && 
				arguments[0] is LengthValue && 
				arguments[1] is LengthValue)
			{
				LengthValue left =
					(LengthValue)arguments[0];
				LengthValue right =
					(LengthValue)arguments[1];

				if (left.Unit == right.Unit)
				{
					return new LengthValue(
						Math.Min(left.Value, right.Value),
						left.Unit);
				}
			}
			return null;
		}

		public static ExpressionFunction Max
		{
			get
			{
				return maxFunction;
			}
		}
		/// <summary>
		/// Uses the same rules as min, so max(3 Point, 5 Point) gives 5 Point, and mixed units give
		/// null.
		/// </summary>
		private static FO.IAttributeValue EvaluateMax(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 2 && 
				arguments[0] is LengthValue && 
				arguments[1] is LengthValue)
			{
				LengthValue left =
					(LengthValue)arguments[0];
				LengthValue right =
					(LengthValue)arguments[1];

				if (left.Unit == right.Unit)
				{
					return new LengthValue(
						Math.Max(left.Value, right.Value),
						left.Unit);
				}
			}
			return null;
		}

		public static ExpressionFunction Abs
		{
			get
			{
				return absFunction;
			}
		}
		/// <summary>
		/// abs(-4) gives 4. Like floor, it accepts only a single unitless value.
		/// </summary>
		private static FO.IAttributeValue EvaluateAbs(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1 && 
				arguments[0] is LengthValue)
			{
				LengthValue numericValue =
					(LengthValue)arguments[0];
				
				if (numericValue.Unit == LengthValue.LengthUnit.None)
				{
					return new LengthValue(
						Math.Abs(numericValue.Value),
						LengthValue.LengthUnit.None); 
				}
			}
			
			return null;
		}

		public static ExpressionFunction Rgb
		{
			get
			{
				return rgbFunction;
			}
		}
		/// <summary>
		/// Three unitless channels in 0..255 are scaled to 0..1, so rgb(255, 128, 0) gives 1.0,
		/// about 0.502 and 0.0. A channel that is out of range, carries a unit or is not a
		/// LengthValue gives null.
		/// </summary>
		private static FO.IAttributeValue EvaluateRgb(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 3 && 
				arguments[0] is LengthValue && 
				arguments[1] is LengthValue &&
				arguments[2] is LengthValue)
			{
				LengthValue r =
					(LengthValue)arguments[0];
				LengthValue g =
					(LengthValue)arguments[1];
				LengthValue b =
					(LengthValue)arguments[2];

				if (
					r.Unit == LengthValue.LengthUnit.None && r.Value >= 0 && r.Value <= 255 && 
					g.Unit == LengthValue.LengthUnit.None && g.Value >= 0 && g.Value <= 255 && 
					b.Unit == LengthValue.LengthUnit.None && b.Value >= 0 && b.Value <= 255)
				{
					return new ColorAttribute(r.Value / 255.0, g.Value / 255.0, b.Value / 255.0);
				}
			}
			return null;
		}

		public static ExpressionFunction RgbIcc
		{
			get
			{
				return rgbIccFunction;
			}
		}
		private static FO.IAttributeValue EvaluateRgbIcc(FO.IAttributeValue[] arguments)
		{
			// Needs at least five arguments, with r, g and b as lengths and a name in the fourth
			// slot. Anything shorter or mistyped yields a ProfileColor carrying only an error text
			// rather than null.
			if (arguments.Length >= 5 && arguments[0]is LengthValue && arguments[1] is LengthValue && arguments[2] is LengthValue && arguments[3] is ImageMarker)
			{
				// validation
				var r = ToChannel((LengthValue)arguments[0]);
				var g = ToChannel((LengthValue)arguments[1]);
				var b = ToChannel((LengthValue)arguments[2]);

				// ToChannel signals an invalid channel with -1, for example for 300 or 120
				// Percent. A valid percent such as 50 Percent arrives here as 127.5.
				if (r == -1 || g == -1 || b == -1)
				{
					return new ProfileColor("Incorrect parameters of the rgb-icc function: rgb parameters can be from 0 to 255.");
				}

				var icc = arguments[3] as ImageMarker;
				if (icc == null)
				{
					return new ProfileColor(r, g, b, "Incorrect parameters of the rgb-icc function: icc-name is missing.");
				}

			//================ SPOT ================
				if (icc.ToString().Equals("#SpotColor"))
				{
					// A spot colour needs a colour name in slot 4 and a tint in slot 5. The tint's
					// Value is used whatever its unit; without both, the result is null.
					if (arguments.Length >= 6 && arguments[4] is ImageMarker && arguments[5] is LengthValue)
					{
						var name = arguments[4].ToString();
						double tint = ((LengthValue)arguments[5]).Value;

						// Alternative color space
						string alternateColorSpace;
						double[] colors;
						if (arguments.Length == 6 + 1 + 4 && arguments[6] is ImageMarker && arguments[6].ToString().ToLower().Equals("#cmyk") && arguments[7] is LengthValue && arguments[8] is LengthValue && arguments[9] is LengthValue && arguments[10] is LengthValue)
						{
							alternateColorSpace = "#CMYK";
							colors = new double[4];
							for (int j = 0; j < 4; j++)
							{
								colors[j] = ToDouble((LengthValue)arguments[7 + j]);

								if (colors[j] == -1)
								{
									return new ProfileColor(r, g, b, "Incorrect parameters of the rgb-icc function.");
								}
							}
						}
						else if (arguments.Length == 6 + 1 + 1 && arguments[6] is ImageMarker && arguments[6].ToString().ToLower().Equals("#grayscale") && arguments[7] is LengthValue)
						{
							alternateColorSpace = "#Grayscale";
							colors = new double[1];
							colors[0] = ToDouble((LengthValue)arguments[7]);

							if (colors[0] == -1)
							{
								return new ProfileColor(r, g, b, "Incorrect parameters of the rgb-icc function.");
							}
						}
						else
						{
							// Any other tail falls back to CMYK 0, 0, 0, 1, including a #cmyk or
							// #grayscale tail whose argument count is off.
							alternateColorSpace = "#CMYK";
							colors = new double[4];
							for (var j = 0; j < 3; j++)
							{
								colors[j] = 0;
							}
							colors[3] = 1;
						}
						// r, g and b are doubles, so dividing by the integer 255 still gives
						// fractions, e.g. 127.5 / 255 is 0.5.
						return new ExtendedColorValue(r / 255, g / 255, b / 255, name, tint, alternateColorSpace, colors);
					}
					else
					{
						return null;
					}
				}
			//================ REGISTRATION ================
				else if (icc.ToString().Equals("#Registration"))
				{
					// A registration colour needs a tint in slot 4 and takes the name All with
					// CMYK 1, 1, 1, 1 as its alternate.
					if (arguments.Length >= 5 && arguments[4] is LengthValue)
					{
						var name = "All";
						double tint = ((LengthValue)arguments[4]).Value;
						var alternateColorSpace = "#CMYK";
						var colors = new double[4];
						for (int i = 0; i < 4; i++) colors[i] = 1;

						return new ExtendedColorValue(r / 255, g / 255, b / 255, name, tint, alternateColorSpace, colors);
					}
					else
					{
						return null;
					}
				}
			//================ ICC ================
				double[] parameters = new double[arguments.Length - 4];
				for (int i = 4; i < arguments.Length; i++)
				{
					if (arguments[i] is LengthValue)
					{
						parameters[i - 4] = ToDouble((LengthValue)arguments[i]);

						if (parameters[i - 4] == -1)
						{
							return new ProfileColor("Incorrect parameters of the rgb-icc function.");
						}
					}
					else
					{
						return null;
					}
				}
				return new ProfileColor(r / 255, g / 255, b / 255, icc.ToString(), parameters);
			}
			// Reached when there are fewer than five arguments or the first four have the wrong
			// types.
			return new ProfileColor("Incorrect parameters of the rgb-icc function.");
		}

		public static ExpressionFunction SystemColor
		{
			get
			{
				return systemColorFunction;
			}
		}
		/// <summary>
		/// Looks up the single name argument as a System.Drawing colour name and passes alpha first
		/// to the four-value ColorAttribute constructor, with each channel scaled from 0..255 to
		/// 0..1.
		/// </summary>
		private static FO.IAttributeValue EvaluateSystemColor(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 1)
			{
				ImageMarker s =
					arguments[0] as ImageMarker;
				
				if (s != null)
				{
					System.Drawing.Color c = System.Drawing.Color.FromName(s.ToString());
				
					return new ColorAttribute(c.A / 255.0, c.R / 255.0, c.G / 255.0, c.B / 255.0);
				}
			}
			return null;
		}

		public static ExpressionFunction Argb
		{
			get
			{
				return argbFunction;
			}
		}
		/// <summary>
		/// Works like rgb with a leading alpha channel. All four channels must be unitless and in
		/// 0..255, so argb(255, 0, 0, 255) gives 1, 0, 0, 1.
		/// </summary>
		private static FO.IAttributeValue EvaluateArgb(FO.IAttributeValue[] arguments)
		{
			if (arguments.Length == 4 && 
				arguments[0] is LengthValue && 
				arguments[1] is LengthValue &&
				arguments[2] is LengthValue && 
				arguments[3] is LengthValue)
			{
				LengthValue a =
					(LengthValue)arguments[0];
				LengthValue r =
					(LengthValue)arguments[1];
				LengthValue g =
					(LengthValue)arguments[2];
				LengthValue b =
					(LengthValue)arguments[3];

				if (
					a.Unit == LengthValue.LengthUnit.None && a.Value >= 0 && a.Value <= 255 && 
					r.Unit == LengthValue.LengthUnit.None && r.Value >= 0 && r.Value <= 255 && 
					g.Unit == LengthValue.LengthUnit.None && g.Value >= 0 && g.Value <= 255 && 
					b.Unit == LengthValue.LengthUnit.None && b.Value >= 0 && b.Value <= 255)
				{
					return new ColorAttribute(a.Value / 255.0, r.Value / 255.0, g.Value / 255.0, b.Value / 255.0);
				}
			}
			return null;
		}

		/// <summary>
		/// The delegates are created once here and handed out by the public properties. The static
		/// initialisers run before any static member of the type is first used.
		/// </summary>
		private static ExpressionFunction floorFunction =
			new ExpressionFunction(EvaluateFloor);
		private static ExpressionFunction sqrtFunction =
			new ExpressionFunction(EvaluateSqrt);
		private static ExpressionFunction ceilingFunction =
			new ExpressionFunction(EvaluateCeiling);
		private static ExpressionFunction roundFunction =
			new ExpressionFunction(EvaluateRound);
		private static ExpressionFunction minFunction =
			new ExpressionFunction(EvaluateMin);
		private static ExpressionFunction maxFunction =
			new ExpressionFunction(EvaluateMax);
		private static ExpressionFunction absFunction =
			new ExpressionFunction(EvaluateAbs);
		private static ExpressionFunction rgbFunction =
			new ExpressionFunction(EvaluateRgb);
		private static ExpressionFunction rgbIccFunction =
			new ExpressionFunction(EvaluateRgbIcc);
		private static ExpressionFunction systemColorFunction =
			new ExpressionFunction(EvaluateSystemColor);
		private static ExpressionFunction argbFunction =
			new ExpressionFunction(EvaluateArgb);
		
		/// <summary>
		/// Interns the built-in function names in one NameTable. The NameTable and Table properties
		/// return the same instance.
		/// </summary>
		public sealed class FunctionNames
		{
			public static NameTable NameTable
			{
				get
				{
					return table;
				}
			}

			public static PropertyName Sqrt
			{
				get
				{
					return sqrt;
				}
			}
			public static PropertyName Floor
			{
				get
				{
					return floor;
				}
			}
			public static PropertyName Ceiling
			{
				get
				{
					return ceiling;
				}
			}
			public static PropertyName Round
			{
				get
				{
					return round;
				}
			}
			public static PropertyName Min
			{
				get
				{
					return min;
				}
			}
			public static PropertyName Max
			{
				get
				{
					return max;
				}
			}
			public static PropertyName Abs
			{
				get
				{
					return abs;
				}
			}
			public static PropertyName Rgb
			{
				get
				{
					return rgb;
				}
			}
			public static PropertyName Argb
			{
				get
				{
					return argb;
				}
			}
			public static PropertyName RgbIcc
			{
				get
				{
					return rgbIcc;
				}
			}
			public static PropertyName SystemColor
			{
				get
				{
					return systemColor;
				}
			}
			public static NameTable Table
			{
				get
				{
					return table;
				}
			}

			/// <summary>
			/// table must stay declared before the name fields. Static initialisers run in textual
			/// order, and each name field indexes table as it is initialised.
			/// </summary>
			private static NameTable table =
				new NameTable();
			private static PropertyName floor =
				table["floor"];
			private static PropertyName sqrt =
				table["sqrt"];
			private static PropertyName ceiling =
				table["ceiling"];
			private static PropertyName round =
				table["round"];
			private static PropertyName min =
				table["min"];
			private static PropertyName max =
				table["max"];
			private static PropertyName abs =
				table["abs"];
			private static PropertyName rgb =
				table["rgb"];
			private static PropertyName argb =
				table["argb"];
			private static PropertyName rgbIcc =
				table["rgb-icc"];
			private static PropertyName systemColor =
				table["system-color"];
		}

		/// <summary>
		/// Maps a colour component to a number. A unitless value in 0..255 is returned as is, a
		/// percent in 0..100 is divided by 100 (25 Percent gives 0.25), and anything else gives -1,
		/// which callers test as the failure marker. A valid component is never negative, so -1
		/// cannot be mistaken for one.
		/// </summary>
		private static double ToDouble(LengthValue value)
		{
			if (value.Unit == LengthValue.LengthUnit.None && value.Value >= 0 && value.Value <= 255)
			{
				return value.Value;
			}
			if (value.Unit == LengthValue.LengthUnit.Percent && value.Value >= 0 && value.Value <= 100)
			{
				return value.Value / 100;
			}
			return -1;
		}

		private static double ToChannel(LengthValue value)
		{
			// An rgb channel stays on the 0..255 scale, so a percent is scaled up to it.
			double d = ToDouble(value);
			if (d != -1 && value.Unit == LengthValue.LengthUnit.Percent)
			{
				return d * 255;
			}
			return d;
		}
	}
}
