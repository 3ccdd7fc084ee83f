/*
 * Recognises Word 2007 zip packages by MIME type or file extension and loads them into a
 * renderable document. Load2 flattens the package into one XML stream with XmlPackageFlattener and
 * converts that stream with WordMLConverter, using the word options from the configuration. It
 * then rewinds the result and hands it to FoDocumentRenderer, wrapped as a stream source.
 */
using System;
using System.Collections;

using Dalronia.Xml.FO;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Core;

namespace Dalronia.WordML {
	/// <summary>
	/// driver for words "2007 Zip" format
	/// </summary>
	internal class Word2007DocXFormat : IDocumentFormat
  {

    /// <summary>
    /// Used as a set: only the keys matter.
    /// </summary>
    private Hashtable mimeTypes = new Hashtable();
    private String[] extensions = { ".docx" };


    public Word2007DocXFormat() {
      mimeTypes[ "application/vnd.openxmlformats-officedocument.wordprocessingml.document" ] = true;
    }



    public string Name {
      get {
        return "Word2007DocX";
      }
    }

    public String[] Extensions 
    {
      get {
        return extensions;
      }
    }


    public void Configure( 
      ConfigNode config, 
      bool enabled, 
      string name 
    ) {

    }



    public bool CanRead(
        Source source, 
        SourceKind kind,
        ProgressTracker progress
    )
	  {
      // Only sources of unknown kind are checked; XML and every other kind are refused.
      switch (kind) {
      case SourceKind.Unknown:
        {
          String mimeType = source.MimeType;
          if (mimeType != null) {

            if (mimeTypes.ContainsKey(mimeType)) {
              return true;
            } else {
              // Besides an exact match, a MIME type that starts with a known one is accepted, such
              // as the docx type followed by parameters.
              foreach (string mime in mimeTypes.Keys) {
                if (mimeType.StartsWith(mime)) {
                  return true;
                }
              }
            }
          }


          // When no MIME type matches, file sources are accepted by a case-insensitive extension
          // match, so REPORT.DOCX counts.
          if (source is Source.FileSource) {

            String fileExtension = new System.IO.FileInfo((source as Source.FileSource).FileName).Extension;

            foreach (string extension in extensions) {
              if (extension.ToLower().Equals(fileExtension.ToLower())) {
                return true;
              }
            }
          }

          return false;
        }

      default:

        return false;


      case SourceKind.Xml:
        return false;
      }
    }



    public bool SupportsStreaming {
      get { return true; }
    }


    public IDocumentNode Load2 (
      Source   source, 
      DocumentContext    context, 
      ProgressTracker    progress,
      ConfigNode    config,
      PageOutput    output
    ) {

      WordBootstrap.Init();


      object word = config.GetChild("word");
      // The config must have a word child that is a WordOptions; otherwise options is null and the
      // next line throws.
      WordOptions options = word as WordOptions;
      // The source name is the last URI segment, so a URI ending in /docs/report.docx gives
      // report.docx.
      options.sourceName = source.Uri.Segments[ source.Uri.Segments.Length - 1 ];

      System.IO.Stream flattened = new System.IO.MemoryStream();
      XmlPackageFlattener flattener = new XmlPackageFlattener();
      flattener.LoadStream( source.OpenStream( progress ), ref flattened );


      WordMLConverter converter = new WordMLConverter();
      System.IO.Stream converted = converter.ConvertToStream( flattened, options, progress );
      // Rewound so the renderer reads the converted XML from the start.
      converted.Position = 0;


      Source convertedSource = new Source.StreamSource(converted, true, source, null);


      return new FoDocumentRenderer(convertedSource, context, output);
    }


    public bool SupportsPreview {
      get { return false; }
    }


    /// <summary>
    /// Thumbnails are not supported for this format, so the call always throws.
    /// </summary>
    public Dalronia.Drawing.Document.Image CreateThumbnail(Source thumbnailSource, DocumentContext context) {
      throw new System.NotSupportedException();
    }

    public System.Collections.IDictionary Metadata {
      get {
        return null;
      }
    }
  }
}
