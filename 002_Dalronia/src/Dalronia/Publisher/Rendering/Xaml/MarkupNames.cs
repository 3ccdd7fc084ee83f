/*
 * String constants for the element, attribute and value names used when writing markup. They are
 * grouped by what they serve: canvas and path, image and visual brushes with their tiling, glyphs
 * and text, strokes, resources and fonts, and radial and linear gradients. Dotted names such as
 * Path.Fill and Canvas.Resources follow the Type.Property form of property elements. A final group
 * holds lower-case names for a separate saved-data XML layout. The class holds no state, and every
 * member is a compile-time constant.
 */
namespace Dalronia.Publisher.Rendering.Xaml
{
    /// <summary>
    /// The class is not static, so a subclass can inherit these constants and use them unqualified,
    /// as FixedDocumentNames does.
    /// </summary>
    public class MarkupNames
    {
        // common
        public const string CanvasName = "Canvas";
        public const string Clip = "Clip";
        public const string RenderTransformName = "RenderTransform";

        public const string Path = "Path";
        public const string Data = "Data";
        public const string Fill = "Fill";
        /// <summary>
        /// The property-element form sets Fill through a child element, for a brush that is too
        /// complex for an attribute value.
        /// </summary>
        public const string PathFillName = "Path.Fill";

        public const string ImageBrushName = "ImageBrush";
        public const string ImageSourceName = "ImageSource";
        public const string TileModeName = "TileMode";
        /// <summary>
        /// Tile, FlipX, FlipY and FlipXY are values written into the TileMode attribute, not
        /// element names.
        /// </summary>
        public const string Tile = "Tile";
        public const string FlipXName = "FlipX";
        public const string FlipYName = "FlipY";
        public const string FlipXYName = "FlipXY";
        /// <summary>
        /// Viewbox and Viewport take rectangles whose units are set through ViewboxUnits and
        /// ViewportUnits; Absolute below is one such unit value.
        /// </summary>
        public const string ViewboxName = "Viewbox";
        public const string ViewportName = "Viewport";
        public const string ViewportUnitsName = "ViewportUnits";
        public const string ViewboxUnitsName = "ViewboxUnits";
        public const string Width = "Width";
        public const string Height = "Height";

        public const string TextBlockName = "TextBlock";

        public const string GlyphsName = "Glyphs";
        public const string OriginXName = "OriginX";
        public const string OriginYName = "OriginY";

        public const string FontUriName = "FontUri";
        /// <summary>
        /// FontRenderingEmSize, StyleSimulations, UnicodeString and Indices are attributes of the
        /// Glyphs element, alongside OriginX, OriginY and FontUri.
        /// </summary>
        public const string FontRenderingEmSizeName = "FontRenderingEmSize";
        public const string StyleSimulationsName = "StyleSimulations";
        public const string UnicodeStringName = "UnicodeString";
        public const string IndicesName = "Indices";

        public const string StrokeName = "Stroke";
        public const string StrokeStartLineCapName = "StrokeStartLineCap";
        public const string StrokeEndLineCapName = "StrokeEndLineCap";
        public const string StrokeLineJoinName = "StrokeLineJoin";
        public const string StrokeMiterLimitName = "StrokeMiterLimit";
        public const string StrokeThicknessName = "StrokeThickness";
        public const string StrokeDashArrayName = "StrokeDashArray";
        public const string StrokeDashOffsetName = "StrokeDashOffset";
        public const string StrokeDashCapName = "StrokeDashCap";

        public const string CanvasResourcesName = "Canvas.Resources";
        public const string ResourceDictionaryName = "ResourceDictionary";
        public const string FontFamily = "FontFamily";
        public const string FontStyle = "FontStyle";
        public const string FontWeightName = "FontWeight";
        public const string FontStretchName = "FontStretch";
        public const string FontSizeName = "FontSize";
        public const string RenderTransformOriginName = "RenderTransformOrigin";
        /// <summary>
        /// This name keeps its x prefix, so the written document must bind x to the XAML namespace
        /// for the key to be valid.
        /// </summary>
        public const string ResourceKeyName = "x:Key";

        public const string VisualBrushName = "VisualBrush";
        /// <summary>
        /// VisualBrush.Visual is the property element that holds the content a VisualBrush paints.
        /// </summary>
        public const string VisualBrushVisualName = "VisualBrush.Visual";

        /// <summary>
        /// None, Absolute and Transform are values or property names shared by several elements.
        /// </summary>
        public const string None = "None";
        public const string Absolute = "Absolute";
        public const string Transform = "Transform";

        public const string RadialGradientBrushName = "RadialGradientBrush";
        public const string GradientOriginName = "GradientOrigin";
        public const string Center = "Center";
        public const string RadiusXName = "RadiusX";
        public const string RadiusYName = "RadiusY";

        public const string LinearGradientBrush = "LinearGradientBrush";
        public const string StartPointName = "StartPoint";
        public const string EndPointName = "EndPoint";

        /// <summary>
        /// MappingMode and SpreadMethod apply to both gradient brushes, and Reflect and Repeat are
        /// SpreadMethod values.
        /// </summary>
        public const string MappingModeName = "MappingMode";
        public const string SpreadMethodName = "SpreadMethod";
        public const string ReflectName = "Reflect";
        public const string RepeatName = "Repeat";

        /// <summary>
        /// These are the property-element names for the stop collections; each GradientStop inside
        /// them takes a Color and an Offset.
        /// </summary>
        public const string RadialGradientStopsName = "RadialGradientBrush.GradientStops";
        public const string LinearGradientStopsName = "LinearGradientBrush.GradientStops";
        public const string GradientStopName = "GradientStop";
        public const string Color = "Color";
        public const string Offset = "Offset";

        //saved data xml
        public const string PackageName = "package";
        /// <summary>
        /// These are lower-case names, unlike the markup names above. They belong to the saved-data
        /// XML: package, part, and the name, contentType, xmlData, compression and binaryData names
        /// used with them.
        /// </summary>
        public const string PartName = "part";
        public const string Name = "name";
        public const string ContentTypeAttrName = "contentType";
        public const string XmlDataName = "xmlData";
        public const string Compression = "compression";
        public const string BinaryDataName = "binaryData";
    }
}
