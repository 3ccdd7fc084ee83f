/*
 * Holds the per-kind layout settings of a layout cell: two flags and an element kind fixed by the
 * constructor, two flags that start false and are set later, and a factory for the cell's child
 * container. Most properties are aliases that expose the same four flags under the names different
 * layout stages read them by, so one field can answer several questions. Subclasses must supply
 * CreateMargins, which builds the cell's margins from the cell and the layout state.
 */
using System;

using Dalronia.Core.Codes;

namespace Dalronia.Formatting.Layout
{
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
    public abstract class BaseMarginFormatter
    {
        /// <summary>
        /// AllowsText is read through HasTextContent, IsBlock, IsSplittable and BalanceRows, so
        /// changing it changes all four answers at once.
        /// </summary>
        protected internal bool AllowsText;
        protected internal bool AllowsChildren;
        /// <summary>
        /// These two start false; in this class they change only through the IsPositioned and
        /// IsFloated setters.
        /// </summary>
        protected internal bool clipped;
        protected internal bool withMargins;

        protected internal ElementKind Kind;

        protected internal BaseMarginFormatter(bool allowsText, bool allowsChildren, ElementKind kind) 
        {
            this.AllowsText = allowsText;
            this.AllowsChildren = allowsChildren;
            this.Kind = kind;
        }

        [FieldMarker]
        protected internal virtual EmptyEnumerable CreateChildGrid([FieldMarker]CellLayout element)
        {
            // Container kinds get a new ElementCollection on every call, Text and Image share the
            // single empty instance, and PageGroup gets a PageElement.
            switch (Kind)
            {
                case ElementKind.Text:
                case ElementKind.Image:
                    return EmptyEnumerable.Empty;

                case ElementKind.Page:
                case ElementKind.Field:
                case ElementKind.Container:
                case ElementKind.Row:
                case ElementKind.Wrapper:
                case ElementKind.Block:
                case ElementKind.Root:
                case ElementKind.Tab:
                    return new ElementCollection();

                case ElementKind.PageGroup:
                    return new PageElement();

                case ElementKind.Fixed:
                    // Fixed cells return null, so a caller must handle a null child container.
                    return null;

                default:
                    // Any kind not listed, Undefined included, throws, so transparent elements
                    // must not reach this method.
                    throw new InvalidOperationException("Invalid type.");
            }
        }

        /// <summary>
        /// The margins, borders and paddings of a layout cell of this kind (CellLayout's Extents); each
        /// preset builds them from the cell's source.
        /// </summary>
        [FieldMarker]
        protected internal abstract ContentMargins CreateMargins([FieldMarker]CellLayout owner, [FieldMarker]LayoutState state);

        /// <summary>The first constructor flag as the presets and the cell layout read it (block-level).</summary>
        public bool IsBlock
        {
            get { return AllowsText; }
        }

        /// <summary>The second constructor flag as the presets and the cell layout read it (inline).</summary>
        public bool IsInline
        {
            get { return AllowsChildren; }
        }

        public bool HasTextContent
        {
            get { return AllowsText; }
        }

        public bool HasChildContent
        {
            get { return AllowsChildren; }
        }

        public ElementKind Type
        {
            get { return Kind; }
        }

        /// <summary>
        /// The fourth and third flags as CellLayout.Core reads them: its inline-content placement
        /// and SkipContent are LayoutBox's with Style.IsTerminal and ArrangeFixed's Style.IsDeferred.
        /// </summary>
        public bool HasInlineContent
        {
            // HasInlineContent, IsFloated, IsFloat and IsFlow all return this same field, so
            // setting IsFloated also flips the other three.
            get { return withMargins; }
        }

        public bool IsSkippable
        {
            // IsSkippable, IsPositioned, IsAbsolute and IsFixed all return clipped, so setting
            // IsPositioned also flips the other three.
            get { return clipped; }
        }

        /// <summary>
        /// The two flags the constructor leaves clear: a float (its box is placed through the
        /// cell's float placement, CellSpec: IsFloat) and an absolutely positioned box (IsAbsolute). The
        /// block formatters set them when they build a formatter for such an element.
        /// </summary>
        public bool IsFloated
        {
            get { return withMargins; }
            set { withMargins = value; }
        }

        public bool IsFloat
        {
            get { return withMargins; }
        }

        public bool IsPositioned
        {
            get { return clipped; }
            set { clipped = value; }
        }

        public bool IsAbsolute
        {
            get { return clipped; }
        }

        /// <summary>The kind under the name the block formatters read it by.</summary>
        public ElementKind Category
        {
            get { return Kind; }
        }

        /// <summary>
        /// An anonymous element (kind Undefined, made around loose content) is passed over when
        /// the layout looks for the container that holds a position.
        /// </summary>
        public bool IsTransparent
        {
            get { return Kind == ElementKind.Undefined; }
        }

        /// <summary>
        /// The flags under the names the float re-measuring (StageStack) and the row balancing
        /// (CellLayout.SpannedCells) read them by: a float (its CellSpec carries the float's own stage stack),
        /// splittable as the first constructor flag says (gen A's descriptor names that parameter
        /// getPossiblySplitted; its row balancing tests the same flag), and not absolutely placed.
        /// </summary>
        public bool IsFlow
        {
            get { return withMargins; }
        }

        public bool IsSplittable
        {
            get { return AllowsText; }
        }

        public bool IsFixed
        {
            get { return clipped; }
        }

        public bool BalanceRows
        {
            get { return AllowsText; }
        }

    }
}
