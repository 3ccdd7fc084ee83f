namespace Dalronia.PresentationExport{
    // The EMU-per-point unit of the presentation readers, moved unchanged from PresentationDocument.cs into a part of its own,
    // without the base class, so that the line style reader (StrokedShape.LineStyle.cs) does not need the rest of the document.
    internal partial class PresentationDocument {
        public static int EmuPerPoint = 12700;
    }
}
