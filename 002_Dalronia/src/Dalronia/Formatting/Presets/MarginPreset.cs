/*
 * Supplies shared margin presets and builds a laid-out cell's content margins from them. Each
 * static preset is a single instance shared by every user, set up through the base constructor
 * and, for some, the clipped and withMargins fields. CreateMargins first sends cells with no XML
 * source to a CreateBox call with fixed flags. It then switches on Kind: some kinds get zero or
 * empty margins built here, and the others delegate to the cell's ReportFormatter.CreateBox with
 * preset-dependent flags.
 */
using System;

using Dalronia;
using Dalronia.Xml;
using Dalronia.Formatting;
using Dalronia.Formatting.Layout;

namespace Dalronia.Formatting.Presets
{
    using Vector = Dalronia.Formatting.EdgeValues;
    /// <summary>
    /// Shared margin presets for the layout kinds of a page. Each preset fixes whether the element
    /// acts as a container and whether it is inline, and names the element kind that picks its
    /// branch in CreateMargins.
    /// </summary>
    public class MarginPreset : BaseMarginFormatter
    {
        protected internal MarginPreset(bool container, bool inline, ElementKind kind)
            : base(container, inline, kind)
        {
        }

        public static MarginPreset Image = new MarginPreset(false, true, ElementKind.Image);
        public static MarginPreset ImageClipped = new MarginPreset(false, false, ElementKind.Image) { clipped = true };
        public static MarginPreset Text = new MarginPreset(false, true, ElementKind.Text);
        /// <summary>
        /// Field has no case in CreateMargins, so this preset, like Text, Tab and LinePreset, is
        /// handled by the default branch.
        /// </summary>
        public static MarginPreset ParagraphPreset = new MarginPreset(true, false, ElementKind.Field);
        public static MarginPreset ShapePreset = new MarginPreset(true, false, ElementKind.Row);
        /// <summary>
        /// This preset shares the Row branch with ShapePreset, so its differing flags matter only
        /// through the IsBlock and IsInline arguments passed to CreateBox.
        /// </summary>
        public static MarginPreset ShapeTrailingPreset = new MarginPreset(false, true, ElementKind.Row);
        public static MarginPreset NoMarginPreset = new MarginPreset(false, false, ElementKind.Wrapper);
        public static MarginPreset OutlinePreset = new MarginPreset(false, false, ElementKind.Block);
        public static MarginPreset HiddenPreset = new MarginPreset(true, false, ElementKind.Root);
        public static MarginPreset FramePreset = new MarginPreset(false, false, ElementKind.Frame);
        public static MarginPreset LinePreset = new MarginPreset(true, false, ElementKind.Page);
        public static MarginPreset ContainerPreset = new MarginPreset(true, false, ElementKind.Fixed);
        public static MarginPreset GroupPreset = new MarginPreset(true, false, ElementKind.Container);
        public static MarginPreset Tab = new MarginPreset(false, true, ElementKind.Tab);
        /// <summary>
        /// Unlike Image, this preset is a block container with withMargins and clipped both set, so
        /// CreateMargins sees IsBlock=true and IsInline=false for it.
        /// </summary>
        public static MarginPreset ImageWithMargins = new MarginPreset(true, false, ElementKind.Image) { withMargins = true, clipped = true };
        public static MarginPreset ContainerWithMargins = new MarginPreset(true, false, ElementKind.Fixed) { withMargins = true, clipped = true };

        protected internal override ContentMargins CreateMargins(CellLayout cell,
             LayoutState state)
        {
            // Casting through object compiles for any style type, but it throws
            // InvalidCastException at run time if style is not a ReportFormatter. The same double
            // cast turns the cell into a ContentBlock below.
            ReportFormatter formatter = (ReportFormatter)(object)cell.style;
            IXmlNode source = cell.xmlSource;

            // A cell without an XML source gets a CreateBox call with fixed flags instead of the
            // preset's IsBlock and IsInline. Row is excluded and goes on to its own branch, which
            // then passes a null source.
            if (source == null && Kind != ElementKind.Row)
            {
                return formatter.CreateBox(source, (ContentBlock)(object)cell, true, false, false, false, false, state);
            }
            switch (Kind)
            {
                case ElementKind.Wrapper:
                    return new ContentMargins(cell,
                        new Vector(),
                        new SingleValue<Margin>(
                                new LengthMargin(0d, false, true)));

                case ElementKind.Block:
                case ElementKind.Root:
                    return new ContentMargins(cell, new Vector(),
                        SideMap<Margin>.FromStartEnd(cell.Span,
                        new StackedMargin(TextData.Empty),
                        new StackedMargin(TextData.Empty),
                        new LengthMargin(0d, false, true),
                        new LengthMargin(0d, false, true)));

                case ElementKind.Fixed:
                    return formatter.CreateBox(source, (ContentBlock)(object)cell, IsBlock, IsInline, true, false, false, state);

                case ElementKind.Container:
                    // A Container directly inside a Fixed parent gets false for the fifth
                    // CreateBox argument instead of true. cell.Parent must not be null here.
                    if (cell.Parent.Definition.Type == ElementKind.Fixed)
                        return formatter.CreateBox(source, (ContentBlock)(object)cell, IsBlock, IsInline, false, true, true, state);
                    return formatter.CreateBox(source, (ContentBlock)(object)cell, IsBlock, IsInline, true, true, true, state);

                case ElementKind.Image:
                case ElementKind.Row:
                case ElementKind.Frame:
                    return formatter.CreateBox(source, (ContentBlock)(object)cell, IsBlock, IsInline, true, true, true, state);

                default:
                    // IsBlock is tested before IsInline, so a preset reporting both takes the
                    // block path.
                    if (IsBlock)
                    {
                        return formatter.CreateBox(source, (ContentBlock)(object)cell, true, false, true, true, true, state);
                    }
                    if (IsInline)
                    {
                        // Inline cells use the parent's span and list the zero length margins
                        // before the empty stacked ones, which is the reverse of the Block and
                        // Root case.
                        return new ContentMargins(cell, new Vector(), SideMap<Margin>.FromStartEnd(cell.Parent.Span,
                            new LengthMargin(0d, false, true),
                            new LengthMargin(0d, false, true),
                            new StackedMargin(TextData.Empty),
                            new StackedMargin(TextData.Empty)));
                    }
                    return new ContentMargins(cell, new Vector(),
                        new SingleValue<Margin>(new LengthMargin(0d, false, true)));
            }
        }
    }
}
