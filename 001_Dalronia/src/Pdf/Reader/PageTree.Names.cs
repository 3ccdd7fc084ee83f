using System.Collections;

namespace Dalronia.Pdf
{
	internal partial class PageTree
	{
		/// <summary>
		/// The root of the page tree (the catalog's Pages dictionary).
		/// </summary>
		public PdfDictionary Dictionary
		{
			get { return document.Catalog["Pages", true] as PdfDictionary; }
		}

		/// <summary>
		/// The embedded files of the document (the EmbeddedFiles name tree of the catalog's Names
		/// dictionary), each a DictionaryEntry of its name (a string object) and its file stream
		/// (the EF dictionary's F entry; the file specification itself when it has none); null when
		/// the document has no such tree.
		/// </summary>
		public IEnumerable EmbeddedFiles
		{
			get
			{
				PdfDictionary names = document.Catalog["Names", true] as PdfDictionary;
				PdfDictionary tree = names == null ? null : names["EmbeddedFiles", true] as PdfDictionary;
				if (tree == null)
					return null;
				ArrayList result = new ArrayList();
				foreach (DictionaryEntry entry in ReadNameTree(tree, new ArrayList()))
				{
					PdfObject value = (PdfObject)entry.Value;
					PdfDictionary files = value.Direct is PdfDictionary ? ((PdfDictionary)value.Direct)["EF", true] as PdfDictionary : null;
					if (files != null && files["F"] != null)
						value = files["F"];
					result.Add(new DictionaryEntry(entry.Key, value));
				}
				return result;
			}
		}

		/// <summary>
		/// The entries of a name tree in the order of its leaves: each Names array holds pairs of
		/// a key and a value, Kids the subtrees. A node met twice is skipped.
		/// </summary>
		internal static ArrayList ReadNameTree(PdfDictionary node, ArrayList visited)
		{
			ArrayList result = new ArrayList();
			if (node == null || visited.Contains(node))
				return result;
			visited.Add(node);
			PdfArray names = node["Names", true] as PdfArray;
			if (names != null)
			{
				for (int i = 0; i + 1 < names.Count; i += 2)
					result.Add(new DictionaryEntry(names[i, true], names[i + 1, false]));
			}
			PdfArray kids = node["Kids", true] as PdfArray;
			if (kids != null)
			{
				for (int i = 0; i < kids.Count; i++)
					result.AddRange(ReadNameTree(kids[i, true] as PdfDictionary, visited));
			}
			return result;
		}

		internal partial class DestinationTable : IEnumerable
		{
			/// <summary>
			/// The named destinations: those of the catalog's Dests dictionary (keyed by names),
			/// then those of the Dests name tree of its Names dictionary (keyed by strings); each
			/// a DictionaryEntry of the key and the destination (the array itself, or the D entry
			/// of a dictionary that holds it).
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				ArrayList result = new ArrayList();
				PdfDictionary dests = document.Catalog["Dests", true] as PdfDictionary;
				if (dests != null)
				{
					foreach (DictionaryEntry entry in dests)
						result.Add(new DictionaryEntry(entry.Key, Target((PdfObject)entry.Value)));
				}
				PdfDictionary names = document.Catalog["Names", true] as PdfDictionary;
				PdfDictionary tree = names == null ? null : names["Dests", true] as PdfDictionary;
				if (tree != null)
				{
					foreach (DictionaryEntry entry in ReadNameTree(tree, new ArrayList()))
						result.Add(new DictionaryEntry(entry.Key, Target((PdfObject)entry.Value)));
				}
				return result.GetEnumerator();
			}

			private static PdfObject Target(PdfObject value)
			{
				PdfDirectObject target = value == null ? null : value.Direct;
				if (target is PdfDictionary)
				{
					PdfObject d = ((PdfDictionary)target)["D", true];
					target = d == null ? null : d.Direct;
				}
				return target;
			}
		}
	}
}
