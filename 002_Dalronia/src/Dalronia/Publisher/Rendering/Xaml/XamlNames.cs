/*
 * Holds the XAML element, property and enumeration-value names used by the XAML renderer as string
 * constants. Dotted values such as "Path.Fill" follow XAML property-element syntax and must match
 * the enclosing element's type. The last group is lower-case and names no WPF type.
 */
using System.IO;

using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;

using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Fonts;
using Dalronia.Drawing.Text;
using Dalronia.Text;

namespace Dalronia.Publisher.Rendering.Xaml
{
  internal class XamlNames
  {
    public const string CanvasElement = "Canvas";
    public const string Clip = "Clip";
    public const string RenderTransform = "RenderTransform";
    public const string Path = "Path";
    public const string Data = "Data";
    public const string Fill = "Fill";
    /// <summary>
    /// Property-element form lets a brush element be nested as the fill instead of writing a plain
    /// attribute value.
    /// </summary>
    public const string PathFill = "Path.Fill";
    public const string ImageBrush = "ImageBrush";
    public const string ImageSource = "ImageSource";
    public const string TileMode = "TileMode";
    /// <summary>
    /// These four strings are WPF TileMode values written as attribute text, with None below as the
    /// no-tiling case.
    /// </summary>
    public const string Tile = "Tile";
    public const string FlipX = "FlipX";
    public const string FlipY = "FlipY";
    public const string FlipXY = "FlipXY";
    /// <summary>
    /// Viewbox and Viewport differ only in case from the SVG viewBox, and XAML is case-sensitive.
    /// </summary>
    public const string Viewbox = "Viewbox";
    public const string Viewport = "Viewport";
    public const string ViewportUnits = "ViewportUnits";
    public const string ViewboxUnits = "ViewboxUnits";
    public const string Width = "Width";
    public const string Height = "Height";
    public const string TextBlock = "TextBlock";
    public const string Glyphs = "Glyphs";
    public const string OriginX = "OriginX";
    public const string OriginY = "OriginY";
    public const string FontUri = "FontUri";
    public const string FontRenderingEmSize = "FontRenderingEmSize";
    public const string StyleSimulations = "StyleSimulations";
    /// <summary>
    /// UnicodeString and Indices are Glyphs attributes; FontUri and FontRenderingEmSize are needed
    /// there as well.
    /// </summary>
    public const string UnicodeString = "UnicodeString";
    public const string Indices = "Indices";
    /// <summary>
    /// The Property suffix only keeps the constant names apart; the strings are the plain WPF
    /// property names.
    /// </summary>
    public const string StrokeProperty = "Stroke";
    public const string StrokeStartLineCap = "StrokeStartLineCap";
    public const string StrokeEndLineCap = "StrokeEndLineCap";
    public const string StrokeLineJoinProperty = "StrokeLineJoin";
    public const string StrokeMiterLimitProperty = "StrokeMiterLimit";
    public const string StrokeThickness = "StrokeThickness";
    public const string StrokeDashArrayProperty = "StrokeDashArray";
    public const string StrokeDashOffsetProperty = "StrokeDashOffset";
    public const string StrokeDashCap = "StrokeDashCap";
    /// <summary>
    /// A resource placed in this dictionary needs an XKey attribute so it can be referred to.
    /// </summary>
    public const string CanvasResources = "Canvas.Resources";
    public const string ResourceDictionary = "ResourceDictionary";
    public const string FontFamily = "FontFamily";
    public const string FontStyle = "FontStyle";
    public const string FontWeight = "FontWeight";
    public const string FontStretch = "FontStretch";
    public const string FontSize = "FontSize";
    public const string RenderTransformOrigin = "RenderTransformOrigin";
    /// <summary>
    /// The x prefix must be bound to the XAML language namespace in the written document.
    /// </summary>
    public const string XKey = "x:Key";
    public const string VisualBrush = "VisualBrush";
    public const string VisualBrushVisual = "VisualBrush.Visual";
    public const string None = "None";
    /// <summary>
    /// Absolute is the BrushMappingMode value for user-space coordinates, used with ViewportUnits,
    /// ViewboxUnits and MappingMode.
    /// </summary>
    public const string Absolute = "Absolute";
    public const string Transform = "Transform";
    public const string RadialGradientBrush = "RadialGradientBrush";
    public const string GradientOrigin = "GradientOrigin";
    public const string Center = "Center";
    public const string RadiusX = "RadiusX";
    public const string RadiusY = "RadiusY";
    public const string LinearGradientBrush = "LinearGradientBrush";
    public const string StartPoint = "StartPoint";
    public const string EndPoint = "EndPoint";
    public const string MappingMode = "MappingMode";
    public const string SpreadMethod = "SpreadMethod";
    /// <summary>
    /// Reflect and Repeat are SpreadMethod values, and the default Pad case needs no attribute.
    /// </summary>
    public const string Reflect = "Reflect";
    public const string Repeat = "Repeat";
    /// <summary>
    /// The two stop collections are qualified with their owning brush, so the one written must
    /// match the gradient element it sits in.
    /// </summary>
    public const string RadialGradientStops = "RadialGradientBrush.GradientStops";
    public const string LinearGradientStops = "LinearGradientBrush.GradientStops";
    public const string GradientStop = "GradientStop";
    public const string Color = "Color";
    public const string Offset = "Offset";
    /// <summary>
    /// These lower-case names describe parts, each with a name, content type, compression, and XML
    /// or binary data, rather than XAML types.
    /// </summary>
    public const string Package = "package";
    public const string Part = "part";
    public const string Name = "name";
    public const string ContentType2 = "contentType";
    public const string XmlData = "xmlData";
    public const string Compression = "compression";
    public const string BinaryData = "binaryData";
  }
}
