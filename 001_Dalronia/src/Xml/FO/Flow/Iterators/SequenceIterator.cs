/*
 * Walks the cells of a table grid row by row and slot by slot, handing out one layout cursor per
 * cell; LayoutItem and BreakKind are defined alongside. Factory picks SequenceIterator for one
 * table-format value and SubtreeIterator for the rest, and the subclass overrides only how the
 * layout box and grid are built. Next returns null until CreateBox has built the grid and the slot
 * list for the first body row. Next and Skip then index into that list and roll over to the
 * following row by refilling SlotList with one null per cell of that row. SequenceIndex and
 * PhaseState stay at -1 until the first Next or Skip, and Reset brings them back to -1.
 */
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml.ElementTree;
using Dalronia.Core;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO;
using Dalronia.Xml.FO.Flow.Iterators;


namespace Dalronia.Xml.FO.Flow.Iterators
{
    /// <summary>
    /// A measured piece of a BreakChain: Index marks its position among ParentBox.Items, and the
    /// two lengths stay NaN until something resolves them.
    /// </summary>
    class LayoutItem
    {
      public int Index;
      public bool IsResolved;
      public double ResolvedLength;
      public double MaximumLength;
      public Dalronia.Core.FloatBounds Constraint;
      public object Source;
      public object Destination;
      protected internal BreakChain ParentBox;

      public LayoutItem(BreakChain parentBox, Dalronia.Core.FloatBounds constraint, object source, object destination)
      {
        ParentBox = parentBox;
        Constraint = constraint;
        Source = source;
        Destination = destination;
        // Starting at NaN makes IsResolvedWithin false, because every comparison with NaN is
        // false.
        ResolvedLength = MaximumLength = double.NaN;
      }


      public virtual LayoutItem Clone()
      {
        // MemberwiseClone is shallow, so the copy refers to the same ParentBox, Source and
        // Destination objects.
        return MemberwiseClone() as LayoutItem;
      }

      public virtual int IndexOf(LayoutHelper.ColumnBalancer.SplitCollector collector)
      {
        return -1;
      }

      public virtual void AppendChildren(BreakChain target, LayoutItem previous)
      {
        if (ParentBox != null)
        {
          // Copies ParentBox.Items from previous.Index (or 0) up to this item's Index, exclusive;
          // with previous.Index 2 and Index 5, clones of items 2, 3 and 4 are appended.
          int start = 0;
          if (previous != null)
            start = previous.Index;

          for (int i = start; i < Index; i++)
            target.AppendItem(ParentBox.Items[i].Clone());
        }
      }

      public BreakChain Parent
      {
        get
        {
          return ParentBox;
        }
      }

		public virtual bool TryLimitExtent(float limit, ref float extent)
		{
			// With limit 100, Constraint.Width 120 and extent 150, extent becomes 120 and the
			// result is false; a width at or below the limit leaves extent unchanged and returns
			// true.
			if (Constraint.Width > limit)
			{
				extent = System.Math.Min(extent, Constraint.Width);
				return false;
			}
			return true;
		}

      public virtual bool IsResolvedWithin(double length)
      {
        // True only for a length above zero, so a zero or NaN ResolvedLength never counts as
        // resolved.
        return ResolvedLength <= length && ResolvedLength > 0;
      }
    }

    class SequenceIterator : ContentCursor
    {
      protected Dalronia.Xml.FO.Formatting.Elements.FoElement OwnerElement;
      /// <summary>
      /// One entry per cell of the current row: null until Next creates a cursor for that cell, and
      /// then the cached cursor.
      /// </summary>
      protected ArrayList SlotList;

		protected Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid SequenceModel;
    protected int SlotIndex;
    protected int SequenceIndex;
		/// <summary>
		/// -1 until the first Next or Skip; Next then sets 1 when the grid has a header row and 0
		/// otherwise, while Skip sets 0.
		/// </summary>
		protected int PhaseState;
    public bool ClonesTemplates;
    public Dalronia.Xml.FO.Layout.Markers.ItemList DefaultTableMarkers;
    public Dalronia.Xml.FO.Layout.Markers.ItemList PageTableMarkers;
    public Dalronia.Xml.FO.Layout.Markers.ItemList ColumnTableMarkers;

		private Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid.GridCell currentCell;


      public SequenceIterator(Dalronia.Xml.FO.Formatting.Elements.FoElement element)
      {
        OwnerElement = element;
        SlotList = null;
        SlotIndex = 0;
        SequenceIndex = -1;
				PhaseState = -1;
      }

      public static ContentCursor Factory(Dalronia.Xml.FO.Formatting.Elements.FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor parent, Dalronia.Xml.FO.Flow.Iterators.LayoutState state)
      {
        // Only the FormattingObjects format gets the base class; every other format value goes to
        // SubtreeIterator, which builds its layout box and grid differently.
        if (element[XslFoSchema.TableFormatAttribute].Type == Dalronia.Xml.FO.Attributes.RendererTargetParser.FormattingObjects)
          return new SequenceIterator(element);

			return new SubtreeIterator(element);
		}

      bool ContentCursor.IsPositioned
      {
        get { return true; }
      }

      public virtual bool HasNext()
      {
        // Before any Next or Skip there is nothing to report; from row 1 onward the answer is
        // always true, and only row 0 inspects its slots.
        if (SequenceIndex < 0)
          return false;

        if (SequenceIndex > 0)
          return true;

        foreach (ContentCursor slot in SlotList)
        {
          // A null slot counts as pending, because Next has not yet created a cursor for it.
          if (slot == null || slot.HasNext())
          {
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// Check that the breaker has at least one BreakerElement instance.
      /// </summary>
      public virtual bool HasChildEntries()
      {
        // A cursor that has finished but is still cached in its slot also counts.
        foreach (ContentCursor slot in SlotList)
        {
          if (slot != null)
          {
            return true;
          }
        }

        return false;
      }

      /// <summary>
      /// Advances past the current cell. At the end of a row it moves to the next row with fresh
      /// empty slots, starting at slot 0; after the last row SequenceIndex goes past
      /// RowCount - 1.
      /// </summary>
      void ContentCursor.Skip()
      {
        // Unlike Next, which starts at HeaderRowIndex + 1, Skip starts an unstarted iterator at
        // row 0.
        if (PhaseState < 0)
          PhaseState = 0;

        if (SequenceIndex < 0)
          SequenceIndex = 0;

        if (SlotIndex < SlotList.Count)
        {
			if (SlotList[SlotIndex] != null)
			{
				// Dropping the cached cursor means the skipped cell is no longer reported by
				// HasChildEntries or HasRemainingEntries.
				SlotList[SlotIndex] = null;
			}
			SlotIndex++;
        }

        if (SlotIndex >= SlotList.Count)
        {
          if (SequenceIndex < SequenceModel.RowCount - 1)
          {
            SequenceIndex++;
            SlotIndex = 0;
            SlotList.Clear();
            for (int i = 0; i < SequenceModel.GridRows[SequenceIndex].Count; i++)
              SlotList.Add(null);
          }
          else
          {
            SequenceIndex++;
          }
        }
      }

      public bool HasRemainingEntries
      {
        get
        {
          if (SlotList != null)
          {
            // Also counts cursors cached before SlotIndex, because the scan starts at slot 0.
            if (SlotIndex < SequenceModel.ColumnCountValue)
            {
              for (int i = 0; i < SlotList.Count; i++)
              {
                if (SlotList[i] != null)
                  return true;
              }
            }
          }

          return false;
        }
      }

      protected SequenceIterator(Dalronia.Xml.FO.Formatting.Elements.FoElement element,
										Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid grid,
										int sequenceIndex, int slotIndex, ArrayList slots)
      {
        OwnerElement = element;
        SequenceModel = grid;
        SlotIndex = slotIndex;
        SequenceIndex = sequenceIndex;
        SlotList = slots;
      }

      public ArrayList Slots
      {
        get { return SlotList; }
        set { SlotList = value; }
      }

      public Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid Sequence
      {
        get { return SequenceModel; }
        set { SequenceModel = value; }
      }

      public int SequenceStep
      {
        get { return SequenceIndex; }
        set { SequenceIndex = value; }
      }

      public int SlotCursor
      {
        get { return SlotIndex; }
        set { SlotIndex = value; }
      }

      public int Phase
      {
        get { return PhaseState; }
        set { PhaseState = value; }
      }

      public virtual bool IsFinished()
      {
        if (SequenceModel == null)
          return true;

        // No grid reports true, while an empty grid, or a position at or past the footer row,
        // reports false.
        if (SequenceModel.RowCount == 0 || SequenceIndex >= SequenceModel.FooterRowIndex)
          return false;

        // With FooterRowIndex 5, row 3 reports true, and so does row 4 while slots remain; at row
        // 4 with SlotIndex at the end of the slots the result is false.
        if (SequenceIndex < SequenceModel.FooterRowIndex - 1 || !IsExhausted)
          return true;

        for (int i = SlotIndex; i < SlotList.Count; i++)
        {
          ContentCursor slot = SlotList[i] as ContentCursor;
          if (slot != null && slot.IsFinished())
            return true;
        }
        return false;
      }

      public virtual bool HasMoreContent(bool header)
      {
        if (SequenceModel == null)
          return true;

        if (SequenceModel.RowCount == 0)
          return false;

        // The limit is the header row when header is set and the last grid row otherwise; with
        // RowCount 10 and header false, row 9 with every slot passed gives false.
        int lastRow = header ? SequenceModel.HeaderRowIndex : SequenceModel.RowCount - 1;
        if (SequenceIndex < lastRow || !IsExhausted)
          return true;

        for (int i = SlotIndex; i < SlotList.Count; i++)
        {
          ContentCursor slot = SlotList[i] as ContentCursor;
          if (slot != null && slot.IsFinished())
            return true;
        }
        return false;
      }

		/// <summary>
		/// Reset breaker to its initial position.
		/// </summary>
		void ContentCursor.Reset()
		{
			SlotIndex = 0;
			SequenceIndex = -1;
			PhaseState = -1;
			// The slot list is sized to the first body row, which is where Next begins after this
			// reset.
			if (SlotList != null && SequenceModel != null && SequenceModel.RowCount > 0)
			{
				SlotList.Clear();
				for (int i = 0; i < SequenceModel.GridRows[SequenceModel.HeaderRowIndex + 1].Count; i++)
					SlotList.Add(null);
			}
		}

		public virtual ContentCursor Next(LayoutState state)
		{
			if (SequenceModel == null)
				return null;

			if (PhaseState < 0)
			{
				// Records whether the grid has a header row; HeaderRowIndex -1 means it has none,
				// so the body starts at row 0.
				if (SequenceModel.HeaderRowIndex > -1)
				{
					PhaseState = 1;
				}
				else
				{
					PhaseState = 0;
				}
			}

			if (SequenceIndex < 0)
				SequenceIndex = SequenceModel.HeaderRowIndex + 1;

			if (SlotIndex < 0)
				SlotIndex = 0;

			// When the slots are used up and no row follows, null is returned without advancing,
			// so repeated calls at the end keep returning null.
			if (SlotIndex >= SlotList.Count)
			{
				if (SequenceIndex < SequenceModel.RowCount - 1)
				{
					SequenceIndex++;
					SlotIndex = 0;
					SlotList.Clear();
					for (int i = 0; i < SequenceModel.GridRows[SequenceIndex].Count; i++)
						SlotList.Add(null);
				}
				else
				{
					return null;
				}
			}

			ContentCursor be = SlotList[SlotIndex] as ContentCursor;

			if (be == null)
			{
				currentCell = SequenceModel.GridRows[SequenceIndex][SlotIndex];
				// A grid position without a cell is stepped over, and null is returned, so null
				// can mean an empty position as well as the end.
				if (currentCell == null)
				{
					SlotIndex++;
					return null;
				}
				Dalronia.Xml.FO.Formatting.Elements.FoElement e = currentCell.Element;

				// Only the cell where an element starts creates a cursor; for any other cell be
				// stays null, and null is stored and returned.
				if (currentCell.IsOrigin == true)
				{
					if (ClonesTemplates == true)
					{
						// Marker resolution edits the clone's contents, so the
						// retrieve-table-marker children of the cell's own element stay in place
						// for later clones.
						e = e.Clone();
						ResolveTableMarkers(e, DefaultTableMarkers, PageTableMarkers, ColumnTableMarkers);
					}
					be = e.CreateLayoutItem(state, this);
				}
				SlotList[SlotIndex] = be;
			}
			else
			{
				// The cursor is already cached, so only currentCell is refreshed, which keeps
				// CurrentEntry in step with the slot just returned.
				currentCell = SequenceModel.GridRows[SequenceIndex][SlotIndex];
			}

			SlotIndex++;

			return be;
		}

		public ArrayList ReplaceSlots(bool header)
		{
			// The new list has one null per cell of row 0 when header is set, or of the footer row
			// otherwise; the old list is returned so the Slots setter can put it back.
			ArrayList previous = SlotList;

			SlotList = new ArrayList();
			int count = 0;
			while (count < SequenceModel.GridRows[header ? 0 : SequenceModel.FooterRowIndex].Count)
			{
				SlotList.Add(null);
				count++;
			}
			return previous;
		}

      public bool IsExhausted
      {
        get { return SlotIndex >= SlotList.Count; }
      }

      public bool IsSequenceComplete
      {
        get
        {
          // Requires that every slot of the current row has been passed and that the grid marks
          // that row as the end of a row.
          return IsExhausted && SequenceModel.GridRows[SequenceIndex].IsRowEndMarked;
        }
      }


			public Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid.GridCell CurrentEntry
      {
        get
        {
          return currentCell;
        }
      }

			public virtual AlignmentContext CreateBox(AlignmentContext area, LayoutState state)
			{
				// A new layout box is built on every call, but the grid is built only once and is
				// then attached to each new box.
				Dalronia.Xml.FO.IndexRanges.TableLayout element = CreateBox(area, state.State);

      if (SequenceModel == null)
        {
          Dalronia.Xml.FO.Formatting.Elements.TableAndCaption caption = OwnerElement as Dalronia.Xml.FO.Formatting.Elements.TableAndCaption;
          if (caption != null)
          {
            // The caption is processed before the grid is built, using the block-progression of
            // the new box.
            caption.ProcessCaption(element.BlockProgression);
          }

          SequenceModel = CreateSequence(element);

          if (SequenceModel.RowCount > 0)
          {
            SlotList = new ArrayList();
            for (int i = 0; i < SequenceModel.GridRows[SequenceModel.HeaderRowIndex + 1].Count; i++)
            {
              SlotList.Add(null);
            }
          }
          else
            return null;
        }

				element.Grid = SequenceModel;
				return element;
			}

			void ContentCursor.SetElement(Dalronia.Xml.FO.Formatting.Elements.FoElement element)
			{
			}

			private static void ResolveTableMarkers(Dalronia.Xml.FO.Formatting.Elements.FoElement element, Dalronia.Xml.FO.Layout.Markers.ItemList defaultMarkers, Dalronia.Xml.FO.Layout.Markers.ItemList pageMarkers, Dalronia.Xml.FO.Layout.Markers.ItemList columnMarkers)
			{
				if (element.Contents != null)
				{
					for (int i = 0; i < element.Contents.Count; i++)
					{
						Dalronia.Xml.FO.Formatting.Elements.FoElement child = element.Contents[i] as Dalronia.Xml.FO.Formatting.Elements.FoElement;
						if (child.Name.Name.Equals("retrieve-table-marker"))
						{
							Dalronia.Xml.FO.Formatting.Elements.FoElement marker = null;
							Dalronia.Xml.FO.IAttributeValue boundary = child[XslFoSchema.RetrieveBoundaryWithinTableAttribute];

							// The retrieve-boundary-within-table value chooses the marker list:
							// Current uses the page markers, LastStarting the column markers, and
							// any other value the default markers.
							switch (boundary.Type)
							{
								case Dalronia.Xml.FO.Attributes.IRetrieveTableMarker.Current:
									marker = pageMarkers.FindEndMarker(child);
									break;
								case Dalronia.Xml.FO.Attributes.IRetrieveTableMarker.LastStarting:
									marker = columnMarkers.FindEndMarker(child);
									break;
								default:
									marker = defaultMarkers.FindEndMarker(child);
									break;
							}

							// The retrieve element is removed even when no marker is found, so it
							// leaves no content behind.
							element.Contents.RemoveAt(i);

							if (marker != null && marker.Contents != null)
							{
								marker = marker.Clone();
								marker.SetParent(child.Parent);
								marker.ResetStyleState();
								((ArrayList)element.Contents).InsertRange(i, marker.Contents);
								// With i at 2 and a marker holding 3 items, the items occupy 2 to
								// 4, i becomes 4 after the decrement, and the loop continues at 5,
								// so the inserted content is not scanned again; with no marker, i
								// steps back so the sibling that moved into slot i is visited
								// next.
								i += marker.Contents.Count;
							}
							i--;
						}
						else
						{
							// Any other element is searched recursively, so markers nested at any
							// depth are resolved.
							ResolveTableMarkers(child, defaultMarkers, pageMarkers, columnMarkers);
						}
					}
				}
			}

			protected virtual Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid CreateSequence(Dalronia.Xml.FO.IndexRanges.TableLayout layout)
			{
				// TableColumnArea boxes get a WidthDistributor grid, and every other box gets a
				// plain TableGrid.
				if (layout is Dalronia.Xml.FO.IndexRanges.TableColumnArea)
				{
					return new Dalronia.Xml.FO.IndexRanges.TableColumnArea.WidthDistributor(layout);
				}
				else
				{
					return new Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid(layout);
				}
			}
			protected virtual Dalronia.Xml.FO.IndexRanges.TableLayout CreateBox(AlignmentContext area, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer)
			{
				// Each of the four format values maps to its own box type; any other value yields
				// null.
				switch (OwnerElement[XslFoSchema.TableFormatAttribute].Type)
				{
					case Dalronia.Xml.FO.Attributes.RendererTargetParser.FormattingObjects:
						return new Dalronia.Xml.FO.IndexRanges.TableLayout(area, OwnerElement, renderer);
					case Dalronia.Xml.FO.Attributes.RendererTargetParser.InternetExplorer:
						return new Dalronia.Xml.FO.IndexRanges.TableColumnArea(area, OwnerElement, renderer);
					case Dalronia.Xml.FO.Attributes.RendererTargetParser.Word:
						return new Dalronia.Xml.FO.IndexRanges.CollapsedBorderTable(area, OwnerElement, renderer);
					case Dalronia.Xml.FO.Attributes.RendererTargetParser.Html:
						return new Dalronia.Xml.FO.IndexRanges.CollapsedBorderBox(area, OwnerElement, renderer);
					default:
						return null;
				}
			}

			public virtual ContentCursor Clone(ContentCursor parent)
			{
				ArrayList copies = new ArrayList();
				if (SlotList != null)
				{
					// Each cached cursor is cloned and null slots stay null, while the grid, row
					// and slot positions are passed to the protected constructor; ClonesTemplates
					// and the three marker lists are not set on the copy.
					foreach (ContentCursor slot in SlotList)
					{
						copies.Add(slot == null ? null : slot.Clone(this));
					}
				}

				return new SequenceIterator(OwnerElement, SequenceModel, SequenceIndex, SlotIndex, SlotList == null ? null : copies);
			}

			public Dalronia.Xml.FO.Formatting.Elements.FoElement Element
			{
				get { return OwnerElement; }
			}
    }

		class SubtreeIterator : SequenceIterator
		{
      public SubtreeIterator(Dalronia.Xml.FO.Formatting.Elements.FoElement element)
        : base(element)
      {
      }

      protected SubtreeIterator(Dalronia.Xml.FO.Formatting.Elements.FoElement element,
										Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid grid,
										int sequenceIndex, int slotIndex, ArrayList slots)
        : base(element, grid, sequenceIndex, slotIndex, slots)
      {
      }

      protected override Dalronia.Xml.FO.IndexRanges.TableLayout CreateBox(AlignmentContext area, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer)
      {
        // Word and Html keep their collapsed-border boxes, and every other format, including
        // InternetExplorer, falls through to TableColumnArea.
        if (OwnerElement[XslFoSchema.TableFormatAttribute].Type == Dalronia.Xml.FO.Attributes.RendererTargetParser.Word)
          return new
            Dalronia.Xml.FO.IndexRanges.CollapsedBorderTable(area, OwnerElement,
                                                   renderer);
        else if (OwnerElement[XslFoSchema.TableFormatAttribute].Type == Dalronia.Xml.FO.Attributes.RendererTargetParser.Html)
          return new
            Dalronia.Xml.FO.IndexRanges.CollapsedBorderBox(area, OwnerElement,
                                                   renderer);

        return new Dalronia.Xml.FO.IndexRanges.TableColumnArea(area, OwnerElement, renderer);
      }

      protected override Dalronia.Xml.FO.IndexRanges.TableLayout.TableGrid CreateSequence(Dalronia.Xml.FO.IndexRanges.TableLayout layout)
      {
        // Mirrors CreateBox, so the grid type always matches the box type: collapsed-border
        // resolvers for Word and Html, and WidthDistributor for the rest.
        if (OwnerElement[XslFoSchema.TableFormatAttribute].Type == Dalronia.Xml.FO.Attributes.RendererTargetParser.Word)
          return new Dalronia.Xml.FO.IndexRanges.CollapsedBorderTable.CollapsedBorderResolver(layout);
        else if (OwnerElement[XslFoSchema.TableFormatAttribute].Type == Dalronia.Xml.FO.Attributes.RendererTargetParser.Html)
        {
          return new Dalronia.Xml.FO.IndexRanges.CollapsedBorderBox.BorderGridBuilder(layout);
        }

        return new Dalronia.Xml.FO.IndexRanges.TableColumnArea.WidthDistributor(layout);
      }

      /// <summary>
      /// Like the base Clone, a null SlotList stays null in the clone.
      /// </summary>
      public override ContentCursor Clone(ContentCursor parent)
      {
        ArrayList copies = new ArrayList();
        if (SlotList != null)
        {
          foreach (ContentCursor slot in SlotList)
          {
            copies.Add(slot == null ? null : slot.Clone(this));
          }
        }

        return new SubtreeIterator(OwnerElement, SequenceModel, SequenceIndex, SlotIndex, SlotList == null ? null : copies);
      }
		}


		/// <summary>
		/// A fixed set of seven break kinds, each answering the IAreaBehavior flags from its code;
		/// the private constructor means only the static fields below create instances.
		/// </summary>
		class BreakKind : IAreaBehavior
		{
			private const int NormalValue = 0;
			private const int WeakValue = 1;
			private const int MediumValue = 2;
			private const int StrongValue = 3;
			private const int ForcedValue = 4;
			private const int AbsoluteValue = 5;
			private const int AnchorValue = 6;

			private readonly int kind;

			private BreakKind(int value)
			{
				this.kind = value;
			}

			bool IAreaBehavior.IsContainer
			{
				get { return kind == AnchorValue; }
			}

			bool IAreaBehavior.IsBlock {
				get {
					// Normal, Weak and Medium count as block; Strong, Forced, Absolute and Anchor
					// do not.
					switch (kind)
					{
						case NormalValue:
						case WeakValue:
						case MediumValue:
							return true;

						default:
							return false;
					}
				}
			}
			bool IAreaBehavior.IsInline
			{
				get
				{
					switch (kind)
					{
						case WeakValue:
						case MediumValue:
						case StrongValue:
							return true;

						default:
							return false;
					}
				}
			}

			bool IAreaBehavior.IsTable
			{
				get
				{
					switch (kind)
					{
						case ForcedValue:
						case AbsoluteValue:
							return true;

						default:
							return false;
					}
				}
			}

			bool IAreaBehavior.IsList
			{
				get
				{
					// Every kind except Normal and Anchor counts as a list, so Medium, for
					// example, is block, inline and list all at once, while Anchor is only a
					// container.
					switch (kind)
					{
						case WeakValue:
						case MediumValue:
						case StrongValue:
						case ForcedValue:
						case AbsoluteValue:
							return true;

						default:
							return false;
					}
				}
			}

			public static readonly IAreaBehavior Normal = new BreakKind(NormalValue);
			public static readonly IAreaBehavior Weak = new BreakKind(WeakValue);
			public static readonly IAreaBehavior Medium = new BreakKind(MediumValue);
			public static readonly IAreaBehavior Strong = new BreakKind(StrongValue);
			public static readonly IAreaBehavior Forced = new BreakKind(ForcedValue);
			public static readonly IAreaBehavior Absolute = new BreakKind(AbsoluteValue);
			public static readonly IAreaBehavior Anchor = new BreakKind(AnchorValue);
		}
}
