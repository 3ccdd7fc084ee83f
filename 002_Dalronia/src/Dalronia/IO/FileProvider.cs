/*
 * Supplies streams and file items for the library's content. Local file URIs are opened directly;
 * any other URI is fetched with WebRequest, and its body is buffered into memory on a thread-pool
 * thread. OpenResource resolves the URI against a parent DataSource, then hands the response to
 * BeginReadWebResponse, which queues ReadWebResponseCallback. The returned DataSource wraps the
 * AsyncLoadResult, so EndOpenResource can later block until the buffered data or the captured
 * exception is ready. The OpenStreamRequested and ListFilesRequested events let a host supply its
 * own streams and directory listings before the file system is used. In every path/stream helper,
 * a non-null stream takes precedence over the path.
 */
using FileItem = Dalronia.ContentFile;
using System;
using System.IO;

namespace Dalronia.IO
{
    public class FileProvider
    {
        /// <summary>
        /// Stored at construction and exposed through Synchronized; no other member of this class
        /// reads it.
        /// </summary>
        private readonly bool synchronized;

        internal int LoadCount;

        private OpenStreamHandler openStreamRequested;

        private ListFilesHandler listFilesRequested;

        /// <summary>
        /// A handler returns true when it has supplied the stream; false makes OpenRead fall
        /// through to the file system.
        /// </summary>
        public delegate bool OpenStreamHandler(string path, out Stream stream);

        /// <summary>
        /// A handler returns true when it has filled files; false makes GetFiles list the directory
        /// itself.
        /// </summary>
        public delegate bool ListFilesHandler(string directory, out string[] files);

        public FileProvider(bool synchronized)
        {
            this.synchronized = synchronized;
        }

        public bool Synchronized
        {
            get { return synchronized; }
        }

        public virtual DataSource OpenResource(string uri, string contentType, DataSource parent)
        {
            System.Uri resolvedUri = DataSource.ResolveUri(uri, parent);
            // File URIs are opened at once for reading; every other scheme takes the web path
            // below.
            if (resolvedUri.IsFile)
            {
                FileStream fileStream =
                    new FileStream(resolvedUri.LocalPath, FileMode.Open, FileAccess.Read);
                return new DataSource(fileStream, resolvedUri, contentType, parent, null, true, true, this);
            }

            System.Net.WebRequest request = System.Net.WebRequest.Create(resolvedUri.AbsoluteUri);
            // GetResponse blocks until the response headers arrive; only reading the body is
            // deferred to the thread pool.
            System.Net.WebResponse response = request.GetResponse();
            // No callback or state is passed, so the caller learns of completion only through the
            // AsyncLoadResult inside the returned DataSource.
            IAsyncResult asyncResult = BeginReadWebResponse(null, null, resolvedUri, contentType, parent, response);
            return new DataSource(parent, resolvedUri, asyncResult, this);
        }

        public DataSource ReadWebResponse(System.Uri uri, string contentType, DataSource parent,
                                 System.Net.WebResponse response)
        {
            Stream stream;
            // The content type from the response is used only when the caller gave none, with
            // parameters removed: "text/html; charset=utf-8" becomes "text/html".
            if (string.IsNullOrEmpty(contentType))
            {
                int separator = response.ContentType.IndexOf(';');
                if (separator == -1)
                {
                    contentType = response.ContentType;
                }
                else
                {
                    contentType = response.ContentType.Substring(0, separator);
                }
            }

            if (response.ContentLength > 0)
            {
                // A known length is used as the MemoryStream's initial capacity so the buffer need
                // not grow while copying.
                Stream responseStream = response.GetResponseStream();
                stream = new MemoryStream((int)response.ContentLength);
                // Copies the body in 512-byte chunks until Read returns 0.
                byte[] buffer = new byte[0x200];
                int read;
                while ((read = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    stream.Write(buffer, 0, read);
                }

                responseStream.Close();
            }
            else
            {
                Stream responseStream = response.GetResponseStream();
                // WebResponse reports -1 when the length is unknown, and MemoryStream rejects a
                // negative capacity, so the capacity is clamped to at least 1.
                stream = new MemoryStream(System.Math.Max(1, (int)response.ContentLength));
                byte[] buffer = new byte[0x200];
                int read;
                while ((read = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    stream.Write(buffer, 0, read);
                }

                responseStream.Close();
            }

            response.Close();
            // Rewinds the buffer so the DataSource reads the body from its first byte.
            stream.Position = 0;
            return new DataSource(stream, uri, contentType, parent, string.Empty, true, false, this);
        }

        public DataSource EndOpenResource(IAsyncResult asyncResult)
        {
            // Only results produced by BeginReadWebResponse work here; any other IAsyncResult type
            // throws InvalidCastException.
            AsyncLoadResult loadResult = (AsyncLoadResult)asyncResult;
            return loadResult.GetResult();
        }

        public IAsyncResult BeginReadWebResponse(System.AsyncCallback callback, object state, System.Uri uri,
                                        string contentType, DataSource parent,
                                        System.Net.WebResponse response)
        {
            AsyncLoadResult loadResult = new AsyncLoadResult(callback, state, uri, contentType, parent, response);
            // Returns at once; the body is read on a pool thread, and GetResult is where a caller
            // waits for it.
            System.Threading.ThreadPool.QueueUserWorkItem(ReadWebResponseCallback, loadResult);
            return loadResult;
        }

        /// <summary>
        /// Any exception from reading the body is stored in the result instead of escaping on the
        /// pool thread, and it is rethrown from GetResult.
        /// </summary>
        private void ReadWebResponseCallback(object asyncResult)
        {
            AsyncLoadResult loadResult = (AsyncLoadResult)asyncResult;
            try
            {
                DataSource source = ReadWebResponse(loadResult.Uri, loadResult.ContentType, loadResult.Parent, loadResult.WebResponse);
                loadResult.SetResult(source, null, false);
            }
            catch (System.Exception ex)
            {
                loadResult.SetResult(null, ex, false);
            }
        }

        protected internal System.DateTime GetLastWriteTime(string path, Stream stream)
        {
            if (stream != null)
            {
                // A caller-supplied stream has no timestamp, so the current time is reported.
                return System.DateTime.Now;
            }

            return string.IsNullOrEmpty(path) ? System.DateTime.Now : System.IO.File.GetLastWriteTime(path);
        }

        protected internal bool Exists(string path, Stream stream)
        {
            if (stream != null)
            {
                // A supplied stream counts as existing when it can be read.
                return stream.CanRead;
            }

            return !string.IsNullOrEmpty(path) && System.IO.File.Exists(path);
        }

        protected internal bool CanWrite(string path, Stream stream)
        {
            if (stream != null)
            {
                return stream.CanWrite;
            }

            // A non-empty path is reported as writable without checking the file system.
            return !string.IsNullOrEmpty(path);
        }

        protected internal Stream OpenWrite(string path, Stream stream)
        {
            if (stream != null)
            {
                return stream;
            }

            // File.Create makes the file, or truncates an existing one; an empty path yields null.
            return string.IsNullOrEmpty(path) ? null : System.IO.File.Create(path);
        }

        public event OpenStreamHandler OpenStreamRequested
        {
            // Synchronized add and remove lock the provider instance, so concurrent subscribers do
            // not lose each other's handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { openStreamRequested += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { openStreamRequested -= value; }
        }

        protected internal Stream OpenRead(string path, Stream stream)
        {
            if (stream != null)
            {
                // The stream is rewound on every call, so a supplied stream must be seekable and
                // each reader starts from its beginning.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return stream;
            }

            // The handler is consulted before the file system; if it returns false, the path is
            // opened as a file.
            if ((openStreamRequested != null) && openStreamRequested(path, out stream))
            {
                return stream;
            }

            // An empty or null path with no handler result yields null, not an exception.
            return string.IsNullOrEmpty(path) ? null : System.IO.File.OpenRead(path);
        }

        public virtual FileItem Create(string uri)
        {
            // Path-based items pass true and no stream; the stream overload below does the
            // opposite.
            return new FileItem(this, uri, true, null);
        }

        public FileItem Create(Stream stream)
        {
            return new FileItem(this, null, false, stream);
        }

        public event ListFilesHandler ListFilesRequested
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { listFilesRequested += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { listFilesRequested -= value; }
        }

        public virtual FileItem[] GetFiles(string directory)
        {
            string[] files;
            if ((listFilesRequested == null) || !listFilesRequested(directory, out files))
            {
                // Directory.GetFiles is used only when no handler is attached or the handler
                // declines.
                files = System.IO.Directory.GetFiles(directory);
            }

            System.Collections.Generic.List<FileItem> items =
                new System.Collections.Generic.List<FileItem>();
            foreach (string file in files)
            {
                // Goes through the virtual Create(string), so a subclass's override decides the
                // item type for each listed file.
                items.Add(Create(file));
            }

            return items.ToArray();
        }

        /// <summary>
        /// A one-shot IAsyncResult whose state moves from StatePending to one of the two completed
        /// states exactly once; the wait handle is created only if someone asks for it.
        /// </summary>
        private class AsyncLoadResult : IAsyncResult
        {
            private const int StatePending = 0;
            private const int StateCompletedSync = 1;
            private const int StateCompletedAsync = 2;
            private readonly System.Net.WebResponse webResponse;
            private readonly System.AsyncCallback callback;
            private readonly object asyncState;
            private readonly DataSource parent;
            private readonly string contentType;
            private readonly System.Uri uri;

            private DataSource result;
            private System.Threading.ManualResetEvent waitHandle;
            private System.Exception exception;
            private int state;

            public AsyncLoadResult(System.AsyncCallback callback, object asyncState, System.Uri uri,
                                      string contentType, DataSource parent,
                                      System.Net.WebResponse webResponse)
            {
                this.callback = callback;
                this.asyncState = asyncState;
                this.uri = uri;
                this.contentType = contentType;
                this.parent = parent;
                this.webResponse = webResponse;
                result = null;
                exception = null;
            }

            public void SetResult(DataSource value, System.Exception error, bool synchronously)
            {
                result = value;
                exception = error;
                // Interlocked.Exchange records completion atomically and returns the earlier
                // state, so a second SetResult sees a non-zero value and throws.
                int previous = System.Threading.Interlocked.Exchange(ref state, synchronously ? StateCompletedSync : StateCompletedAsync);
                if (previous != 0)
                {
                    throw new System.InvalidOperationException("You can set a result only once");
                }

                // Takes a local copy because GetResult may set waitHandle to null on another
                // thread.
                System.Threading.ManualResetEvent handle = waitHandle;
                if (handle != null)
                {
                    try
                    {
                        handle.Set();
                    }
                    catch (System.ObjectDisposedException)
                    {
                        // A closed handle means the waiter was already released.
                    }
                }

                // The callback runs after the handle is signalled, on whatever thread called
                // SetResult.
                if (callback != null)
                {
                    callback(this);
                }
            }

            public DataSource GetResult()
            {
                // When already complete, no handle is created; otherwise it waits, then closes the
                // handle and drops it.
                if (!IsCompleted)
                {
                    AsyncWaitHandle.WaitOne();
                    AsyncWaitHandle.Close();
                    waitHandle = null;
                }

                if (exception != null)
                {
                    // A failure captured by ReadWebResponseCallback surfaces here, on the caller's
                    // thread.
                    throw exception;
                }

                return result;
            }

            public System.Uri Uri
            {
                get { return uri; }
            }

            public string ContentType
            {
                get { return contentType; }
            }

            public DataSource Parent
            {
                get { return parent; }
            }

            public System.Net.WebResponse WebResponse
            {
                get { return webResponse; }
            }

            public bool IsCompleted
            {
                // VolatileRead makes a completion written on the pool thread visible to the
                // waiting thread.
                get { return (System.Threading.Thread.VolatileRead(ref state) != StatePending); }
            }

            public System.Threading.WaitHandle AsyncWaitHandle
            {
                get
                {
                    // The handle is created lazily, already signalled if the operation has
                    // finished.
                    if (waitHandle == null)
                    {
                        bool completed = IsCompleted;
                        System.Threading.ManualResetEvent newHandle =
                            new System.Threading.ManualResetEvent(completed);
                        // CompareExchange publishes one handle; a thread that loses the race
                        // closes its own handle and uses the winner's.
                        if (System.Threading.Interlocked.CompareExchange(ref waitHandle, newHandle, null) !=
                            null)
                        {
                            newHandle.Close();
                        }
                        else if (!completed && IsCompleted)
                        {
                            waitHandle.Set();
                        }
                    }

                    return waitHandle;
                }
            }

            public object AsyncState
            {
                get { return asyncState; }
            }

            public bool CompletedSynchronously
            {
                // True only when SetResult was called with synchronously set;
                // ReadWebResponseCallback always passes false.
                get { return (System.Threading.Thread.VolatileRead(ref state) == StateCompletedSync); }
            }
        }
    }
}
