/*
 * Shared layout presets, one static instance per combination of block and inline flags, element
 * kind and extra flags, that build the margins for a cell according to the preset's kind.
 * CreateMargins reads the cell's XML source, casts its style to FoLayoutBuilder and the cell to
 * LayoutBox, and passes a kind-specific set of boolean flags to the builder. Only the Margin kind
 * bypasses the builder and returns a fixed zero-length margin. Container cells choose their flags
 * by whether the parent's definition is of the Fixed kind.
 */
using Dalronia.Formatting;
using Dalronia.Formatting.Layout;
using Dalronia.Xml.Fo;

namespace Dalronia.Xml.Formatting {
    public class LayoutPreset : Dalronia.Formatting.Layout.BaseMarginFormatter {

        /// <summary>
        /// Image and Text are inline-only presets; the Text kind has no case in CreateMargins, so
        /// it falls to the default flags.
        /// </summary>
        public static LayoutPreset Image
          = new LayoutPreset(false, true,
            ElementKind.Image);

        public static LayoutPreset Text
          = new LayoutPreset(false, true,
            ElementKind.Text);

        public static LayoutPreset BlockPreset = new LayoutPreset(true, false, ElementKind.Field);

        /// <summary>
        /// Centered, Overlay and Hidden all use the Row kind, so they share the Row branch of
        /// CreateMargins, which forwards each preset's own block and inline flags.
        /// </summary>
        public static LayoutPreset CenteredPreset
          = new LayoutPreset(true, false,
            ElementKind.Row);

        public static LayoutPreset OverlayPreset
          = new LayoutPreset(false, true,
            ElementKind.Row);

        public static LayoutPreset FieldPreset
          = new LayoutPreset(false, false,
            ElementKind.Wrapper){isFixedHeight =
            true};

        public static LayoutPreset LabelPreset
          = new LayoutPreset(false, false,
            ElementKind.Block){isFixedHeight =
            true};

        public static LayoutPreset TitlePreset
          = new LayoutPreset(true, false,
            ElementKind.Root){isFixedHeight =
            true};

        public static LayoutPreset MarginPreset
          = new LayoutPreset(false, false,
            ElementKind.Margin){isFixedHeight =
            true};

        public static LayoutPreset ListPreset
          = new LayoutPreset(true, false,
            ElementKind.Page){isFixedHeight =
            true};

        /// <summary>
        /// Starts false for every preset; only Field, Label, Title, Margin, List, Container,
        /// CompactContainer, OverlayContainer and Hidden set it to true through their object
        /// initializers.
        /// </summary>
        internal bool isFixedHeight = false;

        public static LayoutPreset FlowPreset = new LayoutPreset(true, false, ElementKind.Fixed);

        public static LayoutPreset ContainerPreset
          = new LayoutPreset(true, false,
            ElementKind.Container){isFixedHeight
            = true};

        public static LayoutPreset CompactContainerPreset
          = new LayoutPreset(false, false,
            ElementKind.
            Container){IsCompact =
            true, isFixedHeight = true};

        public static LayoutPreset OverlayContainerPreset
          = new LayoutPreset(false, true,
            ElementKind.
            Container){isFixedHeight =
            true};

        public static LayoutPreset Tab = new LayoutPreset(false, true, ElementKind.Tab);

        public static LayoutPreset HiddenPreset
          = new LayoutPreset(true, false,
            ElementKind.Row){IsHidden =
            true, isFixedHeight = true};

        /// <summary>
        /// Reachable only from this assembly or from derived types; the static fields above are the
        /// instances this class itself provides.
        /// </summary>
        protected internal LayoutPreset(bool isBlock, bool isInline, ElementKind kind)
          : base(isBlock, isInline, kind) {
        }

        public bool IsLocked {
            get {
                return false;
            }
        }

        protected internal override Dalronia.Formatting.ContentMargins
          CreateMargins(
          Dalronia.Formatting.Layout.CellLayout cell, Dalronia.Formatting.LayoutState state) {
            IXmlNode node = cell.xmlSource;
            // The cast runs before the switch, so every kind, Margin included, needs a style that
            // is an FoLayoutBuilder; any other non-null style throws InvalidCastException.
            FoLayoutBuilder builder = (FoLayoutBuilder)cell.style;
            switch (Kind) {
            case ElementKind.Margin:
                return new Dalronia.Formatting.ContentMargins(cell,
                  new Vector(), new SingleValue<Dalronia.Formatting.Margin>(new Dalronia.Formatting.LengthMargin(0, false, true)));
            // Wrapper ignores the preset's block and inline flags and passes false for both; its
            // third flag is true only when the node's name id equals 642.
            case ElementKind.Wrapper:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              false, false,
            node.Name.Id == 642,
              true, true,
              state);
            // Block and Root, like Page and Field below, pass fixed flags: block true, everything
            // else false.
            case ElementKind.Block:
            case ElementKind.Root:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              true, false, false, false, false,
              state);
            case ElementKind.Page:
            case ElementKind.Field:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              true, false, false, false, false,
              state);
            // Image forwards the preset's own block and inline flags, followed by three true
            // flags.
            case ElementKind.Image:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              IsBlock, IsInline, true, true,
              true, state);
            // Tab hard-codes inline true and block false whatever the preset says.
            case ElementKind.Tab:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              false, true, true,
              true, true, state);
            case ElementKind.Row:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              IsBlock, IsInline, true,
              true, true,
              state);
            // Dereferences cell.Parent without a check, so a Container cell with no parent throws
            // NullReferenceException. Under a Fixed parent the first two extra flags become false
            // while the last stays true.
            case ElementKind.Container:
                if (cell.Parent.Definition.Type !=
                  ElementKind.Fixed) {
                    return builder.CreateMargins(node,
                                       (Dalronia.Xml.Formatting.LayoutBox)
                                       cell, IsBlock,
                                       IsInline, true,
                                       true, true,
                                       state);
                }
                return builder.CreateMargins(node,
                                   (Dalronia.Xml.Formatting.LayoutBox)cell,
                                   IsBlock, IsInline, false,
                                   false, true, state);
            // Fixed passes true, false, false for the three extra flags.
            case ElementKind.Fixed:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              IsBlock, IsInline, true,
              false,
              false, state);
            // Reached by Text and any other kind not listed above; all three extra flags are
            // false.
            default:
                return builder.CreateMargins(node,
              (Dalronia.Xml.Formatting.LayoutBox)cell,
              IsBlock, IsInline, false,
              false,
              false, state);
            }
        }
    }
}
