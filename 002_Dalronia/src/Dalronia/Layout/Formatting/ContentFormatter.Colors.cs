/*
 * Turns one DrawingML colour node into a ColorValue, chosen by the node's token code: an indexed
 * colour, a copy of a named entry from the colours passed in, a colour attribute's own value, or
 * three component lengths scaled into sRGB. A found colour then goes through the node's colour
 * effects; an unknown token or missing attribute gives null.
 */
using System.Collections.Generic;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;

namespace Dalronia.Layout.Formatting
{
    using StyledElement = Dalronia.Numbering.StyledElement;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    // The DrawingML colour node reader, moved unchanged from ContentFormatter.cs into a part of its own, without the base
    // class, so that the chart and presentation readers (Charting/Radial/ChartHost), which call it, do not need the rest of
    // the formatter (as SectionFormatter.Stream.cs does for PackagePart).
    internal abstract partial class ContentFormatter
    {
        public static ColorValue GetColor(StyledElement node, Dictionary<string, ColorValue> colors)
        {
            ColorValue color = null;
            double red, green, blue;
            switch (node.TokenId)
            {
                case 4204:
                    NodeAttribute attribute = node.Attributes[5856];
                    if (attribute != null)
                    {
                        color = Dalronia.Formatting.Attributes.ColorAttribute.FromIndex(attribute.Type);
                    }
                    break;
                case 4608:
                    attribute = node.Attributes[5856];
                    // The stored entry is cloned, so the effects applied below work on a copy
                    // rather than on the value held in colors.
                    if (attribute != null && colors.TryGetValue(attribute.ToString(), out color)) { color = color.Clone(); }
                    break;
                case 5075:
                    attribute = node.Attributes[5856];
                    // Only an attribute of type -4 is cast to a colour attribute; any other type
                    // leaves color null.
                    if (attribute != null && attribute.Type == -4) { color = ((ColorAttribute)attribute).Color; }
                    break;
                case 4615:
                    // Each component is a length divided by 100000, so 50000 gives 0.5; all three
                    // attributes are expected to be present as lengths.
                    red = ((LengthAttribute)node.Attributes[4254]).GetLength(AttributeKind.None, null, null) / 100000d;
                    green = ((LengthAttribute)node.Attributes[2311]).GetLength(AttributeKind.None, null, null) / 100000d;
                    blue = ((LengthAttribute)node.Attributes[361]).GetLength(AttributeKind.None, null, null) / 100000d;
                    color = new ColorValue(SRgbColorSpace.Instance, new[] { red, green, blue });
                    break;
            }
            // Effects are skipped when no colour was found, so null passes through unchanged.
            if (color != null) { color = ColorTransforms.ApplyColorEffects(node, color); }
            return color;
        }
    }
}
