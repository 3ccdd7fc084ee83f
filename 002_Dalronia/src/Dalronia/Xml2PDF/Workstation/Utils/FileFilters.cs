/*
 * Builds WinForms dialog filter strings from the input and output format lists that APEngine
 * reports, maps a dialog's 1-based FilterIndex back to a format, and wraps APEngine lookups for
 * format names, extensions and detection. FormatByIndex enumerates the same output-format
 * dictionary as BuildOutputFormatsFilter, so a filter position and a format line up only as long
 * as both walk it in the same order. The class also decides whether a path counts as valid input
 * and turns a URI into a file-name stem.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Dalronia.Xml2PDF.Workstation.Properties;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;
using Dalronia.Publisher;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Xml2PDF.Workstation.Utils
{   
    static class FileFilters
    {
        /// <summary>
        /// Produces one description|pattern pair, for example ("PDF", "*.pdf") gives "PDF
        /// (*.pdf)|*.pdf".
        /// </summary>
        private static string BuildFilter(string description, string pattern)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(description);
            builder.Append(" (");
            builder.Append(pattern);
            builder.Append(")|");
            builder.Append(pattern);

            return builder.ToString();
        }

        private static string BuildFormatFilter(LegacyFormat format)
        {
            string pattern = APEngine.GetInputExtensionFilter(format);

            string name = APEngine.GetInputFormatName(format);

            return BuildFilter(name, pattern);
        }

        private static string BuildFormatFilter(OutputFormat format)
        {
            string ext ;
            // Returns an empty string for an output format with no registered extension pattern.
            if(!APEngine.GetOutputExtensionFilters().TryGetValue(format, out ext))
                return string.Empty;

            string description = APEngine.GetOutputFormatName(format);

            return BuildFilter(description, ext);
        }

        /// <summary>
        /// Joins the patterns of all known input formats with semicolons, skipping Unknown. For
        /// example, *.xml and *.fo give "*.xml;*.fo".
        /// </summary>
        private static string GetAllDocumentsPattern()
        {
            List<LegacyFormat> formats = APEngine.GetInputFormats();

            StringBuilder sb = new StringBuilder();

            foreach (LegacyFormat type in formats)
            {
                if (type == LegacyFormat.Unknown)
                    continue;
                    
                sb.Append(APEngine.GetInputExtensionFilter(type));
                sb.Append(";");
            }

            // Drops the trailing semicolon. This needs at least one format other than Unknown,
            // because on an empty builder Remove(-1, 1) throws ArgumentOutOfRangeException.
            return sb.Remove(sb.Length - 1, 1).ToString();
        }

        private static string BuildDocumentsFilter(bool transformableOnly)
        {
            StringBuilder builder = new StringBuilder();
            List<LegacyFormat> formats = APEngine.GetInputFormats();

            // The combined "All Documents" entry is always first, so it is FilterIndex 1.
            // FormatByIndexExcludingAll depends on that when it starts counting at 2.
            builder.Append(BuildFilter("All Documents", GetAllDocumentsPattern()));
            builder.Append("|");

            foreach (LegacyFormat format in formats)
            {
                // For the transformable list, Fo is left out, and Unknown is never offered.
                if ((transformableOnly && format == LegacyFormat.Fo) || format == LegacyFormat.Unknown) continue;
                builder.Append(BuildFormatFilter(format));
                builder.Append("|");
            }

            // "All files" is always the last entry.
            builder.Append("All files (*.*)|*.*");

            return builder.ToString();
        }

        private static string BuildOutputFormatsFilter()
        {
            StringBuilder builder = new StringBuilder();
            Dictionary<OutputFormat, string> formats = APEngine.GetOutputExtensionFilters();

            foreach (OutputFormat format in formats.Keys)
            {
                builder.Append(BuildFormatFilter(format));
                builder.Append("|");
            }

            // Removes the final pipe. As in GetAllDocumentsPattern, an empty format dictionary
            // makes Remove throw.
            return builder.ToString().Remove(builder.Length - 1, 1);
        }

        public static string UriToFileName(Uri uri)
        {
            string[] queryParts = uri.Query.Split('?', '=', '&', '@', '+', '/', ';', ',', '$', ':');

            string name = (uri.Host +
                (string.IsNullOrEmpty(uri.Query) || queryParts.Length == 0 ? string.Empty
                : "_" + queryParts[queryParts.Length - 1])).Replace("/", "_");

            // An empty last query piece, as in "?a=", leaves a trailing underscore, and it is
            // removed here.
            if (name.EndsWith("_"))
            {
                name = name.Substring(0, name.Length - 1);
            }

            if (name.StartsWith("www."))
            {
                name = name.Remove(0, 4);
            }

            return name;
        }

        /// <summary>
        /// These members pass straight through to APEngine and add no logic of their own.
        /// </summary>
        public static LegacyFormat ParseFormat(string path)
        {
            return APEngine.DetectInputFormat(path);
        }

        public static List<LegacyFormat> GetFormats()
        {
            return APEngine.GetInputFormats();
        }

        public static string GetFormatName(LegacyFormat format)
        {
            return APEngine.GetInputFormatName(format);
        }

        public static string GetFormatExtension(LegacyFormat format)
        {
            return APEngine.GetInputExtension(format);
        }

        public static string GetFormatExtension(OutputFormat format)
        {
            return APEngine.GetOutputExtension(format);
        }

        public static LegacyFormat FormatFromName(string name)
        {
            return APEngine.GetInputFormatByName(name);
        }

        /// <summary>
        /// Возвращает строку с фильтрами для диалогов открытия и сохранения файлов.
        /// </summary>
        /// <param name="kind">Тип фильтра</param>
        public static string GetFilterFor(FilterKind kind)
        {
            // Unrecognised kinds give an empty filter string.
            switch (kind)
            {
                case FilterKind.FormattingConfigFile:
                    return "Formatting configuration files (*.conf)|*.conf|All files (*.*)|*.*";
                case FilterKind.ApplicationConfigFile:
                    return "Application configuration files (*.appconf)|*.appconf|All files (*.*)|*.*";
                case FilterKind.DigitalCertificateFile:
                    return "Digital certificate files (*.pfx)|*.pfx|All files (*.*)|*.*";
                case FilterKind.IccProfileFiles:
                    return "ICC profile files (*.icc, *.icm)|*.icc;*.icm|All files (*.*)|*.*";
                case FilterKind.PdfFile:
                    // The only filter without an "All files" fallback, so the PDF save dialog
                    // lists PDF alone.
                    return "PDF (*.pdf)|*.pdf";
                case FilterKind.AllDocuments:
                case FilterKind.TransformableDocuments:
                    return BuildDocumentsFilter(kind == FilterKind.TransformableDocuments);
                case FilterKind.AllFormats:
                    return BuildOutputFormatsFilter();
                case FilterKind.XslDocuments:
                    return "XSL and XSLT documents (*.xsl;*.xslt)|*.xsl;*.xslt|All files (*.*)|*.*";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps the 1-based FilterIndex of the AllFormats filter to the format at that position.
        /// For example, index 3 returns the third key; an index of 0 or past the end returns null.
        /// </summary>
        public static OutputFormat? FormatByIndex(int index)
        {
            Dictionary<OutputFormat, string> formats = APEngine.GetOutputExtensionFilters();

            int current = 1; //Формат PDF не учавствует в очереди форматов для быстрого сохранения - заранее учитываем его.
            foreach (OutputFormat format in formats.Keys)
            {
                // Compares first and then increments, so the first key matches index 1.
                if (current++ == index)
                {
                    return format;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the FilterIndex of the TransformableDocuments filter to an input format, skipping
        /// Fo in the count. Index 1 or an index past the end returns null.
        /// </summary>
        public static LegacyFormat? FormatByIndexExcludingAll(int index)
        {
            Dictionary<LegacyFormat, string> formats = APEngine.GetInputExtensionFilters();

            int current = 2; //Первый пункт фильтра не входит в перечень форматов - заранее учитываем его.
            foreach (LegacyFormat format in formats.Keys)
            {
                if (format == LegacyFormat.Fo) continue;
                if (current++ == index)
                {
                    return format;
                }
            }

            return null;
        }

        /// <summary>
        /// Выполняет проверку существования файла.
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <param name="kind">Тип фильтра. Позволяет определить, необходимо ли выполнять проверку только по расширениям файла</param>
        public static bool IsValidInput(string path, FilterKind kind)
        {
            // A well-formed absolute URI is accepted at once, with no existence or format check.
            if (Uri.IsWellFormedUriString(path, UriKind.Absolute))
            {
                return true;
            }

            // For local paths, the file must exist whatever the filter kind is.
            if (File.Exists(path) == false)
            {
                return false;
            }

            switch (kind)
            {
                case FilterKind.AllDocuments:
                case FilterKind.TransformableDocuments:
                    if (kind == FilterKind.TransformableDocuments)
                    {
                        // Transformable input excludes both Fo and undetectable files.
                        return APEngine.DetectInputFormat(path) != LegacyFormat.Fo && APEngine.DetectInputFormat(path) != LegacyFormat.Unknown;
                    }
                    return APEngine.DetectInputFormat(path) != LegacyFormat.Unknown;
                case FilterKind.AllFormats:
                    return true;
                case FilterKind.XslDocuments:
                    return true;
                default:
                    // Kinds not listed here, such as PdfFile or the configuration files, are
                    // reported as invalid even when the file exists.
                    return false;
            }
        }

        /// <summary>
        /// True only for the six raster and metafile image formats listed here.
        /// </summary>
        public static bool IsStandardFormat(OutputFormat format)
        {
            return format == OutputFormat.Bmp ||
                format == OutputFormat.Gif ||
                format == OutputFormat.Jpeg ||
                format == OutputFormat.Png ||
                format == OutputFormat.Tiff ||
                format == OutputFormat.Emf;
        }

        /// <summary>
        /// Идентификаторы для различных фильтров диалогов.
        /// </summary>
        public enum FilterKind
        {
            /// <summary>
            /// Each value selects one branch of GetFilterFor, and IsValidInput accepts files only
            /// for AllDocuments, TransformableDocuments, AllFormats and XslDocuments.
            /// </summary>
            AllDocuments,
            PdfFile,
            TransformableDocuments,
            AllFormats,
            XslDocuments,
            FormattingConfigFile,
            ApplicationConfigFile,
            DigitalCertificateFile,
            IccProfileFiles
        }
    }
}
