using System.Collections.Generic;
using System.IO;

namespace Dalronia.Publisher.Rendering
{
	/// <summary>
	/// The files a document carries as attachments. The PDF writer writes each entry with data as
	/// an embedded file specification (name, description and content stream).
	/// </summary>
	public class ElementCollection
	{
		private readonly List<AttachedFile> items = new List<AttachedFile>();

		/// <summary>The live list: entries are added and removed on it directly.</summary>
		public List<AttachedFile> Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// One attached file: its name, description and content. The stream is kept as given, neither
	/// copied nor disposed. An entry is a class, so the writer can use it as the key of its object.
	/// </summary>
	public class AttachedFile
	{
		private readonly string description;
		private readonly string fileName;
		private readonly Stream data;

		public AttachedFile(string description, string fileName, Stream data)
		{
			this.description = description;
			this.fileName = fileName;
			this.data = data;
		}

		public string Description
		{
			get { return description; }
		}

		public string FileName
		{
			get { return fileName; }
		}

		public Stream Data
		{
			get { return data; }
		}
	}
}
