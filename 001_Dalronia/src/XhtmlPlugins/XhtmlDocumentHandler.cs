/*
 * Plugs HTML and XHTML input into the document loader. CanRead accepts a source of unknown kind
 * whose MIME type begins with text/html or whose URI path ends in .xhtml, .html or .htm. Load2
 * converts the whole input to an FO stream in memory and hands it to FoDocumentRenderer.
 * Thumbnails, previews and metadata are not provided.
 */
using System;
using Dalronia.Core;
using Dalronia.HtmlToFo;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Xml.FO.Core.PageMasters;

namespace XhtmlPlugins
{
	using System.Collections;
	using System.IO;
	using System.Text;

    internal class XhtmlDocumentHandler : IDocumentFormat
    {
        private Hashtable/*>bool<*/ mimeTypes;

        private String[] extensions = new String[] { ".xhtml", ".html", ".htm" };

        public XhtmlDocumentHandler()
        {
            mimeTypes = new Hashtable();

			// Only the keys are read by CanRead. Through its prefix match, a value such as
			// "text/html; charset=utf-8" is accepted as well.
			mimeTypes["text/html"] = true;
        }

		public string Name
		{
			get { return "XHTML"; }
		}
		
		public String[] Extensions
		{
			get { return this.extensions; }
		}
		
		public void Configure(Dalronia.Core.ConfigNode config, bool reset, string section)
		{
		}
		
		public bool CanRead(Dalronia.Core.Source s, SourceKind kind, Dalronia.Core.ProgressTracker tracker)
		{
            // Bypass this source if our input type is incompatible
            switch (kind)
            {
              // Any other source kind is refused outright, even if its MIME type or extension
              // would match.
              case SourceKind.Unknown :
                {
                    String mimeType = s.MimeType;
					
				    if (mimeType != null)
				    {
                        // See if the mime-type is in the list
                        if (this.mimeTypes.ContainsKey(mimeType)) return true;

                        // Try harder!  See if the mimeType starts with one
                        // of the ones in our list. 
						
                        foreach (String listedType in this.mimeTypes.Keys)
                            if (mimeType.StartsWith(listedType)) return true;
					}

                    // File extensions are checked only when the source has a URI of its own; the
                    // comparison ignores case.
                    if (s.Uri != null)
                    {
                        foreach (String extension in this.extensions)
                        if (s.Uri.AbsolutePath.ToLower().EndsWith(extension.ToLower())) return true;
                    }
                    
					break;
                }
              default: return false;
            }

		    return false;
		}
		
		public bool SupportsStreaming
		{
			get { return true; }
		}
		
		public IDocumentNode Load2(Source s, DocumentContext page, ProgressTracker tracker,
            ConfigNode/*!*/ config, PageOutput output)
		{
            // Init runs on every load, before the converter is created.
            XhtmlBootstrap.Init();

            XhtmlToFoConverter x = new XhtmlToFoConverter();

            Stream inputDataStream = s.GetStream(tracker);

            // The as cast yields null if the node returned for "xhtml" is not an XhtmlConfig.
            Stream xhtml =  x.Convert(inputDataStream, s.BaseUri,
                     config.GetChild("xhtml") as XhtmlConfig, tracker);

            // This Convert overload already rewinds the MemoryStream it returns. This line repeats
            // that, so the new source reads from the start.
            xhtml.Position = 0;

            Source newSource = new Source.StreamSource(xhtml, true, s, null);
                           
            return new FoDocumentRenderer(newSource, page, output);
		}
		
		public bool SupportsPreview
		{
			get { return false; }
		}
		
		public Image CreateThumbnail(Source source, DocumentContext s)
		{
			return null;
		}
		
        public IDictionary Metadata
        {
            get { return null; }
        }
    }
}
