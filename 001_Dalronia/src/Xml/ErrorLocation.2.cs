/*
 * Builds a readable place for a parse error from the reader behind a ParseContext. Create takes
 * line, position and node name from an XmlTextReader, used directly or found under an
 * XmlValidatingReader; for any other reader it marks line and position unknown with -1.
 * BuildDescription turns the fields into the text ToString returns, and runs again whenever
 * additional info is set.
 */
using System;
using System.Xml;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;

namespace Dalronia.Xml
{
	internal class ErrorLocation
	{
		public static ErrorLocation Create( ParseContext context )
		{
			if( context != null )
			{
				if( context.XmlReader != null )
				{
					if( context.XmlReader is XmlTextReader )
					{
						return new ErrorLocation( (XmlTextReader) context.XmlReader, context.XmlReader.Name );
					}
					// Only the reader directly inside a validating reader is checked; the node
					// name still comes from the outer reader.
					if( context.XmlReader is XmlValidatingReader )
					{
						if( ((XmlValidatingReader) context.XmlReader).Reader is XmlTextReader )
						{
							return new ErrorLocation( 
								(XmlTextReader) ( ((XmlValidatingReader) context.XmlReader).Reader ), 
								context.XmlReader.Name );	
						}
					}
				}
			}
			// Fallback with no names and -1 for line and position, so the description is empty
			// unless extra info is added.
			ErrorLocation location;
			
			location = new ErrorLocation();
			location.lineNumber = -1;
			location.linePosition = -1;
			location.BuildDescription();
			return location;
		}
		
		public static ErrorLocation Create( ParseContext context, string value )
		{
			ErrorLocation location;
			
			location = Create( context );
			
			if( location != null )
			{
				location.additionalInfo = value;
				location.BuildDescription();
			}
			return location;
		}
		
		public ErrorLocation( XmlTextReader reader, string name )
		{
			if( reader.NodeType == XmlNodeType.Attribute )
			{
				elementName = reader.Name;
				lineNumber = reader.LineNumber;
				linePosition = reader.LinePosition;		
				attributeName = reader.Name;		
			}
			else
			{
				elementName = reader.Name;
				lineNumber = reader.LineNumber;
				linePosition = reader.LinePosition;				
				attributeName  = null;
			}
			BuildDescription();
		}

		protected virtual void BuildDescription()
		{
			Description = "";
			
			if( attributeName != null )
			{
				Description = Description + "attr " + attributeName + " ";
			}
			if( elementName != null )
			{
				if( Description.Length > 0 )
				{
					Description = Description + "in <" + elementName + "> ";				
				}
				else
				{
					Description = Description + "<" + elementName + "> ";
				}
			}
			if( lineNumber != -1 )
			{
				if( Description.Length > 0 )
				{
					Description = Description + "at line " + lineNumber + " ";
				}
				else
				{
					Description = Description + "line " + lineNumber + " ";					
				}
			}
			if( linePosition != -1 )
			{
				if( Description.Length > 0 )
				{
					Description = Description + "pos " + linePosition + " ";
				}
			}
			if( additionalInfo != null )
			{
				Description = Description + "(" + additionalInfo + ")";
			}
		}
		
		public override string ToString()
		{
			return Description;
		}

		protected string Description;
		
		private ErrorLocation()
		{
		}

		/// <summary>
		/// primary xml element
		/// </summary>
		private string elementName;		

		private int lineNumber;

		private int linePosition;

		/// <summary>
		/// the attribute, if the location is an attribute
		/// </summary>
		private string attributeName;

		/// <summary>
		/// additional information, i.e. property name
		/// </summary>
		private string additionalInfo;
	}
}
