/*
 * Maps each element's layout policy to the box model built for a layout box, choosing the
 * arguments of the formatter's box factory by content kind. Shared static instances pair a kind
 * with whether the element accepts children and whether it is positioned. BuildFormatting reads
 * the source node and formatter from the box, adjusts the two flags, then switches on the kind;
 * every kind except page goes through DocumentFormatter.CreateBox with a different set of three
 * trailing switches.
 */
using System;
using Margin = Dalronia.Formatting.Margin;

using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;


namespace Dalronia.Xml.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    internal class ElementLayoutPolicy : ElementDescriptor
    {
        protected internal ElementLayoutPolicy(bool acceptsChildren, bool positioned, ContentKind kind)
            : base(acceptsChildren, positioned, kind) { }

        /// <summary>
        /// Requires box.Options to be a DocumentFormatter and, for every kind but Page, box to be a
        /// TableCellBox, since both are cast without a check.
        /// </summary>
        protected internal override BoxModel BuildFormatting(Dalronia.Formatting.Layout.LayoutBox box, ContextState state)
        {
            IXmlNode content = box.Source;
            DocumentFormatter formatter = (DocumentFormatter)box.Options;
            // True for any non-ContentElement node, but a ContentElement counts only when it wraps
            // a SourceNode; a null Source always gives false.
            bool hasContent = content != null && (!(content is ContentElement) || ((ContentElement)content).SourceNode != null);
            bool acceptsChildren = AcceptsChildren;
            bool positioned = Positioned;
            // A deferred policy builds its box with neither children nor positioning, whatever the
            // instance was constructed with.
            if (IsDeferred)
                acceptsChildren = positioned = false;

            switch (Kind)
            {
                case ContentKind.Page:
                    return new BoxModel(box, new EdgeValues(),
                        new SingleValue<Margin>(new LengthMargin(0, false, true)));
                case ContentKind.Frame:
                    // Frame ignores both policy flags and passes fixed arguments.
                    return formatter.CreateBox(content, (TableCellBox)box, false, false, true, true, true, state);
                case ContentKind.Ancestor:
                case ContentKind.Cell:
                    // Ancestor and Cell always pass true for children and false for the other four
                    // switches, so Header and Footer build alike despite their different
                    // constructor flags.
                    return formatter.CreateBox(content, (TableCellBox)box, true, false, false, false, false, state);
                case ContentKind.Inline:
                case ContentKind.Block2:
                    // The three trailing switches follow hasContent, so a ContentElement without a
                    // SourceNode gets all three off.
                    return formatter.CreateBox(content, (TableCellBox)box, acceptsChildren, false, hasContent, hasContent, hasContent, state);
                case ContentKind.Container:
                    // Under a Placeholder parent the first two trailing switches turn off and only
                    // the last stays on; box.Parent must be non-null here.
                    if (box.Parent.Style.Type != ContentKind.Placeholder)
                        return formatter.CreateBox(content, (TableCellBox)box, acceptsChildren, positioned, true, true, true, state);
                    return formatter.CreateBox(content, (TableCellBox)box, acceptsChildren, positioned, false, false, true, state);
                case ContentKind.Image:
                case ContentKind.Group:
                    return formatter.CreateBox(content, (TableCellBox)box, acceptsChildren, positioned, true, true, true, state);
                case ContentKind.Placeholder:
                    // Placeholder keeps only the first trailing switch.
                    return formatter.CreateBox(content, (TableCellBox)box, acceptsChildren, positioned, true, false, false, state);
                default:
                    // Unlisted kinds, such as Text used by the Text instance, pass null instead of
                    // the source node and turn every trailing switch off.
                    return formatter.CreateBox(null, (TableCellBox)box, acceptsChildren, positioned, false, false, false, state);
            }
        }

        /// <summary>
        /// Flags are in constructor order: acceptsChildren, then positioned; Fit variants are
        /// positioned without children, Flow variants the reverse.
        /// </summary>
        public static ElementLayoutPolicy ImageFit = new ElementLayoutPolicy(  false,           true, ContentKind.Image);       
        public static ElementLayoutPolicy ImageFlow = new ElementLayoutPolicy(  true,           false, ContentKind.Image);      
        public static ElementLayoutPolicy Text = new ElementLayoutPolicy(   false,          true, ContentKind.Text);
        public static ElementLayoutPolicy Inline = new ElementLayoutPolicy(  true,           false, ContentKind.Block2);
        public static ElementLayoutPolicy GroupFlow = new ElementLayoutPolicy(  true,           false, ContentKind.Group);
        public static ElementLayoutPolicy GroupFit = new ElementLayoutPolicy(  false,          true, ContentKind.Group);
        public static ElementLayoutPolicy Detached = new ElementLayoutPolicy(  false,          false, ContentKind.Frame);
        public static ElementLayoutPolicy Header = new ElementLayoutPolicy(  false,          false, ContentKind.Ancestor);
        public static ElementLayoutPolicy Footer = new ElementLayoutPolicy(  true,           false, ContentKind.Cell);
        public static ElementLayoutPolicy Page = new ElementLayoutPolicy(   false,          false, ContentKind.Page);
        public static ElementLayoutPolicy Overlay = new ElementLayoutPolicy(  true,           false, ContentKind.Inline);
        public static ElementLayoutPolicy Fragment = new ElementLayoutPolicy(  true,           false, ContentKind.Placeholder);
        public static ElementLayoutPolicy ContainerFlow = new ElementLayoutPolicy(  true,           false, ContentKind.Container);
        public static ElementLayoutPolicy ContainerFit = new ElementLayoutPolicy(  false,          true, ContentKind.Container);
    }
}
