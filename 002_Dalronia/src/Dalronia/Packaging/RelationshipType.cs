/*
 * Gives each relationship type URI an int value and keeps two process-wide tables, one from URI to
 * type and one from value to type. The static constructor fills both tables with the known URIs.
 * Create returns the registered type for a URI, or registers an unknown URI under a new value of
 * 1000 plus the table size. Types convert implicitly to and from int, and equality and hashing use
 * only the value, so a type can be compared directly with a constant such as Image.
 */
using System;
using System.Collections;

namespace Dalronia.Packaging
{
    /// <summary>
    /// Represents the type of a package relationship, identified by its URI.
    /// URIs that are not known get new values when they are first created.
    /// Two relationship types are equal if their values are equal.
    /// </summary>
    internal struct RelationshipType
    {
        public const int None = 0;
        public const int AlternativeFormatChunk = 1;
        public const int Theme = 2;
        public const int ThemeOverride = 3;
        public const int ReservedFourA = 4;
        public const int ReservedFourB = 4;
        public const int ReservedFourC = 4;
        public const int CustomXmlProperties = 7;
        public const int DigitalSignatureOrigin = 8;
        public const int DigitalSignature = 9;
        public const int OleObject = 10;
        public const int Package = 11;
        public const int CoreProperties = 12;
        public const int CustomProperties = 13;
        public const int ExtendedProperties = 14;
        public const int Font = 15;
        public const int Image = 16;
        public const int PrinterSettings = 17;
        public const int Thumbnail = 18;
        public const int Video = 19;
        public const int VmlDrawing = 20;
        public const int Hyperlink = 21;
        public const int OfficeDocument = 22;
        public const int Styles = 23;

        /// <summary>
        /// This is the only field used by equality, hashing and int conversion.
        /// default(RelationshipType) has value 0, so it compares equal to None even though its Name
        /// is null.
        /// </summary>
        private readonly int value;
        private readonly string name;
        /// <summary>
        /// Both tables are static and shared by all threads. After the static constructor runs, new
        /// entries are added only inside Create's lock on byName.
        /// </summary>
        private static readonly Hashtable byName;
        private static readonly Hashtable byValue;

        private RelationshipType(string name, int value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Adds the type to both tables, overwriting any entry with the same URI or the same value.
        /// </summary>
        private static RelationshipType Register(string name, int value)
        {
            RelationshipType type = new RelationshipType(name, value);
            byValue[value] = type;
            byName[name] = type;
            return type;
        }

        /// <summary>Gets the relationship type for the URI, registering a new one if the URI is not known.</summary>
        public static RelationshipType Create(string name)
        {
            // The first lookup runs without the lock. The second lookup, inside the lock, catches
            // a URI registered by another thread in between, so one URI never gets two values.
            object found = byName[name];
            if (found != null)
                return (RelationshipType)found;

            lock (byName)
            {
                found = byName[name];
                if (found != null)
                    return (RelationshipType)found;

                // byValue holds 42 distinct values after the static constructor, so the first
                // unknown URI gets 1042 and the next one gets 1043.
                return Register(name, 1000 + byValue.Count);
            }
        }

        /// <summary>
        /// Lookups by URI are exact and case-sensitive, because byName compares string keys with
        /// their own Equals. Registering None under 0 provides the entry that the int conversion
        /// falls back to. Constants that are never registered here, such as Chartsheet or
        /// HyperlinkPart, have no entry in either table.
        /// </summary>
        static RelationshipType()
        {
            byName = new Hashtable();
            byValue = new Hashtable();
            Register("", None);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/aFChunk", AlternativeFormatChunk);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme", Theme);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/themeOverride", ThemeOverride);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml", WordTypes.CustomXml);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps", CustomXmlProperties);
            Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin", DigitalSignatureOrigin);
            Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature", DigitalSignature);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject", OleObject);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/package", Package);
            Register("http://schemas.openxmlformats.org/officedocument/2006/relationships/metadata/core-properties", CoreProperties);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", CustomProperties);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", ExtendedProperties);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/font", Font);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", Image);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings", PrinterSettings);
            Register("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail", Thumbnail);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/video", Video);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing", VmlDrawing);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", Hyperlink);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", WordTypes.Comments);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", WordTypes.Settings);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes", WordTypes.Endnotes);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", WordTypes.FontTable);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", WordTypes.Footer);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes", WordTypes.Footnotes);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/glossaryDocument", WordTypes.GlossaryDocument);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/header", WordTypes.Header);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", OfficeDocument);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering", WordTypes.Numbering);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", Styles);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/webSettings", WordTypes.WebSettings);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate", WordTypes.AttachedTemplate);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/frame", WordTypes.Frame);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/subDocument", WordTypes.SubDocument);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeSource", WordTypes.MailMergeSource);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeHeaderSource", WordTypes.MailMergeHeaderSource);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/transform", WordTypes.Transform);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings", SpreadsheetTypes.SharedStrings);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/slideLayout", SlideTypes.SlideLayout);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/slideMaster", SlideTypes.SlideMaster);
            Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet", SpreadsheetTypes.Worksheet);
        }

        /// <summary>Gets the URI of the relationship type.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Accepts either another RelationshipType or a boxed int and compares values only, so
        /// Equals(16) holds for the Image type. Names are never compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is RelationshipType))
                return obj is int && (int)obj == value;

            return ((RelationshipType)obj).value == value;
        }

        /// <summary>
        /// Each registered URI has its own value, so the value serves directly as the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return value;
        }

        /// <summary>
        /// Returns the URI, so a type obtained from an int prints the URI registered for that
        /// value.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static implicit operator int(RelationshipType type)
        {
            return type.value;
        }

        /// <summary>
        /// Any value with no registered type, such as 202, converts to the None entry instead of
        /// throwing. The resulting type's value can therefore differ from the int that was passed
        /// in.
        /// </summary>
        public static implicit operator RelationshipType(int value)
        {
            object found = byValue[value];
            if (found is RelationshipType)
                return (RelationshipType)found;

            return (RelationshipType)byValue[0];
        }

        /// <summary>
        /// Compares values only, consistent with Equals and GetHashCode.
        /// </summary>
        public static bool operator ==(RelationshipType left, RelationshipType right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(RelationshipType left, RelationshipType right)
        {
            return !(left.value == right.value);
        }

        /// <summary>Relationship types used by presentation documents.</summary>
        public static class SlideTypes
        {
            /// <summary>
            /// The slide, spreadsheet and word constants use the 300, 200 and 100 ranges, all below
            /// 1000, where Create starts numbering unknown URIs.
            /// </summary>
            public const int SlideLayout = 302;
            public const int SlideMaster = 303;
        }

        /// <summary>Relationship types used by spreadsheet documents.</summary>
        public static class SpreadsheetTypes
        {
            public const int Chartsheet = 202;
            public const int DialogSheet = 203;
            public const int MacroSheet = 204;
            public const int ExternalLink = 205;
            public const int SharedStringTable = 206;
            /// <summary>
            /// SharedStringTable and SharedStrings are both 206, so either constant matches the
            /// type registered for the sharedStrings URI.
            /// </summary>
            public const int SharedStrings = 206;
            public const int Worksheet = 207;
        }

        /// <summary>Relationship types used by word processing documents.</summary>
        public static class WordTypes
        {
            public const int Comments = 101;
            public const int Settings = 102;
            public const int Endnotes = 103;
            public const int FontTable = 104;
            public const int Footer = 105;
            public const int Footnotes = 106;
            public const int GlossaryDocument = 107;
            public const int Header = 108;
            public const int Numbering = 110;
            public const int WebSettings = 112;
            public const int AttachedTemplate = 113;
            public const int Frame = 114;
            public const int SubDocument = 115;
            public const int MailMergeSource = 116;
            public const int MailMergeHeaderSource = 117;
            public const int Transform = 118;
            public const int HyperlinkPart = 119;
            public const int CustomXml = 120;
        }
    }
}
