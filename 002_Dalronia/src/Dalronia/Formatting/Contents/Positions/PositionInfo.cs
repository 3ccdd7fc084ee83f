using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.Formatting.Layout;
using Dalronia.Text;
using Dalronia.Xml;


namespace Dalronia.Formatting.Contents.Positions
{
  public class PositionInfo : ContentPosition
  {
    readonly bool wrap;
    internal bool reversed;
    internal readonly Dalronia.Collections.ChainedDictionary<int, List<Dalronia.Formatting.Layout.CellLayout.ContentSlot>> lines = new Dalronia.Collections.ChainedDictionary<int, System.Collections.Generic.List<Dalronia.Formatting.Layout.CellLayout.ContentSlot>>();

    /// <summary>
    /// Each list is copied into a new one, so adding or removing slots on the copy leaves the
    /// source's lists unchanged; the slots themselves are shared.
    /// </summary>
    protected PositionInfo(PositionInfo other) : base((ContentPosition) other)
    {
      wrap = other.wrap;
      reversed = other.reversed;
      IsDeferred = other.IsDeferred;
      foreach (KeyValuePair<int, List<CellLayout.ContentSlot>> pair in other.lines)
      {
        lines.Add(pair.Key, new List<CellLayout.ContentSlot>(pair.Value));
      }
    }

    public PositionInfo(ContentElement element, List<ContentElement> items, bool wrap)
      : base(element, items)
    {
      this.wrap = wrap;
    }

    public override void Apply(Position position)
    {
      base.Apply(position);
      PositionInfo other = (PositionInfo)position;
      // Lines are cleared before copying, so the result holds only the other position's lines. A
      // position that is not a PositionInfo makes the cast throw.
      lines.Clear();
      if (other != null)
      {
        foreach (KeyValuePair<int, List<CellLayout.ContentSlot>> pair in other.lines)
        {
          lines.Add(pair.Key, new List<CellLayout.ContentSlot>(pair.Value));
        }
      }
    }

    public override Position Clone()
    {
      return new PositionInfo(this);
    }

    public bool Wrap { get { return wrap; } }

    /// <summary>
    /// All the content has been laid out (the layout's name for IsComplete).
    /// </summary>
    public bool AtEnd { get { return IsComplete; } }

    /// <summary>
    /// A static flow (Wrap: laid out anew on every page) is laid out against a locked stage stack,
    /// which measures it without a break target (gen A: Solver.Suspended = the position's flag).
    /// </summary>
    public bool IsLocked { get { return wrap; } }

    /// <summary>
    /// A forced break is pending on this flow; copies keep it, as the gen A flow position keeps
    /// its forced page break.
    /// </summary>
    public bool ForceBreak { get { return reversed; } set { reversed = value; } }

    /// <summary>
    /// The layout of this flow waits one pass: the next arrange only clears it.
    /// </summary>
    public bool IsDeferred;
  }
}
