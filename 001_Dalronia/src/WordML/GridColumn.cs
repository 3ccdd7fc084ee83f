/*
 * Reads the width of one w:gridCol into a point expression and then skips to the element's end
 * tag.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// Summary description for Grid.
	/// </summary>
	internal class GridColumn
	{
		private string width;

		public GridColumn()
		{
			Reset();
		}

		public GridColumn(GridColumn other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			width = other.GetWidth();
		}

		public GridColumn(WordMlReader reader)
		{
			Reset();

			ReadGridColumn(reader);
		}

		protected void ReadGridColumn(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string value = null;

				value = reader.GetAttribute("w:w");

				if (value != null && value.Length != 0)
				{
					// w:w is scaled by one twentieth, so w:w="2880" becomes 2880pt*0.05, which is
					// 144pt. A missing or empty attribute leaves width null.
					width = value + "pt*0.05";
				}
			}

			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				// Consumes any child content so the caller resumes after this column.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("w:gridCol")))
				{
				}
			}
		}

		public string GetWidth()
		{
			return width;
		}

		protected void Reset()
		{
			width = null;
		}
	}
}
