/*
 * Describes one numbering level: its start value, number format, level text, alignment, suffix,
 * restart level and two styles. Once Start and Format are set, CreateFormatter builds the number
 * generator from them. The Alignment property maps the stored LevelAlignment to a tab-stop kind.
 */
using System;
using Dalronia.Publisher.Number;
using NumberGenerator = Dalronia.Publisher.PageNumber.NumberStyle;
using DecimalGenerator = Dalronia.Publisher.PageNumber.DecimalStyle;
using RomanGenerator = Dalronia.Publisher.PageNumber.RomanStyle;
using LetterGenerator = Dalronia.Publisher.PageNumber.RepeatedLetterStyle;

namespace Dalronia.Numbering
{
    using SuffixKind = Dalronia.Document.Styling.TabKind;
    class NumberingLevel
    {
        public string Label { get; set; }

        public NumberingLevel()
        {
            // Both styles are created here so readers can fill them in place; Format starts as
            // Decimal, so a level with no format element stays Decimal.
            Style = new Style();
            Style.Type = ContentScope.Paragraph;
            RunStyle = new Style();
            RunStyle.Type = ContentScope.Run;
            Style.Type = ContentScope.Numbering;
            Format = NumberFormat.Decimal;
        }

        public NumberGenerator Formatter { get; set; }
        public Style RunStyle { get; set; }
        public int Start { get; set; }
        public NumberFormat Format { get; set; }
        public string LevelText { get; set; }

        public TabStopKind Alignment
        {
            get
            {
                // Center, Left and Right map one to one; any other LevelAlignment value gives a
                // left tab stop.
                switch (LevelAlignment)
                {
                    case Alignment2.Center:
                        return TabStopKind.Center;
                    case Alignment2.Left:
                        return TabStopKind.Left;
                    case Alignment2.Right:
                        return TabStopKind.Right;
                    default:
                        return TabStopKind.Left;
                }
            }
        }

        public Alignment2 LevelAlignment { get; set; }

        public Style Style { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The picture bullet of the level (an id of the reader's PictureBullets); -1 for none.
        /// </summary>
        public int BulletId { get; set; } = -1;

        /// <summary>
        /// Call this only after Start and Format are final, since it copies them into a new
        /// generator; changing either later leaves Formatter stale until this runs again.
        /// </summary>
        public void CreateFormatter()
        {
            switch (Format)
            {
                case NumberFormat.Decimal:
                    // Each generator gets Start - 1. For example, Start 3 with LowerLetter gives a
                    // LetterGenerator seeded with 2 over the a–z alphabet.
                    Formatter = new DecimalGenerator(Start - 1, "", "");
                    break;
                case NumberFormat.UpperRoman:
                    Formatter = new RomanGenerator(Start - 1, "", "", true);
                    break;
                case NumberFormat.NumberFormatDefault:
                    // NumberFormatDefault uses the same Roman generator as UpperRoman and differs
                    // only in the last argument, false here and true there.
                    Formatter = new RomanGenerator(Start - 1, "", "", false);
                    break;
                case NumberFormat.LowerLetter:
                    Formatter = new LetterGenerator(Start - 1, "", "", "abcdefghijklmnopqrstuvwxyz");
                    break;
                case NumberFormat.UpperLetter:
                    Formatter = new LetterGenerator(Start - 1, "", "", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
                    break;
                case NumberFormat.DecimalZero:
                    Formatter = new DecimalGenerator(Start - 1, string.Empty, string.Empty, 0, string.Empty, 2);
                    break;
                case NumberFormat.OrdinalText:
                    Formatter = new OrdinalTextGenerator(Start - 1, "", "");
                    break;
                case NumberFormat.None:
                case NumberFormat.CardinalText:
                case NumberFormat.Bullet:
                default:
                    // None, CardinalText, Bullet and any unlisted format set Formatter to null.
                    Formatter = null;
                    break;
            }
        }

        /// <summary>
        /// Defaults to Tab when the reader finds no suffix element.
        /// </summary>
        SuffixKind suffix = SuffixKind.Tab;
        public SuffixKind Suffix
        {
            get
            {
                return suffix;
            }
            set
            {
                suffix = value;
            }
        }

        /// <summary>
        /// Defaults to -1 when the reader finds no restart element.
        /// </summary>
        int restartLevel = -1;
        public int RestartLevel
        {
            get
            {
                return restartLevel;
            }
            set
            {
                restartLevel = value;
            }
        }
    }
}
