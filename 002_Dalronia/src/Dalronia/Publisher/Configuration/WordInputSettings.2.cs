/*
 * Holds the "word-input" option group: line-break character sets, a debug output path, a field
 * update flag and the bookmark source. Each property reads and writes through a static descriptor,
 * passing this instance, so defaults, display names and categories live in the descriptors rather
 * than in fields. Properties and Descriptors both return the same allProperties array, which
 * decides which descriptors the base class sees.
 */
namespace Dalronia.Publisher.Configuration
{
    internal class WordInputSettings : OptionsBase
    {
        /// <summary>
        /// The descriptors below repeat these texts as literals rather than using the constants, so
        /// changing a constant does not change the default a descriptor supplies.
        /// </summary>
        private const string CanNotStartLineDefault = "!),.:;?]}¢·–—’”•‥…‧′╴、。〉》」』】〕〞︰︱︳︴︶︸︺︼︾﹀﹂﹄﹏﹐﹑﹒﹔﹕﹖﹗﹚﹜﹞！），．：；？］｜｝､";

        private const string CanNotEndLineDefault = "([{£¥‘“‵〈《「『【〔〝︵︷︹︻︽︿﹁﹃﹙﹛﹝（｛";

        private const string SerializeToZipDefault = "";

        public string CanNotStartLine
        {
            get
            {
                // Value storage belongs to the descriptor and OptionsBase; this class keeps no
                // backing field.
                return canNotStartLineProperty.GetValue(this);
            }
            set
            {
                canNotStartLineProperty.SetValue(this, value);
            }
        }

        public string CanNotEndLine
        {
            get
            {
                return canNotEndLineProperty.GetValue(this);
            }
            set
            {
                canNotEndLineProperty.SetValue(this, value);
            }
        }

        public string SerializeToZip
        {
            get
            {
                return serializeToZipProperty.GetValue(this);
            }
            set
            {
                serializeToZipProperty.SetValue(this, value);
            }
        }

        public bool UpdateFieldsBeforePrinting
        {
            get
            {
                return updateFieldsProperty.GetValue(this);
            }
            set
            {
                updateFieldsProperty.SetValue(this, value);
            }
        }

        public string BookmarksSource
        {
            get
            {
                return bookmarksSourceProperty.GetValue(this);
            }
            set
            {
                bookmarksSourceProperty.SetValue(this, value);
            }
        }

        protected override OptionProperty[] Properties
        {
            get
            {
                return allProperties;
            }
        }

        protected override OptionProperty[] Descriptors
        {
            get
            {
                return allProperties;
            }
        }

        /// <summary>
        /// Arguments are the option key, a number and the default value. A new descriptor must also
        /// be added to allProperties to be returned by Properties and Descriptors.
        /// </summary>
        private static readonly n1D77 canNotStartLineProperty = new n1D77("can-not-start-line", 0, "!),.:;?]}¢·–—’”•‥…‧′╴、。〉》」』】〕〞︰︱︳︴︶︸︺︼︾﹀﹂﹄﹏﹐﹑﹒﹔﹕﹖﹗﹚﹜﹞！），．：；？］｜｝､")
        {
            DisplayName = "Can Not Start Line",
            Description = "Defines the Word line-break algorithm. It's the set of characters that can not start new line.",
            Category = "Typography",
        };

        private static readonly n1D77 canNotEndLineProperty = new n1D77("can-not-end-line", 0, "([{£¥‘“‵〈《「『【〔〝︵︷︹︻︽︿﹁﹃﹙﹛﹝（｛")
        {
            DisplayName = "Can Not End Line",
            Description = "Defines the Word line-break algorithm. It's the set of characters after which line-break can not be done.",
            Category = "Typography",
        };

        private static readonly n1D77 serializeToZipProperty = new n1D77("serializeToZip", 0, "")
        {
            DisplayName = "Serialize package to stream",
            Description = "Define path where stream should be serialized.",
            Category = "Debug",
        };

        private static readonly BooleanOptionProperty updateFieldsProperty = new BooleanOptionProperty("update-fields-before-printing", 2, false)
        {
            DisplayName = "Update Fields",
            Description = "Updates fields before printing.",
            Category = "Typography",
        };

        /// <summary>
        /// The default "Headings" is the first entry of the n1EB8 array set below.
        /// </summary>
        private static readonly n1D77 bookmarksSourceProperty = new n1D77("bookmarks-source", 3, "Headings")
        {
            DisplayName = "Bookmarks source",
            Description = "What used for bookmarks generation",
            Category = "Word",
            n1EB8 = new[] { "Headings", "Bookmarks" },
            n1EB9 = true,
        };

        /// <summary>
        /// The order here is the order in which Properties and Descriptors return the descriptors.
        /// </summary>
        private static readonly OptionProperty[] allProperties = new OptionProperty[] { canNotStartLineProperty, canNotEndLineProperty, updateFieldsProperty, bookmarksSourceProperty };

        /// <summary>
        /// Both constructors name the group "word-input"; this one has no parent.
        /// </summary>
        public WordInputSettings() :
            base("word-input")
        {
        }

        public WordInputSettings(OptionsBase parent) : base("word-input", parent) { }
    }
}
