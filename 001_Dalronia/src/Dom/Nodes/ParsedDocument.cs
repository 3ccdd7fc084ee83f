using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using Dalronia.Pdf;

namespace Dalronia.Dom.Nodes
{
	using Document = Dalronia.Pdf.Document;

	/// <summary>
	/// One entry of a document's cross-reference table: whether the object number is in use, its
	/// generation, whether the object changed, and the holder made for it.
	/// </summary>
	internal sealed class OrderedItem
	{
		/// <summary>
		/// 0 for a free number, 1 for an object in use.
		/// </summary>
		internal int type;
		public int Generation;
		public bool Modified;
		public NodeContainer Holder;
	}

	/// <summary>
	/// The document of the object model: the cross-reference table of its objects (object 0 is
	/// the head of the free list), the catalog and the info dictionary, and the writer of the
	/// file (header, objects, cross-reference table, trailer).
	/// </summary>
	internal sealed class ParsedDocument : Document
	{
		private ArrayList entries = new ArrayList();
		private Queue modifiedQueue = new Queue();
		private ObjectTable objects;
		private PdfIndirectObject catalog;
		private PdfIndirectObject info;
		private string path;
		private string version = "%PDF-1.4";
		private EncryptionOptions encryption;
		private DocumentSettings settings = new DocumentSettings();
		private StreamWriter2 writer;
		private byte[] id;

		/// <summary>
		/// A new document with an empty catalog (and page tree) and an empty info dictionary;
		/// Save writes it to the path given.
		/// </summary>
		internal ParsedDocument(string path)
		{
			this.path = path;
			string seed = DateTime.Now.Ticks + " " + path + " " + Guid.NewGuid();
			id = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(seed));
			OrderedItem head = new OrderedItem();
			head.Generation = 65535;
			entries.Add(head);
			objects = new ObjectTable(this);
			PdfDictionary root = PdfFactory.CreateDictionary();
			root["Type"] = PdfFactory.CreateName("Catalog");
			catalog = objects.Add(root);
			info = objects.Add(PdfFactory.CreateDictionary());
			writer = new StreamWriter2(this);
			Init();
		}

		internal IList Entries
		{
			get { return entries; }
		}

		internal Queue ModifiedQueue
		{
			get { return modifiedQueue; }
		}

		/// <summary>
		/// The value of an object that is not in memory. A new document holds every value it was
		/// given in memory, so an object not given one holds the null object.
		/// </summary>
		internal ContainedNode LoadObject(int number)
		{
			return NullNode.Instance;
		}

		public override PdfDictionary Catalog
		{
			get { return catalog.Direct as PdfDictionary; }
		}

		public override PdfDictionary Info
		{
			get { return info.Direct as PdfDictionary; }
			set { info.Direct = value; }
		}

		public override IndirectObjectTable IndirectObjects
		{
			get { return objects; }
		}

		/// <summary>
		/// The permanent file identifier (the first element of the trailer's ID), which the
		/// standard security handler mixes into its keys.
		/// </summary>
		public override byte[] RawContent
		{
			get { return id; }
		}

		/// <summary>
		/// The identifier of this version of the file (the second element of ID); a new document
		/// has not changed, so both are the same.
		/// </summary>
		public override byte[] OriginalContent
		{
			get { return id; }
		}

		public override EncryptionOptions Encryption
		{
			get { return encryption; }
		}

		public override DocumentSettings Settings
		{
			get { return settings; }
			set { settings = value; }
		}

		public override StreamWriter2 Writer
		{
			get { return writer; }
		}

		public override string Version
		{
			get { return version; }
			set { version = value; }
		}

		public override string Path
		{
			get { return path; }
		}

		protected override PdfIndirectObject ReadObject(int number, int generation)
		{
			return objects[number];
		}

		public override void Save()
		{
			Write(path);
		}

		public override void Write(string path, string version)
		{
			Write(path, version, null);
		}

		public override void Write(Stream stream, string version)
		{
			Write(stream, version, null);
		}

		public override void Write(string path, string version, EncryptionOptions options)
		{
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
				Write(stream, version, options);
		}

		/// <summary>
		/// Writes the whole document; with options, strings and streams are encrypted and the
		/// trailer names the encryption dictionary. The trailer gives the file identifier (ID).
		/// </summary>
		public override void Write(Stream stream, string version, EncryptionOptions options)
		{
			encryption = options;
			PdfIndirectObject encrypt = options == null ? null : objects.Add(options.CreateDictionary(this));
			MemoryStream output = new MemoryStream();
			WriteText(output, version + "\n%\u00E2\u00E3\u00CF\u00D3\n");
			long[] offsets = new long[entries.Count];
			for (int number = 1; number < entries.Count; number++)
			{
				OrderedItem entry = (OrderedItem)entries[number];
				if (entry.type == 0)
					continue;
				offsets[number] = output.Position;
				WriteText(output, number + " " + entry.Generation + " obj\n");
				bool crypt = options != null && (encrypt == null || number != encrypt.Number);
				WriteObject(output, objects[number].Direct, crypt ? number : -1, entry.Generation);
				WriteText(output, "\nendobj\n");
			}
			long start = output.Position;
			StringBuilder table = new StringBuilder();
			table.Append("xref\n0 ").Append(entries.Count).Append('\n');
			for (int number = 0; number < entries.Count; number++)
			{
				OrderedItem entry = (OrderedItem)entries[number];
				if (number == 0 || entry.type == 0)
					table.Append("0000000000 ").Append((number == 0 ? 65535 : entry.Generation + 1).ToString("00000")).Append(" f \n");
				else
					table.Append(offsets[number].ToString("0000000000")).Append(' ').Append(entry.Generation.ToString("00000")).Append(" n \n");
			}
			table.Append("trailer\n<< /Size ").Append(entries.Count);
			table.Append(" /Root ").Append(catalog.Number).Append(" 0 R /Info ").Append(info.Number).Append(" 0 R");
			if (encrypt != null)
				table.Append(" /Encrypt ").Append(encrypt.Number).Append(" 0 R");
			table.Append(" /ID [<").Append(Hex(RawContent)).Append("> <").Append(Hex(OriginalContent)).Append(">]");
			table.Append(" >>\nstartxref\n").Append(start).Append("\n%%EOF\n");
			WriteText(output, table.ToString());
			if (encrypt != null)
				objects.Delete(encrypt.Number);
			encryption = null;
			byte[] file = output.ToArray();
			stream.Write(file, 0, file.Length);
		}

		private static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		private static void WriteText(Stream output, string text)
		{
			byte[] bytes = Dalronia.Core.CodecUtils.StringToBytes(text);
			output.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes a value: an indirect object as its reference, a direct one in full. A number of
		/// -1 means no encryption.
		/// </summary>
		private void WriteObject(Stream output, PdfObject value, int number, int generation)
		{
			if (value == null)
			{
				WriteText(output, "null");
				return;
			}
			PdfIndirectObject reference = value as PdfIndirectObject;
			if (reference != null)
			{
				WriteText(output, reference.Number + " " + reference.Generation + " R");
				return;
			}
			switch (value.Type)
			{
				case PdfType.Null:
					WriteText(output, "null");
					break;
				case PdfType.Boolean:
					WriteText(output, ((PdfBoolean)value).Value ? "true" : "false");
					break;
				case PdfType.Integer:
					WriteText(output, ((PdfNumber)value).AsLong.ToString(CultureInfo.InvariantCulture));
					break;
				case PdfType.Real:
					WriteText(output, FormatReal(((PdfNumber)value).AsDouble));
					break;
				case PdfType.Name:
					WriteText(output, FormatName(((PdfName)value).Value));
					break;
				case PdfType.String:
					PdfString text = (PdfString)value;
					byte[] bytes = number < 0 ? text.Bytes : encryption.Encrypt(text, number, generation);
					WriteText(output, FormatString(bytes));
					break;
				case PdfType.Array:
					WriteText(output, "[");
					PdfArray array = (PdfArray)value;
					for (int i = 0; i < array.Count; i++)
					{
						if (i > 0) WriteText(output, " ");
						WriteObject(output, array[i, false], number, generation);
					}
					WriteText(output, "]");
					break;
				case PdfType.Dictionary:
					WriteDictionary(output, (PdfDictionary)value, number, generation);
					break;
				case PdfType.Stream:
					PdfStream stream = (PdfStream)value;
					byte[] data = ReadAll(stream.GetEncodedStream());
					if (number >= 0)
						data = ReadAll(encryption.CreateEncryptStream(new MemoryStream(data), number, generation));
					stream.Dictionary["Length"] = PdfFactory.CreateInteger(data.Length);
					WriteDictionary(output, stream.Dictionary, number, generation);
					WriteText(output, "\nstream\n");
					output.Write(data, 0, data.Length);
					WriteText(output, "\nendstream");
					break;
			}
		}

		private void WriteDictionary(Stream output, PdfDictionary dictionary, int number, int generation)
		{
			WriteText(output, "<<");
			foreach (DictionaryEntry entry in dictionary)
			{
				WriteText(output, FormatName(((PdfName)entry.Key).Value) + " ");
				WriteObject(output, (PdfObject)entry.Value, number, generation);
			}
			WriteText(output, ">>");
		}

		/// <summary>
		/// Fixed point, at most five decimals, no exponent (PDF has none).
		/// </summary>
		private static string FormatReal(double value)
		{
			string text = value.ToString("0.#####", CultureInfo.InvariantCulture);
			return text == "-0" ? "0" : text;
		}

		/// <summary>
		/// A name with the characters outside ! to ~, the delimiters and # written as #xx.
		/// </summary>
		private static string FormatName(string name)
		{
			StringBuilder result = new StringBuilder("/");
			foreach (byte c in Encoding.UTF8.GetBytes(name))
			{
				if (c < 0x21 || c > 0x7E || "#()<>[]{}/%".IndexOf((char)c) >= 0)
					result.Append('#').Append(c.ToString("X2"));
				else
					result.Append((char)c);
			}
			return result.ToString();
		}

		/// <summary>
		/// A literal string; backslash and parentheses are escaped, bytes outside the printable
		/// range written as octal escapes.
		/// </summary>
		private static string FormatString(byte[] bytes)
		{
			StringBuilder result = new StringBuilder("(");
			foreach (byte c in bytes)
			{
				if (c == '\\' || c == '(' || c == ')')
					result.Append('\\').Append((char)c);
				else if (c < 0x20 || c > 0x7E)
					result.Append('\\').Append(Convert.ToString(c, 8).PadLeft(3, '0'));
				else
					result.Append((char)c);
			}
			return result.Append(')').ToString();
		}

		private static byte[] ReadAll(Stream stream)
		{
			MemoryStream result = new MemoryStream();
			byte[] buffer = new byte[4096];
			int count;
			while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				result.Write(buffer, 0, count);
			return result.ToArray();
		}

		/// <summary>
		/// The indirect objects of the document by number.
		/// </summary>
		private sealed class ObjectTable : IndirectObjectTable
		{
			private ParsedDocument document;

			public ObjectTable(ParsedDocument document)
			{
				this.document = document;
			}

			/// <summary>
			/// The holder of an object in use, or null for a free or unknown number.
			/// </summary>
			public PdfIndirectObject this[int number]
			{
				get
				{
					if (number <= 0 || number >= document.entries.Count)
						return null;
					OrderedItem entry = (OrderedItem)document.entries[number];
					if (entry.type == 0)
						return null;
					if (entry.Holder == null)
						entry.Holder = new NodeContainer(document, number);
					return entry.Holder;
				}
			}

			/// <summary>
			/// A new object, null until a value is set.
			/// </summary>
			public PdfIndirectObject Add()
			{
				OrderedItem entry = new OrderedItem();
				entry.type = 1;
				document.entries.Add(entry);
				entry.Holder = new NodeContainer(document, document.entries.Count - 1);
				return entry.Holder;
			}

			public PdfIndirectObject Add(PdfDirectObject value)
			{
				PdfIndirectObject result = Add();
				result.Direct = value;
				return result;
			}

			/// <summary>
			/// Frees the number; a later object that takes it gets the next generation.
			/// </summary>
			public void Delete(int number)
			{
				OrderedItem entry = (OrderedItem)document.entries[number];
				entry.type = 0;
				entry.Holder = null;
			}

			/// <summary>
			/// Takes in an indirect object made without a document: it gets the next number.
			/// </summary>
			public void Insert(PdfIndirectObject value)
			{
				NodeContainer holder = (NodeContainer)value;
				OrderedItem entry = new OrderedItem();
				entry.type = 1;
				entry.Modified = true;
				entry.Holder = holder;
				document.entries.Add(entry);
				holder.objectNumber = document.entries.Count - 1;
			}

			public int Count
			{
				get { return document.entries.Count; }
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return document.entries.SyncRoot; }
			}

			public void CopyTo(Array array, int index)
			{
				foreach (object holder in this)
					array.SetValue(holder, index++);
			}

			public IEnumerator GetEnumerator()
			{
				return new PdfObjectEnumerator(document);
			}
		}
	}
}
