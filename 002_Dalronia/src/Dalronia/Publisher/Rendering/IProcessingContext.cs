using Dalronia.Publisher.Layout;

namespace Dalronia.Publisher.Rendering
{
    using PageBounds = Dalronia.BoundingBox;

    /// <summary>
    /// Where an input format places what it reads (a page list, a form for an image frame): Open
    /// starts an item within the bounds and hands its canvas to the owner, Restore and Close end
    /// it; Source is the canvas to draw on, or null when the item gets none.
    /// </summary>
    public interface IProcessingContext
    {
        int Open(PageBounds bounds, IOwnable owner);

        void Restore(int level, IOwnable owner);

        void Close(int level);

        GraphicsContext Source { get; }

        bool IsSingle { get; }

        PublishingContext Factory { get; }

        Log Log { get; }

        PageBuilder Parent { get; set; }
    }
}
