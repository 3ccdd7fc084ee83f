/*
 * Maps the CSS display keywords used in SVG to integer codes from Inline (0) to None (16), and
 * prints the stored code back under the label ADisplay. Parse is a single switch on the exact
 * string. Null resets to Inline through InitDefaults, a listed keyword sets its code and returns,
 * and anything else records a warning in the loader context. Each keyword appears once in the
 * Parse switch and once in the ToString switch, so both must stay in step with the constants.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
    internal class DisplayAttribute : XmlEnumAttribute
    {
        /// <value> inline
        /// </value>
        public const int Inline = 0;

        /// <value> block
        /// </value>
        public const int Block = 1;

        /// <value> list-item
        /// </value>
        public const int ListItem = 2;

        /// <value> run-in
        /// </value>
        public const int RunIn = 3;

        /// <value> compact
        /// </value>
        public const int Compact = 4;

        /// <value> marker
        /// </value>
        public const int Marker = 5;

        /// <value> table
        /// </value>
        public const int Table = 6;

        /// <value> inline-table
        /// </value>
        public const int InlineTable = 7;

        /// <value> table-row-group
        /// </value>
        public const int TableRowGroup = 8;

        /// <value> table-header-group
        /// </value>
        public const int TableHeaderGroup = 9;

        /// <value> table-footer-group
        /// </value>
        public const int TableFooterGroup = 10;

        /// <value> table-row
        /// </value>
        public const int TableRow = 11;

        /// <value> table-column-group
        /// </value>
        public const int TableColumnGroup = 12;

        /// <value> table-column
        /// </value>
        public const int TableColumn = 13;

        /// <value> table-cell
        /// </value>
        public const int TableCell = 14;

        /// <value> table-caption
        /// </value>
        public const int TableCaption = 15;

        /// <value> none
        /// </value>
        public const int None = 16;

        /// <summary>
        /// The constructors pass straight to XmlEnumAttribute, and the three-argument form also
        /// forwards a name string.
        /// </summary>
        public DisplayAttribute(XmlLoader context)
            : base(context)
        {
        }

        public DisplayAttribute(XmlLoader context, string value)
            : base(context, value)
        {
        }

        public DisplayAttribute(XmlLoader context, string value, string name)
            : base(context, value, name)
        {
        }

        /// <param name="value">the String representation of the animated display'</param>
        /// <summary>initialize the animatedDisplay</summary>
        protected override void Parse(string value)
        {
            // Only null is treated as missing; an empty string falls to the default case and is
            // reported.
            if (value == null)
            {
                InitDefaults();
                return;
            }

            string text = value;
            // A C# string switch compares ordinally, so "Block", or " block" with a leading space,
            // is not matched.
            switch (text)
            {
                // The first six keywords, inline through marker, take codes 0 to 5 in declaration
                // order.
                case "inline":
                {
                    enumValue = Inline;

                    return;
                }

                case "block":
                {
                    enumValue = Block;

                    return;
                }

                case "list-item":
                {
                    enumValue = ListItem;

                    return;
                }

                case "run-in":
                {
                    enumValue = RunIn;

                    return;
                }

                case "compact":
                {
                    enumValue = Compact;

                    return;
                }

                case "marker":
                {
                    enumValue = Marker;

                    return;
                }

                // The table family runs from table (6) through table-caption (15), following the
                // constants' declaration order.
                case "table":
                {
                    enumValue = Table;

                    return;
                }

                // inline-table (7) is distinct from inline (0), because the whole string is
                // compared and not a prefix.
                case "inline-table":
                {
                    enumValue = InlineTable;

                    return;
                }

                // The three group keywords, row, header and footer, take codes 8 to 10.
                case "table-row-group":
                {
                    enumValue = TableRowGroup;

                    return;
                }

                case "table-header-group":
                {
                    enumValue = TableHeaderGroup;

                    return;
                }

                case "table-footer-group":
                {
                    enumValue = TableFooterGroup;

                    return;
                }

                case "table-row":
                {
                    enumValue = TableRow;

                    return;
                }

                case "table-column-group":
                {
                    enumValue = TableColumnGroup;

                    return;
                }

                case "table-column":
                {
                    enumValue = TableColumn;

                    return;
                }

                case "table-cell":
                {
                    enumValue = TableCell;

                    return;
                }

                case "table-caption":
                {
                    enumValue = TableCaption;

                    return;
                }

                // none has the highest code, 16.
                case "none":
                {
                    enumValue = None;

                    return;
                }

                // The warning carries the rejected text. enumValue is not assigned, so it keeps
                // the value it held before this call.
                default:
                {
                    context.AddWarning("Unknown display value", value);

                    break;
                }
            }
        }

        /// <summary>
        /// Inline is both code 0 and the default.
        /// </summary>
        protected override void InitDefaults()
        {
            enumValue = Inline;
        }

        /// <summary>
        /// Builds the text as a newline, an indented label and the keyword, so code 11 gives
        /// "table-row".
        /// </summary>
        public override string ToString()
        {
            string s = "";

            // The label reads ADisplay rather than display.
            s += "\n    ADisplay : ";
            switch (Value)
            {
                case Inline:
                {
                    s += "inline";

                    break;
                }

                case Block:
                {
                    s += "block";

                    break;
                }

                case ListItem:
                {
                    s += "list-item";

                    break;
                }

                case RunIn:
                {
                    s += "run-in";

                    break;
                }

                case Compact:
                {
                    s += "compact";

                    break;
                }

                case Marker:
                {
                    s += "marker";

                    break;
                }

                case Table:
                {
                    s += "table";

                    break;
                }

                // Code 7 prints inline-table, the same text that Parse accepts for it.
                case InlineTable:
                {
                    s += "inline-table";

                    break;
                }

                case TableRowGroup:
                {
                    s += "table-row-group";

                    break;
                }

                case TableHeaderGroup:
                {
                    s += "table-header-group";

                    break;
                }

                case TableFooterGroup:
                {
                    s += "table-footer-group";

                    break;
                }

                case TableRow:
                {
                    s += "table-row";

                    break;
                }

                case TableColumnGroup:
                {
                    s += "table-column-group";

                    break;
                }

                case TableColumn:
                {
                    s += "table-column";

                    break;
                }

                case TableCell:
                {
                    s += "table-cell";

                    break;
                }

                case TableCaption:
                {
                    s += "table-caption";

                    break;
                }

                // A code above 16 or below 0 matches no case and yields only the label.
                case None:
                {
                    s += "none";

                    break;
                }
            }

            return s;
        }
    }
}
