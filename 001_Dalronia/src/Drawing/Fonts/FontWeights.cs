/*
 * Weight constants on the 100 to 900 scale; MinValue and MaxValue bound the FontConfig.Weight
 * setter.
 */
namespace Dalronia.Drawing.Fonts
{
	internal sealed class FontWeights
	{
		public const ushort Thin = 100;
		public const ushort Normal = 400;
		public const ushort Bold = 700;
		public const ushort Black = 900;
		public const ushort MinValue = Thin;
		public const ushort MaxValue = Black;
	}
}
