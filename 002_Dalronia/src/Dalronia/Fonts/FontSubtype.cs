namespace Dalronia.Fonts
{
	/// <summary>
	/// The colour space families of the PostScript interpreter (ColorSpaceTable gives each its
	/// name and component count). Gray, Rgb and Cmyk are the names the pen settings use for the
	/// device spaces.
	/// </summary>
	internal enum FontSubtype
	{
		DeviceGray,
		DeviceRgb,
		DeviceCmyk,
		CieBasedA,
		CieBasedAbc,
		CieBasedDef,
		CieBasedDefg,
		Separation,
		DeviceN,
		Indexed,
		Pattern,
		Unknown,

		Gray = DeviceGray,
		Rgb = DeviceRgb,
		Cmyk = DeviceCmyk,

		// The spellings of the interpreter's SETCOLOR switch.
		DeviceRGB = DeviceRgb,
		DeviceCMYK = DeviceCmyk,
		CIEBasedA = CieBasedA,
		CIEBasedABC = CieBasedAbc,
		CIEBasedDEF = CieBasedDef,
		CIEBasedDEFG = CieBasedDefg
	}
}
