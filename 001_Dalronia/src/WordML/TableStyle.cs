/*
 * Holds the style identifier given by the w:val attribute of a w:tblStyle element. It is null when
 * the attribute is missing or empty, or when the object is made without a reader value.
 */
using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Reference to a table style (w:tblStyle).
    /// </summary>
    internal class TableStyle
    {
       //
        //Properties start
        //

        private string value; //style identifier

        //
        // Constructors
        //
        public TableStyle() 
        {
            Reset();
        }

        public TableStyle(TableStyle source) 
        {
            // Reset first, so a null source leaves value null.
            Reset();

            if (source == null)
            {
                return;
            }

            value = source.GetValue();
        }

        public TableStyle(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        /// <summary>
        /// Sets value directly without Reset. A null styleValue leaves value null, the same result
        /// Reset would give.
        /// </summary>
        public TableStyle(string styleValue)
        {
            value = styleValue;
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            if( reader.HasAttributes )
            {
                string _sw_p_w_fval = null;

                _sw_p_w_fval = reader.GetAttribute("w:val");
                // An empty w:val is ignored, so value keeps its null from Reset rather than
                // becoming "".
                if (_sw_p_w_fval != null && _sw_p_w_fval.Length != 0)
                    value = _sw_p_w_fval;
            }

            reader.MoveToElement();
        }

        public string GetValue()
        {
            return this.value;
        }

        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            this.value = null;
       }
        #endregion
    }
}
