/*
 * Decides whether an XML document, given as a file path or a seekable stream, has a root element
 * with a given local name: root, svg, html or wordDocument. Each public method hands a new
 * XmlTextReader to HasRootName, which finds the first element and compares names ignoring case.
 * Path overloads close their reader; stream overloads rewind the stream instead.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;

namespace Dalronia.Xml
{
	/// <summary>
	/// Detects the document type by its root element.
	/// </summary>
	internal class DocumentTypeDetector
	{
		public static bool IsRootElement( string pathToFile )
		{
			if( pathToFile != null )
			{
				// A null path gives false; a missing file or malformed XML throws, as this
				// overload has no catch.
				XmlReader reader = new XmlTextReader( pathToFile );
				bool result = HasRootName( reader, "root" );
        
        reader.Close();
        reader = null;

        return result;				
			}
			return false;
		}
        
		public static bool IsRootElement( Stream XML )
		{
		  // A stream that cannot seek is rejected unread, since it must be rewound afterwards; a
		  // null stream is not checked.
		  if( XML.CanSeek )
		  {
				XmlReader reader = new XmlTextReader( XML );
				bool result = HasRootName( reader, "root" );

        // The reader is not closed, as that would close the caller's stream too; the rewind goes
        // to position 0, not to where the stream stood before the call.
        reader = null;
        XML.Position = 0;

	      return result;	
      }
      
      return false;      
    }    

		public static bool IsSvgDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
				XmlReader reader = new XmlTextReader( pathToFile );
				bool result = HasRootName( reader, "svg" );
        
        reader.Close();
        reader = null;

        return result;				
			}
			return false;
		}
        
		public static bool IsSvgDocument( Stream XML )
		{
		  if( XML.CanSeek )
		  {
				XmlReader reader = new XmlTextReader( XML );
				bool result = HasRootName( reader, "svg" );

        reader = null;
        XML.Position = 0;

	      return result;	
      }
      
      return false;      
    }    

		public static bool IsHtmlDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
			  for( ; pathToFile.StartsWith( " " ) ; )
			  {
			    pathToFile = pathToFile.Substring( 1 );
			  }
			  
			  if( pathToFile.ToLower().StartsWith( "http" ) && pathToFile.IndexOf( ":" ) > 0 )
			  {
			    return true;
			  }
			  
			  if( pathToFile.ToLower().StartsWith( "www." ) )
			  {
			    return true;
			  }			  
				// Open or parse failures are swallowed and reported as false.
				try
				{
				  XmlReader reader = new XmlTextReader( pathToFile );
				  bool result = HasRootName( reader, "html" );

          reader.Close();
          reader = null;

          return result;				
				}
				catch
				{
				}
			}
			
			return false;
		}
        
		public static bool IsHtmlDocument( Stream XML )
		{
		  if( XML.CanSeek )
		  {
				XmlReader reader = new XmlTextReader( XML );
				bool result = HasRootName( reader, "html" );
				reader = null;
        XML.Position = 0;

	      return result;	
      }
      
      return false;      
    }    

		public static bool IsWordDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
				try
				{
				  XmlReader reader = new XmlTextReader( pathToFile );
				  bool result = HasRootName( reader, "wordDocument" );
        
          reader.Close();
          reader = null;

          return result;				
				}
				catch
				{
				}
			}
			return false;
		}
        
		public static bool IsWordDocument( Stream XML )
		{
		  if( XML.CanSeek )
		  {
				XmlReader reader = new XmlTextReader( XML );
				bool result = HasRootName( reader, "wordDocument" );

        reader = null;
        XML.Position = 0;

	      return result;	
      }
      
      return false;      
    }    

		protected static bool HasRootName( XmlReader reader, string rootName )
		{
			// Without resolvers, external DTDs and entities are not fetched while seeking the
			// root.
			if( reader is XmlTextReader )
			{
				((XmlTextReader) reader).XmlResolver = null;
			}

			XmlValidatingReader validatingReader = new XmlValidatingReader( reader );

			validatingReader.ValidationType = ValidationType.None;
			validatingReader.XmlResolver = null;
			
			validatingReader.MoveToContent();
			
			if( XmlNodeType.Element != validatingReader.NodeType )
			{
				// Reached only if MoveToContent stopped on something other than an element; reads
				// on to the first element.
				while( validatingReader.Read() )
				{
					if( XmlNodeType.Element == validatingReader.NodeType )
					{
						break;
					}
				}
			}			
			// LocalName drops the prefix, so <w:wordDocument> matches wordDocument and <SVG>
			// matches svg.
			return ( validatingReader.LocalName.ToLower().Equals( rootName.ToLower() ) );
		}
	}
}
