/*
 * Records a line and column within an XML document as two public integer fields, where -1 means
 * the position is not known. The Create methods copy the current position from an XmlTextReader,
 * unwrapping an XmlValidatingReader to reach the text reader underneath. They return the shared
 * Unknown value whenever no line information can be obtained.
 */
namespace Dalronia.Xml {
    using System.Xml;

    /// <summary>
    /// Line number and position within an XML document.
    /// </summary>
    internal struct LineInfo {
        /// <summary>
        /// Unknown position.
        /// </summary>
        private static readonly LineInfo unknown = new LineInfo(-1, -1);
        /// <summary>
        /// <see cref="Dalronia.Xml.LineInfo"/> constructor.
        /// </summary>
        /// <param name="line">Line number.</param>
        /// <param name="pos">Line position.</param>
        public LineInfo(int line, int pos) {
            this.LineNumber = line;
            this.LinePosition = pos;
        }

        /// <summary>
        /// Creates new instance of the <see cref="Dalronia.Xml.LineInfo"/>
        /// structure from the supplied <see cref="System.Xml.XmlTextReader"/>
        /// instance.
        /// </summary>
        /// <param name="tr">The instance of <see cref="System.Xml.XmlTextReader"/>
        /// to take the position from.</param>
        /// <returns>The newly created instance of <see cref="Dalronia.Xml.LineInfo"/>
        /// structure.</returns>
        public static LineInfo Create(XmlTextReader tr) {
            // A null reader gives Unknown instead of throwing.
            if(tr != null) {
                return new LineInfo(tr.LineNumber, tr.LinePosition);
            }

            return Unknown;
        }

        /// <summary>
        /// Creates new instance of the <see cref="Dalronia.Xml.LineInfo"/>
        /// structure from the supplied <see cref="System.Xml.XmlReader"/> instance.
        /// </summary>
        /// <param name="tr">The instance of <see cref="System.Xml.XmlReader"/> to
        /// take the position from.</param>
        /// <returns>The newly created instance of <see cref="Dalronia.Xml.LineInfo"/>
        /// structure.</returns>
        public static LineInfo Create(XmlReader tr) {
            XmlTextReader xtr = tr as XmlTextReader;
            if(xtr != null) {
                return new LineInfo(xtr.LineNumber, xtr.LinePosition);
            }
            // A validating reader's wrapped Reader is passed back through this overload, so nested
            // wrappers are peeled one level per call until a text reader or another reader type is
            // reached. Null and any other reader type fall through to Unknown.
            XmlValidatingReader xvr = tr as XmlValidatingReader;
            if(xvr != null) {
                return Create(xvr.Reader);
            }

            return Unknown;
        }

        /// <summary>
        /// Gets unknown <see cref="Dalronia.Xml.LineInfo"/> instance.
        /// </summary>
        public static LineInfo Unknown {
            get { return unknown; }
        }

        /// <summary>
        /// Checks whether the position is unknown.
        /// </summary>
        /// <param name="xe">Position to check.</param>
        /// <returns>True if unknown, otherwise false.</returns>
        public static bool IsUnknown(LineInfo xe) {
            // Either field at -1 counts as unknown, so a position with only one of them set is
            // still treated as not known.
            return xe.LineNumber == -1 || xe.LinePosition == -1;
        }

        /// <summary>
        /// Line number.
        /// </summary>
        public int LineNumber;
        /// <summary>
        /// Line position.
        /// </summary>
        public int LinePosition;
    };
}
