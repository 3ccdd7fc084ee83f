/*
 * Reads the w:val of a w:jc element and keeps it only if it ends up as left, right, center or
 * both; any other result is reported as a warning and cleared to null.
 */
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// Table alignment (w:jc).
	/// </summary>
	internal class Justification
	{
        //
        //Properties start
        //
        
        private string value; //left, right, center, both

        //
        //Properties end
        //

        //
        // Constructors
        //
        public Justification() 
        {
            Reset();
        }

        public Justification(Justification source) 
        {
            Reset();

            if (source == null)
            {
                return;
            }

            value = source.GetValue();
        }

        public Justification(WordMlReader reader) 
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

                _sw_p_w_val = reader.GetAttribute("w:val");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    value = _sw_p_w_val;
            }

            // A fixed set of kashida, distribute, list-tab and thai-distribute values is mapped
            // onto "right" before the check below. For example, "distribute" is stored as "right"
            // with no warning.
            if (value == "medium-kashida" || value == "distribute" ||
                value == "list-tab" || value == "high-kashida" ||
                value == "low-kashida" || value == "thai-distribute")
            {
                value = "right";
            }

            // Any other value adds a warning to the reader's resources and is cleared by Reset.
            // This includes a missing or empty w:val, because value is then still null, so a bare
            // <w:jc/> also adds a warning.
            if (value != "right" 
                && value != "center" 
                && value != "left" 
                && value != "both")
            {
                (reader.Resources).Warnings.Add(new Warning(    "unsupported attributes value is used ",
                                                "Dalronia.WordML",
                                                ElementLocation.Create(reader, value)));
                Reset();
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
