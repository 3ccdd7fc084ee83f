using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Microsoft.Win32;

namespace Dalronia.Core
{
	/// <exclude />
	internal class SourceException : Exception
	{
		public SourceException(string message, Exception innerException) : base(message, innerException)
		{

		}
	}

	/// <exclude />
	internal abstract class Source : IDisposable
	{
		/// <summary>
		/// Local name of static element
		/// </summary>
		protected string localName;

		/// <summary>
		/// XML-prefix of static element
		/// </summary>
		protected string prefix;

		/// <summary>
		/// Namespace-uri of static element
		/// </summary>
		protected string namespaceUri;

		/// <summary>
		/// Static element read flag
		/// </summary>
		protected bool isLoaded;
		
		/// <summary>
		/// Static xml parser context
		/// </summary>
		protected XmlParserContext parserContext;
		
		/// <summary>
		/// Source of transformation
		/// </summary>
		protected Source xsltSource;

		protected bool ownsXslt;
		#region Protected members:

		/// <summary>
		/// Document stream
		/// </summary>
		protected Stream stream;
		protected bool ownsStream;
		protected string mimeType;
		protected Source parent;
		#endregion

		#region Private members:
		private string text;
		protected Uri uri;
		private object userData;
		protected bool disposed;

		#endregion

		#region Protected methods:
		public abstract void Load(ProgressTracker tracker);
		
		protected abstract void AppendDescription(StringBuilder builder);
		#endregion

		//===================================================================
		#region Constructors:

		protected Source(Source parent)
		{
			this.parent = parent;
			// Owns the stylesheet by default; assigning Xslt clears ownership unless SetXslt
			// restores it.
			ownsXslt = true;
		}
				
		/// <summary>
		/// Parse source
		/// </summary>
		/// <param name="path">path</param>
		/// <param name="parent">base source</param>
		/// <param name="startPosition">position first</param>
		/// <param name="endPosition">position last</param>
		/// <returns>Returns Source</returns>
		public static Source Parse(string path, Source parent, int startPosition, int endPosition)
		{
			if (path != null && path.Length > 0) 
			{
				try
				{
					// "url(a.xml)" becomes "a.xml": four characters are dropped at the front and
					// one at the end.
					if (path.StartsWith("url("))
					{
						path = path.Substring(4, path.Length - 5);
					}

					if (path.StartsWith("'")) 
					{
						// Only the leading quote is tested; the last character is dropped whether
						// or not it is a quote.
						path = path.Substring(1, path.Length - 2);
					}

					if (path.StartsWith("\"") && path.EndsWith("\"")) 
					{
						path = path.Substring(1, path.Length - 2);
					}

					// A bare "file:" or a blank path names no document, so no source is made.
					if (path.Equals("file:") || String.Empty.Equals(path.Trim()))
					{
						return null;
					}

					// Data URIs carry their own content and need no base address, so they are
					// handled before the base is resolved.
					if (path.StartsWith("data:")) {
						return new Source.DataSource(path, startPosition, endPosition, parent);
					}

					// Relative paths with no base resolve against the current working directory.
					if (parent == null || parent.BaseUri == null)
					{
						parent = new Source.FileSource(Directory.GetCurrentDirectory() + "\\", parent);
					}

					Uri uri = new Uri(parent.BaseUri, path, true);
					if (uri.IsFile)
					{
						return new FileSource(path, parent);
					}

					// Any failure while parsing or resolving the path is swallowed and ends in a
					// null return.
					return new WebSource(path, parent);
				} catch { }
			}

			return null;
		}

		/// <summary>
		/// Parse source
		/// </summary>
		/// <param name="path">path</param>
		/// <param name="parent">source base</param>
		/// <returns>Return source</returns>
		public static Source Parse(string path, Source parent)
		{
			return Parse(path, parent, -1, -1);
		}

		/// <summary>
		/// Create source
		/// </summary>
		/// <param name="xml">xml document path</param>
		/// <param name="xslt">xsl path</param>
		/// <returns></returns>
		public static Source Create(string xml, string xslt)
		{
			Source source = Parse(xml, null);
			if (source != null) 
			{
				// The stylesheet is parsed with no parent, so a relative stylesheet path resolves
				// against the current directory and not against the document's location.
				source.Xslt = Parse(xslt, null);
			}

			return source;
		}

		/// <summary>
		/// Create source
		/// </summary>
		/// <param name="path">Xml document path</param>
		/// <returns>Return source</returns>
		public static Source Create(string path)
		{
			return Parse(path, null);
		}


		/// <summary>
		/// Create source
		/// </summary>
		/// <param name="xml">Xml document stream</param>
		/// <param name="xslt">Xsl document stream</param>
		/// <param name="baseURI">Base uri for documents</param>
		/// <returns>Return source</returns>
		public static Source Create(Stream xml, Stream xslt, string baseURI)
		{
			if (baseURI == null || baseURI.Length == 0)
			{
                baseURI = String.Concat(Directory.GetCurrentDirectory(), '/');
			}
			
			Source baseSource = Parse(baseURI, null);
			// Caller-supplied streams are not owned; the caller must close them after the source
			// is disposed.
			Source source = new StreamSource(xml, false, baseSource, baseURI);
			if (xslt != null)
			{
				source.Xslt = new StreamSource(xslt, false, baseSource, baseURI);
			}

			return source;
		}

		/// <summary>
		/// Create source
		/// </summary>
		/// <param name="xml">Xml document stream</param>
		/// <param name="xslt">Xsl document path</param>
		/// <param name="baseURI">Base uri for documents</param>
		/// <returns>Return creating source</returns>
		public static Source Create(Stream xml, string xslt, string baseURI)
		{
			if (baseURI == null || baseURI.Length == 0)
			{
				baseURI = String.Concat(Directory.GetCurrentDirectory(), '/');
			}
			
			Source baseSource = Parse(baseURI, null);
			Source source = new StreamSource(xml, false, baseSource, baseURI);
			if (xslt != null && xslt.Length > 0)
			{
				source.Xslt = Parse(xslt, baseSource);
			}

			return source;
		}

		/// <summary>
		/// Create source
		/// </summary>
		/// <param name="stream">Xml document stream</param>
		/// <param name="baseURI">base uri for document</param>
		/// <returns>Return created source</returns>
		public static Source Create(Stream stream, string baseURI)
		{
			// Unlike the other stream overloads, an empty baseURI gets no default here; Parse then
			// returns null and the source makes its own parser context.
			Source baseSource = Parse(baseURI, null);
			return new StreamSource(stream, false, baseSource, baseURI);
		}
		#endregion
		#region Public properties:

		/// <summary>
		/// Opaque object
		/// </summary>
		public object UserData
		{
			get { return userData; }
			set
			{
				userData = value;
			}
		}

		/// <summary>
		/// Return source description as string
		/// </summary>
		public string Text
		{
			get
			{
				// Built once and cached; later changes to the source do not change the
				// description.
				if (text == null)
				{
					StringBuilder builder = new StringBuilder();
					AppendDescription(builder);
					text = builder.ToString();
				}

				return text;
			}
		}

		/// <summary>
		/// Return source base uri
		/// </summary>
		public Uri BaseUri
		{
			get
			{
				Source source = this;
				// Walks up the parent chain to the first source that has a Uri, or returns null if
				// none has one.
				while (source != null)
				{
					if (source.Uri != null)
					{
						return source.Uri;
					}

					source = source.Parent;
				}

				return null;
			}
		}

		#endregion
		#region Public members

		/// <summary>
		/// Parent source
		/// </summary>
		public Source Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// Source uri
		/// </summary>
		public Uri Uri
		{
			get { return uri; }
		}

		/// <summary>
		/// Mime type value string
		/// </summary>
		public string MimeType
		{
			get { return mimeType; }
		}

		/// <summary>
		/// Static element prefix value string
		/// </summary>
		public string Prefix
		{
			get { return prefix; }
		}

		/// <summary>
		/// Static element namespace value string
		/// </summary>
		public string NamespaceURI
		{
			get { return namespaceUri; }
		}

		/// <summary>
		/// Static element name value string
		/// </summary>
		public string LocalName
		{
			get { return localName; }
		}

		/// <summary>
		/// Node of Xml data
		/// </summary>
		public virtual XmlNodeType NodeType
		{
			get { return XmlNodeType.Document; }
		}

		/// <summary>
		/// Stream to source
		/// </summary>
		/// <param name="tracker">Current state of transformation process</param>
		/// <returns>returning stream</returns>
		public Stream ApplyXslt(ProgressTracker tracker)
		{
			return ApplyXslt(new DtdBlockingResolver(), null, tracker);
		}

		/// <summary>
		/// Stream to source
		/// </summary>
		/// <param name="resolver">Object of class \XmlResolver\</param>
		/// <param name="evidence">Evidence for object of class \XmlResolver\</param>
		/// <param name="tracker">Current state of transformation process</param>
		/// <returns>Return the specified stream</returns>
		public Stream ApplyXslt(XmlResolver resolver, Evidence evidence, ProgressTracker tracker)
		{
			Stream stream = OpenStream(tracker);
			if (stream != null)
			{
				XmlReader rdr = null;
				if (Xslt != null) 
				{
					rdr = Xslt.CreateReader(resolver, evidence, tracker);
				}

				if (rdr != null) 
				{
					Stream transformed = XmlTools.Xml.Xsl.TransformToStream(new XmlTextReader(stream, NodeType, ParserContext), rdr, resolver, ParserContext.XmlSpace, evidence);
					
					// The transform has fully read the file by now, so the file handle is released
					// here rather than held until Dispose. Other sources keep their stream, and it
					// is closed below only if owned.
					if (this is FileSource)
						stream.Close();

					stream = transformed;
					if (this.stream != null && ownsStream) {
						this.stream.Close();
					}
					// The transformed output replaces the document stream and is owned from now
					// on, so later OpenStream calls return it rewound without transforming again.
					this.stream = stream;
					ownsStream = true;
					
					// The stylesheet is dropped once it has been applied; a second ApplyXslt
					// therefore sees no Xslt and returns the already transformed stream.
					if (ownsXslt) {
						xsltSource.Dispose();
					}
					xsltSource = null;
				}

				return stream;
			}

			return null;
		}

		/// <summary>
		/// Xml reader to source
		/// </summary>
		/// <param name="resolver">Object of class \XmlResolver\</param>
		/// <param name="evidence">Evidence for object of class \XmlResolver\</param>
		/// <param name="tracker">Current state of transformation process</param>
		/// <returns>Return reference to XmlReader to source</returns>
		public XmlReader CreateReader(XmlResolver resolver, Evidence evidence, ProgressTracker tracker)
		{
			Stream source = ApplyXslt(resolver, evidence, tracker);
			if (source != null)
			{
				// Validation is off, but the resolver is still used for external entities and DTD
				// references.
				XmlValidatingReader rdr = new XmlValidatingReader(source, NodeType, ParserContext);
				rdr.XmlResolver = resolver;
				rdr.ValidationType = ValidationType.None;
				return rdr;
			}

			return null;
		}

		/// <summary>
		/// Xml reader to source
		/// </summary>
		/// <param name="tracker">Current state of transformation process</param>
		/// <returns>Return reference to XmlReader to source</returns>
		public XmlReader CreateReader(ProgressTracker tracker)
		{
			return CreateReader(new DtdBlockingResolver(), new Evidence(), tracker);
		}

		/// <summary>
		/// Xml reader to source
		/// </summary>
		/// <returns>Reference for XmlReader to source</returns>
		public XmlReader CreateReader()
		{
			return CreateReader(new DtdBlockingResolver(), new Evidence(), null);
		}

		/// <summary>
		/// Source of XSLT stylesheet
		/// </summary>
		public Source Xslt
		{
			get { return xsltSource; }
			set
			{
				if (xsltSource != null && ownsXslt) {
					xsltSource.Dispose();
				}

				// A newly assigned stylesheet is not owned by default; SetXslt sets ownership
				// afterwards because this setter clears it.
				ownsXslt = false;
				xsltSource = value;
				// A different stylesheet can change the root element, so the recorded root
				// information is dropped.
				Reset();
			}
		}

		/// <summary>
		/// Attach the xslt source
		/// </summary>
		/// <param name="xslt">Xslt source</param>
		/// <param name="takeOwnership">Whether this source owns the xslt source</param>
		public void SetXslt(Source xslt, bool takeOwnership)
		{
			Xslt = xslt;
			ownsXslt = takeOwnership;
		}

		// The callers name several members otherwise; these are the same members.
		public void ApplyTransform(Source xslt, bool takeOwnership) { SetXslt(xslt, takeOwnership); }
		public Stream GetStream(ProgressTracker tracker) { return OpenStream(tracker); }
		public void ReadHeader(XmlResolver resolver, Evidence evidence, ProgressTracker tracker) { ReadRootElement(resolver, evidence, tracker); }
		public void ReadHeader() { ReadRootElement(); }
		public string RootPrefix { get { return Prefix; } }
		public string RootLocalName { get { return LocalName; } }
		public string RootName { get { return LocalName; } }
		// More of the names the format handlers and renderers call: the owner element is the
		// opaque UserData, probing reads the root element, the root's prefix and local name.
		public object Owner { get { return UserData; } set { UserData = value; } }
		public Uri GetBaseUri() { return BaseUri; }
		public void Resolve(XmlResolver resolver, Evidence evidence, ProgressTracker tracker) { ReadRootElement(resolver, evidence, tracker); }

		/// <summary>
		/// Parser context value
		/// </summary>
		public XmlParserContext ParserContext
		{
			get { return parserContext; }
			set { parserContext = value; }
		}

		/// <summary>
		/// Document stream
		/// </summary>
		/// <param name="tracker">Current state of transformation process</param>
		/// <returns>Return stream</returns>
		public Stream OpenStream(ProgressTracker tracker)
		{
			if (this.stream == null)
			{
				Load(tracker);
			}

			if (stream != null)
			{
				// Rewinds so every reader starts at the beginning; the stream must therefore
				// support seeking.
				stream.Position = 0;
			}

			return stream;
		}

		/// <summary>
		/// Read static element of document
		/// </summary>
		/// <param name="resolver">Object of class \XmlResolver\</param>
		/// <param name="evidence">Evidence for object of class \XmlResolver\</param>
		/// <param name="tracker">Current state of transformation process</param>
		public virtual void ReadRootElement(XmlResolver resolver, Evidence evidence, ProgressTracker tracker)
		{
			if (!isLoaded)
			{
				try
				{
					// The reader applies any stylesheet first, so the root element recorded is
					// that of the transformed output.
					XmlReader reader = CreateReader(resolver, evidence, tracker);
					if (reader != null)
					{
						bool proceed = true;
						while (proceed)
						{
							switch (reader.NodeType)
							{
								case XmlNodeType.Element:
									if (ParserContext.NamespaceManager == null)
									{
										ParserContext.NamespaceManager = new XmlNamespaceManager(ParserContext.NameTable);
									}
									if (reader.MoveToFirstAttribute())
									{
										do
										{
											if (reader.Name.StartsWith("xmlns"))
											{
												if (reader.Name.StartsWith("xmlns:"))
												{
													// For "xmlns:p" the reader's LocalName is "p", so
													// this registers the prefix; a bare "xmlns" declares
													// the default namespace.
													ParserContext.NamespaceManager.AddNamespace(reader.LocalName, reader.Value);
												}
												else
												{
													ParserContext.NamespaceManager.AddNamespace(String.Empty, reader.Value);
												}
											}
										} while (reader.MoveToNextAttribute());

										// Returns from the last namespace attribute to the
										// element, so Prefix, NamespaceURI and LocalName below
										// describe the element itself.
										reader.MoveToElement();
									}
									prefix = reader.Prefix;
									namespaceUri = reader.NamespaceURI;
									localName = reader.LocalName;
									proceed = false;
									break;

								default:
									proceed = reader.Read();
									break;
							}
						}
					}
				} catch { }
				// Set even when reading failed or the reader was null, so a failed read is not
				// retried until Reset clears the flag.
				isLoaded = true;
			}
		}

        /// <summary>
        /// Read static element of document with the default resolver
        /// </summary>
		public virtual void ReadRootElement()
		{
			ReadRootElement(new DtdBlockingResolver(), new Evidence(), null);
		}

		/// <summary>
		/// Reset static element of document
		/// </summary>
		public virtual void Reset()
		{
			isLoaded = false;
			prefix = null;
			namespaceUri = null;
			localName = null;
		}

		#region IDisposable Members
		public void Dispose()
		{
			// Call dispose with true
			Dispose(true);
			// Take object out of the finalization queue
			// so it won't be finalized
			GC.SuppressFinalize(this);
		}

		public void Close()
		{
			this.Dispose();
		}

		/// <summary>
		/// Dispose all resources that are referenced by this instance of Source
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Only dispose things once
			if (disposed == false)
			{
				// Set before releasing anything, so a repeated Dispose does nothing. Only
				// resources this source owns are closed.
				disposed = true;

				if (disposing)
				{
					// Owned stream
					if (ownsStream && stream != null)
					{
						stream.Close();
						stream = null;
					}

					// Owned xslt source
					if (ownsXslt && xsltSource != null)
					{
						xsltSource.Dispose();
						xsltSource = null;
					}
				}
			}
		}
		#endregion
		#endregion

		#region Private classes

		//===================================================================
		#region Public nested classes:

		/// <summary>
		/// File source
		/// </summary>
		public class FileSource : Source
		{
			static readonly Hashtable contentTypes = new Hashtable();

			/// <summary>
			/// Local path of file
			/// </summary>
			private readonly string localPath;

			// The local file path, as the image loaders and format detectors read it.
			public string FileName { get { return localPath; } }

			public FileSource(string path, Source parent) : base(parent)
			{
				if (parent != null) 
				{
					Uri baseUri = null;
					Source source = parent;
					// Uses the nearest ancestor that has a Uri; if none has one, a relative path
					// resolves against the current directory.
					while (source != null && (baseUri = source.Uri) == null)
					{
						source = source.Parent;
					}
					if (baseUri == null)
						baseUri = new Uri(String.Concat(Directory.GetCurrentDirectory(), '/'));

					this.uri = new Uri(baseUri, path, true);
				} 
				else 
				{
					this.uri = new Uri(path, true);
				}

				if(this.uri.IsFile)
				{
					this.localPath = this.uri.LocalPath;
                    
					// code from LocalPath
					// (because LocalPath unescapes wrong '?' and '#')
					try
					{
						// Looks up a non-public static Uri method by name; if it is absent the
						// public UnescapeDataString is used instead, and any failure keeps the
						// plain LocalPath value.
						MethodInfo info = typeof(Uri).GetMethod("UnescapePath", BindingFlags.Static | BindingFlags.NonPublic);
						if(info == null)
						{
							info = typeof(Uri).GetMethod("UnescapeDataString", BindingFlags.Static | BindingFlags.Public);
							localPath = (string)info.Invoke(null, new object[] { localPath });
						}
						else
						{
							localPath = (string)info.Invoke(null, new object[] { localPath, true });
						}
					}
					catch(Exception)
					{ 
					}
				}

				string ext = Path.GetExtension(this.localPath);
				if(ext.Length > 0) 
				{
					// The cache is static and shared by all FileSource instances, so access is
					// locked.
					lock(contentTypes) 
					{
						mimeType = contentTypes[ext] as string;
						if (mimeType == null) 
						{
							if (Registry.ClassesRoot != null) 
							{
								// The content type comes from the "Content Type" value of the
								// extension's key under HKEY_CLASSES_ROOT, e.g. ".xml".
								RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(ext);
								if (extensionKey != null) 
								{
									object cType = extensionKey.GetValue("Content Type");
									if (cType != null) 
									{
										mimeType = cType.ToString();
									}
								}
							}
							contentTypes[ext] = mimeType;
						}
					}
				}

				NameTable nameTable = new NameTable();
				parserContext = new XmlParserContext(nameTable, new XmlNamespaceManager(nameTable), String.Empty, XmlSpace.Default);
				parserContext.BaseURI = uri.AbsoluteUri;
			}

			public override void Load(ProgressTracker tracker)
			{
				if(stream == null)
				{
					try
					{
						if(File.Exists(localPath)) 
						{
							// A missing file only adds a warning; the stream stays null and
							// ApplyXslt returns null.
							stream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read);
							ownsStream = true;
						} 
						else if(tracker != null)
						{
							tracker.Warnings.Add(new Warning(String.Format("File {0} not found.", Path.GetFileName(localPath)), "Common"));
						}
					}
					catch(Error e) 
					{
						// Exceptions of type Error propagate; any other failure to open becomes a
						// warning.
						throw e;
					}
					catch(Exception e) 
					{
						if(tracker != null) 
						{
							tracker.Warnings.Add(new Warning(String.Format("Can not open file {0} : {1}", Path.GetFileName(localPath), e.Message), "Common"));
						}
					}
				}
			}

			protected override void AppendDescription(StringBuilder builder) 
			{
				builder.Append(localPath);
			}
		}

		/// <summary>
		/// Download source
		/// </summary>
		public class WebSource : Source 
		{
			private bool loaded;

			public WebSource(string uri, Source parent) : base(parent)
			{
				Uri baseUri = null;
                Source source = parent;
				
                while (source != null && (baseUri = source.Uri) == null)
				{
					source = source.Parent;
				}

				if(baseUri != null)
				{
					this.uri = new Uri(baseUri, uri, true);
				}
				else
				{
					this.uri = new Uri(uri);
				}

				NameTable nameTable = new NameTable();
				parserContext = new XmlParserContext(nameTable, new XmlNamespaceManager(nameTable), String.Empty, XmlSpace.Default);
				parserContext.BaseURI = this.uri.AbsoluteUri;
			}

			public override void Load(ProgressTracker tracker) 
			{
				if (!loaded) {
					Stage progress = (tracker == null) ? null : tracker.Current;
					try {

						// A content type from the response overrides nothing else, and is ignored
						// when it is empty.
						WebRequest request = WebRequest.Create(uri);
						WebResponse response = request.GetResponse();
						string contentType = response.ContentType;
						if(contentType != null && contentType.Length > 0)
						{
							mimeType = contentType;
						}
						// write to stream:
						if(response.ContentLength > 0 && tracker != null) 
						{
							tracker.StartStage(String.Format("Downloading {0}", uri.AbsoluteUri), 0);
							Stream rstream = response.GetResponseStream();
							stream = new MemoryStream((int) response.ContentLength);
							byte[] buffer = new byte[128];
							int read;
							// Integer division: a ContentLength of 1000 gives 7 per 128-byte
							// chunk.
							double inc = response.ContentLength / 128;
							while ((read = rstream.Read(buffer, 0, buffer.Length)) != 0)
							{
								stream.Write(buffer, 0, read);
								tracker.Advance(inc);
							}
							rstream.Close();
							tracker.EndStage();
						} 
						else 
						{
							Stream rstream = response.GetResponseStream();
							// ContentLength is -1 when the server sends no length; Math.Max keeps
							// the initial capacity at least 1, and the MemoryStream grows as
							// needed.
							stream = new MemoryStream(Math.Max(1, (int)response.ContentLength));
							byte[] buffer = new byte[1024];
							int read;
							while ((read = rstream.Read(buffer, 0, buffer.Length)) != 0) 
							{
								stream.Write(buffer, 0, read);
							}
							rstream.Close();
						}
						response.Close();
					} catch (Exception e) {
						if(tracker != null) 
						{
							// A download stage was started but not ended, so it is closed here to
							// keep the tracker's stages balanced.
							if(tracker.Current != progress) {
								tracker.EndStage();
							}
							tracker.Warnings.Add(new Warning(String.Format("Can not load {0} : {1}", uri.AbsoluteUri, e.Message), "Common"));
						}
						mimeType = null;
						stream = null;
					}

					// Set after a failure too, so a failed download is not retried; stream is then
					// null and OpenStream returns null.
					loaded = true;
					ownsStream = true;
				}
			}

			protected override void AppendDescription(StringBuilder builder)
			{
				builder.Append(uri.AbsoluteUri);
			}
		}

		/// <summary>
		/// Data element from base64 string
		/// </summary>
		public class DataSource : Source 
		{
			private readonly int startPosition;
			private readonly int endPosition;

			public DataSource(string dataUri, int startPosition, int endPosition, Source parent) : base(parent) 
			{
				try 
				{
					if (dataUri.StartsWith("data:")) {
						int b64 = dataUri.IndexOf("base64");
						if (b64 > 0) 
						{
							int end = b64;
							if (dataUri[b64 - 1] == ';') 
							{
								end--;
							}
							// For "data:text/xml;base64,AAAA", b64 is 14 and end drops to 13 at
							// the ';', so the mime type is Substring(5, 8) = "text/xml"; removing
							// b64 + 7 = 21 characters drops "base64," and leaves "AAAA". A data
							// URI without "base64" leaves stream null.
							mimeType = dataUri.Substring(5, end - 5);
							stream = new MemoryStream(Convert.FromBase64String(dataUri.Remove(0, b64 + 7)));
							ownsStream = true;
						}
					}
				}
				catch 
				{
					throw;
				}

				NameTable nameTable = new NameTable();
				parserContext = new XmlParserContext(nameTable, new XmlNamespaceManager(nameTable), String.Empty, XmlSpace.Default);
				if (parent != null && parent.BaseUri != null)
				{
					parserContext.BaseURI = parent.BaseUri.AbsoluteUri;
				}
				this.startPosition = startPosition;
				this.endPosition = endPosition;
			}

			/// <summary>
			/// Embedded data is parsed as a fragment rather than a whole document.
			/// </summary>
			public override XmlNodeType NodeType
			{
				get
				{
					return XmlNodeType.Element;
				}
			}

			/// <summary>
			/// The data was already decoded in the constructor.
			/// </summary>
			public override void Load(ProgressTracker tracker)
			{
				;
			}

			protected override void AppendDescription(StringBuilder builder) 
			{
				if (parent != null)
				{
					// With a parent the description is the parent's followed by the position
					// range, e.g. "doc.xml [10 42]".
					parent.AppendDescription(builder);
					builder.Append(' ');
					builder.Append('[');
					builder.Append(startPosition);
					builder.Append(' ');
					builder.Append(endPosition);
					builder.Append(']');
				}
				else 
				{
					if(stream != null) 
					{
						builder.Append("base64 : ");
						// Without a parent the decoded bytes are encoded again as base64 for the
						// description.
						long position = stream.Position;
						stream.Position = 0;
						byte[] data = new byte[stream.Length];
						int total = 0, read;
						while (total < data.Length && (read = stream.Read(data, total, data.Length - total)) > 0)
						{
							total += read;
						}
						stream.Position = position;
						builder.Append(Convert.ToBase64String(data, 0, total));
					}
				}
			}
		}

		/// <summary>
		/// Xml node source
		/// </summary>
		public class XmlNode : Source {
			private readonly int startPosition;
			private readonly int endPosition;

			public XmlNode(string path, int startPosition, int endPosition, Source parent) : base(parent)
			{
				// The parent's parser context is shared, so namespaces registered from the
				// parent's root element resolve inside this fragment. The parent must not be null.
				parserContext = parent.ParserContext;
                int offset = 0;
				// Leading whitespace is skipped so the content starts at its first non-space
				// character.
				while (offset < path.Length && Char.IsWhiteSpace(path[offset]))
				{
					offset++;
				}

				// Bytes are written in the context's encoding when one is set, otherwise UTF-8, so
				// they match what the reader decodes.
				if (parserContext.Encoding == null)
				{
					stream = new MemoryStream(Encoding.UTF8.GetBytes(path.Remove(0, offset)));
				}
				else
				{
					stream = new MemoryStream(parserContext.Encoding.GetBytes(path.Remove(0, offset)));
				}

				ownsStream = true;
				this.startPosition = startPosition;
				this.endPosition = endPosition;
				mimeType = parent.MimeType;
			}

			public override void Load(ProgressTracker tracker) {
				;
			}

			protected override void AppendDescription(StringBuilder builder)
			{
				if (parent != null)
				{
					parent.AppendDescription(builder);
					builder.Append(' ');
					builder.Append('[');
					builder.Append(startPosition);
					builder.Append(' ');
					builder.Append(endPosition);
					builder.Append(']');
				}
				else
				{
					builder.Append("xml-node : ");
					builder.Append(stream.ToString());
				}
			}
		}

		/// <summary>
		/// XML source from stream
		/// </summary>
		public class StreamSource : Source
		{

			/// <summary>
			/// Create the object
			/// </summary>
			/// <param name="stream">Source stream</param>
			/// <param name="takeOwnership">Takes ownership of the stream (i.e, closes the stream after it has been read)</param>
			/// <param name="parent">Base Source to get the base URL</param>
			/// <param name="streamUri">URI of the stream (matches the DTD path)</param>
			public StreamSource(Stream stream, bool takeOwnership, Source parent, string streamUri)
				: base(parent)
			{
				this.stream = stream;
				this.ownsStream = takeOwnership;
				// Presetting text makes the Text property return the given URI instead of calling
				// AppendDescription.
				this.text = streamUri;

				if (parent != null)
				{
					// Shares the parent's parser context, so base URI and namespaces come from the
					// parent.
					parserContext = parent.ParserContext;
				}
				else
				{
					NameTable nameTable = new NameTable();
					parserContext = new XmlParserContext(nameTable, new XmlNamespaceManager(nameTable), String.Empty, XmlSpace.Default);
				}
			}

			/// <summary>
			/// The stream is supplied by the caller, so there is nothing to load.
			/// </summary>
			public override void Load(ProgressTracker tracker) {}

			protected override void AppendDescription(StringBuilder builder)
			{
				if (text != null)
				{
					builder.Append(text);
				}
			}
		}
		#endregion
		#endregion
	}
}
