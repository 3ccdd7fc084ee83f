namespace Ui.Rendering
{
    /// <summary>
    /// Look a control is painted in. MenuItem and IDE2005 take their colours from the theme cache
    /// (see ColorScheme); the Office 2007 styles use their own fixed palettes. The values index
    /// the TabControl's per-style metrics rows (six rows), so there are six of them.
    /// </summary>
    public enum VisualStyle
    {
        MenuItem,
        Button2,
        IDE2005,
        Office2007Blue,
        Office2007Silver,
        Office2007Black,
    }

    /// <summary>
    /// Direction a control lays out its content in.
    /// </summary>
    public enum Orientation2
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Side of a rectangle, e.g. where a button places its text next to the image.
    /// </summary>
    public enum Edge
    {
        Top,
        Left,
        Bottom,
        Right,
    }

    /// <summary>
    /// How a button behaves and draws: PushButton clicks, Themed stays pushed as a toggle and
    /// takes the theme colours, Flat draws its border only when hot.
    /// </summary>
    public enum ButtonType
    {
        PushButton,
        Themed,
        Flat,
    }

    /// <summary>
    /// Side of a frame left open, e.g. where an opened menu item joins its drop-down.
    /// </summary>
    public enum Borders
    {
        None,
        Top,
        Left,
        Bottom,
        Right,
    }
}

namespace Ui.Rendering
{
    /// <summary>
    /// Raised before and after a collection is cleared.
    /// </summary>
    public delegate void ButtonsClearedHandler();

    /// <summary>
    /// Raised around inserting or removing the item at index.
    /// </summary>
    public delegate void ButtonAddedHandler(int index, object value);
}
