/*
 * Parses the string values of several XSL-FO properties into attribute values. An unrecognised
 * keyword is reported through the factory's warning callback and gives null. The toggle,
 * visibility and writing-mode parsers return their result directly, mostly as XmlEnum codes
 * declared beside them. The white-space family instead builds one WhiteSpaceProperties compound,
 * stored in the attribute table under the parent key of the property name. Linefeed-treatment,
 * white-space-treatment, white-space-collapse, wrap-option and the white-space shorthand therefore
 * all write into the same four slots. WritingModeParser also turns a parsed code back into a
 * drawing orientation.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using PropertyIds = Dalronia.Xml.FO.Formatting.XslFoSchema;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.IO;

using Dalronia.Xml.ElementTree;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.FO.Borders;

namespace Dalronia.Xml.FO.Attributes
{
	/// <summary>
	/// Parses a length property that also accepts the keywords enable and disable; enable becomes a
	/// zero-point length and disable a positive-infinity point length.
	/// </summary>
	internal class ToggleLengthParser 
	{

		public static IAttributeValue Parse( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{


			// Keywords are matched exactly and case-sensitively before any general length parsing,
			// so for example "disable" gives an infinite length and never reaches ParseValue.
			switch( value )
			{
				case "inherit":
					
					return Attributes.Values.Inherit;

				case "enable":

					return new LengthValue( 0.0, LengthValue.LengthUnit.Point );
			
				case "disable":
					
					return new LengthValue( double.PositiveInfinity, LengthValue.LengthUnit.Point );
			}

			// Any other text goes to the general value parser; a null result means the text could
			// not be parsed and leads to the warning below.
			IAttributeValue lng = ValueResolver.ParseValue( factory, value );

			if ( lng != null )
				return lng;
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}
	}

	/// <summary>
	/// Maps the visibility keywords to XmlEnum codes 1 to 3; inherit returns the shared Inherit
	/// marker.
	/// </summary>
	internal class VisibilityParser
	{

		public static IAttributeValue Parse( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					return Attributes.Values.Inherit;

				case "visible":
					
					return new XmlEnum( VisibleValue );
					
				case "hidden":
					
					return new XmlEnum( HiddenValue );
					
				case "collapse":
					
					return new XmlEnum( CollapseValue );
		
			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}


		public const byte VisibleValue = 1;
		public const byte HiddenValue = 2;
		public const byte CollapseValue = 3;
	}

	/// <summary>
	/// Compound value that serves both as an attribute value and as a small attribute store holding
	/// the four white-space properties. Slots are addressed by the Id of names drawn from the
	/// class's own private name table, and an unset slot is null.
	/// </summary>
	internal class WhiteSpaceProperties : IAttributeValue, AttributeStore
	{

		private IAttributeValue[]	values = new IAttributeValue[4];

		public WhiteSpaceProperties()
        {
        }

		/// <summary>
		/// Private name table shared by all instances; the four names below are registered here,
		/// and their Ids select the array slots.
		/// </summary>
		private static AttributeNameTable names = new AttributeNameTable();

		public static readonly AttributeName LinefeedTreatment 	= names[ "linefeed-treatment"  ];
		public static readonly AttributeName WhiteSpaceTreatment 	= names[ "white-space-treatment" ];
		public static readonly AttributeName WhiteSpaceCollapse 	= names[ "white-space-collapse" ];
		public static readonly AttributeName WrapOption 	= names[ "wrap-option" ];
		
		public IAttributeValue LinefeedTreatmentValue
		{
			get { return values[ LinefeedTreatment.Id ]; }
			set { values[ LinefeedTreatment.Id ] = value; }
		}

		public IAttributeValue WhiteSpaceTreatmentValue
		{
			get { return values[ WhiteSpaceTreatment.Id ]; }
			set { values[ WhiteSpaceTreatment.Id ] = value; }
		}

		public IAttributeValue WhiteSpaceCollapseValue
		{
			get { return values[ WhiteSpaceCollapse.Id ]; }
			set { values[ WhiteSpaceCollapse.Id ] = value; }
		}

		public IAttributeValue WrapOptionValue
		{
			get { return values[ WrapOption.Id ]; }
			set { values[ WrapOption.Id ] = value; }
		}

		/// <summary>
		/// As an attribute value the compound has no length meaning: its type code is -10, it
		/// resolves to itself, length conversions give NaN with no unit, and HasSameUnit is always
		/// false.
		/// </summary>
		int IAttributeValue.Type
		{
			get 
			{
				return -10;
			}
		}
		
		IAttributeValue IAttributeValue.Resolve( IResolveContext context ) 
		{
			return this;
		}
		LengthValue IAttributeValue.ToLength( IResolveContext context, double value )
		{
			return new LengthValue( double.NaN, LengthValue.LengthUnit.None );
		}
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName value )
		{
			return new LengthValue( double.NaN, LengthValue.LengthUnit.None );
		}
		
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName param, AttributeName name )
		{
			return new LengthValue( double.NaN, LengthValue.LengthUnit.None );
		}

		double IAttributeValue.GetAbsolute( IResolveContext context, AttributeName key )
		{
			return double.NaN;
		} 

		bool IAttributeValue.HasSameUnit( IAttributeValue other )
		{
			return false;
		}


		public void Add( AttributeName name, IAttributeValue value )
		{
			values[ name.Id ] = value;
		}
			
		/// <summary>
		/// Reports the fixed slot count of 4, whether or not the slots are filled.
		/// </summary>
		public int Count
		{
			get { return 4; }
		}
			
		/// <summary>
		/// Removing clears the slot to null; the array keeps its size.
		/// </summary>
		public void Remove( AttributeName name )
		{
     		values[ name.Id ] = null;
		}
			
		public IAttributeValue this[ AttributeName name ]
		{
			get 
			{
				return values [ name.Id ];
			}
			set 
			{
				values [ name.Id ] = value;
			}
		}


		public AttributeNameTable Owner
		{
			get { return names; }
		}

		#region Cloneable Members

		/// <summary>
		/// MemberwiseClone would share the values array, so the array is copied too. The clone's
		/// slots can then change without touching the original, though the stored values themselves
		/// stay shared.
		/// </summary>
		public AttributeStore Clone()
		{
			WhiteSpaceProperties o = this.MemberwiseClone() as WhiteSpaceProperties;
			if ( this.values != null )
				o.values = this.values.Clone() as IAttributeValue[];
			return o;
		}

		#endregion

		/// <summary>
		/// Finds the compound stored under name.Left, the key shared by all white-space properties.
		/// When that entry is missing or holds another kind of value, it creates an empty compound
		/// and stores it there. Every parser below goes through here, so they all update one
		/// instance.
		/// </summary>
		private static WhiteSpaceProperties GetOrCreate( AttributeStore table, AttributeName name )
		{
			WhiteSpaceProperties result = table[ name.Left ] as WhiteSpaceProperties;
			if ( result == null )
			{
				result = new WhiteSpaceProperties();
				table[ name.Left ] = result;				
			}
			return result;
		}

		
		/// <summary>
		/// Writes the parsed linefeed-treatment into the shared compound and returns null in every
		/// case, so the result lives only in the table. An unknown value leaves the table untouched
		/// and only raises a warning.
		/// </summary>
		public static IAttributeValue ParseLinefeedTreatment( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).LinefeedTreatmentValue = Attributes.Values.Inherit;
					return null;
					
				case "ignore":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).LinefeedTreatmentValue = new XmlEnum( IgnoreTreatment );
					return null;
					
				case "preserve":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).LinefeedTreatmentValue = new XmlEnum( PreserveTreatment );
					return null;

				case "treat-as-space":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).LinefeedTreatmentValue = new XmlEnum( TreatAsSpace );
					return null;

				case "treat-as-zero-width-space":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).LinefeedTreatmentValue = new XmlEnum( TreatAsZeroWidthSpace );
					return null;

			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}

		
		/// <summary>
		/// Same pattern for white-space-treatment; here the codes 3 and 4 mean
		/// ignore-if-before-linefeed and ignore-if-after-linefeed, not the linefeed treatments that
		/// share those numbers.
		/// </summary>
		public static IAttributeValue ParseWhiteSpaceTreatment( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = Attributes.Values.Inherit;
					return null;
					
				case "ignore":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = new XmlEnum( IgnoreTreatment );
					return null;
					
				case "preserve":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = new XmlEnum( PreserveTreatment );
					return null;

				case "ignore-if-before-linefeed":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = new XmlEnum( IgnoreIfBeforeLinefeed );
					return null;

				case "ignore-if-after-linefeed":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = new XmlEnum( IgnoreIfAfterLinefeed );
					return null;


				case "ignore-if-surrounding-linefeed":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceTreatmentValue = new XmlEnum( IgnoreIfSurroundingLinefeed );
					return null;


			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}

		
		/// <summary>
		/// White-space-collapse maps true and false to the codes 9 and 8.
		/// </summary>
		public static IAttributeValue ParseWhiteSpaceCollapse( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceCollapseValue = Attributes.Values.Inherit;
					return null;
					
				case "true":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceCollapseValue = new XmlEnum( TrueValue );
					return null;
					
				case "false":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WhiteSpaceCollapseValue = new XmlEnum( FalseValue ); 
					return null;

			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}

		/// <summary>
		/// Wrap-option maps wrap and no-wrap to the codes 10 and 11.
		/// </summary>
		public static IAttributeValue ParseWrapOption( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WrapOptionValue = Attributes.Values.Inherit;
					return null;
					
				case "wrap":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WrapOptionValue = new XmlEnum( WrapValue );
					return null;
					
				case "no-wrap":
					
					WhiteSpaceProperties.GetOrCreate( table, name ).WrapOptionValue = new XmlEnum( NoWrapValue ); 
					return null;

			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}

		/// <summary>
		/// Parses the white-space shorthand in two steps: it first fills a temporary compound with
		/// all four values for the keyword, then copies each one into the table's compound only
		/// where that slot is still null. Values already set explicitly therefore win over the
		/// shorthand, while an explicit property parsed later overwrites it.
		/// </summary>
		public static IAttributeValue Parse( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{



			WhiteSpaceProperties branch = new WhiteSpaceProperties();

			switch( value )
			{
				case "inherit":
					
					branch.LinefeedTreatmentValue = Values.Inherit;
					branch.WhiteSpaceTreatmentValue = Values.Inherit;
					branch.WhiteSpaceCollapseValue = Values.Inherit;
					branch.WrapOptionValue = Values.Inherit;

					break;


				case "normal":
					
					branch.LinefeedTreatmentValue = new XmlEnum( TreatAsSpace );
					branch.WhiteSpaceTreatmentValue = new XmlEnum( IgnoreIfSurroundingLinefeed );
					branch.WhiteSpaceCollapseValue = new XmlEnum( TrueValue );
					branch.WrapOptionValue = new XmlEnum( WrapValue );

					break;


				case "pre":
					
					branch.LinefeedTreatmentValue = new XmlEnum( PreserveTreatment );
					branch.WhiteSpaceTreatmentValue = new XmlEnum( PreserveTreatment );
					branch.WhiteSpaceCollapseValue = new XmlEnum( FalseValue );
					branch.WrapOptionValue = new XmlEnum( NoWrapValue );

					// Pre also gives conditionality 2 (retain) to word-spacing, but only when it has
					// no conditionality yet.
					LengthRangeAttribute2 np = table[ PropertyIds.WordSpacingAttribute ] as LengthRangeAttribute2;
					if ( np == null)
					{
						np = new LengthRangeAttribute2();
						table[ PropertyIds.WordSpacingAttribute ] = np;	
					}

					if ( np.Conditionality == null) 
					{
						np.Conditionality = new XmlEnum( 2 );
					}

					break;


				case "nowrap":
					
					branch.LinefeedTreatmentValue = new XmlEnum( TreatAsSpace );
					branch.WhiteSpaceTreatmentValue = new XmlEnum( IgnoreIfSurroundingLinefeed );
					branch.WhiteSpaceCollapseValue = new XmlEnum( TrueValue );
					branch.WrapOptionValue = new XmlEnum( NoWrapValue );

					break;

				// An unknown keyword returns before the table is touched, so no compound is
				// created.
				default:
			
					factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
					return null;

			}

			// Example: with linefeed-treatment="ignore" already stored and white-space="pre", the
			// linefeed slot keeps code 2 while the other three slots receive 1, 8 and 11.
			WhiteSpaceProperties o = WhiteSpaceProperties.GetOrCreate( table, name );

			if ( o.LinefeedTreatmentValue == null ) o.LinefeedTreatmentValue = branch.LinefeedTreatmentValue;
			if ( o.WhiteSpaceTreatmentValue == null ) o.WhiteSpaceTreatmentValue = branch.WhiteSpaceTreatmentValue;
			if ( o.WhiteSpaceCollapseValue == null ) o.WhiteSpaceCollapseValue = branch.WhiteSpaceCollapseValue;
			if ( o.WrapOptionValue == null ) o.WrapOptionValue = branch.WrapOptionValue;

			return null;
		}

		

		/// <summary>
		/// Codes are read per slot, so one number can mean different things in different slots; for
		/// example, 3 is treat-as-space for linefeeds but ignore-if-before-linefeed for white
		/// space.
		/// </summary>
		public const byte IgnoreTreatment = 2;
		public const byte PreserveTreatment = 1;
		public const byte TreatAsSpace = 3;
		public const byte TreatAsZeroWidthSpace = 4;



		public const byte IgnoreIfBeforeLinefeed = 3;
		public const byte IgnoreIfAfterLinefeed = 4;
		public const byte IgnoreIfSurroundingLinefeed = 5;
		public const byte FalseValue = 8;
		public const byte TrueValue = 9;


		public const byte WrapValue = 10;
		public const byte NoWrapValue = 11;

	}

	/// <summary>
	/// Parses writing-mode keywords, accepting lr, rl and tb as aliases of lr-tb, rl-tb and tb-rl;
	/// bt-lr has no short form.
	/// </summary>
	internal class WritingModeParser
	{

		public static IAttributeValue Parse( AttributeName name, IXmlElement elt, Dalronia.Xml.ElementTree.Factory factory, AttributeStore table, string value )
		{
			switch( value )
			{
				case "inherit":
					
					return Attributes.Values.Inherit;

				case "lr-tb":
				case "lr":
					
					return new XmlEnum( LrTb );
					
				case "rl-tb":
				case "rl":
					
					return new XmlEnum( RlTb );

				case "tb-rl":
				case "tb":
					
					return new XmlEnum( TbRl );
		
				case "bt-lr":
					
					return new XmlEnum( BtLr );

			}
			
			factory.OnWarning( ErrorFactory.Create( elt, name, factory.LineInfo ), "Unknown value : "+value );
			
			return null;
		}


		/// <summary>
		/// Converts a parsed writing-mode code to an orientation by its Type; null or any code
		/// outside 1 to 4 falls back to RightUp, the lr-tb orientation.
		/// </summary>
		public static Dalronia.Core.Orientation Parse( IAttributeValue instruction )
		{
			if ( instruction != null)
			{
				switch ( instruction.Type )
				{
					case LrTb : return Dalronia.Core.Orientation.RightUp;
					case RlTb : return Dalronia.Core.Orientation.LeftUp;
					case TbRl : return Dalronia.Core.Orientation.UpLeft;
					case BtLr : return Dalronia.Core.Orientation.DownRight;
				}
			}

			return Dalronia.Core.Orientation.RightUp;
		}


		/// <summary>
		/// Same mapping, but a null or unrecognised value returns the supplied default, and only a
		/// null default falls back to RightUp.
		/// </summary>
		public static Dalronia.Core.Orientation Parse( IAttributeValue instruction, Dalronia.Core.Orientation @default )
		{
			if ( instruction != null)
			{
				switch ( instruction.Type )
				{
					case LrTb : return Dalronia.Core.Orientation.RightUp;
					case RlTb : return Dalronia.Core.Orientation.LeftUp;
					case TbRl : return Dalronia.Core.Orientation.UpLeft;
					case BtLr : return Dalronia.Core.Orientation.DownRight;
				}
			}

			if ( @default == null ) return Dalronia.Core.Orientation.RightUp;

			return @default;
		}

		public const byte LrTb = 1;
		public const byte RlTb = 2;
		public const byte TbRl = 3;
		public const byte BtLr = 4;

	}

}
