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
