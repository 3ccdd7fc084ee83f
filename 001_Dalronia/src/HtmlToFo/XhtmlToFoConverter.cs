namespace Dalronia.HtmlToFo
{
    using System;
    using System.IO;
    using System.Net;
    using Dalronia.Filters.Zip.Streams;
    using GZipDecompressStream = Dalronia.Core.Modes.Zip.GZipDecompressStream;

    /// <summary>
    /// XHTML.NET implementation.
    /// </summary>
    internal class XhtmlToFoConverter
    {
        #region -- XHTML --
        /// <summary>
        /// Translates XHTML document, located at the <i>XHTML</i>, and writes the result to the <i>FO</i>.
        /// </summary>
        /// <param name="XHTML">Source file name .</param>
        /// <param name="FO">The destination file name.</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(string XHTML, string FO, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            Stream XHTM = new FileStream(XHTML, FileMode.Open, FileAccess.Read);
            Stream FOO = new FileStream(FO, FileMode.Create, FileAccess.Write);
            // The file path becomes the base Uri, so relative references in the document resolve
            // against the file.
            Convert(XHTM, ref FOO, new Uri(Path.GetFullPath(XHTML)), config, tracker);


            // Streams are closed only if Convert returns; an exception leaves both files open.
            try
            {
                if (XHTM != null)
                    XHTM.Close();
                if (FOO != null)
                    FOO.Close();
                XHTM = null;
                FOO = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Translates XHTML document, located at the <i>XHTML</i>, and writes the result to the <i>FO</i>.
        /// </summary>
        /// <param name="XHTML">Source Stream.</param>
        /// <param name="FO">The destination Stream.</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(Stream XHTML, ref Stream FO, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            XhtmlConverter trans = new XhtmlConverter(XHTML, ref FO, config, tracker);
            // Runs after the conversion; a converter that produced no body throws here, although
            // output may already have been written to FO.
            CheckLicense(trans);
        }

        /// <summary>
        /// Translates XHTML document, located at the <i>XHTML</i>, and writes the result to the <i>FO</i>.
        /// </summary>
        /// <param name="XHTML">Source Stream.</param>
        /// <param name="FO">The destination Stream.</param>
        /// <param name="baseUri">The Uri to the document.</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(Stream XHTML, ref Stream FO, Uri baseUri, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            XhtmlConverter trans = new XhtmlConverter(XHTML, ref FO, baseUri, config, tracker);
            CheckLicense(trans);
        }

        /// <summary>
        /// Translates XHTML document, located at the <i>XHTML</i>, and writes the result to the <i>FO</i>.
        /// </summary>
        /// <param name="XHTML">Source Stream.</param>
        /// <param name="FO">The destination Stream.</param>
        /// <param name="location">Document's location.</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(Stream XHTML, ref Stream FO, string location, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            XhtmlConverter trans = new XhtmlConverter(XHTML, ref FO, location, config, tracker);
            CheckLicense(trans);
        }

        /// <summary>
        /// Translates XHTML document, located at the <i>XHTML</i>, and return the result.
        /// </summary>
        /// <param name="XHTML">Source Stream.</param>
        /// <param name="baseUri">Document's Uri.</param>
        /// <param name="config">The configuration of the converter.</param>
        /// <returns>The result FO Stream.</returns>
        public Stream Convert(Stream XHTML, Uri baseUri, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            // The result is rewound to the start so the caller can read it at once.
            Stream FO = new MemoryStream();
            Convert(XHTML, ref FO, baseUri, config, tracker);
            FO.Position = 0;
            return FO;
        }

        /// <summary>
        /// Translates XHTML document, located at the XHTML, and return the result.
        /// </summary>
        /// <param name="XHTML">Source location.</param>
        /// <param name="config">The configuration of the converter.</param>
        /// <returns>The result FO Stream.</returns>
        public Stream Convert(string XHTML, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            Stream FO = new MemoryStream();
            Stream XHT = null;

            // A source that names an existing file is read as a file; anything else is treated as
            // a Uri and fetched over the network.
            if (File.Exists(XHTML))
            {
                XHT = new FileStream(XHTML, FileMode.Open, FileAccess.Read);
                Convert(XHT, ref FO, config, tracker);
            }
            else
            {
                // The second argument marks the string as already escaped, so it is used without
                // further escaping.
                Uri uri = new Uri(XHTML, true);

                WebRequest webrequest = System.Net.WebRequest.Create(uri);

                WebResponse webresponse = webrequest.GetResponse();
                XHT = webresponse.GetResponseStream();

                string contentType = webresponse.ContentType;
                int charsetIndex;

                // The charset from the response header overrides config.Charset; for "text/html;
                // charset=UTF8" the result is "utf-8" when the configured charset contains "UTF"
                // and not "utf".
                if (contentType.IndexOf("charset=") != -1)
                {
                    charsetIndex = contentType.IndexOf("charset");
                    if (charsetIndex != -1)
                    {
                        contentType = contentType.Remove(0, charsetIndex);
                    }
                    contentType = contentType.Replace("charset=", "");
                    // These checks look at the configured charset but edit the header value, so
                    // the outcome depends on what config.Charset held before.
                    if (config.Charset.IndexOf("IS") != -1 && config.Charset.IndexOf("ISO") == -1)
                    {
                        contentType = contentType.Replace("IS", "ISO");
                    }
                    if (config.Charset.IndexOf("UTF") != -1 && config.Charset.IndexOf("utf") == -1)
                    {
                        contentType = contentType.Replace("UTF", "utf");
                    }
                    contentType = contentType.Replace("utf8", "utf-8");
                    contentType = contentType.Replace(";", "");
                    // The change is written back into the shared config and stays for later
                    // conversions that use it.
                    config.Charset = contentType;

                }

                string contentEncoding = webresponse.Headers.Get("content-encoding");

                // Compressed responses are unwrapped here before parsing; encodings other than
                // gzip and deflate are passed on as is.
                if (contentEncoding != null)
                {
                    if (contentEncoding == "gzip")
                        XHT = new GZipDecompressStream(XHT);
                    if (contentEncoding == "deflate")
                        XHT = new DeflateDecompressStream(XHT);
                }

                // The original string is passed as the location so relative links resolve against
                // the page address.
                Convert(XHT, ref FO, XHTML, config, tracker);
            }

            // Closing the outer stream also closes a wrapped response stream; exceptions from
            // closing are ignored.
            try
            {
                XHT.Close();
                XHT = null;
            }
            catch
            {
            }
            FO.Position = 0;
            return FO;
        }



        public Stream Convert(string xslt, string source, bool flag, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            // With no XSLT given, this falls back to plain XHTML conversion of the source.
            if (xslt == null || xslt.Length == 0)
                return Convert(source, config, tracker);

            Stream FO = new MemoryStream();
            XhtmlConverter trans = new XhtmlConverter(xslt, source, ref FO, config, tracker);
            CheckLicense(trans);
            FO.Position = 0;
            return FO;
        }

        /// <summary>
        /// Converts XML document with XSLT transformation, located at the <i>XML</i>, and write the result to the XSLT.
        /// It will be useful if you use custom XSLT transformation.
        /// </summary>
        /// <param name="XSLT">XSLT Stream.</param>
        /// <param name="XML">Source Stream.</param>
        /// <param name="FO">The destination Stream.</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(Stream XSLT, Stream XML, ref Stream FO, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            XhtmlConverter trans = new XhtmlConverter(XSLT, XML, ref FO, config, tracker);
            CheckLicense(trans);
        }

        /// <summary>
        /// Converts XML document with XSLT transformation, located at the <i>XML</i>, and write the result to the XSLT.
        /// It will be useful if you use custom XSLT transformation.
        /// </summary>
        /// <param name="XSLT">XSLT Stream.</param>
        /// <param name="XML">Source Stream.</param>
        /// <param name="FO">The destination Stream.</param>
        /// <param name="documentType">The type of XML document (only "XHTML").</param>
        /// <param name="config">The configuration of the converter.</param>
        public void Convert(Stream XSLT, Stream XML, ref Stream FO, string documentType, XhtmlConfig config, Dalronia.Core.ProgressTracker tracker)
        {
            XhtmlConverter trans = new XhtmlConverter(XSLT, XML, ref FO, documentType, config, tracker);
            CheckLicense(trans);
        }

        private void CheckLicense(XhtmlConverter converter)
        {
            // A conversion that produced no body is treated as a licence failure.
            if (converter != null && converter.BodyCount == 0)
                throw new Exception("Invalid or expired license. Please, contact Dalronia at 'sales@vendor.example' for additional details.");
        }

        #endregion
    }
}
