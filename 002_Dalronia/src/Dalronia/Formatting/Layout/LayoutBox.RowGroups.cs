/*
 * Lays out one group of table rows. Each cell in the group gets its own cloned context and Solver,
 * and its inline position and width are derived from column sizes, borders, spacing and any spill
 * into empty neighbouring columns before it is arranged as a child box. The arranged boxes go into
 * a local grid indexed from the group's first row and into the Cells table, which then carries
 * baseline offsets, row heights and vertical alignment. When the style is breakable, a split pass
 * walks each column's stream of break points row by row and emits SplitPlan entries into the
 * parent document at break positions gathered from the columns. The passes run in this order
 * because row heights read the baseline offsets and the split pass reads the heights stored by
 * AddRowHeight.
 */
using System;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Collections;
using Dalronia.Formatting.Contents;
namespace Dalronia.Formatting.Layout {
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
	using Measure = Dalronia.SideHelper;
	using RelativeAlign = Dalronia.Formatting.Contents.CellVerticalAlign;
 internal partial class LayoutBox:FormatNode.AreaBase {
  /// <summary>
  /// top and bottom are absolute row numbers of the group, and grid row i corresponds to table row
  /// i+top. The result always includes Handled, with Overflow when the parent document's Stop flag
  /// is set at the end and Stop otherwise.
  /// </summary>
  public ArrangeResult ArrangeRows([Dalronia.CodeMarkers.Tracked] ContextState context,TableContentPosition start,TableContentPosition end) {
   int top=start.RowNumber;
   int bottom=start.RowNumber;
   var cells=start.ReadRowGroup(end);
   // bottom becomes the group's last row: with RowNumber 4 and RowsRead 3 it is 6.
   bottom+=start.RowsRead-1;
   int columns=start.Table.Columns;
   CellGrid<CellItem<CellItem>> grid=new CellGrid<CellItem<CellItem>>(start.RowsRead,columns,false);
   // rowOffset shifts a cell's Row into an index for Rows, CellBorders and the border, padding and
   // inset lists, while Cells, RowHeights and the table indexer use the Row unshifted.
   int rowOffset=start.Table.RowOffset;
   foreach(var entry in cells) {
    ContextState cellContext=context.Clone(false);
    // tamam is the cell's inline start, and width is the difference between the values at its
    // first column and one past its last; both are narrowed below by spacing and borders.
    double tamam=GetRelativeValue(entry.Cell.Column,start.Table.ColumnLayout.Sizes);
    double width=GetRelativeValue(entry.Cell.Column+entry.Cell.ColumnSpan,start.Table.ColumnLayout.Sizes)-tamam;
    double startBorder=0;
    double endBorder=0;
    // With separated borders half the horizontal spacing comes off each side, so spacing 4 moves
    // the start by 2 and removes 4 from the width. A leading-edge column also gives up another
    // half spacing and the table's start border, and the cell's own start and end borders, read at
    // its first and last spanned column, are removed too.
    if(start.Table.Rows[entry.Cell.Row+rowOffset].SeparateBorders) {
     double spacing=start.Table.Rows[entry.Cell.Row+rowOffset].HorizontalSpacing;
     tamam+=spacing/2;
     width-=spacing;
     if(IsLeadingEdge(entry.Cell.Column,start.Table.Columns)) {
      tamam+=spacing/2;
      width-=spacing/2;
      var tableBorder=start.Table.Borders[Edges.Start];
      if(tableBorder!=null) {
       tamam+=tableBorder.Length;
       width-=tableBorder.Length;
      }
     }
     if(start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column]!=null) {
      var border=start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column].Border[Edges.Start];
      tamam+=border.Length;
      width-=border.Length;
     }
     if(start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column+entry.Cell.ColumnSpan-1]!=null) {
      var border=start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column+entry.Cell.ColumnSpan-1].Border[Edges.End];
      width-=border.Length;
     }
    } else {
     // Collapsed borders are shared with the neighbour, so only half of each grid line is taken,
     // and those halves are kept in startBorder and endBorder for SetOffsets.
     var firstBorder=start.Table.ColumnLayout.BorderGrid[entry.Cell.Row+rowOffset,entry.Cell.Column].Border;
     if(firstBorder!=null) {
      tamam+=firstBorder.Length/2;
      width-=firstBorder.Length/2;
      startBorder+=firstBorder.Length/2;
     }
     // Column+ColumnSpan addresses the line after the cell's last column, so BorderGrid is read
     // one entry past the last column.
     var lastBorder=start.Table.ColumnLayout.BorderGrid[entry.Cell.Row+rowOffset,entry.Cell.Column+entry.Cell.ColumnSpan].Border;
     if(lastBorder!=null) {
      width-=lastBorder.Length/2;
      endBorder+=lastBorder.Length/2;
     }
    }
    // A cell narrower than MinWidth may grow. The shortfall goes to the start side, the end side
    // or half to each by the text-align value, with sides swapped when Edges.Mode is Centered;
    // MinWidth 50 and width 30 with align 1 gives needStart and needEnd of 10 each.
    if(start.Table.AllowSpill && width<entry.Cell.MinWidth) {
     double spillStart=0;
     double spillEnd=0;
     double needStart=0;
     double needEnd=0;
     bool reversed=false;
     if(Edges.Mode==Justification.Centered) {
      reversed=true;
     }
     switch(Options.GetTextAlign(entry.Cell.Content)) {
     case 0:
      if(reversed) {
       needStart=entry.Cell.MinWidth-width;
      } else {
       needEnd=entry.Cell.MinWidth-width;
      }
      break;
     case 1:
      needStart=needEnd=(entry.Cell.MinWidth-width)/2;
      break;
     case 2:
      if(reversed) {
       needEnd=entry.Cell.MinWidth-width;
      } else {
       needStart=entry.Cell.MinWidth-width;
      }
      break;
     }
     // On the first column a positive start need is granted in full with no neighbours to check.
     // Otherwise the preceding columns are added one by one until the need is covered or a cell
     // with children blocks the walk, and an unblocked walk that runs out of columns still grants
     // the full need.
     if(entry.Cell.Column==0 && needStart>0) {
      spillStart=entry.Cell.MinWidth-width;
     } else {
      bool blockedStart=false;
      for(int i=entry.Cell.Column-1;i>=0;--i) {
       if(spillStart>=needStart) {
        break;
       }
       if(start.Table[entry.Cell.Row,i]!=null && start.Table[entry.Cell.Row,i].Content.Children3.Count>0  ) {
        blockedStart=true;
        break;
       }
       spillStart+=GetRelativeValue(i,start.Table.ColumnLayout.Sizes);
      }
      if(needStart>spillStart && !blockedStart) {
       spillStart=needStart;
      }
     }
     // Mirror of the start side: a cell ending at the last column takes the whole shortfall, else
     // the columns after its span are walked.
     if(entry.Cell.Column+entry.Cell.ColumnSpan==start.Table.Columns && needEnd>0) {
      spillEnd=entry.Cell.MinWidth-width;
     } else {
      bool blockedEnd=false;
      for(int i=entry.Cell.Column+entry.Cell.ColumnSpan;i<start.Table.Columns;++i) {
       if(spillEnd>=needEnd) {
        break;
       }
       if(start.Table[entry.Cell.Row,i]!=null && start.Table[entry.Cell.Row,i].Content.Children3.Count>0  ) {
        blockedEnd=true;
        break;
       }
       spillEnd+=GetRelativeValue(i,start.Table.ColumnLayout.Sizes);
      }
      if(needEnd>spillEnd && !blockedEnd) {
       spillEnd=needEnd;
      }
     }
     // Clipped content gets neither growth nor spill, so its width stays below MinWidth; contained
     // content or a ContainCells table keeps the growth but spills nothing.
     if(Options.IsClipped(entry.Cell.Content)) {
      needStart=needEnd=0;
      spillStart=spillEnd=0;
     }
     if(Options.IsContained(entry.Cell.Content) || start.Table.ContainCells) {
      spillStart=spillEnd=0;
     }
     // The spill extent, from tamam-spillStart to the cell's end plus spillEnd, is stored on the
     // content only when growth was requested, with NaN for the other two values.
     if(needStart!=0 || needEnd!=0) {
      entry.Cell.Content.Data=new EdgeValues(tamam-spillStart,double.NaN,tamam+width+spillEnd,double.NaN);
     }
     // needStart+needEnd equals MinWidth-width in every align case, so the box ends up exactly
     // MinWidth wide, extended toward the start by needStart. For an align value other than 0, 1
     // or 2 both needs stay 0 and nothing changes.
     tamam-=needStart;
     width+=needStart+needEnd;
    }
    // The edits are made on a fresh copy of the previous element: its start is moved by tamam and
    // its end set from width, and Reference and currentElement start as copies of the result.
    cellContext.previousElement=cellContext.previousElement.Clone();
    cellContext.previousElement[Edges.Start]-=tamam;
    cellContext.previousElement[Edges.End]=width-cellContext.previousElement[Edges.Start];
    cellContext.Reference=cellContext.previousElement.Clone();
    cellContext.currentElement=cellContext.previousElement.Clone();
    // The cell's Solver inherits the parent's target unless the parent document is suspended, in
    // which case the target is infinite.
    var target=double.PositiveInfinity;
    if(!context.document.Suspended)
     target=context.document.Target;
    cellContext.document=new Solver(target,false);
    var startPosition=entry.Position2;
    var endPosition=entry.MatchPosition;
    double beforeInset,afterInset;
    // Block insets: shrinkable tables take them from InsetList, adding half the vertical spacing
    // when borders are separate, and the after inset uses the spacing of the cell's last spanned
    // row. Separated borders otherwise give half the spacing per side plus the cell's before and
    // after border lengths, and collapsed borders give half the padding-grid line above the cell
    // and half the line after its last spanned row.
    if(start.Table.WidthMode==TableContent.ColumnWidthMode.Shrinkable) {
     beforeInset=start.Table.ColumnLayout.InsetList[entry.Cell.Row+rowOffset].Left;
     if(start.Table.Rows[entry.Cell.Row+rowOffset].SeparateBorders) {
      beforeInset+=start.Table.Rows[entry.Cell.Row+rowOffset].VerticalSpacing/2;
     }
     if(start.Table.Rows[(entry.Cell.Row+entry.Cell.RowSpan-1)+rowOffset].SeparateBorders) {
      afterInset=start.Table.Rows[(entry.Cell.Row+rowOffset)+entry.Cell.RowSpan-1].VerticalSpacing/2+start.Table.ColumnLayout.InsetList[entry.Cell.Row+rowOffset].Top;
     } else {
      afterInset=0;
     }
    } else if(start.Table.Rows[entry.Cell.Row+rowOffset].SeparateBorders) {
     var vspacing=start.Table.Rows[entry.Cell.Row+rowOffset].VerticalSpacing;
     beforeInset=vspacing/2;
     afterInset=vspacing/2;
     if(start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column]!=null) {
      beforeInset+=start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column].Border[Edges.Before].Length;
      afterInset+=start.Table.CellBorders[entry.Cell.Row+rowOffset,entry.Cell.Column].Border[Edges.After].Length;
     }
    } else {
     var padding=start.Table.ColumnLayout.PaddingGrid[entry.Cell.Row+rowOffset,entry.Cell.Column];
     beforeInset=0;
     if(padding!=null) {
      beforeInset=padding.Border.Length/2;
     }
     // Row+RowSpan is the line after the cell's last row, so a cell ending on the last row reads
     // the entry past it.
     if(start.Table.ColumnLayout.PaddingGrid[entry.Cell.Row+rowOffset+entry.Cell.RowSpan,entry.Cell.Column]!=null) {
      afterInset=start.Table.ColumnLayout.PaddingGrid[entry.Cell.Row+rowOffset+entry.Cell.RowSpan,entry.Cell.Column].Border.Length/2;
     } else {
      afterInset=0;
     }
    }
    // The insets are removed only while the box is created and its offsets set, then added back,
    // so Arrange runs with the unreduced block extent.
    cellContext.currentElement[Edges.After]-=afterInset;
    cellContext.currentElement[Edges.Before]-=beforeInset;
    var box=startPosition.CreateBox(this,cellContext);
    box.SetData<Solver>(DataKeys.Streams,cellContext.document);
    box.SetOffsets(startBorder,endBorder,beforeInset,afterInset);
    cellContext.currentElement[Edges.After]+=afterInset;
    cellContext.currentElement[Edges.Before]+=beforeInset;
    box.Arrange(cellContext,startPosition,endPosition);
    // An open after offset on a box that flows with its parent is filled from the length laid out
    // in the cell's Solver root stage, less the before offset.
    if(box.Edges.After==box.Parent.Edges.After && double.IsNaN(box.Offsets[box.Edges.After])) { 
     box.Offsets[box.Edges.After]=cellContext.document.RootStage.Content[false,false].GetLength()-box.Offsets[box.Edges.Before];
    }
    double baseline;
    // Only baseline-aligned cells get a baseline, measured from their before side; NaN means none
    // and becomes 0.
    if(entry.Cell.VerticalAlign==RelativeAlign.Baseline) {
     baseline=box.MeasureSide(Edges.Before);
     if(double.IsNaN(baseline)) {
      baseline=0;
     }
    } else {
     baseline=0;
    }
    // The grid keeps a spanning cell at its first row and the same item at its last row, so the
    // height pass finds it on the row where it ends.
    grid[entry.Cell.Row-top,entry.Cell.Column]=new CellItem<CellItem>(entry.Cell.Row,entry.Cell.Column,entry.Cell.RowSpan,entry.Cell.ColumnSpan,new CellItem(cellContext,box));
    if(entry.Cell.RowSpan>1) {
     grid[entry.Cell.Row+entry.Cell.RowSpan-1-top,entry.Cell.Column]=grid[entry.Cell.Row-top,entry.Cell.Column];
    }
    // Cells, unlike grid, is indexed by absolute row and holds only the first-row entry together
    // with the baseline.
    Cells[entry.Cell.Row,entry.Cell.Column]=new CellItem<LayoutBox>(entry.Cell.Row,entry.Cell.Column,entry.Cell.RowSpan,entry.Cell.ColumnSpan,box,baseline);
   }
   // Baselines are aligned among cells starting on the same row: each positive baseline becomes
   // its distance below the row's largest, so baselines 12 and 8 become shifts 0 and 4, and a
   // baseline of 0 stays 0.
   for(int i=0;i<grid.Rows;++i) {
    double maxBaseline=0;
    for(int j=0;j<grid.Columns;++j) {
     var item=Cells[top+i,j];
     if(item!=null && i+top==item.Row) {
      maxBaseline=Math.Max(maxBaseline,item.BaselineOffset);
     }
    }
    for(int j=0;j<grid.Columns;++j) {
     var other=Cells[top+i,j];
     if(other!=null && i+top==other.Row && other.BaselineOffset>0) {
      other.BaselineOffset=maxBaseline-other.BaselineOffset;
     }
    }
   }
   // Heights are computed row by row because a spanning cell subtracts the heights of its earlier
   // rows, which AddRowHeight must already have stored. Only cells whose last spanned row is this
   // row contribute.
   for(int i=0;i<grid.Rows;++i) {
    double rowHeight=0;
    ContentElement parentElement=null;
    for(int j=0;j<grid.Columns;++j) {
     var entryItem=grid[i,j];
     if(entryItem!=null && entryItem.Row+entryItem.RowSpan-1==i+top) {
      var shift=Cells[entryItem.Row,entryItem.Column].BaselineOffset;
      parentElement=Cells[entryItem.Row,entryItem.Column].Item.Content2.Parent3;
      double height;
      if(entryItem.RowSpan==1) {
       // The cell needs its box height plus the difference between its outer and inner before
       // extents, plus any baseline shift.
       height=entryItem.Item.Height+Cells[entryItem.Row,entryItem.Column].Item.Offsets.Outer.GetExtent(Edges.Before)-Cells[entryItem.Row,entryItem.Column].Item.Offsets.Inner.GetExtent(Edges.Before);
       if(shift>0) {
        height+=shift;
       }
      } else {
       height=entryItem.Item.Height+Cells[entryItem.Row,entryItem.Column].Item.Offsets.Outer.GetExtent(Edges.Before)-Cells[entryItem.Row,entryItem.Column].Item.Offsets.Inner.GetExtent(Edges.Before);
       if(shift>0) {
        height+=shift;
       }
       // A spanning cell asks only for what its earlier rows don't supply: height 60 over rows of
       // 20 and 15 leaves 25 for the last row.
       for(int k=0;k<entryItem.RowSpan-1;++k) {
        height-=Cells.GetRowHeight(entryItem.Row+k);
       }
       rowHeight=Math.Max(rowHeight,height);
      }
      if(parentElement==null) {
       parentElement=Content2;
      }
      // AdjustHeight may change rowHeight for the content's parent element, or for this box's own
      // content when there is none; the cell's height still sets the minimum afterwards.
      AdjustHeight(parentElement,ref rowHeight);
      rowHeight=Math.Max(height,rowHeight);
     }
    }
    // An explicit value in RowHeights replaces the computed height, even when it is smaller.
    if(!double.IsNaN(start.Table.RowHeights[i+top])) {
     rowHeight=start.Table.RowHeights[i+top];
    }
    Cells.AddRowHeight(rowHeight);
   }
   for(int i=0;i<grid.Rows;++i) {
    for(int j=0;j<grid.Columns;++j) {
     var item=Cells[i+top,j];
     // Vertical alignment is copied from the table only for boxes whose after edge is parallel to
     // this box's.
     if(item!=null && Measure.AreParallel(Edges.After,item.Item.Edges.After)) {
      item.VerticalAlign=start.Table[i+top,j].VerticalAlign;
     }
    }
   }
   // pending holds one cursor per column: Index points into the stream's break points, Width is
   // the distance to that point from the start of the row being handled, Offset is the baseline
   // shift and ColumnNumber the value of consumed when the cell began. consumed is the length of
   // rows already handled and emitted how much has been written into the parent stage.
   if(Style.IsBreakable) {
    var pending=new PendingStage2[grid.Columns];
    for(int i=0;i<pending.Length;++i) {
     pending[i]=new PendingStage2();
    }
    double consumed=0;
    double emitted=0;
    bool relative=false;
    for(int i=0;i<grid.Rows;++i) {
     double breakAt=double.NegativeInfinity;
     double minBreak=double.PositiveInfinity;
     // A row is fixed when any of its cells flows in another direction or has a set after
     // constraint; such rows get no split inside them.
     bool fixedRow=false;
     for(int j=0;j<pending.Length;++j) {
      var cell=Cells[i+top,j];
      if(cell!=null) {
       if(Edges.After!=cell.Item.Edges.After || !double.IsNaN(cell.Item.Constraints[Edges.After].Value)) {
        fixedRow=true;
        break;
       }
      }
     }
     // In a fixed row breakAt is the row height. A fixed cell whose span continues makes the loop
     // step to the next row and run again, so its rows are handled together, while other columns
     // move their cursor past the row and finish if their span ends there.
     if(fixedRow) {
      bool repeat=true;
      while(repeat) {
       repeat=false;
       breakAt=Cells.GetRowHeight(i+top);
       for(int j=0;j<pending.Length;++j) {
        var current=Cells[i+top,j];
        if(current==null) {
         if(pending[j].Stream==null) {
          continue;
         }
        } else {
         pending[j].Stages=current;
         // A newly loaded cell starts at point 1, measured from the cell's start and including its
         // baseline shift.
         pending[j].Stream=grid[i,j].Item.Stream;
         pending[j].Index=1;
         pending[j].Offset=current.BaselineOffset;
         pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,1);
         pending[j].ColumnNumber=consumed;
        }
        if(Edges.After!=pending[j].Stages.Item.Edges.After || !double.IsNaN(pending[j].Stages.Item.Constraints[Edges.After].Value)) {
         if(pending[j].Stages.Row+pending[j].Stages.RowSpan-1 != i+top) {
          repeat=true;
          continue;
         }
         if(current==null || Edges.After!=current.Item.Edges.After || pending[j].Stream==null) {
          pending[j].Cell=null;
         } else {
          pending[j].Cell=pending[j].Stream.Points[pending[j].Stream.Points.Count-1];
         }
         pending[j].Stream=null;
         // A null Stream with Index -2 marks a finished column, and Cell keeps its last break
         // point for the plans.
         pending[j].Index=-2;
        } else {
         double shift=consumed-pending[j].ColumnNumber;
         // Advances to the first break point lying more than .01 past the row end.
         while(pending[j].Width<breakAt+.01 && pending[j].Index<pending[j].Stream.Points.Count-1) {
          pending[j].Index++;
          pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,pending[j].Index)-shift;
         }
         if(pending[j].Index==pending[j].Stream.Points.Count-1 && (pending[j].Stages.Row+pending[j].Stages.RowSpan-1)==(i+top)) {
          if(pending[j].Stream!=null) {
           pending[j].Cell=pending[j].Stream.Points[pending[j].Stream.Points.Count-1];
          } else {
           pending[j].Cell=null;
          }
          pending[j].Stream=null;
          pending[j].Index=-2;
         } else {
          // The remaining Width is carried into the next row by removing this row's height.
          pending[j].Width-=Cells.GetRowHeight(i+top);
         }
        }
       }
       if(repeat) {
        ++i;
        consumed+=breakAt;
       }
      }
     } else {
      // In other rows breakAt gathers the farthest first break of unshifted columns and minBreak
      // the nearest first break of columns held down by a baseline shift; continuing streams count
      // with their carried Width.
      for(int j=0;j<pending.Length;++j) {
       var newCell=Cells[i+top,j];
       if(newCell==null) {
        if(pending[j].Stream!=null) {
         var offset=consumed-pending[j].ColumnNumber;
         if(pending[j].Offset>offset) {
          minBreak=Math.Min(minBreak,pending[j].Width-offset);
         } else {
          breakAt=Math.Max(breakAt,pending[j].Width);
         }
        }
       } else {
        // A cell's minimum after constraint pushes the first break at least that far, capped by
        // the available space: the document target, or the context's block extent when the target
        // is infinite and the extent is finite.
        double available=context.document.Target;
            double contextHeight=context.previousElement[Edges.After]-context.previousElement[Edges.Before];
            if(double.IsInfinity(available) && !double.IsNaN(contextHeight) && !double.IsInfinity(contextHeight)) {
                available = contextHeight;
            }
        if(!double.IsNaN(newCell.Item.Constraints[newCell.Item.Edges.After].min)) {
         breakAt=Math.Max(breakAt,Math.Min(newCell.Item.Constraints[newCell.Item.Edges.After].min,available));
        }
        pending[j].Stream=grid[i,j].Item.Stream;
        pending[j].Stages=newCell;
        pending[j].ColumnNumber=consumed;
        if(pending[j].Stream.Points[0].Spec.IsRelative) {
         relative=true;
        }
        // A stream of two points whose first segment is empty has nothing to split and finishes at
        // once.
        if(pending[j].Stream.MeasureBetween(0,1)==0 && pending[j].Stream.Points.Count==2) {
         pending[j].Cell=pending[j].Stream.Points[pending[j].Stream.Points.Count-1];
         pending[j].Stream=null;
         pending[j].Index=-2;
        } else {
         pending[j].Offset=newCell.BaselineOffset;
         if(pending[j].Offset>0) {
          pending[j].Index=0;
          pending[j].Cell=pending[j].Stream.Points[0];
          pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,1);
          minBreak=Math.Min(minBreak,pending[j].Width);
         } else {
          pending[j].Width=pending[j].Stream.MeasureBetween(0,1);
          breakAt=Math.Max(breakAt,pending[j].Width);
          pending[j].Index=0;
          pending[j].Cell=pending[j].Stream.Points[pending[j].Index];
         }
        }
       }
      }
     }
     // Without an unshifted first break the nearest shifted one is used; with none at all breakAt
     // stays infinite and the row is emitted whole.
     if(double.IsInfinity(breakAt)) {
      breakAt=minBreak;
     }
     // When the first break lies past the row end, each cursor moves through the row and one plan
     // extends the stage by consumed-emitted.
     if(breakAt>Cells.GetRowHeight(i+top) + 1e-05) {
      double height=Cells.GetRowHeight(i+top);
      for(int j=0;j<pending.Length;++j) {
       if(pending[j].Stream!=null) {
        double shift=consumed-pending[j].ColumnNumber;
        while(pending[j].Width<height && pending[j].Index<pending[j].Stream.Points.Count-1) {
         pending[j].Index++;
         pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,pending[j].Index)-shift;
        }
        if(pending[j].Index==pending[j].Stream.Points.Count-1 && (pending[j].Stages.Row+pending[j].Stages.RowSpan-1)==(i+top)) {
         pending[j].Cell=pending[j].Stream.Points[pending[j].Stream.Points.Count-1];
         pending[j].Stream=null;
         pending[j].Index=-2;
        } else {
         pending[j].Width-=height;
        }
       }
      }
      consumed+=Cells.GetRowHeight(i+top);
      // This whole-row plan passes -1 and true where the mid-row plans pass the break offset and
      // false, and it carries the row's keep settings.
      var rowPlan=new SplitPlan(i+top,pending.Length,-1,bottom,true,relative,start.Table.Rows[i+top+rowOffset].KeepWithNext,start.Table.Rows[i+top+rowOffset].KeepWithPrevious,start.Table.Rows[i+top+rowOffset].KeepTogether);
      for(int j=0;j<pending.Length;++j) {
       if(pending[j].Stream!=null) {
        rowPlan.Streams[j]=pending[j].Stream;
        rowPlan.Indices[j]=pending[j].Stages.Row;
       }
       rowPlan.CellBoxes[j]=pending[j].Cell;
      }
      context.document.Begin(rowPlan,Edges.After);
      context.document.currentStage.Content.Extend(consumed-emitted,false);
      context.document.End(rowPlan);
      emitted=consumed;
     } else {
      // Otherwise each cursor is first set to the last break point not past breakAt: a cursor at
      // point 0 moves to point 1 if that fits and is skipped if not, and an overshoot steps back
      // one point while staying above point 1.
      for(int j=0;j<pending.Length;++j) {
       if(pending[j].Stream!=null) {
        double shift=consumed-pending[j].ColumnNumber;
        if(pending[j].Index==0) {
         if(pending[j].Width<=breakAt) {
          pending[j].Cell=pending[j].Stream.Points[1];
          pending[j].Index=1;
         } else {
          continue;
         }
        }
        if(pending[j].Index!=pending[j].Stream.Points.Count-1) {
         while(pending[j].Width<=breakAt && pending[j].Index<pending[j].Stream.Points.Count-1) {
          ++pending[j].Index;
          pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,pending[j].Index)-shift;
         }
         if(pending[j].Width>breakAt && pending[j].Index>1) {
          --pending[j].Index;
          pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,pending[j].Index)-shift;
          pending[j].Cell=pending[j].Stream.Points[pending[j].Index];
         }
        }
       }
      }
      // Each pass takes the current break as previous and finds the nearest break point past it
      // across the columns, skipping columns whose shift puts them beyond the nearest found so
      // far. A plan at previous is emitted only when some column has such a point, and the loop
      // ends once a break reaches the row height or no point remains.
      bool first=true;
      while(true) {
       double previous=breakAt;
       if(previous>=Cells.GetRowHeight(i+top)) {
        break;
       }
       breakAt=double.PositiveInfinity;
       for(int j=0;j<pending.Length;++j) {
        if(pending[j].Stream!=null) {
         double shift=consumed-pending[j].ColumnNumber;
         if(pending[j].Offset-shift>breakAt) {
          continue;
         }
         double reached;
         while((reached=pending[j].Width)<previous+.01 && pending[j].Index<pending[j].Stream.Points.Count-1) {
          ++pending[j].Index;
          pending[j].Width=pending[j].Offset+pending[j].Stream.MeasureBetween(0,pending[j].Index)-shift;
         }
         if(pending[j].Index!=pending[j].Stream.Points.Count-1 && pending[j].Index!=0) {
          pending[j].Cell=pending[j].Stream.Points[pending[j].Index-1];
          breakAt=Math.Min(breakAt,reached);
         }
        }
       }
       if(!double.IsInfinity(breakAt)) {
        // Break positions count from the group start, so the stage is extended only by the part
        // not yet emitted.
        double breakPosition=consumed+previous;
        LengthSpec keep;
        // The first split inside a row takes the row's KeepWithPrevious and later ones take
        // KeepTogether.
        if(first) {
         keep=start.Table.Rows[i+top+rowOffset].KeepWithPrevious;
         first=false;
        } else {
         keep=start.Table.Rows[i+top+rowOffset].KeepTogether;
        }
        var partPlan=new SplitPlan(i+top,pending.Length,previous,bottom,false,relative,start.Table.Rows[i+top+rowOffset].KeepTogether,keep,start.Table.Rows[i+top+rowOffset].KeepTogether);
        relative=false;
        for(int j=0;j<pending.Length;++j) {
         if(pending[j].Stream!=null) {
          partPlan.Streams[j]=pending[j].Stream;
          partPlan.Indices[j]=pending[j].Stages.Row;
          // Skipped marks columns whose cursor has reached its last break point.
          if(pending[j].Index==pending[j].Stream.Points.Count-1) {
           partPlan.Skipped[j]=true;
          }
         }
         partPlan.CellBoxes[j]=pending[j].Cell;
        }
        context.document.Begin(partPlan,Edges.After);
        context.document.currentStage.Content.Extend(breakPosition-emitted,false);
        context.document.End(partPlan);
        emitted=breakPosition;
       }
      }
      // Cells whose span ends on this row finish at their last point, while spanning cells keep
      // their cursor and lose this row's height from Width below.
      for(int j=0;j<pending.Length;++j) {
       if(pending[j].Stream!=null && ((pending[j].Stages.Row+pending[j].Stages.RowSpan-1)==(i+top))) {
        pending[j].Cell=pending[j].Stream.Points[pending[j].Stream.Points.Count-1];
        pending[j].Stream=null;
        pending[j].Index=-2;
       }
      }
      consumed+=Cells.GetRowHeight(i+top);
      // The end-of-row plan uses KeepWithPrevious only when no split was emitted inside the row.
      var endPlan=new SplitPlan(i+top,pending.Length,-1,bottom,true,relative,start.Table.Rows[i+top+rowOffset].KeepWithNext,first?start.Table.Rows[i+top+rowOffset].KeepWithPrevious:start.Table.Rows[i+top+rowOffset].KeepTogether,start.Table.Rows[i+top+rowOffset].KeepTogether);
      for(int j=0;j<pending.Length;++j) {
       if(pending[j].Stream!=null) {
        pending[j].Width-=Cells.GetRowHeight(i+top);
        endPlan.Streams[j]=pending[j].Stream;
        endPlan.Indices[j]=pending[j].Stages.Row;
        if(pending[j].Index==pending[j].Stream.Points.Count-1) {
         endPlan.Skipped[j]=true;
        }
       }
       endPlan.CellBoxes[j]=pending[j].Cell;
      }
      context.document.Begin(endPlan,Edges.After);
      context.document.currentStage.Content.Extend(consumed-emitted,false);
      context.document.End(endPlan);
      emitted=consumed;
     }
    }
   }
   if(context.document.Stop) {
    return ArrangeResult.Overflow | ArrangeResult.Handled;
   }
   return ArrangeResult.Stop | ArrangeResult.Handled;
  }
 }
}
