/*
 * Named SVG color lookup, built once by the static constructor from every embedded resource whose
 * name ends in SvgColors.xml. Each such file must have a non-empty svg-colors root; its color
 * children supply name and value attributes. Values are parsed by ParseRgb into sRGB ColorValue
 * entries in the shared Colors dictionary. A malformed root throws InvalidOperationException,
 * which surfaces as a type initialization failure on first use of the class.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Xml.Svg {
	using SRgbColorSpace = Dalronia.Drawing.Colors.RgbColorSpace;
    static class SvgColorTable {
        static SvgColorTable() {
            Colors = new StringKeyDictionary<ColorValue>(150,false);
            // Every matching resource adds to the same dictionary.
            foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
                if (resourceName.EndsWith("SvgColors.xml")) {
                    using (var reader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))) {
                        // Skips the XML declaration, comments and whitespace up to the first
                        // element, which is treated as the root.
                        while (reader.NodeType != XmlNodeType.Element) {
                            if (!reader.Read())
                                throw new InvalidOperationException("Invalid SvgColors.xml resource - no root element.");
                        }
                        if (reader.LocalName != "svg-colors")
                            throw new InvalidOperationException("Invalid SvgColors.xml resource - invalid root element.");
                        if (reader.IsEmptyElement)
                            throw new InvalidOperationException("Invalid SvgColors.xml resource - empty root element.");
                        // Moves to the first child; the loop below ends at the root's end tag.
                        bool reading = reader.Read();
                        while (reading) {
                            switch (reader.NodeType) {
                            case XmlNodeType.Element:
                                if (reader.LocalName == "color") {
                                    string name = null;
                                    ColorValue color = null;
                                    // Attribute order does not matter, and any other attributes
                                    // are ignored.
                                    if (reader.MoveToFirstAttribute()) {
                                        do {
                                            switch (reader.LocalName) {
                                            case "name":
                                                name = reader.Value;
                                                break;
                                            case "value":
                                                color = ParseRgb((ParseContext)reader.Value);
                                                break;
                                            }
                                        } while (reader.MoveToNextAttribute());
                                    }
                                    // ParseRgb never returns null, so an entry is dropped only
                                    // when its name or value attribute is missing.
                                    if (name != null && color != null)
                                        Colors.Add(name, color);
                                }
                                // Skip moves past a non-empty element and its end tag to the next
                                // sibling, and Read does the same for an empty element.
                                if (!reader.IsEmptyElement)
                                    reader.Skip();
                                else
                                    reader.Read();
                                break;
                            // Each child element is consumed whole, so the next end tag seen
                            // belongs to the root, and it ends the loop.
                            case XmlNodeType.EndElement:
                                reading = false;
                                reader.Read();
                                break;
                            default:
                                reader.Read();
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static ColorValue ParseRgb(ParseContext text) {
            int pos = 0;
            if (text.StartsWith("rgb(", pos)) {
                pos += 4;
                int red, green, blue;
                // Expects "rgb(", then three comma-separated integers, then ")" at pos;
                // "rgb(255,128,0)" gives components 1, 128/255 (about 0.502) and 0.
                if (text.TryReadInteger(ref pos, out red) && text.SkipSeparator(',', ref pos) &&
                    text.TryReadInteger(ref pos, out green) && text.SkipSeparator(',', ref pos) &&
                    text.TryReadInteger(ref pos, out blue) && text[pos] == ')') {
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { red / 255.0, green / 255.0, blue / 255.0 });
                }
            }
            // Any other form, including hex values or names, falls back to white.
            return new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 1 });
        }

        public static StringKeyDictionary<ColorValue> Colors;
    }
}
