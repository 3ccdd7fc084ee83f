/*
 * Converts lengths to points and holds what an expression needs while it is being resolved: named
 * attribute values, a table of callable functions keyed by name, and font and ex sizes for
 * relative units. The explicit IContext members Resolve, FindAttribute and GetValue forward to
 * ToPoints, ResolveAttribute and GetSourceLocation, so subclasses that override ToPoints or
 * GetSourceLocation change what the interface returns. Font and ex sizes start as NaN, and while
 * they are NaN, em and ex lengths pass through unconverted.
 */
using System.Collections;

namespace Dalronia.Xml.ElementTree
{
	using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
	using ImageMarker = Dalronia.Xml.INamedAttribute;
	using ExpressionFunction = Dalronia.Xml.AttributeFunction;
	internal class LengthContext : IContext
	{
		/// <summary>
		/// Each factor multiplies a value in the named unit to give points; for example 2 cm gives
		/// 2 × 28.3465 ≈ 56.69 pt, and 1 in gives 72 pt.
		/// </summary>
		private const double PointsPerPixel = 0.7443;
		private const double PointsPerMillimeter = 2.834645669291339;
		private const double PointsPerCentimeter = 28.346456692913385;
		private const double PointsPerInch = 72.0;
		private const double PointsPerPica = 12.0;

		/// <summary>
		/// Created lazily on the first SetAttribute, so it stays null until then, and
		/// ResolveAttribute checks for null before using it.
		/// </summary>
		protected Hashtable attributes;
		protected Hashtable functions = new Hashtable();
		/// <summary>
		/// NaN means unknown, and ToPoints then leaves em lengths in em; exSize plays the same role
		/// for ex lengths.
		/// </summary>
		protected double fontSize = double.NaN;
		protected double exSize = double.NaN;
		protected bool enabled = true;

		public LengthContext()
		{
			// Each built-in is stored under its name key so GetFunction can find it; a later
			// RegisterFunction with the same key replaces it.
			functions[BuiltinFunctions.FunctionNames.Floor] = BuiltinFunctions.Floor;
			functions[BuiltinFunctions.FunctionNames.Sqrt] = BuiltinFunctions.Sqrt;
			functions[BuiltinFunctions.FunctionNames.Ceiling] = BuiltinFunctions.Ceiling;
			functions[BuiltinFunctions.FunctionNames.Round] = BuiltinFunctions.Round;
			functions[BuiltinFunctions.FunctionNames.Abs] = BuiltinFunctions.Abs;
			functions[BuiltinFunctions.FunctionNames.Min] = BuiltinFunctions.Min;
			functions[BuiltinFunctions.FunctionNames.Max] = BuiltinFunctions.Max;
			functions[BuiltinFunctions.FunctionNames.Rgb] = BuiltinFunctions.Rgb;
			functions[BuiltinFunctions.FunctionNames.RgbIcc] = BuiltinFunctions.RgbIcc;
			functions[BuiltinFunctions.FunctionNames.Argb] = BuiltinFunctions.Argb;
			functions[BuiltinFunctions.FunctionNames.SystemColor] = BuiltinFunctions.SystemColor;
		}

		public void RegisterFunction( ExpressionFunction function, string name )
		{
			// The string name is first looked up in the built-in name table, and the result
			// becomes the key, matching the keys the constructor uses.
			functions[BuiltinFunctions.FunctionNames.NameTable[name]] = function;
		}

		public void SetAttribute( string name, IAttributeValue value )
		{
			if( attributes == null )
				attributes = new Hashtable();
			attributes[name] = value;
		}

		public double FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		public double ExSize
		{
			get { return exSize; }
			set { exSize = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Always NaN, so this context supplies no numeric property values.
		/// </summary>
		double IContext.GetNumber( PropertyName property )
		{
			return double.NaN;
		}

		public Hashtable Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}

		/// <summary>
		/// Absolute units become a new point length, e.g. 10 px gives 7.443 pt. None, point,
		/// percent and any other unit come back unchanged, as do em and ex while their size is NaN.
		/// With fontSize 12, 1.5 em gives 18 pt.
		/// </summary>
		public virtual LengthValue ToPoints( ref LengthValue length )
		{
			switch( length.Unit )
			{
				case LengthValue.LengthUnit.None:
				case LengthValue.LengthUnit.Point:
					return length;
				case LengthValue.LengthUnit.Millimeter:
					return new LengthValue( length.Value * PointsPerMillimeter, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Centimeter:
					return new LengthValue( length.Value * PointsPerCentimeter, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Pixel:
					return new LengthValue( length.Value * PointsPerPixel, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Pica:
					return new LengthValue( length.Value * PointsPerPica, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Inch:
					return new LengthValue( length.Value * PointsPerInch, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Em:
					if( double.IsNaN( fontSize ) )
						return length;
					return new LengthValue( length.Value * fontSize, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Ex:
					if( double.IsNaN( exSize ) )
						return length;
					return new LengthValue( length.Value * exSize, LengthValue.LengthUnit.Point );
				case LengthValue.LengthUnit.Percent:
				default:
					return length;
			}
		}

		public IAttributeValue ResolveAttribute( ImageMarker name )
		{
			// Keys are the name's string form. A stored value is itself resolved against this
			// context before it is returned, and when there is no entry the name is returned as
			// its own value.
			if( attributes != null && attributes.ContainsKey( name.ToString() ) )
				return ( attributes[name.ToString()] as IAttributeValue ).Resolve( this );
			return name;
		}

		public ExpressionFunction GetFunction( PropertyName name )
		{
			// Names with no entry give null, because the Hashtable indexer yields null and the as
			// cast keeps it.
			return functions[name] as ExpressionFunction;
		}

		public virtual object GetSourceLocation()
		{
			return null;
		}

		LengthValue IContext.Resolve( ref LengthValue length )
		{
			return ToPoints( ref length );
		}

		FO.IAttributeValue IContext.FindAttribute( INamedAttribute name )
		{
			return ResolveAttribute( name );
		}

		object IContext.GetValue()
		{
			return GetSourceLocation();
		}
	}
}
