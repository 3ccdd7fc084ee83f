/*
 * Holds PDF content-stream text operators as strings, all but NextLine ending in a newline; PDF
 * operators follow their operands, so "/F1 12 " + SetFont writes "/F1 12 Tf" and ends the line.
 */
namespace Dalronia.Pdf
{
    using System;
    
    class PdfTextOperators
    {
    	public const String BeginText = "BT\n";
		public const String BeginTextAlt = "BT\n";
		public const String SetCharSpacing = "Tc\n";
		public const String EndText = "ET\n";
		public const String SetFont = "Tf\n";
		public const String SetLeading = "TL\n";
		public const String NextLine = "'";
		public const String NextLineWithSpacing = "\"\n";
		public const String SetRenderMode = "Tr\n";
		public const String SetRise = "Ts\n";
		public const String SetHorizontalScale = "Tz\n";
		public const String MoveToNextLine = "T*\n";
		public const String MoveText = "Td\n";
		public const String MoveTextSetLeading = "TD\n";
		public const String ShowText = "Tj\n";
		public const String ShowTextArray = "TJ\n";
		public const String SetTextMatrix = "Tm\n";
		public const String SetWordSpacing = "Tw\n";
    	
    }
}
