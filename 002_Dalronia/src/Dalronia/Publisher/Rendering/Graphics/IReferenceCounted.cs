namespace Dalronia
{
    /// <summary>
    /// A shared drawing object (fill and stroke settings, colours, canvases) counted by its
    /// holders: AddRef when a holder keeps it, Release when it lets go; RefCount is -1 once the
    /// object is disposed.
    /// </summary>
    public interface IReferenceCounted
    {
        void AddRef();

        void Release();

        int RefCount { get; }
    }
}
