/*
 * Holds fixed message text for bad attribute values, parsing and XSL transformation failures, plus
 * the library name; as const fields, their values are copied into each assembly that uses them at
 * build time.
 */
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
	/// The trailing space is part of the constant.
	/// </summary>
	public const string ParsingFailedMessage = "Parsing failed: incorrect XML file ";
	public const string XslTransformFailedMessage = "XSL transformation failed: incorrect XSL or XML file";
	public const string NotRefinedTreePercentMessage = "Using XmlLength.ToDouble( percents ) in not-refined tree";
	public const string XmlLibraryName = "Dalronia.Xml";
}
}
