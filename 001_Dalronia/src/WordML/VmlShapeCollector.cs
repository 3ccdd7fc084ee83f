using System;
using Dalronia.Xml;
namespace Dalronia.WordML
{
	/// <summary>
	/// Collects shape templates so that VmlShapeConverter2 can later look them up by the type
	/// reference with '#' removed.
	/// </summary>
	internal class VmlShapeCollector
	{
		public VmlShapeCollector()
		{
		}
		public VmlShapeCollector(WordMlReader reader, FoWriter resourceWriter, FoWriter writer)
		{
			CollectShape(reader, resourceWriter, writer);
		}

		/// <summary>
		/// Stores the outer XML of the current element under its id for later reuse.
		/// </summary>
		protected void CollectShape(WordMlReader reader, FoWriter resourceWriter, FoWriter writer)
		{
			if (reader.HasAttributes)
			{
				string id = reader.GetAttribute("id");
				string outerXml = reader.ReadOuterXml();
				if (id != null)
				{
					// The first definition for an id is kept. Elements without attributes are not
					// read, so the reader does not advance past them.
					if (!reader.styleIndex.Contains(id))
					{
						reader.styleIndex.Add(id, outerXml);
					}
				}
			}
		}
	}
}
