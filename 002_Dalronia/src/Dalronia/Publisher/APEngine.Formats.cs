/*
 * Keeps two fixed tables, one of input source kinds and one of output formats, each pairing an
 * enum value with a display name and its file extensions. The public lookups scan these tables
 * linearly for names, dialog filters and each value's primary (first) extension, and they also
 * build whole lists or maps fresh on each call. DetectInputFormat matches a path's lowercased
 * extension against the input table. For .xml files it reads just far enough to tell plain XML
 * from XML that names its stylesheet.
 */
namespace Dalronia.Publisher
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The workstation's format registry: names, dialog filters and extensions of the input and
    /// output formats, and detection of a file's input format.
    /// </summary>
    public sealed partial class APEngine
    {
        /// <summary>
        /// The first extension is the primary one, so every entry needs at least one; Name is also
        /// the text that GetInputFormatByName matches.
        /// </summary>
        private sealed class FormatEntry
        {
            public readonly string Name;
            public readonly string[] Extensions;

            public FormatEntry(string name, params string[] extensions)
            {
                Name = name;
                Extensions = extensions;
            }

            /// <summary>
            /// Dialog pattern of the extensions, e.g. "*.htm;*.html".
            /// </summary>
            public string Filter
            {
                // Example: the extensions fo, xsl-fo and xslfo give "*.fo;*.xsl-fo;*.xslfo".
                get { return "*." + string.Join(";*.", Extensions); }
            }
        }

        // Listed in the order the dialogs and the type list show them.
        private static readonly KeyValuePair<TransformSourceKind, FormatEntry>[] inputFormats = {
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Xml, new FormatEntry("XML", "xml")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.XmlXslt, new FormatEntry("XML + XSLT", "xml")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.DynamicXML, new FormatEntry("XML with stylesheet instruction", "xml")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.XslFo, new FormatEntry("XSL-FO", "fo", "xsl-fo", "xslfo")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Svg, new FormatEntry("SVG", "svg")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Html, new FormatEntry("HTML", "html", "htm")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Xhtml, new FormatEntry("XHTML", "xhtml", "xht")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Mhtml, new FormatEntry("MHTML", "mht", "mhtml")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Rtf, new FormatEntry("RTF", "rtf")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Text, new FormatEntry("Text", "txt")),
            new KeyValuePair<TransformSourceKind, FormatEntry>(TransformSourceKind.Wml, new FormatEntry("WordML", "wml")),
        };

        /// <summary>
        /// SVG appears in both tables, but the input and output enums are separate, so the lookups
        /// never mix them.
        /// </summary>
        private static readonly KeyValuePair<OutputFormatFlag, FormatEntry>[] outputFormats = {
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Pdf, new FormatEntry("PDF", "pdf")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Xps, new FormatEntry("XPS", "xps")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Tiff, new FormatEntry("TIFF", "tif", "tiff")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Png, new FormatEntry("PNG", "png")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Bmp, new FormatEntry("BMP", "bmp")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Jpeg, new FormatEntry("JPEG", "jpg", "jpeg")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Gif, new FormatEntry("GIF", "gif")),
            new KeyValuePair<OutputFormatFlag, FormatEntry>(OutputFormatFlag.Svg, new FormatEntry("SVG", "svg")),
        };

        /// <summary>
        /// The first match wins; a kind not in the table gives null, which each public lookup turns
        /// into its own fallback.
        /// </summary>
        private static FormatEntry Find(TransformSourceKind kind)
        {
            foreach (KeyValuePair<TransformSourceKind, FormatEntry> pair in inputFormats)
                if (pair.Key == kind)
                    return pair.Value;
            return null;
        }

        private static FormatEntry Find(OutputFormatFlag format)
        {
            foreach (KeyValuePair<OutputFormatFlag, FormatEntry> pair in outputFormats)
                if (pair.Key == format)
                    return pair.Value;
            return null;
        }

        /// <summary>
        /// Builds a new list on each call, in table order, so changes a caller makes do not reach
        /// the table.
        /// </summary>
        public static List<TransformSourceKind> GetInputFormats()
        {
            List<TransformSourceKind> list = new List<TransformSourceKind>();
            foreach (KeyValuePair<TransformSourceKind, FormatEntry> pair in inputFormats)
                list.Add(pair.Key);
            return list;
        }

        /// <summary>
        /// Name of the input format; Unknown and Url, which the registry does not list, give the
        /// enumeration name.
        /// </summary>
        public static string GetInputName(TransformSourceKind kind)
        {
            FormatEntry entry = Find(kind);
            return entry != null ? entry.Name : kind.ToString();
        }

        /// <summary>
        /// Reverse of GetInputName, ignoring case; a name no format has gives Unknown.
        /// </summary>
        public static TransformSourceKind GetInputFormatByName(string name)
        {
            // Xml, XmlXslt and DynamicXML have distinct names, so the name maps back to the right
            // kind even though their extension is shared; for example "xml + xslt" gives XmlXslt.
            foreach (KeyValuePair<TransformSourceKind, FormatEntry> pair in inputFormats)
                if (string.Equals(pair.Value.Name, name, StringComparison.OrdinalIgnoreCase))
                    return pair.Key;
            return TransformSourceKind.Unknown;
        }

        /// <summary>
        /// All three XML kinds give "*.xml"; a kind missing from the table gives an empty string.
        /// </summary>
        public static string GetInputFilter(TransformSourceKind kind)
        {
            FormatEntry entry = Find(kind);
            return entry != null ? entry.Filter : string.Empty;
        }

        public static Dictionary<TransformSourceKind, string> GetInputFilters()
        {
            Dictionary<TransformSourceKind, string> filters = new Dictionary<TransformSourceKind, string>();
            // Add throws on a repeated key, so each kind may appear only once in the table.
            foreach (KeyValuePair<TransformSourceKind, FormatEntry> pair in inputFormats)
                filters.Add(pair.Key, pair.Value.Filter);
            return filters;
        }

        /// <summary>
        /// Example: Mhtml gives "mht", the first of its two extensions.
        /// </summary>
        public static string GetPrimaryInputExtension(TransformSourceKind kind)
        {
            FormatEntry entry = Find(kind);
            return entry != null ? entry.Extensions[0] : string.Empty;
        }

        public static Dictionary<OutputFormatFlag, string> GetOutputFilters()
        {
            Dictionary<OutputFormatFlag, string> filters = new Dictionary<OutputFormatFlag, string>();
            foreach (KeyValuePair<OutputFormatFlag, FormatEntry> pair in outputFormats)
                filters.Add(pair.Key, pair.Value.Filter);
            return filters;
        }

        /// <summary>
        /// A format not in the table falls back to its enum text.
        /// </summary>
        public static string GetOutputName(OutputFormatFlag format)
        {
            FormatEntry entry = Find(format);
            return entry != null ? entry.Name : format.ToString();
        }

        /// <summary>
        /// Example: Tiff gives "tif" and Jpeg gives "jpg".
        /// </summary>
        public static string GetPrimaryOutputExtension(OutputFormatFlag format)
        {
            FormatEntry entry = Find(format);
            return entry != null ? entry.Extensions[0] : string.Empty;
        }

        /// <summary>
        /// Detects the input format of a file from its extension. An .xml file is DynamicXML when
        /// it names its own stylesheet (an xml-stylesheet instruction before the root element),
        /// else plain Xml; a missing or unreadable .xml file counts as plain Xml. Any other
        /// extension gives Unknown.
        /// </summary>
        public static TransformSourceKind DetectInputFormat(string path)
        {
            // A null path is treated as empty and yields an empty extension that no entry lists,
            // so the result is Unknown. Example: "Report.HTM" gives "htm" and so Html.
            string extension = Path.GetExtension(path ?? string.Empty).TrimStart('.').ToLowerInvariant();
            // .xml is settled before the scan, so XmlXslt, whose only extension is xml, is never
            // the detected kind.
            if (extension == "xml")
                return HasStylesheetInstruction(path) ? TransformSourceKind.DynamicXML : TransformSourceKind.Xml;
            // The first entry in table order whose extension list holds the extension wins; for
            // example "svg" is detected as Svg.
            foreach (KeyValuePair<TransformSourceKind, FormatEntry> pair in inputFormats)
                if (Array.IndexOf(pair.Value.Extensions, extension) >= 0)
                    return pair.Key;
            return TransformSourceKind.Unknown;
        }

        private static bool HasStylesheetInstruction(string path)
        {
            // Also false for a null path, since File.Exists returns false then, and the caller
            // then reports plain Xml.
            if (!File.Exists(path))
                return false;
            // Malformed XML and IO errors count as no instruction; exceptions of other types, such
            // as UnauthorizedAccessException, are not caught here.
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are skipped and no resolver is set, so reading the prolog fetches no
                // external entities.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    while (reader.Read())
                    {
                        // Only nodes before the root element count; an instruction after it is
                        // never reached.
                        if (reader.NodeType == XmlNodeType.Element)
                            return false;
                        if (reader.NodeType == XmlNodeType.ProcessingInstruction && reader.Name == "xml-stylesheet")
                            return true;
                    }
                }
            }
            catch (XmlException)
            {
            }
            catch (IOException)
            {
            }
            return false;
        }
    }
}
