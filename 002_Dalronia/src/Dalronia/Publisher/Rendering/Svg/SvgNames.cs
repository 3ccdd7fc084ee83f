/*
 * Collects SVG element and attribute names as string constants, so each literal spelling is kept
 * in one place.
 */
namespace Dalronia.Publisher.Rendering.Svg
{
    public class SvgNames
    {
        /// <summary>
        /// Element names; ClipPathTag names the clipPath element, while ClipPathAttr names the
        /// clip-path attribute that refers to it.
        /// </summary>
        public const string SvgTag = "svg";
        public const string G = "g";
        public const string Path = "path";
        public const string UseTag = "use";
        public const string Text = "text";
        public const string TspanTag = "tspan";
        public const string DefsTag = "defs";
        public const string Image = "image";
        public const string ClipPathAttr = "clip-path";
        public const string ClipPathTag = "clipPath";

        /// <summary>
        /// Text and font attributes; textLength and lengthAdjust keep SVG's camel case, since SVG
        /// names are case-sensitive.
        /// </summary>
        public const string IdAttr = "id";
        public const string FontFamily = "font-family";
        public const string FontWeightAttr = "font-weight";
        public const string FontStyle = "font-style";
        public const string FontStretchAttr = "font-stretch";
        public const string TextLengthAttr = "textLength";
        public const string LengthAdjustAttr = "lengthAdjust";
        public const string FontSizeAttr = "font-size";
        public const string WordSpacingAttr = "word-spacing";
        public const string LetterSpacingAttr = "letter-spacing";

        /// <summary>
        /// Holds the prefixed form, including the xlink prefix, not the bare local name.
        /// </summary>
        public const string XlinkHrefAttr = "xlink:href";
        
        /// <summary>
        /// d is the path element's outline data attribute.
        /// </summary>
        public const string PathDataAttr = "d";
        public const string StrokeLinecapAttr  = "stroke-linecap";
        public const string StrokeLinejoinAttr = "stroke-linejoin";
        public const string StrokeMiterlimitAttr = "stroke-miterlimit";
        public const string StrokeWidthAttr = "stroke-width";
        public const string StrokeDasharrayAttr = "stroke-dasharray";
        public const string StrokeDashoffsetAttr = "stroke-dashoffset";

        /// <summary>
        /// Paint attributes for fill and stroke colour, opacity and fill rule.
        /// </summary>
        public const string Fill = "fill";
        public const string FillOpacityAttr = "fill-opacity";
        public const string FillRuleAttr = "fill-rule";
        public const string StrokeAttr = "stroke";
        public const string StrokeOpacityAttr = "stroke-opacity";
        
        public const string Transform = "transform";

        /// <summary>
        /// X, Y, Width and Height serve as attribute names on several elements; viewBox keeps SVG's
        /// camel case.
        /// </summary>
        public const string X = "x";
        public const string Y = "y";

        public const string ViewBoxAttr = "viewBox";
        public const string Width = "width";
        public const string Height = "height";
    }
}
