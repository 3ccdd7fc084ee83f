/*
 * Declares typed static keys for custom content properties, each with its own default value.
 */
using Dalronia.Numbering;
using Dalronia.Drawing.Colors;

namespace Dalronia.Publishing.Content.Keys
{
    class CustomKeys
    {
        public static Key<double> Rotation = new Key<double>(0);
        public static Key<double> Scale = new Key<double>(1);
        public static Key<string> Label = new Key<string>();
        public static Key<ColorValue> FillColor = new Key<ColorValue>(null);
        public static Key<bool> IsHidden = new Key<bool>(false);
        public static Key<string> Caption = new Key<string>("");
        public static Key<bool> IsLocked = new Key<bool>(false);
        public static Key<bool> IsPrinted = new Key<bool>(false);
        /// <summary>
        /// NaN compares unequal to every value, including itself, so a check for an unset minimum
        /// must use double.IsNaN rather than ==.
        /// </summary>
        public static Key<double> MinWidth = new Key<double>(double.NaN);
        public static Key<double> MinHeight = new Key<double>(double.NaN);
        public static Key<bool> IsClipped = new Key<bool>(false);
        public static Key<NumberingSpec> Path = new Key<NumberingSpec>();
        public static Key<bool> IsSelected = new Key<bool>(false);
    }
}
