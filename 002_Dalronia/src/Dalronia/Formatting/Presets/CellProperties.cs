using System;
using Dalronia.Components;
using Dalronia.Xml;

namespace Dalronia.Formatting.Presets
{
	using ElementNode = Dalronia.Components.ElementNode;

	/// <summary>
	/// The properties of a table cell (w:tcPr) that the table drivers read before the cell is laid
	/// out: the number of grid columns the cell spans (w:gridSpan) and its vertical merge
	/// (w:vMerge). The elements are found by their local names, the attribute values by the
	/// format's attribute names (a decimal number is Number, a keyword Val, as the style loader
	/// reads them).
	/// </summary>
	internal class CellProperties
	{
		private int columnSpan = 1;
		private bool? verticalMerge;

		public CellProperties(IXmlNode cell, ComponentGroup names)
		{
			foreach (IXmlNode properties in cell.Children)
			{
				if (properties.Name.LocalName.Name != "tcPr")
					continue;

				foreach (IXmlNode child in properties.Children)
				{
					switch (child.Name.LocalName.Name)
					{
						case "gridSpan":
							// A missing or non-positive span counts as one column.
							double span = ((ElementNode)child).GetLength(names.Number);
							if (!Double.IsNaN(span) && span >= 1d)
								columnSpan = (int)span;
							break;
						case "vMerge":
							// w:vMerge without a value continues the merge of the cell above;
							// "restart" starts a new merged block.
							IAttribute value = child.Attributes[names.Val];
							verticalMerge = value != null && value.ToString() == "restart";
							break;
					}
				}
			}
		}

		/// <summary>The number of grid columns the cell covers (1 when w:gridSpan is absent).</summary>
		public int ColumnSpan
		{
			get { return columnSpan; }
		}

		/// <summary>
		/// The vertical merge of the cell: null when the cell is not merged, true when it starts a
		/// merged block, false when it continues the block of the cell above.
		/// </summary>
		public bool? VerticalMerge
		{
			get { return verticalMerge; }
		}
	}
}
