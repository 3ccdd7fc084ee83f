/*
 * Holds one process-wide map from namespace URIs to the prefixes used when part markup is written,
 * and fills it on first read. GetPrefixes adds the built-in entries only while the map is empty.
 * So a non-empty dictionary assigned through Prefixes replaces the built-in table, and an empty
 * one is filled in place on the next read. PackagePart.WriteMarkup passes this map to the markup's
 * WriteTo.
 */
using System.Collections.Generic;

namespace Docx.Packaging
{
    /// <summary>
    /// Maps namespace URIs to their prefixes.
    /// </summary>
    public class NamespacePrefixes
    {
        /// <summary>
        /// Shared by every caller. The capacity of 16 is below the 20 entries added later, so the
        /// dictionary grows once while being filled.
        /// </summary>
        private static Dictionary<string, string> prefixes = new Dictionary<string, string>(16);

        public static Dictionary<string, string> Prefixes
        {
            get { return GetPrefixes(); }
            // Stores the caller's dictionary reference as given, so the caller's later changes to
            // it show up here.
            set { prefixes = value; }
        }

        public static Dictionary<string, string> GetPrefixes()
        {
            // An empty map is the only sign that it has not been filled; nothing else records that
            // the defaults were loaded.
            if (prefixes.Count == 0)
            {
                prefixes["http://schemas.openxmlformats.org/markup-compatibility/2006"] = "ve";
                prefixes["urn:schemas-microsoft-com:office:office"] = "o";
                prefixes["http://schemas.openxmlformats.org/officeDocument/2006/relationships"] = "r";
                prefixes["http://schemas.openxmlformats.org/officeDocument/2006/math"] = "m";
                prefixes["urn:schemas-microsoft-com:vml"] = "v";
                prefixes["http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing"] = "wp";
                prefixes["urn:schemas-microsoft-com:office:word"] = "w10";
                prefixes["http://schemas.openxmlformats.org/wordprocessingml/2006/main"] = "w";
                prefixes["http://schemas.microsoft.com/office/word/2006/wordml"] = "wne";
                prefixes["http://schemas.microsoft.com/aml/2001/core"] = "aml";
                prefixes["http://schemas.microsoft.com/office/2006/xmlPackage"] = "pkg";
                // This namespace and the extended-properties one map to an empty string; WriteTo
                // decides how an empty prefix is written.
                prefixes["http://schemas.openxmlformats.org/package/2006/relationships"] = "";
                prefixes["http://schemas.openxmlformats.org/drawingml/2006/main"] = "a";
                prefixes["http://schemas.openxmlformats.org/officeDocument/2006/extended-properties"] = "";
                prefixes["http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes"] = "vt";
                prefixes["http://schemas.openxmlformats.org/package/2006/metadata/core-properties"] = "cp";
                prefixes["http://purl.org/dc/elements/1.1/"] = "dc";
                prefixes["http://purl.org/dc/terms/"] = "dcterms";
                prefixes["http://purl.org/dc/dcmitype/"] = "dcmitype";
                prefixes["http://www.w3.org/2001/XMLSchema-instance"] = "xsi";
            }
            // Returns the shared instance itself, so edits by any caller affect every later write.
            return prefixes;
        }
    }
}
