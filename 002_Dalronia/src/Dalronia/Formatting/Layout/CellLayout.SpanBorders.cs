using System;
using Dalronia.Formatting.Contents;

namespace Dalronia.Formatting.Layout {
	using Edge = Dalronia.Side;
	using Position = Dalronia.Vector;
	public partial class CellLayout: Track.ITrackOwner {
		/// <summary>
		/// Remplissage un bordure sans fond d'une cellule partiellement sautée.
		/// </summary>
		/// <param name="cell">Cellule partiellement sautée.</param>
		/// <param name="k">Indice de position de la cellule de remplissage relativement à la cellule sautée.</param>
		/// <param name="rowGrid">Calculateur de position pour les lignes.</param>
		/// <param name="p">Abscisse et ordonnée calculée de la position d'origine du tableau.</param>
		private void PaintSpanBorders(TableContent.Cell cell, int k, CellGrid rowGrid, Position p) {
			// Every access below reads row cell.Row + k, so cell.Row + k must lie inside Rows,
			// CellBorders and Metrics.Stops, and cell.Column + cell.ColSpan must lie inside
			// Metrics.Samples.
			TableContent grid = (TableContent)Content2.Children2;
			if (cell.Height == 1) {
				// A row whose IsDividerRow flag is false gets no border lines at all; the method returns
				// before allocating anything.
				if (!grid.Rows[cell.Row + k].IsDividerRow) return; // Ligne sans estampille
				// Une seule ligne dans la hauteur
				BorderCell[,] cells = new BorderCell[2, 2]; // Cellules de stockage
				double h;	// Ordonnées des lignes
				Border bottomBorder;
				BorderDrawing.BorderEdge pr = null;
				// The top ordinate starts at p.Y and is moved inward by half the stamp border
				// width and the row's first stop, then back by half the border's own length, so a
				// 2-wide border sits centred on its edge.
				h = p.Y;
				Border b = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Top];
				if (!object.ReferenceEquals(b, Border.Empty)) {
					h -= grid.Rows[cell.Row + k].DividerHeight / 2;
					h -= grid.Metrics.Stops[cell.Row + k].First;
					h += b.Length / 2;
					pr = new BorderDrawing.BorderEdge(b, 0, Edge.Top, Span, Edge.Top);
				} else if (cell.Row + k == 0) {
					h += grid.Rows[cell.Row + k].DividerHeight / 2;
					if (grid.FrameBorders[Edge.Top] != null)
						h += grid.FrameBorders[Edge.Top].Length / 2;
				}
				// Only the height of cell.Row is subtracted here, which suffices because this
				// branch is reached only when cell.Height is 1.
				double bottomY = p.Y - rowGrid.GetHeight(cell.Row); // Ordonnée suivante
				bottomBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Bottom];
				BorderDrawing.BorderEdge bottomEdge = null;
				if (!object.ReferenceEquals(bottomBorder, Border.Empty)) {
					bottomY += grid.Rows[cell.Row + k].DividerHeight / 2;
					bottomY += grid.Metrics.Stops[cell.Row + k].Second;
					bottomY -= bottomBorder.Length / 2;
					bottomEdge = new BorderDrawing.BorderEdge(bottomBorder, 0, Edge.Bottom, Span, Edge.Bottom);
				} else if (cell.Row + k + cell.Height == grid.Metrics.SelectedIndex) {
					bottomY -= grid.Rows[cell.Row + k + cell.Height - 1].DividerHeight / 2;
					if (grid.FrameBorders[Edge.Bottom] != null)
						bottomY -= grid.FrameBorders[Edge.Bottom].Length / 2;
				}
				double w = p.X + grid.Metrics.Samples[cell.Column];			// Abscisses des colonnes
				// The first column takes the full stamp column width and the frame's left border,
				// inner columns half the width, because an inner column shares its separating
				// width with its neighbour.
				if (cell.Column == 0) {
					w += grid.Rows[cell.Row + k].DividerWidth;
					if (grid.FrameBorders[Edge.Left] != null)
						w += grid.FrameBorders[Edge.Left].Length;
				} else {
					w += grid.Rows[cell.Row + k].DividerWidth / 2;
				}
				BorderDrawing.BorderEdge pl = null;
				Border leftBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Left];
				if (!object.ReferenceEquals(leftBorder, Border.Empty)) {
					w += leftBorder.Length / 2;
					pl = new BorderDrawing.BorderEdge(leftBorder, 0, Edge.Left, Span, Edge.Left);
				}
				// Samples holds cumulative column abscissas, so Samples[Column + Width] is the
				// right edge of the span; for Column 1 and Width 2 it reads Samples[3].
				double wf = p.X + grid.Metrics.Samples[cell.Column + cell.ColSpan]; // 2e abscisse
				// Every column, the last one too, ends half the divider before its sample: the
				// table's width holds the other half past the last column.
				wf -= grid.Rows[cell.Row + k].DividerWidth / 2;
				Border rightBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Right];
				BorderDrawing.BorderEdge rightEdge = null;
				if (!object.ReferenceEquals(rightBorder, Border.Empty)) {
					wf -= rightBorder.Length / 2;
					rightEdge = new BorderDrawing.BorderEdge (rightBorder, 0, Edge.Right, Span, Edge.Right);
				}
				// The four crossings form a 2×2 grid: row 0 is the top line and row 1 the bottom,
				// column 0 the left and column 1 the right. A null slot in a SideMap means no
				// line leaves the crossing that way.
				cells[0, 0] = new BorderCell(new Position(w, h), new SideMap<BorderDrawing.BorderEdge>(null, pl, pr, null));
				cells[0, 1] = new BorderCell (new Position(wf, h), new SideMap<BorderDrawing.BorderEdge>(pr, rightEdge, null, null));
				cells[1, 0] = new BorderCell (new Position(w, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, bottomEdge, pl));
				cells[1, 1] = new BorderCell (new Position(wf, bottomY), new SideMap<BorderDrawing.BorderEdge>(bottomEdge, null, null, rightEdge));
				// Estampille
				BorderCell.Paint(cells, Span, Canvas.Source);
				// The return keeps the single-row case from also running the multi-row code below.
				return;
			}
			// Autres Cas
			BorderCell[,] rectsFirst = new BorderCell[2, 2];
			BorderCell[,] rectsLast = new BorderCell[2, 2];
			BorderCell[,] rectsMiddle = new BorderCell[2, 1];
			// Remplissage première ligne
			if (grid.Rows[cell.Row + k].IsDividerRow) {
				// Ligne avec estampille
				double h;	// Ordonnée des lignes
				h = p.Y;
				Border b = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Top];
				BorderDrawing.BorderEdge pr = null;
				if (!object.ReferenceEquals(b, Border.Empty)) {
					h -= grid.Rows[cell.Row + k].DividerHeight / 2;
					h -= grid.Metrics.Stops[cell.Row + k].First;
					h += b.Length / 2;
					pr = new BorderDrawing.BorderEdge (b, 0, Edge.Top, Span, Edge.Top);
				} else if (cell.Row + k == 0) {
					h += grid.Rows[cell.Row + k].DividerHeight / 2;
					if (grid.FrameBorders[Edge.Top] != null)
						h += grid.FrameBorders[Edge.Top].Length / 2;
				}
				double bottomY = p.Y;
				bottomY -= rowGrid.GetHeight(cell.Row);
				double w = p.X + grid.Metrics.Samples[cell.Column];			// Abscisses des colonnes
				if (cell.Column == 0) {
					w += grid.Rows[cell.Row + k].DividerWidth;
					if (grid.FrameBorders[Edge.Left] != null)
						w += grid.FrameBorders[Edge.Left].Length;
				} else {
					w += grid.Rows[cell.Row + k].DividerWidth / 2;
				}
				BorderDrawing.BorderEdge pl = null;
				Border leftBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Left];
				if (!object.ReferenceEquals(leftBorder, Border.Empty)) {
					w += leftBorder.Length / 2;
					pl = new BorderDrawing.BorderEdge (leftBorder, 0, Edge.Left, Span, Edge.Left);
				}
				double wf = p.X + grid.Metrics.Samples[cell.Column + cell.ColSpan]; // 2e abscisse
				wf -= grid.Rows[cell.Row + k].DividerWidth / 2;
				Border rightBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Right];
				BorderDrawing.BorderEdge rightEdge = null;
				if (!object.ReferenceEquals(rightBorder, Border.Empty)) {
					wf -= rightBorder.Length / 2;
					rightEdge = new BorderDrawing.BorderEdge (rightBorder, 0, Edge.Right, Span, Edge.Right);
				}
				rectsFirst[0, 0] = new BorderCell(new Position(w, h), new SideMap<BorderDrawing.BorderEdge>(null, pl, pr, null));
				rectsFirst[0, 1] = new BorderCell (new Position(wf, h), new SideMap<BorderDrawing.BorderEdge>(pr, rightEdge, null, null));
				// The lower corners carry only the vertical lines, leaving the first row open at
				// the bottom so the line runs on into the next row.
				rectsFirst[1, 0] = new BorderCell (new Position(w, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, null, pl));
				rectsFirst[1, 1] = new BorderCell (new Position(wf, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, null, rightEdge));
				BorderCell.Paint(rectsFirst, Span, Canvas.Source);
			}
			// The last row's flag is read at cell.Row + k + cell.Height - 1, but the borders below
			// are still read from row cell.Row + k.
			if (grid.Rows[cell.Row + k + cell.Height - 1].IsDividerRow) {
				// Remplissage dernière ligne
				double h = p.Y;				// Ordonnée des lignes
				// Heights are summed from cell.Row up to the row before the last; for Height 3
				// that takes rows Top and Top + 1, so h is the top of the last row.
				for (int i = cell.Row; i < cell.Row + cell.Height - 1; i++) {
					h -= rowGrid.GetHeight(i);
				}
				double bottomY = h - rowGrid.GetHeight(cell.Row + cell.Height - 1); // Ordonnée de la position de fin
				Border bottomBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Bottom];
				BorderDrawing.BorderEdge bottomEdge = null;
				if (!object.ReferenceEquals(bottomBorder, Border.Empty)) {
					bottomY += grid.Rows[cell.Row + k].DividerHeight / 2;
					bottomY += grid.Metrics.Stops[cell.Row + k].Second;
					bottomY -= bottomBorder.Length / 2;
					bottomEdge = new BorderDrawing.BorderEdge (bottomBorder, 0, Edge.Bottom, Span, Edge.Bottom);
				} else if (cell.Row + k + cell.Height == grid.Metrics.SelectedIndex) {
					bottomY -= grid.Rows[cell.Row + k + cell.Height - 1].DividerHeight / 2;
					if (grid.FrameBorders[Edge.Bottom] != null)
						bottomY -= grid.FrameBorders[Edge.Bottom].Length / 2;
				}
				double w = p.X + grid.Metrics.Samples[cell.Column];			// Abscisses des colonnes
				if (cell.Column == 0) {
					w += grid.Rows[cell.Row + k].DividerWidth;
					if (grid.FrameBorders[Edge.Left] != null)
						w += grid.FrameBorders[Edge.Left].Length;
				} else {
					w += grid.Rows[cell.Row + k].DividerWidth / 2;
				}
				Border leftBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Left];
				BorderDrawing.BorderEdge pl = null;
				if (!object.ReferenceEquals(leftBorder, Border.Empty)) {
					w += leftBorder.Length / 2;
					pl = new BorderDrawing.BorderEdge(leftBorder, 0, Edge.Left, Span, Edge.Left);
				}
				double wf = p.X + grid.Metrics.Samples[cell.Column + cell.ColSpan]; // 2e abscisse
				wf -= grid.Rows[cell.Row + k].DividerWidth / 2;
				Border rightBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Right];
				BorderDrawing.BorderEdge rightEdge = null;
				if (!object.ReferenceEquals(rightBorder, Border.Empty)) {
					wf -= rightBorder.Length / 2;
					rightEdge = new BorderDrawing.BorderEdge(rightBorder, 0, Edge.Right, Span, Edge.Right);
				}
				// The upper corners carry only the verticals, so the last row joins the piece
				// above and closes only at its bottom.
				rectsLast[0, 0] = new BorderCell(new Position(w, h), new SideMap<BorderDrawing.BorderEdge>(null, pl, null, null));
				rectsLast[0, 1] = new BorderCell(new Position(wf, h), new SideMap<BorderDrawing.BorderEdge>(null, rightEdge, null, null));
				rectsLast[1, 0] = new BorderCell(new Position(w, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, bottomEdge, pl));
				rectsLast[1, 1] = new BorderCell(new Position(wf, bottomY), new SideMap<BorderDrawing.BorderEdge>(bottomEdge, null, null, rightEdge));
				BorderCell.Paint(rectsLast, Span, Canvas.Source);
			}
			// Remplissage lignes intermédiaires
			double hf = p.Y;	// Ordonnée des lignes
			hf -= rowGrid.GetHeight(cell.Row);
			// The loop skips both end rows, so it does nothing when cell.Height is 2; hf gathers
			// heights row by row, ending one row's range where the next begins.
			for (int i = cell.Row + 1; i < cell.Row + cell.Height - 1; i++) {
				double posh = hf;	// Valeur haute de la hauteur traitée
				double bottomY = hf - rowGrid.GetHeight(i);  // Valeur basse de la hauteur traitée
				// Each middle row is tested for its own IsDividerRow flag, so a run of rows can show gaps
				// in its vertical lines.
				if (grid.Rows[i + k].IsDividerRow) {
					double w = p.X + grid.Metrics.Samples[cell.Column];			// Abscisses des colonnes
					if (cell.Column == 0) {
						w += grid.Rows[i + k].DividerWidth;
						if (grid.FrameBorders[Edge.Left] != null)
							w += grid.FrameBorders[Edge.Left].Length;
					} else {
						w += grid.Rows[i + k].DividerWidth / 2;
					}
					Border leftBorder = grid.CellBorders[i + k, cell.Column].Sides[Edge.Left];
					BorderDrawing.BorderEdge pl = null;
					if (!object.ReferenceEquals(leftBorder, Border.Empty)) {
						w += leftBorder.Length / 2;
						pl = new BorderDrawing.BorderEdge(leftBorder, 0, Edge.Left, Span, Edge.Left);
					}
					double wf = p.X + grid.Metrics.Samples[cell.Column + cell.ColSpan]; // 2e abscisse
					wf -= grid.Rows[i + k].DividerWidth / 2;
					Border rightBorder = grid.CellBorders[i + k, cell.Column].Sides[Edge.Right];
					BorderDrawing.BorderEdge rightEdge = null;
					if (!object.ReferenceEquals(rightBorder, Border.Empty)) {
						wf -= rightBorder.Length / 2;
						rightEdge = new BorderDrawing.BorderEdge(rightBorder, 0, Edge.Right, Span, Edge.Right);
					}
					rectsMiddle[0, 0] = new BorderCell(new Position(w, posh), new SideMap<BorderDrawing.BorderEdge>(null, pl, null, null));
					rectsMiddle[1, 0] = new BorderCell(new Position(w, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, null, pl));
					// rectsMiddle is a 2×1 grid that is filled and painted once for the left line
					// and then overwritten for the right line, so each Paint call must come before
					// the array is refilled.
					BorderCell.Paint(rectsMiddle, Span, Canvas.Source);
					rectsMiddle[0, 0] = new BorderCell(new Position(wf, posh), new SideMap<BorderDrawing.BorderEdge>(null, rightEdge, null, null));
					rectsMiddle[1, 0] = new BorderCell(new Position(wf, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, null, rightEdge));
					BorderCell.Paint(rectsMiddle, Span, Canvas.Source);
				}
				hf = bottomY;
			}
		}

		/// <summary>
		/// Remplissage un bordure sans fond d'une cellule non sautée.
		/// </summary>
		/// <param name="cell">Cellule non sautée.</param>
		/// <param name="k">Indice de position de la cellule de remplissage relativement à la cellule sautée.</param>
		/// <param name="rowGrid">Calculateur de position pour les lignes.</param>
		/// <param name="p">Abscisse et ordonnée calculée de la position d'origine du tableau.</param>
		private void PaintMergedCellBorders(TableContent.Cell cell, int k, CellGrid rowGrid, Position p) {
			TableContent grid = (TableContent)Content2.Children2;
			// A null cell at that position is skipped as well, because every later line reads its
			// Borders.
			if (!grid.Rows[cell.Row + k].IsDividerRow
			 || grid.CellBorders[cell.Row + k, cell.Column] == null) {
				return;	// Ligne sans estampille
			}
			// Remplissage cellule
			BorderCell[,] cells = new BorderCell[2, 2]; // Cellules de stockage
			double h;	// Ordonnées des lignes
			h = p.Y;
			// Unlike the spanned case, the half stamp width is always taken off here, whether or
			// not a top border is present.
			h -= grid.Rows[cell.Row + k].DividerHeight / 2;
			Border b = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Top];
			BorderDrawing.BorderEdge pr = null;
			if (!object.ReferenceEquals(b, Border.Empty)) {
				h -= b.Length / 2;
				pr = new BorderDrawing.BorderEdge(b, 0, Edge.Top, Span, Edge.Top);
			}
			double bottomY = p.Y;	// Ordonnée suivante
			// Summing all cell.Height rows gives the cell's full vertical extent; for row heights
			// 10 and 12 bottomY is p.Y - 22.
			for (int i = cell.Row; i < cell.Row + cell.Height; i++) {
				bottomY -= rowGrid.GetHeight(i);
			}
			bottomY += grid.Rows[cell.Row + k + cell.Height - 1].DividerHeight / 2;
			b = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Bottom];
			BorderDrawing.BorderEdge bottomEdge = null;
			if (!object.ReferenceEquals(b, Border.Empty)) {
				bottomY += b.Length / 2;
				bottomEdge = new BorderDrawing.BorderEdge(b, 0, Edge.Bottom, Span, Edge.Bottom);
			}
			// The left abscissa starts from the span's own column sample, not from p.X alone as in
			// the spanned case.
			double w = p.X + grid.Metrics.Samples[cell.Column];			// Abscisses des colonnes
			if (cell.Column == 0) {
				w += grid.Rows[cell.Row + k].DividerWidth;
				// The first column also clears the whole width of the frame's left border, not
				// just half of it.
				if (grid.FrameBorders[Edge.Left] != null)
					w += grid.FrameBorders[Edge.Left].Length;
			} else {
				w += grid.Rows[cell.Row + k].DividerWidth / 2;
			}
			BorderDrawing.BorderEdge pl = null;
			Border leftBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Left];
			if (!object.ReferenceEquals(leftBorder, Border.Empty)) {
				w += leftBorder.Length / 2;
				pl = new BorderDrawing.BorderEdge(leftBorder, 0, Edge.Left, Span, Edge.Left);
			}
			double wf = p.X + grid.Metrics.Samples[cell.Column + cell.ColSpan]; // 2e abscisse
			wf -= grid.Rows[cell.Row + k].DividerWidth / 2;
			Border rightBorder = grid.CellBorders[cell.Row + k, cell.Column].Sides[Edge.Right];
			BorderDrawing.BorderEdge rightEdge = null;
			if (!object.ReferenceEquals(rightBorder, Border.Empty)) {
				wf -= rightBorder.Length / 2;
				rightEdge = new BorderDrawing.BorderEdge(rightBorder, 0, Edge.Right, Span, Edge.Right);
			}
			cells[0, 0] = new BorderCell(new Position(w, h), new SideMap<BorderDrawing.BorderEdge>(null, pl, pr, null));
			cells[0, 1] = new BorderCell(new Position(wf, h), new SideMap<BorderDrawing.BorderEdge>(pr, rightEdge, null, null));
			cells[1, 0] = new BorderCell(new Position(w, bottomY), new SideMap<BorderDrawing.BorderEdge>(null, null, bottomEdge, pl));
			cells[1, 1] = new BorderCell(new Position(wf, bottomY), new SideMap<BorderDrawing.BorderEdge>(bottomEdge, null, null, rightEdge));
			// Estampille
			BorderCell.Paint(cells, Span, Canvas.Source);
		}

		/// <summary>
		/// The row crossing is taken from spec: 0 reads First, 1 Second, -1 Third; any other value
		/// leaves it null. It is shifted by half its length, negatively when its Index is Edge.Top.
		/// </summary>
		private SideMap<BorderDrawing.BorderEdge> BuildOffsetBorderLines(BorderDrawing.BorderEdge P1, BorderDrawing.BorderEdge P2, CellBorder SuperiorBorderColumn, CellBorder SuperiorBorderRow, int spec) {
			// Sélection bords de ligne supérieure
			BorderDrawing.BorderEdge CrossUp = null;
			if (SuperiorBorderRow != null) {
				int i = ((SuperiorBorderRow.Index == Edge.Top)?-1:1);
				switch(spec) {
					case 0 :
						if (SuperiorBorderRow.First != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.First, i * SuperiorBorderRow.First.Length / 2,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
					case 1 :
						if (SuperiorBorderRow.Second != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.Second, i * SuperiorBorderRow.Second.Length / 2,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
					case -1 :
						if (SuperiorBorderRow.Third != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.Third, i * SuperiorBorderRow.Third.Length / 2,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
				}
			}
			// Sélection bords de ligne inférieure
			BorderDrawing.BorderEdge CrossDown = null;
			if (SuperiorBorderColumn != null) {
				if (SuperiorBorderColumn.First != null) {
					CrossDown = new BorderDrawing.BorderEdge(SuperiorBorderColumn.First, 0,
											SuperiorBorderColumn.Index, this.Span, SuperiorBorderColumn.Index);
				}
			}
			// When no line at all is present the shared emptyLines instance is returned instead of
			// allocating a new layout.
			if (P1 == null && CrossDown == null && CrossUp == null && P2 == null)
				return emptyLines;
			else
				return new SideMap<BorderDrawing.BorderEdge>(P1, CrossDown, CrossUp, P2);
		}
		/// <summary>
		/// This matches BuildOffsetBorderLines except that the row crossing always uses offset 0.
		/// </summary>
		private SideMap<BorderDrawing.BorderEdge> BuildBorderLines(BorderDrawing.BorderEdge P1, BorderDrawing.BorderEdge P2, CellBorder SuperiorBorderColumn, CellBorder SuperiorBorderRow, int spec) {
			// Sélection bords de ligne supérieure
			BorderDrawing.BorderEdge CrossUp = null;
			if (SuperiorBorderRow != null) {
				switch(spec) {
					case 0 :
						if (SuperiorBorderRow.First != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.First, 0,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
					case 1 :
						if (SuperiorBorderRow.Second != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.Second, 0,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
					case -1 :
						if (SuperiorBorderRow.Third != null)
							CrossUp = new BorderDrawing.BorderEdge(SuperiorBorderRow.Third, 0,
												SuperiorBorderRow.Index, this.Span, SuperiorBorderRow.Index);
						break;
				}
			}
			// Sélection bords de ligne inférieure
			BorderDrawing.BorderEdge CrossDown = null;
			if (SuperiorBorderColumn != null) {
				if (SuperiorBorderColumn.First != null) {
					CrossDown = new BorderDrawing.BorderEdge(SuperiorBorderColumn.First, 0,
											SuperiorBorderColumn.Index, this.Span, SuperiorBorderColumn.Index);
				}
			}
			if (P1 == null && CrossDown == null && CrossUp == null && P2 == null)
				return emptyLines;
			else
				return new SideMap<BorderDrawing.BorderEdge>(P1, CrossDown, CrossUp, P2);
		}
	}
}
