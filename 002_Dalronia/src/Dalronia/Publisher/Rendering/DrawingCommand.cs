namespace Dalronia.Publisher.Rendering
{
	/// <summary>
	/// The element and attribute keys of the XML page writers (SvgExporterBase and its SVG, XAML,
	/// XPS and ALT writers). Each writer maps the keys it writes to its own names; a key it does not
	/// map is not written.
	/// Some keys carry two names because the writers name the same item differently: the base writer
	/// writes TransformedGroup, StrokeStartLineCap, StrokeThickness and Clip, which the SVG writer maps
	/// as ClipGroup, StrokeLineCap, StrokeWidth and ClipPath. A form use writes FormName (the SVG
	/// writer's Href, the XAML writer's Fill brush), FormPosition (XAML's FormData path) and FormExtra
	/// (XAML's FormTransform).
	/// </summary>
	public enum DrawingCommand
	{
		Root,
		Document,
		Page,
		Group,
		TransformedGroup,
		ClipGroup = TransformedGroup,
		GroupId,
		Clip,
		ClipPath = Clip,
		ZIndex,
		Path,
		PathData,
		FillRule,
		Text,
		Transform,
		Form,
		FormName,
		Fill = FormName,
		Href = FormName,
		FormPosition,
		FormData = FormPosition,
		FormExtra,
		FormTransform = FormExtra,
		FormDefinition,
		FormDefinitions,
		FormResources,
		Layer,
		OptionalContentGroup,
		Mask,
		Stroke,
		StrokeOpacity,
		StrokeStartLineCap,
		StrokeLineCap = StrokeStartLineCap,
		StrokeEndLineCap,
		StrokeDashCap,
		StrokeLineJoin,
		StrokeMiterLimit,
		StrokeThickness,
		StrokeWidth = StrokeThickness,
		StrokeDashArray,
		StrokeDashOffset
	}
}
