/*
 * Holds paragraph options with no validation or behaviour. Wrap, Hyphenate, Justify, KeepTogether
 * and KeepWithNext start true, Hidden and Bidi start false, and Alignment starts at its type's
 * default value.
 */
namespace Dalronia.Styling
{
    using Alignment = Dalronia.Spreadsheet.Layout.Formatting.Alignment;
    class ParagraphSettings
    {
        private Alignment alignment;
        private bool wrap = true;
        private bool hyphenate = true;
        private bool justify = true;
        private bool keepTogether = true;
        private bool keepWithNext = true;
        /// <summary>
        /// All five integer options start at -1, which differs from an explicit zero; the setters
        /// accept any value, including other negatives.
        /// </summary>
        private int minLines = -1;
        private int maxLines = -1;
        private int columns = -1;
        private int number = -1;
        private int level = -1;
        private bool hidden;
        private bool bidi;

        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        public bool Wrap
        {
            get { return wrap; }
            set { wrap = value; }
        }

        public bool Hyphenate
        {
            get { return hyphenate; }
            set { hyphenate = value; }
        }

        public bool Justify
        {
            get { return justify; }
            set { justify = value; }
        }

        public bool KeepTogether
        {
            get { return keepTogether; }
            set { keepTogether = value; }
        }

        public bool KeepWithNext
        {
            get { return keepWithNext; }
            set { keepWithNext = value; }
        }

        public int MinLines
        {
            get { return minLines; }
            set { minLines = value; }
        }

        public int MaxLines
        {
            get { return maxLines; }
            set { maxLines = value; }
        }

        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        public bool Bidi
        {
            get { return bidi; }
            set { bidi = value; }
        }
    }
}
