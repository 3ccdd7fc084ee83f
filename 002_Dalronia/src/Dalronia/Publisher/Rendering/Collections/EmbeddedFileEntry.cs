/*
 * A read-only value that pairs a description and an embedded-files string with a stream; the
 * constructor sets all three fields and the properties only return them.
 */
using System.IO;


namespace Dalronia.Publisher.Rendering.Collections
{
	internal struct EmbeddedFileEntry
	{
		private readonly string description;
		private readonly string embeddedFiles;
		private readonly Stream stream;

		public EmbeddedFileEntry(string description, string embeddedFiles, Stream stream)
		{
			this.description = description;
			this.embeddedFiles = embeddedFiles;
			this.stream = stream;
		}

		public string Description
		{
			get { return description; }
		}

		public string EmbeddedFiles
		{
			get { return embeddedFiles; }
		}

		public Stream Stream
		{
			get { return stream; }
		}
	}
}
