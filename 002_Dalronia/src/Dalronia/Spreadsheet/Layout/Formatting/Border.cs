/*
 * Holds the left, right, top, bottom, diagonal, horizontal and vertical border formats of a
 * spreadsheet cell format. Every entry starts null, since the constructor sets nothing, and each
 * property stores whatever it is given.
 */
namespace Dalronia.Spreadsheet.Layout.Formatting
{
    using Dalronia.Styling;

    internal class Border
    {
        public Border()
        {
        }
        /// <summary>
        /// A null entry means no format has been assigned, so readers must check for null before
        /// use.
        /// </summary>
        private BorderFormat left;

        private BorderFormat right;

        private BorderFormat top;

        private BorderFormat bottom;

        private BorderFormat diagonal;

        private BorderFormat horizontal;

        private BorderFormat vertical;

        public BorderFormat Left
        {
            get
            {
                return left;
            }

            set
            {
                left = value;
            }
        }

        public BorderFormat Right
        {
            get
            {
                return right;
            }

            set
            {
                right = value;
            }
        }

        public BorderFormat Top
        {
            get
            {
                return top;
            }

            set
            {
                top = value;
            }
        }

        public BorderFormat Bottom
        {
            get
            {
                return bottom;
            }

            set
            {
                bottom = value;
            }
        }

        public BorderFormat Diagonal
        {
            get
            {
                return diagonal;
            }

            set
            {
                diagonal = value;
            }
        }

        /// <summary>
        /// Horizontal and Vertical are stored apart from Top, Bottom, Left and Right; setting one
        /// does not change the others.
        /// </summary>
        public BorderFormat Horizontal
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

        public BorderFormat Vertical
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
    }
}
