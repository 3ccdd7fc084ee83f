/*
 * Reads parts of a WordML document from a shared WordMlReader: page size, margins, numbering, page
 * borders, columns, title-page and even/odd-header switches, header and footer content, run text
 * and document properties. Most classes follow one pattern: the reader constructor calls
 * InitializeDefaults and then Load, where each attribute that is present and non-empty replaces
 * its default. Header and footer parts own a pair of StringWriter buffers wrapped in FoWriter
 * objects and pass them to nested table, section and paragraph writers, while RunParser hands each
 * text element to TextContentCopier. The reader's position is state that all of them share, so a
 * Load expects the reader on its element's start tag, and the loops that skip to the matching end
 * tag keep the caller from re-reading child nodes.
 */
using System;
using System.Xml; 
using System.IO;


namespace Dalronia.WordML { 
		/*	<w:r>
					...
					<w:t>Aloha!</w:t>
				</w:r>	*/
	internal class RunParser { 
		/// <summary>
		/// Parsing happens entirely in the constructor and the object keeps no state, so creating
		/// it is what consumes the run element from the reader.
		/// </summary>
		public RunParser(WordMlReader xmlr, FoWriter bodyWriter,FoWriter copyWriter) {
			InitializeDefaults();
			Load(xmlr,bodyWriter,copyWriter);
		}

		/// <summary>
		/// MoveToElement returns the reader from any attribute to the run element, so
		/// IsEmptyElement reports on the element itself.
		/// </summary>
		protected void Load(WordMlReader xmlr, FoWriter bodyWriter,FoWriter copyWriter) {
			xmlr.MoveToElement();

			// An empty run has no end tag, so entering the loop would read on into following
			// content looking for one.
			if (!(xmlr.IsEmptyElement)) {
				// The loop ends on the end tag whose local name is "r", so a prefixed name such
				// as "w:r" matches this test as well.
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.LocalName.Equals("r"))) { 
					// Only children whose local name is "t" are handled; other run children are
					// read past node by node.
					switch (xmlr.LocalName) { 
						case "t":
							// The copier does its work in its constructor and leaves the reader on
							// the closing tag of "t", so the next Read here continues with the
							// following run child.
							TextContentCopier copier=new TextContentCopier(xmlr,bodyWriter, copyWriter);
							break;
					}
				}
			}
		}
		protected void InitializeDefaults(){}
	}

	/// <summary>
	/// Copies the text of a text element into a writer, consuming the reader up to the element's
	/// closing tag.
	/// </summary>
	internal class TextContentCopier {
		public TextContentCopier(WordMlReader xmlr, FoWriter bodyWriter,FoWriter copyWriter) {
			InitializeDefaults();
			Load(xmlr,bodyWriter,copyWriter);
		}

		/// <summary>
		/// Only copyWriter receives the text. Consecutive text-like nodes are joined by ReadString,
		/// so a text node "Alo" followed by a CDATA node "ha!" arrives as the single string
		/// "Aloha!".
		/// </summary>
		protected void Load(WordMlReader xmlr, FoWriter bodyWriter,FoWriter copyWriter) {
			xmlr.MoveToElement();

			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.LocalName.Equals("t"))) {
					if (	XmlNodeType.CDATA==xmlr.NodeType || 
						XmlNodeType.Entity==xmlr.NodeType ||
						XmlNodeType.EntityReference==xmlr.NodeType ||
						XmlNodeType.Text==xmlr.NodeType ||
						XmlNodeType.SignificantWhitespace==xmlr.NodeType ||
						XmlNodeType.Whitespace==xmlr.NodeType) {
						// ReadString leaves the reader on the first node that is not text, usually
						// the closing "t" tag, rather than on the text it read.
						string text=xmlr.ReadString();
						copyWriter.WriteString(text);
					}
					// This check is needed because ReadString has already moved onto the closing
					// tag; without it, the Read in the loop condition would step past that tag and
					// the loop would run on into the rest of the run.
					if (XmlNodeType.EndElement==xmlr.NodeType && xmlr.LocalName.Equals("t")) {
						return;
					}
				}
			}
		}

		protected void InitializeDefaults(){}
	}

	/// <summary>
	/// Stores the text of one document-property element on the reader itself, so the value travels
	/// with the reader to later code.
	/// </summary>
	internal class DocumentPropertyParser {
		public DocumentPropertyParser() { 
			InitializeDefaults();
		}

		public DocumentPropertyParser(WordMlReader xmlr) {
			InitializeDefaults();

			ParseProperty(xmlr);
		}

		/// <summary>
		/// Expects the reader on the property element; ReadString returns its text content and
		/// moves past it, and an empty element yields an empty string.
		/// </summary>
		protected void ParseProperty(WordMlReader xmlr) {
			xmlr.MoveToElement();

			// The switch uses the local name, so the namespace prefix does not affect which branch
			// runs; names not listed go through the default branch.
			switch (xmlr.LocalName) { 
				case "Title":
					xmlr.Author=xmlr.ReadString();
					break;
				case "Subject":
					xmlr.Title=xmlr.ReadString();
					break;
				case "Author":
					xmlr.Subject=xmlr.ReadString();
					break;
				case "Keywords":
					xmlr.Keywords=xmlr.ReadString();
					break;
				case "Description":
					xmlr.description=xmlr.ReadString();
					break;
				case "LastAuthor":
					xmlr.Creator=xmlr.ReadString();
					break;
				case "Revision":
					xmlr.Company=xmlr.ReadString();
					break;
				case "TotalTime":
					xmlr.Manager=xmlr.ReadString();
					break;
				case "Created":
					xmlr.Template=xmlr.ReadString();
					break;
				case "LastSaved":
					xmlr.Creator=xmlr.ReadString();
					break;
				case "Pages":
					xmlr.Generator=xmlr.ReadString();
					break;
				case "Words":
					xmlr.Language=xmlr.ReadString();
					break;
				case "Characters":
					xmlr.Culture=xmlr.ReadString();
					break;
				case "Category":
					xmlr.Category=xmlr.ReadString();
					break;
				case "Company":
					xmlr.Version=xmlr.ReadString();
					break;
				case "HyperlinkBase":
					xmlr.Publisher=xmlr.ReadString();
					break;
				case "Lines":
					xmlr.Copyright=xmlr.ReadString();
					break;
				case "Paragraphs":
					xmlr.Remarks=xmlr.ReadString();
					break;
				case "CharactersWithSpaces":
					xmlr.Status=xmlr.ReadString();
					break;
				case "Version":
					xmlr.Identifier=xmlr.ReadString();
					break;
				default:
					xmlr.Author=xmlr.ReadString();
					break;
				}
		}

		protected void InitializeDefaults(){}
	}

	/// <summary>
	/// Holds section column settings as strings; attributes the document leaves out keep the
	/// defaults from InitializeDefaults.
	/// </summary>
	internal class ColumnSettings {
		private string spacing;
		private string count;
		private string separator; // '|' - line separator
		private string equalWidth;

		public ColumnSettings() {
			InitializeDefaults();
		}

		/// <summary>
		/// Copies the four values from another instance; a null source leaves the defaults in
		/// place.
		/// </summary>
		public ColumnSettings(ColumnSettings cols) {
			InitializeDefaults();
			if (cols==null)
				return;

			spacing=cols.GetSpacing();
			count=cols.GetCount();
			separator=cols.GetSeparator();
			equalWidth=cols.GetEqualWidth();
		}

		public ColumnSettings(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// Each attribute overrides its default only when present and non-empty, so w:num="" still
		/// leaves count at "1".
		/// </summary>
		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:space");
				if (f!=null && f.Length!=0)
					spacing=f;

				f=xmlr.GetAttribute("w:num");
				if (f!=null && f.Length!=0)
					count=f;

				f=xmlr.GetAttribute("w:sep");
				if (f!=null && f.Length!=0)
					separator=f;

				f=xmlr.GetAttribute("w:equalWidth");
				if (f!=null && f.Length!=0)
					equalWidth=f;
			}

			// MoveToElement makes sure the reader is on the element before IsEmptyElement is
			// tested.
			xmlr.MoveToElement();

			// Child nodes of w:cols are not stored in this object; the empty loop only skips them
			// so the caller resumes after the closing tag.
			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:cols"))) {
				}
			}
		}
		// Accesors
		public string GetSpacing() {
			return spacing;
		}
		/// <summary>
		/// Another name for GetSpacing, returning the same string.
		/// </summary>
		public string GetSpace() { return GetSpacing(); }
		public string GetCount() {
			return count;
		}
		public string GetSeparator() {
			return separator;
		}
		public string GetEqualWidth() {
			return equalWidth;
		}

		/// <summary>
		/// These stand when the element lacks an attribute: count "1" with spacing "0" describes a
		/// single column.
		/// </summary>
		protected void InitializeDefaults() {
			spacing="0";
			count="1";
			separator="off";
			equalWidth="off";
		}
	}

		/*   	<!-- Define container for evenAndOddHeaders element. (§2.6.3) -->

		<complexType name="CT_OnOff">
			<attribute name="val" type="ST_OnOff" use="optional"/>
		</complexType>

		<complexType name="CT_EvenOddHeaders">
				<attribute name="val" type="ST_OnOff" use="optional"/>
		</complexType>
		<element name="evenAndOddHeaders" type="CT_EvenOddHeaders"/>
	*/
	internal class EvenOddHeaderSetting {
		/// <summary>
		/// False until an element is loaded; only the reader constructor sets it.
		/// </summary>
		private bool enabled;

		public EvenOddHeaderSetting() {
			InitializeDefaults();
		}

		public EvenOddHeaderSetting(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// The element's presence alone turns the setting on; no attribute is read.
		/// </summary>
		protected void Load(WordMlReader xmlr) {
			enabled=true;
			xmlr.MoveToElement();

			// A non-empty element's children are skipped up to its closing tag so the caller
			// continues after it.
			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:evenAndOddHeaders"))) {
					if (XmlNodeType.EndElement==xmlr.NodeType && xmlr.Name.ToLower().Equals("w:evenAndOddHeaders")) {
						return;
					}
				}
			}
		}

		public bool IsEnabled() {
			return enabled;
		}

		protected void InitializeDefaults() {
			enabled=false;
		}
	}

	/*
		<complexType name="CT_HdrFtr">
			<sequence>
				<group ref="EG_ContentBlockContent" minOccurs="0" maxOccurs="unbounded"/>
			</sequence>
			<attribute name="type" type="ST_HdrFtr" use="optional"/>
		</complexType>
		
		<element name="footer" type="CT_HdrFtr"/>
	*/
	internal class FooterPart {
		/// <summary>
		/// bodyBuffer collects what nested writers send through bodyWriter, and copyBuffer collects
		/// copyWriter output; each FoWriter writes into the StringWriter declared next to it.
		/// </summary>
		private System.IO.StringWriter bodyBuffer;
		private FoWriter bodyWriter;

		private System.IO.StringWriter copyBuffer;
		private FoWriter copyWriter;

		private string type;

		public FooterPart() { 
			InitializeDefaults();
		}

		/// <summary>
		/// The new part shares the old part's two StringWriter buffers rather than copying them:
		/// fresh FoWriters wrap the same buffers, so text written through either part lands in the
		/// same place. old must not be null, as it is read without a check.
		/// </summary>
		public FooterPart(FooterPart old) {
			InitializeDefaults();
			copyBuffer=old.GetCopyBuffer();
			bodyBuffer=old.GetBodyBuffer();
			copyWriter=new FoWriter(copyBuffer);
			bodyWriter=new FoWriter(bodyBuffer);
			type=old.GetType();
		}

		public FooterPart(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// isInList is raised on the shared reader while the footer content is parsed, so code
		/// reached from the nested writers can see it, and it is lowered once the loop ends.
		/// </summary>
		protected void Load(WordMlReader xmlr) {
			xmlr.isInList=true;

			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:type");
				if (f!=null && f.Length!=0)
					type=f;

			}
			xmlr.MoveToElement();

			// Each recognized child is handed to a writer built on this part's two FoWriters;
			// those writers read their own element from the shared reader, and other nodes are
			// passed over until the closing w:ftr tag.
			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:ftr"))) {
					switch (xmlr.Name) {
						case "w:tbl":
							TableWriter table=new TableWriter(xmlr,bodyWriter, copyWriter);
							break;
						case "wx:pBdrGroup":
							SectionWriter section=new SectionWriter(xmlr,bodyWriter, copyWriter);
							break;
						case "w:p":
							ParagraphReader paragraph=new ParagraphReader(xmlr,bodyWriter, copyWriter);
							break;
					}
				}
			}

			xmlr.isInList=false;
		}
		
		public System.IO.StringWriter GetBodyBuffer() {
			return bodyBuffer;
		}
		public System.IO.StringWriter GetCopyBuffer() {
			return copyBuffer;
		}
		public string GetType() {
			return type;
		}
		public void SetType(string value) {
			type=value;
		}

		/// <summary>
		/// Each part gets its own fresh buffers, so one part's content mixes with another's only
		/// through the copy constructor; type stays "odd" when w:type is missing or empty.
		/// </summary>
		protected void InitializeDefaults() {
			bodyBuffer=new System.IO.StringWriter();
			bodyWriter=new FoWriter(bodyBuffer);
			copyBuffer=new System.IO.StringWriter();
			copyWriter=new FoWriter(copyBuffer);
			type="odd";
		}
	}

	/*
		<complexType name="CT_HdrFtr">
			<sequence>
				<group ref="EG_ContentBlockContent" minOccurs="0" maxOccurs="unbounded"/>
			</sequence>
			<attribute name="type" type="ST_HdrFtr" use="optional"/>
		</complexType>
		
		<element name="header" type="CT_HdrFtr"/>
	*/
	internal class HeaderPart {
		private System.IO.StringWriter bodyBuffer;
		private FoWriter bodyWriter;

		private System.IO.StringWriter copyBuffer;
		private FoWriter copyWriter;

		private string type;

		public HeaderPart() { 
			InitializeDefaults();
		}

		/// <summary>
		/// Shares the old part's buffers in the same way as the FooterPart copy constructor; old
		/// must not be null.
		/// </summary>
		public HeaderPart(HeaderPart old) {
			InitializeDefaults();
			copyBuffer=old.GetCopyBuffer();
			bodyBuffer=old.GetBodyBuffer();
			copyWriter=new FoWriter(copyBuffer);
			bodyWriter=new FoWriter(bodyBuffer);
			type=old.GetType();
		}

		public HeaderPart(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// Works like FooterPart.Load, but raises the reader's isInTable flag instead of isInList
		/// and stops at the closing w:hdr tag.
		/// </summary>
		protected void Load(WordMlReader xmlr) { 
			xmlr.isInTable=true;

			if (xmlr.HasAttributes) {
				string f=null;
				
				f=xmlr.GetAttribute("w:type");
				if (f!=null && f.Length!=0)
					type=f;

			}
			xmlr.MoveToElement();

			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:hdr"))) {
					switch (xmlr.Name) {
						case "w:tbl":
							TableWriter table=new TableWriter(xmlr,bodyWriter, copyWriter);
							break;
						case "wx:pBdrGroup":
							SectionWriter section=new SectionWriter(xmlr,bodyWriter, copyWriter);
							break;
						case "w:p":
							ParagraphReader paragraph=new ParagraphReader(xmlr,bodyWriter, copyWriter);
							break;
					}
				}
			}

			xmlr.isInTable=false;
		}
		
		public System.IO.StringWriter GetBodyBuffer() {
			return bodyBuffer;
		}
		public System.IO.StringWriter GetCopyBuffer() {
			return copyBuffer;
		}
		public string GetType() {
			return type;
		}
		public void SetType(string value) {
			type=value;
		}

		protected void InitializeDefaults() {
			bodyBuffer=new System.IO.StringWriter();
			bodyWriter=new FoWriter(bodyBuffer);
			copyBuffer=new System.IO.StringWriter();
			copyWriter=new FoWriter(copyBuffer);
			type="odd";
		}
	}

	// <w:pgBorders w:display="first-page" w:offset-from="text">
	internal class PageBorders {
		/// <summary>
		/// offsetFrom and display get no default and stay null unless the element carries them.
		/// </summary>
		private string offsetFrom;
		private string display;

		private BorderStyle top;
		private BorderStyle left;
		private BorderStyle bottom;
		private BorderStyle right;
		
		public PageBorders() {
			InitializeDefaults();
		}

		/// <summary>
		/// Each side is rebuilt with BorderStyle's copy constructor from the source's border; a
		/// null source leaves four default borders.
		/// </summary>
		public PageBorders(PageBorders borders) {
			InitializeDefaults();
			if (borders==null)
				return;

			top=new BorderStyle(borders.GetTop());
			left=new BorderStyle(borders.GetLeft());
			bottom=new BorderStyle(borders.GetBottom());
			right=new BorderStyle(borders.GetRight());
		}
		
		public PageBorders(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// Attributes are read first, then the child elements; a side with no child element keeps
		/// the default BorderStyle made in InitializeDefaults.
		/// </summary>
		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:offset-from");
				if (f!=null && f.Length!=0)
					offsetFrom=f;

				f=xmlr.GetAttribute("w:display");
				if (f!=null && f.Length!=0)
					display=f;
			}

			xmlr.MoveToElement();

			// Each BorderStyle constructor reads its own child element from the shared reader;
			// other children are passed over until the closing w:pgBorders tag.
			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:pgBorders"))) { 
					switch (xmlr.Name) { 
						case "w:top":
							top=new BorderStyle(xmlr);
							break;
						case "w:left":
							left=new BorderStyle(xmlr);
							break;
						case "w:bottom":
							bottom=new BorderStyle(xmlr);
							break;
						case "w:right":
							right=new BorderStyle(xmlr);
							break;
					}
				}	
			}
		}
		// Accesors
		public string GetOffsetFrom() { 
			return offsetFrom;
		}
		public string GetDisplay() { 
			return display;
		}

		public BorderStyle GetTop() {
			return top;
		}
		public BorderStyle GetLeft() {
			return left;
		}
		public BorderStyle GetBottom() {
			return bottom;
		}
		public BorderStyle GetRight() {
			return right;
		}
	
		protected void InitializeDefaults() {
			top=new BorderStyle();
			left=new BorderStyle();
			bottom=new BorderStyle();
			right=new BorderStyle();
		}
	}

		/* 	<w:pgMar w:top="1134" w:right="850" w:bottom="1134" w:left="1701" w:header="720" w:footer="720" w:gutter="0"/>
		 */
	internal class PageMargins {
		/// <summary>
		/// Margins are kept as the strings found in the document, in twips as WordML page measures
		/// are.
		/// </summary>
		private string top;
		private string bottom;
		private string left;
		private string right;
		private string footer;
		private string header;
		private string gutter;

		public PageMargins() {
			InitializeDefaults();
		}

		public PageMargins(PageMargins margins) {
			InitializeDefaults();
			if (margins==null)
				return;
			
			top=margins.GetTop();
			bottom=margins.GetBottom();
			left=margins.GetLeft();
			right=margins.GetRight();
			header=margins.GetHeader();
			footer=margins.GetFooter();
			gutter=margins.GetGutter();
		}

		public PageMargins(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		/// <summary>
		/// This Load reads only attributes and does not move past the element, so any child nodes
		/// are left for the caller.
		/// </summary>
		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:top");
				if (f!=null && f.Length!=0)
					top=f;

				f=xmlr.GetAttribute("w:bottom");
				if (f!=null && f.Length!=0)
					bottom=f;

				f=xmlr.GetAttribute("w:left");
				if (f!=null && f.Length!=0)
					left=f;

				f=xmlr.GetAttribute("w:right");
				if (f!=null && f.Length!=0)
					right=f;

				f=xmlr.GetAttribute("w:footer");
				if (f!=null && f.Length!=0)
					footer=f;

				f=xmlr.GetAttribute("w:header");
				if (f!=null && f.Length!=0)
					header=f;

				f=xmlr.GetAttribute("w:gutter");
				if (f!=null && f.Length!=0)
					gutter=f;
			}

			xmlr.MoveToElement();
		}

		public string GetTop() {
			return top;
		}
		public string GetBottom() {
			return bottom;
		}
		public string GetLeft() {
			return left;
		}
		public string GetRight() {
			return right;
		}
		public string GetFooter() {
			return footer;
		}
		public string GetHeader() {
			return header;
		}
		public string GetGutter() {
			return gutter;
		}

		/// <summary>
		/// These match the sample pgMar above; in twips, 1134 is 56.7 pt and 720 is 36 pt.
		/// </summary>
		protected void InitializeDefaults() {
			top="1134";
			bottom="1134";
			left="1701";
			right="850";
			header="720";
			footer="720";
			gutter="0";
		}
	}

/*
			<complexType name="CT_PageNumber">
				<attribute name="w:fmt" type="ST_NumberFormat" use="optional"/>
				<attribute name="w:start" type="ST_DecimalNumber" use="optional"/>
			</complexType>
*/
	internal class PageNumbering {
		string format;
		string start;

		public PageNumbering() {InitializeDefaults();}
		public PageNumbering(PageNumbering numbering) {
			InitializeDefaults();
			if (numbering==null)
				return;

			format=numbering.GetFormat();
			start=numbering.GetStart();
		}
		public PageNumbering(WordMlReader xmlr) { InitializeDefaults(); Load(xmlr); }

		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:fmt");
				if (f!=null && f.Length!=0)
					format=f;

				f=xmlr.GetAttribute("w:start");
				if (f!=null && f.Length!=0)
					start=f;

			}
			xmlr.MoveToElement();
		}
		
		public string GetFormat() {
			return format;
		}
		public string GetStart() {
			return start;
		}

		/// <summary>
		/// "decimal" is used when w:fmt is missing or empty; start stays null when the document
		/// gives no w:start.
		/// </summary>
		protected void InitializeDefaults() {
			format="decimal";
			start=null;
		}
	}

		/*  <element name="pgSz" type="CT_PageSz"/>
		 *  w:w="11899" w:h="16838"  */
	internal class PageSize {
		string width;
		string height;

		public PageSize() { InitializeDefaults(); }
		public PageSize(PageSize size) {
			InitializeDefaults();
			if (size==null)
				return;

			width=size.GetWidth();
			height=size.GetHeight();
		}
		public PageSize(WordMlReader xmlr) { InitializeDefaults(); Load(xmlr); }

		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:w");
				if (f!=null && f.Length!=0)
					width=f;

				f=xmlr.GetAttribute("w:h");
				if (f!=null && f.Length!=0)
					height=f;
			}
			
			xmlr.MoveToElement();
		}

		public string GetWidth() {
			return width;
		}
		public void SetWidth(string value) {
			width=value;
		}
		public string GetHeight() {
			return height;
		}
		public void SetHeight(string value) {
			height=value;
		}

		/// <summary>
		/// Default size in twips; 11899 by 16838 is about 595 by 842 pt. SetWidth and SetHeight
		/// replace these strings without checking them.
		/// </summary>
		protected void InitializeDefaults() {
			width="11899";
			height="16838";
		}
	}

		/*  <complexType name="CT_OnOff">
		 *	<attribute name="w:val" type="ST_OnOff" use="optional"/>
		 *	</complexType>
		 * */
	internal class TitlePageSetting {
		private bool enabled;
		
		public TitlePageSetting() {InitializeDefaults();}
		/// <summary>
		/// Copies the enabled flag; a null source leaves it false.
		/// </summary>
		public TitlePageSetting(TitlePageSetting setting) {
			InitializeDefaults();
			if (setting==null)
				return;

			enabled=setting.IsEnabled();
		}
		public TitlePageSetting(WordMlReader xmlr) { InitializeDefaults(); Load(xmlr); }

		/// <summary>
		/// Same presence rule as EvenOddHeaderSetting: loading sets enabled to true before any
		/// content is read.
		/// </summary>
		protected void Load(WordMlReader xmlr) { 
			enabled=true;
			xmlr.MoveToElement();

			if (!(xmlr.IsEmptyElement)) {
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:titlePg"))) { 
					if (XmlNodeType.EndElement==xmlr.NodeType && xmlr.Name.ToLower().Equals("w:titlePg")) {
						return;
					}
				}
			}
		}

		public bool IsEnabled() {
			return enabled;
		}
		/// <summary>
		/// Another name for IsEnabled.
		/// </summary>
		public bool IsOn() { return IsEnabled(); }

		protected void InitializeDefaults() {
			enabled=false;
		}
	}
}
