namespace Dalronia.Publisher.Configuration
{
	internal enum ConfigPreset
	{
		/// <summary>No conformance.</summary>
		/// <remarks>
		/// PDF features that conforms any standard are possible.
		/// </remarks>
		Default,

		Custom,

		/// <summary>Conforms PDF/X:1-2001</summary>
		PDFX_1_2001,

		/// <summary>Conforms PDF/X:1A-2001</summary>
		PDFX_1A_2001,

		/// <summary>Conforms PDF/X:3-2002</summary>
		PDFX_3_2002,

		/// <summary>Conforms PDF/X:4:2010</summary>
		PDFX_4_2010,

		/// <summary>Conforms PDF/X:4</summary>
		PDFX_4,

		/// <summary>Conforms PDF/A-1a</summary>
		PDFA_1A,

		/// <summary>Conforms PDF/A-1b</summary>
		PDFA_1B,
	}

	internal enum ConfigScope
	{
		/// <summary>Uses alpha chanel of image</summary>
		None,

		/// <summary>Creates an instance of image that fully transparent</summary>
		Transparent,

		/// <summary>Creates an instance of image that fully opaque</summary>
		Opaque,

		/// <summary>Creates an instance of image that inherits opacity from surrounding background</summary>
		Inherit,
	}
}
