/*
 * A per-user settings class of string values: attribute names such as author, title and keywords,
 * two titles with spaces and capitals, five label prefixes that end in a colon and a space, and
 * one file-not-found message. All of them are reached through one shared Default instance, a
 * synchronized wrapper created when the type is first initialized. Each property reads and writes
 * the base settings indexer under a key equal to its own name. A read returns the user's saved
 * value if one exists, and otherwise the text in that property's DefaultSettingValue attribute.
 */
namespace Dalronia.Publisher.Controls.Options {
    
    
    /// <summary>
    /// Derives from ApplicationSettingsBase, which loads, caches and saves the property values.
    /// Every property here carries UserScopedSetting, so each one is writable and stored per user
    /// rather than per application.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9." +
        "0.0.0")]
    internal sealed class DocumentPropertySettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once during type initialization and passed through Synchronized, so access
        /// through this object is serialized across threads. The field is never reassigned in this
        /// class.
        /// </summary>
        private static DocumentPropertySettings defaultInstance = ((DocumentPropertySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DocumentPropertySettings())));
        
        /// <summary>
        /// Returns the same wrapped instance on every call; callers share its in-memory values.
        /// </summary>
        public static DocumentPropertySettings Default {
            get {
                // No lazy creation happens here, because the static field initializer has already
                // built the instance.
                return defaultInstance;
            }
        }

        /// <summary>
        /// The attribute text is what a read returns until the user's saved settings supply another
        /// value. The key string in the accessors must stay identical to the property name, because
        /// the base indexer finds the setting by that name and throws
        /// SettingsPropertyNotFoundException when no such property exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Miscellanneous")]
        public string MiscellaneousAttributeNameString {
            get {
                // The indexer returns object, so the cast to string is needed; a null stored value
                // also passes the cast.
                return ((string)(this["MiscellaneousAttributeNameString"]));
            }
            set {
                // Assignment changes only the value held in memory by this instance. It reaches
                // the user's settings store when Save is called, and Reload or Reset before that
                // discards it.
                this["MiscellaneousAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default author, all lowercase like most attribute names here; the same get and set
        /// pattern over the indexer.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("author")]
        public string AuthorAttributeNameString {
            get {
                return ((string)(this["AuthorAttributeNameString"]));
            }
            set {
                this["AuthorAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("application")]
        public string ApplicationAttributeNameString {
            get {
                return ((string)(this["ApplicationAttributeNameString"]));
            }
            set {
                this["ApplicationAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default file; reads and writes go through the key FileAttributeNameString, which must
        /// match the property name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("file")]
        public string FileAttributeNameString {
            get {
                return ((string)(this["FileAttributeNameString"]));
            }
            set {
                this["FileAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("keywords")]
        public string KeywordsAttributeNameString {
            get {
                return ((string)(this["KeywordsAttributeNameString"]));
            }
            set {
                this["KeywordsAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default producer, stored per user like every other value in this class.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("producer")]
        public string ProducerAttributeNameString {
            get {
                return ((string)(this["ProducerAttributeNameString"]));
            }
            set {
                this["ProducerAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("subject")]
        public string SubjectAttributeNameString {
            get {
                return ((string)(this["SubjectAttributeNameString"]));
            }
            set {
                this["SubjectAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("title")]
        public string TitleAttributeNameString {
            get {
                return ((string)(this["TitleAttributeNameString"]));
            }
            set {
                this["TitleAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default pages; this and the following count-style names (characters, words, lines,
        /// paragraphs) are single lowercase words.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("pages")]
        public string PagesAttributeNameString {
            get {
                return ((string)(this["PagesAttributeNameString"]));
            }
            set {
                this["PagesAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("characters")]
        public string CharactersAttributeNameString {
            get {
                return ((string)(this["CharactersAttributeNameString"]));
            }
            set {
                this["CharactersAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default words; a user value saved under WordsAttributeNameString replaces it on later
        /// reads.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("words")]
        public string WordsAttributeNameString {
            get {
                return ((string)(this["WordsAttributeNameString"]));
            }
            set {
                this["WordsAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("lines")]
        public string LinesAttributeNameString {
            get {
                return ((string)(this["LinesAttributeNameString"]));
            }
            set {
                this["LinesAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("paragraphs")]
        public string ParagraphsAttributeNameString {
            get {
                return ((string)(this["ParagraphsAttributeNameString"]));
            }
            set {
                this["ParagraphsAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// The default joins three words into one lowercase token, characterswithspaces, with no
        /// separators.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("characterswithspaces")]
        public string CharactersWithSpacesAttributeNameString {
            get {
                return ((string)(this["CharactersWithSpacesAttributeNameString"]));
            }
            set {
                this["CharactersWithSpacesAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Unlike the attribute names above, this default and the next contain a space and capital
        /// letters: Document Statistics.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Document Statistics")]
        public string DocumentStatisticsAttributeNameString {
            get {
                return ((string)(this["DocumentStatisticsAttributeNameString"]));
            }
            set {
                this["DocumentStatisticsAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default Document Details; same indexer pattern, key DocumentDetailsAttributeNameString.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Document Details")]
        public string DocumentDetailsAttributeNameString {
            get {
                return ((string)(this["DocumentDetailsAttributeNameString"]));
            }
            set {
                this["DocumentDetailsAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("created")]
        public string CreatedAttributeNameString {
            get {
                return ((string)(this["CreatedAttributeNameString"]));
            }
            set {
                this["CreatedAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default lastauthor, a single lowercase token like characterswithspaces.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("lastauthor")]
        public string LastAuthorAttributeNameString {
            get {
                return ((string)(this["LastAuthorAttributeNameString"]));
            }
            set {
                this["LastAuthorAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("revision")]
        public string RevisionAttributeNameString {
            get {
                return ((string)(this["RevisionAttributeNameString"]));
            }
            set {
                this["RevisionAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default version; its getter casts the indexer result to string like the others.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("version")]
        public string VersionAttributeNameString {
            get {
                return ((string)(this["VersionAttributeNameString"]));
            }
            set {
                this["VersionAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("category")]
        public string CategoryAttributeNameString {
            get {
                return ((string)(this["CategoryAttributeNameString"]));
            }
            set {
                this["CategoryAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("description")]
        public string DescriptionAttributeNameString {
            get {
                return ((string)(this["DescriptionAttributeNameString"]));
            }
            set {
                this["DescriptionAttributeNameString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("company")]
        public string CompanyAttributeNameString {
            get {
                return ((string)(this["CompanyAttributeNameString"]));
            }
            set {
                this["CompanyAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// Default totaltime, the last of the attribute-name settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("totaltime")]
        public string TotalTimeAttributeNameString {
            get {
                return ((string)(this["TotalTimeAttributeNameString"]));
            }
            set {
                this["TotalTimeAttributeNameString"] = value;
            }
        }

        /// <summary>
        /// First of five label prefixes whose defaults end in a colon and a space. Concatenating a
        /// value gives text such as "Name: report" with no extra spacing needed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name: ")]
        public string NameHeaderString {
            get {
                // Returns the stored prefix unchanged; any trailing space the user saves is kept
                // as part of the value.
                return ((string)(this["NameHeaderString"]));
            }
            set {
                this["NameHeaderString"] = value;
            }
        }

        /// <summary>
        /// Default "Size: ", the same colon-and-space form as NameHeaderString.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Size: ")]
        public string SizeHeaderString {
            get {
                return ((string)(this["SizeHeaderString"]));
            }
            set {
                this["SizeHeaderString"] = value;
            }
        }

        /// <summary>
        /// Default "Description: ". This is a different key from DescriptionAttributeNameString,
        /// whose default is description.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Description: ")]
        public string DescriptionHeaderString {
            get {
                return ((string)(this["DescriptionHeaderString"]));
            }
            set {
                this["DescriptionHeaderString"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Type: ")]
        public string TypeHeaderString {
            get {
                return ((string)(this["TypeHeaderString"]));
            }
            set {
                this["TypeHeaderString"] = value;
            }
        }

        /// <summary>
        /// Default "Warning: ", the last of the five label prefixes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Warning: ")]
        public string WarningHeaderString {
            get {
                return ((string)(this["WarningHeaderString"]));
            }
            set {
                this["WarningHeaderString"] = value;
            }
        }

        /// <summary>
        /// Unlike the label prefixes, this default has no trailing colon or space: File not found.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("File not found")]
        public string FileNotFoundMessage {
            get {
                // Read through the key FileNotFoundMessage, the same text as the property name.
                return ((string)(this["FileNotFoundMessage"]));
            }
            set {
                // Changes only the in-memory value until Save is called on the instance.
                this["FileNotFoundMessage"] = value;
            }
        }
    }
}
