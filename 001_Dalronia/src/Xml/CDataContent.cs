/*
 * Keeps the text of one XML node as a plain string, either read from an XmlReader positioned on
 * that node or passed in directly, and exposes it through the CDATA property for reading,
 * replacing and debug printing.
 */
namespace Dalronia.Xml {
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Holds the character data read from an XML node without
    /// requiring a DOM tree.
    /// </summary>
    internal class CDataContent {
        #region Variables

        /// <summary>
        /// The character data of this XML node.
        /// </summary>
        protected string cdata;

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor that reads the character data from the supplied XmlReader node.
        /// </summary>
        /// <param name="xtr">The XmlReader to build from.</param>
        public CDataContent(XmlReader xtr) {
            // Initialize runs first so the field holds an empty string before ReadValue replaces
            // it; the reader is advanced past the text it consumes.
            Initialize();
            ReadValue(xtr);
        }

        /// <summary>
        /// Constructor with the character data.
        /// </summary>
        /// <param name="name">The character data.</param>
        public CDataContent(string name) {
            Initialize();
            // No null check: a null argument is stored as is, and ToString then prints the label
            // with nothing after it.
            this.cdata = name;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Reads the character data from the supplied XML reader object.
        /// </summary>
        /// <param name="xtr">The XmlReader to read from.</param>
        protected void ReadValue(XmlReader xtr) {
            // ReadString joins the text, CDATA and whitespace content at the current position and
            // stops at the next markup, so an element with no text gives an empty string.
            this.cdata = xtr.ReadString();
        }

        /// <summary>
        /// Initializes the character data to an empty string.
        /// </summary>
        protected void Initialize() {
            this.cdata = "";
        }

        /// <summary>
        /// CDATA property.
        /// </summary>
        public string CDATA { get { return this.cdata; } set { this.cdata = value; } }

        /// <summary>
        /// ToString method for debugging.
        /// </summary>
        /// <returns>The string text of the debug information.</returns>
        public override string ToString() {
            string ret = "";
            ret += "\nCDATA: ";
            ret += CDATA;
            return ret;
        }
        #endregion // Methods
    }
}
