namespace Dalronia.Fonts
{
	/// <summary>
	/// How a Type 1 font program is written (Type1FontWriter.WriteEncryptedFont): Default is the
	/// ASCII form with the eexec part in hexadecimal; Pfb adds the 0x80 segment headers of a PFB file;
	/// BinaryEncryption writes the eexec part as binary; PfbBinary is both.
	/// </summary>
	[System.Flags]
	internal enum FontFlags
	{
		Default = 0,
		Pfb = 1,
		BinaryEncryption = 2,
		PfbBinary = Pfb | BinaryEncryption
	}
}
