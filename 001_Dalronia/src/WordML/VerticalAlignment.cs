using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Vertical alignment of cell content (w:vAlign).
    /// </summary>
    internal class VerticalAlignment
    {
        //
        //Properties start
        //

        //
        //vertical allign
        //

        //
        //htis element specify the vertical allignment of text within the current
        //through all the contenet that it is comprised of. This element allows
        //the choice of top, centered and bottom vertical allignment within the cell.
        //value: top, center, bottom
        //
        private string value;

        //
        //Properties end
        //

        //
        // Constructors
        //
        public VerticalAlignment() 
        {
            Reset();
        }

        public VerticalAlignment(VerticalAlignment source) 
        {
            Reset();

            if (source == null)
            {
                return;
            }

            value = source.GetValue();
        }

        public VerticalAlignment(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            
            if( reader.HasAttributes )
            {
                string _sw_p_w_val = null;

                // An empty w:val is ignored, and value stays null.
                _sw_p_w_val = reader.GetAttribute("w:val");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    value = _sw_p_w_val;

                // top and bottom are renamed to before and after; center is passed through
                // unchanged.
                if (value == "top")
                    value = "before";
                if (value == "bottom")
                    value = "after";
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
