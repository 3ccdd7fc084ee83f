using System;

namespace Dalronia
{
    /// <summary>
    /// A shared, reference-counted object (TextBuffer): AddReference and Release count its
    /// holders; a count of -1 means it has been disposed.
    /// </summary>
    public interface IResettable : IDisposable
    {
        int ReferenceCount { get; }

        void AddReference();

        void Release();
    }
}
