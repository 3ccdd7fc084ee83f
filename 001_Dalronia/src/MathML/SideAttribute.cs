/*
 * Parses a trimmed side value into one of four codes: left, right, leftoverlap or rightoverlap. A
 * null or empty value sets RightSide with IsDefault true; an unrecognized value does the same and
 * also adds a warning to the root's list.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
  internal class SideAttribute : XmlEnumAttribute
  {
    public const int LeftSide = 0;
    public const int RightSide = 1;
    public const int LeftOverlap = 2;
    public const int RightOverlap = 3;
    internal bool DefaultUsed;

    public SideAttribute(MathRoot root)
      : base(root)
    { }

    public SideAttribute(MathRoot root, string value)
      : base(root, value)
    { }

    public SideAttribute(MathRoot root, string value, string name)
      : base(root, value, name)
    { }

    protected override void Parse(string value)
    {
      if (value == null || value.Length == 0)
      {
        SetDefault();
        return;
      }

      value = value.Trim();
      DefaultUsed = false;
      // Matching is case-sensitive, so "Left" falls to the default case and becomes RightSide.
      switch (value)
      {
        case "left":
          n28BF = LeftSide;
          break;
        case "right":
          n28BF = RightSide;
          break;
        case "leftoverlap":
          n28BF = LeftOverlap;
          break;
        case "rightoverlap":
          n28BF = RightOverlap;
          break;
        default:
          DefaultUsed = true;
          n28BF = RightSide;
          n274A.n0067.Warnings.Add(new Warning("Unknown side value", "Dalronia.Xml", ErrorLocation.Create(n274A, value)));
          break;
      }
    }

    public bool IsDefault
    {
      get
      {
        return DefaultUsed;
      }
    }

    protected override void SetDefault()
    {
      DefaultUsed = true;
      n28BF = RightSide;
    }
  }
}
