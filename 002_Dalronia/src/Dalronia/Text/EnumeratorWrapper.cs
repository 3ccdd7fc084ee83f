using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Text
{
    /// <summary>
    /// Lets foreach walk an enumerator: every GetEnumerator call hands back the one enumerator it wraps.
    /// </summary>
    internal class EnumeratorWrapper<T> : IEnumerable<T>
    {
        private readonly IEnumerator<T> enumerator;

        public EnumeratorWrapper(IEnumerator<T> enumerator)
        {
            this.enumerator = enumerator;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return enumerator;
        }
    }
}
