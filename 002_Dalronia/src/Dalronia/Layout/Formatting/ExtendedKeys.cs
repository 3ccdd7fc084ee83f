namespace Dalronia.Layout.Formatting
{
    using Dalronia.Numbering;
    using NumberedText = Dalronia.Styling.NumberedText;
    using StyleFont = Dalronia.Styling.Font;

    /// <summary>
    /// Style keys of a workbook cell that the Word keys (Numbering.Keys) do not have. Each key
    /// takes its number from the shared key counter, like the keys there.
    /// </summary>
    internal static class ExtendedKeys
    {
        /// <summary>The cell's text is scaled down to fit its width.</summary>
        public static Key<bool> ShrinkToFit = new Key<bool>();

        /// <summary>The number format of the cell's value.</summary>
        public static Key<NumberedText> NumberFormat = new Key<NumberedText>();

        /// <summary>The cell's font, as the workbook's style sheet gives it.</summary>
        public static Key<StyleFont> Font = new Key<StyleFont>();
    }
}
