using System;
using System.IO;
using Dalronia.Pdf;
using Dalronia.Filters.Zip;
using Dalronia.Filters.Zip.Streams;

namespace Dalronia.Dom.Nodes
{
	using NodeType = Dalronia.Pdf.PdfType;
	using Document = Dalronia.Pdf.Document;

	/// <summary>
	/// A stream object: its dictionary and its data as stored in the file (encoded by the filters
	/// the dictionary names). FlateDecode is the filter this node encodes and decodes itself.
	/// </summary>
	internal sealed class StreamNode : ContainedNode, PdfStream, DecryptableNode
	{
		private DictionaryNode dictionary;
		private byte[] data = new byte[0];
		private int objectNumber;
		private int objectGeneration;

		internal StreamNode(DictionaryNode dictionary)
		{
			this.dictionary = dictionary == null ? new DictionaryNode() : dictionary;
			this.dictionary.Parent = this;
		}

		public override NodeType Type
		{
			get { return NodeType.Stream; }
		}

		public override object RawValue
		{
			get { return this.data; }
			set
			{
				if (value is byte[])
					this.data = (byte[])value;
			}
		}

		/// <summary>
		/// A copy with a copy of the dictionary and the same encoded data.
		/// </summary>
		public override object Clone()
		{
			StreamNode result = new StreamNode((DictionaryNode)this.dictionary.Clone());
			result.data = (byte[])this.data.Clone();
			return result;
		}

		public int ObjectNumber
		{
			get { return this.objectNumber; }
			set { this.objectNumber = value; }
		}

		public int ObjectGeneration
		{
			get { return this.objectGeneration; }
			set { this.objectGeneration = value; }
		}

		public PdfDictionary Dictionary
		{
			get { return this.dictionary; }
		}

		/// <summary>
		/// The decoded data.
		/// </summary>
		public Stream GetStream()
		{
			return Decode();
		}

		public Stream Decode()
		{
			return Decode(new MemoryStream(this.data, false), this.dictionary["Filter"], this.dictionary["DecodeParms"]);
		}

		/// <summary>
		/// The data as stored.
		/// </summary>
		public Stream GetEncodedStream()
		{
			return new MemoryStream(this.data, false);
		}

		/// <summary>
		/// The data encoded by other filters than the ones the dictionary names.
		/// </summary>
		public Stream GetEncodedStream(PdfObject filter, PdfObject decodeParameters)
		{
			return new MemoryStream(Encode(ReadAll(Decode()), filter), false);
		}

		public void SetStream(Stream stream)
		{
			SetStream(stream, true);
		}

		/// <summary>
		/// Stores decoded data, encoding it by the filters the dictionary names.
		/// </summary>
		public void SetStream(Stream stream, bool closeStream)
		{
			byte[] plain = ReadAll(stream);
			if (closeStream)
				stream.Close();
			Store(Encode(plain, this.dictionary["Filter"]));
		}

		public void Write(Stream stream)
		{
			Write(stream, true);
		}

		/// <summary>
		/// Appends decoded data to the data the stream holds.
		/// </summary>
		public void Write(Stream stream, bool closeStream)
		{
			MemoryStream joined = new MemoryStream();
			CopyTo(Decode(), joined);
			CopyTo(stream, joined);
			if (closeStream)
				stream.Close();
			Store(Encode(joined.ToArray(), this.dictionary["Filter"]));
		}

		public void SetEncodedStream(Stream stream)
		{
			SetEncodedStream(stream, true);
		}

		/// <summary>
		/// Stores data that already is encoded by the filters the dictionary names.
		/// </summary>
		public void SetEncodedStream(Stream stream, bool closeStream)
		{
			byte[] encoded = ReadAll(stream);
			if (closeStream)
				stream.Close();
			Store(encoded);
		}

		public void Encode(Stream stream, PdfObject filter, PdfObject decodeParameters)
		{
			Encode(stream, filter, decodeParameters, true);
		}

		/// <summary>
		/// Stores decoded data under new filters: the dictionary's Filter and DecodeParms are set
		/// to the ones given (removed for null).
		/// </summary>
		public void Encode(Stream stream, PdfObject filter, PdfObject decodeParameters, bool closeStream)
		{
			byte[] plain = ReadAll(stream);
			if (closeStream)
				stream.Close();
			if (filter == null) this.dictionary.Remove("Filter"); else this.dictionary["Filter"] = filter;
			if (decodeParameters == null) this.dictionary.Remove("DecodeParms"); else this.dictionary["DecodeParms"] = decodeParameters;
			Store(Encode(plain, filter));
		}

		public bool IsCompressed
		{
			get { return this.dictionary["Filter"] != null; }
		}

		/// <summary>
		/// The external file that holds the data (the F entry), or null.
		/// </summary>
		public ExternalResource Compression
		{
			get
			{
				PdfDirectObject file = this.dictionary["F"] as PdfDirectObject;
				return file == null ? null : new ExternalResource(file);
			}
		}

		internal override void AssignDocument(Document document)
		{
			this.dictionary.AssignDocument(document);
		}

		private void Store(byte[] encoded)
		{
			this.RaiseChanging();
			this.data = encoded;
			this.dictionary["Length"] = new LongNode(encoded.Length);
			this.IsModified = true;
			this.RaiseChanged();
		}

		private static string[] FilterNames(PdfObject filter)
		{
			if (filter == null)
				return new string[0];
			if (filter is PdfName)
				return new string[] { ((PdfName)filter).Value };
			PdfArray list = filter as PdfArray;
			if (list == null)
				return new string[0];
			string[] result = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = ((PdfName)list[i]).Value;
			return result;
		}

		/// <summary>
		/// Decodes by the filters in the order named, each with its DecodeParms (one dictionary, or
		/// an array of one per filter): Flate without parameters here, any other through the
		/// decoders NodeRegistry.Init registers.
		/// </summary>
		private static Stream Decode(Stream encoded, PdfObject filter, PdfObject decodeParameters)
		{
			string[] names = FilterNames(filter);
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				PdfDictionary parameters = decodeParameters as PdfDictionary;
				if (decodeParameters is PdfArray)
					parameters = i < ((PdfArray)decodeParameters).Count ? ((PdfArray)decodeParameters)[i] as PdfDictionary : null;
				NodeRegistry.DecoderFactory decoder = NodeRegistry.GetDecoder(name);
				if ((name == "FlateDecode" || name == "Fl") && parameters == null)
					encoded = new DeflateDecompressStream(encoded);
				else if (decoder != null)
					encoded = decoder(encoded, parameters);
				else
					throw new NotSupportedException("The " + name + " filter is not decoded by the stream object.");
			}
			return encoded;
		}

		/// <summary>
		/// Encodes by the filters in the reverse order, so that decoding in the order named gives
		/// the data back.
		/// </summary>
		private static byte[] Encode(byte[] plain, PdfObject filter)
		{
			string[] names = FilterNames(filter);
			for (int i = names.Length - 1; i >= 0; i--)
			{
				if (names[i] != "FlateDecode" && names[i] != "Fl")
					throw new NotSupportedException("The " + names[i] + " filter is not encoded by the stream object.");
				DeflateCompressor deflater = new DeflateCompressor(DeflateCompressor.DefaultCompression, false);
				deflater.SetInput(plain, 0, plain.Length);
				deflater.Finish();
				MemoryStream output = new MemoryStream();
				byte[] buffer = new byte[4096];
				int count;
				while ((count = deflater.Deflate(buffer, 0, buffer.Length)) > 0)
					output.Write(buffer, 0, count);
				plain = output.ToArray();
			}
			return plain;
		}

		private static byte[] ReadAll(Stream stream)
		{
			MemoryStream result = new MemoryStream();
			CopyTo(stream, result);
			return result.ToArray();
		}

		private static void CopyTo(Stream source, Stream target)
		{
			byte[] buffer = new byte[4096];
			int count;
			while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
				target.Write(buffer, 0, count);
		}
	}
}
