/*
 * Reads the w:type of a w:tblLayout element, lower-cased, and keeps it only when it is "fixed".
 * Any other given value is reported as a warning and cleared to null.
 */
using System;
using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Table layout (w:tblLayout).
    /// </summary>
    internal class TableLayout
    {
        //
        //Properties start
        //
        
        private string type; //table layout type

        //
        //Properties end
        //

        //
        // Constructors
        //
        public TableLayout() 
        {
            Reset();
        }

        public TableLayout(TableLayout source) 
        {
            Reset();

            if (source == null)
            {
                return;
            }

            // source is declared as TableLayout, so source.GetType() resolves to the
            // string-returning method below rather than Object.GetType.
            type = source.GetType();
        }

        public TableLayout(WordMlReader reader) 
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
                string _sw_p_w_type = null;

                _sw_p_w_type = reader.GetAttribute("w:type");
                // ToLower makes the check below case-insensitive, so "Fixed" is kept as "fixed".
                if (_sw_p_w_type != null && _sw_p_w_type.Length != 0)
                    type = _sw_p_w_type.ToLower();
            }
            // A missing or empty w:type leaves type null with no warning. Any other value, for
            // example "autofit" or "Autofit" after lower-casing, adds a warning and is cleared by
            // Reset.
            if (type != null && type != "fixed")
            {
                (reader.Resources).Warnings.Add(new Warning(    "unsupported attributes value is used ",
                                                "Dalronia.WordML",
                                                ElementLocation.Create(reader, type)));
                Reset();
            }
            reader.MoveToElement();
        }

        /// <summary>
        /// Hides Object.GetType for callers holding a TableLayout reference. Through an
        /// object-typed reference, the runtime type is returned instead.
        /// </summary>
        public string GetType()
        {
            return this.type;
        }
        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            type = null;
        }
        #endregion
    }
}
