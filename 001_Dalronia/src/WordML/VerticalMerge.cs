using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Merged cell marker (w:vmerge, w:hmerge).
    /// </summary>
    internal class VerticalMerge
    {
        //
        //Properties start
        //

        //
        //Merged cell element
        //

        //value: "continue" - this cell continues a merged cell
        //started by a preceding cell and its contents are ignored;
        //"restart" - this cell starts a new group of merged cells.

        private string value;

        //
        //Properties end
        //

        //
        // Constructors
        //
        public VerticalMerge() 
        {
            Reset();
        }

        public VerticalMerge(VerticalMerge source) 
        {
            Reset();

            if (source == null)
            {
                return;
            }

            value = source.GetValue();
        }

        public VerticalMerge(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        
        protected void ReadXml(WordMlReader reader)
        {
            // A merge element with no w:val means "continue". An object that was never read keeps
            // "restart" from Reset.
            value = "continue";
            if( reader.HasAttributes )
            {
                string _sm_w_val = null;

                _sm_w_val = reader.GetAttribute("w:val");
                if (_sm_w_val != null && _sm_w_val.Length != 0)
                    value = _sm_w_val;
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
            // "restart" is the value used when copying from a null source or building an instance
            // directly.
            this.value = "restart";
        }
        #endregion
    }
}
