/*
 * Holds the SVG element and attribute names used by the SVG renderer as string constants, so
 * spellings are kept in one place. Each value is the literal XML name, in SVG's own case and
 * hyphenation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;

using Dalronia.Fonts;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Drawing.Text;
using Dalronia.Text;

namespace Dalronia.Publisher.Rendering.Svg
{

  internal class SvgNames
  {
    public const string Svg = "svg";
    public const string Group = "g";
    public const string Path = "path";
    public const string Use = "use";
    public const string Text = "text";
    public const string TextSpan = "tspan";
    public const string Defs = "defs";
    public const string Image = "image";
    /// <summary>
    /// This is the attribute on a drawn element that refers to a clip, while ClipPathElement is the
    /// element that defines the clip. Mixing them up yields markup that SVG ignores.
    /// </summary>
    public const string ClipPath = "clip-path";
    public const string ClipPathElement = "clipPath";
    public const string Id = "id";
    public const string FontFamily = "font-family";
    public const string FontWeight = "font-weight";
    public const string FontStyle = "font-style";
    public const string FontStretch = "font-stretch";
    /// <summary>
    /// SVG names are case-sensitive, so these two must stay camelCase, unlike the hyphenated
    /// presentation attributes.
    /// </summary>
    public const string TextLength = "textLength";
    public const string LengthAdjust = "lengthAdjust";
    public const string FontSize = "font-size";
    public const string WordSpacing = "word-spacing";
    public const string LetterSpacing = "letter-spacing";
    /// <summary>
    /// The prefix is part of the string itself. The output must therefore declare the xlink
    /// namespace for this attribute to resolve.
    /// </summary>
    public const string XlinkHref = "xlink:href";
    /// <summary>
    /// The single letter is SVG's attribute for the path geometry string.
    /// </summary>
    public const string PathData = "d";
    public const string StrokeLineCap = "stroke-linecap";
    public const string StrokeLineJoin = "stroke-linejoin";
    public const string StrokeMiterLimit = "stroke-miterlimit";
    public const string StrokeWidth = "stroke-width";
    public const string StrokeDashArray = "stroke-dasharray";
    public const string StrokeDashOffset = "stroke-dashoffset";
    public const string Fill = "fill";
    public const string FillOpacity = "fill-opacity";
    public const string FillRule = "fill-rule";
    public const string Stroke = "stroke";
    public const string StrokeOpacity = "stroke-opacity";
    public const string Transform = "transform";
    public const string X = "x";
    public const string Y = "y";
    /// <summary>
    /// The camel case is required, and "viewbox" would not be recognised.
    /// </summary>
    public const string ViewBox = "viewBox";
    public const string Width = "width";
    public const string Height = "height";
  }
}
