namespace Dalronia.Pdf
{
	using System;
	using Dalronia.Dom.Nodes;

	/// <summary>
	/// Creates the PDF objects of the object model. The objects made are the nodes of
	/// Dalronia.Dom.Nodes, which implement the PdfObject interfaces; a new object has no parent and
	/// no document until it is stored in a container.
	/// </summary>
	internal sealed class PdfFactory
	{
		private PdfFactory() { }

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
