/*
 * Stretch constants as relative widths with Normal at 100, from 50 to 200. Unset and Auto are
 * negative markers, outside what FontConfig.Stretch accepts.
 */
namespace Dalronia.Drawing.Fonts
{
	internal sealed class FontStretchValues
	{
		public const float UltraCondensed = 50;
		public const float ExtraCondensed = 62.5f;
		public const float Condensed = 75;
		public const float SemiCondensed = 87.5f;
		public const float Normal = 100;
		public const float SemiExpanded = 112.5f;
		public const float Expanded = 125;
		public const float ExtraExpanded = 150;
		public const float UltraExpanded = 200;
		public const float Unset = -1;
		public const float Auto = -2;
	}
}
