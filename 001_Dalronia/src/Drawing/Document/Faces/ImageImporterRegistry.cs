/*
 * Keeps a process-wide ordered list of document formats and uses it to turn a source into an image
 * or a document node, and to describe the streaming formats for file dialogs. Import first checks
 * that the source opens, then walks the formats in stages. Preview formats are tried first,
 * checked by source kind Unknown, Xml and Stream and finally without any check. Next, non-preview
 * streaming formats are wrapped in a ConvertedImage, and a CrossMarkImage with a warning is the
 * last resort. Convert and its overloads hand a similar staged search to ConvertWith, which asks
 * streaming formats to load the source into a PageOutput. Within a stage formats are tried in list
 * order, and the shared Instance is built lazily with StreamImage.GdiImporter registered and can
 * be swapped by SetInstance.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.ComponentModel.Design;

using Dalronia.Drawing.Document.Rendering.Images;

namespace Dalronia.Drawing.Document.Faces
{
	internal class ImageImporterRegistry
	{
        #region Extensibility

        /// <summary>
        /// Shared registry returned by Instance; null until Instance is first read, and again after
        /// SetInstance(null).
        /// </summary>
        static private ImageImporterRegistry instance = null;

        static public ImageImporterRegistry Instance
        {
            get
            {
                // The first read builds the registry and registers StreamImage.GdiImporter, so a
                // fresh default registry holds that format before any caller adds more.
                if (instance==null) 
                {
                    instance = new ImageImporterRegistry();
                    instance.Register(new StreamImage.GdiImporter());
                }
                return instance;
            }
        }

        /// <summary>
        /// Method to add importers for the images
        /// </summary>
        /// <param name="format">The format to add</param>
        virtual public void Register(IDocumentFormat format)
        {
            // Appends to the end of the list, so a format registered later is tried after earlier
            // ones within each stage of Import and ConvertWith; adding the same object twice makes
            // it be tried twice.
            importers.Add(format);
        }

        /// <summary>
        /// Gets the collection of the registered formats
        /// </summary>
        public System.Collections.ArrayList Importers
        {
            // Returns the live list, not a copy: entries added or removed through it change what
            // every lookup, import and conversion sees.
            get { return importers; }
        }
        /// <summary>
        /// Every loop over this list casts its items to IDocumentFormat, so any other kind of
        /// object stored here makes those loops throw an InvalidCastException.
        /// </summary>
        protected System.Collections.ArrayList importers = new System.Collections.ArrayList();

        #endregion

        #region Reading images extensions

        /// <summary>
        /// Method to import an image from its source
        /// </summary>
        /// <param name="source">The source of the image</param>
        /// <param name="con">The document</param>
        /// <returns>The image</returns>
        virtual public Image Import(Dalronia.Core.Source source, DocumentContext con)
        {
            Image rs = null;

            Stream stream = null;
            try
            {
                // The opened stream only serves as a check that the source can be opened; it is
                // not handed on, and each format receives the source itself.
                stream = source.OpenStream(con.Tracker);
            }
            catch
            {
                // Any exception while opening yields a cross-mark placeholder at once, with no
                // warning recorded.
                return new CrossMarkImage(con, source);
            }
            if (stream == null)
            {
                // A null stream is reported on the resolver's warning list, unlike the later
                // warnings, which go to the tracker.
                con.Resources.Resolver.Warnings.Add(new Dalronia.Core.Warning("Cannot open image file.", "PDFP", source.Text));
                return new CrossMarkImage(con, source);
            }

            // Stage one takes a preview format whose CanRead accepts the source as
            // SourceKind.Unknown; the first non-null thumbnail ends the search, while a null
            // thumbnail lets the next format try.
            foreach (IDocumentFormat x in importers)
            {
                if (x.SupportsPreview && x.CanRead(source, SourceKind.Unknown, con.Tracker))
                {
                    if ((rs = x.CreateThumbnail(source, con)) != null)
                    {
                        break;
                    }
                }
            }
                    
            // Stages two and three repeat the search with SourceKind.Xml and then
            // SourceKind.Stream, so a format that accepts the source in more than one way may be
            // asked for a thumbnail more than once.
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    if (x.SupportsPreview && x.CanRead(source, SourceKind.Xml, con.Tracker))
                    {
                        if ((rs = x.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    if (x.SupportsPreview && x.CanRead(source, SourceKind.Stream, con.Tracker))
                    {
                        if ((rs = x.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }

            // The last preview stage skips CanRead entirely: every preview format is asked in
            // turn, and the first one that returns an image is used.
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    if (x.SupportsPreview)
                    {
                        if ((rs = x.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }

            // The config must hold a PageSetup child named "page", which is read here whether or
            // not a preview was found; a page of 595 by 842 gives converted pages the default
            // bounds (0, 0, 595, 842).
            PageSetup page = con.Config.GetChild("page") as PageSetup;
            Dalronia.Core.Rectangle2 position = new Dalronia.Core.Rectangle2(0, 0, page.Width, page.Height);
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    // The conversion stages run only if no preview came out. Non-preview streaming
                    // formats that accept the source as Unknown, then Xml, then Stream are
                    // rendered fully through ConvertedImage. A constructor that throws, for
                    // example when the format's load yields null, leaves rs null and records no
                    // warning.
                    if (!x.SupportsPreview && x.SupportsStreaming && x.CanRead(source, SourceKind.Unknown, con.Tracker))
                    {
                        try
                        {
                            // Each conversion that completes adds a tracker warning saying the
                            // document was turned into an image.
                            rs = new ConvertedImage(con, source, x, position);
                            con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
                        }
                        catch
                        {
                            rs = null;
                        }
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    if (!x.SupportsPreview && x.SupportsStreaming && x.CanRead(source, SourceKind.Xml, con.Tracker))
                    {
						try
						{
							rs = new ConvertedImage(con, source, x, position);
							con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
						}
						catch
						{
							rs = null;
						}
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat x in importers)
                {
                    if (!x.SupportsPreview && x.SupportsStreaming && x.CanRead(source, SourceKind.Stream, con.Tracker))
                    {
						try
						{
							rs = new ConvertedImage(con, source, x, position);
							con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
						}
						catch
						{
							rs = null;
						}
                    }
                }
            }

            // When no stage worked, the caller still gets an Image, a cross-mark placeholder, plus
            // a tracker warning, so this method never returns null.
            if (rs == null)
            {
                con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Cannot open image. File is incorrect or has unsupported format.", "PDFP", source.Text));
                rs = new CrossMarkImage(con, source);
            }
            
            return rs;
        }

        /// <summary>
        /// Method to import an image from its source
        /// </summary>
        /// <param name="source">The source of the image</param>
        /// <param name="con">The document</param>
        /// <param name="x">Additional formats for this image</param>
        /// <returns>The image</returns>
        virtual public Image Import(Dalronia.Core.Source source, DocumentContext con, System.Collections.ICollection x)
        {
            Image rs = null;

            System.IO.Stream stream = null;
            try
            {
                stream = source.OpenStream(con.Tracker);
            }
            catch
            {
                return new CrossMarkImage(con, source);
            }
            if (stream == null)
            {
                con.Resources.Resolver.Warnings.Add(new Dalronia.Core.Warning("Cannot open image file.", "PDFP", source.Text));
                return new CrossMarkImage(con, source);
            }

		    // Copies the registered formats before appending the extra ones, so the registry's own
		    // list stays unchanged and registered formats come before the extras within each
		    // stage; a null collection adds nothing.
		    System.Collections.ArrayList exts = new System.Collections.ArrayList(importers);
			if (x!=null) exts.AddRange(x);

            // From here the stages match the two-argument Import, run over the combined list.
            foreach (IDocumentFormat z in exts)
            {
                if (z.SupportsPreview && z.CanRead(source, SourceKind.Unknown, con.Tracker))
                {
                    if ((rs = z.CreateThumbnail(source, con)) != null)
                    {
                        break;
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (z.SupportsPreview && z.CanRead(source, SourceKind.Xml, con.Tracker))
                    {
                        if ((rs = z.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (z.SupportsPreview && z.CanRead(source, SourceKind.Stream, con.Tracker))
                    {
                        if ((rs = z.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (z.SupportsPreview)
                    {
                        if ((rs = z.CreateThumbnail(source, con)) != null)
                        {
                            break;
                        }
                    }
                }
            }

            PageSetup page = con.Config.GetChild("page") as PageSetup;
            Dalronia.Core.Rectangle2 position = new Dalronia.Core.Rectangle2(0, 0, page.Width, page.Height);
            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (!z.SupportsPreview && z.SupportsStreaming && z.CanRead(source, SourceKind.Unknown, con.Tracker))
                    {
                        try
                        {
                            rs = new ConvertedImage(con, source, z, position);
                            con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
                        }
                        catch
                        {
                            rs = null;
                        }
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (!z.SupportsPreview && z.SupportsStreaming && z.CanRead(source, SourceKind.Xml, con.Tracker))
                    {
						try
						{
							rs = new ConvertedImage(con, source, z, position);
							con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
						}
						catch
						{
							rs = null;
						}
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat z in exts)
                {
                    if (!z.SupportsPreview && z.SupportsStreaming && z.CanRead(source, SourceKind.Stream, con.Tracker))
                    {
						try
						{
							rs = new ConvertedImage(con, source, z, position);
							con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Document is converted to image", "PDFP", source.Text));
						}
						catch
						{
							rs = null;
						}
                    }
                }
            }

            if (rs == null)
            {
                con.Tracker.Warnings.Add(new Dalronia.Core.Warning("Cannot open image. File is incorrect or has unsupported format.", "PDFP", source.Text));
                rs = new CrossMarkImage(con, source);
            }
            
            return rs;
        }
        #endregion
        #region Writing images extensions

        /// <summary>
        /// Method to convert the source into a document
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="con">The document</param>
        /// <param name="cache">The output for the pages</param>
        virtual public IDocumentNode Convert(Dalronia.Core.Source source, DocumentContext con, PageOutput cache)
        {
           // Searches only the registered formats, with no name filter.
           return ConvertWith(source, con, cache, importers, null);
        }

        /// <summary>
        /// Method to convert the source into a document
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="con">The document</param>
        /// <param name="cache">The output for the pages</param>
        /// <param name="x">Additional formats for this rendering</param>
        virtual public IDocumentNode Convert(Dalronia.Core.Source source, DocumentContext con, PageOutput cache, System.Collections.IEnumerable x)
        {
            // The copy keeps the extras local to this call; they follow the registered formats and
            // so lose to them when both accept the source in the same stage.
            System.Collections.ArrayList exts = new System.Collections.ArrayList(importers);

		    if (x!=null)
			foreach (IDocumentFormat y in x) exts.Add(y);

            return ConvertWith(source, con, cache, exts, null);
        }

        /// <summary>
        /// Method to convert the source into a document
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="con">The document</param>
        /// <param name="cache">The output for the pages</param>
        /// <param name="x">Additional formats for this rendering</param>
        /// <param name="formatName">The name of the format to use for rendering</param>
        virtual public IDocumentNode Convert(Dalronia.Core.Source source, DocumentContext con, PageOutput cache, System.Collections.IEnumerable x, string formatName)
        {
            // Builds the same combined list as the previous overload, but ConvertWith also
            // restricts the search to formats whose Name equals formatName.
            System.Collections.ArrayList exts = new System.Collections.ArrayList(importers);

		    if (x!=null)
			    foreach (IDocumentFormat y in x) exts.Add(y);

            return ConvertWith(source, con, cache, exts, formatName);
        }
        
        /// <summary>
        /// Staged search for a streaming format that loads the source into cache. Each stage keeps
        /// streaming formats whose Name matches formatName (null or empty matches every name), then
        /// filters them by CanRead as SourceKind.Unknown, Xml and Stream, and finally not at all.
        /// The first non-null Load2 result is returned, and if no stage yields one the result is
        /// null, with no placeholder or warning, unlike Import.
        /// </summary>
        protected virtual IDocumentNode ConvertWith(Dalronia.Core.Source source, DocumentContext con, PageOutput cache, System.Collections.ArrayList exts, string formatName)
        {
            IDocumentNode rs = null;
            foreach (IDocumentFormat x in exts)
            {
                // The name comparison is exact and case-sensitive; for example formatName "Foo"
                // skips a format named "foo".
                if ((formatName == null || formatName.Length == 0 || x.Name == formatName) && x.SupportsStreaming && x.CanRead(source, SourceKind.Unknown, con.Tracker))
                {
                    if ((rs = x.Load2(source, con, con.Tracker, con.Config, cache))!=null)
                    {
                        break;
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat x in exts)
                {
                    if ((formatName == null || formatName.Length == 0 || x.Name == formatName) && x.SupportsStreaming && x.CanRead(source, SourceKind.Xml, con.Tracker))
                    {
                        if ((rs = x.Load2(source, con, con.Tracker, con.Config, cache))!=null)
                        {
                            break;
                        }
                    }
                }
            }
                    
            if (rs == null)
            {
                foreach (IDocumentFormat x in exts)
                {
                    if ((formatName == null || formatName.Length == 0 || x.Name == formatName) && x.SupportsStreaming && x.CanRead(source, SourceKind.Stream, con.Tracker))
                    {
                        if ((rs = x.Load2(source, con, con.Tracker, con.Config, cache))!=null)
                        {
                            break;
                        }
                    }
                }
            }

            // The final stage calls Load2 on every name-matching streaming format regardless of
            // CanRead, and takes the first node returned.
            if (rs == null)
            {
                foreach (IDocumentFormat x in exts)
                {
                    if ((formatName == null || formatName.Length == 0 || x.Name == formatName) && x.SupportsStreaming)
                    {
                        if ((rs = x.Load2(source, con, con.Tracker, con.Config, cache))!=null)
                        {
                            break;
                        }
                    }
                }
            }
            return rs;
        }
        #endregion

        /// <summary>
        /// Replaces the shared registry for all later Instance reads; passing null makes the next
        /// read build a fresh default one.
        /// </summary>
        public static void SetInstance(ImageImporterRegistry registry)
        {
            instance = registry;
        }
        #region Format methods
        /// <summary>
        /// Method to get the format name of a file
        /// </summary>
        /// <param name="source">The file</param>
        /// <returns>The name of the format</returns>
        public string GetFormatName(Dalronia.Core.Source source)
        {
            // Only streaming formats are considered, and each CanRead call gets a fresh
            // ProgressTracker, so anything recorded during probing is dropped; a null source skips
            // both passes and gives null.
            if (source != null)
            foreach(IDocumentFormat ex in Importers)
            {
                if (ex.SupportsStreaming && ex.CanRead(source, SourceKind.Unknown, new Dalronia.Core.ProgressTracker()))
                {
                    return ex.Name;
                }
            }
            
            // The Xml and Stream probes are skipped for web sources, so those are named only by
            // the Unknown check.
            if (!(source is Dalronia.Core.Source.WebSource))
            if (source != null)
            {
                foreach(IDocumentFormat ex in Importers)
                {
                    if (ex.SupportsStreaming && ex.CanRead(source, SourceKind.Xml, new Dalronia.Core.ProgressTracker()))
                    {
                        return ex.Name;
                    }
                }

                foreach(IDocumentFormat ex in Importers)
                {
                    if (ex.SupportsStreaming && ex.CanRead(source, SourceKind.Stream, new Dalronia.Core.ProgressTracker()))
                    {
                        return ex.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Method to wite all the available filters for SaveFileDialog
        /// </summary>
        /// <returns>The filter string</returns>
        public string BuildFileFilter()
        {
            // Builds a dialog filter string with an "All Documents" entry listing every extension
            // once, then sorted entries for each streaming format plus XML, then "All files". For
            // example, a single format Foo with extensions .foo and .bar gives "All Documents
            // (*.xml;*.foo;*.bar)|*.xml;*.foo;*.bar|Foo Documents (*.foo;*.bar)|*.foo;*.bar|XML
            // Documents (*.xml)|*.xml|All files (*.*)|*.*".
            System.Collections.ArrayList hr = new System.Collections.ArrayList();
            StringBuilder sb = new StringBuilder("*.xml;");
            // Records extensions already put into the combined list, so an extension shared by two
            // formats appears there once; the check is case-sensitive, and each format's own entry
            // still lists all of its extensions.
            System.Collections.Hashtable hs = new System.Collections.Hashtable();
            System.Text.StringBuilder sb2 = null;

            foreach (IDocumentFormat cf in Importers)
            {
                if (cf.SupportsStreaming)
                {
                    sb2 = new System.Text.StringBuilder();
                    foreach (string et in cf.Extensions)
                    {
                        sb2.AppendFormat("*{0};", et);
                        if (!hs.Contains(et))
                        {
                            sb.AppendFormat("*{0};", et);
                            hs.Add(et, true);
                        }
                    }
                    // Drops the trailing ';'. A streaming format needs at least one extension,
                    // because trimming an empty builder sets a negative length and throws.
                    sb2.Length -= 1;
                    hr.Add(string.Format("{0} Documents ({1})|{1}", cf.Name, sb2));
                }
            }
            hr.Add("XML Documents (*.xml)|*.xml");
            // Each entry begins with its format name, so sorting the entries orders the formats by
            // name, with the XML entry placed among them.
            hr.Sort();

            // Trims the trailing ';' of the combined list, which is never empty because it starts
            // with *.xml.
            sb.Length -= 1;
            sb2 = new StringBuilder();
            sb2.AppendFormat("All Documents ({0})|{0}", sb);

            foreach (string filter in hr)
            {
                sb2.AppendFormat("|{0}", filter);
            }
            sb2.Append("|All files (*.*)|*.*");

            return sb2.ToString();
        }
        /// <summary>
        /// Method to wite all the available filters for SaveFileDialog for a specific format
        /// </summary>
        public string GetFilter(string formatName)
        {
            // Unlike the other helpers, this matches a format by exact name whether or not it
            // streams. The result has no parenthesised list, for example "Foo
            // Documents|*.foo;*.bar", and an unknown name gives an empty string.
            System.Text.StringBuilder sb2 = null;

            foreach (IDocumentFormat cf in Importers)
            {
                if (cf.Name == formatName)
                {
                    sb2 = new System.Text.StringBuilder();
                    sb2.AppendFormat("{0} Documents|", cf.Name);
                    foreach (string et in cf.Extensions)
                    {
                        sb2.AppendFormat("*{0};", et);
                    }
                    sb2.Length -= 1;
                    return sb2.ToString();
                }
            }
            return string.Empty;
        }

        public System.Collections.ArrayList GetFormatNames()
        {
            // Returns the names of streaming formats only, sorted; if two formats share a name,
            // the name appears twice.
            System.Collections.ArrayList hr = new System.Collections.ArrayList();
            
            foreach(IDocumentFormat cf in Importers)
            {
                if (cf.SupportsStreaming)
                {
                    hr.Add(cf.Name);
                }
            }
            hr.Sort();
            return hr;
        }

        public IDocumentFormat GetImporter(string formatName)
        {
            // Returns the first registered streaming format with exactly this name, or null;
            // extras passed to Import or Convert are not searched.
            foreach (IDocumentFormat x in importers)
            {
                if (x.SupportsStreaming && (x.Name == formatName))
                {
                    return x;
                }
            }
            return null;
        }	
        #endregion
    }
}
