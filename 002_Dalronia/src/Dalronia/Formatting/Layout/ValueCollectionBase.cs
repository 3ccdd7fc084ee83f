namespace Dalronia.Formatting.Layout
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Base of the child collections of a layout area (AreaRows, TagValueCollection): each gives
    /// its areas in order through GetEnumerator.
    /// </summary>
    internal abstract class ValueCollectionBase : IEnumerable<LayoutArea>
    {
        public abstract IEnumerator<LayoutArea> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
