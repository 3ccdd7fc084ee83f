namespace Dalronia.BinaryData {
    internal enum ElementMatchRule
    {
        /// <summary>
        /// Begin is zero, so default(ElementMatchRule) is Begin.
        /// </summary>
        Begin = 0, Skip = 1, Finish = 2
    }
}
