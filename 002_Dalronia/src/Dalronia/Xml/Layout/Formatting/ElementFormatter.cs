/*
 * Maps each layout content kind to the box model used for an XML element. BuildFormatting reads
 * the job's source node and its options, which must be an XslFoFormatter, and for every kind
 * except Page hands off to CreateInlineBox with a flag set chosen by kind. The static instances at
 * the bottom are shared, preconfigured descriptors. Each combines a child rule, a positioning rule
 * and a kind with optional embedded, deferred or terminal markers, and a caller picks one before
 * BuildFormatting runs on it.
 */
using System;
using System.Xml;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting;

namespace Dalronia.Xml.Layout.Formatting {
    using NodeBase = Dalronia.Formatting.EdgeValues;
    internal class ElementFormatter : Dalronia.Formatting.Layout.ElementDescriptor {
        
        /// <summary>
        /// Set only through object initializers on the static instances below. Embedded exposes it
        /// read-only, but the field itself stays writable inside the assembly.
        /// </summary>
        internal bool IsEmbedded = false;

        /// <summary>
        /// Forwards the child, positioning and kind settings to the base descriptor without
        /// checking them.
        /// </summary>
        protected internal ElementFormatter(bool acceptsChildren, bool positioned, Dalronia.Formatting.Layout.ContentKind kind)
            : base(acceptsChildren, positioned, kind) {
        }

        public bool Embedded {
            get {
                return IsEmbedded;
            }
        }

        //-------------------------------- PROTECTED -------------------------------------

        protected internal override BoxModel BuildFormatting(Dalronia.Formatting.Layout.LayoutBox job, ContextState formattingData) {
            IXmlNode ctx = job.Source;
            // Throws InvalidCastException if the job's options are any other type, so this
            // formatter only works in jobs configured with an XslFoFormatter.
            XslFoFormatter xGroup = (XslFoFormatter)job.Options;
            switch (Kind) {
                case Dalronia.Formatting.Layout.ContentKind.Page:
                    return new BoxModel(job, new NodeBase(), new SingleValue<Margin>(new LengthMargin(0.0, false, true)));
                    
                case Dalronia.Formatting.Layout.ContentKind.Frame:
                    // Frame ignores the instance's child and positioning settings. The fifth flag
                    // comes from comparing the node's local-name id, so it varies per element,
                    // while the last two flags are always true.
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, false, false, ctx.Name.LocalNameId == 642, true, true, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Ancestor:
                case Dalronia.Formatting.Layout.ContentKind.Cell:
                    // Ancestor and Cell, like Inline and Block2 below, produce the same call:
                    // children allowed, not positioned, and all three trailing flags false,
                    // whatever the instance's own settings are.
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, true, false, false, false, false, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Inline:
                case Dalronia.Formatting.Layout.ContentKind.Block2:
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, true, false, false, false, false, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Image:
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, true, true, true, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Tab:
                    // Tab forces the opposite pair, no children and positioned, with every
                    // trailing flag true.
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, false, true, true, true, true, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Group:
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, true, true, true, formattingData);
                
                case Dalronia.Formatting.Layout.ContentKind.Container:
                    // Reads the parent's style, so a Container job needs a non-null Parent or this
                    // throws NullReferenceException. For example, ContainerEmbedded under a
                    // Placeholder parent gets trailing flags false, false, true; under any other
                    // parent it gets true, true, true.
                    if (job.Parent.Style.Type != Dalronia.Formatting.Layout.ContentKind.Placeholder) {
                        return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, true, true, true, formattingData);
                    }
                    else {
                        return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, false, false, true, formattingData);
                    }
                case Dalronia.Formatting.Layout.ContentKind.Placeholder:
                    // Placeholder, used by Fragment, keeps only the first trailing flag true.
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, true, false, false, formattingData);
                
                default:
                    // Text and any kind not listed above fall here: the instance's own settings
                    // with all trailing flags false.
                    return xGroup.CreateInlineBox(ctx, (LayoutBox)job, AcceptsChildren, Positioned, false, false, false, formattingData);
            }
        }

        //------------------------------ PUBLIC ---------------------------------------
        public static ElementFormatter Image = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ContentKind.Image);
        /// <summary>
        /// Same kind as Image but not positioned, and also marked deferred and embedded.
        /// BuildFormatting treats the two alike except for the Positioned value it passes on.
        /// </summary>
        public static ElementFormatter ImageOverlay = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Image) { IsDeferred = true, IsEmbedded = true};
        public static ElementFormatter Text = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ContentKind.Text);
        public static ElementFormatter LinkedContent = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Block2);
        public static ElementFormatter GroupStart = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Group);
        /// <summary>
        /// GroupStart and GroupEnd share the Group kind and differ only in the child and
        /// positioning settings, which become the first two CreateInlineBox flags.
        /// </summary>
        public static ElementFormatter GroupEnd = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ContentKind.Group);
        public static ElementFormatter Section = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Frame) { IsEmbedded = true };
        public static ElementFormatter ContentBlock = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Ancestor) { IsEmbedded = true };
        public static ElementFormatter ContentRow = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Cell) { IsEmbedded = true };
        public static ElementFormatter Page = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Page) { IsEmbedded = true };
        public static ElementFormatter Footer = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Inline) { IsEmbedded = true };
        public static ElementFormatter Fragment = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Placeholder);
        public static ElementFormatter ContainerEmbedded = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Container) { IsEmbedded = true };
        public static ElementFormatter ContainerOverlay = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Container) { IsDeferred = true, IsEmbedded = true };
        public static ElementFormatter ContainerInline = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ContentKind.Container) { IsEmbedded = true };
        public static ElementFormatter Tab = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ContentKind.Tab);
        public static ElementFormatter GroupFlow = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ContentKind.Group) { IsTerminal = true, IsEmbedded = true };
        /// <summary>
        /// These static fields are not readonly, so reassigning one changes the descriptor that
        /// every later lookup sees.
        /// </summary>
        public static ElementFormatter ContainerFloating = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ContentKind.Container) { IsTerminal = true, IsDeferred = true, IsEmbedded = true }; 
    }
}
