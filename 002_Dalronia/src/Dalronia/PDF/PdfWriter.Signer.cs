using Rectangle2 = Dalronia.BoundingBox;
using System;
using System.IO;

namespace Dalronia.Pdf
{
	/// <summary>
	/// The names under which PdfSigner (the signature field, value and reference writers) calls
	/// the writer; each is the member named beside it.
	/// </summary>
	internal partial class PdfWriter
	{
		/// <summary>CurrentDictionary.</summary>
		public DictionaryWriter n5221
		{
			get { return CurrentDictionary; }
		}

		/// <summary>CurrentArray.</summary>
		public ArrayWriter n5263
		{
			get { return CurrentArray; }
		}

		/// <summary>Buffer.</summary>
		public ByteBufferWriter n1596
		{
			get { return buffer; }
		}

		/// <summary>The output stream (the signer's PdfStream).</summary>
		public Stream n0AF9
		{
			get { return output; }
		}

		/// <summary>SignatureWrite.</summary>
		public DeferredWrite n52B3
		{
			get { return signatureWrite; }
			set { signatureWrite = value; }
		}

		/// <summary>GetDeferred.</summary>
		public DeferredWrite n525A(object key)
		{
			return GetDeferred(key);
		}

		/// <summary>GetDeferred, with the entry suppressed or released.</summary>
		public DeferredWrite n525A(object key, bool suppressed)
		{
			DeferredWrite entry = GetDeferred(key);
			entry.Suppressed = suppressed;
			return entry;
		}

		/// <summary>BeginObject(): opens the dictionary of an object begun by a write handler.</summary>
		public void n5220()
		{
			BeginObject();
		}

		/// <summary>EndObject.</summary>
		public void n5228()
		{
			EndObject();
		}

		/// <summary>Drains Buffer into the output, so the output's position is the file offset.</summary>
		public void n52F5()
		{
			Drain(buffer);
		}

		internal partial class DictionaryWriter
		{
			/// <summary>AddName.</summary>
			public void n20C2(string key, string value)
			{
				AddName(key, value);
			}

			/// <summary>AddNumber.</summary>
			public void n5229(string key, int value)
			{
				AddNumber(key, (long)value);
			}

			/// <summary>AddReference.</summary>
			public void n5226(string key, object target)
			{
				AddReference(key, target);
			}

			/// <summary>BeginDictionary.</summary>
			public void n5270(string key)
			{
				BeginDictionary(key);
			}

			/// <summary>BeginArray.</summary>
			public void n5262(string key)
			{
				BeginArray(key);
			}

			/// <summary>AddDate.</summary>
			public void n52C4(string key, DateTime date)
			{
				AddDate(key, date);
			}

			/// <summary>AddHexString.</summary>
			public void n52C5(string key, byte[] value, bool encrypt)
			{
				AddHexString(key, value, encrypt);
			}

			/// <summary>A rectangle [left bottom right top].</summary>
			public void n524C(string key, Rectangle2 rectangle)
			{
				AddNumbers(key, new double[] { rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Top });
			}
		}

		internal partial class ArrayWriter
		{
			/// <summary>AddReference.</summary>
			public void n5226(object target)
			{
				AddReference(target);
			}

			/// <summary>AddNumber.</summary>
			public void n5229(int value)
			{
				AddNumber(value);
			}
		}
	}
}
