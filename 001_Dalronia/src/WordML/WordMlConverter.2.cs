/*
 * Converts a WordML document into an XSL-FO document. Each constructor prepares a WordMlReader and
 * passes it, with an FoWriter, to WriteFoDocument. Some constructors first rewrite the parsed XML
 * with FieldProcessor and WRAnalyzer and re-read it from memory; others first run an XSLT
 * stylesheet over the input. WriteFoDocument builds the page layout and bookmarks in a string
 * buffer and renders a trial copy to measure header and footer heights. It then writes the buffer
 * to the real output behind a DOCTYPE whose entities carry those heights. Exceptions inside a
 * constructor are caught and added to the progress tracker's Warnings instead of being rethrown.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using System.IO;
using System.Xml.XPath;
using System.Collections;
using system = System;
using static Dalronia.Core.Source;
using Dalronia.Core;
using Dalronia.BinaryData;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Document;
using Dalronia.Xml;
using FoDocumentRenderer = Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer;

namespace Dalronia.WordML
{
	internal class WordMlConverter
	{
		private const string InternalErrorMessage = "Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem";

		/// <summary>
		/// Path-to-path conversion. The input is loaded into a DOM with no resolver, so external
		/// DTDs and entities are not fetched. FieldProcessor and WRAnalyzer then edit the DOM in
		/// place, and WRAnalyzer also fills colorIndex.
		/// </summary>
		public WordMlConverter(string input, string output, WordOptions options, Dalronia.Core.ProgressTracker progress)
		{
			try
			{
				XmlDocument		document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(input);
				FieldProcessor wrAnalyzer = new FieldProcessor();
				wrAnalyzer.ProcessPart(document, document.DocumentElement);
				Hashtable colorIndex = new Hashtable();
				WRAnalyzer anzl = new WRAnalyzer(ref document);
				anzl.Process(ref colorIndex);
				// Serialising the edited DOM and re-reading it is how those edits reach the
				// forward-only WordMlReader; reading the input file directly would not see them.
				string xml = document.OuterXml;
				byte [] buf = (new System.Text.UTF8Encoding()).GetBytes(xml);
				MemoryStream		mem = new MemoryStream(buf);
				mem.Position = 0;

				WordMlReader reader = new WordMlReader(mem);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				// The colour table built by WRAnalyzer travels with the reader into
				// WriteFoDocument.
				reader.colorIndex = colorIndex;				

				FoWriter foWriter = new FoWriter(output);
				try
				{
					WriteFoDocument( reader, foWriter);
				}
				finally
				{
					// Closing in finally releases the output file even when writing throws; the
					// exception still reaches the catches below.
					foWriter.Close();
				}
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}
		/// <summary>
		/// Stream variant of the path constructor with the same pre-processing. This code never
		/// closes the FoWriter or the output stream; WriteFoDocument only flushes it.
		/// </summary>
		public WordMlConverter(Stream input, ref Stream output, WordOptions options, Dalronia.Core.ProgressTracker progress)
		{
			try
			{
				XmlDocument		document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(input);
				FieldProcessor wrAnalyzer = new FieldProcessor();
				wrAnalyzer.ProcessPart(document, document.DocumentElement);
				Hashtable colorIndex = new Hashtable();
				WRAnalyzer anzl = new WRAnalyzer(ref document);
				anzl.Process(ref colorIndex);
				string xml = document.OuterXml;
				byte [] buf = (new System.Text.UTF8Encoding()).GetBytes(xml);
				MemoryStream		mem = new MemoryStream(buf);
				mem.Position = 0;

				WordMlReader reader = new WordMlReader(mem);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				reader.colorIndex = colorIndex;				

				FoWriter foWriter = new FoWriter(output);
				WriteFoDocument( reader, foWriter);
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}

		/// <summary>
		/// Converts one part of a larger package. Styles and numbering loaded elsewhere are
		/// installed on the reader before writing, so body content can use them even if this part
		/// has no w:styles or w:lists section. isCollapsed is set only on this path.
		/// </summary>
		public WordMlConverter(Stream input, NumberingLoader lists, StyleTable styles, ref Stream output, WordOptions options, Dalronia.Core.ProgressTracker progress, ref Hashtable colorIndex)
		{
			try
			{
				XmlDocument		document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(input);
				FieldProcessor wrAnalyzer = new FieldProcessor();
				wrAnalyzer.ProcessPart(document, document.DocumentElement);
				// No new Hashtable is made here, so WRAnalyzer adds to the caller's table and
				// colour entries build up across parts.
				WRAnalyzer anzl = new WRAnalyzer(ref document);
				anzl.Process(ref colorIndex);
				string xml = document.OuterXml;
				byte [] buf = (new System.Text.UTF8Encoding()).GetBytes(xml);
				MemoryStream		mem = new MemoryStream(buf);
				mem.Position = 0;

				WordMlReader reader = new WordMlReader(mem);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				reader.SetStyleSheet(styles);
				reader.SetListContext(lists);
				reader.colorIndex = colorIndex;
				reader.isCollapsed = true;

				FoWriter foWriter = new FoWriter(output);
				WriteFoDocument( reader, foWriter);
				// Hands the reader's table back to the caller. This is skipped if writing throws,
				// but the table was already passed by reference to WRAnalyzer above.
				colorIndex = reader.colorIndex;
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}

		/// <summary>
		/// Runs the stylesheet file over the input file into memory and converts the result.
		/// FieldProcessor and WRAnalyzer are not used on this path, and no colour table is assigned
		/// to the reader.
		/// </summary>
		public WordMlConverter(string stylesheet, string input, string output, WordOptions options, Dalronia.Core.ProgressTracker progress)
		{
			try
			{
				XslTransform transform = new XslTransform();
				// No resolver, so reading the input never fetches external DTDs or entities.
				XPathDocument source;
				using (XmlTextReader inputReader = new XmlTextReader(input))
				{
					inputReader.XmlResolver = null;
					source = new XPathDocument(inputReader);
				}
				// A null resolver passed to Transform means document() calls in the stylesheet are
				// not resolved.
				XmlUrlResolver res = null;
				transform.Load(stylesheet);
				MemoryStream transformed = new MemoryStream();
				transform.Transform(source, new XsltArgumentList(), transformed, res);
				// Rewinds the transformed result so the reader starts at its first byte.
				transformed.Position = 0;
				WordMlReader reader = new WordMlReader(transformed);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				FoWriter foWriter = new FoWriter(output);
				try
				{
					WriteFoDocument( reader, foWriter);
				}
				finally
				{
					foWriter.Close();
				}
				transformed.Close();
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}

		/// <summary>
		/// Same as the previous constructor but writes to a stream; the FoWriter is not closed
		/// here.
		/// </summary>
		public WordMlConverter(string stylesheet, string input, ref Stream output, WordOptions options, Dalronia.Core.ProgressTracker progress)
		{
			try
			{
				XslTransform transform = new XslTransform();
				XPathDocument source;
				using (XmlTextReader inputReader = new XmlTextReader(input))
				{
					inputReader.XmlResolver = null;
					source = new XPathDocument(inputReader);
				}
				XmlUrlResolver res = null;
				transform.Load(stylesheet);
				MemoryStream transformed = new MemoryStream();
				transform.Transform(source, new XsltArgumentList(), transformed, res);
				transformed.Position = 0;
				WordMlReader reader = new WordMlReader(transformed);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				FoWriter foWriter = new FoWriter(output);
				WriteFoDocument( reader, foWriter);
				transformed.Close();
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}

		/// <summary>
		/// Stylesheet and input both come from streams. The stylesheet is loaded with a null
		/// resolver, so its external references are not resolved, and with an empty Evidence
		/// object.
		/// </summary>
		public WordMlConverter(Stream stylesheet, Stream input, ref Stream output, WordOptions options, Dalronia.Core.ProgressTracker progress)
		{
			try
			{
				XslTransform transform = new XslTransform();
				XPathDocument source;
				using (XmlTextReader inputReader = new XmlTextReader(input))
				{
					inputReader.XmlResolver = null;
					source = new XPathDocument(inputReader);
				}

				XmlUrlResolver res = null;
				transform.Load(new XmlTextReader(stylesheet),res, new System.Security.Policy.Evidence());
				MemoryStream transformed = new MemoryStream();
				transform.Transform(source, new XsltArgumentList(), transformed, res);
				transformed.Position = 0;
				WordMlReader reader = new WordMlReader(transformed);
				reader.XmlResolver = new SvgXmlResolver();
				reader.Resources = progress;
				reader.config = options;
				FoWriter foWriter = new FoWriter(output);
				WriteFoDocument( reader, foWriter);
				transformed.Close();
			}
			catch (XmlException e)
			{
				progress.Warnings.Add(new Error(WordMlMessages.ParseErrorMessage, WordMlMessages.SourceName, e));
			}
			catch (Exception e)
			{
				progress.Warnings.Add(new Error(InternalErrorMessage, WordMlMessages.SourceName, e));
			}
		}

		/// <summary>
		/// Writes the whole FO document for reader to output. The body is first built in a
		/// StringWriter because it is needed twice: once in a trimmed trial render and once as
		/// final text. Header and footer heights, known only after that trial render, go into
		/// DOCTYPE entities ahead of the body. Tables on the reader such as pendingRuns and
		/// symbolIndex are read only after the main loop has walked the whole document.
		/// </summary>
		protected void WriteFoDocument(WordMlReader reader, FoWriter output)
		{
			System.IO.StringWriter  writer = new System.IO.StringWriter();
			FoWriter foWriter = new FoWriter(writer);

			foWriter.WriteStartElement("fo:root");
			foWriter.WriteAttributeString("xmlns:fo", "http://www.w3.org/1999/XSL/Format");
			foWriter.WriteAttributeString("xmlns:svg", "http://www.w3.org/2000/svg");
			foWriter.WriteAttributeString("xmlns:v", "urn:schemas-microsoft-com:vml");
			foWriter.WriteAttributeString("xmlns:dalronia", "http://vendor.example/xml2pdf/extensions");

			// Reset sets bodyCount to 0, so it is 1 here with no body seen yet. If it is still 1
			// after the loop, no w:body was met and an XmlException is thrown further down.
			Reset();
			bodyCount++;

			// Skips ahead to the root element, whose xml:space value decides the whitespace
			// attributes written on fo:root.
			reader.MoveToContent();
			if (reader.NodeType!=XmlNodeType.Element)
			{
				while (reader.Read())
				{
					if (reader.NodeType==XmlNodeType.Element)
						break;
				}
			}
			if (reader.GetAttribute("xml:space") == "preserve")
			{
				foWriter.WriteAttributeString("white-space-collapse", "false");
				foWriter.WriteAttributeString("linefeed-treatment", "ignore");
				foWriter.WriteAttributeString("white-space-treatment", "ignore-if-before-linefeed");
			}
			foWriter.WriteAttributeString("dalronia:use-kerning", "disable");

			// Reads until the end tag of w:wordDocument or the end of input, handing each known
			// section to its reader object. Cases match on the node name only, whatever the node
			// type. docPr is passed to PageLayoutWriter, so w:docPr settings apply only to bodies
			// that come after it; before that, the defaults from Reset apply.
			while (reader.Read() && !(reader.NodeType ==XmlNodeType.EndElement && reader.Name.Equals("w:wordDocument")))
			{
				switch (reader.Name)
				{
					// PARSE document's info
					case "o:DocumentProperties":
						new DocumentPropertiesReader(reader);
						break;
					// PARSE document's properties
					case "w:docPr":
						docPr = new WordSettingsReader(reader);
						break;
					// PARSE styles section
					case "w:styles":
						// Installing the style table and the list context on the reader makes them
						// available to later sections such as the body.
						reader.SetStyleSheet(new StyleTable(reader));
						break;
					// PARSE lists section
					case "w:lists":
						reader.SetListContext(new NumberingLoader(reader));
						break;
					// PARSE fonts section
					case "w:fonts":
						new DefaultFontsReader(reader);
						break;
					// PARSE binData section
					case "w:binData":
						new BinaryData2(reader);
						break;
					case "w:body":
						bodyCount++;
						new PageLayoutWriter(reader, foWriter, docPr);
						break;
				}
			}
			// Bookmarks are built in their own buffer so that a failure partway through can be
			// dropped without touching the main document.
			StringWriter  l_writer = new System.IO.StringWriter();
			FoWriter l_foWriter = new FoWriter(l_writer);
			
			// l_true records whether the tree was built without an exception. l_count counts
			// opened fo:bookmark elements and l_closed those closed during building; their
			// difference is what is still open at the end.
			bool l_true = true;
			int l_count=0;
			int l_closed = 0;
			try
			{
				l_foWriter.WriteStartElement("fo:bookmark-tree");				
				// Each PropertyEntry in pendingRuns becomes an fo:bookmark. Each one is left open
				// so that following entries with a larger level value nest inside it.
				for (int i = 0; i < reader.pendingRuns.Count; i++)
				{
					if (i == 0)
					{
						// The first entry has nothing before it, so it opens without closing
						// anything.
						PropertyEntry l_bookmark= (PropertyEntry)reader.pendingRuns[i];
						l_foWriter.WriteStartElement("fo:bookmark");
						l_foWriter.WriteAttributeString("internal-destination", l_bookmark.key);
						l_foWriter.WriteStartElement("fo:bookmark-title");
						
						if (l_bookmark.note != null)
						{
							l_foWriter.WriteAttributeString("font-family", l_bookmark.note);
						}
						l_foWriter.WriteString(l_bookmark.title);
						l_foWriter.WriteEndElement();
						l_count++;


					}
					else
					{
						PropertyEntry l_bookmark = (PropertyEntry)reader.pendingRuns[i];
						int l_level = l_bookmark.level;
						int l_tmp_level = 1000;
						int l_count_end_tag = 0;
						bool l_start = true;
						// Walks back over earlier entries but looks only at those whose level is
						// lower than every level seen so far in this walk. Equal level: close one
						// bookmark and stop. Greater level: close one and go on. Lower level:
						// stop. With levels 1,2,2,1, the second 2 closes one bookmark (its
						// sibling). The last 1 sees 2 (close one), skips the earlier 2, then sees
						// 1 (close one, stop), and opens at the top level.
						for (int j = i-1; j >=0; j--)
						{
							PropertyEntry l_previous_bookmark = (PropertyEntry)reader.pendingRuns[j];
							int l_pr_level = l_previous_bookmark.level;
							if (l_pr_level < l_tmp_level)
							{
								if (l_start)
								{
									if (l_pr_level < l_level)
									{
										l_start = false;
									}
									if (l_pr_level>l_level)
									{
										l_count_end_tag++;
									}
                                    if (l_pr_level == l_level)
                                    {
                                        l_count_end_tag++;
                                        l_start = false;
                                    }
									l_tmp_level = l_pr_level;
								}
							}
						}
						// Closes the bookmarks the walk found deeper than, or level with, this
						// entry.
						for (int k = 0; k<l_count_end_tag; k++)
						{
							l_foWriter.WriteEndElement();
							l_closed++;
						}
						l_foWriter.WriteStartElement("fo:bookmark");
						l_foWriter.WriteAttributeString("internal-destination", l_bookmark.key);
						l_foWriter.WriteStartElement("fo:bookmark-title");
						if (l_bookmark.note != null)
						{
							l_foWriter.WriteAttributeString("font-family", l_bookmark.note);
						}
						l_foWriter.WriteString(l_bookmark.title);
						l_foWriter.WriteEndElement();
						l_count++;
					}

				}
				// Closes whatever is still open; for levels 1,2,2,1 that is 4 opened minus 3
				// closed, so one bookmark.
				for (int i = 0; i < (l_count-l_closed); i++)
				{
					l_foWriter.WriteEndElement();
				}
				l_foWriter.WriteEndElement();
			}
			catch(Exception)
			{
				l_true = false;
				reader.Resources.Warnings.Add(new Warning(WordMlMessages.BookmarkMakerFailedMessage, WordMlMessages.SourceName, ElementLocation.Create(reader)));
			}
			// The constructors catch this XmlException and report it as a parse error.
			if (bodyCount == 1)
				throw new XmlException("Invalid WordML document. Cannot find the tag <w:body>");

			bool l_boolBookmark = reader.config.Bookmarks;
			// The bookmark tree goes into fo:root only when the Bookmarks option is on, building
			// succeeded and there is at least one entry.
			if (l_boolBookmark)
			{
				if ((l_true == true)&& (reader.pendingRuns.Count > 0))
				{
					foWriter.WriteRaw(l_writer.ToString());
				}
			}
			// After fo:root is closed, writer holds the full body used for both the trial render
			// and the final output.
			foWriter.WriteEndElement();
			foWriter.Flush();

			// Separate buffer for the trial document, which is rendered only to measure region
			// heights.
			StringWriter  measureWriter = new System.IO.StringWriter();
			FoWriter measureFoWriter = new FoWriter(measureWriter);
			measureFoWriter.WriteRaw(measureWriter.ToString());
			string savedPageEntities = null;	
			
			if (reader.GetFontName()==null)
				reader.GetBorderColor();

			// Each value is written as an expression in units of 0.05pt, so a stored 1440 becomes
			// "1440*0.05pt", which is 72pt.
			string pageEntities = "";
			pageEntities = pageEntities + "<!ENTITY footer-last-page \"" + reader.GetVerticalAlign()+"*0.05pt\">\n ";
			if (reader.GetTextAlign()!=null)
				pageEntities = pageEntities + "<!ENTITY header-last-page \"" +  reader.GetTextAlign()+"*0.05pt\">\n ";
			if (reader.GetHeight() != null)
				pageEntities = pageEntities + "<!ENTITY height-last-page \"" +  reader.GetHeight() +"*0.05pt\">\n ";
			// Each table is looked up by the index as a decimal string, from 0 up to the matching
			// count.
			for (int i = 0; i < reader.imageTotal; i++)
			{
				pageEntities = pageEntities + "<!ENTITY column-count_"+i.ToString() +" \""+ reader.fontIndex[i.ToString()]+"\">\n ";
				pageEntities = pageEntities + "<!ENTITY column-gap_"+i.ToString()+" \"" +  reader.numberingIndex[i.ToString()]+"*0.05pt\">\n ";
			}

			for (int i = 0; i < reader.tableTotal; i++)
			{
				pageEntities = pageEntities + "<!ENTITY margin-left-page_"+i.ToString()+" \"" +  reader.noteIndex[i.ToString()]+"*0.05pt\">\n ";
				pageEntities = pageEntities + "<!ENTITY margin-right-page_"+i.ToString()+" \"" +  reader.commentIndex[i.ToString()]+"*0.05pt\">\n ";
				pageEntities = pageEntities + "<!ENTITY margin-top-page_"+i.ToString()+" \"" +  reader.hyperlinkIndex[i.ToString()]+"*0.05pt\">\n ";
				pageEntities = pageEntities + "<!ENTITY margin-bottom-page_"+i.ToString()+" \"" +  reader.fieldIndex[i.ToString()]+"*0.05pt\">\n ";
				pageEntities = pageEntities + "<!ENTITY gutter_"+i.ToString()+" \"" +  reader.shapeIndex[i.ToString()]+"*0.05pt\">\n ";
			}
			for (int i = 0; i < reader.listTotal; i++)
			{

				pageEntities = pageEntities + "<!ENTITY width-page_"+i.ToString()+" \"" +  reader.frameIndex[i.ToString()]+"*0.05pt\">\n ";
				pageEntities = pageEntities + "<!ENTITY height-page_"+i.ToString()+" \"" +  reader.anchorIndex[i.ToString()]+"*0.05pt\">\n ";
			}

			// Starts as null; concatenating null adds nothing, so if no header or footer key
			// exists, the DOCTYPE holds only pageEntities. These values come from symbolIndex and
			// are used only for the trial render.
			string	staticEntities = null;		
			for (int i = 0; i < reader.GetImageCounter(); i++)
			{
				if (reader.symbolIndex.Contains("header-first-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY header-first-"+i.ToString()+" \""+ reader.symbolIndex["header-first-"+i.ToString()] +"\">\n ";
				}
				if (reader.symbolIndex.Contains("footer-first-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY footer-first-"+i.ToString()+" \""+ reader.symbolIndex["footer-first-"+i.ToString()] +"\">\n ";
				}
				if (reader.symbolIndex.Contains("header-odd-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY header-odd-"+i.ToString()+" \""+ reader.symbolIndex["header-odd-"+i.ToString()] +"\">\n ";
				}
				if (reader.symbolIndex.Contains("footer-odd-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY footer-odd-"+i.ToString()+" \""+ reader.symbolIndex["footer-odd-"+i.ToString()] +"\">\n ";
				}
				if (reader.symbolIndex.Contains("header-even-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY header-even-"+i.ToString()+" \""+ reader.symbolIndex["header-even-"+i.ToString()] +"\">\n ";
				}
				if (reader.symbolIndex.Contains("footer-even-"+i.ToString()))
				{
					staticEntities = staticEntities + "<!ENTITY footer-even-"+i.ToString()+" \""+ reader.symbolIndex["footer-even-"+i.ToString()] +"\">\n ";
				}
			}

			
			measureFoWriter.WriteDocType("fo:root", null, null, pageEntities + staticEntities);
			
			savedPageEntities = pageEntities;			
			// Replaces body content in the trial text with a small placeholder flow. The span runs
			// from a "<fo:flow" to the last "</fo:flow>" before the first "<fo:static-content>",
			// or to the last one overall if there is none; 10 is the length of "</fo:flow>". After
			// one replacement, index becomes -1 and the loop ends. If no end tag is found, the
			// search moves on.
			int index = 0;
			string le_string =  writer.ToString();
			while (index != -1)
			{
				index = le_string.IndexOf("<fo:flow", index+1);
				if (index!=-1)
				{
					int findex = -1;
					int index_end_of_flow = le_string.IndexOf("<fo:static-content");
					if (index_end_of_flow == -1)
						findex = le_string.LastIndexOf("</fo:flow>");
					else
						findex = le_string.LastIndexOf("</fo:flow>", index_end_of_flow);
					if (findex != -1)
					{
						le_string = le_string.Remove(index, findex - index + 10);
						string insert_string = "<fo:flow flow-name=\"xsl-region-body\">";
						// The two page breaks give the placeholder three pages.
						insert_string += "<fo:block break-after=\"page\" > a </fo:block>";
						insert_string += "<fo:block break-after=\"page\" > a </fo:block>";
						insert_string += "<fo:block> a </fo:block>";
						insert_string += "</fo:flow>";
						le_string = le_string.Insert(index, insert_string);
						index = -1;
					}
				}
			}
			
			measureFoWriter.WriteRaw("\n" +le_string);
			measureFoWriter.Flush();



			string measuredEntities = null;
			// Renders the trial text with a new ProgressTracker, so warnings from this pass do not
			// reach the caller's tracker. The only result used is heightCollector.Heights.
			StreamSource foSource = new StreamSource(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(measureWriter.ToString())), true, null, null);
			DocumentContext context = new PdfDocumentWriter(new ProgressTracker(), reader.config.BaseConfig, new DocumentMerger());
			AbsoluteBlockHeightCollector heightCollector = new AbsoluteBlockHeightCollector(context.Config, context);
			new FoDocumentRenderer(foSource, context, heightCollector);

			// For each header or footer key in symbolIndex, a collected height replaces the stored
			// value; header-odd-2, for example, takes Heights["xsl-region-before-odd-2"]. Without
			// a collected height, the stored value is kept.
			for (int i = 0; i < reader.GetImageCounter(); i++)
			{
				if (reader.symbolIndex.Contains("header-first-"+i.ToString()))
				{
					if (heightCollector.Heights.Contains("xsl-region-before-first-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY header-first-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-before-first-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY header-first-"+i.ToString()+" \""+ reader.symbolIndex["header-first-"+i.ToString()] +"\">\n ";
					}
				}
				if (reader.symbolIndex.Contains("footer-first-"+i.ToString()))
				{				
					if (heightCollector.Heights.Contains("xsl-region-after-first-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-first-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-after-first-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-first-"+i.ToString()+" \""+ reader.symbolIndex["footer-first-"+i.ToString()] +"\">\n ";
					}
				}
				if (reader.symbolIndex.Contains("header-odd-"+i.ToString()))
				{
					if (heightCollector.Heights.Contains("xsl-region-before-odd-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY header-odd-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-before-odd-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY header-odd-"+i.ToString()+" \""+ reader.symbolIndex["header-odd-"+i.ToString()] +"\">\n ";
					}
				}
				if (reader.symbolIndex.Contains("footer-odd-"+i.ToString()))
				{		
					if (heightCollector.Heights.Contains("xsl-region-after-odd-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-odd-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-after-odd-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-odd-"+i.ToString()+" \""+ reader.symbolIndex["footer-odd-"+i.ToString()] +"\">\n ";
					}
				}
				if (reader.symbolIndex.Contains("header-even-"+i.ToString()))
				{
					if (heightCollector.Heights.Contains("xsl-region-before-even-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY header-even-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-before-even-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY header-even-"+i.ToString()+" \""+ reader.symbolIndex["header-even-"+i.ToString()] +"\">\n ";
					}
				}
				if (reader.symbolIndex.Contains("footer-even-"+i.ToString()))
				{
					if (heightCollector.Heights.Contains("xsl-region-after-even-"+i.ToString()))
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-even-"+i.ToString()+" \""+ heightCollector.Heights["xsl-region-after-even-"+i.ToString()] +"\">\n ";
					}
					else
					{
						measuredEntities = measuredEntities + "<!ENTITY footer-even-"+i.ToString()+" \""+ reader.symbolIndex["footer-even-"+i.ToString()] +"\">\n ";
					}
				}
			}


			// The final DOCTYPE combines the same page entities with the measured header and
			// footer entities.
			output.WriteDocType("fo:root", null, null, savedPageEntities + measuredEntities);			
			// Tags written as fo:page1-sequence and fo:f_low become fo:page-sequence and fo:flow
			// only in this final text; the trial text kept the written names, so its "<fo:flow"
			// search did not match them.
			output.WriteRaw("\n" +
				writer.ToString().Replace("<fo:page1-sequence", "<fo:page-sequence")
				.Replace("</fo:page1-sequence>", "</fo:page-sequence>")
				.Replace("<fo:f_low", "<fo:flow")
				.Replace("</fo:f_low>", "</fo:flow>")
				);
			
			output.Flush();
			
		}


		/// <summary>
		/// Settings from the last w:docPr section read, or the defaults set by Reset if there was
		/// none.
		/// </summary>
		public WordSettingsReader GetDocPr()
		{
			return docPr;
		}

		/// <summary>
		/// After a WriteFoDocument call, one more than the number of nodes named w:body it met; 0
		/// before any call.
		/// </summary>
		public int BodyCount
		{
			get 
			{
				return this.bodyCount;
			}
		}

		/// <summary>
		/// Called at the start of each WriteFoDocument, so docPr and bodyCount describe only the
		/// latest document.
		/// </summary>
		protected void Reset()
		{
			docPr = new WordSettingsReader();
			bodyCount = 0;
		}

		private WordSettingsReader			docPr		= null;
		private int				bodyCount		= 0;
	}
}
