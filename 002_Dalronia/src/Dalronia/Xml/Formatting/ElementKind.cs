namespace Dalronia.Formatting.Layout
{
	/// <summary>
	/// The kind of a formatted element (ContentElement.Kind, CellLayout.Definition.Kind): which
	/// layout it gets and which ancestor GetParent looks for. The first fifteen members are in the
	/// order of the layout content kinds (Dalronia.Formatting.Layout.ContentKind), so that Text is
	/// the default kind, whose areas take their margins from the current line
	/// (CellLayout.PrepareBorders); the others are the kinds the formatters name besides those.
	/// </summary>
	public enum ElementKind
	{
		Text,
		Image,
		Inline,
		Block2,
		Container,
		Group,
		LineBreak,
		Placeholder,
		Block,
		Page,
		Frame,
		Ancestor,
		Cell,
		Tab,
		Section,
		Unknown,
		Undefined,
		Row,
		Fixed,
		Field,
		Unsupported,
		Wrapper,
		Root,
		Line,
		Run,
		Form,
		Path,
		Margin,
		Table,
		Space,
		Span,
		Comment,
		Region,
		PageGroup,
		n221B,
		n0B59,
		n5803
	}
}
