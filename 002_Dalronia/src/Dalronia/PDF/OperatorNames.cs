/*
 * Holds the PDF content-stream operator tokens as string constants, so code that writes paths,
 * colours, clipping, graphics state and marked content uses one shared spelling for each operator.
 * Most of the constant names follow the operator's meaning in the PDF specification.
 */
namespace Dalronia.Pdf
{
    internal class OperatorNames
    {
        public const string FillAndStroke = "B";
        public const string FillAndStrokeEvenOdd = "B*";
        public const string CloseFillAndStroke = "b";
        public const string BeginMarkedContent = "BDC";
        public const string CurveTo = "c";
        public const string ClosePath = "h";
        public const string SetDashPattern = "d";
        public const string InvokeXObject = "Do";
        public const string EndMarkedContent = "EMC";
        /// <summary>
        /// "F" is the older PDF spelling of "f" and fills with the same nonzero winding rule.
        /// </summary>
        public const string FillNonZeroLegacy = "F";
        public const string SetFillColorSpace = "cs";
        public const string SetFillColorN = "scn";
        public const string FillNonZero = "f";
        public const string FillEvenOdd = "f*";
        public const string SetCmykFill = "k";
        public const string SetGrayFill = "g";
        public const string SetRgbFill = "rg";
        public const string SetGraphicsState = " gs";
        public const string LineTo = "l";
        public const string SetLineCap = "J";
        public const string SetLineJoin = "j";
        public const string SetLineWidth = "w";
        public const string SetMiterLimit = "M";
        public const string MoveTo = "m";
        public const string EndPath = "n";
        public const string SaveState = "q";
        public const string RestoreState = "Q";
        public const string AppendRectangle = "re";
        public const string CloseAndStroke = "s";
        public const string Stroke = "S";
        public const string SetCmykStroke = "K";
        public const string SetGrayStroke = "G";
        public const string SetRgbStroke = "RG";
        public const string SetStrokeColorSpace = "CS";
        public const string SetStrokeColorN = "SCN";
        /// <summary>
        /// "v" takes the current point as the first control point, and "y" takes the end point as
        /// the second.
        /// </summary>
        public const string CurveToInitial = "v";
        public const string CurveToFinal = "y";
        /// <summary>
        /// Both clip constants carry the clip operator followed by "n", so one write sets the clip
        /// and also ends the current path without painting it.
        /// </summary>
        public const string ClipNonZero = "W n";
        public const string ClipEvenOdd = "W* n";
    }
}
