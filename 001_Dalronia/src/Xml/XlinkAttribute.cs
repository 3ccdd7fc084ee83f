/*
 * Reads the ten xlink attributes of an element into separate StringAttribute slots and formats the
 * non-empty ones as text. ReadAttributes first refills every slot with an empty holder through
 * InitDefaults, then replaces each slot whose attribute is present with a value; the properties
 * expose the slots and ToString lists the filled ones. Parse ignores its text, so the slots are
 * filled by reading a reader, not by parsing a string.
 */
using System;
using System.Xml;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;
using Dalronia.Xml;
using XmlLoader = Dalronia.Xml.XmlLoader;
using StringAttribute = Dalronia.Xml.StringAttribute;

namespace Dalronia.Xml
{
	/// <summary>
	/// XLink attributes of an element.
	/// </summary>
	class XlinkAttribute : XmlAttribute
	{
		public XlinkAttribute( XmlLoader context ) : base( context )
		{
		}

		public XlinkAttribute( XmlLoader context, string value ) : base( context, value )
		{
		}

		/// <summary>
		/// Any text passed here is ignored.
		/// </summary>
		protected override void Parse( string value )
		{
		}
		
		/// <summary>
		/// Reads the xlink attributes of the current element.
		/// </summary>
		/// <param name="reader"></param>		
		public void ReadAttributes( XmlReader reader )
		{
			// Starting from fresh holders means values read for an earlier element never carry
			// over into this one.
			InitDefaults();
		  string value = "";
		  // A missing attribute (null) and an empty one ("") are treated the same: the slot keeps
		  // the empty holder made by InitDefaults.
		  value = reader.GetAttribute( "xlink:type" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
		  		TypeAttribute = new StringAttribute( context, value );
		  	}
		  }
		  
		  // GetAttribute with one string matches the qualified name, so each lookup here finds
		  // only attributes written with the xlink prefix, not another prefix bound to the same
		  // namespace.
		  value = reader.GetAttribute( "xlink:href" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		HrefAttribute = new StringAttribute( context, value );
		  	}
		  }
           
		  value = reader.GetAttribute( "xlink:role" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		RoleAttribute = new StringAttribute( context, value );
		  	}
		  }

		  value = reader.GetAttribute( "xlink:arcrole" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		ArcroleAttribute = new StringAttribute( context, value );
		  	}
		  }
 
		  value = reader.GetAttribute( "xlink:title" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		TitleAttribute = new StringAttribute( context, value );
		  	}
		  }

		  value = reader.GetAttribute( "xlink:show" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		ShowAttribute = new StringAttribute( context, value );
		  	}
		  }

		  value = reader.GetAttribute( "xlink:actuate" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		ActuateAttribute = new StringAttribute( context, value );
		  	}
		  }

		  value = reader.GetAttribute( "xlink:label" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		LabelAttribute = new StringAttribute( context, value );
		  	}
		  }

		  value = reader.GetAttribute( "xlink:from" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		FromAttribute = new StringAttribute( context, value );
		  	}
		  }

		  // The order of lookups does not matter; each writes only its own slot.
		  value = reader.GetAttribute( "xlink:to" );
		  
		  if( value != null )
		  {
		  	if( value.Length != 0 )
		  	{
           		ToAttribute = new StringAttribute( context, value );
		  	}
		  }
		}
		
		/// <summary>
		/// Creates a new empty holder for each of the ten slots, replacing the earlier objects
		/// rather than clearing them, so holders handed out by the properties before keep their old
		/// values.
		/// </summary>
		protected override void InitDefaults( )
		{
			TypeAttribute = new StringAttribute( context );
			HrefAttribute = new StringAttribute( context );
			RoleAttribute = new StringAttribute( context );
			ArcroleAttribute = new StringAttribute( context );
			TitleAttribute = new StringAttribute( context );
			ShowAttribute = new StringAttribute( context );
			ActuateAttribute = new StringAttribute( context );
			LabelAttribute = new StringAttribute( context );
			FromAttribute = new StringAttribute( context );
			ToAttribute = new StringAttribute( context );
		}
		
		/// <summary>
		/// Each property returns the slot object itself; after ReadAttributes it is never null, and
		/// an absent attribute shows as the holder made by InitDefaults.
		/// </summary>
		public StringAttribute Type
		{
			get
			{
				return TypeAttribute;
			}
		}
					
		public StringAttribute Href
		{
			get
			{
				return HrefAttribute;
			}
		}
		
		public StringAttribute Role
		{
			get
			{
				return RoleAttribute;
			}
		}
		
		public StringAttribute Arcrole
		{
			get
			{
				return ArcroleAttribute;
			}
		}
		
		public StringAttribute Title
		{
			get
			{
				return TitleAttribute;
			}
		}
		
		public StringAttribute Show
		{
			get
			{
				return ShowAttribute;
			}
		}
		
		public StringAttribute Actuate
		{
			get
			{
				return ActuateAttribute;
			}
		}
		
		public StringAttribute Label
		{
			get
			{
				return LabelAttribute;
			}
		}
		
		public StringAttribute From
		{
			get
			{
				return FromAttribute;
			}
		}
		
		public StringAttribute To
		{
			get
			{
				return ToAttribute;
			}
		}
		
		/// <summary>
		/// Each non-empty slot adds a line starting with a newline and the attribute name, so the
		/// text begins with a line break, or is empty when no xlink attribute was set.
		/// </summary>
		public override string ToString( )
		{
			string text = "";
			
			// Relies on InitDefaults having run, so that each slot exists and Value is never
			// null.
			if( TypeAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:type       " + TypeAttribute.ToString();
			}
			if( HrefAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:href       " + HrefAttribute.ToString();
			}
			if( RoleAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:role       " + RoleAttribute.ToString();
			}
			if( ArcroleAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:arcrole      " + ArcroleAttribute.ToString();
			}
			if( TitleAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:title\t\t" + TitleAttribute.ToString();
			}
			if( ShowAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:show\t\t" + ShowAttribute.ToString();
			}
			if( ActuateAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:actuate\t\t" + ActuateAttribute.ToString();
			}
			if( LabelAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:label\t\t" + LabelAttribute.ToString();
			}
			if( FromAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:from\t\t" + FromAttribute.ToString();
			}
			if( ToAttribute.Value.Length != 0 )
			{
				text = text + "\n xlink:to\t\t" + ToAttribute.ToString();
			}
			
			return text;
		}

		/// <summary>
		/// Slots are protected, so subclasses may read or replace them; ReadAttributes swaps in new
		/// objects instead of changing existing ones.
		/// </summary>
		protected StringAttribute TypeAttribute;

		protected StringAttribute HrefAttribute;

		protected StringAttribute RoleAttribute;

		protected StringAttribute ArcroleAttribute;

		protected StringAttribute TitleAttribute;

		protected StringAttribute ShowAttribute;

		protected StringAttribute ActuateAttribute;

		protected StringAttribute LabelAttribute;

		protected StringAttribute FromAttribute;

		protected StringAttribute ToAttribute;
	}
}
