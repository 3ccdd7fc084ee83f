/*
 * Renders pages as an XPS package through the XamlRenderer base class and a PackageWriter, with
 * optional digital signing. Initialize creates the package and writes the document sequence,
 * content types, package relationships and document structure. WritePage then writes one fixed
 * page part per page, drawing glyph runs through DrawText and link areas through PathWriter. Fonts
 * and images are named by URI while pages are written and gathered in FontIdMap and ImageIdMap.
 * Finish writes the fixed document listing every page, then the font and image parts, then the
 * signature if credentials hold a certificate, and closes the package.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Dalronia.Fonts;
using Dalronia.Drawing;
using Dalronia.Drawing.Text;
using Dalronia.Drawing.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Xaml;

namespace Dalronia.Publisher.Xps.Signing
{
    using PageBounds = Dalronia.BoundingBox;
    using IDrawingSurface = Dalronia.Drawing.IImageResource;
    using IRectangleGeometry = Dalronia.IBoxGeometry;
    using Formatting = System.Xml.Formatting;
    using SideNames = Dalronia.Formatting.Layout.Direction;
    /// <summary>
    /// Supplies XPS-specific element names, resource URIs, glyph markup and package parts to the
    /// shared XAML rendering pipeline.
    /// </summary>
    public class XpsWriter : XamlRenderer
    {
        /// <summary>
        /// Adding (code point &gt;&gt; 10) to this gives the UTF-16 high surrogate directly,
        /// because it equals 0xD800 minus 0x10000 &gt;&gt; 10; for U+1F600, 0x7D + 0xD7C0 = 0xD83D.
        /// </summary>
        private const int HighSurrogateOffset = 0xD7C0;
        private static Dictionary<DrawingCommand, string> xpsElementNames;
        /// <summary>
        /// Each entry is an index into the 16 bytes of a Guid, or -1 for a hyphen; 16 indexes and 4
        /// hyphens give 32 hex digits in 8-4-4-4-12 groups.
        /// </summary>
        private static int[] guidByteOrder;

        /// <summary>
        /// InitializeNames must run after the dictionary is created, and before any instance passes
        /// xpsElementNames to the base constructor.
        /// </summary>
        static XpsWriter()
        {
            xpsElementNames = new Dictionary<DrawingCommand, string>();
            guidByteOrder = new int[] { 3, 2, 1, 0, -1, 5, 4, -1, 7, 6, -1, 8, 9, -1, 10, 11, 12, 13, 14, 15 };
            InitializeNames();
        }

        private PackageWriter package;

        public XpsWriter(PublishingContext context)
            : base(context, xpsElementNames)
        {
        }

        public Boolean CompressParts = true;

        /// <summary>
        /// When set, WritePage calls page.Layout() before the page part is written.
        /// </summary>
        public bool FlattenPages=false;

        /// <summary>
        /// Passed to the PackageWriter when Initialize creates it.
        /// </summary>
        public bool SignDocument = true;

        override protected bool SkipEmptyText
        {
            get
            {
                return true;
            }
        }

        override protected bool UseBaseUri
        {
            get
            {
                return true;
            }
        }

        override protected bool ScaleDashByWidth
        {
            get
            {
                return true;
            }
        }

        protected bool DiscardFontData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gives each call a new Guid, stores it in FontIds for WriteFont to use later, and builds
        /// a URI whose file name is that Guid's bytes in guidByteOrder order.
        /// </summary>
        override protected String GetFontFamily(Font font)
        {
            Guid id = Guid.NewGuid();
            FontIds[font] = id;

            byte[] idBytes = id.ToByteArray();

            StringBuilder sb = new StringBuilder();

            sb.Append("/Resources/Fonts/");
            foreach (int index in guidByteOrder)
            {
                if (index == -1)
                {
                    sb.Append('-');
                }
                else
                {
                    // Two uppercase hex digits per byte, so every byte keeps its full width, e.g.
                    // 0x0A gives "0A".
                    sb.Append(idBytes[index].ToString("X2"));
                }
            }

            sb.Append(".odttf");

            return sb.ToString();
        }

        /// <summary>
        /// Numbers images from the count already in ImageIdMap, so with two images mapped the next
        /// URI is "/Resources/Images/3." followed by the image's extension.
        /// </summary>
        override protected String GetBaseUri(IDrawingSurface surface)
        {
            return "/Resources/Images/" +
                (ImageIdMap.Count + 1).ToString() +
                '.' + GetImageExtension(surface);
        }

        /// <summary>
        /// Writes the font that a page referenced into an open binary part, after reducing it to an
        /// OpenType font.
        /// </summary>
        private void WriteFont(System.IO.Stream stream, Font font)
        {
            // A derived font is replaced by its parent, so the font file holds the base font; bold
            // and italic are instead requested in DrawText through StyleSimulations.
            if (font.Kind2 == FontTableTag.Derived)
            {
                font = ((DerivedFont)font).Parent;
            }

            if (font.Kind2 != FontTableTag.OpenType)
            {
                font = FontConverter.Convert(font);
            }

            if (DiscardFontData)
            {
                font.SubsetGlyphs(null);
            }

            // The font is saved in full to memory first because FontFileTransform reads from a
            // stream at position 0 and writes the changed bytes to the part stream.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            font.Save(ms, null);
            ms.Position = 0;

            // The Guid recorded in FontIds is passed in, so the part content is tied to the same
            // Guid as its URI.
            FontFileTransform.Transform(ms, stream, FontIds[font]);

            ms.Close();
        }

        /// <summary>
        /// Runs from Finish, after all pages, because FontIdMap and ImageIdMap fill up while pages
        /// are drawn.
        /// </summary>
        private void WriteResources(PackageWriter package)
        {
            System.IO.Stream s;

            foreach (KeyValuePair<Font, string> fs in FontIdMap)
            {
                // Substring(1) drops the leading '/' of the stored URI to give the part name.
                s = package.StartBinaryPart(fs.Value.Substring(1), "application/vnd.ms-package.obfuscated-opentype");
                WriteFont(s, fs.Key);
                package.EndBinaryPart();
            }

            System.IO.Stream ovs;
            System.IO.MemoryStream ms;

            foreach (KeyValuePair<IDrawingSurface, string> ims in ImageIdMap)
            {
                // No content type is passed for images, unlike fonts.
                ovs = package.StartBinaryPart(ims.Value.Substring(1), null);
                ms = new System.IO.MemoryStream();
                try
                {
                    // Writes the image bytes into the memory stream, which is then copied into the
                    // part before being disposed.
                    GetImageExtension(ims.Key, ms);
                    ms.WriteTo(ovs);
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Dispose();
                    }
                }
                package.EndBinaryPart();
            }
        }

        /// <summary>
        /// Writes one Glyphs element for a text run: origin, size, fill, font URI, style
        /// simulation, the text in UnicodeString and per-glyph indices and advances in Indices.
        /// </summary>
        override protected void DrawText(Matrix2 transform, TextRunRenderer.RunState runState)
        {
            OutputWriter.WriteStartElement("Glyphs");

            // The run origin is taken from the run transform and mapped into page space by the
            // current matrix.
            PointD p0 = new PointD(transform.OffsetX, transform.OffsetY);
            p0 = CurrentMatrix.Transform(p0);

            // Keeps only the magnitudes of the linear part of the current matrix, with no
            // translation, to scale the glyphs.
            Matrix2 majors = new Matrix2(Math.Abs(CurrentMatrix.M11), Math.Abs(CurrentMatrix.M12),
                Math.Abs(CurrentMatrix.M21), Math.Abs(CurrentMatrix.M22),
                0, 0);

            // The origin is divided back through that scale so that with RenderTransform applied
            // it lands on p0 again; for a scale of 2 and p0 = (100, 50), OriginX/OriginY become 50
            // and 25.
            PointD p1 = majors.Invert().Transform(p0);

            if (!Matrix2.IsIdentity(majors))
            {
                OutputWriter.WriteAttributeString("RenderTransform", FormatTransform(majors));
            }

            OutputWriter.WriteAttributeString("OriginX", Utils.FormatDouble(p1.X, Precision));
            OutputWriter.WriteAttributeString("OriginY", Utils.FormatDouble(p1.Y, Precision));

            // The first entry of Sizes is used as the em size for the whole run.
            OutputWriter.WriteAttributeString("FontRenderingEmSize",
                Utils.FormatDouble(runState.Sizes[0], Precision));

            WritePaintFill(OutputWriter, CurrentFill);

            Font f = runState.CurrentFont;
            OutputWriter.WriteAttributeString("FontUri", this[f]);

            // Only derived fonts carry simulation flags; both flags together give
            // BoldItalicSimulation.
            if (f.Kind2 == FontTableTag.Derived)
            {
                DerivedFont f1 = f as DerivedFont;
                if (f1.SimulateBold)
                {
                    if (f1.SimulateItalic)
                    {
                        OutputWriter.WriteAttributeString("StyleSimulations", "BoldItalicSimulation");
                    }
                    else
                    {
                        OutputWriter.WriteAttributeString("StyleSimulations", "BoldSimulation");
                    }
                }
                else if (f1.SimulateItalic)
                {
                    OutputWriter.WriteAttributeString("StyleSimulations", "ItalicSimulation");
                }
            }

            // si collects the Indices attribute and sb the UnicodeString attribute.
            StringBuilder si = new StringBuilder(), sb = new StringBuilder();
            double advance = 0;
            // Word spacing is added after a space, and letter spacing (op) after every glyph that
            // gets an explicit advance.
            double lastAdvance = runState.WordSpacings[0];
            double op = runState.LetterSpacings[0];
            // Counts characters since the last glyph; a value above 1 makes that glyph a cluster
            // written as "(n:1)".
            int advanceGroup = 1;
            // 0xFFFF marks "none": no glyph written yet, or a character or glyph slot with nothing
            // to emit.
            int lastChar=0xFFFF, nextChar=0xFFFF, lastNextChar=0xFFFF;

            List<GlyphLayout> gs = runState.Glyphs;
            int i;

            for (i = 0; i < gs.Count; i++)
            {
                // A Selection of -1 means no alternate glyph was chosen, so the layout's own glyph
                // index is used.
                int glyphId = gs[i].Selection;
                if (glyphId == -1)
                {
                    glyphId = gs[i].GlyphIndex;
                }

                // lastNextChar keeps the character at the previous position so the space test
                // below can see it.
                lastNextChar = nextChar;
                nextChar = runState.Text.Buffer[i];

                if (nextChar != 0xFFFF)
                {
                    // Characters above the BMP become a surrogate pair; for U+1F600 the low half
                    // is 0xDC00 + 0x200 = 0xDE00.
                    if (nextChar > 0xFFFF)
                    {
                        sb.Append((char)(HighSurrogateOffset + (nextChar >> 10)));
                        sb.Append((char)(0xDC00 + (nextChar & 0x3FF)));
                    }
                    else
                    {
                        char c = (char)nextChar;

                        if (c == '{')
                        {
                            // A UnicodeString starting with '{' must be preceded by "{}", so that
                            // prefix is written only when '{' is the first character.
                            if (sb.Length == 0)
                            {
                                sb.Append("{}");
                            }
                            sb.Append('{');
                        }
                        else
                        {
                            sb.Append(c);
                        }
                    }

                    // A character with no glyph of its own joins the cluster of the preceding
                    // glyph instead of producing an entry.
                    if (glyphId == 0xFFFF)
                    {
                        advanceGroup++;
                    }
                    else
                    {
                        // Each glyph's entry is written one step late, when the next glyph
                        // arrives, because its cluster size and trailing space are only known
                        // then.
                        if (lastChar != 0xFFFF)
                        {
                            if (advanceGroup > 1)
                            {
                                si.AppendFormat("({0}:1)", advanceGroup);
                                advanceGroup = 1;
                            }

                            // lastChar is a glyph index, not a character, so the entry starts with
                            // the glyph id.
                            si.Append(lastChar);

                            advance = op;
                            // Word spacing is added to the previous glyph only when the previous
                            // character was a space and the current one is not.
                            if (lastNextChar == (int)' ' && nextChar != (int)' ')
                            {
                                advance += lastAdvance;
                            }

                            // An advance is written only when the extra spacing is positive;
                            // otherwise the entry keeps the font's own advance.
                            if (advance > 0)
                            {
                                // Converts spacing into hundredths of an em and adds the glyph's
                                // own width in the same units; with op = 1, em size 10, width 500
                                // and 1000 units per em, 10 + 50 gives 60.
                                advance *= 100 / runState.Sizes[0];
                                advance += f.Width(lastChar) * 100 / f.UnitsPerEm;

                                si.Append(',');
                                Utils.AppendDouble(advance, si, 3);
                            }

                            si.Append(';');
                        }

                        // Records the current glyph as the one whose entry is pending.
                        lastChar = glyphId;
                        gs[i].Width(SideNames.Default);
                    }
                }
            }

            // Flushes the last pending glyph, whose entry was not yet written in the loop.
            if (lastChar != 0xFFFF)
            {
                if (advanceGroup > 1)
                {
                    si.AppendFormat("({0}:1)", advanceGroup);
                }

                si.Append(lastChar);

                // Here word spacing is added when the last character seen is a space, since no
                // following character exists.
                advance = op + (nextChar == (int)' ' ? lastAdvance : 0);
                if (advance > 0)
                {
                    advance *= 100 / runState.Sizes[0];
                    advance += f.Width(lastChar) * 100 / f.UnitsPerEm;

                    si.Append(',');
                    Utils.AppendDouble(advance, si, 3);
                }

                si.Append(';');
            }

            // Removes the trailing ';' so entries are only separated, not terminated.
            if (si.Length > 0)
            {
                si.Remove(si.Length - 1, 1);
            }

            OutputWriter.WriteAttributeString("UnicodeString", sb.ToString());
            OutputWriter.WriteAttributeString("Indices", si.ToString());

            OutputWriter.WriteEndElement();
        }

        /// <summary>
        /// Page size is given in points and converted to 96-per-inch units; a 612-point width
        /// becomes 816.
        /// </summary>
        override protected void WriteDocumentPrologue(XmlWriter writer, Page page)
        {
            double width = page.Bounds.Width * 96.0 / 72.0;
            double height = page.Bounds.Height * 96.0 / 72.0;

            writer.WriteAttributeString("Width", Utils.FormatDouble(width, Precision));
            writer.WriteAttributeString("Height", Utils.FormatDouble(height, Precision));
            writer.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
            writer.WriteAttributeString("xmlns:x", "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key");
            writer.WriteAttributeString("xml:lang", "und");
        }

        /// <summary>
        /// Writes the sequence part with a single reference to the one fixed document this writer
        /// produces.
        /// </summary>
        private void WriteDocumentSequence(PackageWriter package)
        {
            XmlTextWriter w = package.StartXmlPart
                ("FixedDocSeq.fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml");

            w.Formatting = Formatting.Indented;
            w.Indentation = 0;

            w.WriteStartDocument();

            w.WriteStartElement("FixedDocumentSequence"); // Start 'FixedDocumentSequence'

            w.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");

            w.WriteStartElement("DocumentReference"); // Start 'DocumentReference'

            w.WriteAttributeString("Source", "/Documents/1/FixedDoc.fdoc");

            w.WriteEndElement(); // End 'DocumentReference'

            w.WriteEndElement(); // End 'FixedDocumentSequence'

            w.WriteEndDocument();

            package.EndPart();
        }

        /// <summary>
        /// The root relationship always points at the document sequence; a second one to the
        /// signature origin is added only when credentials hold a certificate.
        /// </summary>
        private void WritePackageRelationships(PackageWriter package)
        {
            XmlTextWriter w = package.StartXmlPart
                ("_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml");

            w.Formatting = Formatting.Indented;
            w.Indentation = 0;

            w.WriteStartDocument();

            w.WriteStartElement("Relationships"); // Start 'Relationships'

            w.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

            w.WriteStartElement("Relationship"); // Start 'Relationship'

            w.WriteAttributeString("Target", "/FixedDocSeq.fdseq");
            w.WriteAttributeString("Id", "R0");
            w.WriteAttributeString("Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");

            w.WriteEndElement(); // End 'Relationship'

            if (package.signatureContext.Credentials != null)
            {
                if (package.signatureContext.Credentials.HasCertificate())
                {
                    w.WriteStartElement("Relationship"); // Start 'Relationship'

                    w.WriteAttributeString("Target", "/package/services/digital-signature/origin.psdsor");
                    w.WriteAttributeString("Id", "R1");
                    w.WriteAttributeString("Type", "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin");

                    w.WriteEndElement(); // End 'Relationship'
                }
            }

            w.WriteEndElement(); // End 'Relationships'

            w.WriteEndDocument();

            package.EndPart();
        }

        /// <summary>
        /// Writes an empty document structure part; WriteFixedDocument later adds a relationship to
        /// it.
        /// </summary>
        private void WriteDocumentStructure(PackageWriter package)
        {
            XmlTextWriter w = package.StartXmlPart
                ("Documents/1/Struct/DocStruct.struct", "application/vnd.ms-package.xps-documentstructure+xml");

            w.Formatting = Formatting.Indented;
            w.Indentation = 0;

            w.WriteStartDocument();

            w.WriteStartElement("DocumentStructure"); // Start 'DocumentStructure'

            w.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06/documentstructure");

            w.WriteEndElement(); // End 'DocumentStructure'

            w.WriteEndDocument();

            package.EndPart();
        }

        /// <summary>
        /// Must run after all pages, since it lists Context.Pages and their link targets.
        /// </summary>
        private void WriteFixedDocument(PackageWriter package)
        {
            XmlTextWriter w = package.StartXmlPart(
                "Documents/1/FixedDoc.fdoc",
                "application/vnd.ms-package.xps-fixeddocument+xml");

            w.Formatting = Formatting.Indented;
            w.Indentation = 0;

            w.WriteStartDocument();

            w.WriteStartElement("FixedDocument"); // Start 'FixedDocument'

            w.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");

            // Groups every locator that resolves to a page by that page, so link targets can be
            // written inside the matching PageContent.
            Dictionary<Page, List<PageLocator>> dlts = new Dictionary<Page, List<PageLocator>>();

            Page page; PageBounds pos; List<PageLocator> pageTargets;
            foreach (PageLocator target in Context.Styles.Locators)
            {
                if (target.TryGetLocation(out page, out pos))
                {
                    if (!dlts.TryGetValue(page, out pageTargets))
                    {
                        dlts.Add(page, pageTargets = new List<PageLocator>());
                    }

                    pageTargets.Add(target);
                }
            }

            foreach (Page listedPage in Context.Pages)
            {
                w.WriteStartElement("PageContent");

                // Page numbers are zero-based, so page 0 is referenced as "1.fpage", matching the
                // name WritePage uses.
                w.WriteAttributeString("Source", "/Documents/1/Pages/" + (listedPage.Number + 1) + ".fpage");

                // Pages without resolved locators get no LinkTargets element.
                if (dlts.ContainsKey(listedPage))
                {
                    List<PageLocator> lps = dlts[listedPage];
                    w.WriteStartElement("PageContent.LinkTargets");
                    foreach (PageLocator lp in lps)
                    {
                        w.WriteStartElement("LinkTarget");
                        w.WriteAttributeString("Name", PathWriter.GetName(lp.Element.Name));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                w.WriteEndElement(); // End 'PageContent'
            }

            w.WriteEndElement(); // End 'FixedDocument'

            w.WriteEndDocument();

            package.AddRelationship("Struct/DocStruct.struct");


            // The extra relationship is added only for signed output, under the same certificate
            // test used in Finish.
            if (package.signatureContext.Credentials != null)
            {
                if (package.signatureContext.Credentials.HasCertificate())
                {
                    package.AddRelationship("/xmls/xml_1.xaml"); 
                }
            }

            package.EndPart();
        }

        public bool IsDocumentBundled
        {
            get
            {
                return (false);
            }
        }

        /// <summary>
        /// Fixed document first, then resources, then signature, and Close last; the signature is
        /// written while the package is still open.
        /// </summary>
        public override void Finish()
        {
            WriteFixedDocument(package);
            WriteResources(package);


            if (package.signatureContext.Credentials != null)
            {
                if (package.signatureContext.Credentials.HasCertificate())
                {
                    package.WriteDigitalSignature();
                }
            }


            package.Close();
        }

        /// <summary>
        /// Requires Initialize to have run, since the package is created there.
        /// </summary>
        public override void WritePage(Page page)
        {
            if (FlattenPages)
            {
                page.Layout();
            }


            XmlTextWriter w = package.StartXmlPart
                ("Documents/1/Pages/" + (page.Number + 1) + ".fpage",
                "application/vnd.ms-package.xps-fixedpage+xml");

            w.Formatting = Formatting.Indented;
            // Page parts use three-space indentation, unlike the other XML parts, which use none.
            w.Indentation = 3;
            w.IndentChar = ' ';

            WritePage(w, page);

            // FontIdMap and ImageIdMap hold every resource named so far in the document, so each
            // page part gets relationships to all of them.
            foreach (String s in FontIdMap.Values)
            {
                package.AddRelationship(s);
            }


            foreach (String s in ImageIdMap.Values)
            {
                package.AddRelationship(s);
            }

            package.AddRelationship(null);
            package.EndPart();
        }

        /// <summary>
        /// After a page's content, walks its placed elements and writes a link area for each
        /// through PathWriter, using the page's document matrix.
        /// </summary>
        public override void WriteDocumentEpilogue(XmlWriter writer, Page page)
        {
            XpsWriter.PathWriter drawlinks = new XpsWriter.PathWriter(writer, GetDocumentMatrix(page));

            page.Traverse(drawlinks);
        }

        /// <summary>
        /// Sets up the base renderer first, then creates the package and writes the parts that do
        /// not depend on page content.
        /// </summary>
        public override void Initialize(System.IO.Stream stream, Log log, double scale)
        {
            base.Initialize(stream, log, scale);

            package = new PackageWriter(stream, (Dalronia.Publisher.Configuration.PdfSecurity)Context.Configuration[Dalronia.Configuration.PageSetting.PdfSecurity], SignDocument);

            WriteDocumentSequence(package);
            package.WriteContentTypes("[Content_Types].xml");
            WritePackageRelationships(package);
            WriteDocumentStructure(package);
        }

        /// <summary>
        /// Copies the base renderer's element names and renames the document root so pages are
        /// written as FixedPage elements.
        /// </summary>
        private static void InitializeNames()
        {
            foreach (KeyValuePair<DrawingCommand, string> k in ElementNames)
            {
                xpsElementNames.Add(k.Key, k.Value);
            }

            xpsElementNames[DrawingCommand.Document] = "FixedPage";
        }

        /// <summary>
        /// Page visitor that turns each visited element into a transparent Path carrying a
        /// navigation target.
        /// </summary>
        private class PathWriter : Page.IPageVisitor
        {
            private XmlWriter writer;
            private Matrix2 matrix;

            public PathWriter(System.Xml.XmlWriter writer, Matrix2 matrix)
            {
                this.writer = writer;
                this.matrix = matrix;
            }

            /// <summary>
            /// The element's bounds are mapped by the page matrix times the element's own transform
            /// before being written as path data.
            /// </summary>
            public void Visit(PlacedElement element, Matrix2 transform)
            {
                writer.WriteStartElement("Path");

                // A fully transparent fill keeps the area invisible while still giving it a shape
                // that can be clicked.
                writer.WriteAttributeString("Fill", "#00000000");

                Matrix2 linkMatrix = matrix.Multiply(transform);

                writer.WriteAttributeString("Data", FormatRectangle(linkMatrix.Transform(element.Position.Bounds)));

                // A FontResource anchor supplies the URI by its Name; an anchor without a Name
                // writes no NavigateUri.
                Dalronia.Drawing.Markup.Fragments.FontResource uriAnchor = element.Anchor as Dalronia.Drawing.Markup.Fragments.FontResource;

                if (uriAnchor != null)
                {
                    if (uriAnchor.Name != null)
                    {
                        writer.WriteAttributeString("FixedPage.NavigateUri", uriAnchor.Name);
                    }
                }
                else
                {
                    // Any other anchor is cast to ImageResource, so an anchor of a third type
                    // raises InvalidCastException; only PageLocator fragments produce a link.
                    PageLocator target = ((Dalronia.Drawing.Markup.Fragments.ImageResource)element.Anchor).Fragment as PageLocator;

                    if (target != null)
                    {
                        writer.WriteAttributeString(
                            "FixedPage.NavigateUri",
                            "../FixedDoc.fdoc#" + GetName(target.Element.Name));
                    }
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Builds a closed figure from four points, inner left/top, inner right/bottom, outer
            /// left/top and outer right/bottom, each with four decimals.
            /// </summary>
            private string FormatRectangle(IRectangleGeometry rect)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("M ");
                Utils.AppendDouble(rect.InnerLeft, sb, 4);
                sb.Append(',');
                Utils.AppendDouble(rect.InnerTop, sb, 4);
                sb.Append(" L ");
                Utils.AppendDouble(rect.InnerRight, sb, 4);
                sb.Append(',');
                Utils.AppendDouble(rect.InnerBottom, sb, 4);
                sb.Append(" L ");
                Utils.AppendDouble(rect.OuterLeft, sb, 4);
                sb.Append(',');
                Utils.AppendDouble(rect.OuterTop, sb, 4);
                sb.Append(" L ");
                Utils.AppendDouble(rect.OuterRight, sb, 4);
                sb.Append(',');
                Utils.AppendDouble(rect.OuterBottom, sb, 4);
                sb.Append(" Z ");

                return sb.ToString();
            }

            /// <summary>
            /// Turns a name into one made only of letters, digits and '_' so link targets and
            /// NavigateUri fragments match; null or empty input returns null.
            /// </summary>
            public static string GetName(string name)
            {
                if (name == null || name.Length == 0)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();

                // A leading digit gets the prefix "nr_", so "2 a" starts as "nr_2".
                if (Char.IsDigit(name[0]))
                {
                    sb.Append("nr_");
                }

                foreach (Char c in name)
                {
                    // Every other character becomes "_u" plus its code in hex without padding, so
                    // "2 a" becomes "nr_2_u20a".
                    if (!Char.IsLetterOrDigit(c) && c != '_')
                    {
                        sb.Append("_u");
                        sb.Append(((Int32)c).ToString("X"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }

                return sb.ToString();
            }
        }
    }
}
