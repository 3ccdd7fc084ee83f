/*
 * Recognises Word 2007 flat XML packages and loads them through the same flatten, convert and
 * render pipeline as the zip format. Unlike the zip format, it buffers the source stream while
 * flattening and does not set a source name.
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
	/// driver for words "2007 XML" format
	/// </summary>
	internal class Word2007XmlFormat : IDocumentFormat
  {

    private Hashtable mimeTypes = new Hashtable();
    private String[] extensions = { ".xml" };


    public Word2007XmlFormat() {
      
    }



    public string Name {
      get {
        return "Word2007Xml";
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

      // Only XML sources are examined; unknown and other kinds are refused.
      switch (kind) {
        case SourceKind.Xml:

        try {
          // Reading just the root element, with DTDs blocked, is enough to decide. The xmlPackage
          // namespace or a root named package is accepted, and any read error counts as not
          // readable.
          source.ReadRootElement(new DtdBlockingResolver(), new System.Security.Policy.Evidence(), new ProgressTracker());
          if ("http://schemas.microsoft.com/office/2006/xmlPackage".Equals(
            source.NamespaceURI) || "package".Equals(source.LocalName)) {
              return true;
          }
        } catch {
          return false;
        }

        // An XML root that fails both tests falls through to false.
        break;

        case SourceKind.Unknown:

          return false;

        default:

          return false;
      }

      return false;
    }



    public bool SupportsStreaming {
      get { return true; }
    }


    public IDocumentNode Load2 (
      Source  source, 
      DocumentContext      context, 
      ProgressTracker         progress,
      ConfigNode config,
      PageOutput  output
    ) {

      WordBootstrap.Init();

      object word = config.GetChild("word");
      // options is null when the word child is not a WordOptions, and it is passed on to the
      // converter unchanged.
      WordOptions options = word as WordOptions;

      System.IO.Stream flattened = new System.IO.MemoryStream();
      XmlPackageFlattener flattener = new XmlPackageFlattener();
      flattener.LoadBufferedStream(source.OpenStream(progress), ref flattened);

      WordMLConverter converter = new WordMLConverter();
      System.IO.Stream converted = converter.ConvertToStream(flattened, options, progress);
      // Rewound before wrapping so rendering starts at the beginning of the converted XML.
      converted.Position = 0;


      Source convertedSource = new Source.StreamSource(converted, true, source, null);

      return new FoDocumentRenderer(convertedSource, context, output);
    }



    public bool SupportsPreview {
      get { return false; }
    }


    public Dalronia.Drawing.Document.Image CreateThumbnail(Source thumbnailSource, DocumentContext context) {
      // This format has no thumbnail support, so the call always throws.
      throw new System.NotSupportedException();
    }

    public System.Collections.IDictionary Metadata {
      get {
        return null;
      }
    }

  }
}
