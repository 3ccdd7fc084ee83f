using System;
using System.IO;

namespace Dalronia.IO
{
	/// <summary>
	/// A file the resolver hands out (ResourceResolver.Create, GetFiles): a path or an open stream.
	/// Every access goes back to the resolver, whose OpenStream handler may supply the stream.
	/// </summary>
	public class URI
	{
		private readonly ResourceResolver _resolver;
		private readonly string _path;
		private readonly bool _isFile;
		private readonly Stream _stream;

		internal URI(ResourceResolver resolver, string path, bool isFile, Stream stream)
		{
			_resolver = resolver;
			_path = path;
			_isFile = isFile;
			_stream = stream;
		}

		public string Path { get { return _path; } }

		/// <summary>True when made from a path, false when made from a stream.</summary>
		public bool IsFile { get { return _isFile; } }

		public DateTime LastWriteTime { get { return _resolver.GetLastWriteTime(_path, _stream); } }

		public bool CanRead { get { return _resolver.IsReadable(_path, _stream); } }

		public bool CanWrite { get { return _resolver.IsWritable(_path, _stream); } }

		public Stream OpenRead() { return _resolver.OpenRead(_path, _stream); }

		public Stream OpenWrite() { return _resolver.OpenWrite(_path, _stream); }

		/// <summary>The resolver that handed out this file; files named in what it holds are made by it too.</summary>
		internal ResourceResolver Resolver { get { return _resolver; } }

		/// <summary>True when what is opened on this file is closed after reading: a file made from a path (a stream handed in stays open).</summary>
		public bool ShouldClose { get { return _isFile; } }

		/// <summary>An XML reader over the content; it fetches no external DTDs or entities (as ContentFile.CreateXmlReader).</summary>
		public System.Xml.XmlReader CreateReader()
		{
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(OpenRead());
			reader.XmlResolver = null;
			return reader;
		}
	}
}
