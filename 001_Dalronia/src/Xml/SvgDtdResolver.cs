/*
 * Resolves every external entity, including all DTD references, to a fresh empty MemoryStream.
 * Parsing therefore never loads anything from disk or the network, and the reader never sees
 * declarations from external DTDs. SvgReader installs this resolver on its XmlTextReader.
 */
namespace Dalronia.XML {
    using System;
    using System.Net;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// This resolver returns a new MemoryStream object for the commonly
    /// used DTDs (SVG, XHTML, ...) and for all other external resources,
    /// so nothing is read from files or the network.
    /// </summary>
    internal class SvgDtdResolver: XmlResolver {
        #region Variables

        /// <summary>
        /// Credentials are ignored by this resolver.
        /// </summary>
        public override ICredentials Credentials {
            // Values assigned here are discarded and there is no getter, since no request is ever
            // made that could use them.
            set {}
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns an empty MemoryStream object for the commonly used DTDs
        /// and for any other external resource.
        /// </summary>
        /// <param name="absoluteUri">Absolute URI.</param>
        /// <param name="role">Ignored.</param>
        /// <param name="type">Ignored.</param>
        /// <returns>Empty MemoryStream object.</returns>
        public override object GetEntity(Uri absoluteUri, string role, Type type) {
            // ToString gives the URI text compared below; a null absoluteUri throws here.
            string uri = absoluteUri.ToString();
            switch(uri) {
            case "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-tiny.dtd":
            case "http://www.w3.org/TR/SVG/DTD/svg10.dtd":
            case "http://www.w3.org/Graphics/SVG/SVG-19990812.dtd":
                return new MemoryStream();
            }

            // Public identifiers are checked by suffix, so whatever precedes them in the URI text
            // does not affect the match.
            if(uri.EndsWith("-/W3C/DTD SVG 1.1 Tiny/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 1.1 Basic/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 1.1/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 20010904/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 20000303 Stylable/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 1.0/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 20001102/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG December 1999/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 20020502/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG 20000802/EN") ||
                    uri.EndsWith("-/W3C/DTD SVG August 1999/EN") ||
                    uri.EndsWith("-/W3C/DTD XHTML 1.0 Strict/EN"))
                return new MemoryStream();

            // Every path returns a new, unshared stream, so each caller can read and dispose its
            // own.
            return new MemoryStream();
        }

        #endregion
    }
}
