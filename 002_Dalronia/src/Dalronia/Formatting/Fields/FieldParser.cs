using System;
using System.Text;
using Dalronia.Formatting.Fields;

namespace Dalronia.Formatting.Fields
{
	/// <summary>
	/// Collects the code of a field and builds the field from it.
	/// </summary>
	internal class FieldParser
	{
		public Field Field
		{
			get
			{
				return _field;
			}
			set
			{
				_field = value;
			}
		}
		private Field _field;


        public string Switches
        {
            get
            {
                return this._vmlName;
            }
            set
            {
                this._vmlName = value;
            }
        }
        private string _vmlName;

        public Dalronia.Xml.XmlNode SourceElement
        {
            get { return _attributes; }
            set { _attributes = value; }
        }
        private Dalronia.Xml.XmlNode _attributes;

        private DocumentPart _parser;
        private FieldCollection _wpjFile;

		/// <summary>
		/// The field's name.
		/// </summary>
		public string Name
		{
			get
			{
                if (_field != null)
                {
                    return _field.Name;
                }
                else
                {
                    return string.Empty;
                }
			}
		}

		/// <summary>
		/// The StringBuilder that collects the field's code.
		/// </summary>
		public StringBuilder Buffer
		{
			get { return _sbInstr; }
			set { _sbInstr = value; }
		}
		private StringBuilder _sbInstr = new StringBuilder();

		/// <summary>
		/// The current state.
		/// </summary>
		public FieldState State
		{
			get { return _state; }
			set { _state = value; }
		}
		private FieldState _state;

		/// <summary>
		/// Creates a new FieldParser.
		/// </summary>
		/// <param name="parser">The document part.</param>
        /// <param name="wpjFile">The field collection.</param>
		public FieldParser(DocumentPart parser, FieldCollection wpjFile)
		{
			_parser = parser;
            _wpjFile = wpjFile;
			// A new parser starts in Begin; Build moves it to Separated.
			_state = FieldState.Begin;
		}
        /// <summary>
        /// The field's result.
        /// </summary>
        public FieldResult Result
        {
            get { return _presentationState; }
            set { _presentationState = value; }
        }
        private FieldResult _presentationState;

		/// <summary>
		/// Creates the field from the collected code and returns its result.
		/// </summary>
		/// <returns>The field's result.</returns>
		public FieldResult Build()
		{
			// The field is created from the buffer's text as it stands now, so all code must be
			// appended before this call.
			_field = Field.Create(this.Buffer.ToString(), this._parser, _wpjFile);
            // Switches and SourceElement are copied onto the field after creation, so they must be
            // set before Build to take effect.
            _field.FormatSwitch = this._vmlName;
            _field.Content = this._attributes;

			_state = FieldState.Separated;
			// The result is stored as well as returned, so Result reads the same object
			// afterwards.
			return _presentationState = _field.CreateResult();
		}
        /// <summary>
        /// Supported field codes.
        /// </summary>
        private static string[] SupportedCodes = new string[] 
        { "FORMCHECKBOX", "PAGE", "PAGEREF", "MACROBUTTON", "FORMTEXT", "AUTONUM" };

		/// <summary>
		/// Checks for a complete field name.
		/// </summary>
		/// <param name="name">Field's name.</param>
		/// <returns>True if the specified name is valid, otherwise false.</returns>
        public static bool IsSupportedCode(string name)
        {
           // The comparison is ordinal and case-sensitive, so "page" is not supported while "PAGE"
           // is.
           foreach (string tmpName in SupportedCodes)
           {
               if (tmpName == name)
               {
                   return true;
               }
           }
           return false;
        }


	}
}
