/*
 * Defines the "word-metadata" configuration section: a switch for using the document's own
 * metadata, plus four text values for title, author, subject and keywords. Each property forwards
 * to a static option descriptor, passing the instance to GetValue or SetValue. The static
 * constructor creates the five descriptors with their defaults and display texts. It collects them
 * in one array, which serves both as the top-level property set and as the flat property list.
 */
#region using
using System.ComponentModel;
using System.Drawing.Design;
using System.Configuration;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Windows.Forms;
#endregion

namespace Dalronia.Publisher.Configuration {
    internal class WordMetadataOptions : ConfigurableBase {

        /// <summary>
        /// Created with a default of true.
        /// </summary>
        private static readonly BooleanOption m_UseDocumentMetadata;
        private static readonly ChoiceOption m_Title;
        private static readonly ChoiceOption m_Author;
        private static readonly ChoiceOption m_Subject;
        private static readonly ChoiceOption m_Keywords;
        /// <summary>
        /// Empty-string defaults handed to the four text options as their third constructor
        /// argument.
        /// </summary>
        private const string m_TitleDefaultValue = "";
        private const string m_AuthorDefaultValue = "";
        private const string m_SubjectDefaultValue = "";
        private const string m_KeywordsDefaultValue = "";

        public bool UseDocumentMetadata {
            get {
                return m_UseDocumentMetadata.GetValue(this);
            }

            set {
                m_UseDocumentMetadata.SetValue(this, value);
            }
        }

        public string TitleMetadata {
            get {
                return m_Title.GetValue(this);
            }

            set {
                m_Title.SetValue(this, value);
            }
        }

        public string AuthorMetadata {
            get {
                return m_Author.GetValue(this);
            }

            set {
                m_Author.SetValue(this, value);
            }
        }

        public string SubjectMetadata {
            get {
                return m_Subject.GetValue(this);
            }

            set {
                m_Subject.SetValue(this, value);
            }
        }

        public string KeywordsMetadata {
            get {
                return m_Keywords.GetValue(this);
            }

            set {
                m_Keywords.SetValue(this, value);
            }
        }

        /// <summary>
        /// No grid grouping exists here, so this override and PropertyList return the same
        /// five-option array.
        /// </summary>
        protected override ConfigurableProperty[] Properties {
            get {
                return m_Properties;
            }
        }

        protected override ConfigurableProperty[] PropertyList {
            get {
                return m_Properties;
            }
        }

        #region Cosntructor

        /// <summary>
        /// Root instance with section key "word-metadata".
        /// </summary>
        public WordMetadataOptions()
            : base("word-metadata") {
        }

        /// <summary>
        /// Here the parent is typed as ConfigurableBase, whereas PdfSecurity's parented constructor
        /// takes a ConfigSection.
        /// </summary>
        public WordMetadataOptions(ConfigurableBase parent)
            : base("word-metadata", parent) {
        }
        #endregion

        #region Initialization

        /// <summary>
        /// The runtime runs this before the class is first used, so the descriptors and
        /// m_Properties are set before any accessor or override reads them.
        /// </summary>
        static WordMetadataOptions() {
            m_UseDocumentMetadata = new BooleanOption("use-document-metadata", 0, true) {
                DisplayName = "Use document metadata",
                Description = "Use document metadata (title,author, etc) when saving to PDF",
                Category = "Metadata"
            };

            // The options are numbered 0 to 4 in the same order as they appear in the array below.
            m_Title = new ChoiceOption("title-metadata", 1, m_TitleDefaultValue) {
                DisplayName = "Title metadata",
                Description = "Defines a string, which be placed in Title field in PDF document info",
                Category = "Metadata"
            };

            m_Author = new ChoiceOption("author-metadata", 2, m_AuthorDefaultValue) {
                DisplayName = "Author metadata",
                Description = "Defines a string, which be placed in Author field in PDF document info",
                Category = "Metadata"
            };

            m_Subject = new ChoiceOption("subject-metadata", 3, m_SubjectDefaultValue) {
                DisplayName = "Subject metadata",
                Description = "Defines a string, which be placed in Subject field in PDF document info",
                Category = "Metadata"
            };

            m_Keywords = new ChoiceOption("keywords-metadata", 4, m_KeywordsDefaultValue) {
                DisplayName = "Keywords metadata",
                Description = "Defines a string, which be placed in Keywords field in PDF document info",
                Category = "Metadata"
            };

            m_Properties = new ConfigurableProperty[]{
                m_UseDocumentMetadata,
                m_Title,
                m_Author,
                m_Subject,
                m_Keywords
            };
        }

        /// <summary>
        /// Assigned only in the static constructor; with no initializer, its place after that
        /// constructor has no effect.
        /// </summary>
        private static readonly ConfigurableProperty[] m_Properties;
        #endregion
    }
}
