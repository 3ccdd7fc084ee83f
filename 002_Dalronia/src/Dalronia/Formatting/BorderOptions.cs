/*
 * Holds per-side border settings (enabled flag, style, colour, width) for the top, left and bottom
 * sides, and two checks over them.
 */
using Dalronia.Xml.MathMl;
using Dalronia.Drawing.Colors;

namespace Dalronia.Formatting
{
    public class BorderOptions
    {
        public bool TopEnabled = false;
        public BorderStyle TopStyle;
        public Dalronia.Drawing.Colors.ColorValue TopColor;
        public double TopWidth = 0;
        public bool LeftEnabled = false;
        public Dalronia.Drawing.Colors.ColorValue LeftColor;
        public BorderStyle LeftStyle;
        public double LeftWidth = 0;
        public Dalronia.Drawing.Colors.ColorValue BottomColor;
        public BorderStyle BottomStyle;
        public double BottomWidth = 0;
        public bool BottomEnabled = false;
        public bool SuppressBottom = false;

        public bool HasAnyBorder()
        {
            return TopEnabled || LeftEnabled || BottomEnabled;
        }
        public bool ShouldDrawBottom()
        {
            // Example: TopEnabled true with TopJoins at its default true and nothing else enabled
            // gives false. Setting TopJoins false makes it true. A bottom border counts only if
            // SuppressBottom is false.
            return (TopEnabled && !TopJoins) || (LeftEnabled && !LeftJoins) || (BottomEnabled && !SuppressBottom);
        }
        public bool TopJoins = true;
        public bool LeftJoins = true;
    }
}
