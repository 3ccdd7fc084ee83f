using Dalronia.Formatting;

namespace Dalronia.Numbering
{
	/// <summary>
	/// The layout side of a border line: its line style and its conversion to a resolved
	/// layout border (width in points).
	/// </summary>
	internal partial class BorderLine
	{
		/// <summary>
		/// The layout style of the line type code (the codes the section formatter reads for
		/// page borders); no type is no line, an unknown code a single line.
		/// </summary>
		public BorderStyle Style
		{
			get
			{
				if (ReferenceEquals(Type, null))
				{
					return BorderStyle.None;
				}
				switch (Type.Type)
				{
					case 51: return BorderStyle.WideDashed;
					case 52: return BorderStyle.DashSmallGap;
					case 57: return BorderStyle.DotDash;
					case 58: return BorderStyle.DotDotDash;
					case 59: return BorderStyle.Dotted;
					case 60: return BorderStyle.ParallelDouble;
					case 139: return BorderStyle.Single;
					case 153: return BorderStyle.ThickThinLargeGap;
					case 154: return BorderStyle.ThickThinMediumGap;
					case 155: return BorderStyle.ThickThinSmallGap;
					case 156: return BorderStyle.ThinThickLargeGap;
					case 157: return BorderStyle.ThinThickMediumGap;
					case 158: return BorderStyle.ThinThickSmallGap;
					case 159: return BorderStyle.ThinThickThinLargeGap;
					case 160: return BorderStyle.ThinThickThinMediumGap;
					case 161: return BorderStyle.ThinThickThinSmallGap;
					case 162: return BorderStyle.ThreeDEmboss;
					case 163: return BorderStyle.ThreeDEngrave;
					case 175: return BorderStyle.Triple;
					case 107: return BorderStyle.Empty;
					case 106: return BorderStyle.Nil;
					case 6: return BorderStyle.BasicBlackDashes;
					case 7: return BorderStyle.BasicBlackDots;
					case 8: return BorderStyle.BasicBlackSquares;
					case 9: return BorderStyle.BasicThinLines;
					case 109: return BorderStyle.Outset;
					default: return BorderStyle.Single;
				}
			}
		}

		/// <summary>
		/// No line converts to no border: the table layout casts whatever a style key holds.
		/// </summary>
		public static explicit operator Border(BorderLine line)
		{
			if (ReferenceEquals(line, null))
			{
				return null;
			}
			return new Border(line.Width / 8d, line.Color, line.Style, false);
		}
	}
}
