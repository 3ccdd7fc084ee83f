/*
 * Holds one string taken from an element's w:val attribute, and uses "1" when no usable attribute
 * is present.
 */
namespace Dalronia.WordML
{
    internal class OnOffValue
    {
        private string value;

        public OnOffValue()
        {
            Reset();
        }

        public OnOffValue(OnOffValue other)
        {
            Reset();
            
            // A null source keeps the default "1".
            if (other == null)
            {
                return ;
            }
            
            value = other.GetValue();

        }

        /// <summary>
        /// Stores the given string as is, even null, without the "1" default.
        /// </summary>
        public OnOffValue(string initialValue)
        {
            Reset(initialValue);
        }

        public OnOffValue(WordMlReader reader)
        {
            Reset();
            
            ReadValue(reader);
        }

        protected void ReadValue(WordMlReader reader)
        {
            if (reader.HasAttributes)
            {
                string content = null;
                content = reader.GetAttribute("w:val");
                // An absent or empty w:val keeps the "1" set by Reset. An element with no w:val
                // and one with w:val="" therefore both read as "1".
                if (content != null && content.Length != 0)
                {
                        value = content;
                }
            }
            // Returns from the attribute to the element so the caller keeps reading from there.
            reader.MoveToElement();
            }

        
        public string GetValue()
        {
            return value;
        }
        // Other name of GetValue: w:gridBefore and w:gridSpan give a count.
        public string GetCount() { return GetValue(); }
        
        protected void Reset()
        {
            value = "1";
        }

        protected void Reset(string initialValue)
        {
            value = initialValue;
        }
    }

}
