/*
 * Fixed message texts for errors and warnings raised while converting WordML. SourceName is passed
 * as the source with each reported Error or Warning.
 */
namespace Dalronia.WordML
{
	internal sealed class WordMlMessages
	{
		/// <summary>
		/// Used when loading or reading the XML throws an XmlException.
		/// </summary>
		public const string ParseErrorMessage		= "Error while parsing WordML tree";
		/// <summary>
		/// A text that ends with a space keeps a gap before the "in &lt;element...&gt;" part that
		/// ElementLocation.ToString adds after a message.
		/// </summary>
		public const string UnknownAttributeValueMessage		= "unknown attributes value is used ";
		public const string UnsupportedAttributeValueMessage		= "unsupported attributes value is used ";
		public const string VmlLineUnsupportedMessage		= "VML \"v:line\" unsupported ";
		public const string VmlRectUnsupportedMessage		= "VML \"v:rect\" unsupported ";
		public const string FramePrUnsupportedMessage		= "framePr tag unsupported ";
		/// <summary>
		/// Reported as a Warning when building the bookmark tree throws.
		/// </summary>
		public const string BookmarkMakerFailedMessage		= "bookmarkMaker failed ";
		public const string UnsupportedAttributeReplacedWithDoubleMessage       = "unsupported attribute value is used, replaced with double ";
		public const string UnsupportedAttributeReplacedWithGrooveMessage       = "unsupported attribute value is used, replaced with groove ";
		public const string NullWValAttributeMessage		= "Incorrect tag. Null returned in w:val attribute.Used default instead";
		public const string NestedParagraphMessage		= "Incorrect tag p used inside p.";

		public const string SourceName		= "Dalronia.WordML";
	}
}
