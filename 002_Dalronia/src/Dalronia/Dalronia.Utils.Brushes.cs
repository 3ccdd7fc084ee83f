/*
 * Turns tile modes and gradient spread methods into text and back. The names the ToString methods
 * write are the ones the Parse methods read, so the listed modes survive a round trip. Any text a
 * parser does not recognise becomes the default mode.
 */
namespace Dalronia
{
    using Dalronia.Drawing.Colors;

    internal static partial class Utils
    {
        public static string TileModeToString(TileBrushColor.TileMode mode)
        {
            switch (mode)
            {
                case TileBrushColor.TileMode.TileX:
                    return "TileX";
                case TileBrushColor.TileMode.TileXY:
                    return "TileXY";
                case TileBrushColor.TileMode.TileY:
                    return "TileY";
                // Tile itself, and any other value, is written as "Tile". ParseTileMode reads that
                // back as Tile through its fallback.
                default:
                    return "Tile";
            }
        }

        /// <summary>
        /// Matching is case-sensitive, and null or any unknown text becomes Tile.
        /// </summary>
        public static TileBrushColor.TileMode ParseTileMode(string mode)
        {
            // A null string would match no case anyway. The check just skips the switch.
            if (mode != null)
            {
                switch (mode)
                {
                    case "TileX":
                        return TileBrushColor.TileMode.TileX;
                    case "TileY":
                        return TileBrushColor.TileMode.TileY;
                    case "TileXY":
                        return TileBrushColor.TileMode.TileXY;
                }
            }
            return TileBrushColor.TileMode.Tile;
        }

        public static string SpreadMethodToString(ColorGradient.WrapMode2 spread)
        {
            switch (spread)
            {
                case ColorGradient.WrapMode2.Repeat:
                    return "Repeat";
                case ColorGradient.WrapMode2.Mirror:
                    // Mirror is written as "Reflect", and ParseSpreadMethod reads it back the same
                    // way.
                    return "Reflect";
                // Clamp, and any other value, is written as "Pad". ParseSpreadMethod has no case
                // for "Pad" and reaches Clamp through its fallback, so any member besides these
                // three comes back as Clamp.
                default:
                    return "Pad";
            }
        }

        /// <summary>
        /// Null or any unknown text becomes Clamp, which is written out as "Pad".
        /// </summary>
        public static ColorGradient.WrapMode2 ParseSpreadMethod(string spread)
        {
            if (spread != null)
            {
                switch (spread)
                {
                    // Matching is case-sensitive, so "repeat" or "reflect" also falls back to
                    // Clamp.
                    case "Repeat":
                        return ColorGradient.WrapMode2.Repeat;
                    case "Reflect":
                        return ColorGradient.WrapMode2.Mirror;
                }
            }
            return ColorGradient.WrapMode2.Clamp;
        }
    }
}
