/*
 * Builds a ThemeData from a theme element. It first takes the Latin typeface found under the major
 * and minor font paths. It then walks the color scheme's children and keeps only those whose name
 * id is one of the twelve listed slot ids. For each slot it uses the first child that yields a
 * color attribute of type -4, read through SrgbColor or SystemColor. It stores that color keyed by
 * the slot element's local name. Any path that is missing is skipped, so the matching font or
 * colors are left unset.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Document.Styling
{
    using StyleNode = Dalronia.Components.ElementNode;
    using NameIds = Dalronia.Components.ComponentGroup;
    using TypedAttribute = Dalronia.Xml.IAttribute;
    using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
    class ThemeReader
    {
        /// <summary>
        /// Creates ThemeData on base of a theme element.
        /// </summary>
        /// <param name="theme">Theme root element.</param>
        /// <param name="names">Name table.</param>
        /// <returns>Theme fonts and colors.</returns>
        public ThemeData ReadTheme(StyleNode theme, NameIds names)
        {
            StyleNode node = null;
            ThemeData d = new ThemeData();

            // Read theme fonts.
            node = theme.SelectSingleNode(new QualifiedName[] { names.ThemeElements, names.FontScheme, names.MajorFont, names.Latin });
            if (node != null)
            {
                // Stores the string form of the Typeface attribute of the Latin element.
                d.MajorFont.Typeface = node.Attributes[names.Typeface].ToString();
            }
            node = theme.SelectSingleNode(new QualifiedName[] { names.ThemeElements, names.FontScheme, names.MinorFont, names.Latin });
            if (node != null)
            {
                d.MinorFont.Typeface = node.Attributes[names.Typeface].ToString();
            }
            // fill color table
            node = theme.SelectSingleNode(new QualifiedName[] { names.ThemeElements, names.ColorScheme });
            if (node != null)
            {
                ColorValue color;
                int i;
                StyleNode t;
                TypedAttribute attr;
                foreach (StyleNode n in node.Children)
                {
                    // is it a color slot of the scheme?
                    switch (n.NameId)
                    {
                        case 949:
                        case 950:
                        case 951:
                        case 952:
                        case 953:
                        case 954:
                        case 1889:
                        case 1890:
                        case 2019:
                        case 2247:
                        case 2248:
                        case 3067:
                            break;
                        default:
                            // Skips children of the color scheme that are not slots; the break
                            // above goes on to the color search.
                            continue;
                    }
                    color = null;
                    // The color == null condition ends the scan at the first child that gives a
                    // usable color, so later children of the same slot are ignored.
                    for (i = 0; i < n.Children.Count && color == null; i++)
                    {
                        t = (StyleNode)n.Children[i];
                        switch (t.NameId)
                        {
                            case 3944:
                                // The effective value is only accepted when its Type is -4, which
                                // is what allows the cast to ColorAttribute; any other type leaves
                                // color null and the scan moves on.
                                attr = names.SrgbColor.GetEffectiveValue(t);
                                if (attr.Type == -4)
                                {
                                    color = ((ColorAttribute)attr).Color;
                                }
                                break;
                            case 3975:
                                attr = names.SystemColor.GetEffectiveValue(t);
                                if (attr.Type == -4)
                                {
                                    color = ((ColorAttribute)attr).Color;
                                }
                                break;
                        }
                    }
                    // A slot with no usable color child gets no entry, so lookups in ColorsByName
                    // must handle missing names.
                    if (color != null)
                    {
                        // Dictionary.Add throws ArgumentException if two slots share the same
                        // local name.
                        d.ColorsByName.Add(n.Name.LocalName.Name, color);
                    }
                }
            }

            return d;
        }
    }
}
