/*
 * Handles compressed metafile images identified by the MIME types image/wmz and image/emz. A
 * thumbnail is made by gzip-decompressing the source stream into memory and wrapping the result as
 * a StreamImage. Loading as a document returns null, and the handler declares no file extensions.
 * CanRead accepts unknown sources by MIME type, rejects XML and accepts every other source kind.
 */
using ConversionDocument = Dalronia.Drawing.Document.DocumentContext;
using IRenderedDocument = Dalronia.Drawing.Document.IDocumentNode;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Document.Rendering.Images;
using System.IO;
using Dalronia.Core.Modes.Zip;
namespace Dalronia.Drawing.Document.Faces
{
	internal class MetafileImageLoader : IDocumentFormat
	{
    /// <summary>
    /// Only the keys are read; the true values serve as set membership.
    /// </summary>
    private System.Collections.Hashtable mimeTypes;
    public MetafileImageLoader()
		{
			mimeTypes = new System.Collections.Hashtable();
			mimeTypes["image/wmz"] = true;
			mimeTypes["image/emz"] = true;
		}

    /// <summary>
    /// Copies the whole decompressed content into a MemoryStream in 2048-byte reads and rewinds it
    /// to position 0, so the consumer reads from the start.
    /// </summary>
    private Stream Decompress(Stream input)
    {
      Stream zin = new GZipDecompressStream(input);
      Stream ostr = new MemoryStream();
      int size = 2048;
      byte[] buf = new byte[2048];
      while (true)
      {
        size = zin.Read(buf, 0, size);
        if (size <= 0)
          break;
        ostr.Write(buf, 0, size);
      }

      ostr.Position = 0;
      return ostr;
    }

    #region public part
    #region IPlugin Members

		public string Name
		{
			get
			{
				return "ZImage";
			}
		}

		public string[] Extensions
		{
			get
			{
				return new string[0];
			}
		}

		public void Configure(ConfigNode config, bool enabled, string basePath)
		{
		}

		#endregion

		#region ISourceHandler Members
    /// <summary>
    /// For Unknown sources, a MIME type matches either exactly or by prefix; for example,
    /// "image/emz; x=1" starts with "image/emz". A null MIME type is rejected.
    /// </summary>
    public bool CanRead(Source source, SourceKind kind, ProgressTracker progress)
		{
			bool b = false;
			switch (kind)
			{
				case SourceKind.Unknown:
					{
						string mime = source.MimeType;
						if (mime != null)
						{
							if (mimeTypes.ContainsKey(mime)) 
								b = true;
					  		if (!b)
							{
								foreach(string s in mimeTypes.Keys)
								{
									if (mime.StartsWith(s))    
										b=true;
								}
							}
						}
					}
					break;
				case SourceKind.Xml:
					break;
				default:
					b = true;
					break;
			}

			return b;
		}

		public bool SupportsStreaming
		{
			get
			{
				return false;
			}
		}

    public IRenderedDocument Load2(Source source, ConversionDocument document, ProgressTracker progress, ConfigNode config, PageOutput output)
		{
			return null;
    }
    #endregion

		#region IImageHandler Members

		public bool SupportsPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Any failure while reading or decompressing yields null rather than an exception.
		/// </summary>
		public Image CreateThumbnail(Source source, 
                                      ConversionDocument document)
		{
      try
      {
        Stream str = Decompress(source.GetStream(document.Tracker));
        return new StreamImage(document, new Source.StreamSource(str, true, source, null));
      }
      catch
      {
        return null;
      }
		}

    public System.Collections.IDictionary Metadata
		{
			get
			{
				return null;
			}
		}

		#endregion
    #endregion
  }
}
