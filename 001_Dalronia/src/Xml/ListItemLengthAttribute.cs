using System;
using System.Xml;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;

namespace Dalronia.Xml
{
	/// <summary>
	/// Length attribute that may refer to label-end() and body-start().
	/// </summary>	
	internal class ListItemLengthAttribute : n28B3Attribute
	{
		public ListItemLengthAttribute( ParseContext context ) : base( context )
		{
		}

		public ListItemLengthAttribute( ParseContext context, string value ) : base( context, value )
		{
		}

		public ListItemLengthAttribute( ParseContext context, string value, bool flag ) : base( context, value, flag )
		{
		}

		protected override void Parse( string value )
		{
			// Null, empty or all-blank text resets the attribute and skips the base parse.
			if( value == null || value.Length == 0 )
			{
				Reset();
				return;
			}
      value = value.Trim();
      
      if( value.Length == 0 )
      {
        Reset();
        return;
      }
      
      int index;

      // Markers are found by plain substring search, without the parentheses, so "label-end"
      // anywhere in the text sets the flag.
      index = value.IndexOf( "label-end" );
      
      if( index != -1 )
      {
        hasLabelEnd = true;
        rawValue = value;
      }

      index = value.IndexOf( "body-start" );
      
      if( index != -1 )
      {
        hasBodyStart = true;
        rawValue = value;
      }


			if( HasMarkers )
      {
        Reset();
      }
      
      base.Parse( value );
		}
		
		/// <summary>
		/// Substitutes label-end() and body-start() and converts the value.
		/// </summary>
		/// <param name="labelEnd"></param>
		/// <param name="bodyStart"></param>
		/// <param name="percentBase"></param>
		/// <param name="fontSize"></param>
		/// <param name="resolution"></param>
		/// <returns></returns>
		public double ToDouble( double labelEnd, double bodyStart, double percentBase, double fontSize, double resolution )
		{
		  if( HasMarkers )
		  {
				// Example: labelEnd 36 turns "label-end() + 6pt" into "36pt + 6pt"; rawValue
				// itself is untouched, so each call substitutes afresh from the stored text.
				string value = rawValue.Replace( "label-end()", labelEnd.ToString() + "pt" );		    
				value = value.Replace( "body-start()", bodyStart.ToString() + "pt" );		    		    
				Reset();
				base.Parse( value );
		  }
		  
		  return ToDouble( percentBase, fontSize, resolution );
		}
		
		public bool HasLabelEnd2
		{
			get
			{
				return hasLabelEnd;
			}
		}
		
		public bool HasBodyStart2
		{
			get
			{
				return hasBodyStart;
			}
		}		

		public bool HasMarkers
		{
			get
			{
				return hasBodyStart || hasLabelEnd;
			}
		}		
		
		public string RawValue
		{
		   get
		   {
		     return rawValue;
         }
		}
		
    private bool hasLabelEnd;

    private bool hasBodyStart;

    private string rawValue;
	}
}
