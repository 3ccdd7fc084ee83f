/*
 * Turns one table-cell element from a WordMlReader into output, reading the cell's child elements
 * in document order until the matching cell end tag. Cell-property elements become the cell's
 * TableCellProperties. Paragraphs, nested tables and border groups are handed to their readers and
 * writers, together with the caller's output and the cell's own FoWriter. That FoWriter sits on a
 * StringWriter, which GetWriter exposes to the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace Dalronia.WordML
{
	internal class CellReader
	{
		private TableCellProperties cellProperties;
		private System.IO.StringWriter writer;
		private FoWriter foWriter;
		public int ColumnSpan;
		public int RowSpan;
		public bool IsValid;

		/// <summary>
		/// Builds a placeholder cell that reads nothing; IsValid is set false after Initialize,
		/// which sets it true.
		/// </summary>
		public CellReader()
		{
			Initialize();
			this.IsValid = false;
		}
		
		public CellReader(WordMlReader reader, 
			FoWriter output,
			TableRowProperties rowProperties,
			GridColumn gridColumn,
			ParagraphProperties paragraphProperties,
			RunProperties runProperties)
		{
			Initialize();
			this.ReadContent(reader, output, rowProperties, gridColumn, paragraphProperties, runProperties);
		}

		/// <summary>
		/// Expects the reader to be on the cell element; an empty element reads no children.
		/// </summary>
		protected void ReadContent(WordMlReader reader, 
			FoWriter output,
			TableRowProperties rowProperties,
			GridColumn gridColumn,
			ParagraphProperties paragraphProperties,
			RunProperties runProperties)
		{

			reader.MoveToElement();
			// Raised before the children are read and lowered after the loop, so nested readers
			// see the depth as one higher while inside this cell.
			reader.paragraphCount++;


			if (reader.IsEmptyElement == false)
			{
				while (reader.Read())
				{
					// Stops at the cell's own end tag so the caller resumes right after this cell.
					if(reader.NodeType == XmlNodeType.EndElement &&
						reader.Name.Equals("w:tc"))
					{
						break;
					}
					
					switch(reader.Name)
					{
						case "w:tcPr":
							cellProperties = new TableCellProperties(reader);
							break;
						case  "wx:pBdrGroup":
							new SectionWriter(reader, output, this.foWriter);
							break;
						case "w:tbl":
							new TableWriter(reader, output, this.foWriter);
							break;
						case "w:p" :
							new ParagraphReader(reader, output, this.foWriter, rowProperties,
								paragraphProperties, runProperties);
							break;
						default:
							break;
					}
				}
			}

			reader.paragraphCount--;
		}

		public TableCellProperties GetCellProperties()
		{
			return (cellProperties);
		}

		public StringWriter GetWriter()
		{
			return (this.writer);
		}

		/// <summary>
		/// Spans start at 1 and are not changed in this class.
		/// </summary>
		protected void Initialize()
		{
			cellProperties = new TableCellProperties();
			writer = new StringWriter();
			foWriter = new FoWriter(writer);
			ColumnSpan = 1;
			RowSpan = 1;
			IsValid = true;
		}
	}
}
