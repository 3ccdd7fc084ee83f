/*
 * Builds the style lookup tables for a RenderContext from a spreadsheet element. The constructor
 * first fills namedColors from the attributes of an element fetched with n60B2. Then, if the
 * styles element it fetches is not null, it replaces the border, cell and font dictionaries with
 * the ones parsed from each child of that element. Every dictionary starts out empty, so when an
 * element is missing its table stays empty rather than null.
 */
using System;
using System.Collections.Generic;
using Dalronia.n60E9;
using Dalronia.n5619;
using Dalronia.Collections;
using Dalronia.Styling;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;

namespace Dalronia.Rendering {
    class StyleTable : RenderContext {
        Dalronia.Collections.KeyValueMap<System.String, CellStyleDefinition> styleByName = new Dalronia.Collections.KeyValueMap<System.String, CellStyleDefinition>();
        Dictionary<Int32, Style> cellStyles = new Dictionary<Int32, Style>();
        Dictionary<Int32, Style> borderStyles = new Dictionary<Int32, Style>();
        Dictionary<Int32, Style> fontStyles = new Dictionary<Int32, Style>();
        /// <summary>
        /// Keys are the attribute names of the colors element; each value is looked up from that
        /// attribute's text.
        /// </summary>
        public Dictionary<String, ColorValue> namedColors = new Dictionary<String, ColorValue>();

        public StyleTable(n60E9.ContentItem item, n62E7 owner)
            : base(item, owner) {
            ((SpreadsheetElement)item.n60FB).n60B2(536874806);
            LoadNamedColors();
            SpreadsheetElement stylesElement = ((SpreadsheetElement)item.n60FB).n60B2(536875382);
            if (stylesElement != null) {
                LoadStyles(stylesElement);
            }
        }

        void LoadNamedColors() {
            SpreadsheetElement colorsElement = ((SpreadsheetElement)n51D0.n60FB).n60B2(536871654);
            if (colorsElement != null) {
                foreach (KeyValuePair<AttributeName, IAttribute> attribute in colorsElement.Attributes) {
                    // Dictionary.Add throws ArgumentException when two attributes produce the same
                    // name string, so a duplicate name stops construction at this point.
                    namedColors.Add(attribute.Key.ToString(), n62E7.n06A7.n0765[attribute.Value.ToString()]);
                }
            }
        }

        void LoadStyles(SpreadsheetElement stylesNode) {
            // This is set before the loop, so every n62F1 call below already finds this table
            // assigned.
            n62E7.n60A2.n6076.n5C1C = this;
            foreach (SpreadsheetElement element in stylesNode.n22F9) {
                Dictionary<Int32, Style> styles = n62E7.n60A2.n6076.n62F1(element);
                // Each recognized element name replaces one whole dictionary. If a name repeats,
                // the last element wins, and the dictionaries built for unrecognized names are
                // discarded.
                switch (element.Name.n4213) {
                    case 431:
                        borderStyles = styles;
                        break;
                    case 4392:
                        cellStyles = styles;
                        break;
                    case 3009:
                        fontStyles = styles;
                        break;
                }
            }
        }

        public Dictionary<Int32, Style> CellStyles { get { return cellStyles; } set { cellStyles = value; } }
        public Dictionary<Int32, Style> BorderStyles { get { return borderStyles; } set { borderStyles = value; } }
        public Dictionary<Int32, Style> FontStyles { get { return fontStyles; } set { fontStyles = value; } }
        public Dalronia.Collections.KeyValueMap<System.String, CellStyleDefinition> StyleByName { get { return styleByName; } }
    }
}
