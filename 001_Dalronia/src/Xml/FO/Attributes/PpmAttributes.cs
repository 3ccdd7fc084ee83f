/*
 * Turns the raw text of formatting-object attributes into IAttributeValue objects. Each parser
 * takes the property name, the element, the factory, the element's attribute store and the text.
 * Most parsers check "inherit" first, then match a fixed keyword list into XmlEnum codes. They
 * then either fall back to ValueResolver.ParseValue or report "Unknown value" through
 * factory.OnWarning and return null. The compound parsers (ConditionalSpacingSet, LengthRangeSet,
 * LanguageSet and SpacePropertySetParser) return null and instead write components into a set
 * object kept in the store under name.Left. Those set classes are also small fixed-size attribute
 * stores, indexed through their own static name tables.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
    /// <summary>
    /// Two parsers that differ only in their extra keyword: Parse accepts "auto" and ParseNone
    /// accepts "none". Both codes belong to this class, so an XmlEnum built here holds 1 for auto
    /// and 2 for none.
    /// </summary>
    internal class AutoNoneKeywordParser
	{
		public static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			// The string switch compares exactly and case-sensitively, so "Auto" or " auto" is not
			// taken as a keyword and is passed on to ParseValue.
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum( AutoKeyword );
			}

			// ParseValue signals failure only by returning null. In that case the warning is
			// raised with the element's location and the null is still returned to the caller.
			IAttributeValue result = ValueResolver.ParseValue( factory, value );

			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte AutoKeyword = 0x01;

		/// <summary>
		/// Same flow as Parse, with "none" in place of "auto". Any other text also falls back to
		/// the general value parser.
		/// </summary>
		public static IAttributeValue ParseNone( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "none":
					return new XmlEnum( NoneKeyword );
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );

			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte NoneKeyword = 0x02;
	}

	/// <summary>
	/// Accepts "inherit", or a parsed value whose Type is -1 or -10. In this file, -10 is the Type
	/// reported by ConditionalSpacingSet and LanguageSet, while LengthRangeSet reports -2 and would
	/// not pass this check.
	/// </summary>
	internal class InheritOrTypedParser
	{
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
			}

			IAttributeValue parsed = ValueResolver.ParseValue( factory, value );

			if( parsed != null )
			{
				// A value of any other Type is rejected like unparseable text: both reach the
				// warning below and return null.
				if( parsed.Type == -1 || parsed.Type == -10 )
					return parsed;
			}

			factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return null;
		}
	}

	/// <summary>
	/// Keyword-only parser with no ParseValue fallback, so a length or a number given here is
	/// rejected with a warning.
	/// </summary>
	internal class AutoColumnPageParser
	{
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum( AutoKeyword );
				case "column":
					return new XmlEnum( ColumnKeyword );
				case "page":
					return new XmlEnum( PageKeyword );
			}

			factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return null;
		}

		/// <summary>
		/// These codes are local to this class. Here 0x02 is column, while in AutoNoneKeywordParser
		/// 0x02 is none, so an XmlEnum can only be read correctly with the parser that produced it.
		/// </summary>
		public const byte AutoKeyword = 0x01;
		public const byte ColumnKeyword = 0x02;
		public const byte PageKeyword = 0x03;
	}

	/// <summary>
	/// Accepts "inherit", the "no-limit" keyword, or anything ParseValue can read. Only the null
	/// result of ParseValue produces a warning.
	/// </summary>
	internal class NoLimitParser
	{
		new public static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "no-limit":
					return new XmlEnum( NoLimitKeyword );
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte NoLimitKeyword = 0x01;
	}

	/// <summary>
	/// Builds a Name from the text using the factory's name table. No keyword is recognised, so
	/// even "inherit" becomes a Name.
	/// </summary>
	internal class NameParser
	{
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			ImageMarker marker = new Dalronia.Xml.ElementTree.Name( value, factory.NameTable );
			// Only an FoFactory has a FlowObjectRegistry. With any other factory the Name is still
			// returned, but the element is not recorded anywhere.
			FoFactory foFactory = factory as FoFactory;
			if( foFactory != null )
				foFactory.FlowObjectRegistry[marker.ToString()] = element;
			return marker;
		}

		/// <summary>
		/// Same Name construction as Parse, but the element is not entered in any registry.
		/// </summary>
		public new static IAttributeValue ParseNameOnly( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			return new Dalronia.Xml.ElementTree.Name( value, factory.NameTable );
		}
	}

	/// <summary>
	/// Accepts "inherit" or any value ParseValue can read, with no keywords of its own.
	/// </summary>
	internal class InheritDefaultParser
	{
		public static IAttributeValue ParseDefault( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					// Returns the cached InheritValue field, which is read from Values.Inherit
					// once, when the class is initialised.
					return InheritValue;
			}

			IAttributeValue parsed = ValueResolver.ParseValue( factory, value );
			if( parsed != null )
				return parsed;

			factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return null;
		}

		public readonly static IAttributeValue InheritValue = Values.Inherit;
	}

	/// <summary>
	/// Adds "auto-even" and "auto-odd" to "auto". Text matching none of these still gets a chance
	/// through ParseValue before a warning is raised.
	/// </summary>
	internal class AutoEvenOddParser
	{
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum( AutoKeyword );
				case "auto-even":
					return new XmlEnum( AutoEvenKeyword );
				case "auto-odd":
					return new XmlEnum( AutoOddKeyword );
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte AutoKeyword = 0x01;
		public const byte AutoEvenKeyword = 0x02;
		public const byte AutoOddKeyword = 0x03;
	}
}


namespace Dalronia.Xml.FO.Attributes
{
	internal class LineIndentBlockParser
	{
		/// <summary>
		/// Runs a chain of exact string comparisons with no ParseValue fallback. The trailing
		/// braced block runs only when no keyword matched.
		/// </summary>
		public static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			string keyword = value;
			if( keyword == "inherit" )
			{
				return Values.Inherit;
			}
			if( keyword == "auto" )
			{
				return new XmlEnum( AutoKeyword );
			}
			if( keyword == "none" )
			{
				return new XmlEnum( NoneKeyword );
			}
			if( keyword == "line" )
			{
				return new XmlEnum( LineKeyword );
			}
			if( keyword == "indent" )
			{
				return new XmlEnum( IndentKeyword );
			}
			if( keyword == "block" )
			{
				return new XmlEnum( BlockKeyword );
			}
			{
				// Unmatched text, including a length, is reported at the element's location and
				// yields null.
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
				return null;
			}
		}

		public const byte AutoKeyword = 0x01;

		public const byte NoneKeyword = 0x02;

		public const byte LineKeyword = 0x03;

		public const byte IndentKeyword = 0x04;

		public const byte BlockKeyword = 0x05;
	}

	/// <summary>
	/// Acts both as an attribute value and as a three-slot attribute store. Its components are
	/// filled by ParseScoped, one per component attribute, and by Parse, the shorthand, through the
	/// shared GetOrCreate lookup.
	/// </summary>
	internal class ConditionalSpacingSet : IAttributeValue, AttributeStore
	{
		public IAttributeValue WithinLine
		{ get { return slots[WithinLineName.Id]; } set { slots[WithinLineName.Id] = value; } }

		public IAttributeValue WithinColumn
		{ get { return slots[WithinColumnName.Id]; } set { slots[WithinColumnName.Id] = value; } }

		public IAttributeValue WithinPage
		{ get { return slots[WithinPageName.Id]; } set { slots[WithinPageName.Id] = value; } }

		/// <summary>
		/// Type -10 is one of the two Types InheritOrTypedParser accepts. Resolve returns this same
		/// instance, so, unlike LengthRangeSet, its components are not resolved here.
		/// </summary>
		int IAttributeValue.Type { get { return -10; } }
		IAttributeValue IAttributeValue.Resolve( IResolveContext context )
		{ return this; }

		/// <summary>
		/// The set has no single length, so every length query returns NaN with no unit, and
		/// HasSameUnit is false against any other value.
		/// </summary>
		LengthValue IAttributeValue.ToLength( IResolveContext context, double name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName baseName, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		double IAttributeValue.GetAbsolute( IResolveContext context, AttributeName name ) { return double.NaN; }
		bool IAttributeValue.HasSameUnit( IAttributeValue other ) { return false; }


		/// <summary>
		/// Slots are indexed by AttributeName.Id. With three entries only Ids 0 to 2 fit, and a
		/// null slot means that component has not been set yet.
		/// </summary>
		private IAttributeValue[] slots = new IAttributeValue[3];

		public void Add( AttributeName name, IAttributeValue value ){ slots[name.Id] = value; }

		/// <summary>
		/// Count is the fixed capacity, not the number of filled slots. Parse relies on this to
		/// visit every slot, including empty ones.
		/// </summary>
		public int Count { get { return 3; } }

		public void Remove( AttributeName name ){ slots[name.Id] = null; }

		public IAttributeValue this[AttributeName name]
		{ get { return slots[name.Id]; } set { slots[name.Id] = value; } }

		/// <summary>
		/// Every instance reports the same static table, the one the three component names were
		/// taken from.
		/// </summary>
		public AttributeNameTable Owner { get { return names; } }

		/// <summary>
		/// Looks up the entry stored under the base name name.Left. If nothing is there, or the
		/// entry is not a ConditionalSpacingSet (for example Values.Inherit), a new empty set
		/// replaces it. As a result, all component parses for one base name write into the same
		/// set.
		/// </summary>
		private static ConditionalSpacingSet GetOrCreate( AttributeStore attributes, AttributeName name )
		{
			ConditionalSpacingSet set = attributes[name.Left] as ConditionalSpacingSet;
			if( set == null )
			{
				set = new ConditionalSpacingSet();
				attributes[name.Left] = set;
			}
			return set;
		}

		/// <summary>
		/// Parses one component and writes it unconditionally to slot name.Right. It returns null
		/// on success and failure alike, so the outcome is visible only in the store and in any
		/// warning.
		/// </summary>
		public static IAttributeValue ParseScoped( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					GetOrCreate( attributes, name )[name.Right] = Values.Inherit;
					return null;
				case "auto":
					GetOrCreate( attributes, name )[name.Right] = new XmlEnum( AutoKeyword );
					return null;
				case "always":
					GetOrCreate( attributes, name )[name.Right] = new XmlEnum( AlwaysKeyword );
					return null;
			}

			IAttributeValue parsed = ValueResolver.ParseValue( factory, value );
			// On failure GetOrCreate is never called, so a bad component value neither creates a
			// set nor clears a slot set earlier.
			if( parsed == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			else
				GetOrCreate( attributes, name )[name.Right] = parsed;
			return null;
		}

		/// <summary>
		/// Parses the shorthand and copies its single value into every slot that is still null.
		/// Example: if within-page="always" is parsed first, a later shorthand "auto" fills
		/// within-line and within-column with auto and leaves within-page as always. If the
		/// shorthand is parsed first, a later ParseScoped overwrites its slot, so the component
		/// value wins in either order.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			IAttributeValue result = null;
			switch( value )
			{
				case "inherit":
					result = Values.Inherit; break;
				case "auto":
					result = new XmlEnum( AutoKeyword ); break;
				case "always":
					result = new XmlEnum( AlwaysKeyword ); break;
				default:
					result = ValueResolver.ParseValue( factory, value ); break;
			}

			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			else
			{
				ConditionalSpacingSet set = GetOrCreate( attributes, name );
				// Every slot filled here holds the same result instance, not separate copies.
				for( int i = 0; i < set.Count; i++ )
				{
					if( set.slots[i] == null )
						set.slots[i] = result;
				}
			}

			return null;
		}

		/// <summary>
		/// MemberwiseClone alone would leave both objects sharing one slots array. Cloning the
		/// array gives the copy its own slots, although the values inside them are still the same
		/// objects.
		/// </summary>
		public AttributeStore Clone()
		{
			ConditionalSpacingSet copy = MemberwiseClone() as ConditionalSpacingSet;
			if( this.slots != null )
				copy.slots = this.slots.Clone() as IAttributeValue[];
			return copy;
		}

		/// <summary>
		/// Static field initialisers run in textual order, so names must be declared before the
		/// three names taken from it, or the lookups would run against a null table.
		/// </summary>
		private static AttributeNameTable names = new AttributeNameTable();
		public readonly static AttributeName WithinLineName = names["within-line"];
		public readonly static AttributeName WithinColumnName = names["within-column"];
		public readonly static AttributeName WithinPageName = names["within-page"];
		public const byte AutoKeyword = 0x01;

		public const byte AlwaysKeyword = 0x02;
	}

	internal class ReferenceAreaPageParser
	{
		/// <summary>
		/// Keyword-only parser. Here NoneKeyword is 0x01, whereas in AutoNoneKeywordParser none is
		/// 0x02.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			string keyword = value;
			if( keyword == "inherit" )
			{
				return Values.Inherit;
			}
			if( keyword == "none" )
			{
				return new XmlEnum( NoneKeyword );
			}
			if( keyword == "reference-area" )
			{
				return new XmlEnum( ReferenceAreaKeyword );
			}
			if( keyword == "page" )
			{
				return new XmlEnum( PageKeyword );
			}
			{
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
				return null;
			}
		}

		public const byte NoneKeyword = 0x01;

		public const byte ReferenceAreaKeyword = 0x02;

		public const byte PageKeyword = 0x03;
	}

	/// <summary>
	/// A three-slot store for the minimum, optimum and maximum components. It is filled through
	/// GetOrCreate in the same way as ConditionalSpacingSet, but it reports Type -2 and resolves
	/// its components.
	/// </summary>
	internal class LengthRangeSet : IAttributeValue, AttributeStore
	{
		public IAttributeValue Minimum
		{ get { return slots[MinimumName.Id]; } set { slots[MinimumName.Id] = value; } }

		public IAttributeValue Optimum
		{ get { return slots[OptimumName.Id]; } set { slots[OptimumName.Id] = value; } }

		public IAttributeValue Maximum
		{ get { return slots[MaximumName.Id]; } set { slots[MaximumName.Id] = value; } }

		int IAttributeValue.Type { get { return -2; } }
		IAttributeValue IAttributeValue.Resolve( IResolveContext context )
		{
			// Resolution works on a clone, so the set kept in the store still holds the unresolved
			// values afterwards. Null slots stay null in the copy.
			LengthRangeSet copy = Clone() as LengthRangeSet;
			for( int i = 0; i < slots.Length; i++ )
				if( slots[i] != null )
					copy.slots[i] = slots[i].Resolve( context );
			return copy;
		}

		LengthValue IAttributeValue.ToLength( IResolveContext context, double name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName baseName, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		double IAttributeValue.GetAbsolute( IResolveContext context, AttributeName name ) { return double.NaN; }
		bool IAttributeValue.HasSameUnit( IAttributeValue other ) { return false; }


		/// <summary>
		/// As in ConditionalSpacingSet, only names with Ids 0 to 2 fit, and a null slot is treated
		/// by Parse as "not yet given".
		/// </summary>
		private IAttributeValue[] slots = new IAttributeValue[3];

		public void Add( AttributeName name, IAttributeValue value ){ slots[name.Id] = value; }

		public int Count { get { return 3; } }

		public void Remove( AttributeName name ){ slots[name.Id] = null; }

		public IAttributeValue this[AttributeName name]
		{ get { return slots[name.Id]; } set { slots[name.Id] = value; } }

		public AttributeNameTable Owner { get { return names; } }

		private static LengthRangeSet GetOrCreate( AttributeStore attributes, AttributeName name )
		{
			LengthRangeSet set = attributes[name.Left] as LengthRangeSet;
			if( set == null )
			{
				set = new LengthRangeSet();
				attributes[name.Left] = set;
			}
			return set;
		}

		/// <summary>
		/// Parses one component with no keywords apart from "inherit". It overwrites slot
		/// name.Right unconditionally and always returns null.
		/// </summary>
		public new static IAttributeValue ParseSingle( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			if( value == "inherit" )
			{
				GetOrCreate( attributes, name )[name.Right] = Values.Inherit;
				return null;
			}

			IAttributeValue parsed = ValueResolver.ParseValue( factory, value );
			if( parsed != null )
				GetOrCreate( attributes, name )[name.Right] = parsed;
			else
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );

			return null;
		}

		/// <summary>
		/// The shorthand fills only the slots that are still null. Example: minimum="2pt" parsed
		/// earlier through ParseSingle, followed by a shorthand "inherit", leaves minimum at the
		/// 2pt value and sets optimum and maximum to Values.Inherit.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			if( value == "inherit" )
			{
				LengthRangeSet range = GetOrCreate( attributes, name );
				if( range.Minimum == null )
					range.Minimum = Values.Inherit;
				if( range.Optimum == null )
					range.Optimum = Values.Inherit;
				if( range.Maximum == null )
					range.Maximum = Values.Inherit;
				return null;
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result != null )
			{
				// The set is created only once parsing has succeeded, so unreadable text leaves
				// the store untouched apart from the warning.
				LengthRangeSet range = GetOrCreate( attributes, name );
				if( range.Minimum == null )
					range.Minimum = result;
				if( range.Optimum == null )
					range.Optimum = result;
				if( range.Maximum == null )
					range.Maximum = result;
			}
			else
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return null;
		}

		public AttributeStore Clone()
		{
			LengthRangeSet copy = MemberwiseClone() as LengthRangeSet;
			if( this.slots != null ) copy.slots = slots.Clone() as IAttributeValue[];
			return copy;
		}

		private static AttributeNameTable names = new AttributeNameTable();
		public readonly static AttributeName MinimumName = names["minimum"];
		public readonly static AttributeName OptimumName = names["optimum"];
		public readonly static AttributeName MaximumName = names["maximum"];
	}

	internal class LeaderPatternParser
	{
		/// <summary>
		/// Keyword-only parser for four keywords, coded 1 to 4 in the order they are tested. Any
		/// length or other text is rejected with a warning.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			string keyword = value;
			if( keyword == "inherit" )
			{
				return Values.Inherit;
			}
			if( keyword == "space" )
			{
				return new XmlEnum( SpaceKeyword );
			}
			if( keyword == "rule" )
			{
				return new XmlEnum( RuleKeyword );
			}
			if( keyword == "dots" )
			{
				return new XmlEnum( DotsKeyword );
			}
			if( keyword == "use-content" )
			{
				return new XmlEnum( UseContentKeyword );
			}
			{
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
				return null;
			}
		}

		public const byte SpaceKeyword = 0x01;

		public const byte RuleKeyword = 0x02;

		public const byte DotsKeyword = 0x03;

		public const byte UseContentKeyword = 0x04;
	}

	internal class FontMetricsParser2
	{
		/// <summary>
		/// Accepts "inherit", "use-font-metrics", or any value ParseValue can read. The keyword
		/// code is local to this class.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "use-font-metrics":
					return new XmlEnum( UseFontMetricsKeyword );
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte UseFontMetricsKeyword = 0x01;
	}

	internal class AutoLengthParser
	{
		/// <summary>
		/// Parse has no keyword of its own beyond "inherit", so AutoKeyword is produced only by
		/// ParseAuto.
		/// </summary>
		new public static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public static IAttributeValue ParseAuto( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum( AutoKeyword );
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return result;
		}

		public const byte AutoKeyword = 0x01;
	}

	/// <summary>
	/// Both parsers fill five components of a LengthRangeAttribute2 kept under the base name, and
	/// both always return null. Only components that are still null are written, so components
	/// parsed earlier keep their values whichever order the attributes arrive in.
	/// </summary>
	internal class SpacePropertySetParser
	{
		public static IAttributeValue ParseNormalOrValue( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					// "inherit" marks all five components, conditionality and precedence included,
					// as inherited.
					LengthRangeAttribute2 inherited = LengthRangeAttribute2.GetOrCreate( attributes, name );
					if( inherited.Maximum == null )
						inherited.Maximum = Values.Inherit;
					if( inherited.Optimum == null )
						inherited.Optimum = Values.Inherit;
					if( inherited.Minimum == null )
						inherited.Minimum = Values.Inherit;
					if( inherited.Conditionality == null )
						inherited.Conditionality = Values.Inherit;
					if( inherited.Precedence == null )
						inherited.Precedence = Values.Inherit;
					return null;
				case "normal":
					// Each of the three length components gets its own XmlEnum(NormalKeyword).
					// Conditionality gets NormalKeyword too, and precedence gets the literal code
					// 3.
					LengthRangeAttribute2 normal = LengthRangeAttribute2.GetOrCreate( attributes, name );
					if( normal.Maximum == null )
						normal.Maximum = new XmlEnum( NormalKeyword );
					if( normal.Optimum == null )
						normal.Optimum = new XmlEnum( NormalKeyword );
					if( normal.Minimum == null )
						normal.Minimum = new XmlEnum( NormalKeyword );
					if( normal.Conditionality == null )
						normal.Conditionality = new XmlEnum( NormalKeyword );
					if( normal.Precedence == null )
						normal.Precedence = new XmlEnum( 3 );
					return null;
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			else
			{
				// A parsed value goes only to the three length components. Empty conditionality
				// and precedence get the same defaults as "normal". Example: "6pt" gives maximum,
				// optimum and minimum the 6pt value, conditionality XmlEnum(1) and precedence
				// XmlEnum(3).
				LengthRangeAttribute2 range = LengthRangeAttribute2.GetOrCreate( attributes, name );
				if( range.Maximum == null )
					range.Maximum = result;
				if( range.Optimum == null )
					range.Optimum = result;
				if( range.Minimum == null )
					range.Minimum = result;
				if( range.Conditionality == null )
					range.Conditionality = new XmlEnum( NormalKeyword );
				if( range.Precedence == null )
					range.Precedence = new XmlEnum( 3 );
			}
			return null;
		}

		/// <summary>
		/// Identical to ParseNormalOrValue except for conditionality: both the "normal" branch and
		/// the parsed-value branch fill it with XmlEnum(2) instead of XmlEnum(NormalKeyword).
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					LengthRangeAttribute2 inherited = LengthRangeAttribute2.GetOrCreate( attributes, name );
					if( inherited.Maximum == null )
						inherited.Maximum = Values.Inherit;
					if( inherited.Optimum == null )
						inherited.Optimum = Values.Inherit;
					if( inherited.Minimum == null )
						inherited.Minimum = Values.Inherit;
					if( inherited.Conditionality == null )
						inherited.Conditionality = Values.Inherit;
					if( inherited.Precedence == null )
						inherited.Precedence = Values.Inherit;
					return null;
				case "normal":
					LengthRangeAttribute2 normal = LengthRangeAttribute2.GetOrCreate( attributes, name );
					if( normal.Maximum == null )
						normal.Maximum = new XmlEnum( NormalKeyword );
					if( normal.Optimum == null )
						normal.Optimum = new XmlEnum( NormalKeyword );
					if( normal.Minimum == null )
						normal.Minimum = new XmlEnum( NormalKeyword );
					if( normal.Conditionality == null )
						normal.Conditionality = new XmlEnum( 2 );
					if( normal.Precedence == null )
						normal.Precedence = new XmlEnum( 3 );
					return null;
			}

			IAttributeValue result = ValueResolver.ParseValue( factory, value );
			if( result == null )
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			else
			{
				LengthRangeAttribute2 range = LengthRangeAttribute2.GetOrCreate( attributes, name );
				if( range.Maximum == null )
					range.Maximum = result;
				if( range.Optimum == null )
					range.Optimum = result;
				if( range.Minimum == null )
					range.Minimum = result;
				if( range.Conditionality == null )
					range.Conditionality = new XmlEnum( 2 );
				if( range.Precedence == null )
					range.Precedence = new XmlEnum( 3 );
			}
			return null;
		}

		public const byte NormalKeyword = 0x01;
	}

	internal class ShiftsParser
	{
		/// <summary>
		/// Keyword-only parser. Anything other than "inherit" and the two shift keywords is warned
		/// about and yields null.
		/// </summary>
		new public static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					return Values.Inherit;
				case "consider-shifts":
					return new XmlEnum( ConsiderShiftsKeyword );
				case "disregard-shifts":
					return new XmlEnum( DisregardShiftsKeyword );
			}

			factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
			return null;
		}

		public const byte ConsiderShiftsKeyword = 0x01;

		public const byte DisregardShiftsKeyword = 0x02;
	}

	internal class LineHeightParser
	{
		/// <summary>
		/// Keyword-only parser with no ParseValue fallback, so a number or length given here is
		/// rejected with a warning.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			string keyword = value;
			if( keyword == "inherit" )
			{
				return Values.Inherit;
			}
			if( keyword == "max-height" )
			{
				return new XmlEnum( MaxHeightKeyword );
			}
			if( keyword == "font-height" )
			{
				return new XmlEnum( FontHeightKeyword );
			}
			if( keyword == "line-height" )
			{
				return new XmlEnum( LineHeightKeyword );
			}
			if( keyword == "word-auto" )
			{
				return new XmlEnum( WordAutoKeyword );
			}
			{
				factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo ), "Unknown value : " + value );
				return null;
			}
		}

		public const byte MaxHeightKeyword = 0x01;

		public const byte FontHeightKeyword = 0x02;

		public const byte LineHeightKeyword = 0x03;

		public const byte WordAutoKeyword = 0x04;
	}

	/// <summary>
	/// A four-slot store for the country, language, script and xml:lang components, all written by
	/// Parse through GetOrCreate. Like ConditionalSpacingSet it reports Type -10 and returns itself
	/// from Resolve.
	/// </summary>
	internal class LanguageSet : IAttributeValue, AttributeStore
	{
		public const byte ValueKeyword = 0x01;

		public IAttributeValue Country
		{ get { return slots[CountryName.Id]; } set { slots[CountryName.Id] = value; } }

		public IAttributeValue Language
		{ get { return slots[LanguageName.Id]; } set { slots[LanguageName.Id] = value; } }

		public IAttributeValue Script
		{ get { return slots[ScriptName.Id]; } set { slots[ScriptName.Id] = value; } }

		public IAttributeValue XmlLang
		{ get { return slots[XmlLangName.Id]; } set { slots[XmlLangName.Id] = value; } }

		int IAttributeValue.Type { get { return -10; } }
		IAttributeValue IAttributeValue.Resolve( IResolveContext context )
		{ return this; }

		LengthValue IAttributeValue.ToLength( IResolveContext context, double name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName baseName, AttributeName name ) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None ); }
		double IAttributeValue.GetAbsolute( IResolveContext context, AttributeName name ) { return double.NaN; }
		bool IAttributeValue.HasSameUnit( IAttributeValue other ) { return false; }


		/// <summary>
		/// Four slots, so only names with Ids 0 to 3 fit. Count below matches this array length.
		/// </summary>
		private IAttributeValue[] slots = new IAttributeValue[4];

		public void Add( AttributeName name, IAttributeValue value ){ slots[name.Id] = value; }

		public int Count { get { return 4; } }

		public void Remove( AttributeName name ){ slots[name.Id] = null; }

		public IAttributeValue this[AttributeName name]
		{ get { return slots[name.Id]; } set { slots[name.Id] = value; } }

		public AttributeNameTable Owner { get { return names; } }

		private static LanguageSet GetOrCreate( AttributeStore attributes, AttributeName name )
		{
			LanguageSet set = attributes[name.Left] as LanguageSet;
			if( set == null )
			{
				set = new LanguageSet();
				attributes[name.Left] = set;
			}
			return set;
		}

		/// <summary>
		/// Never warns: any text other than "inherit" is accepted, lowercased, wrapped in a String
		/// and written unconditionally to slot name.Right. Example: "EN" is stored as "en". A null
		/// value reaches the default branch, where ToLower throws.
		/// </summary>
		public new static IAttributeValue Parse( AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value )
		{
			switch( value )
			{
				case "inherit":
					GetOrCreate( attributes, name )[name.Right] = Values.Inherit;
					break;
				default:
					GetOrCreate( attributes, name )[name.Right] = new Dalronia.Xml.ElementTree.String( value.ToLower() );
					break;
			}

			return null;
		}

		public AttributeStore Clone()
		{
			LanguageSet copy = MemberwiseClone() as LanguageSet;
			if( this.slots != null ) copy.slots = this.slots.Clone() as IAttributeValue[];
			return copy;
		}

		/// <summary>
		/// As with the other sets, the table is declared before the four names so that it already
		/// exists when they are looked up.
		/// </summary>
		private static AttributeNameTable names = new AttributeNameTable();
		public readonly static AttributeName CountryName = names["country"];
		public readonly static AttributeName LanguageName = names["language"];
		public readonly static AttributeName ScriptName = names["script"];
		public readonly static AttributeName XmlLangName = names["xml:lang"];
	}
}
