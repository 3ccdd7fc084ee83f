/*
 * Provides static guard methods that the engine's public calls run before doing work. Each returns
 * quietly on acceptable input and otherwise throws an argument, disposed-object or
 * invalid-operation exception. Path and URI checks defer to Utils after a null test. Output-format
 * edition checks decode the license edition's features and ask the engine whether a per-format
 * feature number is enabled.
 */
using System;

namespace Dalronia.Publisher
{
	/// <summary>
	/// Implements general purpose checks.
	/// </summary>
	internal static class ArgumentValidator
	{
		public static void ValidateStage( string stage )
		{
			if( stage == null )
				throw new ArgumentException( "stage" );
			if( stage.Length == 0 )
				throw new ArgumentException( "Empty stage string", "stage" );
		}

		public static void ValidateWeight( double weight )
		{
			// Written as negated comparisons so that NaN, which fails both, is rejected. Both
			// bounds are inclusive: 0.0 and 1.0 pass, 1.0001 throws.
			if( !( weight >= 0.0 ) || !( weight <= 1.0 ) )
				throw new ArgumentOutOfRangeException( "weight", (object) weight, "Invalid weight - must be number between 0.0 and 1.0." );
		}

		public static void ValidateLog( ConversionLog log )
		{
			if( log == null )
				throw new ArgumentNullException( "log" );
		}

		public static void ValidateXmlReader( System.Xml.XmlReader xmlReader )
		{
			if( xmlReader == null )
				throw new ArgumentNullException( "xml" );
		}

		public static void ValidateConfig( PublisherConfigurationSection config )
		{
			if( config == null )
				throw new ArgumentNullException( "config" );
		}

		public static void ValidateSource( ApSource source )
		{
			if( source == null )
				throw new ArgumentNullException( "source" );
			// ApSource's Dispose sets this flag, so a closed source is refused even though the
			// reference is non-null.
			if( source.disposed )
				throw new ObjectDisposedException( "source", "APSource instance is disposed." );
		}

		public static void ValidateStream( System.IO.Stream stream )
		{
			if( stream == null )
				throw new System.ArgumentNullException( "stream" );
		}

		public static void ValidateBaseUri( string baseURI )
		{
			if( baseURI == null )
				throw new ArgumentNullException( "baseURI" );
			// The null test comes first, so Utils.IsValidUri only ever receives a non-null string.
			if( !Utils.IsValidUri( baseURI ) )
				throw new ArgumentException( "Specified uri is not valid path or URI.", "baseURI" );
		}

		public static void ValidateUri( string uri )
		{
			if( uri == null )
				throw new ArgumentNullException( "uri" );
			if( !Utils.IsValidUri( uri ) )
				throw new ArgumentException( "Specified uri is not valid path or URI.", "uri" );
		}

		public static void ValidatePath( string path )
		{
			if( path == null )
				throw new System.ArgumentNullException( "path" );
			if( !Utils.IsValidPath( path ) )
				throw new System.ArgumentException( "Specified path is not valid.", "path" );
		}

		public static void ValidateOutputFormat( LegacyFormat format )
		{
			// Accepts only the listed members, Default included. Any other value, such as an
			// integer cast to LegacyFormat, throws.
			switch( format )
			{
				case LegacyFormat.XML:
				case LegacyFormat.HTML:
				case LegacyFormat.SVG:
				case LegacyFormat.XSLFO:
				case LegacyFormat.RTF:
				case LegacyFormat.ODT:
				case LegacyFormat.XLSX:
				case LegacyFormat.XHTML:
				case LegacyFormat.MHT:
				case LegacyFormat.Default:
					break;
				default:
					throw new System.ArgumentException( "Format is invalid.", "format" );
			}
		}

		public static void ValidateFormatValue( OutputFormat format )
		{
			// Only the value -1 is refused, and it is refused with InvalidOperationException
			// rather than an argument exception.
			if( format == (OutputFormat) ( -1 ) )
				throw new System.InvalidOperationException();
		}

		public static void ValidateFormatEdition( OutputFormat format, APEngine engine )
		{
			// Each format family maps to one feature number: PDF 5, the GDI+ image formats 10,
			// both XPS variants 7, TIFF 8, SVG 13, ALT 14. For example, TIFF checks feature 8 and
			// throws naming "format" when it is off. Formats not listed here are rejected as
			// invalid, and engine is assumed non-null.
			switch( format )
			{
				case OutputFormat.PDF:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 5 ) )
						throw new ArgumentException( "PDF output is not available for the current product edition.", "format" );
					break;
				case OutputFormat.GIF:
				case OutputFormat.EMF:
				case OutputFormat.JPEG:
				case OutputFormat.BMP:
				case OutputFormat.PNG:
				case OutputFormat.EMFPLUS:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 10 ) )
						throw new ArgumentException( "GDI+ output is not available for the current product edition.", "format" );
					break;
				case OutputFormat.XPS:
				case OutputFormat.MAPPEDXPS:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 7 ) )
						throw new ArgumentException( "XPS output is not available for the current product edition.", "format" );
					break;
				case OutputFormat.TIFF:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 8 ) )
						throw new ArgumentException( "TIFF output is not available for the current product edition.", "format" );
					break;
				case OutputFormat.SVG:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 13 ) )
						throw new ArgumentException( "SVG output is not available for the current product edition.", "format" );
					break;
				case OutputFormat.ALT:
					if( !engine.IsEditionFeatureEnabled( Licensing2.DecodeFeatures( engine.licenseManager.Edition ), 14 ) )
						throw new ArgumentException( "ALT output is not available for the current product edition.", "format" );
					break;
				default:
					throw new ArgumentException( "Format is invalid.", "format" );
			}
		}
	}
}
