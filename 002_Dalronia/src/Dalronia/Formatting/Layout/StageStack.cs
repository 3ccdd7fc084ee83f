/*
 * Keeps a nest of layout stages (Track objects) that Begin opens and End closes innermost first,
 * with the first Begin creating the outermost stage. Each time a stage opens after an earlier
 * sibling, and when the outer stage closes, a StageRecord is appended holding the transition and a
 * sizing value that the tracks' owners adjust in place; a record whose sizing ShouldApply sets
 * StopRequested. The measuring methods walk from the innermost open stage up to the root to get
 * the used length, which Overflows and Stop compare with Width. SelectSegment then picks a record
 * to break at, and ExpandSegment splits the tracks there, creating new cells and dropping the
 * records after it.
 */
using System;
using System.Collections.Generic;

using Dalronia.Formatting.Contents.Positions;
using Dalronia.Geometry;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using Coordinate = Dalronia.Formatting.LengthConstraint;
	using Axes = Dalronia.SideHelper;
  /// <summary>
  /// Stack of nested layout stages.
  /// </summary>
  public class StageStack
  {
    /// <summary>
    /// Innermost open stage.
    /// </summary>
    public Track TopStage;

    /// <summary>
    /// The innermost open stage under the name the text layout reads it by (the line's owner track,
    /// whose content FinishSegment rebuilds through Begin/End).
    /// </summary>
    public Track ActiveTrack
    {
      get { return TopStage; }
    }

    /// <summary>
    /// Outermost stage.
    /// </summary>
    public Track RootStage;

    /// <summary>
    /// When set, Stop reports false and SelectSegment returns null, however the content measures.
    /// </summary>
    public bool Locked;
    public bool Dirty;
    public bool StopRequested;
    public bool Flagged;

    /// <summary>
    /// Available length (in passage direction).
    /// </summary>
    public double Width;

    /// <summary>
    /// Chooses between the Primary limit (horizontal) and the larger of Secondary and Tertiary
    /// (vertical) in Stop and SelectSegment, and CreateChild over CreateContinuation in
    /// ExpandSegment; Create always passes true.
    /// </summary>
    private readonly bool horizontal;
    /// <summary>
    /// Set by ExpandSegment to the sizing of the record it broke at.
    /// </summary>
    internal Coordinate ActiveSizing;

    /// <summary>
    /// Records of stage transitions.
    /// </summary>
    protected readonly List<StageRecord> stageRecords = new List<StageRecord>();
    /// <summary>
    /// Working range reused after a Reset by the measuring methods; the Range returned by
    /// ComputeFootprint, MeasureSpan() or CreateExtent is this object, so read it before the next
    /// measurement.
    /// </summary>
    private Range scratch = new Range();

    /// <summary>
    /// Initializes new instance.
    /// </summary>
    /// <param name="width">Available length (in passage direction).</param>
    /// <param name="horizontal">Direction of passage.</param>
    public StageStack(double width, bool horizontal)
    {
      this.Width = width;
      this.horizontal = horizontal;
    }

    /// <summary>
    /// Searches from the root, so a stage must already have been opened.
    /// </summary>
    public Track Find(Track.ITrackOwner owner)
    {
      return RootStage.Find(owner);
    }

    public static StageStack Create(double width)
    {
      return new StageStack(width, true);
    }

    /// <summary>
    /// Length between the stage entered by record i and the stage left by record j. Both chains
    /// climb until they share a parent; each step folds in the trailing siblings (head side) or the
    /// offset (tail side), plus the parent's own-side and normal-side values. In a parent running
    /// the root's direction, siblings are combined with Extend, and otherwise with Add.
    /// </summary>
    public double MeasureBetween(int i, int j)
    {
      Track headS = stageRecords[i].ToStage;
      var headLine = new Range(headS.Extent, !(headS.OwnSide == RootStage.OwnSide));

      Track tailS = stageRecords[j].FromStage;
      var tailLine = new Range(tailS.Extent, !(tailS.OwnSide == RootStage.OwnSide));

      // If both climbs end at the same track, this decides which accumulated line is kept: the
      // head's when it started deeper.
      var less = headS.Depth > tailS.Depth;

      while ((object)headS.Parent != (object)tailS.Parent)
      {
        if (headS.Depth >= tailS.Depth)
        {
          if (headS.Parent.OwnSide == RootStage.OwnSide)
          {
            for (int i2 = headS.Parent.Children.IndexOf(headS) + 1;
              i2 < headS.Parent.Children.Count; i2++)
            {
              headLine.Extend(headS.Parent.Children[i2].Extent,
                !(headS.Parent.Children[i2].OwnSide == RootStage.OwnSide));
            }
          }
          else
          {
            for (int i2 = headS.Parent.Children.IndexOf(headS) + 1;
              i2 < headS.Parent.Children.Count; i2++)
            {
              headLine.Add(headS.Parent.Children[i2].Extent,
                !(headS.Parent.Children[i2].OwnSide == RootStage.OwnSide));
            }
          }
          headLine.Add(headS.Parent.Get(Axes.Normal(RootStage.OwnSide), true), true);
          headLine.Extend(headS.Parent.Get(RootStage.OwnSide, false), false);
          headS = headS.Parent;
        }

        // Runs in the same pass as the head step, against the head's possibly raised depth, so the
        // deeper chain climbs first and the two meet level by level.
        if (tailS.Depth >= headS.Depth + 1)
        {
          tailLine.Add(tailS.Offset, !(tailS.Parent.OwnSide == RootStage.OwnSide));
          tailLine.Add(tailS.Parent.Get(Axes.Normal(RootStage.OwnSide), false), true);
          tailLine.Extend(tailS.Parent.Get(RootStage.OwnSide, false), false);
          tailS = tailS.Parent;
        }
      }

      Range line;
      Track finalStageState;
      if ((object)headS == (object)tailS)
      {
        if (less)
        {
          line = headLine;
          finalStageState = headS;
        }
        else
        {
          line = tailLine;
          finalStageState = tailS;
        }
      }
      else
      {
        // Different children of one parent: the siblings strictly between them are joined between
        // the head and tail lines.
        var hsi = headS.Parent.Children.IndexOf(headS);
        var tsi = tailS.Parent.Children.IndexOf(tailS);
        line = headLine;
        if (headS.Parent.OwnSide == RootStage.OwnSide)
        {
          for (int i2 = hsi + 1; i2 < tsi; i2++)
          {
            line.Extend(headS.Parent.Children[i2].Extent,
              !(headS.Parent.Children[i2].OwnSide == RootStage.OwnSide));
          }
          line.Extend(tailLine, false);
        }
        else
        {
          for (int i2 = hsi + 1; i2 < tsi; i2++)
          {
            line.Add(headS.Parent.Children[i2].Extent,
              !(headS.Parent.Children[i2].OwnSide == RootStage.OwnSide));
          }
          line.Add(tailLine, false);
        }
        line.Add(headS.Parent.Get(Axes.Normal(RootStage.OwnSide), true), true);
        line.Extend(headS.Parent.Get(RootStage.OwnSide, true), false);
        finalStageState = headS.Parent;
      }
      // Adds the values of every remaining ancestor up to the root before taking the length.
      while (finalStageState.Parent != null)
      {
        finalStageState = finalStageState.Parent;
        line.Add(finalStageState.Get(Axes.Normal(RootStage.OwnSide), true), true);
        line.Extend(finalStageState.Get(RootStage.OwnSide, true), false);
      }
      return line[true, true].GetLength();
    }

    /// <summary>
    /// Records of stage transitions.
    /// </summary>
    public List<StageRecord> Points { get { return stageRecords; } }

    /// <summary>
    /// <b>true</b> if the content exceeds the available length.
    /// </summary>
    public bool Overflows
    {
      get { return MeasureSpan(0d) > Width; }
    }

    /// <summary>
    /// Used length at the given offset. A stage running the root's direction adds its content and
    /// extent; a stage across it extends by its content and adds its normal-side value. With no
    /// open stage it falls back to the root extent, so RootStage must exist.
    /// </summary>
    public double MeasureLength(double offset)
    {
      if (TopStage != null)
      {
        Edge side = RootStage.OwnSide;
        Track track = TopStage;
        Range range = scratch;
        range.Reset();
        for (; track != null; track = track.Parent)
        {
          if (track.OwnSide == side)
          {
            range.Add(track.Content, false);
            range.Add(track.Extent, false);
          }
          else
          {
            range.Extend(track.Content, true);
            range.Add(track.Get(Axes.Normal(side), true), true);
          }
        }
        return range.GetLength(offset);
      }
      return RootStage.Extent.GetLength(offset);
    }

    /// <summary>
    /// Same walk as MeasureLength(offset), but it starts at the innermost stage owned by cell or by
    /// cell's parent, and leaves out the content of stages owned by cell. If no open stage has
    /// either owner, the walk is empty and the length of the reset range is returned.
    /// </summary>
    public double MeasureLength(double offset, CellLayout cell)
    {
      if (TopStage != null)
      {
        Edge side = RootStage.OwnSide;
        Track track = TopStage;
        Range range = scratch;
        range.Reset();
        while (track != null && (object)track.Owner != (object)cell && (object)track.Owner != (object)cell.Parent)
        {
          track = track.Parent;
        }
        for (; track != null; track = track.Parent)
        {
          if (track.OwnSide == side)
          {
            if ((object)track.Owner != (object)cell)
            {
              range.Add(track.Content, false);
            }
            range.Add(track.Extent, false);
          }
          else
          {
            if ((object)track.Owner != (object)cell)
            {
              range.Extend(track.Content, true);
            }
            range.Add(track.Get(Axes.Normal(side), true), true);
          }
        }
        return range.GetLength(offset);
      }
      return RootStage.Extent.GetLength(offset);
    }

    /// <summary>
    /// Same walk as MeasureLength, returning the range itself; with no open stage it holds the
    /// root's Content rather than its Extent.
    /// </summary>
    public Range ComputeFootprint()
    {
      Range range = scratch;
      range.Reset();
      if (TopStage != null)
      {
        Edge side = RootStage.OwnSide;
        for (Track track = TopStage; track != null; track = track.Parent)
        {
          if (track.OwnSide == side)
          {
            range.Add(track.Content, false);
            range.Add(track.Extent, false);
          }
          else
          {
            range.Extend(track.Content, true);
            range.Add(track.Get(Axes.Normal(side), true), true);
          }
        }
        return range;
      }
      range.Set(RootStage.Content, false);
      return range;
    }

    /// <summary>
    /// Like MeasureLength, but it also counts each stage's own-side trailing value and, across the
    /// root's direction, its extent; this is the figure Overflows compares with Width.
    /// </summary>
    public double MeasureSpan(double offset)
    {
      if (TopStage != null)
      {
        Edge side = RootStage.OwnSide;
        Track track = TopStage;
        Range range = scratch;
        range.Reset();
        for (; track != null; track = track.Parent)
        {
          if (track.OwnSide == side)
          {
            range.Add(track.Content, false);
            range.Add(track.Extent, false);
            range.Extend(track.Get(side, true), false);
          }
          else
          {
            range.Extend(track.Content, true);
            range.Extend(track.Extent, true);
            range.Add(track.Get(Axes.Normal(side), true), true);
          }
        }
        return range.GetLength(offset);
      }
      return RootStage.Extent.GetLength(offset);
    }

    /// <summary>
    /// Range form of MeasureSpan(offset); with no open stage it hands back the root's Extent.
    /// </summary>
    public Range MeasureSpan()
    {
      if (TopStage != null)
      {
        Edge side = RootStage.OwnSide;
        Track track = TopStage;
        Range range = scratch;
        range.Reset();
        for (; track != null; track = track.Parent)
        {
          if (track.OwnSide == side)
          {
            range.Add(track.Content, false);
            range.Add(track.Extent, false);
            range.Extend(track.Get(side, true), false);
          }
          else
          {
            range.Extend(track.Content, true);
            range.Extend(track.Extent, true);
            range.Add(track.Get(Axes.Normal(side), true), true);
          }
        }
        return range;
      }
      return RootStage.Extent;
    }

    /// <summary>
    /// The first call creates the root stage and its opening record (no key, no source stage, Auto
    /// sizing). Later calls need a side equal or parallel to the root's, and push a new stage under
    /// the innermost one.
    /// </summary>
    public Track Begin(Track.ITrackOwner owner, Edge side)
    {
      if (RootStage == null)
      {
        TopStage = RootStage = new Track(owner, null, side);
        stageRecords.Add(new StageRecord(null, null, RootStage, Coordinate.Auto));
      }
      else
      {
        if (side != RootStage.OwnSide && !Axes.IsParallel(side, RootStage.OwnSide))
        {
          throw new InvalidOperationException("Invalid stage direction");
        }
        Track parent = TopStage;
        TopStage = new Track(owner, parent, side);
        // Read before parent.Add, so this is the previous sibling; a transition is recorded only
        // when one exists, keyed by the parent's owner and starting from the parent's effective
        // mode.
        Track child = parent.LastChild;
        if (child != null)
        {
          var record = new StageRecord(parent.Owner, child, TopStage, parent.EffectiveMode);
          // Every owner down the chain of last children from that sibling validates the record's
          // sizing in place.
          for (; child != null && child.Owner != null; child = child.LastChild)
          {
            child.Owner.ValidateMode(ref record.sizing);
          }
          if (record.sizing.ShouldApply(horizontal, this, stageRecords.Count == 0))
          {
            StopRequested = true;
          }
          stageRecords.Add(record);
        }
        parent.Add(TopStage);
      }

      // Either the record just added or, when the new stage had no earlier sibling, the previous
      // last record; StageRecord is a class, so the owner's FinalizeMode changes the stored
      // record.
      StageRecord last = stageRecords[stageRecords.Count - 1];
      owner.FinalizeMode(ref last.sizing);
      if (last.sizing.ShouldApply(horizontal, this, stageRecords.Count == 1))
      {
        StopRequested = true;
      }
      return TopStage;
    }

    public void End(Track.ITrackOwner owner)
    {
      // Stages must close innermost first; naming any other owner throws before anything changes.
      if ((object)owner != (object)TopStage.Owner)
      {
        throw new InvalidOperationException("Invalid end of stage");
      }
      TopStage.Commit();
      TopStage = TopStage.Parent;
      // After the root closes, a final record with no target stage is added, validated by the
      // owners down the root's last-child chain.
      if (TopStage == null)
      {
        var record = new StageRecord(null, RootStage, null, Coordinate.Auto);
        for (Track track = RootStage; track != null && track.Owner != null; track = track.LastChild)
        {
          track.Owner.ValidateMode(ref record.sizing);
        }
        if (record.sizing.ShouldApply(horizontal, this, stageRecords.Count == 0))
        {
          StopRequested = true;
        }
        if (record.sizing.ShouldApply(horizontal, this, stageRecords.Count == 0))
        {
          StopRequested = true;
        }
        stageRecords.Add(record);
      }
    }

    /// <summary>
    /// Content of the innermost open stage.
    /// </summary>
    public Range Current
    {
      // Reads the innermost open stage, so it is usable only between the first Begin and the End
      // that closes the root.
      get { return TopStage.Content; }
    }

    /// <summary>
    /// If <b>true</b> then content can not fit, and need to be broken.
    /// </summary>
    public virtual bool Stop
    {
      get
      {
        // Locked takes precedence over a requested stop, and a requested stop over any
        // measurement.
        if (Locked) return false;
        if (StopRequested) return true;

        if (horizontal)
        {
          if (Overflows)
          {
            // Overflow alone is not enough: some record after the opening one must carry a finite
            // limit in the direction that counts (Primary when horizontal, both Secondary and
            // Tertiary otherwise).
            for (int i = stageRecords.Count - 1; i > 0; i--)
            {
              if (stageRecords[i].sizing.Primary < float.PositiveInfinity)
              {
                return true;
              }
            }
          }
        }
        else if (Overflows)
        {
          for (int i = stageRecords.Count - 1; i > 0; i--)
          {
            if (stageRecords[i].sizing.Secondary < float.PositiveInfinity
              && stageRecords[i].sizing.Tertiary < float.PositiveInfinity)
            {
              return true;
            }
          }
        }

        return false;
      }
    }

    public double AssignPositions(Position position, double shift)
    {
      // Vertical only. For each flowing, splittable, non-fixed child of the root cell, this picks
      // the position to record. When shift is at least Weight + 0.01, the child's measure is
      // narrowed to shift - Weight and, if it then overflows and a break is found, the
      // continuation's position is used. Below that threshold the child's own position is kept.
      // Always returns 0.
      if (horizontal) throw new InvalidOperationException();

      var cell = RootStage.Owner as CellLayout;
      if (cell != null)
      {
        var children = cell.Children;
        if (children != null)
        {
          Position childPosition;
          CellLayout.CellPlacement placement;
          CellLayout next, container;
          PositionInfo info;
          List<CellLayout.ContentSlot> slots;
          foreach (var c in children)
          {
            if (c.Definition.IsFlow && c.Definition.IsSplittable && !c.Definition.IsFixed)
            {
              childPosition = c.GetPosition(null);
              placement = c.CellSpec;
              // Example: Weight 20 and shift 50 give a measure width of 30, while shift 20.005
              // stays below 20.01 and keeps the child's own position.
              if (shift >= placement.Weight + 0.01)
              {
                placement.Measure.Width = shift - placement.Weight;
                // From here on, a position is recorded only if the narrowed measure breaks.
                childPosition = null;
                if (placement.Measure.Overflows)
                {
                  next = placement.Measure.SelectSegment();
                  if (next != null)
                  {
                    childPosition = next.GetPosition(null);
                    c.Dirty[c.Span.Along] = true;
                    c.PrepareBorders();
                    c.Extents[c.Span.Along] = placement.Measure.RootStage.Extent[false, true].Value - c.Extents[c.Span.Across] + c.Extents.BaseValues.GetValue(c.Span.Across) - c.Extents.EmptyValues.GetValue(c.Span.Across);
                    placement.Measure.Trim(0d);
                  }
                }
              }

              if (childPosition != null)
              {
                container = c.Parent.Parent;
                // Climbs past transparent containers and those without Content2, to the one whose
                // element id keys the slot list.
                while (container.Definition.IsTransparent || container.Content2 == null)
                {
                  container = container.Parent;
                }
                // Slots are recorded only when position is a PositionInfo.
                info = position as PositionInfo;
                if (info != null)
                {
                  if (!info.lines.TryGetValue(container.Content2.ElementId, out slots))
                  {
                    info.lines.Add(container.Content2.ElementId, slots = new List<CellLayout.ContentSlot>());
                  }
                  slots.Add(new CellLayout.ContentSlot() { Position = childPosition, Content3 = container.Content2 });
                }
              }
            }
          }
        }
      }

      return 0d;
    }

    /// <summary>
    /// Finding the segment where the content must be broken.
    /// </summary>
    public CellLayout SelectSegment()
    {
      // Returns null when locked or when no record qualifies; otherwise returns the cell that
      // ExpandSegment creates.
      if (Locked) return null;

      float z = float.NegativeInfinity;
      int i = stageRecords.Count - 1;
      StageRecord r;

      // Without a requested stop, passes run from the last record down to record 1. A record is a
      // candidate if its sizing ShouldApply or its edge is at most z, and the first candidate
      // whose content from there fits within Width (0.001 tolerance) ends the search.
      // Non-candidates lower edge to the smallest limit seen.
      if (!StopRequested)
      {
        for (;;)
        {
          var edge = float.PositiveInfinity;

          for (; i > 0; i--)
          {
            var pd = stageRecords[i].sizing;
            var rightEdge = horizontal ? pd.Primary : Math.Max(pd.Secondary, pd.Tertiary);

            if (pd.ShouldApply(horizontal, this, i == 0) || rightEdge <= z)
            {
              if (MeasureFrom(i) < Width + 0.001)
              {
                break;
              }

              // At record 1 with no finite edge seen, the pass stops and keeps record 1 rather
              // than falling to 0.
              if (i != 1 || !float.IsPositiveInfinity(edge))
              {
                continue;
              }
              break;
            }

            edge = Math.Min(rightEdge, edge);
          }

          // If a pass found nothing but saw a finite edge, the next pass raises z to that smallest
          // edge so that more records become candidates; a pass that sees only infinite edges ends
          // the loop.
          if (i > 0 || float.IsPositiveInfinity(edge)) break;

          i = stageRecords.Count - 1;
          z = edge;
        }

        if (i == 0) return null;

        r = stageRecords[i];

        // Walks to earlier records, moving r to each one that ShouldApply or has a strictly
        // smaller edge than the current r, so the break moves outward.
        for (var j = i - 1; j > 0; j--)
        {
          var formerP = stageRecords[j].sizing;

          if (!formerP.ShouldApply(horizontal, this, j == 0) && !(horizontal
            ? formerP.Primary < r.sizing.Primary
            : Math.Max(formerP.Secondary, formerP.Tertiary) < Math.Max(r.sizing.Secondary, r.sizing.Tertiary)))
            continue;

          r = stageRecords[j];
        }
      }
      else
      {
        r = stageRecords[i];

        // With a requested stop, r starts at the last record and ends at the earliest record, down
        // to record 0, whose sizing ShouldApply.
        for (var j = i - 1; j >= 0; j--)
        {
          if (stageRecords[j].sizing.ShouldApply(horizontal, this, j == 0))
          {
            r = stageRecords[j];
          }
        }
      }

      return ExpandSegment(r);
    }

    public CellLayout ExpandSegment(StageRecord r)
    {
      // Splits the tracks at r, climbing one level per pass while r has a key. The key's cell
      // creates a child (horizontal) or continuation (vertical) cell, the parent stage is cut
      // after FromStage, and a new sibling stage owned by that cell takes the later children. r is
      // then rewritten to describe the parent-to-sibling split one level up.
      ActiveSizing = r.sizing;
      CellLayout cell = null;
      while (r.Key != null)
      {
        cell = horizontal ? ((CellLayout)r.Key).CreateChild(r) : ((CellLayout)r.Key).CreateContinuation(r);

        Track parent = (r.FromStage ?? r.ToStage).Parent;
        // The parent now ends at the target stage's offset plus its own trailing value.
        parent.Extent = new Range(r.ToStage.Offset, false);
        parent.Extent.Extend(parent.Get(parent.OwnSide, true), false);
        parent.OwnInner = parent.OwnOuter;

        var sibling = new Track(cell, parent.Parent, parent.OwnSide);
        sibling.ResolvedMode = parent.ResolvedMode;

        int split = parent.Children.IndexOf(r.FromStage);
        parent.Content = new Range();
        for (int k = 0; k <= split; k++)
        {
          parent.Content.Extend(parent.Children[k].Extent, !(parent.Children[k].OwnSide == sibling.OwnSide));
        }

        // When ToStage is not the child right after FromStage, it is moved to the sibling on its
        // own, ahead of the remaining children.
        if (split == parent.Children.Count - 1 || (object)r.ToStage != (object)parent.Children[split + 1])
        {
          Track moved = r.ToStage;
          moved.Parent = sibling;
          sibling.Extent.Extend(moved.Extent, !(moved.OwnSide == sibling.OwnSide));
          moved.Offset = new Range(sibling.Extent, false);
        }

        for (int k = split + 1; k < parent.Children.Count; k++)
        {
          parent.Children[k].Parent = sibling;
          sibling.Add(parent.Children[k]);
          sibling.Content.Extend(parent.Children[k].Extent, !(parent.Children[k].OwnSide == sibling.OwnSide));
          // Each moved child is placed after what the sibling already holds.
          parent.Children[k].Offset = new Range(sibling.Extent, false);
        }

        sibling.Extent.Extend(sibling.Content, false);
        sibling.Extent.Extend(sibling.Get(sibling.OwnSide, false), false);

        if (split < parent.Children.Count - 1)
        {
          parent.Children.RemoveRange(split + 1, parent.Children.Count - split - 1);
        }

        // The sibling starts where the shortened parent ends.
        sibling.Offset = new Range(parent.Offset, false);
        sibling.Offset.Extend(parent.Extent, false);

        r.FromStage = parent;
        r.ToStage = sibling;
        // A parent with no parent of its own gives a null key, which ends the loop after this
        // level.
        r.Key = parent.Parent == null ? null : parent.Parent.Owner;
      }

      // Records after r describe transitions that have been split away, so they are dropped; r
      // stays last with no target stage, so MeasureFrom for it returns the root extent's length.
      var i = stageRecords.IndexOf(r);
      if (i < stageRecords.Count - 1)
      {
        stageRecords.RemoveRange(i + 1, stageRecords.Count - i - 1);
      }

      r.ToStage = null;
      // The cell created at the outermost level, or null when r had no key.
      return cell;
    }

    /// <summary>
    /// Length from the root to the stage a record enters: at each level it sums the track's offset
    /// and the parent's own-side or normal-side value, according to the parent's direction.
    /// </summary>
    private double MeasureFrom(int index)
    {
      Track track = stageRecords[index].ToStage;
      if (track == null)
      {
        return RootStage.Extent.GetLength();
      }

      Range range = scratch;
      scratch.Reset();
      for (; track.Parent != null; track = track.Parent)
      {
        if (track.Parent.OwnSide == RootStage.OwnSide)
        {
          range.Add(track.Offset, false);
          range.Extend(track.Parent.Get(RootStage.OwnSide, true), false);
        }
        else
        {
          range.Extend(track.Offset, true);
          range.Add(track.Parent.Get(Axes.Normal(RootStage.OwnSide), true), true);
        }
      }
      return range.GetLength();
    }

    public void Attach(StageStack other)
    {
    }

    /// <summary>
    /// Sides equal or parallel to the root's side both get the last record's sizing; any other side
    /// throws.
    /// </summary>
    public Coordinate SizingFor(Edge side)
    {
      if (side == RootStage.OwnSide)
      {
        return stageRecords[stageRecords.Count - 1].sizing;
      }
      if (Axes.IsParallel(side, RootStage.OwnSide))
      {
        return stageRecords[stageRecords.Count - 1].sizing;
      }
      throw new ArgumentException("Invalid side - is not parallel to stackDir", "getAt");
    }

    /// <summary>
    /// Does nothing before the first Begin; otherwise propagates the offset from the root along the
    /// root's own side.
    /// </summary>
    public void Trim(double offset)
    {
      if (RootStage != null)
      {
        RootStage.Propagate(RootStage.OwnSide, new Dalronia.Arabic.ValueSidePair<bool>(true, true, RootStage.OwnSide), new Range(), offset);
      }
    }

    /// <summary>
    /// The names the cell layout and the block formatters read these members by (the box
    /// layout's Solver has them as RootStage, Locked, Complete, GetPathLength, ResolveLane and
    /// GetProfile): the outermost stage is the area the content is placed in.
    /// </summary>
    internal Track Area { get { return RootStage; } }
    internal bool CanBreak { get { return Overflows; } }
    internal bool ForcedBreak { get { return StopRequested; } set { StopRequested = value; } }
    public Range CreateExtent() { return ComputeFootprint(); }
  }

  /// <summary>
  /// Transition between two stages.
  /// </summary>
  public class StageRecord
  {
    /// <summary>
    /// Owner of the parent stage where the transition happens. It is null for the root's opening
    /// and closing records, and ExpandSegment loops while it is set.
    /// </summary>
    internal Track.ITrackOwner Key;
    /// <summary>
    /// Stage the transition leaves (the previous sibling); null in the root's opening record.
    /// </summary>
    internal Track FromStage;
    /// <summary>
    /// Stage the transition enters; null in the closing record and after ExpandSegment.
    /// </summary>
    internal Track ToStage;
    /// <summary>
    /// Limits read by Stop and SelectSegment; owners adjust it in place through ValidateMode and
    /// FinalizeMode.
    /// </summary>
    internal Coordinate sizing;
    public List<StageRecord> Children;

    /// <summary>
    /// The sizing under the name the cell layout reads it by (the solver's twin reads Spec there);
    /// by reference, as the cell layout flags and merges the record's own sizing through it.
    /// </summary>
    internal ref Coordinate Sizing
    {
      get { return ref sizing; }
    }

    public StageRecord(Track.ITrackOwner key, Track fromStage, Track toStage, Coordinate sizing)
    {
      this.Key = key;
      this.ToStage = toStage;
      this.FromStage = fromStage;
      this.sizing = sizing;
    }

    public override string ToString()
    {
      // Shows "x[to]" for a record without a source stage, and "[from]x[to]" otherwise.
      if (FromStage == null)
      {
        return string.Format("x[{0}]", ToStage);
      }
      return string.Format("[{0}]x[{1}]", FromStage, ToStage);
    }
  }

  public class Marker
  {
    internal int Index;

    public Marker()
    {
    }
  }
}
