namespace Dalronia.Pdf
{
	internal class PDF
	{
		public static PdfObject CreateObject(
			object value )
		{
			return
				PdfFactory.CreateObject(
				false,
				value );
		}

		public static PdfNumber2 CreateNumber( long value )
		{
			return
				PdfFactory.CreateNumber( value );
		}

		/// <summary>
		/// The PDF object for a value (PdfFactory.CreateObject): numbers, strings, arrays of them.
		/// </summary>
		public static PdfObject FromValue(
			object value )
		{
			return
				PdfFactory.CreateObject(
				false,
				value );
		}

		/// <summary>
		/// An array of the numbers.
		/// </summary>
		public static PdfArray ToArray( System.Array values )
		{
			return
				PdfFactory.CreateArray( false, values );
		}

		public static PdfName Name( string name )
		{
			return
				PdfFactory.CreateName( name );
		}

		public static PdfName CreateName( string name )
		{
			return
				PdfFactory.CreateName( name );
		}

		/// <summary>
		/// Raw bytes go through CodecUtils.ToByteString because PdfFactory.CreateString takes a
		/// string.
		/// </summary>
		public static PdfString CreateString( byte[] data )
		{
			return
				PdfFactory.CreateString(
				Dalronia.Core.CodecUtils.ToByteString( data ) );
		}
	}
}
