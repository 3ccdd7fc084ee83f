using Dalronia.Collections;

namespace Dalronia.Text
{
    /// <summary>
    /// The backward step of a text buffer's lists, the mirror of GrowableList.NextIndex, for
    /// FilteredCursor.MovePrevious.
    /// </summary>
    internal static class GrowableListSteps
    {
        /// <summary>
        /// The index before <paramref name="index"/>: from the first element (0) the cursor steps to
        /// -2, the position before the first element that start cursors hold; -1 (no position, past
        /// the end) steps to the last element; from -2 there is nothing before, so -1.
        /// </summary>
        public static int PreviousIndex<T>(this GrowableList<T> list, int index)
        {
            if (index == -1)
            {
                return list.LastIndex();
            }
            if (index == -2)
            {
                return -1;
            }
            return index == 0 ? -2 : index - 1;
        }
    }
}
