/*
 * Imports a PDF resource into the publisher's paging model. Process first checks the stream
 * header, then parses the stream into a PDFDocument and wraps it in a PDFSourceDoc page set. It
 * then walks the pages in order, adding a PageContext for each one and registering it with the
 * render context. When a destination exists, a PDFGrCustomObj group becomes the canvas's current
 * group while links, named destinations and optional content for that page are converted.
 */
using System;
using System.IO;
using Dalronia.IO;
using Dalronia.PDF.Input.CosLevel;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Graphics;

namespace Dalronia.PDF.Input
{
    class PDFInputFormat : IStreamProcessor, INamedItem
    {
        #region Implementation of Entry

        public string Name { get { return "PDF"; } }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public bool IsEnabled { get { return false; } }

        public string[] Aliases { get { return new string[] { "application/pdf" }; } }
        private readonly string[] fileExtensions = { ".pdf" };

        public string[] Extensions { get { return fileExtensions; } }
        #endregion
		

        /// <summary>
        /// Seeks to the start, reads four bytes and compares each one with the characters of
        /// "%PDF". A stream shorter than four bytes leaves zeros in the buffer, so it fails the
        /// test.
        /// </summary>
        private bool IsPdfStream(Stream s)
        {
            byte[] data = new byte[4];
            s.Seek(0, SeekOrigin.Begin);
            s.Read(data, 0, 4);
            string s1 = "%PDF";
            for (int i = 0; i < 4; i++)
                if (data[i] != s1[i]) return false;
            return true;
        }


        public PageSet Process(Resource input, IRenderContext ctx, Dalronia.Log log, BoundingBox logEx)
        {
            // A non-PDF stream yields null rather than an empty page set.
            if (!IsPdfStream(input.GetContentStream())) return null;
            PDFDocument doc = new PDFDocument(input.GetContentStream());
            PDFSourceDoc sdoc = new PDFSourceDoc(input, doc);
            PDFProcessor processor = new PDFProcessor();

            // Outline items are collected once, before any page is visited.
            if (doc.Catalog.ContainsKey(PDFName.Outlines))
            {
                processor.CollectOutlineItems(doc, ctx, sdoc);
            }

            for (int i = 0; i < doc.Pages.Count; i++)
            {
                PDFPageNode page = doc.Pages[i];
                // Stops early when the context goes inactive, and the pages added so far stay in
                // sdoc.
                if (!ctx.IsActive) break;

                PageContext dpage = new PageContext(sdoc, page.BBox);
                sdoc.Pages.Add(dpage);

                // The position returned here is handed to SkipItem at the end of the same
                // iteration.
                int pageStatePos = ctx.BeginItem(dpage.BBox, dpage);

                if (ctx.Dest != null)
                {
                    PDFGrCustomObj cg = new PDFGrCustomObj(ctx.Dest.State, page, dpage.BBox);
                    // Pending output is flushed before the switch, and cg is added to the old
                    // group's items so that it nests inside that group.
                    ctx.Dest.Canvas.Flush();
                    GraphicsGroup old = ctx.Dest.Canvas.CurrentGroup;
                    old.Items.Add(cg);
                    ctx.Dest.Canvas.CurrentGroup = cg;
                    try
                    {
                        processor.ConvertLinkAnnotations(page, ctx, sdoc);
                        if (doc.Catalog.ContainsKey(PDFName.Names))
                        {
                            PDFObject dests;

                            ((PDFDict)doc.Catalog[PDFName.Names].Resolve()).TryGetValue(PDFName.Dests, out dests);

                            // Indexes the target's pages with the same i as the source page, so
                            // the target needs at least as many pages as have been visited.
                            processor.ResolveNamedDestinations(dests, ctx, sdoc, page, dpage, ctx.Target.Pages[i]);
                        }

                        if (doc.Catalog.ContainsKey(PDFName.OCProperties))
                        {
                            PDFObject ocProperties = doc.Catalog[PDFName.OCProperties].Resolve();

                            processor.ImportOptionalContent(ocProperties, ctx, sdoc, page, dpage);
                        }
                        processor.AssignLinkOwner(ctx.Target.Links, ctx.Dest, page.Dict);
                    }
                    catch (Exception e) 
                    {
                        throw e;
                    }
                    // Reached only when the block above completes.
                    ctx.Dest.Canvas.CurrentGroup = old;
                }

                ctx.SkipItem(pageStatePos);
            }
            

            return sdoc;
        }
    }

    /// <summary>
    /// Graphics group that records the PDF page node and the destination bounds it was built for,
    /// beside the state passed to the base.
    /// </summary>
    class PDFGrCustomObj : PlainGraphicsGroup
    {
        private PDFPageNode page;
        private BoundingBox dest;

        internal PDFGrCustomObj(GraphicsState n, PDFPageNode page, BoundingBox dest)
            : base(n)
        {
            this.page = page;
            this.dest = dest;
        }
        public PDFPageNode Page { get { return page; } }
        public BoundingBox Bounds { get { return dest; } }
    }

    /// <summary>
    /// Page set that also keeps the parsed PDFDocument, which is assigned only here.
    /// </summary>
    class PDFSourceDoc : PageSet
    {
        private PDFDocument document;
        public PDFSourceDoc(Resource source, PDFDocument document)
            : base(source)
        { this.document = document;}
    }
}
