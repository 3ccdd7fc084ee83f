/*
 * Holds function-call values such as min, max, abs, rgb and gray, each kept unevaluated until
 * GetValue is called with a length context. Static factories build private nested subclasses. Min,
 * max and the one-argument math functions read their operands through ILengthValue and produce a
 * UnitLength. The color factories range-check their components once at creation and later yield an
 * RgbColorValue. An unrecognized name is handed back to the context to resolve, and FunctionIds
 * maps function names to integer ids through a NameTable filled by its static constructor.
 */
using System;
using Dalronia.Collections;
using System.Collections;
using System.Drawing;
using System.Text;

namespace Dalronia.XML
{
	internal abstract class CssFunction : IXmlValue
	{
			/// <summary>
			/// Each subclass turns itself into a concrete value; the numeric ones use the context
			/// for unit conversion, while the color ones ignore it.
			/// </summary>
			public abstract IXmlValue GetValue (ILengthContext context);

			/// <summary>
			/// Default type code; only MaxFunction and MinFunction override it, to -1.
			/// </summary>
			public virtual int Type
			{
					get
					{
							return -2;
					}
			}
			#region Expressions
			/// <summary>
			/// The arguments are copied into an array at construction, so later changes to the
			/// passed collection do not reach the function.
			/// </summary>
			public static CssFunction Unknown(ICollection arguments, Tag name)
			{
				return new UnknownFunction(arguments, name);
			}              
			
			/// <summary>
			/// Operands are stored, not compared; the comparison is redone on every GetLength or
			/// TryGetLength call.
			/// </summary>
			public static CssFunction Min (ILengthValue first, ILengthValue second)
			{
				return new MinFunction (first, second);
			}
			                                                   
			public static CssFunction Max (ILengthValue first, ILengthValue second)
			{
				return new MaxFunction (first, second);
			}              

			/// <summary>
			/// Delegates are created once here and shared by every UnaryFunction the factories
			/// below make.
			/// </summary>
			private static readonly DoubleFunction absFunction = Math.Abs;
			private static readonly DoubleFunction sinFunction = Math.Sin;
			private static readonly DoubleFunction cosFunction = Math.Cos;
			private static readonly DoubleFunction tanFunction = Math.Tan;
			private static readonly DoubleFunction floorFunction = Math.Floor;
			private static readonly DoubleFunction roundFunction = RoundHalfUp;
			
			public static CssFunction Abs(ILengthValue operand)
			{
				return new UnaryFunction(operand, absFunction);
			}

			public static CssFunction Sin(ILengthValue operand)
			{
				return new UnaryFunction(operand, sinFunction);
			}

			public static CssFunction Cos(ILengthValue operand)
			{
				return new UnaryFunction(operand, cosFunction);
			}

			public static CssFunction Tan(ILengthValue operand)
			{
				return new UnaryFunction(operand, tanFunction);
			}

			public static CssFunction Floor(ILengthValue operand)
			{
				return new UnaryFunction(operand, floorFunction);
			}

			/// <summary>
			/// Adds 0.5 and casts to int, which truncates toward zero: 2.5 gives 3, 2.4 gives 2,
			/// and -2.7 gives -2.
			/// </summary>
			private static double RoundHalfUp(double operand)
			{
				return (int) (operand + 0.5);
			}

			public static CssFunction Round(ILengthValue operand)
			{
				return new UnaryFunction(operand, roundFunction);
			}

			private static readonly DoubleFunction sqrtFunction = Math.Sqrt;

			public static CssFunction Sqrt(ILengthValue operand)
			{
				return new UnaryFunction(operand, sqrtFunction);
			}
			
			/// <summary>
			/// Each component is read as a unitless number with no context and truncated to int
			/// before the 0–255 check, so 255.9 passes as 255 and -0.5 passes as 0, while 256 or -1
			/// makes the factory return null instead of throwing.
			/// </summary>
			public static CssFunction Rgb(ILengthValue red, ILengthValue green, ILengthValue blue) // rgb
			{
				int r = (int) red.GetLength (LengthUnit.None, null);
				int g = (int) green.GetLength (LengthUnit.None, null);
				int b = (int) blue.GetLength (LengthUnit.None, null);

				if (r > 255 || g > 255 || b > 255 || r < 0 || g < 0 || b < 0)
					return null;

				return new RgbColor (r, g, b);
			}

			/// <summary>
			/// The four values pass by position into RgbColor(alpha, red, green, blue), so the
			/// first argument becomes the alpha channel; any value outside 0–255 after truncation
			/// gives null.
			/// </summary>
			public static CssFunction Rgb(ILengthValue alpha, ILengthValue red, ILengthValue green, ILengthValue blue) // rgba
			{
				int r = (int) alpha.GetLength (LengthUnit.None, null);
				int g = (int) red.GetLength (LengthUnit.None, null);
				int b = (int) green.GetLength (LengthUnit.None, null);
				int a = (int) blue.GetLength (LengthUnit.None, null);

				if (g > 255 || b > 255 || a > 255 || g < 0 || b < 0 || a < 0 || r < 0 || r > 255)
					return null;

				return new RgbColor (r, g, b, a);
			}

			/// <summary>
			/// GrayColor supplies an alpha of 255 for this one-argument form.
			/// </summary>
			public static CssFunction Gray(ILengthValue gray)
			{
				int r = (int) gray.GetLength (LengthUnit.None, null);
				if (r > 255 || r < 0) 
					return null;
				return new GrayColor (r);
			}

			/// <summary>
			/// The first argument is the alpha and the second the gray level; both must be 0–255
			/// after truncation, else null.
			/// </summary>
			public static CssFunction Gray(ILengthValue alpha, ILengthValue gray)
			{
				int r = (int) gray.GetLength (LengthUnit.None, null);
				int a = (int) alpha.GetLength (LengthUnit.None, null);
				if (a > 255 || a < 0 || r > 255 || r < 0)
					return null;
				return new GrayColor (a, r);
			}
			#endregion
			#region Constants
				/// <summary>
				/// Integer ids for recognized function names; the twelve constants are distinct
				/// values from 1 to 12.
				/// </summary>
				public class FunctionIds
				{
						public const int Abs = 3;
						public const int Gray = 5;
						public const int Matrix = 6;
						public const int Max = 2;
						public const int Min = 1;
						public const int Rgb = 4;
						public const int Rotate = 9;
						public const int Scale = 8;
						public const int SkewX = 10;
						public const int SkewY = 11;
						public const int Translate = 7;
						public const int Cos = 12;

						internal static readonly NameTable FunctionIdsByName = new NameTable (13);

						/// <summary>
						/// Runs once, before FunctionIds is first used, so FunctionIdsByName is
						/// filled before any lookup reads it.
						/// </summary>
						static FunctionIds()
						{
								FunctionIdsByName.Insert ("min", Min);
								FunctionIdsByName.Insert ("max", Max);
								FunctionIdsByName.Insert ("abs", Abs);
								FunctionIdsByName.Insert ("rgb", Rgb);
								FunctionIdsByName.Insert ("gray", Gray);
								FunctionIdsByName.Insert ("matrix", Matrix);
								FunctionIdsByName.Insert ("translate", Translate);
								FunctionIdsByName.Insert ("scale", Scale);
								FunctionIdsByName.Insert ("rotate", Rotate);
								FunctionIdsByName.Insert ("skewX", SkewX);
								FunctionIdsByName.Insert ("skewY", SkewY);
								FunctionIdsByName.Insert ("cos", Cos);
						}
			      }
				delegate double DoubleFunction(double operand);
				/// <summary>
				/// Applies a double-to-double function to its operand's unitless value; the result
				/// carries no unit of its own.
				/// </summary>
				class UnaryFunction : CssFunction, ILengthValue, IXmlValue
				{
						private readonly ILengthValue operand;
						private readonly DoubleFunction function;

						public UnaryFunction(ILengthValue operand, DoubleFunction function)
						{
								this.operand = operand;
								this.function = function;
						}

						public override IXmlValue GetValue(ILengthContext context)
						{
								LengthUnit unit;
								return new UnitLength (TryGetLength (out unit, context), unit);
						}

						/// <summary>
						/// Evaluates the operand in LengthUnit.None, applies the function, then
						/// scales by the None-to-unit factor; with a null context, abs(-0.5) asked
						/// for in Em gives 0.5 × 100 = 50 from the conversion table.
						/// </summary>
						public double GetLength(LengthUnit unit, ILengthContext context)
						{
								return function (operand.GetLength (LengthUnit.None, context)) * UnitLength.ConvertLength (LengthUnit.None, unit, context);
						}

						/// <summary>
						/// Always reports LengthUnit.None, since the function result is treated as
						/// unitless.
						/// </summary>
						public double TryGetLength(out LengthUnit unit, ILengthContext context)
						{
								unit = LengthUnit.None;
								return function (operand.GetLength (unit, context));
						}
				}
				/// <summary>
				/// Gray-level color: one value is used for the red, green and blue channels alike.
				/// </summary>
				class GrayColor : CssFunction
				{
						private int alpha;
						private int gray;

						public GrayColor(int gray)
						{
								this.alpha = 255;
								this.gray = gray;
						}

						public GrayColor(int alpha, int gray)
						{
								this.gray = gray;
								this.alpha = alpha;
						}

						public override IXmlValue GetValue (ILengthContext context)
						{
								// Color.FromArgb throws for components outside 0–255; the Gray
								// factories filter those out before a GrayColor is built.
								return new RgbColorValue (Color.FromArgb (alpha, gray, gray, gray));
						}

						/// <summary>
						/// Alpha is written first, so GrayColor(128) prints as gray(255,128).
						/// </summary>
						public override string ToString()
						{
								StringBuilder result = new StringBuilder ("gray(");
								result.Append (alpha);
								result.Append (',');
								result.Append (gray);
								result.Append (')');
								return result.ToString ();
						}
				}
				class MaxFunction : CssFunction, ILengthValue, IXmlValue
				{
						private ILengthValue first;
						private ILengthValue second;

						public MaxFunction(ILengthValue first, ILengthValue second)
						{
								this.first = first;
								this.second = second;
						}

						public double GetLength(LengthUnit unit, ILengthContext context)
						{
								// Both operands are converted to the requested unit before
								// Math.Max, so operands with differing native units are compared
								// in one unit.
								return Math.Max (first.GetLength (unit, context), second.GetLength (unit, context));
						}

						public double TryGetLength(out LengthUnit unit, ILengthContext context)
						{
								// Arguments are evaluated left to right, so the first operand's
								// TryGetLength sets unit before the second operand is converted
								// into it; a first operand of 2 in Inch fixes Inch, and the second
								// is read in Inch before the comparison.
								return Math.Max (first.TryGetLength (out unit, context), second.GetLength (unit, context));
						}

						public override int Type
						{
								get
								{
										return -1;
								}
						}

						public override string ToString()
						{
								StringBuilder result = new StringBuilder ("max(");
								result.Append (first.ToString());
								result.Append (',');
								result.Append (second.ToString());
								result.Append (')');
								return result.ToString ();
						}

						/// <summary>
						/// Collapses the function into a plain UnitLength in the first operand's
						/// unit.
						/// </summary>
						public override IXmlValue GetValue (ILengthContext context)
						{
								LengthUnit unit;
								return new UnitLength (TryGetLength (out unit, context), unit);
						}
				}
				class MinFunction : CssFunction, ILengthValue, IXmlValue
				{
						private ILengthValue first;
						private ILengthValue second;

						public MinFunction(ILengthValue first, ILengthValue second)
						{
								this.first = first;
								this.second = second;
						}

						public double GetLength(LengthUnit unit, ILengthContext context)
						{
								return Math.Min (first.GetLength (unit, context), second.GetLength (unit, context));
						}

						public double TryGetLength(out LengthUnit unit, ILengthContext context)
						{
								// As in MaxFunction, the first operand fixes the unit and the
								// second is converted into it before Math.Min.
								return Math.Min (first.TryGetLength (out unit, context), second.GetLength (unit, context));
						}

						public override int Type
						{
								get
								{
										return -1;
								}
						}
						public override string ToString()
						{
								StringBuilder result = new StringBuilder ("min(");
								result.Append (first.ToString());
								result.Append (',');
								result.Append (second.ToString());
								result.Append (')');
								return result.ToString ();
						}
						public override IXmlValue GetValue (ILengthContext context)
						{
								LengthUnit unit;
								return new UnitLength (TryGetLength (out unit, context), unit);
						}
				}
				/// <summary>
				/// Color with explicit channels; the three-argument constructor sets alpha to 255.
				/// </summary>
				class RgbColor : CssFunction 
				{
						private int alpha;
						private int blue;
						private int green;
						private int red;

						public RgbColor(int red, int green, int blue)
						{
								this.alpha = 255;
								this.red = red;
								this.green = green;
								this.blue = blue;
						}

						public RgbColor(int alpha, int red, int green, int blue)
						{
								this.red = red;
								this.green = green;
								this.blue = blue;
								this.alpha = alpha;
						}

						public override IXmlValue GetValue (ILengthContext context)
						{
								return new RgbColorValue (Color.FromArgb (alpha, red, green, blue));
						}
						/// <summary>
						/// Alpha is written first, so RgbColor(10, 20, 30) prints as
						/// rgb(255,10,20,30).
						/// </summary>
						public override string ToString()
						{
								StringBuilder result = new StringBuilder ("rgb(");
								result.Append (alpha);
								result.Append (',');
								result.Append (red);
								result.Append (',');
								result.Append (green);
								result.Append (',');
								result.Append (blue);
								result.Append (')');
								return result.ToString ();
						}
				}
				/// <summary>
				/// Function whose name is not handled above; it stores the name tag and arguments
				/// and leaves their meaning to the context.
				/// </summary>
				class UnknownFunction : CssFunction
				{
						private IXmlValue[]  arguments;
                    private Tag name;

					public UnknownFunction(ICollection arguments, Tag name)
					{
							// Sized to the collection's Count; the copy needs every element to be
							// assignable to IXmlValue.
							this.arguments = new IXmlValue[arguments.Count];
							arguments.CopyTo (this.arguments, 0);
							this.name = name;
					}

					public override IXmlValue GetValue(ILengthContext context)
					{
							// The context is dereferenced directly, so this subclass needs a
							// non-null context.
							return context.ResolveValue (arguments, name); 
					}

					public override string ToString()
					{
						StringBuilder result = new StringBuilder (name.ToString ());
						result.Append ('(');
						result.Append (arguments.ToString ());
						result.Append (')');
						return result.ToString ();
					}
				}
			#endregion
	}
}
