using System;
using System.Linq;

namespace Dalronia.Packaging
{
    /// <summary>
    /// Struct of content types for body parts
    /// </summary>
    struct ContentType
    {
        /// <summary>
        /// Id of undefined content type
        /// </summary>
        public const int Unknown = 0;
        /// <summary>
        /// Id of Plain text
        /// </summary>
        public const int Text = 1;           // application/txt (.txt file)
        /// <summary>
        /// RTF document id
        /// </summary>
        public const int Rtf = 2;            // application/rtf (.rtf file)
        /// <summary>
        /// HTML document (MIME type application/html) id
        /// </summary>
        public const int Html = 3;            // application/html (.htm file)
        /// <summary>
        /// XML document id
        /// </summary>
        public const int XML = 4;            // application/xml (.xml file)

        public const int Txt = 1;

        /// <summary>
        /// Theme document id
        /// </summary>
        public const int Theme = 5; // application/vnd.openxmlformats-officedocument.theme+xml

        /// <summary>
        /// Theme override document id
        /// </summary>
        public const int ThemeOverride = 6; // application/vnd.openxmlformats-officedocument.themeOverride+xml

        /// <summary>
        /// Signature Origin part id
        /// </summary>
        public const int DigitalSignatureOrigin = 7; // application/vnd.openxmlformats-package.digital-signature-origin

        /// <summary>
        /// Signature Intermediate part id
        /// </summary>
        public const int DigitalSignatureXmlSignature = 8; // application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml

        /// <summary>
        /// OLE part id
        /// </summary>
        public const int OleObject = 9; // application/vnd.openxmlformats-officedocument.oleObject

        /// <summary>
        /// OpcPackage part id
        /// </summary>
        public const int Package = 10; // application/vnd.openxmlformats-officedocument.package

        /// <summary>
        /// CorePropertiesPart id
        /// </summary>
        public const int CoreProperties = 11; // application/vnd.openxmlformats-package.core-properties+xml

        /// <summary>
        /// CustomPropertiesPart id
        /// </summary>
        public const int CustomProperties = 12; // application/vnd.openxmlformats-officedocument.custom-properties+xml

        /// <summary>
        /// ExtendedPropertiesPart id
        /// </summary>
        public const int ExtendedProperties = 13; // application/vnd.openxmlformats-officedocument.extended-properties+xml

        /// <summary>
        /// Font part id
        /// </summary>
        public const int FontData = 14; // application/x-fontdata

        /// <summary>
        /// Font TrueType part id
        /// </summary>
        public const int FontTrueType = 15; // application/x-font-ttf

        /// <summary>
        /// VML Rawing part id
        /// </summary>
        public const int VmlDrawing = 16; // application/vnd.openxmlformats-officedocument.vmlDrawing

        /// <summary>
        /// Pacakge Relationship part id
        /// </summary>
        public const int Relationships = 17; // application/vnd.openxmlformats-package.relationships+xml

        /// <summary>
        /// Signature part id
        /// </summary>
        public const int DigitalSignatureCertificate = 18; // application/vnd.openxmlformats-package.digital-signaturecertificate

        /// <summary>
        /// Core Properties part id
        /// </summary>
        public const int CorePropertiesAlt = 19; // application/vnd.openxmlformats-package.core-properties+xml

        /// <summary>
        /// JPEG Image part id
        /// </summary>
        public const int Jpeg = 20; // image/jpeg

        /// <summary>
        /// BMP Image part id
        /// </summary>
        public const int Bmp = 21; // image/bmp (.bmp file)

        /// <summary>
        /// PNG Image part id
        /// </summary>
        public const int Png = 22; // image/png

        /// <summary>
        /// EMF Image part id
        /// </summary>
        public const int Emf = 23; // image/x-emf

        /// <summary>
        /// Tiff Image part id
        /// </summary>
        public const int Tiff = 24; // image/tiff

        /// <summary>
        /// GIF Image part id
        /// </summary>
        public const int Gif = 25; // image/gif

        /// <summary>
        /// WMF Image part id
        /// </summary>
        public const int Wmf = 26; // image/x-wmf
        /// <summary>
        /// Html document id
        /// </summary>
        public const int XHtml = 27; // application/xhtml+xml

        /// <summary>
        /// JPEG Image part id as the package readers test it (the registered image/jpeg id)
        /// </summary>
        public const int Jpg = Jpeg;

        /// <summary>
        /// Further JPEG image part ids the package readers take as binary parts (no MIME type is registered for them)
        /// </summary>
        public const int Jpg1 = 28;
        public const int Jpg2 = 29;
        public const int Jpg3 = 30;
        public const int Jpg4 = 31;
        public const int Jpg5 = 32;
        public const int Jpg6 = 33;

        /// <summary>
        /// Wordprocessingml content types
        /// </summary>
        public sealed class WordprocessingContentTypes
        {
            /// <summary>
            /// Comments part id
            /// </summary>
            public const int Comments = 101; // application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml

            /// <summary>
            /// Setings part id
            /// </summary>
            public const int Settings = 102; // application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml

            /// <summary>
            /// Endnotes part id
            /// </summary>
            public const int Endnotes = 103; // application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml

            /// <summary>
            /// Fonts part id
            /// </summary>
            public const int FontTable = 104; // application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml

            /// <summary>
            /// Footer part id
            /// </summary>
            public const int Footer = 105; // application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml

            /// <summary>
            /// Footnotes part id
            /// </summary>
            public const int Footnotes = 106; // application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml

            public const int Glossary = 107; // application/vnd.openxmlformats-officedocument.wordprocessingml.document.glossary+xml

            /// <summary>
            /// Header part id
            /// </summary>
            public const int Header = 108; // application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml

            /// <summary>
            /// Docx Document parts id
            /// </summary>
            public const int Main = 109; // application/vnd.openxmlformats-officedocument.wordprocessingml.main+xml

            /// <summary>
            /// Docx Document parts id
            /// </summary>
            public const int DocumentMain = 115; // application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml

            /// <summary>
            /// Docx Template parts id
            /// </summary>
            public const int Template = 110; // application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml

            /// <summary>
            /// Numbering part id
            /// </summary>
            public const int Numbering = 111; // application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml

            /// <summary>
            /// Styles part id
            /// </summary>
            public const int Styles = 112; // application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml

            /// <summary>
            /// WebSettings part id
            /// </summary>
            public const int WebSettings = 113; // application/vnd.openxmlformats-officedocument.wordprocessingml.webSettings+xml

            /// <summary>
            /// Printer Settings part id
            /// </summary>
            public const int PrinterSettings = 114; // application/vnd.openxmlformats-officedocument.wordprocessingml.printerSettings

            /// <summary>
            /// Obfuscated Font part id
            /// </summary>
            public const int ObfuscatedFont = 116; // application/vnd.openxmlformats-officedocument.obfuscatedFont                          

            private WordprocessingContentTypes()
            {
            }
        }

        /// <summary>
        /// Spreadsheetml content types
        /// </summary>
        public sealed class SpreadsheetContentTypes
        {
            /// <summary>
            /// Comments Part
            /// </summary>
            public const int Comments = 201; // application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml

            /// <summary>
            /// Worksheet Part
            /// </summary>
            public const int Main = 209; // application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml

            /// <summary>
            /// Workbook part
            /// </summary>
            public const int SheetMain = 215; // application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml

            /// <summary>
            /// shared Strings part
            /// </summary>
            public const int SharedStrings = 217; // application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml

            /// <summary>
            /// Styles part
            /// </summary>
            public const int Styles = 212; // application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml

            /// <summary>
            /// Printer settings part
            /// </summary>
            public const int PrinterSettings = 214; // application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings

            private SpreadsheetContentTypes()
            {
            }
        }

        /// <summary>
        /// Presentationml content types
        /// </summary>
        public sealed class PresentationContentTypes
        {
            /// <summary>
            /// Presentation part
            /// </summary>
            public const int Main = 301; // application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml

            /// <summary>
            /// Slide part
            /// </summary>
            public const int Slide = 302; // application/vnd.openxmlformats-officedocument.presentationml.slide+xml

            /// <summary>
            /// Slide master part
            /// </summary>
            public const int SlideMaster = 303; // application/vnd.openxmlformats-officedocument.presentationml.slideMaster+xml

            /// <summary>
            /// View Properties part
            /// </summary>
            public const int ViewProps = 304; // application/vnd.openxmlformats-officedocument.presentationml.viewProps+xml

            /// <summary>
            /// Slide Layout part
            /// </summary>
            public const int SlideLayout = 305; // application/vnd.openxmlformats-officedocument.presentationml.slideLayout+xml
        }

        string mimeType;
        int id;

        private static System.Collections.Hashtable byId;
        private static System.Collections.Hashtable byMimeType;
        private ContentType(string mimeType, int id)
        {
            this.mimeType = mimeType;
            this.id = id;
        }

        private static ContentType Register(int id, string mimeType)
        {
            var contentType = new ContentType(mimeType, id);

            byId[id] = byMimeType[mimeType] = contentType;
            return contentType;
        }

        static ContentType()
        {
            byMimeType = new System.Collections.Hashtable();
            byId = new System.Collections.Hashtable();

            Register(0, "");
            // Text and Txt share id 1.
            Register(Text, "application/txt");
            Register(Rtf, "application/rtf");
            Register(XHtml, "application/xhtml+xml");
            // Both MIME types map to XHtml. Because byId keeps the last registration, looking up
            // id 27 gives text/html.
            Register(XHtml, "text/html");
            Register(Html, "application/html");
            Register(XML, "application/xml");
            Register(Theme, "application/vnd.openxmlformats-officedocument.theme+xml");
            Register(ThemeOverride, "application/vnd.openxmlformats-officedocument.themeOverride+xml");
            Register(DigitalSignatureOrigin, "application/vnd.openxmlformats-package.digital-signature-origin");
            Register(DigitalSignatureXmlSignature, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml");
            Register(OleObject, "application/vnd.openxmlformats-officedocument.oleObject");
            Register(Package, "application/vnd.openxmlformats-officedocument.package");
            Register(CoreProperties, "application/vnd.openxmlformats-package.core-properties+xml");
            Register(CustomProperties, "application/vnd.openxmlformats-officedocument.custom-properties+xml");
            Register(ExtendedProperties, "application/vnd.openxmlformats-officedocument.extended-properties+xml");
            Register(FontData, "application/x-fontdata");
            Register(FontTrueType, "application/x-font-ttf");
            Register(VmlDrawing, "application/vnd.openxmlformats-officedocument.vmlDrawing");
            Register(Relationships, "application/vnd.openxmlformats-package.relationships+xml");
            Register(DigitalSignatureCertificate, "application/vnd.openxmlformats-package.digital-signaturecertificate");
            // This uses the same MIME type as CoreProperties, so CoreProperties is registered again
            // afterwards: looking up that MIME type returns id 11, while id 19 still exists in byId.
            Register(CorePropertiesAlt, "application/vnd.openxmlformats-package.core-properties+xml");
            Register(CoreProperties, "application/vnd.openxmlformats-package.core-properties+xml");
            Register(Jpeg, "image/jpeg");
            Register(Bmp, "image/bmp");
            Register(Png, "image/png");
            Register(Emf, "image/x-emf");
            // looking up id 23 by id returns image/emf, the later registration.
            Register(Emf, "image/emf");
            Register(Tiff, "image/tiff");
            Register(Gif, "image/gif");
            Register(Wmf, "image/x-wmf");

            Register(WordprocessingContentTypes.Comments, "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml");
            Register(WordprocessingContentTypes.Settings, "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
            Register(WordprocessingContentTypes.Endnotes, "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml");
            Register(WordprocessingContentTypes.FontTable, "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml");
            Register(WordprocessingContentTypes.Footer, "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml");
            Register(WordprocessingContentTypes.Footnotes, "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml");
            Register(WordprocessingContentTypes.Glossary, "application/vnd.openxmlformats-officedocument.wordprocessingml.document.glossary+xml");
            Register(WordprocessingContentTypes.Header, "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml");
            Register(WordprocessingContentTypes.Main, "application/vnd.openxmlformats-officedocument.wordprocessingml.main+xml");
            Register(WordprocessingContentTypes.DocumentMain, "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
            Register(WordprocessingContentTypes.Template, "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml");
            Register(WordprocessingContentTypes.Numbering, "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml");
            Register(WordprocessingContentTypes.WebSettings, "application/vnd.openxmlformats-officedocument.wordprocessingml.webSettings+xml");
            Register(WordprocessingContentTypes.Styles, "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml");
            Register(WordprocessingContentTypes.PrinterSettings, "application/vnd.openxmlformats-officedocument.wordprocessingml.printerSettings");
            Register(WordprocessingContentTypes.ObfuscatedFont, "application/vnd.openxmlformats-officedocument.obfuscatedFont");

            Register(SpreadsheetContentTypes.Comments, "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml");
            Register(SpreadsheetContentTypes.Main, "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
            Register(SpreadsheetContentTypes.SheetMain, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml");
            Register(SpreadsheetContentTypes.SharedStrings, "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml");
            Register(SpreadsheetContentTypes.Styles, "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
            Register(SpreadsheetContentTypes.PrinterSettings, "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings");

            Register(PresentationContentTypes.Main, "application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml");
            Register(PresentationContentTypes.Slide, "application/vnd.openxmlformats-officedocument.presentationml.slide+xml");
            Register(PresentationContentTypes.SlideMaster, "application/vnd.openxmlformats-officedocument.presentationml.slideMaster+xml");
            Register(PresentationContentTypes.ViewProps, "application/vnd.openxmlformats-officedocument.presentationml.viewProps+xml");
            Register(PresentationContentTypes.SlideLayout, "application/vnd.openxmlformats-officedocument.presentationml.slideLayout+xml");
        }

        /// <summary>
        /// Create and register new content type
        /// </summary>
        /// <param name="mimeType">MIME type</param>
        /// <returns>content type object</returns>
        public static ContentType Create(string mimeType)
        {
            // Unknown MIME types get an id of 1000 plus the current number of MIME entries, for
            // example 1061 if 61 are registered. The lock is taken on byMimeType, while the static
            // constructor and implicit operator do not lock.
            object existing;
            var syncRoot = byMimeType;

            lock (syncRoot)
            {
                existing = byMimeType[mimeType];
                if (existing != null)
                    return ((ContentType)existing);

                return Register(1000 + byMimeType.Count, mimeType);
            }
        }

        #region Exports
        /// <summary>
        /// Content type id
        /// </summary>
        public int Id { get { return id; } }

        /// <summary>
        /// MIME type
        /// </summary>
        public string Name { get { return mimeType; } }

        /// <summary>
        /// A boxed int is also accepted and compared with the id, so the comparison is not
        /// symmetric with int.Equals.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            if (!(obj is ContentType))
            {
                if (!(obj is int)) return false;
                return id == ((int)obj);
            }

            return id == ((ContentType)obj).id;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return mimeType;
        }
        #endregion

        #region Operators
        /// <summary>
        /// Get id
        /// </summary>
        /// <param name="contentType">content type</param>
        /// <returns></returns>
        public static implicit operator int(ContentType contentType)
        {
            return contentType.id;
        }

        /// <summary>
        /// Get content type from id
        /// </summary>
        /// <param name="value">id</param>
        /// <returns>content type</returns>
        public static implicit operator ContentType(int value)
        {
            // Unknown ids map to the entry registered for 0.
            return (ContentType)byId[byId.ContainsKey(value) ? value : 0];
        }

        /// <summary>
        /// Equality depends only on the id. Two MIME types that share an id compare equal.
        /// </summary>
        public static bool operator ==(ContentType left, ContentType right)
        {
            return left.id == right.id;
        }

        public static bool operator !=(ContentType left, ContentType right)
        {
            return left.id != right.id;
        }
        #endregion
    }
}
