/*
 * Describes the XSL-FO format to the document framework. It decides whether a source is an FO
 * document from its MIME type, its file extension or the prefix and namespace of its root element,
 * and Load2 hands the source to FoDocumentRenderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Formatting
{
	/// <summary>
	/// Провайдер для работы с FO-документами
	/// </summary>
    internal class FoDocumentType : Dalronia.Drawing.Document.Faces.IDocumentFormat
	{
		/// <summary>
		/// Keyed by MIME type. Only the presence of a key is used; the values are never read.
		/// </summary>
		private Hashtable excontsToUse;
		private string[] _exts = new string[]{".fo"};
		public FoDocumentType()
		{
			excontsToUse = new Hashtable();
			excontsToUse["xml/fo"] = true;
			excontsToUse["text/xml+fo"] = true;
			excontsToUse["xml/xsl-fo"] = true;
		}

		public string Name
		{
			get {return "XSL-FO";}
		}

		public string[] Extensions
		{
			get{return _exts;}
		}

		public void Configure(Dalronia.Core.ConfigNode config, bool enabled, string parameter)
		{
		}

		public bool CanRead(Dalronia.Core.Source source, Dalronia.Drawing.Document.Faces.SourceKind approach, Dalronia.Core.ProgressTracker progress)
		{
			switch(approach)
			{
				// Checks an exact MIME match first, then a prefix match. For example, "xml/fo;
				// charset=utf-8" starts with "xml/fo". After that it tries the file extension.
				case Dalronia.Drawing.Document.Faces.SourceKind.Unknown :
					string mimeType = source.MimeType;
					if (mimeType != null) 
					{
						if (excontsToUse.ContainsKey(mimeType))
						{
							return true;
						}
						foreach (string ct in excontsToUse.Keys) 
						{
							if (mimeType.StartsWith(ct)) 
							{
								return true;
							}
						}
					}
					if (source is Dalronia.Core.Source.FileSource)
					{
                        string ext = new FileInfo((source as Dalronia.Core.Source.FileSource).FileName).Extension;
						foreach (string ex in _exts) 
						{
							// The comparison ignores case, so "Report.FO" matches ".fo".
							if (ex.ToLower().Equals(ext.ToLower())) 
							{
								return true;
							}
						}
					}
				break;

				case Dalronia.Drawing.Document.Faces.SourceKind.Xml :
						try 
						{
							// Reads only the header, using a DTD-blocking resolver and a fresh
							// progress tracker, so header warnings never reach the caller's
							// tracker. Any exception makes the answer false.
							source.ReadHeader(new Dalronia.Core.DtdBlockingResolver(),new System.Security.Policy.Evidence(),new Dalronia.Core.ProgressTracker());
							// Either the "fo" prefix or the XSL-FO namespace URI alone is enough.
							if ("fo".Equals(source.Prefix) || "http://www.w3.org/1999/XSL/Format".Equals(source.NamespaceURI)) 
							{
								return true;
							}
						} 
						catch 
						{
							return false;
						}
						return false;
			}
			return false;

		}

		public bool SupportsStreaming
		{
			get{return true;}
		}

        public Dalronia.Drawing.Document.IDocumentNode Load2(Dalronia.Core.Source source, Dalronia.Drawing.Document.DocumentContext docParams, Dalronia.Core.ProgressTracker progress, Dalronia.Core.ConfigNode config, Dalronia.Drawing.Document.Faces.PageOutput output)
		{
            // Nothing is parsed here. The progress and config arguments are unused, and the
            // renderer receives the source, document context and page output.
            return new Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer(source, docParams, output);
		}

		public bool SupportsPreview
		{
			get{return false;}
		}

		public Dalronia.Drawing.Document.Image CreateThumbnail(Dalronia.Core.Source source, Dalronia.Drawing.Document.DocumentContext context)
		{
			return null;
		}

		public IDictionary Metadata
		{
			get{return null;}
		}
	}
}
