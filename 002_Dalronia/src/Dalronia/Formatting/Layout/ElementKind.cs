namespace Dalronia.Formatting.Layout
{
    /// <summary>
    /// The kind of a content element and of the layout its formatter builds for it. Undefined (the
    /// default value) marks the anonymous elements a formatter makes around loose content.
    /// </summary>
    public enum ElementKind
    {
        Undefined,
        None,
        Unknown,
        Unsupported,
        Root,
        Page,
        PageGroup,
        Margin,
        Container,
        Wrapper,
        Fixed,
        Table,
        Row,
        Cell,
        Block,
        Block2,
        Group,
        Ancestor,
        Line,
        Inline,
        Span,
        Run,
        Text,
        Space,
        Tab,
        TabStop,
        LineBreak,
        Field,
        Image,
        Placeholder,
        Comment,
        n0B59,
        n5803,
        /// <summary>A word run (the Word layout reads its text and direction: WorkbookLayout).</summary>
        Word,
        /// <summary>
        /// A kind no formatter builds (Track.Propagate puts the leading content space of a Text
        /// cell before its box).
        /// </summary>
        Split,
        n221B = PageGroup,
        Region = PageGroup,
        /// <summary>The page context of the Word presets (MarginPreset.FramePreset), whose regions go in its PageElement.</summary>
        Frame = PageGroup
    }
}
