/*
 * Turns raw attribute strings into attribute values. Each parser receives the property name,
 * element, factory, context store and text. Recognized keywords become Values.Inherit or an
 * XmlEnum carrying a byte code. Unrecognized text raises factory.OnWarning at a location built by
 * ErrorFactory.Create and yields null. The length-range parsers return nothing: they write into a
 * LengthRangeAttribute group kept in the context store under the name's Left part.
 * SideAttribute.ResolveKind later maps a parsed side onto Start or End using the orientation.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml;

namespace Dalronia.Xml.FO.Attributes
{
	internal class StringAttributes
	{
		/// <summary>
		/// Passes every argument unchanged to UrlSourceAttribute.ParseUrl and returns its result.
		/// </summary>
		static public FoAttribute ParseDelegated( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			return UrlSourceAttribute.ParseUrl( fOName, element, factory, contextVariables, name );
		}

		static public FoAttribute ParseString( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			// Only the empty string is rejected. Any other text, including whitespace, is wrapped
			// as given.
			if ( name.Length == 0 )
			{
				factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
			}
			else
				return new Dalronia.Xml.ElementTree.String( name );
			return null;
		}
	}

	/// <summary>
	/// Holds three sub-values in the inherited items array, each addressed by the Id of its key
	/// from this class's own name table.
	/// </summary>
	internal class LengthRangeAttribute : Dalronia.Xml.ElementTree.CompoundAttribute
	{
		/// <summary>
		/// Code stored in an XmlEnum when the keyword "auto" is given.
		/// </summary>
		public const byte Auto = 1;
		
		/// <summary>
		/// The accessors rely on each key's Id being a valid index into the three-slot array the
		/// constructor allocates.
		/// </summary>
		private static AttributeNameTable join = new AttributeNameTable();

		public static readonly AttributeName MinimumKey			= join[ "minimum" ];
		public static readonly AttributeName OptimumKey			= join[ "optimum" ];
		public static readonly AttributeName MaximumKey			= join[ "maximum" ];

		
		public FoAttribute Minimum
		{
			get
			{
				return items[ MinimumKey.Id ];	
			}
			set
			{
				items[ MinimumKey.Id ] = value;	
			}
		}
		public FoAttribute Optimum
		{
			get
			{
				return items[ OptimumKey.Id ];	
			}
			set
			{
				items[ OptimumKey.Id ] = value;	
			}
		}
		public FoAttribute Maximum
		{
			get
			{
				return items[ MaximumKey.Id ];	
			}
			set
			{
				items[ MaximumKey.Id ] = value;	
			}
		}
		
		public LengthRangeAttribute()
		{
			items = new FoAttribute[3];	
		}
		
		public override AttributeNameTable PropertyNames
		{
			get
			{
				return join;
			}
		}
		
		/// <summary>
		/// Repeated calls for the same Left part return the same object, so component and shorthand
		/// parses add to one shared group. A stored value that is not a LengthRangeAttribute is
		/// replaced by a fresh group.
		/// </summary>
		static private LengthRangeAttribute GetAttributeGroup( AttributeStore hash, AttributeName tagName )
		{
			LengthRangeAttribute attributes = hash[ tagName.Left ] as LengthRangeAttribute;
			if ( attributes == null )
			{
				attributes = new LengthRangeAttribute();
				hash[ tagName.Left ] = attributes;
			}
			return attributes;
		}
		
		/// <summary>
		/// Handles one component of the range, storing into the slot named by fOName.Right through
		/// the group's indexer. The parsed value lives only in the store, so the return is null.
		/// </summary>
		static public FoAttribute SetValue( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			if ( name == "inherit" )
			{
				GetAttributeGroup(contextVariables, fOName)[ fOName.Right ] = Values.Inherit;
				return null;
			}
			else
				if ( name == "auto" )
				{
					GetAttributeGroup(contextVariables, fOName)[ fOName.Right ] = new XmlEnum(Auto);
					return null;
				}	
			
			// Any text other than the two keywords is handed to ValueResolver. When it fails, the
			// warning path never touches the store, so no group is created.
			FoAttribute valueLength = ValueResolver.ParseValue( factory, name );
			if ( valueLength == null )
			{
				factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
			}
			else
				GetAttributeGroup(contextVariables,fOName)[ fOName.Right ] = valueLength;
			return null;
		}
		
		/// <summary>
		/// Fills all three slots of the shorthand, but only those still null, so a component wins
		/// in either order. Example: a minimum of 2pt parsed first, then shorthand "5pt", leaves
		/// minimum 2pt with optimum and maximum 5pt. Shorthand first, then minimum 2pt, gives the
		/// same result because SetValue overwrites.
		/// </summary>
		static public FoAttribute Parse( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			// The group is fetched or created before the text is checked, so even an unparseable
			// value leaves an empty group in the store.
			LengthRangeAttribute attributeGroup = GetAttributeGroup( contextVariables, fOName);
			
			switch (name)
			{
				case "inherit":
					if ( attributeGroup.Minimum == null )
						attributeGroup.Minimum = Values.Inherit;
					if ( attributeGroup.Optimum == null )
						attributeGroup.Optimum = Values.Inherit;
					if ( attributeGroup.Maximum == null )
						attributeGroup.Maximum = Values.Inherit;
					return null;
				case "auto":
					if ( attributeGroup.Minimum == null )
						attributeGroup.Minimum = new XmlEnum(Auto);
					if ( attributeGroup.Optimum == null )
						attributeGroup.Optimum = new XmlEnum(Auto);
					if ( attributeGroup.Maximum == null )
						attributeGroup.Maximum = new XmlEnum(Auto);
					return null;
				default:
					FoAttribute valueLength = ValueResolver.ParseValue( factory, name );
					if ( valueLength == null )
					{
						factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
					}
					else
					{
						if ( attributeGroup.Minimum == null )
							attributeGroup.Minimum = valueLength;
						if ( attributeGroup.Optimum == null )
							attributeGroup.Optimum = valueLength;
						if ( attributeGroup.Maximum == null )
							attributeGroup.Maximum = valueLength;
					}
					break;
			}
			return null;
		}
	}

	/// <summary>
	/// Parse only produces codes 1 and 2, written as literals that match Ltr and Rtl. Reserved3 and
	/// Reserved4 are never returned here.
	/// </summary>
	internal class DirectionAttribute2
	{
		public const byte Ltr = 1;
		public const byte Rtl = 2;
		public const byte Reserved3 = 3;
		public const byte Reserved4 = 4;

		public static FoAttribute Parse( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			if ( name == "inherit" )
			{
				return Values.Inherit;
			}
			if ( name == "ltr" )
			{
				return new XmlEnum(1);
			}
			if ( name == "rtl" )
			{
				return new XmlEnum(2);
			}
			factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
			return null;
		}
	}
	
	internal class AlignmentAttribute
	{
		public const byte Auto = 1;
		public const byte Before = 2;
		public const byte Center = 3;
		public const byte After = 4;
		public const byte Reserved5 = 5;
		
		/// <summary>
		/// The literals 1 to 4 match Auto, Before, Center and After. Reserved5 is never returned by
		/// this parser.
		/// </summary>
		static public FoAttribute Parse( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			if ( name == "inherit" )
			{
				return Values.Inherit;
			}
			if ( name == "auto" )
			{
				return new XmlEnum(1);
			}
			if ( name == "before" )
			{
				return new XmlEnum(2);
			}
			if ( name == "center" )
			{
				return new XmlEnum(3);
			}
			if ( name == "after" )
			{
				return new XmlEnum(4);
			}
			factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
			return null;
		}
	}
	
	internal class VisibilityAttribute
	{
		public const byte Show = 1; 
		public const byte Hide = 2;

		/// <summary>
		/// Matching is exact and case-sensitive, as in the other parsers.
		/// </summary>
		static public FoAttribute Parse( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			if ( name == "inherit" )
			{
				return Values.Inherit;
			}
			if( name == "show" )
			{
				return new XmlEnum(1);
			}
			if( name == "hide" )
			{
				return new XmlEnum(2);
			}
			factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
			return null;
		}
	}
	
	/// <summary>
	/// Codes don't follow keyword order: Before is 9, Center 7 and None 8.
	/// </summary>
	internal class SideAttribute
	{
		public const byte Before = 9;
		public const byte Start = 1;
		public const byte End = 2;
		public const byte Left = 3;
		public const byte Right = 4;
		public const byte Center = 7;
		public const byte Inside = 5;
		public const byte Outside = 6;
		public const byte None = 8;

		/// <summary>
		/// Null yields None. Left and Right depend on orientation.StartDirection: under Right2,
		/// Right becomes End and Left becomes Start, Left2 reverses this, and any other direction
		/// gives None. Inside and Outside depend on fontUp. Example: Inside (5) with fontUp false
		/// returns End (2).
		/// </summary>
		static public int ResolveKind( FoAttribute att, Dalronia.Core.Orientation orientation, bool fontUp)
		{
			if( att != null )
			{
				switch( att.Type )
				{
					case SideAttribute.Right:
						switch( orientation.StartDirection )
						{
							case Dalronia.Core.FlowDirection.Right2:
								return SideAttribute.End;
							case Dalronia.Core.FlowDirection.Left2:
								return SideAttribute.Start;
							default:
								return SideAttribute.None;
						}
					case SideAttribute.Left:
						switch( orientation.StartDirection )
						{
							case Dalronia.Core.FlowDirection.Right2:
								return SideAttribute.Start;
							case Dalronia.Core.FlowDirection.Left2:
								return SideAttribute.End;
							default:
								return SideAttribute.None;
						}
					case SideAttribute.Inside:
						if( fontUp )
							return SideAttribute.Start;
						else 
							return SideAttribute.End;
					case SideAttribute.Outside:
						if( fontUp )
							return SideAttribute.End;
						else
							return SideAttribute.Start;
					// Start, End, Before, Center, None and any other type pass through unchanged.
					default:
						return att.Type;
				}
			}
			return SideAttribute.None;
		}


		/// <summary>
		/// The switch is case-sensitive, so "Left" falls to the warning and returns null.
		/// </summary>
		static public FoAttribute Parse( AttributeName fOName, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore contextVariables, string name )
		{
			switch ( name )
			{
				case "inherit":
					return Values.Inherit;
				case "before":
					return new XmlEnum(Before);
				case "start":
					return new XmlEnum(Start);
				case "end":
					return new XmlEnum(End);
				case "left":
					return new XmlEnum(Left);
				case "right":
					return new XmlEnum(Right);
				case "inside":
					return new XmlEnum(Inside);
				case "outside":
					return new XmlEnum(Outside);
				case "center":
					return new XmlEnum(Center);
				case "none":
					return new XmlEnum(None);
				default:
					factory.OnWarning( ErrorFactory.Create( element, fOName, factory.LineInfo), "Unknown value : "+ name );
					return null;
			}
		}
	}
}
