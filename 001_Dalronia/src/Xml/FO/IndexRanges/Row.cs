/*
 * Lays out one table row. Cells arrive as children, or through AddCell as float or deferred items.
 * Complete(crossStart, crossEnd) sizes the row from its in-flow cells, the grid row's fixed extent
 * and the float cells, pads every cell to that size and gives the row a placement spanning it. The
 * other Complete lines up baselines. Format and Begin do no content work. The grid row's isVisible
 * flag is one-shot state: the first Complete that sees it applies the fixed extent and then clears
 * it.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using ISplittable = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Core.PageMasters;

namespace Dalronia.Xml.FO.IndexRanges
{
	internal class Row : FlowContainer
	{
		/// <summary>
		/// Non-float cells from AddCell; Complete adds the row extent to each one's Stretch and
		/// then empties the list.
		/// </summary>
		ArrayList deferredItems;
		/// <summary>
		/// Float cells from AddCell; it stays null until the first one, so every use checks for
		/// null, and it is exposed as SpannedCells.
		/// </summary>
		ArrayList floatItems;
		bool resolved;
		/// <summary>
		/// Index into the table grid's GridRows that Complete reads and updates; CreateForParent
		/// copies it.
		/// </summary>
		public int ColumnIndex;

		Dalronia.Core.Point2D center;

		/// <summary>
		/// Attaches the row to the given area's parent, not to the area itself.
		/// </summary>
		protected Row(FoElement element, FoDocumentRenderer renderer, Area area)
			: base(element,renderer, area.Parent)
		{
		}
		public Row(Area parent, FoElement element, FoDocumentRenderer renderer)
			: base(parent, element, renderer)
		{
		}
		/// <summary>
		/// Starts with an empty box; Complete replaces this placement once the row extent is known.
		/// </summary>
		protected override void CreatePlacement()
		{
			BoxSpacing lengths = BoxSpacing.Create(this, element, false);
			offsets = Placement.Create(this, element, lengths, SideSet.None);
			FlowBox box = FlowBox.Create(BlockProgression, 0.0, 0.0, 0.0, 0.0);
			offsets.Arrange(box, this);
		}
		public void Add(InlineArea item)
		{
			children.Add(item);
		}
		/// <summary>
		/// Both lists are created on first use, so a row with no such cells keeps them null.
		/// </summary>
		public void AddCell(InlineArea item, bool isFloat)
		{
			if (isFloat)
			{
				if (floatItems == null)
				{
					floatItems = new ArrayList();
				}
				floatItems.Add(item);
				return;
			}
			if (deferredItems == null)
			{	
				deferredItems = new ArrayList();
			}
			deferredItems.Add(item);
			
		}
		public ArrayList SpannedCells
		{
			get { return floatItems; }
		}

		public ArrayList Items
		{
			// Returns the children list itself, so changes made by callers change the row.
			get { return children; }
		}

		/// <summary>
		/// Returns the row extent. Example: non-fixed cells 12 and 20 tall, a fixed extent of 18
		/// and before/after lengths of 2 and 3 give max(20, 23) = 23, and grew is true. The 12-tall
		/// cell's AfterEdge then grows by 11. The grid lookup assumes the grandparent is a
		/// TableLayout.
		/// </summary>
		public double Complete(double crossStart, double crossEnd)
		{
			TableLayout table = Parent.Parent as TableLayout;
			TableLayout.TableGrid.GridRow gridRow = table.Grid.GridRows[ColumnIndex];
			// NaN here means no fixed extent; later code checks IsNaN before using it.
			double fixedExtent = gridRow.isVisible? tracker.BlockProgressionDimension.Value : double.NaN;
			// In collapsed-border tables, float cells with a thinner after border are pushed out
			// to the widest after border among the in-flow cells.
			if (table is CollapsedBorderTable && floatItems != null)
			{
				double maxAfter = 0.0;
				foreach (InlineArea item in children)
				{
					if (!item.IsFixedWidth)
					{
						maxAfter = Math.Max(maxAfter, item.Placement.Spacing.BlockAfter.Width);
					}
				}
				foreach (InlineArea floatItem in floatItems)
				{
					if (floatItem != null && floatItem.Placement.Spacing.BlockAfter.Width < maxAfter)
					{
						floatItem.Placement.AfterEdge += maxAfter - floatItem.Placement.Spacing.BlockAfter.Width;
					}
				}				
			}
			{
				{
					bool grew = false;
					{
						double extent = 0.0;
						foreach (InlineArea item in children)
						{
							if (!item.IsFixedWidth)
							{
								extent = Math.Max(extent, item.Placement.PaddedArea.CrossExtent);
							}
						}						
						{
							double contentExtent = extent;
							if (!double.IsNaN(fixedExtent))
							{
								foreach (InlineArea item in children)
								{
									if (!item.IsFixedWidth)
									{
										extent = Math.Max(extent, fixedExtent + item.Placement.Lengths.Before.Length + item.Placement.Lengths.After.Length);
									}
								}

								grew = (contentExtent < extent);
							}
							// Covers the case where no cell has size, so an empty row still gets
							// the fixed extent.
							if (extent == 0.0 && !double.IsNaN(fixedExtent))
							{
								extent = fixedExtent;
							}
							if (floatItems != null)
							{
								foreach (InlineArea floatItem in floatItems)
								{
									if (floatItem != null)
									{
										// A float cell's own Stretch counts against what it needs,
										// so only the rest can enlarge the row.
										double required = floatItem.Placement.PaddedArea.CrossExtent - floatItem.Stretch;
										extent = Math.Max(extent, required);
									}
								}
							}

							foreach (InlineArea item in children)
							{
								// Fixed-width cells take the extent as their stretch instead of
								// being padded.
								if (item.IsFixedWidth)
								{
									item.Stretch = extent;
								}
								else
								{
									item.Placement.AfterEdge += extent - item.Placement.PaddedArea.CrossExtent;
								}
							}

							if (floatItems != null)
							{
								foreach (InlineArea item in floatItems)
								{
									if (item != null)
									{
										item.Placement.AfterEdge += extent + item.Stretch - item.Placement.PaddedArea.CrossExtent;
									}
								}
							}

							if (deferredItems != null)
							{
								foreach (InlineArea item in deferredItems)
								{
									item.Stretch += extent;
								}
								// Clearing keeps a later Complete from adding the extent to these
								// cells a second time.
								deferredItems.Clear();
							}
							FlowBox box = FlowBox.Create(BlockProgression, 0, extent, crossStart, crossEnd);
							offsets = Placement.CreateEmpty();
							offsets.Arrange(box, this);
							// After this, the grid row reads as not visible, so later calls on any
							// row sharing it get a NaN fixed extent.
							if (gridRow.isVisible)
							{
								if (grew)
								{
									gridRow.HasDynamicContent = true;
								}
								gridRow.isVisible = false;
								resolved = true;
							}
							return extent;
						}
					}
				}
			}
		}
		public bool IsResolved
		{
			get { return resolved; }
			set { resolved = value; }
		}
		public Row CreateForParent(RowGroup parent)
		{
			// The new row shares the element and renderer context and keeps the same grid row
			// index. It starts without cells.
			Row row = new Row(parent, element, tracker.Context);
			row.ColumnIndex = ColumnIndex;			
			row.CanStretch = row.CanBreak = true;
			return row;
		}
		public override AreaKindType Display
		{
			get { return AreaClasses.AnyArea; }
		}
		/// <summary>
		/// Lines up baselines. Cells with both alignment flags have their in-flow children
		/// shifted down by the gap to the smallest leading offset. Example: offsets 4 and 10 shift
		/// the second by 6. Cells with a NaN offset are ignored, and nothing moves when none has an
		/// offset.
		/// </summary>
		public override bool Complete(FormatState state, bool commit)
		{			
			// PositiveInfinity marks that no cell has a leading offset yet; the check below uses
			// it to skip all shifting.
			double minOffset = Double.PositiveInfinity;
			double offset;			
			foreach (InlineArea item in children)
			{
                if (!item.IsFixedWidth)
                {
                    offset = LayoutHelper.FindLeadingOffset(item);
                    if (!Double.IsNaN(offset))
                        minOffset = Math.Min(minOffset, offset);
                }
			}
			
			{
				{
					{
                        if (minOffset != Double.PositiveInfinity)
                        {
                            foreach (InlineArea item in children)
                            {
                                if (!item.IsFixedWidth && item.Element[XslFoSchema.DisplayAlignAttribute].Type == 1 && item.Element[XslFoSchema.RelativeAlignAttribute].Type == 2)
                                {                                    
                                    double d =  LayoutHelper.FindLeadingOffset(item);		
                                    if (!Double.IsNaN(d))
                                    {
                                        double delta = d - minOffset;
                                        foreach (Area child in item.Children)
                                        {
                                            if (child.Behavior.IsBlock)
                                            {
                                                ((ISplittable) child).Offset += delta;												
                                            }
                                        }
                                    }
                                }
                            }                                                                
                        }
                        // Gives true whatever commit is.
                        return true;
                    }
				}
			}
		}
		public override FormatResult Format(FormatState state, AreaIterator iterator)
		{
			// The row has no content of its own to flow, so it reports completion at once.
			return FormatResult.Create(true, FormatResultType.Completed);
		}
		protected override FormatResult Begin(FormatState state)
		{
			return null;
		}
		/// <summary>
		/// The copy gets its own placement and borders and an empty children list. It shares the
		/// float and deferred lists with this row, so clearing them in one affects both.
		/// </summary>
		public override ISplittable Split(Area first, Area second, int index)
		{
			Row clone = MemberwiseClone() as Row;
			clone.blockOffset = blockOffset;
			clone.offsets = offsets.Clone();
			clone.borders = borders.Clone();
			clone.children = new ArrayList();
			clone.deferredItems = deferredItems;
			clone.floatItems = floatItems;
			return clone;
		}
		public void SetPosition(Dalronia.Core.Point2D origin)
		{
			// Takes the row's offset from the start of the parent's flow range, adds the parent's
			// own offset, scales that by the parent's BlockProgression entry for endSide, and adds
			// it to origin.
			center = origin + (Offset - parent.FlowRange[startSide] + (parent as ISplittable).Offset) * parent.BlockProgression[endSide];
		}
		public Dalronia.Core.Point2D Center
		{
			get { return center; }
			set { center = value; }
		}
	}
}
