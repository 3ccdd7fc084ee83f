/*
 * Holds one table row height and its rule, read from the w:val and w:h-rule attributes of the
 * element the reader is on. Missing or empty attributes keep the defaults "0pt" and null. An
 * "exact" rule also copies the height into reader.currentStyleName, state the reader carries for
 * other code.
 */
namespace Dalronia.WordML
{
    /// <summary>
    /// Высота конкретной строки в таблице.
    /// В спецификации: CT_Height.
    /// 
    /// </summary>
    internal class RowHeight
    {
        /// <summary>
        /// Высота строки. В спецификации: val.
        /// </summary>
        private string value;
        /// <summary>
        /// Правило изменения высоты строки (например, exact). В спецификации: hRule.
        /// </summary>
        private string hRule;

        public RowHeight()
        {
            Initialize();
        }

        /// <summary>
        /// A null source leaves the defaults in place.
        /// </summary>
        public RowHeight(RowHeight other)
        {
            Initialize();

            if (other == null)
            {
                return;
            }

            value = other.GetValue();
            hRule = other.GetHRule();
        }
    
        public RowHeight(WordMlReader reader)
        {
            Initialize();

            ReadXml(reader);
        }

        protected void ReadXml(WordMlReader reader)
        {
            if (reader.HasAttributes)
            {
                string attribute = null;

                attribute = reader.GetAttribute("w:val");
                if (attribute != null && attribute.Length != 0)
                {
                    value = attribute;
                }

                attribute = reader.GetAttribute("w:h-rule");
                if (attribute != null && attribute.Length != 0)
                {
                    hRule = attribute;
                }
            }

            // Also runs when the element has no attributes; hRule is then null and nothing is
            // stored.
            if (hRule == "exact")
            {
                reader.currentStyleName = value;
            }

            // Returns the reader from any attribute to the element node.
            reader.MoveToElement();
        }

        public string GetValue()
        {
            return value;
        }

        public string GetHRule()
        {
            return hRule;
        }
        // Other name of GetHRule.
        public string GetRule() { return GetHRule(); }

        protected void Initialize()
        {
            value = "0pt";
            hRule = null;
        }
    }
}
