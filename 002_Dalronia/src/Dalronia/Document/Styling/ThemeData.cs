using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using TextRun = Dalronia.Numbering.TextRun;

namespace Dalronia.Document.Styling
{
    /// <summary>
    /// Defines theme fonts and contains theme colors.
    /// </summary>
    public class ThemeData
    {
        /// <summary>
        /// Major (heading) font.
        /// </summary>
        public TextRun MajorFont;

        /// <summary>
        /// Minor (body) font.
        /// </summary>
        public TextRun MinorFont;

        /// <summary>
        /// Color table.
        /// </summary>
        public Dictionary<string, ColorValue> ColorsByName = new Dictionary<string, ColorValue>();
    }
}
