#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Dalronia.Configuration;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Xaml;
using System.IO;
using Dalronia.Drawing.Destinations;
using Dalronia.Drawing.Destinations.Actions;

#endregion

namespace Dalronia.Publisher.Xps.Constants
{
    /// <summary>
    /// Reuses the XAML rendering of the base writer and adds XPS packaging, font embedding and
    /// Glyphs output on top of it.
    /// </summary>
    internal class XpsWriter : XamlWriter
    {

        #region Fields

        /// <summary>
        /// Created in BeginDocument; every later call writes into it, so BeginDocument must run
        /// before WritePage or FinishDocument.
        /// </summary>
        private PackageWriter package;
        /// <summary>
        /// When true, WritePage calls BuildContent on each page before rendering it.
        /// </summary>
        public bool flattenPages;   
        /// <summary>
        /// Only read when BeginDocument builds the PackageWriter, so a change takes effect only if
        /// made before that call.
        /// </summary>
        public bool compressPackage=true;

        /// <summary>
        /// Built once per type, so every instance shares the same kind-to-element map.
        /// </summary>
        private static readonly Dictionary<RenderItemKind, string> xpsElementNames = CreateElementNames();
        /// <summary>
        /// Added to the code point shifted right by 10 to give the high half of a UTF-16 surrogate
        /// pair in DrawText.
        /// </summary>
        private const int HighSurrogateBase = 55232;
        /// <summary>
        /// Byte indices visited in order by GetFontFamily; each -1 entry writes a hyphen instead of
        /// a byte.
        /// </summary>
        private static readonly int[] GuidByteOrder =
			{
				3, 2, 1, 0, -1,
				5, 4, -1,
				7, 6, -1,
				8, 9, -1,
				10, 11, 12, 13, 14, 15
			};

        #endregion

        #region .ctors

        /// <summary>
        /// Hands the XPS element map to the base class, so page items use XPS element names.
        /// </summary>
        public XpsWriter(Document2 document)
            : base(document, xpsElementNames)
        {
            // Later cast to XpsOutputSettings by UseGlyphMapping and UseOpenTypeEmbedding, so the
            // stored object must be of that type.
            outputSettings = document.settings[Dalronia.Configuration.PageSetting.Scale];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fonts are embedded as package parts, so text is written as Glyphs elements.
        /// </summary>
        protected override bool SupportsFonts
        {
            get { return true; }
        }

        /// <summary>
        /// Tells the base writer to emit opacity at group level.
        /// </summary>
        protected override bool RequiresGroupOpacity
        {
            get { return true; }
        }

        /// <summary>
        /// Lets the base writer pass text transforms on to DrawText, which writes them as
        /// RenderTransform.
        /// </summary>
        protected override bool SupportsTextTransform
        {
            get { return true; }
        }

        protected override bool UseGlyphMapping
        {
            // When true, fonts are subset in WriteFont and DrawText writes each glyph's UserIndex
            // instead of its original id.
            get { return ((XpsOutputSettings)outputSettings).SubsetFonts; }
        }

        protected bool UseOpenTypeEmbedding
        {
            get { return ((XpsOutputSettings)outputSettings).ObfuscateFonts; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Records a fresh GUID for the font in fontKeys; WriteFont reads it back, so this must run
        /// for each font before the resources are written.
        /// </summary>
        protected override string GetFontFamily(Font font)
        {
            Guid guid = Guid.NewGuid();
            fontKeys[font] = guid;

            StringBuilder sb = new StringBuilder();
            sb.Append("/Resources/Fonts/");
            if (UseOpenTypeEmbedding)
            {
                byte[] buf = guid.ToByteArray();
                foreach (int i in GuidByteOrder)
                {
                    if (i == -1)
                        sb.Append('-');
                    else
                        sb.Append(buf[i].ToString("X2"));
                }
                sb.Append(".odttf");
            }
            else
            {
                // Numbered from the count of URIs already recorded: with two fonts recorded, this
                // gives "/Resources/Fonts/Font3.ttf".
                sb.Append("Font" + (fontUris.Count + 1).ToString() + ".ttf");
            }
            return sb.ToString();
        }

        protected override string GetImageUri(Drawing.IImageResource image)
        {
            // Numbered the same way as fonts: with no images recorded, the first image becomes
            // "/Resources/Images/1." followed by its extension.
            return string.Format("/Resources/Images/{0}.{1}", imageUris.Count + 1, GetImageExtension(image as LazyImage));
        }

        private void WriteFont(Stream stream, Font font)
        {
            Guid guid = fontKeys[font];

            // Bold and italic effects are written as StyleSimulations in DrawText, so only the
            // parent font's data is embedded.
            if (font.Kind == FontKind.Slanted)
            {
                font = ((SlantedFont) font).Parent;
            }

            if (font.Kind != FontKind.TrueType)
            {
                // Only TrueType data is embedded, so any other font kind is converted first.
                font = FontConverter.Convert(font);
            }

            if (UseGlyphMapping)
            {
                // Subsetting here keeps the font consistent with the UserIndex values that
                // DrawText writes when glyph mapping is on.
                font.Subset(null);
            }

            MemoryStream fontData = new MemoryStream();
            // The font is saved to memory first because both branches below read it from position
            // zero.
            font.Save(fontData, null);
            fontData.Position = 0;

            if (UseOpenTypeEmbedding)
            {
                FontFileEncoder.EncryptStandard(fontData, stream, guid);
            }
            else
            {
                // Copies in 2048-byte chunks until Read returns zero, then flushes the part
                // stream.
                byte[] buf = new byte[2048];
                int len;
                while ((len = fontData.Read(buf, 0, buf.Length)) != 0)
                    stream.Write(buf, 0, len);
                stream.Flush();
            }

            fontData.Close();
        }

        /// <summary>
        /// Writes every collected font and image as a binary part. It runs from FinishDocument,
        /// after all pages have added their resources.
        /// </summary>
        private void WriteResources(PackageWriter package)
        {
            // Copies the font map into a list before iterating, so WriteFont runs on a fixed
            // snapshot of the entries.
            List<KeyValuePair<Font, string>> fonts = new List<KeyValuePair<Font, string>>();

            foreach (KeyValuePair<Font, string> kvp in fontUris)
            {
                fonts.Add(kvp);
            }

            for (int i = 0; i < fonts.Count; i++)
            {
                // Part names drop the leading '/' of the URI, and every font part gets the same
                // content type whichever file extension it has.
                Stream outfont = package.StartBinaryPart(fonts[i].Value.Substring(1), "application/vnd.ms-package.obfuscated-opentype");
                WriteFont(outfont, fonts[i].Key);
                package.EndBinaryPart();
            }

            foreach (KeyValuePair<Drawing.IImageResource, string> kvp in imageUris)
            {
                string mime = null;

                // Finds the content type by comparing the extension without its dot to the first
                // entry of each default pair; with no match, mime stays null.
                foreach (string[] pair in PackageWriter.ContentTypeDefaults)
                {
                    if (Path.GetExtension(kvp.Value).Remove(0, 1) == pair[0])
                    {
                        mime = pair[1];
                        break;
                    }
                }

                Stream sOutImage = package.StartBinaryPart(kvp.Value.Substring(1), mime);
                MemoryStream mImage = new MemoryStream();

                // The image is rendered into memory first and then copied whole into the part; the
                // finally block frees the buffer even if saving fails.
                try
                {
                    SaveImage(kvp.Key as LazyImage, mImage);
                    mImage.WriteTo(sOutImage);
                }
                finally
                {
                    if (mImage != null)
                    {
                        mImage.Dispose();
                    }
                }

                package.EndBinaryPart();
            }
        }

        /// <summary>
        /// Writes one run of text as a Glyphs element, with its transform, size, fill, font URI,
        /// style simulation, Unicode string and Indices list.
        /// </summary>
        protected override void DrawText(Drawing.AffineMatrix matrix, TextRenderer2.TextDrawStyle style)
        {
            output.WriteStartElement("Glyphs");
            Vector p = new Vector(matrix.OffsetX, matrix.OffsetY);
            Drawing.AffineMatrix transform;
            // Conjugates the text matrix by the current matrix, then multiplies by a matrix made
            // of the current matrix's absolute linear terms and its offset. An identity result
            // writes no RenderTransform.
            transform = currentMatrix.Multiply(matrix).Multiply(currentMatrix.Invert());
            transform = transform.Multiply(new Drawing.AffineMatrix(Math.Abs(currentMatrix.M11), Math.Abs(currentMatrix.M12),
                                                         Math.Abs(currentMatrix.M21), Math.Abs(currentMatrix.M22),
                                                         currentMatrix.OffsetX, currentMatrix.OffsetY));
            p = transform.Invert().Transform(p);
            if (!Drawing.AffineMatrix.IsIdentity(transform))
            {
                output.WriteAttributeString("RenderTransform", FormatTransform(transform));
            }

            output.WriteAttributeString("OriginX", "0");
            output.WriteAttributeString("OriginY", "0");
            // Only the first entry of FontSizes is used, both here and when scaling the advance
            // widths below.
            output.WriteAttributeString("FontRenderingEmSize", Utils.FormatNumber(style.FontSizes[0], precision));

            WriteFill(output, currentFill);

            Font font = style.Font;
            // The URI comes from the base class indexer for this font.
            output.WriteAttributeString("FontUri", this[font]);

            // Bold with leaning back gives BoldItalicSimulation, bold alone gives BoldSimulation,
            // leaning back alone gives ItalicSimulation, and neither adds no attribute.
            if (font.Kind == FontKind.Slanted)
            {
                SlantedFont slanted = (SlantedFont)font;

                if (slanted.IsBold)
                {
                    if (slanted.IsLeaningBack)
                    {
                        output.WriteAttributeString("StyleSimulations", "BoldItalicSimulation");
                    }
                    else
                    {
                        output.WriteAttributeString("StyleSimulations", "BoldSimulation");
                    }
                }
                else if (slanted.IsLeaningBack)
                {
                    output.WriteAttributeString("StyleSimulations", "ItalicSimulation");
                }
            }

            StringBuilder indices = new StringBuilder();
            StringBuilder unicode = new StringBuilder();

            // Only the first word-spacing and character-spacing values are used for the whole run.
            double last_positionX = style.WordSpacing[0];
            double last_offsetX = style.CharacterSpacing[0];

            // Counts the characters in the cluster of the glyph still pending; above 1 it is
            // written as a "(n:1)" cluster prefix.
            int ii = 1;
            // 65535 marks "no glyph pending", so the first character emits nothing and only stores
            // its glyph.
            int last_glyphID = 65535;
            int last_char = 65535;

            List<GlyphMetrics> glyphs = style.Glyphs;
            // Each glyph is written one step late: the glyph stored on the previous pass is
            // emitted once the next glyph is known, and the loop's last glyph is written after the
            // loop.
            for (int i = 0; i < glyphs.Count; i++)
            {
                int new_glyphID = (UseGlyphMapping ? glyphs[i].UserIndex : -1);
                if (new_glyphID == -1)
                    new_glyphID = glyphs[i].GlyphId;

                int pc = last_char;
                // Each character is read at the same index as its glyph, so Characters.Buffer must
                // hold at least as many entries as Glyphs.
                last_char = style.Characters.Buffer[i];

                // A character of 65535 adds nothing to either string and leaves the pending glyph
                // and cluster count as they are.
                if (last_char != 65535)
                {
                    if (last_char > 65535)
                    {
                        // Code points above 65535 are split into a high and low UTF-16 surrogate
                        // pair.
                        unicode.Append((char)(HighSurrogateBase + (last_char >> 10)));
                        unicode.Append((char)(56320 + (last_char & 1023)));
                    }
                    else
                    {
                        switch (last_char)
                        {
                            case '{':
                                // A UnicodeString that starts with '{' gets the "{}" escape in
                                // front, so it is not read as a markup extension; braces later in
                                // the string need no escape.
                                if (unicode.Length==0)
                                {
                                    unicode.Append("{}");
                                }
                                unicode.Append('{');
                                break;
                            default:
                                unicode.Append((char)last_char);
                                break;
                        }
                    }

                    // A glyph id of 65535 means this character shares the pending glyph, so the
                    // cluster grows instead of a new glyph starting. For example, two characters
                    // mapped to one ligature glyph G give "(2:1)G".
                    if (new_glyphID == 65535)
                    {
                        ii++;
                    }
                    else
                    {
                        if (last_glyphID != 65535)
                        {
                            if (ii > 1)
                            {
                                indices.AppendFormat("({0}:1)", ii);
                                ii = 1;
                            }

                            indices.Append(last_glyphID);

                            double val = last_offsetX;
                            // Word spacing is added to the pending glyph when its character was a
                            // space and the current character is not.
                            if (pc == 32 && last_char != 32)
                            {
                                val += last_positionX;
                            }

                            // An advance is written only when there is positive extra spacing; it
                            // is the spacing scaled to hundredths of the em plus the glyph's own
                            // width. With spacing 2 at size 10 and width 500 of 1000 units, 20
                            // plus 50 gives 70.
                            if (val > 0.0)
                            {
                                val *= 100.0 / style.FontSizes[0];
                                val += font.Width(last_glyphID) * 100.0 / font.UnitsPerEm;
                                indices.Append(',');
                                indices.Append(Utils.FormatNumber(val, 3));
                            }

                            indices.Append(';');
                        }
                        // The new glyph becomes the pending one and is written on a later pass or
                        // after the loop.
                        last_glyphID = new_glyphID;
                    }
                }
            }

            // Flushes the last pending glyph; here word spacing is added only when the final
            // character is a space.
            if (last_glyphID != 65535)
            {
                if (ii > 1)
                {
                    indices.AppendFormat("({0}:1)", ii);
                }

                indices.Append(last_glyphID);

                double val = last_offsetX + (last_char == 32 ? last_positionX : 0.0);
                if (val > 0.0)
                {
                    val *= 100.0 / style.FontSizes[0];
                    val += font.Width(last_glyphID) * 100.0 / font.UnitsPerEm;
                    indices.Append(',');
                    indices.Append(Utils.FormatNumber(val, 3));
                }
                indices.Append(';');
            }

            if (indices.Length > 0)
            {
                // Drops the trailing ';' left by the last glyph entry.
                indices.Remove(indices.Length - 1, 1);
            }

            output.WriteAttributeString("UnicodeString", unicode.ToString());
            output.WriteAttributeString("Indices", indices.ToString());
            output.WriteEndElement();
        }

        /// <summary>
        /// Converts the page box from points to 96-per-inch units: a 612 by 792 box becomes 816 by
        /// 1056.
        /// </summary>
        protected override void WriteRootAttributes(XmlWriter writer, PublishedPage page)
        {
            double width = page.BBox.Width * 96.0 / 72.0;
            double height = page.BBox.Height * 96.0 / 72.0;

            writer.WriteAttributeString("Width", Utils.FormatNumber(width, precision));
            writer.WriteAttributeString("Height", Utils.FormatNumber(height, precision));
            writer.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
            writer.WriteAttributeString("xmlns:x", "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key");
            writer.WriteAttributeString("xml:lang", "und");
        }

        private static void WriteDocumentSequence(PackageWriter package)
        {
            // Written first in BeginDocument; its one DocumentReference points at the fixed
            // document part that FinishDocument writes.
            XmlTextWriter xml = package.StartXmlPart("FixedDocSeq.fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml");

            xml.Formatting = Formatting.Indented;
            xml.Indentation = 0;

            xml.WriteStartDocument();
            xml.WriteStartElement("FixedDocumentSequence");
            xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");

            xml.WriteStartElement("DocumentReference");
            xml.WriteAttributeString("Source", "/Documents/1/FixedDoc.fdoc");
            xml.WriteEndElement();

            xml.WriteEndElement();
            xml.WriteEndDocument();

            package.EndPart();
        }

        private static void WriteRelationships(PackageWriter package)
        {
            // The package root relationship targets the document sequence part. A second
            // relationship to the signature origin is added only when signing is configured and
            // enabled.
            XmlTextWriter xml = package.StartXmlPart("_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml");
            xml.Formatting = Formatting.Indented;
            xml.Indentation = 0;

            xml.WriteStartDocument();
            xml.WriteStartElement("Relationships");
            xml.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

            xml.WriteStartElement("Relationship");
            xml.WriteAttributeString("Target", "/FixedDocSeq.fdseq");
            xml.WriteAttributeString("Id", "R0");
            xml.WriteAttributeString("Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
            xml.WriteEndElement();

            if (package.Signer.Configuration != null && package.Signer.Configuration.IsSigningEnabled())
            {
                xml.WriteStartElement("Relationship");
                xml.WriteAttributeString("Target", "/package/services/digital-signature/origin.psdsor");
                xml.WriteAttributeString("Id", "R1");
                xml.WriteAttributeString("Type", "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin");
                xml.WriteEndElement();
            }

            xml.WriteEndElement();
            xml.WriteEndDocument();

            package.EndPart();
        }

        private static void WriteDocumentStructure(PackageWriter package)
        {
            // Writes an empty DocumentStructure root; WriteFixedDocument adds the relationship
            // that links to it.
            XmlTextWriter xml = package.StartXmlPart("Documents/1/Struct/DocStruct.struct",
                                                              "application/vnd.ms-package.xps-documentstructure+xml");
            xml.Formatting = Formatting.Indented;
            xml.Indentation = 0;

            xml.WriteStartDocument();
            xml.WriteStartElement("DocumentStructure");
            xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
            xml.WriteEndElement();
            xml.WriteEndDocument();

            package.EndPart();
        }

        /// <summary>
        /// Builds the fixed document that lists every page part in order, and for each page the
        /// names of the link destinations that resolve to it.
        /// </summary>
        private void WriteFixedDocument(PackageWriter package)
        {
            XmlTextWriter xml = package.StartXmlPart("Documents/1/FixedDoc.fdoc",
                                                              "application/vnd.ms-package.xps-fixeddocument+xml");
            xml.Formatting = Formatting.Indented;
            xml.Indentation = 0;

            xml.WriteStartDocument();
            xml.WriteStartElement("FixedDocument");
			xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");

			Dictionary<PublishedPage, List<DeferredAction>> pms = new Dictionary<PublishedPage, List<DeferredAction>>();

			// Groups the resolved deferred actions by target page; actions that do not resolve are
			// left out, and pages with no actions get no LinkTargets element.
			foreach (DeferredAction px in document.LinkCollection.Actions)
			{
				PublishedPage p;
				BoundingBox pb;
                if (px.TryResolve(out p, out pb))
				{
					if (!pms.TryGetValue(p, out List<DeferredAction> pl))
						pms.Add(p, pl = new List<DeferredAction>());
					pl.Add(px);
				}
			}

            foreach (PublishedPage p in document.Pages)
            {
                xml.WriteStartElement("PageContent");
                // Page part names use NumberValue + 1, the same rule WritePage uses, so each
                // reference matches a written page part.
                xml.WriteAttributeString("Source", "/Documents/1/Pages/" + (p.NumberValue + 1) + ".fpage");

                if (pms.ContainsKey(p))
				{
					List<DeferredAction> pl = pms[p];
					xml.WriteStartElement("PageContent.LinkTargets");
					foreach (DeferredAction px in pl)
					{
						xml.WriteStartElement("LinkTarget");
						// Uses the same name encoding as the NavigateUri fragments written by
						// PageContentWriter.Visit, so each link matches its target.
						xml.WriteAttributeString("Name", PageContentWriter.GetName(px.Destination.Name));
						xml.WriteEndElement();
					}
					xml.WriteEndElement();
				}

                xml.WriteEndElement();
            }
            xml.WriteEndElement();

            xml.WriteEndDocument();

            package.AddRelationship("Struct/DocStruct.struct");
            if (package.Signer.Configuration != null && package.Signer.Configuration.IsSigningEnabled())
            {
                package.AddRelationship("/xmls/xml_1.xaml");
            }
            package.EndPart();
        }

		/// <summary>
		/// Returns false: the fixed document and resource parts are only written in FinishDocument,
		/// after every page is known.
		/// </summary>
		public override bool IsIncremental
		{
			get { return false; }
		}

		public override void FinishDocument()
        {
            // Resources are written after the fixed document, and the signature after both, before
            // the package is closed.
            WriteFixedDocument(package);
            WriteResources(package);

            if (package.Signer.Configuration != null && package.Signer.Configuration.IsSigningEnabled())
            {
                package.WriteSignature();
            }
            package.Close();
        }

        public override void WritePage(PublishedPage page)
        {
            // Builds the page content first when flattening is requested.
            if (flattenPages) page.BuildContent();

            XmlTextWriter xml = package.StartXmlPart("Documents/1/Pages/" + (page.NumberValue + 1) + ".fpage",
                                                              "application/vnd.ms-package.xps-fixedpage+xml");
            xml.Formatting = Formatting.Indented;
            xml.Indentation = 3;
            xml.IndentChar = ' ';
            WritePage(xml, page);

            // Adds a relationship for every font and image URI collected so far, which includes
            // those of earlier pages.
            foreach (string str in fontUris.Values)
                package.AddRelationship(str);

            foreach (string str in imageUris.Values)
                package.AddRelationship(str);

            package.AddRelationship(null);

            package.EndPart();
        }

		public override void WriteAnnotations(XmlWriter writer, PublishedPage page)
		{
			// Each link on the page is turned into a Path by the visitor, using the page
			// transform.
			PageContentWriter visitor=new PageContentWriter(writer, GetPageTransform(page));
			page.VisitLinks(visitor);
		}

		public override void BeginDocument(Stream stream, Log log, double scale)
        {
            // Creates the package with the compression flag, then writes the sequence, content
            // types, root relationships and structure parts before any page.
            base.BeginDocument(stream, log, scale);
            package = new PackageWriter(stream, (SecuritySettings)document.settings[Dalronia.Configuration.PageSetting.Orientation],compressPackage);

            WriteDocumentSequence(package);
            package.WriteContentTypes("[Content_Types].xml");
           
            WriteRelationships(package);
            WriteDocumentStructure(package);
        }

        /// <summary>
        /// Copies the base XAML element names and replaces the page element with FixedPage.
        /// </summary>
        private static Dictionary<RenderItemKind, string> CreateElementNames()
		{
		    Dictionary<RenderItemKind, string> names = new Dictionary<RenderItemKind, string>();
			foreach (KeyValuePair<RenderItemKind, string> kv in XamlWriter.elementNames)
			    names.Add(kv.Key, kv.Value);
		    names[RenderItemKind.Page] = "FixedPage";
		    return names;
        }
	    #endregion


        /// <summary>
        /// Link visitor that writes each link area as an invisible Path that carries a navigation
        /// URI.
        /// </summary>
        private class PageContentWriter : PublishedPage.ILinkVisitor
		{
			private readonly XmlWriter writer;
			private readonly Drawing.AffineMatrix pageTransform;

			public PageContentWriter(XmlWriter xmlWriter, Drawing.AffineMatrix transform)
			{
				writer = xmlWriter;
				pageTransform = transform;
			}

			public void Visit(Link link, Drawing.AffineMatrix matrix)
			{
				writer.WriteStartElement("Path");

				// Fully transparent fill, so the link area can be clicked but is not seen.
				writer.WriteAttributeString("Fill", "#00000000");

				// Combines the link's matrix with the page transform to place the link box in page
				// coordinates.
				Drawing.AffineMatrix linkTransform = Drawing.AffineMatrix.Multiply(matrix, pageTransform);

				writer.WriteAttributeString("Data", FormatPath(linkTransform.Transform(link.Position)));

				NamedDestinationAction namedAction = link.Anchor as NamedDestinationAction;
				if (namedAction != null)
				{
					// An external named action without a URI still writes a Path, but with no
					// NavigateUri.
					if (namedAction.Uri != null)
						writer.WriteAttributeString("FixedPage.NavigateUri", namedAction.Uri);
				}
				else
				{
					// Any other anchor is cast to GoToAction; only a DeferredAction target gets a
					// fragment link into the fixed document.
					DeferredAction px = ((GoToAction)link.Anchor).Target as DeferredAction;
					if (px != null)
						writer.WriteAttributeString("FixedPage.NavigateUri", "../FixedDoc.fdoc#" + PageContentWriter.GetName(px.Destination.Name));
				}

				writer.WriteEndElement();
			}

			/// <summary>
			/// Writes a closed four-point figure: the inner left-top, inner right-bottom, outer
			/// left-top and outer right-bottom corners, each to four decimals.
			/// </summary>
			private static string FormatPath(IBoxGeometry box)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("M ");
				sb.Append(Utils.FormatNumber(box.InnerLeft, 4));
				sb.Append(',');
				sb.Append(Utils.FormatNumber(box.InnerTop, 4));
				sb.Append(" L ");
				sb.Append(Utils.FormatNumber(box.InnerRight, 4));
				sb.Append(',');
				sb.Append(Utils.FormatNumber(box.InnerBottom, 4));
				sb.Append(" L ");
				sb.Append(Utils.FormatNumber(box.OuterLeft, 4));
				sb.Append(',');
				sb.Append(Utils.FormatNumber(box.OuterTop, 4));
				sb.Append(" L ");
				sb.Append(Utils.FormatNumber(box.OuterRight, 4));
				sb.Append(',');
				sb.Append(Utils.FormatNumber(box.OuterBottom, 4));
				sb.Append(" Z ");
				return sb.ToString();
			}


			/// <summary>
			/// Turns a destination name into a link target name. Null or empty gives null, a
			/// leading digit adds "nr_", and any character other than a letter, digit or '_'
			/// becomes "_u" plus its hex code. For example, "3 a" becomes "nr_3_u20a".
			/// </summary>
			public static string GetName(string name)
			{
				if (string.IsNullOrEmpty(name))
					return null;

				StringBuilder sb = new StringBuilder();
				if (char.IsDigit(name[0]))
					sb.Append("nr_");
				foreach (char c in name)
					if (!char.IsLetterOrDigit(c) && c != '_')
					{
						sb.Append("_u");
						sb.Append(((int)c).ToString("X"));
					}
					else
						sb.Append(c);
				return sb.ToString();
			}
		}
	}
}
