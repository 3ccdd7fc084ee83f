using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Dalronia.Pdf
{
	internal sealed partial class PdfFactory
	{
		/// <summary>
		/// A document read from a PDF file: the stream is read from its start to its end (see
		/// PdfParser). The pages are the leaves of the file's page tree in their order, each with
		/// the attributes it inherits; the catalog and info hold the file's entries.
		/// </summary>
		public static Document Load(Stream data)
		{
			return new PdfParser(data).Load();
		}
	}

	/// <summary>
	/// Reads a PDF file into a document of the object model. The cross-reference sections are
	/// read from the last one back (classic tables, cross-reference streams and hybrid files;
	/// object streams are read through them); a file whose cross-reference data is broken is
	/// read by a scan for its objects. Every object reachable from the catalog, the info
	/// dictionary and the pages is read into the document's own object table: the catalog and
	/// info objects become the document's own, and the page tree becomes a flat list of the
	/// pages (Writer), each page dictionary holding its inherited Resources, MediaBox, CropBox
	/// and Rotate. Object numbers are those of the new table; references between the objects
	/// stay as they are in the file.
	/// </summary>
	internal sealed class PdfParser
	{
		/// <summary>
		/// The page attributes a page takes from its ancestors in the page tree.
		/// </summary>
		private static readonly string[] inheritedKeys = { "Resources", "MediaBox", "CropBox", "Rotate" };

		private byte[] data;
		private Lexer lexer;
		private Dictionary<int, XrefEntry> xref = new Dictionary<int, XrefEntry>();
		private RawDictionary trailer;
		private Dictionary<int, object> rawObjects = new Dictionary<int, object>();
		private Dictionary<int, ObjectStream> objectStreams = new Dictionary<int, ObjectStream>();
		private Document document;
		private Dictionary<int, PdfIndirectObject> holders = new Dictionary<int, PdfIndirectObject>();
		private Queue<int> pending = new Queue<int>();

		/// <summary>
		/// A parser of the PDF file the stream holds from its current position to its end.
		/// </summary>
		public PdfParser(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			byte[] buffer = new byte[8192];
			int count;
			while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				copy.Write(buffer, 0, count);
			data = copy.ToArray();
			lexer = new Lexer(data);
		}

		/// <summary>
		/// Reads the file into a new document.
		/// </summary>
		public Document Load()
		{
			int header = IndexOf(data, "%PDF-", 0, Math.Min(data.Length, 1024));
			if (header < 0)
				throw new PdfException("The data is no PDF file (it has no %PDF- header).");
			bool reconstructed = false;
			try
			{
				ReadCrossReferences();
			}
			catch (PdfException)
			{
				Reconstruct();
				reconstructed = true;
			}
			if (trailer == null || !(trailer["Root"] is Reference))
			{
				Reconstruct();
				reconstructed = true;
			}
			if (trailer.ContainsKey("Encrypt"))
				throw new NotSupportedException("Encrypted PDF files are not read.");
			try
			{
				return Read(header);
			}
			catch (PdfException)
			{
				// An offset of the cross-reference data that points at no object: read the file
				// again by a scan for its objects.
				if (reconstructed)
					throw;
			}
			Reconstruct();
			if (trailer.ContainsKey("Encrypt"))
				throw new NotSupportedException("Encrypted PDF files are not read.");
			return Read(header);
		}

		/// <summary>
		/// Reads the objects the cross-reference data gives into a new document.
		/// </summary>
		private Document Read(int header)
		{
			holders.Clear();
			pending.Clear();
			document = PdfFactory.CreateDocument(null, DocumentOpenMode.Create);
			string version = ReadKeyword(header + 5);
			if (version.Length > 0)
				document.Version = "%PDF-" + version;

			Reference rootReference = (Reference)trailer["Root"];
			RawDictionary root = ReadObject(rootReference.Number) as RawDictionary;
			if (root == null)
				throw new PdfException("The document catalog is missing.");

			// The page leaves in their order, with what each inherits.
			List<PageLeaf> leaves = new List<PageLeaf>();
			CollectPages(root["Pages"], new Dictionary<string, object>(), new HashSet<int>(), leaves);

			// The objects that become the document's own objects keep their holders: the pages
			// made by Writer.Add, the catalog and the info dictionary.
			List<Page> pages = new List<Page>();
			foreach (PageLeaf leaf in leaves)
			{
				Page page = document.Writer.Add();
				pages.Add(page);
				if (leaf.Number > 0 && !holders.ContainsKey(leaf.Number))
					holders[leaf.Number] = page.Dictionary.HoldingObject;
			}
			holders[rootReference.Number] = document.Catalog.HoldingObject;
			object info = trailer["Info"];
			Reference infoReference = info as Reference;
			if (infoReference != null && !holders.ContainsKey(infoReference.Number))
				holders[infoReference.Number] = document.Info.HoldingObject;

			foreach (KeyValuePair<string, object> entry in root)
			{
				if (entry.Key != "Pages")
					document.Catalog[entry.Key] = Build(entry.Value);
			}
			RawDictionary infoDictionary = Resolve(info) as RawDictionary;
			if (infoDictionary != null)
			{
				foreach (KeyValuePair<string, object> entry in infoDictionary)
					document.Info[entry.Key] = Build(entry.Value);
			}
			for (int i = 0; i < leaves.Count; i++)
			{
				PdfDictionary dictionary = pages[i].Dictionary;
				foreach (KeyValuePair<string, object> entry in leaves[i].Dictionary)
				{
					if (entry.Key != "Parent" && entry.Key != "Type")
						dictionary[entry.Key] = Build(entry.Value);
				}
				foreach (KeyValuePair<string, object> entry in leaves[i].Inherited)
				{
					if (!leaves[i].Dictionary.ContainsKey(entry.Key))
						dictionary[entry.Key] = Build(entry.Value);
				}
			}

			// Every other object the document refers to, read once.
			while (pending.Count > 0)
			{
				int number = pending.Dequeue();
				object value = ReadObject(number);
				holders[number].Direct = (PdfDirectObject)Build(value is Reference ? Null : value);
			}
			return document;
		}

		#region Page tree

		private sealed class PageLeaf
		{
			public int Number;
			public RawDictionary Dictionary;
			public Dictionary<string, object> Inherited;
		}

		/// <summary>
		/// Walks a node of the page tree: a Pages node passes its inheritable attributes on to
		/// its kids, a Page node is a leaf. A node met twice (a loop) is skipped.
		/// </summary>
		private void CollectPages(object node, Dictionary<string, object> inherited, HashSet<int> visited, List<PageLeaf> leaves)
		{
			int number = 0;
			Reference reference = node as Reference;
			if (reference != null)
			{
				if (!visited.Add(reference.Number))
					return;
				number = reference.Number;
			}
			RawDictionary dictionary = Resolve(node) as RawDictionary;
			if (dictionary == null)
				return;
			RawName type = Resolve(dictionary["Type"]) as RawName;
			List<object> kids = Resolve(dictionary["Kids"]) as List<object>;
			if ((type != null && type.Value == "Pages") || (type == null && kids != null))
			{
				Dictionary<string, object> passed = new Dictionary<string, object>(inherited);
				foreach (string key in inheritedKeys)
				{
					if (dictionary.ContainsKey(key))
						passed[key] = dictionary[key];
				}
				if (kids != null)
				{
					foreach (object kid in kids)
						CollectPages(kid, passed, visited, leaves);
				}
				return;
			}
			PageLeaf leaf = new PageLeaf();
			leaf.Number = number;
			leaf.Dictionary = dictionary;
			leaf.Inherited = inherited;
			leaves.Add(leaf);
		}

		#endregion

		#region Building the object model

		/// <summary>
		/// The object of the model for a value read from the file; a reference becomes the holder
		/// of the object in the document's table (made, and queued to be read, when first met).
		/// </summary>
		private PdfObject Build(object value)
		{
			return Build(value, false);
		}

		/// <summary>
		/// As Build; with direct, a reference stands for the value it points to instead (for the
		/// Filter and DecodeParms of the cross-reference and object streams, which are read before
		/// the document is made).
		/// </summary>
		private PdfObject Build(object value, bool direct)
		{
			Reference reference = value as Reference;
			if (reference != null && direct)
				value = ReadObject(reference.Number);
			else if (reference != null)
			{
				PdfIndirectObject holder;
				if (!holders.TryGetValue(reference.Number, out holder))
				{
					holder = document.IndirectObjects.Add();
					holders[reference.Number] = holder;
					pending.Enqueue(reference.Number);
				}
				return holder;
			}
			if (value is long)
				return PdfFactory.CreateInteger((long)value);
			if (value is double)
				return PdfFactory.CreateReal((double)value);
			if (value is bool)
				return PdfFactory.CreateBoolean((bool)value);
			if (value is RawName)
				return PdfFactory.CreateName(((RawName)value).Value);
			if (value is RawString)
				return PdfFactory.CreateString(Dalronia.Core.CodecUtils.BytesToString(((RawString)value).Bytes));
			List<object> list = value as List<object>;
			if (list != null)
			{
				PdfArray array = PdfFactory.CreateArray();
				foreach (object item in list)
					array.Add(Build(item, direct));
				return array;
			}
			RawStream stream = value as RawStream;
			RawDictionary raw = stream == null ? value as RawDictionary : stream.Dictionary;
			if (raw != null)
			{
				PdfDictionary dictionary = PdfFactory.CreateDictionary();
				foreach (KeyValuePair<string, object> entry in raw)
					dictionary[entry.Key] = Build(entry.Value, direct);
				if (stream != null)
					return PdfFactory.CreateStream(stream.Data, 0, stream.Data.Length, true, dictionary);
				return dictionary;
			}
			return PdfFactory.CreateNull();
		}

		#endregion

		#region Objects

		/// <summary>
		/// The value of the object of the number (read once); the null value for an object that
		/// is free or not in the file.
		/// </summary>
		private object ReadObject(int number)
		{
			object value;
			if (rawObjects.TryGetValue(number, out value))
				return value;
			// A loop of references (a stream Length that refers back) reads as null.
			rawObjects[number] = Null;
			value = Null;
			XrefEntry entry;
			if (xref.TryGetValue(number, out entry))
			{
				if (entry.Type == 1)
					value = ReadIndirectObject(entry.Offset, number);
				else if (entry.Type == 2)
					value = ReadFromObjectStream(entry.Stream, entry.Index, number);
			}
			rawObjects[number] = value;
			return value;
		}

		/// <summary>
		/// The value a reference points to, or the value itself.
		/// </summary>
		private object Resolve(object value)
		{
			Reference reference = value as Reference;
			return reference == null ? value : ReadObject(reference.Number);
		}

		/// <summary>
		/// Reads "n g obj value [stream ... endstream] endobj" at the offset.
		/// </summary>
		private object ReadIndirectObject(long offset, int expected)
		{
			if (offset < 0 || offset >= data.Length)
				throw new PdfException("Object " + expected + " lies outside the file.");
			int saved = lexer.Position;
			try
			{
				lexer.Position = (int)offset;
				Token number = lexer.Next();
				Token generation = lexer.Next();
				Token keyword = lexer.Next();
				if (number.Kind != TokenKind.Integer || generation.Kind != TokenKind.Integer || !keyword.Is("obj"))
					throw new PdfException("No object " + expected + " at offset " + offset + ".");
				if (expected >= 0 && number.Integer != expected)
					throw new PdfException("Object " + number.Integer + " stands where object " + expected + " is expected.");
				object value = lexer.ReadValue(lexer.Next());
				RawDictionary dictionary = value as RawDictionary;
				if (dictionary != null)
				{
					int after = lexer.Position;
					Token next = lexer.Next();
					if (next.Is("stream"))
						return ReadStreamData(dictionary, lexer.Position);
					lexer.Position = after;
				}
				return value;
			}
			finally
			{
				lexer.Position = saved;
			}
		}

		/// <summary>
		/// The data of a stream whose keyword "stream" ends at start: the end of line after it is
		/// skipped, Length bytes are taken when "endstream" follows them, else the data runs to
		/// the next "endstream" (without the end of line before it).
		/// </summary>
		private RawStream ReadStreamData(RawDictionary dictionary, int start)
		{
			if (start < data.Length && data[start] == '\r')
				start++;
			if (start < data.Length && data[start] == '\n')
				start++;
			int length = -1;
			object declared = Resolve(dictionary["Length"]);
			if (declared is long)
			{
				long value = (long)declared;
				if (value >= 0 && start + value <= data.Length && EndstreamFollows((int)(start + value)))
					length = (int)value;
			}
			if (length < 0)
			{
				int end = IndexOf(data, "endstream", start, data.Length);
				if (end < 0)
					throw new PdfException("A stream has no endstream.");
				if (end > start && data[end - 1] == '\n')
					end--;
				if (end > start && data[end - 1] == '\r')
					end--;
				length = end - start;
			}
			byte[] bytes = new byte[length];
			Array.Copy(data, start, bytes, 0, length);
			return new RawStream(dictionary, bytes);
		}

		private bool EndstreamFollows(int position)
		{
			while (position < data.Length && Lexer.IsWhite(data[position]))
				position++;
			return IndexOf(data, "endstream", position, Math.Min(data.Length, position + 9)) == position;
		}

		private sealed class ObjectStream
		{
			public Lexer Lexer;
			public int First;
			public int[] Numbers;
			public int[] Offsets;
		}

		/// <summary>
		/// The object at the index of an object stream (PDF 1.5): the stream starts with N pairs
		/// of object number and offset (from First), then the objects.
		/// </summary>
		private object ReadFromObjectStream(int streamNumber, int index, int expected)
		{
			ObjectStream objects;
			if (!objectStreams.TryGetValue(streamNumber, out objects))
			{
				RawStream stream = ReadObject(streamNumber) as RawStream;
				if (stream == null)
					throw new PdfException("Object stream " + streamNumber + " is missing.");
				objects = new ObjectStream();
				objects.Lexer = new Lexer(Decode(stream));
				objects.First = (int)ToLong(Resolve(stream.Dictionary["First"]));
				int count = (int)ToLong(Resolve(stream.Dictionary["N"]));
				objects.Numbers = new int[count];
				objects.Offsets = new int[count];
				for (int i = 0; i < count; i++)
				{
					objects.Numbers[i] = (int)objects.Lexer.Next().Integer;
					objects.Offsets[i] = (int)objects.Lexer.Next().Integer;
				}
				objectStreams[streamNumber] = objects;
			}
			if (index < 0 || index >= objects.Numbers.Length || objects.Numbers[index] != expected)
			{
				// The index does not match: look the number up.
				index = Array.IndexOf(objects.Numbers, expected);
				if (index < 0)
					return Null;
			}
			objects.Lexer.Position = objects.First + objects.Offsets[index];
			return objects.Lexer.ReadValue(objects.Lexer.Next());
		}

		/// <summary>
		/// The decoded data of a stream of the file (a cross-reference or object stream), by its
		/// Filter and DecodeParms.
		/// </summary>
		private byte[] Decode(RawStream stream)
		{
			PdfDictionary filters = PdfFactory.CreateDictionary();
			foreach (string key in new string[] { "Filter", "DecodeParms" })
			{
				if (stream.Dictionary.ContainsKey(key))
					filters[key] = Build(stream.Dictionary[key], true);
			}
			Stream decoded = PdfFactory.CreateStream(stream.Data, 0, stream.Data.Length, true, filters).GetDecodedStream();
			MemoryStream result = new MemoryStream();
			byte[] buffer = new byte[4096];
			int count;
			while ((count = decoded.Read(buffer, 0, buffer.Length)) > 0)
				result.Write(buffer, 0, count);
			return result.ToArray();
		}

		#endregion

		#region Cross-reference data

		private sealed class XrefEntry
		{
			/// <summary>
			/// 0 free, 1 at an offset of the file, 2 in an object stream.
			/// </summary>
			public int Type;
			public long Offset;
			public int Stream;
			public int Index;
		}

		/// <summary>
		/// Reads the sections from the one startxref names back along Prev (and XRefStm of a
		/// hybrid file); an entry of a later section hides the same number in older ones, and the
		/// trailer is the latest one.
		/// </summary>
		private void ReadCrossReferences()
		{
			int start = LastIndexOf(data, "startxref");
			if (start < 0)
				throw new PdfException("The file has no startxref.");
			lexer.Position = start + 9;
			Token offset = lexer.Next();
			if (offset.Kind != TokenKind.Integer)
				throw new PdfException("startxref gives no offset.");
			HashSet<long> visited = new HashSet<long>();
			long section = offset.Integer;
			while (section >= 0 && visited.Add(section))
			{
				RawDictionary sectionTrailer = ReadSection(section);
				if (trailer == null)
					trailer = sectionTrailer;
				object hybrid = sectionTrailer["XRefStm"];
				if (hybrid is long && visited.Add((long)hybrid))
					ReadSection((long)hybrid);
				object previous = sectionTrailer["Prev"];
				section = previous is long ? (long)previous : -1;
			}
		}

		/// <summary>
		/// Reads a classic table with its trailer, or a cross-reference stream, at the offset;
		/// returns the trailer (the stream's dictionary).
		/// </summary>
		private RawDictionary ReadSection(long offset)
		{
			if (offset < 0 || offset >= data.Length)
				throw new PdfException("A cross-reference section lies outside the file.");
			lexer.Position = (int)offset;
			Token token = lexer.Next();
			if (token.Is("xref"))
			{
				while (true)
				{
					token = lexer.Next();
					if (token.Is("trailer"))
					{
						RawDictionary result = lexer.ReadValue(lexer.Next()) as RawDictionary;
						if (result == null)
							throw new PdfException("The trailer is no dictionary.");
						return result;
					}
					Token count = lexer.Next();
					if (token.Kind != TokenKind.Integer || count.Kind != TokenKind.Integer)
						throw new PdfException("A cross-reference table is broken.");
					for (long i = 0; i < count.Integer; i++)
					{
						Token position = lexer.Next();
						Token generation = lexer.Next();
						Token kind = lexer.Next();
						if (position.Kind != TokenKind.Integer || generation.Kind != TokenKind.Integer || !(kind.Is("n") || kind.Is("f")))
							throw new PdfException("A cross-reference entry is broken.");
						int number = (int)(token.Integer + i);
						if (xref.ContainsKey(number))
							continue;
						XrefEntry entry = new XrefEntry();
						entry.Type = kind.Is("n") ? 1 : 0;
						entry.Offset = position.Integer;
						xref[number] = entry;
					}
				}
			}
			if (token.Kind != TokenKind.Integer)
				throw new PdfException("No cross-reference data at offset " + offset + ".");
			RawStream stream = ReadIndirectObject(offset, -1) as RawStream;
			if (stream == null)
				throw new PdfException("No cross-reference stream at offset " + offset + ".");
			ReadXrefStream(stream);
			return stream.Dictionary;
		}

		/// <summary>
		/// The entries of a cross-reference stream: rows of the field widths W, for the object
		/// numbers of Index (pairs of first number and count; 0 Size when missing).
		/// </summary>
		private void ReadXrefStream(RawStream stream)
		{
			List<object> widths = Resolve(stream.Dictionary["W"]) as List<object>;
			if (widths == null || widths.Count < 3)
				throw new PdfException("A cross-reference stream has no W.");
			int[] w = new int[3];
			for (int i = 0; i < 3; i++)
				w[i] = (int)ToLong(Resolve(widths[i]));
			List<object> index = Resolve(stream.Dictionary["Index"]) as List<object>;
			if (index == null)
			{
				index = new List<object>();
				index.Add(0L);
				index.Add(ToLong(Resolve(stream.Dictionary["Size"])));
			}
			byte[] rows = Decode(stream);
			int position = 0;
			for (int s = 0; s + 1 < index.Count; s += 2)
			{
				long first = ToLong(Resolve(index[s]));
				long count = ToLong(Resolve(index[s + 1]));
				for (long i = 0; i < count && position + w[0] + w[1] + w[2] <= rows.Length; i++)
				{
					long type = w[0] == 0 ? 1 : ReadField(rows, ref position, w[0]);
					long field2 = ReadField(rows, ref position, w[1]);
					long field3 = ReadField(rows, ref position, w[2]);
					int number = (int)(first + i);
					if (xref.ContainsKey(number) || type > 2)
						continue;
					XrefEntry entry = new XrefEntry();
					entry.Type = (int)type;
					if (type == 1)
						entry.Offset = field2;
					else if (type == 2)
					{
						entry.Stream = (int)field2;
						entry.Index = (int)field3;
					}
					xref[number] = entry;
				}
			}
		}

		private static long ReadField(byte[] rows, ref int position, int width)
		{
			long value = 0;
			for (int i = 0; i < width; i++)
				value = (value << 8) | rows[position++];
			return value;
		}

		/// <summary>
		/// For a file whose cross-reference data is missing or broken: every "n g obj" at the
		/// start of a line is taken (a later one of a number hides an earlier), with the objects
		/// of the object streams found; the trailer is the last one in the file, else one made of
		/// the catalog found.
		/// </summary>
		private void Reconstruct()
		{
			xref.Clear();
			rawObjects.Clear();
			objectStreams.Clear();
			trailer = null;
			for (int i = 0; i < data.Length; i++)
			{
				if (!Lexer.IsDigit(data[i]) || (i > 0 && data[i - 1] != '\n' && data[i - 1] != '\r' && !Lexer.IsWhite(data[i - 1])))
					continue;
				lexer.Position = i;
				Token number = lexer.Next();
				if (number.Kind != TokenKind.Integer)
					continue;
				int end = lexer.Position;
				Token generation = lexer.Next();
				Token keyword = lexer.Next();
				if (generation.Kind == TokenKind.Integer && keyword.Is("obj"))
				{
					XrefEntry entry = new XrefEntry();
					entry.Type = 1;
					entry.Offset = i;
					xref[(int)number.Integer] = entry;
					i = lexer.Position - 1;
				}
				else
					i = end - 1;
			}
			int last = LastIndexOf(data, "trailer");
			if (last >= 0)
			{
				lexer.Position = last + 7;
				try
				{
					trailer = lexer.ReadValue(lexer.Next()) as RawDictionary;
				}
				catch (PdfException)
				{
					trailer = null;
				}
			}
			List<int> numbers = new List<int>(xref.Keys);
			foreach (int number in numbers)
			{
				object value;
				try
				{
					value = ReadObject(number);
				}
				catch (PdfException)
				{
					continue;
				}
				RawStream stream = value as RawStream;
				RawDictionary dictionary = stream != null ? stream.Dictionary : value as RawDictionary;
				RawName type = dictionary == null ? null : Resolve(dictionary["Type"]) as RawName;
				if (type == null)
					continue;
				if (type.Value == "ObjStm" && stream != null)
				{
					ReadFromObjectStream(number, -1, -1);
					ObjectStream objects = objectStreams[number];
					for (int j = 0; j < objects.Numbers.Length; j++)
					{
						if (xref.ContainsKey(objects.Numbers[j]))
							continue;
						XrefEntry entry = new XrefEntry();
						entry.Type = 2;
						entry.Stream = number;
						entry.Index = j;
						xref[objects.Numbers[j]] = entry;
					}
				}
				else if (type.Value == "XRef" && stream != null && (trailer == null || !(trailer["Root"] is Reference)))
					trailer = stream.Dictionary;
			}
			if (trailer == null || !(trailer["Root"] is Reference))
			{
				foreach (int number in new List<int>(xref.Keys))
				{
					RawDictionary dictionary;
					try
					{
						dictionary = ReadObject(number) as RawDictionary;
					}
					catch (PdfException)
					{
						continue;
					}
					RawName type = dictionary == null ? null : Resolve(dictionary["Type"]) as RawName;
					if (type != null && type.Value == "Catalog")
					{
						if (trailer == null)
							trailer = new RawDictionary();
						trailer.Set("Root", new Reference(number, 0));
						break;
					}
				}
			}
			if (trailer == null || !(trailer["Root"] is Reference))
				throw new PdfException("The file has no document catalog.");
		}

		#endregion

		#region Helpers

		private static long ToLong(object value)
		{
			if (value is long)
				return (long)value;
			if (value is double)
				return (long)(double)value;
			throw new PdfException("A number is expected.");
		}

		/// <summary>
		/// The regular characters at the position (the version after %PDF-).
		/// </summary>
		private string ReadKeyword(int position)
		{
			StringBuilder result = new StringBuilder();
			while (position < data.Length && !Lexer.IsWhite(data[position]) && !Lexer.IsDelimiter(data[position]))
				result.Append((char)data[position++]);
			return result.ToString();
		}

		private static int IndexOf(byte[] data, string text, int start, int end)
		{
			for (int i = start; i + text.Length <= end; i++)
			{
				if (StandsAt(data, text, i))
					return i;
			}
			return -1;
		}

		private static int LastIndexOf(byte[] data, string text)
		{
			for (int i = data.Length - text.Length; i >= 0; i--)
			{
				if (StandsAt(data, text, i))
					return i;
			}
			return -1;
		}

		private static bool StandsAt(byte[] data, string text, int position)
		{
			int j = 0;
			while (j < text.Length && data[position + j] == text[j])
				j++;
			return j == text.Length;
		}

		#endregion

		#region Values as read

		/// <summary>
		/// The null object as read.
		/// </summary>
		internal static readonly object Null = new object();

		internal sealed class Reference
		{
			public readonly int Number;
			public readonly int Generation;

			public Reference(int number, int generation)
			{
				Number = number;
				Generation = generation;
			}
		}

		internal sealed class RawName
		{
			public readonly string Value;

			public RawName(string value)
			{
				Value = value;
			}
		}

		internal sealed class RawString
		{
			public readonly byte[] Bytes;

			public RawString(byte[] bytes)
			{
				Bytes = bytes;
			}
		}

		/// <summary>
		/// A dictionary as read: its entries in the order of the file; an entry whose value is
		/// null is no entry.
		/// </summary>
		internal sealed class RawDictionary : IEnumerable<KeyValuePair<string, object>>
		{
			private List<string> keys = new List<string>();
			private Dictionary<string, object> values = new Dictionary<string, object>();

			public object this[string key]
			{
				get
				{
					object value;
					return values.TryGetValue(key, out value) ? value : null;
				}
			}

			public bool ContainsKey(string key)
			{
				return values.ContainsKey(key);
			}

			public void Set(string key, object value)
			{
				if (value == Null)
				{
					if (values.Remove(key))
						keys.Remove(key);
					return;
				}
				if (!values.ContainsKey(key))
					keys.Add(key);
				values[key] = value;
			}

			public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
			{
				foreach (string key in keys)
					yield return new KeyValuePair<string, object>(key, values[key]);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		internal sealed class RawStream
		{
			public readonly RawDictionary Dictionary;
			/// <summary>
			/// The data as stored in the file (encoded by the stream's filters).
			/// </summary>
			public readonly byte[] Data;

			public RawStream(RawDictionary dictionary, byte[] data)
			{
				Dictionary = dictionary;
				Data = data;
			}
		}

		#endregion

		#region Lexer

		internal enum TokenKind
		{
			End,
			Integer,
			Real,
			Name,
			String,
			Keyword,
			ArrayStart,
			ArrayEnd,
			DictionaryStart,
			DictionaryEnd,
		}

		internal struct Token
		{
			public TokenKind Kind;
			public long Integer;
			public double Real;
			public string Text;
			public byte[] Bytes;

			public bool Is(string keyword)
			{
				return Kind == TokenKind.Keyword && Text == keyword;
			}
		}

		/// <summary>
		/// The tokens of PDF syntax (ISO 32000-1, 7.2 and 7.3) over a byte array, and the values
		/// they make.
		/// </summary>
		internal sealed class Lexer
		{
			private byte[] data;
			private int position;

			public Lexer(byte[] data)
			{
				this.data = data;
			}

			public int Position
			{
				get { return position; }
				set { position = value; }
			}

			public static bool IsWhite(byte c)
			{
				return c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;
			}

			public static bool IsDelimiter(byte c)
			{
				return c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%';
			}

			public static bool IsDigit(byte c)
			{
				return c >= '0' && c <= '9';
			}

			/// <summary>
			/// The value that starts with the token: a number, a reference (n g R), a name, a
			/// string, an array, a dictionary, true, false or null.
			/// </summary>
			public object ReadValue(Token token)
			{
				switch (token.Kind)
				{
					case TokenKind.Integer:
					{
						int after = position;
						Token generation = Next();
						if (generation.Kind == TokenKind.Integer)
						{
							Token r = Next();
							if (r.Is("R"))
								return new Reference((int)token.Integer, (int)generation.Integer);
						}
						position = after;
						return token.Integer;
					}
					case TokenKind.Real:
						return token.Real;
					case TokenKind.Name:
						return new RawName(token.Text);
					case TokenKind.String:
						return new RawString(token.Bytes);
					case TokenKind.ArrayStart:
					{
						List<object> list = new List<object>();
						while (true)
						{
							Token item = Next();
							if (item.Kind == TokenKind.ArrayEnd)
								return list;
							if (item.Kind == TokenKind.End)
								throw new PdfException("An array has no end.");
							list.Add(ReadValue(item));
						}
					}
					case TokenKind.DictionaryStart:
					{
						RawDictionary dictionary = new RawDictionary();
						while (true)
						{
							Token key = Next();
							if (key.Kind == TokenKind.DictionaryEnd)
								return dictionary;
							if (key.Kind != TokenKind.Name)
								throw new PdfException("A dictionary key is no name.");
							dictionary.Set(key.Text, ReadValue(Next()));
						}
					}
					case TokenKind.Keyword:
						if (token.Text == "true")
							return true;
						if (token.Text == "false")
							return false;
						if (token.Text == "null")
							return Null;
						throw new PdfException("'" + token.Text + "' stands where a value is expected.");
				}
				throw new PdfException("A value is expected.");
			}

			/// <summary>
			/// The next token; white space and comments are skipped.
			/// </summary>
			public Token Next()
			{
				Token token = new Token();
				while (position < data.Length)
				{
					byte c = data[position];
					if (IsWhite(c))
						position++;
					else if (c == '%')
					{
						while (position < data.Length && data[position] != '\r' && data[position] != '\n')
							position++;
					}
					else
						break;
				}
				if (position >= data.Length)
				{
					token.Kind = TokenKind.End;
					return token;
				}
				byte b = data[position];
				switch (b)
				{
					case (byte)'[':
						position++;
						token.Kind = TokenKind.ArrayStart;
						return token;
					case (byte)']':
						position++;
						token.Kind = TokenKind.ArrayEnd;
						return token;
					case (byte)'<':
						if (position + 1 < data.Length && data[position + 1] == '<')
						{
							position += 2;
							token.Kind = TokenKind.DictionaryStart;
							return token;
						}
						position++;
						token.Kind = TokenKind.String;
						token.Bytes = ReadHexString();
						return token;
					case (byte)'>':
						if (position + 1 < data.Length && data[position + 1] == '>')
						{
							position += 2;
							token.Kind = TokenKind.DictionaryEnd;
							return token;
						}
						throw new PdfException("A lone '>' in the data.");
					case (byte)'(':
						position++;
						token.Kind = TokenKind.String;
						token.Bytes = ReadLiteralString();
						return token;
					case (byte)'/':
						position++;
						token.Kind = TokenKind.Name;
						token.Text = ReadName();
						return token;
					case (byte)')':
					case (byte)'{':
					case (byte)'}':
						position++;
						token.Kind = TokenKind.Keyword;
						token.Text = ((char)b).ToString();
						return token;
				}
				int start = position;
				while (position < data.Length && !IsWhite(data[position]) && !IsDelimiter(data[position]))
					position++;
				string text = Encoding.ASCII.GetString(data, start, position - start);
				long integer;
				double real;
				if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
				{
					token.Kind = TokenKind.Integer;
					token.Integer = integer;
				}
				else if (IsNumber(text) && double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out real))
				{
					token.Kind = TokenKind.Real;
					token.Real = real;
				}
				else
				{
					token.Kind = TokenKind.Keyword;
					token.Text = text;
				}
				return token;
			}

			private static bool IsNumber(string text)
			{
				if (text.Length == 0)
					return false;
				char first = text[0];
				return first == '+' || first == '-' || first == '.' || (first >= '0' && first <= '9');
			}

			/// <summary>
			/// A name's text: #xx stands for the byte xx; the bytes are UTF-8 (as the writer
			/// writes names), or Latin-1 when they are no UTF-8.
			/// </summary>
			private string ReadName()
			{
				MemoryStream bytes = new MemoryStream();
				while (position < data.Length && !IsWhite(data[position]) && !IsDelimiter(data[position]))
				{
					byte c = data[position++];
					if (c == '#' && position + 1 < data.Length && HexValue(data[position]) >= 0 && HexValue(data[position + 1]) >= 0)
					{
						c = (byte)(HexValue(data[position]) * 16 + HexValue(data[position + 1]));
						position += 2;
					}
					bytes.WriteByte(c);
				}
				byte[] name = bytes.ToArray();
				try
				{
					return new UTF8Encoding(false, true).GetString(name);
				}
				catch (ArgumentException)
				{
					return Dalronia.Core.CodecUtils.BytesToString(name);
				}
			}

			private static int HexValue(byte c)
			{
				if (c >= '0' && c <= '9')
					return c - '0';
				if (c >= 'a' && c <= 'f')
					return c - 'a' + 10;
				if (c >= 'A' && c <= 'F')
					return c - 'A' + 10;
				return -1;
			}

			/// <summary>
			/// A hexadecimal string after its '&lt;': white space is skipped, an odd last digit
			/// counts as followed by 0.
			/// </summary>
			private byte[] ReadHexString()
			{
				MemoryStream bytes = new MemoryStream();
				int high = -1;
				while (position < data.Length && data[position] != '>')
				{
					int digit = HexValue(data[position++]);
					if (digit < 0)
						continue;
					if (high < 0)
						high = digit;
					else
					{
						bytes.WriteByte((byte)(high * 16 + digit));
						high = -1;
					}
				}
				position++;
				if (high >= 0)
					bytes.WriteByte((byte)(high * 16));
				return bytes.ToArray();
			}

			/// <summary>
			/// A literal string after its '(': balanced parentheses belong to it, the escapes
			/// \n \r \t \b \f \( \) \\ \ddd and a backslash before an end of line are read, and an
			/// end of line (CR, LF or CR LF) stands as LF.
			/// </summary>
			private byte[] ReadLiteralString()
			{
				MemoryStream bytes = new MemoryStream();
				int depth = 1;
				while (position < data.Length)
				{
					byte c = data[position++];
					if (c == '(')
						depth++;
					else if (c == ')')
					{
						if (--depth == 0)
							return bytes.ToArray();
					}
					else if (c == '\r')
					{
						if (position < data.Length && data[position] == '\n')
							position++;
						c = (byte)'\n';
					}
					else if (c == '\\' && position < data.Length)
					{
						c = data[position++];
						switch (c)
						{
							case (byte)'n': c = (byte)'\n'; break;
							case (byte)'r': c = (byte)'\r'; break;
							case (byte)'t': c = (byte)'\t'; break;
							case (byte)'b': c = (byte)'\b'; break;
							case (byte)'f': c = (byte)'\f'; break;
							case (byte)'\r':
								if (position < data.Length && data[position] == '\n')
									position++;
								continue;
							case (byte)'\n':
								continue;
							default:
								if (c >= '0' && c <= '7')
								{
									int value = c - '0';
									for (int i = 0; i < 2 && position < data.Length && data[position] >= '0' && data[position] <= '7'; i++)
										value = value * 8 + (data[position++] - '0');
									c = (byte)value;
								}
								break;
						}
					}
					bytes.WriteByte(c);
				}
				throw new PdfException("A string has no end.");
			}
		}

		#endregion
	}
}
