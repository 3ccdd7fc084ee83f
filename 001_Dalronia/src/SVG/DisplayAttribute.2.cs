/*
 * Converts the display keyword into one of seventeen integer codes, from Inline (0) through None
 * (16), kept in n28BF, and ToString turns the code back into the keyword. Parse writes the code
 * and SetDefaults resets it to Inline. ToString reads the code through Value and the same
 * constants, so the keyword table must match in both switches.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: inline, block, list-item, run-in,
	/// compact, marker,table,inline-table, table-row-group
	/// table-header-group, table-footer-group, table-row
	/// table-column-group,table-column, table-cell, table-caption or none
	/// </summary>
	internal class DisplayAttribute : XmlEnumAttribute
	{
		#region values
		/// <summary>
		/// Each constant is the code stored for the keyword in its trailing comment. ToString uses
		/// the constants as case labels, so two constants with the same number would not compile.
		/// </summary>
		public const int Inline = 0;			// inline
		public const int Block = 1;			// block
		public const int ListItem = 2;		// list-item
		public const int RunIn = 3;		// run-in
		public const int Compact = 4;		// compact
		public const int Marker = 5;		// marker
		public const int Table = 6;		// table
		public const int InlineTable =  7;		// inline-table
		public const int TableRowGroup =  8;		// table-row-group
		public const int TableHeaderGroup = 9;		// table-header-group
		public const int TableFooterGroup = 10;		// table-footer-group
		public const int TableRow = 11;		// table-row
		public const int TableColumnGroup = 12;		// table-column-group
		public const int TableColumn = 13;		// table-column
		public const int TableCell = 14;		// table-cell
		public const int TableCaption = 15;		// table-caption
		public const int None = 16;		// none
		#endregion

		#region constructors
        
		public DisplayAttribute(ParseContext context) : base(context)
        {
		}
        
		public DisplayAttribute(ParseContext context, string text) : base(context, text)
        {
		}
        
		public DisplayAttribute(ParseContext context, string text, string name) : base(context, text, name)
        {
		}
		#endregion

		#region protected methods

		protected override void Parse(string text)
        {
			// A null text resets the code to Inline through SetDefaults rather than being
			// reported.
			if (text == null) 
			{ 
				SetDefaults();
				return;
			}

			// Comparison is exact and case-sensitive with no trimming, so "Block" or "block "
			// matches nothing.
			switch (text)
			{
				case "inline"	: 
					n28BF = Inline; 
					return;
				case "block"	: 
					n28BF = Block; 
					return;
				case "list-item"	: 
					n28BF = ListItem; 
					return;
				case "run-in"	: 
					n28BF = RunIn; 
					return;
				case "compact"	: 
					n28BF = Compact; 
					return;
				case "marker"	: 
					n28BF = Marker; 
					return;
				case "table"	: 
					n28BF = Table; 
					return;
				case "inline-table"	: 
					n28BF = InlineTable; 
					return;
				case "table-row-group"	: 
					n28BF = TableRowGroup; 
					return;
				case "table-header-group"	: 
					n28BF = TableHeaderGroup; 
					return;
				case "table-footer-group"	: 
					n28BF = TableFooterGroup; 
					return;
				case "table-row"	: 
					n28BF = TableRow; 
					return;
				case "table-column-group"	: 
					n28BF = TableColumnGroup; 
					return;
				case "table-column"	: 
					n28BF = TableColumn; 
					return;
				case "table-cell"	: 
					n28BF = TableCell; 
					return;
				case "table-caption"	: 
					n28BF = TableCaption; 
					return;
				case "none"	: 
					n28BF = None; 
					return;
				default:
					// Unknown text is passed, with a message, to n274A.n1C1C, and this method
					// stores no code for it.
					n274A.n1C1C("Unknown display value", text);
					return;
			} 
		}
        
		protected override void SetDefaults()
        {
			// 0 is Inline, the same code that a parsed "inline" stores.
			n28BF = 0;
		}


		#endregion
		
		#region public methods
		public override string ToString()
		{
			string str = "";			
			// The label reads "ADisplay". A Value outside 0 to 16 matches no case, so only the
			// label is returned.
			str += "\n    ADisplay : ";
			switch (Value)
			{
				case Inline : str += "inline"; break;
				case Block : str += "block"; break;
				case ListItem : str += "list-item"; break;
				case RunIn : str += "run-in"; break;
				case Compact : str += "compact"; break;
				case Marker : str += "marker"; break;
				case Table : str += "table"; break;
				case InlineTable : str += "inline-table"; break;
				case TableRowGroup : str += "table-row-group"; break;
				case TableHeaderGroup : str += "table-header-group"; break;
				case TableFooterGroup : str += "table-footer-group"; break;
				case TableRow : str += "table-row"; break;
				case TableColumnGroup : str += "table-column-group"; break;
				case TableColumn : str += "table-column"; break;
				case TableCell : str += "table-cell"; break;
				case TableCaption : str += "table-caption"; break;
				case None : str += "none"; break;
			}
			return str;
		}
		
		#endregion
	
	} //class DisplayAttribute
}
