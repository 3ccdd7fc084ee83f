/*
 * Represents one content source, given as a path or as an already open stream, and passes every
 * open, existence, write-permission and timestamp query to its FileProvider with both the path and
 * the stream, so the provider picks the one that applies. XML readers and writers are built on
 * OpenRead and OpenWrite, and Length is the only value kept between calls.
 */
using System;
using System.Xml;

namespace Dalronia
{
	public class ContentFile
	{
		private readonly Dalronia.IO.FileProvider provider;
		internal readonly string path;
		internal readonly bool isExternal;
		internal readonly System.IO.Stream stream;
        /// <summary>
        /// -1 means the length has not been worked out yet; any other value is returned as it is.
        /// </summary>
        private long length = -1;

		public ContentFile(Dalronia.IO.FileProvider provider, string path, bool isExternal, System.IO.Stream stream)
		{
			this.provider = provider;
			this.stream = stream;
			this.path = path;
			this.isExternal = isExternal;
		}

		public System.IO.Stream OpenWrite()
		{
			return provider.OpenWrite(path, stream);
		}

		public virtual XmlWriter CreateXmlWriter()
		{
			// The writer encodes UTF-8 and indents nested elements by three spaces.
			XmlTextWriter xml = new XmlTextWriter(OpenWrite(), System.Text.Encoding.UTF8);
			xml.Formatting = System.Xml.Formatting.Indented;
			xml.IndentChar = ' ';
			xml.Indentation = 3;
			return xml;
		}

        public long Length
        {
            get
            {
                if (length == -1)
                {
                    // An unreadable file reports 0. A readable one is measured from its stream
                    // first, then from the file at the path. If both are null the value stays -1
                    // and is looked up again on the next call.
                    if (!CanRead)
                    {
                        length = 0;
                    }
                    else if (stream != null)
                    {
                        length = stream.Length;
                    }
                    else if (path != null)
                    {
                        length = new System.IO.FileInfo(path).Length;
                    }
                }
                return length;
            }
        }

		public bool CanWrite { get { return provider.CanWrite(path, stream); } }
		public System.IO.Stream OpenRead() { return provider.OpenRead(path, stream); }
		public bool CanRead { get { return provider.Exists(path, stream); } }
		public static bool IsReadable(ContentFile file) { return file != null && file.CanRead; }
		public XmlReader CreateXmlReader()
		{
			XmlTextReader reader = new XmlTextReader(OpenRead());
			// With no resolver, external references in the document are not resolved.
			reader.XmlResolver = null;
			return reader;
		}
		public Dalronia.IO.FileProvider Provider { get { return provider; } }
		public bool IsExternal { get { return isExternal; } }
		/// <summary>
		/// IsExternal, CloseAfterRead and OwnsStream all return the same flag.
		/// </summary>
		public bool CloseAfterRead { get { return isExternal; } }
		public bool OwnsStream { get { return isExternal; } }
		/// <summary>The stream the file wraps (null for a file read by path); with Path it tells two sources apart.</summary>
		public object Id { get { return stream; } }
		public static bool IsValid(ContentFile file) { return IsReadable(file); }
		public string Path { get { return path; } }
		public System.DateTime LastWriteTime { get { return provider.GetLastWriteTime(path, stream); } }
	}
}
