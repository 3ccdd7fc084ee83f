/*
 * Carries one cell's format settings as public fields, including flags, an indent and a BorderSpec
 * for each of the four sides.
 */
namespace Dalronia.Office.Records {

    /// <summary>
    /// This is a struct, so assigning or passing it copies every field. Changes made to a copy do
    /// not reach the original.
    /// </summary>
    public struct CellFormat {
        public byte Level;
        public CellFormatting.HorizontalAlignment Alignment;
        public CellFormatting.VerticalMerge Border;
        public CellFormatting.FillPattern Fill;
        public CellFormatting.WidthType Protection;
        public bool Locked;
        public bool Hidden;
        public bool Wrapped;
        public short IndentLevel;
        public BorderSpec TopColor;
        public BorderSpec LeftColor;
        public BorderSpec BottomColor;
        public BorderSpec RightColor;
    }
}
