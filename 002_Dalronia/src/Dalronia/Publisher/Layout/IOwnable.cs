using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Layout
{
    /// <summary>
    /// What an item opened in an IProcessingContext belongs to; Open gives it the item's canvas.
    /// </summary>
    public interface IOwnable
    {
        GraphicsContext Source { get; set; }
    }
}
