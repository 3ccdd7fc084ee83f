namespace Dalronia.Publisher
{
    /// <summary>
    /// Contains element and attribute names.
    /// </summary>
    internal class MarkupNames
    {
        #region xml element names
        /// <summary>
        /// Represents text elements.
        /// </summary>
        public const string PcDataName = "#PCDATA";

        /// <summary>
        /// Represents a document element.
        /// </summary>
        public const string Document = "document";

        /// <summary>
        /// Represents a resources element.
        /// </summary>
        public const string Resources = "resources";

        /// <summary>
        /// Represents a pages element.
        /// </summary>
        public const string PagesName = "pages";

        /// <summary>
        /// Represents a page element.
        /// </summary>
        public const string PageName = "page";

        /// <summary>
        /// Represents a label element.
        /// </summary>
        public const string Label = "label";

        /// <summary>
        /// Represents a bbox element.
        /// </summary>
        public const string BBoxName = "bbox";

        /// <summary>
        /// Represents a layer element.
        /// </summary>
        public const string LayerName = "layer";

        /// <summary>
        /// Represents a layers element.
        /// </summary>
        public const string LayersName = "layers";

        /// <summary>
        /// Represents element attribute 'z-index'.
        /// </summary>
        public const string ZIndexName = "z-index";

        /// <summary>
        /// Represents element attribute 'clip-region'.
        /// </summary>
        public const string ClipRegionName = "clip-region";

        /// <summary>
        /// Represents element attribute 'transform'.
        /// </summary>
        public const string Transform = "transform";

        /// <summary>
        /// Represents element attribute 'ocg'.
        /// </summary>
        public const string OcgName = "ocg";

        /// <summary>
        /// Represents a fill element.
        /// </summary>
        public const string Fill = "fill";

        /// <summary>
        /// Represents element attribute 'fill-opacity'.
        /// </summary>
        public const string FillOpacityName = "fill-opacity";

        /// <summary>
        /// Represents a stroke element.
        /// </summary>
        public const string StrokeName = "stroke";

        /// <summary>
        /// Represents element attribute 'stroke-opacity'.
        /// </summary>
        public const string StrokeOpacityName = "stroke-opacity";

        /// <summary>
        /// Represents element attribute 'stroke-line-width'.
        /// </summary>
        public const string StrokeLineWidthName = "stroke-line-width";

        /// <summary>
        /// Represents element attribute 'stroke-line-join'.
        /// </summary>
        public const string StrokeLineJoinName = "stroke-line-join";

        /// <summary>
        /// Represents element attribute 'stroke-dash-array'.
        /// </summary>
        public const string StrokeDashArrayName = "stroke-dash-array";

        /// <summary>
        /// Represents element attribute 'stroke-dash-offset'.
        /// </summary>
        public const string StrokeDashOffsetName = "stroke-dash-offset";

        /// <summary>
        /// Represents element attribute 'stroke-cap-style'.
        /// </summary>
        public const string StrokeCapStyleName = "stroke-cap-style";

        /// <summary>
        /// Represents element attribute 'stroke-miter-limit'.
        /// </summary>
        public const string StrokeMiterLimitName = "stroke-miter-limit";

        /// <summary>
        /// Represents a group element.
        /// </summary>
        public const string GroupName = "group";

        /// <summary>
        /// Represents a path element.
        /// </summary>
        public const string Path = "path";

        /// <summary>
        /// Represents a path-data element.
        /// </summary>
        public const string PathData = "path-data";

        /// <summary>
        /// Represents a bitmap element.
        /// </summary>
        public const string Bitmap = "bitmap";

        /// <summary>
        /// Represents a image element.
        /// </summary>
        public const string Image = "image";

        /// <summary>
        /// Represents a form element.
        /// </summary>
        public const string Form = "form";

        /// <summary>
        /// Represents a form-link element.
        /// </summary>
        public const string FormLinkName = "form-link";

        /// <summary>
        /// Represents a text element.
        /// </summary>
        public const string Text = "text";

        /// <summary>
        /// Represents a mask element.
        /// </summary>
        public const string MaskName = "mask";

        /// <summary>
        /// Represents a cal-gray element.
        /// </summary>
        public const string CalGrayName = "cal-gray";

        /// <summary>
        /// Represents a cal-rgb element.
        /// </summary>
        public const string CalRgbName = "cal-rgb";

        /// <summary>
        /// Represents a lab element.
        /// </summary>
        public const string LabName = "lab";

        /// <summary>
        /// Represents a pattern element.
        /// </summary>
        public const string PatternName = "pattern";

        /// <summary>
        /// Represents a gradient element.
        /// </summary>
        public const string GradientName = "gradient";
        #endregion

        #region xml attribute names
        /// <summary>
        /// Represents element attribute 'type'.
        /// </summary>
        public const string Type = "type";

        /// <summary>
        /// Represents element attribute 'white-point'.
        /// </summary>
        public const string WhitePointName = "white-point";

        /// <summary>
        /// Represents element attribute 'black-point'.
        /// </summary>
        public const string BlackPointName = "black-point";

        /// <summary>
        /// Represents element attribute 'gamma'.
        /// </summary>
        public const string GammaName = "gamma";

        /// <summary>
        /// Represents element attribute 'matrix'.
        /// </summary>
        public const string Matrix = "matrix";

        /// <summary>
        /// Represents element attribute 'range'.
        /// </summary>
        public const string RangeName = "range";

        /// <summary>
        /// Represents element attribute 'tile-mode'.
        /// </summary>
        public const string TileModeName = "tile-mode";

        /// <summary>
        /// Represents element attribute 'pattern-cell'.
        /// </summary>
        public const string PatternCellName = "pattern-cell";

        /// <summary>
        /// Represents element attribute 'a'.
        /// </summary>
        public const string A = "a";

        /// <summary>
        /// Represents element attribute 'b'.
        /// </summary>
        public const string B = "b";

        /// <summary>
        /// Represents element attribute 'is-radial'.
        /// </summary>
        public const string IsRadialName = "is-radial";

        /// <summary>
        /// Represents element attribute 'spread-mode'.
        /// </summary>
        public const string SpreadModeName = "spread-mode";

        /// <summary>
        /// Represents element attribute 'stops'.
        /// </summary>
        public const string StopsName = "stops";

        /// <summary>
        /// Represents element attribute 'jpg'.
        /// </summary>
        public const string JpgName = "jpg";

        /// <summary>
        /// Represents element attribute 'uri'.
        /// </summary>
        public const string Uri = "uri";

        /// <summary>
        /// Represents element attribute 'font-name'.
        /// </summary>
        public const string FontNameKey = "font-name";

        /// <summary>
        /// Represents element attribute 'id'.
        /// </summary>
        public const string IdName = "id";

        /// <summary>
        /// Represents element attribute 'writing-mode'.
        /// </summary>
        public const string WritingModeName = "writing-mode";

        /// <summary>
        /// Represents element attribute 'unicodes'.
        /// </summary>
        public const string UnicodesName = "unicodes";

        /// <summary>
        /// Represents element attribute 'glyphs'.
        /// </summary>
        public const string GlyphsName = "glyphs";

        /// <summary>
        /// Represents element attribute 'font'.
        /// </summary>
        public const string Font = "font";

        /// <summary>
        /// Represents element attribute 'em'.
        /// </summary>
        public const string EmName = "em";

        /// <summary>
        /// Represents element attribute 'kerning'.
        /// </summary>
        public const string KerningName = "kerning";

        /// <summary>
        /// Represents element attribute 'char-spacing'.
        /// </summary>
        public const string CharSpacingName = "char-spacing";

        /// <summary>
        /// Represents element attribute 'word-spacing'.
        /// </summary>
        public const string WordSpacingName = "word-spacing";

        /// <summary>
        /// Represents element attribute 'rise'.
        /// </summary>
        public const string RiseName = "rise";

        /// <summary>
        /// Represents element attribute 'bidi-level'.
        /// </summary>
        public const string BidiLevelName = "bidi-level";

        /// <summary>
        /// Represents element attribute 'h-scaling'.
        /// </summary>
        public const string HScalingName = "h-scaling";

        /// <summary>
        /// Represents element attribute 'glyph-mode'.
        /// </summary>
        public const string GlyphModeName = "glyph-mode";
        #endregion
    }
}
