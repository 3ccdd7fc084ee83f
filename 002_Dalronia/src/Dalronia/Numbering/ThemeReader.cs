/*
 * Reads a theme element into a ThemeColors record: the major and minor font typefaces, the named
 * scheme colors, and up to three entries from each of four style lists. ReadThemeColors finds each
 * section by a path of token ids. It turns the first usable color child of each scheme color into
 * a ColorValue and stores it under the element's local name. GetThemeColor later looks colors up
 * by index through those names, and ApplyColorMap adds or replaces names by copying entries that
 * already exist. ToThemeColor converts system colors into the same ColorValue form.
 */
using System.Xml;
using System.Collections.Generic;
using DrawingColor = System.Drawing.Color;


namespace Dalronia.Numbering
{
    internal class ThemeColors
    {
        public TextRun MajorFont;
        public TextRun MinorFont;

        /// <summary>
        /// Scheme colors keyed by element local name, such as accent1. GetThemeColor reads this
        /// dictionary, and ApplyColorMap both reads and writes it.
        /// </summary>
        public Dictionary<string, Dalronia.Drawing.Colors.ColorValue> colors =
            new Dictionary<string, Dalronia.Drawing.Colors.ColorValue>();

        /// <summary>
        /// Each style array has exactly three slots, matching the three entries ReadThemeColors
        /// copies from each list. Slots it does not fill stay null.
        /// </summary>
        public ThemeColors()
        {
            FillStyles = new StyledElement[3];
            LineStyles = new StyledElement[3];
            EffectStyles = new StyledElement[3];
            BackgroundFillStyles = new StyledElement[3];
        }

        public StyledElement[] FillStyles { get; set; }
        public StyledElement[] LineStyles { get; set; }
        public StyledElement[] EffectStyles { get; set; }
        public StyledElement[] BackgroundFillStyles { get; set; }

        /// <summary>
        /// Maps an index to a scheme color name in the fixed order lt1, dk1, lt2, dk2, accent1 to
        /// accent6, hlink, folHlink; for example, 5 returns accent2. An index outside 0 to 11
        /// returns null. A name that is in range but was never stored makes the dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public Dalronia.Drawing.Colors.ColorValue GetThemeColor(int index)
        {
            switch (index)
            {
                case 0: return colors["lt1"];
                case 1: return colors["dk1"];
                case 2: return colors["lt2"];
                case 3: return colors["dk2"];
                case 4: return colors["accent1"];
                case 5: return colors["accent2"];
                case 6: return colors["accent3"];
                case 7: return colors["accent4"];
                case 8: return colors["accent5"];
                case 9: return colors["accent6"];
                case 10: return colors["hlink"];
                case 11: return colors["folHlink"];
            }

            return null;
        }

        /// <summary>
        /// For each entry, the color stored under the value's name is copied to the key's name; for
        /// example, bg1 mapped to lt1 makes bg1 refer to the same ColorValue as lt1. Entries whose
        /// source name is missing or null are skipped. Entries are applied one at a time, so an
        /// earlier entry can change what a later one copies.
        /// </summary>
        public void ApplyColorMap(Dictionary<string, string> other)
        {
            Dalronia.Drawing.Colors.ColorValue tmp;
            foreach (var i in other)
            {
                tmp = null;

                if (colors.TryGetValue(i.Value, out tmp) && tmp != null)
                    colors[i.Key] = tmp;
            }
        }
    }

    internal class ThemeReader
    {
        private const int TypefaceAttribute = 5697;
        private const int ValAttribute = 5856;
        private const int LastColorAttribute = 2917;
        private const int ColorAttributeType = -4;

        /// <summary>
        /// A null input yields a new record with no colors and null style slots. Each section is
        /// looked up on its own, so a missing section leaves only its part of the record unset.
        /// </summary>
        public ThemeColors ReadThemeColors(StyledElement input)
        {
            StyledElement tmp = null;
            var record = new ThemeColors();

            if (input == null)
                return record;

            tmp = input.SelectSingleNode(new int[] { 620762541, 620759192, 620760213, 620759932 });
            if (tmp != null)
                record.MajorFont.Content = tmp.Attributes[TypefaceAttribute].ToString();

            tmp = input.SelectSingleNode(new int[] { 620762541, 620759192, 620760401, 620759932 });
            if (tmp != null)
                record.MinorFont.Content = tmp.Attributes[TypefaceAttribute].ToString();

            tmp = input.SelectSingleNode(new int[] { 620762541, 620757886 });
            if (tmp != null)
            {
                // Only children whose token id appears in the case list below are treated as
                // scheme colors; all other children are ignored.
                foreach (StyledElement element in tmp.Children)
                {
                    switch (element.TokenId)
                    {
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                        case 1601:
                        case 1602:
                        case 2159:
                        case 2527:
                        case 3186:
                        case 3187:
                            Dalronia.Drawing.Colors.ColorValue currclr = null;

                            // Children are scanned until one yields a color, so the first usable
                            // srgbClr or sysClr wins and later children are not read. The search
                            // keeps going past a child whose attribute is not a color, or past a
                            // sysClr value other than the two handled.
                            for (int i = 0; i < element.Children.Count && currclr == null; ++i)
                            {
                                var tmp3 = (StyledElement)element.Children[i];

                                switch (tmp3.TokenId)
                                {
                                    case 5075: // a:srgbClr
                                        var attrRGB = tmp3.Attributes[ValAttribute];
                                        // The Type check guards the cast: a val attribute of any
                                        // other type gives no color.
                                        if (attrRGB.Type == ColorAttributeType)
                                            currclr = ((Dalronia.Xml.Attributes.ColorAttribute)attrRGB).Color;
                                        break;
                                    case 5296: // a:sysClr
                                        var attrSys = tmp3.Attributes[ValAttribute];
                                        if (attrSys != null)
                                        {
                                            switch (attrSys.Type)
                                            {
                                                case 29: // windowText
                                                    currclr = ToThemeColor(System.Drawing.SystemColors.WindowText);
                                                    break;
                                                case 27: // window
                                                    currclr = ToThemeColor(System.Drawing.SystemColors.Window);
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // When sysClr has no val attribute, the color in the
                                            // LastColorAttribute attribute is used instead, again
                                            // only if its Type marks it as a color.
                                            var attrSysLast = tmp3.Attributes[LastColorAttribute];
                                            if (attrSysLast.Type == ColorAttributeType)
                                                currclr = ((Dalronia.Xml.Attributes.ColorAttribute)attrSysLast).Color;
                                        }

                                        break;
                                }
                            }

                            // The color is stored under the element's local name, which is what
                            // GetThemeColor and ApplyColorMap look up. A scheme color with no
                            // usable child is not stored. Dictionary.Add throws ArgumentException
                            // if two children share a local name.
                            if (currclr != null)
                                record.colors.Add(element.Name.LocalName.Name, currclr);

                            break;
                    }
                }
            }

            tmp = input.SelectSingleNode(new int[] { 620762541, 620759142 });
            if (tmp != null)
            {
                // All four lists are read the same way: up to the first three children are copied
                // in order, and a shorter list leaves the remaining slots null. A child that is
                // not a StyledElement becomes null through the as cast.
                StyledElement scheme = tmp.FindChild(620759046);
                if (scheme != null)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        if (scheme.Children.Count > i)
                            record.EffectStyles[i] = scheme.Children[i] as StyledElement;
                    }
                }

                scheme = tmp.FindChild(620760133);
                if (scheme != null)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        if (scheme.Children.Count > i)
                            record.BackgroundFillStyles[i] = scheme.Children[i] as StyledElement;
                    }
                }

                scheme = tmp.FindChild(620758762);
                if (scheme != null)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        if (scheme.Children.Count > i)
                            record.LineStyles[i] = scheme.Children[i] as StyledElement;
                    }
                }

                scheme = tmp.FindChild(620757439);
                if (scheme != null)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        if (scheme.Children.Count > i)
                            record.FillStyles[i] = scheme.Children[i] as StyledElement;
                    }
                }
            }


            return record;
        }

        /// <summary>
        /// Scales each 0 to 255 channel to the range 0 to 1 in sRGB, with alpha passed first. For
        /// example, A 255 and R 51 give an alpha of 1.0 and a red of 0.2.
        /// </summary>
        public static Dalronia.Drawing.Colors.ColorValue ToThemeColor(System.Drawing.Color color)
        {
            return new Dalronia.Drawing.Colors.ColorValue(color.A / 255.0, Dalronia.Drawing.Colors.SRgbColorSpace.Instance,
                new double[] { color.R / 255.0, color.G / 255.0, color.B / 255.0 });
        }
    }
}
