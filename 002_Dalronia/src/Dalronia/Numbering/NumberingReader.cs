/*
 * Parses a numbering XML tree into level tables, numbering definitions and picture bullets,
 * matching child elements by numeric local-name id. ReadNumbering dispatches each top-level child.
 * ReadDefinition and ReadLevelTable build containers and pass each level element to ReadLevel,
 * which fills a NumberingLevel, resolves its style, builds its formatter and stores it by index. A
 * definition links to its base level table only if that table was read earlier, so document order
 * matters. The owning StyleReader parses run and paragraph properties.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;

namespace Dalronia.Numbering
{
    using SuffixKind = Dalronia.Document.Styling.TabKind;
    using Context = Dalronia.Components.ComponentGroup;
    class NumberingReader
    {
        StyleReader owner;

        public Dictionary<int, NumberingDefinition> NumberingDefinitions { get; set; }
        Dictionary<int, LevelTable> levelTables;
        public Dictionary<int, IXmlNode> PictureBullets { get; set; }

        Context context;

        public NumberingReader(StyleReader owner)
        {
            this.owner = owner;
            NumberingDefinitions = new Dictionary<int,NumberingDefinition>();
            levelTables = new Dictionary<int, LevelTable>();
            PictureBullets = new Dictionary<int, Dalronia.Xml.IXmlNode>();
            context = owner.Context;
        }

        public void ReadNumbering(IXmlNode node)
        {
            // The foreach casts each child to StyledElement, so any other node type throws
            // InvalidCastException.
            foreach (StyledElement child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 12:
                        {
                            ReadLevelTable(child);
                        }
                        break;
                    case 3659:
                        {
                            ReadDefinition(child);
                        }
                        break;
                    case 3689:
                        {
                            // Stores the bullet's child node under the bullet id, holding whatever
                            // FindChild returns; a repeated id replaces the earlier entry.
                            PictureBullets[(int)child.GetLength(486542954)] = (IXmlNode)child.FindChild(486543289);
                        }
                        break;
                }
            }
        }

        void ReadDefinition(IXmlNode node)
        {
            var definition = new NumberingDefinition();

            // This id is the key in NumberingDefinitions; a later definition with the same id
            // replaces this one.
            var id = (int)((StyledElement)node).GetLength(486542948);

            foreach (StyledElement child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 13:
                        {
                            var tableId = (int)child.GetLength(486545120);
                            // The table is looked up at this point, so a table that appears after
                            // this definition is not linked and BaseLevels stays null. Id receives
                            // the referenced table id, not the definition's own id.
                            definition.BaseLevels = levelTables.ContainsKey(tableId) ? levelTables[tableId] : null;
                            definition.Id = tableId;
                        }
                        break;
                    case 3203:
                        {
                            // Only the first child of this element is read as a level; an empty
                            // element adds nothing.
                            if (child.Children.Count > 0)
                                ReadLevel(child.Children[0], definition);
                        }
                        break;
                    case 3192:
                        {
                            ReadLevel(child, definition);
                        }
                        break;
                }
            }
            NumberingDefinitions[id] = definition;
        }
        void ReadLevelTable(IXmlNode node)
        {
            var table = new LevelTable();

            var id = (int)((StyledElement)node).GetLength(486539277);

            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 3192:
                        {
                            ReadLevel(child, table);
                        }
                        break;
                }
            }
            // A repeated table id replaces the earlier table, but definitions read before that
            // keep the old one.
            levelTables[id] = table;
        }

        /// <summary>
        /// Builds one level from its child elements, then finalizes it; any element that is absent
        /// leaves the NumberingLevel default in place.
        /// </summary>
        void ReadLevel(IXmlNode node, LevelTable table)
        {
            var level = new NumberingLevel();

            var index = (int)((StyledElement)node).GetLength(486541910);

            foreach (StyledElement child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 5089:
                        {
                            level.Start = (int)child.GetLength(486545120);
                        }
                        break;
                    case 3680:
                        {
                            level.Format = ReadNumberFormat(child);
                        }
                        break;
                    case 3206:
                        {
                            // Attribute Type 4 clears LevelText to empty; a string value read next
                            // still overwrites it.
                            if (child.Attributes[486542917] != null && child.Attributes[486542917].Type == 4)
                            {
                                level.LevelText = "";
                            }

                            if (child.Attributes[486545120] != null)
                            {
                                level.LevelText = ((StringAttribute)child.Attributes[486545120]).Value;
                            }
                        }
                        break;
                    case 3202:
                        {
                            level.LevelAlignment = (Alignment2)((AttributeValue)child.Attributes[486545120]).Type;
                        }
                        break;
                    case 4211:
                        {
                            level.Label = ((StringAttribute)child.Attributes[486545120]).Value;
                        }
                        break;
                    case 4095:
                        {
                            // The owner parses properties straight into the level's existing Style
                            // objects, which the NumberingLevel constructor creates.
                            owner.ReadRunProperties(child, null, level.Style);
                        }
                        break;
                    case 4510:
                        {
                            owner.ReadParagraphProperties(child, level.RunStyle);
                        }
                        break;
                    case 3204:
                        {
                            level.RestartLevel = (int)child.GetLength(486545120);
                        }
                        break;
                    case 5242:
                        {
                            // Same direct cast: the attribute Type code must match the SuffixKind
                            // values.
                            level.Suffix = (SuffixKind)child.Attributes[486545120].Type;
                        }
                        break;
                }
            }

            // Roman numerals have no zero, so a Roman level with Start 0 is moved to 1, and its
            // generator is then seeded with 0.
            if (level.Format == NumberFormat.UpperRoman || level.Format == NumberFormat.NumberFormatDefault)
            {
                if (level.Start == 0)
                    level.Start = 1;
            }

            level.Index = index;
            level.Style.Resolve();
            // Runs after the Start fix, so the generator is seeded from the adjusted value.
            level.CreateFormatter();

            // The virtual indexer stores a NumberingDefinition's levels in its own levels; a
            // repeated index replaces the earlier level.
            table[index] = level;
        }

        /// <summary>
        /// When the attribute Type is not -1, it is cast straight to NumberFormat; otherwise the
        /// numeric value picks the format, and a missing attribute counts as 0.
        /// </summary>
        NumberFormat ReadNumberFormat(StyledElement element)
        {
            if (element.Attributes[486545120] != null && element.Attributes[486545120].Type != -1)
            {
                return (NumberFormat)element.Attributes[486545120].Type;
            }
            else
            {
                int value = element.Attributes[486545120] != null ? (int)((NumberAttribute)element.Attributes[486545120]).Number : 0;
                switch (value)
                {
                    case 1:
                        return NumberFormat.UpperRoman;
                    case 2:
                        return NumberFormat.NumberFormatDefault;
                    case 3:
                        //wdListNumberStyleUppercaseLetter
                        return NumberFormat.UpperLetter;
                    case 4:
                        //wdListNumberStyleLowercaseLetter
                        return NumberFormat.LowerLetter;
                    case 7:
                        return NumberFormat.OrdinalText;
                    // Unlisted values, including 0 for a missing attribute, fall back to Decimal;
                    // for example, 5 gives Decimal and 7 gives OrdinalText.
                    default:
                        return NumberFormat.Decimal;
                }
            }
        }
    }
}
