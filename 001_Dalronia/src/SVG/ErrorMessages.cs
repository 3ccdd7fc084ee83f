/*
 * Gathers the fixed texts of the SVG reader's diagnostics into one sealed class of string
 * constants: unrecognised attribute values, element readers called on the wrong node, and
 * document-level parse failures. Being const, each value is copied into the calling code when that
 * code is compiled, so a reworded text only appears where the callers are rebuilt.
 */
namespace Dalronia.SVG {
    internal sealed class ErrorMessages {
        /// <summary>
        /// Messages for an attribute or property whose text matched none of the values the reader
        /// knows; the quoted name follows the attribute's spelling in SVG markup, hyphenated for
        /// presentation properties and camelCase for element attributes.
        /// </summary>
        public const string AccumulateValueError =  "Unknown accumulate value";
        public const string AdditiveValueError =  "Unknown additive value";
        public const string TypeValueError =  "Unknown 'type' value";
        public const string AttributeTypeValueError =  "Unknown attributeType value";
        public const string CalcModeValueError =  "Unknown calcMode value";
        public const string ColorInterpolationValueError =  "Unknown color-interpolation value";
        public const string ColorRenderingValueError =  "Unknown color-rendering value";
        public const string DisplayValueError =  "Unknown display value";
        public const string FillRuleValueError =  "Unknown fill-rule value";
        public const string GradientUnitsValueError =  "Unknown gradientUnits value";
        public const string ImageRenderingValueError =  "Unknown image-rendering value";
        public const string MediaValueError =  "Unknown media value";
        public const string OverflowValueError =  "Unknown overflow value";
        public const string PointerEventsValueError =  "Unknown pointer-events value";
        /// <summary>
        /// Reports a value that was read but lies below zero for the ARectLength kind of length,
        /// not a value that could not be recognised.
        /// </summary>
        public const string NegativeRectLengthError =  "A negative ARectLength value";
        public const string RenderingIntentValueError =  "Unknown rendering-intent value";
        public const string ShapeRenderingValueError =  "Unknown shape-rendering value";
        public const string SpreadMethodValueError =  "Unknown spreadMethod value";
        public const string StrokeLinecapValueError =  "Unknown stroke-linecap value";
        public const string StrokeLinejoinValueError =  "Unknown stroke-linejoin value";
        public const string TextRenderingValueError =  "Unknown text-rendering value";
        /// <summary>
        /// Two transform messages: the first for a transform attribute that holds no transform type
        /// at all, the next for a type name that is not recognised.
        /// </summary>
        public const string TransformTypeMissingError =  "There are no any transformType in tramsform";
        public const string TransformTypeError =  "Unknown  transform  type";
        public const string VisibilityTypeError =  "Unknown  visibility  type";
        public const string WspTypeError =  "Unknown  wsp  type";
        public const string XmlSpaceValueError =  "Unknown xml-space value";
        public const string ZoomAndPanValueError =  "Unknown zoomAndPan value";
        public const string TextAnchorValueError =  "Unknown text-anchor value";
        public const string TextDecorationValueError =  "Unknown text-decoration value";
        public const string PathDataError =  "Unknown path data";
        /// <summary>
        /// ElementWidthError and ElementHeightError carry the same text that RectElement passes as
        /// literals to AddWarning when a rect lacks width or height, so rewording these constants
        /// does not change those warnings.
        /// </summary>
        public const string ElementWidthError =  "Unknown element width";
        public const string ElementHeightError =  "Unknown element height";
        public const string EmptyText =  "";
        /// <summary>
        /// Messages for an element reader run on a node with a different local name; the polygon,
        /// polyline, rect and radialGradient readers pass literal strings equal to the matching
        /// constants here to AddError, so both have to be kept in step when rewording.
        /// </summary>
        public const string TitleIncorrectCall =  "svg:title is called incorrectly";
        public const string StyleIncorrectCall =  "svg:style is called incorrectly";
        public const string StopIncorrectCall =  "svg:stop is called incorrectly";
        public const string SetIncorrectCall =  "svg:set is called incorrectly";
        public const string RectIncorrectCall =  "svg:rect is called incorrectly";
        public const string PolylineIncorrectCall =  "svg:polyline is called incorrectly";
        public const string PolygonIncorrectCall =  "svg:polygon is called incorrectly";
        public const string PathIncorrectCall =  "svg:path is called incorrectly";
        public const string MpathIncorrectCall =  "svg:mpath is called incorrectly";
        public const string MetadataIncorrectCall =  "svg:metadata is called incorrectly";
        public const string LinearGradientIncorrectCall =  "svg:linearGradient is called incorrectly";
        public const string LineIncorrectCall =  "svg:line is called incorrectly";
        public const string ImageIncorrectCall =  "svg:image is called incorrectly";
        public const string GroupIncorrectCall =  "svg:g is called incorrectly";
        public const string EllipseIncorrectCall =  "svg:ellipse is called incorrectly";
        public const string DescIncorrectCall =  "svg:desc is called incorrectly";
        public const string ColorProfileIncorrectCall =  "svg:color-profile is called incorrectly";
        public const string CircleIncorrectCall =  "svg:circle is called incorrectly";
        public const string AnimateTransformIncorrectCall =  "svg:animateTransform is called incorrectly";
        public const string AnimateMotionIncorrectCall =  "svg:animateMotion is called incorrectly";
        public const string AnimateColorIncorrectCall =  "svg:animateColor is called incorrectly";
        /// <summary>
        /// Holds exactly the same text as AnimateColorIncorrectCall, so a logged message alone
        /// cannot tell which of the two was raised.
        /// </summary>
        public const string AnimateColorSecondIncorrectCall =  "svg:animateColor is called incorrectly";
        public const string RadialGradientIncorrectCall =  "svg:radialGradient is called incorrectly";
        /// <summary>
        /// Document-level failures: malformed XML input, a failed XSL transformation, and an
        /// svg:svg element that is not the root node.
        /// </summary>
        public const string ParsingFailedError =  "Parsing failed: incorrect XML file";
        public const string XslTransformFailedError =  "XSL transformation failed: incorrect XSL or XML file";
        public const string SvgNotTopNodeError =  "svg:svg is not a top node";
        public const string SwitchIncorrectCall =  "svg:switch is called incorrectly";
        public const string ClipPathIncorrectCall =  "svg:clip-path is called incorrectly";
        public const string UseIncorrectCall =  "svg:use is called incorrectly";
        public const string TrefIncorrectCall =  "svg:tref is called incorrectly";
        /// <summary>
        /// Not a message: the namespace of these types as a string, kept alongside the texts.
        /// </summary>
        public const string RootNamespace = "Dalronia.SVG";
        /// <summary>
        /// Every member is const, so an instance holds no state and the constants are reached
        /// through the class name.
        /// </summary>
        public ErrorMessages() {
        }
    }
}
