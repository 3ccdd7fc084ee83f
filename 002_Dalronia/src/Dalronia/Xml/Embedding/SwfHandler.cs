/*
 * Serves ".swf" resources and the Shockwave Flash MIME type as a stream processor that turns one
 * resource into a page set with a single page. Process copies the resource's content into memory,
 * opens an item with the given bounds on the render context, and draws the copied stream into the
 * context's destination when one exists. It then skips the item and adds the page. If the content
 * stream is missing or cannot be read, it returns null.
 */
using System;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.CodeMarkers;

namespace Dalronia.Xml.Embedding
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using PublisherContext = Dalronia.Publisher.DocumentPublisher;
	using Resource = Dalronia.IO.Resource;
	/// <summary>
	/// Handles SWF files by placing the stream contents on a single page.
	/// </summary>
	internal class SwfHandler : IStreamProcessor, INamedItem
	{
		private readonly PublisherContext publisherContext;
		private readonly string[] extensions = new[] { ".swf" };
		private readonly string[] mimeTypes = new[] { "application/x-shockwave-flash" };

		public SwfHandler([Buffer] PublisherContext publisherContext)
		{
			this.publisherContext = publisherContext;
		}

		public string Name
		{
			get { return "SWF"; }
		}

		/// <summary>
		/// Always reports the handler as enabled.
		/// </summary>
		public bool IsEnabled
		{
			get { return true; }
		}

		public string[] Aliases
		{
			get { return mimeTypes; }
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public PageSet Process(Resource source, IRenderContext context, Log log, BoundingBox bounds)
		{
			PageSet graphic = new PageSet(source);

			// The resource is made seekable before its content is read, and the copy below sizes
			// its buffer from the stream's Length.
			source.EnsureSeekable();
			ImageReader scope = source.Scope;
		    System.IO.Stream stream = null;

            // Read stream contents
            try
            {
                stream = source.GetContentStream();
                // A missing content stream yields null rather than an empty page set.
                if (stream == null) return null;

                // Copies in 1024-byte chunks until Read returns 0. The copy is then rewound to 0
                // and replaces stream, so drawing reads from memory.
                System.IO.MemoryStream tmp = new System.IO.MemoryStream((int)stream.Length);

                byte[] buf = new byte[1024];
                int read = stream.Read(buf, 0, 1024);
                while (read > 0)
                {
                    tmp.Write(buf, 0, read);
                    read = stream.Read(buf, 0, 1024);
                }
                tmp.Position = 0;
                stream = tmp;
		    }
		    catch
		    {
                // Any failure while opening, sizing or copying the stream returns null.
                return null;//unable to get stream
		    }
            
            PageContext nach = new  PageContext(graphic, bounds);

			// The count returned by BeginItem is passed back to SkipItem below.
			int pages = context.BeginItem(bounds, nach);
			if (context.Dest != null)
			{
				context.Dest.DrawImageStream(stream, bounds);
			}

			context.SkipItem(pages);
			// The page is added only after the item is skipped, so a returned set holds exactly
			// this one page.
			graphic.Pages.Add(nach);

			return graphic;
		}
	}
}
