/*
 * Wraps a raster image decoded by System.Drawing as a single-page document image, together with an
 * importer that advertises what the installed decoders can read. The constructor opens the source
 * stream and keeps it open next to the decoded image, which GDI+ needs for as long as the image is
 * in use. Close and Dispose both release the two. InitializePage selects the frame and works out
 * the page size in points from the pixel count and resolution, then DrawPage hands the image to
 * the writer. GdiImporter supplies images through CreateThumbnail, which builds a StreamImage,
 * while its Load2 returns null.
 */
using LayerState = Dalronia.Drawing.Document.OutlineLevel;
using PaintOptions = Dalronia.Drawing.Document.ContentWriter;
using ConversionDocument = Dalronia.Drawing.Document.DocumentContext;
using IRenderedDocument = Dalronia.Drawing.Document.IDocumentNode;
using Canvas = Dalronia.Drawing.Document.Page2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dalronia.Drawing.Colors;
using Dalronia.Core;
using Dalronia.Drawing.Document.Faces;
using System.Drawing;

namespace Dalronia.Drawing.Document.Rendering.Images
{
using Rectangle2 = Dalronia.Core.Rectangle2;
        internal class StreamImage : Dalronia.Drawing.Document.Image
        {
                public StreamImage(ConversionDocument document, Dalronia.Core.Source source)
                        : base(document, source)
                {
                        // The stream is owned from here on. If decoding fails it is closed before
                        // the exception is rethrown, so a failed construction leaves it closed.
                        stream = source.OpenStream(document.Tracker);
                        try
                        {
                                image = System.Drawing.Image.FromStream(stream);
                        }
                        catch
                        {
                                stream.Close();
                                throw;
                        }
                        // An image that stores no resolution is taken at the screen's 96 dpi, as
                        // Windows' GDI+ reports it (Mono's reports 0).
                        if (image.HorizontalResolution == 0 && image is Bitmap) ((Bitmap)image).SetResolution(96, 96);

                        // Fixed at one, so only a single Page, index 0, is created whatever the
                        // file contains.
                        pageCount = 1;

                        for (int i = 0; i < pageCount; ++i)
                        {
                                pages.Add(new Page(this, i));
                        }
                }

                /// <summary>
                /// DrawPage refuses any page whose ZOrder is not below this count.
                /// </summary>
                private int pageCount = 0;

                private System.IO.Stream stream;

                private System.Drawing.Image image = null;

                /// <summary>
                /// A write-only page size. It is read in InitializePage, so it only affects pages
                /// initialised after it is set.
                /// </summary>
                public Rectangle2 Bounds
                {
                        set
                        {
                                customBounds = value;
                        }
                }

                private Rectangle2 customBounds = null;

                /// <summary>
                /// Releases the image and then the stream. Dispose releases the same two after
                /// base.Dispose.
                /// </summary>
                public void Close()
                {
                        if (image != null)
                        {
                                image.Dispose();
                        }

                        if (stream != null)
                        {
                                stream.Close();
                        }
                }

                protected override void InitializePage(out Canvas destination, out Rectangle2 bounds, out AffineMatrix matrix, out LayerState level, out Dalronia.Drawing.Document.Content.IVisibilityRule visibilityRule, Dalronia.Drawing.Document.Image.Page page)
                {
                        destination = null;

                        // Files with a time dimension pick their frame along time and all others
                        // along pages, using the page's ZOrder as the frame index.
                        this.image.SelectActiveFrame(this.image.FrameDimensionsList.Contains(System.Drawing.Imaging.FrameDimension.Time.Guid) ? System.Drawing.Imaging.FrameDimension.Time : System.Drawing.Imaging.FrameDimension.Page, page.ZOrder);

                        // The natural size in points is pixels × 72 / dpi: 300 px at 150 dpi gives
                        // 144 points, and 96 px at 96 dpi gives 72.
                        bounds = customBounds != null ? customBounds :
                                new Rectangle2(0, 0, this.image.Width * 72.0 / this.image.HorizontalResolution, this.image.Height * 72.0 / this.image.VerticalResolution);

                        // Maps the natural size onto bounds, so a custom Bounds twice as large
                        // scales the image by 2. Without a custom Bounds both rectangles are
                        // equal.
                        matrix = AffineMatrix.FromRectangles(
                                new Rectangle2(0, 0, this.image.Width * 72.0 / this.image.HorizontalResolution, this.image.Height * 72.0 / this.image.VerticalResolution),
                                bounds);

                        level = new LayerState();

                        visibilityRule = null;
                }

                protected override bool DrawPage(Dalronia.Drawing.Document.Image.Page page, Canvas destination, Rectangle2 position, PaintOptions writer, ProgressTracker progress)
                {
                        // Returns false without drawing for any page at or beyond pageCount.
                        if (page.ZOrder < pageCount)
                        {
                                writer.DrawImage(image, position);

                                return true;
                        }
                        else
                        {
                                return false;
                        }
                }

                public override void Dispose()
                {
                        base.Dispose();

                        if (stream != null)
                        {
                                stream.Close();
                        }

                        if (image != null)
                        {
                                image.Dispose();
                        }
                }

                /// <summary>
                /// Builds its extension list and MIME set from the GDI+ decoders once, in the
                /// constructor.
                /// </summary>
                public class GdiImporter : IDocumentFormat
                {
                        private string[] extensions;
                        private System.Collections.Hashtable mimeTypes;

                        public GdiImporter()
                        {

                                mimeTypes = new System.Collections.Hashtable();

                                System.Collections.ArrayList extTypes = new System.Collections.ArrayList();

                                try
                                {
                                        System.Drawing.Imaging.ImageCodecInfo[] cs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();

                                        foreach (System.Drawing.Imaging.ImageCodecInfo c in cs)
                                        {
                                                // Used as a set: only ContainsKey and Keys are read.
                                                mimeTypes[c.MimeType] = true;

                                                // Decoder extensions come as a ';'-separated list of
                                                // patterns such as "*.BMP;*.DIB". Each piece loses
                                                // its first character, giving ".BMP" and ".DIB" in
                                                // the decoder's own case.
                                                string types = c.FilenameExtension;

                                                int from = 0;

                                                while (from < types.Length)
                                                {
                                                        // The last piece has no ';' after it, so IndexOf
                                                        // returns -1 and the else branch takes the rest of
                                                        // the string and ends the loop.
                                                        int to = types.IndexOf((char)';', from, types.Length - from);

                                                        if (to > 0 && to < types.Length)
                                                        {
                                                                extTypes.Add(types.Substring(from + 1, to - from - 1));

                                                                from = to + 1;
                                                        }
                                                        else
                                                        {
                                                                extTypes.Add(types.Substring(from + 1, types.Length - from - 1));

                                                                break;
                                                        }
                                                }
                                        }

                                        extensions = new string[extTypes.Count];

                                        // Assigned only after every decoder is parsed. If anything
                                        // above throws, the catch leaves extensions null while
                                        // mimeTypes keeps whatever was added before the failure.
                                        extTypes.CopyTo(extensions);
                                }
                                catch
                                {
                                }
                        }

                        public string Name
                        {
                                get
                                {
                                        return "Image";
                                }
                        }

                        public string[] Extensions
                        {
                                get
                                {
                                        return extensions;
                                }
                        }

                        /// <summary>
                        /// Accepts and ignores configuration.
                        /// </summary>
                        public void Configure(Dalronia.Core.ConfigNode config, bool flag, string text)
                        {

                        }

                        public bool CanRead(Dalronia.Core.Source source, SourceKind kind, Dalronia.Core.ProgressTracker progress)
                        {
                                // Sources of unknown kind are judged by MIME type: an exact
                                // decoder type matches, and so does any type that starts with one,
                                // such as "image/png; name=x" for "image/png". A missing MIME type
                                // gives false. XML sources are refused, and any other kind is
                                // accepted.
                                if (kind == SourceKind.Unknown)
                                {
                                        string mimeType = source.MimeType;

                                        if (mimeType != null)
                                        {
                                                if (mimeTypes.ContainsKey(mimeType))
                                                {
                                                        return true;
                                                }

                                                foreach (string key in mimeTypes.Keys)
                                                {
                                                        if (mimeType.StartsWith(key))
                                                        {
                                                                return true;
                                                        }
                                                }
                                        }

                                        return false;
                                }
                                else if (kind == SourceKind.Xml)
                                {
                                        return false;
                                }

                                return true;
                        }

                        public bool SupportsStreaming
                        {
                                get
                                {
                                        return false;
                                }
                        }

                        /// <summary>
                        /// Returns no document; this importer supplies images only through
                        /// CreateThumbnail.
                        /// </summary>
                        public IRenderedDocument Load2(Dalronia.Core.Source source, ConversionDocument document, Dalronia.Core.ProgressTracker progress, Dalronia.Core.ConfigNode config, PageOutput output)
                        {
                                return null;
                        }


                        public bool SupportsPreview
                        {
                                get
                                {
                                        return true;
                                }
                        }

                        /// <summary>
                        /// Any exception while opening or decoding yields null instead. A returned
                        /// StreamImage holds the open stream.
                        /// </summary>
                        public Dalronia.Drawing.Document.Image CreateThumbnail(Dalronia.Core.Source source, ConversionDocument document)
                        {
                                try
                                {
                                        StreamImage pdfImage = new StreamImage(document, source);

                                        return pdfImage;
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
                }
        }
}
