/*
 * Turns an XHTML document, or the output of an XSLT stylesheet applied to an XML document, into an
 * XSL-FO document. Every constructor runs the whole conversion. It opens a reader on the source,
 * builds a FoXmlWriter that receives this converter, sets a base URI in some overloads, and hands
 * both to WriteDocument. WriteDocument writes fo:root with its namespace declarations, passes head
 * and body elements to HeadWriter and BodyPageConverter, and then builds an fo:bookmark-tree from
 * the blocks collected on the writer. Failures are added to tracker.Warnings instead of being
 * thrown, so callers must inspect it after construction.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Security.Policy;
	using System.IO;
	using System.Xml;
	using System.Xml.Xsl;
	using System.Xml.XPath;
	using Dalronia.Core;
	
	/// <summary>
	/// The conversion runs inside the constructors, so each document needs a new instance. The id
	/// counter and pg are instance fields, so ids start again at "0" for every conversion, and
	/// BodyCount describes only this instance's run.
	/// </summary>
	internal class XhtmlConverter
	{
		/// <summary>
		/// Converts the XHTML file at the given path and writes XSL-FO to the output file.
		/// </summary>
		/// <param name="inputFilePath">Path of the XHTML file</param>
		/// <param name="outputFilePath">Path of the XSL-FO result</param>
		/// <param name="config">Conversion settings</param>
		/// <param name="tracker">Receives warnings and errors</param>
		public XhtmlConverter(string inputFilePath, string outputFilePath, XhtmlConfig config, ProgressTracker tracker)
		{
			// Every failure below, including the XmlException that WriteDocument throws when no
			// body is found, ends up in tracker.Warnings. The constructor itself returns normally.
			try
			{
				XmlTextReader reader=new XmlTextReader(inputFilePath);
				// With no resolver, the reader does not fetch external DTDs or entities that the
				// XHTML references.
				reader.XmlResolver = null;
				// The writer gets this converter so that block writers can call GenerateId on it
				// during the conversion.
				FoXmlWriter writer=new FoXmlWriter(outputFilePath, tracker, this);
				try
				{
					writer.Formatting=System.Xml.Formatting.Indented;
					writer.config = config;
					// A relative path is made absolute first, since the Uri constructor does not
					// accept one.
					writer.BaseUri = new Uri(Path.GetFullPath(inputFilePath));
					// BaseUri must be set before WriteDocument, because relative references are
					// resolved while the body is written.
					WriteDocument(reader,writer);
				}
				finally
				{
					// The writer is closed in finally, so the output file is released even when
					// WriteDocument throws. The exception still reaches the catch blocks below.
					writer.Close();
				}
			}
			catch (XmlException e)
			{
				// Malformed XHTML and a missing body element both arrive here as XmlException.
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}		
		
		/// <summary>
		/// Converts XHTML read from a stream and writes XSL-FO to the output stream.
		/// </summary>
		public XhtmlConverter(Stream inputFileStream, ref Stream outputStream, XhtmlConfig config, ProgressTracker tracker)
		{
			// This overload sets no BaseUri, so relative references have no document location to
			// resolve against.
			try
			{
				XmlTextReader reader=new XmlTextReader(inputFileStream);
				reader.XmlResolver = null;
				FoXmlWriter writer=new FoXmlWriter(outputStream, tracker, this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
				// The writer is not closed here. WriteDocument ends with Flush, which pushes the
				// FO into outputStream.
				WriteDocument(reader,writer);
			}
			catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}		
		
        /// <summary>
        /// Converts XHTML read from a stream, resolving relative references against the given base URI.
        /// </summary>
        public XhtmlConverter(Stream inputFileStream, ref Stream outputStream, Uri baseUrl, XhtmlConfig config, ProgressTracker tracker)
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(inputFileStream);
                reader.XmlResolver = null;
                FoXmlWriter writer = new FoXmlWriter(outputStream, tracker, this);
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.config = config;
                // The caller supplies the base directly. It takes the place of the file location
                // that the path-based overload computes.
                writer.BaseUri = baseUrl;
                WriteDocument(reader, writer);
            }
            catch (XmlException e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree", "Dalronia.XHTML", e));
            }
            catch (Exception e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem", "Dalronia.XHTML", e));
            }
        }
		
		/// <summary>
		/// Converts XHTML read from a stream; the base URL may be a URI or a file path.
		/// </summary>
		public XhtmlConverter(Stream inputFileStream, ref Stream outputStream, string baseUrl, XhtmlConfig config, ProgressTracker tracker)
		{
            // uri stays null if neither attempt below succeeds, and the conversion then runs
            // without a base.
            Uri uri = null;
            try
			{
                try
                {
                    uri = new Uri(baseUrl);
                }
                catch
                {
                    try
                    {
                        // A relative path such as "docs/a.html" is resolved against the current
                        // directory. The exception from a second failure is swallowed, leaving uri
                        // null.
                        baseUrl = Path.GetFullPath(baseUrl);
                        uri = new Uri(baseUrl);
                    }
                    catch { }
                }
                XmlTextReader reader=new XmlTextReader(inputFileStream);
				reader.XmlResolver = null;
				FoXmlWriter writer=new FoXmlWriter(outputStream, tracker, this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
                // The base can be null here, and in that case the writer has no base for relative
                // references.
                writer.BaseUri = uri;
				WriteDocument(reader,writer);
			}
            catch (System.Xml.Xsl.XsltCompileException e)
            {
                // This catch only takes effect if WriteDocument, or the code it calls, raises a
                // stylesheet compile error, because this overload loads no stylesheet itself.
                tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file", "Dalronia.XHTML", e));
            }
            catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}
		
		/// <summary>
		/// Applies the XSL file to the XML file, then converts the result and writes XSL-FO to the output file.
		/// </summary>
		/// <param name="XSLPath">XSL file's way</param>
		/// <param name="HTMLPath">XML file's way</param>
		/// <param name="outputFilePath">Result</param>
		/// <param name="config">Conversion settings</param>
		/// <param name="tracker">Receives warnings and errors</param>
		public XhtmlConverter(String XSLPath, String HTMLPath, string outputFilePath, XhtmlConfig config, ProgressTracker tracker)
		{
			try
			{
				// The XSL overloads work in two passes. The stylesheet output is written
				// completely to memory first, and that buffer is then read as the XHTML input for
				// WriteDocument.
				XslTransform xslt=new XslTransform();
				XmlTextReader sourceReader=new XmlTextReader(HTMLPath);
				sourceReader.XmlResolver=null;
				// The source XML is read in full into an XPathDocument before the transform. Its
				// reader has resolution switched off, like the plain XHTML overloads.
				XPathDocument xpathDoc=new XPathDocument(sourceReader);
				XmlUrlResolver resolver=null;
				// A stylesheet that does not compile raises XsltCompileException here, and the
				// catch below reports it.
				xslt.Load(XSLPath);
				MemoryStream ms = new MemoryStream();
				xslt.Transform(xpathDoc,new XsltArgumentList(),ms,resolver);
				// Transform leaves the stream positioned at its end. Without rewinding to 0, the
				// reader would see an empty document.
				ms.Position=0;
				XmlTextReader reader=new XmlTextReader(ms);
				// No BaseUri is set in this overload, so relative references in the transformed
				// output have no base.
				FoXmlWriter writer=new FoXmlWriter(outputFilePath, tracker, this);
				try
				{
					writer.Formatting=System.Xml.Formatting.Indented;
					writer.config = config;
					WriteDocument(reader,writer);
				}
				finally
				{
					writer.Close();
				}
				// The memory stream is closed only after the conversion succeeds.
				ms.Close();
			}
			catch (XsltCompileException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file","Dalronia.XHTML",e));
			}
			catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}
		
		/// <summary>
		/// Applies the XSL file to the XML file, then converts the result and writes XSL-FO to the output stream.
		/// </summary>
		/// <param name="XSLPath">XSL file's way</param>
		/// <param name="HTMLPath">XML file's way</param>
		/// <param name="outputStream">Result</param>
		/// <param name="config">Conversion settings</param>
		/// <param name="tracker">Receives warnings and errors</param>
		public XhtmlConverter(String XSLPath, String HTMLPath, ref Stream outputStream, XhtmlConfig config, ProgressTracker tracker)
		{
			try
			{
				XslTransform xslt=new XslTransform();
				XmlTextReader sourceReader=new XmlTextReader(HTMLPath);
				sourceReader.XmlResolver=null;
				XPathDocument xpathDoc=new XPathDocument(sourceReader);
				XmlUrlResolver resolver=null;
				xslt.Load(XSLPath);
				MemoryStream ms = new MemoryStream();
				xslt.Transform(xpathDoc,new XsltArgumentList(),ms,resolver);
				ms.Position=0;
				XmlTextReader reader=new XmlTextReader(ms);
				// The output stream is not closed here. The final Flush in WriteDocument writes
				// the result to it.
				FoXmlWriter writer=new FoXmlWriter(outputStream, tracker, this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
				WriteDocument(reader,writer);
				ms.Close();
			}
			catch (XsltCompileException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file","Dalronia.XHTML",e));
			}
			catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}
		
        /// <summary>
        /// Applies the XSL file to the XML file, then converts the result using the given base URI.
        /// </summary>
        /// <param name="XSLPath">XSL file's way</param>
        /// <param name="HTMLPath">XML file's way</param>
        /// <param name="outputStream">Result</param>
        /// <param name="baseUrl">Base URI for relative references</param>
        /// <param name="config">Conversion settings</param>
        /// <param name="tracker">Receives warnings and errors</param>
        public XhtmlConverter(String XSLPath, String HTMLPath, ref Stream outputStream, Uri baseUrl, XhtmlConfig config, ProgressTracker tracker)
        {
            try
            {
                XslTransform xslt = new XslTransform();
                XmlTextReader sourceReader = new XmlTextReader(HTMLPath);
                sourceReader.XmlResolver = null;
                XPathDocument xpathDoc = new XPathDocument(sourceReader);
                XmlUrlResolver resolver = null;
                xslt.Load(XSLPath);
                MemoryStream ms = new MemoryStream();
                xslt.Transform(xpathDoc, new XsltArgumentList(), ms, resolver);
                ms.Position = 0;
                XmlTextReader reader = new XmlTextReader(ms);
                FoXmlWriter writer = new FoXmlWriter(outputStream, tracker, this);
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.config = config;
                // The base belongs to the caller's choosing and is independent of where HTMLPath
                // or XSLPath point.
                writer.BaseUri = baseUrl;
                WriteDocument(reader, writer);
                ms.Close();
            }
            catch (System.Xml.Xsl.XsltCompileException e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file", "Dalronia.XHTML", e));
            }
            catch (XmlException e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree", "Dalronia.XHTML", e));
            }
            catch (Exception e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem", "Dalronia.XHTML", e));
            }
        }
		
		/// <summary>
		/// Applies the XSL stream to the XML stream, then converts the result and writes XSL-FO to the output stream.
		/// </summary>
		public XhtmlConverter(Stream XSLT, Stream XML, ref Stream outputStream, XhtmlConfig config, ProgressTracker tracker)
		{
			try
			{
				XslTransform xslt=new XslTransform();
				XmlTextReader sourceReader=new XmlTextReader(XML);
				sourceReader.XmlResolver=null;
				XPathDocument xpathDoc=new XPathDocument(sourceReader);
				XmlUrlResolver resolver=null;
				// The stylesheet is read from the caller's stream with an empty Evidence object
				// and a null resolver.
				xslt.Load(new XmlTextReader(XSLT),resolver,new Evidence()); 
				MemoryStream ms = new MemoryStream();
				xslt.Transform(xpathDoc,new XsltArgumentList(),ms,resolver);
				ms.Position=0;
				XmlTextReader reader=new XmlTextReader(ms);
				FoXmlWriter writer=new FoXmlWriter(outputStream, tracker, this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
				WriteDocument(reader,writer);
				ms.Close();
			}
            catch (System.Xml.Xsl.XsltCompileException e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file", "Dalronia.XHTML", e));
            }
            catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}
		
		/// <summary>
		/// Applies the XSL stream to the XML stream; the base URL may be a URI or a file path.
		/// </summary>
		public XhtmlConverter(Stream XSLT, Stream XML, ref Stream outputStream, String baseUrl, XhtmlConfig config, ProgressTracker tracker)
		{
            Uri uri = null;
            try
			{
				try
				{
					// This parses the base the same way as the string-based XHTML overload: first
					// as an absolute URI, then as a full file path, and otherwise as null.
					uri=new Uri(baseUrl);
				}catch {
					try
					{
						baseUrl=Path.GetFullPath(baseUrl);
						uri = new Uri(baseUrl);
					}catch {}
				}
				XslTransform xslt=new XslTransform();
				XmlTextReader sourceReader=new XmlTextReader(XML);
				sourceReader.XmlResolver=null;
				XPathDocument xpathDoc=new XPathDocument(sourceReader);
				XmlUrlResolver resolver=null;
				xslt.Load(new XmlTextReader(XSLT),resolver,new Evidence()); 
				MemoryStream ms = new MemoryStream();
				xslt.Transform(xpathDoc,new XsltArgumentList(),ms,resolver);
				ms.Position=0;
				XmlTextReader reader=new XmlTextReader(ms);
				// This overload passes the base to the writer's constructor instead of assigning
				// BaseUri afterwards.
				FoXmlWriter writer=new FoXmlWriter(outputStream,uri,tracker,this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
				WriteDocument(reader,writer);
				ms.Close();
			}
            catch (System.Xml.Xsl.XsltCompileException e)
            {
                tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file", "Dalronia.XHTML", e));
            }
            catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}
		
		/// <summary>
		/// Applies the XSL stream to the XML stream, then converts the result using the given base URI.
		/// </summary>
		public XhtmlConverter(Stream XSLT, Stream XML, ref Stream outputStream, Uri baseUrl, XhtmlConfig config, ProgressTracker tracker)
		{
			try
			{
				XslTransform xslt=new XslTransform();
				XmlTextReader sourceReader=new XmlTextReader(XML);
				sourceReader.XmlResolver=null;
				XPathDocument xpathDoc=new XPathDocument(sourceReader);
				XmlUrlResolver resolver=null;
				xslt.Load(new XmlTextReader(XSLT),resolver,new Evidence()); 
				MemoryStream ms = new MemoryStream();
				xslt.Transform(xpathDoc,new XsltArgumentList(),ms,resolver);
				ms.Position=0;
				XmlTextReader reader=new XmlTextReader(ms);
				// The caller's Uri goes straight into the writer's constructor.
				FoXmlWriter writer=new FoXmlWriter(outputStream,baseUrl,tracker,this);
				writer.Formatting=System.Xml.Formatting.Indented;
                writer.config = config;
				WriteDocument(reader,writer);
				ms.Close();
			}
			catch (System.Xml.Xsl.XsltCompileException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("XSL transformation failed: incorrect XSL or XML file","Dalronia.XHTML",e));
			}
			catch (XmlException e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Error while parsing HTML tree","Dalronia.XHTML",e));
			}
			catch (Exception e)
			{
				tracker.Warnings.Add(new Dalronia.Core.Error("Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem","Dalronia.XHTML",e));
			}
		}

		/// <summary>
		/// Next id to hand out. It starts at 0 and only ever increases during the life of the
		/// instance.
		/// </summary>
		long lngLabelName=0;

		/// <summary>
		/// Returns "0", "1", "2" and so on. Each call hands out the current value and then advances
		/// the counter.
		/// </summary>
		// The name the block writers call.
		public string GenerateId()
		{
			return NextId();
		}

		/// <summary>
		/// The value is read before the increment, so the first call returns "0" and the second
		/// returns "1".
		/// </summary>
		public string NextId()
		{
			long v;
            v = lngLabelName;
            lngLabelName++;
			return Convert.ToString(v);
		}

		/// <summary>
		/// Starts at 0 and becomes 1 once fo:root is opened. Each body element adds 1, so a
		/// document with one body leaves it at 2.
		/// </summary>
		int pg;
		protected void WriteDocument(XmlReader nav, FoXmlWriter writer)
		{
			// Resetting pg here means that a second WriteDocument call counts its own body
			// elements from scratch.
			pg=0;
			writer.WriteStartElement("fo:root"); //-- Объявляем пространство имен
			pg++;
			// This skips the XML declaration, comments and whitespace. If the reader still does
			// not rest on an element, the loop reads forward to the first one, which is expected
			// to be html.
			nav.MoveToContent();
			if (nav.NodeType!=XmlNodeType.Element)
				while (nav.Read())
					if (nav.NodeType==XmlNodeType.Element)
						break;
			// Only lang, dir and xml:lang on the root element are carried over, as attributes of
			// fo:root. Any other attribute is ignored.
			while (nav.MoveToNextAttribute())
			{
				string name=nav.Name;
				string val=nav.Value;
				switch (name)
				{
					// Hyphens become spaces, so lang="en-US" is written as xml:lang="en US".
					case "lang": val=val.Replace("-"," ");
						writer.WriteAttributeString("xml:lang", val); break;
					case "dir": writer.WriteAttributeString("direction", val);
						break;
					case "xml:lang": writer.WriteAttributeString("language", val); break;
				}
			}
			// These declarations are written as ordinary attributes after the copied ones, and the
			// fo, svg, m and dalronia prefixes used later rely on them.
			writer.WriteAttributeString("xmlns:fo","http://www.w3.org/1999/XSL/Format");
			writer.WriteAttributeString("xmlns:svg","http://www.w3.org/2000/svg");
			writer.WriteAttributeString("xmlns:m","http://www.w3.org/1998/Math/MathML");
			writer.WriteAttributeString("xmlns:dalronia","http://vendor.example/xml2pdf/extensions");
			// The reader returns from the attributes to the element, so the next Read goes into
			// its children.
			nav.MoveToElement();
			// The loop ends at the html end tag, which is matched case-sensitively, or at the end
			// of input.
			while (nav.Read()&&!(nav.NodeType==XmlNodeType.EndElement && nav.LocalName.Equals("html")))
			{
				// head and body are recognised in any letter case. Every other node at this level
				// is passed over.
				switch (nav.LocalName.ToLower())
				{
					case "head":
						HeadWriter.WriteHead(nav, writer);
						break;
					case "body":
						// pg counts body elements, and the check after the bookmarks uses it to
						// find out whether any body was seen.
						pg++;
						BodyPageConverter.ConvertBody(nav, writer);
						break;
				}
			}
			// Bookmarks are built in a separate buffer and inserted at the end only if building
			// them succeeds, so a failure here never leaves a half-written tree in the main
			// output.
			StringWriter bookmarkWriter = new StringWriter();

			FoXmlWriter bw = new FoXmlWriter(bookmarkWriter, writer.RenderContext);
            // This flag stays true unless building the bookmarks throws.
            bool generateBokm=true;
			try
			{
                bw.WriteStartElement("fo:bookmark-tree");
                int count = 0, closedCount = 0;
                // Each block becomes one fo:bookmark that targets localName, with namespaceUri as
                // its title. The nesting follows the level values of the blocks.
                for (int i = 0; i < writer.Blocks.Count; i++)
                {
                    // The first block has nothing before it to close, so it is always opened at
                    // the top level.
                    if (i == 0)
                    {
                        PendingElement row = (PendingElement)writer.Blocks[i];
                        bw.WriteStartElement("fo:bookmark");
                        bw.WriteAttributeString("internal-destination", row.localName);
                        bw.WriteStartElement("fo:bookmark-title");
                        bw.WriteString(row.namespaceUri);
                        bw.WriteEndElement();
                        count++;
                    }
                    else
                    {
                        PendingElement row = (PendingElement)writer.Blocks[i];
                        int levelNow = row.level;
                        // level holds the lowest level seen so far in the backward scan. Only
                        // earlier blocks whose level is lower than that are considered, which
                        // walks up the chain of still-open ancestors.
                        int level = 1000;
                        int levelDiff = 0;
                        bool brek = true;
                        for (int j = i - 1; j >= 0; j--)
                        {
                            PendingElement row1 = (PendingElement)writer.Blocks[j];
                            int levelOld = row1.level;
                            // Each considered block whose level is deeper than the current one
                            // means one open bookmark to close. A block at the same level is a
                            // sibling and is closed as well, and the scan stops. A shallower block
                            // is the parent and stops the scan without closing it.
                            if (levelOld < level)
                                if (brek)
                                {
                                    if (levelOld < levelNow)
                                        brek = false;
                                    if (levelOld > levelNow)
                                        levelDiff++;
                                    if (levelOld == levelNow)
                                    {
                                        levelDiff++;
                                        brek = false;
                                    }
                                    level = levelOld;
                                }
                        }
                        // Worked example with levels 1, 2, 2, 1: the second block closes nothing
                        // and nests under the first, the third closes one bookmark, and the fourth
                        // closes two, so it becomes a top-level sibling of the first.
                        for (int j = 0; j < levelDiff; j++)
                        {
                            bw.WriteEndElement();
                            closedCount++;
                        }
                        bw.WriteStartElement("fo:bookmark");
                        bw.WriteAttributeString("internal-destination", row.localName);
                        bw.WriteStartElement("fo:bookmark-title");
                        bw.WriteString(row.namespaceUri);
                        bw.WriteEndElement();
                        count++;
                    }
                }


                // count bookmarks were opened and closedCount were already closed, so this closes
                // the rest. Titles need no closing, since each was ended straight away.
                for (int i = 0; i < count - closedCount; i++)
                    bw.WriteEndElement();
                // This closes fo:bookmark-tree.
                bw.WriteEndElement();
			}
			catch (Exception)
			{
                // An exception while building the bookmarks only drops the bookmarks. The FO
                // content is still written.
                generateBokm=false;
			}
			// pg is still 1 if no body element was reached. The exception is thrown before fo:root
			// is closed, and the constructors turn it into a warning.
			if (pg == 1) 
				throw new XmlException("Invalid XHTML document. Cannot find the tag <body>");
            // Bookmarks are written only when the config asks for them, building them succeeded,
            // and at least one block was collected.
            if (writer.config.AddBookmarks)
                if (generateBokm && writer.Blocks.Count > 0)
                    writer.WriteRaw(bookmarkWriter.ToString());
            // This closes fo:root. The bookmark tree is written just before it, after all the body
            // content.
            writer.WriteEndElement();
			writer.Flush();
		}

		/// <summary>
		/// 0 before any conversion has run. After a conversion, it is 1 plus the number of body
		/// elements found.
		/// </summary>
		public int BodyCount
		{
			get
			{
				return pg;
			}
		}
	}
}
