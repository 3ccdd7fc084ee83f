/*
 * Small font-style helpers. One comparer orders doubles largest first. FontStretch converts
 * between stretch percentages, indices 1 to 9 and names, and steps a stretch wider or narrower.
 * FontWeight parses weight text and steps a weight bolder or lighter within 100 to 900.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts
{
	internal class DescendingDoubleComparer : IComparer<double> 
	{
		/// <summary>
		/// It returns 1 when y is larger, so sorting puts large values first; NaN compares as equal
		/// to everything.
		/// </summary>
		public int Compare(double x, double y) 
		{ 
			if (y > x)
				return 1;
			if (y < x)
				return -1;
			return 0;
		}
	}

	internal sealed class FontStretch
	{
		#region fields
		public const float UltraCondensed = 50.0f;
		public const float ExtraCondensed = 62.5f;
		public const float Condensed = 75.0f;
		public const float SemiCondensed = 87.5f;
		public const float Normal = 100.0f;
		public const float SemiExpanded = 112.5f;
		public const float Expanded = 125.0f;
		public const float ExtraExpanded = 150.0f;
		public const float UltraExpanded = 200.0f;
		#endregion

        /// <summary>
        /// Each boundary is the midpoint between two neighbouring constants: 90 is at most
        /// (87.5+100)/2 = 93.75 and above 81.25, so it gives "SemiCondensed", while 94 gives
        /// "Normal".
        /// </summary>
        public static string ToString( double stretch)
        {
            if (stretch <= 0.5*(UltraCondensed + ExtraCondensed))
                return "UltraCondensed";
            if (stretch <= 0.5*(ExtraCondensed + Condensed))
                return "ExtraCondensed";
            if (stretch <= 0.5*(Condensed + SemiCondensed))
                return "Condensed";
            if (stretch <= 0.5*(SemiCondensed + Normal))
                return "SemiCondensed";
            if (stretch <= 0.5*(Normal + SemiExpanded))
                return "Normal";
            if (stretch <= 0.5*(SemiExpanded + Expanded))
                return "SemiExpanded";
            if (stretch <= 0.5*(Expanded + ExtraExpanded))
                return "Expanded";
            if (stretch <= 0.5*(ExtraExpanded + UltraExpanded))
                return "ExtraExpanded";
            return "UltraExpanded";
        }
    
		/// <summary>
		/// An index outside 1 to 9 gives Normal (100).
		/// </summary>
		public static double GetStretchValue( int stretch)
		{
			switch (stretch)
			{
				case 1: return UltraCondensed;
				case 2: return ExtraCondensed;
				case 3: return Condensed;
				case 4: return SemiCondensed;
				case 5: return Normal;
				case 6: return SemiExpanded;
				case 7: return Expanded;
				case 8: return ExtraExpanded;
				case 9: return UltraExpanded;
				default: return Normal;
			}
		}

		/// <summary>
		/// Only exact matches count, so 90 gives 5, the same as Normal.
		/// </summary>
		public static int GetStretchIndex( double stretch)
		{
			if (stretch == UltraCondensed)    return 1;
			if (stretch == ExtraCondensed)   return 2;
			if (stretch == Condensed)    return 3;
			if (stretch == SemiCondensed)   return 4;
			if (stretch == Normal)    return 5;
			if (stretch == SemiExpanded)   return 6;
			if (stretch == Expanded)  return 7;
			if (stretch == ExtraExpanded)   return 8;
			if ((double)stretch == (double) UltraExpanded)  return 9;
			else
				return 5;
		}

        /// <summary>
        /// Up to 112.5 the step is 12.5, so 100 gives 112.5. Past that the distance is doubled: 120
        /// gives 125 + 2*7.5 = 140, 130 gives 150 + 10 = 160, and anything above 150 gives 200. A
        /// negative value gives 62.5.
        /// </summary>
        public static float GetNextWider(float stretch)
        {
            if ((double)stretch < 0.0)
                return FontStretch.ExtraCondensed;

            if ((double)stretch <= (double)FontStretch.SemiExpanded)
                return stretch + 12.5f;


            if ((double)stretch <= (double)FontStretch.Expanded)
                return FontStretch.Expanded + 2f * (stretch - FontStretch.SemiExpanded);


            if ((double)stretch <= (double)FontStretch.ExtraExpanded)
                return FontStretch.ExtraExpanded + 2f * (stretch - FontStretch.Expanded);


            return FontStretch.UltraExpanded;
        }

        /// <summary>
        /// This mirrors GetNextWider. Up to 62.5 it gives 50. Up to 125 it subtracts 12.5. Higher
        /// values halve the distance: 150 gives 125, 200 gives 150, and anything above 200 gives
        /// 150.
        /// </summary>
        public static float GetNextNarrower(float stretch)
        {
            if ((double)stretch <= (double)FontStretch.ExtraCondensed)
                return FontStretch.UltraCondensed;


            if ((double)stretch <= (double)FontStretch.Expanded)
                return stretch - 12.5f;


            if ((double)stretch <= (double)FontStretch.ExtraExpanded)
                return FontStretch.SemiExpanded + (stretch - FontStretch.Expanded) / 2f;


            if ((double)stretch <= (double)FontStretch.UltraExpanded)
                return FontStretch.Expanded + (stretch - FontStretch.ExtraExpanded) / 2f;


            return FontStretch.ExtraExpanded;
        }
	}

	internal sealed class FontWeight
	{
		#region fields

		public const int Light = 200;
		public const int Normal = 400;
		public const int Bold = 700;

		public const int MinValue = 100;
		public const int MaxValue = 900;
		#endregion

		#region operations
		
		/// <summary>
		/// Spaces are removed and the text is lowercased, so "Demi Bold" gives 600. Integer text is
		/// returned unclamped, except that "-1" falls through to the keywords and gives 400.
		/// Unknown words give 400.
		/// </summary>
		public static int Parse(string value)
		{
			string normalized = value.Replace( " ", "" ).ToLower();
			
			int weight = Utils.ParseIntOrDefault( normalized, -1 );
			if (weight != -1)
				return weight;
			switch (normalized)
			{
				case "lighter": return MinValue;
				case "light": return Light;
				case "medium": return 500;
				case "demibold": return 600;
				case "bold": return Bold;
				case "heavy": return 800;
				case "bolder":
				case "black": return MaxValue;
				default : return Normal;
			}
		}

		/// <summary>
		/// For example, 700 gives 900 and 800 is also capped at 900.
		/// </summary>
		public static int GetBolder(int value)
		{
			return System.Math.Min(value + 300, MaxValue);
		}

		/// <summary>
		/// For example, 300 gives 100 after hitting the floor.
		/// </summary>
		public static int GetLighter(int value)
		{
			return System.Math.Max(value - 300, MinValue);
		}
		#endregion
	}
}
