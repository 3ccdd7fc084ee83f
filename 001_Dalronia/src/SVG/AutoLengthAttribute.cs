using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Keeps Length or Auto.
	/// </summary>
	internal class AutoLengthAttribute : LengthAttribute
	{
		/// <summary>
		/// true if value equals "Auto".
		/// </summary>
		private bool isAuto;

		/// <summary>
		/// Initializes with default values.
		/// </summary>
		/// <param name="document">Document</param>
		public AutoLengthAttribute( XmlLoader document ) : base (document)
		{
		}

		/// <summary>
		/// Initializes with given string.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="value">Value to parce</param>
		public AutoLengthAttribute( XmlLoader document, string value ): base ( document, value )
		{
		}

		protected override void Parse( string value )
		{
			// Only the exact lowercase string "auto" counts as auto; "Auto" or padded text goes to
			// length parsing. A null value throws here, before the base null check is reached.
			isAuto = ( value.Equals("auto") );
			if ( isAuto ) return; 
			base.Parse (value);
		}

		/// <summary>
		/// True if value equals "Auto".
		/// </summary>
		public bool IsAuto
		{
			get
			{
				return isAuto;
			}
		}
		/// <summary>
		/// sets default values
		/// </summary>
		protected override void InitDefaults()
		{
			// The base fields are not reset here, so an invalid value is treated as auto and keeps
			// whatever state the base parse left behind.
			isAuto=true;
		}

		/// <summary>
		/// Returns value as string "10pt" or "auto"
		/// </summary>
		/// <returns>Value as string</returns>
		public override string ToString()
		{
			if (IsAuto) return "auto";
			return base.ToString();
		}
	}
}
