namespace Dalronia.Dom.Nodes
{
	using System;

	/// <summary>
	/// Checks the text of a PDF name. Any byte but NUL may stand in a name (delimiters and white
	/// space are written as #xx), so only a missing text and a NUL char are refused.
	/// </summary>
	internal sealed class NameValidator
	{
		private NameValidator() { }

		/// <summary>
		/// Null when the name is valid, else the exception to throw.
		/// </summary>
		public static Exception Validate(string name)
		{
			if (name == null)
				return new ArgumentNullException("name", "A PDF name needs a text");
			if (name.IndexOf('\0') >= 0)
				return new ArgumentException("A PDF name can not hold a NUL character", "name");
			return null;
		}
	}
}
