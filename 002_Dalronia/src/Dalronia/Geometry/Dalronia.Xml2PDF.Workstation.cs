namespace Dalronia.Geometry
{
    /// <summary>
    /// Implementation of the <see cref="System.Xml.IXmlLineInfo"/> for testing purposes.
    /// </summary>
    internal class NullXmlLineInfo : System.Xml.IXmlLineInfo
    {
        /// <summary>
        /// Test variable for the <see cref="LineNumber"/>.
        /// </summary>
        private int lineNumber;

        /// <summary>
        /// Test variable for the <see cref="LinePosition"/>.
        /// </summary>
        private int linePosition;

        /// <summary>
        /// Gets a value indicating whether the class can return line information.
        /// </summary>
        /// <returns><c>true</c> if <see cref="LineNumber"/>
        /// and <see cref="LinePosition"/> can be provided; otherwise, <c>false</c>.</returns>
        public bool HasLineInfo()
        {
            // Always reports no line information, even though both properties still yield counting
            // values when read.
            return false;
        }

        /// <summary>
        /// Gets a value indicating the line number.
        /// </summary>
        /// <returns>The line number or 0 if the <see cref="T:System.Xml.IXmlLineInfo"/> 
        /// does not provide line information.</returns>
        public int LineNumber
        {
            get
            {
                // Every read starts a new line and resets the column. Reading LineNumber three
                // times yields 1, 2, 3, and a LinePosition read after that yields 1.
                lineNumber++;
                linePosition = 0;
                return lineNumber;
            }
        }

        /// <summary>
        /// Gets a value indicating the line position.
        /// </summary>
        /// <returns>The line position or 0 if the <see cref="T:System.Xml.IXmlLineInfo"/> 
        /// does not provide line information.</returns>
        public int LinePosition
        {
            get
            {
                // Each read advances the column on the current line. Two reads after a LineNumber
                // read give 1, then 2.
                linePosition++;
                return linePosition;
            }
        }
    }
}
