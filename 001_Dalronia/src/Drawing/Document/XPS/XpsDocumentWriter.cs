/*
 * Builds an XPS package as a zip archive from the pages collected on this writer. AddPage appends
 * FixedPageWriter objects to pageList. Save then writes the package parts in a fixed order: the
 * sequence, content types, root relationships, document structure with outline, and the fixed
 * document listing each page and its link targets. After those come each page and the shared
 * resources and relationships held in one PartName. PositionedPage places one page onto another by
 * recording a transform and state snapshot, and by redrawing each of the placed page's levels as a
 * symbol.
 */
using DocumentWriterBase = Dalronia.Drawing.Document.DocumentContext;
using WriterContext = Dalronia.Drawing.FontProvider;
using WriterOptions = Dalronia.Drawing.Document.DocumentMerger;
using ContextBase = Dalronia.Drawing.Document.Page2;
using PageHandle = Dalronia.Drawing.Document.PageBase;
using LayerBase = Dalronia.Drawing.Document.ContentWriter;
using NestingLevel = Dalronia.Drawing.Document.OutlineLevel;
using OutlineNode = Dalronia.Drawing.Document.Bookmark;
using OutlineTarget = Dalronia.Drawing.Document.Destination;
using LinkTarget = Dalronia.Drawing.Document.PageLocation;
using PositionRecord = Dalronia.Drawing.Document.PageVisit;
using Transform = Dalronia.Drawing.AffineMatrix;
using FontInfo = Dalronia.Drawing.Fonts2.FontInfo;
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;
using Dalronia.Core;
using Dalronia.Filters.Zip;
using Dalronia.Fonts;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Fonts2;

namespace Dalronia.Drawing.Document.XPS
{
	using Formatting = System.Xml.Formatting;
	using Encoding = System.Text.Encoding;
using Rectangle2 = Dalronia.Core.Rectangle2;
	//#########################################################################
	class XpsDocumentWriter : DocumentWriterBase
	{
		//#######################################################################
        static string[][] _content_types =
            new string[][]
            {
                new string[2] { "rels", "application/vnd.openxmlformats-package.relationships+xml" },
                new string[2] { "fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml" },
                new string[2] { "xml", "application/vnd.ms-printing.printticket+xml" },
                new string[2] { "fdoc", "application/vnd.ms-package.xps-fixeddocument+xml" },
                new string[2] { "fpage", "application/vnd.ms-package.xps-fixedpage+xml" },
                new string[2] { "odttf", "application/vnd.ms-package.obfuscated-opentype" },
                new string[2] { "struct", "application/vnd.ms-package.xps-documentstructure+xml" },
                new string[2] { "JPG", "image/jpeg" },
                new string[2] { "PNG", "image/png" },
                new string[2] { "TIF", "image/tiff" },
            };
		//#######################################################################
		PartName _document_resources;
		private ArrayList _outline = new ArrayList();
		//#######################################################################
		public XpsDocumentWriter(WriterContext document, WriterOptions physical) : base(document, physical)
		{
	        // The context's FontRequested event is routed to IsLinkedTarget, and clipping to the
	        // page is turned on. The resource root "/Documents/1/" matches the document paths that
	        // Save writes.
	        document.FontRequested += new NodePredicate(IsLinkedTarget);
	        document.ClipToPage = true;
	        _document_resources = new PartName("/Documents/1/");
		}
		//-----------------------------------------------------------------------
		public override ContextBase CreatePage(Rectangle2 size)
		{
			// The PositionedPage made here is not added to pageList, unlike the result of AddPage.
			return new PositionedPage(this, size);
		}
		//-----------------------------------------------------------------------
		public override PageHandle AddPage(Rectangle2 size)
		{
			// The page number is pageList.Count before the add, so numbering starts at zero. The
			// first page is 0 and Save names it "1.fpage".
			FixedPageWriter result = new FixedPageWriter(this, pageList.Count, size);
			pageList.Add(result);
			return result;
		}
		//-----------------------------------------------------------------------
        public override PenStyle CreateStrokeStyle(bool type)
        {
            // The defaults are black stroke and fill, width 1, identity matrices, a miter limit of
            // 10, and a dash array with a single zero entry.
            PenStyle result = new XpsPenStyle();
            result.Stroke = new RgbColor(0,0,0);
            result.Fill = new RgbColor(0,0,0);
            result.Width = 1;
            result.Transform = new Transform();
            result.LineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
            result.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
            result.DashArray = new double[1];
            result.MiterLimit = 10;
            
            result.Text.HorizontalScale = 1;
            result.Text.RenderMode = PageFlags.Right; 
            result.Text.Matrix = new Transform();

            return result;
        }
		//-----------------------------------------------------------------------
		string GeneratePartName(OutlineTarget entry)
		{
			return null;
		}
		//-----------------------------------------------------------------------
		internal string GetName(string name)
		{
			// Null or empty names yield null rather than an empty string.
			if (name == null || name.Length == 0) {
				return null;
			}
			StringBuilder result = new StringBuilder();
			// A leading digit gets a prefix, so "1a" becomes "nr_1a".
			if (char.IsDigit(name[0])) {
				result.Append("nr_");
			}
			foreach (char c in name) {
				// Any character that is not a letter, digit or underscore becomes "_u" plus its
				// hexadecimal code. For example, "a-b" becomes "a_u2Db", because '-' is 0x2D.
				if (!char.IsLetterOrDigit(c) && c != '_') {
					result.Append("_u");
					result.Append(((int) c).ToString("X"));
				} else {
					result.Append(c);
				}
			}
			return result.ToString();
		}
		//-----------------------------------------------------------------------
		public override bool IsSupported(IFont context)
		{
			// No font is reported as supported, whatever is passed.
			return false;
		}
		//-----------------------------------------------------------------------
		private void WriteOutlineEntry(OutlineNode root, XmlTextWriter xml, int level)
		{
			// Each entry is written as an empty element, and its children follow as siblings
			// rather than nested elements. Depth is carried only by OutlineLevel, which is left
			// out at level 1, so a child of a top-level entry gets OutlineLevel="2".
			xml.WriteStartElement("OutlineEntry");
			xml.WriteAttributeString("Description", root.Title);
			xml.WriteAttributeString("OutlineTarget", GeneratePartName(root.Target));
			if (level > 1) {
				xml.WriteAttributeString("OutlineLevel", level.ToString());
			}
			xml.WriteEndElement();

			foreach (OutlineNode item in root.Items) {
				WriteOutlineEntry(item, xml, level + 1);
			}
		}
		//-----------------------------------------------------------------------
		public override void Save(Stream stream, string path, Dalronia.Core.DocumentEncryption config, bool store)
		{
			// A document with no pages throws instead of writing a package.
			if (pageList.Count == 0) {
				throw new Error("Can not save empty XPS document.", null);
			}
			ZipOutputStream zip = new ZipOutputStream(stream);
			// The ZipOutputStream is set not to own the caller's stream.
			zip.IsStreamOwner = false;
			{
				// Every part follows the same steps: PutNextEntry, a fresh XmlTextWriter over the
				// zip, Flush, then CloseEntry. Flush must come before CloseEntry so the buffered
				// XML lands in this entry. The XmlTextWriter is never closed, because closing it
				// would close the zip stream too.
				ZipEntry entry = new ZipEntry("FixedDocSeq.fdseq");
				entry.CompressionMethod = CompressionMethod.Deflated;
				zip.PutNextEntry(entry);
				XmlTextWriter xml = new XmlTextWriter(zip, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				// Indented formatting with an indentation of zero gives line breaks with no
				// leading spaces.
				xml.Indentation = 0;
				xml.WriteStartDocument();
				xml.WriteStartElement("FixedDocumentSequence");
				xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
				xml.WriteStartElement("DocumentReference");
				// This points at the fixed document part written further down in this method.
				xml.WriteAttributeString("Source", "/Documents/1/FixedDocument.fdoc");
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndDocument();
				xml.Flush();
				zip.CloseEntry();
			}
			{
				ZipEntry entry = new ZipEntry("[Content_Types].xml");
				entry.CompressionMethod = CompressionMethod.Deflated;
				zip.PutNextEntry(entry);
				XmlTextWriter xml = new XmlTextWriter(zip, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 0;
				xml.WriteStartDocument();
				xml.WriteStartElement("Types");
				xml.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/content-types");
				// One Default element is written for each extension in _content_types.
				foreach (string[] contentType in _content_types) {
					xml.WriteStartElement("Default");
					xml.WriteAttributeString("Extension", contentType[0]);
					xml.WriteAttributeString("ContentType", contentType[1]);
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
				xml.WriteEndDocument();
				xml.Flush();
				zip.CloseEntry();
			}
			{
				ZipEntry entry = new ZipEntry("_rels/.rels");
				entry.CompressionMethod = CompressionMethod.Deflated;
				zip.PutNextEntry(entry);
				XmlTextWriter xml = new XmlTextWriter(zip, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 0;
				xml.WriteStartDocument();
				xml.WriteStartElement("Relationships");
				xml.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");
				xml.WriteStartElement("Relationship");
				// The single root relationship, R0, points the package at the sequence part.
				xml.WriteAttributeString("Target", "/FixedDocSeq.fdseq");
				xml.WriteAttributeString("Id", "R0");
				xml.WriteAttributeString("Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndDocument();
				xml.Flush();
				zip.CloseEntry();
			}
			{
				ZipEntry entry = new ZipEntry("Documents/1/Struct/DocStruct.struct");
				entry.CompressionMethod = CompressionMethod.Deflated;
				zip.PutNextEntry(entry);
				XmlTextWriter xml = new XmlTextWriter(zip, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 0;
				xml.WriteStartDocument();
				xml.WriteStartElement("DocumentStructure");
				xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
				{
					// The root bookmark itself is never written, only its items. When it has none,
					// the DocumentStructure element is left empty.
					OutlineNode root = Settings.BuildBookmarks(this);
					if (root.Items.Count > 0)
					{
						xml.WriteStartElement("DocumentStructure.Outline");
						xml.WriteStartElement("DocumentOutline");
						foreach (OutlineNode item in root.Items) {
							WriteOutlineEntry(item, xml, 1);
						}
						xml.WriteEndElement();
						xml.WriteEndElement();
					}
					// This closes DocumentStructure in both cases, with or without an outline.
					xml.WriteEndElement();
					xml.WriteEndDocument();
					xml.Flush();
					zip.CloseEntry();
				}
			}
			{
				ZipEntry entry = new ZipEntry("Documents/1/FixedDocument.fdoc");
				entry.CompressionMethod = CompressionMethod.Deflated;
				zip.PutNextEntry(entry);
				XmlTextWriter xml = new XmlTextWriter(zip, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 0;
				xml.WriteStartDocument();
				xml.WriteStartElement("FixedDocument");
				xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
				// The table maps a page number to an ArrayList of LinkTarget values. It is filled
				// here and reused when each page is saved.
				Hashtable hash = new Hashtable();
				{
					foreach (IDocumentNode vars in placedDocs) {
						foreach (NamedAnchor item in vars.Properties.Values) {
							LinkTarget[] namedDestinations = Settings.MergeAnchors(item);
							foreach (LinkTarget namedDestination in namedDestinations) {
								ArrayList list = hash[namedDestination.Page.PageNumber] as ArrayList;
								if (list == null) {
									hash[namedDestination.Page.PageNumber] = list = new ArrayList();
								}
								list.Add(namedDestination);
								// The break keeps only the first destination returned for each
								// anchor.
								break;
							}
						}
					}
					foreach (FixedPageWriter page in pageList) {
						xml.WriteStartElement("PageContent");
						// The file name is one-based: page number 0 is written as
						// "/Documents/1/Pages/1.fpage".
						xml.WriteAttributeString("Source", "/Documents/1/Pages/" + (page.PageNumber + 1).ToString() + ".fpage");
						ArrayList list = hash[page.PageNumber] as ArrayList;
						// Pages with no collected targets get no PageContent.LinkTargets element.
						if (list != null) {
							xml.WriteStartElement("PageContent.LinkTargets");
							foreach (LinkTarget namedDestination in list) {
								xml.WriteStartElement("LinkTarget");
								// Names pass through GetName so they follow the same escaping
								// rules as everywhere else.
								xml.WriteAttributeString("Name", GetName(namedDestination.Name));
								xml.WriteEndElement();
							}
							xml.WriteEndElement();
						}
						xml.WriteEndElement();
					}
					xml.WriteEndElement();
					xml.WriteEndDocument();
					xml.Flush();
					zip.CloseEntry();
				}

				// Pages are written only after the fixed document entry is closed. Each page gets
				// its own target list, or null when it has none.
				foreach (FixedPageWriter page in pageList) {
					page.Save(zip, hash[page.PageNumber] as ArrayList);
				}
				
				// Resources are written before relationships, both from the PartName that every
				// PositionedPage shares through ChildWriter.
				_document_resources.WriteResources(zip);
				_document_resources.WriteRelationships(zip);

				// Closing finishes the archive. It runs only after all entries are written.
				zip.Close();
			}	
		}
		//#######################################################################
		public bool IsLinkedTarget(FontInfo image)
		{
			// Only a CachedFontInfo can count as a match. Its IsValid flag decides the answer.
			if (!(image is CachedFontInfo)) {
				return false;
			}
			CachedFontInfo bookmark = (CachedFontInfo) image;
			return bookmark.IsValid;
		}
		//#######################################################################
		public  ArrayList Outlines
		{ 
			get {
                return _outline; 
            } 
			set {
                // The setter replaces the list outright and does not copy or merge it.
                _outline = value; 
            } 			
		}
		//-----------------------------------------------------------------------
		internal PartName Part
		{ 
			get {
                return _document_resources; 
            } 			
		}
		//-----------------------------------------------------------------------
		public string DocumentPath
		{
			get {
				// This is the same folder prefix used by the part paths in Save, without the
				// leading slash.
				return "Documents/1";
			}			
		}
		//#######################################################################
	}
	//#########################################################################
	class PositionedPage : ContextBase
	{
		//#######################################################################
		internal ChildWriter writer;

		//#######################################################################
		public PositionedPage(XpsDocumentWriter part, Rectangle2 size) : base(part, size)
		{
			// The child writer takes the document's PartName, so resources from every page collect
			// in one place and are written once by Save.
			writer = new ChildWriter(part.Part);
			// The default writer is the level for a fresh NestingLevel. CreateLevel builds it as
			// an XpsWriter.
			Writer = this[new NestingLevel()];
		}
		//-----------------------------------------------------------------------
		protected override LayerBase CreateLevel(NestingLevel level)
		{
			return new XpsWriter(this, level);
		}
		//-----------------------------------------------------------------------
		public override void AddPosition(ContextBase visual, Rectangle2 position, NestingLevel level)
		{
			// The current transform is cloned and multiplied by the mapping from the visual's
			// bounds to the target rectangle. This leaves the writer's own state unchanged.
			Transform matrix = Writer.State.Transform.Clone();
			matrix.Multiply(Transform.FromRectangles(visual.Bounds, position));
			// The state stack is cloned so that later pushes and pops on this page do not alter
			// the recorded placement. The record is then stored both on the visual and in this
			// page's entries.
			PositionRecord executable = new PositionRecord(this, matrix, Writer.Level, stateStack.Clone() as Stack);
			visual.Positions.Add(executable);
			entries.Add(executable);
			PositionedPage sub = visual as PositionedPage;
			if (sub != null) {
				// For a placed PositionedPage, each of its levels is finished and then drawn as a
				// symbol into the matching level here. The target level is chosen by ResolveLevel
				// and bracketed by Begin and End.
				foreach (XpsWriter cloneVisual in sub.LevelValues) {
					XpsWriter lp = (XpsWriter) this[ResolveLevel(cloneVisual, level)];
					cloneVisual.Finish();
					lp.Begin();
					lp.DrawSymbol(cloneVisual, position);
					lp.End();
				}
			}
		}
		//#######################################################################
	}
}
