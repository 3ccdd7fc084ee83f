namespace Dalronia.MathML
{
	/// <summary>
	/// Layout of mtable: the rows are stacked from the top, every column gets the width of its
	/// widest cell, and the whole table is centred on the axis (half an ex above the baseline).
	/// As everywhere in these boxes, Descent is the extent above the baseline and Ascent the
	/// extent below it; a positive Shift moves a child down.
	/// </summary>
	internal class EncloseBox : LayoutBox
	{
		public EncloseBox(LayoutBox parent, TableElement element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			TableElement table = (TableElement)Node;
			double em = FontDescriptor.ComputeScale(this.Node);

			System.Collections.ArrayList rows = new System.Collections.ArrayList();
			foreach (MathElement row in table.Contents)
			{
				LayoutBox rowBox = CreateChild(row, fonts);
				if (rowBox != null)
				{
					rowBox.X = 0;
					rows.Add(rowBox);
				}
			}

			Font = rows.Count > 0 ? ((LayoutBox)rows[0]).Font : null;
			if (Font == null)
			{
				FontDescriptor descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction, this.Node.FontStyle, this.Node.FontFamily, this.Node.Context.Config);
				bool flag = true;
				Font = fonts.FindFont(descriptor, 49, false, ref flag);
			}
			double ex = Font != null ? em * Font.Metrics.GetXHeight() : em / 2;

			// Frame spacing counts only when a frame is drawn: LeftSpace is the horizontal and
			// RightSpace the vertical part of framespacing ("0.4em 0.5ex").
			double frameX = 0, frameY = 0;
			if (table.Frame.Value != FrameStyleValue.None)
			{
				frameX = table.FrameSpacing.LeftSpace.ToDouble(em, ex, 0);
				frameY = table.FrameSpacing.RightSpace.ToDouble(em, ex, 0);
			}

			// Column widths: a cell spanning n columns gives each of them a nth of its width.
			int columnCount = table.ColumnCount;
			double[] widths = new double[columnCount];
			foreach (LayoutBox rowBox in rows)
			{
				for (int c = 0; c < rowBox.children.Count && c < columnCount; c++)
				{
					LayoutBox cellBox = rowBox.children[c];
					TableCell cell = cellBox.Node as TableCell;
					int span = cell != null ? System.Math.Max(1, cell.ColumnSpan.Value) : 1;
					for (int s = 0; s < span && c + s < columnCount; s++)
					{
						widths[c + s] = System.Math.Max(widths[c + s], cellBox.Width / span);
					}
				}
			}

			double[] lefts = new double[columnCount];
			double x = frameX;
			for (int c = 0; c < columnCount; c++)
			{
				lefts[c] = x;
				x += widths[c];
				if (c < columnCount - 1)
				{
					x += table.ColumnSpacing.ToDouble(c, em, ex);
				}
			}
			double tableWidth = x + frameX;

			// Cells are aligned in their columns by columnalign: 0 left, 1 centre, 2 right.
			foreach (LayoutBox rowBox in rows)
			{
				for (int c = 0; c < rowBox.children.Count && c < columnCount; c++)
				{
					LayoutBox cellBox = rowBox.children[c];
					TableCell cell = cellBox.Node as TableCell;
					int span = cell != null ? System.Math.Max(1, cell.ColumnSpan.Value) : 1;
					double room = lefts[System.Math.Min(c + span, columnCount) - 1] + widths[System.Math.Min(c + span, columnCount) - 1] - lefts[c];
					int align = table.ColumnAlign.GetAlignAt(c);
					cellBox.X = lefts[c];
					if (align == ColumnAlignList.CenterAlign)
					{
						cellBox.X += (room - cellBox.Width) / 2;
					}
					else if (align == ColumnAlignList.RightAlign)
					{
						cellBox.X += room - cellBox.Width;
					}
					cellBox.X += cellBox.Start;
				}
				rowBox.Start = 0;
				rowBox.End = tableWidth;
			}

			// Rows from the top; each row's baseline lies its Descent below its top edge.
			double height = frameY;
			double[] baselines = new double[rows.Count];
			for (int r = 0; r < rows.Count; r++)
			{
				LayoutBox rowBox = (LayoutBox)rows[r];
				baselines[r] = height + rowBox.Descent;
				height += rowBox.Height;
				if (r < rows.Count - 1)
				{
					height += table.RowSpacing.ToDouble(r, em, ex);
				}
			}
			height += frameY;

			double axis = ex / 2;
			Descent = height / 2 + axis;
			Ascent = height / 2 - axis;
			Start = 0;
			End = tableWidth;
			for (int r = 0; r < rows.Count; r++)
			{
				((LayoutBox)rows[r]).Shift = baselines[r] - Descent;
			}
		}
	}

	/// <summary>
	/// Layout of mtr and mlabeledtr: one child box a column (an empty box where a spanning cell
	/// from above or to the left covers the slot); the row is as high as its highest cell above
	/// and below the baseline. EncloseBox places the cells in their columns.
	/// </summary>
	internal class FenceBox : LayoutBox
	{
		public FenceBox(LayoutBox parent, TableRow element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			TableRow row = (TableRow)Node;
			Descent = Ascent = 0;
			foreach (object item in row.Contents)
			{
				LayoutBox cellBox = CreateChild(item as TableCell, fonts);
				if (cellBox != null)
				{
					End += cellBox.Width;
					Descent = System.Math.Max(Descent, cellBox.Descent);
					Ascent = System.Math.Max(Ascent, cellBox.Ascent);
					if (Font == null)
					{
						Font = cellBox.Font;
					}
				}
			}
		}
	}

	/// <summary>
	/// Layout of mtd: the contents side by side on one baseline, like a row.
	/// </summary>
	internal class ErrorBox : LayoutBox
	{
		public ErrorBox(LayoutBox parent, TableCell element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			TableCell cell = (TableCell)Node;
			Descent = Ascent = 0;
			foreach (MathElement item in cell.Contents)
			{
				LayoutBox child = CreateChild(item, fonts);
				if (child != null)
				{
					End += child.Width;
					Descent = System.Math.Max(Descent, child.Descent);
					Ascent = System.Math.Max(Ascent, child.Ascent);
					if (Font == null)
					{
						Font = child.Font;
					}
				}
			}
		}
	}
}
