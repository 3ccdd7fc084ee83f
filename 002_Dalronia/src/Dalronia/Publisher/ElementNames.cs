namespace Dalronia.Publisher {
	/// <summary>
	/// Element and attribute names of the intermediate page format. Most are lowercase and
	/// hyphenated, PcData uses a "zzz-" prefix, and "a" and "b" are separate from "bitmap". These
	/// are const fields, so C# copies their values into every assembly that uses them at compile
	/// time. If a value changes, code that reads or writes these names has to be rebuilt for it to
	/// match.
	/// </summary>
	internal class ElementNames {
		/// <summary>
		/// Object characteristics dictionary tag.
		/// </summary>
		public const string ZIndexToLayerAssignment = "z-index-to-layer-assignment";
		/// <summary>
		/// z-index level resource tag.
		/// </summary>
		public const string ZIndexLevel = "z-index-level";
		/// <summary>
		/// Visible layer name.
		/// </summary>
		public const string LevelName = "level-name";
		/// <summary>
		/// z-index level state.
		/// </summary>
		public const string ShowState = "show-state";
		/// <summary>
		/// PCDATA tag (text element)
		/// </summary>
		public const string PcData = "zzz-pcdata";
		/// <summary>
		/// Document tag.
		/// </summary>
		public const string Document = "document";
		/// <summary>
		/// Resources tag.
		/// </summary>
		public const string Resources = "resources";
		/// <summary>
		/// Pages tag.
		/// </summary>
		public const string Pages = "pages";
		/// <summary>
		/// Page tag.
		/// </summary>
		public const string Page = "page";
		/// <summary>
		/// Label tag.
		/// </summary>
		public const string Label = "label";
		/// <summary>
		/// BBox tag.
		/// </summary>
		public const string BBox = "bbox";
		/// <summary>
		/// Layer tag.
		/// </summary>
		public const string Layer = "layer";
		/// <summary>
		/// Layers tag.
		/// </summary>
		public const string Layers = "layers";
		/// <summary>
		/// Z-Index tag.
		/// </summary>
		public const string ZIndex = "z-index";
		/// <summary>
		/// Clip Region tag.
		/// </summary>
		public const string ClipRegion = "clip-region";
		/// <summary>
		/// Transform tag.
		/// </summary>
		public const string Transform = "transform";
		/// <summary>
		/// OCG tag.
		/// </summary>
		public const string Ocg = "ocg";
		/// <summary>
		/// Fill tag.
		/// </summary>
		public const string Fill = "fill";
		/// <summary>
		/// Fill opacity tag.
		/// </summary>
		public const string FillOpacity = "fill-opacity";
		/// <summary>
		/// Stroke tag.
		/// </summary>
		public const string Stroke = "stroke";
		/// <summary>
		/// Stroke Opacity tag.
		/// </summary>
		public const string StrokeOpacity = "stroke-opacity";
		/// <summary>
		/// Stroke Line Width tag.
		/// </summary>
		public const string StrokeLineWidth = "stroke-line-width";
		/// <summary>
		/// Stroke Line Join tag.
		/// </summary>
		public const string StrokeLineJoin = "stroke-line-join";
		/// <summary>
		/// Stroke Dash Array tag.
		/// </summary>
		public const string StrokeDashArray = "stroke-dash-array";
		/// <summary>
		/// Stroke Dash Offset tag.
		/// </summary>
		public const string StrokeDashOffset = "stroke-dash-offset";
		/// <summary>
		/// Stroke Cap Style tag.
		/// </summary>
		public const string StrokeCapStyle = "stroke-cap-style";
		/// <summary>
		/// Stroke Miter Limit tag.
		/// </summary>
		public const string StrokeMiterLimit = "stroke-miter-limit";
		/// <summary>
		/// Group tag.
		/// </summary>
		public const string Group = "group";
		/// <summary>
		/// Path tag.
		/// </summary>
		public const string Path = "path";
		/// <summary>
		/// Path Data tag.
		/// </summary>
		public const string PathData = "path-data";
		/// <summary>
		/// Bitmap tag.
		/// </summary>
		public const string Bitmap = "bitmap";
		/// <summary>
		/// Image tag.
		/// </summary>
		public const string Image = "image";
		/// <summary>
		/// Form tag.
		/// </summary>
		public const string Form = "form";
		/// <summary>
		/// Form Link tag.
		/// </summary>
		public const string FormLink = "form-link";
		/// <summary>
		/// Text tag.
		/// </summary>
		public const string Text = "text";
		/// <summary>
		/// Mask tag.
		/// </summary>
		public const string Mask = "mask";
		/// <summary>
		/// Calibrated Gray tag.
		/// </summary>
		public const string CalGray = "cal-gray";
		/// <summary>
		/// Calibrated RGB tag.
		/// </summary>
		public const string CalRgb = "cal-rgb";
		/// <summary>
		/// Lab tag.
		/// </summary>
		public const string Lab = "lab";
		/// <summary>
		/// Pattern tag.
		/// </summary>
		public const string Pattern = "pattern";
		/// <summary>
		/// Gradient tag.
		/// </summary>
		public const string Gradient = "gradient";
		/// <summary>
		/// Type attribute.
		/// </summary>
		public const string Type = "type";
		/// <summary>
		/// White-Point tag.
		/// </summary>
		public const string WhitePoint = "white-point";
		/// <summary>
		/// Black-Point tag.
		/// </summary>
		public const string BlackPoint = "black-point";
		/// <summary>
		/// Gamma tag.
		/// </summary>
		public const string Gamma = "gamma";
		/// <summary>
		/// Matrix tag.
		/// </summary>
		public const string Matrix = "matrix";
		/// <summary>
		/// Range tag.
		/// </summary>
		public const string Range = "range";
		/// <summary>
		/// Tile Mode tag.
		/// </summary>
		public const string TileMode = "tile-mode";
		/// <summary>
		/// Pattern Cell tag.
		/// </summary>
		public const string PatternCell = "pattern-cell";
		/// <summary>
		/// A tag.
		/// </summary>
		public const string A = "a";
		/// <summary>
		/// B tag (not bitmap)
		/// </summary>
		public const string B = "b";
		/// <summary>
		/// Is Radial tag.
		/// </summary>
		public const string IsRadial = "is-radial";
		/// <summary>
		/// Spread Mode tag.
		/// </summary>
		public const string SpreadMode = "spread-mode";
		/// <summary>
		/// Stops tag.
		/// </summary>
		public const string Stops = "stops";
		/// <summary>
		/// JPEG element outputted from alt doc, actually
		/// it is a bitmap or jpeg image.
		/// </summary>
		public const string Jpg = "jpg";
		/// <summary>
		/// Uri attribute.
		/// </summary>
		public const string Uri = "uri";

		// just for fonts
		/// <summary>
		/// Font-Name attribute.
		/// </summary>
		public const string FontName = "font-name";

		/// <summary>
		/// ID attribute.
		/// </summary>
		public const string ID = "id";
		/// <summary>
		/// Writing-Mode attribute.
		/// </summary>
		public const string WritingMode = "writing-mode";
		/// <summary>
		/// Unicodes attribute.
		/// </summary>
		public const string Unicodes = "unicodes";
		/// <summary>
		/// Glyphs attribute.
		/// </summary>
		public const string Glyphs = "glyphs";
		/// <summary>
		/// Font attibute (reference to font resource.
		/// </summary>
		public const string Font = "font";
		/// <summary>
		/// Em attribute (font size).
		/// </summary>
		public const string Em = "em";
		/// <summary>
		/// Kerning attribute.
		/// </summary>
		public const string Kerning = "kerning";
		/// <summary>
		/// Char-Spacing attribute.
		/// </summary>
		public const string CharSpacing = "char-spacing";
		/// <summary>
		/// Word-Spacing attribute.
		/// </summary>
		public const string WordSpacing = "word-spacing";
		/// <summary>
		/// Rise attribute.
		/// </summary>
		public const string Rise = "rise";
		/// <summary>
		/// Bidi-Level attribute.
		/// </summary>
		public const string BidiLevel = "bidi-level";
		/// <summary>
		/// H-Scaling attribute.
		/// </summary>
		public const string HScaling = "h-scaling";
		/// <summary>
		/// Glyph-Mode attribute.
		/// </summary>
		public const string GlyphMode = "glyph-mode";
	}
}
