/*
 * Holds the alignment settings of a spreadsheet cell as plain mutable values: horizontal and
 * vertical alignment, indent, margins, wrapping, rotation, shrink-to-fit and last-line
 * justification. The constructor sets Left and Bottom alignment with zero indent, margins and
 * rotation, and no property checks the value it is given.
 */
namespace Dalronia.Spreadsheet.Layout.Formatting
{
    using Dalronia.Styling;
    using TextAlignment = Dalronia.Numbering.Alignment2;
    using Underline2 = Dalronia.Numbering.Underline2;

    internal class Alignment
    {
        // Fields
        private TextAlignment horizontal;

        /// <summary>
        /// Uses the Underline2 alias from Dalronia.Numbering; the constructor sets it to
        /// Underline2.Bottom.
        /// </summary>
        private Underline2 vertical;

        private int indent;

        private int leftMargin;

        private int rightMargin;

        private bool wrapText;

        /// <summary>
        /// Stored as given; any int, including a negative one, is accepted.
        /// </summary>
        private int textRotation;

        private bool shrinkToFit;

        /// <summary>
        /// Not set by the constructor, so it keeps the bool default of false like the other flags.
        /// </summary>
        private bool justifyLastLine;
     

        // Constructors
        public Alignment()
        {
            horizontal = TextAlignment.Left;
            vertical = Underline2.Bottom;
            indent = 0;
            leftMargin = 0;
            rightMargin = 0;
            wrapText = false;
            textRotation = 0;
            shrinkToFit = false;
        }
       

        // Properties
        public bool JustifyLastLine
        {
            get
            {
                return justifyLastLine;
            }

            set
            {
                justifyLastLine = value;
            }
        }

        /// <summary>
        /// Defaults to TextAlignment.Left, which is the Dalronia.Numbering.Alignment2 type aliased
        /// above.
        /// </summary>
        public TextAlignment Horizontal
        {
            get
            {
                return horizontal;
            }

            set
            {
                horizontal = value;
            }
        }

        public Underline2 Vertical
        {
            get
            {
                return vertical;
            }

            set
            {
                vertical = value;
            }
        }

        /// <summary>
        /// Indent, LeftMargin and RightMargin accept any int, with no range check.
        /// </summary>
        public int Indent
        {
            get
            {
                return indent;
            }

            set
            {
                indent = value;
            }
        }

        public int LeftMargin
        {
            get
            {
                return leftMargin;
            }

            set
            {
                leftMargin = value;
            }
        }

        public int RightMargin
        {
            get
            {
                return rightMargin;
            }

            set
            {
                rightMargin = value;
            }
        }

        public bool WrapText
        {
            get
            {
                return wrapText;
            }

            set
            {
                wrapText = value;
            }
        }

        public int TextRotation
        {
            get
            {
                return textRotation;
            }

            set
            {
                textRotation = value;
            }
        }

        public bool ShrinkToFit
        {
            get
            {
                return shrinkToFit;
            }

            set
            {
                shrinkToFit = value;
            }
        }
    }
}
