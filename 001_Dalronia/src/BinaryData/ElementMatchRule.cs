namespace Dalronia.BinaryData {
    internal enum ElementMatchRule
    {
        /// <summary>
        /// Begin is zero, so default(ElementMatchRule) is Begin.
        /// </summary>
        Begin = 0, Skip = 1, Finish = 2,
        // The WordML run comparers (WRAnalyzer, BorderGroupConverter) name the other two rules by
        // what they do: Ignore leaves the node out of the comparison, Disable stops all merging.
        Ignore = Begin, Disable = Finish, n21B9 = Ignore
    }
}
