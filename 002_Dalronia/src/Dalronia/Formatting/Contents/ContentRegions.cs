/*
 * Holds a dictionary of named format regions, each keyed by tag and possibly carrying a child set
 * that marks it as having alternatives, together with an ordered list of tagged entries and two
 * sets of per-side offsets. Normalize reorders the entries once, so that the entries of a region
 * with children come before the first already placed entry whose region is one of those children;
 * it rewrites the list and may clear a region's children. The protected copy constructor, reached
 * through Clone, rebuilds child sets and entries against the copied dictionary.
 * AlternativeSelector returns the first ContentRegions whose position conditions match, and hands
 * out a clone when that content has alternatives.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System;
using System.Collections.Generic;

namespace Dalronia.Formatting.Contents
{
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
	using BorderSide = Dalronia.Side;
	using ValueComparer = Dalronia.Utils;
  /// <summary>
  /// Content regions and their order.
  /// </summary>
  public class ContentRegions
  {
    /// <summary>
    /// Per-side offsets; endOffsets is what SubtractOrigin removes from a value.
    /// </summary>
    private readonly LayoutContent startOffsets;
    private readonly LayoutContent endOffsets;
    private readonly ChainedDictionary<Tag, FormatContent> regions;
    /// <summary>
    /// Normalize replaces this with its reordered list; entries already moved during the pass are
    /// set to null in the old list.
    /// </summary>
    private List<TaggedRegion> entries;
    /// <summary>
    /// Set on the first Normalize call, so later calls return at once; a Clone starts with it false
    /// because the copy constructor does not copy it.
    /// </summary>
    private bool normalized;
    public IXmlNode XmlOptions;
    private GridContext unit = GridContext.Default;

    /// <summary>
    /// Stores the given objects as they are, and the list is held by reference. Normalize writes
    /// null into this list as it moves items, so a caller that keeps the list sees those holes.
    /// </summary>
    public ContentRegions(LayoutContent startOffsets, LayoutContent endOffsets, ChainedDictionary<Tag, FormatContent> regions, List<TaggedRegion> entries)
    {
      this.startOffsets = startOffsets;
      this.endOffsets = endOffsets;
      this.regions = regions;
      this.entries = entries;
    }

    public ContentRegions(LayoutContent startOffsets, LayoutContent endOffsets)
    {
      this.startOffsets = startOffsets;
      this.endOffsets = endOffsets;
      regions = new ChainedDictionary<Tag, FormatContent>();
      entries = new List<TaggedRegion>();
    }

    /// <summary>
    /// Clones both offset sets and the dictionary, then walks the source regions so that each
    /// copied region's Children set and each copied entry point at the value found under the same
    /// name in the new dictionary, not at source objects.
    /// </summary>
    protected ContentRegions(ContentRegions source)
    {
      startOffsets = source.startOffsets.Clone();
      endOffsets = source.endOffsets.Clone();
      regions = ValueComparer.Clone<Tag, FormatContent>(source.regions);
      entries = new List<TaggedRegion>(source.entries.Count);
      unit = source.unit;

      FormatContent copy;
      foreach (FormatContent original in source.regions.Values)
      {
        copy = regions[original.Name];
        if (original.Children != null)
        {
          // A fresh set per copy, so changing copy.Children leaves the source's set untouched.
          copy.Children = new Set<FormatContent>();
          foreach (FormatContent child in original.Children)
          {
            copy.Children.Add(regions[child.Name]);
          }
        }
      }

      foreach (TaggedRegion entry in source.entries)
      {
        entries.Add(new TaggedRegion(entry.Tag, regions[entry.Region.Name]));
      }
    }

    /// <summary>
    /// Returns a clone of value with endOffsets subtracted side by side, leaving value unchanged;
    /// for example, 10 on one side minus an end offset of 3 there gives 7.
    /// </summary>
    public LayoutContent SubtractOrigin(LayoutContent value)
    {
      LayoutContent result = value.Clone();
      foreach (BorderSide side in BorderSides.All)
      {
        result[side] = result[side] - endOffsets[side];
      }
      return result;
    }

    #region Surface
    public LayoutContent StartOffsets { get { return startOffsets; } }

    public LayoutContent EndOffsets { get { return endOffsets; } }

    public ChainedDictionary<Tag, FormatContent> Regions { get { return regions; } }

    public GridContext Unit
    {
      get { return unit; }
      set { unit = value; }
    }

    public List<TaggedRegion> Entries { get { return entries; } }
    #endregion

    public void Normalize()
    {
      // The flag is set before the work, so the pass runs at most once per instance, even if it
      // throws.
      if (normalized) return;
      normalized = true;

      var result = new List<TaggedRegion>(entries.Count);
      var moved = new List<int>();
      var foreign = new Set<Tag>();
      for (int i = 0; i < entries.Count; i++)
      {
        // Entries moved earlier in this pass were set to null by Replace, so they are skipped
        // here.
        FormatContent region = entries[i] == null ? null : entries[i].Region;
        if (region == null) continue;

        moved.Clear();
        foreign.Clear();
        if (region.Children == null)
        {
          Replace(entries, i, moved, result);
          continue;
        }

        // target is the index in result of the first placed entry whose region is a child of this
        // one; this region's entries are inserted at that index, ahead of it.
        int target = -1;
        for (int j = 0; j < result.Count; j++)
        {
          if (region.Children.ContainsKey(result[j].Region))
          {
            target = j;
            break;
          }
        }

        if (target == -1)
        {
          Replace(entries, i, moved, result);
          continue;
        }

        moved.Add(i);
        // Gathers every later entry of the same region object. Tags of other regions' entries met
        // on the way are kept in foreign; if a later entry of this region repeats one of those
        // tags, the region's Children is cleared and that entry stays in place for a later
        // iteration to append.
        for (int k = i + 1; k < entries.Count; k++)
        {
          if (Entries[k] == null) continue;
          if ((object)Entries[k].Region != (object)region)
          {
            foreign.Add(Entries[k].Tag);
          }
          else if (foreign.ContainsKey(Entries[k].Tag))
          {
            region.Children = null;
          }
          else
          {
            moved.Add(k);
          }
        }
        // Example: for entries A, B, C where C's region has A's region among its children, result
        // goes [A], then [A, B], then target 0 gives [C, A, B].
        Replace(entries, target, moved, result);
      }
      entries = result;
    }

    /// <summary>
    /// With indices given, index is a position in target: the listed source items are inserted
    /// there in indices order and nulled in source. With none, index is a position in source, and
    /// that single item is appended.
    /// </summary>
    private static void Replace(IList<TaggedRegion> source, int index, ICollection<int> indices, List<TaggedRegion> target)
    {
      if (indices.Count > 0)
      {
        var items = new List<TaggedRegion>(indices.Count);
        foreach (int k in indices)
        {
          items.Add(source[k]);
          source[k] = null;
        }
        target.InsertRange(index, items);
        return;
      }
      target.Add(source[index]);
    }

    public bool HasAlternatives
    {
      // True when any region has a non-null Children set, and false for an empty dictionary; the
      // selector uses it to decide whether to clone.
      get
      {
        foreach (KeyValuePair<Tag, FormatContent> pair in regions)
        {
          if (pair.Value.Children != null)
          {
            return true;
          }
        }
        return false;
      }
    }

    public ContentRegions Clone()
    {
      return new ContentRegions(this);
    }

    /// <summary>
    /// Selects content regions by position conditions.
    /// </summary>
    public class AlternativeSelector
    {
      /// <summary>
      /// Checked in insertion order and the first match wins, so an unconditional alternative hides
      /// every one added after it.
      /// </summary>
      internal readonly List<Alternative> alternatives;

      public AlternativeSelector()
      {
        alternatives = new List<Alternative>();
      }

      public AlternativeSelector(ContentRegions content)
      {
        alternatives = new List<Alternative>();
        Add(content);
      }

      /// <summary>
      /// Returns the first alternative whose set conditions all hold; a null condition is ignored.
      /// Parity conditions compare oddness (true means odd), and the zero conditions test whether
      /// the coordinate is 0. Example: YParity true with XZero false matches x=3, y=1, but not x=0
      /// or y=2. Throws when nothing matches.
      /// </summary>
      public ContentRegions this[int x, int y, bool forward, bool primary]
      {
        get
        {
          foreach (Alternative alternative in alternatives)
          {
            if (!alternative.IsUnconditional)
            {
              if (alternative.Primary.HasValue && alternative.Primary.Value != primary
                || alternative.YParity.HasValue && ((y % 2 != 0) ^ alternative.YParity.Value)
                || alternative.XParity.HasValue && ((x % 2 != 0) ^ alternative.XParity.Value)
                || alternative.XZero.HasValue && ((x == 0) ^ alternative.XZero.Value)
                || alternative.YZero.HasValue && ((y == 0) ^ alternative.YZero.Value))
              {
                continue;
              }
              if (alternative.Forward.HasValue && alternative.Forward.Value != forward)
              {
                continue;
              }
            }

            // Normalize clears Children and rewrites entries on the instance it runs on, so
            // content with alternatives is cloned per call; other content is returned shared.
            if (alternative.Content.HasAlternatives)
            {
              return alternative.Content.Clone();
            }
            return alternative.Content;
          }
          throw new InvalidOperationException("Invalid conditional reference - no satisfied alternatives");
        }
      }

      public void Add(bool? yParity, bool? xParity, bool? xZero, bool? yZero, bool? forward, bool? primary, ContentRegions content)
      {
        alternatives.Add(new Alternative(yParity, xParity, xZero, yZero, forward, primary, content));
      }

      public void Add(ContentRegions content)
      {
        alternatives.Add(new Alternative(content));
      }

      internal class Alternative
      {
        public bool? YParity;
        public bool? XParity;
        public bool? XZero;
        public bool? YZero;
        public bool? Forward;
        public bool? Primary;
        public readonly bool IsUnconditional;
        public ContentRegions Content;

        public Alternative(bool? yParity, bool? xParity, bool? xZero, bool? yZero, bool? forward, bool? primary, ContentRegions content)
        {
          // Unconditional when all six conditions are null; the indexer then skips every check for
          // this alternative.
          IsUnconditional = !(yParity.HasValue || xParity.HasValue || xZero.HasValue || yZero.HasValue || forward.HasValue || primary.HasValue);
          if (!IsUnconditional)
          {
            YParity = yParity;
            XParity = xParity;
            XZero = xZero;
            YZero = yZero;
            Forward = forward;
            Primary = primary;
          }
          Content = content;
        }

        public Alternative(ContentRegions content)
        {
          Content = content;
          IsUnconditional = true;
        }

        /// <summary>
        /// Copies the conditions and shares the same Content instance rather than cloning it.
        /// </summary>
        public Alternative(Alternative source)
        {
          YParity = source.YParity;
          XParity = source.XParity;
          XZero = source.XZero;
          YZero = source.YZero;
          Forward = source.Forward;
          Primary = source.Primary;
          IsUnconditional = source.IsUnconditional;
          Content = source.Content;
        }
      }
    }
  }
}
