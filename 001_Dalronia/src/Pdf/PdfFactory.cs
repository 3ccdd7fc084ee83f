namespace Dalronia.Pdf
{
	using System;
	using Dalronia.Dom.Nodes;

	/// <summary>
	/// How PdfFactory.CreateDocument opens a document.
	/// </summary>
	internal enum DocumentOpenMode
	{
		Create,
	}

	/// <summary>
	/// Creates the PDF objects of the object model. The objects made are the nodes of
	/// Dalronia.Dom.Nodes, which implement the PdfObject interfaces; a new object has no parent and
	/// no document until it is stored in a container.
	/// </summary>
	internal sealed partial class PdfFactory
	{
		private PdfFactory() { }

		/// <summary>
		/// A new, empty document (catalog, page tree, info) that Save writes to the path. Create
		/// is the one mode: the object model reads no files.
		/// </summary>
		public static Document CreateDocument(string path, DocumentOpenMode mode)
		{
			return new ParsedDocument(path);
		}

		public static PdfName CreateName(string name)
		{
			return new NameKey(name);
		}

		public static PdfDictionary CreateDictionary()
		{
			return new DictionaryNode();
		}

		public static PdfArray CreateArray()
		{
			return new NodeArray(0);
		}

		/// <summary>
		/// An array of count null objects.
		/// </summary>
		public static PdfArray CreateArray(int count)
		{
			return new NodeArray(count);
		}

		/// <summary>
		/// An array of the PDF objects for the values (see CreateObject); indirect makes it an
		/// indirect object, so that a container it is stored in refers to it.
		/// </summary>
		public static PdfArray CreateArray(bool indirect, object values)
		{
			PdfArray result = CreateArray();
			foreach (object value in (System.Collections.IEnumerable)values)
				result.Add(CreateObject(false, value));
			if (indirect)
				MakeIndirect(result);
			return result;
		}

		/// <summary>
		/// An integer object.
		/// </summary>
		public static PdfNumber2 CreateNumber(long value)
		{
			return new LongNode(value);
		}

		/// <summary>
		/// A real object.
		/// </summary>
		public static PdfInteger CreateNumber(double value)
		{
			return new DoubleNode(value);
		}

		public static PdfNumber2 CreateInteger(long value)
		{
			return new LongNode(value);
		}

		public static PdfInteger CreateReal(double value)
		{
			return new DoubleNode(value);
		}

		/// <summary>
		/// A string object that holds the text one byte a char.
		/// </summary>
		public static PdfString CreateString(string value)
		{
			return new StringNode(value);
		}

		/// <summary>
		/// A text string: kept as it is when every char fits one byte, else written as UTF-16BE
		/// behind the byte order mark FE FF.
		/// </summary>
		public static PdfString CreateTextString(string value)
		{
			if (value == null)
				value = "";
			foreach (char c in value)
			{
				if (c > '\u00FF')
				{
					byte[] bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(value);
					byte[] text = new byte[bytes.Length + 2];
					text[0] = 0xFE;
					text[1] = 0xFF;
					bytes.CopyTo(text, 2);
					return new StringNode(Dalronia.Core.CodecUtils.ToByteString(text));
				}
			}
			return new StringNode(value);
		}

		public static PdfBoolean CreateBoolean(bool value)
		{
			return new BooleanNode(value);
		}

		public static PdfDirectObject CreateNull()
		{
			return NullNode.Instance;
		}

		/// <summary>
		/// An empty object of the type: an empty array or dictionary, zero, false, an empty string
		/// or name; null for any other type.
		/// </summary>
		public static PdfDirectObject CreateDefault(PdfType type)
		{
			switch (type)
			{
				case PdfType.Array:
					return CreateArray();
				case PdfType.Dictionary:
					return CreateDictionary();
				case PdfType.Integer:
					return CreateInteger(0);
				case PdfType.Real:
					return CreateReal(0);
				case PdfType.Boolean:
					return CreateBoolean(false);
				case PdfType.String:
					return CreateString("");
				case PdfType.Name:
					return CreateName("");
				default:
					return CreateNull();
			}
		}

		/// <summary>
		/// A stream object without filters that holds the data of the stream.
		/// </summary>
		public static PdfStream CreateStream(System.IO.Stream data)
		{
			return CreateStream(data, null, true);
		}

		/// <summary>
		/// A stream object whose data is the decoded data given, encoded by the filters the
		/// dictionary names.
		/// </summary>
		public static PdfStream CreateStream(System.IO.Stream data, PdfDictionary dictionary, bool closeStream)
		{
			StreamNode result = new StreamNode((DictionaryNode)dictionary);
			result.SetStream(data, closeStream);
			return result;
		}

		/// <summary>
		/// A stream object of length bytes from offset of the data; encoded tells whether they are
		/// already encoded by the filters the dictionary (a new one for null) names.
		/// </summary>
		public static PdfStream CreateStream(byte[] data, int offset, int length, bool encoded, PdfDictionary dictionary)
		{
			StreamNode result = new StreamNode((DictionaryNode)dictionary);
			System.IO.MemoryStream bytes = new System.IO.MemoryStream(data, offset, length, false);
			if (encoded)
				result.SetEncodedStream(bytes, true);
			else
				result.SetStream(bytes, true);
			return result;
		}

		/// <summary>
		/// A stream object whose data is length bytes from offset of the data given, already
		/// encoded by the filters the dictionary names.
		/// </summary>
		public static PdfStream CreateStream(System.IO.Stream data, long offset, long length, PdfDictionary dictionary, bool closeStream)
		{
			byte[] encoded = new byte[length];
			data.Position = offset;
			int done = 0, count;
			while (done < length && (count = data.Read(encoded, done, (int)(length - done))) > 0)
				done += count;
			if (closeStream)
				data.Close();
			StreamNode result = new StreamNode((DictionaryNode)dictionary);
			result.SetEncodedStream(new System.IO.MemoryStream(encoded, 0, done), true);
			return result;
		}

		/// <summary>
		/// Copies count numbers of the array, from index, into values from offset; an element
		/// that is no number gives 0.
		/// </summary>
		public static void CopyNumbers(PdfArray array, int index, int count, double[] values, int offset)
		{
			for (int i = 0; i < count; i++)
			{
				PdfNumber number = array[index + i] as PdfNumber;
				values[offset + i] = number == null ? 0 : number.AsDouble;
			}
		}

		/// <summary>
		/// Wraps the value in an indirect object of no document (as CreateIndirect), so that a
		/// container it is stored in refers to it.
		/// </summary>
		public static PdfIndirectObject MakeIndirect(PdfDirectObject value)
		{
			return CreateIndirect(value);
		}

		/// <summary>
		/// The PDF object for a value: a PDF object itself, null, a boolean, an integer or real
		/// number, a string or bytes (a string object), an array of such values; indirect wraps it in
		/// an indirect object.
		/// </summary>
		public static PdfObject CreateObject(bool indirect, object value)
		{
			PdfDirectObject result;
			if (value is PdfObject)
				return (PdfObject)value;
			if (value == null)
				result = CreateNull();
			else if (value is bool)
				result = CreateBoolean((bool)value);
			else if (value is int || value is long || value is short || value is byte || value is uint || value is ushort || value is sbyte)
				result = CreateInteger(System.Convert.ToInt64(value));
			else if (value is double || value is float || value is decimal)
				result = CreateReal(System.Convert.ToDouble(value));
			else if (value is byte[])
				result = CreateString(Dalronia.Core.CodecUtils.ToByteString((byte[])value));
			else if (value is System.Array)
				result = CreateArray(false, (System.Array)value);
			else if (value is string)
				result = CreateString((string)value);
			else
				throw new System.ArgumentException("No PDF object for a " + value.GetType().Name, "value");
			return indirect ? (PdfObject)MakeIndirect(result) : result;
		}

		/// <summary>
		/// An indirect object that belongs to no document and holds the value; storing it in a
		/// container of a document registers it there.
		/// </summary>
		public static PdfIndirectObject CreateIndirect(PdfDirectObject value)
		{
			NodeContainer result = new NodeContainer();
			result.Direct = value;
			return result;
		}
	}
}
