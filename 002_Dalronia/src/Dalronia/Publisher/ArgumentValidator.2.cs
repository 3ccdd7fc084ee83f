/*
 * Guard helpers that throw at once on bad arguments, each covering one kind of input: null
 * references, empty stage strings, weights outside 0 to 1, paths and URIs rejected by Utils,
 * unknown source kinds, and output formats the current edition does not enable. They return
 * nothing and change no state, so a call either passes silently or throws.
 */
using System;
using System.IO;
using System.Xml;

namespace Dalronia.Publisher {
  using Logger = Dalronia.Publisher.Context;
  internal static class ArgumentValidator {
    public static void ValidateStage(String stage) {
      // Null and empty stage strings both raise ArgumentException rather than
      // ArgumentNullException, so a caller catching that one type sees both cases.
      if(stage == null) throw new ArgumentException("stage");

      if(stage.Length == 0) {
        throw new ArgumentException("Empty stage string", "stage");
      }
    }

    public static void ValidateWeight(double weight) {
      // Because the comparisons are negated, NaN is rejected too, since every comparison with NaN
      // is false. The bounds are inclusive: 0.0 and 1.0 pass and 1.01 throws.
      if(!(weight >= 0.0) || !(weight <= 1.0)) {
        throw new ArgumentOutOfRangeException("weight", weight, "Invalid weight - must be number between 0.0 and 1.0.");
      }
    }

    public static void ValidateLog(Logger log) {
      if(log == null) {
        throw new ArgumentNullException("log");
      }
    }

    public static void ValidateXmlReader(XmlReader xml) {
      if(xml == null) {
        throw new ArgumentNullException("xml");
      }
    }

    public static void ValidateConfig(PublisherSection config) {
      if(config == null) {
        throw new ArgumentNullException("config");
      }
    }

    public static void ValidateSource(Document2 source) {
      if(source == null) {
        throw new ArgumentNullException("source");
      }

      // The null check has to come first, because reading the disposed field on a null source
      // would throw NullReferenceException instead of the intended exception.
      if(source.disposed) {
        throw new ObjectDisposedException("source", "APSource instance is disposed.");
      }
    }

    public static void ValidateStream(Stream stream) {
      if(stream == null) {
        throw new ArgumentNullException("stream");
      }
    }

    public static void ValidateBaseUri(String baseUri) {
      if(baseUri == null) {
        throw new ArgumentNullException("baseURI");
      }

      // Whether a string is valid is decided only by Utils.IsValidUri; here the reported parameter
      // name is "baseURI".
      if(!Utils.IsValidUri(baseUri)) {
        throw new ArgumentException("Specified uri is not valid path or URI.", "baseURI");
      }
    }

    public static void ValidateUri(String uri) {
      if(uri == null) {
        throw new ArgumentNullException("uri");
      }

      if(!Utils.IsValidUri(uri)) {
        throw new ArgumentException("Specified uri is not valid path or URI.", "uri");
      }
    }

    public static void ValidatePath(String path) {
      if(path == null) {
        throw new ArgumentNullException("path");
      }

      if(!Utils.IsValidFilePath(path)) {
        throw new ArgumentException("Specified path is not valid.", "path");
      }
    }

    public static void ValidateFormatCode(TransformSourceKind format) {
      // Only these nine kinds pass. Any other value, including an integer cast to the enum,
      // throws.
      switch(format) {
        case TransformSourceKind.XslFo:
        case TransformSourceKind.Xml:
        case TransformSourceKind.Svg:
        case TransformSourceKind.Html:
        case TransformSourceKind.Xhtml:
        case TransformSourceKind.Mhtml:
        case TransformSourceKind.Rtf:
        case TransformSourceKind.Text:
        case TransformSourceKind.Wml:
          break;
        default:
          throw new ArgumentException("Format is invalid.", "format");
      }
    }

    public static void ValidateFormatValue(OutputFormatFlag format) {
      // Only the value -1 is rejected, with an InvalidOperationException that carries no message;
      // every other value passes, whether it is defined or not.
      if(format == (OutputFormatFlag)(-1)) {
        throw new InvalidOperationException();
      }
    }

    public static void ValidateFormatEdition(OutputFormatFlag format, APEngine engine) {
      // engine must not be null for any listed format. Each format family has its own feature
      // number, which is checked against the features that EditionChecker.GetFeatures derives from
      // the license key: Pdf uses 5, Xps and OpenXps use 7, Tiff uses 8, Svg uses 13 and Alt uses
      // 14.
      switch(format) {
        case OutputFormatFlag.Pdf:
          if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 5)) {
            throw new ArgumentException("PDF output is not available for the current product edition.", "format");
          }
          break;

        // The five raster formats share feature 10, so they are all enabled or all refused
        // together.
        case OutputFormatFlag.Gdi:
        case OutputFormatFlag.Png:
        case OutputFormatFlag.Bmp:
        case OutputFormatFlag.Jpeg:
        case OutputFormatFlag.Gif:
          if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 10)) {
            throw new ArgumentException("GDI+ output is not available for the current product edition.", "format");
          }
          break;

        case OutputFormatFlag.Xps:
        case OutputFormatFlag.OpenXps:
          if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 7)) {
            throw new ArgumentException("XPS output is not available for the current product edition.", "format");
          }
          break;

        case OutputFormatFlag.Tiff:
          if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 8)) {
            throw new ArgumentException("TIFF output is not available for the current product edition.", "format");
          }
          break;
			
				case OutputFormatFlag.Svg:
					if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 13)) {
						throw new ArgumentException("SVG output is not available for the current product edition.", "format");
					}
					break;

				case OutputFormatFlag.Alt:
					if(!engine.IsFeatureEnabled(EditionChecker.GetFeatures(engine.License.Key), 14)) {
						throw new ArgumentException("ALT output is not available for the current product edition.", "format");
					}
					break;


        // A format with no case above throws the same ArgumentException type as a failed edition
        // check; callers can tell the two apart only by the message.
        default:
          throw new ArgumentException("Format is invalid.", "format");
      }
    }
  }
}
