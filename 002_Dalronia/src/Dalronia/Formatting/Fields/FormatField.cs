/*
 * Holds a field's name, format string and required flag as plain settable properties with no
 * checks; the empty constructor leaves Name and Format null and IsRequired false.
 */
namespace Dalronia.Formatting.Fields {
    internal class FormatField {

        private string         format;
        private bool           isRequired;

        private string name;

        public FormatField() {
        }

        /// <summary>
        /// Goes through the Name setter, so Format stays null and IsRequired stays false until
        /// assigned.
        /// </summary>
        public FormatField(string name) {
            Name = name;
        }

        public string                       Format {
            set { format = value; }
            get { return format; }
        }
        public bool                         IsRequired {
            set { isRequired = value; }
            get { return isRequired; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }
    }
}
