namespace Dalronia.BinaryData {
    internal enum ElementMatchRule
    {
        /// <summary>
        /// Begin is zero, so default(ElementMatchRule) is Begin.
        /// </summary>
        Begin = 0, Skip = 1, Finish = 2,
        /// <summary>
        /// The names the rule tables use: Ignore leaves an element out of a comparison, Disable
        /// turns merging off for the whole document.
        /// </summary>
        Ignore = Begin, Disable = Finish
    }
}
