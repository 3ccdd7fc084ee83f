/*
 * Resolves external resources like XmlUrlResolver, with two changes. Relative references are
 * always resolved against the BaseURI property. Well-known SVG, HTML and XHTML DTDs, whether named
 * by system URL or by public identifier, resolve to an empty MemoryStream without any fetch. Any
 * other resource is fetched by the base class, and a failure to fetch it also yields an empty
 * stream, so a document that refers to a missing file still parses. BaseURI can be set in the
 * constructor or changed later, and it applies to every ResolveUri call that follows.
 */
namespace Dalronia.Xml {
    using System;
    using System.IO;
    using System.Xml;
    using Microsoft.Win32;
	

    /// <summary>
    /// XmlUrlResolver that overrides GetEntity as well as the relative url resolution.
    /// </summary>
    internal class SvgXmlResolver : XmlUrlResolver {
        #region Variables

        /// <summary>
        /// This is null when the resolver is created with the default constructor, until BaseURI is
        /// set.
        /// </summary>
        private Uri m_BaseUri;

        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SvgXmlResolver() {
        }

        /// <summary>
        /// Initializes new instance of the <see cref="SvgXmlResolver"/>
        /// class with specified base URI.
        /// </summary>
        /// <param name="baseUri">Base URI for all the relative URIs.</param>
        public SvgXmlResolver(Uri baseUri) {
            this.m_BaseUri = baseUri;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Maps a URI to an object containing the actual resource.
        /// </summary>
        /// <param name="absoluteUri">The URI returned from ResolveUri.</param>
        /// <param name="role">An additional qualifier for the resource,
        /// such as a namespace.</param>
        /// <param name="type">The type of object to return.
        /// The current version only returns System.IO.Stream objects.</param>
        /// <returns>A System.IO.Stream object or a new MemoryStream if not
        /// supported or not available.</returns>
        public override object GetEntity(Uri absoluteUri,
                string role, Type type) {
            // AbsoluteUri is the full escaped form of the URI, so the cases below are exact
            // matches on that text.
            switch(absoluteUri.AbsoluteUri) {
            case "http://www.w3.org/TR/SVG/DTD/svg10.dtd":
            case "http://www.w3.org/TR/2001/REC-SVG-20010904/DTD/svg10.dtd":
            case "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-tiny.dtd":
            case "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd":
            case "http://www.w3.org/Graphics/SVG/1.0/DTD/svg10.dtd":
            case "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-basic.dtd":
            case "http://www.w3.org/TR/2000/03/WD-SVG-20000303/DTD/svg-20000303-stylable.dtd":
            case "http://www.w3.org/TR/html4/loose.dtd":
            case "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd":
            case "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd":
            case "http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd":
            case "http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd":
            case "http://www.w3.org/MarkUp/DTD/xhtml-print10.dtd":
            case "http://www.w3.org/2002/04/xhtml-math-svg/xhtml-math-svg.dtd":
                return new MemoryStream();
            }

            // These endings catch the public identifiers of the same DTD families, whatever
            // precedes them in the URI.
            if(absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1 Tiny/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 20010904/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1 Basic/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.0/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 20000303 Stylable/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD HTML 4.01 Transitional/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD XHTML 1.0 Strict/EN") ||
                    absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD XHTML-Print 1.0/EN"))
                return new MemoryStream();

            // Anything not listed is fetched by XmlUrlResolver. The catch takes every exception,
            // including missing files and network errors, and returns an empty stream instead, so
            // the caller cannot tell a failed fetch from an empty resource.
            try {
                return base.GetEntity(absoluteUri, role, type);
            } catch {
                return new MemoryStream();
            }
        }

        /// <summary>
        /// BaseURI property
        /// </summary>
        public Uri BaseURI {
            get { return m_BaseUri; }
            set { m_BaseUri = value; }
        }


        /// <summary>
        /// Overide of ResolveUri
        /// </summary>
        /// <param name="baseUri">Base URI.</param>
        /// <param name="relativeUri">Relative URI.</param>
        /// <returns>The URI resolved against the BaseURI property.
        /// </returns>
        /// <remarks>
        /// The supplied base URI is ignored; the BaseURI property is used instead.
        /// </remarks>
        public override Uri ResolveUri(Uri baseUri, string relativeUri) {
            // The baseUri passed in by the reader is never used. With BaseURI set to a document at
            // .../img/a.svg, the reference b.svg resolves to .../img/b.svg.
            return base.ResolveUri(this.BaseURI, relativeUri);
        }

        #endregion
    }
}
