/*
 * Collects field-code keywords as upper-case string constants, so code that reads or writes fields
 * shares one spelling of each.
 */
namespace Dalronia.Formatting.Fields
{
    class FieldCodes
    {
        /// <summary>
        /// These are const, so their values are compiled into every caller; changing one means
        /// rebuilding the callers too.
        /// </summary>
        public const string Author = "AUTHOR";
        public const string Page = "PAGE";
        public const string NumPages = "NUMPAGES";
        public const string Date = "DATE";
        public const string Toc = "TOC";
        public const string PageRef = "PAGEREF";
        public const string FormCheckBox = "FORMCHECKBOX";
        public const string If = "IF";
        public const string Val = "VAL";
        public const string DocProperty = "DOCPROPERTY";
        public const string Time = "TIME";
        public const string HyperLink = "HYPERLINK";
        public const string MacroButton = "MACROBUTTON";
        public const string FormText = "FORMTEXT";
        public const string IncludeText = "INCLUDETEXT";
        public const string AutoNum = "AUTONUM";
    }
}
