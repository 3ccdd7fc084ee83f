/*
 * Builds an XmlResolver whose GetEntity first checks a static table of URI strings. An entry
 * holding a Uri sends the fetch to that target, and any other entry passes the request through
 * unchanged. With no entry, the listed SVG, HTML and XHTML DTD addresses and public-identifier
 * endings get an empty stream. Everything else goes to the inner resolver, which also resolves
 * URIs and receives credentials. The table is shared by every instance, so registrations should be
 * made before parsing starts.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace Dalronia.Core
{
	/// <summary>
	///		Resolves well-known SVG, HTML and XHTML DTDs to empty content and
	///		passes all other requests to an inner resolver.
	/// </summary>
	internal class DtdBlockingResolver : XmlResolver
	{
        /// <summary>
        /// Keys are URI strings, and values are either true (pass through) or a Uri target; access
        /// is guarded by locking on the table itself.
        /// </summary>
        private static readonly Hashtable allowedUris = new Hashtable();

		private readonly XmlResolver innerResolver;

		/// <summary>
		/// The default inner resolver is an XmlUrlResolver.
		/// </summary>
		public DtdBlockingResolver()
		{
			innerResolver = new XmlUrlResolver();
		}

		/// <summary>
		/// The given resolver is stored as passed, with no null check here.
		/// </summary>
		public DtdBlockingResolver(XmlResolver resolver)
		{
			innerResolver = resolver;
		}

        /// <summary>
        /// Replaces any target registered earlier for the same string.
        /// </summary>
        public static void AllowUri(String uri)
        {
            lock (allowedUris)
                allowedUris[uri] = (Boolean)true;
        }

        public static void DisallowUri(String uri)
        {
            lock (allowedUris)
                allowedUris.Remove(uri);
        }

        /// <summary>
        /// Later requests for uri fetch actualUri instead, for example a local copy of a DTD.
        /// </summary>
        public static void AllowUriWithTarget(String uri, Uri actualUri)
        {
            lock (allowedUris)
                allowedUris[uri] = actualUri;
        }

		#region Resolver
		public override Object GetEntity(Uri absoluteUri, String role, Type type)
		{
            Object allowed;
            // The normalized AbsoluteUri is tried before OriginalString, so a key registered in
            // either form matches.
            lock (allowedUris)
                allowed = allowedUris[absoluteUri.AbsoluteUri] ?? allowedUris[absoluteUri.OriginalString];
            // This check must come before the general non-null check, because a Uri value is also
            // non-null.
            if (allowed is Uri)
                return innerResolver.GetEntity((Uri)allowed, role, type);
            if (allowed != null)
                return innerResolver.GetEntity(absoluteUri, role, type);
            // Full addresses must compare equal as whole strings, while public identifiers match
            // by their ending only.
            if (absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/SVG/DTD/svg10.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/2001/REC-SVG-20010904/DTD/svg10.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-tiny.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/Graphics/SVG/1.0/DTD/svg10.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-basic.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/2000/03/WD-SVG-20000303/DTD/svg-20000303-stylable.dtd") == 0
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1 Tiny/EN")
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1/EN")
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.1 Basic/EN")
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 1.0/EN")
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD SVG 20000303 Stylable/EN")
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/html4/loose.dtd") == 0
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD HTML 4.01 Transitional/EN")
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd") == 0
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/MarkUp/DTD/xhtml-print10.dtd") == 0
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD XHTML 1.0 Strict/EN")
                    || absoluteUri.AbsoluteUri.EndsWith("-/W3C/DTD XHTML-Print 1.0/EN")
                    || absoluteUri.AbsoluteUri.CompareTo("http://www.w3.org/2002/04/xhtml-math-svg/xhtml-math-svg.dtd") == 0)
            {
                // A fresh empty stream is returned each call, so the DTD adds no declarations and
                // nothing is fetched.
                return new MemoryStream();
            }
            else
            {
                return innerResolver.GetEntity(absoluteUri, role, type);
            }
		}

		/// <summary>
		/// The table is not consulted here; only GetEntity uses it.
		/// </summary>
		public override Uri ResolveUri(Uri baseUri, String relativeUri)
		{
			return innerResolver.ResolveUri(baseUri, relativeUri);
		}

		public override ICredentials Credentials
		{
			// Set-only, and forwarded so the inner resolver uses these credentials for its own
			// fetches.
			set { innerResolver.Credentials = value; }
		}

		#endregion

	}
}
