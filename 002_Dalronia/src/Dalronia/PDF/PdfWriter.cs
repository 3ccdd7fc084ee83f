using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Dalronia.Drawing;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Pdf
{
	using IStreamEncoder = Dalronia.PDF.IPdfEncoder;

	/// <summary>
	/// Writes the COS layer of a PDF file: numbered objects, dictionaries, arrays, strings, streams
	/// and the operators of a content stream. Every object is keyed by the object that stands for
	/// it; the key gets its number (a DeferredWrite) on first reference, so a reference can be
	/// written before its target. An object with a write handler and no offset yet is written by
	/// Flush. Offsets lists the entries by number for the cross-reference table.
	/// Text goes through Buffer (one byte a character); it is drained to the output when full and
	/// before every stream body, so output.Position + Buffer.Length is the current file offset.
	/// </summary>
	internal partial class PdfWriter
	{
		private const int BufferSize = 64 * 1024;

		private readonly PdfDocumentWriter documentWriter;
		private readonly Stream output;
		private readonly PdfOutputOptions options;
		private readonly ByteBufferWriter buffer;
		private readonly ContentWriter content;

		private readonly Dictionary<object, DeferredWrite> objects = new Dictionary<object, DeferredWrite>();
		private readonly List<DeferredWrite> entries = new List<DeferredWrite>();
		private readonly List<object> containers = new List<object>();
		private readonly List<IStreamEncoder> filters = new List<IStreamEncoder>();

		/// <summary>Where Buffer drains to: the output, or a stream body's encoder chain.</summary>
		private Stream sink;

		/// <summary>The open stream body's encoder chain, or null.</summary>
		private Stream encoded;

		/// <summary>Number of the object being written; 0 outside an object.</summary>
		private int currentObject;

		private DeferredWrite signatureWrite;
		private readonly Dalronia.Drawing.Colors.ColorSpace calibratedRgb = new Dalronia.Drawing.Colors.CalRgbColorSpace(
			new double[] { 0.95045, 1.0, 1.08905 }, new double[] { 0, 0, 0 }, new double[] { 2.2, 2.2, 2.2 },
			new double[] { 0.4124, 0.2126, 0.0193, 0.3576, 0.7152, 0.1192, 0.1805, 0.0722, 0.9505 });

		public PdfWriter(PdfDocumentWriter documentWriter, Stream output, PdfOutputOptions options)
		{
			this.documentWriter = documentWriter;
			this.output = output;
			this.options = options;
			sink = output;
			buffer = new ByteBufferWriter(4, BufferSize);
			buffer.BufferFull += Drain;
			content = new ContentWriter(this);
		}

		#region Properties

		public PdfDocumentWriter DocumentWriter
		{
			get { return documentWriter; }
		}

		public PdfOutputOptions Options
		{
			get { return options; }
		}

		/// <summary>
		/// The document's calibrated RGB space: every resource dictionary names it /sRGB, and its
		/// object is written once, by PdfResources.WriteDefaultRgbColorSpace (these same values).
		/// </summary>
		public Dalronia.Drawing.Colors.ColorSpace CalibratedRgb
		{
			get { return calibratedRgb; }
		}

		public ByteBufferWriter Buffer
		{
			get { return buffer; }
		}

		public ByteBufferWriter Output
		{
			get { return buffer; }
		}

		public ContentWriter Content
		{
			get { return content; }
		}

		/// <summary>The innermost open dictionary, or null when an array (or nothing) is open.</summary>
		public DictionaryWriter CurrentDictionary
		{
			get { return containers.Count == 0 ? null : containers[containers.Count - 1] as DictionaryWriter; }
		}

		public DictionaryWriter Dictionary
		{
			get { return CurrentDictionary; }
		}

		/// <summary>The innermost open array, or null when a dictionary (or nothing) is open.</summary>
		public ArrayWriter CurrentArray
		{
			get { return containers.Count == 0 ? null : containers[containers.Count - 1] as ArrayWriter; }
		}

		public ArrayWriter Array
		{
			get { return CurrentArray; }
		}

		/// <summary>Encoders of the next stream body, in /Filter order; cleared when it ends.</summary>
		public List<IStreamEncoder> Filters
		{
			get { return filters; }
		}

		/// <summary>Entries of all numbered objects, by number (1, 2, ...).</summary>
		public List<DeferredWrite> Offsets
		{
			get { return entries; }
		}

		/// <summary>The signature's object: suppressed until the rest of the file is written.</summary>
		public DeferredWrite SignatureWrite
		{
			get { return signatureWrite; }
			set { signatureWrite = value; }
		}

		private long Position
		{
			get { return output.Position + buffer.Length; }
		}

		#endregion

		#region Objects

		/// <summary>
		/// The entry of the object that key stands for; numbered on first request. A DeferredWrite
		/// stands for itself.
		/// </summary>
		public DeferredWrite GetDeferred(object key)
		{
			DeferredWrite entry = key as DeferredWrite;
			if (entry != null)
				return entry;

			if (!objects.TryGetValue(key, out entry))
			{
				entry = new DeferredWrite(key, entries.Count + 1, 0, -1);
				objects.Add(key, entry);
				entries.Add(entry);
			}
			return entry;
		}

		public DeferredWrite GetReference(object key)
		{
			return GetDeferred(key);
		}

		/// <summary>Starts the object key stands for and records its offset.</summary>
		public void BeginObject(object key)
		{
			DeferredWrite entry = GetDeferred(key);
			entry.Offset = Position;
			currentObject = entry.Index;
			buffer.Append(entry.Index);
			buffer.Append(" 0 obj\r");
		}

		public void BeginIndirectObject(object key)
		{
			BeginObject(key);
		}

		public void WriteObject(object key)
		{
			BeginObject(key);
		}

		/// <summary>Opens the dictionary of an object begun by a write handler.</summary>
		public void BeginObject()
		{
			BeginDictionary();
		}

		public void EndObject()
		{
			buffer.Append("\rendobj\r");
			currentObject = 0;
		}

		public void WriteEnd()
		{
			EndObject();
		}

		/// <summary>Opens a dictionary at the top level of an object (or the trailer).</summary>
		public void BeginDictionary()
		{
			buffer.Append("<<");
			containers.Add(new DictionaryWriter(this));
		}

		public void WriteStart()
		{
			BeginDictionary();
		}

		/// <summary>Opens an array at the top level of an object.</summary>
		public void BeginArrayObject()
		{
			buffer.Append('[');
			containers.Add(new ArrayWriter(this));
		}

		/// <summary>
		/// Writes every object that has a write handler and is not written yet (handlers may
		/// reference new objects, which are written too). A suppressed entry waits.
		/// </summary>
		public void Flush()
		{
			bool written;
			do
			{
				written = false;
				for (int i = 0; i < entries.Count; i++)
				{
					DeferredWrite entry = entries[i];
					if (entry.Offset == -1 && entry.Save(this))
						written = true;
				}
			}
			while (written);
		}

		/// <summary>Drains Buffer and flushes the output.</summary>
		public void FlushOutput()
		{
			Drain(buffer);
			output.Flush();
		}

		#endregion

		#region Plain values

		public void Write(string text)
		{
			AppendText(text);
		}

		public void WriteNumber(long value)
		{
			buffer.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		public void WriteLength(long value)
		{
			WriteNumber(value);
		}

		public void WriteLong(long value)
		{
			WriteNumber(value);
		}

		/// <summary>PDF date string: D:YYYYMMDDHHmmSS with the offset from UT as +HH'mm'.</summary>
		public static string FormatPdfDate(DateTime date)
		{
			TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();
			return "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + sign +
				offset.Hours.ToString("00", CultureInfo.InvariantCulture) + "'" +
				offset.Minutes.ToString("00", CultureInfo.InvariantCulture) + "'";
		}

		/// <summary>XMP (ISO 8601) date: YYYY-MM-DDThh:mm:ss with the offset as +hh:mm.</summary>
		public static string FormatDate(DateTime date)
		{
			return date.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}

		private void AppendText(string text)
		{
			// Buffer does not grow while it drains, so a long text goes in pieces.
			for (int start = 0; start < text.Length; start += BufferSize / 2)
				buffer.Append(text.Substring(start, Math.Min(BufferSize / 2, text.Length - start)));
		}

		private void AppendNumber(double value)
		{
			if (value == Math.Floor(value) && Math.Abs(value) < int.MaxValue)
				buffer.Append((int)value);
			else
				buffer.Append(value);
		}

		private void AppendReference(object target)
		{
			buffer.Append(GetDeferred(target).Index);
			buffer.Append(" 0 R");
		}

		private void AppendNumbers(double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i != 0)
					buffer.Append(' ');
				AppendNumber(values[i]);
			}
		}

		/// <summary>
		/// Text string: one byte a character when every character fits, else UTF-16BE with its
		/// byte order mark. Inside an object of an encrypted file it is encrypted with the object's
		/// key and written in hex.
		/// </summary>
		private void AppendString(string text)
		{
			if (text == null)
				text = "";

			bool wide = false;
			foreach (char c in text)
				if (c > 255)
				{
					wide = true;
					break;
				}

			if (!wide && !IsEncrypting)
			{
				buffer.Append('(');
				StringBuilder escaped = new StringBuilder(text.Length + 8);
				foreach (char c in text)
				{
					switch (c)
					{
						case '(':
						case ')':
						case '\\':
							escaped.Append('\\').Append(c);
							break;
						case '\r':
							escaped.Append("\\r");
							break;
						case '\n':
							escaped.Append("\\n");
							break;
						default:
							escaped.Append(c);
							break;
					}
				}
				AppendText(escaped.ToString());
				buffer.Append(')');
				return;
			}

			byte[] bytes;
			if (wide)
			{
				byte[] utf16Bytes = Encoding.BigEndianUnicode.GetBytes(text);
				bytes = new byte[utf16Bytes.Length + 2];
				bytes[0] = 0xFE;
				bytes[1] = 0xFF;
				System.Array.Copy(utf16Bytes, 0, bytes, 2, utf16Bytes.Length);
			}
			else
			{
				bytes = new byte[text.Length];
				for (int i = 0; i < text.Length; i++)
					bytes[i] = (byte)text[i];
			}
			AppendHexString(bytes, true);
		}

		private void AppendHexString(byte[] data, bool encrypt)
		{
			if (encrypt && IsEncrypting)
				data = documentWriter.encryption.encrypt(data, currentObject, 0);

			buffer.Append('<');
			foreach (byte b in data)
				buffer.AppendHexByte(b);
			buffer.Append('>');
		}

		private bool IsEncrypting
		{
			get { return currentObject != 0 && documentWriter.encryption != null; }
		}

		#endregion

		#region Streams

		/// <summary>Writes the /Filter entry of the next stream body (the enabled Filters).</summary>
		public void WriteFilterEntries()
		{
			List<string> names = new List<string>();
			foreach (IStreamEncoder filter in filters)
				if (filter.IsEnabled)
					names.Add(filter.Name);

			if (names.Count == 0)
				return;

			DictionaryWriter dictionary = CurrentDictionary;
			if (names.Count == 1)
			{
				dictionary.AddName("/Filter", names[0]);
				return;
			}
			dictionary.BeginArray("/Filter");
			foreach (string name in names)
				CurrentArray.AddName(name);
			CurrentArray.Close();
		}

		/// <summary>The stream keyword that opens a body written between BeginStream and EndStream.</summary>
		public void BeginContent()
		{
			buffer.Append("stream\r\n");
		}

		public void EndContent()
		{
			buffer.Append("endstream\r");
		}

		/// <summary>
		/// Starts a stream body: what goes through Buffer from here on passes the enabled Filters
		/// (unless raw) and, in an encrypted file, the object's cipher.
		/// </summary>
		public void BeginStream(bool raw)
		{
			Drain(buffer);
			encoded = OpenEncoders(raw);
			sink = encoded;
		}

		/// <summary>Ends the body: the encoders finish, and the output takes the rest.</summary>
		public void EndStream()
		{
			Drain(buffer);
			sink = output;
			if (encoded != null)
			{
				encoded.Close();
				encoded = null;
			}
			filters.Clear();
		}

		/// <summary>
		/// Writes a whole stream (keyword, body from data, endstream) and returns the length of the
		/// body as written. Raw data does not pass the Filters.
		/// </summary>
		public long WriteStream(Stream data, bool raw)
		{
			BeginContent();
			long start = Position;
			BeginStream(raw);

			byte[] block = new byte[8192];
			int count;
			while ((count = data.Read(block, 0, block.Length)) > 0)
				encoded.Write(block, 0, count);

			EndStream();
			long length = Position - start;
			buffer.Append("\r");
			EndContent();
			return length;
		}

		public long WriteStreamImpl(Stream data, bool raw)
		{
			return WriteStream(data, raw);
		}

		private Stream OpenEncoders(bool raw)
		{
			Stream stream = new UnclosedStream(output);
			if (IsEncrypting)
				stream = documentWriter.encryption.CreateStream(stream, currentObject, 0);

			if (!raw)
				foreach (IStreamEncoder filter in filters)
					if (filter.IsEnabled)
					{
						filter.Attach(this);
						stream = filter.Encode(stream);
					}
			return stream;
		}

		private void Drain(ByteBufferWriter full)
		{
			if (full.Length == 0)
				return;
			sink.Write(full.Buffer, 0, full.Length);
			full.Length = 0;
		}

		/// <summary>Passes writes to the output and leaves it open when the encoders close.</summary>
		private sealed class UnclosedStream : Stream
		{
			private readonly Stream stream;

			public UnclosedStream(Stream stream)
			{
				this.stream = stream;
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }

			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public override void Write(byte[] data, int offset, int count)
			{
				stream.Write(data, offset, count);
			}

			public override void Flush()
			{
				stream.Flush();
			}

			public override int Read(byte[] data, int offset, int count)
			{
				throw new NotSupportedException();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region Containers

		private void Pop(object container, string close)
		{
			if (containers.Count == 0 || !ReferenceEquals(containers[containers.Count - 1], container))
				throw new InvalidOperationException("Only the innermost open dictionary or array can be closed.");
			containers.RemoveAt(containers.Count - 1);
			buffer.Append(close);
		}

		/// <summary>Writes the entries of an open dictionary: each value follows its key.</summary>
		internal class DictionaryWriter
		{
			private readonly PdfWriter writer;

			public DictionaryWriter(PdfWriter writer)
			{
				this.writer = writer;
			}

			private ByteBufferWriter Key(string key)
			{
				writer.buffer.Append('\r');
				writer.AppendText(key);
				writer.buffer.Append(' ');
				return writer.buffer;
			}

			/// <summary>A name value; value is written as given ("/Page").</summary>
			public void AddName(string key, string value)
			{
				Key(key);
				writer.AppendText(value);
			}

			public void AddEntry(string key, string value)
			{
				AddName(key, value);
			}

			/// <summary>A value token written as given (a name, number or other direct value).</summary>
			public void WriteEntry(string key, string value)
			{
				AddName(key, value);
			}

			public void AddNumber(string key, double value)
			{
				Key(key);
				writer.AppendNumber(value);
			}

			public void AddNumber(string key, long value)
			{
				Key(key);
				writer.buffer.Append(value.ToString(CultureInfo.InvariantCulture));
			}

			public void AddInt(string key, int value)
			{
				AddNumber(key, (long)value);
			}

			public void AddNumbers(string key, double[] values)
			{
				Key(key).Append('[');
				writer.AppendNumbers(values);
				writer.buffer.Append(']');
			}

			public void AddBoolean(string key, bool value)
			{
				Key(key).Append(value ? "true" : "false");
			}

			public void AddString(string key, string value)
			{
				Key(key);
				writer.AppendString(value);
			}

			public void AddHexString(string key, byte[] value)
			{
				AddHexString(key, value, true);
			}

			/// <summary>Bytes in hex; encrypt false keeps them plain in an encrypted file.</summary>
			public void AddHexString(string key, byte[] value, bool encrypt)
			{
				Key(key);
				writer.AppendHexString(value, encrypt);
			}

			public void AddDate(string key, DateTime date)
			{
				AddString(key, FormatPdfDate(date));
			}

			/// <summary>A rectangle [left bottom right top].</summary>
			public void AddRectangle(string key, BoundingBox box)
			{
				AddNumbers(key, new double[] { box.Left, box.Bottom, box.Right, box.Top });
			}

			public void AddMatrix(string key, Matrix2 matrix)
			{
				AddNumbers(key, new double[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY });
			}

			/// <summary>A reference to the object target stands for.</summary>
			public void AddReference(string key, object target)
			{
				Key(key);
				writer.AppendReference(target);
			}

			public void AddRef(string key, object target)
			{
				AddReference(key, target);
			}

			public void WriteReference(string key, object target)
			{
				AddReference(key, target);
			}

			public void AddObject(string key, object target)
			{
				AddReference(key, target);
			}

			public void BeginDictionary(string key)
			{
				Key(key).Append("<<");
				writer.containers.Add(new DictionaryWriter(writer));
			}

			public void BeginArray(string key)
			{
				Key(key).Append('[');
				writer.containers.Add(new ArrayWriter(writer));
			}

			public void Close()
			{
				writer.Pop(this, "\r>>");
			}
		}

		/// <summary>Writes the items of an open array, separated by spaces.</summary>
		internal class ArrayWriter
		{
			private readonly PdfWriter writer;
			private bool empty = true;

			public ArrayWriter(PdfWriter writer)
			{
				this.writer = writer;
			}

			private ByteBufferWriter Item()
			{
				if (!empty)
					writer.buffer.Append(' ');
				empty = false;
				return writer.buffer;
			}

			public void AddName(string value)
			{
				Item();
				writer.AppendText(value);
			}

			public void AddNumber(double value)
			{
				Item();
				writer.AppendNumber(value);
			}

			/// <summary>Each value as an item of this array.</summary>
			public void AddNumbers(double[] values)
			{
				foreach (double value in values)
					AddNumber(value);
			}

			public void AddString(string value)
			{
				Item();
				writer.AppendString(value);
			}

			public void AddHexString(byte[] value)
			{
				Item();
				writer.AppendHexString(value, true);
			}

			public void AddReference(object target)
			{
				Item();
				writer.AppendReference(target);
			}

			public void BeginDictionary()
			{
				Item().Append("<<");
				writer.containers.Add(new DictionaryWriter(writer));
			}

			public void BeginArray()
			{
				Item().Append('[');
				writer.containers.Add(new ArrayWriter(writer));
			}

			public void Close()
			{
				writer.Pop(this, "]");
			}
		}

		#endregion

		#region Content

		/// <summary>Writes the operators of a content stream, one a line.</summary>
		internal class ContentWriter
		{
			private readonly PdfWriter writer;

			public ContentWriter(PdfWriter writer)
			{
				this.writer = writer;
			}

			private ByteBufferWriter Buffer
			{
				get { return writer.buffer; }
			}

			private void Operator(string name)
			{
				Buffer.Append(name);
				Buffer.Append('\n');
			}

			private void Operands(params double[] values)
			{
				foreach (double value in values)
				{
					writer.AppendNumber(value);
					Buffer.Append(' ');
				}
			}

			private void Name(string name)
			{
				writer.AppendText(name);
				Buffer.Append(' ');
			}

			public void Comment(string text)
			{
				Buffer.Append('%');
				writer.AppendText(text.Replace('\r', ' ').Replace('\n', ' '));
				Buffer.Append('\n');
			}

			public void SaveState() { Operator("q"); }
			public void RestoreState() { Operator("Q"); }

			public void Transform(Matrix2 m)
			{
				Operands(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
				Operator("cm");
			}

			public void SetGraphicsState(string name) { Name(name); Operator("gs"); }
			public void SetLineWidth(double width) { Operands(width); Operator("w"); }
			public void SetLineCap(int cap) { Operands(cap); Operator("J"); }
			public void SetLineJoin(int join) { Operands(join); Operator("j"); }
			public void SetMiterLimit(double limit) { Operands(limit); Operator("M"); }

			/// <summary>The dash array with phase 0; an empty pattern is a solid line.</summary>
			public void SetDash(DashPattern pattern)
			{
				Buffer.Append('[');
				if (pattern != null && pattern.Dashes != null)
					writer.AppendNumbers(pattern.Dashes);
				Buffer.Append("] 0 ");
				Operator("d");
			}

			// Paths
			public void MoveTo(double x, double y) { Operands(x, y); Operator("m"); }
			public void LineTo(double x, double y) { Operands(x, y); Operator("l"); }

			public void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
			{
				Operands(x1, y1, x2, y2, x3, y3);
				Operator("c");
			}

			public void Rectangle(double x, double y, double width, double height)
			{
				Operands(x, y, width, height);
				Operator("re");
			}

			public void ClosePath() { Operator("h"); }
			public void EndPath() { Operator("n"); }
			public void Stroke() { Operator("S"); }
			public void Fill() { Operator("f"); }

			/// <summary>Closes the subpath, then fills.</summary>
			public void FillClosed() { Operator("h"); Operator("f"); }

			/// <summary>Closes, fills and strokes.</summary>
			public void CloseFillStroke() { Operator("b"); }

			/// <summary>Fills and strokes.</summary>
			public void B() { Operator("B"); }

			/// <summary>Clips to the path and ends it.</summary>
			public void Clip() { Operator("W"); Operator("n"); }

			public void ClipClosed() { Operator("h"); Operator("W"); Operator("n"); }

			// Colour
			public void SetFillColorSpace(string name) { Name(name); Operator("cs"); }
			public void SetStrokeColorSpace(string name) { Name(name); Operator("CS"); }
			public void SetFillColor(double[] components) { Operands(components); Operator("sc"); }
			public void SetStrokeColor(double[] components) { Operands(components); Operator("SC"); }

			/// <summary>A pattern by its resource name.</summary>
			public void SetFillColor(string pattern) { Name(pattern); Operator("scn"); }
			public void SetStrokeColor(string pattern) { Name(pattern); Operator("SCN"); }

			public void SetFillRgb(double[] components) { Operands(components); Operator("rg"); }
			public void SetStrokeRgb(double[] components) { Operands(components); Operator("RG"); }
			public void SetFillCmyk(double[] components) { Operands(components); Operator("k"); }
			public void SetStrokeCmyk(double[] components) { Operands(components); Operator("K"); }
			public void SetFillGray(double[] components) { Operands(components); Operator("g"); }
			public void SetStrokeGray(double[] components) { Operands(components); Operator("G"); }

			// XObjects and marked content
			public void PaintXObject(string name) { Name(name); Operator("Do"); }

			/// <summary>Optional content: /OC with the group's resource name.</summary>
			public void BeginMarkedContent(string name)
			{
				Name("/OC");
				Name(name);
				Operator("BDC");
			}

			public void EndMarkedContent() { Operator("EMC"); }

			// Text
			public void BeginText() { Operator("BT"); }
			public void EndText() { Operator("ET"); }

			public void SetTextMatrix(Matrix2 m)
			{
				Operands(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
				Operator("Tm");
			}

			public void MoveText(double x, double y) { Operands(x, y); Operator("Td"); }
			public void SetFont(string name, double size) { Name(name); Operands(size); Operator("Tf"); }
			public void SetHorizontalScaling(double percent) { Operands(percent); Operator("Tz"); }
			public void SetCharacterSpacing(double spacing) { Operands(spacing); Operator("Tc"); }
			public void SetWordSpacing(double spacing) { Operands(spacing); Operator("Tw"); }
			public void SetLeading(double leading) { Operands(leading); Operator("TL"); }

			/// <summary>
			/// Tr from the pen: fill 0, stroke 1, fill and stroke 2, neither 3; a clip adds 4
			/// (clip alone is 7).
			/// </summary>
			public void SetTextRenderingMode(PenStyle style)
			{
				bool fill = (style & PenStyle.Fill) != 0;
				bool stroke = (style & PenStyle.Stroke) != 0;
				int mode = fill && stroke ? 2 : stroke ? 1 : fill ? 0 : 3;
				if ((style & PenStyle.Clip) != 0)
					mode += 4;
				Operands(mode);
				Operator("Tr");
			}
		}

		#endregion
	}
}
