/*
 * Wraps one loaded input (a local file, a web response, a base64 data URI or a caller stream) as a
 * Resource that knows its URI, its content type and whether it owns its stream. Static factories
 * resolve a string against the parent's URI and pick the source. Web loads return at once with an
 * IAsyncResult from ResourceResolver, and GetContentStream or ContentType later block on
 * EndResolve and adopt the buffered stream. Child resources share the root's ImageReader scope and
 * can be supplied instead by the parent's Redirected handlers. Identity is the lowercased URI plus
 * an optional fragment id, which Equals and GetHashCode rely on.
 */
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Xml.Xsl;
using System.Xml;
using System.Reflection;
using System;
using System.Threading;
using System.Text;

namespace Dalronia.IO
{
	sealed class Resource : IDisposable
	{
		#region Fields

		public bool IsCacheable;
		private Stream _stream;
		private readonly ResourceResolver _manager;
		/// <summary>
		/// When true, this resource owns its current stream: Dispose, EnsureSeekable and
		/// ApplyTransform close or release it only in that case.
		/// </summary>
		public bool CloseStream;
		private readonly Resource _parent;
		private readonly Uri _uri;
		private bool _knowExtension;
		private string _contentType;
		/// <summary>
		/// Non-null while a web body is still being buffered; the first successful access to the
		/// stream or content type consumes it and sets it back to null.
		/// </summary>
		private IAsyncResult _asyncResult;
		private readonly string _id;
		private object _tag;
		/// <summary>
		/// Shared by reference down the parent chain; only the root resource disposes it.
		/// </summary>
		private ImageReader _scope;
		private bool? _validationResult = null;
		private string _extension;
		private RedirectHandler _redirected;
		private bool _disposed;

		internal Resource(Stream stream, Uri uri, string contentType, Resource parent, string id,
		    bool closeStream, bool knowExtension, ResourceResolver manager)
		{
			_stream = stream;
			_contentType = contentType;
			_parent = parent;
			_manager = manager;
			CloseStream = closeStream;
			_knowExtension = knowExtension;
			// A root starts a new ImageReader, and children reuse their parent's one, so every
			// resource of one tree shares the same instance.
			_scope = parent == null ? new ImageReader() : parent.Scope;
			_asyncResult = null;
			_uri = uri;
			if (String.IsNullOrEmpty(id))
				_id = uri.AbsoluteUri.ToLower();
			else
				_id = String.Format("{0}#{1}", uri.AbsoluteUri.ToLower(), id);
		}

		/// <summary>
		/// Загрузка с локального или удаленного источника асинхронно.
		/// </summary>
		internal Resource(Resource parent, Uri uri, IAsyncResult asyncResult, ResourceResolver manager)
		{
			if (uri == null)
				throw new ArgumentNullException("baseUri");

			_uri = uri;
			_scope = parent == null ? new ImageReader() : parent.Scope;
			_id = uri.AbsoluteUri.ToLower();
			_parent = parent;
			_asyncResult = asyncResult;
			_manager = manager;
			// Web resources always own the buffered stream and start with no known extension, so
			// Extension returns empty until it is set.
			CloseStream = true;
			_knowExtension = false;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Rejects file URIs after resolving against the parent. GetResponse runs synchronously on
		/// this thread and only reading the body moves to the thread pool, so connection errors
		/// throw from this call while read errors surface on first stream access.
		/// </summary>
		public static Resource OpenWeb(string uri, string contentType, Resource parent, ResourceResolver manager)
		{
			if (String.IsNullOrEmpty(uri))
				throw new ArgumentException("baseUri can't be null or empty.");
			if (manager == null)
				throw new ArgumentNullException("cache");
			Uri baseUri = ResolveUri(uri, parent);
			if (baseUri.IsFile)
				throw new InvalidOperationException("baseUri represent local file.");
			var req = WebRequest.Create(baseUri);
			var resp = req.GetResponse();
			IAsyncResult ar = manager.BeginResolveAsync(null, null, baseUri, contentType, parent, resp);
			return new Resource(parent, baseUri, ar, manager);
		}
		/// <summary>
		/// The file is opened at once, so a missing file throws here; the resource owns the stream
		/// and treats the URI's extension as known.
		/// </summary>
		public static Resource OpenFile(string uri, Resource parent, ResourceResolver manager)
		{
			if (String.IsNullOrEmpty(uri))
				throw new ArgumentException("baseUri can't be null or empty.");
			Uri baseUri = ResolveUri(uri, parent);
			if (!baseUri.IsFile)
				throw new InvalidOperationException("baseUri doesn't represent local file.");
			var stream = new FileStream(baseUri.LocalPath, FileMode.Open, FileAccess.Read);
			return new Resource(stream, baseUri, String.Empty, parent, String.Empty, true, true, manager);
		}
		public static Resource OpenDataUri(string data, string contentType, string id, Resource parent, ResourceResolver manager)
		{
			if (data.StartsWith("data:"))
			{
				if (parent == null)
					throw new ArgumentNullException("parent");
				// The media type is the text between the 5-character "data:" prefix and the
				// marker, minus a trailing ';'. Example: data:image/png;base64,AAAA has the marker
				// at 15, end becomes 14, the type is image/png, and Remove(0, 22) leaves AAAA to
				// decode.
				int index = data.IndexOf("base64");
				if (index > 0)
				{
					int end = index;
					if (data[index - 1] == ';')
						end--;
					// An explicit contentType argument wins over the media type written in the
					// URI.
					if (String.IsNullOrEmpty(contentType))
						contentType = data.Substring(5, end - 5).ToLower();
					var stream = new MemoryStream(Convert.FromBase64String(data.Remove(0, index + 7)));
					// The resource reuses the parent's URI, and its id combines the parent URI
					// with the given id, so the same id under one parent yields equal resources.
					string fullId = String.Format("{0}{1}", parent._uri, id);
					return new Resource(stream, parent._uri, contentType, parent, fullId, true, false, manager);
				}
			}
			// Anything else, including a data: URI without the marker, is decoded as plain base64;
			// any decode failure is rethrown as ArgumentException, which TryCreate logs.
			try
			{
				var stream = new MemoryStream(Convert.FromBase64String(data));
				string fullId = String.Format("{0}{1}", parent._uri, id);
				return new Resource(stream, parent._uri, contentType, parent, fullId, true, false, manager);
			}
			catch (Exception)
			{
				throw new ArgumentException("data doesn't represent base64.");
			}
		}

		/// <summary>
		/// Создание локального или удаленного потока из строки.
		/// </summary>
		public static Resource OpenResolved(string uri, string contentType, Resource parent, ResourceResolver manager)
		{
			// The parent's Redirected handlers get the first chance to supply the resource; a
			// redirected one is rewound because it may already have been read. Otherwise this
			// behaves like OpenFile or OpenWeb, depending on the resolved scheme.
			Resource p;
			if (parent != null && parent.TryRedirect(uri, parent, out p))
			{
				p.ResetPosition();
				return p;
			}

			Uri resultUri = ResolveUri(uri, parent);

			if (resultUri.IsFile)
			{
				var stream = new FileStream(resultUri.LocalPath, FileMode.Open, FileAccess.Read);
				return new Resource(stream, resultUri, String.Empty, parent, String.Empty, true, true, manager);
			}
			else
			{
				WebRequest request = WebRequest.Create(resultUri);

				WebResponse response = request.GetResponse();
				IAsyncResult ar = manager.BeginResolveAsync(null, null, resultUri, contentType, parent, response);
				return new Resource(parent, resultUri, ar, manager);
			}
		}
		/// <summary>
		/// Turns the listed loading failures into a warning carrying the uri and returns null; any
		/// other exception type still propagates.
		/// </summary>
		public static Resource TryCreate(string uri, string contentType, Resource parent, string id, ResourceResolver manager, Log log)
		{
			Resource result = null;
			try
			{
				result = Create(uri, contentType, parent, id, manager);
			}
			catch (FileNotFoundException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (DirectoryNotFoundException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (NotSupportedException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (UnauthorizedAccessException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (WebException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (ArgumentException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			catch (FormatException e)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, e.Message, uri);
			}
			return result;
		}
		public static Resource Create(string uri, string contentType, Resource parent, string id, ResourceResolver manager)
		{
			// Dispatch is by prefix: data: URIs need an id because it forms their identity,
			// wordml: references yield no resource, and everything else goes through the
			// resolver's virtual Resolve.
			if (uri.StartsWith("data:"))
			{
				if (string.IsNullOrEmpty(id))
					throw new ArgumentException("id");
				return OpenDataUri(uri, contentType, id, parent, manager);
			}
			else if (uri.StartsWith("wordml:"))
				return null;
			else
				return manager.Resolve(uri, contentType, parent);
		}
		public static Resource Create(Stream stream, string baseUri, string contentType, Resource parent, string id, bool closeStream, ResourceResolver manager)
		{
			if (String.IsNullOrEmpty(id))
				id = String.Format("#unknown-{0:X3}", manager.uniqueCounter++);
			Uri uri = ResolveUri(baseUri, parent);
			return new Resource(stream, uri, contentType, parent, id, closeStream, false, manager);
		}

		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public static Uri ResolveUri(string uri, Resource parent)
		{
			Uri baseUri;
			if (parent == null)
				baseUri = new Uri(System.IO.Path.Combine(Environment.CurrentDirectory, "temp"));
			else
				baseUri = parent._uri;

			return new Uri(baseUri, uri);
		}

		public static Uri ResolveUri(string uri, string baseUri)
		{
			Uri baseUri1;
			// Same rule with an explicit base string; an empty base falls back to the current
			// directory.
			if (String.IsNullOrEmpty(baseUri))
				baseUri1 = new Uri(System.IO.Path.Combine(Environment.CurrentDirectory, "temp"));
			else
				baseUri1 = new Uri(baseUri);

			return new Uri(baseUri1, uri);
		}

		public Stream GetContentStream()
		{
			// Blocks until a pending web load finishes, then adopts the buffered stream and
			// content type from the worker's result. A failed load rethrows here, and because the
			// handle is kept, a later call rethrows the same exception.
			if (_asyncResult != null)
			{
				Resource result = _manager.EndResolve(_asyncResult);
				_stream = result._stream;
				_contentType = result._contentType;
				_asyncResult = null;
			}
			return _stream;
		}

		public void EnsureSeekable()
		{
			if (GetContentStream() == null)
				return;

			// Non-seekable streams are copied into memory in 2048-byte chunks; the source is
			// disposed only if owned, and the copy is always owned. Either way the stream ends up
			// rewound to 0.
			if (!_stream.CanSeek)
			{
				MemoryStream readStream = new MemoryStream();
				byte[] bytes = new byte[2048];
				int readed;
				while ((readed = _stream.Read(bytes, 0, bytes.Length)) != 0)
				{
					readStream.Write(bytes, 0, readed);
				}

				if (CloseStream)
					_stream.Dispose();

				_stream = readStream;
				CloseStream = true;
			}
			_stream.Position = 0;
		}

		public ResourceResolver Owner
		{
			get { return _manager; }
		}

		public Resource Parent
		{
			get { return _parent; }
		}

		public string Location
		{
			get
			{
				// File URIs give the local path, all others the absolute URI.
				if (_uri.IsFile)
					return _uri.LocalPath;
				return _uri.AbsoluteUri;
			}
		}

		public string ContentType
		{
			get
			{
				// Reading the type also waits for a pending web load, because the type may come
				// from the response header.
				if (_asyncResult != null)
				{
					Resource result = _manager.EndResolve(_asyncResult);
					_stream = result._stream;
					_contentType = result._contentType;
					_asyncResult = null;
				}
				return _contentType;
			}
			set { _contentType = value; }
		}
		public bool HasExtension
		{
			get { return _knowExtension; }
		}
		public string Extension
		{
			get
			{
				// Returns empty unless an extension is known. A set value wins; otherwise it is
				// taken from the URI, e.g. .xml for .../a.xml, or empty when the URI has none.
				if (!HasExtension)
					return String.Empty;

				string result = _extension;
				if (result == null)
				{
					if (!System.IO.Path.HasExtension(_uri.AbsoluteUri))
						return String.Empty;

					result = System.IO.Path.GetExtension(_uri.AbsoluteUri);
				}
				return result;
			}
			set
			{
				// Setting any value, even an empty one, marks the extension as known.
				_knowExtension = true;
				_extension = value;
			}
		}
		public string Id { get { return _id; } }

		public ImageReader Scope
		{
			get { return _scope; }
			set { _scope = value; }
		}

		public bool? ValidationResult
		{
			get { return _validationResult; }
			set { _validationResult = value; }
		}

		internal void ResetPosition()
		{
			// Rewinds only a loaded, seekable stream; it does not wait for a pending web load.
			if (_stream != null && _stream.CanSeek)
				_stream.Position = 0;
		}

		public event RedirectHandler Redirected
		{
			add
			{
				// Handlers are combined and removed in a compare-and-swap loop, so concurrent
				// subscriptions don't lose each other and no lock is taken.
				RedirectHandler old, newV;
				do
				{
					old = _redirected;
					newV = (RedirectHandler)Delegate.Combine(old, value);
				} while (Interlocked.CompareExchange(ref _redirected, newV, old) != old);
			}
			remove
			{
				RedirectHandler old, newV;
				do
				{
					old = _redirected;
					newV = (RedirectHandler)Delegate.Remove(old, value);
				} while (Interlocked.CompareExchange(ref _redirected, newV, old) != old);
			}
		}

		public bool TryRedirect(string uri, Resource parent, out Resource stream)
		{
			// The delegate is read once, so a concurrent unsubscribe can't null it between the
			// check and the call. With several handlers, the out value and the return of the last
			// one win.
			RedirectHandler d = _redirected;
			if (d != null)
				return d(uri, parent, out stream);
			stream = null;
			return false;
		}

		public void ApplyTransform(Resource xsl, Log log)
		{
			// Compiles the xsl resource with document() and script enabled, runs it over this
			// resource's content, and replaces the stream with the UTF-8 result.
			XslCompiledTransform transform = new XslCompiledTransform();
			XsltSettings settings = new XsltSettings(true, true);
			XmlResolver resolver = new XmlSecureResolver(new XmlUrlResolver(), Assembly.GetExecutingAssembly().Evidence);
			XmlReader reader = null;
			try
			{
				XmlReaderSettings rs = new XmlReaderSettings();
				rs.ProhibitDtd = false;
				// Each input reader closes its stream only when the owning resource has
				// CloseStream set. DTDs are allowed, but with XmlResolver null no external
				// entities are fetched while parsing.
				rs.CloseInput = xsl.CloseStream;
				rs.XmlResolver = null;
				// The original string serves as the base URI for relative xsl:include and
				// xsl:import, which go through the secure resolver.
				reader = XmlReader.Create(xsl.GetContentStream(), rs, xsl._uri.OriginalString);
				transform.Load(reader, settings, resolver);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			XmlWriter writer = null;
			reader = null;
			MemoryStream resultStream;
			try
			{
				XmlReaderSettings rs = new XmlReaderSettings();
				rs.ProhibitDtd = false;
				rs.CloseInput = CloseStream;
				rs.XmlResolver = null;
				reader = XmlReader.Create(GetContentStream(), rs, _uri.OriginalString);

				resultStream = new MemoryStream();
				XmlWriterSettings ws = new XmlWriterSettings();
				// The writer must not close resultStream, which becomes the new content; Auto
				// conformance lets the transform emit either fragments or full documents.
				ws.CloseOutput = false;
				ws.Encoding = UTF8Encoding.UTF8;
				ws.ConformanceLevel = ConformanceLevel.Auto;
				writer = XmlWriter.Create(resultStream, ws);

				XsltArgumentList arguments = new XsltArgumentList();
				
				transform.Transform(reader, arguments, writer, resolver);
				writer.Flush();

				// Rewound so that later readers start at the first byte.
				resultStream.Position = 0;
			}
			finally
			{
				if (reader != null)
					reader.Close();
				if (writer != null)
					writer.Close();
			}
			// The previous stream is not closed here, because the reader already closed it if it
			// was owned. The result is owned from now on.
			_stream = resultStream;
			CloseStream = true;
		}

		public void Dispose()
		{
			// Only the root disposes the shared ImageReader, since its children hold the same
			// instance.
			if (_scope != null && _parent == null)
			{
				((IDisposable)_scope).Dispose();
				_scope = null;
			}
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public void Close()
		{
			Dispose();
		}
		private void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				this._disposed = true;
				// Runs only once. An owned stream is closed, and because GetContentStream is used,
				// disposing a resource with a pending web load first waits for that load.
				if (disposing)
					if (this.CloseStream)
						if (this.GetContentStream() != null)
						{
							this._stream.Close();
							this._stream = null;
						}
			}
		}

		public override bool Equals(object obj)
		{
			Resource uri = obj as Resource;

			// Equality and the hash use only the id, so two resources with the same lowercased URI
			// and fragment are interchangeable in sets and dictionaries.
			return uri != null && _id.Equals(uri._id);
		}

		public override int GetHashCode()
		{
			return Utils.GetHashCode(_id);
		}
		#endregion
	}
}
