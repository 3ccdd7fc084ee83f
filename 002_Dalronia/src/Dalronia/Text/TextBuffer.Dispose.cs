namespace Dalronia.Text
{
    public partial class TextBuffer
    {
        /// <summary>
        /// Marks the buffer disposed (reference count -1): AddReference then throws and Release does
        /// nothing. The cached layout iterator is dropped.
        /// </summary>
        public void Dispose()
        {
            referenceCount = -1;
            layoutCache = null;
        }
    }
}
