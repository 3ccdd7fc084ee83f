/*
 * Converts between the keyword text kept in configuration and FontConfig's field values. Each
 * Parse method writes its ref argument and returns true only for an exact keyword. For null or
 * unknown text it returns false and leaves the argument unchanged, which lets FontConfig.Load keep
 * prior values. Each Format method turns those values back into keywords.
 */
using Dalronia.Core;
namespace Dalronia.Drawing.Fonts
{
	internal sealed class FontValueConverter
	{
		/// <summary>
		/// "oblique" and "backslant" map to Bold and BoldItalic, matching the EnumValue attributes
		/// on FontConfig.FontStyle.
		/// </summary>
		public static bool ParseFontStyle(string text, ref FontStyle fontStyle)
		{
			if (text != null)
			{
				string v = text;
				switch (v)
				{
				case "normal":
					fontStyle = FontStyle.Normal;
					return true;

				case "italic":
					fontStyle = FontStyle.Italic;
					return true;

				case "oblique":
					fontStyle = FontStyle.Bold;
					return true;

				case "backslant":
					fontStyle = FontStyle.BoldItalic;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Any style outside the four handled values gives null.
		/// </summary>
		public static string FormatFontStyle(FontStyle fontStyle)
		{
			FontStyle v = fontStyle;
			switch (v)
			{
			case FontStyle.Normal:
				return "normal";

			case FontStyle.Italic:
				return "italic";

			case FontStyle.Bold:
				return "oblique";

			case FontStyle.BoldItalic:
				return "backslant";
			}
			return null;
		}
		/// <summary>
		/// "normal" and "400" both give 400, and "bold" and "700" both give 700. FormatWeight
		/// writes 400 as "normal", so a stored "400" comes back as "normal" on the next save.
		/// Matching is exact, so "Bold" or " bold" returns false.
		/// </summary>
		public static bool ParseWeight(string text, ref ushort fontWeight)
		{
			if (text != null)
			{
				string v = text;
				switch (v)
				{
				case "normal":
					fontWeight = FontWeights.Normal;
					return true;

				case "bold":
					fontWeight = FontWeights.Bold;
					return true;

				case "100":
					fontWeight = 100;
					return true;

				case "200":
					fontWeight = 200;
					return true;

				case "300":
					fontWeight = 300;
					return true;

				case "400":
					fontWeight = 400;
					return true;

				case "500":
					fontWeight = 500;
					return true;

				case "600":
					fontWeight = 600;
					return true;

				case "700":
					fontWeight = 700;
					return true;

				case "800":
					fontWeight = 800;
					return true;

				case "900":
					fontWeight = 900;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Only the nine multiples of 100 from 100 to 900 have text; any other weight, such as 450,
		/// gives null.
		/// </summary>
		public static string FormatWeight(ushort fontWeight)
		{
			ushort v = fontWeight;
			switch (v)
			{
			case FontWeights.Thin:
				return "100";

			case 200:
				return "200";

			case 300:
				return "300";

			case FontWeights.Normal:
				return "normal";

			case 500:
				return "500";

			case 600:
				return "600";

			case FontWeights.Bold:
				return "bold";

			case 800:
				return "800";

			case FontWeights.Black:
				return "900";
			}
			return null;
		}
		public static bool ParseSmallCaps(string text, ref bool fontVariant)
		{
			if (text != null)
			{
				string v = text;
				switch (v)
				{
				case "normal":
					fontVariant = false;
					return true;

				case "small-caps":
					fontVariant = true;
					return true;
				}
			}
			return false;
		}
		public static string FormatSmallCaps(bool fontVariant)
		{
			if (!fontVariant)
				return "normal";
			else
				return "small-caps";
		}
		public static bool ParseStretch(string text, ref float fontStretch)
		{
			if (text != null)
			{
				string v = text;
				switch (v)
				{
				case "ultra-condensed":
					fontStretch = FontStretchValues.UltraCondensed;
					return true;

				case "extra-condensed":
					fontStretch = FontStretchValues.ExtraCondensed;
					return true;

				case "condensed":
					fontStretch = FontStretchValues.Condensed;
					return true;

				case "semi-condensed":
					fontStretch = FontStretchValues.SemiCondensed;
					return true;

				case "normal":
					fontStretch = FontStretchValues.Normal;
					return true;

				case "semi-expanded":
					fontStretch = FontStretchValues.SemiExpanded;
					return true;

				case "expanded":
					fontStretch = FontStretchValues.Expanded;
					return true;

				case "extra-expanded":
					fontStretch = FontStretchValues.ExtraExpanded;
					return true;

				case "ultra-expanded":
					fontStretch = FontStretchValues.UltraExpanded;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Exact float equality works here because every constant, including 62.5, 87.5 and 112.5,
		/// is exactly representable. Any other value, such as 90, is written as a number instead.
		/// </summary>
		public static string FormatStretch(float fontStretch)
		{
			if (fontStretch == FontStretchValues.UltraCondensed)
				return "ultra-condensed";
			if (fontStretch == FontStretchValues.ExtraCondensed)
				return "extra-condensed";
			if (fontStretch == FontStretchValues.Condensed)
				return "condensed";
			if (fontStretch == FontStretchValues.SemiCondensed)
				return "semi-condensed";
			if (fontStretch == FontStretchValues.Normal)
				return "normal";
			if (fontStretch == FontStretchValues.SemiExpanded)
				return "semi-expanded";
			if (fontStretch == FontStretchValues.Expanded)
				return "expanded";
			if (fontStretch == FontStretchValues.ExtraExpanded)
				return "extra-expanded";
			if (fontStretch == FontStretchValues.UltraExpanded)
				return "ultra-expanded";
			return UnitConverter.ToString(fontStretch, 2);
		}
	}
}
