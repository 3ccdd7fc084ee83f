/*
 * Holds an integer level and a string as a plain mutable pair, with no validation.
 */
namespace Dalronia.Spreadsheet.Layout.Formatting
{
    class OutlineEntry
    {
        private int level;

        private string text;


        /// <summary>
        /// Stores any int as given, including zero or negatives.
        /// </summary>
        public int Level {
            get { return level; }
            set { level = value; }
        }


        public string Text {
            get { return text; }
            set { text = value; }
        }
    }
}
