/*
 * Bundles a description, an embedded-files string and a stream into a value that cannot be
 * reassigned after construction, and gathers such values in a list that callers fill and read
 * through the Items property.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Publisher.Collections
{
	struct ResourceEntry
	{
		private readonly string description;
		private readonly string embeddedFiles;
		/// <summary>
		/// Only the reference is held; neither type opens, rewinds or disposes this stream.
		/// </summary>
		private readonly Stream stream;
		
		public ResourceEntry(string description, string embeddedFiles, Stream stream)
		{
			this.description = description;
			this.embeddedFiles = embeddedFiles;
			this.stream = stream;
		}
		
		public string Description
		{
			get
			{
				return description;
			}
		}
		
		public string EmbeddedFiles
		{
			get
			{
				return embeddedFiles;
			}
		}
		
		public Stream Stream
		{
			get
			{
				return stream;
			}
		}
	}

	class ResourceList
	{
		public List<ResourceEntry> Items
		{
			get
			{
				return items;
			}
		}
		
		/// <summary>
		/// The list is created once here, so Items never returns null.
		/// </summary>
		private readonly List<ResourceEntry> items = new List<ResourceEntry>();
	}
}
