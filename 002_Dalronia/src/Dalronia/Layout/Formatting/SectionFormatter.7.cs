/*
 * Builds text styles and table layout content from source XML elements. CreateText turns an
 * element's Style into a TextStyle through the shared textBuilder, with different font rules for
 * complex-script or hidden text. BuildTable calls AdjustRowSpans first, because it rewrites the
 * row spacing values that ProcessRowElement later turns into filler cells. It then walks the
 * table's children through ProcessElement, ProcessRowElement, ProcessCellGroup and ProcessCell
 * into a TableContent updater. Once the rows are flushed, it stores a border bit mask on every
 * visible cell. ProcessCell relies on BuildTree filling pendingItems[0] and empties that list
 * after each cell.
 */
using System;
using System.Collections.Generic;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Text;
using Dalronia.Fonts;
using Dalronia.Formatting.Uris;
using Dalronia.Charting;
using Dalronia.Numbering;
using Dalronia.Formatting.CustomXml;

using XmlText = Dalronia.Charting.XmlText;
using Style = Dalronia.Numbering.Style;
using Keys = Dalronia.Numbering.Keys;
using FontStyle = Dalronia.Fonts.FontStyle;
using FontFamily = Dalronia.Fonts.FontFamily;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using SkippedName = Dalronia.Components.ForwardingElement;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using TextElement = Dalronia.Numbering.ParagraphContent;
    using Alignment2 = Dalronia.Formatting.Contents.ContentLayout;
    // The table's default top and bottom borders kept on its content element (LayoutBox.Paragraphs LayoutTable reads them with
    // TableBorderFactory.GetTopBorder/GetBottomBorder; gen A keeps the bottom line under Keys.BorderLeft, as FormatElement reads it).
    using LineStyle = Dalronia.Formatting.TableBorderInfo;
    using TableBorders = Dalronia.Formatting.TableBorderFactory;
    internal partial class SectionFormatter : ContentFormatter
    {
        /// <summary>
        /// Local-name ids that the table walk switches on; they are compared with Name.LocalName.Id
        /// or LocalNameId of the XML nodes.
        /// </summary>
        private const int RowElement = 5633;
        private const int TablePropertiesElement = 5420;
        private const int WrapperElement = 1254;
        private const int CellGroupElement = 4635;
        private const int CellGroupContentElement = 4636;
        private const int CellElement = 5436;
        private const int RowPropertiesElement = 5422;
        private const int RowExceptionsElement = 5666;
        private const int MarkerElement = 3874;
        private const int BlockElement = 5407;
        private const int SymbolElement = 5283;

        /// <summary>
        /// A style is built only when the source node has one of the listed name ids, or
        /// ShouldSkipNode accepts it, and is also an ElementNode. All other content falls through
        /// to the last return. The Style is read from SourceRoot, not SourceNode, so a node nested
        /// in a styled root takes the root's formatting.
        /// </summary>
        protected internal override TextStyle CreateText(ContentElement content, TextStyle baseFont)
        {
            // A null SourceNode short-circuits the whole test and goes straight to the fallback
            // return.
            if (content.SourceNode != null && (content.SourceNode.Name.LocalName.Id == 5302
                || content.SourceNode.Name.LocalName.Id == 627
                || content.SourceNode.Name.LocalName.Id == 1
                || content.SourceNode.Name.LocalName.Id == SymbolElement
                || content.SourceNode.Name.LocalName.Id == 5305
                || content.SourceNode.Name.LocalName.Id == 2236
                || content.SourceNode.Name.LocalName.Id == 2235
                || content.SourceNode.Name.LocalName.Id == 1829
                || content.SourceNode.Name.LocalName.Id == 1830
                || ShouldSkipNode(content)))
            {
                if (content.SourceNode is ElementNode)
                {
                    Style style = ((ElementNode)content.SourceRoot).Style;
                    // BaseStyle is set before the null check so that a style-less element still
                    // yields a style derived from baseFont.
                    textBuilder.BaseStyle = baseFont;

                    if (style == null)
                        return textBuilder.Create();

                    if (style.Get<bool>(Keys.Pinned))
                        textBuilder.Decoration = TextDecoration.Underline;

                    if (style.Get<bool>(Keys.Enabled))
                        textBuilder.FontDescriptor.Smoothing = FontSmoothing.Antialiased;
                    
                    // Paint is looked up only when the tracker reports a title page and the style
                    // is not read-only. The script of the selected child picks the key: EastAsia
                    // text uses CssClass and every other script uses ClassName.
                    if (Tracker.HasTitlePage && !style.Get<bool>(Keys.IsReadOnly))
                    {
                        // content.Data, when set, must be a boxed int used as the child index; the
                        // unboxing cast throws for any other type. The Count check only guards the
                        // default index 0.
                        if (content.SourceNode.Children.Count > 0 && 
                            content.SourceNode.Children[(int)(content.Data ?? (object)0)] is XmlText)
                        {
                            FormatDefaults.ScriptKind type = ((XmlText)(content.SourceNode.Children[(int)(content.Data ?? (object)0)])).Script;

                            if (type != FormatDefaults.ScriptKind.Ascii &&
                                type == FormatDefaults.ScriptKind.EastAsia)
                            {
                                textBuilder.Paint = Options.Locales.Find(style.Get<string>(Keys.CssClass));
                            }
                            else
                                textBuilder.Paint = Options.Locales.Find(style.Get<string>(Keys.ClassName));
                        }
                        else
                            textBuilder.Paint = Options.Locales.Find(style.Get<string>(Keys.ClassName));
                    }

                    // Outline is switched off when an ancestor with the given id has a child with
                    // the second id; otherwise HasOutline is left as the builder has it.
                    ElementNode ancestor = FindAncestor(content.SourceNode, 0x100000A2) as ElementNode;
                    if (ancestor != null && ancestor.FindChild(0x10001794) != null)
                        textBuilder.HasOutline = false;

                    // Complex-script text (CS script on the selected child) or a Hidden style
                    // takes the first branch, which reads Superscript, LineHeight, Subscript and
                    // Comment. All other text takes the second branch, which reads Bold, Spacing,
                    // Italic and a per-script font name.
                    if ((content.SourceNode.Children.Count > 0 
                        && content.SourceNode.Children[(int)(content.Data ?? (object)0)] is XmlText 
                        && ((XmlText)(content.SourceNode.Children[(int)(content.Data ?? (object)0)])).Script == FormatDefaults.ScriptKind.CS)
                        || style.Get<bool>(Keys.Hidden))
                    {
                        // key collects FontStyleKind flags; together with the family name it forms
                        // the lookup key into FontAttributes.
                        FontStyleKind key = FontStyleKind.Regular;                        

                        // Weight is always set here, 700 or 400, so the Bold flag in key follows
                        // Superscript exactly.
                        textBuilder.FontDescriptor.Weight = style.Get<bool>(Keys.Superscript) ? 700 : 400;
                        if (textBuilder.FontDescriptor.Weight == 700)
                            key |= FontStyleKind.Bold;

                        // The stored value is halved, e.g. 24 gives a FontSize of 12; zero or
                        // negative values leave FontSize unchanged.
                        if (style.Get<double>(Keys.LineHeight) > 0)
                            textBuilder.FontSize = HalfValue(style.Get<double>(Keys.LineHeight));

                        textBuilder.FontDescriptor.Style = style.Get<bool>(Keys.Subscript) ? FontStyle.Italic : FontStyle.Normal;
                        if (textBuilder.FontDescriptor.Style == FontStyle.Italic)
                            key |= FontStyleKind.Italic;

                        // A hit in FontAttributes for (family, key) adds the mapped FontFamily. A
                        // miss adds the raw name, plus the NamedAnchors entry for it as a second
                        // family when there is one. This branch does not reset Families first.
                        string family = style.Get<string>(Keys.Comment);
                        if (FontAttributes.ContainsKey(new KeyValuePair<string, FontStyleKind>(family, key)))
                            textBuilder.FontDescriptor.Families.Add((FontFamily)FontAttributes[new KeyValuePair<string, FontStyleKind>(family, key)]);
                        else
                        {
                            textBuilder.FontDescriptor.Families.Add(family);
                            if (NamedAnchors.ContainsKey(family))
                                textBuilder.FontDescriptor.Families.Add(NamedAnchors[family]);
                        }
                    }
                    else
                    {
                        // Weight becomes 700 only when Bold is set; otherwise the builder keeps
                        // whatever weight it already had, and key still mirrors it.
                        FontStyleKind key = FontStyleKind.Regular;

                        if (style.Get<bool>(Keys.Bold))
                            textBuilder.FontDescriptor.Weight = 700;

                        if (textBuilder.FontDescriptor.Weight == 700)
                            key |= FontStyleKind.Bold;

                        // Symbolic rendering is chosen for an XmlText node whose first child is a
                        // TextElement, or for a SymbolElement node.
                        if ((content.SourceNode is XmlText && content.SourceNode.Children.Count > 0 && content.SourceNode.Children[0] is TextElement) || content.SourceNode.Name.LocalName.Id == SymbolElement)
                            textBuilder.FontDescriptor.IsSymbolic = true;

                        // The halved Spacing value has a floor: any result at or below 1 becomes
                        // 0.9. For example, Spacing 2 gives 1 and then 0.9, while Spacing 3 keeps
                        // 1.5.
                        if (style.ContainsKey<double>(Keys.Spacing))
                        {
                            textBuilder.FontSize = HalfValue(style.Get<double>(Keys.Spacing));
                            if (textBuilder.FontSize <= 1)
                            {
                                textBuilder.FontSize = 0.9;
                            }
                        }

                        // FontDescriptor.Size comes from ZoomPercent and is set independently of
                        // FontSize.
                        textBuilder.FontDescriptor.Size = style.Get<double>(Keys.ZoomPercent);
                        // Flag is tri-state; only a present value overrides the descriptor's Type.
                        bool? type = style.Get<Nullable<bool>>(Keys.Flag);
                        if (type.HasValue)
                            textBuilder.FontDescriptor.Type = type.Value ? FontFamilyKind.Symbolic : FontFamilyKind.Normal;

                        textBuilder.FontDescriptor.Style = style.Get<bool>(Keys.Italic) ? FontStyle.Italic : FontStyle.Normal;
                        if (textBuilder.FontDescriptor.Style == FontStyle.Italic)
                            key |= FontStyleKind.Italic;

                        // The font name comes from the script of the selected child. When there is
                        // no such child, or GetFontName gives "" for that script, the Ascii name
                        // is used instead.
                        string fontName = null;
                        bool fontNameFound = false;
                        if (content.SourceNode.Children.Count > 0 
                            && content.SourceNode.Children[(int)(content.Data ?? (object)0)] is XmlText)
                        {
                            if (GetFontName(style, ((XmlText)(content.SourceNode.Children[(int)(content.Data ?? (object)0)])).Script) != "")
                            {
                                fontName = GetFontName(style, ((XmlText)(content.SourceNode.Children[(int)(content.Data ?? (object)0)])).Script);
                                // Two specific names are rewritten to other family names before
                                // the FontAttributes lookup.
                                if (fontName == "Lucida Handwriting")
                                    fontName = "Lucida Handwriting Italic";
                                if (fontName == "Fable 2")
                                    fontName = "Times New Roman";
                                fontNameFound = true;
                            }
                        }
                        if (!fontNameFound)
                            fontName = GetFontName(style, FormatDefaults.ScriptKind.Ascii);
                        if (fontName != null)
                        {
                            // Families is cleared so the resolved name replaces any family added
                            // earlier. The NamedAnchors alias is skipped when the lower-cased name
                            // contains the given substring.
                            textBuilder.FontDescriptor.Families.Reset();
                            if (FontAttributes.ContainsKey(new KeyValuePair<string, FontStyleKind>(fontName, key)))
                                textBuilder.FontDescriptor.Families.Add((FontFamily)FontAttributes[new KeyValuePair<string, FontStyleKind>(fontName, key)]);
                            else
                            {
                                textBuilder.FontDescriptor.Families.Add(fontName);
                                if (NamedAnchors.ContainsKey(fontName) && !fontName.ToLower().Contains("etelka"))
                                    textBuilder.FontDescriptor.Families.Add(NamedAnchors[fontName]);
                            }
                        }
                        // One font name, checked after the families are set, forces weight 500 and
                        // overrides the weight chosen above.
                        if (textBuilder.FontDescriptor.FontName == "OCRB")
                            textBuilder.FontDescriptor.Weight = 500;
                    }

                    // Variant is Start2 only when the root's vertical alignment exists and has
                    // Type 2; in every other case it is reset to None.
                    if (((ElementNode)content.SourceRoot).GetVerticalAlignment() != null && ((ElementNode)content.SourceRoot).GetVerticalAlignment().Type == 2)
                        textBuilder.Variant = TextAlignment2.Start2;
                    else
                        textBuilder.Variant = TextAlignment2.None;

                    // Half the Pitch value is the threshold. With Pitch 20 the threshold is 10, so
                    // FontSize 10 marks the text synthetic and 9.5 does not. A Pitch of 0 always
                    // gives false.
                    double wordSpacingTreshold = style.Get<double>(Keys.Pitch) / 2f;
                    if (wordSpacingTreshold > 0 && textBuilder.FontSize >= wordSpacingTreshold)
                        textBuilder.IsSynthetic = true;
                    else
                        textBuilder.IsSynthetic = false;

                    // Symbol elements replace whatever families both branches chose with the font
                    // named in the element's attribute, or with a fixed fallback family when that
                    // attribute is absent.
                    if (content.SourceNode.Name.LocalName.Id == SymbolElement)
                    {
                        textBuilder.FontDescriptor.Families.Reset();
                        object symbolFont = content.SourceNode.Attributes[0x1D000874];
                        if (symbolFont != null)
                            textBuilder.FontDescriptor.Families.Add(symbolFont.ToString());
                        if (textBuilder.FontDescriptor.Families.Count == 0)
                            textBuilder.FontDescriptor.Families.Add("Wingdings");
                    }

                    // The checkbox scaling runs last, so it multiplies the size after the halving
                    // and the 0.9 floor have been applied.
                    if (IsCheckBox(content))
                        textBuilder.FontSize *= LineHeightFactor;                    

                    return textBuilder.Create();
                }
            }

            // Unmatched content reuses baseFont, or the builder's current BaseStyle when baseFont
            // is null.
            return baseFont ?? textBuilder.BaseStyle;
        }

        /// <summary>
        /// Maps each script kind to the style key holding its font name. Kinds with no mapping
        /// return "", which CreateText treats as "no name for this script".
        /// </summary>
        private string GetFontName(Style style, FormatDefaults.ScriptKind scriptKind)
        {
            switch (scriptKind)
            {
                case FormatDefaults.ScriptKind.CS:
                    return style.Get<string>(Keys.Comment);
                case FormatDefaults.ScriptKind.Ascii:
                    return style.Get<string>(Keys.Hyperlink);
                case FormatDefaults.ScriptKind.HighAnsi:
                    return style.Get<string>(Keys.Tooltip);                
                case FormatDefaults.ScriptKind.EastAsia:
                    return style.Get<string>(Keys.Author);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Halves the value, e.g. 24 gives 12 and 0 gives 0.
        /// </summary>
        internal double HalfValue(double value)
        {
            value = value / 2;
            return value;
        }

        /// <summary>
        /// Dispatches one table child. Rows go to ProcessRowElement and cell groups to
        /// ProcessCellGroup. Wrapper elements and SkippedName nodes are transparent, so their
        /// children are dispatched recursively. Any other id is ignored.
        /// </summary>
        protected void ProcessElement(IXmlNode node, ContentElement content, TableContent updater)
        {
                switch (node.Name.LocalName.Id)
                {
                    case RowElement:
                        {
                            ProcessRowElement(content, node, updater);
                            break;
                        }
                    case TablePropertiesElement:
                        {
                            // The parent's style is read and resolved before its values are
                            // scanned for border entries.
                            fieldManager.ReadStyleElement(((ElementNode)node.Parent).Style, node, false);
                            ((ElementNode)node.Parent).Style.Resolve();

                            foreach (KeyValuePair<int, object> keyValue in ((ElementNode)node.Parent).Style.values)
                            {
                                // The values stored under BorderTop and BorderLeft must be
                                // BorderLine instances; the casts throw for anything else.
                                if(keyValue.Key == Keys.BorderTop.Id)
                                {
                                    LineStyle vert = new LineStyle(((BorderLine)keyValue.Value).Color, ((BorderLine)keyValue.Value).Width, ((BorderLine)keyValue.Value).Style);
                                    TableBorders.SetFirst(content, vert);
                                }

                                if(keyValue.Key == Keys.BorderLeft.Id)
                                {
                                    LineStyle horiz = new LineStyle(((BorderLine)keyValue.Value).Color, ((BorderLine)keyValue.Value).Width, ((BorderLine)keyValue.Value).Style);
                                    TableBorders.SetSecond(content, horiz);
                                }
                            }
                            break;
                        }
                    case WrapperElement:
                        {                            
                            foreach (IXmlNode xmlNode in node.Children)
                            {
                                ProcessElement(xmlNode, content, updater);
                            }
                            break;
                        }
                    case CellGroupElement:
                        ProcessCellGroup(content, node, updater);
                        break;

                    default:
                        if(node.Name is SkippedName)
                        {
                            foreach (IXmlNode xmlNode in node.Children)
                            {
                                ProcessElement(xmlNode, content, updater);
                            }
                        }
                        break;
                }
        }

        /// <summary>
        /// The order matters. Row spacing is normalised before rows are read, the updater is
        /// flushed before RowCount is checked, and borders and node styles are applied only after
        /// the padding row exists.
        /// </summary>
        protected override void BuildTable(ContentElement content, TableContent updater)
        {
            AdjustRowSpans(content);

            foreach (IXmlNode node in content.SourceNode.Children)
            {
                ProcessElement(node, content, updater);
            }

            updater.Flush();

            // A table that produced no rows gets one synthesized row in Replace mode with a single
            // empty cell per column, each spanning one column. With zero columns the row stays
            // empty.
            if (updater.RowCount == 0)
            {
                updater.SetMode(Alignment2.Replace);
                ElementNode row = new ElementNode(DocumentSchema.RowName, content.SourceNode,
                    content.SourceNode.Content);
                updater.BeginRow(row);

                row.Style.Set<double>(Keys.Ratio, 0);

                for (int columnCount = updater.Columns, i = 0; i < columnCount; i++)
                {
                    ContentElement cell = CreateCellContent(row, content);
                    updater.AddCell(cell, 1, 1);
                }
                updater.Flush();
            }

            // ApplyNodeStyle runs on the table and then on each cell GetCell returns in Merged
            // mode. The scan goes column by column over the pending rows and skips empty slots.
            ApplyCellBorders(content);
            ApplyNodeStyle(content);
            for (int j = 0; j < updater.Columns; j++)
            {
                for (int i = 0; i < updater.PendingRows; i++)
                {
                    TableContent.TableCell mark = updater.GetCell(i, j, Alignment2.Merged);
                    if (mark != null && mark.Content != null)
                        ApplyNodeStyle(mark.Content);
                }
            }
        }

        /// <summary>
        /// Stores a border bit mask on every distinct visible cell under Keys.Importance. Bits
        /// 0x800, 0x400, 0x200 and 0x100 of the table's SpecificityMask become the firstRow,
        /// lastRow, firstColumn and lastColumn arguments of ComputeBorderMask.
        /// </summary>
        private void ApplyCellBorders(ContentElement content)
        {
            // The grid is the content's Children3; content without a TableContent there gets no
            // masks.
            TableContent updater = content.Children3 as TableContent;
            List<TableContent.TableCell> handledMarks = new List<TableContent.TableCell>();
            if (updater == null)
                return;
            // Pending rows are counted, so rows not yet closed also get borders.
            int rows = updater.RowCount + updater.PendingRows;
            int columns = updater.Columns;
            Style tablestyle = ((ElementNode)content.SourceNode).Style;
            int mergeBorder = tablestyle.Get<int>(Keys.SpecificityMask);

            bool firstOnly = !((mergeBorder & 0x800) == 0);
            bool lastOnly = !((mergeBorder & 0x400) == 0);
            bool shadow = !((mergeBorder & 0x200) == 0);
            bool horLines = !((mergeBorder & 0x100) == 0);

            int offset = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    TableContent.TableCell map = updater.FindCell(i, j, out offset);

                    if (map != null)
                    {
                        ElementNode child = (map.Content.SourceNode as ElementNode);
                        LayoutReader handler = new LayoutReader(child);

                        // A cell that spans several grid positions is found once for each of them;
                        // handledMarks makes sure it is masked only at its first position.
                        if (!handledMarks.Contains(map))
                        {
                            // Cells whose IsVisible is present and false get no mask and are not
                            // recorded, so they are skipped again at each position.
                            if (handler.IsVisible.HasValue)
                            {
                                if (!handler.IsVisible.Value)
                                {
                                    continue;
                                }
                            }
                            // A cell whose span reaches the last column is treated as sitting in
                            // that column, so it gets the right-edge flags. With 4 columns, a cell
                            // at j=1 spanning 3 uses column 3. This is not done for a column-0
                            // cell when the first-column flag is set, so that cell keeps its
                            // first-column flags.
                            int columnPos = j;
                            if (!(j == 0 && shadow))
                            {
                                if (j + handler.ColumnSpan == columns)
                                    columnPos = j + handler.ColumnSpan - 1;
                            }
                            int borders = ComputeBorderMask(columnPos, i, columns, rows, firstOnly, lastOnly, shadow, horLines);
                            child.Style.Set<int>(Keys.Importance, borders);
                            handledMarks.Add(map);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Packs 12 flags into an int, most significant first, so the first flag lands at 0x800 and
        /// the last at 0x1. The order is: top row, bottom row, first column, last column, two
        /// column bands, two row bands, and four corners. In a 2×2 table with all options false,
        /// cell (0,0) sets the top, first-column, even-column and even-row bits: 0xAA0, or 2720.
        /// </summary>
        private int ComputeBorderMask(int column, int row, int columnCount, int rowCount, bool firstRow, bool lastRow, bool firstColumn, bool lastColumn)
        {

            int endColumn = columnCount - 1;
            int endRow = rowCount - 1;

            List<bool> flags = new List<bool>(12);
            // The bottom-row and right-column flags need the lastRow or lastColumn option; the
            // top-row and left-column flags do not.
            bool vBottom = row == endRow && lastRow;
            bool vRight = column == endColumn && lastColumn;
            flags.Add(row == 0);
            flags.Add(vBottom);
            flags.Add(column == 0);
            flags.Add(vRight);
            // When the first-column or first-row option is set, band parity shifts by one, so
            // column 1 (or row 1) starts the first band. Banding is suppressed on a flagged last
            // row or column.
            int hOdd = firstColumn ? 1 : 0;
            int vOdd = firstRow ? 1 : 0;
            flags.Add((column % 2 == hOdd) && !vRight);
            flags.Add((column % 2 == 1 - hOdd) && !vRight);
            flags.Add((row % 2 == vOdd) && !vBottom);
            flags.Add((row % 2 == 1 - vOdd) && !vBottom);
            // Each corner flag needs both matching options and the cell to be in that corner.
            flags.Add(row == 0 && column == endColumn && firstRow && lastColumn);
            flags.Add(row == 0 && column == 0 && firstRow && firstColumn);
            flags.Add(row == endRow && column == endColumn && lastRow && lastColumn);
            flags.Add(row == endRow && column == 0 && lastRow && firstColumn);
            int borders = 0;
            foreach (bool flag in flags)
            {
                borders = borders * 2 + (flag ? 1 : 0);
            }
            return borders;
        }
     
        /// <summary>
        /// Reads each row's properties and makes the rows' spacing uniform. Among rows lacking the
        /// child path, SpacingTop is compared; any disagreement stops the method with nothing
        /// rewritten. Every child of the table node is cast to ElementNode by the foreach.
        /// </summary>
        private void AdjustRowSpans(ContentElement content)
        {
            bool ignore = false;
            int corner = -1;

            ElementNode child;

            foreach(ElementNode rowNode in content.SourceNode.Children)
            {
                if (rowNode.Name.LocalNameId == RowElement)
                {
                    child = null;

                    ElementNode rows = rowNode.SelectSingleNode(new int[] { 0x1D001622 });
                    child = rows;

                    // A row with the first child id has its page properties read into its own
                    // style, which is then bound to the row and resolved before SpacingTop is
                    // read.
                    if (rows != null)
                    {
                        fieldManager.ReadPageProperties(child, ((ElementNode)child.Parent).Style);
                        ((ElementNode)child.Parent).Style.Element = (ElementNode)child.Parent;
                        ((ElementNode)child.Parent).Style.Resolve();
                    }


                    // Only rows without the two-level child path take part in the comparison;
                    // corner keeps the first value seen, or stays -1 when no row qualifies.
                    if (rowNode.SelectSingleNode(new int[] { 0x1D001622, 0x1D001526 }) == null)
                    {
                        if (corner == -1)
                            corner = (int)rowNode.Style.Get<double>(Keys.SpacingTop);
                        else if (corner != (int)rowNode.Style.Get<double>(Keys.SpacingTop))
                        {
                            ignore = true;
                            break;
                        }
                    }
                }
            }

            // A common value of 0 leaves the rows untouched. Otherwise every SpacingTop becomes 0,
            // which turns off the leading filler cell in ProcessRowElement.
            if (!ignore && corner != 0)
            {
                foreach (ElementNode rowNode in content.SourceNode.Children)
                {
                    if (rowNode.Name.LocalNameId == RowElement)
                    {
                        // For a common value of 1, every row gets SpacingBottom 1. For example, a
                        // value of 3 gives plain rows SpacingBottom 1 through the else branch, and
                        // rows with the path get 0.
                        if (corner == 1)
                        {
                            if (rowNode.SelectSingleNode(new int[] { 0x1D001622, 0x1D001526 }) != null)
                            {
                                rowNode.Style.Set<double>(Keys.SpacingTop, 0);
                                rowNode.Style.Set<double>(Keys.SpacingBottom, 1);
                            }
                            else
                            {
                                rowNode.Style.Set<double>(Keys.SpacingTop, 0);
                                rowNode.Style.Set<double>(Keys.SpacingBottom, 1);
                            }
                        }
                        else
                        {
                            if (rowNode.SelectSingleNode(new int[] { 0x1D001622, 0x1D001526 }) != null)
                            {
                                rowNode.Style.Set<double>(Keys.SpacingTop, 0);
                                rowNode.Style.Set<double>(Keys.SpacingBottom, 0);
                            }
                            else
                            {
                                rowNode.Style.Set<double>(Keys.SpacingTop, 0);
                                rowNode.Style.Set<double>(Keys.SpacingBottom, corner - 2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one child of a row. Cells are built through ProcessCell, wrappers recurse, and
        /// cell groups go to ProcessCellGroup. cellMerged becomes true when any cell reports itself
        /// invisible.
        /// </summary>
        private void ProcessChildNode(IXmlNode node, ContentElement content, TableContent updater, ref bool cellMerged)
        {
            switch (node.Name.LocalName.Id)
            {
                case CellGroupElement:
                    ProcessCellGroup(content, node, updater);
                    break;

                case WrapperElement:
                    foreach (IXmlNode child in node.Children)
                    {
                        ProcessChildNode(child, content, updater, ref cellMerged);
                    }
                    break;

                default:


                    if (node.Name.LocalName.Id == CellElement)
                    {
                        if (ProcessCell(content, node, updater))
                            cellMerged = true;
                    }
                    else if (node.Name is SkippedName)
                    {
                        foreach (IXmlNode child in node.Children)
                        {
                            if (child.Name.LocalNameId == CellElement)
                                if (ProcessCell(content, child, updater))
                                    cellMerged = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Feeds one row to the updater: it chooses the mode, opens the row, reads the row's
        /// property children, and then adds a leading filler, the cells and a trailing filler.
        /// </summary>
        private void ProcessRowElement(ContentElement content, IXmlNode node, TableContent updater)
        {
            // Rows with the two-level child path switch to Merged mode only when the mode is
            // nonzero and no row is current. Other rows force Replace mode.
            if (((ElementNode)node).SelectSingleNode(new int[] { 0x1D001622, 0x1D001526 }) != null)
            {
                if (updater.Mode != 0 && updater.CurrentRow == -1)
                    updater.SetMode(Alignment2.Merged);
            }
            else if (updater.Mode != Alignment2.Replace)
                updater.SetMode(Alignment2.Replace);

            updater.BeginRow(node);
            bool lastWasMergeSibling = false;
            ContentElement cellContent;

            // The property children are read in a separate first pass, so the spacing values
            // checked below reflect them. Exceptions are read only while the row style is not yet
            // resolved.
            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case RowPropertiesElement:
                        fieldManager.ReadStyleElement(((ElementNode)child.Parent).Style, child, true);
                        break;
                    case RowExceptionsElement:
                        if (!((ElementNode)child.Parent).Style.IsResolved)
                        {
                            fieldManager.ReadPageProperties(child, ((ElementNode)child.Parent).Style);
                            ((ElementNode)child.Parent).Style.Element = (ElementNode)child.Parent;
                            ((ElementNode)child.Parent).Style.Resolve();
                        }
                        break;
                   
                }
            }

            // A nonzero SpacingTop adds a filler cell before the row's cells, spanning that many
            // columns and carrying the StartCap length.
            if (((ElementNode)node).Style.ContainsKey<double>(Keys.SpacingTop) && ((ElementNode)node).Style.Get<double>(Keys.SpacingTop) != 0)
            {
                cellContent = CreateCellContent(node, content);
                ((ElementNode)cellContent.SourceNode).Style.Resolve();
                ((ElementNode)cellContent.SourceNode).Style.Set<Dalronia.Xml.Attributes.LengthAttribute>(Keys.ImageAttribute, ((ElementNode)node).Style.Get<NumberAttribute>(Keys.StartCap));
                updater.AddCell(cellContent, 1, (int)((ElementNode)node).Style.Get<double>(Keys.SpacingTop));
            }

            foreach (IXmlNode child in node.Children)
            {
                ProcessChildNode(child, content, updater, ref lastWasMergeSibling);
            }

            // A nonzero SpacingBottom adds a trailing filler cell spanning that many columns, with
            // the EndCap length. After AdjustRowSpans this is usually the only filler.
            if (((ElementNode)node).Style.ContainsKey<double>(Keys.SpacingBottom) && ((ElementNode)node).Style.Get<double>(Keys.SpacingBottom) != 0)
            {
                cellContent = CreateCellContent(node, content);
                ((ElementNode)cellContent.SourceNode).Style.Resolve();
                ((ElementNode)cellContent.SourceNode).Style.Set<Dalronia.Xml.Attributes.LengthAttribute>(Keys.ImageAttribute, ((ElementNode)node).Style.Get<NumberAttribute>(Keys.EndCap));
                updater.AddCell(cellContent, 1, (int)((ElementNode)node).Style.Get<double>(Keys.SpacingBottom));
            }

            // The row is closed explicitly only when some cell reported itself invisible and a row
            // before it exists.
            if (lastWasMergeSibling && updater.CurrentRow > 0)
                updater.CloseRow();
            
        }

        /// <summary>
        /// Runs CachedPageWriter over the group with the shared stream cache before its children
        /// are laid out. Cells, rows and nested groups are then dispatched, with both group ids
        /// recursing here.
        /// </summary>
        private void ProcessCellGroup(ContentElement content, IXmlNode group, TableContent updater)
        {
            new CachedPageWriter(Lookup, Settings){Streams = streamCache}.Process(group);

            bool lastWasMergeSibling = false;
            foreach (IXmlNode node in group.Children)
            {
                switch (node.Name.LocalName.Id)
                {
                    case CellElement:
                        if (ProcessCell(content, node, updater))
                            lastWasMergeSibling = true;
                        break;
                    case RowElement:
                        ProcessRowElement(content, node, updater);
                        break;
                    case CellGroupElement:
                    case CellGroupContentElement:
                        ProcessCellGroup(content, node, updater);
                        break;
                }
            }
            // Unlike ProcessRowElement, the row is closed whenever an invisible cell was seen,
            // without checking CurrentRow.
            if (lastWasMergeSibling)
                updater.CloseRow();
        }

        /// <summary>
        /// Builds one cell and adds it to the updater; it returns true when the cell's IsVisible is
        /// present and false.
        /// </summary>
        private bool ProcessCell(ContentElement content, IXmlNode cell, TableContent updater)
        {
            TrimTrailingMarkers(cell);
            LayoutReader handler = new LayoutReader(cell);
            // A cell whose IsLocked is present and false is not built. Instead it widens the cell
            // to its left, so CurrentColumn must be at least 1. The extra span is capped at the
            // columns left: with 5 columns, column 3 and span 4, only 2 positions are added, and
            // both point at the previous cell.
            if (handler.IsLocked.HasValue && !handler.IsLocked.Value && handler.IsLocked.HasValue)
            {
                int currRow = updater.CurrentRow;
                int currColumn = updater.CurrentColumn;

                TableContent.TableCell info = updater[currRow, currColumn - 1];
                int count = Math.Min(handler.ColumnSpan, updater.Columns - currColumn);
                info.Span += count;
                for (int i = 0; i < count; i++)
                {
                    updater[currColumn + i] = info;
                }
                return false;
            }

            // BuildTree leaves the cell's content in pendingItems[0]; each of its children is
            // formatted before the reordering below.
            BuildTree(cell, content, pendingItems, false);

            foreach (ContentElement child in pendingItems[0].Children3)
            {
                FormatContent(child, false);
            }

            // When the first child carries the order attribute, the children are rebuilt with
            // block elements first and marker elements after. Children of any other kind are
            // dropped: [marker, block, other, block] becomes [block, block, marker].
            if (pendingItems[0].Children3.Count > 0 &&
                ((List<ContentElement>)pendingItems[0].Children3)[0].SourceNode != null &&
                ((List<ContentElement>)pendingItems[0].Children3)[0].SourceNode.Attributes[DocumentSchema.OrderAttribute] != null)
            {
                List<ContentElement> normalNodes = new List<ContentElement>();
                List<ContentElement> PageNumbers = new List<ContentElement>();

                foreach (ContentElement node in pendingItems[0].Children3)
                {
                    if (node.SourceNode.Name.LocalNameId == MarkerElement)
                    {
                        PageNumbers.Add(node);
                    }
                    if (node.SourceNode.Name.LocalNameId == BlockElement)
                    {
                        normalNodes.Add(node);
                    }
                }
                pendingItems[0].Children3.Clear();
                foreach (ContentElement node in normalNodes)
                {
                    pendingItems[0].Children3.Add(node);
                }
                foreach (ContentElement node in PageNumbers)
                {
                    pendingItems[0].Children3.Add(node);
                }
            }

            // The list is cleared after AddCell so that the next cell's BuildTree starts from an
            // empty list.
            updater.AddCell(pendingItems[0], 1, handler.ColumnSpan);
            pendingItems.Clear();

            return handler.IsVisible.HasValue && !handler.IsVisible.Value;
        }

        /// <summary>
        /// Removes a trailing marker child when the child before it is a block, or a cell group
        /// whose content child ends in a block. Cells with fewer than two children are left alone.
        /// </summary>
        private void TrimTrailingMarkers(IXmlNode cell)
        {
            if (cell.Children.Count > 1 && cell.Children[cell.Children.Count - 1].Name.LocalName.Id == MarkerElement)
            {
                switch (cell.Children[cell.Children.Count - 2].Name.LocalName.Id)
                {
                    case BlockElement:
                        cell.Children.RemoveAt(cell.Children.Count - 1);
                        break;
                    case CellGroupElement:
                        ElementNode merge = (ElementNode)cell.Children[cell.Children.Count - 2];
                        ElementNode merge2 = merge.FindChildElement(CellGroupContentElement);
                        if (merge2 != null && merge2.Children.Count > 0 && merge2.Children[merge2.Children.Count - 1].Name.LocalName.Id == BlockElement)
                            cell.Children.RemoveAt(cell.Children.Count - 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Synthesizes an empty cell under rowNode: an element with span 1 and one content child,
        /// wrapped in a Container ContentElement with a Block2 child. It is used for filler cells
        /// and for padding rowless tables.
        /// </summary>
        private ContentElement CreateCellContent(IXmlNode rowNode, ContentElement parent)
        {
            IXmlNode caption = new ElementNode(StructureNames.CellName, rowNode, parent.SourceNode.Content);
            caption.Attributes[StructureNames.SpanAttribute] = new NumberAttribute(1);
           
            IXmlNode captionContent = new ElementNode(StructureNames.ContentName, caption, caption.Content);  

			ContentElement cell = new ContentElement(caption, this, parent, new List<ContentElement>(), ContentKind.Container, ContentState.Open);
            ContentElement captionTextContainer = new ContentElement(captionContent, this, cell, new List<ContentElement>(), ContentKind.Block2, ContentState.Open);

            // The content element is added to the cell's Children explicitly, and the text
            // container is attached to the cell container before the cell is returned.
            caption.Children.Add(captionContent);
            captionTextContainer.SetParent(cell);
            return cell;
        }
    }
}
