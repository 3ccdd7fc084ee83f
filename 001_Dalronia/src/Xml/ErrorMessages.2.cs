/*
 * Collects the fixed message texts and the library name as compile-time constants, so the same
 * wording can be shared wherever errors are reported.
 */
using System.Xml;
using System.Runtime.Serialization.Formatters.Soap;
using System.EnterpriseServices;

namespace Dalronia.Xml
{
	internal sealed class ErrorMessages
	{
		public const string InvalidColorMessage = "Invalid color attribute value";
		public const string InvalidIntegerMessage = "Invalid integer attribute value";
		public const string InvalidNumberMessage = "Invalid number attribute value";
		public const string InvalidLengthMessage = "Invalid length attribute value";
		public const string InternalErrorMessage = "Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem";
		/// <summary>
		/// Ends with a space, so text appended after it stays separated.
		/// </summary>
		public const string ParsingFailedMessage = "Parsing failed: incorrect XML file ";
		public const string TransformFailedMessage = "XSL transformation failed: incorrect XSL or XML file";
		public const string PercentNotRefinedMessage = "Using XmlLength.ToDouble( percents ) in not-refined tree";
		public const string LibraryName = "Dalronia.Xml";
	}
}
