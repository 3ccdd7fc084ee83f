namespace Dalronia.Publisher.Layout
{
    /// <summary>
    /// An input format as DocumentPublisher registers it: looked up by Name.
    /// </summary>
    public interface INamed
    {
        string Name { get; }

        bool CanExport { get; }
    }
}
