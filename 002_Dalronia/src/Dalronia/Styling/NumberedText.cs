/*
 * Pairs an integer number with a text string; both are plain read-write properties with no checks.
 */
namespace Dalronia.Styling
{
    class NumberedText
    {
        private int number;
        private string text;

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
