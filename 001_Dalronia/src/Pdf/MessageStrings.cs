/*
 * Shared string constants for messages and their source name.
 */
namespace Dalronia.Pdf
{
	internal sealed class MessageStrings
  {
    public const string MissedCharacter = "Missed character";

    public const string SourceName = "Dalronia.PDFP";
  }
}
