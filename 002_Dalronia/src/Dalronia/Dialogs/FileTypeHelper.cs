using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalronia.Publisher;

namespace Dalronia.Dialogs
{
    /// <summary>
    /// Builds Windows Forms dialog filter strings from the formats APEngine reports and maps a
    /// chosen FilterIndex back to a format. The entry order built here and the counting in
    /// GetTransformKind and GetOutputFormat have to stay in step.
    /// </summary>
    public static class FileTypeHelper
    {
        public enum FileTypeKind
        {
            Source, FormattedOutput, Transformable, Output, Stylesheet, FormatConfig, AppConfig, Certificate, IccProfile,
            Document = Source, Styles = Stylesheet
        }

        #region OpenFileDialog-related methods

        /// <summary>
        /// Gets filter string for FileTypeKind
        /// </summary>
        public static string GetFilter(FileTypeKind dialogOpenFileType)
        {
            // Filters are "description|pattern" pairs joined by "|"; several patterns inside one
            // entry are separated by ";".
            switch (dialogOpenFileType)
            {
                case FileTypeKind.FormatConfig:
                    return "Formatting configuration files (*.conf)|*.conf|All files (*.*)|*.*";
                case FileTypeKind.AppConfig:
                    return "Application configuration files (*.appconf)|*.appconf|All files (*.*)|*.*";
                case FileTypeKind.Certificate:
                    return "Digital certificate files (*.pfx)|*.pfx|All files (*.*)|*.*";
                case FileTypeKind.IccProfile:
                    return "ICC profile files (*.icc, *.icm)|*.icc;*.icm|All files (*.*)|*.*";
                case FileTypeKind.FormattedOutput:
                    return "PDF (*.pdf)|*.pdf";
                case FileTypeKind.Source:
                case FileTypeKind.Transformable:
                    // Source and Transformable share one builder; Transformable only leaves DynamicXML
                    // out of the per-format entries.
                    return GetFilterString(dialogOpenFileType == FileTypeKind.Transformable);
                case FileTypeKind.Output:
                    return GetOutputFilterString();
                case FileTypeKind.Stylesheet:
                    return "XSL and XSLT documents (*.xsl;*.xslt)|*.xsl;*.xslt|All files (*.*)|*.*";
                default:
                    return String.Empty;
            }
        }
        /// <summary>
        /// Gets filter string for the all TransformSourceKinds.
        /// </summary>
        /// <returns></returns>
        private static string GetFilterStringAll()
        {
            // Builds the pattern for the "All Documents" entry, the same way in both modes with
            // DynamicXML included. Example: two formats with filters *.a and *.b give "*.a;*.b".
            System.Text.StringBuilder sb = new StringBuilder();
            List<TransformSourceKind> list = APEngine.GetInputFormats();
            foreach (TransformSourceKind type in list)
            {
                if (type != TransformSourceKind.Unknown)
                {
                    sb.Append(APEngine.GetInputFilter(type));
                    sb.Append(";");
                }
            }
            // Drops the trailing ";". Needs at least one format other than Unknown; with none the
            // buffer is empty and Remove throws ArgumentOutOfRangeException.
            return sb.Remove(sb.Length - 1, 1).ToString();
        }
        /// <summary>
        /// Gets filter string for the specific TransformSourceKind.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string GetFilterStringForInputFormatType(TransformSourceKind type)
        {
            string extensions = APEngine.GetInputFilter(type);
            string description = APEngine.GetInputName(type);
            return @GetFilterStringForPair(description, extensions);
        }
        /// <summary>
        /// Gets filter string for the concrete output format.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string GetFilterStringForTransformation(OutputFormatFlag type)
        {
            string extension;
            // A format with no registered output filter gives an empty string rather than a pair.
            if (!APEngine.GetOutputFilters().TryGetValue(type, out extension))
            {
                return String.Empty;
            }
            string description = APEngine.GetOutputName(type);
            return @GetFilterStringForPair(description, extension);
        }
        /// <summary>
        /// Gets filter string.
        /// </summary>
        /// <param name="exceptDynamic"></param>
        /// <returns></returns>
        private static string GetFilterString(bool exceptDynamic)
        {
            StringBuilder sb = new StringBuilder();
            List<TransformSourceKind> list = APEngine.GetInputFormats();
            // Entry 1 is always "All Documents" and the last is "All files", so per-format entries
            // start at FilterIndex 2, which is where GetTransformKind starts counting.
            sb.Append(GetFilterStringForPair("All Documents", GetFilterStringAll()));
            sb.Append("|");
            foreach (TransformSourceKind type in list)
            {
                if (!exceptDynamic || type != TransformSourceKind.DynamicXML)
                {
                    if (type != TransformSourceKind.Unknown)
                    {
                        sb.Append(GetFilterStringForInputFormatType(type));
                        sb.Append("|");
                    }
                }
            }
            sb.Append(@"All files (*.*)|*.*");
            return sb.ToString();
        }
        /// <summary>
        /// Gets filter string for the output formats.
        /// </summary>
        /// <returns></returns>
        private static string GetOutputFilterString()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<OutputFormatFlag, string> dict = APEngine.GetOutputFilters();
            foreach (var type in dict.Keys)
            {
                sb.Append(GetFilterStringForTransformation(type));
                sb.Append("|");
            }
            // Removes the trailing "|"; an empty filter dictionary makes Remove throw
            // ArgumentOutOfRangeException.
            return sb.ToString().Remove(sb.Length - 1, 1);
        }

        /// <summary>
        /// Gets the TransformSourceKind by the index of the item in the filter string.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static TransformSourceKind? GetTransformKind(int index)
        {
            // Maps a 1-based FilterIndex in the Transformable layout back to a format. It walks the
            // GetInputFilters keys, not GetInputFormats, so it matches the dialog only while both
            // list formats in the same order. Index 1, "All files" and out-of-range values give
            // null. Example: keys X, DynamicXML, Y map 2 to X and 3 to Y.
            Dictionary<TransformSourceKind, string> dict = APEngine.GetInputFilters();
            int deb = 2;
            foreach (TransformSourceKind type in dict.Keys)
            {
                if (type != TransformSourceKind.DynamicXML)
                {
                    // Post-increment compares the current count, then advances it, and only for
                    // formats that appear in the filter.
                    if (deb++ == index)
                    {
                        return type;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the OutputFormatFlag by the index of the item in the filter string.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static OutputFormatFlag? GetOutputFormat(int index)
        {
            Dictionary<OutputFormatFlag, string> dict = APEngine.GetOutputFilters();
            // Output filters have no leading group entry, so the first format is FilterIndex 1; 0
            // and out-of-range values give null.
            int deb = 1;
            foreach (var type in dict.Keys)
            {
                if (deb++ == index)
                {
                    return type;
                }
            }
            return null;
        }
        #endregion
        #region Description-related methods

        /// <summary>
        /// Detects the input format of the specified file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static TransformSourceKind GetDocumentFormat(string fileName)
        {
            return APEngine.DetectInputFormat(fileName);
        }
        /// <summary>
        /// Gets the list of the input formats.
        /// </summary>
        /// <returns></returns>
        public static List<TransformSourceKind> GetSupportedFormats()
        {
            return APEngine.GetInputFormats();
        }
        /// <summary>
        /// Gets the name of the input format.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetFormatName(TransformSourceKind type)
        {
            return APEngine.GetInputName(type);
        }
        /// <summary>
        /// Gets the primary extension of the input format.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetExtension(TransformSourceKind type)
        {
            return APEngine.GetPrimaryInputExtension(type);
        }
        /// <summary>
        /// Gets the primary extension of the output format.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetExtension(OutputFormatFlag type)
        {
            return APEngine.GetPrimaryOutputExtension(type);
        }
        /// <summary>
        /// Gets the input format by its name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TransformSourceKind ParseFormat(string name)
        {
            return APEngine.GetInputFormatByName(name);
        }
        #endregion
        #region Check methods

        /// <summary>
        /// Checks whether the specified file is valid or not.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dialogOpenFileType"></param>
        /// <returns></returns>
        public static bool IsFileOfType(string fileName, FileTypeKind dialogOpenFileType)
        {
            // Any well-formed absolute URI is accepted without checking that it exists or what it
            // holds; anything else must be an existing file.
            if (Uri.IsWellFormedUriString(fileName, UriKind.Absolute))
            {
                return true;
            }
            else if (!System.IO.File.Exists(fileName))
            {
                return false;
            }
            // Source and Transformable pass only detected formats, Transformable also rejecting
            // DynamicXML. Every other kind takes any existing file.
            switch (dialogOpenFileType)
            {
                case FileTypeKind.Transformable:
                case FileTypeKind.Source:
                    {
                        if ((dialogOpenFileType == FileTypeKind.Transformable))
                        {
                            return ((APEngine.DetectInputFormat(fileName) != TransformSourceKind.Unknown) && (APEngine.DetectInputFormat(fileName) != TransformSourceKind.DynamicXML));
                        }
                        else
                        {
                            return (APEngine.DetectInputFormat(fileName) != TransformSourceKind.Unknown);
                        }
                    }
                case FileTypeKind.Output:
                    {
                        return true;
                    }
                case FileTypeKind.Stylesheet:
                    {
                        return true;
                    }
                default:
                    {
                        return true;
                    }
            }
        }
        /// <summary>
        /// Determines whether the output format is one of the grouped output formats.
        /// </summary>
        /// <param name="transformation"></param>
        /// <returns></returns>
        public static bool IsImageFormat(OutputFormatFlag transformation)
        {
            // Only these six XSLFO flags count as grouped; a new flag is not grouped until it is
            // listed here.
            return (transformation == OutputFormatFlag.XSLFO1 || 
            transformation == OutputFormatFlag.XSLFO2)||
                    (transformation == OutputFormatFlag.XSLFO3) || (transformation == OutputFormatFlag.XSLFO4) || 
            (transformation == OutputFormatFlag.XSLFO5) || 
            (transformation == OutputFormatFlag.XSLFO6);
        }
        #endregion
        #region Internal methods

        /// <summary>
        /// Gets the filter string for the pair "description - extensions".
        /// </summary>
        /// <param name="description"></param>
        /// <param name="extensions"></param>
        /// <returns></returns>
        private static string GetFilterStringForPair(string description, string extensions)
        {
            // Example: ("PDF", "*.pdf") gives "PDF (*.pdf)|*.pdf"; the pattern appears in the
            // label and again as the filter.
            StringBuilder sb = new StringBuilder();
            sb.Append(description);
            sb.Append(" (");
            sb.Append(extensions);
            sb.Append(")|");
            sb.Append(extensions);
            return sb.ToString();
        }

        #endregion
    }
}
