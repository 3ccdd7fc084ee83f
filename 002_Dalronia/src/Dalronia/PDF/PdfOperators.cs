/*
 * Holds PDF content-stream text operators as string constants, most ending in a newline so they
 * can be appended directly after their operands.
 */
namespace Dalronia.PDF
{
    internal class PdfOperators
    {
        public const string BeginText = "BT\n";
        /// <summary>
        /// Same text as BeginText.
        /// </summary>
        public const string BeginTextAlt = "BT\n";
        public const string CharacterSpacing = "Tc\n";
        public const string EndText = "ET\n";
        public const string Font = "Tf\n";
        public const string TextLeading = "TL\n";
        public const string NextLine = "'";
        public const string NextLineWithSpacing = "\"\n";
        public const string TextRenderingMode = "Tr\n";
        public const string TextRise = "Ts\n";
        public const string HorizontalScaling = "Tz\n";
        public const string NewLine = "T*\n";
        public const string MoveText = "Td\n";
        public const string MoveTextSetLeading = "TD\n";
        public const string ShowText = "Tj\n";
        public const string ShowTextArray = "TJ\n";
        public const string SetTextMatrix = "Tm\n";
        public const string WordSpacing = "Tw\n";
    }
}
