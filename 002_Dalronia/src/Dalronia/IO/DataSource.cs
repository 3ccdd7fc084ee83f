/*
 * Wraps a readable stream of resource data that is loaded from a local file, a remote URL, a
 * base64 data URI or a caller's stream, and records where it came from. Factory methods resolve
 * the location against the parent source's URI and open the data; remote loads hand the response
 * to the FileProvider and keep only the pending IAsyncResult. GetStream or ContentType later
 * complete that load and cache the result, so either one must be read before the stream is used.
 * Two sources count as equal when their lower-cased ids match. Dispose closes the stream only when
 * OwnsStream is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;
using System.Runtime.Remoting;
using System.Xml.Xsl;
using Dalronia.Publisher;
using System.Reflection;

namespace Dalronia.IO
{
    public sealed class DataSource : IDisposable
    {
        public bool IsReadOnly;
        private Stream stream;
        /// <summary>
        /// Shared provider that performs remote reads, completes pending loads, opens non-data
        /// locations and supplies the counter for generated ids.
        /// </summary>
        private readonly FileProvider cache;
        /// <summary>
        /// When true, this source closes its stream on Dispose and lets XML readers close it.
        /// MakeSeekable and ApplyStylesheet set it after putting in a MemoryStream of their own.
        /// </summary>
        public bool OwnsStream;
        private readonly DataSource parent;
        private readonly Uri baseUri;
        private bool hasExtension;
        private string contentType;
        /// <summary>
        /// Non-null only while a remote load is pending; GetStream or ContentType consume it once
        /// and then clear it.
        /// </summary>
        private IAsyncResult asyncResult;
        private readonly string id;
        private object tag;
        private string extension;
        private bool disposed;

        internal DataSource(Stream stream, Uri baseUri, string contentType, DataSource parent, string id, bool ownsStream, bool hasExtension, FileProvider cache)
        {
            this.stream = stream;
            this.contentType = contentType;
            this.parent = parent;
            this.OwnsStream = ownsStream;
            this.cache = cache;
            this.hasExtension = hasExtension;
            this.asyncResult = null;
            this.baseUri = baseUri;
            if (string.IsNullOrEmpty(id))
            {
                this.id = baseUri.AbsoluteUri.ToLower();
            }
            else
            {
                this.id = string.Format("{0}#{1}", baseUri.AbsoluteUri.ToLower(), id);
            }
        }
        /// <summary>
        /// Creates a source whose data is still loading: stream and contentType stay null until
        /// GetStream or ContentType completes the load.
        /// </summary>
        internal DataSource(DataSource parent, Uri baseUri, IAsyncResult asyncResult, FileProvider cache)
        {
            if (baseUri == null)
            {
                throw new ArgumentNullException("baseUri");
            }
            this.baseUri = baseUri;
            this.id = baseUri.AbsoluteUri.ToLower();
            this.parent = parent;
            this.asyncResult = asyncResult;
            this.cache = cache;
            OwnsStream = true;
            hasExtension = false;
        }

        /// <summary>
        /// Accepts only locations that resolve to a non-file URI. GetResponse runs synchronously
        /// here; only reading the response body is handed to the provider.
        /// </summary>
        public static DataSource LoadRemote(string baseUri, string contentType, DataSource parent, FileProvider cache)
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                throw new ArgumentException("baseUri can't be null or empty.");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            Uri uri = ResolveUri(baseUri, parent);
            if (uri.IsFile)
            {
                throw new InvalidOperationException("baseUri represent local file.");
            }
            WebRequest request = WebRequest.Create(uri);
            var response = request.GetResponse();
            IAsyncResult asyncResult = cache.BeginReadWebResponse(null, null, uri, contentType, parent, response);
            return new DataSource(parent, uri, asyncResult, cache);
        }
        /// <summary>
        /// Opens the file read-only and owns the stream. hasExtension is true, so Extension is
        /// taken from the URI path.
        /// </summary>
        public static DataSource LoadFile(string baseUri, DataSource parent, FileProvider cache)
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                throw new ArgumentException("baseUri can't be null or empty.");
            }
            Uri uri = ResolveUri(baseUri, parent);
            if (!uri.IsFile)
            {
                throw new InvalidOperationException("baseUri doesn't represent local file.");
            }
            FileStream fileStream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
            return new DataSource(fileStream, uri, string.Empty, parent, string.Empty, true, true, cache);
        }

        /// <summary>
        /// For "data:image/png;base64,AAAA", "base64" starts at 15 and the ';' before it moves
        /// typeEnd to 14. Substring(5, 9) then yields "image/png" when no content type was given.
        /// Remove(0, 22) drops everything through the character after "base64", leaving "AAAA" to
        /// decode. The source takes its parent's base URI.
        /// </summary>
        public static DataSource LoadDataUri(string data, string contentType, string id, DataSource parent, FileProvider cache)
        {
            if (data.StartsWith("data:"))
            {
                if (parent == null)
                {
                    throw new ArgumentNullException("parent");
                }
                int base64Index = data.IndexOf("base64");
                if (base64Index > 0)
                {
                    int typeEnd = base64Index;
                    if (data[base64Index - 1] == ';')
                    {
                        typeEnd--;
                    }
                    if (string.IsNullOrEmpty(contentType))
                    {
                        contentType = data.Substring(5, typeEnd - 5);
                    }
                    MemoryStream memory = new MemoryStream(Convert.FromBase64String(data.Remove(0, base64Index + 7)));
                    // This string becomes the id argument, so the final Id is the lower-cased
                    // parent URI, '#', then the parent URI with id appended.
                    string dataId = string.Format("{0}{1}", parent.baseUri, id);

                    // hasExtension is false, so Extension returns empty unless the setter is used
                    // later.
                    return new DataSource(memory, parent.baseUri, contentType, parent, dataId, true, false, cache);
                }
            }
            throw new ArgumentException("data doesn't represent base64.");
        }

        /// <summary>
        /// Picks the file or the remote path from the resolved URI. Unlike LoadRemote and LoadFile
        /// it does not check the arguments, so a null cache fails only on the remote branch.
        /// </summary>
        public static DataSource LoadFromLocation(string location, string contentType, DataSource parent, FileProvider cache)
        {
            Uri uri = ResolveUri(location, parent);
            if (uri.IsFile)
            {
                FileStream fileStream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
                return new DataSource(fileStream, uri, string.Empty, parent, string.Empty, true, true, cache);
            }
            else
            {
                WebRequest request = WebRequest.Create(uri);
                var response = request.GetResponse();

                IAsyncResult asyncResult = cache.BeginReadWebResponse(null, null, uri, contentType, parent, response);
                return new DataSource(parent, uri, asyncResult, cache);
            }
        }

        /// <summary>
        /// Any of the caught exception types is logged as an ImageNotFound warning with the
        /// location and gives null. Other exceptions still propagate.
        /// </summary>
        public static DataSource TryCreate(string location, string contentType, DataSource parent, string id, FileProvider cache, Log log)
        {
            DataSource result = null;
            try
            {
                result = Create(location, contentType, parent, id, cache);
            }
            catch (FileNotFoundException fileNotFound)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, fileNotFound.Message, location);
            }
            catch (DirectoryNotFoundException directoryNotFound)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, directoryNotFound.Message, location);
            }
            catch (NotSupportedException notSupported)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, notSupported.Message, location);
            }
            catch (UnauthorizedAccessException unauthorized)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, unauthorized.Message, location);
            }
            catch (WebException webError)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, webError.Message, location);
            }
            catch (ArgumentException argumentError)
            {
                log.Warning(Dalronia.Publisher.Events.LogLevel.ImageNotFound, argumentError.Message, location);
            }
            return result;
        }

        /// <summary>
        /// A data URI must come with an id, which keeps the ids of inline resources distinct. Every
        /// other location is opened by the provider.
        /// </summary>
        public static DataSource Create(string location, string contentType, DataSource parent, string id, FileProvider cache)
        {
            if (location.StartsWith("data:"))
            {
                if (string.IsNullOrEmpty(id))
                {
                    throw new ArgumentException("id");
                }
                return LoadDataUri(location, contentType, id, parent, cache);
            }
            return cache.OpenResource(location, contentType, parent);
        }
        /// <summary>
        /// When no id is given, one is made from the provider's LoadCount in three-digit hex,
        /// incrementing it. A count of 10 gives "#unknown-00A".
        /// </summary>
        public static DataSource Create(Stream stream, string baseUri, string contentType, DataSource parent, string id, bool ownsStream, FileProvider cache)
        {
            if (string.IsNullOrEmpty(id))
            {
                id = string.Format("#unknown-{0:X3}", cache.LoadCount++);
            }
            Uri uri = ResolveUri(baseUri, parent);
            return new DataSource(stream, uri, contentType, parent, id, ownsStream, false, cache);
        }
        
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        /// <summary>
        /// Without a parent, the base is "&lt;current directory&gt;/temp" with no trailing slash.
        /// "temp" is therefore the last path segment, and a relative "a.png" resolves to
        /// "&lt;current directory&gt;/a.png". Absolute locations ignore the base.
        /// </summary>
        public static Uri ResolveUri(string location, DataSource parent)
        {
            Uri baseLocation;
            if (parent == null)
            {
                baseLocation = new Uri(Path.Combine(Directory.GetCurrentDirectory(), "temp"));
            }
            else
            {
                baseLocation = parent.baseUri;
            }

            return new Uri(baseLocation, location);
        }
        /// <summary>
        /// Same resolution as the overload above, with the base given as a string. An empty base
        /// again falls back to "&lt;current directory&gt;/temp".
        /// </summary>
        public static Uri ResolveUri(string location, string baseLocation)
        {
            Uri baseUri;
            if (string.IsNullOrEmpty(baseLocation))
            {
                baseUri = new Uri(Path.Combine(Directory.GetCurrentDirectory(), "temp"));
            }
            else
            {
                baseUri = new Uri(baseLocation);
            }

            return new Uri(baseUri, location);
        }
        /// <summary>
        /// Completes a pending remote load on first call by adopting the loaded source's stream and
        /// content type. Later calls return the cached stream.
        /// </summary>
        public Stream GetStream()
        {
            if (asyncResult != null)
            {
                DataSource loaded = cache.EndOpenResource(asyncResult);
                stream = loaded.stream;
                contentType = loaded.ContentType;
                asyncResult = null;
            }
            return stream;
        }
        /// <summary>
        /// Copies a forward-only stream into memory in 2048-byte chunks and rewinds it. The
        /// original is closed only if owned, and the copy is always owned afterwards. This does not
        /// complete a pending load, so for remote sources call GetStream first.
        /// </summary>
        public void MakeSeekable()
        {
            if (stream != null)
            {
                if (!stream.CanSeek)
                {
                    Stream memory = new MemoryStream();
                    byte[] Buffer = new byte[2048];
                    int read;
                    while ((read = stream.Read(Buffer, 0, Buffer.Length)) != 0)
                    {
                        memory.Write(Buffer, 0, read);
                    }
                    memory.Position = 0;
                    if (OwnsStream)
                    {
                        stream.Dispose();
                    }
                    stream = memory;
                    OwnsStream = true;
                }
            }
        }

        /// <summary>Whether the source can be read again from its start (ResetPosition).</summary>
        public bool CanReset
        {
            get { Stream s = GetStream(); return s != null && s.CanSeek; }
        }
        /// <summary>
        /// Completes any pending load. A non-seekable or null stream is left as it is, without
        /// error.
        /// </summary>
        public void ResetPosition()
        {
            Stream s = GetStream();
            if (s != null && s.CanSeek)
                s.Position = 0;
        }

        public FileProvider Cache
        {
            get { return cache; }
        }

        public DataSource Parent
        {
            get { return parent; }
        }
        /// <summary>
        /// Files give a local path, and all other schemes give the absolute URI.
        /// </summary>
        public string Location
        {
            get
            {
                if (!baseUri.IsFile)
                {
                    return baseUri.AbsoluteUri;
                }
                return baseUri.LocalPath;
            }
        }

        public string BaseUri
        {
            get { return Location; }
        }

        internal FileProvider Options
        {
            get { return cache; }
        }

        /// <summary>
        /// Reading completes a pending load the same way GetStream does, so it can block. Setting a
        /// value does not cancel the load, and that value is replaced when the load completes.
        /// </summary>
        public string ContentType
        {
            get {
                if (this.asyncResult != null)
                {
                    DataSource loaded = cache.EndOpenResource(asyncResult);
                    stream = loaded.stream;
                    contentType = loaded.ContentType;
                    asyncResult = null;
                }
                return this.contentType; }
            set { this.contentType = value; }
        }

        public bool HasExtension
        {
            get { return this.hasExtension; }
        }

        /// <summary>
        /// A loader's verdict on the source (Resource, its twin, keeps the same), e.g. that an image needs no effects.
        /// </summary>
        public bool? ValidationResult
        {
            get { return validationResult; }
            set { validationResult = value; }
        }

        /// <summary>
        /// Null until a loader records a verdict.
        /// </summary>
        private bool? validationResult;

        /// <summary>Whether the extension is taken as given (the flag the Extension setter sets).</summary>
        internal bool HasExplicitExtension
        {
            get { return this.hasExtension; }
            set { this.hasExtension = value; }
        }

        /// <summary>
        /// Returns empty when the flag is off. Otherwise it returns the value set explicitly, or
        /// the URI's extension including the dot, such as ".png". The setter also turns the flag
        /// on.
        /// </summary>
        public string Extension
        {
            get
            {
                if (!HasExtension)
                {
                    return string.Empty;
                }
                string result = extension;
                if (result == null)
                {
                    if (!Path.HasExtension(baseUri.AbsoluteUri))
                    {
                        return string.Empty;
                    }
                    result = Path.GetExtension(baseUri.AbsoluteUri);
                }
                return result;
            }
            set
            {
                hasExtension = true;
                extension = value;
            }
        }
        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Suppresses finalization, although the class defines no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// The disposed flag makes repeat calls no-ops. A stream that is not owned is left open for
        /// its owner.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    if (OwnsStream)
                    {
                        if (stream != null)
                        {
                            stream.Close();
                            stream = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Equality rests on the lower-cased id alone, so URIs that differ only in path case are
        /// equal. GetHashCode hashes the same id to stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            DataSource other = obj as DataSource;

            return other != null && id.Equals(other.id);
        }
        public override int GetHashCode()
        {
            return HashHelper.GetHashCode(id);
        }
        /// <summary>
        /// Compiles the stylesheet source as XSLT with the document() function and embedded script
        /// enabled. It then transforms this source and replaces its stream with the UTF-8 result
        /// held in memory. The content type and extension are left unchanged.
        /// </summary>
        public void ApplyStylesheet(DataSource stylesheet, Log log)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            XsltSettings xsltSettings = new XsltSettings(true, true);
            // The transform uses this resolver to resolve includes, imports and document() calls.
            // The readers themselves resolve nothing, since their own XmlResolver is null.
            XmlResolver resolver = new XmlSecureResolver(new XmlUrlResolver(), System.Reflection.Assembly.GetExecutingAssembly().Evidence);
            XmlReader reader = null;
            try
            {               
                XmlReaderSettings settings1 = new XmlReaderSettings();
                settings1.ProhibitDtd = false;
                // The reader closes the stylesheet's stream only when that source owns it.
                settings1.CloseInput = stylesheet.OwnsStream;
                settings1.XmlResolver = null;
                // The original URI string is used as the reader's base URI, so relative references
                // resolve against the stylesheet's own location.
                reader = XmlReader.Create(stylesheet.GetStream(), settings1, stylesheet.baseUri.OriginalString);
                transform.Load(reader, xsltSettings, resolver);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            MemoryStream output;
            XmlWriter writer = null;
            reader = null;
            try
            {
                XmlReaderSettings settings2 = new XmlReaderSettings();
                settings2.ProhibitDtd = false;
                // Closing this reader closes this source's current stream only if it is owned. The
                // stream field is replaced below in either case.
                settings2.CloseInput = this.OwnsStream;
                settings2.XmlResolver = null;
                reader = XmlReader.Create(GetStream(), settings2, baseUri.OriginalString);
                output = new MemoryStream();
                XmlWriterSettings settings3 = new XmlWriterSettings();
                // CloseOutput is false, so closing the writer in finally leaves the MemoryStream
                // open for use as the new stream.
                settings3.CloseOutput = false;
                settings3.Encoding = System.Text.Encoding.UTF8;
                writer = XmlWriter.Create(output, settings3);

              
                XsltArgumentList arguments = new XsltArgumentList();
                transform.Transform(reader, arguments, writer, resolver);
                
                writer.Flush();
                // Rewinds the output so callers read the transformed document from its start.
                output.Position = 0;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (writer != null)
                {
                    writer.Close();
                }
            }
            stream = output;
            // The memory buffer belongs to this source, so Dispose will close it.
            OwnsStream = true;
        }

        /// <summary>
        /// The image is passed by reference so the callee can replace it as well as change it.
        /// </summary>
        public delegate void DataSourceCallback(ref System.Drawing.Image image);
    }
}
