/*
 * Turns a cell or range reference, optionally prefixed by a sheet name and "!", into a list of
 * expression nodes, one per cell that has content. The constructor splits off the sheet name,
 * picks that sheet from the grid's document and walks the range. Each cell's formula is parsed
 * into a node; otherwise its plain value becomes a numeric or text ValueNode. LastValue and Value
 * report only the last node's result, while Count adds up the Count of every node.
 */
namespace Dalronia.Expressions
{
    using System;
    using System.Collections.Generic;
    using Dalronia.Layout.Tables;
    using Dalronia.Rendering.Formatting;

    internal class ReferenceFormula : ExpressionNode
    {
        private List<ExpressionNode> parts;

        private EvaluationContext context;

        /// <summary>
        /// A reference containing "!" is looked up in the named sheet of grid.Document. An unknown
        /// sheet throws ArgumentException. Cells from another sheet are read and parsed with that
        /// sheet.
        /// </summary>
        public ReferenceFormula(String reference,TableGrid grid,TableGrid.RangeShift shift, EvaluationContext context) {
            this.context = context;
            parts = new List<ExpressionNode>();
            String cellReference;
            // Without "!" the sheet name is null, and the whole reference goes to the current grid
            // at the end of the constructor.
            String sheetName = SplitSheetName(reference, out cellReference);
            if (sheetName != null)
            {
                TableGrid sheet = FindSheet(grid.Document, sheetName);
                if (sheet != null)
                {
                    AddCells(sheet.GetRange(cellReference, shift), sheet);
                    return;
                }
                throw new ArgumentException("Sheet " + sheetName + " is not found in the document.");
            }
            AddCells(grid.GetRange(reference, shift), grid);
        }

        /// <summary>
        /// Compares names with ==, which is ordinal and case sensitive, and returns the first
        /// matching sheet or null.
        /// </summary>
        private static TableGrid FindSheet(FormatSettings2 document, String name)
        {
            foreach (TableGrid np in document.n61E0)
            {
                if (np.Name == name)
                {
                    return np;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits at the last "!" and strips one leading and one trailing quote. For example, "'My
        /// Sheet'!A1:B2" gives "My Sheet" with cellReference "A1:B2", and "Data!C3" gives "Data"
        /// and "C3".
        /// </summary>
        private static String SplitSheetName(String reference, out String cellReference)
        {
            cellReference = String.Empty;
            if (!reference.Contains("!"))
            {
                return null;
            }
            int num = reference.LastIndexOf('!');
            String text = reference.Substring(0, num);
            cellReference = reference.Substring(num + 1, reference.Length - num - 1);
            if (text.StartsWith("'"))
            {
                text = text.Substring(1, text.Length - 1);
            }
            if (text.EndsWith("'"))
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text;
        }

        public IList<ExpressionNode> Parts
        {
            get
            {
                return parts;
            }
        }

        /// <summary>
        /// An empty list yields a numeric zero of kind n399A instead of failing.
        /// </summary>
        public ExpressionValue LastValue
        {
            get
            {
                if (parts.Count > 0)
                {
                    return parts[parts.Count - 1].n61E8;
                }
                return new ExpressionValue(ValueKind.n399A, 0.0);
            }
        }

        public String Value
        {
            get
            {
                return LastValue.ToString();
            }
        }

        /// <summary>
        /// Totals each node's own Count, so a node that stands for several values counts more than
        /// once.
        /// </summary>
        public int Count
        {
            get
            {
                int num = 0;
                if (parts != null)
                {
                    foreach (ExpressionNode np in parts)
                    {
                        num += np.Count;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// text is always set to null here; formula, value and the cell's shift come from
        /// grid.ReadCellReference.
        /// </summary>
        private void ReadCell(GridCell cell, TableGrid grid, out String formula, out String value, out String text, out TableGrid.RangeShift shift)
        {
            text = null;
            grid.ReadCellReference(cell, out formula, out value, out shift);
        }

        /// <summary>
        /// Null or empty gives numeric 0.0. Text that Double.TryParse accepts under the current
        /// culture, such as "3.5", gives numeric 3.5. Anything else, such as "abc", is kept as a
        /// string of kind n61A9.
        /// </summary>
        private ExpressionValue ParseValue(String value) {
            if (String.IsNullOrEmpty(value))
            {
                return new ExpressionValue(ValueKind.n399A, 0.0);
            }
            double num;
            if (Double.TryParse(value, out num))
            {
                return new ExpressionValue(ValueKind.n399A, num);
            }
            return new ExpressionValue(ValueKind.n61A9, value);
        }

        /// <summary>
        /// Checks formula first, then text, then value, so a cell with a formula never contributes
        /// its stored value. The formula is parsed from position 0 with the cell's own grid and
        /// shift, so a cell read from another sheet resolves its references against that sheet. A
        /// cell whose value is null adds no node.
        /// </summary>
        private void AddCells(TableGrid.GridRange range, TableGrid grid) {
            while (range.MoveNext())
            {
                String text2;
                String np;
                String text;
                TableGrid.RangeShift np2;
                ReadCell(range.Current, grid, out text2, out np, out text, out np2);
                if (!String.IsNullOrEmpty(text2))
                {
                    CharCursor np3 = CharCursor.Create(text2);
                    int i = 0;
                    ExpressionNode np4 = n624B.n624C(np3, ref i, grid, np2, context, 0, true, true, true);
                    parts.Add(np4);
                }
                else if (!String.IsNullOrEmpty(text))
                {
                    parts.Add(new ValueNode(new ExpressionValue(ValueKind.n61A9, text), context));
                }
                else if (np != null)
                {
                    parts.Add(new ValueNode(ParseValue(np), context));
                }
            }
        }
    }
}
