/*
 * AlphaMode numbers ten kinds 0 to 9 in order, while OpacityMode holds a level from 0 to 8
 * together with higher single bits.
 */
namespace Dalronia.Drawing.Codes
{
	internal enum AlphaMode
	{
		None,

		Opaque,

		Straight,

		Premultiplied,

		Mask,

		Inverted,

		Luminosity,

		Alpha,

		Shape,

		Knockout,
	}

	internal enum OpacityMode
	{
		Default = 0,

		None = 0,

		Normal = 0,

		Inherit = 0,

		Level1 = 1,

		Level2 = 2,

		Level3 = 3,

		Level4 = 4,

		Level5 = 5,

		Level6 = 6,

		Level7 = 7,

		Level8 = 8,

		/// <summary>
		/// These four bits lie above the levels, so Level3 | Soft = 4099, and 4099 &amp; 255 gives
		/// the level 3 back.
		/// </summary>
		Isolated = 256,

		Knockout = 512,

		Soft = 4096,

		Luminosity = 8192,
	}
}
