/*
 * Holds colours and three style tables read from a package part. The constructor copies the
 * document theme's colours, applies overrides from a colour-map child, and reads a styles child
 * whose children are sorted into primary, secondary or tertiary tables by tag code. The
 * parameterless constructor passes a null part and document and loads nothing. Groups starts empty
 * and is only exposed here.
 */
using System;
using System.Collections.Generic;
using Dalronia.Packaging;
using Dalronia.Collections;
using Dalronia.Numbering;
using Dalronia.Xml;

namespace Dalronia.PresentationExport
{
    using XmlElement = Dalronia.Numbering.StyledElement;
    using AttributeName = Dalronia.Xml.AttributeFactory;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using Dalronia.Charting;
    using Dalronia.Drawing.Colors;

    class ThemeProcessor : ElementProcessor
    {
        private TagMap<String, ImageGroupProcessor> groups = new TagMap<String, ImageGroupProcessor>();
        private Dictionary<int, Style> primaryStyles = new Dictionary<int, Style>();
        private Dictionary<int, Style> secondaryStyles = new Dictionary<int, Style>();
        private Dictionary<int, Style> tertiaryStyles = new Dictionary<int, Style>();
        /// <summary>
        /// Keyed by colour name; ElementProcessor.CreatePaint resolves fills through the root
        /// slide's copy of this map.
        /// </summary>
        public Dictionary<string, ColorValue> Colors = new Dictionary<string, ColorValue>();

        public ThemeProcessor(PackagePart part, PresentationDocument document)
            : base(part, document)
        {
            XmlElement root = part.XmlContent as XmlElement;
            root.GetChild(536875822);
            LoadColors();
            XmlElement styles = (part.XmlContent as XmlElement).GetChild(536876604);
            if (styles != null)
            {
                LoadStyles(styles);
            }
        }
        /// <summary>
        /// No part or document is attached, so no colours or styles are loaded.
        /// </summary>
        public ThemeProcessor()
            : base(null, null)
        {
        }


        private void LoadColors()
        {
            XmlElement content = ResourceContainer.XmlContent as XmlElement;
            XmlElement colorMap = content.GetChild(536871801);
            // Every theme colour is copied first, so names the colour map does not mention keep
            // their theme values.
            foreach (KeyValuePair<string, ColorValue> entry in RenderContext.theme.colors)
            {
                Colors[entry.Key] = entry.Value;
            }
            if (colorMap != null)
            {
                foreach (KeyValuePair<AttributeName, NodeAttribute> attribute in colorMap.Attributes)
                {
                    // The attribute name becomes the key and its value names the theme colour to
                    // use, so an attribute x="y" makes Colors["x"] the theme's colour "y".
                    Colors[attribute.Key.ToString()] = RenderContext.theme.colors[attribute.Value.ToString()];
                }
            }
        }

        private void LoadStyles(XmlElement stylesElement)
        {
            // The style reader is given this theme before any styles are read.
            RenderContext.Formatter.StyleReader.Theme = this;
            foreach (XmlElement child in stylesElement.Children)
            {
                Dictionary<int, Style> styles = RenderContext.Formatter.StyleReader.ReadStyles(child);
                // Children with other codes are read and discarded, and a repeated code replaces
                // the earlier table.
                switch (child.Name.Code)
                {
                    case 515:

                        secondaryStyles = styles;
                        break;
                    case 5596:
                        primaryStyles = styles;
                        break;
                    case 3842:
                        tertiaryStyles = styles;
                        break;
                }
            }
        }

        public Dictionary<int, Style> PrimaryStyles
        {
            get { return primaryStyles; }
            set { primaryStyles = value; }
        }

        public Dictionary<int, Style> SecondaryStyles
        {
            get { return secondaryStyles; }
            set { secondaryStyles = value; }
        }

        public Dictionary<int, Style> TertiaryStyles
        {
            get { return tertiaryStyles; }
            set { tertiaryStyles = value; }
        }

        public TagMap<string, ImageGroupProcessor> Groups
        {
            get { return groups; }
        }
    }
}
