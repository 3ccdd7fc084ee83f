/*
 * Turns references into Resource objects and offers path-or-stream helpers for reading and
 * writing. Resolve tries, in order, the parent's Redirected handlers, the OpenStream hook, a local
 * file (retrying with a percent-decoded path), and finally a web request whose body is buffered on
 * the thread pool. The nested ResourceAsyncResult tracks that pending load, and Resource later
 * redeems it through EndResolve; a worker exception is stored there and rethrown to that caller.
 * The OpenStream and FileListRequested events let a host supply content and directory listings in
 * place of the file system.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Xml.Xsl;
using System.Threading;
using System.Text;

namespace Dalronia.IO
{
	internal class ResourceResolver
	{
		#region Fields

		private readonly bool _synchronized;
		/// <summary>
		/// A shared counter that Resource.Create uses to name stream resources that have no id.
		/// </summary>
		internal int uniqueCounter;

		#endregion

		#region Constructors

		/// <exclude/>
		public ResourceResolver(bool synchronized)
		{
			_synchronized = synchronized;
		}

		#endregion

		#region Properties

		/// <exclude/>
		public bool Synchronized
		{
			get { return _synchronized; }
		}

		#endregion

		#region Methods

		/// <exclude/>
		public virtual Resource Resolve(string id, string contentType, Resource parent)
		{
			Resource result;

			if (parent != null && parent.TryRedirect(id, parent, out result))
			{
				// A redirect reuses an existing resource, so it is rewound before being returned.
				result.ResetPosition();
				return result;
			}

			Uri baseUri = Resource.ResolveUri(id, parent);
			Stream tempResult;
			// A host hook that returns true supplies the stream; the resource owns it and treats
			// the URI's extension as known.
			if (OpenStream != null && OpenStream(baseUri.AbsoluteUri, out tempResult))
				return new Resource(tempResult, baseUri, contentType, parent, null, true, true, this);

			if (baseUri.IsFile)
			{
				FileStream stream;
				if (File.Exists(baseUri.LocalPath))
					stream = new FileStream(baseUri.LocalPath, FileMode.Open, FileAccess.Read);
				else
				{
					//В LocalPath некорректно обрабатывается Uri без префикса "file://"
					if (baseUri.LocalPath.IndexOf('%') == -1)
						throw new FileNotFoundException(String.Format("Could not find file '{0}'.", baseUri.LocalPath));
					// Only paths containing '%' get a second, decoded try; both failures report
					// the undecoded path.
					var uri1 = UnescapeLocalPath(baseUri.LocalPath);
					if (!File.Exists(uri1))
						throw new FileNotFoundException(String.Format("Could not find file '{0}'.", baseUri.LocalPath));
					stream = new FileStream(uri1, FileMode.Open, FileAccess.Read);
				}
				return new Resource(stream, baseUri, contentType, parent, null, true, true, this);
			}
			else
			{
				// The response headers are fetched on this thread, while the body is buffered on
				// the pool; the returned resource blocks on first access until buffering is done.
				WebRequest req = WebRequest.Create(baseUri.AbsoluteUri);
				WebResponse resp = req.GetResponse();
				IAsyncResult ar = BeginResolveAsync(null, null, baseUri, contentType, parent, resp);
				return new Resource(parent, baseUri, ar, this);
			}
		}
		/// <summary>
		/// Decodes %XX escapes in either hex case and leaves malformed ones as they are: a%20b.xml
		/// gives a b.xml, while %zz, or a '%' within the last two characters, is copied literally.
		/// </summary>
		internal static string UnescapeLocalPath(string uri)
		{
			if (uri.IndexOf('%') == -1)
				return uri;
			var sb = new StringBuilder(uri.Length);

			for (int i = 0; i < uri.Length; i++)
			{
				if (uri[i] == '%' && i + 2 < uri.Length)
				{
					int c = DecodeHex(uri[i + 1], uri[i + 2]);
					if (c != -1)
					{
						sb.Append((char)c);

						i += 2;
						continue;
					}
				}

				sb.Append(uri[i]);
			}

			return sb.ToString();
		}
		private static int DecodeHex(char c1, char c2)
		{

			int h1 = HexDigit(c1);

			if (h1 == -1)
				return -1;

			int h2 = HexDigit(c2);

			if (h2 == -1)
				return -1;

			// Example: '4' and 'F' give 4*16+15 = 79; the result is -1 if either character is not
			// a hex digit.
			return h1 * 16 + h2;
		}
		/// <summary>
		/// Maps 0-9, a-f and A-F to 0 through 15, and anything else to -1.
		/// </summary>
		private static int HexDigit(char n)
		{
			switch (n)
			{
				case '0': return n - '0';
				case '1': return n - '0';
				case '2': return n - '0';
				case '3': return n - '0';
				case '4': return n - '0';
				case '5': return n - '0';
				case '6': return n - '0';
				case '7': return n - '0';
				case '8': return n - '0';
				case '9': return n - '0';
				case 'a': case 'b': case 'c': case 'd': case 'e': case 'f':
					return n - 'a' + 10;
				case 'A': case 'B': case 'C': case 'D': case 'E': case 'F':
					return n - 'A' + 10;
			}
			return -1;
		}

		/// <exclude/>
		public Resource BufferResponse(Uri uri, string contentType, Resource parent, WebResponse response)
		{
			Stream result;

			// Without a caller type, the media type is taken from the response header without its
			// parameters: text/html; charset=utf-8 gives text/html.
			if (String.IsNullOrEmpty(contentType))
			{
				int index = response.ContentType.IndexOf(';');
				if (index == -1)
					contentType = response.ContentType;
				else
					contentType = response.ContentType.Substring(0, index);
			}

			// A known positive length presizes the buffer; otherwise the capacity starts at 1 and
			// grows. Both paths read until the stream ends, so the header length serves only as a
			// capacity hint.
			if (response.ContentLength > 0)		//ContentLength может быть отрицательным, это значит что размер потока не известен
			{
				Stream stream = response.GetResponseStream();
				result = new MemoryStream((int)response.ContentLength);
				byte[] bytes = new byte[512];
				int readed;

				while ((readed = stream.Read(bytes, 0, bytes.Length)) != 0)
					result.Write(bytes, 0, readed);
				
				stream.Close();
			}
			else
			{
				Stream stream = response.GetResponseStream();
				result = new MemoryStream(Math.Max(1, (int)response.ContentLength));
				byte[] bytes = new byte[512];
				int readed;

				while ((readed = stream.Read(bytes, 0, bytes.Length)) != 0)
					result.Write(bytes, 0, readed);

				stream.Close();
			}
			// The response is closed here and cannot be read again; the rewound memory stream is
			// owned by the new resource, whose extension is unknown.
			response.Close();

			result.Position = 0;
			return new Resource(result, uri, contentType, parent, String.Empty, true, false, this);
		}

		/// <exclude/>
		public Resource EndResolve(IAsyncResult ar)
		{
			// Accepts only handles from BeginResolveAsync; it blocks until the worker finishes and
			// rethrows the worker's exception.
			ResourceAsyncResult resourceAsyncResult = (ResourceAsyncResult)ar;

			return resourceAsyncResult.GetResult();
		}

		/// <exclude/>
		public IAsyncResult BeginResolveAsync(AsyncCallback callback, object state,
			Uri uri, string contentType, Resource parent, WebResponse response)
		{
			ResourceAsyncResult asyncResult = new ResourceAsyncResult(
				callback, state, uri, contentType, parent, response);

			// The worker runs on the thread pool and holds the response until buffering ends.
			ThreadPool.QueueUserWorkItem(new WaitCallback(DoResolveAsync), asyncResult);

			return asyncResult;
		}
		private void DoResolveAsync(object state)
		{
			ResourceAsyncResult asyncResult = (ResourceAsyncResult)state;
			try
			{
				// Any failure, including a read error, is stored in the result instead of being
				// thrown on the pool thread.
				Resource result = BufferResponse(asyncResult.Uri, asyncResult.ContentType,
					asyncResult.Parent, asyncResult.Response);

				asyncResult.Complete(result, null, false);
			}
			catch (Exception e)
			{
				asyncResult.Complete(null, e, false);
			}
		}

		protected internal DateTime GetLastWriteTime(string path, Stream stream)
		{
			// A caller stream has no file time, so the current time stands in; a path gives the
			// file's last write time.
			if (stream != null)
				return DateTime.Now;
			else if (!String.IsNullOrEmpty(path))
				return File.GetLastWriteTime(path);

			return DateTime.Now;
		}

		protected internal bool IsReadable(string path, Stream stream)
		{
			if (stream != null)
				return stream.CanRead;
			else if (!String.IsNullOrEmpty(path))
				return File.Exists(path);
			return false;
		}

		protected internal bool IsWritable(string path, Stream stream)
		{
			if (stream != null)
				return stream.CanWrite;
			else if (!String.IsNullOrEmpty(path))
				return true;
			return false;
		}

		protected internal Stream OpenWrite(string path, Stream stream)
		{
			if (stream != null)
				return stream;
			else if (!String.IsNullOrEmpty(path))
				return File.Create(path);
			return null;
		}

		public event StreamResolveHandler OpenStream;

		protected internal Stream OpenRead(string path, Stream stream)
		{
			if (stream != null)
			{
				// A caller stream is rewound and returned as is, so it must be seekable; otherwise
				// the OpenStream hook is asked before the file system.
				stream.Seek(0, SeekOrigin.Begin);
				return stream;
			}
			else
			{
				if (OpenStream != null)
					if (OpenStream(path, out stream))
						return stream;
				if (!String.IsNullOrEmpty(path))
					return File.OpenRead(path);
			}
			return null;
		}

		/// <exclude/>
		public virtual URI Create(string uri)
		{
			return new URI(this, uri, true, null);
		}

		/// <exclude/>
		public URI Create(Stream stream)
		{
			return new URI(this, null, false, stream);
		}

		public event FileListHandler FileListRequested;

		public virtual URI[] GetFiles(string folder)
		{
			string[] files;
			// A hook that returns true supplies the list; otherwise only the folder's top-level
			// files are listed, each wrapped through the virtual Create.
			if (FileListRequested == null || !FileListRequested(folder, out files))
				files = Directory.GetFiles(folder);
			List<URI> result = new List<URI>();
			foreach (string file in files)
				result.Add(Create(file));
			return result.ToArray();
		}
		#endregion

		#region Private classes

		/// <summary>
		/// Carries the request data to the worker and the outcome back; _completed moves once from
		/// waiting to a completed state.
		/// </summary>
		private class ResourceAsyncResult : IAsyncResult
		{
			#region Fields

			private readonly AsyncCallback _callback;
			private readonly Object _state;
			private ManualResetEvent _waitHandle = null;
			private int _completed;

			private const int STATUS_WAITING = 0;
			private const int STATUS_COMPLETED = 2;
			private const int STATUS_COMPLETED_SYNCHRONOUSLY = 1;

			private Exception _exception;
			private Resource _result;

			private readonly Uri _uri;
			private readonly string _contentType;
			private readonly Resource _parent;
			private readonly WebResponse _response;

			#endregion

			#region Constructors

			public ResourceAsyncResult(AsyncCallback callback, object state, 
				Uri uri, string contentType, Resource parent, WebResponse response)
			{
				_callback = callback;
				_state = state;

				_uri = uri;
				_contentType = contentType;
				_parent = parent;
				_response = response;

				_result = null;
				_exception = null;
			}

			#endregion

			#region Methods

			public void Complete(Resource result, Exception exception, bool completedSynchronously)
			{
				// Result and exception are stored before the interlocked exchange, whose full
				// fence makes them visible to any thread that then sees IsCompleted; a second call
				// throws.
				_result = result;
				_exception = exception;
				int async = Interlocked.Exchange(ref _completed,
					completedSynchronously ? STATUS_COMPLETED_SYNCHRONOUSLY : STATUS_COMPLETED);
				if (async != STATUS_WAITING)
					throw new InvalidOperationException("You can set a result only once");

				// The event is set and the callback is run on the completing thread.
				if (_waitHandle != null)
					_waitHandle.Set();

				if (_callback != null)
					_callback(this);
			}
			public Resource GetResult()
			{
				// Waits only if the work is not finished yet and then releases the event;
				// afterwards the stored exception is rethrown or the resource is returned.
				if (!IsCompleted)
				{
					AsyncWaitHandle.WaitOne();
					AsyncWaitHandle.Close();
					_waitHandle = null;
				}

				if (_exception != null)
					throw _exception;

				return _result;
			}

			#endregion

			#region Properties

			public Uri Uri
			{
				get { return _uri; }
			}

			public string ContentType
			{
				get { return _contentType; }
			}

			public Resource Parent
			{
				get { return _parent; }
			}

			public WebResponse Response
			{
				get { return _response; }
			}

			public bool IsCompleted
			{
				get { return Thread.VolatileRead(ref _completed) != STATUS_WAITING; }
			}

			public WaitHandle AsyncWaitHandle
			{
				get
				{
					if (_waitHandle == null)
					{
						// The event is created lazily in the current completion state, and if
						// another thread installs one first, this one is closed. A completion that
						// lands between the state check and the install is caught by the second
						// check, which sets the event so waiters don't miss it.
						bool isCompleted = IsCompleted;
						ManualResetEvent mre = new ManualResetEvent(isCompleted);
						if (Interlocked.CompareExchange(ref _waitHandle, mre, null) != null)
							mre.Close();
						else
						{
							if (!isCompleted && IsCompleted)
								_waitHandle.Set();
						}
					}
					return _waitHandle;
				}
			}

			public object AsyncState
			{
				get { return _state; }
			}

			public bool CompletedSynchronously
			{
				get { return Thread.VolatileRead(ref _completed) == STATUS_COMPLETED_SYNCHRONOUSLY; }
			}
			#endregion
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Returning true means the handler supplied the value; false lets the resolver fall back
		/// to its own lookup.
		/// </summary>
		public delegate bool StreamResolveHandler(string uri, out Stream stream);
		public delegate bool FileListHandler(string dir, out string[] files);

		#endregion
	}
}
