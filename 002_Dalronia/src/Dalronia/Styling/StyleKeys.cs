/*
 * Holds static typed Key instances, each created with its default value, under which
 * StyleConverter stores parsed text settings in a Style.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Numbering;

namespace Dalronia.Styling
{
    /// <summary>
    /// Класс содержит параметры, связанные с настройкой текста
    /// </summary>
    internal class StyleKeys
    {
        /// <summary>
        /// StyleConverter stores both scales divided by 100000, so 100000 reads as 1, which matches
        /// PrimaryScale's default.
        /// </summary>
        public static Key<double> SecondaryScale = new Key<double>(0);

        public static Key<double> PrimaryScale = new Key<double>(1);

        public static Key<string> TextCaps = new Key<string>();

        public static Key<ColorValue> ShadingColor = new Key<ColorValue>((ColorValue)null);
        public static Key<bool> AllCaps = new Key<bool>(false);

        public static Key<string> FontFamily = new Key<string>("");

        public static Key<bool> SmallCaps = new Key<bool>(false);
        public static Key<bool> Hidden = new Key<bool>(false);
        public static Key<double> LetterSpacing = new Key<double>(Double.NaN);
        public static Key<double> BaselinePercent = new Key<double>(Double.NaN);
        public static Key<bool> Subscript = new Key<bool>(false);
        /// <summary>
        /// Created without a default argument; ApplyLineFormat stores a complete LineFormat under
        /// this key every time it runs.
        /// </summary>
        public static Key<LineFormat> LineFormatKey = new Key<LineFormat>();

        public static Key<bool> Highlighted = new Key<bool>(false);
    }
}
