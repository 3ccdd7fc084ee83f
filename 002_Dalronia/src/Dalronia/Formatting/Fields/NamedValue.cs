/*
 * Mutable pair of a name string and a value string, stored as given, null included.
 */
namespace Dalronia.Formatting.Fields
{
    class NamedValue
    {
        private string name;
        private string value;


        public string Name {
            get { return name; }
            set { name = value; }
        }


        public string Value {
            get { return value; }
            set { this.value = value; }
        }


        /// <summary>
        /// The parameters shadow the properties, so this. sends each assignment through the setter
        /// instead of back to the parameter.
        /// </summary>
        public NamedValue(string Name, string Value) {
            this.Name = Name;
            this.Value = Value;
        }
    }
}
