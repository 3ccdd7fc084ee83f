using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Dalronia.Publisher;
using Dalronia.Xml2PDF;

using Dalronia.Core;

namespace Dalronia.Xml2PDF {
	/// <summary>This class is obsolete. Usage of the <see cref="Dalronia.Publisher">Dalronia.Publisher</see>
	/// namespace classes is recomended.</summary>
	[Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
	public class Xml2PDFConnector {
        /// <summary>
        /// Serialized on the type object, so concurrent callers run the engine start-up and the
        /// warm-up render one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
		public static void Init() {
            // The engine must be initialised with the key before any source or destination is
            // created; the render below depends on it.
            APEngine.Init(Security.KEY);
			// A minimal one-page XSL-FO document whose only purpose is to drive one full render
			// through the engine at start-up.
			string dummyFO = @"<?xml version=""1.0"" ?>
<fo:root xmlns:fo=""http://www.w3.org/1999/XSL/Format"">
<fo:layout-master-set>
<fo:simple-page-master master-name=""main-page-master"">
<fo:region-body region-name=""a""/>
</fo:simple-page-master>
</fo:layout-master-set>
<fo:page-sequence master-reference=""main-page-master"">
<fo:flow flow-name=""a"">
<fo:block>1</fo:block>
</fo:flow>
</fo:page-sequence>
</fo:root>
";
			// Both streams stay in memory and the produced PDF is discarded; only the side effects
			// of running the pipeline matter here.
			System.IO.MemoryStream xmlStreeam = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(dummyFO) );
			System.IO.MemoryStream pdfStream = new System.IO.MemoryStream();
			// An empty base URI is enough because the document references no external resources.
			Fo2PDF(xmlStreeam, pdfStream, "");
		}

		#region Xml2PDF

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.Create(string)">APSource.Create(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xml2PDF(string XML, string PDF) {
			// A null configuration is replaced with defaults by the overload it forwards to.
			return Xml2PDF(XML, PDF, null);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.Create(string)">APSource.Create(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xml2PDF(string XML, string PDF, Xml2PDFConfig CONF) {
			// Every public path substitutes a default configuration for null, so callers may
			// always pass null.
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			// The destination outlives the source: the source is disposed before Save runs, and
			// the destination is disposed after Save whether or not it succeeded.
			using (APDestination dst = APDestination.CreatePDF(PDF, new APConfig(CONF))) {
				using (APSource src = APSource.Create(XML)) {
					// Append results go into the shared log so that a failure here stops Save
					// below.
					log.Add(APEngine.Append(src, dst));	
				}
				// Save is attempted only if appending raised no error, so a failed conversion
				// never writes a partial PDF through this path.
				if (log.Succeed)
					log.Add(dst.Save());
			}

            // The new-style log is flattened into the legacy result type; its error message and
            // warnings are copied as strings.
            return new Xml2PDFLog(log);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string, APSourceFormat)">APSource.Create(object, string, APSourceFormat)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xml2PDF(Stream XML, Stream PDF, string BASEURI) {
			return Xml2PDF(XML, PDF, null, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string, APSourceFormat)">APSource.Create(object, string, APSourceFormat)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xml2PDF(Stream XML, Stream PDF, Xml2PDFConfig CONF, string BASEURI) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			// Unlike the path-based overload, this passes false to CreatePDF for a caller-owned
			// stream.
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// Without an explicit format the source type is left to APSource.Create to
				// determine from the content; BASEURI resolves relative references.
				using (APSource src = APSource.Create(XML, BASEURI)) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}
		#endregion

		#region Fo2PDF

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(string)">APSource.CreateFO(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(string FO, string PDF) {
			// Typed local needed so the call binds to the string-and-config overload rather than
			// an ambiguous null.
			Xml2PDFConfig CONF = null;
			return Fo2PDF(FO, PDF, CONF);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(string)">APSource.CreateFO(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(string XML, string XSLT, string PDF) {
			return Fo2PDF(XML, XSLT, PDF, null);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(string)">APSource.CreateFO(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(string FO, string PDF, Xml2PDFConfig CONF) {
			// An empty XSLT string is passed on to APSource.CreateXSLT, so the string path always
			// calls ApplyXSLT, even when no stylesheet is given.
			return Fo2PDF(FO, "", PDF, CONF);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(string)">APSource.CreateFO(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(string XML, string XSLT, string PDF, Xml2PDFConfig CONF) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, new APConfig(CONF))) {
				// The XSLT source is applied to the FO source before the combined source is
				// appended; APSource.CreateXSLT handles an empty stylesheet string.
				using (APSource src = APSource.CreateFO(XML).ApplyXSLT(APSource.CreateXSLT(XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream FO, Stream PDF, string BASEURI) {
			// Typed null picks the Stream overload that takes a config object.
			Xml2PDFConfig CONF = null;
			return Fo2PDF(FO, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream XML, Stream XSLT , Stream PDF, string BASEURI) {
            return Fo2PDF(XML, XSLT, PDF, null,  BASEURI);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream FO, Stream PDF, Xml2PDFConfig CONF, string BASEURI) {
			// Typed null stylesheet selects the all-Stream overload so ApplyXSLT receives a source
			// built from a null stream.
			Stream XSLT = null;
			return Fo2PDF(FO, XSLT, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream XML, Stream XSLT , Stream PDF , Xml2PDFConfig CONF, string BASEURI) {
			// Forwards to the private overload; the extra bool only makes the signature distinct
			// and is never read.
			return Fo2PDF(XML, XSLT, PDF, CONF, BASEURI, true);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(string)">APSource.Create(string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream XML, string XSLT, Stream PDF, string BASEURI) {
			return Fo2PDF(XML, XSLT, PDF, null, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateFO(object)">APSource.CreateFO(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(string)">APSource.Create(string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Fo2PDF(Stream XML, string XSLT, Stream PDF , Xml2PDFConfig CONF, string BASEURI) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// The stylesheet comes from a path or string, while the FO comes from a stream
				// resolved against BASEURI.
				using (APSource src = APSource.Create(XML, BASEURI, APSourceFormat.FO).ApplyXSLT(APSource.CreateXSLT(XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		/// <summary>
		/// Private twin of the public five-argument overload; the trailing flag exists only to
		/// separate the two signatures.
		/// </summary>
		private static Xml2PDFLog Fo2PDF(Stream XML, Stream XSLT , Stream PDF , Xml2PDFConfig CONF, string BASEURI, bool foo) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// The stylesheet stream is resolved against the same BASEURI as the document, so
				// relative imports in both use one base.
				using (APSource src = APSource.Create(XML, BASEURI, APSourceFormat.FO).ApplyXSLT(APSource.Create(XSLT, BASEURI, APSourceFormat.XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		#endregion

		#region Svg2PDF

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(string)">APSource.CreateSVG(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(string SVG, string PDF) {
			// Typed null keeps overload resolution on the string-path config variant.
			Xml2PDFConfig CONF = null;
			return Svg2PDF(SVG, PDF, CONF);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(string)">APSource.CreateSVG(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(string XML, string XSLT, string PDF) {
			return Svg2PDF(XML, XSLT, PDF, null);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(string)">APSource.CreateSVG(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(string SVG, string PDF, Xml2PDFConfig CONF) {
			// Empty stylesheet string, as for Fo2PDF, so ApplyXSLT still runs with an empty XSLT
			// source.
			return Svg2PDF(SVG, "", PDF, CONF);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(string)">APSource.CreateSVG(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(string XML, string XSLT, string PDF, Xml2PDFConfig CONF) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, new APConfig(CONF))) {
				// The SVG source is transformed by the optional stylesheet before rendering.
				using (APSource src = APSource.CreateSVG(XML).ApplyXSLT(APSource.CreateXSLT(XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(object)">APSource.CreateSVG(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(Stream SVG, Stream PDF, string BASEURI) {
			Xml2PDFConfig CONF = null;
			return Svg2PDF(SVG, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(object)">APSource.CreateSVG(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(Stream XML, Stream XSLT , Stream PDF, string BASEURI) {
			return Svg2PDF(XML, XSLT, PDF, null, BASEURI);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(object)">APSource.CreateSVG(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(Stream SVG, Stream PDF, Xml2PDFConfig CONF, string BASEURI) {
			// Typed null stylesheet stream; the five-argument overload still builds an XSLT source
			// from it.
			Stream XSLT = null;
			return Svg2PDF(SVG, XSLT, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateSVG(object)">APSource.CreateSVG(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Svg2PDF(Stream XML, Stream XSLT , Stream PDF , Xml2PDFConfig CONF, string BASEURI) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// Format is forced to SVG rather than detected, and the stylesheet shares BASEURI.
				using (APSource src = APSource.Create(XML, BASEURI, APSourceFormat.SVG).ApplyXSLT(APSource.Create(XSLT, BASEURI, APSourceFormat.XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}
		#endregion

		#region Xhtml2PDF

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(string)">APSource.CreateXHTML(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(string XHTML, string PDF) {
			// Typed null avoids ambiguity between the string and config overloads.
			Xml2PDFConfig CONF = null;
			return Xhtml2PDF(XHTML, PDF, CONF);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(string)">APSource.CreateXHTML(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(string XML, string XSLT, string PDF) {
			return Xhtml2PDF(XML, XSLT, PDF, null);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(string)">APSource.CreateXHTML(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(string XHTML, string PDF, Xml2PDFConfig CONF) {
			// Empty stylesheet string is passed through rather than skipping the transform.
			return Xhtml2PDF(XHTML, "", PDF, CONF);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(string)">APSource.CreateXHTML(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(string XML, string XSLT, string PDF, Xml2PDFConfig CONF) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, new APConfig(CONF))) {
				// As on the other string paths, the stylesheet is built with
				// APSource.CreateXSLT, which handles an empty stylesheet string.
				using (APSource src = APSource.CreateXHTML(XML).ApplyXSLT(APSource.CreateXSLT(XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(object)">APSource.CreateXHTML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(Stream XHTML, Stream PDF, string BASEURI) {
			// Typed null config selects the Stream overload with a config parameter.
			Xml2PDFConfig CONF = null;
			return Xhtml2PDF(XHTML, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(object)">APSource.CreateXHTML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(Stream XML, Stream XSLT , Stream PDF, string BASEURI) {
			return Xhtml2PDF(XML, XSLT, PDF, null, BASEURI);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(object)">APSource.CreateXHTML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(Stream XHTML, Stream PDF, Xml2PDFConfig CONF, string BASEURI) {
			// Typed null stylesheet stream is forwarded and still wrapped as an XSLT source.
			Stream XSLT = null;
			return Xhtml2PDF(XHTML, XSLT, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateXHTML(object)">APSource.CreateXHTML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog Xhtml2PDF(Stream XML, Stream XSLT , Stream PDF , Xml2PDFConfig CONF, string BASEURI) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// Format is forced to XHTML; both document and stylesheet resolve against BASEURI.
				using (APSource src = APSource.Create(XML, BASEURI, APSourceFormat.XHTML).ApplyXSLT(APSource.Create(XSLT, BASEURI, APSourceFormat.XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}
		#endregion

		#region WordML2PDF

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(string)">APSource.CreateWordML(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(string WordML, string PDF) {
			// Typed null keeps the call on the string-path config overload.
			Xml2PDFConfig CONF = null;
			return WordML2PDF(WordML, PDF, CONF);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(string)">APSource.CreateWordML(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(string XML, string XSLT, string PDF) {
			return WordML2PDF(XML, XSLT, PDF, null);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(string)">APSource.CreateWordML(string)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(string WordML, string PDF, Xml2PDFConfig CONF) {
			// Empty stylesheet string means ApplyXSLT always runs on this path.
			return WordML2PDF(WordML, "", PDF, CONF);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(string)">APSource.CreateWordML(string)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(string, APConfig)">APDestination.CreatePDF(string, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(string XML, string XSLT, string PDF, Xml2PDFConfig CONF) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, new APConfig(CONF))) {
				// WordML input from a path, transformed by the optional stylesheet string.
				using (APSource src = APSource.CreateWordML(XML).ApplyXSLT(APSource.CreateXSLT(XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(object)">APSource.CreateWordML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(Stream WordML, Stream PDF, string BASEURI) {
			// Typed null config for the Stream overload.
			Xml2PDFConfig CONF = null;
			return WordML2PDF(WordML, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(object)">APSource.CreateWordML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(Stream XML, Stream XSLT , Stream PDF, string BASEURI) {
			return WordML2PDF(XML, XSLT, PDF, null, BASEURI);
		}

		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(object)">APSource.CreateWordML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(Stream WordML, Stream PDF, Xml2PDFConfig CONF, string BASEURI) {
			// Typed null stylesheet stream forwarded to the full overload.
			Stream XSLT = null;
			return WordML2PDF(WordML, XSLT, PDF, CONF, BASEURI);
		}
		
		/// <summary>Deprecated. See 
		/// <see cref="Dalronia.Publisher.APSource.CreateWordML(object)">APSource.CreateWordML(object)</see> and
		/// <see cref="Dalronia.Publisher.APSource.ApplyXSLT(APSource)">APSource.ApplyXSLT(APSource)</see> and
		/// <see cref="Dalronia.Publisher.APSource.Create(object, string)">APSource.Create(object, string)</see>  and
		/// <see cref="Dalronia.Publisher.APDestination.CreatePDF(object, APConfig)">APDestination.CreatePDF(object, APConfig)</see>
		/// </summary>
		public static Xml2PDFLog WordML2PDF(Stream XML, Stream XSLT , Stream PDF , Xml2PDFConfig CONF, string BASEURI) {
			if (CONF == null)
				CONF = new Xml2PDFConfig();
			APLog log = new APLog();
			using (APDestination dst = APDestination.CreatePDF(PDF, false, new APConfig(CONF))) {
				// The stream is read as Word 2003 XML; other Word formats are not detected on this
				// path.
				using (APSource src = APSource.Create(XML, BASEURI, APSourceFormat.Word2003Xml).ApplyXSLT(APSource.Create(XSLT, BASEURI, APSourceFormat.XSLT))) {
					log.Add(APEngine.Append(src, dst));	
				}
				if (log.Succeed)
					log.Add(dst.Save());
			}

            return new Xml2PDFLog(log);
		}

		#endregion

	}
}
//eof
