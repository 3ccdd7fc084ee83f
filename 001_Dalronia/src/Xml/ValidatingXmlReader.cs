/*
 * Validates through XmlValidatingReader, but takes ReadInnerXml straight from the wrapped
 * XmlTextReader, which the Reader property exposes, instead of from the validating reader's own
 * implementation.
 */
namespace Dalronia.Xml {
    using System.Xml;

    /// <summary>
    /// Validating reader whose ReadInnerXml reads directly from the
    /// underlying reader.
    /// </summary>
    internal class ValidatingXmlReader : XmlValidatingReader {
		#region Constructors
		/// <summary>
		/// The text reader passed in here becomes the Reader used by ReadInnerXml.
		/// </summary>
		public ValidatingXmlReader(XmlTextReader reader) : base(reader) {
		}
		#endregion
		#region Methods

        /// <summary>
        /// ReadInnerXML override.
        /// </summary>
        /// <returns>Returns the inner XML read by the underlying reader.</returns>
        public override string ReadInnerXml() {
            string temp = Reader.ReadInnerXml();
            return temp;
        }

        #endregion
    }
}
