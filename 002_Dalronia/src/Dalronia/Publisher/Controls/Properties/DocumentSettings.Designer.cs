namespace Dalronia.Publisher.Controls.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class DocumentSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DocumentSettings defaultInstance = ((DocumentSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DocumentSettings())));
        
        public static DocumentSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Miscellanneous")]
        public string MiscellaneousAttributeNameString {
            get {
                return ((string)(this["MiscellaneousAttributeNameString"]));
            }
            set {
                this["MiscellaneousAttributeNameString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("author")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string AuthorAttributeNameString {
            get {
                return ((string)(this["AuthorAttributeNameString"]));
            }
            set {
                this["AuthorAttributeNameString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("application")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ApplicationAttributeNameString {
            get {
                return ((string)(this["ApplicationAttributeNameString"]));
            }
            set {
                this["ApplicationAttributeNameString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("file")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("producer")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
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
        [global::System.Configuration.DefaultSettingValueAttribute("title")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string TitleAttributeNameString {
            get {
                return ((string)(this["TitleAttributeNameString"]));
            }
            set {
                this["TitleAttributeNameString"] = value;
            }
        }
        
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name: ")]
        public string NameHeaderString {
            get {
                return ((string)(this["NameHeaderString"]));
            }
            set {
                this["NameHeaderString"] = value;
            }
        }
        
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("File not found")]
        public string FileNotFoundMessage {
            get {
                return ((string)(this["FileNotFoundMessage"]));
            }
            set {
                this["FileNotFoundMessage"] = value;
            }
        }
    }
}
