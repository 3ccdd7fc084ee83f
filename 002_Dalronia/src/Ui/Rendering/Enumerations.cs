/*
 * Declares three UI enums: splitter placement with a None option, appearance property keys, and a
 * three-entry color scheme.
 */
namespace Ui.Rendering {

    public enum SplitterLayout
    {
        Top,
        Left,
        Bottom,
        Right,
        None
    }

    public enum AppearanceKey
    {
        Style,
        BackColor,
        Padding,
        Margin,
        Caption,
        Icon,
        Tag,
        Visibility,
        Enabled,
        Location,
        Size,
        FloatingInTaskBar,
        Anchor,
        Dock,
        Opacity,
        Tooltip,
        /// <summary>
        /// Length has the value 16, the number of keys above it, so it can size an array indexed by
        /// key.
        /// </summary>
        Length
    }

    public enum ColorScheme2
    {
        Blue,
        Silver,
        Black
    }
}
