using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Dalronia.Xml
{
	/// <summary>
	/// XmlDocumentDetector recognizes the kind of an xml document by its first element
	/// </summary>
	internal class XmlDocumentDetector
	{
		/// <summary>
		/// Finds first element of the given file. If it is root element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="pathToFile">string containing the path to xml file</param>
		public static bool IsRootDocument( string pathToFile )
		{
			// A null path gives false instead of throwing; a missing or malformed file still
			// throws, since this overload has no catch.
			if( pathToFile != null )
			{
				XmlReader xmlReader = new XmlTextReader( pathToFile );
				bool result = HasRootElementNamed( xmlReader, "root" );
				xmlReader.Close();
				xmlReader = null;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Finds first element of the given stream. If it is root element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="XML">Stream containing the xml</param>
		public static bool IsRootDocument( Stream XML )
		{
			// A stream that cannot seek gives false without being read, because it could not be
			// rewound for the caller.
			if( XML.CanSeek )
			{
				XmlReader xmlReader = new XmlTextReader( XML );
				bool result = HasRootElementNamed( xmlReader, "root" );
				// The reader is not closed here, since closing it would close the caller's stream;
				// instead the position is reset to 0 so the stream can be read again.
				xmlReader = null;
				XML.Position = 0;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Finds first element of the given file. If it is svg element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="pathToFile">string containing the path to xml file</param>
		public static bool IsSvgDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
				XmlReader xmlReader = new XmlTextReader( pathToFile );
				bool result = HasRootElementNamed( xmlReader, "svg" );
				xmlReader.Close();
				xmlReader = null;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Finds first element of the given stream. If it is svg element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="XML">Stream containing the xml</param>
		public static bool IsSvgDocument( Stream XML )
		{
			if( XML.CanSeek )
			{
				XmlReader xmlReader = new XmlTextReader( XML );
				bool result = HasRootElementNamed( xmlReader, "svg" );
				xmlReader = null;
				XML.Position = 0;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Web addresses are treated as html. Otherwise finds first element of the given file.
		/// If it is html element - returns true, otherwise returns false.
		/// </summary>
		/// <param name="pathToFile">string containing the path to xml file</param>
		public static bool IsHtmlDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
                // avoid crash of the application
                // first of all analize as html
                for ( ; pathToFile.StartsWith( " " ); pathToFile = pathToFile.Substring( 1 ) )
                {
                }

                // Any path that starts with "http", in any case, and contains a colon after the
                // first character counts as HTML without being opened.
                if ( pathToFile.ToLower().StartsWith( "http") && pathToFile.IndexOf( ":" ) > 0 )
                    return true;

                if (pathToFile.ToLower().StartsWith("www."))
                    return true;
                
                

				// Read or parse errors are swallowed, so an unreadable file gives false.
				try
				{
					XmlReader xmlReader = new XmlTextReader(pathToFile);
					bool result = HasRootElementNamed(xmlReader, "html");
					xmlReader.Close();
					xmlReader = null;
				return result;
			}
			catch
			{
			}
			}
			return false;
		}

		/// <summary>
		/// Finds first element of the given stream. If it is html element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="XML">Stream containing the xml</param>
		public static bool IsHtmlDocument( Stream XML )
		{
			if( XML.CanSeek )
			{
				XmlReader xmlReader = new XmlTextReader( XML );
				bool result = HasRootElementNamed( xmlReader, "html" );
				xmlReader = null;
				XML.Position = 0;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Finds first element of the given file. If it is wordDocument element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="pathToFile">string containing the path to xml file</param>
		public static bool IsWordDocument( string pathToFile )
		{
			if( pathToFile != null )
			{
				// Any exception while opening or parsing the file gives false.
				try
				{
					XmlReader xmlReader = new XmlTextReader( pathToFile );
					bool result = HasRootElementNamed( xmlReader, "wordDocument" );
					xmlReader.Close();
					xmlReader = null;
					return result;
				}
				catch
				{
				}
			}
			
			return false;
		}

		/// <summary>
		/// Finds first element of the given stream. If it is wordDocument element - returns true,
		/// otherwise returns false.
		/// </summary>
		/// <param name="XML">Stream containing the xml</param>
		public static bool IsWordDocument( Stream XML )
		{
			if( XML.CanSeek )
			{
				XmlReader xmlReader = new XmlTextReader( XML );
				bool result = HasRootElementNamed( xmlReader, "wordDocument" );
				xmlReader = null;
				XML.Position = 0;

				return result;
			}
			return false;
		}

		/// <summary>
		/// Finds first element in the XmlReader
		/// </summary>
		/// <param name="XmlReader">XmlReader containing the xml</param>
		/// <param name="elementName">name of the element to find</param>
		protected static bool HasRootElementNamed( XmlReader XmlReader, string elementName )
		{
			// Validation is turned off and the resolver is set to null, so no DTD or external
			// resource is fetched while looking for the first element.
			XmlValidatingReader xmlValidatingReader = new XmlValidatingReader( XmlReader );
			xmlValidatingReader.ValidationType = ValidationType.None;
			xmlValidatingReader.XmlResolver = null;

			// MoveToContent skips the declaration, comments and whitespace. The loop below covers
			// any case where it does not stop on an element.
			xmlValidatingReader.MoveToContent();

			if( XmlNodeType.Element != xmlValidatingReader.NodeType )
			{
				while( xmlValidatingReader.Read() )
				{
					if( XmlNodeType.Element == xmlValidatingReader.NodeType )
						break;
				}
			}

			// Only the local name is compared, ignoring case, so a prefix or namespace does not
			// matter; "w:wordDocument" and "SVG" both match. If no element is found, the name is
			// empty and the result is false.
			return xmlValidatingReader.LocalName.ToLower().Equals( elementName.ToLower() );
		}
	}
}
