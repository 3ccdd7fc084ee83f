/*
 * Wraps one list of embedded file entries, which callers read and add to through Items.
 */
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering.Collections
{
	internal class EmbeddedFileCollection
	{
		public List<EmbeddedFileEntry> Items
		{
			get { return items; }
		}

		private readonly List<EmbeddedFileEntry> items = new List<EmbeddedFileEntry>();
		
		public EmbeddedFileCollection()
		{
		}
	}
}
