/*
 * Loads a PDF from a source and replays each of its pages into the current output through the
 * PageOutput context. For each page it opens an output page, wraps the source page in a nested
 * Page, draws it there as a form object, and closes the page again. The constructor then gathers
 * four things from the loaded file: named destinations as NamedAnchor objects in Properties,
 * string Info entries in Attributes, embedded files as name/source pairs in Children, and the
 * outline tree under a root Bookmark. The pages are built first because the destination and
 * outline steps look them up in the pages list. PdfFormat recognises PDF sources by MIME type or
 * file extension and builds a PdfDocument, returning null if construction throws.
 */
using RenderContext = Dalronia.Drawing.Document.Page2;
using RenderLevel = Dalronia.Drawing.Document.OutlineLevel;
using Matrix2 = Dalronia.Drawing.AffineMatrix;
using System;
using System.IO;
using System.Collections;
using System.Drawing.Imaging;
using Dalronia.Pdf;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Core;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Content;

namespace Dalronia.Drawing.Document.PDF
{
using Rectangle2 = Dalronia.Core.Rectangle2;
using Matrix2 = Dalronia.Drawing.AffineMatrix;
using Quadrilateral = Dalronia.Core.Quadrilateral;
using Link = Dalronia.Drawing.Document.Destination;
    /// <summary>
    /// Document node for one imported PDF; all work happens in the constructor, and the properties
    /// afterwards only hand back what it collected.
    /// </summary>
    internal class		PdfDocument	:	IDocumentNode
    {
        private Dalronia.Pdf.Document	pdfDocument				= null;
        private PdfDocumentWriter	writer			= null;
        private Dalronia.Core.Source		documentSource			= null;
        private string				documentName		= null;
        /// <summary>
        /// Holds the nested Page objects in loop order; destination lookups index this list with
        /// the source page's Index.
        /// </summary>
        private ArrayList			pages				= null;
        /// <summary>
        /// Maps destination names to NamedAnchor objects; entries whose key was neither a PdfName
        /// nor a PdfString are never stored.
        /// </summary>
        private Hashtable			properties			= null;
        /// <summary>
        /// Keys are lowercase ("title", "author", "subject", "keywords", "producer"), and values
        /// exist only for Info entries that are strings.
        /// </summary>
        private Hashtable			attributes				= null;
        /// <summary>
        /// Each entry is a two-element ArrayList: the file name (null if the key was neither name
        /// nor string) followed by a StreamSource over the decoded file data.
        /// </summary>
        private ArrayList			embeddedFiles				= null;
        /// <summary>
        /// Untitled root whose Items hold the top-level outline entries; it is created even when
        /// the file has no outline, so Context is never null after construction.
        /// </summary>
        private Bookmark				outlines			= null;

        /// <summary>
        /// Throws if document is null, because its Tracker is read to open the stream; Load2 relies
        /// on this and turns any exception into a null result.
        /// </summary>
        public	PdfDocument(Dalronia.Core.Source source, PdfDocumentWriter document, PageOutput context)
        {
            pdfDocument = PdfFactory.Load(source.GetStream(document.Tracker));
            writer = document;
            documentSource = source;
            pages = new ArrayList();

            // pdfDocument.Writer is indexed here by position and further down by an indirect page
            // reference.
            for(int i = 0; i < pdfDocument.Writer.Count; i++)
            {
                // The value returned by BeginPage is kept only so it can be handed back to EndPage
                // for the same page.
                object	font = context.BeginPage(pdfDocument.Writer[i].MediaBox);
                // The context's Canvas becomes the page's visibility rule, its Context the matrix
                // appended to the layout, and its Bounds the target rectangle the source box is
                // mapped onto.
                PdfDocument.Page	page = new PdfDocument.Page(this, context.CurrentPage, pdfDocument.Writer[i], context.PageStyle,
                    context.Canvas, context.Context, context.Bounds);
                context.CurrentPage.PushState(page);
                // Process draws the source page as a form object into the current output page, so
                // PushState and PopState have to wrap it.
                page.Process(context.CurrentPage, context.CurrentDocument.Level);
                context.CurrentPage.PopState(page);
                // The page is added only after it has been processed, so the list index matches
                // the loop counter.
                pages.Add(page);
                context.EndPage(font);
            }

            properties = new Hashtable();
            // Destinations are read only when both the destination table and the page dictionary
            // are present; otherwise Properties stays empty.
            if (pdfDocument.Pages.Destinations != null && pdfDocument.Pages.Dictionary != null)
            {
                foreach (DictionaryEntry	np in pdfDocument.Pages.Destinations)
                {
                    // The key may be a name or a string; any other key type leaves destName null,
                    // so the anchor is still built but never stored.
                    string		destName = null;
                    PdfName	name = np.Key as PdfName;
                    if (name != null)
                        destName = name.Value;
                    else
                    {
                        PdfString	anyName = np.Key as PdfString;
                        if (anyName != null)
                            destName = anyName.Value;
                    }
                    // Only array-form destinations are handled; a value of any other type is
                    // skipped.
                    PdfArray	dict = np.Value as PdfArray;
                    if (dict != null)
                    {
                        // The first element must be an indirect reference to a page, and pos
                        // starts as that page's full bounding box so fit modes that give no
                        // coordinates keep the whole page.
                        PdfIndirectObject	ref1 = dict[0, false] as PdfIndirectObject;
                        if (ref1 != null)
                        {
                            Dalronia.Pdf.Page	page = pdfDocument.Writer[ref1];
                            Rectangle2	pos = new Rectangle2(page.BoundingBox.Left, page.BoundingBox.Bottom,
                                page.BoundingBox.Right, page.BoundingBox.Top);
                            // The second element selects the fit mode: XYZ sets left and top, FitH
                            // sets only top, FitR sets all four edges, and Fit, FitB and unknown
                            // modes keep the page box. For example, [page /XYZ 72 700 0] yields
                            // Left 72 and Top 700, with Bottom and Right taken from the page box.
                            PdfName	name1 = dict[1, true] as PdfName;
                            if (name1 != null)
                            {
                                switch (name1.Value)
                                {
                                    case "XYZ":
                                        // Operands are cast straight to PdfNumber, so a missing or
                                        // non-numeric operand throws and the whole load fails.
                                        pos.Left = (dict[2, true] as PdfNumber).AsDouble;
                                        pos.Top = (dict[3, true] as PdfNumber).AsDouble;
                                        break;
                                    case "Fit":
                                        break;
                                    case "FitH":
                                        pos.Top = (dict[2, true] as PdfNumber).AsDouble;
                                        break;
                                    case "FitR":
                                        pos.Left = (dict[2, true] as PdfNumber).AsDouble;
                                        pos.Bottom = (dict[3, true] as PdfNumber).AsDouble;
                                        pos.Right = (dict[4, true] as PdfNumber).AsDouble;
                                        pos.Top = (dict[5, true] as PdfNumber).AsDouble;
                                        break;
                                    case "FitB":
                                        break;
                                }
                            }
                            // The anchor's position is the destination rectangle transformed by
                            // the page's Layout, which puts it in output coordinates rather than
                            // source coordinates.
                            NamedAnchor	destination = new NamedAnchor(this, destName);
                            destination.Positions.Add((Page)pages[page.Index], ((Page)pages[page.Index]).Layout.Transform(pos));
                            // The writers take the named destinations from Properties.
                            if (destName != null)
                                properties[destName] = destination;
                        }
                    }
                }
            }

            // Only the listed keys are copied, and only when they hold strings; other Info entries
            // are ignored.
            attributes = new Hashtable();
            if (pdfDocument.Info != null)
            {
                object	title = pdfDocument.Info["Title", true];
                if (title is PdfString)
                    attributes["title"] = ((PdfString)title).Value;
                object	author = pdfDocument.Info["Author", true];
                if (author is PdfString)
                    attributes["author"] = ((PdfString)author).Value;
                object	subject = pdfDocument.Info["Subject", true];
                if (subject is PdfString)
                    attributes["subject"] = ((PdfString)subject).Value;
                object	keywords = pdfDocument.Info["Keywords", true];
                if (keywords is PdfString)
                    attributes["keywords"] = ((PdfString)keywords).Value;
                object	producer = pdfDocument.Info["Producer", true];
                if (producer is PdfString)
                    attributes["producer"] = ((PdfString)producer).Value;
            }
            embeddedFiles = new ArrayList();
            // Embedded files are read only when both the embedded-file table and the page
            // dictionary exist.
            if (pdfDocument.Pages.EmbeddedFiles != null && pdfDocument.Pages.Dictionary != null)
            {
                foreach (DictionaryEntry	np in pdfDocument.Pages.EmbeddedFiles)
                {
                    string		fileName = null;
                    PdfName	name = np.Key as PdfName;
                    if (name != null)
                        fileName = name.Value;
                    else
                    {
                        PdfString	anyName = np.Key as PdfString;
                        if (anyName != null)
                            fileName = anyName.Value;
                    }
                    // The value is resolved through Direct and must be a stream; its decoded
                    // contents become a StreamSource whose parent is this document's source.
                    PdfStream	stream = (np.Value as PdfObject).Direct as PdfStream;
                    ArrayList	res = new ArrayList();
                    res.Add(fileName);
                    res.Add(new Dalronia.Core.Source.StreamSource(stream.GetDecodedStream(), true, documentSource, null));
                    embeddedFiles.Add(res);
                }
            }
            // The outline is read by following First and then each Next from the catalog's
            // Outlines entry; every top-level item is parsed recursively into the root.
            outlines = new Bookmark();
            PdfDictionary	outlineItem = pdfDocument.Catalog["Outlines", true] as PdfDictionary;
            if (outlineItem != null)
            {
                outlineItem = outlineItem["First", true] as PdfDictionary;
                while (outlineItem != null)
                {
                    ParseOutline(outlines, outlineItem);
                    outlineItem = outlineItem["Next", true] as PdfDictionary;
                }
            }
        }

        /// <summary>
        /// Builds one Bookmark from an outline dictionary and appends it to item.Items, creating
        /// that list on first use. Children are parsed before the target is set, so they enter
        /// res.Items in file order.
        /// </summary>
        private void ParseOutline(Bookmark item, PdfDictionary Outline)
        {
            Bookmark res = new Bookmark();
            PdfString	Title = Outline["Title", true] as PdfString;
            res.Title = (Title == null) ? "" : Title.Value;
            // Flag bit 1 adds Italic and bit 2 adds Bold; for example, a value of 3 sets both
            // styles.
            PdfNumber2	F = Outline["F", true] as PdfNumber2;
            if (F != null)
            {
                if ((F.AsInt & 1) != 0)
                    res.Style2 |= Bookmark.Style.Italic;
                if ((F.AsInt & 2) != 0)
                    res.Style2 |= Bookmark.Style.Bold;
            }
            PdfArray	Color = Outline["Color", true] as PdfArray;
            // Color is applied only when it has exactly three numeric entries, which are passed in
            // order as RGB components.
            if (Color != null && Color.Count == 3 &&
                Color[0, true] is PdfNumber && Color[1, true] is PdfNumber && Color[2, true] is PdfNumber)
            {
                res.Color = new RgbColor(((PdfNumber)Color[0, true]).AsDouble,
                    ((PdfNumber)Color[1, true]).AsDouble,((PdfNumber)Color[2, true]).AsDouble);
            }
            PdfNumber2	Count = Outline["Count", true] as PdfNumber2;
            if (Count != null)
            {
                res.IsOpen = Count.AsInt < 0;
            }
            PdfDictionary	Child;
            for (Child = Outline["First", true] as PdfDictionary; Child != null;
                Child = Child["Next", true] as PdfDictionary)
            {
                ParseOutline(res, Child);
            }
            // Target precedence: a named Dest, then a string Dest, then the action chain. An
            // array-form Dest matches neither cast and falls through to the actions.
            PdfName	Dest = Outline["Dest", true] as PdfName;
            if (Dest != null)
            {
                // The link is tied to the first page with no area; only its ID attribute, the same
                // kind of name used as a key in Properties, identifies where it points. A document
                // with no pages throws here if an outline item carries a destination.
                Link	link = new Link(pages[0] as IDocumentView, null, new RenderLevel());
                link.Attributes["ID"] = Dest.Value;
                res.Target = link;
            }
            else
            {
                PdfString	Dest1 = Outline["Dest", true] as PdfString;
                if (Dest1 != null)
                {
                    Link	link = new Link(pages[0] as IDocumentView, null, new RenderLevel());
                    link.Attributes["ID"] = Dest1.Value;
                    res.Target = link;
                }
                else
                {
                    // Actions are followed through their Next entries, and each URI or Launch
                    // action replaces res.Target, so the last such action in the chain wins.
                    for (PdfDictionary A = Outline["A", true] as PdfDictionary; A != null; A = A["Next", true] as PdfDictionary)
                    {
                        PdfName	S = A["S", true] as PdfName;
                        if (S != null)
                        {
                            switch (S.Value)
                            {
                                case "URI":
                                    Link	link = new Link(pages[0] as IDocumentView,
                                        null, new RenderLevel());
                                    link.Attributes["URI"] = (A["URI", true] as PdfString).Value;
                                    res.Target = link;
                                    break;
                                case "Launch":
                                    Link	link1 = new Link(pages[0] as IDocumentView,
                                        null, new RenderLevel());
                                    // For Launch, the Win dictionary's F string is preferred, then
                                    // the Win string of an F dictionary; if neither exists, a link
                                    // with no URI attribute still becomes the target.
                                    PdfDictionary	Win = A["Win", true] as PdfDictionary;
                                    if (Win != null)
                                    {
                                        link1.Attributes["URI"] = (Win["F", true] as PdfString).Value;
                                    }
                                    else
                                    {
                                        PdfDictionary	FileSpec = A["F", true] as PdfDictionary;
                                        if (FileSpec != null)
                                        {
                                            link1.Attributes["URI"] = (FileSpec["Win", true] as PdfString).Value;
                                        }
                                    }
                                    res.Target = link1;
                                    break;
                            }
                        }
                    }
                }
            }

            if (item.Items == null)
                item.Items = new ArrayList();
            item.Items.Add(res);
        }

        /// <summary>
        /// Returns the writer passed to the constructor.
        /// </summary>
        public DocumentContext Document
        {
            get
            {
                return writer;
            }
        }

        public Dalronia.Core.Source Source
        {
            get
            {
                return documentSource;
            }
        }

        /// <summary>
        /// The constructor never sets this, so it stays null until a caller assigns it.
        /// </summary>
        public string Name
        {
            set
            {
                documentName = value;
            }
            get
            {
                return documentName;
            }
        }

        /// <summary>
        /// The nested Page objects, in source page order.
        /// </summary>
        public IList Items
        {
            get
            {
                return pages;
            }
        }

        public IDictionary Properties
        {
            get
            {
                return properties;
            }
        }

        public Hashtable Attributes
        {
            get
            {
                return attributes;
            }
        }

        /// <summary>
        /// The embedded-file name/source pairs collected by the constructor.
        /// </summary>
        public ArrayList Children
        {
            get
            {
                return embeddedFiles;
            }
        }
        /// <summary>
        /// The untitled root bookmark; real outline entries are in its Items.
        /// </summary>
        public Bookmark Context
        {
            get { return outlines; }
        }

        #region Nested Class Page

        /// <summary>
        /// One source page as seen in the output: Layout maps source coordinates to output
        /// coordinates, and Elements holds the Link annotations found on the page.
        /// </summary>
        public class	Page	:	IDocumentView
        {
            private Dalronia.Pdf.Page	pdfPage = null;
            private	ArrayList			elements;
            private PdfDocument				owner			= null;
            private RenderContext			renderer			= null;
            private Matrix2			layout			= null;
            private RenderLevel					style			= null;
            private IVisibilityRule		visibility		= null;

            /// <summary>
            /// The layout first maps the source bounding box onto rect, then tMatrix is appended so
            /// that it applies after that mapping.
            /// </summary>
            protected internal Page(PdfDocument root, RenderContext destination, Dalronia.Pdf.Page page, RenderLevel level,
                IVisibilityRule fPath, Matrix2 tMatrix, Rectangle2 rect)
            {
                owner = root;
                renderer = destination;
                pdfPage = page;
                layout = Matrix2.FromRectangles(pdfPage.BoundingBox, rect);
                layout.Multiply(tMatrix, Matrix2.MatrixOrder2.Append);
                style = level;
                visibility = fPath;
                elements = new ArrayList();
            }

            /// <summary>
            /// Annotations are always parsed; drawing happens only with a non-null destination. The
            /// source content streams are copied byte for byte into a new form page sized to the
            /// source box, and that form is then placed into destination.
            /// </summary>
            public void Process(RenderContext destination, RenderLevel level)
            {
                ParseAnnotations();
                if (destination != null)
                {
                    // The output page comes from the destination's document and is cast to
                    // PdfFormBuilder, whose resource manager and content writers hold the copy.
                    PdfFormBuilder	page = destination.Document.CreatePage(pdfPage.BoundingBox) as PdfFormBuilder;
                    // The source page's resource dictionary is copied into the writer's document,
                    // and the form uses that copy as its resources.
                    page.pageResources.Dictionary = (page.Document as PdfDocumentWriter).Document.Copy(pdfPage.Resources.Dictionary) as PdfDictionary;
                    // All copied content goes into the writer for this page's own level, enclosed
                    // by a save/restore pair.
                    page[this.style].Begin();
                    page.CurrentLevel.SaveState();
                    for (int i = 0; i < pdfPage.Contents.Count; i++)
                    {
                        PdfStream	conts = pdfPage.Contents.GetStream(i);
                        level = null;
                        int	readed = 0;
                        // The streams are copied undecoded-of-operators in 2048-byte chunks, and a
                        // byte 10 is written after each one so consecutive streams stay separated.
                        byte[]	buffer = new byte[2048];
                        Stream	str = conts.GetDecodedStream();
                        while((readed = str.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            ((PdfContentWriter)page.CurrentLevel).Output.Write(buffer, 0, readed);
                        }
                        ((PdfContentWriter)page.CurrentLevel).Output.WriteByte(10);

                    }
                    page.CurrentLevel.RestoreState();
                    page.CurrentLevel.End();
                    destination.CurrentLevel.SaveState();
                    // The inverse of the current transform is combined with layout, so the form is
                    // placed by layout instead of whatever transform was active; the surrounding
                    // save/restore keeps this from leaking into later drawing.
                    destination.CurrentLevel.ConcatMatrix(destination.CurrentLevel.State.Transform.Invert().Multiply(layout));
                    destination.AddPosition(page, page.Bounds, level);
                    destination.CurrentLevel.RestoreState();
                }
            }
            /// <summary>
            /// Collects only annotations whose Subtype is Link. The area comes from a four-number
            /// Rect, falling back to eight-number QuadPoints; annotations with neither are skipped.
            /// </summary>
            private void ParseAnnotations()
            {
                PdfArray	annots = pdfPage.Dictionary["Annots", true] as PdfArray;
                if (annots != null)
                {
                    for (int i = 0; i < annots.Count; i++)
                    {
                        PdfDictionary	annot = annots[i, true] as PdfDictionary;
                        if (annot != null)
                        {
                            PdfName	subType = annot["Subtype", true] as PdfName;
                            if (subType != null && subType.Value == "Link")
                            {
                                Quadrilateral	rect = null;
                                PdfArray	array;
                                array = annot["Rect", true] as PdfArray;
                                if (array != null && array.Count == 4 && array[0] is PdfNumber &&
                                    array[1] is PdfNumber && array[2] is PdfNumber &&  array[3] is PdfNumber)
                                {
                                    rect = new Quadrilateral(new Rectangle2(((PdfNumber)array[0]).AsDouble,
                                        ((PdfNumber)array[1]).AsDouble,((PdfNumber)array[2]).AsDouble, ((PdfNumber)array[3]).AsDouble));
                                }
                                else
                                {
                                    array = annot["QuadPoints", true] as PdfArray;
                                    if (array != null && array.Count == 8 && array[0] is PdfNumber &&
                                        array[1] is PdfNumber && array[2] is PdfNumber &&  array[3] is PdfNumber &&
                                        array[4] is PdfNumber &&  array[5] is PdfNumber &&  array[6] is PdfNumber &&  array[7] is PdfNumber)
                                    {
                                        rect = new Quadrilateral(((PdfNumber)array[0]).AsDouble,
                                            ((PdfNumber)array[1]).AsDouble,((PdfNumber)array[2]).AsDouble, ((PdfNumber)array[3]).AsDouble,
                                            ((PdfNumber)array[4]).AsDouble,((PdfNumber)array[5]).AsDouble, ((PdfNumber)array[6]).AsDouble, ((PdfNumber)array[7]).AsDouble);
                                    }
                                }
                                if (rect != null)
                                {
                                    RenderLevel	lev = this.style;
                                    PdfArray	zIndex =  annot["ZIndex", true] as PdfArray;
                                    if (zIndex != null)
                                    {
                                        ArrayList	zLev = new ArrayList();
                                        foreach (PdfNumber val in zIndex)
                                            zLev.Add(val.AsDouble);
                                        double[]	c = new double[lev.Depth + zLev.Count];
                                        for (int j = 0; j < lev.Depth; j++)
                                            c[j] = lev.GetValue(j);
                                        zLev.CopyTo(c, lev.Depth);
                                    }
                                    // The link carries this page, its area and the page's level;
                                    // its target follows the same precedence as outline items:
                                    // named Dest, string Dest, then the action chain.
                                    Link	l = new Link(this, rect, lev);
                                    PdfName	dest = annot["Dest", true] as PdfName;
                                    if (dest != null)
                                    {
                                        l.Attributes["ID"] = dest.Value;
                                    }
                                    else
                                    {
                                        PdfString	dest1 = annot["Dest", true] as PdfString;
                                        if (dest1 != null)
                                        {
                                            l.Attributes["ID"] = dest1.Value;
                                        }
                                        else
                                        {
                                            // Inside the switch, continue moves on to the next
                                            // action in the chain; only a Launch without an F
                                            // dictionary breaks out to the Win lookup below. Later
                                            // actions overwrite an earlier URI.
                                            for (PdfDictionary A = annot["A", true] as PdfDictionary; A != null; A = A["Next", true] as PdfDictionary)
                                            {
                                                PdfName	S = A["S", true] as PdfName;
                                                if (S != null)
                                                {
                                                    switch (S.Value)
                                                    {
                                                        case "URI":
                                                            PdfString	Uri = A["URI", true] as PdfString;
                                                            if (Uri == null)
                                                                continue;
                                                            l.Attributes["URI"] = Uri.Value;
                                                            continue;
                                                        case "Launch":
                                                        {
                                                            PdfDictionary	F = A["F", true] as PdfDictionary;
                                                            if (F != null)
                                                            {
                                                                l.Attributes["URI"] = (F["Win", true] as PdfString).Value;
                                                                continue;
                                                            }
                                                            break;
                                                        }
                                                        default:
                                                            continue;
                                                    }
                                                    PdfDictionary	win = A["Win"] as PdfDictionary;
                                                    if (win != null)
                                                        l.Attributes["URI"] = (win["F", true] as PdfString).Value;
                                                }
                                            }
                                        }
                                    }
                                    // The link is added even when no ID or URI was found.
                                    elements.Add(l);
                                }
                            }
                        }
                    }
                }
            }
            public IDocumentNode Node
            {
                get
                {
                    return owner;
                }
            }

            public RenderContext Renderer
            {
                get
                {
                    return renderer;
                }
            }

            /// <summary>
            /// The source page box in source coordinates; Layout is needed to place it in the
            /// output.
            /// </summary>
            public Rectangle2 Bounds
            {
                get
                {
                    return pdfPage.BoundingBox;
                }
            }

            public IList Elements
            {
                get
                {
                    return elements;
                }
            }

            public Matrix2 Layout
            {
                get
                {
                    return layout;
                }
            }

            public RenderLevel Style
            {
                get
                {
                    return style;
                }
            }

            public IVisibilityRule Visibility
            {
                get
                {
                    return visibility;
                }
            }

            /// <summary>
            /// Uses the source page index, so pages sort in their original order.
            /// </summary>
            public int ZOrder
            {
                get
                {
                    return pdfPage.Index;
                }
            }

            /// <summary>
            /// Always reports success and ignores acroForms.
            /// </summary>
            public bool ApplyChange(bool acroForms)
            {
                return true;
            }
        }
        #endregion

        #region Nested Class PdfFormat

        /// <summary>
        /// Registers PDF as a readable format and creates PdfDocument nodes; it offers no
        /// thumbnails or metadata.
        /// </summary>
        internal class		PdfFormat	:	IDocumentFormat
        {
            private Hashtable			mimeTypes		= null;
            private string[]			extensions		= {".pdf"};

            public PdfFormat()
            {
                mimeTypes = new Hashtable();
                mimeTypes["application/pdf"] = true;
            }

            public String Name
            {
                get
                {
                    return "PDF";
                }
            }

            public string[] Extensions
            {
                get
                {
                    return extensions;
                }
            }

            public void Configure(ConfigNode config, bool enabled, String value)
            {
            }

            /// <summary>
            /// Only sources of Unknown kind are accepted. The MIME type matches exactly or by
            /// prefix, so "application/pdf; version=1.7" also passes; otherwise a file source
            /// passes if its extension equals ".pdf", compared case-insensitively.
            /// </summary>
            public bool CanRead(Dalronia.Core.Source source, SourceKind type, Dalronia.Core.ProgressTracker path)
            {
                if (type != SourceKind.Unknown)
                    return false;
                string	mime = source.MimeType;
                if (mime != null)
                {
                    if (mimeTypes.ContainsKey(mime))
                        return true;
                    foreach (string str in mimeTypes.Keys)
                        if(mime.StartsWith(str))
                            return true;
                }
                if (source is Dalronia.Core.Source.FileSource)
                {
                    string	ext = new FileInfo(((Dalronia.Core.Source.FileSource)source).FileName).Extension;
                    foreach (string str in extensions)
                        if (str.ToLower().Equals(ext.ToLower()))
                            return true;
                }
                return false;
            }

            public bool SupportsStreaming
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// path and config are not used. If document is not a PdfDocumentWriter, or loading
            /// throws for any reason, the result is null rather than an exception.
            /// </summary>
            public IDocumentNode Load2(Dalronia.Core.Source source, DocumentContext document,
                Dalronia.Core.ProgressTracker path, ConfigNode config, PageOutput context)
            {
                try
                {
                    return new PdfDocument(source, document as PdfDocumentWriter, context);
                }
                catch
                {
                    return null;
                }
            }

            public bool SupportsPreview
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Preview is unsupported, so no thumbnail is ever produced.
            /// </summary>
            public Image CreateThumbnail(Dalronia.Core.Source source, DocumentContext document)
            {
                return null;
            }

            public IDictionary Metadata
            {
                get
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
