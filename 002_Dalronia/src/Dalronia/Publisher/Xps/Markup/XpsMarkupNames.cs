/*
 * Holds the element, attribute and value spellings used in XPS page markup and its resource
 * dictionaries, plus a few lower-case names for a package and its parts. All members are const
 * strings, so their values are copied into every assembly that uses them, and changing one means
 * rebuilding those assemblies.
 */
namespace Dalronia.Publisher.Xps.Markup
{
	internal class XpsMarkupNames
	{
		public const string CanvasElement = "Canvas";

		public const string Clip = "Clip";

		public const string RenderTransformProperty = "RenderTransform";

		public const string Path = "Path";

		public const string Data = "Data";

		public const string Fill = "Fill";

		/// <summary>
		/// Dotted names use XAML property-element syntax, where the part before the dot names the
		/// owning element; the same holds for the resource and gradient-stop keys below.
		/// </summary>
		public const string PathFillProperty = "Path.Fill";

		public const string ImageBrushElement = "ImageBrush";

		public const string ImageSourceProperty = "ImageSource";

		public const string TileModeProperty = "TileMode";

		/// <summary>
		/// These are TileMode values as spelled in XPS. They differ from the PatternBrush.TileMode
		/// member names, so those enum names cannot be written out unchanged.
		/// </summary>
		public const string Tile = "Tile";

		public const string TileFlipX = "FlipX";

		public const string TileFlipY = "FlipY";

		public const string TileFlipXY = "FlipXY";

		public const string ViewboxProperty = "Viewbox";

		public const string ViewportProperty = "Viewport";

		public const string ViewportUnitsProperty = "ViewportUnits";

		public const string ViewboxUnitsProperty = "ViewboxUnits";

		public const string Width = "Width";

		public const string Height = "Height";

		/// <summary>
		/// OriginX through Indices are attributes of XPS Glyphs elements.
		/// </summary>
		public const string TextBlockElement = "TextBlock";

		public const string GlyphsElement = "Glyphs";

		public const string OriginXProperty = "OriginX";

		public const string OriginYProperty = "OriginY";

		public const string FontUriProperty = "FontUri";

		public const string FontRenderingEmSizeProperty = "FontRenderingEmSize";

		public const string StyleSimulationsProperty = "StyleSimulations";

		public const string UnicodeStringProperty = "UnicodeString";

		public const string IndicesProperty = "Indices";

		/// <summary>
		/// Stroke attributes of XPS Path elements.
		/// </summary>
		public const string StrokeProperty = "Stroke";

		public const string StrokeStartCapProperty = "StrokeStartLineCap";

		public const string StrokeEndCapProperty = "StrokeEndLineCap";

		public const string StrokeJoinProperty = "StrokeLineJoin";

		public const string StrokeMiterLimitProperty = "StrokeMiterLimit";

		public const string StrokeThicknessProperty = "StrokeThickness";

		public const string StrokeDashArrayProperty = "StrokeDashArray";

		public const string StrokeDashOffsetProperty = "StrokeDashOffset";

		public const string StrokeDashCapProperty = "StrokeDashCap";

		public const string CanvasResourcesKey = "Canvas.Resources";

		public const string ResourceDictionaryElement = "ResourceDictionary";

		public const string FontFamily = "FontFamily";

		public const string FontStyle = "FontStyle";

		public const string FontWeight = "FontWeight";

		public const string FontStretch = "FontStretch";

		public const string FontSize = "FontSize";

		public const string RenderTransformOriginProperty = "RenderTransformOrigin";

		/// <summary>
		/// Keeps its x prefix, which must be bound to the XAML namespace in the written document
		/// for the attribute to resolve.
		/// </summary>
		public const string XKeyAttribute = "x:Key";

		public const string VisualBrushElement = "VisualBrush";

		public const string VisualBrushVisualProperty = "VisualBrush.Visual";

		public const string None = "None";

		public const string Absolute = "Absolute";

		public const string Transform = "Transform";

		public const string RadialGradientBrushElement = "RadialGradientBrush";

		public const string GradientOriginProperty = "GradientOrigin";

		public const string Center = "Center";

		public const string RadiusXProperty = "RadiusX";

		public const string RadiusYProperty = "RadiusY";

		public const string LinearGradientBrush = "LinearGradientBrush";

		public const string StartPointProperty = "StartPoint";

		public const string EndPointProperty = "EndPoint";

		public const string MappingModeProperty = "MappingMode";

		public const string SpreadMethodProperty = "SpreadMethod";

		public const string ReflectSpread = "Reflect";

		public const string RepeatSpread = "Repeat";

		public const string RadialGradientStopsKey = "RadialGradientBrush.GradientStops";

		public const string LinearGradientStopsKey = "LinearGradientBrush.GradientStops";

		public const string GradientStopElement = "GradientStop";

		public const string Color = "Color";

		public const string Offset = "Offset";

		/// <summary>
		/// Lower-case names for a package element, its part elements and related attributes, kept
		/// apart from the capitalized XPS markup names above.
		/// </summary>
		public const string PackageElementName = "package";

		public const string PartElementName = "part";

		public const string Name = "name";

		public const string ContentTypeAttribute = "contentType";

		public const string XmlDataPart = "xmlData";

		public const string Compression = "compression";

		public const string BinaryDataPart = "binaryData";
	}
}
